/*
 * Starts the Prism application on Unity. The shell is resolved from the service locator, made the
 * application's main window and shown. Actipro DockSite controls are mapped so they can host
 * regions, and four modules are added to the catalog. UnityBootstrapper's Run calls these
 * overrides in its own order.
 */
using System.Windows;
using System.Windows.Controls;

using VALRADOR.Windows.MVVM;

using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Prism.Modularity;

using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using Unity;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Themes;

namespace MitaLor.ZenroTo
{
	public class ZenroToBootstrapper : UnityBootstrapper
	{
		protected override DependencyObject CreateShell()
		{
			return ServiceLocator.Current.GetInstance<Shell>();
		}

		protected override void InitializeShell()
		{
			base.InitializeShell();

			// The cast relies on CreateShell having returned a Window; Shell derives from Window,
			// so it holds.
			Application.Current.MainWindow = (Window)this.Shell;
			Application.Current.MainWindow.Show();
		}

		protected override Microsoft.Practices.Prism.Regions.RegionAdapterMappings ConfigureRegionAdapterMappings()
		{
			var mappings = base.ConfigureRegionAdapterMappings();

			// The adapter takes the region behavior factory so DockSite regions get the standard
			// region behaviors; the base mappings are kept and DockSite is added to them.
			var behaviorFactory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
			mappings.RegisterMapping(typeof(DockSite), new ActiproSoftware.Windows.Prism.Regions.DockSiteRegionAdapter(behaviorFactory));
			return mappings;
		}

		protected override void ConfigureModuleCatalog()
		{
			base.ConfigureModuleCatalog();

			// Casting to the concrete ModuleCatalog gives access to AddModule(Type); the modules
			// are added in the order listed below.
			ModuleCatalog moduleCatalog = (ModuleCatalog)this.ModuleCatalog;
			moduleCatalog.AddModule(typeof(ZenroToModule));

			moduleCatalog.AddModule(typeof(SpectrumPC.Menu.MenuModule));
			moduleCatalog.AddModule(typeof(SpectrumPC.Common.CommonModule));
			moduleCatalog.AddModule(typeof(PowerDetectorLog.PowerDetectorLogModule));
		}

		public ZenroToBootstrapper()
		{}

		protected override void ConfigureContainer()
		{
			base.ConfigureContainer();
		}
	}
}
