/*
 * Gives a read-only list of tuners, built on the shared read-only list base with no behaviour of
 * its own.
 */
using System;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm.POCO;
using Rennovel.Framework.Business;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.ViewModels.Collections
{
    /// <summary>
    /// ViewModel associé à une liste d'accordeurs visible, mais non modifiable par l'utilisateur
    /// </summary>
    public class TunerListReadOnlyViewModel : ListReadOnlyViewModel<Models.Tuner>
    {

        #region Constructors

        /// <see cref="PDocumentViewModelBase{TModel}.PDocumentViewModelBase(Action{TModel}, Func{bool}, Expression{Func{TModel, int}}, int?, PUnitOfWork, Action{PDocumentViewModelBase{TModel}})"/>
        public TunerListReadOnlyViewModel(Action<Models.Tuner> newEntityInitializer = null, Func<bool> canCreateNewEntity = null,
            Expression<Func<Models.Tuner, int>> foreignKeyExpression = null, int? foreignKey = null,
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
        protected TunerListReadOnlyViewModel() : this(null) { }
        /// <summary>
        /// ViewModelSource.Create returns the DevExpress POCO runtime subclass rather than a plain
        /// instance.
        /// </summary>
        public static TunerListReadOnlyViewModel Create() => ViewModelSource.Create(() => new TunerListReadOnlyViewModel());
        #endregion

        #region LoadDataMethod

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
