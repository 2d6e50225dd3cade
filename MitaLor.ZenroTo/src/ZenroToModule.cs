/*
 * Prism module whose Initialize registers the dialog service and the About dialog in the Unity
 * container it receives through its constructor.
 */
using CommonServiceLocator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Logging;
using Unity;
using Unity.Lifetime;

using VALRADOR.Windows.MVVM;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.ZenroTo
{
	public class ZenroToModule : IModule
	{
		private readonly IUnityContainer container;
		private IRegionManager regionManager;

		public ZenroToModule(IUnityContainer container, IModuleManager manager, IRegionManager regionManager)
		{
			this.container = container;
			this.regionManager = regionManager;
		}

		public void Initialize()
		{
			// A transient lifetime means each resolve creates a new instance, so every About
			// dialog is a fresh Window rather than one reused after it closes.
			container.RegisterType<IDialogService, ModalDialogService>(new TransientLifetimeManager());
			container.RegisterType<IAboutDialog, Views.About>(new TransientLifetimeManager());
		}
	}
}
