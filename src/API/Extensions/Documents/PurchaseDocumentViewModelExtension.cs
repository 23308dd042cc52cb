/*
 * Adds piano handling to purchase document screens: commands to create or open the piano linked to
 * the selected line, and a two-way sync between each line's Piano reference and its PianoOid
 * dynamic property. After load, each Piano reference is copied into PianoOid, which the UI edits;
 * on save, PianoOid is resolved back into a Piano object in the document's session. For receipts
 * and credits, saving also updates the pianos tracked by each line's dispatches. GeneratePianos
 * queries pianos asynchronously and reports the result through the PianosGenerated event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.Controllers.Singles.BaseViewModels;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Commons.ReflectionHelper;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Classes;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Helpers;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using IDocument = DevExpress.Mvvm.IDocument;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class PurchaseDocumentViewModelExtension : SingleViewModelExtension<PurchaseDocument>, IPurchaseDocumentExtension
    {
        public event XPViewGenerated PianosGenerated;

        /// <summary>
        /// Casts on every access, so it throws if the host view model is not a
        /// BasePurchaseDocumentViewModel.
        /// </summary>
        internal BasePurchaseDocumentViewModel PurchaseDocVm => (BasePurchaseDocumentViewModel)ViewModel;

        [Command(CanExecuteMethodName = nameof(CanAddPiano))]
        public void AddNewPiano()
        {
            var purchaseDocVm = (BasePurchaseDocumentViewModel)ViewModel;
            // Captured before the window opens, so the new piano is linked to the line selected at
            // that moment even if the selection changes while the piano window is open.
            PurchaseDocumentLine selectedLine = purchaseDocVm.SelectedLine;
            NewPianoData newPiano = new NewPianoData(purchaseDocVm.SelectedLine.ItemOid,
                                                      purchaseDocVm.SelectedLine.Item?.DescriptionResume);
            // The new piano is prefilled from the selected line's item id and its description
            // summary.
            IDocument window = GeneralViewModelHelper.AddNewXpoObject<Piano>(ViewModel.DocumentManagerService, ViewModel, newPiano, null);
            // The link is written only when the piano is saved; closing the window without saving
            // leaves the line unchanged.
            if (window.Content is PianoViewModel pianoVm)
                pianoVm.EntitySaved += delegate
                {
                    // Finds the dynamic property registered as PianoOid for PurchaseDocumentLine
                    // and writes the saved piano's Oid into it through reflection; the break stops
                    // after the first match.
                    foreach (KeyValuePair<Type, List<DynamicProperty>> x in DynamicPropertyHelper.DynamicProperties.Where(t => t.Key == typeof(PurchaseDocumentLine)))
                    {
                        DynamicProperty y = x.Value.FirstOrDefault(t => t.PropertyExtensionName == nameof(PurchaseDocumentLine.PianoOid));
                        if (y == null)
                            continue;

                        selectedLine.GetType().GetProperty(y.PropertyName).SetValue(selectedLine, pianoVm.Entity.Oid);
                        break;
                    }
                };
        }

        public bool CanAddPiano()
        {
            return ViewModel is BasePurchaseDocumentViewModel purchaseDocVm && purchaseDocVm.SelectedLine != null;
        }

        public bool CanEditPiano()
        {
            // Editing needs a selected line whose PianoOid dynamic property holds an Oid greater
            // than zero; zero means no piano is linked yet.
            if (!(ViewModel is BasePurchaseDocumentViewModel purchaseDocVm) || purchaseDocVm.SelectedLine == null)
                return false;

            foreach (KeyValuePair<Type, List<DynamicProperty>> x in DynamicPropertyHelper.DynamicProperties.Where(t => t.Key == typeof(PurchaseDocumentLine)))
            {
                DynamicProperty y = x.Value.FirstOrDefault(t => t.PropertyExtensionName == nameof(PurchaseDocumentLine.PianoOid));
                if (y == null)
                    continue;

                // Returns from the first PurchaseDocumentLine entry that declares a PianoOid
                // property; the other entries are not checked.
                int result = (int)purchaseDocVm.SelectedLine.GetType().GetProperty(y.PropertyName).GetValue(purchaseDocVm.SelectedLine);
                return result > 0;
            }

            return false;
        }

        [Command(CanExecuteMethodName = nameof(CanEditPiano))]
        public void EditPiano()
        {
            BasePurchaseDocumentViewModel purchaseDocVm = (BasePurchaseDocumentViewModel)ViewModel;

            foreach (KeyValuePair<Type, List<DynamicProperty>> x in DynamicPropertyHelper.DynamicProperties.Where(t => t.Key == typeof(PurchaseDocumentLine)))
                foreach (DynamicProperty y in x.Value)
                {
                    // Only the PianoOid property matters; the break leaves the inner loop after
                    // the first one and opens the piano with that key.
                    if (y.PropertyExtensionName != nameof(PurchaseDocumentLine.PianoOid))
                        continue;

                    int pianoOid = (int)purchaseDocVm.SelectedLine.GetType().GetProperty(y.PropertyName).GetValue(purchaseDocVm.SelectedLine);
                    GeneralViewModelHelper.EditXpoObject<Piano>(pianoOid, ViewModel.DocumentManagerService, ViewModel);
                    break;
                }
        }

        public void GeneratePianos(CriteriaOperator critOperator, int? templateOid)
        {
            // OnPianosGenerated is passed as the callback, so PianosGenerated fires once the view
            // is built.
            ViewModel.GetXPView(typeof(Piano), critOperator, templateOid, OnPianosGenerated);
        }

        public override void OnAfterEntityLoaded()
        {
            foreach (ILine line in ((PurchaseDocument)EntityExtension.Entity).LinesPoco)
                foreach (KeyValuePair<Type, List<DynamicProperty>> x in DynamicPropertyHelper.DynamicProperties.Where(t => t.Key == typeof(PurchaseDocumentLine)))
                    if (line.GetType().IsSubclassOf(typeof(PurchaseDocumentLine)))
                        foreach (DynamicProperty y in x.Value)
                            if (y.PropertyExtensionName.Equals(nameof(PurchaseDocumentLine.Piano)) &&
                                line.GetType().GetProperty(y.PropertyName).GetValue(line) is Piano piano)
                            {
                                // Copies the loaded Piano reference's Oid into PianoOid, so the UI
                                // and CanEditPiano work from the key; SaveCore does the reverse.
                                DynamicProperty z = x.Value.FirstOrDefault(t => t.PropertyExtensionName == nameof(PurchaseDocumentLine.PianoOid));
                                if (z != null)
                                    line.GetType().GetProperty(z.PropertyName).SetValue(line, piano.Oid);
                            }

            // The sync runs before the base handler, so the key values are already set when the
            // base logic runs.
            base.OnAfterEntityLoaded();
        }

        public override bool SaveCore()
        {
            try
            {
                PurchaseDocument doc = (PurchaseDocument)EntityExtension.Entity;
                foreach (PurchaseDocumentLine line in doc.LinesPoco)
                {
                    foreach (KeyValuePair<Type, List<DynamicProperty>> x in DynamicPropertyHelper.DynamicProperties.Where(t => t.Key == typeof(PurchaseDocumentLine)))
                        foreach (DynamicProperty y in x.Value)
                        {
                            if (!y.PropertyExtensionName.Equals(nameof(PurchaseDocumentLine.PianoOid)))
                                continue;

                            // A value of zero or below leaves the Piano reference as it is; a
                            // positive key is loaded from the same session as the document, so the
                            // reference belongs to the unit of work that is saved.
                            if (line.GetType().GetProperty(y.PropertyName).GetValue(line) is int pianoOid && pianoOid > 0)
                            {
                                Piano piano = EntityExtension.Entity.Session.GetObjectByKey<Piano>(pianoOid);
                                DynamicProperty z = x.Value.FirstOrDefault(t => t.PropertyExtensionName == nameof(PurchaseDocumentLine.Piano));
                                if (z != null)
                                    line.GetType().GetProperty(z.PropertyName).SetValue(line, piano);
                            }
                        }

                    // Only receipts and credits touch pianos; other purchase document types only
                    // get the reference sync.
                    if (doc.Type == EDocumentType.PURCHASE_RECEIPT || doc.Type == EDocumentType.PURCHASE_CREDIT)
                        GeneratePianosBasedOnLine(line);
                }

                // Base saving is reached only if no line threw, so a piano validation failure
                // stops the whole document save.
                return base.SaveCore();
            }
            catch (Exception e)
            {
                // Any exception, including the one raised by CreatePiano, is shown to the user and
                // reported as a failed save.
                MessageBox.Show("Erreur sauvegarde : " + e.Message, "Erreur sauvegarde", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private void CreatePiano(PurchaseDocumentLine line)
        {
            // Handles each tracking dispatch of the line. The same line-level PianoOid is read on
            // every pass, so when it is set, every dispatch resolves to that one piano.
            foreach (ITrackingLineDispatch dispatch in line.TrackingLinesPoco)
            {
                string fullPianoOidPropertyName = GetFullPianoOidPropertyName();

                int pianoOid = (int)line.GetType().GetProperty(fullPianoOidPropertyName).GetValue(line);
                Piano piano = null;
                if (pianoOid > 0)
                    piano = PurchaseDocVm.UnitOfWork.GetObjectByKey<Piano>(pianoOid);
                // With no stored key, or a key that no longer loads, the piano is looked up by
                // dispatch tracking number plus the line's manufacturer and item; when that also
                // fails, the dispatch is skipped and no piano is created.
                if (piano == null)
                {
                    piano = PurchaseDocVm.UnitOfWork.FindObject<Piano>(
                        new GroupOperator(GroupOperatorType.And,
                            new BinaryOperator(nameof(Piano.TrackingNumber), dispatch.TrackingNumber),
                            new BinaryOperator(nameof(Piano.Manufacturer), line.Item.ManufacturerOid),
                            new BinaryOperator(nameof(Piano.Item), line.ItemOid)));

                    if (piano == null)
                        continue;
                }

                PianoViewModel pianoVm = PianoViewModel.Create(piano);
                // Only pianos with a positive Oid get their item set from the line.
                if (piano.Oid > 0)
                    piano.ItemOid = line.ItemOid;

                // ValidateEntity returns true on failure here, and the exception aborts SaveCore.
                bool hasFailed = pianoVm.ValidateEntity();
                if (hasFailed)
                    throw new Exception("La mise à jour du piano a échoué ! Veuillez consultez les logs pour plus d'information");
            }
        }

        private void GeneratePianosBasedOnLine(PurchaseDocumentLine line)
        {
            // Only tracked items whose family code is a piano family are handled; anything else,
            // including a line with no item or family, is ignored.
            if (line.Item == null || line.Item.Family == null ||
                !ElvirexDocumentViewModelHelper.IsPianoFamily(line.Item.Family.Code) ||
                line.Item.TrackingType != EItemTrackingType.TRACKED)
                return;

            if (line.Document.Type == EDocumentType.PURCHASE_RECEIPT)
                CreatePiano(line);
            else if (line.Document.Type == EDocumentType.PURCHASE_CREDIT)
            {
                // A credit with transferred associations updates pianos only for associations
                // pointing to this document, or to this same line while the document has no Oid
                // yet, and whose origin is not a purchase receipt. A credit made from a receipt is
                // therefore skipped. CreatePiano runs once per matching association.
                if (line.TransferredLineAssociations.Count > 0)
                {
                    foreach (DocumentLineAssociation lineAssociation in line.TransferredLineAssociations)
                        if ((lineAssociation.TransferredDocumentOid == line.Document.Oid ||
                             lineAssociation.TransferredDocumentOid == 0 && lineAssociation.TransferredLine == line) &&
                            lineAssociation.OriginDocumentType != EDocumentType.PURCHASE_RECEIPT)
                            CreatePiano(line);

                    return;
                }

                // A credit entered directly, with no associations, updates pianos like a receipt.
                CreatePiano(line);
            }
        }

        private string GetFullPianoOidPropertyName()
        {
            // Resolves the full property name registered for PianoOid, used by CreatePiano instead
            // of scanning the dynamic property list.
            return XpoTool.Instance.GetFullPropertyName(nameof(PurchaseDocumentLine.PianoOid));
        }

        protected void OnPianosGenerated(XPView view)
        {
            PianosGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view));
        }
    }
}
