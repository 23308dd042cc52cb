using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.Controls.Graphical;

namespace Rennovel.Gescom.RenriBex.Views.Edit
{
    partial class LeasingEditView
    {
        private PPanelControl pPanelControl2;
        private PLabelControl lblAmortization;
        private PLabelControl lblContract;
        private PButtonEditEmbeddedDocument embeddedDocBtnAmortization;
        private PButtonEditEmbeddedDocument embeddedDocBtnContract;
        private PTextEdit txtCode;
        private PLabelControl lblCode;
        private PImageComboBoxEdit comboStatus;
        private PLabelControl lblStatus;
        private PTextEdit txtReference;
        private PLabelControl lblRef;
        private PLabelControl lblBank;
        private LookUpField lookupfieldBank;
        private PDateEdit dateSent;
        private PDateEdit dateDeniedOrAccepted;
        private PLabelControl lblDateDeniedOrAccepted;
        private PLabelControl lblDateSent;

        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            pPanelControl2 = new PPanelControl();
            dateSent = new PDateEdit();
            dateDeniedOrAccepted = new PDateEdit();
            lblDateDeniedOrAccepted = new PLabelControl();
            lblDateSent = new PLabelControl();
            lblBank = new PLabelControl();
            lookupfieldBank = new LookUpField();
            txtReference = new PTextEdit();
            lblRef = new PLabelControl();
            comboStatus = new PImageComboBoxEdit();
            lblStatus = new PLabelControl();
            lblAmortization = new PLabelControl();
            lblContract = new PLabelControl();
            embeddedDocBtnAmortization = new PButtonEditEmbeddedDocument();
            embeddedDocBtnContract = new PButtonEditEmbeddedDocument();
            txtCode = new PTextEdit();
            lblCode = new PLabelControl();
            tabControl = new PXtraTabControl(components);
            tabContracts = new DevExpress.XtraTab.XtraTabPage();
            leasingGrid = new Controls.LeasingGrid();
            tabReport = new DevExpress.XtraTab.XtraTabPage();
            lblReport = new PLabelControl();
            lookupReport = new LookUpField();
            ((System.ComponentModel.ISupportInitialize)pPanelControl2).BeginInit();
            pPanelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dateSent.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateSent.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateDeniedOrAccepted.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateDeniedOrAccepted.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lookupfieldBank.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtReference.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)comboStatus.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)embeddedDocBtnAmortization.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)embeddedDocBtnContract.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtCode.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tabControl).BeginInit();
            tabControl.SuspendLayout();
            tabContracts.SuspendLayout();
            tabReport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lookupReport.Properties).BeginInit();
            SuspendLayout();
            // 
            // pPanelControl2
            // 
            pPanelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pPanelControl2.Controls.Add(dateSent);
            pPanelControl2.Controls.Add(dateDeniedOrAccepted);
            pPanelControl2.Controls.Add(lblDateDeniedOrAccepted);
            pPanelControl2.Controls.Add(lblDateSent);
            pPanelControl2.Controls.Add(lblBank);
            pPanelControl2.Controls.Add(lookupfieldBank);
            pPanelControl2.Controls.Add(txtReference);
            pPanelControl2.Controls.Add(lblRef);
            pPanelControl2.Controls.Add(comboStatus);
            pPanelControl2.Controls.Add(lblStatus);
            pPanelControl2.Controls.Add(lblAmortization);
            pPanelControl2.Controls.Add(lblContract);
            pPanelControl2.Controls.Add(embeddedDocBtnAmortization);
            pPanelControl2.Controls.Add(embeddedDocBtnContract);
            pPanelControl2.Controls.Add(txtCode);
            pPanelControl2.Controls.Add(lblCode);
            pPanelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            pPanelControl2.Location = new System.Drawing.Point(0, 28);
            pPanelControl2.Name = "pPanelControl2";
            pPanelControl2.Size = new System.Drawing.Size(1104, 97);
            pPanelControl2.TabIndex = 7;
            // 
            // dateSent
            // 
            dateSent.EditValue = null;
            dateSent.Location = new System.Drawing.Point(448, 38);
            dateSent.Name = "dateSent";
            dateSent.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            dateSent.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            dateSent.Properties.MinValue = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            dateSent.Size = new System.Drawing.Size(149, 20);
            dateSent.TabIndex = 16;
            // 
            // dateDeniedOrAccepted
            // 
            dateDeniedOrAccepted.EditValue = null;
            dateDeniedOrAccepted.Location = new System.Drawing.Point(448, 64);
            dateDeniedOrAccepted.Name = "dateDeniedOrAccepted";
            dateDeniedOrAccepted.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            dateDeniedOrAccepted.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            dateDeniedOrAccepted.Properties.MinValue = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            dateDeniedOrAccepted.Size = new System.Drawing.Size(149, 20);
            dateDeniedOrAccepted.TabIndex = 25;
            // 
            // lblDateDeniedOrAccepted
            // 
            lblDateDeniedOrAccepted.Location = new System.Drawing.Point(310, 68);
            lblDateDeniedOrAccepted.Name = "lblDateDeniedOrAccepted";
            lblDateDeniedOrAccepted.Size = new System.Drawing.Size(119, 13);
            lblDateDeniedOrAccepted.TabIndex = 30;
            lblDateDeniedOrAccepted.Text = "Date d'acceptation/refus";
            // 
            // lblDateSent
            // 
            lblDateSent.Location = new System.Drawing.Point(310, 42);
            lblDateSent.Name = "lblDateSent";
            lblDateSent.Size = new System.Drawing.Size(60, 13);
            lblDateSent.TabIndex = 21;
            lblDateSent.Text = "Date d'envoi";
            // 
            // lblBank
            // 
            lblBank.Location = new System.Drawing.Point(13, 68);
            lblBank.Name = "lblBank";
            lblBank.Size = new System.Drawing.Size(36, 13);
            lblBank.TabIndex = 29;
            lblBank.Text = "Banque";
            // 
            // lookupfieldBank
            // 
            lookupfieldBank.EnterMoveNextControl = false;
            lookupfieldBank.IsInCustomizationMode = false;
            lookupfieldBank.Location = new System.Drawing.Point(95, 64);
            lookupfieldBank.Name = "lookupfieldBank";
            lookupfieldBank.Properties.AllowAddValue = true;
            lookupfieldBank.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            lookupfieldBank.Properties.ControlKey = null;
            lookupfieldBank.Properties.CritOperator = null;
            lookupfieldBank.Properties.ForceDisableEditButton = false;
            lookupfieldBank.Properties.MethodReloadXPView = null;
            lookupfieldBank.Properties.ViewModel = null;
            lookupfieldBank.Size = new System.Drawing.Size(173, 20);
            lookupfieldBank.TabIndex = 23;
            // 
            // txtReference
            // 
            txtReference.EnterMoveNextControl = true;
            txtReference.Location = new System.Drawing.Point(95, 38);
            txtReference.Name = "txtReference";
            txtReference.Properties.ValidateOnEnterKey = true;
            txtReference.Size = new System.Drawing.Size(173, 20);
            txtReference.TabIndex = 14;
            // 
            // lblRef
            // 
            lblRef.Location = new System.Drawing.Point(13, 42);
            lblRef.Name = "lblRef";
            lblRef.Size = new System.Drawing.Size(50, 13);
            lblRef.TabIndex = 20;
            lblRef.Text = "Référence";
            // 
            // comboStatus
            // 
            comboStatus.Location = new System.Drawing.Point(448, 12);
            comboStatus.Name = "comboStatus";
            comboStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            comboStatus.Size = new System.Drawing.Size(149, 20);
            comboStatus.TabIndex = 10;
            // 
            // lblStatus
            // 
            lblStatus.Location = new System.Drawing.Point(310, 16);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new System.Drawing.Size(30, 13);
            lblStatus.TabIndex = 13;
            lblStatus.Text = "Statut";
            // 
            // lblAmortization
            // 
            lblAmortization.Location = new System.Drawing.Point(616, 68);
            lblAmortization.Name = "lblAmortization";
            lblAmortization.Size = new System.Drawing.Size(119, 13);
            lblAmortization.TabIndex = 31;
            lblAmortization.Text = "Tableau d'amortissement";
            // 
            // lblContract
            // 
            lblContract.Location = new System.Drawing.Point(695, 42);
            lblContract.Name = "lblContract";
            lblContract.Size = new System.Drawing.Size(40, 13);
            lblContract.TabIndex = 22;
            lblContract.Text = "Contrat ";
            // 
            // embeddedDocBtnAmortization
            // 
            embeddedDocBtnAmortization.BlobEntity = null;
            embeddedDocBtnAmortization.EnterMoveNextControl = true;
            embeddedDocBtnAmortization.Location = new System.Drawing.Point(764, 64);
            embeddedDocBtnAmortization.Name = "embeddedDocBtnAmortization";
            embeddedDocBtnAmortization.OpenFileDialogService = null;
            embeddedDocBtnAmortization.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            embeddedDocBtnAmortization.Properties.ValidateOnEnterKey = true;
            embeddedDocBtnAmortization.Size = new System.Drawing.Size(318, 20);
            embeddedDocBtnAmortization.TabIndex = 27;
            // 
            // embeddedDocBtnContract
            // 
            embeddedDocBtnContract.BlobEntity = null;
            embeddedDocBtnContract.EnterMoveNextControl = true;
            embeddedDocBtnContract.Location = new System.Drawing.Point(764, 38);
            embeddedDocBtnContract.Name = "embeddedDocBtnContract";
            embeddedDocBtnContract.OpenFileDialogService = null;
            embeddedDocBtnContract.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            embeddedDocBtnContract.Properties.ValidateOnEnterKey = true;
            embeddedDocBtnContract.Size = new System.Drawing.Size(318, 20);
            embeddedDocBtnContract.TabIndex = 18;
            // 
            // txtCode
            // 
            txtCode.EnterMoveNextControl = true;
            txtCode.Location = new System.Drawing.Point(95, 12);
            txtCode.Name = "txtCode";
            txtCode.Properties.ValidateOnEnterKey = true;
            txtCode.Size = new System.Drawing.Size(173, 20);
            txtCode.TabIndex = 8;
            // 
            // lblCode
            // 
            lblCode.Location = new System.Drawing.Point(13, 16);
            lblCode.Name = "lblCode";
            lblCode.Size = new System.Drawing.Size(25, 13);
            lblCode.TabIndex = 12;
            lblCode.Text = "Code";
            // 
            // tabControl
            // 
            tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl.Location = new System.Drawing.Point(0, 125);
            tabControl.Name = "tabControl";
            tabControl.SelectedTabPage = tabContracts;
            tabControl.ShowHeaderFocus = DevExpress.Utils.DefaultBoolean.True;
            tabControl.Size = new System.Drawing.Size(1104, 386);
            tabControl.TabIndex = 32;
            tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { tabContracts, tabReport });
            // 
            // tabContracts
            // 
            tabContracts.Controls.Add(leasingGrid);
            tabContracts.Name = "tabContracts";
            tabContracts.Size = new System.Drawing.Size(1102, 361);
            tabContracts.Text = "Contrats";
            // 
            // leasingGrid
            // 
            leasingGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            leasingGrid.Location = new System.Drawing.Point(0, 0);
            leasingGrid.Name = "leasingGrid";
            leasingGrid.Size = new System.Drawing.Size(1102, 361);
            leasingGrid.TabIndex = 34;
            // 
            // tabReport
            // 
            tabReport.Controls.Add(lookupReport);
            tabReport.Controls.Add(lblReport);
            tabReport.Name = "tabReport";
            tabReport.Size = new System.Drawing.Size(1102, 361);
            tabReport.Text = "Modèle";
            // 
            // lblReport
            // 
            lblReport.Location = new System.Drawing.Point(3, 24);
            lblReport.Name = "lblReport";
            lblReport.Size = new System.Drawing.Size(95, 13);
            lblReport.TabIndex = 0;
            lblReport.Text = "Modèle d'impression";
            // 
            // lookupReport
            // 
            lookupReport.EnterMoveNextControl = false;
            lookupReport.IsInCustomizationMode = false;
            lookupReport.Location = new System.Drawing.Point(119, 21);
            lookupReport.Name = "lookupReport1";
            lookupReport.Properties.AllowAddValue = true;
            lookupReport.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            lookupReport.Properties.CloseOnOuterMouseClick = false;
            lookupReport.Properties.ControlKey = null;
            lookupReport.Properties.CritOperator = null;
            lookupReport.Properties.ForceDisableEditButton = false;
            lookupReport.Properties.MethodReloadXPView = null;
            lookupReport.Properties.ViewModel = null;
            lookupReport.Size = new System.Drawing.Size(177, 20);
            lookupReport.TabIndex = 1;
            // 
            // LeasingEditView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1104, 549);
            Controls.Add(tabControl);
            Controls.Add(pPanelControl2);
            Name = "LeasingEditView";
            Text = "LeasingEditView";
            Controls.SetChildIndex(pPanelControl2, 0);
            Controls.SetChildIndex(tabControl, 0);
            ((System.ComponentModel.ISupportInitialize)pPanelControl2).EndInit();
            pPanelControl2.ResumeLayout(false);
            pPanelControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dateSent.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateSent.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateDeniedOrAccepted.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateDeniedOrAccepted.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)lookupfieldBank.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtReference.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)comboStatus.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)embeddedDocBtnAmortization.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)embeddedDocBtnContract.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtCode.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)tabControl).EndInit();
            tabControl.ResumeLayout(false);
            tabContracts.ResumeLayout(false);
            tabReport.ResumeLayout(false);
            tabReport.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lookupReport.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private PXtraTabControl tabControl;
        private Controls.LeasingGrid leasingGrid;
        private DevExpress.XtraTab.XtraTabPage tabContracts;
        private DevExpress.XtraTab.XtraTabPage tabReport;
        private LookUpField lookupReport;
        private PLabelControl lblReport;
    }
}
