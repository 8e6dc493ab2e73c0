// Stand-in for Prism (Prism.Wpf regions and navigation): small working replacement written from this project's callers.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism.Navigation
{
    public interface IDestructible
    {
        void Destroy();
    }
}

namespace Prism.Regions
{
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    /// <summary>Put on a view or view model: KeepAlive false removes it from its region when navigated away from.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegionMemberLifetimeAttribute : Attribute
    {
        public bool KeepAlive { get; set; } = true;
    }

    public class NavigationParameters : Prism.Common.ParametersBase
    {
        public NavigationParameters() { }
        public NavigationParameters(string query) : base(query) { }
    }

    public class NavigationContext(string regionName, Uri uri, NavigationParameters parameters)
    {
        public string RegionName { get; } = regionName;
        public Uri Uri { get; } = uri;
        public NavigationParameters Parameters { get; } = parameters;
    }

    public class NavigationResult(NavigationContext context, bool? result, Exception? error = null)
    {
        public NavigationContext Context { get; } = context;
        public bool? Result { get; } = result;
        public Exception? Error { get; } = error;
    }

    /// <summary>A named place that holds views; the active one is shown by the control the region is attached to.</summary>
    public class Region(string name)
    {
        public string Name { get; } = name;
        public ObservableCollection<object> Views { get; } = new();
        public object? ActiveView { get; private set; }
        public event EventHandler? ActiveViewChanged;

        public void Add(object view)
        {
            // Adding a view that is already in the region is silently ignored here. Prism's
            // Region.Add throws InvalidOperationException for a duplicate view.
            if (!Views.Contains(view)) Views.Add(view);
        }

        /// <summary>
        /// Removing a view here calls no Destroy. Prism's regions call IDestructible.Destroy on a
        /// removed view and its view model. This stub does that only when navigation drops the old
        /// view.
        /// </summary>
        public void Remove(object view)
        {
            if (ReferenceEquals(view, ActiveView)) Activate(null);
            Views.Remove(view);
        }

        public void Activate(object? view)
        {
            ActiveView = view;
            ActiveViewChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IRegionManager
    {
        IDictionary<string, Region> Regions { get; }
        IRegionManager RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters? navigationParameters);
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// Keeps the regions by name and navigates them: the active view (and its view model) may refuse
    /// through IConfirmNavigationRequest; a view of the requested name that accepts IsNavigationTarget is
    /// reused, else one is built from the container (registered by RegisterForNavigation) and its view
    /// model wired by convention; the old view hears OnNavigatedFrom and leaves the region unless kept alive.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string? GetRegionName(DependencyObject element) => (string?)element.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject element, string? value) => element.SetValue(RegionNameProperty, value);

        private readonly IContainerProvider _container;
        private readonly Dictionary<string, List<Type>> _registeredViews = new();

        public RegionManager(IContainerProvider container) => _container = container;

        public IDictionary<string, Region> Regions { get; } = new Dictionary<string, Region>();

        // A ContentControl naming a region becomes that region's host in the application's region manager.
        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // Only a ContentControl can host a region here, and it shows one view at a time. Any
            // other control that names a region gets no region, whereas Prism also adapts
            // ItemsControl and Selector hosts.
            if (e.NewValue is not string name || element is not ContentControl host) return;
            var manager = (RegionManager)ContainerLocator.Container.Resolve(typeof(IRegionManager));
            var region = new Region(name);
            region.ActiveViewChanged += (_, _) => host.Content = region.ActiveView;
            manager.Regions[name] = region;
            foreach (var viewType in manager._registeredViews.GetValueOrDefault(name) ?? new())
                manager.AddAndActivate(region, manager._container.Resolve(viewType));
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!_registeredViews.TryGetValue(regionName, out var list)) _registeredViews[regionName] = list = new();
            list.Add(viewType);
            if (Regions.TryGetValue(regionName, out var region)) AddAndActivate(region, _container.Resolve(viewType));
            return this;
        }

        private void AddAndActivate(Region region, object view)
        {
            ViewModelLocator.AutoWireUnlessSet(view);
            region.Add(view);
            if (region.ActiveView is null) region.Activate(view);
        }

        public IRegionManager RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters? navigationParameters)
        {
            var uri = new Uri(source, UriKind.RelativeOrAbsolute);
            var queryStart = source.IndexOf('?');
            var viewName = queryStart < 0 ? source : source[..queryStart];
            var parameters = new NavigationParameters(queryStart < 0 ? string.Empty : source[queryStart..]);
            if (navigationParameters is not null)
                foreach (var (key, value) in navigationParameters) parameters.Add(key, value);
            var context = new NavigationContext(regionName, uri, parameters);

            if (!Regions.TryGetValue(regionName, out var region))
            {
                navigationCallback(new NavigationResult(context, false, new InvalidOperationException($"No region named '{regionName}'.")));
                return this;
            }
            var current = region.ActiveView;
            Confirm(current, context, canNavigate =>
            {
                NavigationResult result;
                if (!canNavigate) result = new NavigationResult(context, false);
                else
                {
                    try
                    {
                        Navigate(region, current, viewName, context);
                        result = new NavigationResult(context, true);
                    }
                    catch (Exception ex)
                    {
                        result = new NavigationResult(context, false, ex);
                    }
                }
                navigationCallback(result);
            });
            return this;
        }

        // The view is asked first, then its view model; each may answer later through the callback.
        private static void Confirm(object? view, NavigationContext context, Action<bool> continuation)
        {
            var confirmers = Participants(view).OfType<IConfirmNavigationRequest>().ToList();
            void Next(int index)
            {
                if (index == confirmers.Count) continuation(true);
                else confirmers[index].ConfirmNavigationRequest(context, ok => { if (ok) Next(index + 1); else continuation(false); });
            }
            Next(0);
        }

        private void Navigate(Region region, object? current, string viewName, NavigationContext context)
        {
            var target = region.Views.FirstOrDefault(v => v.GetType().Name == viewName
                && Participants(v).OfType<INavigationAware>().All(n => n.IsNavigationTarget(context)));
            if (target is null)
            {
                target = _container.Resolve(typeof(object), viewName);
                ViewModelLocator.AutoWireUnlessSet(target);
            }

            if (current is not null && !ReferenceEquals(current, target))
            {
                foreach (var aware in Participants(current).OfType<INavigationAware>()) aware.OnNavigatedFrom(context);
            }

            region.Add(target);
            region.Activate(target);

            if (current is not null && !ReferenceEquals(current, target) && !KeepAlive(current))
            {
                region.Remove(current);
                foreach (var destructible in Participants(current).OfType<IDestructible>()) destructible.Destroy();
            }

            foreach (var aware in Participants(target).OfType<INavigationAware>()) aware.OnNavigatedTo(context);
        }

        private static IEnumerable<object> Participants(object? view)
        {
            if (view is null) yield break;
            yield return view;
            if (view is FrameworkElement { DataContext: { } dataContext } && !ReferenceEquals(dataContext, view)) yield return dataContext;
        }

        /// <summary>
        /// Only RegionMemberLifetimeAttribute is read here. Prism also honours the
        /// IRegionMemberLifetime interface on a view or view model when deciding whether to keep a
        /// deactivated view.
        /// </summary>
        private static bool KeepAlive(object view) => Participants(view).All(p =>
            p.GetType().GetCustomAttributes(typeof(RegionMemberLifetimeAttribute), true).FirstOrDefault() is not RegionMemberLifetimeAttribute attribute || attribute.KeepAlive);
    }
}
