/*
 * Keeps the list of open log views as the one record of which files are showing. OnFileOpen checks
 * that list by each view model's OriginalLogFilename before reading anything, Show adds a new view
 * to both the list and "MainRegion", and the view's Closed handler takes it out of both again. The
 * constructor's extension registration and event subscription are the only setup, so the
 * controller has to exist before any FileOpenEvent it should handle is published.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;
using MitaLor.ZenroTo.PowerDetectorLog.Views;
using Unity;
using VALRADOR.Data.PowerDetector;
using VALRADOR.Data.PowerDetector.IO;

namespace MitaLor.ZenroTo.PowerDetectorLog.Controllers
{
    /// <summary>
    /// Opens power detector logs: registers the .pwrlog type with the File menu, and for each such
    /// file in a FileOpenEvent reads the log and shows it in a LogContainerView in "MainRegion"
    /// (a file already open is activated instead). A file that cannot be read is reported through
    /// the event's errors.
    /// </summary>
    public class PowerDetectorLogViewController
    {
        private readonly IUnityContainer container;
        private readonly IEventAggregator events;
        private readonly IRegionManager regionManager;
        private readonly ILogReaderFactory readerFactory;
        private readonly List<LogContainerView> openViews = new List<LogContainerView>();

        public PowerDetectorLogViewController(IUnityContainer container, IEventAggregator events, IRegionManager regionManager, IFileMenu fileMenu, ILogReaderFactory readerFactory)
        {
            this.container = container;
            this.events = events;
            this.regionManager = regionManager;
            this.readerFactory = readerFactory;

            fileMenu.RegisterFileExtension(new FileExtensionFilter("Power Detector Logs", FileExtensions.PowerDetectorLogFileExtension));
            events.GetEvent<FileOpenEvent>().Subscribe(OnFileOpen);
        }

        private void OnFileOpen(FileOpenEventArgs args)
        {
            // Extensions are matched without regard to case, so "A.PWRLOG" is taken as well as
            // "a.pwrlog"; other files are skipped here.
            var logFiles = args.FileNames.Where(x => FileExtensions.PowerDetectorLogFileExtensions.Contains(Path.GetExtension(x), StringComparer.OrdinalIgnoreCase));
            foreach (string file in logFiles)
            {
                // Paths are compared ignoring case, so opening the same file by a differently
                // cased path activates its view instead of reading it twice.
                LogContainerView existing = openViews.FirstOrDefault(x => string.Equals(((LogContainerViewModel)x.DataContext).OriginalLogFilename, file, StringComparison.OrdinalIgnoreCase));
                if (existing != null)
                {
                    regionManager.Regions[RegionNames.MainRegion].Activate(existing);
                    continue;
                }

                Log log;
                // An invalid file and any exception from getting the reader, validating or reading
                // both add a notice and move on to the next file, so one bad file does not stop
                // the rest.
                try
                {
                    ILogReader reader = readerFactory.GetLogReader(file);
                    if (!reader.IsValid())
                    {
                        args.AddError(new FileNoticationMessage(file, "The file is not a power detector log."));
                        continue;
                    }
                    log = reader.ReadLog();
                }
                catch (Exception ex)
                {
                    args.AddError(new FileNoticationMessage(file, ex.Message));
                    continue;
                }

                // Only a file that was read without error is shown and published to the most
                // recently used menu.
                Show(file, log);
                events.GetEvent<AddFileToMostRecentlyUsedMenu>().Publish(file);
            }
        }

        private void Show(string file, Log log)
        {
            var mainRegion = regionManager.Regions[RegionNames.MainRegion];
            var viewModel = container.Resolve<LogContainerViewModel>();
            viewModel.Title = Path.GetFileNameWithoutExtension(file);
            viewModel.OriginalLogFilename = file;

            var view = container.Resolve<LogContainerView>();
            view.AssignViewModel(viewModel);
            // The handler is held in a variable so it can unsubscribe itself; it removes the view
            // from openViews and the region before CleanUp and ClearViewModel, so a later open of
            // the same file reads it anew.
            EventHandler closedHandler = null;
            closedHandler = (o, e) =>
                {
                    view.Closed -= closedHandler;
                    openViews.Remove(view);
                    mainRegion.Remove(view);
                    view.CleanUp();
                    view.ClearViewModel();
                };
            view.Closed += closedHandler;
            mainRegion.Add(view);
            openViews.Add(view);

            // The log is set last; its setter limits the graph span to the samples and shows them
            // all, e.g. 5000 samples give limits 0 to 5000, a minimum width of 100 and the full
            // span.
            viewModel.LogGraphViewModel.Log = log;
        }
    }
}
