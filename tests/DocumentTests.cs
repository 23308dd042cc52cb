using System;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.ReflectionHelper;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 7: sales, purchase and stock documents: piano and tune on the lines, pianos made from invoices.</summary>
    public class DocumentTests
    {
        private static string Prefix => Rennovel.Framework.Business.Extensions.ExtensionsHelper.GetExtensionPrefix(TestHost.Extension);
        private static object Get(object line, string name) => line.GetType().GetProperty(Prefix + name).GetValue(line);
        private static void Set(object line, string name, object value) => line.GetType().GetProperty(Prefix + name).SetValue(line, value);

        [Fact]
        public void SalesLine_PianoAndTune_AreLineProperties_SavedWithTheDocument_AndInThePianoHistory()
        {
            TestHost.Start().Dispose();
            int docOid, pianoOid, tuneOid;
            using (var uow = new PUnitOfWork())
            {
                var piano = new Piano(uow) { TrackingNumber = "S1" };
                var tune = new Tune(uow) { Piano = piano, DateVisit = new DateTime(2024, 3, 5, 9, 7, 0) };
                var doc = new SalesDocument(uow) { Code = "FA1" };
                var line = (SalesDocumentLine)DynamicPropertyModelHelper.CreationRuntimeProperty<SalesDocumentLineXpo>(doc);
                Assert.Contains(DynamicPropertyHelper.DynamicProperties[typeof(SalesDocumentLine)], p => p.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                Set(line, nameof(IXpoLine.Piano), piano);
                Set(line, nameof(IXpoLine.Tune), tune);
                doc.LinesPoco.Add(line);
                DocumentLines.Save(doc.Lines, doc.LinesPoco, uow);
                uow.CommitChanges();
                docOid = doc.Oid; pianoOid = piano.Oid; tuneOid = tune.Oid;
            }
            using (var uow = new PUnitOfWork())
            {
                var doc = uow.GetObjectByKey<SalesDocument>(docOid);
                DocumentLines.Load(doc.Lines, doc.LinesPoco, doc);
                var line = doc.LinesPoco.Single();
                Assert.Equal(pianoOid, ((Piano)Get(line, nameof(IXpoLine.Piano))).Oid);
                Assert.Equal(tuneOid, ((Tune)Get(line, nameof(IXpoLine.Tune))).Oid);
                var history = (XPCollection<SalesDocumentLineXpo>)XpoTool.Instance.GetMemberValue(uow.GetObjectByKey<Piano>(pianoOid), "SalesLines");
                Assert.Equal(docOid, history.Single().Document.Oid);
            }
        }

        [Fact]
        public void Tune_TunerNameAndDateVisit_NamesTheTunerAndTheVisit()
        {
            TestHost.Start().Dispose();
            using (var uow = new PUnitOfWork())
            {
                var tune = new Tune(uow) { Tuner = new Tuner(uow) { FirstName = "Jean", LastName = "Dupont" }, DateVisit = new DateTime(2024, 3, 5, 14, 7, 0) };
                Assert.Equal("Jean Dupont le 5/3/2024 à 14:7", tune.TunerNameAndDateVisit);
            }
        }
    }
}
