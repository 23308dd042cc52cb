/*
 * Edits one piano record and gathers the purchase, sales and stock document lines that reference
 * it into RopeDocs. For sales lines it also adds the tuner and visit date of the linked tune. When
 * the entity loads outside the designer, the lines are read and a change handler is attached; that
 * handler clears a location that belongs to another partner whenever the partner changes. The add
 * and edit commands open editors for related items, partners, locations and manufacturers, and
 * write the new object's key back once that editor saves. Saving first gives a new piano a code
 * from a counter, and the import methods reuse that save and the entity validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.Mvvm;

using Rennovel.Framework.Business;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Business.Controllers;

using Rennovel.Framework.Interfaces.Interfaces.ViewModel;
using Rennovel.Framework.Interfaces.Interfaces.Model;

using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;
using Rennovel.Gescom.RenriBex.Classes;
using DevExpress.Data.Filtering;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Interfaces.Enums;
using DevExpress.Mvvm.POCO;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Interfaces;
using DevExpress.Mvvm.DataAnnotations;
using System.Windows.Forms;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Framework.Business.XPO;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using System.IO;
using DevExpress.Xpo.DB;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.UI;
using System.ComponentModel.DataAnnotations;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;
using DevExpress.Mvvm.UI;
using Rennovel.Gescom.RenriBex.ViewModels.Generic;
using Rennovel.Framework.Business.Controllers.Singles;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Models.Datas;

namespace Rennovel.Gescom.RenriBex.ViewModels.Singles
{
    /// <summary>
    /// Description récapitulative de PianoViewModel.
    /// </summary>
    public class PianoViewModel : SingleEntityViewModel<Rennovel.Gescom.RenriBex.Models.Piano>, IExportImportAuthorized
    {
        /// <summary>
        /// Event which fires when a new set of each items is ready to fill any grib
        /// </summary>
        public event XPViewGenerated ItemsGenerated;
        /// <summary>
        /// Raised by OnLocationsGenerated with the view that GenerateLocations builds through
        /// GetXPView.
        /// </summary>
        public event XPViewGenerated LocationsGenerated;
        /// <summary>
        /// Raised by Entity_Changed after a Partner change, once any mismatched location has
        /// already been cleared.
        /// </summary>
        internal event EventHandler PartnerChanged;

        /// <summary>
        /// Fixed handles numbering the purchase (0), sales (1) and stock (2) views.
        /// </summary>
        public const int PurchaseViewHandle = 0;
        public const int SalesViewHandle = 1;
        public const int StockViewHandle = 2;
        /// <summary>
        /// Starts a new Piano in its own PUnitOfWork; both constructors create RopeDocs, because
        /// LoadDocuments clears it on every load.
        /// </summary>
        protected PianoViewModel() :
           base(new Rennovel.Gescom.RenriBex.Models.Piano(new PUnitOfWork()))
        {
            ropeDocs = new BindingList<RopeDocument>();
        }

        protected PianoViewModel(Rennovel.Gescom.RenriBex.Models.Piano piano)
            : base( piano)
        {
            ropeDocs = new BindingList<RopeDocument>();
        }

        /// <summary>
        /// Line selected in the documents grid; the "Ouvrir le document" action is enabled only
        /// while it, its Line and that line's Document are all non-null, and OpenDocument relies on
        /// that.
        /// </summary>
        public RopeDocument FocusedLine { get; set; }
        public Rennovel.Gescom.RenriBex.ViewModels.Collections.TuneCollectionViewModel TuneDetails
        {
            get
            {
                // Builds the tune collection filtered on Tune.Piano.Oid equal to this piano's
                // primary key, sharing this view model's unit of work; IsByOid is set to false on
                // every read of the property.
                var vm = GetDetailsCollectionViewModel<PianoViewModel, Tune, TuneCollectionViewModel>(x => x.TuneDetails, x => x.Piano.Oid, this.PrimaryKey, this.UnitOfWork);
                vm.IsByOid = false;
                return vm;
            }
        }
        public static PianoViewModel Create(Rennovel.Gescom.RenriBex.Models.Piano piano)
        {
            // ViewModelSource.Create builds the DevExpress POCO proxy, which turns the public
            // methods into bindable commands; this is why the constructors are protected.
            return ViewModelSource.Create<PianoViewModel>(() => new PianoViewModel(piano));
        }
        public void InitializeEntity()
        {
            this.InitializeNewEntity();
        }

        /// <summary>
        /// Set to true by OnParameterChanged when the opening parameter leaves the piano with an
        /// item (LockItem) or a partner (LockPartner).
        /// </summary>
        public bool LockItem { get; set; }
        public bool LockPartner { get; set; }
        private BindingList<RopeDocument> ropeDocs;
        public BindingList<RopeDocument> RopeDocs
        {
            get { return ropeDocs; }
            set { ropeDocs = value; }
        }

        protected override void EntityLoaded()
        {
            base.EntityLoaded();
            // Loading is skipped in the designer, where there is no session to query.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                LoadDocuments();
            this.Entity.Changed += Entity_Changed;
        }

        /// <summary>
        /// On a Partner change, drops the location if it belongs to a different partner; e.g.
        /// location PartnerOid 5 and new PartnerOid 7 sets Location to null. A null partner or a
        /// null location leaves the location as it is.
        /// </summary>
        private void Entity_Changed(object sender, DevExpress.Xpo.ObjectChangeEventArgs e)
        {
            if (e.PropertyName == "Partner")
            {
                if (this.Entity.Partner != null && this.Entity.Location != null)
                {
                    if (this.Entity.Location.PartnerOid != this.Entity.PartnerOid)
                        this.Entity.Location = null;
                }
                if (PartnerChanged != null)
                    PartnerChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Available only when the user has AddOrEdit rights on "DITEM".
        /// </summary>
        [Command(CanExecuteMethodName = "CanAddNewItem")]
        public void AddNewItem()
        {
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<Item>(this.DocumentManagerService, this, null);
            var itemViewModel = document.Content as ItemViewModel;
            if (itemViewModel != null)
            {
                // The item is created in its own editor; only after that editor saves is its Oid
                // copied into ItemOid, so a cancelled editor leaves the piano unchanged.
                itemViewModel.EntitySaved += (object sender, EventArgs e) =>
                {
                    this.Entity.ItemOid = ((Item)itemViewModel.Entity).Oid;
                };
            }
        }
        public void AddNewLocation()
        {
            // Passes this piano as the parameter, so the location editor receives the piano it is
            // being created for.
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<PianoLocation>(this.DocumentManagerService, this, this.Entity);
            var pianoLocationViewModel = document.Content as PianoLocationViewModel;
            if (pianoLocationViewModel != null)
            {
                pianoLocationViewModel.EntitySaved += (object sender, EventArgs e) =>
                {
                    this.Entity.LocationOid = ((PianoLocation)pianoLocationViewModel.Entity).Oid;
                };
            }
        }
        /// <summary>
        /// Gated by supplier rights (CanAddNewSupplier) and creates a partner of type
        /// EPartnerType.SUP; the saved partner's Oid becomes this piano's PartnerOid.
        /// </summary>
        [Command(CanExecuteMethodName = "CanAddNewSupplier")]
        public void AddNewCustomer()
        {
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<Partner>(this.DocumentManagerService, this, EPartnerType.SUP, null);
            var partnerViewModel = document.Content as PartnerViewModel;
            if (partnerViewModel != null)
            {
                partnerViewModel.EntitySaved += (object sender, EventArgs e) =>
                {
                    this.Entity.PartnerOid = partnerViewModel.Entity.Oid;
                };
            }
        }
        public void AddNewManufacturer()
        {
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<Manufacturer>(this.DocumentManagerService, this, null);
            var manufViewModel = document.Content as ManufacturerViewModel;
            if (manufViewModel != null)
            {
                manufViewModel.EntitySaved += (object sender, EventArgs e) =>
                {
                    this.Entity.ManufacturerOid = manufViewModel.Entity.Oid;
                };
            }
        }
        /// <summary>
        /// Only the first matching parameter kind is applied: an exact PartnerViewModelExtension,
        /// then a Partner, a NewPianoData (model, partner and item) or a string taken as the model.
        /// The base handler runs even for a null parameter.
        /// </summary>
        protected override void OnParameterChanged(object parameter)
        {
            if (parameter != null)
            {
                // Exact type comparison, so a subclass of PartnerViewModelExtension falls through
                // to the later checks.
                if (parameter.GetType() == typeof(PartnerViewModelExtension))
                {
                    PartnerViewModelExtension extension = (PartnerViewModelExtension)parameter;
                    this.Entity.PartnerOid = extension.EntityExtension.Entity.Oid;
                }
                else if (parameter as Partner != null)
                {
                    this.Entity.PartnerOid = (parameter as Partner).Oid;
                }
                else if (parameter as NewPianoData != null)
                {
                    NewPianoData data = parameter as NewPianoData;
                    this.Entity.Model = data.Model;
                    this.Entity.PartnerOid = data.PartnerOid;
                    this.Entity.ItemOid = data.ItemOid;
                }
                else if (parameter as string != null)
                {
                    this.Entity.Model = parameter as string;
                }
                // Runs whichever branch matched, so a piano that already had a partner or item
                // also gets its selectors locked.
                if (this.Entity.Partner != null)
                {
                    this.LockPartner = true;
                }
                if (this.Entity.Item != null)
                {
                    this.LockItem = true;
                }
            }
            base.OnParameterChanged(parameter);
        }
        protected override string GetTitleForNewEntity()
        {
            return "Nouveau Piano";
        }
        protected override string GetTitle()
        {
            // Code is only filled in at save for new pianos, so before that the title ends with an
            // empty or null code.
            return "Piano - " + this.Entity.Code;
        }
        /// <summary>
        /// Rebuilds RopeDocs from three queries that share one criterion, Piano equal to this
        /// piano's Oid, in the entity's session; rows are added as purchases ("Achat"), then sales
        /// ("Vente"), then stock ("Stock").
        /// </summary>
        private void LoadDocuments()
        {
            ropeDocs.Clear();
            CriteriaOperator operator1 = XpoTool.Instance.GetBinaryCriteria("Piano", Entity.Oid);
            XPCollection<PurchaseDocumentLineXpo> purchases = new XPCollection<PurchaseDocumentLineXpo>(Entity.Session, operator1);
            XPCollection<SalesDocumentLineXpo> sales = new XPCollection<SalesDocumentLineXpo>(Entity.Session, operator1);
            XPCollection<StockDocumentLineXpo> stocks = new XPCollection<StockDocumentLineXpo>(Entity.Session, operator1);

            foreach (var item in purchases)
            {
                RopeDocument rd = new RopeDocument("Achat", item);
                ropeDocs.Add(rd);
            }
            foreach (var item in sales)
            {
                // Reads the line's Tune member through XpoTool; the tuner name is "FirstName
                // LastName", empty when there is no tune or tuner, and DateFixed stays null
                // without a tune.
                Tune tune = (Tune)XpoTool.Instance.GetMemberValue(item, "Tune");
                RopeDocument rd = new RopeDocument("Vente", item);
                rd.TunerName = (tune != null && tune.Tuner != null) ? tune.Tuner.FirstName + " " + tune.Tuner.LastName : string.Empty;
                rd.DateFixed = tune != null ? tune.DateVisit : null;

                ropeDocs.Add(rd);
            }
            foreach (var item in stocks)
            {
                RopeDocument rd = new RopeDocument("Stock", item);
                ropeDocs.Add(rd);
            }
        }

        #region Populate/Save
        internal void Populate()
        {
            // Only a new piano with no code gets one, so a code typed by the user or set earlier
            // is kept; the counter name comes from GetFormattedName("CounterPiano") and the work
            // is done in this UnitOfWork.
            if (this.IsNew() && string.IsNullOrEmpty(Entity.Code))
            {
                Entity.Code = GeneralViewModelHelper.GetCodeAndUpdate(XpoTool.Instance.GetFormattedName("CounterPiano"), UnitOfWork);
            }
        }
        protected override bool SaveCore()
        {
            // The code is assigned before the base save so it is stored with the piano; when the
            // piano is nested in a parent that is itself new, this view model is broadcast through
            // Messenger before saving.
            Populate();
            if (this.IsNestedObjectOfNewlyCreatedParent)
            {
                Messenger.Default.Send<PianoViewModel>(this);
            }
            return base.SaveCore();
        }

        protected void OnItemsGenerated(XPView view)
        {
            if (ItemsGenerated != null)
                ItemsGenerated(this, new XPViewGeneratedEventArgs(view));
        }
        protected void OnLocationsGenerated(XPView view)
        {
            if (LocationsGenerated != null)
                LocationsGenerated(this, new XPViewGeneratedEventArgs(view));
        }
        public void GenerateItems(CriteriaOperator critOperator, int? templateOid)
        {
            // Restricts the offered items to the families whose Code is "Locations", "Occ",
            // "PiaAcou" or "PiaNum". Their Oids are read first and ANDed with the caller's
            // criterion, and the view is handed to OnItemsGenerated, which raises ItemsGenerated.
            List<string> ListCode = new List<string> { "Locations", "Occ", "PiaAcou", "PiaNum" };
            XPCollection<ItemFamily> data = new XPCollection<ItemFamily>(UnitOfWork, new InOperator("Code", ListCode));

            critOperator = new GroupOperator(GroupOperatorType.And, critOperator, new InOperator("Family", data.Select(x => x.Oid)));

            GetXPView(typeof(Item), critOperator, templateOid, OnItemsGenerated);
        }

        public void GenerateLocations(CriteriaOperator critOperator, int? templateOid)
        {
            // Without a partner every location matching the caller's criterion is offered; with
            // one, only locations whose Customer is this piano's PartnerOid, which is the same
            // match Entity_Changed enforces.
            if (this.Entity.Partner == null)
            {
                GetXPView(typeof(PianoLocation), critOperator, templateOid, OnLocationsGenerated);
            }
            else
            {
                critOperator = new GroupOperator(GroupOperatorType.And, critOperator, new BinaryOperator("Customer", this.Entity.PartnerOid));
                GetXPView(typeof(PianoLocation), critOperator, templateOid, OnLocationsGenerated);
            }
        }
        [Command(CanExecuteMethodName = "CanEditItem")]
        public void EditItem()
        {
            GeneralViewModelHelper.EditXpoObject<Item>(this.Entity.ItemOid, this.DocumentManagerService, this);
        }
        [Command(CanExecuteMethodName = "CanEditPartner")]
        public void EditCustomer()
        {
            GeneralViewModelHelper.EditXpoObject<Partner>(this.Entity.PartnerOid, this.DocumentManagerService, this);
        }
        public void EditLocation()
        {
            GeneralViewModelHelper.EditXpoObject<PianoLocation>(this.Entity.LocationOid, this.DocumentManagerService, this);
        }
        public void EditManufacturer()
        {
            GeneralViewModelHelper.EditXpoObject<Manufacturer>(this.Entity.ManufacturerOid, this.DocumentManagerService, this);
        }

        /// <summary>
        /// Command guards: item commands check "DITEM" and partner commands check "DSUPPL"; adding
        /// needs AddOrEdit rights and editing needs Edit rights.
        /// </summary>
        public bool CanAddNewItem()
        {
            return AppGescom.HasRights("DITEM", EPermissionDocumentAction.AddOrEdit);
        }
        public bool CanEditItem()
        {
            return AppGescom.HasRights("DITEM", EPermissionDocumentAction.Edit);
        }
        public bool CanAddNewSupplier()
        {
            return AppGescom.HasRights("DSUPPL", EPermissionDocumentAction.AddOrEdit);
        }
        public bool CanEditPartner()
        {
            return AppGescom.HasRights("DSUPPL", EPermissionDocumentAction.Edit);
        }

        protected override void CreateContextualActions()
        {
            base.CreateContextualActions();
            ActionBase openDocumentAction = new ActionBase() { Text = "Ouvrir le document" };
            // Re-evaluated on each ActionUpdate so the action can't run OpenDocument, which
            // dereferences FocusedLine.Line.Document without null checks.
            openDocumentAction.ActionUpdate += (object sender, EventArgs e) =>
            {
                ((ActionBase)sender).Enabled =
                            FocusedLine != null
                            && FocusedLine.Line != null
                            && FocusedLine.Line.Document != null;
            };
            openDocumentAction.ActionExecute += (object sender, EventArgs e) =>
            {
                OpenDocument();
            };

            ActionBase createTune = new ActionBase("Ajouter un accord");
            createTune.ActionExecute += (object sender, EventArgs e) => AddTune();

            ContextualActions.Add(openDocumentAction);
            ContextualActions.Add(createTune);
        }

        public void OpenDocument()
        {
            string nameView = null;
            // Picks the entity type from the document category (S sales, P purchase, K stock) and
            // the edit view name from the document type; any other category throws
            // NotImplementedException.
            switch (FocusedLine.Line.Document.CategType)
            {
                case EDocumentCategoryType.S:
                    nameView = DocumentViewModelHelper.GetEditViewName(FocusedLine.Line.Document.Type);
                    this.DocumentManagerService.ShowExistingEntityDocument<SalesDocument, int>(this, FocusedLine.Line.Document.Oid, nameView);
                    break;
                case EDocumentCategoryType.P:
                    nameView = DocumentViewModelHelper.GetEditViewName(FocusedLine.Line.Document.Type);
                    this.DocumentManagerService.ShowExistingEntityDocument<PurchaseDocument, int>(this, FocusedLine.Line.Document.Oid, nameView);
                    break;
                case EDocumentCategoryType.K:
                    nameView = DocumentViewModelHelper.GetEditViewName(FocusedLine.Line.Document.Type);
                    this.DocumentManagerService.ShowExistingEntityDocument<StockDocument, int>(this, FocusedLine.Line.Document.Oid, nameView);
                    break;
                default:
                    throw new NotImplementedException(" OpenDocument<TEntity>(GridView view, EDocumentCategoryType documentType) ");
            };
        }

        public void AddTune()
        {
            PianoGenericViewModel.AddTune(DocumentManagerService, this.Entity, this);
        }

        /// <summary>
        /// Reloads the document lines and the tune list, for example after a tune is added from
        /// here.
        /// </summary>
        public void Refresh()
        {
            this.LoadDocuments();
            this.TuneDetails.Refresh();
        }
        public bool SaveImport()
        {
            // Clears ShouldSave, then calls SaveCore directly, so code numbering and the Messenger
            // step still run for imported pianos.
            this.ShouldSave = false;
            return this.SaveCore();
        }

        public void HandleMatchedProperty(IMatchingProperty match, object value)
        {
        }

        /// <summary>
        /// Returns the sub-object unchanged and always allows the value to be written.
        /// </summary>
        public XPBaseObject HandleXpoObject(XPBaseObject subObject, IMatchingProperty match, object value, out bool canWriteValue)
        {
            canWriteValue = true;

            return subObject;
        }

        /// <summary>
        /// Runs the entity validation, collecting messages into the builder; on failure the import
        /// row is cancelled with those messages as the reason.
        /// </summary>
        public void ValidateImport(CancelWithReasonEventArgs e, object context)
        {
            StringBuilder sb = new StringBuilder();

            bool succes = this.Validate(sb);

            if (!succes)
            {
                e.Cancel = true;
                e.Reason = sb.ToString();
            }
        }
        #endregion
    }

}
