// Stand-in for the ERP (Rennovel.Framework): the view-model base classes (one unit of work per view model, DataAnnotations
// validation and save, lists and detail collections, contextual actions, services), the view-model extension bases
// the ERP calls for an entity type, the counter helper, and the ERP's own view models, written from the extension's view models.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Business.Command
{
    /// <summary>A contextual action of a view: a button in the view's action bar, updated (Enabled/Visible) on demand.</summary>
    public class ActionBase
    {
        public ActionBase() { }
        public ActionBase(string text, string imageName = null) { Text = text; ImageName = imageName; }
        public string Text { get; set; }
        public string ImageName { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public event EventHandler ActionExecute;
        public event EventHandler ActionUpdate;
        /// <summary>Raised after Update so that the view's button follows Enabled/Visible.</summary>
        public event EventHandler Updated;
        public void Update() { ActionUpdate?.Invoke(this, EventArgs.Empty); Updated?.Invoke(this, EventArgs.Empty); }
        public void Execute() { Update(); if (Enabled && Visible) ActionExecute?.Invoke(this, EventArgs.Empty); }
    }
}

namespace Rennovel.Framework.Business
{
    /// <summary>Shows a message and writes it to the log (validation and error messages of the ERP).</summary>
    public interface IValidationService
    {
        void ShowAndLog(string message);
    }

    /// <summary>The services every view model reaches when its view registered none: real WinForms dialogs and the ERP's
    /// document managers. A test may put its own in their place.</summary>
    public static class FrameworkServices
    {
        public static IMessageBoxService MessageBoxService { get; set; }
        public static IValidationService ValidationService { get; set; }
        public static IDocumentManagerService DocumentManagerService { get; set; }
        public static IDocumentManagerService ModalDocumentManagerService { get; set; }
        public static IOpenFileDialogService OpenFileDialogService { get; set; }
    }

    public abstract class BaseViewModel : Rennovel.Framework.Interfaces.ITitle, INotifyPropertyChanged, ISupportParameter, ISupportParentViewModel, IDocumentContent
    {
        private object _parameter;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Messages of the last failed validation.</summary>
        public List<string> ValidationErrors { get; } = new List<string>();
        /// <summary>Set while a view model is made for an entity that is already loaded.</summary>
        public static bool IsForceEntityLoaded { get; set; }

        public virtual IMessageBoxService MessageBoxService => this.GetService<IMessageBoxService>() ?? FrameworkServices.MessageBoxService;
        public virtual IValidationService ValidationService => this.GetService<IValidationService>() ?? FrameworkServices.ValidationService;
        public virtual IDocumentManagerService DocumentManagerService => FrameworkServices.DocumentManagerService;
        public virtual IDocumentManagerService ModalDocumentManagerService => FrameworkServices.ModalDocumentManagerService;
        public virtual IOpenFileDialogService OpenFileDialogService => this.GetService<IOpenFileDialogService>() ?? FrameworkServices.OpenFileDialogService;

        /// <summary>What the opener passed (an entity, a key, data…); setting it calls OnParameterChanged.</summary>
        public object Parameter { get => _parameter; set { _parameter = value; OnParameterChanged(value); } }
        public object ParentViewModel { get; set; }
        public IDocumentOwner DocumentOwner { get; set; }
        public virtual object Title { get; set; }

        protected virtual void OnParameterChanged(object parameter) { }
        public virtual void OnClose(CancelEventArgs e) { }
        public virtual void OnDestroy() { }
        public void Close() => DocumentOwner?.Close(this);

        public void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>Contextual actions of the view (ActionBase); built once by CreateContextualActions.</summary>
        public List<object> ContextualActions
        {
            get
            {
                if (_actions == null) { _actions = new List<object>(); CreateContextualActions(); }
                return _actions;
            }
        }
        private List<object> _actions;
        protected virtual void CreateContextualActions() { }
        /// <summary>Builds the actions again (a list whose actions depend on a tab).</summary>
        public void ResetContextualActions() => _actions = null;
        public void UpdateActions() { foreach (ActionBase a in ContextualActions.OfType<ActionBase>()) a.Update(); }
        /// <summary>Asks the actions again (after a change of state); Update: the same after an edit.</summary>
        public void UpdateAllActions() => UpdateActions();
        public void Update() => UpdateActions();
        /// <summary>Set by a view while it loads (list changes then are not edits).</summary>
        public bool IsViewLoading { get; set; }
        public virtual IExceptionService ExceptionService => Models.Entities.AppGescom.ExceptionService;

        /// <summary>Rows of an entity type for a lookup or a list: Oid and its plain members, filtered by the criteria;
        /// callback gets them (templateOid: the user's column template, unused by the stand-in).</summary>
        public void GetXPView(Type type, CriteriaOperator criteria, int? templateOid, Action<XPView> callback)
        {
            XPView view = GeneralViewModelHelper.CreateXPView(GetSession(), type, criteria);
            view.Properties.AddRange(AddedViewProperties(view));
            callback?.Invoke(view);
        }
        /// <summary>Computed properties added to the rows of a lookup (a single view model asks XPViewAddProperties).</summary>
        protected virtual IEnumerable<ViewProperty> AddedViewProperties(XPView view) => Enumerable.Empty<ViewProperty>();
        /// <summary>The list's own criteria joined to the criteria the lookup adds (either may be null).</summary>
        protected CriteriaOperator ManageXpViewCriteria(CriteriaOperator criteria, CriteriaOperator lookupCriteria) => CriteriaOperator.And(criteria, lookupCriteria);

        protected virtual Session GetSession() => new PUnitOfWork();
    }

    /// <summary>Common part of SingleEntityViewModel for the ERP's views and extensions that do not know the entity type.</summary>
    public interface ISingleEntityViewModel
    {
        PXPBaseObject EntityObject { get; }
        PUnitOfWork UnitOfWork { get; }
        bool Save();
        void EnsureLoaded();
        event EventHandler EntitySaved;
    }

    /// <summary>The ERP's smart refresh: when another unit of work saves an entity that an open screen shows, the screen reads
    /// the changed declared members again and the entity's extensions get the changed names (SmartRefresh).</summary>
    public static class SmartRefresh
    {
        private static readonly List<WeakReference<ISingleEntityViewModel>> Screens = new List<WeakReference<ISingleEntityViewModel>>();

        internal static void Open(ISingleEntityViewModel screen) => Screens.Add(new WeakReference<ISingleEntityViewModel>(screen));

        internal static void Committed(PUnitOfWork uow, Dictionary<PersistentBase, List<string>> modified)
        {
            Screens.RemoveAll(w => !w.TryGetTarget(out var s) || s.UnitOfWork.IsDisposed);
            foreach (var w in Screens.ToList())
            {
                if (!w.TryGetTarget(out var screen) || screen.UnitOfWork == uow || screen.UnitOfWork.DataLayer != uow.DataLayer) continue;
                PXPBaseObject entity = screen.EntityObject;
                var names = modified.FirstOrDefault(p => p.Key.GetType() == entity.GetType() && ((PXPBaseObject)p.Key).Oid == entity.Oid).Value;
                if (names == null || entity.Oid <= 0) continue;
                screen.UnitOfWork.RefreshMembers(entity, names.Where(n => !(entity.ClassInfo.FindMember(n) is DevExpress.Xpo.Metadata.XPCustomMemberInfo)));
                var info = new API.Entities.ObjectLockingInfo();
                info.ServerSideModifiedMemberNames.AddRange(names);
                using (var server = new PUnitOfWork())
                    foreach (var extension in Getway.ExtensionHost.CreateExtensions(entity)) extension.SmartRefresh(server, info);
            }
        }
    }

    /// <summary>Edits one entity in its own unit of work: load or new, DataAnnotations validation, save, the entity's
    /// view-model extensions (SingleViewModelExtension) called on load, new, save, delete and actions.</summary>
    public abstract class SingleEntityViewModel<TEntity> : BaseViewModel, ISingleEntityViewModel where TEntity : PXPBaseObject
    {
        private readonly TEntity _entity;
        private bool _loaded, _loading;
        private readonly Dictionary<string, object> _details = new Dictionary<string, object>();

        protected SingleEntityViewModel(TEntity entity) { _entity = entity; }
        /// <summary>Dupliquer: the entity that the new one opened now copies (EntityBase.CloneTo), before the extensions' load hooks.</summary>
        internal static EntityBase DuplicateSource;
        public virtual bool CanPrint() => true;

        /// <summary>The entity; the first access runs EntityLoaded (after the derived constructor has run).</summary>
        public TEntity Entity { get { EnsureLoaded(); return _entity; } }
        public PXPBaseObject EntityObject => Entity;
        public PUnitOfWork UnitOfWork => (PUnitOfWork)_entity.Session;
        public int PrimaryKey => _entity.Oid;
        public bool IsNew() => _entity.Oid <= 0;
        public bool ShouldSave { get; set; } = true;
        /// <summary>The screen is read-only (a document locked by the ERP or an extension).</summary>
        public bool IsSystem { get; set; }
        /// <summary>Opened from a parent view model whose entity is not saved yet.</summary>
        public bool IsNestedObjectOfNewlyCreatedParent => ParentViewModel is ISingleEntityViewModel p && p.EntityObject != null && p.EntityObject.Oid <= 0;
        public event EventHandler EntitySaved;
        public event EventHandler EntityDeleted;

        /// <summary>The extension's view-model extensions of this entity type (SingleViewModelExtension&lt;TEntity&gt;).</summary>
        public List<ISingleViewModelExtension> Extensions { get; } = new List<ISingleViewModelExtension>();

        public void EnsureLoaded()
        {
            if (_loaded || _loading) return;
            _loading = true;
            try
            {
                foreach (ISingleViewModelExtension ext in ViewModelExtensions.CreateSingle(this, typeof(TEntity))) Extensions.Add(ext);
                if (IsNew()) InitializeNewEntity();
                if (IsNew() && DuplicateSource != null && _entity is EntityBase copy) DuplicateSource.CloneTo(copy);
                EntityLoaded();
                _loaded = true;
                if (_entity is Interfaces.Interfaces.Model.ISupportSmartRefresh) SmartRefresh.Open(this);
            }
            finally { _loading = false; }
        }

        protected virtual void EntityLoaded() { foreach (var e in Extensions) e.OnAfterEntityLoaded(); }
        /// <summary>Sets the defaults of a new entity; the ERP calls it once for a new entity.</summary>
        protected virtual void InitializeNewEntity() { foreach (var e in Extensions) e.InitializeNewEntity(); }

        public override object Title { get => IsNew() ? GetTitleForNewEntity() : GetTitle(); set { } }
        protected virtual string GetTitle() => typeof(TEntity).Name + " - " + _entity.Oid;
        protected virtual string GetTitleForNewEntity() => "Nouveau " + typeof(TEntity).Name;

        /// <summary>The DataAnnotations errors of the entity ([Required], [Range] …), then the extensions' checks.</summary>
        public virtual bool Validate()
        {
            ValidationErrors.Clear();
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(Entity, new ValidationContext(Entity), results, true);
            ValidationErrors.AddRange(results.Select(r => r.ErrorMessage ?? string.Join(", ", r.MemberNames) + " est obligatoire"));
            // A [Required] key of a reference (ManufacturerOid…) is missing when it is not a saved object's key (-1).
            foreach (var p in Entity.GetType().GetProperties().Where(p => p.PropertyType == typeof(int) && p.Name.EndsWith("Oid") && p.IsDefined(typeof(RequiredAttribute), true)))
                if ((int)p.GetValue(Entity) <= 0)
                    ValidationErrors.Add(p.GetCustomAttribute<RequiredAttribute>(true).ErrorMessage ?? $"Le champ {p.Name.Substring(0, p.Name.Length - 3)} est obligatoire");
            ValidationErrors.AddRange(EntityValidation.GetErrors(Entity));
            ValidationErrors.AddRange(PocoValidation.GetLineErrors(Entity));
            return ValidationErrors.Count == 0;
        }

        public bool Validate(StringBuilder errors)
        {
            bool ok = Validate();
            foreach (string e in ValidationErrors) errors.AppendLine(e);
            return ok;
        }

        /// <summary>The unit of work holds changes not saved yet.</summary>
        protected virtual bool NeedSave() => ShouldSave && (UnitOfWork.GetObjectsToSave().Count > 0 || UnitOfWork.GetObjectsToDelete().Count > 0);

        protected virtual bool SaveCore()
        {
            foreach (var e in Extensions) if (!e.SaveCore()) return false;
            UnitOfWork.CommitChanges();
            return true;
        }

        /// <summary>Validates (errors shown through the validation service), saves, then EntitySaved.</summary>
        public bool Save(bool close) => Save();

        /// <summary>When there is something to save, asks the user (text, caption) and saves; false when refused or not saved.</summary>
        public bool SaveIfNeeded(string text, string caption)
        {
            if (!IsNew() && !NeedSave()) return true;
            if (MessageBoxService?.ShowMessage(text, caption, MessageButton.YesNo, MessageIcon.Question) != MessageResult.Yes) return false;
            return Save();
        }

        public virtual bool Save()
        {
            EnsureLoaded();
            if (!Validate())
            {
                ValidationService?.ShowAndLog(string.Join(Environment.NewLine, ValidationErrors));
                return false;
            }
            bool isNew = IsNew();
            if (!SaveCore()) return false;
            foreach (var e in Extensions) e.AfterSaveCore(true);
            OnEntitySaved(PrimaryKey, Entity, isNew);
            foreach (var e in Extensions) e.OnEntitySaved();
            EntitySaved?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(Title));
            return true;
        }

        protected virtual void OnEntitySaved(int primaryKey, TEntity entity, bool isNewEntity) { }

        public virtual bool CanSave() => true;

        /// <summary>Deletes the entity (the extensions may refuse) and commits.</summary>
        public virtual bool Delete()
        {
            foreach (var e in Extensions) if (!e.DeleteCore()) return false;
            Entity.Delete();
            UnitOfWork.CommitChanges();
            EntityDeleted?.Invoke(this, EventArgs.Empty);
            return true;
        }

        protected override Session GetSession() => UnitOfWork;

        protected override void CreateContextualActions()
        {
            foreach (var e in Extensions) e.CreateContextualActions(ContextualActions);
        }

        /// <summary>The details of the entity (x => x.Piano.Oid == key) as a collection view model in this unit of work, one per property.</summary>
        public TCollection GetDetailsCollectionViewModel<TViewModel, TDetail, TCollection>(Expression<Func<TViewModel, TCollection>> property,
            Expression<Func<TDetail, int>> foreignKey, int key, PUnitOfWork unitOfWork)
            where TDetail : PXPBaseObject where TCollection : CollectionViewModel<TDetail>
            => GetDetails<TDetail, TCollection>(ExpressionName(property), foreignKey, key, unitOfWork);

        public TList GetDetailsListReadOnlyViewModel<TOwner, TDetail, TList>(Expression<Func<TOwner, IApiListReadOnlyViewModel<TDetail>>> property,
            Expression<Func<TDetail, int>> foreignKey, int key, PUnitOfWork unitOfWork)
            where TDetail : PXPBaseObject where TList : ListReadOnlyViewModel<TDetail>
            => GetDetails<TDetail, TList>(typeof(TOwner).Name + "." + ExpressionName(property), foreignKey, key, unitOfWork);

        private TList GetDetails<TDetail, TList>(string name, Expression<Func<TDetail, int>> foreignKey, int key, PUnitOfWork unitOfWork)
            where TDetail : PXPBaseObject where TList : ListReadOnlyViewModel<TDetail>
        {
            if (!_details.TryGetValue(name, out object vm))
            {
                var list = ViewModelFactory.CreateInstance<TList>();
                list.ForeignKeyExpression = foreignKey;
                list.ParentViewModel = this;
                list.SetUnitOfWork(unitOfWork);
                _details[name] = vm = list;
            }
            var result = (TList)vm;
            if (!Equals(result.FilterValue, key)) result.FilterValue = key;
            return result;
        }

        private static string ExpressionName(LambdaExpression e) => e.Body is MemberExpression m ? m.Member.Name : e.Body.ToString();

        /// <summary>Lets a derived view model or extension add properties to the XPView rows of its lookups.</summary>
        public event EventHandler<XPViewAddPropertiesEventArgs> XPViewAddProperties;
        protected override void OnParameterChanged(object parameter)
        {
            base.OnParameterChanged(parameter);
            foreach (var e in Extensions) e.OnParameterChanged(parameter);
        }
        internal void RaiseXPViewAddProperties(XPView view) => XPViewAddProperties?.Invoke(this, new XPViewAddPropertiesEventArgs(view));
        protected override IEnumerable<ViewProperty> AddedViewProperties(XPView view)
        {
            var args = new XPViewAddPropertiesEventArgs(view);
            XPViewAddProperties?.Invoke(this, args);
            return args.Properties;
        }
        /// <summary>Validates the entity; true when it has errors (logged).</summary>
        public bool ValidateEntity() { EnsureLoaded(); return !Validate(); }
    }

    public class XPViewAddPropertiesEventArgs : EventArgs
    {
        public XPViewAddPropertiesEventArgs(XPView view) { View = view; }
        public XPView View { get; }
        public List<ViewProperty> Properties { get; } = new List<ViewProperty>();
    }

    /// <summary>A read-only list of entities: entities (filtered by ForeignKeyExpression == FilterValue when set), the focused one,
    /// the selection, New/Edit/Delete/Refresh through the document manager, contextual actions, list extensions.</summary>
    public abstract partial class ListReadOnlyViewModel<TEntity> : BaseViewModel, IApiListReadOnlyViewModel<TEntity> where TEntity : PXPBaseObject
    {
        private readonly Action<TEntity> _newEntityInitializer;
        private readonly Func<bool> _canCreateNewEntity;
        private PUnitOfWork _unitOfWork;
        private object _filterValue;
        private Expression<Func<TEntity, int>> _foreignKeyExpression;
        private IList<TEntity> _entities;
        private bool _ownsUnitOfWork;
        private TEntity _focused;
        private IEnumerable<TEntity> _selection = Enumerable.Empty<TEntity>();

        protected ListReadOnlyViewModel(Action<TEntity> newEntityInitializer = null, Func<bool> canCreateNewEntity = null,
            Expression<Func<TEntity, int>> foreignKeyExpression = null, int? foreignKey = null, PUnitOfWork pUnitOfWork = null)
        {
            _newEntityInitializer = newEntityInitializer;
            _canCreateNewEntity = canCreateNewEntity;
            _foreignKeyExpression = foreignKeyExpression;
            if (foreignKey.HasValue) _filterValue = foreignKey.Value;
            _unitOfWork = pUnitOfWork;
            Extensions.AddRange(ViewModelExtensions.CreateList(this, typeof(TEntity)));
        }

        public List<IListReadOnlyViewModelExtension> Extensions { get; } = new List<IListReadOnlyViewModelExtension>();
        public PUnitOfWork UnitOfWork { get { if (_unitOfWork == null) { _unitOfWork = new PUnitOfWork(); _ownsUnitOfWork = true; } return _unitOfWork; } }
        internal void SetUnitOfWork(PUnitOfWork uow) { _unitOfWork = uow; _ownsUnitOfWork = false; _entities = null; }
        protected override Session GetSession() => UnitOfWork;
        /// <summary>Filters on the key (x => x.Piano.Oid) instead of the object; kept for the callers.</summary>
        public bool IsByOid { get; set; } = true;

        public Expression<Func<TEntity, int>> ForeignKeyExpression { get => _foreignKeyExpression; set { _foreignKeyExpression = value; _entities = null; } }
        /// <summary>Only the entities whose ForeignKeyExpression equals it (null: all).</summary>
        public object FilterValue { get => _filterValue; set { _filterValue = value; RefreshData(); } }

        public event EventHandler EntitiesLoaded;

        public IList<TEntity> Entities
        {
            get
            {
                if (_entities == null) LoadEntities();
                return _entities;
            }
        }

        private void LoadEntities()
        {
            IEnumerable<TEntity> all = new XPCollection<TEntity>(UnitOfWork).Where(e => !e.IsDeleted);
            if (_foreignKeyExpression != null && _filterValue != null)
            {
                Func<TEntity, int> key = _foreignKeyExpression.Compile();
                int value = Convert.ToInt32(_filterValue, CultureInfo.InvariantCulture);
                all = all.Where(e => { try { return key(e) == value; } catch (NullReferenceException) { return false; } });
            }
            _entities = new EntityList<TEntity>(all.ToList(), RefreshData);
            EntitiesLoaded?.Invoke(this, EventArgs.Empty);
        }

        public TEntity FocusedEntity
        {
            get => _focused;
            set { _focused = value; RaisePropertyChanged(nameof(FocusedEntity)); UpdateOwnerActions(); }
        }
        /// <summary>Same as FocusedEntity (the collection views name it so).</summary>
        public TEntity SelectedEntity { get => FocusedEntity; set => FocusedEntity = value; }
        public IEnumerable<TEntity> Selection
        {
            get => _selection;
            set { _selection = value ?? Enumerable.Empty<TEntity>(); RaisePropertyChanged(nameof(Selection)); UpdateOwnerActions(); }
        }
        /// <summary>The focus and selection enable the Edit/Delete buttons, and a detail list's owner's actions (a partner's "Ajouter un accord").</summary>
        private void UpdateOwnerActions()
        {
            UpdateActions();
            this.RaiseCanExecuteChanged(x => x.Edit());
            this.RaiseCanExecuteChanged(x => x.Delete());
            (ParentViewModel as BaseViewModel)?.UpdateActions();
        }

        /// <summary>Reads the entities again (changes saved by other views become visible).</summary>
        public virtual void RefreshData()
        {
            if (_ownsUnitOfWork) _unitOfWork = null; // a list of its own reads the store again
            // a detail list over its screen's unit of work: the screen entity's collections of these entities too (a tuner's tunes grid)
            else if (ParentViewModel is ISingleEntityViewModel owner && owner.EntityObject.Session == _unitOfWork)
                foreach (var m in owner.EntityObject.ClassInfo.CollectionProperties.Where(m => m.CollectionElementType?.ClassType == typeof(TEntity)))
                    (m.GetValue(owner.EntityObject) as XPBaseCollection)?.Reload();
            _entities = null;
            LoadEntities();
            TEntity focused = _focused; // the row a grid focused while it showed them, else the one focused before
            _focused = focused == null ? null : _entities.FirstOrDefault(e => e.Oid == focused.Oid);
            _selection = _focused == null ? Enumerable.Empty<TEntity>() : new[] { _focused };
            RaisePropertyChanged(nameof(Entities));
            UpdateActions();
        }
        public void Refresh() => RefreshData();

        public virtual bool CanNew() => _canCreateNewEntity?.Invoke() ?? true;
        /// <summary>Opens the edit view of a new entity (the parameter is the parent entity when the list is a detail).</summary>
        public virtual void New()
        {
            IDocument doc = DocumentManagerService.ShowNewEntityDocument<TEntity>(this, Parameter, null);
            if (doc?.Content is SingleEntityViewModel<TEntity> vm)
            {
                if (_newEntityInitializer != null) _newEntityInitializer(vm.Entity);
                vm.EntitySaved += (s, e) => RefreshData();
            }
        }
        public virtual bool CanEdit() => FocusedEntity != null;
        public virtual void Edit()
        {
            if (FocusedEntity == null) return;
            IDocument doc = DocumentManagerService.ShowExistingEntityDocument<TEntity, int>(this, FocusedEntity.Oid);
            if (doc?.Content is ISingleEntityViewModel vm) vm.EntitySaved += (s, e) => RefreshData();
        }
        public void Edit(TEntity entity) { FocusedEntity = entity; Edit(); }
        public virtual bool CanDelete() => FocusedEntity != null;
        public void Delete() { if (FocusedEntity != null) DeleteCore(); }
        public void Delete(TEntity entity) { FocusedEntity = entity; Selection = new[] { entity }; Delete(); }

        /// <summary>Deletes the focused entity (the extensions may refuse), commits, refreshes.</summary>
        public virtual void DeleteCore()
        {
            TEntity entity = FocusedEntity;
            if (entity == null) return;
            foreach (var e in Extensions) if (!e.DeleteCore(entity)) return;
            entity.Delete();
            UnitOfWork.CommitChanges();
            FocusedEntity = null;
            RefreshData();
        }

        public virtual bool CanDuplicate() => FocusedEntity is EntityBase;
        /// <summary>A copy of the focused entity (filled as EntityBase.Clone does, then loaded as any entity) opened in its edit view as a new entity.</summary>
        public virtual void Duplicate()
        {
            if (!(FocusedEntity is EntityBase source)) return;
            SingleEntityViewModel<TEntity>.DuplicateSource = source;
            try { DocumentManagerService.ShowNewEntityDocument<TEntity>(this, null, null); }
            finally { SingleEntityViewModel<TEntity>.DuplicateSource = null; }
        }
        public virtual bool CanPrint() => true;

        protected override void CreateContextualActions()
        {
            foreach (var e in Extensions) e.CreateContextualActions(ContextualActions);
        }
    }

    /// <summary>A detail list inside an edit view (the tunes of a piano): same as the read-only list, in the owner's unit of work.</summary>
    public abstract class CollectionViewModel<TEntity> : ListReadOnlyViewModel<TEntity> where TEntity : PXPBaseObject
    {
        protected CollectionViewModel(Action<TEntity> newEntityInitializer = null, Func<bool> canCreateNewEntity = null,
            Expression<Func<TEntity, int>> foreignKeyExpression = null, int? foreignKey = null, PUnitOfWork pUnitOfWork = null)
            : base(newEntityInitializer, canCreateNewEntity, foreignKeyExpression, foreignKey, pUnitOfWork) { }
    }

    /// <summary>Creates view models as the ERP does: the static Create(entity) of the class, else a constructor.</summary>
    public static class ViewModelFactory
    {
        public static T CreateInstance<T>() => (T)CreateInstance(typeof(T));

        public static object CreateInstance(Type type)
        {
            MethodInfo create = type.GetMethod("Create", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            if (create != null && type.IsAssignableFrom(create.ReturnType)) return create.Invoke(null, null);
            return Activator.CreateInstance(type, true);
        }

        /// <summary>The edit view model of the entity: TViewModel.Create(entity) or a constructor taking the entity.</summary>
        public static object CreateSingle(Type viewModelType, PXPBaseObject entity)
        {
            MethodInfo create = viewModelType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Create" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(entity));
            if (create != null) return create.Invoke(null, new object[] { entity });
            ConstructorInfo ctor = viewModelType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .First(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(entity));
            return ctor.Invoke(new object[] { entity });
        }

        /// <summary>Opens the entity (key ≤ 0 or null: a new one) in a new unit of work and makes its view model; the
        /// parameter and parent are set as the document manager does. Tests drive view models through this.</summary>
        public static TViewModel CreateSingle<TViewModel>(Type entityType, int? key, object parameter = null, object parent = null) where TViewModel : class
            => (TViewModel)CreateSingle(typeof(TViewModel), entityType, key, parameter, parent);

        public static object CreateSingle(Type viewModelType, Type entityType, int? key, object parameter, object parent)
        {
            var uow = new PUnitOfWork();
            PXPBaseObject entity = key.HasValue && key.Value > 0
                ? (PXPBaseObject)uow.GetObjectByKey(entityType, key.Value)
                : (PXPBaseObject)Activator.CreateInstance(entityType, uow);
            object vm = CreateSingle(viewModelType, entity);
            if (vm is BaseViewModel b)
            {
                b.ParentViewModel = parent;
                (vm as ISingleEntityViewModel)?.EntityObject.ToString();
                if (parameter != null) b.Parameter = parameter;
            }
            return vm;
        }
    }
}

namespace Rennovel.Framework.Business.Controllers.Helper
{
    using Rennovel.Framework.Business.Parameters;

    /// <summary>Helpers the view models share: counters, new/edit documents of an entity type, XPViews.</summary>
    public static class GeneralViewModelHelper
    {
        /// <summary>The counter's current code (a company parameter of the extension, e.g. CounterPiano = "PIA000001");
        /// stores the next one (PIA000002) in the same unit of work, committed with the entity.</summary>
        public static string GetCodeAndUpdate(string counterName, Session session)
        {
            var parameters = Rennovel.Framework.Models.Entities.AppGescom.ExtensionParameters;
            object target = parameters?.CompanyParameterExtension ?? throw new InvalidOperationException("Pas de paramètres d'extension");
            PropertyInfo property = target.GetType().GetProperty(counterName)
                ?? target.GetType().GetProperty(counterName.Substring(counterName.IndexOf('_') + 1))
                ?? throw new ArgumentException("Compteur inconnu : " + counterName);
            string code = (string)property.GetValue(target);
            property.SetValue(target, NextCode(code));
            ExtensionParameterStore.Save(parameters, session);
            return code;
        }

        /// <summary>PIA000001 → PIA000002: the trailing number plus one, same width.</summary>
        public static string NextCode(string code)
        {
            if (string.IsNullOrEmpty(code)) return code;
            int i = code.Length;
            while (i > 0 && char.IsDigit(code[i - 1])) i--;
            string digits = code.Substring(i);
            long n = digits.Length == 0 ? 0 : long.Parse(digits, CultureInfo.InvariantCulture);
            return code.Substring(0, i) + (n + 1).ToString(CultureInfo.InvariantCulture).PadLeft(digits.Length, '0');
        }

        /// <summary>Opens the edit view of a new T (parameter: a parent entity, a partner type, data…); the document's Content is its view model.</summary>
        public static IDocument AddNewXpoObject<T>(IDocumentManagerService service, object parentViewModel, object parameter = null, string documentType = null)
            where T : PXPBaseObject
            => service.ShowNewEntityDocument<T>(parentViewModel, parameter, documentType);

        /// <summary>Opens the edit view of the T of that key (nothing when the key is not a saved entity).</summary>
        public static IDocument EditXpoObject<T>(int oid, IDocumentManagerService service, object parentViewModel) where T : PXPBaseObject
            => oid > 0 ? service.ShowExistingEntityDocument<T, int>(parentViewModel, oid) : null;

        /// <summary>No other saved entity of that type has this value.</summary>
        public static bool IsStringPropertyUnique(PXPBaseObject entity, string property, string value)
        {
            using (var uow = new PUnitOfWork())
                return !new XPCollection(uow, entity.GetType(), new BinaryOperator(property, value)).Cast<PXPBaseObject>().Any(o => o.Oid != entity.Oid);
        }

        /// <summary>Rows of the type: Oid, the plain members (strings, numbers, dates, enums, bools) and the run-time ones.</summary>
        public static XPView CreateXPView(Session session, Type type, CriteriaOperator criteria)
        {
            var view = new XPView(session, type) { Criteria = criteria };
            view.AddProperty("Oid");
            foreach (var m in session.Dictionary.GetClassInfo(type).Members)
            {
                Type t = Nullable.GetUnderlyingType(m.MemberType) ?? m.MemberType;
                if (m.Name == "Oid" || !(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime))) continue;
                if (view.Properties[m.Name] == null) view.AddProperty(m.Name);
            }
            return view;
        }
    }
}

namespace Rennovel.Framework.API.Extensions.ViewModels.Interfaces
{
    /// <summary>What a list view model offers to extensions (a partner's pianos).</summary>
    public interface IApiListReadOnlyViewModel<TEntity>
    {
        TEntity FocusedEntity { get; set; }
        IEnumerable<TEntity> Selection { get; set; }
        IList<TEntity> Entities { get; }
        object FilterValue { get; set; }
        void RefreshData();
        // The list as a grid with a bar shows it (ViewExtensions.cs).
        int SelectedTemplateOid { get; set; }
        DevExpress.Xpo.ViewRecord FocusedRecord { get; set; }
        IEnumerable<DevExpress.Xpo.ViewRecord> SelectedRecords { get; set; }
        event EventHandler EntitiesLoaded;
        void Edit();
        void Delete();
    }
}

namespace Rennovel.Framework.API.Extensions.ViewModels
{
    using Rennovel.Framework.API.Entities;
    using Rennovel.Framework.Business;

    /// <summary>What the ERP calls on an edit view model's extensions.</summary>
    public interface ISingleViewModelExtension
    {
        void OnAfterEntityLoaded();
        void InitializeNewEntity();
        void OnParameterChanged(object parameter);
        bool SaveCore();
        void AfterSaveCore(bool saveOk);
        void OnEntitySaved();
        bool DeleteCore();
        void CreateContextualActions(List<object> actions);
    }

    /// <summary>What the ERP calls on a list view model's extensions.</summary>
    public interface IListReadOnlyViewModelExtension
    {
        bool DeleteCore(object entity);
        void CreateContextualActions(List<object> actions);
    }

    /// <summary>Base of the extension's additions to an ERP edit view model (one per view model, made by the ERP):
    /// ViewModel is the edit view model, EntityExtension the entity's extension object (its Entity is the edited entity).</summary>
    public abstract partial class SingleViewModelExtension<TEntity> : ISingleViewModelExtension where TEntity : PXPBaseObject
    {
        public SingleEntityViewModel<TEntity> ViewModel { get; internal set; }
        public IEntityExtension EntityExtension { get; internal set; }
        /// <summary>The edited entity (an extension class that is also the entity's extension, IPartnerExtension…, gets it here).</summary>
        public PXPBaseObject Entity { get; set; }
        public virtual void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget) { }
        public virtual void SetupNewProperties() { }
        public PUnitOfWork UnitOfWork => ViewModel?.UnitOfWork;
        public virtual void OnAfterEntityLoaded() { }
        public virtual void InitializeNewEntity() { }
        public virtual void OnParameterChanged(object parameter) { }
        public virtual bool SaveCore() => true;
        public virtual void AfterSaveCore(bool saveOk) { }
        public virtual void OnEntitySaved() { }
        public virtual bool DeleteCore() => true;
        public virtual void CreateContextualActions(List<object> actions) { }
        /// <summary>Computed properties (criteria) that the ERP adds to the rows of the screen's lookups.</summary>
        public List<ViewProperty> ViewProperties { get; } = new List<ViewProperty>();
        public virtual void PopulateAdditionalProperties() { }
    }

    /// <summary>Base of the extension's additions to an ERP list view model.</summary>
    public abstract partial class ListReadOnlyViewModelExtension<TEntity> : IListReadOnlyViewModelExtension where TEntity : PXPBaseObject
    {
        public ListReadOnlyViewModel<TEntity> ViewModel { get; internal set; }
        bool IListReadOnlyViewModelExtension.DeleteCore(object entity) => DeleteCore((TEntity)entity);
        public virtual bool DeleteCore(TEntity focusedEntity) => true;
        public virtual void CreateContextualActions(List<object> actions) { }
    }

    /// <summary>Finds and makes the extension's view-model extensions of an entity type.</summary>
    public static class ViewModelExtensions
    {
        private static IEnumerable<Type> Find(Type openBase, Type entityType)
            => AppGescom.Extension == null ? Enumerable.Empty<Type>() : AppGescom.Extension.GetTypes().Where(t => !t.IsAbstract && BaseArgument(t, openBase) == entityType);

        private static Type BaseArgument(Type t, Type openBase)
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == openBase) return b.GetGenericArguments()[0];
            return null;
        }

        private static object Make(Type t)
        {
            MethodInfo create = t.GetMethod("Create", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            return create != null ? create.Invoke(null, null) : Activator.CreateInstance(t, true);
        }

        public static IEnumerable<ISingleViewModelExtension> CreateSingle(object viewModel, Type entityType)
        {
            var vm = (ISingleEntityViewModel)viewModel;
            foreach (Type t in Find(typeof(SingleViewModelExtension<>), entityType))
            {
                object ext = Make(t);
                t.GetProperty("ViewModel").SetValue(ext, viewModel);
                // The entity's extension object (ItemExtension…: its Entity is the edited entity), else a holder.
                IEntityExtension holder = Getway.ExtensionHost.CreateExtensions(vm.EntityObject).FirstOrDefault() ?? (IEntityExtension)new EntityHolder();
                holder.Entity = vm.EntityObject;
                t.GetProperty("EntityExtension").SetValue(ext, holder);
                yield return (ISingleViewModelExtension)ext;
            }
        }

        public static IEnumerable<IListReadOnlyViewModelExtension> CreateList(object viewModel, Type entityType)
        {
            foreach (Type t in Find(typeof(ListReadOnlyViewModelExtension<>), entityType))
            {
                object ext = Make(t);
                t.GetProperty("ViewModel").SetValue(ext, viewModel);
                yield return (IListReadOnlyViewModelExtension)ext;
            }
        }

        private class EntityHolder : IEntityExtension
        {
            public PXPBaseObject Entity { get; set; }
            public void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget) { }
            public void SetupNewProperties() { }
        }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    public class ItemFamilyViewModel : SingleEntityViewModel<ItemFamily>
    {
        protected ItemFamilyViewModel(ItemFamily entity) : base(entity) { }
        public static ItemFamilyViewModel Create(ItemFamily entity) => new ItemFamilyViewModel(entity);
    }

    /// <summary>The ERP's edit view model of an entity that has no view model of its own (manufacturers, banks, documents…).</summary>
    public class EntityViewModel<TEntity> : SingleEntityViewModel<TEntity> where TEntity : PXPBaseObject
    {
        protected EntityViewModel(TEntity entity) : base(entity) { }
        public static EntityViewModel<TEntity> Create(TEntity entity) => new EntityViewModel<TEntity>(entity);
        protected override string GetTitle() => ErpTitles.Of(typeof(TEntity)) + " - " + (Helper.EntityText.Of(Entity));
        protected override string GetTitleForNewEntity() => "Nouveau : " + ErpTitles.Of(typeof(TEntity));
    }

    public class ItemViewModel : EntityViewModel<Item>
    {
        protected ItemViewModel(Item entity) : base(entity) { }
        public static new ItemViewModel Create(Item entity) => new ItemViewModel(entity);
    }

    public class PartnerViewModel : EntityViewModel<Partner>
    {
        protected PartnerViewModel(Partner entity) : base(entity) { }
        public static new PartnerViewModel Create(Partner entity) => new PartnerViewModel(entity);
    }


    /// <summary>The ERP's list view model of an entity type.</summary>
    public class EntityListViewModel<TEntity> : ListReadOnlyViewModel<TEntity> where TEntity : PXPBaseObject
    {
        protected EntityListViewModel() { }
        public static EntityListViewModel<TEntity> Create() => new EntityListViewModel<TEntity>();
    }

    /// <summary>The French names of the ERP's screens by entity type.</summary>
    public static class ErpTitles
    {
        public static readonly Dictionary<Type, string> Names = new Dictionary<Type, string>
        {
            { typeof(Partner), "Partenaire" }, { typeof(Item), "Article" }, { typeof(Manufacturer), "Fabricant" }, { typeof(Bank), "Banque" },
            { typeof(ItemFamily), "Famille d'articles" }, { typeof(Contract), "Contrat" }, { typeof(SalesDocument), "Document de vente" },
            { typeof(PurchaseDocument), "Document d'achat" }, { typeof(StockDocument), "Document de stock" },
        };
        public static string Of(Type t) => Names.TryGetValue(t, out string n) ? n : t.Name;
    }
}

namespace Rennovel.Framework.Business.Controllers.Helper
{
    public static class EntityText
    {
        /// <summary>Code, else Name, else the key.</summary>
        public static string Of(PXPBaseObject e)
            => (e.ClassInfo.FindMember("Code")?.GetValue(e) ?? e.ClassInfo.FindMember("Name")?.GetValue(e) ?? e.Oid)?.ToString();
    }
}

namespace Rennovel.Framework.Business.Controllers.Singles
{
    public class ManufacturerViewModel : EntityViewModel<Manufacturer>
    {
        protected ManufacturerViewModel(Manufacturer entity) : base(entity) { }
        public static new ManufacturerViewModel Create(Manufacturer entity) => new ManufacturerViewModel(entity);
    }
}
