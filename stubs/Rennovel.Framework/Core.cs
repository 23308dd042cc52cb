// Stand-in for the ERP (Rennovel.Framework): its persistence base (over the XPO stand-in), run-time members
// (XpoTool), the extension prefix and the entity attributes, written from the extension's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Rennovel.Framework.Business.Enums;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Commons.XPO
{
    /// <summary>Base of every ERP and extension entity.</summary>
    public abstract class PXPBaseObject : XPObject
    {
        protected PXPBaseObject() { }
        protected PXPBaseObject(Session session) : base(session) { }

        /// <summary>The ERP keeps a plain-text copy of each RTF member ([RtfField("…Clear")]: a piano's comment in the pianos list).</summary>
        protected override void OnSaving()
        {
            base.OnSaving();
            foreach (var p in GetType().GetProperties())
                if (p.GetCustomAttribute<Attributes.RtfFieldAttribute>() is Attributes.RtfFieldAttribute rtf && GetType().GetProperty(rtf.ClearField) is PropertyInfo clear && p.GetValue(this) is string text)
                    using (var server = new DevExpress.XtraRichEdit.RichEditDocumentServer { RtfText = text }) clear.SetValue(this, server.Text.TrimEnd('\r', '\n'));
        }
    }

    public class PUnitOfWork : UnitOfWork
    {
        public PUnitOfWork() { }
        protected override void OnCommitted(Dictionary<PersistentBase, List<string>> modified) => Business.SmartRefresh.Committed(this, modified);
    }
}

namespace Rennovel.Framework.Business.Enums
{
    /// <summary>The ERP tables that extensions add members to.</summary>
    public enum EModelTables { ITM, Partner, Bank, Contract, ContractDocumentLine, SAL, PUDL, STL, RPR, ROPE }
}

namespace Rennovel.Framework.Business.Extensions
{
    public static class ExtensionsHelper
    {
        /// <summary>Prefix of the run-time members an extension creates: the last part of its assembly name and '_'.</summary>
        public static string GetExtensionPrefix(Assembly assembly) => assembly.GetName().Name.Split('.').Last() + "_";
    }
}

namespace Rennovel.Framework.Business.XPO
{
    /// <summary>Run-time members: created with the calling extension's prefix, read and written with or without it.</summary>
    public class XpoTool
    {
        public static XpoTool Instance { get; } = new XpoTool();
        private readonly HashSet<string> _prefixes = new HashSet<string>();
        private static readonly Dictionary<EModelTables, Type> Tables = new Dictionary<EModelTables, Type>
        {
            { EModelTables.ITM, typeof(Item) }, { EModelTables.Partner, typeof(Partner) }, { EModelTables.Bank, typeof(Bank) },
            { EModelTables.Contract, typeof(Contract) }, { EModelTables.ContractDocumentLine, typeof(ContractLineXpo) },
            { EModelTables.SAL, typeof(SalesDocumentLineXpo) }, { EModelTables.PUDL, typeof(PurchaseDocumentLineXpo) },
            { EModelTables.STL, typeof(StockDocumentLineXpo) }, { EModelTables.RPR, typeof(ReportRepository) },
        };

        public XPDictionary Dictionary => XpoDefault.Dictionary;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPMemberInfo CreateProperty(EModelTables table, string name, Type type, bool nonPersistent, params Attribute[] attributes)
            => Create(Tables[table], ExtensionsHelper.GetExtensionPrefix(Assembly.GetCallingAssembly()), name, type, nonPersistent, attributes);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPMemberInfo CreateProperty(Type owner, string name, Type type, bool nonPersistent, params Attribute[] attributes)
            => Create(owner, ExtensionsHelper.GetExtensionPrefix(Assembly.GetCallingAssembly()), name, type, nonPersistent, attributes);

        private XPMemberInfo Create(Type owner, string prefix, string name, Type type, bool nonPersistent, Attribute[] attributes)
        {
            _prefixes.Add(prefix);
            XPClassInfo info = Dictionary.GetClassInfo(owner);
            return info.FindMember(prefix + name) ?? info.CreateMember(prefix + name, type, nonPersistent, attributes ?? new Attribute[0]);
        }

        /// <summary>The member of that name: an extension's run-time member (name given with or without its prefix), else a declared one.</summary>
        public XPMemberInfo FindMember(object entity, string name)
        {
            XPClassInfo info = Dictionary.GetClassInfo(entity.GetType());
            foreach (string prefix in _prefixes)
            {
                XPMemberInfo member = info.FindMember(prefix + name);
                if (member != null) return member;
            }
            return info.FindMember(name);
        }

        public object GetMemberValue(object entity, string name)
        {
            if (entity == null) return null;
            XPMemberInfo member = FindMember(entity, name);
            if (member != null) return member.GetValue(entity);
            return entity.GetType().GetProperty(name)?.GetValue(entity);
        }

        public void SetMemberValue(object entity, string name, object value)
        {
            if (entity == null) return; // as GetMemberValue: no entity (a line without contract yet), nothing to set
            XPMemberInfo member = FindMember(entity, name) ?? throw new ArgumentException($"Membre {name} inconnu sur {entity.GetType().Name}");
            if (entity is XPBaseObject xpo) xpo.SetMemberValue(member.Name, value);
            else member.SetValue(entity, value);
        }

        /// <summary>The name of an extension member as stored: with the calling extension's prefix.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFullPropertyName(string name) => ExtensionsHelper.GetExtensionPrefix(Assembly.GetCallingAssembly()) + name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CriteriaOperator GetBinaryCriteria(string name, object value, BinaryOperatorType type = BinaryOperatorType.Equal)
            => new BinaryOperator(ExtensionsHelper.GetExtensionPrefix(Assembly.GetCallingAssembly()) + name, value, type);

        /// <summary>The name of an extension's company parameter (a counter) as the ERP stores it.</summary>
        public string GetFormattedName(string name) => name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CriteriaOperator GetNullCriteria(string name)
            => new NullOperator(ExtensionsHelper.GetExtensionPrefix(Assembly.GetCallingAssembly()) + name);

        public CriteriaOperator GetFunctionOperator(string property, object value, FunctionOperatorType type)
            => new FunctionOperator(type, new OperandProperty(property), new OperandValue(value));
    }
}

namespace Rennovel.Framework.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnVisibleAttribute : Attribute
    {
        public ColumnVisibleAttribute(int order, bool isVisible = true) { Order = order; IsVisible = isVisible; }
        public int Order { get; }
        public bool IsVisible { get; }
        public bool IsForLookupField { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class ClassDisplayNameAttribute : Attribute { public ClassDisplayNameAttribute(string name) { Name = name; } public string Name { get; } }
    public class NotEditableEndUserAttribute : Attribute { }
    public class RtfFieldAttribute : Attribute { public RtfFieldAttribute(string clearField) { ClearField = clearField; } public string ClearField { get; } }
    public class MinMaxAttribute : Attribute { public MinMaxAttribute(double min, double max) { Min = min; Max = max; } public double Min { get; } public double Max { get; } }
    public class IncludeImportExportAttribute : Attribute { }
}

namespace Rennovel.Framework.API.Extensions.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UniqueEntityKeyAttribute : Attribute { public UniqueEntityKeyAttribute(string key) { Key = key; } public string Key { get; } }
    public class MandatoryColumnTemplateAttribute : Attribute { }
}

namespace Rennovel.Framework.Interfaces.Attributes
{
    public class NonCustomizableEntityAttribute : Attribute { }
    public class NoAuditAttribute : Attribute { }
}

namespace Rennovel.Framework.Interfaces.Interfaces.Model
{
    /// <summary>An entity whose view refreshes from changes saved elsewhere.</summary>
    public interface ISupportSmartRefresh { }
    public interface IBlobEntity : System.ComponentModel.INotifyPropertyChanged
    {
        byte[] Content { get; set; } string Name { get; set; } Rennovel.Framework.Interfaces.Enums.EBlobType BlobType { get; set; } string TechnicalName { get; set; }
    }
}

namespace Rennovel.Framework.Commons.Logs
{
    public static class LogHelper
    {
        public static readonly List<string> Entries = new List<string>();
        public static void Error(string message, bool silent = false) { Entries.Add(message); Console.Error.WriteLine(message); }
        public static void Error(string message, Exception ex) => Error(message + " : " + ex);
        public static void Debug(string message, Exception ex) => Entries.Add(message + " : " + ex);
        public static string GetMethodName(MethodBase method, Exception ex) => method?.DeclaringType?.Name + "." + method?.Name;
    }
}

namespace Rennovel.Framework.Interfaces.Enums
{
    public enum EBlobType { Pdf = 1, Image = 2, Other = 3 }
}

namespace Rennovel.Framework.Commons.Binding
{
    /// <summary>The list of POCO lines a view edits.</summary>
    public class InterfaceList<T> : System.ComponentModel.BindingList<T>
    {
        public InterfaceList() { }
        public InterfaceList(IEnumerable<T> items) { foreach (T item in items) Add(item); }
    }
}

namespace Rennovel.Framework.Models.Classes
{
    /// <summary>Base of the POCO lines that the ERP copies to and from their XPO lines.</summary>
    public abstract class BasePocoObject { }
}
