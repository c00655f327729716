// Stand-in of host API namespaces that the plug-in imports but takes no type from (the host can't be had here):
// each holds one empty type so that the using lines resolve.
namespace Autodesk.AutoCAD.Geometry { internal static class NamespaceAnchor { } }
namespace Autodesk.AutoCAD.Windows { internal static class NamespaceAnchor { } }
namespace Autodesk.Aec.Geometry { internal static class NamespaceAnchor { } }
namespace Autodesk.Aec.Arch.Geometry { internal static class NamespaceAnchor { } }
namespace Autodesk.Aec.Arch.UI { internal static class NamespaceAnchor { } }
namespace Autodesk.Aec.Interop.DocStandardTypes { internal static class NamespaceAnchor { } }
namespace Autodesk.Aec.PropertyData.Constants { internal static class NamespaceAnchor { } }
namespace Autodesk.Aec.PropertyData.DatabaseServices { internal static class NamespaceAnchor { } }
