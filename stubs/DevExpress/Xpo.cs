// Stand-in for DevExpress XPO (DevExpress.Xpo, DevExpress.Xpo.DB, DevExpress.Xpo.Metadata), written from
// the callers in src/ and the ERP stand-in: a small in-memory ORM. One process-wide store of records
// (class -> int key -> member values); a Session / UnitOfWork is an identity map over it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

/// <summary>
/// Stand-in shim (not in DevExpress). Several src files import both DevExpress.Xpo and
/// System.ComponentModel.DataAnnotations, which has an AssociationAttribute too: <c>[Association(...)]</c> and
/// <c>new AssociationAttribute(...)</c> would be ambiguous there. A type of the global namespace is found before
/// the types imported by using directives, so this one is picked everywhere; it is an XPO association attribute.
/// </summary>
public sealed class AssociationAttribute : DevExpress.Xpo.AssociationAttribute
{
    public AssociationAttribute() { }
    public AssociationAttribute(string name) : base(name) { }
    public AssociationAttribute(string name, Type elementType) : base(name, elementType) { }
    public AssociationAttribute(Type elementType) : base(elementType) { }
}

namespace DevExpress.Xpo.DB
{
    public enum SortingDirection { Ascending, Descending }

    public interface IDataStore { }

    /// <summary>The records: concrete class -> key -> member name -> value (references as StoredRef).</summary>
    public class InMemoryDataStore : IDataStore
    {
        internal readonly object SyncRoot = new object();
        internal readonly Dictionary<Type, SortedDictionary<int, Dictionary<string, object>>> Tables = new Dictionary<Type, SortedDictionary<int, Dictionary<string, object>>>();
        internal readonly Dictionary<Type, int> LastKeys = new Dictionary<Type, int>();
        internal int Version;

        internal SortedDictionary<int, Dictionary<string, object>> Table(Type t)
        {
            if (!Tables.TryGetValue(t, out var table)) Tables[t] = table = new SortedDictionary<int, Dictionary<string, object>>();
            return table;
        }

        internal int NextKey(Type t)
        {
            LastKeys.TryGetValue(t, out var last);
            return LastKeys[t] = last + 1;
        }
    }

    internal sealed class StoredRef
    {
        public readonly Type Type; public readonly int Key;
        public StoredRef(Type type, int key) { Type = type; Key = key; }
    }
}

namespace DevExpress.Xpo
{
    public enum SortDirection { None, Ascending, Descending }

    public interface IDataLayer
    {
        XPDictionary Dictionary { get; }
        IDataStore ConnectionProvider { get; }
    }

    public class SimpleDataLayer : IDataLayer
    {
        public SimpleDataLayer(IDataStore provider) { ConnectionProvider = provider ?? throw new ArgumentNullException(nameof(provider)); }
        /// <summary>
        /// The dictionary argument is ignored in this stub, unlike XPO, which uses it as the
        /// layer's metadata; Dictionary here always gives XpoDefault.Dictionary.
        /// </summary>
        public SimpleDataLayer(XPDictionary dictionary, IDataStore provider) : this(provider) { }
        public XPDictionary Dictionary => XpoDefault.Dictionary;
        public IDataStore ConnectionProvider { get; }
    }

    public static class XpoDefault
    {
        static IDataLayer dataLayer;
        /// <summary>The process-wide store; assign a new SimpleDataLayer(new InMemoryDataStore()) to start empty.</summary>
        public static IDataLayer DataLayer
        {
            get => dataLayer ?? (dataLayer = new SimpleDataLayer(new InMemoryDataStore()));
            set => dataLayer = value;
        }
        /// <summary>The process-wide metadata (run-time members live here, independent of the store).</summary>
        public static XPDictionary Dictionary { get; set; } = new XPDictionary();
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute() { }
        public PersistentAttribute(string mapTo) { MapTo = mapTo; }
        public string MapTo { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class NonPersistentAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class AssociationAttribute : Attribute
    {
        public AssociationAttribute() { }
        public AssociationAttribute(string name) { Name = name; }
        public AssociationAttribute(string name, Type elementType) { Name = name; ElementType = elementType; }
        public AssociationAttribute(Type elementType) { ElementType = elementType; }
        public string Name { get; }
        public Type ElementType { get; }
        public bool UseAssociationNameAsIntermediateTableName { get; set; }
    }

    /// <summary>Lets callers write <c>new Association("A-B")</c> where an attribute is expected. Not an attribute class itself,
    /// so that <c>[Association(...)]</c> still resolves to AssociationAttribute unambiguously.</summary>
    public sealed class Association
    {
        readonly AssociationAttribute attribute;
        public Association(string name) { attribute = new AssociationAttribute(name); }
        public Association(string name, Type elementType) { attribute = new AssociationAttribute(name, elementType); }
        public string Name => attribute.Name;
        public static implicit operator AssociationAttribute(Association association) => association?.attribute;
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class AggregatedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class SizeAttribute : Attribute
    {
        public const int Unlimited = -1;
        public const int DefaultStringMappingFieldSize = 100;
        public SizeAttribute(int size) { Size = size; }
        public int Size { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class IndexedAttribute : Attribute
    {
        public IndexedAttribute() { }
        public IndexedAttribute(params string[] additionalFields) { AdditionalFields = additionalFields; }
        /// <summary>
        /// Unique is only recorded: the stub has no schema, so objects with duplicate values
        /// commit, whereas XPO creates a unique index and the database rejects the duplicate.
        /// </summary>
        public bool Unique { get; set; }
        public string[] AdditionalFields { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute() { }
        public KeyAttribute(bool autoGenerate) { AutoGenerate = autoGenerate; }
        public bool AutoGenerate { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class NullableAttribute : Attribute
    {
        public NullableAttribute(bool isNullable) { IsNullable = isNullable; }
        public bool IsNullable { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ColumnDefaultValueAttribute : Attribute
    {
        public ColumnDefaultValueAttribute(object value) { Value = value; }
        public object Value { get; }
    }

    /// <summary>XPO's display name; derives from the System.ComponentModel one so that data binding shows it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public DisplayNameAttribute(string displayName) : base(displayName) { }
    }
    #endregion

    public delegate void ObjectChangeEventHandler(object sender, ObjectChangeEventArgs e);

    public class ObjectChangeEventArgs : EventArgs
    {
        public ObjectChangeEventArgs(Session session, object obj, string propertyName, object oldValue, object newValue)
        { Session = session; Object = obj; PropertyName = propertyName; OldValue = oldValue; NewValue = newValue; }
        public Session Session { get; }
        public object Object { get; }
        public string PropertyName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    /// <summary>Base of persistent objects. Values of run-time members (and of SetPropertyValue(name, value)) live in the object.</summary>
    public abstract class PersistentBase : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, XPBaseCollection> collections = new Dictionary<string, XPBaseCollection>();

        protected PersistentBase() { }

        protected PersistentBase(Session session)
        {
            Session = session;
            if (session == null) return;
            if (session.TakeLoadingFlag()) { IsLoading = true; return; }
            session.RegisterNew(this);
            AfterConstruction();
        }

        public Session Session { get; }
        public XPClassInfo ClassInfo => XpoDefault.Dictionary.GetClassInfo(GetType());
        public object This => this;
        public bool IsLoading { get; internal set; }
        public bool IsSaving { get; internal set; }
        public bool IsDeleted { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event ObjectChangeEventHandler Changed;

        /// <summary>Called when a new object is created with a session (not when it is loaded).</summary>
        public virtual void AfterConstruction() { }
        protected internal virtual void OnSaving() { }
        protected internal virtual void OnSaved() { }
        protected internal virtual void OnDeleting() { }
        protected internal virtual void OnDeleted() { }
        protected internal virtual void OnLoading() { }
        protected internal virtual void OnLoaded() { }

        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue)) return false;
            var old = propertyValueHolder;
            propertyValueHolder = newValue;
            OnChanged(propertyName, old, newValue);
            return true;
        }

        /// <summary>Stores the value in the object (by name), like a run-time member.</summary>
        protected bool SetPropertyValue(string propertyName, object newValue) => SetStoredValue(propertyName, newValue);
        protected object GetPropertyValue(string propertyName) => GetStoredValue(propertyName);
        protected T GetPropertyValue<T>(string propertyName) => GetStoredValue(propertyName) is T t ? t : default(T);

        internal object GetStoredValue(string name) => values.TryGetValue(name, out var v) ? v : null;
        internal bool SetStoredValue(string name, object value)
        {
            var old = GetStoredValue(name);
            if (Equals(old, value) && (old != null || values.ContainsKey(name))) return false;
            values[name] = value;
            OnChanged(name, old, value);
            return true;
        }

        /// <summary>Value of a declared or run-time member by name (unset run-time members give null).</summary>
        public object GetMemberValue(string propertyName)
        {
            var m = ClassInfo.FindMember(propertyName);
            return m != null ? m.GetValue(this) : GetStoredValue(propertyName);
        }

        public void SetMemberValue(string propertyName, object newValue)
        {
            var m = ClassInfo.FindMember(propertyName);
            if (m != null) m.SetValue(this, newValue); else SetStoredValue(propertyName, newValue);
        }

        /// <summary>The collection side of an association (cached per object, live).</summary>
        public XPCollection<T> GetCollection<T>(string propertyName) where T : class => (XPCollection<T>)GetCollectionCore(propertyName, typeof(XPCollection<T>));
        public XPBaseCollection GetCollection(string propertyName) => GetCollectionCore(propertyName, null);

        XPBaseCollection GetCollectionCore(string name, Type collectionType)
        {
            if (collections.TryGetValue(name, out var c)) return c;
            var member = ClassInfo.FindMember(name) ?? throw new InvalidOperationException("No member '" + name + "' on " + GetType().Name);
            c = XPBaseCollection.CreateAssociation(collectionType ?? member.MemberType, Session, this, member);
            collections[name] = c;
            return c;
        }

        protected internal void OnChanged(string propertyName) => OnChanged(propertyName, null, null);

        protected internal virtual void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (IsLoading) return;
            Session?.MarkChanged(this);
            Changed?.Invoke(this, new ObjectChangeEventArgs(Session, this, propertyName, oldValue, newValue));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Delete() => Session?.Delete(this);
        public void Save() => Session?.Save(this);
        /// <summary>Reads the stored values again, dropping unsaved changes of this object.</summary>
        public void Reload() => Session?.ReloadObject(this);

        internal void ClearStoredValues() => values.Clear();
        internal void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class XPBaseObject : PersistentBase
    {
        public XPBaseObject() { }
        public XPBaseObject(Session session) : base(session) { }
    }

    public class XPCustomObject : XPBaseObject
    {
        public XPCustomObject() { }
        public XPCustomObject(Session session) : base(session) { }
    }

    /// <summary>Persistent object with an auto-numbered int key; unsaved objects have Oid -1.</summary>
    public class XPObject : XPCustomObject
    {
        int oid = -1;
        public XPObject() { }
        public XPObject(Session session) : base(session) { }

        [Key(true), Persistent("OID")]
        public int Oid
        {
            get => oid;
            set => SetPropertyValue(nameof(Oid), ref oid, value);
        }
    }

    sealed class RefComparer : IEqualityComparer<object>
    {
        public static readonly RefComparer Instance = new RefComparer();
        public new bool Equals(object x, object y) => ReferenceEquals(x, y);
        public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
    }

    /// <summary>An identity map over the store. Queries see the store's objects plus this session's new/changed ones, minus its deleted ones.</summary>
    public class Session : IDisposable
    {
        readonly Dictionary<Type, Dictionary<int, PersistentBase>> identity = new Dictionary<Type, Dictionary<int, PersistentBase>>();
        readonly List<PersistentBase> newObjects = new List<PersistentBase>();
        readonly HashSet<object> newSet = new HashSet<object>(RefComparer.Instance);
        readonly HashSet<object> changed = new HashSet<object>(RefComparer.Instance);
        readonly List<PersistentBase> deleted = new List<PersistentBase>();
        bool loadingFlag;
        internal int Stamp;

        public Session() : this(XpoDefault.DataLayer) { }
        public Session(IDataLayer layer)
        {
            DataLayer = layer ?? XpoDefault.DataLayer;
            // Any data store other than InMemoryDataStore throws here, unlike XPO, which works
            // over any IDataStore.
            Store = DataLayer.ConnectionProvider as InMemoryDataStore ?? throw new NotSupportedException("Only InMemoryDataStore is supported");
        }

        public IDataLayer DataLayer { get; }
        internal InMemoryDataStore Store { get; }
        internal int StoreVersion => Store.Version;
        public XPDictionary Dictionary => XpoDefault.Dictionary;
        /// <summary>
        /// Kept but never read in this stub, where a commit writes every persistent member; in XPO
        /// it makes a commit update only the members that were modified.
        /// </summary>
        public bool TrackPropertiesModifications { get; set; }
        public bool IsDisposed { get; private set; }

        public XPClassInfo GetClassInfo(object theObject) => theObject is Type t ? GetClassInfo(t) : Dictionary.GetClassInfo(theObject);
        public XPClassInfo GetClassInfo(Type classType) => Dictionary.GetClassInfo(classType);
        public XPClassInfo GetClassInfo<T>() => Dictionary.GetClassInfo(typeof(T));

        #region object registration
        internal bool TakeLoadingFlag() { var f = loadingFlag; loadingFlag = false; return f; }

        internal void RegisterNew(PersistentBase obj)
        {
            if (newSet.Add(obj)) { newObjects.Add(obj); Stamp++; }
        }

        internal void MarkChanged(PersistentBase obj)
        {
            if (!newSet.Contains(obj) && !obj.IsDeleted) changed.Add(obj);
            Stamp++;
        }

        internal static int KeyOf(PersistentBase obj)
        {
            if (obj is XPObject x) return x.Oid;
            var k = obj.ClassInfo.KeyProperty?.GetValue(obj);
            return k == null ? 0 : Convert.ToInt32(k, CultureInfo.InvariantCulture);
        }

        public object GetKeyValue(object theObject) => theObject is PersistentBase p ? (object)KeyOf(p) : null;
        public bool IsNewObject(object theObject) => theObject is PersistentBase p && (newSet.Contains(p) || KeyOf(p) <= 0);
        public bool IsObjectToSave(object theObject) => theObject != null && (newSet.Contains(theObject) || changed.Contains(theObject));
        public bool IsObjectToDelete(object theObject) => theObject is PersistentBase p && deleted.Contains(p);
        public ICollection GetObjectsToSave() => newObjects.Where(o => !o.IsDeleted).Concat(changed.Cast<PersistentBase>()).ToList();
        public ICollection GetObjectsToDelete() => deleted.ToList();
        #endregion

        #region loading
        PersistentBase GetLoaded(Type type, int key) => identity.TryGetValue(type, out var m) && m.TryGetValue(key, out var o) ? o : null;

        /// <summary>The store record each loaded object was last filled from (a commit stores a new record).</summary>
        readonly Dictionary<object, Dictionary<string, object>> loadedFrom = new Dictionary<object, Dictionary<string, object>>(RefComparer.Instance);

        PersistentBase GetOrLoad(Type type, int key)
        {
            var o = GetLoaded(type, key);
            if (o != null) return o;
            Dictionary<string, object> record, stored;
            lock (Store.SyncRoot)
            {
                if (!Store.Tables.TryGetValue(type, out var table) || !table.TryGetValue(key, out stored)) return null;
                record = new Dictionary<string, object>(stored);
            }
            loadingFlag = true;
            try { o = (PersistentBase)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null); }
            finally { loadingFlag = false; }
            if (!identity.TryGetValue(type, out var map)) identity[type] = map = new Dictionary<int, PersistentBase>();
            map[key] = o;
            loadedFrom[o] = stored;
            Fill(o, key, record);
            o.OnLoaded();
            return o;
        }

        /// <summary>A query reads an unchanged loaded object again when another unit of work has committed it since.</summary>
        void RefreshIfStale(PersistentBase o, Type type, int key)
        {
            if (!(this is UnitOfWork) || changed.Contains(o) || newSet.Contains(o) || o.IsDeleted) return;
            Dictionary<string, object> record;
            lock (Store.SyncRoot)
            {
                if (!Store.Tables.TryGetValue(type, out var table) || !table.TryGetValue(key, out var stored)) return;
                if (loadedFrom.TryGetValue(o, out var from) && ReferenceEquals(from, stored)) return;
                loadedFrom[o] = stored;
                record = new Dictionary<string, object>(stored);
            }
            Fill(o, key, record);
            Stamp++;
        }

        void Fill(PersistentBase o, int key, Dictionary<string, object> record)
        {
            var ci = o.ClassInfo;
            o.IsLoading = true;
            try
            {
                ci.KeyProperty?.SetValue(o, key);
                o.OnLoading();
                foreach (var m in ci.PersistentProperties)
                {
                    if (m.IsKey) continue;
                    if (record.TryGetValue(m.Name, out var v)) m.SetValue(o, Decode(v));
                    else if (m is XPCustomMemberInfo) m.SetValue(o, null);
                }
            }
            finally { o.IsLoading = false; }
        }

        object Decode(object v) => v is StoredRef r ? GetOrLoad(r.Type, r.Key) : v is byte[] b ? b.Clone() : v;

        static object Encode(object v)
        {
            if (v is PersistentBase p) { int k = KeyOf(p); return k > 0 ? new StoredRef(p.GetType(), k) : null; }
            return v is byte[] b ? b.Clone() : v;
        }

        /// <summary>All visible objects of a class (and its subclasses): stored ones not deleted here, then new ones.</summary>
        internal List<PersistentBase> GetAll(Type type)
        {
            List<(Type, int)> keys;
            lock (Store.SyncRoot)
                keys = Store.Tables.Where(kv => type.IsAssignableFrom(kv.Key)).SelectMany(kv => kv.Value.Keys.Select(k => (kv.Key, k))).ToList();
            var result = new List<PersistentBase>();
            foreach (var (t, k) in keys)
            {
                var o = GetLoaded(t, k);
                if (o != null) RefreshIfStale(o, t, k); else o = GetOrLoad(t, k);
                if (o != null && !o.IsDeleted) result.Add(o);
            }
            result.AddRange(newObjects.Where(o => type.IsInstanceOfType(o) && !o.IsDeleted));
            return result;
        }

        internal List<PersistentBase> Select(Type type, CriteriaOperator criteria, IEnumerable<SortProperty> sorting = null)
        {
            var list = GetAll(type).Where(o => CriteriaEvaluator.Fit(o, criteria)).ToList();
            return SortProperty.Sort(list, sorting).ToList();
        }
        #endregion

        #region queries
        public object GetObjectByKey(Type classType, object id)
        {
            if (id == null || id is DBNull) return null;
            int key;
            // Only keys convertible to a positive int find an object, because every key in this
            // stub is an int (see KeyOf); XPO also supports keys of other types, such as Guid or
            // string.
            try { key = Convert.ToInt32(id, CultureInfo.InvariantCulture); } catch { return null; }
            if (key <= 0) return null;
            var o = GetLoaded(classType, key)
                ?? identity.Where(kv => classType.IsAssignableFrom(kv.Key)).Select(kv => kv.Value.TryGetValue(key, out var x) ? x : null).FirstOrDefault(x => x != null);
            if (o != null) return o;
            List<Type> types;
            lock (Store.SyncRoot)
                types = Store.Tables.Where(kv => classType.IsAssignableFrom(kv.Key) && kv.Value.ContainsKey(key)).Select(kv => kv.Key).OrderBy(t => t == classType ? 0 : 1).ToList();
            return types.Count == 0 ? null : GetOrLoad(types[0], key);
        }

        public object GetObjectByKey(XPClassInfo classInfo, object id) => GetObjectByKey(classInfo.ClassType, id);
        public T GetObjectByKey<T>(object id) => (T)GetObjectByKey(typeof(T), id);

        public object FindObject(Type classType, CriteriaOperator criteria) => GetAll(classType).FirstOrDefault(o => CriteriaEvaluator.Fit(o, criteria));
        public object FindObject(XPClassInfo classInfo, CriteriaOperator criteria) => FindObject(classInfo.ClassType, criteria);
        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);

        public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria) => Select(classInfo.ClassType, criteria);
        public ICollection GetObjects(Type classType, CriteriaOperator criteria) => Select(classType, criteria);
        /// <summary>
        /// selectDeleted and force are ignored: deleted objects are never returned and loaded
        /// objects are not re-read on request, unlike XPO, which honours both.
        /// </summary>
        public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool selectDeleted, bool force)
        {
            var list = Select(classInfo.ClassType, criteria, sorting);
            return topSelectedRecords > 0 ? list.Take(topSelectedRecords).ToList() : list;
        }

        /// <summary>Value of the expression on the first fitting object (null if none); a top-level aggregate (e.g. Count()) runs over all fitting objects.</summary>
        public object Evaluate(Type objectType, CriteriaOperator expression, CriteriaOperator criteria)
        {
            if (expression is AggregateOperand a && (a.CollectionProperty is null || string.IsNullOrEmpty(a.CollectionProperty.PropertyName)))
                return CriteriaEvaluator.Evaluate(Select(objectType, criteria), expression);
            var o = FindObject(objectType, criteria);
            return o == null ? null : CriteriaEvaluator.Evaluate(o, expression);
        }
        public object Evaluate(XPClassInfo classInfo, CriteriaOperator expression, CriteriaOperator criteria) => Evaluate(classInfo.ClassType, expression, criteria);
        public object Evaluate<T>(CriteriaOperator expression, CriteriaOperator criteria) => Evaluate(typeof(T), expression, criteria);
        #endregion

        #region changes
        /// <summary>Marks the object (and its aggregated children) deleted; a plain Session deletes from the store at once.</summary>
        public void Delete(object theObject)
        {
            DeleteCore(theObject as PersistentBase);
            if (!(this is UnitOfWork)) CommitObjects(new PersistentBase[0]);
        }

        public void Delete(ICollection objects)
        {
            if (objects == null) return;
            foreach (var o in objects.Cast<object>().ToList()) DeleteCore(o as PersistentBase);
            if (!(this is UnitOfWork)) CommitObjects(new PersistentBase[0]);
        }

        /// <summary>
        /// Deletion here removes the record at commit, unlike XPO's deferred deletion for
        /// XPCustomObject and XPObject, which keeps the row and marks it with a GCRecord value.
        /// </summary>
        void DeleteCore(PersistentBase o)
        {
            if (o == null || o.IsDeleted) return;
            o.OnDeleting();
            o.IsDeleted = true;
            foreach (var m in o.ClassInfo.Members.Where(m => m.IsAggregated).ToList())
            {
                var v = m.GetValue(o);
                if (m.IsCollection && v is IEnumerable children) foreach (var c in children.Cast<object>().ToList()) DeleteCore(c as PersistentBase);
                else if (v is PersistentBase child) DeleteCore(child);
            }
            changed.Remove(o);
            if (newSet.Remove(o)) newObjects.Remove(o);
            else deleted.Add(o);
            Stamp++;
        }

        /// <summary>UnitOfWork: marks for saving at commit. Plain Session: writes the object (and new objects it refers to) at once.</summary>
        public void Save(object theObject)
        {
            if (!(theObject is PersistentBase o) || o.IsDeleted) return;
            if (this is UnitOfWork) { if (!newSet.Contains(o)) changed.Add(o); Stamp++; }
            else CommitObjects(new[] { o });
        }

        IEnumerable<PersistentBase> ToSave(ICollection<PersistentBase> only)
        {
            if (only == null) return newObjects.Where(o => !o.IsDeleted).Concat(changed.Cast<PersistentBase>()).ToList();
            var result = new List<PersistentBase>();
            var seen = new HashSet<object>(RefComparer.Instance);
            var stack = new Stack<PersistentBase>(only);
            while (stack.Count > 0)
            {
                var o = stack.Pop();
                if (o.IsDeleted || !seen.Add(o)) continue;
                result.Add(o);
                foreach (var m in o.ClassInfo.PersistentProperties)
                    if (m.ReferenceType != null && m.GetValue(o) is PersistentBase r && newSet.Contains(r)) stack.Push(r);
            }
            return result;
        }

        /// <summary>Writes new/changed objects (all, or only the given ones and new objects they refer to) and all deletions.</summary>
        internal void CommitObjects(ICollection<PersistentBase> only)
        {
            var saving = new List<PersistentBase>();
            var processed = new HashSet<object>(RefComparer.Instance);
            while (true)
            {
                var pending = ToSave(only).Where(o => !processed.Contains(o)).ToList();
                if (pending.Count == 0) break;
                foreach (var o in pending) { processed.Add(o); saving.Add(o); o.IsSaving = true; o.OnSaving(); }
            }
            saving.RemoveAll(o => o.IsDeleted);
            var deleting = deleted.ToList();
            var modified = new Dictionary<PersistentBase, List<string>>();
            try
            {
                lock (Store.SyncRoot)
                {
                    foreach (var o in saving)
                    {
                        if (KeyOf(o) > 0) continue;
                        var km = o.ClassInfo.KeyProperty ?? throw new InvalidOperationException(o.GetType().Name + " has no key member");
                        o.IsLoading = true;
                        try { km.SetValue(o, Store.NextKey(o.GetType())); } finally { o.IsLoading = false; }
                    }
                    // Deletions first: a new object may take the key of one deleted in the same commit.
                    foreach (var o in deleting)
                        if (Store.Tables.TryGetValue(o.GetType(), out var table)) table.Remove(KeyOf(o));
                    foreach (var o in saving)
                    {
                        var record = new Dictionary<string, object>();
                        foreach (var m in o.ClassInfo.PersistentProperties)
                            if (!m.IsKey) record[m.Name] = Encode(m.GetValue(o));
                        if (Store.Table(o.GetType()).TryGetValue(KeyOf(o), out var old))
                            modified[o] = record.Keys.Where(n => !old.TryGetValue(n, out var v) || !SameStored(v, record[n])).ToList();
                        // The record is overwritten with no optimistic-lock check, unlike XPO,
                        // where XPObject and XPCustomObject throw a LockingException when another
                        // session has saved the object since it was loaded.
                        Store.Table(o.GetType())[KeyOf(o)] = record;
                        loadedFrom[o] = record;
                    }
                    Store.Version++;
                }
                foreach (var o in deleting)
                {
                    deleted.Remove(o);
                    if (identity.TryGetValue(o.GetType(), out var map)) map.Remove(KeyOf(o));
                }
                foreach (var o in saving)
                {
                    if (newSet.Remove(o)) newObjects.Remove(o);
                    changed.Remove(o);
                    if (!identity.TryGetValue(o.GetType(), out var map)) identity[o.GetType()] = map = new Dictionary<int, PersistentBase>();
                    map[KeyOf(o)] = o;
                }
                Stamp++;
            }
            finally { foreach (var o in saving) o.IsSaving = false; }
            foreach (var o in saving) o.OnSaved();
            foreach (var o in deleting) o.OnDeleted();
            if (modified.Values.Any(names => names.Count > 0)) OnCommitted(modified);
        }

        static bool SameStored(object a, object b)
            => Equals(a, b) || a is StoredRef x && b is StoredRef y && x.Type == y.Type && x.Key == y.Key || a is byte[] p && b is byte[] q && p.SequenceEqual(q);

        /// <summary>After a commit: each stored object that was already in the store, with the members whose stored values the commit changed.</summary>
        protected virtual void OnCommitted(Dictionary<PersistentBase, List<string>> modified) { }

        /// <summary>Reads these members of a loaded object from the store again (saved elsewhere since); they are not changes of this session.</summary>
        public void RefreshMembers(PersistentBase o, IEnumerable<string> memberNames)
        {
            Dictionary<string, object> record;
            lock (Store.SyncRoot)
                if (!Store.Tables.TryGetValue(o.GetType(), out var table) || !table.TryGetValue(KeyOf(o), out record)) return;
            var members = memberNames.Select(n => o.ClassInfo.FindMember(n)).Where(m => m != null && record.ContainsKey(m.Name)).ToList();
            o.IsLoading = true;
            try { foreach (var m in members) m.SetValue(o, Decode(record[m.Name])); }
            finally { o.IsLoading = false; }
            foreach (var m in members) o.RaisePropertyChanged(m.Name);
        }

        internal void ReloadObject(PersistentBase o)
        {
            int key = KeyOf(o);
            Dictionary<string, object> record = null;
            lock (Store.SyncRoot)
                if (key > 0 && Store.Tables.TryGetValue(o.GetType(), out var table) && table.TryGetValue(key, out record)) record = new Dictionary<string, object>(record);
            if (record == null) return;
            changed.Remove(o);
            if (o.IsDeleted) { o.IsDeleted = false; deleted.Remove(o); }
            Fill(o, key, record);
            Stamp++;
        }

        /// <summary>Drops the uncommitted changes: new objects are forgotten, changed and deleted ones read back from the store.</summary>
        public virtual void RollbackTransaction()
        {
            foreach (var o in newObjects) o.IsDeleted = true;
            newObjects.Clear(); newSet.Clear();
            foreach (var o in changed.Cast<PersistentBase>().Concat(deleted).ToList()) { o.IsDeleted = false; ReloadObject(o); }
            changed.Clear(); deleted.Clear();
            Stamp++;
        }
        #endregion

        public virtual void Dispose() { IsDisposed = true; }
    }

    /// <summary>A session whose changes reach the store only at CommitChanges.</summary>
    public class UnitOfWork : Session
    {
        public UnitOfWork() { }
        public UnitOfWork(IDataLayer layer) : base(layer) { }
        public virtual void CommitChanges() => CommitObjects(null);
        public void CommitTransaction() => CommitChanges();
    }

    #region Sorting
    public class SortProperty
    {
        public SortProperty() { }
        public SortProperty(string propertyName, SortingDirection direction) : this(new OperandProperty(propertyName), direction) { }
        public SortProperty(CriteriaOperator property, SortingDirection direction) { Property = property; Direction = direction; }
        public CriteriaOperator Property { get; set; }
        public string PropertyName
        {
            get => (Property as OperandProperty)?.PropertyName ?? CriteriaOperator.ToString(Property);
            set => Property = new OperandProperty(value);
        }
        public SortingDirection Direction { get; set; }

        internal static IEnumerable<T> Sort<T>(IEnumerable<T> items, IEnumerable<SortProperty> sorting)
        {
            var list = items.ToList();
            var sorts = sorting?.Where(s => s != null && !ReferenceEquals(s.Property, null)).ToList();
            if (sorts == null || sorts.Count == 0) return list;
            IOrderedEnumerable<T> ordered = null;
            var comparer = Comparer<object>.Create(CriteriaEvaluator.Compare);
            foreach (var s in sorts)
            {
                Func<T, object> key = x => CriteriaEvaluator.Evaluate(x, s.Property);
                bool desc = s.Direction == SortingDirection.Descending;
                ordered = ordered == null
                    ? (desc ? list.OrderByDescending(key, comparer) : list.OrderBy(key, comparer))
                    : (desc ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer));
            }
            return ordered;
        }
    }

    public class SortingCollection : System.Collections.ObjectModel.Collection<SortProperty>
    {
        public SortingCollection() { }
        public SortingCollection(params SortProperty[] sortProperties) { AddRange(sortProperties); }
        public void AddRange(IEnumerable<SortProperty> sortProperties) { if (sortProperties != null) foreach (var s in sortProperties) Add(s); }
    }
    #endregion

    #region Collections
    /// <summary>Common core of XPCollection / XPCollection&lt;T&gt;: either a query (class + criteria) or the live collection side of an association.</summary>
    public abstract class XPBaseCollection : IList, IBindingList
    {
        readonly PersistentBase owner;
        readonly XPMemberInfo referenceMember;
        readonly List<object> added = new List<object>(), removed = new List<object>();
        CriteriaOperator criteria, filter;
        List<object> cache; int cacheStamp = -1, cacheVersion = -1;

        protected XPBaseCollection(Session session, Type objectType, CriteriaOperator criteria, SortProperty[] sorting)
        {
            Session = session;
            ObjectType = objectType;
            this.criteria = criteria;
            Sorting = new SortingCollection(sorting ?? new SortProperty[0]);
        }

        /// <summary>Association collection: objects of the element class whose reference member (same association) points to the owner.</summary>
        protected XPBaseCollection(Session session, object theOwner, XPMemberInfo refProperty)
        {
            Session = session;
            owner = (PersistentBase)theOwner;
            var assoc = refProperty.FindAttributeInfo(typeof(AssociationAttribute)) as AssociationAttribute;
            if (refProperty.IsCollection)
            {
                ObjectType = refProperty.CollectionElementType?.ClassType ?? throw new InvalidOperationException("Unknown element type for " + refProperty.Name);
                referenceMember = refProperty.GetAssociatedMember() ?? throw new InvalidOperationException("No reference member for association '" + assoc?.Name + "' on " + ObjectType.Name);
            }
            else { referenceMember = refProperty; ObjectType = refProperty.Owner.ClassType; }
            Sorting = new SortingCollection();
        }

        internal static XPBaseCollection CreateAssociation(Type collectionType, Session session, PersistentBase owner, XPMemberInfo member)
        {
            if (collectionType == null || collectionType.IsAbstract || !typeof(XPBaseCollection).IsAssignableFrom(collectionType))
                collectionType = typeof(XPCollection<>).MakeGenericType(member.CollectionElementType.ClassType);
            return (XPBaseCollection)Activator.CreateInstance(collectionType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { session, owner, member }, null);
        }

        public Session Session { get; }
        public Type ObjectType { get; }
        public XPClassInfo ObjectClassInfo => XpoDefault.Dictionary.GetClassInfo(ObjectType);
        public bool IsAssociation => referenceMember != null;
        public CriteriaOperator Criteria { get => criteria; set { criteria = value; Reload(); } }
        /// <summary>Client-side filter applied over the loaded objects.</summary>
        public CriteriaOperator Filter { get => filter; set { filter = value; cache = null; } }
        public SortingCollection Sorting { get; set; }
        public bool IsLoaded => cache != null;
        public bool LoadingEnabled { get; set; } = true;

        public void Load() => Items();
        /// <summary>Reads the objects again; a bound grid hears it (Reset).</summary>
        public void Reload() { cache = null; added.Clear(); removed.Clear(); ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1)); }
        public event ListChangedEventHandler ListChanged;

        protected List<object> Items()
        {
            if (Session != null && cache != null && cacheStamp == Session.Stamp && cacheVersion == Session.StoreVersion) return cache;
            IEnumerable<object> items;
            if (Session == null) items = added.ToList();
            else if (referenceMember != null)
                items = Session.GetAll(ObjectType).Where(o => CriteriaEvaluator.AreEqual(referenceMember.GetValue(o), owner));
            else
            {
                var found = Session.GetAll(ObjectType).Where(o => CriteriaEvaluator.Fit(o, criteria)).Cast<object>().ToList();
                var set = new HashSet<object>(found, RefComparer.Instance);
                var gone = new HashSet<object>(removed, RefComparer.Instance);
                items = found.Concat(added.Where(a => !set.Contains(a) && !(a is PersistentBase p && p.IsDeleted))).Where(o => !gone.Contains(o));
            }
            items = items.Where(o => CriteriaEvaluator.Fit(o, filter));
            cache = SortProperty.Sort(items, Sorting).ToList();
            if (Session != null) { cacheStamp = Session.Stamp; cacheVersion = Session.StoreVersion; }
            return cache;
        }

        public int Count => Items().Count;
        protected object GetItem(int index) => Items()[index];

        protected int AddCore(object item)
        {
            if (referenceMember != null && Session != null) referenceMember.SetValue(item, owner);
            else
            {
                removed.Remove(item);
                if (!added.Contains(item)) added.Add(item);
                cache = null;
            }
            return Items().IndexOf(item);
        }

        protected bool RemoveCore(object item)
        {
            bool had = Items().Contains(item);
            if (referenceMember != null && Session != null)
            {
                if (had) referenceMember.SetValue(item, null);
            }
            else { added.Remove(item); if (had) removed.Add(item); cache = null; }
            return had;
        }

        public IEnumerator GetEnumerator() => Items().ToList().GetEnumerator();

        #region IList
        object IList.this[int index] { get => GetItem(index); set => throw new NotSupportedException(); }
        int IList.Add(object value) => AddCore(value);
        void IList.Clear() { foreach (var o in Items().ToList()) RemoveCore(o); }
        bool IList.Contains(object value) => Items().Contains(value);
        int IList.IndexOf(object value) => Items().IndexOf(value);
        void IList.Insert(int index, object value) => AddCore(value);
        void IList.Remove(object value) => RemoveCore(value);
        void IList.RemoveAt(int index) => RemoveCore(GetItem(index));
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)Items()).CopyTo(array, index);
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
        #endregion

        #region IBindingList: change notification only
        bool IBindingList.AllowNew => false;
        bool IBindingList.AllowEdit => true;
        bool IBindingList.AllowRemove => false;
        bool IBindingList.SupportsChangeNotification => true;
        bool IBindingList.SupportsSearching => false;
        bool IBindingList.SupportsSorting => false;
        bool IBindingList.IsSorted => false;
        PropertyDescriptor IBindingList.SortProperty => null;
        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;
        object IBindingList.AddNew() => throw new NotSupportedException();
        void IBindingList.AddIndex(PropertyDescriptor property) { }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException();
        int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException();
        void IBindingList.RemoveIndex(PropertyDescriptor property) { }
        void IBindingList.RemoveSort() { }
        #endregion
    }

    public class XPCollection : XPBaseCollection
    {
        public XPCollection(Session session, Type objType) : this(session, objType, (CriteriaOperator)null) { }
        public XPCollection(Session session, Type objType, CriteriaOperator theCriteria, params SortProperty[] sortProperties) : base(session, objType, theCriteria, sortProperties) { }
        public XPCollection(Session session, XPClassInfo objectClassInfo, CriteriaOperator theCriteria, params SortProperty[] sortProperties) : base(session, objectClassInfo.ClassType, theCriteria, sortProperties) { }
        public XPCollection(Session session, object theOwner, XPMemberInfo refProperty) : base(session, theOwner, refProperty) { }

        public object this[int index] => GetItem(index);
        public int Add(object newObject) => AddCore(newObject);
        public void Remove(object theObject) => RemoveCore(theObject);
        public bool Contains(object theObject) => Items().Contains(theObject);
        public int IndexOf(object theObject) => Items().IndexOf(theObject);
    }

    public class XPCollection<T> : XPBaseCollection, IList<T> where T : class
    {
        /// <summary>
        /// With no session, the collection only holds what is added to it, unlike XPO, whose
        /// parameterless constructor uses Session.DefaultSession.
        /// </summary>
        public XPCollection() : this((Session)null) { }
        public XPCollection(Session session) : this(session, (CriteriaOperator)null) { }
        public XPCollection(Session session, CriteriaOperator theCriteria, params SortProperty[] sortProperties) : base(session, typeof(T), theCriteria, sortProperties) { }
        public XPCollection(Session session, object theOwner, XPMemberInfo refProperty) : base(session, theOwner, refProperty) { }

        public T this[int index] { get => (T)GetItem(index); set => throw new NotSupportedException(); }
        public void Add(T newObject) => AddCore(newObject);
        public void AddRange(IEnumerable<T> objects) { foreach (var o in objects.ToList()) AddCore(o); }
        public bool Remove(T theObject) => RemoveCore(theObject);
        public bool Contains(T theObject) => Items().Contains(theObject);
        public int IndexOf(T theObject) => Items().IndexOf(theObject);
        public void CopyTo(T[] array, int arrayIndex) => Items().Cast<T>().ToList().CopyTo(array, arrayIndex);
        public new IEnumerator<T> GetEnumerator() => Items().Cast<T>().ToList().GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
        void IList<T>.Insert(int index, T item) => AddCore(item);
        void IList<T>.RemoveAt(int index) => RemoveCore(GetItem(index));
        void ICollection<T>.Clear() { foreach (var o in Items().ToList()) RemoveCore(o); }
        bool ICollection<T>.IsReadOnly => false;
    }

    /// <summary>LINQ to objects over the session's visible objects of T (deferred: each enumeration queries again).</summary>
    public class XPQuery<T> : IOrderedQueryable<T>
    {
        readonly IQueryable<T> inner;
        /// <summary>
        /// Queries run as LINQ to objects over every visible object of T, unlike XPO, which
        /// translates the expression into criteria that the data store runs.
        /// </summary>
        public XPQuery(Session session) { Session = session; inner = new Live(session).AsQueryable(); }
        public Session Session { get; }
        public Type ElementType => inner.ElementType;
        public Expression Expression => inner.Expression;
        public IQueryProvider Provider => inner.Provider;
        public IEnumerator<T> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        sealed class Live : IEnumerable<T>
        {
            readonly Session session;
            public Live(Session session) { this.session = session; }
            public IEnumerator<T> GetEnumerator() => session.GetAll(typeof(T)).OfType<T>().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
    #endregion

    #region XPView
    public class ViewProperty
    {
        public ViewProperty() { }
        public ViewProperty(string name, SortDirection sorting, CriteriaOperator property, bool group, bool fetch)
        { Name = name; Sorting = sorting; Property = property; Group = group; Fetch = fetch; }
        public ViewProperty(string name, SortDirection sorting, string property, bool group, bool fetch)
            : this(name, sorting, string.IsNullOrEmpty(property) ? null : CriteriaOperator.Parse(property), group, fetch) { }
        public string Name { get; set; }
        public SortDirection Sorting { get; set; }
        /// <summary>The expression evaluated on each object (the property named Name when null).</summary>
        public CriteriaOperator Property { get; set; }
        /// <summary>
        /// Group is stored but never used: Rows gives one row per object, unlike XPO, where grouped
        /// properties merge rows and aggregates are computed per group.
        /// </summary>
        public bool Group { get; set; }
        public bool Fetch { get; set; } = true;
        internal CriteriaOperator Expression => Property ?? new OperandProperty(Name);
    }

    public class ViewPropertyCollection : System.Collections.ObjectModel.Collection<ViewProperty>
    {
        readonly XPView view;
        internal ViewPropertyCollection(XPView view) { this.view = view; }
        public void AddRange(IEnumerable<ViewProperty> properties) { foreach (var p in properties.ToList()) Add(p); }
        public ViewProperty Add(string name, string property) { var p = new ViewProperty(name, SortDirection.None, property, false, true); Add(p); return p; }
        public ViewProperty this[string name] => this.FirstOrDefault(p => p.Name == name);
        protected override void InsertItem(int index, ViewProperty item) { base.InsertItem(index, item); view.Reload(); }
        protected override void SetItem(int index, ViewProperty item) { base.SetItem(index, item); view.Reload(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); view.Reload(); }
        protected override void ClearItems() { base.ClearItems(); view.Reload(); }
    }

    /// <summary>One row of an XPView: the values of the view properties for one object.</summary>
    public class ViewRecord
    {
        readonly object[] values;
        readonly object obj;
        internal ViewRecord(XPView view, object obj, object[] values) { View = view; this.obj = obj; this.values = values; }
        public XPView View { get; }
        public object this[int index] => values[index];
        public object this[string name]
        {
            get
            {
                int i = View.Properties.IndexOf(View.Properties[name]);
                return i >= 0 ? values[i] : CriteriaEvaluator.GetPath(obj, name);
            }
        }
        public object this[CriteriaOperator property] => CriteriaEvaluator.Evaluate(obj, property);
        public object GetObject() => obj;
    }

    /// <summary>Rows computed by evaluating each view property on each fitting object (live: recomputed when the session or store changes).</summary>
    public class XPView : IList, ITypedList
    {
        CriteriaOperator criteria, filter;
        List<ViewRecord> rows; int rowsStamp = -1, rowsVersion = -1;

        public XPView(Session session, Type objType) : this(session, objType, null, null) { }
        public XPView(Session session, XPClassInfo objectClassInfo) : this(session, objectClassInfo.ClassType) { }
        public XPView(Session session, XPClassInfo objectClassInfo, string properties, CriteriaOperator criteria) : this(session, objectClassInfo.ClassType, properties, criteria) { }
        public XPView(Session session, Type objType, string properties, CriteriaOperator criteria)
        {
            Session = session;
            ObjectType = objType;
            Properties = new ViewPropertyCollection(this);
            Sorting = new SortingCollection();
            this.criteria = criteria;
            if (!string.IsNullOrEmpty(properties))
                foreach (var p in properties.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    Properties.Add(new ViewProperty(p.Trim(), SortDirection.None, new OperandProperty(p.Trim()), false, true));
        }

        public Session Session { get; }
        public Type ObjectType { get; }
        public XPClassInfo ObjectClassInfo => XpoDefault.Dictionary.GetClassInfo(ObjectType);
        public ViewPropertyCollection Properties { get; }
        public CriteriaOperator Criteria { get => criteria; set { criteria = value; Reload(); } }
        public CriteriaOperator Filter { get => filter; set { filter = value; Reload(); } }
        public SortingCollection Sorting { get; set; }

        public ViewProperty AddProperty(string name, string property = null, bool group = false, bool fetch = true, SortDirection sorting = SortDirection.None)
        { var p = new ViewProperty(name, sorting, property ?? name, group, fetch); Properties.Add(p); return p; }
        public ViewProperty AddProperty(string name, CriteriaOperator property, bool group = false, bool fetch = true, SortDirection sorting = SortDirection.None)
        { var p = new ViewProperty(name, sorting, property, group, fetch); Properties.Add(p); return p; }

        public void Reload() => rows = null;

        List<ViewRecord> Rows()
        {
            if (rows != null && rowsStamp == Session.Stamp && rowsVersion == Session.StoreVersion) return rows;
            var props = Properties.ToList();
            var sorts = Sorting.Concat(props.Where(p => p.Sorting != SortDirection.None)
                .Select(p => new SortProperty(p.Expression, p.Sorting == SortDirection.Descending ? SortingDirection.Descending : SortingDirection.Ascending)));
            var objects = Session.Select(ObjectType, criteria, sorts).Where(o => CriteriaEvaluator.Fit(o, filter));
            rows = objects.Select(o => new ViewRecord(this, o, props.Select(p => CriteriaEvaluator.Evaluate(o, p.Expression)).ToArray())).ToList();
            rowsStamp = Session.Stamp; rowsVersion = Session.StoreVersion;
            return rows;
        }

        public int Count => Rows().Count;
        public ViewRecord this[int index] => Rows()[index];
        public IEnumerator GetEnumerator() => Rows().ToList().GetEnumerator();

        #region IList (read-only) and ITypedList, for data binding
        object IList.this[int index] { get => this[index]; set => throw new NotSupportedException(); }
        int IList.Add(object value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        bool IList.Contains(object value) => Rows().Contains(value);
        int IList.IndexOf(object value) => Rows().IndexOf(value as ViewRecord);
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
        bool IList.IsReadOnly => true;
        bool IList.IsFixedSize => true;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)Rows()).CopyTo(array, index);
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
        string ITypedList.GetListName(PropertyDescriptor[] listAccessors) => ObjectType.Name;
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
            => new PropertyDescriptorCollection(Properties.Select(p => (PropertyDescriptor)new ViewPropertyDescriptor(this, p)).ToArray());

        sealed class ViewPropertyDescriptor : PropertyDescriptor
        {
            readonly XPView view; readonly ViewProperty property;
            public ViewPropertyDescriptor(XPView view, ViewProperty property) : base(property.Name, null) { this.view = view; this.property = property; }
            public override Type ComponentType => typeof(ViewRecord);
            public override bool IsReadOnly => true;
            public override Type PropertyType
            {
                get
                {
                    if (property.Expression is OperandProperty op)
                    {
                        Type t = view.ObjectType;
                        foreach (var part in op.PropertyName.Split('.'))
                        {
                            var m = XpoDefault.Dictionary.GetClassInfo(t).FindMember(part);
                            if (m == null) return typeof(object);
                            t = m.MemberType;
                        }
                        return t;
                    }
                    return view.Rows().Select(r => r[property.Name]).FirstOrDefault(v => v != null)?.GetType() ?? typeof(object);
                }
            }
            public override object GetValue(object component) => (component as ViewRecord)?[property.Name];
            public override void SetValue(object component, object value) => throw new NotSupportedException();
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;
        }
        #endregion
    }
    #endregion
}

namespace DevExpress.Xpo.Metadata
{
    /// <summary>Class metadata, process-wide (XpoDefault.Dictionary).</summary>
    public class XPDictionary
    {
        readonly Dictionary<Type, XPClassInfo> classes = new Dictionary<Type, XPClassInfo>();
        internal int Version;

        public XPClassInfo GetClassInfo(Type classType)
        {
            if (classType == null) throw new ArgumentNullException(nameof(classType));
            lock (classes)
            {
                if (!classes.TryGetValue(classType, out var ci)) classes[classType] = ci = new XPClassInfo(this, classType);
                return ci;
            }
        }
        public XPClassInfo GetClassInfo(object theObject) => theObject is Type t ? GetClassInfo(t) : theObject is XPClassInfo ci ? ci : GetClassInfo(theObject.GetType());
        public XPClassInfo QueryClassInfo(Type classType) => classType != null && typeof(PersistentBase).IsAssignableFrom(classType) ? GetClassInfo(classType) : null;
        public XPClassInfo QueryClassInfo(object theObject) => theObject == null ? null : QueryClassInfo(theObject.GetType());
        public ICollection<XPClassInfo> Classes { get { lock (classes) return classes.Values.ToList(); } }
    }

    public class XPClassInfo
    {
        List<XPMemberInfo> declared;
        readonly List<XPMemberInfo> custom = new List<XPMemberInfo>();
        List<XPMemberInfo> members; int membersVersion = -1;

        internal XPClassInfo(XPDictionary dictionary, Type classType) { Dictionary = dictionary; ClassType = classType; }

        public XPDictionary Dictionary { get; }
        public Type ClassType { get; }
        public string FullName => ClassType.FullName;
        public string ClassName => ClassType.Name;
        public string TableName => (ClassType.GetCustomAttributes(typeof(PersistentAttribute), false).FirstOrDefault() as PersistentAttribute)?.MapTo ?? ClassType.Name;
        public bool IsAbstract => ClassType.IsAbstract;
        public bool IsPersistent => typeof(PersistentBase).IsAssignableFrom(ClassType) && !ClassType.IsDefined(typeof(NonPersistentAttribute), false);
        public XPClassInfo BaseClass => ClassType.BaseType != null && typeof(PersistentBase).IsAssignableFrom(ClassType.BaseType) ? Dictionary.GetClassInfo(ClassType.BaseType) : null;
        public Attribute[] Attributes => ClassType.GetCustomAttributes(true).Cast<Attribute>().ToArray();
        public bool HasAttribute(Type attributeType) => ClassType.IsDefined(attributeType, true);
        public Attribute FindAttributeInfo(Type attributeType) => ClassType.GetCustomAttributes(attributeType, true).Cast<Attribute>().FirstOrDefault();
        public bool IsAssignableTo(XPClassInfo other) => other.ClassType.IsAssignableFrom(ClassType);

        List<XPMemberInfo> Declared()
        {
            if (declared != null) return declared;
            var own = typeof(XPClassInfo).Assembly;
            // Only public properties become members, unlike XPO, which maps public fields as well.
            return declared = ClassType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.GetIndexParameters().Length == 0 && (p.DeclaringType.Assembly != own || p.IsDefined(typeof(KeyAttribute), true)))
                .Select(p => (XPMemberInfo)new XPPropertyMemberInfo(this, p)).ToList();
        }

        /// <summary>Members declared here (properties and run-time members), without inherited ones.</summary>
        public IEnumerable<XPMemberInfo> OwnMembers { get { lock (custom) return Declared().Concat(custom).ToList(); } }

        /// <summary>All members, inherited ones included (a member redeclared in a subclass hides the base one).</summary>
        public ICollection<XPMemberInfo> Members
        {
            get
            {
                if (members != null && membersVersion == Dictionary.Version) return members;
                var own = OwnMembers.ToList();
                var names = new HashSet<string>(own.Select(m => m.Name));
                var inherited = BaseClass?.Members.Where(m => !names.Contains(m.Name)) ?? Enumerable.Empty<XPMemberInfo>();
                members = inherited.Concat(own).ToList();
                membersVersion = Dictionary.Version;
                return members;
            }
        }

        public IEnumerable<XPMemberInfo> PersistentProperties => Members.Where(m => m.IsPersistent);
        public IEnumerable<XPMemberInfo> CollectionProperties => Members.Where(m => m.IsCollection);
        public IEnumerable<XPMemberInfo> ObjectProperties => Members.Where(m => m.ReferenceType != null && !m.IsCollection);
        public XPMemberInfo KeyProperty => Members.FirstOrDefault(m => m.IsKey);

        public XPMemberInfo FindMember(string memberName)
        {
            if (memberName == null) return null;
            lock (custom)
            {
                var m = custom.FirstOrDefault(x => x.Name == memberName) ?? Declared().FirstOrDefault(x => x.Name == memberName);
                if (m != null) return m;
            }
            return BaseClass?.FindMember(memberName);
        }

        public XPMemberInfo GetMember(string memberName) => FindMember(memberName) ?? throw new InvalidOperationException("Member '" + memberName + "' not found in " + FullName);

        /// <summary>Adds a run-time member; its value lives in each object (see PersistentBase.GetMemberValue).</summary>
        public XPMemberInfo CreateMember(string propertyName, Type propertyType, params Attribute[] attributes) => CreateMember(propertyName, propertyType, false, attributes);

        public XPMemberInfo CreateMember(string propertyName, Type propertyType, bool nonPersistent, params Attribute[] attributes)
        {
            lock (custom)
            {
                var existing = custom.FirstOrDefault(m => m.Name == propertyName);
                if (existing != null) return existing;
                var member = new XPCustomMemberInfo(this, propertyName, propertyType, nonPersistent, attributes);
                custom.Add(member);
                Dictionary.Version++;
                return member;
            }
        }

        public object CreateNewObject(Session session) => Activator.CreateInstance(ClassType, session);
        public override string ToString() => FullName;
    }

    public abstract class XPMemberInfo
    {
        protected XPMemberInfo(XPClassInfo owner, string name, Type memberType) { Owner = owner; Name = name; MemberType = memberType; }

        public XPClassInfo Owner { get; }
        public string Name { get; }
        public Type MemberType { get; }
        public abstract Attribute[] Attributes { get; }
        public abstract bool IsReadOnly { get; }
        public abstract bool IsPersistent { get; }
        public virtual bool IsKey => HasAttribute(typeof(KeyAttribute));
        public bool IsCollection => typeof(XPBaseCollection).IsAssignableFrom(MemberType);
        public bool IsAssociation => HasAttribute(typeof(AssociationAttribute));
        public bool IsAssociationList => IsCollection && IsAssociation;
        public bool IsAggregated => HasAttribute(typeof(AggregatedAttribute));
        public bool IsNonPersistent => !IsPersistent;
        /// <summary>
        /// Always false here, unlike XPO, where a member marked Delayed loads its value on first
        /// access.
        /// </summary>
        public bool IsDelayed => false;
        /// <summary>
        /// Always true here, whatever the member's accessibility.
        /// </summary>
        public bool IsPublic => true;
        public string AssociationName => (FindAttributeInfo(typeof(AssociationAttribute)) as AssociationAttribute)?.Name;
        public XPClassInfo ReferenceType => !IsCollection && typeof(PersistentBase).IsAssignableFrom(MemberType) ? Owner.Dictionary.GetClassInfo(MemberType) : null;

        public XPClassInfo CollectionElementType
        {
            get
            {
                if (!IsCollection) return null;
                var t = (FindAttributeInfo(typeof(AssociationAttribute)) as AssociationAttribute)?.ElementType;
                for (var ct = MemberType; t == null && ct != null; ct = ct.BaseType)
                    if (ct.IsGenericType && ct.GetGenericTypeDefinition() == typeof(XPCollection<>)) t = ct.GetGenericArguments()[0];
                return t == null ? null : Owner.Dictionary.GetClassInfo(t);
            }
        }

        public string DisplayName => (FindAttributeInfo(typeof(System.ComponentModel.DisplayNameAttribute)) as System.ComponentModel.DisplayNameAttribute)?.DisplayName ?? Name;
        public string MappingField => (FindAttributeInfo(typeof(PersistentAttribute)) as PersistentAttribute)?.MapTo ?? Name;
        public int MappingFieldSize => (FindAttributeInfo(typeof(SizeAttribute)) as SizeAttribute)?.Size ?? SizeAttribute.DefaultStringMappingFieldSize;

        public bool HasAttribute(Type attributeType) => FindAttributeInfo(attributeType) != null;
        public Attribute FindAttributeInfo(Type attributeType) => Attributes.FirstOrDefault(attributeType.IsInstanceOfType);

        /// <summary>The other side of the association: the reference member of the element class for a collection, or the collection member of the referenced class.</summary>
        public XPMemberInfo GetAssociatedMember()
        {
            var name = AssociationName;
            if (name == null) return null;
            var other = IsCollection ? CollectionElementType : ReferenceType;
            return other?.Members.FirstOrDefault(m => m != this && m.AssociationName == name && m.IsCollection != IsCollection);
        }

        public abstract object GetValue(object theObject);
        public abstract void SetValue(object theObject, object theValue);

        internal object ConvertValue(object value)
        {
            var t = Nullable.GetUnderlyingType(MemberType) ?? MemberType;
            if (value == null) return MemberType.IsValueType && Nullable.GetUnderlyingType(MemberType) == null ? Activator.CreateInstance(MemberType) : null;
            if (t.IsInstanceOfType(value)) return value;
            if (t.IsEnum) return Enum.ToObject(t, value is string s ? Enum.Parse(t, s) : value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            return value;
        }

        public override string ToString() => Owner.ClassName + "." + Name;
    }

    /// <summary>A member declared as a .NET property.</summary>
    sealed class XPPropertyMemberInfo : XPMemberInfo
    {
        readonly PropertyInfo property;
        readonly Attribute[] attributes;
        public XPPropertyMemberInfo(XPClassInfo owner, PropertyInfo property) : base(owner, property.Name, property.PropertyType)
        {
            this.property = property;
            attributes = property.GetCustomAttributes(true).Cast<Attribute>().ToArray();
        }
        public override Attribute[] Attributes => attributes;
        public override bool IsReadOnly => property.GetSetMethod(true) == null;
        public override bool IsPersistent => IsKey || (!IsCollection && !IsReadOnly && !HasAttribute(typeof(NonPersistentAttribute)));
        public override object GetValue(object theObject) => property.GetValue(theObject, null);
        public override void SetValue(object theObject, object theValue)
        {
            var setter = property.GetSetMethod(true);
            if (setter != null) setter.Invoke(theObject, new[] { ConvertValue(theValue) });
        }
    }

    /// <summary>A member created at run time: its value lives in the object (by name).</summary>
    public sealed class XPCustomMemberInfo : XPMemberInfo
    {
        readonly bool nonPersistent;
        readonly Attribute[] attributes;
        internal XPCustomMemberInfo(XPClassInfo owner, string name, Type memberType, bool nonPersistent, Attribute[] attributes) : base(owner, name, memberType)
        {
            this.nonPersistent = nonPersistent;
            this.attributes = (attributes ?? new Attribute[0]).Where(a => a != null).ToArray();
        }
        public override Attribute[] Attributes => attributes;
        public override bool IsReadOnly => IsCollection;
        public override bool IsPersistent => !nonPersistent && !IsCollection && !HasAttribute(typeof(NonPersistentAttribute));
        public override object GetValue(object theObject)
        {
            var o = (PersistentBase)theObject;
            return IsCollection ? o.GetCollection(Name) : o.GetStoredValue(Name);
        }
        public override void SetValue(object theObject, object theValue)
        {
            if (IsCollection) return;
            var o = (PersistentBase)theObject;
            o.SetStoredValue(Name, theValue == null ? null : ConvertValue(theValue));
        }
    }
}
