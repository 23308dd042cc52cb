/*
 * Extends the partner view model with a read-only list of the partner's pianos, a command to
 * create a piano, and a contextual action to add a tune to the focused piano. The pianos list
 * comes from the owning ViewModel, filtered on the partner's Oid. It is refreshed whenever a
 * PianoViewModel message arrives on the default messenger. The new-piano command is enabled only
 * once the partner's Oid is above zero, and saving the partner re-queries it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Commons.Delegate.ViewModelDelegate;
using Rennovel.Framework.Commons.Delegate.WindowDelegate;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;
using Rennovel.Gescom.RenriBex.ViewModels.Generic;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class PartnerViewModelExtension : SingleViewModelExtension<Partner>, IPartnerExtension
    {
        #region Variables

        bool isPianoTabVisible;

        ActionBase _addTuneAction;

        #endregion

        #region Properties

        public bool IsPianoTabVisible
        {
            get
            {
                return isPianoTabVisible;
            }
            set
            {
                // Calling Update re-evaluates the add-tune action so its Visible flag follows the
                // tab; before CreateContextualActions runs, the action is null and the call is
                // skipped.
                isPianoTabVisible = value;
                _addTuneAction?.Update();
            }
        }
        #region PianosDetails

        public IApiListReadOnlyViewModel<Piano> PianosDetails
        {
            get
            {
                // Each read requests the details list from the owning ViewModel, matching each
                // Piano's Partner.Oid against the current partner's Oid within its UnitOfWork.
                IApiListReadOnlyViewModel<Piano> result = ViewModel.GetDetailsListReadOnlyViewModel<PartnerViewModelExtension, Piano, PianoListReadOnlyViewModel>(
                    x => x.PianosDetails,
                    x => x.Partner.Oid,
                    EntityExtension.Entity.Oid,
                    UnitOfWork);
                
                return result;
            }
        }
        #endregion
        #endregion

        #region Constructor

        public PartnerViewModelExtension()
        {
            // Any PianoViewModel sent through Messenger.Default triggers HandleNewPiano, which
            // reloads the pianos list.
            Messenger.Default.Register<PianoViewModel>(this, HandleNewPiano);
        }

        #endregion

        #region Methods

        public static PartnerViewModelExtension Create()
        {
            return ViewModelSource.Create<PartnerViewModelExtension>(() => new PartnerViewModelExtension());
        }
        #region Commands

        #region AddTune

        public void AddTune()
        {
            PianoGenericViewModel.AddTune(ViewModel.DocumentManagerService, PianosDetails.FocusedEntity, this);
        }

        #endregion
        #region NewPiano

        public bool CanNewPiano()
        {
            // An Oid of 0 gives false and disables the command, while an Oid of 12 gives true.
            return EntityExtension.Entity.Oid > 0;
        }

        [Command(CanExecuteMethodName = nameof(CanNewPiano))]
        public void NewPiano()
        {
            ViewModel.DocumentManagerService.ShowNewEntityDocument<Piano>(
                this,
                EntityExtension.Entity as Partner,
                null);
        }

        #endregion
        #endregion

        public override void CreateContextualActions(List<object> actions)
        {
            base.CreateContextualActions(actions);

            _addTuneAction = new ActionBase("Ajouter un accord");
            _addTuneAction.ActionExecute += (sender, e) => AddTune();
            // Enabled only when a piano is focused and exactly one row is selected; visibility
            // follows IsPianoTabVisible.
            _addTuneAction.ActionUpdate += (sender, e) =>
            {
                ((ActionBase)sender).Enabled = PianosDetails.FocusedEntity != null && PianosDetails.Selection != null && PianosDetails.Selection.Count() == 1;
                ((ActionBase)sender).Visible = IsPianoTabVisible;
            };
            actions.Add(_addTuneAction);
        }

        public override void OnEntitySaved()
        {
            base.OnEntitySaved();

            // Saving can change the partner's Oid, so CanNewPiano is re-evaluated here.
            POCOViewModelExtensions.RaiseCanExecuteChanged(this, x => x.NewPiano());
        }
        private void HandleNewPiano(PianoViewModel model)
        {
            PianosDetails.RefreshData();
        }

        private void SetPartnerToPianoAndSave(Piano piano)
        {
            // Only a piano whose session is a PUnitOfWork is linked and committed; in any other
            // session the method does nothing. After the commit, the list filter is set to the
            // partner's Oid.
            var uow = piano.Session as PUnitOfWork;
            if (uow != null)
            {
                piano.PartnerOid = EntityExtension.Entity.Oid;
                uow.CommitChanges();

                PianosDetails.FilterValue = EntityExtension.Entity.Oid;
            }
        }

        #endregion
    }
}
