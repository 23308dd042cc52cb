/*
 * Lets a detail-line view model request filtered XPO views of pianos and tunes and hands each
 * result out through an event. Each Generate method asks the owning ViewModel to build an XPView
 * for its entity type with the given criteria and optional template. It passes a protected handler
 * as the callback, and that handler wraps the view in XPViewGeneratedEventArgs and raises the
 * matching event. A separate method maps the document category to the name of the piano reference
 * property.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Interfaces;
using Rennovel.Gescom.RenriBex.Models;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class DetailLineViewModelExtension :
        Framework.API.Extensions.ViewModels.DetailLineViewModelExtension, IDetailLineExtension
    {
        #region Events

        public event XPViewGenerated PianosGenerated;
        public event XPViewGenerated TunersGenerated;

        #endregion

        #region Methods

        public void GeneratePianos(CriteriaOperator critOperator, int? templateOid)
        {
            ViewModel.GetXPView(typeof(Piano), critOperator, templateOid, OnPianosGenerated);
        }
         
        public void GenerateTunes(CriteriaOperator critOperator, int? templateOid)
        {
            // Tune views are reported through TunersGenerated, so listeners for tunes subscribe to
            // that event.
            ViewModel.GetXPView(typeof(Tune), critOperator, templateOid, OnTunersGenerated);
        }
        public string GetPianoOidExtensionName()
        {
            var extensionPropertyOid = string.Empty;
            // Quotation, sale delivery, invoice and assets delivery all map to "PianoOid"; any
            // other category matches no case and returns the initial empty string.
            switch (DocumentType)
            {
                case EDocumentCategoryType.Quotation:
                    extensionPropertyOid = "PianoOid";
                    break;
                case EDocumentCategoryType.SaleDelivery:
                    extensionPropertyOid = "PianoOid";
                    break;
                case EDocumentCategoryType.Invoice:
                    extensionPropertyOid = "PianoOid";
                    break;
                case EDocumentCategoryType.AssetsDelivery:
                    extensionPropertyOid = "PianoOid";
                    break;
            }

            return extensionPropertyOid;
        }
        protected void OnPianosGenerated(XPView view)
        {
            // The null-conditional invoke skips raising when nothing has subscribed, so a view
            // generated with no listener is simply dropped.
            PianosGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view));
        }
        protected void OnTunersGenerated(XPView view)
        {
            TunersGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view));
        }
        #endregion
    }
}
