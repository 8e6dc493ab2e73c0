/*
 * Prism DelegateCommands whose CanExecute is the negation of a blocking condition. The condition
 * starts as false, so the command can run, and ObservesCannotExecute replaces it and makes the
 * command re-query CanExecute when the observed property changes.
 */
using System.Linq.Expressions;
using Prism.Commands;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// A DelegateCommand that can be blocked by a property: it cannot execute while the observed value is true.
/// </summary>
public class ExtendedDelegateCommand : DelegateCommand
{
    /// <summary>
    /// One-element array shared with the base's CanExecute lambda, so replacing element 0 changes
    /// what that already-built delegate evaluates.
    /// </summary>
    private readonly Func<bool>[] _cannotExecute;

    public ExtendedDelegateCommand(Action executeMethod) : this(executeMethod, [() => false]) { }

    /// <summary>
    /// The lambda in the base call cannot use this instance's fields, so it captures the array, and
    /// the field keeps a handle to the same array.
    /// </summary>
    private ExtendedDelegateCommand(Action executeMethod, Func<bool>[] cannotExecute)
        : base(executeMethod, () => !cannotExecute[0]()) => _cannotExecute = cannotExecute;

    public ExtendedDelegateCommand ObservesCannotExecute(Expression<Func<bool>> cannotExecuteExpression)
    {
        _cannotExecute[0] = cannotExecuteExpression.Compile();
        // Raises CanExecuteChanged whenever the property in the expression changes.
        ObservesProperty(cannotExecuteExpression);
        return this;
    }
}

/// <inheritdoc cref="ExtendedDelegateCommand"/>
public class ExtendedDelegateCommand<T> : DelegateCommand<T>
{
    private readonly Func<bool>[] _cannotExecute;

    public ExtendedDelegateCommand(Action<T> executeMethod) : this(executeMethod, [() => false]) { }

    private ExtendedDelegateCommand(Action<T> executeMethod, Func<bool>[] cannotExecute)
        : base(executeMethod, _ => !cannotExecute[0]()) => _cannotExecute = cannotExecute;

    public ExtendedDelegateCommand<T> ObservesCannotExecute(Expression<Func<bool>> cannotExecuteExpression)
    {
        _cannotExecute[0] = cannotExecuteExpression.Compile();
        ObservesProperty(cannotExecuteExpression);
        return this;
    }
}
