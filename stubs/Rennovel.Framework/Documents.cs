// Stand-in for the ERP (Rennovel.Framework): document lines as the screens edit them (POCO lines), with the
// extensions' run-time members as real CLR properties of a subclass made with System.Reflection.Emit, and their copy
// to and from the XPO lines on load and save. Written from the document view-model extensions (issue 7) and the contract,
// transfer and voucher hooks (issue 8).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Rennovel.Framework.Commons.ReflectionHelper;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Commons.Binding;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Interfaces.Interfaces.Operation;
using Rennovel.Framework.Models.Classes.Documents.Interface;

namespace Rennovel.Framework.Commons.ReflectionHelper
{
    /// <summary>A run-time member as a property of a POCO line: PropertyName with the extension prefix, PropertyExtensionName without.</summary>
    public class DynamicProperty
    {
        public DynamicProperty(string propertyName, string propertyExtensionName, Type propertyType)
        { PropertyName = propertyName; PropertyExtensionName = propertyExtensionName; PropertyType = propertyType; }
        public string PropertyName { get; }
        public string PropertyExtensionName { get; }
        public Type PropertyType { get; }
    }

    /// <summary>The run-time members of each POCO line type, and the subclass (made with Emit) that has them as properties.</summary>
    public static class DynamicPropertyHelper
    {
        /// <summary>XPO line type → the POCO line type the screens edit.</summary>
        public static readonly Dictionary<Type, Type> PocoTypes = new Dictionary<Type, Type>
        {
            { typeof(ContractLineXpo), typeof(ContractLine) }, { typeof(SalesDocumentLineXpo), typeof(SalesDocumentLine) },
            { typeof(PurchaseDocumentLineXpo), typeof(PurchaseDocumentLine) }, { typeof(StockDocumentLineXpo), typeof(StockDocumentLine) },
        };
        private static readonly Dictionary<string, Type> RuntimeTypes = new Dictionary<string, Type>();
        private static ModuleBuilder _module;

        /// <summary>POCO line type → its run-time members (those of its XPO line).</summary>
        public static Dictionary<Type, List<DynamicProperty>> DynamicProperties => PocoTypes.ToDictionary(p => p.Value, p => Properties(p.Key));

        private static List<DynamicProperty> Properties(Type xpoType)
            => XpoDefault.Dictionary.GetClassInfo(xpoType).Members.OfType<XPCustomMemberInfo>().Where(m => !m.IsCollection)
                .Select(m => new DynamicProperty(m.Name, m.Name.Substring(m.Name.IndexOf('_') + 1), m.MemberType)).ToList();

        /// <summary>The subclass of the POCO type of xpoType with one property per run-time member (built again when members were added).</summary>
        public static Type GetRuntimeType(Type xpoType)
        {
            Type pocoType = PocoTypes[xpoType];
            List<DynamicProperty> properties = Properties(xpoType);
            string key = pocoType.FullName + ":" + string.Join(",", properties.Select(p => p.PropertyName + " " + p.PropertyType.FullName));
            lock (RuntimeTypes)
                return RuntimeTypes.TryGetValue(key, out Type built) ? built : RuntimeTypes[key] = Build(pocoType, properties);
        }

        private static Type Build(Type pocoType, List<DynamicProperty> properties)
        {
            _module = _module ?? AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("RuntimeLines"), AssemblyBuilderAccess.Run).DefineDynamicModule("RuntimeLines");
            TypeBuilder type = _module.DefineType(pocoType.Name + "Runtime" + Guid.NewGuid().ToString("N"), TypeAttributes.Public | TypeAttributes.Class, pocoType);
            MethodInfo raise = typeof(DocumentLinePoco).GetMethod("RaisePropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (DynamicProperty p in properties)
            {
                FieldBuilder field = type.DefineField("_" + p.PropertyName, p.PropertyType, FieldAttributes.Private);
                PropertyBuilder property = type.DefineProperty(p.PropertyName, PropertyAttributes.None, p.PropertyType, null);
                const MethodAttributes attributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
                MethodBuilder get = type.DefineMethod("get_" + p.PropertyName, attributes, p.PropertyType, Type.EmptyTypes);
                ILGenerator il = get.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldfld, field); il.Emit(OpCodes.Ret);
                MethodBuilder set = type.DefineMethod("set_" + p.PropertyName, attributes, null, new[] { p.PropertyType });
                il = set.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Stfld, field);
                il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldstr, p.PropertyName); il.Emit(OpCodes.Call, raise); il.Emit(OpCodes.Ret);
                property.SetGetMethod(get);
                property.SetSetMethod(set);
                // A reference member (the piano, the tune) is not a column: its Oid member is, with the extension's lookup.
                if (typeof(PersistentBase).IsAssignableFrom(p.PropertyType)) property.SetCustomAttribute(new CustomAttributeBuilder(typeof(BrowsableAttribute).GetConstructor(new[] { typeof(bool) }), new object[] { false }));
            }
            type.DefineDefaultConstructor(MethodAttributes.Public);
            return type.CreateType();
        }
    }
}

namespace Rennovel.Framework.Business.XPO
{
    /// <summary>Makes POCO lines (of the run-time subclass) and copies them to and from their XPO lines.</summary>
    public static class DynamicPropertyModelHelper
    {
        /// <summary>A new POCO line of the document for the XPO line type TXpo, filled from source (an XPO line) when given.</summary>
        public static BasePocoObject CreationRuntimeProperty<TXpo>(object document, object source = null) => Create(typeof(TXpo), document, source);

        public static DocumentLinePoco Create(Type xpoType, object document, object source)
        {
            var line = (DocumentLinePoco)Activator.CreateInstance(DynamicPropertyHelper.GetRuntimeType(xpoType));
            line.Owner = (PXPBaseObject)document;
            if (source is PersistentBase xpo) ToPoco(xpo, line);
            return line;
        }

        /// <summary>Load: the XPO line's declared members of the same name, tracking lines and run-time members go to the POCO line.</summary>
        public static void ToPoco(PersistentBase xpo, DocumentLinePoco line)
        {
            line.XpoLine = xpo;
            line.Oid = ((PXPBaseObject)xpo).Oid;
            foreach (PropertyInfo p in Copied(line.GetType(), xpo.GetType())) p.SetValue(line, xpo.GetType().GetProperty(p.Name).GetValue(xpo));
            foreach (DynamicProperty d in DynamicPropertyHelper.DynamicProperties[line.PocoType])
                line.GetType().GetProperty(d.PropertyName).SetValue(line, xpo.GetMemberValue(d.PropertyName) ?? Default(d.PropertyType));
            if (xpo is IXpoTrackedLine tracked)
                foreach (string n in tracked.TrackingNumbers) line.TrackingLinesPoco.Add(new TrackingLineDispatch(line, n));
        }

        /// <summary>Save: the POCO line's values go to its XPO line (made for the document when new).</summary>
        public static PersistentBase ToXpo(DocumentLinePoco line, Session session, Type xpoType)
        {
            PersistentBase xpo = line.XpoLine ?? (PersistentBase)Activator.CreateInstance(xpoType, session);
            foreach (PropertyInfo p in Copied(line.GetType(), xpoType)) xpoType.GetProperty(p.Name).SetValue(xpo, p.GetValue(line));
            foreach (DynamicProperty d in DynamicPropertyHelper.DynamicProperties[line.PocoType])
                xpo.SetMemberValue(d.PropertyName, line.GetType().GetProperty(d.PropertyName).GetValue(line));
            if (xpo is IXpoTrackedLine tracked)
            {
                var numbers = line.TrackingLinesPoco.Select(t => t.TrackingNumber).ToList();
                if (!tracked.TrackingNumbers.SequenceEqual(numbers)) tracked.TrackingNumbers = numbers;
            }
            line.XpoLine = xpo;
            return xpo;
        }

        private static object Default(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        private static IEnumerable<PropertyInfo> Copied(Type pocoType, Type xpoType)
            => pocoType.GetProperties().Where(p => p.CanWrite && p.DeclaringType.Assembly == typeof(DocumentLinePoco).Assembly && p.Name != "Document" && p.Name != "Owner"
                && !p.Name.EndsWith("Oid") && xpoType.GetProperty(p.Name) is PropertyInfo x && x.CanWrite && x.PropertyType == p.PropertyType);
    }
}

namespace Rennovel.Framework.Models.Classes
{
    using Rennovel.Framework.Interfaces.Interfaces.Model;
    using Rennovel.Framework.Models.Classes.Documents.Interface;

    /// <summary>An XPO line with serial numbers (its tracking lines).</summary>
    public interface IXpoTrackedLine { List<string> TrackingNumbers { get; set; } }

    /// <summary>Base of the ERP's POCO document lines: change notification, the item, the serial numbers, the XPO line it came from.</summary>
    public abstract class DocumentLinePoco : BasePocoObject, ILine, INotifyPropertyChanged
    {
        private Item _item;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // The technical members (type, id, document, XPO line, collections) are not columns of the lines tree.
        /// <summary>The ERP line type (SalesDocumentLine…) that this run-time subclass extends.</summary>
        [Browsable(false)] public Type PocoType { get { Type t = GetType(); while (t.BaseType != typeof(DocumentLinePoco)) t = t.BaseType; return t; } }
        private static int _unsaved;
        private int _oid = --_unsaved;
        /// <summary>The line's id: its XPO line's once saved (before, a distinct negative one, as the ERP's unsaved lines).</summary>
        [Browsable(false)] public int Oid { get => XpoLine is PXPBaseObject x && x.Oid > 0 ? x.Oid : _oid; set => _oid = value; }
        /// <summary>The document (an XPO entity) the line belongs to; each line type shows it as Document.</summary>
        [Browsable(false)] public PXPBaseObject Owner { get; set; }
        [Browsable(false)] public PersistentBase XpoLine { get; set; }
        public Item Item { get => _item; set { _item = value; RaisePropertyChanged(nameof(Item)); } }
        public int ItemOid { get => Item?.Oid ?? -1; set => Item = value > 0 ? Owner.Session.GetObjectByKey<Item>(value) : null; }
        /// <summary>RTF text.</summary>
        public string Description { get; set; }
        public string DescriptionClear { get; set; }
        public decimal Quantity { get; set; }
        public decimal? TotalTTCNetDiscount { get; set; }
        global::Rennovel.Framework.Interfaces.IDocumentBase ILineBase.Document => Owner as global::Rennovel.Framework.Interfaces.IDocumentBase;
        [Browsable(false)] public InterfaceList<ITrackingLineDispatch> TrackingLinesPoco { get; } = new InterfaceList<ITrackingLineDispatch>();
        /// <summary>The serial numbers, joined; the lines tree sets them as the user types them (comma-separated).</summary>
        public string TrackingNumber
        {
            get => string.Join(", ", TrackingLinesPoco.Select(t => t.TrackingNumber));
            set { TrackingLinesPoco.Clear(); foreach (string n in (value ?? "").Split(',').Select(n => n.Trim()).Where(n => n.Length > 0)) TrackingLinesPoco.Add(new TrackingLineDispatch(this, n)); }
        }

        /// <summary>The value of the run-time member of that extension name (the piano members the extension names with nameof).</summary>
        protected object GetRuntime(string extensionName)
            => GetType().GetProperty(DynamicPropertyHelper.DynamicProperties[PocoType].First(p => p.PropertyExtensionName == extensionName).PropertyName).GetValue(this);
    }

    /// <summary>A serial number of a POCO line.</summary>
    public class TrackingLineDispatch : ITrackingLineDispatch
    {
        public TrackingLineDispatch() { }
        public TrackingLineDispatch(ILineBase line, string trackingNumber) { Line = line; TrackingNumber = trackingNumber; }
        public string TrackingNumber { get; set; }
        public ILineBase Line { get; set; }
    }

    /// <summary>A sales line as the screens edit it (POCO); the ERP copies it to a SalesDocumentLineXpo on save.</summary>
    public partial class SalesDocumentLine : DocumentLinePoco
    {
        [Browsable(false)] public SalesDocument Document { get => (SalesDocument)Owner; set => Owner = value; }
        // VatRate, SellPriceTTC, MarginPercent: Entities.Leasing.cs.
        /// <summary>The transfers (origin line → this line) that made the line.</summary>
        [Browsable(false)] public List<DocumentLineAssociation> TransferredLineAssociations { get; } = new List<DocumentLineAssociation>();
    }
}

namespace Rennovel.Framework.Models.Classes.Documents
{
    public partial class PurchaseDocumentLine : DocumentLinePoco
    {
        [Browsable(false)] public PurchaseDocument Document { get => (PurchaseDocument)Owner; set => Owner = value; }
        [Browsable(false)] public List<DocumentLineAssociation> TransferredLineAssociations { get; } = new List<DocumentLineAssociation>();
        /// <summary>The extension's piano members (run-time), by their extension names; not columns (the run-time members are).</summary>
        [Browsable(false)] public object Piano => GetRuntime(nameof(Piano));
        [Browsable(false)] public int PianoOid => (int)GetRuntime(nameof(PianoOid));
    }
}

namespace Rennovel.Framework.Models.Classes.Documents.Interface
{
    /// <summary>A contract line as the contract screen edits it (POCO); declared where both the contract's view-model and view extensions see it.</summary>
    public class ContractLine : DocumentLinePoco, IContractLine
    {
        [Browsable(false)] public Contract Document { get => (Contract)Owner; set => Owner = value; }
        /// <summary>The extension's piano member (run-time), by its extension name; not a column (the run-time member is).</summary>
        [Browsable(false)] public int PianoOid => (int)GetRuntime(nameof(PianoOid));
    }
}

namespace Rennovel.Framework.API.Extensions.Interfaces
{
    /// <summary>A stock line as the screens edit it (POCO).</summary>
    public class StockDocumentLine : DocumentLinePoco, ILineStock
    {
        [Browsable(false)] public StockDocument Document { get => (StockDocument)Owner; set => Owner = value; }
        /// <summary>The extension's piano member (run-time), by its extension name; not a column (the run-time member is).</summary>
        [Browsable(false)] public int PianoOid => (int)GetRuntime(nameof(PianoOid));
    }
}

namespace Rennovel.Framework.Models.Entities
{
    using Rennovel.Framework.Interfaces.Enums;

    /// <summary>A transfer of a line from an origin document to a transferred one (delivery → invoice …).</summary>
    public class DocumentLineAssociation
    {
        public int TransferredDocumentOid { get; set; }
        public object TransferredLine { get; set; }
        public EDocumentType OriginDocumentType { get; set; }
    }

    /// <summary>The POCO lines of a document, loaded from its XPO lines and written back on save.</summary>
    public static class DocumentLines
    {
        public static InterfaceList<TLine> Loaded<TLine>(System.Collections.IList xpoLines, object document)
        {
            var lines = new InterfaceList<TLine>();
            foreach (PersistentBase xpo in xpoLines.Cast<PXPBaseObject>().OrderBy(l => l.Oid)) lines.Add((TLine)(object)Business.XPO.DynamicPropertyModelHelper.Create(xpo.GetType(), document, xpo));
            return lines;
        }

        public static void Load<TXpo>(IList<TXpo> xpoLines, System.Collections.IList pocoLines, object document) where TXpo : PersistentBase
        {
            pocoLines.Clear();
            foreach (TXpo xpo in xpoLines) pocoLines.Add(Business.XPO.DynamicPropertyModelHelper.Create(typeof(TXpo), document, xpo));
        }

        public static void Save<TXpo>(XPCollection<TXpo> xpoLines, System.Collections.IList pocoLines, Session session) where TXpo : PersistentBase
        {
            var kept = pocoLines.Cast<DocumentLinePoco>().Select(l => (TXpo)Business.XPO.DynamicPropertyModelHelper.ToXpo(l, session, typeof(TXpo))).ToList();
            foreach (TXpo gone in xpoLines.Except(kept).ToList()) gone.Delete();
            foreach (TXpo xpo in kept.Where(x => !xpoLines.Contains(x))) xpoLines.Add(xpo);
        }

        /// <summary>Dupliquer: each line copied through its own clone (CloneCore, the line's extensions' Clone) into the copy's lines.</summary>
        public static void Clone<TXpo>(XPCollection<TXpo> from, XPCollection<TXpo> to) where TXpo : EntityBase
        {
            foreach (TXpo line in from.OrderBy(l => l.Oid).ToList()) to.Add((TXpo)line.CloneTo((TXpo)Activator.CreateInstance(typeof(TXpo), to.Session)));
        }
    }
}
