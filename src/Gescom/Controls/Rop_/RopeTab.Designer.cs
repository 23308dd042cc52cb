namespace Rennovel.Gescom.RenriBex.Controls
{
    partial class RopeTab
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Composants Designer

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblCoppeyEyelet = new Rennovel.Framework.Controls.PLabelControl();
            this.pXtraScrollableControl1 = new Rennovel.Framework.Controls.PXtraScrollableControl(this.components);
            this.pLabelControl5 = new Rennovel.Framework.Controls.PLabelControl();
            this.pLabelControl4 = new Rennovel.Framework.Controls.PLabelControl();
            this.pLabelControl3 = new Rennovel.Framework.Controls.PLabelControl();
            this.pLabelControl2 = new Rennovel.Framework.Controls.PLabelControl();
            this.pLabelControl1 = new Rennovel.Framework.Controls.PLabelControl();
            this.lblmm = new Rennovel.Framework.Controls.PLabelControl();
            this.lookUpEyeletType = new Rennovel.Framework.Controls.PLookUpEdit();
            this.lblMeasurementSituation = new Rennovel.Framework.Controls.PLabelControl();
            this.lblSpinning = new Rennovel.Framework.Controls.PLabelControl();
            this.comboBoxMeasurementSituation = new Rennovel.Framework.Controls.PImageComboBoxEdit();
            this.comboBoxSpinnng = new Rennovel.Framework.Controls.PImageComboBoxEdit();
            this.lblEyeletType = new Rennovel.Framework.Controls.PLabelControl();
            this.spinDimension = new Rennovel.Framework.Controls.PSpinEdit();
            this.lblDimension = new Rennovel.Framework.Controls.PLabelControl();
            this.txtRopeNote = new Rennovel.Framework.Controls.PTextEdit();
            this.lblRopeNote = new Rennovel.Framework.Controls.PLabelControl();
            this.spinCopperLength = new Rennovel.Framework.Controls.PSpinEdit();
            this.lblCopperLength = new Rennovel.Framework.Controls.PLabelControl();
            this.spinTotalLength = new Rennovel.Framework.Controls.PSpinEdit();
            this.lblTotalLength = new Rennovel.Framework.Controls.PLabelControl();
            this.spinCopperDiameter = new Rennovel.Framework.Controls.PSpinEdit();
            this.lblDiameter = new Rennovel.Framework.Controls.PLabelControl();
            this.spinCore = new Rennovel.Framework.Controls.PSpinEdit();
            this.lblCore = new Rennovel.Framework.Controls.PLabelControl();
            this.spinCopperEyelet = new Rennovel.Framework.Controls.PSpinEdit();
            this.pXtraScrollableControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEyeletType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxMeasurementSituation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxSpinnng.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinDimension.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRopeNote.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCopperLength.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinTotalLength.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCopperDiameter.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCore.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCopperEyelet.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCoppeyEyelet
            // 
            this.lblCoppeyEyelet.Location = new System.Drawing.Point(26, 84);
            this.lblCoppeyEyelet.Name = "lblCoppeyEyelet";
            this.lblCoppeyEyelet.Size = new System.Drawing.Size(77, 13);
            this.lblCoppeyEyelet.TabIndex = 0;
            this.lblCoppeyEyelet.Text = "Oeillet au cuivre";
            // 
            // pXtraScrollableControl1
            // 
            this.pXtraScrollableControl1.Controls.Add(this.pLabelControl5);
            this.pXtraScrollableControl1.Controls.Add(this.pLabelControl4);
            this.pXtraScrollableControl1.Controls.Add(this.pLabelControl3);
            this.pXtraScrollableControl1.Controls.Add(this.pLabelControl2);
            this.pXtraScrollableControl1.Controls.Add(this.pLabelControl1);
            this.pXtraScrollableControl1.Controls.Add(this.lblmm);
            this.pXtraScrollableControl1.Controls.Add(this.lookUpEyeletType);
            this.pXtraScrollableControl1.Controls.Add(this.lblMeasurementSituation);
            this.pXtraScrollableControl1.Controls.Add(this.lblSpinning);
            this.pXtraScrollableControl1.Controls.Add(this.comboBoxMeasurementSituation);
            this.pXtraScrollableControl1.Controls.Add(this.comboBoxSpinnng);
            this.pXtraScrollableControl1.Controls.Add(this.lblEyeletType);
            this.pXtraScrollableControl1.Controls.Add(this.spinDimension);
            this.pXtraScrollableControl1.Controls.Add(this.lblDimension);
            this.pXtraScrollableControl1.Controls.Add(this.txtRopeNote);
            this.pXtraScrollableControl1.Controls.Add(this.lblRopeNote);
            this.pXtraScrollableControl1.Controls.Add(this.spinCopperLength);
            this.pXtraScrollableControl1.Controls.Add(this.lblCopperLength);
            this.pXtraScrollableControl1.Controls.Add(this.spinTotalLength);
            this.pXtraScrollableControl1.Controls.Add(this.lblTotalLength);
            this.pXtraScrollableControl1.Controls.Add(this.spinCopperDiameter);
            this.pXtraScrollableControl1.Controls.Add(this.lblDiameter);
            this.pXtraScrollableControl1.Controls.Add(this.spinCore);
            this.pXtraScrollableControl1.Controls.Add(this.lblCore);
            this.pXtraScrollableControl1.Controls.Add(this.spinCopperEyelet);
            this.pXtraScrollableControl1.Controls.Add(this.lblCoppeyEyelet);
            this.pXtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pXtraScrollableControl1.Location = new System.Drawing.Point(0, 0);
            this.pXtraScrollableControl1.Name = "pXtraScrollableControl1";
            this.pXtraScrollableControl1.Size = new System.Drawing.Size(534, 406);
            this.pXtraScrollableControl1.TabIndex = 1;
            this.pXtraScrollableControl1.TabStop = false;
            // 
            // pLabelControl5
            // 
            this.pLabelControl5.Location = new System.Drawing.Point(203, 306);
            this.pLabelControl5.Name = "pLabelControl5";
            this.pLabelControl5.Size = new System.Drawing.Size(16, 13);
            this.pLabelControl5.TabIndex = 24;
            this.pLabelControl5.Text = "mm";
            // 
            // pLabelControl4
            // 
            this.pLabelControl4.Location = new System.Drawing.Point(203, 232);
            this.pLabelControl4.Name = "pLabelControl4";
            this.pLabelControl4.Size = new System.Drawing.Size(16, 13);
            this.pLabelControl4.TabIndex = 23;
            this.pLabelControl4.Text = "mm";
            // 
            // pLabelControl3
            // 
            this.pLabelControl3.Location = new System.Drawing.Point(203, 195);
            this.pLabelControl3.Name = "pLabelControl3";
            this.pLabelControl3.Size = new System.Drawing.Size(16, 13);
            this.pLabelControl3.TabIndex = 22;
            this.pLabelControl3.Text = "mm";
            // 
            // pLabelControl2
            // 
            this.pLabelControl2.Location = new System.Drawing.Point(203, 158);
            this.pLabelControl2.Name = "pLabelControl2";
            this.pLabelControl2.Size = new System.Drawing.Size(16, 13);
            this.pLabelControl2.TabIndex = 21;
            this.pLabelControl2.Text = "mm";
            // 
            // pLabelControl1
            // 
            this.pLabelControl1.Location = new System.Drawing.Point(203, 121);
            this.pLabelControl1.Name = "pLabelControl1";
            this.pLabelControl1.Size = new System.Drawing.Size(16, 13);
            this.pLabelControl1.TabIndex = 20;
            this.pLabelControl1.Text = "mm";
            // 
            // lblmm
            // 
            this.lblmm.Location = new System.Drawing.Point(203, 84);
            this.lblmm.Name = "lblmm";
            this.lblmm.Size = new System.Drawing.Size(16, 13);
            this.lblmm.TabIndex = 2;
            this.lblmm.Text = "mm";
            // 
            // lookUpEyeletType
            // 
            this.lookUpEyeletType.Location = new System.Drawing.Point(136, 266);
            this.lookUpEyeletType.Name = "lookUpEyeletType";
            this.lookUpEyeletType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEyeletType.Size = new System.Drawing.Size(100, 20);
            this.lookUpEyeletType.TabIndex = 19;
            // 
            // lblMeasurementSituation
            // 
            this.lblMeasurementSituation.Location = new System.Drawing.Point(26, 380);
            this.lblMeasurementSituation.Name = "lblMeasurementSituation";
            this.lblMeasurementSituation.Size = new System.Drawing.Size(95, 13);
            this.lblMeasurementSituation.TabIndex = 18;
            this.lblMeasurementSituation.Text = "Situation de mesure";
            // 
            // lblSpinning
            // 
            this.lblSpinning.Location = new System.Drawing.Point(26, 343);
            this.lblSpinning.Name = "lblSpinning";
            this.lblSpinning.Size = new System.Drawing.Size(28, 13);
            this.lblSpinning.TabIndex = 17;
            this.lblSpinning.Text = "Filage";
            // 
            // comboBoxMeasurementSituation
            // 
            this.comboBoxMeasurementSituation.Location = new System.Drawing.Point(136, 377);
            this.comboBoxMeasurementSituation.Name = "comboBoxMeasurementSituation";
            this.comboBoxMeasurementSituation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxMeasurementSituation.Size = new System.Drawing.Size(100, 20);
            this.comboBoxMeasurementSituation.TabIndex = 16;
            // 
            // comboBoxSpinnng
            // 
            this.comboBoxSpinnng.Location = new System.Drawing.Point(136, 340);
            this.comboBoxSpinnng.Name = "comboBoxSpinnng";
            this.comboBoxSpinnng.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxSpinnng.Size = new System.Drawing.Size(100, 20);
            this.comboBoxSpinnng.TabIndex = 15;
            // 
            // lblEyeletType
            // 
            this.lblEyeletType.Location = new System.Drawing.Point(26, 269);
            this.lblEyeletType.Name = "lblEyeletType";
            this.lblEyeletType.Size = new System.Drawing.Size(63, 13);
            this.lblEyeletType.TabIndex = 14;
            this.lblEyeletType.Text = "Type d\'oeillet";
            // 
            // spinDimension
            // 
            this.spinDimension.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinDimension.Location = new System.Drawing.Point(136, 303);
            this.spinDimension.Name = "spinDimension";
            this.spinDimension.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinDimension.Properties.MaskSettings.Set("mask", "");
            this.spinDimension.Properties.MaxValue = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spinDimension.Size = new System.Drawing.Size(61, 20);
            this.spinDimension.TabIndex = 13;
            // 
            // lblDimension
            // 
            this.lblDimension.Location = new System.Drawing.Point(26, 306);
            this.lblDimension.Name = "lblDimension";
            this.lblDimension.Size = new System.Drawing.Size(48, 13);
            this.lblDimension.TabIndex = 12;
            this.lblDimension.Text = "Dimension";
            // 
            // txtRopeNote
            // 
            this.txtRopeNote.EnterMoveNextControl = true;
            this.txtRopeNote.Location = new System.Drawing.Point(136, 44);
            this.txtRopeNote.Name = "txtRopeNote";
            this.txtRopeNote.Properties.ValidateOnEnterKey = true;
            this.txtRopeNote.Size = new System.Drawing.Size(68, 20);
            this.txtRopeNote.TabIndex = 11;
            // 
            // lblRopeNote
            // 
            this.lblRopeNote.Location = new System.Drawing.Point(26, 47);
            this.lblRopeNote.Name = "lblRopeNote";
            this.lblRopeNote.Size = new System.Drawing.Size(23, 13);
            this.lblRopeNote.TabIndex = 10;
            this.lblRopeNote.Text = "Note";
            // 
            // spinCopperLength
            // 
            this.spinCopperLength.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinCopperLength.Location = new System.Drawing.Point(136, 118);
            this.spinCopperLength.Name = "spinCopperLength";
            this.spinCopperLength.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinCopperLength.Properties.MaskSettings.Set("mask", "");
            this.spinCopperLength.Properties.MaxValue = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spinCopperLength.Size = new System.Drawing.Size(61, 20);
            this.spinCopperLength.TabIndex = 9;
            // 
            // lblCopperLength
            // 
            this.lblCopperLength.Location = new System.Drawing.Point(26, 121);
            this.lblCopperLength.Name = "lblCopperLength";
            this.lblCopperLength.Size = new System.Drawing.Size(77, 13);
            this.lblCopperLength.TabIndex = 8;
            this.lblCopperLength.Text = "Longueur cuivre";
            // 
            // spinTotalLength
            // 
            this.spinTotalLength.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinTotalLength.Location = new System.Drawing.Point(136, 155);
            this.spinTotalLength.Name = "spinTotalLength";
            this.spinTotalLength.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinTotalLength.Properties.MaskSettings.Set("mask", "");
            this.spinTotalLength.Properties.MaxValue = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spinTotalLength.Size = new System.Drawing.Size(61, 20);
            this.spinTotalLength.TabIndex = 7;
            // 
            // lblTotalLength
            // 
            this.lblTotalLength.Location = new System.Drawing.Point(26, 158);
            this.lblTotalLength.Name = "lblTotalLength";
            this.lblTotalLength.Size = new System.Drawing.Size(91, 13);
            this.lblTotalLength.TabIndex = 6;
            this.lblTotalLength.Text = "Longueur complète";
            // 
            // spinCopperDiameter
            // 
            this.spinCopperDiameter.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinCopperDiameter.Location = new System.Drawing.Point(136, 229);
            this.spinCopperDiameter.Name = "spinCopperDiameter";
            this.spinCopperDiameter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinCopperDiameter.Properties.MaskSettings.Set("mask", "");
            this.spinCopperDiameter.Properties.MaxValue = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spinCopperDiameter.Size = new System.Drawing.Size(61, 20);
            this.spinCopperDiameter.TabIndex = 5;
            // 
            // lblDiameter
            // 
            this.lblDiameter.Location = new System.Drawing.Point(26, 232);
            this.lblDiameter.Name = "lblDiameter";
            this.lblDiameter.Size = new System.Drawing.Size(43, 13);
            this.lblDiameter.TabIndex = 4;
            this.lblDiameter.Text = "Diamètre";
            // 
            // spinCore
            // 
            this.spinCore.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinCore.Location = new System.Drawing.Point(136, 192);
            this.spinCore.Name = "spinCore";
            this.spinCore.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinCore.Properties.MaskSettings.Set("mask", "");
            this.spinCore.Properties.MaxValue = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spinCore.Size = new System.Drawing.Size(61, 20);
            this.spinCore.TabIndex = 3;
            // 
            // lblCore
            // 
            this.lblCore.Location = new System.Drawing.Point(26, 195);
            this.lblCore.Name = "lblCore";
            this.lblCore.Size = new System.Drawing.Size(29, 13);
            this.lblCore.TabIndex = 2;
            this.lblCore.Text = "Coeur";
            // 
            // spinCopperEyelet
            // 
            this.spinCopperEyelet.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinCopperEyelet.Location = new System.Drawing.Point(136, 81);
            this.spinCopperEyelet.Name = "spinCopperEyelet";
            this.spinCopperEyelet.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinCopperEyelet.Properties.MaskSettings.Set("mask", "");
            this.spinCopperEyelet.Properties.MaxValue = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spinCopperEyelet.Size = new System.Drawing.Size(61, 20);
            this.spinCopperEyelet.TabIndex = 1;
            // 
            // RopeTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pXtraScrollableControl1);
            this.Name = "RopeTab";
            this.Size = new System.Drawing.Size(534, 406);
            this.pXtraScrollableControl1.ResumeLayout(false);
            this.pXtraScrollableControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEyeletType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxMeasurementSituation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxSpinnng.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinDimension.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRopeNote.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCopperLength.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinTotalLength.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCopperDiameter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCore.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCopperEyelet.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Rennovel.Framework.Controls.PLabelControl lblCoppeyEyelet;
        private Rennovel.Framework.Controls.PXtraScrollableControl pXtraScrollableControl1;
        private Rennovel.Framework.Controls.PSpinEdit spinCopperEyelet;
        private Rennovel.Framework.Controls.PLookUpEdit lookUpEyeletType;
        private Rennovel.Framework.Controls.PLabelControl lblMeasurementSituation;
        private Rennovel.Framework.Controls.PLabelControl lblSpinning;
        private Rennovel.Framework.Controls.PImageComboBoxEdit comboBoxMeasurementSituation;
        private Rennovel.Framework.Controls.PImageComboBoxEdit comboBoxSpinnng;
        private Rennovel.Framework.Controls.PLabelControl lblEyeletType;
        private Rennovel.Framework.Controls.PSpinEdit spinDimension;
        private Rennovel.Framework.Controls.PLabelControl lblDimension;
        private Rennovel.Framework.Controls.PTextEdit txtRopeNote;
        private Rennovel.Framework.Controls.PLabelControl lblRopeNote;
        private Rennovel.Framework.Controls.PSpinEdit spinCopperLength;
        private Rennovel.Framework.Controls.PLabelControl lblCopperLength;
        private Rennovel.Framework.Controls.PSpinEdit spinTotalLength;
        private Rennovel.Framework.Controls.PLabelControl lblTotalLength;
        private Rennovel.Framework.Controls.PSpinEdit spinCopperDiameter;
        private Rennovel.Framework.Controls.PLabelControl lblDiameter;
        private Rennovel.Framework.Controls.PSpinEdit spinCore;
        private Rennovel.Framework.Controls.PLabelControl lblCore;
        private Framework.Controls.PLabelControl pLabelControl5;
        private Framework.Controls.PLabelControl pLabelControl4;
        private Framework.Controls.PLabelControl pLabelControl3;
        private Framework.Controls.PLabelControl pLabelControl2;
        private Framework.Controls.PLabelControl pLabelControl1;
        private Framework.Controls.PLabelControl lblmm;
    }
}
