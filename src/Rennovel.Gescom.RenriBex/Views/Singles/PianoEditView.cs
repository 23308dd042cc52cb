/*
 * Edit form for a single piano record, kept in step with a PianoViewModel through the Fluent MVVM
 * bindings. The constructor wires view-model events, sets the entity type each lookup lists, and
 * builds a context popup menu from the action bar items; InitBindings then binds the editors to
 * entity properties, the tunes grid to TuneDetails commands and the history grid to RopeDocs.
 * Partner and manufacturer lists come from XpoViewTool loads, while item and location lists come
 * from view-model generator methods registered in OnShown, whose results return through the
 * ItemsGenerated and LocationsGenerated events. The tunes and history tabs are shown only when the
 * entity's Oid is above zero, checked at construction and again after each save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraRichEdit;
using DevExpress.Utils.MVVM;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Helpers;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.UserControls;
using Rennovel.Framework.Controls.UserControls.Grid;
using Rennovel.Framework.Controls.UserControls.Listings;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Classes;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using DevExpress.XtraEditors;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Framework.Interfaces.Enums;
using DevExpress.Data;
using DevExpress.XtraEditors.Mask;

namespace Rennovel.Gescom.RenriBex
{
    public class PianoEditView : BaseEditView<PianoViewModel, Piano>
    {
        #region Constants and Fields

        /// <summary>
        /// Context menu built in the constructor from ActionBarItems and shown at the cursor by
        /// DetailView_PopupMenuShowing.
        /// </summary>
        private PopupMenu menu;

        #endregion

        #region Constructors

        public PianoEditView()
        {
            this.InitializeComponent();
            // A partner change makes ViewModel_PartnerChanged reload the location lookup, whose
            // list depends on the partner.
            this.Fluent.ViewModel.PartnerChanged += this.ViewModel_PartnerChanged;
            // Set after InitializeComponent, so the designer's empty mask setting does not replace
            // this whole-number mask.
            this.spinConstructionYear.Properties.EditMask = "d";
            // Reads ViewModel.Entity.Oid, so the view model must already hold an entity when the
            // form is constructed.
            this.SetTabEnabled();
            this.ViewModel.EntitySaved += this.ViewModel_EntitySaved;
            // The tunes grid takes its column templates from the Tune class metadata, scoped to
            // the current user and user group.
            this.gridWithBar.SetTemplateInfos(
                XpoTool.Instance.Dictionary.GetClassInfo(typeof(Tune)),
                this.CurrentUserOid,
                this.CurrentUserGroupOid, false);
            this.lookupFieldManufacturer.Properties.DataSourceType = typeof(Manufacturer);
            this.lookUpFieldPartner.Properties.DataSourceType = typeof(Partner);
            this.lookupFieldItem.Properties.DataSourceType = typeof(Item);
            this.lookupLocation.Properties.DataSourceType = typeof(PianoLocation);
            // The item link is optional, so the item lookup accepts an empty value.
            this.lookupFieldItem.Properties.AllowNull();
            this.Fluent.ViewModel.LocationsGenerated += this.ViewModel_LocationsGenerated;
            this.Fluent.ViewModel.ItemsGenerated += this.ViewModel_ItemsGenerated;
            
            // Uses barManager, which exists only after InitializeComponent has run.
            this.menu = new PopupMenu(this.barManager);
            // Menu entries keep the order of ActionBarItems, and nothing is added when the list is
            // null or empty.
            if (ActionBarItems != null && ActionBarItems.Count > 0 )
            {
                foreach(var actionItem in ActionBarItems)
                {
                    this.menu.AddItem(actionItem.BarItem);
                }

                // The link found here is the one for ActionBarItems[0]; with items A, B and C, the
                // group separator is set on A's link.
                var lastLink = this.menu.ItemLinks.FirstOrDefault(x => x.Item == ActionBarItems[0].BarItem);
                if(lastLink != null)
                {
                    lastLink.BeginGroup = true;
                }
            }
        }

        /// <summary>
        /// The argument is ignored; this overload only runs the parameterless constructor.
        /// </summary>
        public PianoEditView(AppPerfPreLoad appPerfPreLoad) : this()
        {
        }


        void DetailView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            // Opens the shared action menu at the current mouse position, whatever grid cell
            // raised the event.
            this.menu.ShowPopup(MousePosition);
        }
        protected override void InitBindings()
        {
            base.InitBindings();
            
            // Two-way focus link: a focused row sets TuneDetails.SelectedEntity, and a
            // SelectedEntity set in the view model moves grid focus to the row FindRow returns.
            Fluent
                .WithEvent<ColumnView, FocusedRowObjectChangedEventArgs>(this.gridWithBar.View, "FocusedRowObjectChanged")
                .SetBinding(x => x.TuneDetails.SelectedEntity, args => args.Row as Tune,
                    (gView, entity) => gView.FocusedRowHandle = gView.FindRow(entity));

            // Only a left-button double click runs Edit, with the selected tune as its parameter;
            // single clicks and other buttons are filtered out.
            Fluent
                .WithEvent<RowCellClickEventArgs>(this.gridWithBar.View, "RowCellClick")
                .EventToCommand(x => x.TuneDetails.Edit(), x => x.TuneDetails.SelectedEntity,
                    args => args.Clicks == 2 && args.Button == MouseButtons.Left);

            // On every selection change, the whole grid selection is read back as Tune entities
            // into TuneDetails.Selection.
            Fluent
                .WithEvent<SelectionChangedEventArgs>(this.gridWithBar.View, "SelectionChanged")
                .SetBinding(x => x.TuneDetails.Selection, e => Rennovel.Framework.Controls.Grid.GridHelper.GetSelectedEntities<Tune>(this.gridWithBar.View));


            Fluent.BindCommand(this.gridWithBar.ToolBar.BtnRefresh, x => x.TuneDetails.Refresh());
            // Adding goes through the piano view model's AddTune, while refresh, edit and delete
            // go to TuneDetails.
            Fluent.BindCommand(this.gridWithBar.ToolBar.BtnAdd, x => x.AddTune());
            Fluent.BindCommand(this.gridWithBar.ToolBar.BtnEdit, x => x.TuneDetails.Edit());
            Fluent.BindCommand(this.gridWithBar.ToolBar.BtnDelete, x => x.TuneDetails.Delete());

            this.SetEntityBinding(this.txtCode, ed => ed.EditValue, x => x.Entity.Code);
            this.SetEntityBinding(this.txtModel, ed => ed.EditValue, x => x.Entity.Model);
            // The comment and notes editors exchange raw RTF text with the entity, so formatting
            // is stored along with the text.
            this.SetEntityBinding(this.commentControl.RichControl, ed => ed.RtfText, x => x.Entity.Comment);
            this.SetEntityBinding(this.txtTrackingNumber, ed => ed.EditValue, x => x.Entity.TrackingNumber);
            this.SetEntityBinding(this.spinConstructionYear, ed => ed.EditValue, x => x.Entity.ConstructYear);
            this.SetEntityBinding(this.notesControl.RichControl, ed => ed.RtfText, x => x.Entity.Notes);
            
            // The lookup shows Code but writes the selected row's Oid, so the entity's PartnerOid
            // receives the key and not the display text.
            this.lookUpFieldPartner.Properties.DisplayMember = "Code";
            this.lookUpFieldPartner.Properties.ValueMember = "Oid";
            this.SetEntityBinding(this.lookUpFieldPartner, ed => ed.EditValue, x => x.Entity.PartnerOid);

            // The add and edit buttons inside the dropdown are bound only when it first opens; the
            // editor's own edit button is bound at once.
            lookUpFieldPartner.OnFirstPopup += (obj, e) =>
            {
                this.Fluent.BindCommand(this.lookUpFieldPartner.BtnAdd, x => x.AddNewCustomer());
                this.Fluent.BindCommand(this.lookUpFieldPartner.BtnEdit, x => x.EditCustomer());
            };
            this.Fluent.BindCommand(this.lookUpFieldPartner.Properties.EditButton, x => x.EditCustomer());

            this.lookupFieldItem.Properties.DisplayMember = "Code";
            this.lookupFieldItem.Properties.ValueMember = "Oid";
            this.SetEntityBinding(this.lookupFieldItem, ed => ed.EditValue, x => x.Entity.ItemOid);
            lookupFieldItem.OnFirstPopup += (obj, e) =>
            {
                this.Fluent.BindCommand(this.lookupFieldItem.BtnAdd, x => x.AddNewItem());
                this.Fluent.BindCommand(this.lookupFieldItem.BtnEdit, x => x.EditItem());
            };
            this.Fluent.BindCommand(this.lookupFieldItem.Properties.EditButton, x => x.EditItem());

            this.lookupFieldManufacturer.Properties.DisplayMember = "Name";
            this.lookupFieldManufacturer.Properties.ValueMember = "Oid";
            this.SetEntityBinding(this.lookupFieldManufacturer, ed => ed.EditValue, x => x.Entity.ManufacturerOid);
            this.lookupFieldManufacturer.OnFirstPopup += (obj, e) =>
            {
                this.Fluent.BindCommand(this.lookupFieldManufacturer.BtnAdd, x => x.AddNewManufacturer());
                this.Fluent.BindCommand(this.lookupFieldManufacturer.BtnEdit, x => x.EditManufacturer());
            };
            this.Fluent.BindCommand(this.lookupFieldManufacturer.Properties.EditButton, x => x.EditManufacturer());

            this.lookupLocation.Properties.DisplayMember = "Code";
            this.lookupLocation.Properties.ValueMember = "Oid";
            this.SetEntityBinding(this.lookupLocation, ed => ed.EditValue, x => x.Entity.LocationOid);
            lookupLocation.OnFirstPopup += (obj, e) =>
            {
                this.Fluent.BindCommand(this.lookupLocation.BtnAdd, x => x.AddNewLocation());
                this.Fluent.BindCommand(this.lookupLocation.BtnEdit, x => x.EditLocation());
            };
            this.Fluent.BindCommand(this.lookupLocation.Properties.EditButton, x => x.EditLocation());

            // The tunes grid's data source is bound only after TuneDetails reports that its
            // entities have loaded.
            this.ViewModel.TuneDetails.EntitiesLoaded += this.TuneDetails_EntitiesLoaded;

            this.InitRopeTab();

            var xPView = new XpoViewTool();            
            // The partner lookup lists only partners whose Type equals EPartnerType.Customer.
            xPView.GenerateXPView(typeof(Partner), new BinaryOperator("Type", EPartnerType.Customer), null, null);
            xPView.XpViewLoaded += this.ViewToolPartner_XpViewLoaded;

            var xPViewManufacturer = new XpoViewTool();
            // Manufacturers are loaded with no criteria, so every manufacturer is listed.
            xPViewManufacturer.GenerateXPView(typeof(Manufacturer), null, null, null);
            xPViewManufacturer.XpViewLoaded += this.ViewToolManufacturer_XpViewLoaded;
        }
        #endregion
        /// <summary>
        /// Sets up the history tab as a read-only list of RopeDocument rows bound to the view
        /// model's RopeDocs.
        /// </summary>
        private void InitRopeTab()
        {
            // Template buttons and the add, delete, edit and refresh buttons are all hidden,
            // leaving no toolbar editing on this grid.
            this.documentsGrid.ToolBar.HideOnlyTemplateButtons();
            this.documentsGrid.ToolBar.BtnAdd.Visibility = BarItemVisibility.Never;
            this.documentsGrid.ToolBar.BtnDelete.Visibility = BarItemVisibility.Never;
            this.documentsGrid.ToolBar.BtnEdit.Visibility = BarItemVisibility.Never;
            this.documentsGrid.ToolBar.BtnRefresh.Visibility = BarItemVisibility.Never;


            this.documentsGrid.View.SelectionChanged += (sender, e) => this.UpdateAllActions();
            this.documentsGrid.Grid.DataSource = this.ViewModel.RopeDocs;
            // Columns are generated from the RopeDocument type; the next lines index columns by
            // property name and rely on these generated columns existing.
            this.documentsGrid.Grid.PopulateColumns(typeof(RopeDocument));
            // History rows are listed newest first by DocumentDate.
            this.documentsGrid.View.Columns[nameof(RopeDocument.DocumentDate)].SortOrder = ColumnSortOrder.Descending;
            // Descriptions are drawn as RTF using the document's own fonts, with cell height
            // capped at 1000.
            PRepositoryItemRichTextEdit rtfeditDoc = new PRepositoryItemRichTextEdit();
            rtfeditDoc.MaxHeight = 1000;
            rtfeditDoc.DocumentFormat = DocumentFormat.Rtf;
            rtfeditDoc.OptionsBehavior.FontSource = RichEditBaseValueSource.Document;

            this.documentsGrid.View.Columns[nameof(RopeDocument.Description)].ColumnEdit = rtfeditDoc;
            // Registering the editor in the grid's RepositoryItems puts it in the grid's own
            // editor collection.
            this.documentsGrid.Grid.RepositoryItems.Add(rtfeditDoc);

            // Focus on a history row sets the view model's FocusedLine, and setting FocusedLine
            // moves grid focus back to that row.
            Fluent
                .WithEvent<ColumnView, FocusedRowObjectChangedEventArgs>(this.documentsGrid.View, "FocusedRowObjectChanged")
                .SetBinding(x => x.FocusedLine, args => args.Row as RopeDocument,
                    (gView, entity) => gView.FocusedRowHandle = gView.FindRow(entity));

        }

        #region Methods
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The view model is refreshed each time the form is activated, not only the first
            // time.
            this.ViewModel.Refresh();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Hands TuneDetails to the tunes grid so its toolbar and templates act on that view
            // model.
            this.gridWithBar.SetTemplateViewModel(this.ViewModel.TuneDetails);
            // A new entity with no lock keeps the partner editable; an existing entity or a locked
            // partner disables it either way.
            if ((this.ViewModel.LockPartner || !this.ViewModel.IsNew()))
            {
                this.lookUpFieldPartner.Enabled = false;
                this.lookUpFieldPartner.BackColor = Color.Transparent;
            }

            // Item lookup follows the same rule: new and unlocked stays editable, otherwise it is
            // disabled.
            if ((this.ViewModel.LockItem || !this.ViewModel.IsNew()))
            {
                this.lookupFieldItem.Enabled = false;
                this.lookupFieldItem.BackColor = Color.Transparent;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Registers the view-model generators that rebuild these lists; their results come
            // back through LocationsGenerated and ItemsGenerated.
            this.lookupLocation.Properties.SetMethodReloadXPViewAndLoadData(this.ViewModel.GenerateLocations);
            this.lookupFieldItem.Properties.SetMethodReloadXPViewAndLoadData(this.ViewModel.GenerateItems);

            // Grid export title carries the piano code, and is set again after each save in case
            // the code changed.
            this.gridWithBar.ExportText = "Liste des accords pour le piano " + this.ViewModel.Entity.Code;
        }

        private void SetTabEnabled()
        {
            // An Oid of zero or below hides both tabs, so tunes and history are reachable only for
            // a saved piano.
            this.tabTunes.PageVisible = this.ViewModel.Entity.Oid > 0;
            this.tabHistory.PageVisible = this.ViewModel.Entity.Oid > 0;
        }

        private void TuneDetails_EntitiesLoaded(object sender, EventArgs e)
        {
            // Rebinds the tunes grid to TuneDetails.Entities each time a load completes.
            this.Fluent.SetBinding(this.gridWithBar.Grid, gControl => gControl.DataSource,
                x => x.TuneDetails.Entities);
        }

        private void ViewModel_EntitySaved(object sender, EventArgs e)
        {
            // A save can give the entity a positive Oid, so tab visibility is checked again here.
            this.SetTabEnabled();
            this.gridWithBar.ExportText = "Liste des accords pour le piano " + this.ViewModel.Entity.Code;
        }

        private void ViewModel_ItemsGenerated(object sender, XPViewGeneratedEventArgs e)
        {
            // The generated view becomes the item lookup's list, replacing any earlier one.
            this.lookupFieldItem.Properties.DataSource = e.XpView;
        }

        private void ViewModel_LocationsGenerated(object sender, XPViewGeneratedEventArgs e)
        {
            this.lookupLocation.Properties.DataSource = e.XpView;
        }
        private void ViewModel_PartnerChanged(object sender, EventArgs e)
        {
            // MethodReloadXPView is registered only in OnShown, so a partner change before then
            // does not reload locations; afterwards it reloads with the lookup's current criteria
            // and template.
            if (lookupLocation.Properties.MethodReloadXPView != null)
                lookupLocation.Properties.MethodReloadXPView(lookupLocation.Properties.CritOperator, lookupLocation.Properties.SelectedTemplateOid);
        }
        private void ViewToolManufacturer_XpViewLoaded(object sender, XPViewGeneratedEventArgs e)
        {
            // Manufacturer list arrives when the XpoViewTool created in InitBindings finishes
            // loading.
            this.lookupFieldManufacturer.Properties.DataSource = e.XpView;
        }

        private void ViewToolPartner_XpViewLoaded(object sender, XPViewGeneratedEventArgs e)
        {
            // Partner list arrives when its XpoViewTool load completes, already filtered to
            // customers.
            this.lookUpFieldPartner.Properties.DataSource = e.XpView;
        }

        #endregion

        #region Component

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barManager = new PBarManager(this.components);
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.pPanelControl2 = new Rennovel.Framework.Controls.PPanelControl();
            this.llbItem = new Rennovel.Framework.Controls.PLabelControl();
            this.lookupFieldItem = new Rennovel.Framework.Controls.LookUpField();
            this.lblPartner = new Rennovel.Framework.Controls.PLabelControl();
            this.lookUpFieldPartner = new Rennovel.Framework.Controls.LookUpField();
            this.txtCode = new Rennovel.Framework.Controls.PTextEdit();
            this.lblCode = new Rennovel.Framework.Controls.PLabelControl();
            this.tabControl = new Rennovel.Framework.Controls.PXtraTabControl(this.components);
            this.tabDetail = new DevExpress.XtraTab.XtraTabPage();
            this.lookupLocation = new Rennovel.Framework.Controls.LookUpField();
            this.LblLocation = new Rennovel.Framework.Controls.PLabelControl();
            this.lookupFieldManufacturer = new Rennovel.Framework.Controls.LookUpField();
            this.txtTrackingNumber = new Rennovel.Framework.Controls.PTextEdit();
            this.lblTrackingNumber = new Rennovel.Framework.Controls.PLabelControl();
            this.spinConstructionYear = new Rennovel.Framework.Controls.PSpinEdit();
            this.txtModel = new Rennovel.Framework.Controls.PTextEdit();
            this.lblModel = new Rennovel.Framework.Controls.PLabelControl();
            this.commentGroup = new Rennovel.Framework.Controls.PGroupControl();
            this.commentControl = new Rennovel.Framework.Controls.UserControls.NotesControl();
            this.lblBrand = new Rennovel.Framework.Controls.PLabelControl();
            this.lblYear = new Rennovel.Framework.Controls.PLabelControl();
            this.tabTunes = new DevExpress.XtraTab.XtraTabPage();
            this.gridWithBar = new Rennovel.Framework.Controls.UserControls.Grid.GridWithBar();
            this.tabHistory = new DevExpress.XtraTab.XtraTabPage();
            this.documentsGrid = new Rennovel.Framework.Controls.UserControls.Grid.GridWithBar();
            this.tabNotes = new DevExpress.XtraTab.XtraTabPage();
            this.notesControl = new Rennovel.Framework.Controls.UserControls.NotesControl();
            this.pXtraScrollableControl1 = new Rennovel.Framework.Controls.PXtraScrollableControl(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pPanelControl2)).BeginInit();
            this.pPanelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookupFieldItem.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFieldPartner.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabDetail.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookupLocation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupFieldManufacturer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTrackingNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinConstructionYear.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtModel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commentGroup)).BeginInit();
            this.commentGroup.SuspendLayout();
            this.tabTunes.SuspendLayout();
            this.tabHistory.SuspendLayout();
            this.tabNotes.SuspendLayout();
            this.pXtraScrollableControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControl1);
            this.barManager.DockControls.Add(this.barDockControl2);
            this.barManager.DockControls.Add(this.barDockControl3);
            this.barManager.DockControls.Add(this.barDockControl4);
            this.barManager.Form = this;
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControl1.Location = new System.Drawing.Point(0, 0);
            this.barDockControl1.Manager = this.barManager;
            this.barDockControl1.Size = new System.Drawing.Size(1069, 0);
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControl2.Location = new System.Drawing.Point(0, 564);
            this.barDockControl2.Manager = this.barManager;
            this.barDockControl2.Size = new System.Drawing.Size(1069, 0);
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControl3.Location = new System.Drawing.Point(0, 0);
            this.barDockControl3.Manager = this.barManager;
            this.barDockControl3.Size = new System.Drawing.Size(0, 564);
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControl4.Location = new System.Drawing.Point(1069, 0);
            this.barDockControl4.Manager = this.barManager;
            this.barDockControl4.Size = new System.Drawing.Size(0, 564);
            // 
            // pPanelControl2
            // 
            this.pPanelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pPanelControl2.Controls.Add(this.llbItem);
            this.pPanelControl2.Controls.Add(this.lookupFieldItem);
            this.pPanelControl2.Controls.Add(this.lblPartner);
            this.pPanelControl2.Controls.Add(this.lookUpFieldPartner);
            this.pPanelControl2.Controls.Add(this.txtCode);
            this.pPanelControl2.Controls.Add(this.lblCode);
            this.pPanelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.pPanelControl2.Location = new System.Drawing.Point(0, 0);
            this.pPanelControl2.Name = "pPanelControl2";
            this.pPanelControl2.Size = new System.Drawing.Size(1069, 35);
            this.pPanelControl2.TabIndex = 11;
            // 
            // llbItem
            // 
            this.llbItem.Location = new System.Drawing.Point(453, 10);
            this.llbItem.Name = "llbItem";
            this.llbItem.Size = new System.Drawing.Size(30, 13);
            this.llbItem.TabIndex = 20;
            this.llbItem.Text = "Article";
            // 
            // lookupFieldItem
            // 
            this.lookupFieldItem.EnterMoveNextControl = false;
            this.lookupFieldItem.IsInCustomizationMode = false;
            this.lookupFieldItem.Location = new System.Drawing.Point(498, 7);
            this.lookupFieldItem.Name = "lookupFieldItem";
            this.lookupFieldItem.Properties.AllowAddValue = true;
            this.lookupFieldItem.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            this.lookupFieldItem.Properties.ControlKey = null;
            this.lookupFieldItem.Properties.CritOperator = null;
            this.lookupFieldItem.Properties.ForceDisableEditButton = false;
            this.lookupFieldItem.Properties.MethodReloadXPView = null;
            this.lookupFieldItem.Properties.ViewModel = null;
            this.lookupFieldItem.Size = new System.Drawing.Size(117, 20);
            this.lookupFieldItem.TabIndex = 16;
            // 
            // lblPartner
            // 
            this.lblPartner.Location = new System.Drawing.Point(229, 9);
            this.lblPartner.Name = "lblPartner";
            this.lblPartner.Size = new System.Drawing.Size(27, 13);
            this.lblPartner.TabIndex = 19;
            this.lblPartner.Text = "Client";
            // 
            // lookUpFieldPartner
            // 
            this.lookUpFieldPartner.EnterMoveNextControl = false;
            this.lookUpFieldPartner.IsInCustomizationMode = false;
            this.lookUpFieldPartner.Location = new System.Drawing.Point(274, 6);
            this.lookUpFieldPartner.Name = "lookUpFieldPartner";
            this.lookUpFieldPartner.Properties.AllowAddValue = true;
            this.lookUpFieldPartner.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            this.lookUpFieldPartner.Properties.ControlKey = null;
            this.lookUpFieldPartner.Properties.CritOperator = null;
            this.lookUpFieldPartner.Properties.ForceDisableEditButton = false;
            this.lookUpFieldPartner.Properties.MethodReloadXPView = null;
            this.lookUpFieldPartner.Properties.ViewModel = null;
            this.lookUpFieldPartner.Size = new System.Drawing.Size(117, 20);
            this.lookUpFieldPartner.TabIndex = 14;
            // 
            // txtCode
            // 
            this.txtCode.EnterMoveNextControl = true;
            this.txtCode.Location = new System.Drawing.Point(80, 6);
            this.txtCode.Name = "txtCode";
            this.txtCode.Properties.ValidateOnEnterKey = true;
            this.txtCode.Size = new System.Drawing.Size(100, 20);
            this.txtCode.TabIndex = 12;
            // 
            // lblCode
            // 
            this.lblCode.Location = new System.Drawing.Point(14, 9);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(25, 13);
            this.lblCode.TabIndex = 18;
            this.lblCode.Text = "Code";
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 35);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabPage = this.tabDetail;
            this.tabControl.ShowHeaderFocus = DevExpress.Utils.DefaultBoolean.True;
            this.tabControl.Size = new System.Drawing.Size(1069, 463);
            this.tabControl.TabIndex = 21;
            this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabDetail,
            this.tabTunes,
            this.tabHistory,
            this.tabNotes});
            // 
            // tabDetail
            // 
            this.tabDetail.Controls.Add(this.lookupLocation);
            this.tabDetail.Controls.Add(this.LblLocation);
            this.tabDetail.Controls.Add(this.lookupFieldManufacturer);
            this.tabDetail.Controls.Add(this.txtTrackingNumber);
            this.tabDetail.Controls.Add(this.lblTrackingNumber);
            this.tabDetail.Controls.Add(this.spinConstructionYear);
            this.tabDetail.Controls.Add(this.txtModel);
            this.tabDetail.Controls.Add(this.lblModel);
            this.tabDetail.Controls.Add(this.commentGroup);
            this.tabDetail.Controls.Add(this.lblBrand);
            this.tabDetail.Controls.Add(this.lblYear);
            this.tabDetail.Name = "tabDetail";
            this.tabDetail.Size = new System.Drawing.Size(1067, 438);
            this.tabDetail.Text = "Détails";
            // 
            // lookupLocation
            // 
            this.lookupLocation.EnterMoveNextControl = false;
            this.lookupLocation.IsInCustomizationMode = false;
            this.lookupLocation.Location = new System.Drawing.Point(117, 148);
            this.lookupLocation.Name = "lookupLocation";
            this.lookupLocation.Properties.AllowAddValue = true;
            this.lookupLocation.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            this.lookupLocation.Properties.ControlKey = null;
            this.lookupLocation.Properties.CritOperator = null;
            this.lookupLocation.Properties.ForceDisableEditButton = false;
            this.lookupLocation.Properties.MethodReloadXPView = null;
            this.lookupLocation.Properties.ViewModel = null;
            this.lookupLocation.Size = new System.Drawing.Size(229, 20);
            this.lookupLocation.TabIndex = 35;
            // 
            // LblLocation
            // 
            this.LblLocation.Location = new System.Drawing.Point(20, 151);
            this.LblLocation.Name = "LblLocation";
            this.LblLocation.Size = new System.Drawing.Size(63, 13);
            this.LblLocation.TabIndex = 37;
            this.LblLocation.Text = "Emplacement";
            // 
            // lookupFieldManufacturer
            // 
            this.lookupFieldManufacturer.EnterMoveNextControl = false;
            this.lookupFieldManufacturer.IsInCustomizationMode = false;
            this.lookupFieldManufacturer.Location = new System.Drawing.Point(117, 13);
            this.lookupFieldManufacturer.Name = "lookupFieldManufacturer";
            this.lookupFieldManufacturer.Properties.AllowAddValue = true;
            this.lookupFieldManufacturer.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            this.lookupFieldManufacturer.Properties.ControlKey = null;
            this.lookupFieldManufacturer.Properties.CritOperator = null;
            this.lookupFieldManufacturer.Properties.ForceDisableEditButton = false;
            this.lookupFieldManufacturer.Properties.MethodReloadXPView = null;
            this.lookupFieldManufacturer.Properties.ViewModel = null;
            this.lookupFieldManufacturer.Size = new System.Drawing.Size(229, 20);
            this.lookupFieldManufacturer.TabIndex = 23;
            // 
            // txtTrackingNumber
            // 
            this.txtTrackingNumber.EnterMoveNextControl = true;
            this.txtTrackingNumber.Location = new System.Drawing.Point(117, 112);
            this.txtTrackingNumber.Name = "txtTrackingNumber";
            this.txtTrackingNumber.Properties.ValidateOnEnterKey = true;
            this.txtTrackingNumber.Size = new System.Drawing.Size(229, 20);
            this.txtTrackingNumber.TabIndex = 32;
            // 
            // lblTrackingNumber
            // 
            this.lblTrackingNumber.Location = new System.Drawing.Point(20, 115);
            this.lblTrackingNumber.Name = "lblTrackingNumber";
            this.lblTrackingNumber.Size = new System.Drawing.Size(78, 13);
            this.lblTrackingNumber.TabIndex = 34;
            this.lblTrackingNumber.Text = "Numéro de série";
            // 
            // spinConstructionYear
            // 
            this.spinConstructionYear.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinConstructionYear.Location = new System.Drawing.Point(250, 79);
            this.spinConstructionYear.Name = "spinConstructionYear";
            this.spinConstructionYear.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinConstructionYear.Properties.MaskSettings.Set("mask", "");
            this.spinConstructionYear.Properties.MaskSettings.Set("autoHideDecimalSeparator", true);
            this.spinConstructionYear.Properties.MaxValue = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spinConstructionYear.Size = new System.Drawing.Size(96, 20);
            this.spinConstructionYear.TabIndex = 29;
            // 
            // txtModel
            // 
            this.txtModel.EnterMoveNextControl = true;
            this.txtModel.Location = new System.Drawing.Point(117, 46);
            this.txtModel.Name = "txtModel";
            this.txtModel.Properties.ValidateOnEnterKey = true;
            this.txtModel.Size = new System.Drawing.Size(229, 20);
            this.txtModel.TabIndex = 26;
            // 
            // lblModel
            // 
            this.lblModel.Location = new System.Drawing.Point(20, 49);
            this.lblModel.Name = "lblModel";
            this.lblModel.Size = new System.Drawing.Size(34, 13);
            this.lblModel.TabIndex = 28;
            this.lblModel.Text = "Modèle";
            // 
            // commentGroup
            // 
            this.commentGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.commentGroup.Controls.Add(this.commentControl);
            this.commentGroup.Location = new System.Drawing.Point(13, 184);
            this.commentGroup.Name = "commentGroup";
            this.commentGroup.Size = new System.Drawing.Size(1026, 251);
            this.commentGroup.TabIndex = 38;
            this.commentGroup.Text = "Commentaire";
            // 
            // commentControl
            // 
            this.commentControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commentControl.Location = new System.Drawing.Point(2, 23);
            this.commentControl.MinimumSize = new System.Drawing.Size(350, 100);
            this.commentControl.Name = "commentControl";
            this.commentControl.Size = new System.Drawing.Size(1022, 226);
            this.commentControl.TabIndex = 39;
            // 
            // lblBrand
            // 
            this.lblBrand.Location = new System.Drawing.Point(20, 16);
            this.lblBrand.Name = "lblBrand";
            this.lblBrand.Size = new System.Drawing.Size(36, 13);
            this.lblBrand.TabIndex = 25;
            this.lblBrand.Text = "Marque";
            // 
            // lblYear
            // 
            this.lblYear.Location = new System.Drawing.Point(20, 82);
            this.lblYear.Name = "lblYear";
            this.lblYear.Size = new System.Drawing.Size(100, 13);
            this.lblYear.TabIndex = 31;
            this.lblYear.Text = "Date de construction";
            // 
            // tabTunes
            // 
            this.tabTunes.Controls.Add(this.gridWithBar);
            this.tabTunes.Name = "tabTunes";
            this.tabTunes.Size = new System.Drawing.Size(1067, 438);
            this.tabTunes.Text = "Accords";
            // 
            // gridWithBar
            // 
            this.gridWithBar.CanDisplayInfoBar = true;
            this.gridWithBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridWithBar.ExportText = null;
            this.gridWithBar.Location = new System.Drawing.Point(0, 0);
            this.gridWithBar.Name = "gridWithBar";
            this.gridWithBar.SelectedTemplateOid = 0;
            this.gridWithBar.ShouldSetControlKeyManually = false;
            this.gridWithBar.Size = new System.Drawing.Size(1067, 438);
            this.gridWithBar.TabIndex = 57;
            // 
            // tabHistory
            // 
            this.tabHistory.Controls.Add(this.documentsGrid);
            this.tabHistory.Name = "tabHistory";
            this.tabHistory.Size = new System.Drawing.Size(1067, 438);
            this.tabHistory.Text = "Historique";
            // 
            // documentsGrid
            // 
            this.documentsGrid.CanDisplayInfoBar = true;
            this.documentsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentsGrid.ExportText = null;
            this.documentsGrid.Location = new System.Drawing.Point(0, 0);
            this.documentsGrid.Name = "documentsGrid";
            this.documentsGrid.SelectedTemplateOid = 0;
            this.documentsGrid.ShouldSetControlKeyManually = false;
            this.documentsGrid.Size = new System.Drawing.Size(1067, 438);
            this.documentsGrid.TabIndex = 79;
            // 
            // tabNotes
            // 
            this.tabNotes.Controls.Add(this.notesControl);
            this.tabNotes.Name = "tabNotes";
            this.tabNotes.Size = new System.Drawing.Size(1067, 438);
            this.tabNotes.Text = "Notes";
            // 
            // notesControl
            // 
            this.notesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notesControl.Location = new System.Drawing.Point(0, 0);
            this.notesControl.MinimumSize = new System.Drawing.Size(350, 100);
            this.notesControl.Name = "notesControl";
            this.notesControl.Size = new System.Drawing.Size(1067, 438);
            this.notesControl.TabIndex = 101;
            // 
            // pXtraScrollableControl1
            // 
            this.pXtraScrollableControl1.Controls.Add(this.tabControl);
            this.pXtraScrollableControl1.Controls.Add(this.pPanelControl2);
            this.pXtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pXtraScrollableControl1.Location = new System.Drawing.Point(0, 28);
            this.pXtraScrollableControl1.Name = "pXtraScrollableControl1";
            this.pXtraScrollableControl1.Size = new System.Drawing.Size(1069, 498);
            this.pXtraScrollableControl1.TabIndex = 10;
            this.pXtraScrollableControl1.TabStop = false;
            // 
            // PianoEditView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.ClientSize = new System.Drawing.Size(1069, 564);
            this.Controls.Add(this.pXtraScrollableControl1);
            this.Controls.Add(this.barDockControl3);
            this.Controls.Add(this.barDockControl4);
            this.Controls.Add(this.barDockControl2);
            this.Controls.Add(this.barDockControl1);
            this.Name = "PianoEditView";
            this.Text = "PianoEditView";
            this.Controls.SetChildIndex(this.barDockControl1, 0);
            this.Controls.SetChildIndex(this.barDockControl2, 0);
            this.Controls.SetChildIndex(this.barDockControl4, 0);
            this.Controls.SetChildIndex(this.barDockControl3, 0);
            this.Controls.SetChildIndex(this.pXtraScrollableControl1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pPanelControl2)).EndInit();
            this.pPanelControl2.ResumeLayout(false);
            this.pPanelControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookupFieldItem.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFieldPartner.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabDetail.ResumeLayout(false);
            this.tabDetail.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookupLocation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupFieldManufacturer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTrackingNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinConstructionYear.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtModel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commentGroup)).EndInit();
            this.commentGroup.ResumeLayout(false);
            this.tabTunes.ResumeLayout(false);
            this.tabHistory.ResumeLayout(false);
            this.tabNotes.ResumeLayout(false);
            this.pXtraScrollableControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Bar manager that owns the four dock controls and is passed to the action popup menu.
        /// </summary>
        private PBarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private Rennovel.Framework.Controls.PXtraScrollableControl pXtraScrollableControl1;
        private Rennovel.Framework.Controls.PXtraTabControl tabControl;
        private DevExpress.XtraTab.XtraTabPage tabDetail;
        private Rennovel.Framework.Controls.LookUpField lookupLocation;
        private Rennovel.Framework.Controls.PLabelControl LblLocation;
        private Rennovel.Framework.Controls.LookUpField lookupFieldManufacturer;
        private Rennovel.Framework.Controls.PTextEdit txtTrackingNumber;
        private Rennovel.Framework.Controls.PLabelControl lblTrackingNumber;
        private Rennovel.Framework.Controls.PSpinEdit spinConstructionYear;
        private Rennovel.Framework.Controls.PTextEdit txtModel;
        private Rennovel.Framework.Controls.PLabelControl lblModel;
        private Rennovel.Framework.Controls.PGroupControl commentGroup;
        private Rennovel.Framework.Controls.UserControls.NotesControl commentControl;
        private Rennovel.Framework.Controls.PLabelControl lblBrand;
        private Rennovel.Framework.Controls.PLabelControl lblYear;
        private DevExpress.XtraTab.XtraTabPage tabTunes;
        private Rennovel.Framework.Controls.UserControls.Grid.GridWithBar gridWithBar;
        private DevExpress.XtraTab.XtraTabPage tabHistory;
        private Rennovel.Framework.Controls.UserControls.Grid.GridWithBar documentsGrid;
        private DevExpress.XtraTab.XtraTabPage tabNotes;
        private Rennovel.Framework.Controls.UserControls.NotesControl notesControl;
        private Rennovel.Framework.Controls.PPanelControl pPanelControl2;
        private Rennovel.Framework.Controls.PLabelControl llbItem;
        private Rennovel.Framework.Controls.LookUpField lookupFieldItem;
        private Rennovel.Framework.Controls.PLabelControl lblPartner;
        private Rennovel.Framework.Controls.LookUpField lookUpFieldPartner;
        private Rennovel.Framework.Controls.PTextEdit txtCode;
        private Rennovel.Framework.Controls.PLabelControl lblCode;
        
        #endregion
    }
}
