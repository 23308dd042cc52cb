namespace Rennovel.Gescom.RenriBex
{
    partial class PianoTab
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
            this.gridWithBar = new Rennovel.Framework.Controls.UserControls.Grid.GridWithBar();
            this.SuspendLayout();
            // 
            // gridWithBar
            // 
            this.gridWithBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridWithBar.Location = new System.Drawing.Point(0, 0);
            this.gridWithBar.Name = "gridWithBarPiano";
            this.gridWithBar.Size = new System.Drawing.Size(843, 623);
            this.gridWithBar.TabIndex = 0;
            // 
            // PianoTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridWithBar);
            this.Name = "MyUserControl";
            this.Size = new System.Drawing.Size(843, 623);
            this.ResumeLayout(false);
        }

        private Rennovel.Framework.Controls.UserControls.Grid.GridWithBar gridWithBar;
    }
}
