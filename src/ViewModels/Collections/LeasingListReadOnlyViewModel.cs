/*
 * Shows a read-only list of leasing requests whose right-click actions move a request through its
 * status workflow: sending one still under study, regenerating documents, and accepting or denying
 * one under analysis. The work itself is handed to LeasingViewModelHelper, and the list is then
 * reloaded. Which actions appear depends on FocusedTab as it stands when CreateContextualActions
 * runs.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using System;
using System.Linq;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using System.Linq.Expressions;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Helpers;

namespace Rennovel.Gescom.RenriBex.ViewModels.Collections
{
    public class LeasingListReadOnlyViewModel : ListReadOnlyViewModel<Leasing>
    {
        /// <summary>
        /// Chooses which actions CreateContextualActions adds. It must be set before that method
        /// runs, because changing it later does not alter actions already added.
        /// </summary>
        internal ELeasingListTab FocusedTab { get; set; }

        public LeasingListReadOnlyViewModel(
            Action<Leasing> newEntityInitializer = null,
            Func<bool> canCreateNewEntity = null,
            Expression<Func<Leasing, int>> foreignKeyExpression = null,
            int? foreignKey = null,
            PUnitOfWork pUnitOfWork = null) : base(newEntityInitializer, canCreateNewEntity, foreignKeyExpression, foreignKey, pUnitOfWork)
        {
            Init();
        }


        /// <summary>
        /// Forwards a null foreign key and leaves every other base argument at its null default.
        /// </summary>
        protected LeasingListReadOnlyViewModel() : this(foreignKey: default(int?))
        { }

        /// <summary>
        /// ViewModelSource.Create builds a DevExpress POCO proxy subclass of this type, and that
        /// proxy needs to reach the protected parameterless constructor.
        /// </summary>
        public new static LeasingListReadOnlyViewModel Create() => ViewModelSource.Create(() => new LeasingListReadOnlyViewModel());
        public override bool CanDuplicate() => false;

        /// <summary>
        /// Builds four actions. Each one requires exactly one selected row and a specific status on
        /// the focused request. A subset chosen by FocusedTab is then added. The Accepted and
        /// Denied tabs add none beyond what the base call supplies.
        /// </summary>
        protected override void CreateContextualActions()
        {
            base.CreateContextualActions();
            var sendLeasingAction = new ActionBase("Lancer la demande");
            sendLeasingAction.ActionExecute += 
                (sender, e) =>                 
                { 
                    LeasingViewModelHelper.SendLeasing(this, FocusedEntity); 
                    // Reloads the list so that any status change made by the helper is shown and
                    // the action conditions are checked against fresh data.
                    RefreshData();
                };
            // Hides the action unless exactly one row is selected and the focused request is in
            // the study stage. For example, two selected rows hide it even if the focused one
            // qualifies.
            sendLeasingAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Visible = 
                    FocusedEntity != null && Selection != null && Selection.Count() == 1 && 
                    FocusedEntity.Status == ELeasingStatus.InTheStudy;

            var generateDocsLeasingAction = new ActionBase("Regénérer les documents");
            generateDocsLeasingAction.ActionExecute += (sender, e) => LeasingViewModelHelper.ShowGeneratedDocuments(this, FocusedEntity);
            generateDocsLeasingAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Visible =
                    FocusedEntity != null && Selection != null && Selection.Count() == 1 &&
                    FocusedEntity.Status == ELeasingStatus.InAnalysis;

            var acceptLeasingAction = new ActionBase("Accepter le leasing");
            acceptLeasingAction.ActionExecute += 
                (sender, e) => {
                    LeasingViewModelHelper.AcceptLeasing(FocusedEntity);
                    RefreshData();
                };
            // Unlike the send and regenerate actions, accept and deny stay visible when their
            // conditions fail and are only disabled.
            acceptLeasingAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Enabled =
                    FocusedEntity != null && Selection != null && Selection.Count() == 1 &&
                    FocusedEntity.Status == ELeasingStatus.InAnalysis;

            var denyLeasingAction = new ActionBase("Refuser le leasing");
            denyLeasingAction.ActionExecute += 
                (sender, e) => {
                    LeasingViewModelHelper.DenyLeasing(FocusedEntity);
                    RefreshData();
                };
            denyLeasingAction.ActionUpdate += (sender, e) => ((ActionBase)sender).Enabled =
                    FocusedEntity != null && Selection != null && Selection.Count() == 1 &&
                    FocusedEntity.Status == ELeasingStatus.InAnalysis;

            // Example: on the InAnalysis tab only regenerate, accept and deny are added, so a
            // request in the study stage shown there offers no send action.
            switch (FocusedTab)
            {
                case ELeasingListTab.All:
                    ContextualActions.Add(sendLeasingAction);
                    ContextualActions.Add(generateDocsLeasingAction);
                    ContextualActions.Add(acceptLeasingAction);
                    ContextualActions.Add(denyLeasingAction);
                    break;
                case ELeasingListTab.InTheStudy:
                    ContextualActions.Add(sendLeasingAction);
                    break;
                case ELeasingListTab.InAnalysis:
                    ContextualActions.Add(generateDocsLeasingAction);
                    ContextualActions.Add(acceptLeasingAction);
                    ContextualActions.Add(denyLeasingAction);
                    break;
                case ELeasingListTab.Accepted:
                    break;
                case ELeasingListTab.Denied:
                    break;
            }
        }
        private void Init()
        { }
    }
}
