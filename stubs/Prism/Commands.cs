// Stand-in for Prism (Prism.Core Commands): small working replacement written from this project's callers.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        // CanExecuteChanged is raised on the thread (context) that created the command.
        private readonly SynchronizationContext? _synchronizationContext = SynchronizationContext.Current;
        private readonly HashSet<string> _observed = new();

        public event EventHandler? CanExecuteChanged;

        protected virtual void OnCanExecuteChanged() => Raise(CanExecuteChanged, this, _synchronizationContext);

        // Runs the handler now when on the given context (or none was captured), else posts it there.
        internal static void Raise(EventHandler? handler, object sender, SynchronizationContext? context)
        {
            if (handler is null) return;
            if (context is not null && context != SynchronizationContext.Current)
                context.Post(_ => handler(sender, EventArgs.Empty), null);
            else
                handler(sender, EventArgs.Empty);
        }

        public void RaiseCanExecuteChanged() => OnCanExecuteChanged();

        void ICommand.Execute(object? parameter) => Execute(parameter);
        bool ICommand.CanExecute(object? parameter) => CanExecute(parameter);

        protected abstract void Execute(object? parameter);
        protected abstract bool CanExecute(object? parameter);

        /// <summary>
        /// Raises CanExecuteChanged whenever a property along the expression (e.g. () => Owner.Flag) changes
        /// on an owner that implements INotifyPropertyChanged. Owners reached later through a changed
        /// property are observed as they appear.
        /// </summary>
        protected internal void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            if (!_observed.Add(propertyExpression.ToString()))
                throw new ArgumentException($"{propertyExpression} is already being observed.", nameof(propertyExpression));
            var chain = new List<MemberExpression>();
            var body = propertyExpression.Body is UnaryExpression unary ? unary.Operand : propertyExpression.Body;
            for (var current = body as MemberExpression; current is not null; current = current.Expression as MemberExpression)
                chain.Insert(0, current);
            if (chain.Count == 0) throw new NotSupportedException($"{propertyExpression} is not a property expression.");
            var root = chain[0].Expression is ConstantExpression constant ? constant.Value : null;
            // A leading closure field (captured local or this) is a member too: start from its value.
            if (root is not null && !(root is INotifyPropertyChanged) && chain.Count > 1 && chain[0].Member is FieldInfo)
            {
                root = ReadMember(root, chain[0].Member);
                chain.RemoveAt(0);
            }
            Observe(root, chain, 0);
        }

        private void Observe(object? owner, List<MemberExpression> chain, int index)
        {
            if (index >= chain.Count) return;
            var name = chain[index].Member.Name;
            // Prism throws InvalidOperationException when an owner further along the path does not
            // implement INotifyPropertyChanged, but this stub leaves that owner unobserved and
            // goes on down the chain.
            if (owner is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += (_, e) =>
                {
                    if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != name) return;
                    if (index + 1 < chain.Count) Observe(ReadMember(owner, chain[index].Member), chain, index + 1);
                    RaiseCanExecuteChanged();
                };
            if (index + 1 < chain.Count) Observe(owner is null ? null : ReadMember(owner, chain[index].Member), chain, index + 1);
        }

        private static object? ReadMember(object owner, MemberInfo member) => member switch
        {
            PropertyInfo property => property.GetValue(owner),
            FieldInfo field => field.GetValue(owner),
            _ => null
        };
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute() => _executeMethod();
        public bool CanExecute() => _canExecuteMethod();

        protected override void Execute(object? parameter) => Execute();
        protected override bool CanExecute(object? parameter) => CanExecute();

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

        /// <summary>
        /// Prism's constructor throws InvalidCastException when T is a non-nullable value type, but
        /// this stub accepts it, and a null parameter then becomes default(T) at the casts below.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter) => _executeMethod(parameter);
        public bool CanExecute(T parameter) => _canExecuteMethod(parameter);

        protected override void Execute(object? parameter) => Execute(parameter is null ? default! : (T)parameter);
        protected override bool CanExecute(object? parameter) => CanExecute(parameter is null ? default! : (T)parameter);

        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            var canExecute = canExecuteExpression.Compile();
            _canExecuteMethod = _ => canExecute();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }

    /// <summary>Executes every registered command; can execute while it holds commands and all of them can.</summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _registeredCommands = new();
        private readonly SynchronizationContext? _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler? CanExecuteChanged;

        public IList<ICommand> RegisteredCommands
        {
            get { lock (_registeredCommands) return _registeredCommands.ToList(); }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == this) throw new ArgumentException("A composite command cannot register itself.", nameof(command));
            lock (_registeredCommands)
            {
                if (_registeredCommands.Contains(command)) throw new InvalidOperationException("The command is already registered.");
                _registeredCommands.Add(command);
            }
            command.CanExecuteChanged += OnRegisteredCommandCanExecuteChanged;
            OnCanExecuteChanged();
        }

        public virtual void UnregisterCommand(ICommand command)
        {
            bool removed;
            lock (_registeredCommands) removed = _registeredCommands.Remove(command);
            if (!removed) return;
            command.CanExecuteChanged -= OnRegisteredCommandCanExecuteChanged;
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Prism's CompositeCommand created with monitorCommandActivity skips inactive IActiveAware
        /// commands in CanExecute and Execute, but this stub never looks at IsActive.
        /// </summary>
        public virtual bool CanExecute(object? parameter)
        {
            var commands = RegisteredCommands;
            return commands.Count > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object? parameter = null)
        {
            foreach (var command in RegisteredCommands) command.Execute(parameter);
        }

        private void OnRegisteredCommandCanExecuteChanged(object? sender, EventArgs e) => OnCanExecuteChanged();

        protected virtual void OnCanExecuteChanged() => DelegateCommandBase.Raise(CanExecuteChanged, this, _synchronizationContext);
    }
}
