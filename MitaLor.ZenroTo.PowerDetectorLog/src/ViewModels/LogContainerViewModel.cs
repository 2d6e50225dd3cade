/*
 * Coordinates a log graph view model with peak detection, probe change point analysis, peak
 * interval analysis and two FFT analyses, turning their results into graph labels and published
 * FFT events. When the graph's log changes, detection runs over every sample. When its visible
 * span changes, a 750 ms timer waits for the span to settle before peak labels and interval
 * analysis are recomputed for that span. Label visibility, auto refresh and spacing settings feed
 * back into detection settings and command enablement. FFT commands run an analysis behind a
 * progress dialog that polls for completion, then, on the UI dispatcher, either publish the
 * results through the event aggregator or show an error message.
 */
namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Analysis;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using VALRADOR.Data.PowerDetector;
    using VALRADOR.Windows.Controls;
    using VALRADOR.Windows.MVVM;
    using SpectrumPC.Infrastructure;
    using SpectrumPC.Infrastructure.Events;
    using SpectrumPC.Infrastructure.Interfaces;
    using SpectrumPC.Infrastructure.Views;
    using System.Windows.Threading;

    public class LogContainerViewModel : ViewModelBase
    {
        /// <summary>
        /// Highest spacing index, so valid indices are 0 through 3, and AdjustPeakLabelSpacing maps
        /// each one to a MinimumSeparation. The constructor's default, ceil(3 / 2.0) = 2, selects
        /// the 0.2 separation.
        /// </summary>
        public const ushort MaxLabelsSpacingSelectionValue = 3; 
        private readonly IColorTheme colorTheme;
        private readonly IEventAggregator events;
        /// <summary>
        /// Kept as two fields because ShowAllDataFftResults reuses fftAllDataAnalysis.Results as a
        /// cache, while visible-portion runs always go through fftPortionAnalysis.
        /// </summary>
        private readonly IFftAnalysis fftAllDataAnalysis;
        private readonly IFftAnalysis fftPortionAnalysis;
        private readonly ILogPeakDetection peakDetection;
        private readonly IPeakIntervalAnalysis peakIntervalAnalysis;
        private readonly IProbeChangePointsAnalysis probeChangePointsAnalysis;
        private readonly IFileMenu fileMenu;
        private readonly IDialogService dialogService; 

        /// <summary>
        /// Each SpanChanged restarts this timer, so its Tick runs only once the span has stayed
        /// unchanged for the full interval, rather than once per intermediate span during a drag or
        /// zoom.
        /// </summary>
        private readonly DispatcherTimer spanChangeThrottleTimer = new DispatcherTimer();
        private bool isAutoRefreshEnabled;
        private bool isLoading;
        private bool isPeakIntervalAnalysisActive;
        private bool isPeakLabelsVisible;
        private LogGraphViewModel logGraphViewModel;
        private ushort spacingSelectionIndex;
        private PeakIntervalResults peakIntervalAnalysisResults;

        /// <summary>
        /// Both events start with an empty delegate so they can be raised without a null check; the
        /// same applies to the two events declared further down.
        /// </summary>
        public event EventHandler IsPeakIntervalAnalysisActiveChanged = delegate { };
        public event EventHandler PeakIntervalAnalysisResultsChanged = delegate { };

        public LogContainerViewModel(
            LogGraphViewModel graphViewModel,
            ILogPeakDetection peakDetection,
            IColorTheme colorTheme,
            IFftAnalysis fftAllDataAnalysis,
            IFftAnalysis fftPortionAnalysis,
            IEventAggregator events,
            IProbeChangePointsAnalysis probeChangePointsAnalysis,
            IPeakIntervalAnalysis peakIntervalAnalysis,
            IFileMenu fileMenu,
            IDialogService dialogService)
        {
            this.fileMenu = fileMenu;
            this.dialogService = dialogService;
            this.peakDetection = peakDetection;
            this.colorTheme = colorTheme;
            this.fftAllDataAnalysis = fftAllDataAnalysis;
            this.fftPortionAnalysis = fftPortionAnalysis;
            this.events = events;
            this.probeChangePointsAnalysis = probeChangePointsAnalysis;
            this.peakIntervalAnalysis = peakIntervalAnalysis;

            // Set first so that every detection run started later in this constructor uses it.
            peakDetection.MarginAboveAvgDb = 6;
            // The commands must exist before LogGraphViewModel and the label properties are
            // assigned, because those setters call
            // RefreshPeakLabelsCommand.RaiseCanExecuteChanged.
            RefreshPeakLabelsCommand = new DelegateCommand(RefreshPeakLabels, CanRefreshPeakLabels);
            SwapColorsCommand = new DelegateCommand(SwapColors);
            TogglePeakLabelsOnOffCommand = new DelegateCommand(TogglePeakLabelsOnOff);
            OpenFileCommand = new DelegateCommand(this.ExecuteOpenFile);
            LogGraphViewModel = graphViewModel;
            peakDetection.ResultsChanged += PeakDetectionOnResultsChanged;
            // Going from the default false to true pushes any current detection results to the
            // graph. Turning auto refresh on then calls RefreshPeakLabels at once, which returns
            // early while the graph has no log.
            IsPeakLabelsVisible = true;
            IsAutoPeakLabelsRefreshEnabled = true;
            probeChangePointsAnalysis.ResultsChanged += ProbeChangePointsAnalysisOnResultsChanged;
            peakIntervalAnalysis.ResultsChanged += PeakIntervalAnalysisOnResultsChanged;
            spanChangeThrottleTimer.Interval = TimeSpan.FromMilliseconds(750);
            // Keeps the timer idle until the first span change starts it.
            spanChangeThrottleTimer.Stop();
            spanChangeThrottleTimer.Tick += (sender, args) =>
            {
                // Stopping here makes the timer single-shot, so each burst of span changes yields
                // exactly one Tick.
                spanChangeThrottleTimer.Stop();

                if (IsAutoPeakLabelsRefreshEnabled)
                {
                    RefreshPeakLabels();
                }   

                // Portion FFT availability depends on CanFitAll, so it is re-queried once the span
                // has settled.
                ShowVisiblePortionFftResultsCommand.RaiseCanExecuteChanged();

                if (IsPeakIntervalAnalysisActive)
                {
                    RefreshPeakIntervalAnalysis();
                }
            };
            // Assigning the index runs AdjustPeakLabelSpacing, which sets MinimumSeparation to 0.2
            // and, because auto refresh is already on, refreshes the peak labels.
            SpacingSelectionIndex = ((ushort)Math.Ceiling((double)MaxLabelsSpacingSelectionValue / 2)); // default to middle of available range
            LogGraphViewModel.ColorTheme = colorTheme;
            // Re-raises the theme change as this view model's own ColorThemeChanged event, with
            // this object as the sender.
            colorTheme.ColorThemeChanged += (sender, args) => ColorThemeChanged(this, EventArgs.Empty);
            // Created last; the timer Tick that references ShowVisiblePortionFftResultsCommand can
            // only fire after the constructor has returned.
            ShowAllFftResultsCommand = new DelegateCommand(ShowAllDataFftResults, IsFftOfAllDataAvailable);
            ShowVisiblePortionFftResultsCommand = new DelegateCommand(ShowPortionFftResults, IsFftOfPortionAvailable);
        }

        private void ExecuteOpenFile()
        {
            // Forwards to the file menu's OpenFile command, passing a null parameter.
            this.fileMenu.OpenFile.Execute(null);
        }

        /// <summary>
        /// Turning this on enables the graph's horizontal cursor and recomputes interval analysis
        /// for the current span; turning it off only disables the cursor. Listeners get
        /// IsPeakIntervalAnalysisActiveChanged after that work is done.
        /// </summary>
        public bool IsPeakIntervalAnalysisActive
        {
            get { return isPeakIntervalAnalysisActive; }
            set
            {
                if (value == isPeakIntervalAnalysisActive) return;
                isPeakIntervalAnalysisActive = value;
                RaisePropertyChanged(() => IsPeakIntervalAnalysisActive);
                UpdateIntervalAnalysis();
                IsPeakIntervalAnalysisActiveChanged(this, EventArgs.Empty);
            }
        }

        public ColorMode ColorMode { get { return colorTheme.Mode; } }
        public DelegateCommand TogglePeakLabelsOnOffCommand { get; private set; }
        public DelegateCommand ShowAllFftResultsCommand { get; private set; }
        public DelegateCommand ShowVisiblePortionFftResultsCommand { get; private set; }
        public ICommand OpenFileCommand { get; private set; }
        public DelegateCommand SwapColorsCommand { get; private set; }
        public DelegateCommand RefreshPeakLabelsCommand { get; set; }
        /// <summary>
        /// The setter moves the span, log and cursor subscriptions from the old graph to the new
        /// one, so a replaced graph stops driving this view model. It also hands the shared colour
        /// theme to the new graph.
        /// </summary>
        public LogGraphViewModel LogGraphViewModel
        {
            get { return logGraphViewModel; }
            private set
            {
                if (logGraphViewModel != null)
                {
                    logGraphViewModel.LogChanged -= LogGraphViewModelOnLogChanged;
                    logGraphViewModel.SpanChanged -= LogGraphViewModelOnSpanChanged;
                    logGraphViewModel.HorizontalCursorValueChanged -= LogGraphViewModelOnHorizontalCursorValueChanged;
                }

                if (value != null)
                {
                    value.SpanChanged += LogGraphViewModelOnSpanChanged;
                    value.LogChanged += LogGraphViewModelOnLogChanged;
                    value.ColorTheme = colorTheme;
                    value.HorizontalCursorValueChanged += LogGraphViewModelOnHorizontalCursorValueChanged;
                }

                logGraphViewModel = value;
                RaisePropertyChanged(() => LogGraphViewModel);
                RefreshPeakLabelsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Moving the cursor re-runs interval analysis with the new cursor value, but only while
        /// interval analysis is active.
        /// </summary>
        private void LogGraphViewModelOnHorizontalCursorValueChanged(object sender, EventArgs eventArgs)
        {
            UpdateIntervalAnalysis();
        }

        public string Title { get; set; }

        /// <summary>
        /// There is no equality check, so every assignment raises PropertyChanged and
        /// IsLoadingChanged. While the value is true, the manual refresh command is disabled.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
                IsLoadingChanged(this, EventArgs.Empty);
                RefreshPeakLabelsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Hiding labels clears them from the graph; showing them pushes the detector's latest
        /// results back, without running detection again.
        /// </summary>
        public bool IsPeakLabelsVisible
        {
            get { return isPeakLabelsVisible; }
            set
            {
                if (value == isPeakLabelsVisible) return;
                isPeakLabelsVisible = value;
                RaisePropertyChanged(() => IsPeakLabelsVisible);
                RefreshPeakLabelsCommand.RaiseCanExecuteChanged();
                UpdatePeakLabelsOnLogGraphViewModel();
            }
        }

        /// <summary>
        /// Turning auto refresh on recomputes labels immediately and disables the manual refresh
        /// command, since CanRefreshPeakLabels returns false while auto refresh is on.
        /// </summary>
        public bool IsAutoPeakLabelsRefreshEnabled
        {
         get { return isAutoRefreshEnabled; }
         set
         {

             if (value == isAutoRefreshEnabled) return;
             isAutoRefreshEnabled = value;
             RaisePropertyChanged(() => IsAutoPeakLabelsRefreshEnabled);
             RefreshPeakLabelsCommand.RaiseCanExecuteChanged();

             if (isAutoRefreshEnabled)
             {
                 RefreshPeakLabels();
             }
         }
        }

        public ushort MaxSpacingSelectionValue { get { return MaxLabelsSpacingSelectionValue; } }

        /// <summary>
        /// The equality check runs before clamping. For example, with the index at 3, assigning 7
        /// passes the check, is clamped to 3, stores 3 again, raises PropertyChanged and re-applies
        /// the spacing. Because of the clamp, AdjustPeakLabelSpacing only ever sees 0 to 3 from
        /// this setter.
        /// </summary>
        public ushort SpacingSelectionIndex
        {
            get
            {
                return spacingSelectionIndex;
            }
            set
            {
                if (value == spacingSelectionIndex) return;
                
                if (value > MaxLabelsSpacingSelectionValue)
                {
                    value = MaxLabelsSpacingSelectionValue; 
                }
                
                spacingSelectionIndex = value;
                RaisePropertyChanged(() => SpacingSelectionIndex);
                AdjustPeakLabelSpacing();
            }
        }

        public string OriginalLogFilename { get; set; }

        /// <summary>
        /// Shared by the active toggle and cursor moves. It keeps the graph's cursor visibility in
        /// step with the active flag before any recalculation happens.
        /// </summary>
        void UpdateIntervalAnalysis()
        {
            if (LogGraphViewModel != null)
            {
                LogGraphViewModel.HorizontalCursorIsActive = IsPeakIntervalAnalysisActive;
            }

            if (IsPeakIntervalAnalysisActive)
            {
                RefreshPeakIntervalAnalysis();
            }
        }

        /// <summary>
        /// Copies the new results into the property, whose setter ignores values that are Equal to
        /// the current ones.
        /// </summary>
        void PeakIntervalAnalysisOnResultsChanged(object sender, EventArgs eventArgs)
        {
            PeakIntervalAnalysisResults = peakIntervalAnalysis.Results;
        }

        public PeakIntervalResults PeakIntervalAnalysisResults
        {
            get { return peakIntervalAnalysisResults; }
            set
            {
                if (Equals(value, peakIntervalAnalysisResults)) return;
                peakIntervalAnalysisResults = value;
                RaisePropertyChanged(() => PeakIntervalAnalysisResults);
                PeakIntervalAnalysisResultsChanged(this, EventArgs.Empty);
            }
        }

        void ProbeChangePointsAnalysisOnResultsChanged(object sender, EventArgs eventArgs)
        {
            UpdateProbeChangeLabelsOnLogGraphViewModel();
        }

        /// <summary>
        /// A portion FFT needs a log with samples and CanFitAll returning true. An all-data FFT
        /// needs only a log with at least one sample.
        /// </summary>
        private bool IsFftOfPortionAvailable()
        {
            if (LogGraphViewModel.Log == null) return false;
            if (LogGraphViewModel.Log.GetSamples().Count == 0) return false;
            if (LogGraphViewModel.CanFitAll() == false) return false;
            return true;
        }

        public bool IsFftOfAllDataAvailable()
        {
            if (LogGraphViewModel.Log == null) return false;
            if (LogGraphViewModel.Log.GetSamples().Count == 0) return false;
            return true;
        }
        
        private void TogglePeakLabelsOnOff()
        {
            IsPeakLabelsVisible = !IsPeakLabelsVisible;
        }

        private void SwapColors()
        {
            colorTheme.SwapModes();
        }

        /// <summary>
        /// Maps index 0 to 0.07, 1 to 0.1, 2 to 0.2 and 3 to 0.35 for MinimumSeparation; any other
        /// index throws. With auto refresh on, the labels are recomputed straight away for the new
        /// separation.
        /// </summary>
        private void AdjustPeakLabelSpacing()
        {
            switch (SpacingSelectionIndex)
            {
                case 0:
                    peakDetection.MinimumSeparation = 0.07f;
                    break;
                case 1:
                    peakDetection.MinimumSeparation = 0.1f;
                    break;
                case 2:
                    peakDetection.MinimumSeparation = 0.2f;
                    break;
                case 3:
                    peakDetection.MinimumSeparation = 0.35f;
                    break;
                default:
                    throw new Exception("Peak label spacing exceeded maximum value!");
            }

            if (IsAutoPeakLabelsRefreshEnabled)
            {
                RefreshPeakLabels();
            }
        }

        /// <summary>
        /// Manual refresh is offered only when a log is loaded, loading has finished, labels are
        /// shown and auto refresh is off. In auto mode, span changes and settings changes already
        /// trigger the refresh.
        /// </summary>
        private bool CanRefreshPeakLabels()
        {
            if (LogGraphViewModel == null) return false;
            if (LogGraphViewModel.Log == null) return false;
            if (IsLoading) return false;
            if (IsPeakLabelsVisible == false) return false;
            if (IsAutoPeakLabelsRefreshEnabled) return false;
            return true;
        }

        private void RefreshPeakLabels()
        {
            if (LogGraphViewModel.Log == null)
            {
                return;
            }

            // Converts the span to a sample range: start = (int)(Start - 0.5) and count =
            // (int)(Stop - Start + 0.5), where each cast truncates toward zero. For example, a
            // span of 10.3 to 50.8 gives start (int)9.8 = 9 and count (int)41.0 = 41. Results come
            // back through ResultsChanged, not as a return value.
            int start = (int)(LogGraphViewModel.GraphSpan.Start - 0.5);
            int count =  (int)(LogGraphViewModel.GraphSpan.Stop - LogGraphViewModel.GraphSpan.Start + 0.5);

            peakDetection.AnalyzeDataWithinRange(LogGraphViewModel.Log.GetSamples(), start, count);
        }

        private void RefreshPeakIntervalAnalysis()
        {
            if (LogGraphViewModel.Log == null)
            {
                return;
            }

            // Uses the same conversion as RefreshPeakLabels, but start is floored at 0 and count
            // is capped at the sample array length. For example, a span of -2.0 to 5000 over 1000
            // samples gives start (int)(-2.5) = -2, raised to 0, and count 5002, capped to 1000.
            int start = (int)(LogGraphViewModel.GraphSpan.Start - 0.5);
            start = Math.Max(0, start);
            int count = (int)(LogGraphViewModel.GraphSpan.Stop - LogGraphViewModel.GraphSpan.Start + 0.5);
            count = Math.Min(LogGraphViewModel.Log.SamplesArray.Length, count);

            // The horizontal cursor value is passed as a float alongside the range; results arrive
            // later through ResultsChanged.
            peakIntervalAnalysis.AnalyzeDataWithinRange(LogGraphViewModel.Log.GetSamples(), start, count,
                (float)LogGraphViewModel.HorizontalCursorValue);
        }

        /// <summary>
        /// Calling Stop and then Start resets the 750 ms countdown, so only the last span change in
        /// a burst leads to a Tick.
        /// </summary>
        private void LogGraphViewModelOnSpanChanged(object sender, EventArgs eventArgs)
        {
            spanChangeThrottleTimer.Stop();
            spanChangeThrottleTimer.Start();
        }

        private void PeakDetectionOnResultsChanged(object sender, EventArgs eventArgs)
        {
            UpdatePeakLabelsOnLogGraphViewModel();
        }

        /// <summary>
        /// Clears the graph's labels by setting null when there are no results, the results are
        /// empty, or labels are hidden. Otherwise it gives the detector's result collection to the
        /// graph.
        /// </summary>
        private void UpdatePeakLabelsOnLogGraphViewModel()
        {
            if (LogGraphViewModel == null)
            {
                return;
            }

            if (peakDetection.Results == null || peakDetection.Results.Count == 0 || 
                IsPeakLabelsVisible == false)
            {
                LogGraphViewModel.PeakFreqLabels = null;
                return;
            }

            LogGraphViewModel.PeakFreqLabels = peakDetection.Results;
        }

        /// <summary>
        /// Probe change results are passed through unchanged, including null, and are not affected
        /// by label visibility.
        /// </summary>
        private void UpdateProbeChangeLabelsOnLogGraphViewModel()
        {
            if (LogGraphViewModel == null)
            {
                return;
            }

            LogGraphViewModel.ProbeChangeLabels = probeChangePointsAnalysis.Results;
        }

        /// <summary>
        /// A new log triggers peak detection and probe change point analysis over all samples, not
        /// only the visible span. All three commands then re-query their enablement.
        /// </summary>
        private void LogGraphViewModelOnLogChanged(object sender, EventArgs eventArgs)
        {
            if (LogGraphViewModel.Log != null)
            {
                peakDetection.AnalyzeData(LogGraphViewModel.Log.GetSamples());
                probeChangePointsAnalysis.AnalyzeData(LogGraphViewModel.Log.GetSamples());
            }

            RefreshPeakLabelsCommand.RaiseCanExecuteChanged();
            ShowAllFftResultsCommand.RaiseCanExecuteChanged();
            ShowVisiblePortionFftResultsCommand.RaiseCanExecuteChanged();
        }

        public event EventHandler ColorThemeChanged = delegate { }; 
        public event EventHandler IsLoadingChanged = delegate { }; 

        /// <summary>
        /// Takes the visible slice of samples: Skip truncates Start, while Take rounds Width to the
        /// nearest whole number. For example, Start 10.7 and Width 20.4 skip 10 samples and take
        /// 20. ToList builds a separate list before it is handed to the analysis.
        /// </summary>
        private void ShowPortionFftResults()
        {
            var graphSpan = LogGraphViewModel.GraphSpan;

            BeginFftAnalysisWithDialog(fftPortionAnalysis, 
                LogGraphViewModel.Log.GetSamples().Skip((int)graphSpan.Start).Take((int) (graphSpan.Width + 0.5)).ToList(), 
                FftPortionDataAnalysisFinishedAction);
        }
        
        private void ShowAllDataFftResults()
        {
            // don't want to recalculate if we already have the FFT results for all data. 
            if (fftAllDataAnalysis.Results != null && fftAllDataAnalysis.Results.Error == FftResultsError.OkNoError)
            {
                // Cached path: existing whole-log results are published again without a progress
                // dialog or a new calculation.
                FftAllDataAnalysisFinishedAction();
                return;
            }

            // Otherwise the whole log is analysed behind the progress dialog.
            BeginFftAnalysisWithDialog(fftAllDataAnalysis, LogGraphViewModel.Log.GetSamples(), FftAllDataAnalysisFinishedAction); 
        }

        /// <summary>
        /// Runs inside the progress dialog's callback. AnalyzeData returns a disposable wait
        /// handle, which is polled every 50 ms so that cancellation can be checked between waits.
        /// On completion it reports 100 and runs finishedAction on the application dispatcher. On
        /// cancellation it reports 0 and leaves the loop without running finishedAction. The using
        /// block disposes the handle on every exit path.
        /// </summary>
        private void BeginFftAnalysisWithDialog(IFftAnalysis fftAnalysis, List<Sample> samples, Action finishedAction)
        {
            dialogService.ExecuteProgressDialog("Calculating FFT...", "Calculating...", context =>
            {
                using (var doneEvent = fftAnalysis.AnalyzeData(samples)) // we get a reset event back, that we can use to wait on the analysis
                {
                    while (true)
                    {
                        // the FFT analysis is occurring in a separate thread. doneEvent.WaitOne will return when the 
                        // AnalyzeData function has finished.
                        // While it's not finished, we pop back from WaitOne and check if cancellation was pending.
                        bool analysisFinished = doneEvent.WaitOne(50);
                        try
                        {
                            if (analysisFinished)
                            {
                                context.Report(100, "Finished!");
                                // Dispatcher.Invoke blocks this callback until finishedAction has
                                // run on the UI thread, so the dialog closes only after the
                                // results are handled.
                                Application.Current.Dispatcher.Invoke(finishedAction);
                                return;
                            }

                            if (context.CheckCancellationPending())
                            {
                                context.Report(0, "Cancelled...");
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            context.Report(100, "Finished!");
                            Application.Current.Dispatcher.Invoke(finishedAction);
                            return;
                        }
                    }
                }
            }, new ProgressDialogSettings(false, true, true));
        }

        /// <summary>
        /// Runs on the UI dispatcher. On success it publishes the FFT bins, frequency scale,
        /// filename and the log's start and end times as UTC, with IsEntireLog set to true. An
        /// error shows a dialog, and null results do nothing.
        /// </summary>
        private void FftAllDataAnalysisFinishedAction()
        {
            if (fftAllDataAnalysis.Results != null)
            {
                if (fftAllDataAnalysis.Results.Error == FftResultsError.OkNoError)
                {
                    var eventArgs = new ShowFftDataEventArgs
                    {
                        FftData = fftAllDataAnalysis.Results.FftBins,
                        FftFrequencyScale = fftAllDataAnalysis.Results.FrequencyScale,
                        OriginalLogFilename = OriginalLogFilename,
                        IsEntireLog = true,
                        StartDateTime = LogGraphViewModel.Log.StartTime.ToDateTimeUtc(),
                        EndDateTime = LogGraphViewModel.Log.EndTime.ToDateTimeUtc()
                    };

                    events.GetEvent<ShowFftDataEvent>().Publish(eventArgs);

                    // Forces a full garbage collection once Publish has returned.
                    GC.Collect();
                }
                else
                {
                    ShowFftAnalysisErrorDialog(fftAllDataAnalysis.Results.Error);
                }
            }
        }

        /// <summary>
        /// OutOfMemoryError gets its own text and caption; every other error value gets the generic
        /// message. The callers shown here never pass OkNoError.
        /// </summary>
        void ShowFftAnalysisErrorDialog(FftResultsError error)
        {
            string text;
            string caption;
            if (error == FftResultsError.OutOfMemoryError)
            {
                text = "There was an out of memory error while processing the FFT for this plot. Recommend closing other data plots and then attempting the operation again.";
                caption = "Out of memory!";
            }
            else
            {
                caption = "Error";
                text = "There was an unknown error while processing the FFT for this plot. Recommend closing the application and trying again.";
            }
            dialogService.ShowMessage(text,  caption, DialogButton.OK, DialogImage.Error);
        }

        /// <summary>
        /// The portion variant takes its start and end times from the results' first and last
        /// sample instants rather than from the log, and sets IsEntireLog to false. Error and null
        /// handling match the all-data variant.
        /// </summary>
        private void FftPortionDataAnalysisFinishedAction()
        {
            if (fftPortionAnalysis.Results != null)
            {
                if (fftPortionAnalysis.Results.Error == FftResultsError.OkNoError)
                {
                    // In order for events to be properly fired this needs to be executed on the UI Dispatcher thread
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                    var eventArgs = new ShowFftDataEventArgs
                    {
                        FftData = fftPortionAnalysis.Results.FftBins,
                        FftFrequencyScale = fftPortionAnalysis.Results.FrequencyScale,
                        OriginalLogFilename = OriginalLogFilename,
                        IsEntireLog = false,
                        StartDateTime = fftPortionAnalysis.Results.StartSampleInstant.ToDateTimeUtc(),
                        EndDateTime = fftPortionAnalysis.Results.EndSampleInstant.ToDateTimeUtc()
                    };                  

                    events.GetEvent<ShowFftDataEvent>().Publish(eventArgs);

                    GC.Collect();   
                    
                    }));
                
                }
                else
                {
                    ShowFftAnalysisErrorDialog(fftPortionAnalysis.Results.Error);
                }
            }
        }
    }
}
