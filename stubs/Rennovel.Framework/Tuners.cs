// Stand-in for the ERP (Rennovel.Framework): what the tuners, tunes, piano locations and the piano transfer (issue 4) need
// of the ERP besides the view-model bases: the ERP's document content of a dialog view model.
using DevExpress.Mvvm;

namespace Rennovel.Framework.Business.Extensions.Controls
{
    /// <summary>The ERP's document content: a view model that a document (window or dialog) shows and closes.</summary>
    public interface IPDocumentContent : IDocumentContent { }
}

// Namespaces that the transfer's view model imports and whose types come with the ERP's controls.
namespace Rennovel.Framework.Controls.Extensions { internal static class TunersNamespaceMarker { } }
namespace Rennovel.Framework.Controls.Widgets { internal static class TunersNamespaceMarker { } }
