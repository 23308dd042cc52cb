/*
 * A fixed tool window for picking one customer from a lookup of Partner records. The lookup's
 * value is bound to the view model's CustomerOid, and the two buttons are bound to the Close and
 * Validate commands. When the form is shown, the view model's GenerateCustomers is handed to the
 * lookup as its reload method and data is loaded. The XPView that the view model raises through
 * CustomersGenerated then becomes the lookup's data source.
 */
using System;

using DevExpress.Mvvm;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

using Rennovel.Framework.Business;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.ViewModels.Actions;

namespace Rennovel.Gescom.RenriBex.Views
{
    public partial class CustomerPickerPiano : BaseView<CustomerPickerPianoViewModel>
    {
        public CustomerPickerPiano()
        {
            InitializeComponent();
            // This is subscribed in the constructor, before OnShown triggers generation, so the
            // first generated view reaches the lookup.
            Fluent.ViewModel.CustomersGenerated += ViewModel_CustomersGenerated;
            lookupCustomer.Properties.DataSourceType = typeof(Partner);
            lookupCustomer.Properties.DisplayMember = "Code";
            // Because the value member is Oid, the EditValue bound to CustomerOid is the selected
            // Partner's Oid, while Code is what the user sees.
            lookupCustomer.Properties.ValueMember = "Oid";
            lookupCustomer.Properties.Popup += Properties_Popup;
        }

        public CustomerPickerPiano(AppPerfPreLoad appPerfPreLoad) : this()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Fluent.SetBinding(lookupCustomer, x => x.EditValue, x => x.CustomerOid);
            
            Fluent.BindCommand(btnCancel, x => x.Close());
            Fluent.BindCommand(btnValidate, x => x.Validate());
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // This runs in OnShown rather than OnLoad, so loading happens only after the bindings
            // set in OnLoad exist.
            lookupCustomer.Properties.SetMethodReloadXPViewAndLoadData(Fluent.ViewModel.GenerateCustomers);
            lookupCustomer.Properties.ForceDisableEditButton = true;            
        }

        private void Properties_Popup(object sender, EventArgs e)
        {
            // The add and edit buttons are disabled on every popup opening, so the picker only
            // allows choosing an existing customer.
            if (sender is LookUpField lookup)
            {
                lookup.BtnAdd.Enabled = false;
                lookup.BtnEdit.Enabled = false;
            }
        }

        private void ViewModel_CustomersGenerated(object sender, XPViewGeneratedEventArgs e)
        {
            lookupCustomer.Properties.DataSource = e.XpView;
        }
    }
}
