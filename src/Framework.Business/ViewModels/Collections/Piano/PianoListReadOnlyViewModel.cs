/*
 * Shows pianos read-only and adds three contextual actions: add a tune, transfer the piano to
 * another customer through a modal picker, and open the piano's customer. Each action is enabled
 * only when exactly one row is selected and an entity has focus. Showing the customer also needs a
 * partner. Deletion refuses multiple selections and asks for confirmation when the piano still has
 * tunes, then defers to the base delete.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.ViewModels.Generic;

namespace Rennovel.Gescom.RenriBex.ViewModels.Collections
{
    /// <summary>
    /// ViewModel associé à une liste de pianos visible, mais non modifiable par l'utilisateur
    /// </summary>
    public class PianoListReadOnlyViewModel : ListReadOnlyViewModel<Models.Piano>
    {

        #region Constructors

        /// <see cref="PDocumentViewModelBase{TModel}.PDocumentViewModelBase(Action{TModel}, Func{bool}, Expression{Func{TModel, int}}, int?, PUnitOfWork, Action{PDocumentViewModelBase{TModel}})"/>
        public PianoListReadOnlyViewModel(Action<Models.Piano> newEntityInitializer = null, Func<bool> canCreateNewEntity = null,
            Expression<Func<Models.Piano, int>> foreignKeyExpression = null, int? foreignKey = null,
            PUnitOfWork pUnitOfWork = null)
#pragma warning disable 612, 618
            : base(newEntityInitializer, canCreateNewEntity, foreignKeyExpression, foreignKey, pUnitOfWork)
#pragma warning restore 612, 618
        {
            // Init has no body, so construction does only what the base constructor does.
            Init();
        }
        /// <summary>
        /// Parameterless path used by Create; every argument takes its default.
        /// </summary>
        protected PianoListReadOnlyViewModel() : this(null) { }
        /// <summary>
        /// ViewModelSource.Create builds the DevExpress POCO runtime subclass instead of a plain
        /// instance.
        /// </summary>
        public static PianoListReadOnlyViewModel Create() => ViewModelSource.Create(() => new PianoListReadOnlyViewModel());
        #endregion

        #region LoadDataMethod

        #endregion

        #region Command

        public void AddTune()
        {
           // Passes the first selected piano, or null when nothing is selected.
           PianoGenericViewModel.AddTune(DocumentManagerService, Selection.FirstOrDefault(), this);
        }
        
        public override void DeleteCore()
        {
            // With several rows selected, a message is shown and nothing is deleted.
            if (Selection.Count() > 1)
            {
                ValidationService.ShowAndLog("Impossible de supprimer plus d'un piano à la fois, veuillez ne sélectionner qu'un piano et recommencer l'opération");
                return;
            }

            // The prompt appears only when tunes are linked; answering No cancels, and Yes falls
            // through to the base delete.
            if (FocusedEntity.Tunes.Count > 0)
            {
                if (MessageBoxService.ShowMessage($"Le piano {FocusedEntity.Code} est lié à {FocusedEntity.Tunes.Count} accord(s). Souhaitez-vous tout de même le supprimer ainsi que ces accords ?", "Accords présents", MessageButton.YesNo, MessageIcon.Warning) ==
                    MessageResult.No)
                {
                    return;
                }
            }

            base.DeleteCore();
        }
        #endregion

        protected override void CreateContextualActions()
        {
            base.CreateContextualActions();

            Framework.Business.Command.ActionBase AjouterUnAccord = new Framework.Business.Command.ActionBase("Ajouter un accord");
            AjouterUnAccord.ActionExecute += (sender, e) => AddTune();
            // ActionUpdate sets Enabled again on each update, so the action follows the current
            // selection.
            AjouterUnAccord.ActionUpdate += (sender, e) => ((Framework.Business.Command.ActionBase)sender).Enabled = FocusedEntity != null && Selection != null && Selection.Count() == 1;

            Framework.Business.Command.ActionBase TransferPiano = new Framework.Business.Command.ActionBase("Transférer le piano");
            TransferPiano.ActionExecute += (sender, e) => TransferPianoFunc();
            TransferPiano.ActionUpdate += (sender, e) => ((Framework.Business.Command.ActionBase)sender).Enabled = FocusedEntity != null && Selection != null && Selection.Count() == 1;

            Framework.Business.Command.ActionBase ShowCustomer = new Framework.Business.Command.ActionBase("Afficher le client", "customer");
            ShowCustomer.ActionExecute += (sender, e) => ShowCustomerFunc();
            // Also disabled when the focused piano has no partner, because ShowCustomerFunc opens
            // the document by PartnerOid.
            ShowCustomer.ActionUpdate += (sender, e) => ((Framework.Business.Command.ActionBase)sender).Enabled = FocusedEntity != null && Selection != null && Selection.Count() == 1 && FocusedEntity.Partner != null;
            ContextualActions.Add(AjouterUnAccord);
            ContextualActions.Add(TransferPiano);
            ContextualActions.Add(ShowCustomer);
        }

        void Init()
        {
           
        }


        void ShowCustomerFunc()
        {
            // Opens the existing Partner document keyed by the focused piano's PartnerOid.
            DocumentManagerService.ShowExistingEntityDocument<Partner, int>(this, FocusedEntity.PartnerOid);
        }




        #region Command

        #endregion

        void TransferPianoFunc()
        {
            // The focused piano is passed as the document parameter of the "CustomerPickerPiano"
            // modal document.
            var document = ModalDocumentManagerService.CreateDocument("CustomerPickerPiano", FocusedEntity, this);
            document.Show();
            // Reloads the list after Show returns so the grid reflects any owner change made in
            // the dialog.
            RefreshData();
        }
    }
}
