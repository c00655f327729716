using System.Resources;

namespace Autodesk.Aec.UI.Ribbon
{
    /// <summary>
    /// The plug-in's string resources, from StringResources.resx embedded in this assembly.
    /// </summary>
    internal static class StringResourceManager
    {
        private static readonly ResourceManager m_ResourceManager =
            new ResourceManager("Autodesk.Aec.UI.Ribbon.StringResources", typeof(StringResourceManager).Assembly);

        /// <summary>
        /// The string of that name; null when there is none.
        /// </summary>
        public static string GetString(string name)
        {
            return m_ResourceManager.GetString(name);
        }
    }
}
