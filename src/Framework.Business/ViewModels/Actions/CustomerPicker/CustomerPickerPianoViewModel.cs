/*
 * Lets the user move a piano to another customer and save the change. The piano arrives as the
 * document parameter and is reloaded into this view model's own unit of work, and its current
 * owner is copied into CustomerOid for binding. GenerateCustomers builds a partner query limited
 * to customer types and hands the resulting view to CustomersGenerated subscribers. Validate
 * writes CustomerOid onto the piano, commits and closes the document, so a piano parameter must
 * have been received first. OnDestroy disposes the unit of work.
 */
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Extensions.Controls;
using Rennovel.Framework.Controls.Extensions;
using Rennovel.Framework.Controls.Widgets;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using System.ComponentModel;
using Rennovel.Framework.Commons.XPO;
using DevExpress.Xpo;

namespace Rennovel.Gescom.RenriBex.ViewModels.Actions
{
    public class CustomerPickerPianoViewModel : BaseViewModel, IPDocumentContent, ISupportParameter
    {
        Piano _piano;
        /// <summary>
        /// Owned by this view model: created in the constructor and disposed in OnDestroy. The
        /// piano is loaded into it, so CommitChanges saves the owner change.
        /// </summary>
        PUnitOfWork _uow;
        public CustomerPickerPianoViewModel()
        {
            _uow = new PUnitOfWork();
        }

        public event Framework.Commons.Delegates.XPViewGenerated CustomersGenerated;

        #region IDocumentContent
        object IDocumentContent.Title => this.Title;
        #endregion

        #region ISupportParameter
        /// <summary>
        /// Reading the parameter always yields null; setting it only forwards the value to
        /// OnParameterChanged.
        /// </summary>
        object ISupportParameter.Parameter { get { return null; } set { OnParameterChanged(value); } }
        #endregion


        #region Properties

        /// <summary>
        /// Each read returns a new instance.
        /// </summary>
        public CancelEventArgs CancelEventArgs => new CancelEventArgs();

        public int CustomerOid { get; set; }

        public IDocumentOwner DocumentOwner { get; set; }

        public string Title
        {
            get
            {
                // Before a piano is received, the title has no piano code.
                if (_piano == null)
                    return "Transfert d'un piano";
                else
                    return "Transfert du piano " + _piano.Code;
            }
        }

        #endregion

        #region Public Methods

        public void Close()
        {
            if (DocumentOwner != null)
            {
                DocumentOwner.Close(this, true);
            }
        }

        public void GenerateCustomers(CriteriaOperator critOperator, int? templateOid)
        {
            // Keeps partners whose Type is either Partnercustomer or Customer.
            var typeOperator = new GroupOperator(GroupOperatorType.Or, new BinaryOperator("Type", EPartnerType.Partnercustomer), new BinaryOperator("Type", EPartnerType.Customer));

            // The caller's criteria is combined with the type filter.
            var finalCriteria = ManageXpViewCriteria(typeOperator, critOperator);

            // OnCustomersGenerated is passed as the callback that receives the generated view.
            GetXPView(typeof(Partner), finalCriteria, templateOid, OnCustomersGenerated);

        }

        public void OnClose(CancelEventArgs e)
        {
        }

        public void OnDestroy() { _uow.Dispose(); }

        public void Update()
        {
            // Lets bound views pick up a title that now includes the piano code.
            this.RaisePropertyChanged(x => x.Title);
        }

        public void Validate()
        {
            // Requires _piano to be set by OnParameterChanged; CustomerOid holds the chosen
            // partner key.
            _piano.PartnerOid = CustomerOid;
            _uow.CommitChanges();
            Close();
        }

        protected void OnCustomersGenerated(XPView view)
        {
            CustomersGenerated?.Invoke(this, new Framework.Commons.CustomEventArgs.XPViewGeneratedEventArgs(view));
        }

        protected virtual void OnParameterChanged(object parameter)
        {
            // A null or non-Piano parameter is ignored, leaving _piano and CustomerOid unchanged.
            if (parameter != null)
            {
                if (parameter is Piano piano)
                {
                    // The piano is fetched again by Oid in _uow, so that the commit in Validate
                    // goes through this unit of work and not through the session of the object
                    // that was passed in.
                    _piano = _uow.GetObjectByKey<Piano>(piano.Oid);
                    CustomerOid = _piano.PartnerOid;
                }
            }
        }


        #endregion
    }
}
