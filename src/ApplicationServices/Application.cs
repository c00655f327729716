using Autodesk.Aec.UI.Ribbon.Data;

namespace Autodesk.Aec.UI.Ribbon.ApplicationServices
{
    /// <summary>
    /// Holds the plug-in's one binding root. The ribbon binds to it, and the contextual tab
    /// handlers reach WallProps, EIPProps and CommonProperties through it.
    /// </summary>
    public static class Application
    {
        private static DataBindings m_UIBindings = null;

        /// <summary>
        /// Created on first get and then reused for the life of the plug-in.
        /// </summary>
        public static DataBindings UIBindings
        {
            get
            {
                if (m_UIBindings == null)
                {
                    m_UIBindings = new DataBindings();
                }
                return m_UIBindings;
            }
        }
    }
}
