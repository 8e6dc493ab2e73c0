/*
 * Wraps a task in a bindable object so WPF bindings can show its progress, result or error. For an
 * unfinished task the constructor starts a watcher it does not await. Once the task ends, that
 * watcher raises change notifications for the status properties. The properties themselves just
 * read the task's current state.
 */
using System;
using System.Threading.Tasks;
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Core;

public sealed class NotifyTaskCompletion<TResult> : BindableBase
{
    public NotifyTaskCompletion(Task<TResult> task)
    {
        Task = task;
        if (!task.IsCompleted)
        {
            // A task that has already completed needs no notifications, because the getters
            // already show its final state.
            WatchTaskAsync(task);
        }
    }

    private async Task WatchTaskAsync(Task task)
    {
        try
        {
            await task;
        }
        catch
        {
            // Failures are reported through the status properties below
        }

        // The await resumes on the constructor's captured context, so these notifications are
        // raised there, usually the UI thread.
        RaisePropertyChanged(nameof(Status));
        RaisePropertyChanged(nameof(IsCompleted));
        RaisePropertyChanged(nameof(IsNotCompleted));
        if (task.IsCanceled)
        {
            RaisePropertyChanged(nameof(IsCanceled));
        }
        else if (task.IsFaulted)
        {
            RaisePropertyChanged(nameof(IsFaulted));
            RaisePropertyChanged(nameof(Exception));
            RaisePropertyChanged(nameof(InnerException));
            RaisePropertyChanged(nameof(ErrorMessage));
        }
        else
        {
            RaisePropertyChanged(nameof(IsSuccessfullyCompleted));
            RaisePropertyChanged(nameof(Result));
        }
    }

    public Task<TResult> Task { get; }

    /// <summary>
    /// Returns default unless the task succeeded, so reading it never blocks or rethrows.
    /// </summary>
    public TResult? Result => Task.Status == TaskStatus.RanToCompletion ? Task.Result : default;

    public TaskStatus Status => Task.Status;

    public bool IsCompleted => Task.IsCompleted;

    public bool IsNotCompleted => !Task.IsCompleted;

    public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;

    public bool IsCanceled => Task.IsCanceled;

    public bool IsFaulted => Task.IsFaulted;

    public AggregateException? Exception => Task.Exception;

    public Exception? InnerException => Exception?.InnerException;

    public string? ErrorMessage => InnerException?.Message;
}
