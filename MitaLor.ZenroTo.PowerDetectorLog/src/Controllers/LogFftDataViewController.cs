/*
 * Opens FFT result windows in the main region when a ShowFftDataEvent arrives, reusing an open
 * window whose view model has the same log filename, whole-log flag and start and end instants.
 * The constructor subscribes OnShowFftData, which either builds a view model and passes it to
 * NewFftDataContainerWindow, or activates the match found by FindExistingContainerWindow.
 * CreateNewFftDataView resolves the view, adds it to the region and records it in existingViews.
 * Its Closed handler takes it out of both again, so a closed window is never matched later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Unity;
using MitaLor.ZenroTo.PowerDetectorLog.Analysis;
using MitaLor.ZenroTo.PowerDetectorLog.Views;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Events;
using IO = System.IO;
using MitaLor.SpectrumPC.Infrastructure.Views;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;
using NodaTime;

namespace MitaLor.ZenroTo.PowerDetectorLog.Controllers
{
    public class LogFftDataViewController
    {
        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;
        /// <summary>
        /// Open windows searched for reuse; a view leaves this list only through its Closed
        /// handler.
        /// </summary>
        private readonly List<FftDataContainerView> existingViews = new List<FftDataContainerView>();

        public LogFftDataViewController(IUnityContainer container, IEventAggregator events, IRegionManager regionManager)
        {
            this.container = container;
            this.regionManager = regionManager;

            var showFftDataEvent = events.GetEvent<ShowFftDataEvent>();
            showFftDataEvent.Subscribe(OnShowFftData);
        }

        public void NewFftDataContainerWindow(FftDataContainerViewModel containerViewModel)
        {
            var fftDataContainerView = CreateNewFftDataView();
            fftDataContainerView.AssignViewModel(containerViewModel);
        }

        private FftDataContainerView CreateNewFftDataView()
        {
            var mainRegion = regionManager.Regions[RegionNames.MainRegion];

            var fftDataContainerView = container.Resolve<FftDataContainerView>();

            // remove from list of existing when it's closed
            EventHandler closedHandler = null;
            // The handler refers to itself so it can unsubscribe. It also removes the view from
            // the region, clears its DataContext and calls CleanUp, so nothing here keeps the
            // closed view alive.
            closedHandler = (o, e) =>
                {
                    var sender = o as FftDataContainerView;
                    if (sender != null)
                    {
                        existingViews.Remove(sender);
                        sender.Closed -= closedHandler;
                        mainRegion.Remove(sender);
                        sender.CleanUp();
                        sender.DataContext = null;
                    }
                };
            fftDataContainerView.Closed += closedHandler;
            mainRegion.Add(fftDataContainerView);

            existingViews.Add(fftDataContainerView);

            return fftDataContainerView;
        }

        /// <summary>
        /// Numbers partial-log windows; it grows only when a partial window is created, never when
        /// one is reused.
        /// </summary>
        private int partialCount;
        private void OnShowFftData(ShowFftDataEventArgs args)
        {
            var fftDataContainerView = FindExistingContainerWindow(args); // look for matching view, if exists, activate it

            if (fftDataContainerView == null) // create a new view
            {
                var containerVm = container.Resolve<FftDataContainerViewModel>();

                // For a log named run.csv, the whole-log window is titled FFT_all_run, and the
                // first two partial windows are fft_p0_run and fft_p1_run.
                if (args.IsEntireLog)
                    containerVm.Title = string.Format("FFT_all_{0}", IO.Path.GetFileNameWithoutExtension(args.OriginalLogFilename));
                else
                    containerVm.Title = string.Format("fft_p{1}_{0}", IO.Path.GetFileNameWithoutExtension(args.OriginalLogFilename), partialCount++);

                containerVm.OriginalLogFilename = args.OriginalLogFilename;

                // NodaTime's Instant.FromDateTimeUtc needs DateTimeKind.Utc values. It is the same
                // conversion FindExistingContainerWindow applies, so a later event with equal
                // times matches this window.
                FftResults fftResults = new FftResults { FftBins = args.FftData, FrequencyScale = args.FftFrequencyScale, StartSampleInstant = Instant.FromDateTimeUtc(args.StartDateTime), EndSampleInstant = Instant.FromDateTimeUtc(args.EndDateTime) };
                containerVm.FftDataGraphViewModel.FftResults = fftResults;
                containerVm.IsResultsFromEntireLog = args.IsEntireLog;

                NewFftDataContainerWindow(containerVm);
            }
            else // activate existing view
            {
                var mainRegion = regionManager.Regions[RegionNames.MainRegion];
                mainRegion.Activate(fftDataContainerView);
            }
        }

        private FftDataContainerView FindExistingContainerWindow(ShowFftDataEventArgs args)
        {
            FftDataContainerView result = existingViews.Find(view =>
                {
                    // A view whose DataContext isn't a FftDataContainerViewModel is skipped. A
                    // match needs the flag, filename, start and end to be equal, so a different
                    // range of the same log opens a new window.
                    var viewModel = view.DataContext as FftDataContainerViewModel;
                    return viewModel != null && viewModel.IsResultsFromEntireLog == args.IsEntireLog && viewModel.OriginalLogFilename == args.OriginalLogFilename
                        && viewModel.FftDataGraphViewModel.FftResults.StartSampleInstant == Instant.FromDateTimeUtc(args.StartDateTime) && viewModel.FftDataGraphViewModel.FftResults.EndSampleInstant == Instant.FromDateTimeUtc(args.EndDateTime);
                });

            return result;
        }
    }
}
