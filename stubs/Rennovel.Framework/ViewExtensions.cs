// Stand-in for the ERP (Rennovel.Framework): the bases of the extension's additions to the ERP's screens that the view
// framework lacks (parameter screen, profile creation) and the ERP parts that call them (issue 6).
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using Rennovel.Framework.Business.Parameters;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Commons.XPO
{
    // Declared identically by the leasing area (Leasing.cs).
    /// <summary>The ERP's transactions over a unit of work: its changes reach the store at the end, or are dropped.</summary>
    public static class TransactionHandler
    {
        public static void BeginTransaction(Session uow) { }
        public static void EndTransaction(UnitOfWork uow, bool commit) { if (commit) uow.CommitChanges(); else uow.RollbackTransaction(); }
        public static void RollbackTransaction(Session uow) => uow.RollbackTransaction();
    }
}

namespace Rennovel.Framework.API.Extensions.ViewModels.Interfaces
{
    /// <summary>What the ERP tells an extension about the company profile it is creating.</summary>
    public interface IProfileCreationData { }

    /// <summary>The extension's part of a new company profile: called by the ERP inside the profile's transaction.</summary>
    public interface IApiCreateProfileViewModel
    {
        void Setup(UnitOfWork uow, IProfileCreationData profileData);
    }
}

namespace Rennovel.Framework.API.Extensions.Parameters
{
    /// <summary>Marks the extension's addition to the ERP's parameter screen.</summary>
    public interface IParameterExtension { }
}

namespace Rennovel.Framework.API.Extensions.ViewModels
{
    /// <summary>What the ERP's parameter screen calls on the extension's parameter additions.</summary>
    public interface IParameterViewModelExtension
    {
        void SaveParameters();
    }

    /// <summary>Base of the extension's additions to the ERP's parameter screen of TEntity (CompanyParameter).</summary>
    public abstract class ParameterViewModelExtension<TEntity> : IParameterViewModelExtension where TEntity : PXPBaseObject
    {
        /// <summary>The parameter screen's unit of work.</summary>
        public PUnitOfWork UnitOfWork { get; internal set; }
        public TEntity Entity { get; internal set; }
        /// <summary>Called by the ERP when the parameters are saved.</summary>
        public virtual void SaveParameters() { }
    }
}

namespace Rennovel.Framework.API.Extensions.ViewModels
{
    using DevExpress.Utils.MVVM;
    using DevExpress.XtraEditors.DXErrorProvider;
    using Rennovel.Framework.API.Entities;
    using Rennovel.Framework.Business;

    // The view-model extensions of an entity also name the entity's extension interface (IItemExtension…): the ERP
    // does not treat them as entity extensions (ViewExtensionHost.IsScreenExtension), the members are answered here.
    public abstract partial class SingleViewModelExtension<TEntity> : IEntityExtension
    {
        /// <summary>The edit view's MVVM context, set when the ERP's view opens with its view extensions.</summary>
        public MVVMContext MvvmContext { get; set; }
        public IValidationService ValidationService => ViewModel?.ValidationService;
        PXPBaseObject IEntityExtension.Entity { get => ViewModel?.Entity; set { } }
        void IEntityExtension.Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget) { }
        void IEntityExtension.SetupNewProperties() { }
    }

    public abstract partial class ListReadOnlyViewModelExtension<TEntity> : IEntityExtension
    {
        PXPBaseObject IEntityExtension.Entity { get => ViewModel?.FocusedEntity; set { } }
        void IEntityExtension.Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget) { }
        void IEntityExtension.SetupNewProperties() { }
    }

    public static class ScreenExtensionHelpers
    {
        /// <summary>Shows the message with its kind (information, warning, error) and logs it.</summary>
        public static void ShowAndLog(this IValidationService service, string message, ErrorType type) => service.ShowAndLog(message);
    }

    /// <summary>Which classes of the extension are additions to the ERP's screens.</summary>
    public static class ViewExtensionHost
    {
        public static bool IsScreenExtension(Type type)
            => typeof(ISingleViewModelExtension).IsAssignableFrom(type) || typeof(IListReadOnlyViewModelExtension).IsAssignableFrom(type);
    }
}

namespace Rennovel.Framework.Business.XPO
{
    public static class XpoToolParameters
    {
        /// <summary>Stores an extension parameter (for a user, else for the company): the company parameter objects of the
        /// extension go to the company parameters (ExtensionParameterStore), read back at the next start.</summary>
        public static void CreateExtensionParameter(this XpoTool tool, string name, object value, Session session, object user)
        {
            if (user == null && value is ICompanyParameterExtension company) ExtensionParameterStore.Save(company, session);
        }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    using Rennovel.Framework.API.Extensions.ViewModels;

    /// <summary>The ERP's company parameter screen: saves the company parameters, then the extension's parameter additions.</summary>
    public class CompanyParameterViewModel : SingleEntityViewModel<CompanyParameter>
    {
        protected CompanyParameterViewModel(CompanyParameter entity) : base(entity) { }

        /// <summary>The company parameters in a new unit of work.</summary>
        public static CompanyParameterViewModel Create()
        {
            var uow = new PUnitOfWork();
            return new CompanyParameterViewModel(uow.FindObject<CompanyParameter>(null) ?? new CompanyParameter(uow));
        }

        /// <summary>The extension's company parameters that the screen edits.</summary>
        public object ExtensionParameters => Models.Entities.AppGescom.ExtensionParameters?.CompanyParameterExtension;

        public List<IParameterViewModelExtension> ParameterExtensions { get; } = Getway.ExtensionHost.Find<IParameterViewModelExtension>()
            .Where(t => typeof(ParameterViewModelExtension<CompanyParameter>).IsAssignableFrom(t))
            .Select(t => (IParameterViewModelExtension)Activator.CreateInstance(t)).ToList();

        protected override bool SaveCore()
        {
            if (!base.SaveCore()) return false;
            foreach (ParameterViewModelExtension<CompanyParameter> e in ParameterExtensions)
            {
                e.UnitOfWork = UnitOfWork;
                e.Entity = Entity;
                e.SaveParameters();
            }
            return true;
        }
    }
}
