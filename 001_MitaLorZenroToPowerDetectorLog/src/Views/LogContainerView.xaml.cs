using System;
using System.Windows;
using MitaLor.SpectrumPC.Infrastructure.Views;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// A document with one power detector log: the graph, the tool bar of its LogContainerViewModel,
    /// the log's summary and, while interval analysis is on, the pulse intervals.
    /// </summary>
    public partial class LogContainerView : DocumentView
    {
        public LogContainerView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private LogContainerViewModel ViewModel
        {
            get { return DataContext as LogContainerViewModel; }
        }

        /// <summary>
        /// Releases the graph once the view is closed.
        /// </summary>
        public void CleanUp()
        {
            GraphView.Dispose();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as LogContainerViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.PeakIntervalAnalysisResultsChanged -= OnPeakIntervalAnalysisResultsChanged;
                oldViewModel.LogGraphViewModel.LogChanged -= OnLogChanged;
            }
            if (ViewModel != null)
            {
                ViewModel.PeakIntervalAnalysisResultsChanged += OnPeakIntervalAnalysisResultsChanged;
                ViewModel.LogGraphViewModel.LogChanged += OnLogChanged;
            }
        }

        private void OnLogChanged(object sender, EventArgs e)
        {
            var log = ViewModel.LogGraphViewModel.Log;
            if (log == null || log.SamplesArray.Length == 0)
            {
                return;
            }
            double seconds = (log.EndTime - log.StartTime).ToTimeSpan().TotalSeconds;
            InfoDisplay.LblTimeSpan.Text = "Time span: " + SpectrumPC.Infrastructure.Converters.DurationStringConverter.Convert(seconds);
            InfoDisplay.LblSampleCount.Text = "Samples: " + log.SamplesArray.Length;
            InfoDisplay.LblSampleRate.Text = seconds > 0 ? string.Format("Sample rate: {0:0.00} /s", log.SamplesArray.Length / seconds) : "Sample rate: n/a";
        }

        private void OnPeakIntervalAnalysisResultsChanged(object sender, EventArgs e)
        {
            var results = ViewModel.PeakIntervalAnalysisResults;
            IntervalInfoDisplay.ThresholdDbm = ViewModel.LogGraphViewModel.HorizontalCursorValue;
            IntervalInfoDisplay.PulseCount = results == null ? (int?)null : results.PulseStartIndexes.Count;
            IntervalInfoDisplay.AveragePulseIntervalSecs = results == null ? (double?)null : results.MeanIntervalInSecs;
            IntervalInfoDisplay.StdDeviationOfIntervalSec = results == null ? (double?)null : results.StdDeviationIntervalInSecs;
            IntervalInfoDisplay.AveragePulseDurationSecs = results == null ? (double?)null : results.MeanPulseDurationInSecs;
        }
    }
}
