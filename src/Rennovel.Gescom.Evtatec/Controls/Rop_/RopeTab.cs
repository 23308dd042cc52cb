/*
 * Edits the rope measurements of an ItemExtension through a scrollable form of spin editors, a
 * note field, an eyelet-type lookup and two enum combo boxes. The item is passed to the second
 * constructor, and SetBindings must then be called to connect every editor to it through one
 * BindingSource; edited values are written back when an editor validates. For an item whose entity
 * Oid is zero or negative, SetBindings first replaces zero-valued measurements with default
 * values. Choosing an eyelet type turns the dimension editor on only for "Français", and
 * AlreadyBound records that binding is done.
 */
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using Rennovel.Framework.Commons.Exceptions;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.Tools;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.Extensions;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rennovel.Framework.API.PXAF;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace Rennovel.Gescom.RenriBex.Controls
{
    public partial class RopeTab : PXtraUserControl
    {
        /// <summary>
        /// Item every editor is bound to. It stays null with the parameterless constructor, so
        /// SetBindings needs an instance built with the second constructor.
        /// </summary>
        private ItemExtension rope;

        public RopeTab()
        {
            InitializeComponent();
            Load += UcRope_Load;
        }

        public RopeTab(ItemExtension rope)
        {
            InitializeComponent();
            // Only this constructor highlights the note field in light yellow.
            txtRopeNote.BackColor = System.Drawing.Color.LightYellow;
            Load += UcRope_Load;
            this.rope = rope;
        }

        #region INTERFACE

        /// <summary>
        /// Set to true at the end of SetBindings and never reset, so callers can check it before
        /// binding a second time.
        /// </summary>
        internal bool AlreadyBound { get; private set; }

        #endregion

        #region EVENTHANDLERS...

        private void LookUpEyeletType_EditValueChanged(object sender, EventArgs e)
        {
            PLookUpEdit lookUpEdit = sender as PLookUpEdit;
            if (lookUpEdit != null)
            {
                // Compares the selected text itself: "Allemand" or no selection (a null EditValue
                // gives null) disables the dimension editor, and only "Français" enables it.
                spinDimension.Enabled = lookUpEdit.EditValue?.ToString() == "Français";
            }
        }

        private void UcRope_Load(object sender, EventArgs e)
        {
            if (DesignMode == false)
            {
            }
        }

        #endregion

        #region EVENTHANDLERS

        /// <summary>
        /// Wires all editors to the rope item. It dereferences rope, so the item must not be null.
        /// </summary>
        internal void SetBindings()
        {

            #region DATASOURCE

            // An empty data member binds the item as a whole, so each SetBinding below maps one
            // property of ItemExtension to one editor.
            System.Windows.Forms.BindingSource bsRope = new System.Windows.Forms.BindingSource(this.rope, string.Empty);

            #endregion

            #region BINDINGS...

            this.spinCopperEyelet.Properties.Increment = 1;
            this.spinCopperLength.Properties.Increment = 1;
            this.spinTotalLength.Properties.Increment = 1;

            // Core steps by 0.025 and copper diameter by 0.001 (one spin turns a core of 0.5 into
            // 0.525), while the other spin editors step by whole units.
            this.spinCore.Properties.Increment = 0.025M;
            this.spinCopperDiameter.Properties.Increment = 0.001M;

            this.spinDimension.Properties.Increment = 1;



            // Each binding enables formatting and uses OnValidation, so the item changes only when
            // the editor validates, typically on leaving it, and not on every keystroke.
            this.SetBinding<PSpinEdit, object, ItemExtension>(
                spinCopperEyelet,
                ed => ed.EditValue,
                x => x.CopperEyelet,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            this.SetBinding<PSpinEdit, object, ItemExtension>(
                spinCopperLength,
                ed => ed.EditValue,
                x => x.CopperLength,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            this.SetBinding<PSpinEdit, object, ItemExtension>(
                spinTotalLength,
                ed => ed.EditValue,
                x => x.TotalLength,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            this.SetBinding<PTextEdit, object, ItemExtension>(
                txtRopeNote,
                ed => ed.EditValue,
                x => x.RopeNote,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);




            this.SetBinding<PSpinEdit, object, ItemExtension>(
                spinCopperDiameter,
                ed => ed.EditValue,
                x => x.CopperDiameter,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            this.SetBinding<PSpinEdit, object, ItemExtension>(
                spinCore,
                ed => ed.EditValue,
                x => x.Core,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            this.SetBinding<PSpinEdit, object, ItemExtension>(
                spinDimension,
                ed => ed.EditValue,
                x => x.EyeletDimension,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            rope.InitializeDefaultValue = true;

            // Defaults apply only to items with an Oid of zero or less, and only to fields still
            // at zero. For example, a TotalLength of 0 becomes 500, but a CopperLength already set
            // to 620 is kept.
            if (rope.Entity.Oid <= 0)
            {
                if (this.rope.CopperDiameter == 0.0m) { this.rope.CopperDiameter = 0.6m; }
                if (this.rope.CopperEyelet == 0) { this.rope.CopperEyelet = 30; }
                if (this.rope.CopperLength == 0) { this.rope.CopperLength = 470; }
                if (this.rope.TotalLength == 0) { this.rope.TotalLength = 500; }
                if (this.rope.Core == 0.0m) { this.rope.Core = 0.5m; }
                if (this.rope.EyeletDimension == 0.0m) { this.rope.EyeletDimension = 0.0m; }

            }
            // Offers two fixed strings. The stored EyeletType is matched against them, and the
            // change handler above compares against the same text.
            this.lookUpEyeletType.Properties.DataSource = new List<string>() { "Français", "Allemand" };

            // The handler is attached before the binding, so the value the binding puts into the
            // lookup can already set the dimension editor's enabled state.
            this.lookUpEyeletType.EditValueChanged += this.LookUpEyeletType_EditValueChanged;

            this.SetBinding<PLookUpEdit, object, ItemExtension>(
                lookUpEyeletType,
                ed => ed.EditValue,
                x => x.EyeletType,
                bsRope,
                true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            // Typing is disabled, so only the items added from the enum can be chosen.
            this.comboBoxMeasurementSituation.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.comboBoxMeasurementSituation.Properties.AddEnum<EMeasurementSituation>();

            this.SetBinding<PImageComboBoxEdit, object, ItemExtension>(
                comboBoxMeasurementSituation,
                ed => ed.EditValue,
                x => x.MeasurementSituation,
                bsRope, true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            this.comboBoxSpinnng.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.comboBoxSpinnng.Properties.AddEnum<ESpinning>();

            this.SetBinding<PImageComboBoxEdit, object, ItemExtension>(
                comboBoxSpinnng,
                ed => ed.EditValue,
                x => x.Spinning,
                bsRope, true, System.Windows.Forms.DataSourceUpdateMode.OnValidation);

            // The "f3" mask shows three decimals, matching the 0.001 step. IsFloatValue lets both
            // decimal editors hold fractional values instead of integers.
            this.spinCopperDiameter.Properties.MaskSettings.MaskExpression = "f3";
            this.spinCopperDiameter.Properties.UseMaskAsDisplayFormat = true;
            this.spinCopperDiameter.Properties.IsFloatValue = true;

            this.spinCore.Properties.MaskSettings.MaskExpression = "f3";
            this.spinCore.Properties.UseMaskAsDisplayFormat = true;
            this.spinCore.Properties.IsFloatValue = true;

            #endregion

            this.AlreadyBound = true;
        }

        #endregion

        #region DISPOSE...

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees the designer's component container only on explicit disposal, then lets the
            // base control release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
