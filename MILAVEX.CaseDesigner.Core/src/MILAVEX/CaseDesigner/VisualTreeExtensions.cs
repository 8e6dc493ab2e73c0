/*
 * Searches WPF element trees starting from a given object. One method runs a depth-first visual
 * search for the first FrameworkElement whose data context satisfies a predicate. Two others
 * lazily enumerate logical or visual descendants of a type in breadth-first order, and another
 * walks up to the nearest visual ancestor of a type. None of them tests the starting object
 * itself, only its descendants or ancestors.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner;

public static class VisualTreeExtensions
{
    public static TControl? FindFirstFrameworkElementByDataContextValue<TControl, TVm>(this DependencyObject? parent, Predicate<TVm> predicate)
       where TControl : FrameworkElement
    {
        if (parent == null)
        {
            return default;
        }

        var childcnt = VisualTreeHelper.GetChildrenCount(parent);
        for (int k = 0; k < childcnt; k++)
        {
            var obj = VisualTreeHelper.GetChild(parent, k);
            if (obj is TControl control)
            {
                // An element of the right type whose DataContext is not a matching TVm is still
                // searched below.
                if (control.DataContext is TVm vm && predicate(vm))
                {
                    return control;
                }
            }

            // The search is depth-first, so a child's whole subtree is searched before its next
            // sibling.
            var result = FindFirstFrameworkElementByDataContextValue<TControl, TVm>(obj, predicate);
            if (result != null)
            {
                return result;
            }
        }

        return default;
    }

    public static IEnumerable<T> FindLogicalChildren<T>([NotNull] this DependencyObject? parent)
       where T : DependencyObject
    {
        // Because this is an iterator, the null check throws on first enumeration rather than at
        // the call.
        ArgumentNullException.ThrowIfNull(parent);

        Queue<DependencyObject> queue = new([parent]);
        while (queue.Count != 0)
        {
            // LogicalTreeHelper can return children that are not DependencyObjects, such as
            // strings, and OfType skips them.
            foreach (var item in LogicalTreeHelper.GetChildren(queue.Dequeue()).OfType<DependencyObject>())
            {
                if (item is T logical)
                {
                    yield return logical;
                }

                // Matches are enqueued as well, so elements of the same type nested inside them
                // are also yielded.
                queue.Enqueue(item);
            }
        }
    }

    public static T? FindParent<T>([NotNull] this DependencyObject? child)
    where T : DependencyObject
    {
        DependencyObject parent = VisualTreeHelper.GetParent(child);
        if (parent == null)
        {
            return null;
        }

        var typedParent = parent as T;
        // Returns the nearest ancestor of type T, or null once the visual root has been passed.
        return typedParent ?? FindParent<T>(parent);
    }

    public static IEnumerable<T> FindVisualChildren<T>([NotNull] this DependencyObject? parent)
       where T : DependencyObject
    {
        ArgumentNullException.ThrowIfNull(parent);

        Queue <DependencyObject> queue = new([parent]);
        while (queue.Count != 0)
        {
            var dObj = queue.Dequeue();
            var childcnt = VisualTreeHelper.GetChildrenCount(dObj);
            for (int k = 0; k < childcnt; k++)
            {
                var child = VisualTreeHelper.GetChild(dObj, k);

                if (child is T chlDep)
                {
                    yield return chlDep;
                }

                // Matching children are still enqueued, so their descendants are searched too.
                queue.Enqueue(child);
            }
        }
    }
}
