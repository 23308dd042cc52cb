namespace Rennovel.Gescom.RenriBex.Views
{
    partial class CustomerPickerPiano
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerPickerPiano));
            this.lblCustomer = new Rennovel.Framework.Controls.PLabelControl();
            this.lookupCustomer = new Rennovel.Framework.Controls.LookUpField();
            this.pPanelControl1 = new Rennovel.Framework.Controls.PPanelControl();
            this.btnCancel = new Rennovel.Framework.Controls.PSimpleButton();
            this.pSvgImageCollection1 = new Rennovel.Framework.Controls.PSvgImageCollection();
            this.btnValidate = new Rennovel.Framework.Controls.PSimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.lookupCustomer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pPanelControl1)).BeginInit();
            this.pPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pSvgImageCollection1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCustomer
            // 
            this.lblCustomer.Location = new System.Drawing.Point(28, 51);
            this.lblCustomer.Name = "lblCustomer";
            this.lblCustomer.Size = new System.Drawing.Size(27, 13);
            this.lblCustomer.TabIndex = 2;
            this.lblCustomer.Text = "Client";
            // 
            // lookupCustomer
            // 
            this.lookupCustomer.EnterMoveNextControl = false;
            this.lookupCustomer.IsInCustomizationMode = false;
            this.lookupCustomer.Location = new System.Drawing.Point(80, 48);
            this.lookupCustomer.Name = "lookupCustomer";
            this.lookupCustomer.Properties.AllowAddValue = true;
            this.lookupCustomer.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.Default;
            this.lookupCustomer.Properties.CloseOnOuterMouseClick = false;
            this.lookupCustomer.Properties.ControlKey = null;
            this.lookupCustomer.Properties.CritOperator = null;
            this.lookupCustomer.Properties.ForceDisableEditButton = false;
            this.lookupCustomer.Properties.MethodReloadXPView = null;
            this.lookupCustomer.Properties.ViewModel = null;
            this.lookupCustomer.Size = new System.Drawing.Size(278, 20);
            this.lookupCustomer.TabIndex = 0;
            // 
            // pPanelControl1
            // 
            this.pPanelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pPanelControl1.Controls.Add(this.btnCancel);
            this.pPanelControl1.Controls.Add(this.btnValidate);
            this.pPanelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pPanelControl1.Location = new System.Drawing.Point(0, 135);
            this.pPanelControl1.Name = "pPanelControl1";
            this.pPanelControl1.Size = new System.Drawing.Size(394, 35);
            this.pPanelControl1.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.ImageOptions.ImageIndex = 1;
            this.btnCancel.ImageOptions.ImageList = this.pSvgImageCollection1;
            this.btnCancel.Location = new System.Drawing.Point(308, 6);
            this.btnCancel.Manager = null;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Shortcut = System.Windows.Forms.Keys.None;
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Annuler";
            // 
            // pSvgImageCollection1
            // 
            this.pSvgImageCollection1.Add("validate", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("pSvgImageCollection1.validate"))));
            this.pSvgImageCollection1.Add("exit", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("pSvgImageCollection1.exit"))));
            // 
            // btnValidate
            // 
            this.btnValidate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnValidate.ImageOptions.ImageIndex = 0;
            this.btnValidate.ImageOptions.ImageList = this.pSvgImageCollection1;
            this.btnValidate.Location = new System.Drawing.Point(225, 6);
            this.btnValidate.Manager = null;
            this.btnValidate.Name = "btnValidate";
            this.btnValidate.Shortcut = System.Windows.Forms.Keys.None;
            this.btnValidate.Size = new System.Drawing.Size(75, 23);
            this.btnValidate.TabIndex = 4;
            this.btnValidate.Text = "Valider";
            // 
            // CustomerPickerPiano
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 170);
            this.Controls.Add(this.pPanelControl1);
            this.Controls.Add(this.lookupCustomer);
            this.Controls.Add(this.lblCustomer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CustomerPickerPiano";
            this.Text = "CustomerPicker";
            ((System.ComponentModel.ISupportInitialize)(this.lookupCustomer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pPanelControl1)).EndInit();
            this.pPanelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pSvgImageCollection1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Rennovel.Framework.Controls.PLabelControl lblCustomer;
        private Rennovel.Framework.Controls.LookUpField lookupCustomer;
        private Rennovel.Framework.Controls.PPanelControl pPanelControl1;
        private Rennovel.Framework.Controls.PSimpleButton btnValidate;
        private Rennovel.Framework.Controls.PSvgImageCollection pSvgImageCollection1;
        private Rennovel.Framework.Controls.PSimpleButton btnCancel;
    }
}
