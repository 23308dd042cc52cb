// Stand-in for DevExpress: namespaces that the extension imports and the `ui` branch has not written yet
// (pianos helper; the types of these namespaces come with `ui`). Internal markers only make the namespaces exist.
namespace DevExpress.XtraPrinting { internal static class NamespaceMarker { } }
namespace DevExpress.XtraReports.UI { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars { internal static class NamespaceMarker { } }
