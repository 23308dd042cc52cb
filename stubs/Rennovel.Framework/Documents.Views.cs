// Stand-in for the ERP (Rennovel.Framework): what the document, contract and line-detail view extensions (issues 7 and 8)
// need beyond the view-extension hooks of ViewExtensions.cs: the namespaces they import, whose types the ERP's other parts hold.
namespace Rennovel.Framework.Business.Services { internal static class DocumentViewsNamespaceMarker { } }
namespace Rennovel.Framework.Models.Defaults { internal static class DocumentViewsNamespaceMarker { } }
namespace Rennovel.Framework.Interfaces.Interfaces.Controller { internal static class DocumentViewsNamespaceMarker { } }
namespace Rennovel.Framework.Interfaces.Interfaces.Event { internal static class DocumentViewsNamespaceMarker { } }
