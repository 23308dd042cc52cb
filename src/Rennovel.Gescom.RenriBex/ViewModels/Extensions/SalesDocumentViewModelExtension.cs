/*
 * Extends a sales document view model with piano and tune handling for its lines. A line's piano
 * and tune are reached through dynamic properties registered for SalesDocumentLine in
 * DynamicPropertyHelper. These are looked up by extension name (PianoOid, Piano, TuneOid, Tune)
 * and read or written by reflection. Commands open piano or tune editors for the selected line and
 * write the saved object's Oid back into that line. Loading copies each line's Piano and Tune
 * references into their Oid properties, and SaveCore turns the Oids back into objects and, for
 * customer invoices and supplier credits, creates or updates tracked pianos. A partner change, or
 * an item change on the selected line, resets piano Oids to -1, and these changes are relayed
 * through internal events.
 */
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.DataObjectHelpers.Common;
using Rennovel.Framework.Business.DataObjectHelpers.Documents;
using Rennovel.Framework.Business.DataObjectHelpers.General;
using Rennovel.Framework.Business.ViewModels;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.Constants;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Commons.Exceptions;
using Rennovel.Framework.Commons.ReflectionHelper;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Classes;
using Rennovel.Gescom.RenriBex.Helpers;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions.CustomEventArgs;
using Rennovel.Gescom.RenriBex.ViewModels.Helpers;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rennovel.Framework.Business.Controllers.Singles.BaseViewModels;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class SalesDocumentViewModelExtension : SingleViewModelExtension<SalesDocument>, ISalesDocumentExtension
    {
        /// <summary>
        /// Name of the computed view column that PopulateAdditionalProperties builds from the
        /// tuner's name and the visit date and time.
        /// </summary>
        internal const string TunerNameAndDate = "TunerNameAndDateVisit";

        /// <summary>
        /// Extra view columns owned by this extension. They are filled once in the constructor and
        /// added both to ViewProperties and, through ViewModel_XPViewAddProperties, to the tune
        /// views requested by GenerateTunes.
        /// </summary>
        private List<ViewProperty> _viewProperties;
        /// <summary>
        /// The list must exist before PopulateAdditionalProperties runs, because that override
        /// appends to it; its contents are then copied into the inherited ViewProperties.
        /// </summary>
        public SalesDocumentViewModelExtension()
        {
            _viewProperties = new List<ViewProperty>();
            PopulateAdditionalProperties();
            ViewProperties.AddRange(_viewProperties);
        }

        public delegate void PianoCreatedDelegate(object sender, PianoCreatedEventArgs e);

        /// <summary>
        /// Raised by CreatePiano after a line's piano reference has been set, carrying that line.
        /// </summary>
        public event PianoCreatedDelegate PianoCreated;

        /// <summary>
        /// Raised from the GetXPView callback started by GeneratePianos, carrying the resulting
        /// view.
        /// </summary>
        public event XPViewGenerated PianosGenerated;

        /// <summary>
        /// Raised from the GetXPView callback started by GenerateTunes, carrying the resulting
        /// view.
        /// </summary>
        public event XPViewGenerated TunesGenerated;

        /// <summary>
        /// ItemChanged, PartnerChanged, PianoChanged and SelectedLineChanged relay changes seen by
        /// this extension's own handlers to other code in the assembly.
        /// </summary>
        internal event EventHandler ItemChanged;

        internal event EventHandler PartnerChanged;

        internal event EventHandler PianoChanged;

        internal event EventHandler SelectedLineChanged;

        /// <summary>
        /// This is a hard cast and throws InvalidCastException when the host view model is not a
        /// BaseSalesDocumentViewModel, which is why the Can* methods test the type with a pattern
        /// instead.
        /// </summary>
        internal BaseSalesDocumentViewModel SalesDocVm => (BaseSalesDocumentViewModel)ViewModel;

        /// <summary>
        /// Opens a new piano editor pre-filled with the document's partner and the selected line's
        /// item. Once that piano is saved, its Oid is written into the line's PianoOid dynamic
        /// property.
        /// </summary>
        [Command(CanExecuteMethodName = nameof(CanAddPiano))]
        public void AddNewPiano()
        {
            SalesDocument entity = EntityExtension.Entity as SalesDocument;
            // The line is captured now so the saved piano's Oid goes to the line that was selected
            // when the command ran, even if the selection moves before the editor is saved.
            SalesDocumentLine selectedLine = SalesDocVm.SelectedLine;
            string designationItem = null;
            if (SalesDocVm.SelectedLine.Item != null)
                designationItem = (SalesDocVm.SelectedLine.Item).DescriptionResume;
            NewPianoData newPianoData = new NewPianoData(entity.PartnerOid, designationItem, SalesDocVm.SelectedLine.ItemOid);
            IDocument doc = GeneralViewModelHelper.AddNewXpoObject<Piano>(ViewModel.DocumentManagerService, ViewModel, newPianoData, null);
            PianoViewModel pianoVM = doc.Content as PianoViewModel;
            if (pianoVM != null)
            {
                pianoVM.EntitySaved += (object sender, EventArgs e) =>
                {
                    // Only the first registered PianoOid property is written, since the loop
                    // breaks after it; nothing is written if none is registered.
                    foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                    {
                        DynamicProperty dynamicPiano = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                        if (dynamicPiano != null)
                        {
                            selectedLine.GetType().GetProperty(dynamicPiano.PropertyName).SetValue(selectedLine, pianoVM.Entity.Oid);
                            break;
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Resolves the piano referenced by the selected line's PianoOid and opens a new tune
        /// editor for it. If no piano is found, for example when PianoOid is -1, no editor opens.
        /// </summary>
        [Command(CanExecuteMethodName = nameof(CanAddTune))]
        public void AddNewTune()
        {
            Piano selectedPiano = null;
            SalesDocumentLine selectedLine = SalesDocVm.SelectedLine;
            foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
            {
                DynamicProperty dynamicPiano = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                if (dynamicPiano != null)
                {
                    int pianoOid = (int)SalesDocVm.SelectedLine.GetType().GetProperty(dynamicPiano.PropertyName).GetValue(SalesDocVm.SelectedLine);
                    // The Oid is resolved in the view model's unit of work, and the first
                    // registered PianoOid property wins.
                    selectedPiano = SalesDocVm.UnitOfWork.GetObjectByKey<Piano>(pianoOid);
                    break;
                }
            }
            if(selectedPiano != null)
            {
                IDocument doc = GeneralViewModelHelper.AddNewXpoObject<Tune>(ViewModel.DocumentManagerService, ViewModel, selectedPiano, null);
                TuneViewModel tuneVm = doc.Content as TuneViewModel;
                if (tuneVm != null)
                {
                    // As in AddNewPiano, the saved tune's Oid goes into the TuneOid property of
                    // the line captured before the editor opened.
                    tuneVm.EntitySaved += (object sender, EventArgs e) =>
                    {
                        foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                        {
                            DynamicProperty dynamicTune = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.TuneOid));
                            if (dynamicTune != null)
                            {
                                selectedLine.GetType().GetProperty(dynamicTune.PropertyName).SetValue(selectedLine, tuneVm.Entity.Oid);
                                break;
                            }
                        }
                    };
                }
            }

        }

        /// <summary>
        /// Adding only needs a selected line on a sales document view model; unlike editing, it
        /// does not require an existing Oid.
        /// </summary>
        public bool CanAddPiano()
        {
            return ViewModel is BaseSalesDocumentViewModel salesDocVm && salesDocVm.SelectedLine != null;
        }

        public bool CanAddTune()
        {
            return ViewModel is BaseSalesDocumentViewModel salesDocVm && salesDocVm.SelectedLine != null;
        }

        /// <summary>
        /// Returns true only when the first registered PianoOid property of the selected line holds
        /// a positive Oid. Both -1 and 0 count as no piano, and a missing registration returns
        /// false.
        /// </summary>
        public bool CanEditPiano()
        {
            BaseSalesDocumentViewModel salesDocVm = ViewModel as BaseSalesDocumentViewModel;
            if (salesDocVm == null || salesDocVm.SelectedLine == null)
                return false;
            foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
            {
                DynamicProperty dynamicPiano = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                if (dynamicPiano != null)
                {
                    int pianoOid = (int)salesDocVm.SelectedLine.GetType().GetProperty(dynamicPiano.PropertyName).GetValue(salesDocVm.SelectedLine);
                    return pianoOid > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as CanEditPiano, applied to the first registered TuneOid property.
        /// </summary>
        public bool CanEditTune()
        {
            BaseSalesDocumentViewModel salesDocVm = ViewModel as BaseSalesDocumentViewModel;
            if (salesDocVm == null || salesDocVm.SelectedLine == null)
                return false;
            foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
            {
                DynamicProperty dynamicTune = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.TuneOid));
                if (dynamicTune != null)
                {
                    int pianoOid = (int)salesDocVm.SelectedLine.GetType().GetProperty(dynamicTune.PropertyName).GetValue(salesDocVm.SelectedLine);
                    return pianoOid > 0;
                }
            }
            return false;

        }

        /// <summary>
        /// Opens the existing piano whose Oid is stored on the selected line; the command is
        /// enabled through CanEditPiano only when that Oid is positive.
        /// </summary>
        [Command(CanExecuteMethodName = nameof(CanEditPiano))]
        public void EditPiano()
        {
            BaseSalesDocumentViewModel salesDocVm = (BaseSalesDocumentViewModel)ViewModel;
            foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
            {
                DynamicProperty dynamicPiano = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                if (dynamicPiano != null)
                {
                    int pianoOid = (int)salesDocVm.SelectedLine.GetType().GetProperty(dynamicPiano.PropertyName).GetValue(salesDocVm.SelectedLine);
                    GeneralViewModelHelper.EditXpoObject<Piano>(pianoOid, ViewModel.DocumentManagerService, ViewModel);
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the existing tune whose Oid is stored on the selected line; the command is enabled
        /// through CanEditTune only when that Oid is positive.
        /// </summary>
        [Command(CanExecuteMethodName = nameof(CanEditTune))]
        public void EditTune()
        {
            BaseSalesDocumentViewModel salesDocVm = (BaseSalesDocumentViewModel)ViewModel;
            foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
            {
                DynamicProperty dynamicTune = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.TuneOid));
                if (dynamicTune != null)
                {
                    int tuneOid = (int)salesDocVm.SelectedLine.GetType().GetProperty(dynamicTune.PropertyName).GetValue(salesDocVm.SelectedLine);
                    GeneralViewModelHelper.EditXpoObject<Tune>(tuneOid, ViewModel.DocumentManagerService, ViewModel);
                    break;
                }
            }
        }

        /// <summary>
        /// Requests a piano view through GetXPView, narrowing the caller's criteria to the
        /// document's partner when one is set. The result arrives through OnPianosGenerated and the
        /// PianosGenerated event. Nothing is requested when the entity is not a SalesDocument.
        /// </summary>
        public void GeneratePianos(CriteriaOperator critOperator, int? templateOid)
        {
            SalesDocument document = EntityExtension.Entity as SalesDocument;
            if (document != null)
            {
                //document.Partner can be null on initial entitycreation
                if (document.Partner != null)
                {
                    // Example: caller criteria C with partner Oid 7 become C AND Partner = 7.
                    critOperator = new GroupOperator(GroupOperatorType.And, critOperator, new BinaryOperator("Partner", document.PartnerOid));
                }
                BaseSalesDocumentViewModel viewModel = (BaseSalesDocumentViewModel)ViewModel;
                ViewModel.GetXPView(typeof(Piano), critOperator, templateOid, OnPianosGenerated);
            }
        }

        /// <summary>
        /// Requests the tunes of the piano stored on the selected line. With no selected line, or
        /// with a PianoOid not above zero, no view is requested and TunesGenerated is not raised.
        /// </summary>
        public void GenerateTunes(CriteriaOperator critOperator, int? templateOid)
        {
            int pianoOid = -1;
            BaseSalesDocumentViewModel viewModel = (BaseSalesDocumentViewModel)ViewModel;
            if (viewModel.SelectedLine != null)
            {
                // The handler that adds this extension's extra columns is attached just before
                // GetXPView and detached right after, so it only receives XPViewAddProperties
                // events raised before that call returns.
                ViewModel.XPViewAddProperties += ViewModel_XPViewAddProperties;
                foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                {
                    DynamicProperty dynamicPiano = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                    if (dynamicPiano != null)
                    {
                        pianoOid = (int)viewModel.SelectedLine.GetType().GetProperty(dynamicPiano.PropertyName).GetValue(viewModel.SelectedLine);
                        break;
                    }
                }
                if (pianoOid > 0)
                {
                    // Tune.Piano is compared with the Oid; for example, PianoOid 12 gives C AND
                    // Piano = 12.
                    critOperator = new GroupOperator(GroupOperatorType.And, critOperator, new BinaryOperator(nameof(Tune.Piano), pianoOid));
                    ViewModel.GetXPView(typeof(Tune), critOperator, templateOid, OnTunesGenerated);
                }
                ViewModel.XPViewAddProperties -= ViewModel_XPViewAddProperties;
            }
        }

        /// <summary>
        /// After load, copies the Oid of each line's Piano and Tune references into the matching
        /// PianoOid and TuneOid dynamic properties, which the commands and handlers read. Lines
        /// without a reference keep their current Oid value.
        /// </summary>
        public override void OnAfterEntityLoaded()
        {
            foreach (ILine line in ((SalesDocument)EntityExtension.Entity).LinesPoco)
            {
                foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                {
                    // IsSubclassOf is strict, so only lines whose runtime type derives from
                    // SalesDocumentLine are processed; a plain SalesDocumentLine instance is
                    // skipped.
                    if (line.GetType().IsSubclassOf(typeof(SalesDocumentLine)))
                    {
                        foreach (DynamicProperty dynamicProperty in keyValue.Value)
                        {
                            if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.Piano)))
                            {
                                Piano piano = line.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(line) as Piano;
                                if (piano != null)
                                {
                                    DynamicProperty dynamicOid = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                                    if (dynamicOid != null)
                                    {
                                        line.GetType().GetProperty(dynamicOid.PropertyName).SetValue(line, piano.Oid);
                                    }
                                }
                            }
                            else if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.Tune)))
                            {
                                Tune tune = line.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(line) as Tune;
                                if (tune != null)
                                {
                                    DynamicProperty dynamicOid = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.TuneOid));
                                    if (dynamicOid != null)
                                    {
                                        line.GetType().GetProperty(dynamicOid.PropertyName).SetValue(line, tune.Oid);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ((SalesDocument)EntityExtension.Entity).Changed += SalesDocumentViewModelExtension_Changed;
            // A document linked to a leasing line is flagged IsSystem on its view model.
            LeasingLineXpo leasingLineXpo = (LeasingLineXpo)XpoTool.Instance.GetMemberValue(EntityExtension.Entity, "LeasingLine");

            if (leasingLineXpo != null)
            {
                ViewModel.IsSystem = true;
            }

            base.OnAfterEntityLoaded();

            // Attached after the base load, so SalesDocVm_SelectedLineChanged starts tracking item
            // and piano changes on whichever line is selected from then on.
            SalesDocVm.SelectedLineChanged += SalesDocVm_SelectedLineChanged;
        }

        /// <summary>
        /// After saving, checks that each line's PianoOid and TuneOid still equal the Oids of its
        /// Piano and Tune references. Any mismatch is logged to the console and the Oid is
        /// overwritten with the reference's value; lines without a reference are left as they are.
        /// </summary>
        public override void OnEntitySaved()
        {
            base.OnEntitySaved();
            foreach (ILine line in ((SalesDocument)EntityExtension.Entity).LinesPoco)
            {
                foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                {
                    if (line.GetType().IsSubclassOf(typeof(SalesDocumentLine)))
                    {
                        foreach (DynamicProperty dynamicProperty in keyValue.Value)
                        {
                            if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.Piano)))
                            {
                                Piano piano = line.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(line) as Piano;
                                if (piano != null)
                                {
                                    DynamicProperty dynamicOid = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                                    if (dynamicOid != null)
                                    {
                                        //Ajout d'un test anormal, jamais rencontré mais on sait jamais
                                        if (((int)line.GetType().GetProperty(dynamicOid.PropertyName).GetValue(line)) != piano.Oid)
                                        {
                                            System.Console.WriteLine($"ViewModel Piano not the same : {piano.Oid} old : {(int)line.GetType().GetProperty(dynamicOid.PropertyName).GetValue(line)} ");
                                            line.GetType().GetProperty(dynamicOid.PropertyName).SetValue(line, piano.Oid);
                                        }
                                    }
                                }
                            }
                            else if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.Tune)))
                            {
                                Tune tune = line.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(line) as Tune;
                                if (tune != null)
                                {
                                    DynamicProperty dynamicOid = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.TuneOid));
                                    if (dynamicOid != null)
                                    {
                                        //Ajout d'un test anormal, jamais rencontré mais on sait jamais
                                        if (((int)line.GetType().GetProperty(dynamicOid.PropertyName).GetValue(line)) != tune.Oid)
                                        {
                                            System.Console.WriteLine($"ViewModel Tune not the same : {tune.Oid} old : {(int)line.GetType().GetProperty(dynamicOid.PropertyName).GetValue(line)} ");
                                            line.GetType().GetProperty(dynamicOid.PropertyName).SetValue(line, tune.Oid);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            }

            // Resets ListChanged once the line Oids have been reconciled with their references.
            SalesDocVm.ListChanged = false;
        }

        /// <summary>
        /// Adds the tuner-and-visit column. Example: with visit day 3, month 4, hour 9 and minute
        /// 5, the expression yields the tuner's first and last name, then " le 3/4/" and the year,
        /// then " à 9:5". Each part goes through ToStr, so numbers are not zero-padded.
        /// </summary>
        public override void PopulateAdditionalProperties()
        {
            base.PopulateAdditionalProperties();

            CriteriaOperator critTunerNameAndDateVisit = CriteriaOperator.Parse("CONCAT([Tuner.FirstName], ' ', [Tuner.LastName], ' le ', ToStr(GetDay([DateVisit])), '/', ToStr(GetMonth([DateVisit])),'/', ToStr(GetYear([DateVisit])) , ' à ', ToStr(GetHour([DateVisit])), ':', ToStr(GetMinute([DateVisit])))");
            _viewProperties.Add(new ViewProperty(TunerNameAndDate, SortDirection.None, critTunerNameAndDateVisit, false, true));
        }

        /// <summary>
        /// Called each time the selected line changes, from SalesDocVm_SelectedLineChanged.
        /// </summary>
        protected void OnNeedPianosRefresh()
        {
            NeedPianosRefresh?.Invoke(this, new EventArgs());
        }

        public event EventHandler NeedPianosRefresh;

        /// <summary>
        /// Before the base save, turns each line's positive PianoOid and TuneOid into Piano and
        /// Tune objects from the entity's session and stores them in the reference properties. This
        /// way the persisted references match the Oids the user edited.
        /// </summary>
        public override bool SaveCore()
        {
            try
            {
                SalesDocument salesDocument = (SalesDocument)EntityExtension.Entity;
                //On met a jour le piano
                foreach (SalesDocumentLine line in salesDocument.LinesPoco)
                {
                    foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                    {
                        foreach (DynamicProperty dynamicProperty in keyValue.Value)
                        {
                            if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.PianoOid)))
                            {
                                // "as int?" gives null when the value is null or not an int, so
                                // only positive Oids are resolved; -1 and 0 leave the reference
                                // unchanged.
                                int? pianoOid = line.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(line) as int?;
                                if (pianoOid != null && pianoOid > 0)
                                {
                                    Piano piano = EntityExtension.Entity.Session.GetObjectByKey<Piano>(pianoOid.Value);
                                    DynamicProperty dynamicPiano = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.Piano));
                                    if (dynamicPiano != null)
                                    {
                                        line.GetType().GetProperty(dynamicPiano.PropertyName).SetValue(line, piano);
                                    }
                                }
                            }
                            else if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.TuneOid)))
                            {
                                int? tuneOid = line.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(line) as int?;
                                if (tuneOid != null && tuneOid > 0)
                                {
                                    Tune tune = EntityExtension.Entity.Session.GetObjectByKey<Tune>(tuneOid.Value);
                                    DynamicProperty dynamicTune = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.Tune));
                                    if (dynamicTune != null)
                                    {
                                        line.GetType().GetProperty(dynamicTune.PropertyName).SetValue(line, tune);
                                    }
                                }
                            }
                        }
                        //Si achat et article matériel
                        if (salesDocument.Type == EDocumentType.CustomerInvoiceAccounting)
                        {
                            // For customer invoices, a line whose item is an occasion item with an
                            // occasion contract line records this invoice as NextOccasionInvoice
                            // on that contract line's document.
                            if (line.Item != null)
                            {
                                if (line.Item.IsOccasion() == true)
                                {
                                    ContractLineXpo occasionContractLine = (ContractLineXpo)XpoTool.Instance.GetMemberValue(line.Item, "OccasionContractLine");
                                    if (occasionContractLine != null)
                                    {
                                        XpoTool.Instance.SetMemberValue(occasionContractLine.Document, "NextOccasionInvoice", EntityExtension.Entity);
                                    }
                                }
                            }
                        }
                    }
                    //Génération des pianos
                    if (salesDocument.Type == EDocumentType.CustomerInvoiceAccounting || salesDocument.Type == EDocumentType.SupplierCreditAccounting)
                    {
                        // Pianos are created or updated only for customer invoices and supplier
                        // credits, after the line's references have been set above.
                        GeneratePianosBasedOnLine(line);
                    }
                }
                return base.SaveCore();
            }
            catch (Exception ex)
            {
                // Any failure here, including from CreatePiano or the base save, is rethrown as
                // SavingExtensionException with the same message and the original exception as its
                // inner exception.
                throw new SavingExtensionException(ex.Message, ex);
            }
        }

        /// <summary>
        /// For each tracking line of the document line, reuses the piano already referenced by the
        /// line. Failing that, it uses one matching the tracking number, manufacturer and item, or
        /// else a new one in the view model's unit of work. A new piano takes the line's item, the
        /// tracking number and the CreatedAutomatically flag, and every piano gets the document's
        /// partner.
        /// </summary>
        private void CreatePiano(SalesDocumentLine line)
        {
            //On update tous les piano modifiables créer automatique
            foreach (ITrackingLineDispatch trackingLine in line.TrackingLinesPoco)
            {
                // The Oid is read on each pass, using the full PianoOid property name from
                // XpoTool.
                int pianoOid = (int)line.GetType().GetProperty(GetFullPianoOidPropertyName()).GetValue(line);
                Piano piano = null;
                if (pianoOid > 0)
                    piano = SalesDocVm.UnitOfWork.GetObjectByKey<Piano>(pianoOid);
                if (piano == null)
                {
                    piano = SalesDocVm.UnitOfWork.FindObject<Piano>(new GroupOperator(GroupOperatorType.And, new BinaryOperator(nameof(Piano.TrackingNumber), trackingLine.TrackingNumber), new BinaryOperator(nameof(Piano.Manufacturer), line.Item.ManufacturerOid), new BinaryOperator(nameof(Piano.Item), line.ItemOid)));
                    if (piano == null)
                        piano = new Piano(SalesDocVm.UnitOfWork);
                }
                PianoViewModel pianoVM = PianoViewModel.Create(piano);
                // An Oid below 1 marks a piano not yet persisted; an existing piano keeps its item
                // and tracking number.
                if (piano.Oid < 1)
                {
                    piano.ItemOid = line.ItemOid;
                    piano.TrackingNumber = trackingLine.TrackingNumber;
                    piano.CreatedAutomatically = true;
                }
                piano.PartnerOid = line.Document.PartnerOid;
                // ValidateEntity returns true when the entity has data errors. A failed piano
                // aborts with an exception, which SaveCore wraps.
                bool isDataError = pianoVM.ValidateEntity();
                if (!isDataError)
                {
                    pianoVM.Populate();
                    foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                    {
                        foreach (DynamicProperty dynamicProperty in keyValue.Value)
                        {
                            if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.PianoOid)))
                            {
                                DynamicProperty dynamicPiano = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.Piano));
                                if (dynamicPiano != null)
                                {
                                    // The line's piano reference is set once per tracking line, so
                                    // with several tracking lines the line ends up pointing at the
                                    // piano of the last one; PianoCreated fires each time.
                                    line.GetType().GetProperty(dynamicPiano.PropertyName).SetValue(line, piano);
                                    PianoCreated?.Invoke(this, new PianoCreatedEventArgs(line));
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception("La création ou mise à jour du piano a échoué ! Veuillez consultez les logs pour plus d'information");
                }
            }
        }

        /// <summary>
        /// Only tracked items of a piano family are handled. Supplier credits always go to
        /// CreatePiano, and so does a customer invoice line with no transfer associations.
        /// </summary>
        private void GeneratePianosBasedOnLine(SalesDocumentLine line)
        {
            if (line.Item != null && line.Item.Family != null && ElvirexDocumentViewModelHelper.IsPianoFamily(line.Item.Family.Code) && line.Item.TrackingType == EItemTrackingType.Tracking)
            {
                if (line.Document.Type == EDocumentType.SupplierCreditAccounting)
                {
                    CreatePiano(line);
                }
                else if (line.Document.Type == EDocumentType.CustomerInvoiceAccounting)
                {
                    if (line.TransferredLineAssociations.Count > 0)
                    {
                        foreach (DocumentLineAssociation association in line.TransferredLineAssociations)
                        {
                            // A transferred invoice line is handled for each association that
                            // targets this document, or has no target document Oid yet but targets
                            // this very line, and whose origin is not a supplier credit. For
                            // example, a line transferred from a supplier credit is skipped, and
                            // two qualifying associations call CreatePiano twice.
                            if ((association.TransferredDocumentOid == line.Document.Oid ||
                                (association.TransferredDocumentOid == 0 && association.TransferredLine == line)) &&
                                association.OriginDocumentType != EDocumentType.SupplierCreditAccounting)
                            {
                                CreatePiano(line);
                            }
                        }
                    }
                    else
                    {
                        CreatePiano(line);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by CreatePiano for reflection and by SelectedLine_PropertyChanged to recognise
        /// PianoOid change notifications.
        /// </summary>
        private string GetFullPianoOidPropertyName()
        {
            return XpoTool.Instance.GetFullPropertyName(nameof(IXpoLine.PianoOid));
        }

        /// <summary>
        /// Passed to GetXPView by GeneratePianos as its completion callback.
        /// </summary>
        protected void OnPianosGenerated(XPView view)
        {
            PianosGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view));
        }

        /// <summary>
        /// Passed to GetXPView by GenerateTunes as its completion callback.
        /// </summary>
        protected void OnTunesGenerated(XPView view)
        {
            TunesGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view));
        }

        /// <summary>
        /// When the document's partner changes, sets every line's positive PianoOid to -1, which
        /// the rest of the code treats as no piano, like any Oid not above zero. PartnerChanged is
        /// then raised.
        /// </summary>
        private void SalesDocumentViewModelExtension_Changed(object sender, ObjectChangeEventArgs e)
        {
            if (e.PropertyName == "Partner")
            {
                foreach (ILine line in ((SalesDocument)EntityExtension.Entity).LinesPoco)
                {
                    foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                    {
                        foreach (DynamicProperty dynamicProperty in keyValue.Value)
                        {
                            if (dynamicProperty.PropertyExtensionName.Equals(nameof(IXpoLine.PianoOid)))
                            {
                                int pianoOid = (int)line.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(line);
                                if (pianoOid > 0)
                                {
                                    DynamicProperty dynamicPianoOid = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                                    if (dynamicPianoOid != null)
                                    {
                                        line.GetType().GetProperty(dynamicPianoOid.PropertyName).SetValue(line, -1);
                                    }
                                }
                            }
                        }
                    }
                }
                PartnerChanged?.Invoke(this, new EventArgs());
            }
        }
        /// <summary>
        /// Detaching before attaching keeps the handler from being added twice to a line that is
        /// selected again. The change is then relayed with the original sender, and a piano refresh
        /// is requested.
        /// </summary>
        private void SalesDocVm_SelectedLineChanged(object sender, EventArgs e)
        {
            if (SalesDocVm != null && SalesDocVm.SelectedLine != null)
            {
                SalesDocVm.SelectedLine.PropertyChanged -= SelectedLine_PropertyChanged;
                SalesDocVm.SelectedLine.PropertyChanged += SelectedLine_PropertyChanged;
            }
            SelectedLineChanged?.Invoke(sender, e);
            OnNeedPianosRefresh();
        }

        /// <summary>
        /// A PianoOid change raises PianoChanged. An item change raises ItemChanged and sets the
        /// line's PianoOid to -1 when the referenced piano has an item different from the line's
        /// new item. For example, piano 12 with item 5 on a line switched to item 7 gives -1, while
        /// a piano with no item is kept.
        /// </summary>
        private void SelectedLine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == GetFullPianoOidPropertyName())
            {
                PianoChanged?.Invoke(this, new EventArgs());
            } 
            else if (e.PropertyName == nameof(SalesDocumentLine.Item))
            {
                ItemChanged?.Invoke(this, new EventArgs());
                int pianoOid = -1;
                DynamicProperty dynamicProperty = null;
                foreach (KeyValuePair<Type, List<DynamicProperty>> keyValue in DynamicPropertyHelper.DynamicProperties.Where(x => x.Key == typeof(SalesDocumentLine)))
                {
                    dynamicProperty = keyValue.Value.FirstOrDefault(x => x.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                    if (dynamicProperty != null)
                    {
                        pianoOid = (int)sender.GetType().GetProperty(dynamicProperty.PropertyName).GetValue(sender);
                        break;
                    }
                }
                if (pianoOid > 0)
                {
                    Piano piano = SalesDocVm.UnitOfWork.GetObjectByKey<Piano>(pianoOid);
                    if (piano != null)
                    {
                        if (piano.Item != null)
                        {
                            if (piano.ItemOid != ((SalesDocumentLine)sender).ItemOid)
                            {
                                sender.GetType().GetProperty(dynamicProperty.PropertyName).SetValue(sender, -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends this extension's extra columns, including TunerNameAndDate, to a view being
        /// built; attached only while GenerateTunes requests its view.
        /// </summary>
        private void ViewModel_XPViewAddProperties(object sender, XPViewAddPropertiesEventArgs e)
        {
            e.Properties.AddRange(_viewProperties);
        }
    }
}
