/*
 * Runs profile-creation setup inside a database transaction on the supplied unit of work, opening
 * the transaction and committing it straight away. Any exception rolls the transaction back, is
 * logged at debug level, and is rethrown wrapped in a new exception that carries the original
 * message.
 */
using System;
using System.Reflection;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.XPO;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class CreateProfileViewModelExtension : IApiCreateProfileViewModel
    {
        #region Methods

        public void Setup(UnitOfWork uow, IProfileCreationData profileData)
        {
            try
            {
                TransactionHandler.BeginTransaction(uow);

                TransactionHandler.EndTransaction(uow, true);
            }
            catch (Exception e)
            {
                TransactionHandler.RollbackTransaction(uow);

                LogHelper.Debug(LogHelper.GetMethodName(MethodBase.GetCurrentMethod(), e), e);
                throw new Exception("Erreur lors de l'initialisaiton de la DB " + Environment.NewLine + e.Message, e);
            }
        }

        #endregion
    }
}
