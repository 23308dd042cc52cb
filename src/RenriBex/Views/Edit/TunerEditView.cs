/*
 * Edit form for a tuner record, laid out as three tab pages: detail fields, a grid of tunes and
 * rich-text notes. Each detail editor and the notes editor is bound to a property of the view
 * model's entity. The tunes grid's focus, selection, double-click and toolbar buttons are wired to
 * the TuneDetails sub-model, except Add, which calls AddTune on the parent model. Each activation
 * refreshes the view model. The grid's export caption follows the entity's last name and is
 * recomputed after a new record is saved.
 */
#region

using System;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Controls.Grid;
using Rennovel.Framework.Controls.Mvvm;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;

#endregion

namespace Rennovel.Gescom.RenriBex.Views.Edit
{
    public class TunerEditView : BaseEditView<TunerViewModel, Tuner>
    {
        private Rennovel.Framework.Controls.PXtraScrollableControl pXtraScrollableControl1;
        private Rennovel.Framework.Controls.PCheckEdit chkIsActive;
        private Rennovel.Framework.Controls.PTextEdit txtPhone;
        private Rennovel.Framework.Controls.PTextEdit txtLastname;
        private Rennovel.Framework.Controls.PTextEdit txtFirstname;
        private Rennovel.Framework.Controls.PLabelControl lblName;
        private Rennovel.Framework.Controls.PLabelControl lblMail;
        private Rennovel.Framework.Controls.PLabelControl lblPhone;
        private Rennovel.Framework.Controls.PLabelControl lblFirstName;
        private Rennovel.Framework.Controls.PXtraTabControl tabControl;
        private DevExpress.XtraTab.XtraTabPage tabDetail;
        private DevExpress.XtraTab.XtraTabPage tabNotes;
        private Rennovel.Framework.Controls.UserControls.NotesControl notesControl;
        private DevExpress.XtraTab.XtraTabPage tabTunes;
        private Rennovel.Framework.Controls.UserControls.Grid.GridWithBar gridWithBar;
        private Rennovel.Framework.Controls.Controls.Graphical.PButtonEditMail btnMail;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///     Constructeur
        /// </summary>
        public TunerEditView()
        {
            InitializeComponent();

            // Configures the grid's templates for the Tune class, scoped to the current user and
            // user group; InitializeComponent must run first so gridWithBar exists.
            gridWithBar.SetTemplateInfos(
                XpoTool.Instance.Dictionary.GetClassInfo(typeof(Tune)),
                CurrentUserOid,
                CurrentUserGroupOid,
                false
            );
        }

        /// <summary>
        ///     Constructeur
        /// </summary>
        public TunerEditView(AppPerfPreLoad appPerfPreLoad)
            : this()
        {
        }

        /// <summary>
        ///     Attacher les controles
        /// </summary>
        protected override void InitBindings()
        {
            // Base bindings come first so the shared setup exists before the tuner-specific
            // editors are attached.
            base.InitBindings();

            SetEntityBinding(
                txtFirstname,
                ed => ed.EditValue,
                x => x.Entity.FirstName
            );
            SetEntityBinding(
                txtLastname,
                ed => ed.EditValue,
                x => x.Entity.LastName
            );
            SetEntityBinding(
                btnMail,
                ed => ed.EditValue,
                x => x.Entity.Mail
            );
            SetEntityBinding(
                txtPhone,
                ed => ed.EditValue,
                x => x.Entity.PhoneNumber
            );
            SetEntityBinding(
                chkIsActive,
                ed => ed.EditValue,
                x => x.Entity.IsActive
            );
            // The notes are stored as RTF, so the binding targets RtfText rather than plain text.
            SetEntityBinding(
                notesControl.RichControl, 
                ed => ed.RtfText, 
                x => x.Entity.Notes
            );

            // The data source is assigned once, so the grid shows the Tunes collection of the
            // entity present when bindings are set up.
            gridWithBar.Grid.DataSource = Fluent.ViewModel.Entity.Tunes;
            gridWithBar.Grid.Name = "TuneGrid";

            // Two-way link: the focused row is pushed to SelectedEntity, and a row that is not a
            // Tune gives null; when the model sets SelectedEntity, FindRow locates that entity and
            // the grid moves focus to it.
            Fluent
                .WithEvent<ColumnView, FocusedRowObjectChangedEventArgs>(gridWithBar.View, "FocusedRowObjectChanged")
                .SetBinding(x => x.TuneDetails.SelectedEntity,
                    args => (args.Row as Tune),
                    (gView, entity) => gView.FocusedRowHandle = gView.FindRow(entity)
                );

            // Only a left-button double click runs Edit, passing the current SelectedEntity, so
            // single clicks just move focus.
            Fluent.WithEvent<RowCellClickEventArgs>(gridWithBar.View, "RowCellClick")
                .EventToCommand(x => x.TuneDetails.Edit(),
                    x => x.TuneDetails.SelectedEntity,
                    e => e.Clicks == 2 && e.Button == System.Windows.Forms.MouseButtons.Left
                );

            // Every selection change replaces the model's Selection with the grid's currently
            // selected Tune objects, for example the rows Delete acts on.
            Fluent
                .WithEvent<DevExpress.Data.SelectionChangedEventArgs>(gridWithBar.View, "SelectionChanged")
                .SetBinding(
                    vm => vm.TuneDetails.Selection,
                    e => gridWithBar.View.GetSelectedEntities<Tune>()
                    );

            Fluent.BindCommand(
                gridWithBar.ToolBar.BtnRefresh,
                x => x.TuneDetails.Refresh()
            );

            // Adding goes through the tuner model rather than TuneDetails, so a new tune is
            // created for this tuner.
            Fluent.BindCommand(
                gridWithBar.ToolBar.BtnAdd,
                x => x.AddTune()
            );
            Fluent.BindCommand(
                gridWithBar.ToolBar.BtnEdit,
                x => x.TuneDetails.Edit()
            );
            Fluent.BindCommand(
                gridWithBar.ToolBar.BtnDelete,
                x => x.TuneDetails.Delete()
            );
        }

        /// <summary>
        ///     On view activated
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Reloads the model each time the window becomes active, so changes made in other
            // windows appear on return.
            Fluent.ViewModel.Refresh();
        }

        /// <summary>
        ///     On view show
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The caption is computed once the entity is loaded, so it can use its LastName.
            gridWithBar.ExportText = "Liste des adresses pour l'accordeur " + Fluent.ViewModel.Entity.LastName;

            // A new record may not have its final name until it is saved, so only new records
            // listen for EntitySaved to rebuild the caption.
            if (Fluent.ViewModel.IsNew())
            {
                Fluent.ViewModel.EntitySaved += ViewModel_EntitySaved;
            }
        }

        private void ViewModel_EntitySaved(object sender, EventArgs e)
        {
            gridWithBar.ExportText = "Liste des adresses pour l'accordeur " + Fluent.ViewModel.Entity.LastName;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which the scroll panel and tab control were created
            // with, then lets the base class release the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout, called from the constructor: nothing is drawn between the suspend and
        /// resume calls until every control is placed, and the detail editors' tab indices run 10
        /// to 22.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            EditorButtonImageOptions editorButtonImageOptions1 = new EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            pXtraScrollableControl1 = new Rennovel.Framework.Controls.PXtraScrollableControl(components);
            tabControl = new Rennovel.Framework.Controls.PXtraTabControl(components);
            tabDetail = new DevExpress.XtraTab.XtraTabPage();
            btnMail = new Rennovel.Framework.Controls.Controls.Graphical.PButtonEditMail();
            txtFirstname = new Rennovel.Framework.Controls.PTextEdit();
            chkIsActive = new Rennovel.Framework.Controls.PCheckEdit();
            lblFirstName = new Rennovel.Framework.Controls.PLabelControl();
            txtPhone = new Rennovel.Framework.Controls.PTextEdit();
            lblPhone = new Rennovel.Framework.Controls.PLabelControl();
            txtLastname = new Rennovel.Framework.Controls.PTextEdit();
            lblMail = new Rennovel.Framework.Controls.PLabelControl();
            lblName = new Rennovel.Framework.Controls.PLabelControl();
            tabTunes = new DevExpress.XtraTab.XtraTabPage();
            gridWithBar = new Rennovel.Framework.Controls.UserControls.Grid.GridWithBar();
            tabNotes = new DevExpress.XtraTab.XtraTabPage();
            notesControl = new Rennovel.Framework.Controls.UserControls.NotesControl();
            pXtraScrollableControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)tabControl).BeginInit();
            tabControl.SuspendLayout();
            tabDetail.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)btnMail.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtFirstname.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkIsActive.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtPhone.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtLastname.Properties).BeginInit();
            tabTunes.SuspendLayout();
            tabNotes.SuspendLayout();
            SuspendLayout();
            // 
            // pXtraScrollableControl1
            // 
            pXtraScrollableControl1.Controls.Add(tabControl);
            pXtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            pXtraScrollableControl1.Location = new System.Drawing.Point(0, 28);
            pXtraScrollableControl1.Name = "pXtraScrollableControl1";
            pXtraScrollableControl1.Size = new System.Drawing.Size(800, 384);
            pXtraScrollableControl1.TabIndex = 7;
            pXtraScrollableControl1.TabStop = false;
            // 
            // tabControl
            // 
            tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl.Location = new System.Drawing.Point(0, 0);
            tabControl.Name = "tabControl";
            tabControl.SelectedTabPage = tabDetail;
            tabControl.ShowHeaderFocus = DevExpress.Utils.DefaultBoolean.True;
            tabControl.Size = new System.Drawing.Size(800, 384);
            tabControl.TabIndex = 8;
            tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { tabDetail, tabTunes, tabNotes });
            // 
            // tabDetail
            // 
            tabDetail.Controls.Add(btnMail);
            tabDetail.Controls.Add(txtFirstname);
            tabDetail.Controls.Add(chkIsActive);
            tabDetail.Controls.Add(lblFirstName);
            tabDetail.Controls.Add(txtPhone);
            tabDetail.Controls.Add(lblPhone);
            tabDetail.Controls.Add(txtLastname);
            tabDetail.Controls.Add(lblMail);
            tabDetail.Controls.Add(lblName);
            tabDetail.Name = "tabDetail";
            tabDetail.Size = new System.Drawing.Size(798, 359);
            tabDetail.Text = "Détail";
            // 
            // btnMail
            // 
            btnMail.EnterMoveNextControl = true;
            btnMail.Location = new System.Drawing.Point(71, 55);
            btnMail.Name = "btnMail";
            editorButtonImageOptions1.ImageIndex = 0;
            btnMail.Properties.Buttons.AddRange(new EditorButton[]
            {
                new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions1,
                    new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1,
                    serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "",
                    null, null, DevExpress.Utils.ToolTipAnchor.Default)
            });
            btnMail.Properties.ValidateOnEnterKey = true;
            btnMail.Size = new System.Drawing.Size(267, 24);
            btnMail.TabIndex = 16;
            // 
            // txtFirstname
            // 
            txtFirstname.EnterMoveNextControl = true;
            txtFirstname.Location = new System.Drawing.Point(338, 20);
            txtFirstname.Name = "txtFirstname";
            txtFirstname.Properties.ValidateOnEnterKey = true;
            txtFirstname.Size = new System.Drawing.Size(190, 20);
            txtFirstname.TabIndex = 12;
            // 
            // chkIsActive
            // 
            chkIsActive.Location = new System.Drawing.Point(71, 94);
            chkIsActive.Name = "chkIsActive";
            chkIsActive.Properties.Caption = "Est actif";
            chkIsActive.Size = new System.Drawing.Size(75, 20);
            chkIsActive.TabIndex = 22;
            // 
            // lblFirstName
            // 
            lblFirstName.Location = new System.Drawing.Point(282, 23);
            lblFirstName.Name = "lblFirstName";
            lblFirstName.Size = new System.Drawing.Size(36, 13);
            lblFirstName.TabIndex = 15;
            lblFirstName.Text = "Prénom";
            // 
            // txtPhone
            // 
            txtPhone.EnterMoveNextControl = true;
            txtPhone.Location = new System.Drawing.Point(456, 57);
            txtPhone.Name = "txtPhone";
            txtPhone.Properties.ValidateOnEnterKey = true;
            txtPhone.Size = new System.Drawing.Size(126, 20);
            txtPhone.TabIndex = 18;
            // 
            // lblPhone
            // 
            lblPhone.Location = new System.Drawing.Point(371, 60);
            lblPhone.Name = "lblPhone";
            lblPhone.Size = new System.Drawing.Size(65, 13);
            lblPhone.TabIndex = 21;
            lblPhone.Text = "N° Téléphone";
            // 
            // txtLastname
            // 
            txtLastname.EnterMoveNextControl = true;
            txtLastname.Location = new System.Drawing.Point(71, 20);
            txtLastname.Name = "txtLastname";
            txtLastname.Properties.ValidateOnEnterKey = true;
            txtLastname.Size = new System.Drawing.Size(188, 20);
            txtLastname.TabIndex = 10;
            // 
            // lblMail
            // 
            lblMail.Location = new System.Drawing.Point(33, 60);
            lblMail.Name = "lblMail";
            lblMail.Size = new System.Drawing.Size(18, 13);
            lblMail.TabIndex = 20;
            lblMail.Text = "Mail";
            // 
            // lblName
            // 
            lblName.Location = new System.Drawing.Point(30, 23);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(21, 13);
            lblName.TabIndex = 14;
            lblName.Text = "Nom";
            // 
            // tabTunes
            // 
            tabTunes.Controls.Add(gridWithBar);
            tabTunes.Name = "tabTunes";
            tabTunes.Size = new System.Drawing.Size(798, 359);
            tabTunes.Text = "Accords";
            // 
            // gridWithBar
            // 
            gridWithBar.CanDisplayInfoBar = true;
            gridWithBar.Dock = System.Windows.Forms.DockStyle.Fill;
            gridWithBar.ExportText = null;
            gridWithBar.Location = new System.Drawing.Point(0, 0);
            gridWithBar.Name = "gridWithBar";
            gridWithBar.SelectedTemplateOid = 0;
            gridWithBar.ShouldSetControlKeyManually = false;
            gridWithBar.Size = new System.Drawing.Size(798, 359);
            gridWithBar.TabIndex = 26;
            // 
            // tabNotes
            // 
            tabNotes.Controls.Add(notesControl);
            tabNotes.Name = "tabNotes";
            tabNotes.Size = new System.Drawing.Size(798, 359);
            tabNotes.Text = "Notes";
            // 
            // notesControl
            // 
            notesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            notesControl.Location = new System.Drawing.Point(0, 0);
            notesControl.MinimumSize = new System.Drawing.Size(350, 100);
            notesControl.Name = "notesControl";
            notesControl.Size = new System.Drawing.Size(798, 359);
            notesControl.TabIndex = 48;
            // 
            // TunerEditView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(pXtraScrollableControl1);
            Name = "TunerEditView";
            Text = "TunerEditView";
            Controls.SetChildIndex(pXtraScrollableControl1, 0);
            pXtraScrollableControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)tabControl).EndInit();
            tabControl.ResumeLayout(false);
            tabDetail.ResumeLayout(false);
            tabDetail.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)btnMail.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtFirstname.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkIsActive.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtPhone.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtLastname.Properties).EndInit();
            tabTunes.ResumeLayout(false);
            tabNotes.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
