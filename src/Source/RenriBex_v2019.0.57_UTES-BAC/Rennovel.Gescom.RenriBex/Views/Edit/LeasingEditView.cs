/*
 * Edit form for one leasing record, wired to a LeasingViewModel. InitBindings binds the header
 * editors to entity properties, and the constructor routes events from the contract-lines grid to
 * view-model commands and properties. The contract, bank and print-report lookups get a view-model
 * loader method in OnShown. Each one's DataSource is set whenever the view model raises
 * ContractsGenerated, BanksGenerated or ReportsGenerated with a new XPView. When the entity's
 * status is anything other than InTheStudy, the editable controls are disabled on load and on each
 * activation. After a save, the grid is rebound to the entity's lines and the contract lookup is
 * reloaded.
 */
using DevExpress.XtraGrid.Views.Base;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.Controls.Graphical;
using Rennovel.Framework.Controls.Grid;
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using System;
using System.Linq;

namespace Rennovel.Gescom.RenriBex.Views.Edit
{
    public partial class LeasingEditView : BaseEditView<LeasingViewModel, Rennovel.Gescom.RenriBex.Models.NewEntities.Leasing>
    {
        public LeasingEditView() 
        {            
            InitializeComponent();

            #region PRO-864 REV 2019.57

            // When a multi-selection is confirmed in the grid's contract lookup, the selected
            // objects become the parameter of AddMultipleLines. The null argument only names the
            // command in the expression.
            Fluent.WithEvent<SelectPressedEventArgs>(leasingGrid.RepositoryLookupFieldContract, "SelectPressed")
                .EventToCommand(x => x.AddMultipleLines(null), o => ((SelectPressedEventArgs)o).SelectedObjects);

            // The binding runs both ways: a newly focused row updates FocusedLine, and when
            // FocusedLine changes the callback looks up that line's row handle and moves focus to
            // it.
            Fluent.WithEvent<ColumnView, FocusedRowObjectChangedEventArgs>(leasingGrid.View, "FocusedRowObjectChanged")
                .SetBinding<Rennovel.Gescom.RenriBex.Models.Classes.LeasingLine>(x => x.FocusedLine, a => a.Row as RenriBex.Models.Classes.LeasingLine, (gView, entity) =>
                {
                    gView.FocusedRowHandle = gView.FindRow(entity);
                });

            // SelectedLines is replaced by a new list of every selected LeasingLine on each
            // selection change, not updated item by item.
            Fluent.WithEvent<DevExpress.Data.SelectionChangedEventArgs>(leasingGrid.View, "SelectionChanged")
                .SetBinding(x => x.SelectedLines, args => leasingGrid.View.GetSelectedEntities<RenriBex.Models.Classes.LeasingLine>().ToList());

            // The lookup's current editing value is what EditContract receives.
            Fluent.WithEvent<EditPressedEventArgs>(leasingGrid.RepositoryLookupFieldContract, "EditPressed")
                .EventToCommand(x => x.EditContract(null), e => ((EditPressedEventArgs)e).EditingValue);

            Fluent.WithEvent(leasingGrid.RepositoryLookupFieldContract, "AddPressed")
                .EventToCommand(x => x.AddNewContract());

            // BeginDataUpdate before InsertLine and EndDataUpdate after it stop the grid redrawing
            // while lines change. Each Before trigger needs its After partner, or the view stays
            // in update mode.
            Fluent.SetCommandTrigger(x => x.InsertLine(), () => leasingGrid.View.BeginDataUpdate(), DevExpress.Utils.MVVM.CommandTriggerExecutionMode.BeforeCommand);
            Fluent.SetCommandTrigger(x => x.InsertLine(), () => leasingGrid.View.EndDataUpdate(), DevExpress.Utils.MVVM.CommandTriggerExecutionMode.AfterCommand);

            Fluent.SetCommandTrigger(x => x.DeleteLines(), () => leasingGrid.View.BeginDataUpdate(), DevExpress.Utils.MVVM.CommandTriggerExecutionMode.BeforeCommand);
            Fluent.SetCommandTrigger(x => x.DeleteLines(), () => leasingGrid.View.EndDataUpdate(), DevExpress.Utils.MVVM.CommandTriggerExecutionMode.AfterCommand);

            Fluent.BindCommand(leasingGrid.BtnInsertLine, x => x.InsertLine());

            Fluent.BindCommand(leasingGrid.BtnDeleteLines, x => x.DeleteLines());

            // The view model can also ask for the whole grid control to be locked during its own
            // bulk changes. These two handlers must stay balanced.
            Fluent.ViewModel.NeedBeginUpdate += (sender, e) => leasingGrid.Grid.BeginUpdate();
            Fluent.ViewModel.NeedEndUpdate += (sender, e) => leasingGrid.Grid.EndUpdate();
            Fluent.ViewModel.ContractsGenerated += ViewModel_ContractsGenerated;

            #endregion

            // DataSourceType tells each lookup which entity type its rows hold.
            lookupfieldBank.Properties.DataSourceType = typeof(Framework.Models.Entities.Bank);
            lookupReport.Properties.DataSourceType = typeof(Framework.Models.Entities.ReportRepository);

            Fluent.ViewModel.BanksGenerated += ViewModel_BanksGenerated;
            Fluent.ViewModel.ReportsGenerated += ViewModel_ReportsGenerated;

            // The two date editors are display-only in this form.
            dateSent.Enabled = false;
            dateDeniedOrAccepted.Enabled = false;

            Fluent.ViewModel.EntitySaved += ViewModel_EntitySaved;
        }
        
        public LeasingEditView(AppPerfPreLoad appPerfPreLoad) : this()
        {
        }


        protected override void InitBindings()
        {
            // The status combo is filled with the ELeasingStatus values and then disabled, so
            // status is shown but not changed here. The cast to object lets the enum bind to
            // EditValue.
            comboStatus.Properties.AddEnum<ELeasingStatus>();
            comboStatus.Enabled = false;

            txtCode.Enabled = false;
            SetEntityBinding(txtCode, x => x.EditValue, x => x.Entity.Code);
            SetEntityBinding(txtReference, x => x.EditValue, x => x.Entity.Reference);
            SetEntityBinding(comboStatus, x => x.EditValue, x => (object)x.Entity.Status);            

            embeddedDocBtnContract.OpenFileDialogService = Fluent.ViewModel.OpenFileDialogService;
            Fluent.SetBinding(embeddedDocBtnContract, ed => ed.BlobEntity, x => x.ContractBlob);

            embeddedDocBtnAmortization.OpenFileDialogService = Fluent.ViewModel.OpenFileDialogService;
            Fluent.SetBinding(embeddedDocBtnAmortization, ed => ed.BlobEntity, x => x.AmortizationBlob);

            lookupfieldBank.OnFirstPopup += LookupfieldBank_OnFirstPopup;
            Fluent.BindCommand(lookupfieldBank.Properties.EditButton, x => x.EditBank());
            // The lookup shows a bank's Name but writes its Oid into Entity.BankOid. The report
            // lookup below works the same way with ReportOid.
            lookupfieldBank.Properties.DisplayMember = "Name";
            lookupfieldBank.Properties.ValueMember = "Oid";
            SetEntityBinding(lookupfieldBank, ed => ed.EditValue, x => x.Entity.BankOid);

            lookupReport.OnFirstPopup += LookupReport_OnFirstPopup;
            lookupReport.Properties.DisplayMember = "Name";
            lookupReport.Properties.ValueMember = "Oid";
            SetEntityBinding(lookupReport, ed => ed.EditValue, x => x.Entity.ReportOid);

            SetEntityBinding(dateSent, ed => ed.EditValue, x => x.Entity.DateSent);
            SetEntityBinding(dateDeniedOrAccepted, ed => ed.EditValue, x => x.Entity.DateAcceptedOrDenied);

            base.InitBindings();
        }

        /// <summary>
        /// The report lookup only allows picking an existing report: its add and edit buttons are
        /// turned off when it first pops up.
        /// </summary>
        private void LookupReport_OnFirstPopup(object sender, EventArgs e)
        {
            lookupReport.BtnAdd.Enabled = false;
            lookupReport.BtnEdit.Enabled = false;
        }

        /// <summary>
        /// This check runs on every activation, not only once. Code, status and the dates are
        /// already disabled elsewhere, so only grid, reference, bank and report are switched off
        /// here.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Si le statut n'est en cours, les contrôles doivent être en read-only
            if (Fluent.ViewModel.Entity.Status != ELeasingStatus.InTheStudy)
            {
                leasingGrid.Grid.Enabled = false;
                txtReference.Enabled = false;
                lookupfieldBank.Enabled = false;
                lookupReport.Enabled = false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Outside InTheStudy, the base view's read-only state is refreshed. The print button
            // is hidden whatever the status.
            if (Fluent.ViewModel.Entity.Status != ELeasingStatus.InTheStudy)
            {
                RefreshReadOnlyViewState();
            }

            BtnPrint.Visible = false;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The loader methods are handed over in OnShown, after the form is visible, and the
            // grid is then bound to the entity's lines.
            leasingGrid.RepositoryLookupFieldContract.SetMethodReloadXPViewAndLoadData(Fluent.ViewModel.GenerateContracts);

            lookupfieldBank.Properties.SetMethodReloadXPViewAndLoadData(Fluent.ViewModel.GenerateBanks);
            lookupReport.Properties.SetMethodReloadXPViewAndLoadData(Fluent.ViewModel.GenerateReports);
            SetGridDataSource();
        }

        /// <summary>
        /// The finally block ensures EndDataUpdate runs even if assigning the DataSource throws.
        /// Without it, the view would stay frozen.
        /// </summary>
        void SetGridDataSource()
        {
            try
            {
                leasingGrid.View.BeginDataUpdate();
                leasingGrid.Grid.DataSource = Fluent.ViewModel.Entity.LinesPoco;               
            }
            finally
            {
                leasingGrid.View.EndDataUpdate();
            }
        }

        private void ViewModel_BanksGenerated(object sender, Framework.Commons.CustomEventArgs.XPViewGeneratedEventArgs e)
        {
            lookupfieldBank.Properties.DataSource = e.XpView;
        }

        private void ViewModel_ContractsGenerated(object sender, Framework.Commons.CustomEventArgs.XPViewGeneratedEventArgs e)
        {
            leasingGrid.RepositoryLookupFieldContract.DataSource = e.XpView;
        }

        /// <summary>
        /// After a save the grid is rebound to LinesPoco. The contract lookup is reloaded with its
        /// current criteria operator and template, so its list reflects the saved record.
        /// </summary>
        private void ViewModel_EntitySaved(object sender, EventArgs e)
        {
            SetGridDataSource();

            leasingGrid.RepositoryLookupFieldContract.MethodReloadXPView(leasingGrid.RepositoryLookupFieldContract.CritOperator, leasingGrid.RepositoryLookupFieldContract.SelectedTemplateOid);
        }


        #region ComboBox selection

        /// <summary>
        /// The bank lookup's add and edit buttons are bound to view-model commands on first popup.
        /// The editor's own edit button is bound separately in InitBindings.
        /// </summary>
        private void LookupfieldBank_OnFirstPopup(object sender, EventArgs e)
        {
            Fluent.BindCommand(lookupfieldBank.BtnAdd, x => x.AddNewBank());
            Fluent.BindCommand(lookupfieldBank.BtnEdit, x => x.EditBank());
        }
        #endregion

        private void ViewModel_ReportsGenerated(object sender, Framework.Commons.CustomEventArgs.XPViewGeneratedEventArgs e)
        {
            lookupReport.Properties.DataSource = e.XpView;
        }
    }
}
