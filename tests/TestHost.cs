using System.Reflection;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Rennovel.Framework.Getway;
using Rennovel.Framework.View;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Starts the ERP stand-in with the extension, as the example start does, on a fresh store.</summary>
    internal static class TestHost
    {
        public static Assembly Extension => typeof(Elvirex).Assembly;

        public static MainView Start(bool freshStore = true)
        {
            if (freshStore) XpoDefault.DataLayer = new SimpleDataLayer(new InMemoryDataStore());
            return ExtensionHost.Start(Extension);
        }
    }
}
