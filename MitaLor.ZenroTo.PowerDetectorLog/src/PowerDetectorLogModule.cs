/*
 * Registers analysis services, settings, a log reader factory, controllers, a band database, a
 * theme, a dialog, view models and views with the Unity container, then builds the three
 * controllers. Transient registrations give a new instance on every resolve, while
 * container-controlled ones are created once and shared. The controllers are resolved only after
 * every registration, so their dependencies can be looked up when they are constructed.
 */
using System.Windows;

using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;
using VALRADOR.Data;
using VALRADOR.Data.BandId;
using VALRADOR.Data.PowerDetector;
using VALRADOR.Data.PowerDetector.IO;
using MitaLor.ZenroTo.PowerDetectorLog.Analysis;
using MitaLor.ZenroTo.PowerDetectorLog.Controllers;
using MitaLor.ZenroTo.PowerDetectorLog.Settings;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;
using MitaLor.ZenroTo.PowerDetectorLog.Views;

namespace MitaLor.ZenroTo.PowerDetectorLog
{
    public class PowerDetectorLogModule : IModule
    {
        private readonly IUnityContainer container;

        /// <summary>
        /// Every registration below goes into this container, which is the only state the module
        /// keeps.
        /// </summary>
        public PowerDetectorLogModule(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            container.RegisterType<ILogPeakDetection, LogPeakDetection>(new TransientLifetimeManager());
            container.RegisterType<IPeakIntervalAnalysis, PeakIntervalAnalysis>(new TransientLifetimeManager());
            container.RegisterType<IFftAnalysis, FftAnalysis>(new TransientLifetimeManager());
            container.RegisterType<IProbeChangePointsAnalysis, ProbeChangePointsAnalysis>(new TransientLifetimeManager());
            container.RegisterType<IItuRegionSetting, ItuRegionSetting>(new TransientLifetimeManager());

            // One reader factory instance is shared by every resolve from this container.
            container.RegisterType<ILogReaderFactory, LogReaderFactory>(new ContainerControlledLifetimeManager());

            container.RegisterType<PowerDetectorLogViewController>(new ContainerControlledLifetimeManager());
            container.RegisterType<LogFftDataViewController>(new ContainerControlledLifetimeManager());
            container.RegisterType<CloseAllController>(new ContainerControlledLifetimeManager());
            // Held as a singleton, so all consumers get the same band database instance.
            container.RegisterType<IBandIdDatabase, BandIdDatabase>(new ContainerControlledLifetimeManager());

            container.RegisterType<IColorTheme, ColorTheme>(new TransientLifetimeManager());
            
            container.RegisterType<IFreqBandInfoDialogView, FreqBandInfoDialogView>(new TransientLifetimeManager());
            // Mapping a concrete type to itself only sets its lifetime, so each resolve builds a
            // new instance.
            container.RegisterType<FreqBandInfoDialogViewModel, FreqBandInfoDialogViewModel>(new TransientLifetimeManager());

            container.RegisterType<LogContainerViewModel, LogContainerViewModel>(new TransientLifetimeManager());
            container.RegisterType<LogGraphViewModel, LogGraphViewModel>(new TransientLifetimeManager());
            container.RegisterType<LogContainerView, LogContainerView>(new TransientLifetimeManager());

            container.RegisterType<FftDataContainerViewModel, FftDataContainerViewModel>(new TransientLifetimeManager());
            container.RegisterType<FftDataGraphViewModel, FftDataGraphViewModel>(new TransientLifetimeManager());
            container.RegisterType<FftDataContainerView, FftDataContainerView>(new TransientLifetimeManager());

            // The results are discarded, but these controllers are container-controlled, so the
            // container keeps and reuses them; resolving here creates them during initialization
            // rather than on first use.
            container.Resolve<PowerDetectorLogViewController>();
            container.Resolve<LogFftDataViewController>();
            container.Resolve<CloseAllController>();
        }
    }
}
