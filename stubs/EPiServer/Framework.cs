/*
 * Stand-in for the CMS host: initialization modules and the engine that runs them, the service
 * locator over the application's service provider, logging and the current principal.
 */
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Framework
{
    public interface IInitializableModule
    {
        void Initialize(InitializationEngine context);

        void Uninitialize(InitializationEngine context);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class InitializableModuleAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : InitializableModuleAttribute
    {
        public ModuleDependencyAttribute(params Type[] dependencies)
        {
            Dependencies = dependencies;
        }

        public Type[] Dependencies { get; }
    }
}

namespace EPiServer.Framework.Initialization
{
    /// <summary>
    /// Finds the module classes (those with InitializableModuleAttribute) in the given assemblies,
    /// lets the configurable ones add their services, then initializes them all, dependencies first.
    /// </summary>
    public class InitializationEngine
    {
        private readonly List<IInitializableModule> _modules;

        public InitializationEngine(IEnumerable<Assembly> assemblies)
        {
            var types = assemblies.SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && typeof(IInitializableModule).IsAssignableFrom(t)
                            && t.GetCustomAttributes<InitializableModuleAttribute>().Any())
                .ToList();
            var ordered = new List<Type>();
            void Visit(Type type)
            {
                if (ordered.Contains(type)) return;
                foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>().SelectMany(d => d.Dependencies))
                {
                    if (types.Contains(dependency)) Visit(dependency);
                }
                ordered.Add(type);
            }
            types.ForEach(Visit);
            _modules = ordered.Select(t => (IInitializableModule)Activator.CreateInstance(t)!).ToList();
        }

        public IReadOnlyList<IInitializableModule> Modules => _modules;

        public void ConfigureModules(IServiceCollection services)
        {
            var context = new ServiceConfigurationContext(services);
            foreach (var module in _modules.OfType<IConfigurableModule>())
            {
                module.ConfigureContainer(context);
            }
        }

        public void Initialize(IServiceProvider services)
        {
            ServiceLocator.SetServiceProvider(services);
            // Modules are only initialized here; this engine has no uninitialize step, so no
            // module's Uninitialize is ever called, unlike the CMS engine, which uninitializes its
            // modules on shutdown.
            _modules.ForEach(m => m.Initialize(this));
        }
    }
}

namespace EPiServer.ServiceLocation
{
    public interface IConfigurableModule : IInitializableModule
    {
        void ConfigureContainer(ServiceConfigurationContext context);
    }

    public class ServiceConfigurationContext
    {
        public ServiceConfigurationContext(IServiceCollection services)
        {
            Services = services;
        }

        public IServiceCollection Services { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    [InitializableModule]
    public class ServiceContainerInitialization : IInitializableModule
    {
        /// <summary>
        /// Does nothing in this stub, unlike the CMS module of this name, which sets up the service
        /// container; here AddCmsStandIn and InitializationEngine.Initialize do that work, and
        /// modules can still name this type as a dependency.
        /// </summary>
        public void Initialize(InitializationEngine context) { }

        public void Uninitialize(InitializationEngine context) { }
    }

    public interface IServiceLocator
    {
        T GetInstance<T>() where T : notnull;

        bool TryGetExistingInstance<T>(out T instance);
    }

    /// <summary>
    /// Resolves from the current request's services when there is a request, else from the root.
    /// </summary>
    public class ServiceLocator : IServiceLocator
    {
        private static IServiceProvider? _root;

        public static IServiceLocator Current => new ServiceLocator();

        public static void SetServiceProvider(IServiceProvider provider) => _root = provider;

        private static IServiceProvider Provider =>
            _root?.GetService<IHttpContextAccessor>()?.HttpContext?.RequestServices
            ?? _root
            ?? throw new InvalidOperationException("The service locator has not been initialized.");

        public T GetInstance<T>() where T : notnull => Provider.GetRequiredService<T>();

        public bool TryGetExistingInstance<T>(out T instance)
        {
            instance = _root == null ? default! : (T)Provider.GetService(typeof(T))!;
            return instance != null;
        }
    }
}

namespace EPiServer.Web
{
    [InitializableModule]
    public class InitializationModule : IInitializableModule
    {
        /// <summary>
        /// Empty in this stub, unlike the CMS module of this name, which does the CMS's own
        /// start-up work; it remains only so that modules can name it as a dependency.
        /// </summary>
        public void Initialize(InitializationEngine context) { }

        public void Uninitialize(InitializationEngine context) { }
    }
}

namespace EPiServer.Logging
{
    public interface ILogger
    {
        void Error(string message);

        void Warning(string message);
    }

    public static class LogManager
    {
        /// <summary>
        /// Every logger here writes its messages straight to standard error, unlike the CMS, whose
        /// loggers go through the configured logging providers.
        /// </summary>
        public static ILogger GetLogger(Type type) => new ConsoleLogger(type.FullName!);

        private sealed class ConsoleLogger : ILogger
        {
            private readonly string _name;

            public ConsoleLogger(string name)
            {
                _name = name;
            }

            public void Error(string message) => Console.Error.WriteLine("ERROR " + _name + ": " + message);

            public void Warning(string message) => Console.Error.WriteLine("WARN " + _name + ": " + message);
        }
    }
}

namespace EPiServer.Security
{
    public interface IPrincipalAccessor
    {
        IPrincipal Principal { get; }
    }

    /// <summary>
    /// The current principal is the signed-in user of the current request.
    /// </summary>
    public class HttpContextPrincipalAccessor : IPrincipalAccessor
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public HttpContextPrincipalAccessor(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public IPrincipal Principal => _httpContextAccessor.HttpContext?.User ?? new ClaimsPrincipal(new ClaimsIdentity());
    }

    public static class PrincipalInfo
    {
        public static IPrincipal CurrentPrincipal =>
            ServiceLocator.Current.TryGetExistingInstance<IPrincipalAccessor>(out var accessor)
                ? accessor.Principal
                : new ClaimsPrincipal(new ClaimsIdentity());
    }
}
