// Stand-in for Prism (Prism.Core container abstractions, Prism.DryIoc container extension): small working replacement written from this project's callers.
using System.Reflection;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        void FinalizeExtension();
    }

    public class ContainerResolutionException : Exception
    {
        public ContainerResolutionException(Type type, string? name, Exception? inner = null)
            : base($"Cannot resolve '{type.FullName}'{(name is null ? "" : $" named '{name}'")}.", inner) { }
    }

    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; private set; } = null!;
        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(IContainerExtension container) => Current = container;
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry r, TInterface instance) => r.RegisterInstance(typeof(TInterface), instance!);
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry r) => r.RegisterSingleton(typeof(T), typeof(T));
        public static IContainerRegistry RegisterManySingleton<T>(this IContainerRegistry r, params Type[] serviceTypes) => r.RegisterManySingleton(typeof(T), serviceTypes);
        public static IContainerRegistry Register<T>(this IContainerRegistry r) => r.Register(typeof(T), typeof(T));
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.Register(typeof(TFrom), typeof(TTo));
    }

}

namespace Prism.DryIoc
{
    using Prism.Ioc;

    /// <summary>
    /// Reflection-based container. Several registrations of one service are kept: a single resolve takes
    /// the last, IEnumerable/List/array parameters take all. Unregistered concrete classes are built as
    /// transients through the public constructor with the most parameters that can all be satisfied.
    /// </summary>
    public class DryIocContainerExtension : IContainerExtension
    {
        private sealed class Registration(Type implementation, bool singleton, string? name, object? instance = null)
        {
            public Type Implementation { get; } = implementation;
            public bool Singleton { get; } = singleton;
            public string? Name { get; } = name;
            public object? Instance { get; set; } = instance;
            // Services registered together by RegisterMany share one singleton instance through this.
            public Registration? Shared { get; init; }
        }

        private readonly Dictionary<Type, List<Registration>> _registrations = new();
        private readonly object _sync = new();

        public DryIocContainerExtension()
        {
            RegisterInstance(typeof(IContainerExtension), this);
            RegisterInstance(typeof(IContainerProvider), this);
            RegisterInstance(typeof(IContainerRegistry), this);
        }

        public void FinalizeExtension() { }

        private IContainerRegistry Add(Type service, Registration registration)
        {
            lock (_sync)
            {
                if (!_registrations.TryGetValue(service, out var list)) _registrations[service] = list = new();
                list.Add(registration);
            }
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance) => Add(type, new(instance.GetType(), true, null, instance));
        public IContainerRegistry RegisterSingleton(Type from, Type to) => Add(from, new(to, true, null));
        public IContainerRegistry Register(Type from, Type to) => Add(from, new(to, false, null));
        public IContainerRegistry Register(Type from, Type to, string name) => Add(from, new(to, false, name));

        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            var shared = new Registration(type, true, null);
            // Prism's DryIoc extension registers every interface of the type when serviceTypes is
            // empty, but this stub then registers nothing.
            foreach (var service in serviceTypes)
                Add(service, new Registration(type, true, null) { Shared = shared });
            return this;
        }

        private bool IsRegistered(Type type) => Find(type, null) is not null;

        private Registration? Find(Type type, string? name)
        {
            lock (_sync)
                return _registrations.TryGetValue(type, out var list) ? list.LastOrDefault(r => r.Name == name) : null;
        }

        private List<Registration> FindAll(Type type)
        {
            lock (_sync)
                return _registrations.TryGetValue(type, out var list) ? list.ToList() : new();
        }

        public object Resolve(Type type) => Resolve(type, null!);

        public object Resolve(Type type, string name)
        {
            try
            {
                if (Find(type, name) is { } registration) return Get(registration);
                if (name is null && TryResolveSpecial(type, out var special)) return special!;
                if (name is null && IsConstructible(type)) return Construct(type);
            }
            catch (ContainerResolutionException) { throw; }
            catch (Exception ex) { throw new ContainerResolutionException(type, name, ex is TargetInvocationException { InnerException: { } inner } ? inner : ex); }
            throw new ContainerResolutionException(type, name);
        }

        private object Get(Registration registration)
        {
            var target = registration.Shared ?? registration;
            if (!target.Singleton) return Construct(target.Implementation);
            if (target.Instance is { } existing) return existing;
            lock (target)
                return target.Instance ??= Construct(target.Implementation);
        }

        private static Type? ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (!type.IsGenericType) return null;
            var definition = type.GetGenericTypeDefinition();
            return definition == typeof(IEnumerable<>) || definition == typeof(List<>) || definition == typeof(IList<>)
                || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>) || definition == typeof(ICollection<>)
                ? type.GetGenericArguments()[0] : null;
        }

        private bool TryResolveSpecial(Type type, out object? result)
        {
            result = null;
            if (ElementType(type) is { } element)
            {
                var items = FindAll(element).Select(Get).ToList();
                var array = Array.CreateInstance(element, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                result = type.IsArray ? array : Activator.CreateInstance(typeof(List<>).MakeGenericType(element), array);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<>))
            {
                result = GetType().GetMethod(nameof(CreateFactory), BindingFlags.NonPublic | BindingFlags.Instance)!
                    .MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(this, null);
            }
            return result is not null;
        }

        private Func<T> CreateFactory<T>() => () => (T)Resolve(typeof(T));

        private static bool IsConstructible(Type type) =>
            type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);

        private bool CanResolve(Type type, HashSet<Type> visiting)
        {
            if (IsRegistered(type) || ElementType(type) is not null) return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<>)) return true;
            if (!IsConstructible(type) || !visiting.Add(type)) return false;
            try { return SelectConstructor(type, visiting) is not null; }
            finally { visiting.Remove(type); }
        }

        private ConstructorInfo? SelectConstructor(Type type, HashSet<Type> visiting) =>
            type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, visiting)));

        private object Construct(Type type)
        {
            if (!IsConstructible(type)) throw new ContainerResolutionException(type, null);
            var constructor = SelectConstructor(type, new HashSet<Type> { type }) ?? throw new ContainerResolutionException(type, null);
            // An optional parameter takes a registered service, else its default value.
            var arguments = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && !IsRegistered(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType))
                .ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
