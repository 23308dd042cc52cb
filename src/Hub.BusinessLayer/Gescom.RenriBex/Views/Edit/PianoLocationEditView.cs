/*
 * Edit form for a PianoLocation entity, with code and label text boxes and a customer lookup bound
 * to the view model's entity. The customer lookup gets its rows through the view model: when the
 * view model raises CustomersGenerated, the handler sets the resulting view as the lookup's data
 * source. On show, the lookup is given GenerateCustomers as its reload method. On load, the
 * customer lookup is disabled when the view model locks the partner or the record is not new.
 */
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using Rennovel.Framework.Business;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Commons.Helpers.Common;
using Rennovel.Framework.Commons.Helpers.XtraGrid;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using Rennovel.Framework.View;
using System;
using Rennovel.Framework.Controls.Grid;

namespace Rennovel.Gescom.RenriBex.Views.Edit
{
    public class PianoLocationEditView : BaseEditView<PianoLocationViewModel, PianoLocation>
    {
        public PianoLocationEditView()
        {
            InitializeComponent();

            // The lookup shows the partner's Code but stores its Oid, which matches the PartnerOid
            // binding set in InitBindings.
            lookupCustomer.Properties.DataSourceType = typeof(Partner);
            lookupCustomer.Properties.DisplayMember = nameof(Partner.Code);
            lookupCustomer.Properties.ValueMember = nameof(Partner.Oid);

            // Subscribed once in the constructor, so every later generation of the customer list
            // (including reloads) refreshes the lookup.
            Fluent.ViewModel.CustomersGenerated += ViewModel_CustomersGenerated;
        }

        public PianoLocationEditView(AppPerfPreLoad appPerfPreLoad) : this()
        {
        }

        private void ViewModel_CustomersGenerated(object sender, XPViewGeneratedEventArgs e)
        {
            // Replaces the whole data source with the newly generated view rather than merging
            // rows.
            lookupCustomer.Properties.DataSource = e.XpView;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void InitBindings()
        {
            base.InitBindings();

            SetEntityBinding(txtCode, x => x.EditValue, x => x.Entity.Code);
            SetEntityBinding(txtLabel, x => x.EditValue, x => x.Entity.Label);
            SetEntityBinding(lookupCustomer, x => x.EditValue, x => x.Entity.PartnerOid);

            // The add and edit buttons inside the popup get their commands when the popup first
            // opens; the field's own edit button below is bound right away.
            lookupCustomer.OnFirstPopup += delegate
            {
                Fluent.BindCommand(lookupCustomer.BtnAdd, x => x.AddNewCustomer());
                Fluent.BindCommand(lookupCustomer.BtnEdit, x => x.EditCustomer());
            };
            Fluent.BindCommand(lookupCustomer.Properties.EditButton, x => x.EditCustomer());
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Bloque le client si celui-ci n'est pas "choisissable" ou la fiche n'est pas "nouvelle"
            if (Fluent.ViewModel.LockPartner || !Fluent.ViewModel.IsNew())
            {
                lookupCustomer.Enabled = false;
                lookupCustomer.BackColor = System.Drawing.Color.Transparent;
            }
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // Registered after the base OnShown has run.
            lookupCustomer.Properties.SetMethodReloadXPViewAndLoadData(Fluent.ViewModel.GenerateCustomers);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private PLabelControl lblCode;
        private PLabelControl pLabelControl2;
        private PTextEdit txtCode;
        private PTextEdit txtLabel;
        private PLabelControl lblCustomer;
        private LookUpField lookupCustomer;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblCode = new Rennovel.Framework.Controls.PLabelControl();
            this.pLabelControl2 = new Rennovel.Framework.Controls.PLabelControl();
            this.txtCode = new Rennovel.Framework.Controls.PTextEdit();
            this.txtLabel = new Rennovel.Framework.Controls.PTextEdit();
            this.lblCustomer = new Rennovel.Framework.Controls.PLabelControl();
            this.lookupCustomer = new Rennovel.Framework.Controls.LookUpField();
            ((System.ComponentModel.ISupportInitialize)(this.txtCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLabel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupCustomer.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCode
            // 
            this.lblCode.Location = new System.Drawing.Point(15, 95);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(25, 13);
            this.lblCode.TabIndex = 12;
            this.lblCode.Text = "Code";
            // 
            // pLabelControl2
            // 
            this.pLabelControl2.Location = new System.Drawing.Point(15, 136);
            this.pLabelControl2.Name = "pLabelControl2";
            this.pLabelControl2.Size = new System.Drawing.Size(29, 13);
            this.pLabelControl2.TabIndex = 15;
            this.pLabelControl2.Text = "Libellé";
            // 
            // txtCode
            // 
            this.txtCode.EnterMoveNextControl = true;
            this.txtCode.Location = new System.Drawing.Point(65, 92);
            this.txtCode.Name = "txtCode";
            this.txtCode.Properties.ValidateOnEnterKey = true;
            this.txtCode.Size = new System.Drawing.Size(230, 20);
            this.txtCode.TabIndex = 10;
            // 
            // txtLabel
            // 
            this.txtLabel.EnterMoveNextControl = true;
            this.txtLabel.Location = new System.Drawing.Point(65, 133);
            this.txtLabel.Name = "txtLabel";
            this.txtLabel.Properties.ValidateOnEnterKey = true;
            this.txtLabel.Size = new System.Drawing.Size(569, 20);
            this.txtLabel.TabIndex = 13;
            // 
            // lblCustomer
            // 
            this.lblCustomer.Location = new System.Drawing.Point(15, 54);
            this.lblCustomer.Name = "lblCustomer";
            this.lblCustomer.Size = new System.Drawing.Size(27, 13);
            this.lblCustomer.TabIndex = 9;
            this.lblCustomer.Text = "Client";
            // 
            // lookupCustomer
            // 
            this.lookupCustomer.EnterMoveNextControl = false;
            this.lookupCustomer.IsInCustomizationMode = false;
            this.lookupCustomer.Location = new System.Drawing.Point(65, 51);
            this.lookupCustomer.Name = "lookupCustomer";
            this.lookupCustomer.Properties.AllowAddValue = true;
            this.lookupCustomer.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            this.lookupCustomer.Properties.CloseOnOuterMouseClick = false;
            this.lookupCustomer.Properties.ControlKey = null;
            this.lookupCustomer.Properties.CritOperator = null;
            this.lookupCustomer.Properties.ForceDisableEditButton = false;
            this.lookupCustomer.Properties.MethodReloadXPView = null;
            this.lookupCustomer.Properties.ViewModel = null;
            this.lookupCustomer.Size = new System.Drawing.Size(230, 20);
            this.lookupCustomer.TabIndex = 28;
            // 
            // PianoLocationEditView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.lookupCustomer);
            this.Controls.Add(this.lblCustomer);
            this.Controls.Add(this.txtLabel);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.pLabelControl2);
            this.Controls.Add(this.lblCode);
            this.Name = "PianoLocationEditView";
            this.Text = "PianoLocationEditView";
            this.Controls.SetChildIndex(this.lblCode, 0);
            this.Controls.SetChildIndex(this.pLabelControl2, 0);
            this.Controls.SetChildIndex(this.txtCode, 0);
            this.Controls.SetChildIndex(this.txtLabel, 0);
            this.Controls.SetChildIndex(this.lblCustomer, 0);
            this.Controls.SetChildIndex(this.lookupCustomer, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLabel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupCustomer.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
