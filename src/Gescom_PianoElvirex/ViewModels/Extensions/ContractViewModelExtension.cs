/*
 * Extends the shared contract view-model behaviour for Contract entities with piano links and a
 * designated main line. Both live in dynamic properties registered for ContractLine and are found
 * by their extension names "PianoOid", "Piano" and "MainLine". On load, stored Piano objects are
 * copied into integer PianoOid values, and the entity's persisted main-line reference becomes a
 * true flag on the matching line. SaveCore reverses this before the base save, and AfterSaveCore
 * rebuilds the main-line reference and commits. Commands add or edit the selected line's piano,
 * and a Partner change resets every piano link.
 */
using DevExpress.Data.Filtering;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Commons.ReflectionHelper;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Classes;
using Rennovel.Gescom.RenriBex.Helpers;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class ContractViewModelExtension : Framework.API.Extensions.ViewModels.ContractViewModelExtension<Contract>, IContractExtension
    {
        /// <summary>
        /// Raised through OnPianosGenerated with the XPView that GetXPView builds for
        /// GeneratePianos.
        /// </summary>
        public event XPViewGenerated PianosGenerated;
        /// <summary>
        /// Only a successful save rebuilds the main-line reference that SaveCore cleared before the
        /// base save.
        /// </summary>
        public override void AfterSaveCore(bool saveOk)
        {
            base.AfterSaveCore(saveOk);

            if (saveOk)
            {
                // Nothing is written unless a ContractLine dynamic property has the extension name
                // "MainLine".
                foreach (KeyValuePair<Type, List<DynamicProperty>> kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                {
                    DynamicProperty mainLineProperty = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "MainLine");
                    if (mainLineProperty != null)
                    {
                        Contract entityContract = (Contract)this.EntityExtension.Entity;
                        // The first line whose flag is true wins, and the cast expects that flag
                        // to hold a bool on every line.
                        ContractLineXpo xpContractLine = entityContract.Lines.FirstOrDefault(x => (bool)x.GetMemberValue(mainLineProperty.PropertyName));
                        if (xpContractLine != null)
                        {
                            // Written through the member named "MainLine" on the contract itself,
                            // not through the line's dynamic property name.
                            XpoTool.Instance.SetMemberValue(entityContract, "MainLine", xpContractLine);
                        }
                        else if (entityContract.Lines.Count(x => x.Item != null) > 0)
                        {
                            // Fallback when no line is flagged: the first line with an item is
                            // used. For example, lines [no item, item A, item B] pick item A. With
                            // no item on any line, the member is left untouched.
                            XpoTool.Instance.SetMemberValue(entityContract, "MainLine", entityContract.Lines.First(x => x.Item != null));
                        }
                    }
                }

                // The main-line assignment is made after the base save, so it is committed through
                // the contract view model's unit of work. Any other view model type commits
                // nothing here.
                if (this.ViewModel is ContractViewModel cvm)
                {
                    cvm.UnitOfWork.CommitChanges();
                }
            }
        }

        #region Piano
        /// <summary>
        /// Enabled only while a ContractViewModel has a selected line, as checked by CanAddPiano.
        /// </summary>
        [Command(CanExecuteMethodName = nameof(CanAddPiano))]
        public void AddNewPiano()
        {
            var contractDocVm = (ContractViewModel)this.ViewModel;

            Contract entityContract = this.EntityExtension.Entity as Contract;

            // Prefills the new piano with the contract's partner, the selected item's
            // DescriptionResume (null without an item) and the item oid.
            NewPianoData newPianoData = new NewPianoData(entityContract.PartnerOid, contractDocVm.SelectedLine.Item?.DescriptionResume, contractDocVm.SelectedLine.ItemOid);
            var doc = GeneralViewModelHelper.AddNewXpoObject<Piano>(this.ViewModel.DocumentManagerService, this.ViewModel, newPianoData);

            // The line is linked only when the piano view model raises EntitySaved, so an unsaved
            // piano changes nothing. SelectedLine is read when the event fires, not when the
            // command ran.
            if (doc.Content is PianoViewModel pianoViewModel)
            {
                pianoViewModel.EntitySaved += (sender, e) =>
                {
                    foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                    {
                        DynamicProperty dp = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "PianoOid");
                        if (dp != null)
                        {
                            // Reflection on the runtime line type is needed because PianoOid is a
                            // dynamic property. The break keeps the write to the first group that
                            // defines it.
                            contractDocVm.SelectedLine.GetType().GetProperty(dp.PropertyName).SetValue(contractDocVm.SelectedLine, pianoViewModel.Entity.Oid);
                            break;
                        }
                    }
                };
            }
        }

        public bool CanAddPiano()
        {
            return this.ViewModel is ContractViewModel vm && vm.SelectedLine != null;
        }

        /// <summary>
        /// Only the first group defining PianoOid decides. A value of 0, or the -1 written after a
        /// partner change, disables editing, and any positive oid enables it.
        /// </summary>
        public bool CanEditPiano()
        {
            if (this.ViewModel is ContractViewModel contractDocVm && contractDocVm.SelectedLine != null)
            {
                foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                {
                    DynamicProperty dp = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "PianoOid");
                    if (dp != null)
                    {
                        int pianoOid = (int)contractDocVm.SelectedLine.GetType().GetProperty(dp.PropertyName).GetValue(contractDocVm.SelectedLine);
                        return pianoOid > 0;
                    }
                }
            }

            return false;
        }

        [Command(CanExecuteMethodName = nameof(CanEditPiano))]
        public void EditPiano()
        {
            // Relies on CanEditPiano having checked the view model type and the selection, then
            // opens the piano whose oid is stored on the selected line.
            ContractViewModel contractDocVm = (ContractViewModel)this.ViewModel;
            foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
            {
                DynamicProperty dp = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "PianoOid");
                if (dp != null)
                {
                    int pianoOid = (int)contractDocVm.SelectedLine.GetType().GetProperty(dp.PropertyName).GetValue(contractDocVm.SelectedLine);
                    GeneralViewModelHelper.EditXpoObject<Piano>(pianoOid, this.ViewModel.DocumentManagerService, this.ViewModel);
                    break;
                }
            }
        }
        #endregion

        #region Text
        public override string GenerateLastInvoiceText()
        {
            // Stays empty when no POCO line is flagged or the flagged line has no item.
            string strText = string.Empty;

            // Each group with a MainLine property rebuilds the text, so the last such group
            // decides the result.
            foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
            {
                DynamicProperty mainLineProperty = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "MainLine");
                if (mainLineProperty != null)
                {
                    Contract entityContract = (Contract)this.EntityExtension.Entity;
                    // The null check comes before the bool cast, so lines whose flag is unset are
                    // skipped instead of cast.
                    IContractLine line = entityContract.LinesPoco.FirstOrDefault(x => x.GetType().GetProperty(mainLineProperty.PropertyName).GetValue(x) != null && (bool)x.GetType().GetProperty(mainLineProperty.PropertyName).GetValue(x));
                    if (line != null && line.Item != null)
                    {
                        // Example: contract "C01" with item "P100", manufacturer "Acme" and one
                        // tracking line gives "Pour le contrat C01, l'article P100 Acme. N° de
                        // série(s)/lot(s) : " followed by the line's TrackingNumber and a dot.
                        strText = "Pour le contrat " + entityContract.Code + ", l'article " + line.Item.Code;
                        if (line.Item.Manufacturer != null)
                            strText += " " + line.Item.Manufacturer?.Name + ".";

                        if (line.TrackingLinesPoco.Count > 0)
                            strText += " N° de série(s)/lot(s) : " + line.TrackingNumber + ".";
                    }
                }
            }

            return strText;
        }
        #endregion

        /// <summary>
        /// A non-Contract entity requests nothing. Otherwise the view model builds the view and
        /// hands it to OnPianosGenerated.
        /// </summary>
        public void GeneratePianos(CriteriaOperator critOperator, int? templateOid)
        {
            Contract entityContract = this.EntityExtension.Entity as Contract;
            if (entityContract != null)
            {
                if (entityContract.Partner == null)
                {
                    this.ViewModel.GetXPView(typeof(Piano), critOperator, templateOid, OnPianosGenerated);
                }
                else
                {
                    // Example: the caller's [Brand] = 'X' with PartnerOid 12 becomes ([Brand] =
                    // 'X') And ([Partner] = 12), limiting pianos to the contract's partner.
                    critOperator = (new GroupOperator(GroupOperatorType.And, critOperator, new BinaryOperator("Partner", entityContract.PartnerOid)));
                    this.ViewModel.GetXPView(typeof(Piano), critOperator, templateOid, OnPianosGenerated);
                }
            }
        }

        /// <summary>
        /// Compares by Oid against the first flagged line in the view model's POCO lines. Returns
        /// false when no line is flagged or no MainLine property exists.
        /// </summary>
        public bool IsMainLine(IContractLine line)
        {
            var vm = this.ViewModel as ContractViewModel;

            foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
            {
                DynamicProperty mainLineProperty = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "MainLine");
                if (mainLineProperty != null)
                {
                    var currentLine = vm.Entity.LinesPoco.FirstOrDefault(x => (bool)x.GetType().GetProperty(mainLineProperty.PropertyName).GetValue(x));
                    if (currentLine == null)
                        return false;

                    return (currentLine.Oid == line.Oid);

                }
            }
            return false;
        }

        public override void OnAfterEntityLoaded()
        {
            foreach (IContractLine line in ((Contract)this.EntityExtension.Entity).LinesPoco)
            {
                foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                {
                    // Only lines whose type derives from ContractLine are handled here. A line of
                    // exactly ContractLine is skipped.
                    if (line.GetType().IsSubclassOf(typeof(ContractLine)))
                    {
                        List<DynamicProperty> props = kvPair.Value;
                        foreach (DynamicProperty dp2 in props)
                        {
                            if (dp2.PropertyExtensionName.Equals("Piano"))
                            {
                                // Lines without a Piano keep their current PianoOid.
                                if (line.GetType().GetProperty(dp2.PropertyName).GetValue(line) is Piano piano)
                                {
                                    DynamicProperty dp3 = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "PianoOid");
                                    if (dp3 != null)
                                    {
                                        line.GetType().GetProperty(dp3.PropertyName).SetValue(line, piano.Oid);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Second pass: the entity member named after the MainLine property holds the persisted
            // main line. Its POCO counterpart, matched by Oid, is flagged true, and the entity's
            // Changed event is then hooked for Partner edits.
            foreach (KeyValuePair<Type, List<DynamicProperty>> kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
            {
                foreach (DynamicProperty dp2 in kvPair.Value)
                {
                    if (dp2.PropertyExtensionName.Equals("MainLine"))
                    {
                        // A null reference leaves every flag as loaded.
                        ContractLineXpo line = (ContractLineXpo)this.EntityExtension.Entity.GetMemberValue(dp2.PropertyName);

                        if (line != null)
                        {
                            IContractLine docLine = ((Contract)this.EntityExtension.Entity).LinesPoco.FirstOrDefault(x => x.Oid == line.Oid);
                            if (docLine != null)
                            {
                                docLine.GetType().GetProperty(dp2.PropertyName).SetValue(docLine, true);
                            }
                        }
                    }
                }
            }

            ((Contract)this.EntityExtension.Entity).Changed += ContractViewModelExtension_Changed;
            base.OnAfterEntityLoaded();
        }

        /// <summary>
        /// Turns the editing state back into persistable state before the base save. PianoOid
        /// values become Piano objects, occasion items are chained to this contract, and the
        /// entity's MainLine member is cleared for AfterSaveCore to rebuild.
        /// </summary>
        public override bool SaveCore()
        {
            try
            {
                foreach (IContractLine currentLine in ((Contract)this.EntityExtension.Entity).LinesPoco)
                {
                    // The cast expects every POCO line to be a ContractLine.
                    ContractLine xpContractLine = (ContractLine)currentLine;
                    foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                    {
                        foreach (DynamicProperty dp in kvPair.Value)
                        {
                            if (dp.PropertyExtensionName.Equals("PianoOid"))
                            {
                                // Non-positive oids, including the -1 written after a partner
                                // change, leave the line's Piano object as it is.
                                if (xpContractLine.GetType().GetProperty(dp.PropertyName).GetValue(xpContractLine) is int pianoOid && pianoOid > 0)
                                {
                                    // Looked up in the entity's own session, so the piano and the
                                    // line share a session.
                                    Piano piano = this.EntityExtension.Entity.Session.GetObjectByKey<Piano>(pianoOid);

                                    DynamicProperty dp2 = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "Piano");
                                    if (dp2 != null)
                                    {
                                        xpContractLine.GetType().GetProperty(dp2.PropertyName).SetValue(xpContractLine, piano);
                                    }
                                }
                            }
                        }
                    }

                    // For items that ItemHelper.IsOccasion accepts, the contract owning the item's
                    // OccasionContractLine gets this contract as its NextOccasionContract.
                    if (xpContractLine.Item != null && ItemHelper.IsOccasion(xpContractLine.Item))
                    {
                        ContractLineXpo xpLine = (ContractLineXpo)XpoTool.Instance.GetMemberValue(xpContractLine.Item, "OccasionContractLine");
                        if(xpLine != null)
                        {
                            XpoTool.Instance.SetMemberValue(xpLine.Document, "NextOccasionContract", this.EntityExtension.Entity);
                        }
                    }
                }

                foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                {
                    foreach (DynamicProperty dp in kvPair.Value)
                    {
                        if (dp.PropertyExtensionName.Equals("MainLine"))
                        {
                            // Cleared before base.SaveCore. AfterSaveCore sets it again from the
                            // flagged line only after a successful save.
                            this.EntityExtension.Entity.SetMemberValue(dp.PropertyName, null);
                        }
                    }
                }

                return base.SaveCore();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown: the user sees its message and the caller receives
                // false.
                MessageBox.Show("Erreur sauvegarde : " + ex.Message, "Erreur sauvegarde", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Checks in order: a selected line, an item on that line, and an item tracking type other
        /// than Pump. Each failure shows a message and stops.
        /// </summary>
        public void SetMainLine()
        {
            var vm = (ContractViewModel)this.ViewModel;
            if (vm != null)
            {
                if (vm.SelectedLine != null)
                {
                    if (vm.SelectedLine.Item == null)
                    {
                        AppGescom.ValidationService.ShowAndLog("Impossible de sélectionner cette ligne comme ligne principale car elle ne comporte par d'article !", null);
                        return;
                    }

                    if (vm.SelectedLine.Item.TrackingType == EItemTrackingType.Pump)
                    {
                        AppGescom.ValidationService.ShowAndLog("Impossible de sélectionner cette ligne comme ligne principale car elle est liée à un article Pump et non Série/Lot!", null);
                        return;
                    }

                    foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                    {
                        DynamicProperty mainLineProperty = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "MainLine");
                        if (mainLineProperty != null)
                        {
                            // The previously flagged line is unflagged first, so the selected line
                            // ends up the only flagged line in that group.
                            var cline = vm.Entity.LinesPoco.FirstOrDefault(x => (bool)x.GetType().GetProperty(mainLineProperty.PropertyName).GetValue(x));
                            if (cline != null)
                            {
                                cline.GetType().GetProperty(mainLineProperty.PropertyName).SetValue(cline, false);
                            }

                            vm.SelectedLine.GetType().GetProperty(mainLineProperty.PropertyName).SetValue(vm.SelectedLine, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attached in OnAfterEntityLoaded and reacts only to the Partner property.
        /// </summary>
        private void ContractViewModelExtension_Changed(object sender, ObjectChangeEventArgs e)
        {
            if (e.PropertyName == "Partner")
            {
                foreach (ILine item in ((Contract)this.EntityExtension.Entity).LinesPoco)
                {
                    foreach (var kvPair in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(ContractLine)))
                    {
                        foreach (DynamicProperty dp in kvPair.Value)
                        {
                            if (dp.PropertyExtensionName.Equals("PianoOid"))
                            {
                                // The cast expects PianoOid to hold an int on every line.
                                int pianoOid = (int)item.GetType().GetProperty(dp.PropertyName).GetValue(item);
                                if (pianoOid > 0)
                                {
                                    DynamicProperty dp2 = kvPair.Value.FirstOrDefault(x => x.PropertyExtensionName == "Piano");
                                    // -1 marks the link as removed, which CanEditPiano and
                                    // SaveCore treat as no piano. The Piano object is also set to
                                    // null to match.
                                    item.GetType().GetProperty(dp.PropertyName).SetValue(item, -1);
                                    if (dp2 != null)
                                    {
                                        item.GetType().GetProperty(dp2.PropertyName).SetValue(item, null);
                                    }
                                }
                            }
                        }
                    }
                }

                // Raised once after all lines are reset, even when no line had a piano.
                this.PartnerChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Used as the callback for GetXPView; wraps the generated view in XPViewGeneratedEventArgs
        /// for PianosGenerated listeners.
        /// </summary>
        protected void OnPianosGenerated(XPView view)
        {
            this.PianosGenerated?.Invoke(this, new Framework.Commons.CustomEventArgs.XPViewGeneratedEventArgs(view));
        }

        /// <summary>
        /// Internal, so only code in this assembly can subscribe.
        /// </summary>
        internal event EventHandler PartnerChanged;
    }
}
