/*
 * Static helpers that create or edit the entity behind a lookup control through
 * GeneralViewModelHelper, for any PXPBaseObject type.
 */
using DevExpress.Utils.MVVM;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Models.Classes;
using System;

namespace Rennovel.Gescom.RenriBex.Misc
{
    public class LookUpEvents
    {
        public static void AddEntity<TEntity>(MVVMContext MvvmContext) where TEntity : PXPBaseObject
        {
            GeneralViewModelHelper.AddNewXpoObject<TEntity>(MvvmContext);
        }

        public static void EditEntity<TEntity>(MVVMContext MvvmContext, LookUpField field) where TEntity : PXPBaseObject
        {
            // The edit value must be an int key. An empty or non-integer value means there is
            // nothing to open, so the call does nothing.
            if (!(field.EditValue is int oid))
            {
                return;
            }
            GeneralViewModelHelper.EditXpoObject<TEntity>(oid, MvvmContext);
        }

        public static void EditEntity<TEntity>(MVVMContext MvvmContext, RepositoryItemLookUpField repositoryItem) where TEntity : PXPBaseObject
        {
            // Without an owner editor there is no value to read, so this overload throws, unlike
            // the field overload, which only returns.
            if (repositoryItem.OwnerEdit == null)
            {
                throw new Exception("Impossible d'obtenir la valeur !");
            }

            if (!(repositoryItem.OwnerEdit.EditValue is int oid))
            {
                return;
            }
            GeneralViewModelHelper.EditXpoObject<TEntity>(oid, MvvmContext);
        }
    }
}
