using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 6: the extension's additions to the ERP's item, partner, bank and parameter screens.</summary>
    public class ExtensionTests
    {
        [Fact]
        public void ParameterScreenSave_StoresTheCounters_ReadBackAtTheNextStart()
        {
            TestHost.Start().Dispose();
            var vm = CompanyParameterViewModel.Create();
            Elvirex.ParametersExtensions.CompanyParameter.CounterPiano = "PIA000077";
            Elvirex.ParametersExtensions.CompanyParameter.CounterLeasing = "LEAS000005";
            Assert.True(vm.Save());

            TestHost.Start(freshStore: false).Dispose();
            Assert.Equal("PIA000077", Elvirex.ParametersExtensions.CompanyParameter.CounterPiano);
            Assert.Equal("LEAS000005", Elvirex.ParametersExtensions.CompanyParameter.CounterLeasing);
        }

        [Fact]
        public void FirstStart_CreatesTheCompanyProfileThroughTheExtensionSetup_Once()
        {
            TestHost.Start().Dispose();
            TestHost.Start(freshStore: false).Dispose();
            using (var uow = new PUnitOfWork())
                Assert.Single(new XPCollection<CompanyParameter>(uow));
            // Setup ends the profile's transaction: what the profile made in it is stored.
            using (var uow = new PUnitOfWork())
            {
                new ItemFamily(uow) { Code = "PROFIL" };
                new ViewModels.Extensions.CreateProfileViewModelExtension().Setup(uow, null);
            }
            using (var uow = new PUnitOfWork())
                Assert.NotNull(uow.FindObject<ItemFamily>(new DevExpress.Data.Filtering.BinaryOperator("Code", "PROFIL")));
        }
    }
}
