/*
 * Provides a Windows Forms edit screen for a Tune record, tying a visit date, a piano, a tuner,
 * notes and a comment to the view model's entity. InitBindings binds each editor to an entity
 * property. It creates one XpoViewTool per lookup type, and each tool's XpViewLoaded handler sets
 * the generated view as that lookup's data source. The Add and Edit commands are bound through the
 * Fluent API. OnLoad then locks the piano choice whenever the view model does not hold a new
 * record.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Utils;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using Rennovel.Framework.Business; 
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Business.ViewModels.DataEntities;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Interfaces;
using Rennovel.Framework.Commons.Resources;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.Enums;
using Rennovel.Framework.Controls.UserControls; 
using Rennovel.Framework.Models.Common;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.View;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using Rennovel.Gescom.RenriBex.Models;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;

namespace Rennovel.Gescom.RenriBex.Views.Edit
{
    public class TuneEditView : BaseEditView<TuneViewModel, Tune>
    {
        #region Constructors

        public TuneEditView()
        {
            this.InitializeComponent();

            // Makes the "g" edit mask set in InitializeComponent also format the date while the
            // editor is not being edited.
            this.dateVisit.Properties.Mask.UseMaskAsDisplayFormat = true;
        }

        /// <summary>
        /// Ignores its argument and only runs the parameterless constructor.
        /// </summary>
        public TuneEditView(AppPerfPreLoad appPerfPreLoad)
            : this()
        {
        }

        #endregion

        #region Methods

        protected override void InitBindings()
        {
            base.InitBindings();

            this.SetEntityBinding(dateVisit, ed => ed.EditValue, x => x.Entity.DateVisit);

            // The lookup shows a piano's Code but stores its Oid, and the binding below writes
            // that Oid into PianoOid.
            this.lookUpFieldPiano.Properties.DisplayMember = "Code";
            this.lookUpFieldPiano.Properties.ValueMember = "Oid";

            this.SetEntityBinding(this.lookUpFieldPiano, ed => ed.EditValue, x => x.Entity.PianoOid);

            // As with the piano lookup, the tuner's LastName is shown while its Oid is written
            // into TunerOid.
            this.lookUpFieldTuner.Properties.DisplayMember = "LastName";
            this.lookUpFieldTuner.Properties.ValueMember = "Oid";

            this.SetEntityBinding(this.lookUpFieldTuner, ed => ed.EditValue, x => x.Entity.TunerOid);

            // Notes are reached through the nested EntityNotes object, while Comment is a property
            // of the entity itself. Both are stored as RTF text.
            this.SetEntityBinding(this.notesControl.RichControl, rtf => rtf.RtfText, x => x.Entity.EntityNotes.Notes);
            this.SetEntityBinding(this.commentControl.RichControl, rtf => rtf.RtfText, x => x.Entity.Comment);
            
            // The popup's Add and Edit buttons are bound when OnFirstPopup fires. The editor's own
            // edit button below is bound at once.
            this.lookUpFieldTuner.OnFirstPopup += delegate
            {
                Fluent.BindCommand(lookUpFieldTuner.BtnAdd, x => x.AddNewTuner());
                Fluent.BindCommand(lookUpFieldTuner.BtnEdit, x => x.EditTuner());
            };
            Fluent.BindCommand(this.lookUpFieldTuner.Properties.EditButton, x => x.EditTuner());

            this.lookUpFieldPiano.OnFirstPopup += delegate
            {
                Fluent.BindCommand(lookUpFieldPiano.BtnAdd, x => x.AddNewPiano());
                Fluent.BindCommand(lookUpFieldPiano.BtnEdit, x => x.EditPiano());
            };
            Fluent.BindCommand(this.lookUpFieldPiano.Properties.EditButton, x => x.EditPiano());

            // The piano lookup has no data source until ViewToolPiano_XpViewLoaded receives the
            // generated view.
            var viewToolPiano = new XpoViewTool();
            viewToolPiano.GenerateXPView(typeof(Piano));
            viewToolPiano.XpViewLoaded += this.ViewToolPiano_XpViewLoaded;

            var viewToolTuner = new XpoViewTool();
            viewToolTuner.GenerateXPView(typeof(Tuner));
            viewToolTuner.XpViewLoaded += this.ViewToolTuner_XpViewLoaded;


        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Once the record is not new, its piano can no longer be changed, but the tuner stays
            // editable.
            if (!Fluent.ViewModel.IsNew())
            {
                lookUpFieldPiano.Enabled = false;
            }
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

        }

        private void ViewToolPiano_XpViewLoaded(object sender, XPViewGeneratedEventArgs e)
        {
            this.lookUpFieldPiano.Properties.DataSource = e.XpView;
        }

        private void ViewToolTuner_XpViewLoaded(object sender, XPViewGeneratedEventArgs e)
        {
            this.lookUpFieldTuner.Properties.DataSource = e.XpView;
        }

        protected override void Dispose(bool disposing)
        {

            // Disposes the designer container only on an explicit dispose, then lets the base
            // class release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds two tabs. Détail, selected first, holds the piano, tuner, date and comment
        /// editors. Notes holds the notes editor, filling the tab.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pXtraScrollableControl1 = new Rennovel.Framework.Controls.PXtraScrollableControl(this.components);
            this.pXtraTabControl1 = new Rennovel.Framework.Controls.PXtraTabControl(this.components);
            this.tabNotes = new DevExpress.XtraTab.XtraTabPage();
            this.notesControl = new Rennovel.Framework.Controls.UserControls.NotesControl();
            this.lblVisit = new Rennovel.Framework.Controls.PLabelControl();
            this.dateVisit = new Rennovel.Framework.Controls.PDateEdit();
            this.commentGroup = new Rennovel.Framework.Controls.PGroupControl();
            this.commentControl = new Rennovel.Framework.Controls.UserControls.NotesControl();
            this.lblTuner = new Rennovel.Framework.Controls.PLabelControl();
            this.lblPiano = new Rennovel.Framework.Controls.PLabelControl();
            this.lookUpFieldPiano = new Rennovel.Framework.Controls.LookUpField();
            this.lookUpFieldTuner = new Rennovel.Framework.Controls.LookUpField();
            this.tabDetail = new DevExpress.XtraTab.XtraTabPage();
            this.pXtraScrollableControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pXtraTabControl1)).BeginInit();
            this.pXtraTabControl1.SuspendLayout();
            this.tabNotes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dateVisit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateVisit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commentGroup)).BeginInit();
            this.commentGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFieldPiano.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFieldTuner.Properties)).BeginInit();
            this.tabDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // pXtraScrollableControl1
            // 
            this.pXtraScrollableControl1.Controls.Add(this.pXtraTabControl1);
            this.pXtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pXtraScrollableControl1.Location = new System.Drawing.Point(0, 28);
            this.pXtraScrollableControl1.Name = "pXtraScrollableControl1";
            this.pXtraScrollableControl1.Size = new System.Drawing.Size(800, 384);
            this.pXtraScrollableControl1.TabIndex = 7;
            this.pXtraScrollableControl1.TabStop = false;
            // 
            // pXtraTabControl1
            // 
            this.pXtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pXtraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.pXtraTabControl1.Name = "pXtraTabControl1";
            this.pXtraTabControl1.SelectedTabPage = this.tabDetail;
            this.pXtraTabControl1.ShowHeaderFocus = DevExpress.Utils.DefaultBoolean.False;
            this.pXtraTabControl1.Size = new System.Drawing.Size(800, 384);
            this.pXtraTabControl1.TabIndex = 8;
            this.pXtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabDetail,
            this.tabNotes});
            // 
            // tabNotes
            // 
            this.tabNotes.Controls.Add(this.notesControl);
            this.tabNotes.Name = "tabNotes";
            this.tabNotes.Size = new System.Drawing.Size(798, 359);
            this.tabNotes.Text = "Notes";
            // 
            // notesControl
            // 
            this.notesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notesControl.Location = new System.Drawing.Point(0, 0);
            this.notesControl.MinimumSize = new System.Drawing.Size(350, 100);
            this.notesControl.Name = "notesControl";
            this.notesControl.Size = new System.Drawing.Size(798, 359);
            this.notesControl.TabIndex = 42;
            // 
            // lblVisit
            // 
            this.lblVisit.Location = new System.Drawing.Point(21, 70);
            this.lblVisit.Name = "lblVisit";
            this.lblVisit.Size = new System.Drawing.Size(81, 13);
            this.lblVisit.TabIndex = 22;
            this.lblVisit.Text = "Date du passage";
            // 
            // dateVisit
            // 
            this.dateVisit.EditValue = null;
            this.dateVisit.Location = new System.Drawing.Point(140, 67);
            this.dateVisit.Name = "dateVisit";
            this.dateVisit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateVisit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateVisit.Properties.Mask.EditMask = "g";
            this.dateVisit.Properties.MaskSettings.Set("mask", "g");
            this.dateVisit.Properties.MinValue = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            this.dateVisit.Size = new System.Drawing.Size(156, 20);
            this.dateVisit.TabIndex = 20;
            // 
            // commentGroup
            // 
            this.commentGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.commentGroup.Controls.Add(this.commentControl);
            this.commentGroup.Location = new System.Drawing.Point(11, 93);
            this.commentGroup.Name = "commentGroup";
            this.commentGroup.Size = new System.Drawing.Size(776, 261);
            this.commentGroup.TabIndex = 23;
            this.commentGroup.Text = "Commentaire";
            // 
            // commentControl
            // 
            this.commentControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commentControl.Location = new System.Drawing.Point(2, 23);
            this.commentControl.MinimumSize = new System.Drawing.Size(350, 100);
            this.commentControl.Name = "commentControl";
            this.commentControl.Size = new System.Drawing.Size(772, 236);
            this.commentControl.TabIndex = 24;
            // 
            // lblTuner
            // 
            this.lblTuner.Location = new System.Drawing.Point(22, 40);
            this.lblTuner.Name = "lblTuner";
            this.lblTuner.Size = new System.Drawing.Size(49, 13);
            this.lblTuner.TabIndex = 17;
            this.lblTuner.Text = "Accordeur";
            // 
            // lblPiano
            // 
            this.lblPiano.Location = new System.Drawing.Point(22, 10);
            this.lblPiano.Name = "lblPiano";
            this.lblPiano.Size = new System.Drawing.Size(26, 13);
            this.lblPiano.TabIndex = 12;
            this.lblPiano.Text = "Piano";
            // 
            // lookUpFieldPiano
            // 
            this.lookUpFieldPiano.EnterMoveNextControl = false;
            this.lookUpFieldPiano.IsInCustomizationMode = false;
            this.lookUpFieldPiano.Location = new System.Drawing.Point(140, 7);
            this.lookUpFieldPiano.Name = "lookUpFieldPiano";
            this.lookUpFieldPiano.Properties.AllowAddValue = true;
            this.lookUpFieldPiano.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.lookUpFieldPiano.Properties.ControlKey = null;
            this.lookUpFieldPiano.Properties.CritOperator = null;
            this.lookUpFieldPiano.Properties.ForceDisableEditButton = false;
            this.lookUpFieldPiano.Properties.MethodReloadXPView = null;
            this.lookUpFieldPiano.Properties.ViewModel = null;
            this.lookUpFieldPiano.Size = new System.Drawing.Size(156, 20);
            this.lookUpFieldPiano.TabIndex = 10;
            // 
            // lookUpFieldTuner
            // 
            this.lookUpFieldTuner.EnterMoveNextControl = false;
            this.lookUpFieldTuner.IsInCustomizationMode = false;
            this.lookUpFieldTuner.Location = new System.Drawing.Point(140, 37);
            this.lookUpFieldTuner.Name = "lookUpFieldTuner";
            this.lookUpFieldTuner.Properties.AllowAddValue = true;
            this.lookUpFieldTuner.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.lookUpFieldTuner.Properties.ControlKey = null;
            this.lookUpFieldTuner.Properties.CritOperator = null;
            this.lookUpFieldTuner.Properties.ForceDisableEditButton = false;
            this.lookUpFieldTuner.Properties.MethodReloadXPView = null;
            this.lookUpFieldTuner.Properties.ViewModel = null;
            this.lookUpFieldTuner.Size = new System.Drawing.Size(156, 20);
            this.lookUpFieldTuner.TabIndex = 15;
            // 
            // tabDetail
            // 
            this.tabDetail.Controls.Add(this.lookUpFieldTuner);
            this.tabDetail.Controls.Add(this.lookUpFieldPiano);
            this.tabDetail.Controls.Add(this.lblPiano);
            this.tabDetail.Controls.Add(this.lblTuner);
            this.tabDetail.Controls.Add(this.commentGroup);
            this.tabDetail.Controls.Add(this.dateVisit);
            this.tabDetail.Controls.Add(this.lblVisit);
            this.tabDetail.Name = "tabDetail";
            this.tabDetail.Size = new System.Drawing.Size(798, 359);
            this.tabDetail.Text = "Détail";
            // 
            // TuneEditView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.pXtraScrollableControl1);
            this.Name = "TuneEditView";
            this.Text = "TuneEditView";
            this.Controls.SetChildIndex(this.pXtraScrollableControl1, 0);
            this.pXtraScrollableControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pXtraTabControl1)).EndInit();
            this.pXtraTabControl1.ResumeLayout(false);
            this.tabNotes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dateVisit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateVisit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commentGroup)).EndInit();
            this.commentGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFieldPiano.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFieldTuner.Properties)).EndInit();
            this.tabDetail.ResumeLayout(false);
            this.tabDetail.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private PXtraScrollableControl pXtraScrollableControl1;
        private PXtraTabControl pXtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage tabNotes;
        private NotesControl notesControl;
        private DevExpress.XtraTab.XtraTabPage tabDetail;
        private LookUpField lookUpFieldTuner;
        private LookUpField lookUpFieldPiano;
        private PLabelControl lblPiano;
        private PLabelControl lblTuner;
        private PGroupControl commentGroup;
        private NotesControl commentControl;
        private PDateEdit dateVisit;
        private PLabelControl lblVisit;
        private System.ComponentModel.IContainer components = null;

        #endregion
    }

}
