// Stand-in for Prism (Prism.Core ViewModelLocationProvider, Prism.Wpf ViewModelLocator): small working replacement written from this project's callers.
using System.Windows;

namespace Prism.Mvvm
{
    /// <summary>
    /// Finds a view's view model: a registered one first, else by convention
    /// (X.Views.FooView → X.ViewModels.FooViewModel, X.Views.Foo → X.ViewModels.FooViewModel, same assembly).
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _typeRegistrations = new();
        private static Func<Type, object> _defaultViewModelFactory = Activator.CreateInstance!;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory) => _defaultViewModelFactory = viewModelFactory;

        public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (_typeRegistrations) _typeRegistrations[viewTypeName] = viewModelType;
        }

        public static Type? GetViewModelType(Type viewType)
        {
            lock (_typeRegistrations)
                if (_typeRegistrations.TryGetValue(viewType.ToString(), out var registered)) return registered;
            var name = viewType.FullName!.Replace(".Views.", ".ViewModels.");
            var suffix = name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name + suffix);
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            if (GetViewModelType(view.GetType()) is { } viewModelType)
                setDataContextCallback(view, _defaultViewModelFactory(viewModelType));
        }
    }

    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, AutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);
        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        // Views that did not set AutoWireViewModel themselves get their view model by the naming convention or registration.
        internal static void AutoWireUnlessSet(object view)
        {
            if (view is FrameworkElement { DataContext: null } element && GetAutoWireViewModel(element) is null)
                SetAutoWireViewModel(element, true);
        }

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Views are wired in the designer too. Prism's ViewModelLocator skips auto-wiring
            // while in design mode.
            if (e.NewValue is true)
                ViewModelLocationProvider.AutoWireViewModelChanged(d, (view, viewModel) => ((FrameworkElement)view).DataContext = viewModel);
        }
    }
}
