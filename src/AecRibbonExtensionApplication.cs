using Autodesk.AutoCAD.Runtime;

[assembly: ExtensionApplication(typeof(Autodesk.Aec.UI.Ribbon.AecRibbonExtensionApplication))]

namespace Autodesk.Aec.UI.Ribbon
{
    /// <summary>
    /// The class the host calls when it loads and unloads the plug-in.
    /// </summary>
    public class AecRibbonExtensionApplication : IExtensionApplication
    {
        public void Initialize()
        {
            AecRibbonServices.RegisterPaletteSetEventHandler();
            AecRibbonServices.RegisterContextualTabEventHandler();
        }

        public void Terminate()
        {
            AecRibbonServices.UnregisterContextualTabEventHandler();
        }
    }
}
