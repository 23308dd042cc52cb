/*
 * Gives an editable list of tunes, built on the shared collection base with no behaviour of its
 * own.
 */
using System;
using System.Linq.Expressions;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm.POCO;
using Rennovel.Framework.Business;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Models.Extensions;
using Rennovel.Gescom.RenriBex.Models;

namespace Rennovel.Gescom.RenriBex.ViewModels.Collections
{
    /// <summary>
    /// ViewModel associé à une liste d'accords modifiable par l'utilisateur
    /// </summary>
    public class TuneCollectionViewModel : CollectionViewModel<Tune>
    {

        #region Constructors

        /// <see cref="PDocumentViewModelBase{TModel}.PDocumentViewModelBase(Action{TModel}, Func{bool}, Expression{Func{TModel, int}}, int?, PUnitOfWork, Action{PDocumentViewModelBase{TModel}})"/>
        public TuneCollectionViewModel(Action<Tune> newEntityInitializer = null, Func<bool> canCreateNewEntity = null,
            Expression<Func<Tune, int>> foreignKeyExpression = null, int? foreignKey = null,
            PUnitOfWork pUnitOfWork = null)
#pragma warning disable 612, 618
            : base(newEntityInitializer, canCreateNewEntity, foreignKeyExpression, foreignKey, pUnitOfWork)
#pragma warning restore 612, 618
        {
            // Init is empty, so construction adds nothing to the base constructor.
            Init();
        }
        /// <summary>
        /// Parameterless path used by Create, with every base argument at its default.
        /// </summary>
        protected TuneCollectionViewModel() : this(null) { }
        /// <summary>
        /// ViewModelSource.Create returns the DevExpress POCO runtime subclass rather than a plain
        /// instance.
        /// </summary>
        public static TuneCollectionViewModel Create() => ViewModelSource.Create(() => new TuneCollectionViewModel());
        #endregion

        #region Command

        #endregion

        /// <summary>
        /// Empty; construction calls it after the base constructor.
        /// </summary>
        void Init()
        {
        }
    }
}
