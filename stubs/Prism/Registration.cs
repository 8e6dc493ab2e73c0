// Stand-in for Prism (Prism.Wpf registration helpers): small working replacement written from this project's callers.
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public static partial class IContainerRegistryWpfExtensions
    {
        /// <summary>Registers the view for region navigation under its type name (or the name given).</summary>
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string? name = null) =>
            registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static IContainerRegistry RegisterDialog<TView>(this IContainerRegistry registry, string? name = null) =>
            registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string? name = null) where TViewModel : IDialogAware
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            return registry.RegisterDialog<TView>(name);
        }

        public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry registry) where TWindow : IDialogWindow =>
            registry.Register(typeof(IDialogWindow), typeof(TWindow));
    }
}
