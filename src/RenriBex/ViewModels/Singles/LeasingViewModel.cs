/*
 * Edits one leasing record: its contract lines, two PDF attachments (contract and amortization)
 * and its status actions. Lines are edited in the LinesPoco list, which is padded with NB_LINES
 * blank rows after load and after every reload or save. SaveCore trims trailing blank rows,
 * deletes the persisted lines and rebuilds them from that list, then relinks contracts and sales
 * invoices. Dirtiness is the base check plus _blobEntityChanged and _listChanged, which feed
 * NeedSave and are refreshed through Update. NeedBeginUpdate and NeedEndUpdate bracket bulk list
 * changes, and the bank, contract and report lookups are returned through the *Generated events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Business.Reports;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.Binding;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegate;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes.Blobs;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models.Classes;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Helpers;

namespace Rennovel.Gescom.RenriBex.ViewModels.Singles {
    public class LeasingViewModel : SingleEntityViewModel<Leasing> {
        public const String PDF_AMORTIZATION_NAME = "Amortization";
        public const String PDF_CONTRACT_NAME = "Contract";

        /// <summary>
        /// Number of blank rows AddEmptyLines appends each time it runs: on load, in every
        /// ReloadEntity and inside SaveCore.
        /// </summary>
        private const Int32 NB_LINES = 20;
        /// <summary>
        /// Set by any property change on either blob holder and cleared after load and after a
        /// successful save. It counts toward NeedSave and also decides whether HandleBlobSave
        /// overwrites an existing stored blob.
        /// </summary>
        private Boolean _blobEntityChanged;
        private LeasingLine _focusedLine;
        /// <summary>
        /// Set through UpdateSaveCommand when lines are edited. It is cleared by ReloadEntity and
        /// by OnEntitySaved, which calls UpdateSaveCommand(false).
        /// </summary>
        private Boolean _listChanged;
        private List<LeasingLine> _selectedLines;

        //
        // Constructor
        //
        #region Constructor

        protected LeasingViewModel()
            : base(new Leasing(new PUnitOfWork())) { Init(); }

        /// <summary>
        /// Constructors are protected; instances come from Create, which goes through
        /// ViewModelSource so the virtual bindable properties get change notification.
        /// </summary>
        protected LeasingViewModel(Leasing leasing)
            : base(leasing) { Init(); }

        #endregion Constructor
        //
        // Events
        //
        #region Events

        public event XPViewGenerated BanksGenerated;
        public event XPViewGenerated ContractsGenerated;
        public event EventHandler NeedBeginUpdate;
        public event EventHandler NeedEndUpdate;
        public event XPViewGenerated ReportsGenerated;

        #endregion Events
        //
        // Properties
        //
        #region Properties

        public IBlobEntity AmortizationBlob { get; set; }
        public IBlobEntity ContractBlob { get; set; }

        [BindableProperty]
        public virtual LeasingLine FocusedLine {
            get { return _focusedLine; }
            // The PropertyChanging subscription moves from the old line to the new one, so only
            // the focused line's contract changes release the previous contract.
            set {
                if(_focusedLine == value)
                    return;
                if(_focusedLine != null)
                    _focusedLine.PropertyChanging -= FocusedLine_PropertyChanging;

                _focusedLine = value;

                if(_focusedLine != null)
                    _focusedLine.PropertyChanging += FocusedLine_PropertyChanging;
            }
        }

        [BindableProperty]
        public virtual List<LeasingLine> SelectedLines {
            get { return _selectedLines; }
            // The check is by reference, so only assigning a new list re-raises DeleteLines'
            // can-execute state; changing the same list in place does not.
            set {
                if(value == _selectedLines)
                    return;
                _selectedLines = value;
                this.RaiseCanExecuteChanged(x => x.DeleteLines());
            }
        }

        #endregion Properties
        //
        // Public methods
        //
        #region Public methods

        public static LeasingViewModel Create(Leasing leasing) { return ViewModelSource.Create(() => new LeasingViewModel(leasing)); }

        /// <summary>
        /// The first oid goes into the focused line and each remaining oid becomes a new line
        /// inserted just before the focused line. Trace: lines [A, B(focused), C] with oids [7, 8,
        /// 9] sets B to 7, inserts 8 at index 1 and then 9 at the new index 2, giving [A, 8, 9, B,
        /// C]. FocusedLine must be set and the list must hold at least one boxed Int32; the
        /// caller's list loses its first element.
        /// </summary>
        public void AddMultipleLines(List<object> contractOids) {
            try {
                // List events are muted for the whole batch, so LinesPoco_ListChanged does not
                // fire; UpdateSaveCommand is called explicitly at the end instead. The finally
                // block turns events back on even if a cast fails.
                Entity.LinesPoco.RaiseListChangedEvents = false;
                OnNeedBeginUpdate();
                FocusedLine.ContractOid = (Int32)contractOids[0];
                contractOids.Remove(contractOids[0]);
                foreach(var contractOid in contractOids) {
                    var leasingLine = AddLine();
                    leasingLine.ContractOid = (Int32)contractOid;
                    AddLineValidations(leasingLine);
                    var focusedIndex = Entity.LinesPoco.IndexOf(FocusedLine);
                    if(focusedIndex < 0 || focusedIndex >= Entity.LinesPoco.Count)
                        Entity.LinesPoco.Add(leasingLine);
                    else
                        Entity.LinesPoco.Insert(focusedIndex, leasingLine);
                }
                UpdateSaveCommand();
            } finally {
                OnNeedEndUpdate();
                Entity.LinesPoco.RaiseListChangedEvents = true;
            }
        }

        [Command(CanExecuteMethodName = nameof(CanAddNewBank))]
        public void AddNewBank() {
            // When the new bank is saved, its Oid becomes this leasing's BankOid.
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<Bank>(DocumentManagerService, this, null, null);
            BankViewModel bankViewModel = document.Content as BankViewModel;
            if(bankViewModel != null)
                bankViewModel.EntitySaved += (sender, e) => Entity.BankOid = bankViewModel.Entity.Oid;
        }

        [Command(CanExecuteMethodName = nameof(CanAddNewContract))]
        public void AddNewContract() {
            var document = GeneralViewModelHelper.AddNewXpoObject<Contract>(DocumentManagerService, this, null, null);
            ContractViewModel contractViewModel = document.Content as ContractViewModel;
            // When the new contract is saved, a line for it is inserted before the focused line,
            // or appended if no line has focus.
            if(contractViewModel != null)
                contractViewModel.EntitySaved += (sender, e) => {
                    var leasingLine = AddLine();
                    leasingLine.ContractOid = contractViewModel.Entity.Oid;
                    AddLineValidations(leasingLine);
                    var focusedIndex = Entity.LinesPoco.IndexOf(FocusedLine);
                    if(focusedIndex < 0 || focusedIndex >= Entity.LinesPoco.Count)
                        Entity.LinesPoco.Add(leasingLine);
                    else
                        Entity.LinesPoco.Insert(focusedIndex, leasingLine);
                };
        }

        public Boolean CanAddNewBank() { return AppGescom.HasRights("DBANK", EPermissionDocumentAction.Add); }

        public Boolean CanAddNewContract() { return AppGescom.HasRights("TCONTR", EPermissionDocumentAction.Add); }

        public virtual Boolean CanDeleteLines() {
            // Lines can be deleted only while the leasing is still InTheStudy and at least one
            // line is selected.
            return Entity.Status == ELeasingStatus.InTheStudy && SelectedLines != null && SelectedLines.Count > 0;
        }

        public Boolean CanEditBank() { return AppGescom.HasRights("DBANK", EPermissionDocumentAction.Edit); }

        public override Boolean CanPrint() { return false; }

        [Command(CanExecuteMethodName = nameof(CanDeleteLines))]
        public virtual void DeleteLines() {
            // The prompt switches between singular and plural wording based on the selection
            // count; Cancel aborts without changes.
            if(MessageBoxService.ShowMessage("Voulez-vous vraiment supprimer " + (SelectedLines.Count > 1 ? "ces lignes ?" : "cette ligne ?"), "Suppression de lignes",
                                             MessageButton.OKCancel, MessageIcon.Information) == MessageResult.Cancel)
                return;

            // Each removed line's contract is unflagged (IsInActiveLeasing false, LeasingLine
            // null) before the line leaves the list. SaveCore flags only the contracts still on
            // lines, so unflagging here is what frees the removed ones.
            foreach(var leasingLine in SelectedLines) {
                XpoTool.Instance.SetMemberValue(leasingLine.Contract, nameof(leasingLine.Contract.IsInActiveLeasing), false);
                XpoTool.Instance.SetMemberValue(leasingLine.Contract, nameof(leasingLine.Contract.LeasingLine), null);
                Entity.LinesPoco.Remove(leasingLine);
            }

            SelectedLines.Clear();
        }

        [Command(CanExecuteMethodName = nameof(CanEditBank))]
        public void EditBank() { GeneralViewModelHelper.EditXpoObject<Bank>(Entity.BankOid, DocumentManagerService, this); }

        public void EditContract(Object contract) {
            if(contract == null)
                return;
            // The argument is a boxed Int32 contract Oid; null or a non-positive value, as on a
            // blank row, does nothing.
            int oid = (int)contract;
            if(oid <= 0)
                return;
            GeneralViewModelHelper.EditXpoObject<Contract>(oid, DocumentManagerService, this);
        }

        public void GenerateBanks(CriteriaOperator critOperator, Int32? templateOid) {
            // The XPView is built asynchronously through GetXPView, and the result reaches
            // listeners via BanksGenerated.
            GetXPView(typeof(Bank), critOperator, templateOid, OnBanksGenerated);
        }

        public void GenerateContracts(CriteriaOperator critOperator, Int32? templateOid) {
            // The item code path is the extension prefix of the Elvirex assembly followed by
            // "MainLine.ItemCode".
            var prefixe = ExtensionsHelper.GetExtensionPrefix(typeof(Elvirex).Assembly);
            var itemCodeProperty = prefixe + "MainLine.ItemCode";
            // The caller's criteria are ANDed with: either an eligible contract, or one already on
            // a line of this leasing. Eligible means state Complete or Approved, IsInActiveLeasing
            // not true (false or null), and a main item code starting with neither "OL" nor "OC".
            // The In clause keeps already chosen contracts listable even though SaveCore flags
            // them IsInActiveLeasing.
            critOperator = new GroupOperator(GroupOperatorType.And, critOperator,
             new GroupOperator(GroupOperatorType.Or,
                              new GroupOperator(GroupOperatorType.And, new GroupOperator(GroupOperatorType.Or,
                                                 new BinaryOperator(nameof(Contract.ContractState), EContractState.Complete),
                                                 new BinaryOperator(nameof(Contract.ContractState), EContractState.Approved))
                                              , new GroupOperator(GroupOperatorType.Or,
                                                                  XpoTool.Instance.GetBinaryCriteria(nameof(Contract.IsInActiveLeasing), true, BinaryOperatorType.NotEqual),
                                                                  XpoTool.Instance.GetNullCriteria(nameof(Contract.IsInActiveLeasing))),
                                                !XpoTool.Instance.GetFunctionOperator(itemCodeProperty, "OL", FunctionOperatorType.StartsWith),
                                                !XpoTool.Instance.GetFunctionOperator(itemCodeProperty, "OC", FunctionOperatorType.StartsWith)),
                              new InOperator("Oid", Entity.LinesPoco.Where(x => x.Contract != null).Select(x => x.Contract.Oid))));
            GetXPView(typeof(Contract), critOperator, templateOid, OnContractsGenerated);
        }

        public void GenerateReports(CriteriaOperator critOperator, Int32? templateOid) {
            // Only report repository entries of the Leasing type are offered.
            critOperator =
             new GroupOperator(GroupOperatorType.And, critOperator, new BinaryOperator(nameof(ReportRepository.Type), EReportsRepositoryType.Leasing));
            GetXPView(typeof(ReportRepository), critOperator, templateOid, OnReportsGenerated);
        }

        public void InsertLine() {
            var leasingLine = AddLine();
            AddLineValidations(leasingLine);
            // An empty list or a missing focus appends the new blank line; otherwise it goes just
            // before the focused line.
            if(Entity.LinesPoco.Count == 0)
                Entity.LinesPoco.Add(leasingLine);
            else {
                var index = Entity.LinesPoco.IndexOf(FocusedLine);
                if(index < 0 || index >= Entity.LinesPoco.Count)
                    Entity.LinesPoco.Add(leasingLine);
                else
                    Entity.LinesPoco.Insert(index, leasingLine);
            }
        }

        #endregion Public methods
        //
        // Private methods
        //
        #region Private methods

        private void AcceptLeasing() {
            // The helper changes the leasing; the lines are then reloaded and the contextual
            // actions re-evaluated for the new status.
            LeasingViewModelHelper.AcceptLeasing(Entity);
            ReloadEntity();
            UpdateAllActions();
        }

        /// <summary>
        /// List events stay on here, so every appended row raises ListChanged; the handler ignores
        /// them only while the view is loading.
        /// </summary>
        private void AddEmptyLines() {
            try {
                OnNeedBeginUpdate();
                for(var i = 0; i < NB_LINES; i++) {
                    var leasingLine = AddLine();
                    Entity.LinesPoco.Add(leasingLine);
                    AddLineValidations(leasingLine);
                }
            } finally {
                OnNeedEndUpdate();
            }
        }

        /// <summary>
        /// Only creates a line bound to this leasing. The caller chooses its position in LinesPoco
        /// and attaches validation.
        /// </summary>
        private LeasingLine AddLine() {
            var leasingLine = new LeasingLine() { Leasing = Entity };
            return leasingLine;
        }

        /// <summary>
        /// Each line, loaded or new, needs this hook so duplicate contracts are caught on every
        /// row.
        /// </summary>
        private void AddLineValidations(LeasingLine line) { line.AddValidationPropertyDelegate(ValidateUniqueContract); }

        private void BlobEntity_PropertyChanged(Object sender, PropertyChangedEventArgs e) {
            // Any change to either PDF holder marks the record dirty and refreshes the save state.
            _blobEntityChanged = true;
            Update();
        }

        protected override void CreateContextualActions() {
            base.CreateContextualActions();
            // Send is visible only while InTheStudy and regenerate only outside that status.
            // Accept and deny stay visible but are enabled only in InAnalysis.
            var sendAction = new ActionBase("Lancer la demande");
            sendAction.ActionExecute += (sender, e) => SendLeasing();
            sendAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Visible = Entity != null && Entity.Status == ELeasingStatus.InTheStudy;

            var regenerateDocumentsAction = new ActionBase("Regénérer les documents");
            regenerateDocumentsAction.ActionExecute += (sender, e) => LeasingViewModelHelper.ShowGeneratedDocuments(this, Entity);
            regenerateDocumentsAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Visible = Entity != null && Entity.Status != ELeasingStatus.InTheStudy;

            var acceptAction = new ActionBase("Accepter le leasing");
            acceptAction.ActionExecute += (sender, e) => AcceptLeasing();
            acceptAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Enabled = Entity != null && Entity.Status == ELeasingStatus.InAnalysis;

            var denyAction = new ActionBase("Refuser le leasing");
            denyAction.ActionExecute += (sender, e) => DenyLeasing();
            denyAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Enabled = Entity != null && Entity.Status == ELeasingStatus.InAnalysis;

            ContextualActions.Add(sendAction);
            ContextualActions.Add(regenerateDocumentsAction);
            ContextualActions.Add(acceptAction);
            ContextualActions.Add(denyAction);
        }

        private void DenyLeasing() {
            LeasingViewModelHelper.DenyLeasing(Entity);
            ReloadEntity();
            UpdateAllActions();
        }

        protected override void EntityLoaded() {
            base.EntityLoaded();

            //Chargement du rapport utilisé
            Entity.Report = ReportsHelper.GetReportFromIdentifier(Entity.DefaultReportIdentifier, UnitOfWork);

            //Chargement des blobs
            var contractBlob = Entity.Blobs.FirstOrDefault(x => x.BlobType == EBlobType.Pdf && x.TechnicalName == PDF_CONTRACT_NAME);
            if(contractBlob != null) {
                ContractBlob.Name = contractBlob.Name;
                ContractBlob.Content = contractBlob.Content;
                ContractBlob.BlobType = contractBlob.BlobType;
                ContractBlob.TechnicalName = contractBlob.TechnicalName;
            }

            var amortizationBlob = Entity.Blobs.FirstOrDefault(x => x.BlobType == EBlobType.Pdf && x.TechnicalName == PDF_AMORTIZATION_NAME);
            if(amortizationBlob != null) {
                AmortizationBlob.Name = amortizationBlob.Name;
                AmortizationBlob.Content = amortizationBlob.Content;
                AmortizationBlob.BlobType = amortizationBlob.BlobType;
                AmortizationBlob.TechnicalName = amortizationBlob.TechnicalName;
            }

            //Enregistrement des évènements
            Entity.LinesPoco.ListChanged += LinesPoco_ListChanged;

            // Any PropertyChanged raised by the blob copies above would have set the flag, so it
            // is cleared here to keep a freshly loaded leasing from looking dirty.
            _blobEntityChanged = false;
            Update();

            foreach(var line in Entity.LinesPoco)
                AddLineValidations(line);

            // Padding comes last, so the blank rows also get the uniqueness validation inside
            // AddEmptyLines.
            AddEmptyLines();
        }

        /// <summary>
        /// PropertyChanging fires before the value changes, so FocusedLine.Contract is still the
        /// outgoing contract. That contract is released here; the incoming one is flagged only when
        /// SaveCore runs.
        /// </summary>
        private void FocusedLine_PropertyChanging(Object sender, PropertyChangingEventArgs e) {
            if(e.PropertyName == nameof(LeasingLine.Contract)) {
                XpoTool.Instance.SetMemberValue(FocusedLine.Contract, nameof(FocusedLine.Contract.IsInActiveLeasing), false);
                XpoTool.Instance.SetMemberValue(FocusedLine.Contract, nameof(FocusedLine.Contract.LeasingLine), null);
            }
        }

        protected override String GetTitle() { return "Leasing - " + Entity.Code; }

        protected override String GetTitleForNewEntity() { return "Nouveau Leasing"; }

        /// <summary>
        /// Four cases. Content with no stored blob creates a LeasingBlob tied to the leasing.
        /// Content with a stored blob overwrites it only if a holder changed. No content with a
        /// stored blob removes and deletes it. No content and no stored blob does nothing.
        /// </summary>
        private void HandleBlobSave(String technicalName, LeasingBlob leasingBlob, IBlobEntity blobEntity) {
            if(blobEntity.Content != null) {
                if(leasingBlob == null) {
                    leasingBlob = new LeasingBlob(UnitOfWork) { BlobType = blobEntity.BlobType, Leasing = Entity, Content = blobEntity.Content, Name = blobEntity.Name, TechnicalName = technicalName };
                } else if(_blobEntityChanged) {
                    leasingBlob.Content = blobEntity.Content;
                    leasingBlob.Name = blobEntity.Name;
                    leasingBlob.BlobType = blobEntity.BlobType;
                }
            } else if(leasingBlob != null) {
                Entity.Blobs.Remove(leasingBlob);
                UnitOfWork.Delete(leasingBlob);
            }
        }

        private void Init() {
            // The holders and their change handler must exist before EntityLoaded copies stored
            // blobs into them.
            AmortizationBlob = new BlobEntity();
            ContractBlob = new BlobEntity();
            AmortizationBlob.PropertyChanged += BlobEntity_PropertyChanged;
            ContractBlob.PropertyChanged += BlobEntity_PropertyChanged;

            // The file dialog is limited to PDF, and only when the service is available.
            if(OpenFileDialogService != null)
                OpenFileDialogService.Filter = "PDF (*.pdf) | *.pdf";
        }

        protected override void InitializeNewEntity() {
            base.InitializeNewEntity();
            // New leasings start in InTheStudy, with the bank flagged IsMain and the default
            // Leasing report. FindObject leaves either one null if no match exists.
            Entity.Status = ELeasingStatus.InTheStudy;
            Entity.Bank = UnitOfWork.FindObject<Bank>(new BinaryOperator(nameof(Bank.IsMain), true));
            Entity.Report = UnitOfWork.FindObject<ReportRepository>(new GroupOperator(GroupOperatorType.And, new BinaryOperator(nameof(ReportRepository.Type), EReportsRepositoryType.Leasing), new BinaryOperator(nameof(ReportRepository.IsDefault), true)));
        }

        private void LinesPoco_ListChanged(Object sender, ListChangedEventArgs e) {
            // Line edits mark the record dirty, except while the view is still loading.
            if(!IsViewLoading)
                UpdateSaveCommand();
        }

        protected override Boolean NeedSave() {
            // The record needs saving if the base entity, either PDF holder or the line list
            // changed.
            return base.NeedSave() || _blobEntityChanged || _listChanged;
        }

        protected void OnBanksGenerated(XPView view) { BanksGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view)); }

        protected void OnContractsGenerated(XPView view) { ContractsGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view)); }

        protected override void OnEntitySaved(Int32 primaryKey, Leasing entity, Boolean isNewEntity) {
            base.OnEntitySaved(primaryKey, entity, isNewEntity);
            // After a save the list flag is cleared and the save command state refreshed.
            UpdateSaveCommand(false);
        }

        private void OnNeedBeginUpdate() { NeedBeginUpdate?.Invoke(this, new EventArgs()); }

        private void OnNeedEndUpdate() { NeedEndUpdate?.Invoke(this, new EventArgs()); }

        protected void OnReportsGenerated(XPView view) { ReportsGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view)); }

        private void ReloadEntity() {
            // Persisted lines are reloaded and the edit list is rebuilt from them, then validation
            // and blank padding are applied again. _listChanged is cleared last so the padding's
            // ListChanged events do not leave the record dirty.
            Entity.Lines.Reload();
            Entity.ForceLinesPocoRefresh();
            foreach(var line in Entity.LinesPoco) AddLineValidations(line);
            AddEmptyLines();
            _listChanged = false;
        }

        /// <summary>
        /// Only trailing lines without a contract (ContractOid &lt;= 0) are dropped; blank rows
        /// between filled ones stay. Trace: oids [5, 0, 8, 0, 0] stop the scan at index 2, so i
        /// becomes 3 and RemoveRange(3, 2) leaves [5, 0, 8]. An all-blank list ends with i = 0 and
        /// is emptied. The result is a new list and the input is left unchanged.
        /// </summary>
        private static List<LeasingLine> RemoveUnusedLines<T>(ICollection<LeasingLine> lines) {
            var linesList = lines.ToList();
            int i;
            for(i = linesList.Count - 1; i >= 0; i--)
                if(linesList[i].ContractOid > 0)
                    break;

            i++;
            if(i == 0)
                linesList.RemoveRange(0, linesList.Count);
            else
                linesList.RemoveRange(i, linesList.Count - i);

            return linesList;
        }

        protected override Boolean SaveCore() {
            try {
                OnNeedBeginUpdate();
                // Replacing the list drops the old ListChanged subscription, so it is added again
                // on the next line.
                Entity.LinesPoco = new InterfaceList<LeasingLine>(RemoveUnusedLines<LeasingLine>(Entity.LinesPoco));
                Entity.LinesPoco.ListChanged += LinesPoco_ListChanged;
                // All persisted lines are deleted; they are rebuilt below from the trimmed edit
                // list as new XPO lines.
                Entity.Lines.Reload();
                UnitOfWork.Delete(Entity.Lines);

                //On li les contrats
                List<Tuple<Int32, List<SalesDocument>>> temp = new List<Tuple<Int32, List<SalesDocument>>>();
                int cpt = 0;
                foreach(var linePoco in Entity.LinesPoco) {
                    var line = linePoco.ConvertToXpo(UnitOfWork);
                    line.Leasing = Entity;

                    if(line.Contract != null) {
                        // A Denied leasing never flags its contracts as in an active leasing.
                        if(Entity.Status != ELeasingStatus.Denied) {
                            XpoTool.Instance.SetMemberValue(line.Contract, nameof(line.Contract.IsInActiveLeasing), true);
                            XpoTool.Instance.SetMemberValue(line.Contract, nameof(line.Contract.LeasingLine), line);
                        }
                    }

                    if(linePoco.SalesInvoices != null) {
                        for(int i = linePoco.SalesInvoices.Count - 1; i >= 0; i--) {
                            
                            var tuple = temp.FirstOrDefault(x => x.Item1 == cpt);
                            var v = UnitOfWork.GetObjectByKey<SalesDocument>(linePoco.SalesInvoices[i].Oid);
                            if(tuple == null) {
                                tuple = new Tuple<Int32, List<SalesDocument>>(cpt, new List<SalesDocument> { v });
                                temp.Add(tuple);
                            } else {
                                tuple.Item2.Add(v);
                            }
                            XpoTool.Instance.SetMemberValue(v, nameof(v.LeasingLine), null);
                        }
                    }
                    Entity.Lines.Add(line);
                    cpt++;
                }

                //On li les blobs
                var contractBlob = Entity.Blobs.FirstOrDefault(x => x.BlobType == EBlobType.Pdf && x.TechnicalName == PDF_CONTRACT_NAME);
                HandleBlobSave(PDF_CONTRACT_NAME, contractBlob, ContractBlob);

                var amortizationBlob = Entity.Blobs.FirstOrDefault(x => x.BlobType == EBlobType.Pdf && x.TechnicalName == PDF_AMORTIZATION_NAME);
                HandleBlobSave(PDF_AMORTIZATION_NAME, amortizationBlob, AmortizationBlob);

                //Génération du code si nouvel enregistrement
                if(IsNew())
                    if(String.IsNullOrEmpty(Entity.Code))
                        Entity.Code = GeneralViewModelHelper.GetCodeAndUpdate(XpoTool.Instance.GetFormattedName("CounterLeasing"), UnitOfWork);

                // Padding happens after Entity.Lines is rebuilt, so the blank rows stay only in
                // the edit list and are not among the rebuilt lines.
                AddEmptyLines();
                //Sauvegrade des modifications
                var saved = base.SaveCore();
                
                // After a successful save the blob flag is cleared, invoices are attached to the
                // rebuilt lines, and a second commit stores those links before reloading. A failed
                // save skips all of this and returns false.
                if(saved) {
                    _blobEntityChanged = false;
                    for(int i = 0; i < temp.Count; i++) {
                        foreach(var t in temp[i].Item2) {
                            XpoTool.Instance.SetMemberValue(t, nameof(t.LeasingLine), Entity.Lines[i]);
                        }
                    }
                    UnitOfWork.CommitChanges();
                    ReloadEntity();
                }

                return saved;
            } finally {
                // The view is always told to end its update, even if saving throws.
                OnNeedEndUpdate();
            }
        }

        private void SendLeasing() {
            // The request is sent only from a saved state; declining the save prompt, or a failed
            // save, cancels sending.
            if(!SaveIfNeeded("Pour pouvoir envoyer la demande de leasing, vous devez d'abord sauvegarder les changements effectués, souhaitez-vous continuer ?", "Lancer demande de leasing"))
                return;

            LeasingViewModelHelper.SendLeasing(this, Entity);
            ReloadEntity();
            UpdateAllActions();
        }

        //
        // Update Command
        //
        protected void UpdateSaveCommand(Boolean changed = true) {
            _listChanged = changed;
            Update();
        }

        private void ValidateUniqueContract(Object sender, String propertyName, ErrorInfo info) {
            var line = sender as LeasingLine;
            // Only ContractOid changes with a positive oid are checked, so blank rows never report
            // duplicates.
            if(line == null || propertyName != nameof(LeasingLine.ContractOid) || line.ContractOid <= 0)
                return;
            // The count includes the line itself. Lines with oids [4, 4, 0] give count 2 for
            // either line holding 4, which raises a critical error naming that contract and the
            // count.
            var count = Entity.LinesPoco.Count(x => x.ContractOid == line.ContractOid);
            if(count > 1) {
                info.ErrorText = $"Il est interdit d'avoir deux fois le même contrat sélectionné dans une demande de leasing. Le contrat {line.Contract.Code} a été sélectionné {count} fois.";
                info.ErrorType = ErrorType.Critical;
            }
        }

        #endregion Private methods
    }
}
