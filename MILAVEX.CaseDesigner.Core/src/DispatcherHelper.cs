/*
 * Runs work on the WPF UI thread, inline when the caller is already on it and through the
 * application's dispatcher otherwise. Every method finds the dispatcher the same way. When no
 * Application exists it falls back to the calling thread's own dispatcher, and in that case the
 * work always runs inline.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace MILAVEX.CaseDesigner.Core;

public static class DispatcherHelper
{
    public static void InvokeOnUIThread(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        Dispatcher uiDispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        if (uiDispatcher.CheckAccess())
        {
            action.Invoke();
        }
        else
        {
            uiDispatcher.Invoke(action);
        }
    }

    public static T InvokeOnUIThread<T>(Func<T> func)
    {
        ArgumentNullException.ThrowIfNull(func);
        Dispatcher uiDispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        return uiDispatcher.CheckAccess() ? func.Invoke() : uiDispatcher.Invoke(func);
    }

    public static void BeginInvokeOnUIThread(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
    {
        ArgumentNullException.ThrowIfNull(action);
        Dispatcher uiDispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        if (uiDispatcher.CheckAccess())
        {
            action.Invoke();
        }
        else
        {
            // Only the off-thread path is queued asynchronously and uses the priority; on the UI
            // thread the action runs at once and synchronously.
            uiDispatcher.BeginInvoke(action, priority);
        }
    }

    public static bool IsOnUIThread()
    {
        Dispatcher uiDispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        return uiDispatcher.CheckAccess();
    }

    public static Dispatcher GetUIDispatcher() => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
}
