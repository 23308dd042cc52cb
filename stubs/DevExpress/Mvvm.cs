// Stand-in for the MVVM part of DevExpress (DevExpress.Mvvm, .Mvvm.POCO, .Mvvm.DataAnnotations,
// .Mvvm.UI and the WinForms MVVMContext of DevExpress.Utils.MVVM), written from what the callers use.
// ViewModelSource returns what its lambda builds; services are interfaces the ERP stand-in implements;
// Messenger delivers to registered handlers; MVVMContext binds for real (properties, commands, events).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// Imitates the DevExpress MVVM types that a WinForms program calls: service interfaces, a
    /// ServiceContainer looked up by type or key, a Messenger, the POCO helpers, and an MVVMContext
    /// that binds controls to a view model by reflection. Bindings are built from lambdas.
    /// PropertyBinding hooks each object along a member path through INotifyPropertyChanged and
    /// through BindingHub listeners, and re-hooks when an inner link changes. CommandBinding
    /// enables a control from a Can method and runs the command method between the context's
    /// triggers. BindingHub keeps weak tables from view models to listeners, to command bindings
    /// and to their context, so RaisePropertyChanged, RaiseCanExecuteChanged and GetService reach
    /// the bindings even for plain objects.
    /// </summary>
    public enum MessageButton { OK, OKCancel, YesNoCancel, YesNo }
    public enum MessageResult { None, OK, Cancel, Yes, No }
    public enum MessageIcon { None, Error, Question, Warning, Information }

    public interface IMessageBoxService
    {
        MessageResult ShowMessage(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult = MessageResult.None);
    }

    public static class MessageBoxServiceExtensions
    {
        public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon)
            => service.ShowMessage(messageBoxText, caption, button, icon, MessageResult.None);
        public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button)
            => service.ShowMessage(messageBoxText, caption, button, MessageIcon.None, MessageResult.None);
        public static void ShowMessage(this IMessageBoxService service, string messageBoxText)
            => service.ShowMessage(messageBoxText, string.Empty, MessageButton.OK, MessageIcon.None, MessageResult.None);
    }

    public interface IDocument
    {
        object Id { get; set; }
        object Title { get; set; }
        object Content { get; }
        bool DestroyOnClose { get; set; }
        void Show();
        void Hide();
        void Close(bool force = true);
    }

    public interface IDocumentManagerService
    {
        IDocument CreateDocument(string documentType, object viewModel, object parameter, object parentViewModel);
        IDocument ActiveDocument { get; set; }
        IEnumerable<IDocument> Documents { get; }
    }

    public static class DocumentManagerServiceExtensions
    {
        public static IDocument CreateDocument(this IDocumentManagerService service, string documentType, object parameter, object parentViewModel)
            => service.CreateDocument(documentType, null, parameter, parentViewModel);
        public static IDocument CreateDocument(this IDocumentManagerService service, string documentType, object viewModel)
            => service.CreateDocument(documentType, viewModel, null, null);
    }

    public interface IDocumentOwner { void Close(IDocumentContent documentContent, bool force = true); }

    public interface IDocumentContent
    {
        IDocumentOwner DocumentOwner { get; set; }
        object Title { get; }
        void OnClose(CancelEventArgs e);
        void OnDestroy();
    }

    public interface ISupportParameter { object Parameter { get; set; } }
    public interface ISupportParentViewModel { object ParentViewModel { get; set; } }

    public interface IFileInfo
    {
        string Name { get; }
        string DirectoryName { get; }
        long Length { get; }
        bool Exists { get; }
        Stream OpenRead();
    }

    public interface IOpenFileDialogService
    {
        string Filter { get; set; }
        string Title { get; set; }
        bool Multiselect { get; set; }
        IFileInfo File { get; }
        IEnumerable<IFileInfo> Files { get; }
        bool ShowDialog(Action<CancelEventArgs> fileOK = null, string directoryName = null);
    }

    public interface IServiceContainer
    {
        void RegisterService(object service, bool yieldToParent = false);
        void RegisterService(string key, object service, bool yieldToParent = false);
        void UnregisterService(object service);
        T GetService<T>() where T : class;
        T GetService<T>(string key) where T : class;
        void Clear();
    }

    public interface ISupportServices { IServiceContainer ServiceContainer { get; } }

    /// <summary>Services by type (the last registered that fits) and by key; falls back to <see cref="Default"/>.</summary>
    public class ServiceContainer : IServiceContainer
    {
        public static IServiceContainer Default { get; set; } = new ServiceContainer(null);
        readonly object owner;
        readonly List<KeyValuePair<string, object>> services = new List<KeyValuePair<string, object>>();
        public ServiceContainer(object owner) { this.owner = owner; }
        public void RegisterService(object service, bool yieldToParent = false) => RegisterService(null, service, yieldToParent);
        public void RegisterService(string key, object service, bool yieldToParent = false)
        {
            if (service == null) return;
            services.RemoveAll(p => p.Key == key && ReferenceEquals(p.Value, service));
            services.Add(new KeyValuePair<string, object>(key, service));
        }
        public void UnregisterService(object service) => services.RemoveAll(p => ReferenceEquals(p.Value, service));
        public T GetService<T>() where T : class
        {
            for (int i = services.Count - 1; i >= 0; i--) if (services[i].Value is T t) return t;
            return ReferenceEquals(this, Default) ? null : Default.GetService<T>();
        }
        public T GetService<T>(string key) where T : class
        {
            for (int i = services.Count - 1; i >= 0; i--) if (services[i].Key == key && services[i].Value is T t) return t;
            return ReferenceEquals(this, Default) ? null : Default.GetService<T>(key);
        }
        public void Clear() => services.Clear();
    }

    public interface IMessenger
    {
        void Register<TMessage>(object recipient, Action<TMessage> action);
        void Register<TMessage>(object recipient, object token, Action<TMessage> action);
        void Send<TMessage>(TMessage message);
        void Send<TMessage>(TMessage message, object token);
        void Unregister(object recipient);
        void Unregister<TMessage>(object recipient);
    }

    /// <summary>Delivers a message to the handlers registered for its type (or a base type of it) and token.</summary>
    public class Messenger : IMessenger
    {
        public static IMessenger Default { get; set; } = new Messenger();
        class Entry { public object Recipient; public object Token; public Type Type; public Delegate Action; }
        readonly List<Entry> entries = new List<Entry>();
        public void Register<TMessage>(object recipient, Action<TMessage> action) => Register(recipient, null, action);
        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (entries) entries.Add(new Entry { Recipient = recipient, Token = token, Type = typeof(TMessage), Action = action });
        }
        public void Send<TMessage>(TMessage message) => Send(message, null);
        public void Send<TMessage>(TMessage message, object token)
        {
            Type t = message?.GetType() ?? typeof(TMessage);
            Entry[] targets;
            lock (entries) targets = entries.Where(e => e.Type.IsAssignableFrom(t) && Equals(e.Token, token)).ToArray();
            foreach (var e in targets) e.Action.DynamicInvoke(message);
        }
        public void Unregister(object recipient) { lock (entries) entries.RemoveAll(e => ReferenceEquals(e.Recipient, recipient)); }
        public void Unregister<TMessage>(object recipient) { lock (entries) entries.RemoveAll(e => ReferenceEquals(e.Recipient, recipient) && e.Type == typeof(TMessage)); }
    }

    public class DelegateCommand : System.Windows.Input.ICommand
    {
        readonly Action execute; readonly Func<bool> canExecute;
        public DelegateCommand(Action execute, Func<bool> canExecute = null) { this.execute = execute; this.canExecute = canExecute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute == null || canExecute();
        public void Execute(object parameter) { if (CanExecute(parameter)) execute(); }
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute() { }
        public CommandAttribute(bool isCommand) { IsCommand = isCommand; }
        public bool IsCommand { get; } = true;
        public string CanExecuteMethodName { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class BindablePropertyAttribute : Attribute
    {
        public BindablePropertyAttribute() { }
        public BindablePropertyAttribute(bool isBindable) { IsBindable = isBindable; }
        public bool IsBindable { get; } = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class POCOViewModelAttribute : Attribute
    {
    }
}

namespace DevExpress.Mvvm.UI
{
    /// <summary>Present because callers import the namespace; nothing of it is used.</summary>
    public static class ViewLocatorNames { }
}

namespace DevExpress.Mvvm.POCO
{
    /// <summary>Lets a view model raise PropertyChanged from outside (the ERP's base view model may implement it).</summary>
    public interface IPOCOViewModel { void RaisePropertyChanged(string propertyName); }

    public static class ViewModelSource
    {
        /// <summary>
        /// Compiles and runs the lambda and returns its plain result. DevExpress instead builds a
        /// runtime subclass that raises PropertyChanged for virtual properties and adds commands.
        /// Here, a property raises nothing unless its class raises it, a caller uses
        /// RaisePropertyChanged, or a binding writes it through SetSource.
        /// </summary>
        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class => constructorExpression.Compile()();
        /// <summary>
        /// Like the lambda overload, this gives a plain instance rather than a generated POCO
        /// subclass.
        /// </summary>
        public static T Create<T>() where T : class, new() => new T();
        public static object Create(Type type) => Activator.CreateInstance(type);
    }

    public static class POCOViewModelExtensions
    {
        public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> propertyExpression)
            => RaisePropertyChanged((object)viewModel, Utils.MVVM.ExpressionHelper.GetMemberName(propertyExpression.Body));

        public static void RaisePropertiesChanged<T>(this T viewModel) => RaisePropertyChanged((object)viewModel, string.Empty);

        /// <summary>Raises the view model's PropertyChanged: through IPOCOViewModel, else its event's backing field,
        /// and always tells the MVVMContext bindings that listen to it.</summary>
        internal static void RaisePropertyChanged(object viewModel, string name)
        {
            if (viewModel == null) return;
            bool raised = false;
            if (viewModel is IPOCOViewModel poco) { poco.RaisePropertyChanged(name); raised = true; }
            else if (viewModel is INotifyPropertyChanged)
            {
                for (Type t = viewModel.GetType(); t != null && !raised; t = t.BaseType)
                {
                    var f = t.GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (f != null && typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        (f.GetValue(viewModel) as PropertyChangedEventHandler)?.Invoke(viewModel, new PropertyChangedEventArgs(name));
                        raised = true;
                    }
                }
            }
            Utils.MVVM.BindingHub.Notify(viewModel, name, raised);
        }

        public static void RaiseCanExecuteChanged<T>(this T viewModel, Expression<Action<T>> commandMethodExpression)
        {
            if (commandMethodExpression.Body is MethodCallExpression call)
                Utils.MVVM.BindingHub.RaiseCanExecuteChanged(viewModel, call.Method.Name);
        }

        public static TService GetService<TService>(this object viewModel) where TService : class
        {
            if (viewModel is ISupportServices s && s.ServiceContainer != null) return s.ServiceContainer.GetService<TService>();
            return Utils.MVVM.BindingHub.GetService<TService>(viewModel) ?? ServiceContainer.Default.GetService<TService>();
        }

        public static TService GetService<TService>(this object viewModel, string key) where TService : class
        {
            if (viewModel is ISupportServices s && s.ServiceContainer != null) return s.ServiceContainer.GetService<TService>(key);
            return ServiceContainer.Default.GetService<TService>(key);
        }
    }
}

namespace DevExpress.Utils.MVVM
{
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;

    public enum CommandTriggerExecutionMode { BeforeCommand, AfterCommand }

    /// <summary>Member paths out of lambdas: x => x.A.B (conversions ignored).</summary>
    internal static class ExpressionHelper
    {
        public static Expression Strip(Expression e)
        {
            while (e is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked || u.NodeType == ExpressionType.TypeAs)) e = u.Operand;
            return e;
        }
        public static string GetMemberName(Expression body)
        {
            body = Strip(body);
            if (body is MemberExpression m) return m.Member.Name;
            if (body is MethodCallExpression c) return c.Method.Name;
            throw new ArgumentException("Expected a member expression: " + body);
        }
        /// <summary>The members from the parameter to the end, or null when the path is not plain members.</summary>
        public static List<MemberInfo> GetPath(LambdaExpression lambda)
        {
            var list = new List<MemberInfo>();
            Expression e = Strip(lambda.Body);
            while (e is MemberExpression m) { list.Insert(0, m.Member); e = m.Expression == null ? null : Strip(m.Expression); }
            return e is ParameterExpression ? list : null;
        }
        public static object GetValue(MemberInfo m, object o)
            => o == null ? null : m is PropertyInfo p ? p.GetValue(o, null) : ((FieldInfo)m).GetValue(o);
        public static Type GetMemberType(MemberInfo m) => m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
        public static void SetValue(MemberInfo m, object o, object value)
        {
            if (o == null) return;
            if (m is PropertyInfo p) { if (p.CanWrite) p.SetValue(o, Convert(value, p.PropertyType), null); }
            else ((FieldInfo)m).SetValue(o, Convert(value, ((FieldInfo)m).FieldType));
        }
        public static object Convert(object value, Type type)
        {
            if (type == typeof(object)) return value;
            Type under = Nullable.GetUnderlyingType(type);
            if (value == null || value is DBNull || (value is string s0 && s0.Length == 0 && type != typeof(string)))
                return type.IsValueType && under == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            Type target = under ?? type;
            try
            {
                if (target.IsEnum) return value is string es ? Enum.Parse(target, es) : Enum.ToObject(target, System.Convert.ChangeType(value, Enum.GetUnderlyingType(target)));
                if (target == typeof(string)) return value.ToString();
                if (value is IConvertible) return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
                var tc = TypeDescriptor.GetConverter(target);
                if (tc.CanConvertFrom(value.GetType())) return tc.ConvertFrom(value);
            }
            catch (Exception) { }
            return type.IsValueType && under == null ? Activator.CreateInstance(type) : (type.IsInstanceOfType(value) ? value : null);
        }
    }

    /// <summary>Process-wide registries: who listens to a view model (for RaisePropertyChanged on plain objects),
    /// which commands are bound to a view-model instance (for RaiseCanExecuteChanged), and which context owns a view model.</summary>
    internal static class BindingHub
    {
        class Listeners { public readonly List<Action<string>> Items = new List<Action<string>>(); }
        class Commands { public readonly List<CommandBinding> Items = new List<CommandBinding>(); }
        static readonly ConditionalWeakTable<object, Listeners> listeners = new ConditionalWeakTable<object, Listeners>();
        static readonly ConditionalWeakTable<object, Commands> commands = new ConditionalWeakTable<object, Commands>();
        static readonly ConditionalWeakTable<object, MVVMContext> contexts = new ConditionalWeakTable<object, MVVMContext>();

        /// <summary>Tells the bindings listening to source; skipped when the source raised its own PropertyChanged.</summary>
        public static void Notify(object source, string name, bool alreadyRaised)
        {
            if (alreadyRaised) return;
            if (listeners.TryGetValue(source, out var l)) foreach (var a in l.Items.ToArray()) a(name);
        }
        public static void Listen(object source, Action<string> action) => listeners.GetOrCreateValue(source).Items.Add(action);
        public static void Unlisten(object source, Action<string> action) { if (listeners.TryGetValue(source, out var l)) l.Items.Remove(action); }

        public static void AddCommand(object target, CommandBinding b) { if (target != null) commands.GetOrCreateValue(target).Items.Add(b); }
        public static void RaiseCanExecuteChanged(object target, string methodName)
        {
            if (target != null && commands.TryGetValue(target, out var c))
                foreach (var b in c.Items.ToArray()) if (b.MethodName == methodName) b.UpdateEnabled();
        }
        public static void UpdateAll(object target)
        {
            if (target != null && commands.TryGetValue(target, out var c)) foreach (var b in c.Items.ToArray()) b.UpdateEnabled();
        }
        public static void SetContext(object viewModel, MVVMContext context) { if (viewModel != null) { contexts.Remove(viewModel); contexts.Add(viewModel, context); } }
        public static T GetService<T>(object viewModel) where T : class
            => viewModel != null && contexts.TryGetValue(viewModel, out var c) ? c.Services.GetService<T>() : null;
    }

    /// <summary>A command bound to a control: runs the view-model method (with the context's triggers) and enables
    /// the control from the Can… method.</summary>
    internal class CommandBinding
    {
        readonly MVVMContext context;
        readonly Func<object> getRoot;
        readonly Expression targetExpr; readonly ParameterExpression rootParam;
        readonly MethodInfo method;
        readonly Func<object> getParameter;
        readonly object control;
        public string MethodName => method.Name;

        public CommandBinding(MVVMContext context, Func<object> getRoot, LambdaExpression commandExpr, Func<object> getParameter, object control)
        {
            this.context = context; this.getRoot = getRoot; this.getParameter = getParameter; this.control = control;
            var call = ExpressionHelper.Strip(commandExpr.Body) as MethodCallExpression ?? throw new ArgumentException("Expected a method call: " + commandExpr);
            method = call.Method; rootParam = commandExpr.Parameters[0]; targetExpr = call.Object;
        }

        public object GetTarget()
        {
            object root = getRoot();
            if (targetExpr == null || root == null) return null;
            if (targetExpr == rootParam) return root;
            return Expression.Lambda(targetExpr, rootParam).Compile().DynamicInvoke(root);
        }

        MethodInfo FindCanMethod(Type t)
        {
            string name = method.GetCustomAttribute<CommandAttribute>()?.CanExecuteMethodName ?? "Can" + method.Name;
            return t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && m.ReturnType == typeof(bool) && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length == (method.GetParameters().Length > 0 ? 1 : 0) ? 0 : 1).FirstOrDefault();
        }

        object[] Args(MethodInfo m, object parameter)
        {
            var ps = m.GetParameters();
            if (ps.Length == 0) return new object[0];
            var args = new object[ps.Length];
            args[0] = ExpressionHelper.Convert(parameter, ps[0].ParameterType);
            for (int i = 1; i < ps.Length; i++) args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            return args;
        }

        public bool CanExecute(object parameter)
        {
            object target = GetTarget();
            if (target == null) return method.IsStatic;
            var can = FindCanMethod(target.GetType());
            return can == null || (bool)can.Invoke(target, Args(can, parameter));
        }

        public void Execute(object parameter)
        {
            object target = GetTarget();
            if (target == null || !CanExecute(parameter)) return;
            context.RunTriggers(method.Name, CommandTriggerExecutionMode.BeforeCommand);
            try { method.Invoke(target, Args(method, parameter)); }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            finally { context.RunTriggers(method.Name, CommandTriggerExecutionMode.AfterCommand); }
            BindingHub.UpdateAll(getRoot());
        }

        public void Execute() => Execute(getParameter?.Invoke());

        public void UpdateEnabled()
        {
            if (control == null) return;
            bool enabled;
            try { enabled = CanExecute(getParameter?.Invoke()); } catch (Exception) { enabled = false; }
            var p = control.GetType().GetProperty("Enabled", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.CanWrite && p.PropertyType == typeof(bool)) p.SetValue(control, enabled, null);
        }
    }

    /// <summary>Two-way link between a property of a control (or any object) and a path of the view model.</summary>
    internal class PropertyBinding
    {
        readonly object target; readonly MemberInfo targetMember;
        readonly Func<object> getRoot;
        readonly List<MemberInfo> path; readonly Delegate getter;
        readonly List<(object, Delegate)> hooks = new List<(object, Delegate)>();
        readonly List<(object, Action<string>)> plainHooks = new List<(object, Action<string>)>();
        readonly Action<object> onSourceChanged;
        bool updating;

        /// <summary>target/targetMember null: one-way from the view model into onSourceChanged.</summary>
        public PropertyBinding(Func<object> getRoot, LambdaExpression sourcePath, object target, MemberInfo targetMember, Action<object> onSourceChanged = null)
        {
            this.getRoot = getRoot; this.target = target; this.targetMember = targetMember; this.onSourceChanged = onSourceChanged;
            path = ExpressionHelper.GetPath(sourcePath);
            getter = sourcePath.Compile();
            if (target != null && targetMember != null) HookTarget();
            Rehook();
        }

        internal object Value => SourceValue();
        object SourceValue()
        {
            object root = getRoot();
            if (root == null) return null;
            if (path != null)
            {
                object o = root;
                foreach (var m in path) { if (o == null) return null; o = ExpressionHelper.GetValue(m, o); }
                return o;
            }
            try { return getter.DynamicInvoke(root); } catch (Exception) { return null; }
        }

        void Unhook()
        {
            foreach (var (o, d) in hooks) ((INotifyPropertyChanged)o).PropertyChanged -= (PropertyChangedEventHandler)d;
            foreach (var (o, a) in plainHooks) BindingHub.Unlisten(o, a);
            hooks.Clear(); plainHooks.Clear();
        }

        void Rehook()
        {
            Unhook();
            object cur = getRoot();
            if (path == null) { Hook(cur, null, 0); return; }
            for (int i = 0; i < path.Count && cur != null; i++)
            {
                Hook(cur, path[i].Name, i);
                cur = ExpressionHelper.GetValue(path[i], cur);
            }
        }

        void Hook(object o, string member, int level)
        {
            if (o == null) return;
            Action<string> react = name =>
            {
                if (member != null && !string.IsNullOrEmpty(name) && name != member) return;
                if (path != null && level < path.Count - 1) Rehook();
                PushToTarget();
            };
            if (o is INotifyPropertyChanged inpc)
            {
                PropertyChangedEventHandler h = (s, e) => react(e.PropertyName);
                inpc.PropertyChanged += h; hooks.Add((o, h));
            }
            BindingHub.Listen(o, react); plainHooks.Add((o, react));
        }

        void HookTarget()
        {
            string name = targetMember.Name;
            var ev = target.GetType().GetEvent(name + "Changed")
                     ?? (name == "EditValue" ? null : target.GetType().GetEvent("EditValueChanged"))
                     ?? target.GetType().GetEvent("TextChanged");
            if (ev == null) return;
            var handler = EventHelper.CreateHandler(ev.EventHandlerType, (s, e) => PullFromTarget());
            ev.AddEventHandler(target, handler);
            unhookTarget = () => ev.RemoveEventHandler(target, handler);
        }
        Action unhookTarget;

        /// <summary>Listens no more to the target and the view model (the target property was bound again).</summary>
        public void Detach()
        {
            unhookTarget?.Invoke();
            Unhook();
        }

        public void PushToTarget()
        {
            if (updating) return;
            updating = true;
            try
            {
                object v = SourceValue();
                if (target != null && targetMember != null)
                {
                    object converted = ExpressionHelper.Convert(v, ExpressionHelper.GetMemberType(targetMember));
                    if (!Equals(ExpressionHelper.GetValue(targetMember, target), converted)) ExpressionHelper.SetValue(targetMember, target, converted);
                }
                onSourceChanged?.Invoke(v);
            }
            finally { updating = false; }
        }

        public void SetSource(object value)
        {
            if (path == null || path.Count == 0) return;
            object o = getRoot();
            for (int i = 0; i < path.Count - 1 && o != null; i++) o = ExpressionHelper.GetValue(path[i], o);
            if (o == null) return;
            var last = path[path.Count - 1];
            object converted = ExpressionHelper.Convert(value, ExpressionHelper.GetMemberType(last));
            if (Equals(ExpressionHelper.GetValue(last, o), converted)) return;
            updating = true;
            try { ExpressionHelper.SetValue(last, o, converted); }
            finally { updating = false; }
            BindingHub.Notify(o, last.Name, false); // plain and POCO-virtual properties do not raise by themselves
        }

        void PullFromTarget()
        {
            if (updating) return;
            SetSource(ExpressionHelper.GetValue(targetMember, target));
        }
    }

    internal static class EventHelper
    {
        /// <summary>A delegate of any (sender, args) event type that calls action.</summary>
        public static Delegate CreateHandler(Type delegateType, Action<object, object> action)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression sender = ps.Length > 0 ? (Expression)Expression.Convert(ps[0], typeof(object)) : Expression.Constant(null);
            Expression args = ps.Length > 1 ? (Expression)Expression.Convert(ps[1], typeof(object)) : Expression.Constant(null);
            var body = Expression.Invoke(Expression.Constant(action), sender, args);
            return Expression.Lambda(delegateType, body, ps).Compile();
        }

        public static EventInfo FindEvent(object source, string eventName)
            => source?.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
               ?? throw new ArgumentException($"No event {eventName} on {source?.GetType().FullName ?? "null"}");

        /// <summary>The click-like event of a command target: ItemClick (bar items), else Click.</summary>
        public static EventInfo FindClick(object target)
            => target.GetType().GetEvent("ItemClick") ?? target.GetType().GetEvent("Click")
               ?? throw new ArgumentException("No Click event on " + target.GetType().FullName);
    }

    /// <summary>Holds the view model of a view and binds controls to it.</summary>
    public class MVVMContext : Component
    {
        object viewModel;
        readonly Dictionary<string, List<(Action, CommandTriggerExecutionMode)>> triggers = new Dictionary<string, List<(Action, CommandTriggerExecutionMode)>>();
        internal readonly ServiceContainer Services = new ServiceContainer(null);
        internal readonly Dictionary<(object, string), PropertyBinding> TargetBindings = new Dictionary<(object, string), PropertyBinding>();

        public MVVMContext() { }
        public MVVMContext(IContainer container) { container?.Add(this); }

        public ContainerControl ContainerControl { get; set; }
        public Type ViewModelType { get; set; }
        public object ViewModelConstructorParameter { get; set; }

        public void SetViewModel(Type viewModelType, object viewModel)
        {
            ViewModelType = viewModelType; this.viewModel = viewModel;
            BindingHub.SetContext(viewModel, this);
        }

        /// <summary>The view model; created from ViewModelType when none was set.</summary>
        public object GetViewModel()
        {
            // Builds a plain ViewModelType instance, not a POCO subclass as the DevExpress
            // MVVMContext does. ViewModelConstructorParameter is used only when a constructor
            // takes exactly its runtime type; otherwise the parameterless constructor is used.
            if (viewModel == null && ViewModelType != null)
            {
                var ctor1 = ViewModelConstructorParameter == null ? null : ViewModelType.GetConstructor(new[] { ViewModelConstructorParameter.GetType() });
                SetViewModel(ViewModelType, ctor1 != null ? ctor1.Invoke(new[] { ViewModelConstructorParameter }) : Activator.CreateInstance(ViewModelType));
            }
            return viewModel;
        }
        public TViewModel GetViewModel<TViewModel>() => (TViewModel)GetViewModel();

        public void RegisterService(object service) => Services.RegisterService(service);
        public void RegisterService(string key, object service) => Services.RegisterService(key, service);

        public MVVMContextFluentAPI<TViewModel> OfType<TViewModel>() where TViewModel : class => new MVVMContextFluentAPI<TViewModel>(this);

        public void SetBinding<TTarget, TViewModel, TValue>(TTarget target, Expression<Func<TTarget, TValue>> propertyExpression, Expression<Func<TViewModel, TValue>> sourcePropertyExpression)
            where TTarget : class where TViewModel : class
            => OfType<TViewModel>().SetBinding(target, propertyExpression, sourcePropertyExpression);
        public void BindCommand<TViewModel>(object target, Expression<Action<TViewModel>> commandSelector) where TViewModel : class
            => OfType<TViewModel>().BindCommand(target, commandSelector);
        public MVVMContextFluentEventAPI<TViewModel, object, TEventArgs> WithEvent<TViewModel, TEventArgs>(object source, string eventName)
            where TViewModel : class where TEventArgs : EventArgs
            => new MVVMContextFluentEventAPI<TViewModel, object, TEventArgs>(this, source, eventName);
        public MVVMContextFluentEventAPI<TViewModel, TSource, TEventArgs> WithEvent<TViewModel, TSource, TEventArgs>(TSource source, string eventName)
            where TViewModel : class where TSource : class where TEventArgs : EventArgs
            => new MVVMContextFluentEventAPI<TViewModel, TSource, TEventArgs>(this, source, eventName);

        internal void AddTrigger(string method, Action action, CommandTriggerExecutionMode mode)
        {
            if (!triggers.TryGetValue(method, out var l)) triggers[method] = l = new List<(Action, CommandTriggerExecutionMode)>();
            l.Add((action, mode));
        }
        internal void RunTriggers(string method, CommandTriggerExecutionMode mode)
        {
            if (triggers.TryGetValue(method, out var l)) foreach (var (a, m) in l.ToArray()) if (m == mode) a();
        }

        internal CommandBinding BindCommand(object control, LambdaExpression command, Func<object> parameter)
        {
            var b = new CommandBinding(this, GetViewModel, command, parameter, control);
            BindingHub.AddCommand(b.GetTarget(), b);
            var root = GetViewModel();
            if (!ReferenceEquals(root, b.GetTarget())) BindingHub.AddCommand(root, b);
            return b;
        }
    }

    /// <summary>Typed binding API of an MVVMContext (mvvmContext.OfType&lt;TViewModel&gt;()).</summary>
    public class MVVMContextFluentAPI<TViewModel> where TViewModel : class
    {
        readonly MVVMContext context;
        public MVVMContextFluentAPI(MVVMContext context) { this.context = context; }
        public MVVMContext Context => context;
        public TViewModel ViewModel => context.GetViewModel<TViewModel>();

        /// <summary>Two-way: the control's property follows the path; the control's change event writes the path.</summary>
        public void SetBinding<TTarget, TValue>(TTarget target, Expression<Func<TTarget, TValue>> propertyExpression, Expression<Func<TViewModel, TValue>> sourcePropertyExpression)
            where TTarget : class
        {
            var tpath = ExpressionHelper.GetPath(propertyExpression);
            if (tpath == null || tpath.Count != 1) throw new ArgumentException("Expected a property of the target: " + propertyExpression);
            var b = new PropertyBinding(context.GetViewModel, sourcePropertyExpression, target, tpath[0]);
            var key = (target, tpath[0].Name); // binding a target property again replaces its former binding
            if (context.TargetBindings.TryGetValue(key, out var former)) former.Detach();
            context.TargetBindings[key] = b;
            b.PushToTarget();
        }

        /// <summary>Runs the method on the target's Click/ItemClick and enables the target from the Can… method.</summary>
        public void BindCommand(object target, Expression<Action<TViewModel>> commandSelector)
        {
            if (target == null) return;
            var b = context.BindCommand(target, commandSelector, null);
            var ev = EventHelper.FindClick(target);
            ev.AddEventHandler(target, EventHelper.CreateHandler(ev.EventHandlerType, (s, e) => b.Execute()));
            b.UpdateEnabled();
        }

        public void BindCommand<T>(object target, Expression<Action<TViewModel, T>> commandSelector, Expression<Func<TViewModel, T>> queryCommandParameter)
        {
            if (target == null) return;
            var vmParam = commandSelector.Parameters[0];
            var call = (MethodCallExpression)ExpressionHelper.Strip(commandSelector.Body);
            var args = call.Arguments.Select(a => a == commandSelector.Parameters[1] ? (Expression)Expression.Default(a.Type) : a);
            var noParam = Expression.Lambda<Action<TViewModel>>(Expression.Call(call.Object, call.Method, args), vmParam);
            var query = queryCommandParameter.Compile();
            var b = context.BindCommand(target, noParam, () => ViewModel == null ? null : (object)query(ViewModel));
            var ev = EventHelper.FindClick(target);
            ev.AddEventHandler(target, EventHelper.CreateHandler(ev.EventHandlerType, (s, e) => b.Execute()));
            b.UpdateEnabled();
        }

        public MVVMContextFluentEventAPI<TViewModel, object, EventArgs> WithEvent(object source, string eventName)
            => new MVVMContextFluentEventAPI<TViewModel, object, EventArgs>(context, source, eventName);
        public MVVMContextFluentEventAPI<TViewModel, object, TEventArgs> WithEvent<TEventArgs>(object source, string eventName) where TEventArgs : EventArgs
            => new MVVMContextFluentEventAPI<TViewModel, object, TEventArgs>(context, source, eventName);
        public MVVMContextFluentEventAPI<TViewModel, TSource, TEventArgs> WithEvent<TSource, TEventArgs>(TSource source, string eventName)
            where TSource : class where TEventArgs : EventArgs
            => new MVVMContextFluentEventAPI<TViewModel, TSource, TEventArgs>(context, source, eventName);

        /// <summary>Runs triggerAction before or after each execution of the command through this context.</summary>
        public void SetCommandTrigger(Expression<Action<TViewModel>> commandSelector, Action triggerAction, CommandTriggerExecutionMode mode = CommandTriggerExecutionMode.AfterCommand)
            => context.AddTrigger(ExpressionHelper.GetMemberName(commandSelector.Body), triggerAction, mode);

        /// <summary>The binding source shows the object at the path, and follows it.</summary>
        public void SetObjectDataSourceBinding<TSourceObject>(BindingSource bindingSource, Expression<Func<TViewModel, TSourceObject>> sourceObjectExpression)
        {
            var b = new PropertyBinding(context.GetViewModel, sourceObjectExpression, null, null, v => bindingSource.DataSource = v ?? (object)typeof(TSourceObject));
            b.PushToTarget();
        }
    }

    /// <summary>What to do when an event of a source happens (mvvmContext.WithEvent…).</summary>
    public class MVVMContextFluentEventAPI<TViewModel, TSource, TEventArgs> where TViewModel : class
    {
        readonly MVVMContext context; readonly TSource source; readonly EventInfo ev;
        internal MVVMContextFluentEventAPI(MVVMContext context, TSource source, string eventName)
        {
            this.context = context; this.source = source; ev = EventHelper.FindEvent(source, eventName);
        }

        void Subscribe(Action<TEventArgs> action)
            => ev.AddEventHandler(source, EventHelper.CreateHandler(ev.EventHandlerType, (s, e) => action(e is TEventArgs t ? t : default)));

        TViewModel VM => context.GetViewModel<TViewModel>();

        public void EventToCommand(Expression<Action<TViewModel>> commandSelector)
        {
            var b = context.BindCommand(null, commandSelector, null);
            Subscribe(e => b.Execute(null));
        }

        /// <summary>The converted event args are the command's parameter (x => x.Method(null) gets them).</summary>
        public void EventToCommand(Expression<Action<TViewModel>> commandSelector, Func<TEventArgs, object> eventArgsToCommandParameterConverter)
        {
            var b = context.BindCommand(null, commandSelector, null);
            Subscribe(e => b.Execute(eventArgsToCommandParameterConverter(e)));
        }

        public void EventToCommand<TParameter>(Expression<Action<TViewModel>> commandSelector, Func<TViewModel, TParameter> commandParameterSelector, Func<TEventArgs, bool> eventFilter)
        {
            var b = context.BindCommand(null, commandSelector, null);
            Subscribe(e =>
            {
                if (eventFilter != null && !eventFilter(e)) return;
                var vm = VM;
                b.Execute(vm == null || commandParameterSelector == null ? null : (object)commandParameterSelector(vm));
            });
        }

        /// <summary>The event writes the view-model path with the converted args.</summary>
        public void SetBinding<TValue>(Expression<Func<TViewModel, TValue>> propertyExpression, Func<TEventArgs, TValue> eventArgsConverter)
            => SetBinding(propertyExpression, eventArgsConverter, null);

        /// <summary>Also: when the path changes in the view model, updateSourceAction(source, value) updates the source.</summary>
        public void SetBinding<TValue>(Expression<Func<TViewModel, TValue>> propertyExpression, Func<TEventArgs, TValue> eventArgsConverter, Action<TSource, TValue> updateSourceAction)
        {
            bool fromEvent = false;
            var b = new PropertyBinding(context.GetViewModel, propertyExpression, null, null, v =>
            {
                if (fromEvent || updateSourceAction == null) return;
                updateSourceAction(source, v is TValue t ? t : default);
            });
            Subscribe(e =>
            {
                fromEvent = true;
                try { b.SetSource(eventArgsConverter(e)); }
                finally { fromEvent = false; }
            });
            if (updateSourceAction != null) updateSourceAction(source, b.Value is TValue now ? now : default);
        }
    }
}
