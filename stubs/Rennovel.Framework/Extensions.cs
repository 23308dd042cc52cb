// Stand-in for the ERP (Rennovel.Framework): the interfaces the ERP offers its extensions (application, update,
// parameters, entity extensions, rights, menus, modules), written from the extension's implementations.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.API.Entities;

namespace Rennovel.Framework.API.Entities
{
    /// <summary>An entity type or an extension of an ERP entity that adds run-time members.</summary>
    public interface IEntityExtension
    {
        PXPBaseObject Entity { get; set; }
        void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget);
        void SetupNewProperties();
    }

    /// <summary>What the ERP tells about changes made elsewhere to an object being edited.</summary>
    public class ObjectLockingInfo
    {
        public List<string> ServerSideModifiedMemberNames { get; } = new List<string>();
    }

    /// <summary>Extension of an ERP entity: one per entity object, created by the ERP.</summary>
    public abstract partial class EntityExtension : IEntityExtension
    {
        public PXPBaseObject Entity { get; set; }
        public abstract void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget);
        public abstract void SetupNewProperties();
        public virtual void SmartRefresh(PUnitOfWork uow, ObjectLockingInfo objectInfo) { }
    }
}

namespace Rennovel.Framework.API.Extensions.Interfaces
{
    public interface IItemExtension : IEntityExtension { }
    public interface IPartnerExtension : IEntityExtension { }
    public interface IManufacturerExtension : IEntityExtension { }
    public interface IBankExtension : IEntityExtension { }
    public interface IContractExtension : IEntityExtension { }
    public interface IContractLineExtension : IEntityExtension { }
    public interface ISalesDocumentExtension : IEntityExtension { }
    public interface ISalesDocumentLineExtension : IEntityExtension { }
    public interface IPurchaseDocumentExtension : IEntityExtension { }
    public interface IPurchaseDocumentLineExtension : IEntityExtension { }
    public interface IStockDocumentExtension : IEntityExtension { }
    public interface IStockDocumentLineExtension : IEntityExtension { }
    /// <summary>Marks the extension's parts of the report repository: its entity extension, the report list's view-model and view extensions.</summary>
    public interface IReportRepositoryExtension { }

    /// <summary>The extension's application entry: parameters, data initialisation, start and stop.</summary>
    public interface IApiAppExtension
    {
        object GetExtensionParameterObject();
        void Initialize(PUnitOfWork uow);
        void SetDefaultValueToParameters(Parameters.IParameterExtension extension);
        void SetDefaultValueToUserParameters(Parameters.IParameterExtension obj, PUnitOfWork uow);
        void SetParameterExtension(Parameters.IParameterExtension extension);
        bool Start();
        bool Stop();
    }

    /// <summary>The extension's rights: its features, registered with their entity types.</summary>
    public interface IRightsExtension
    {
        List<Commons.Security.Features.FeatureBase> GetExtensionFeatures(string categCode, Dictionary<string, Commons.Security.Features.FeatureData> extensionFeatureData);
    }
}

namespace Rennovel.Framework.API.Extensions.Interfaces.Parameters
{
    public interface IParameterExtension
    {
        Commons.XPO.Parameters.IBlobParameterExtension BlobParameterExtension { get; set; }
        ICompanyParameterExtension CompanyParameterExtension { get; set; }
        Commons.XPO.Parameters.IUserParameterExtension UserParameterExtension { get; set; }
    }
    public interface ICompanyParameterExtension : INotifyPropertyChanged, ICloneable { }

    /// <summary>The extension's database update: the ERP loads it only when the ERP's version is at least CoreMinimalVersion.</summary>
    public interface IApiUpdateExtension
    {
        int CoreMinimalVersion { get; }
    }
}

namespace Rennovel.Framework.Commons.XPO.Parameters
{
    public interface IUserParameterExtension : INotifyPropertyChanged { }
    public interface IBlobParameterExtension : INotifyPropertyChanged { }
}

namespace Rennovel.Framework.Commons.Security.Features
{
    public enum EFeatureTypeOfAuthorization { CRUDE, DoucleCrude }

    public abstract class FeatureBase
    {
        protected FeatureBase(string name, string code, string categCode) { Name = name; Code = code; CategCode = categCode; }
        public string Name { get; }
        public string Code { get; }
        public string CategCode { get; }
    }

    public class Feature : FeatureBase
    {
        public Feature(string name, string code, string categCode, EFeatureTypeOfAuthorization type) : base(name, code, categCode) { Type = type; }
        public EFeatureTypeOfAuthorization Type { get; }
    }

    /// <summary>Links a feature code to the entity type whose rights it gives.</summary>
    public class FeatureData
    {
        public FeatureData(string code, Type entityType) { Code = code; EntityType = entityType; }
        public string Code { get; }
        public Type EntityType { get; }
    }
}
