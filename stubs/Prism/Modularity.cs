// Stand-in for Prism 4: modules, the catalog and the manager that starts them.
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public interface IModuleCatalog
    {
        /// <summary>The module types, in the order they were added.</summary>
        IEnumerable<Type> Modules { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> modules = new List<Type>();

        public IEnumerable<Type> Modules
        {
            get { return modules; }
        }

        public ModuleCatalog AddModule(Type moduleType)
        {
            modules.Add(moduleType);
            return this;
        }
    }

    public interface IModuleManager
    {
        void Run();
    }

    /// <summary>Builds each module through the service locator and initializes it, in catalog order.</summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog catalog;
        private readonly IServiceLocator serviceLocator;

        public ModuleManager(IModuleCatalog catalog, IServiceLocator serviceLocator)
        {
            this.catalog = catalog;
            this.serviceLocator = serviceLocator;
        }

        public void Run()
        {
            foreach (Type moduleType in catalog.Modules)
            {
                ((IModule)serviceLocator.GetInstance(moduleType)).Initialize();
            }
        }
    }
}
