// Stand-in for the ERP (Rennovel.Framework): the partner, bank and address members, the ERP's parameters and
// services that the extension's additions to the item, partner, bank and parameter screens use (issue 6).
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Models.Entities
{
    public partial class Partner
    {
        private EPartnerType _type;
        private bool _isCompany;
        private string _lastName;
        private Address _defaultBillingAddress;
        public EPartnerType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        public bool IsCompany { get => _isCompany; set => SetPropertyValue(nameof(IsCompany), ref _isCompany, value); }
        [Size(100)] public string LastName { get => _lastName; set => SetPropertyValue(nameof(LastName), ref _lastName, value); }
        public Address DefaultBillingAddress { get => _defaultBillingAddress; set => SetPropertyValue(nameof(DefaultBillingAddress), ref _defaultBillingAddress, value); }
    }

    public partial class Bank
    {
        private Address _address;
        public Address Address { get => _address; set => SetPropertyValue(nameof(Address), ref _address, value); }
    }

    /// <summary>An address of a partner or of a bank.</summary>
    [Persistent("Addresses")]
    public partial class Address : EntityBase
    {
        private string _street, _zipCode, _city;
        private Partner _partner;
        private Bank _bank;
        public Address(Session session) : base(session) { }
        [Size(200)] public string Street { get => _street; set => SetPropertyValue(nameof(Street), ref _street, value); }
        [Size(20)] public string ZipCode { get => _zipCode; set => SetPropertyValue(nameof(ZipCode), ref _zipCode, value); }
        [Size(100)] public string City { get => _city; set => SetPropertyValue(nameof(City), ref _city, value); }
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        public Bank Bank { get => _bank; set => SetPropertyValue(nameof(Bank), ref _bank, value); }

        /// <summary>A copy of the address in that session (same owner until the caller changes it).</summary>
        public EntityBase Clone(Session session)
            => new Address(session) { Street = Street, ZipCode = ZipCode, City = City, Partner = session.GetObjectByKey<Partner>(Partner?.Oid ?? 0), Bank = session.GetObjectByKey<Bank>(Bank?.Oid ?? 0) };
    }

    /// <summary>The ERP's own company settings that the extension reads.</summary>
    public partial class CompanyParameter
    {
        private bool _isCounterCustomerUsed;
        /// <summary>New customers get their code from the ERP's customer counter.</summary>
        public bool IsCounterCustomerUsed { get => _isCounterCustomerUsed; set => SetPropertyValue(nameof(IsCounterCustomerUsed), ref _isCounterCustomerUsed, value); }
    }
}

namespace Rennovel.Framework.Business.Parameters
{
    /// <summary>The ERP's parameters as the running program sees them.</summary>
    public class GescomParameters
    {
        /// <summary>The company parameters, read from the store.</summary>
        public CompanyParameter CompanyParameters => new PUnitOfWork().FindObject<CompanyParameter>(null);
        /// <summary>The company's files (logos…) for the reports: none kept here.</summary>
        public object BlobsParameters => null;
    }
}

namespace Rennovel.Framework.IDs { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.Models.Entities
{
    public static partial class AppGescom
    {
        /// <summary>The ERP's parameters (company parameters…).</summary>
        public static Business.Parameters.GescomParameters Parameters { get; } = new Business.Parameters.GescomParameters();
        /// <summary>The ERP's validation messages (shown and logged).</summary>
        public static IValidationService ValidationService => FrameworkServices.ValidationService;
        /// <summary>The one local user, with every right.</summary>
        public static ConnectedUserInfo ConnectedUser { get; } = new ConnectedUserInfo();
    }

    public class ConnectedUserInfo
    {
        public int Oid { get; } = 1;
        public int GroupOid { get; } = 1;
    }
}
