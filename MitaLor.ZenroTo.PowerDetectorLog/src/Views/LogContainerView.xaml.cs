/*
 * Wires one log document to its LogContainerViewModel through the data context: on each change the
 * handlers move from the old view model and its LogGraphViewModel to the new one, and LogChanged
 * and PeakIntervalAnalysisResultsChanged then fill the summary and interval displays. The export
 * and print behaviours are attached in the constructor and detached, together with disposing the
 * graph, in CleanUp. Copy, export and print all go through RenderGraph, so each produces the graph
 * as it is drawn on screen at that moment.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Commands;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Behaviors;
using MitaLor.SpectrumPC.Infrastructure.Views;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;
using VALRADOR.Windows.MVVM;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// A document with one power detector log: the graph, the tool bar of its LogContainerViewModel,
    /// the log's summary and, while interval analysis is on, the pulse intervals. The graph's
    /// context menu shows the band of the frequency at the cursor; Ctrl+C copies the graph, and the
    /// File menu's Export and Print save or print it while this view is active.
    /// </summary>
    public partial class LogContainerView : DocumentView
    {
        private readonly ExportMenuCommand exportMenuCommand;
        private readonly PrintMenuCommand printMenuCommand;

        public LogContainerView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            // The behaviours read their Command when they attach.
            exportMenuCommand = new ExportMenuCommand { Command = new DelegateCommand(ExportGraph) };
            exportMenuCommand.Attach(this);
            printMenuCommand = new PrintMenuCommand { Command = new DelegateCommand(PrintGraph) };
            printMenuCommand.Attach(this);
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
            exportMenuCommand.Detach();
            printMenuCommand.Detach();
            GraphView.Dispose();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the old view model keeps a replaced or cleared view model from writing
            // into this view's displays.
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
            // A null or empty log leaves the previous summary text in place.
            var log = ViewModel.LogGraphViewModel.Log;
            if (log == null || log.SamplesArray.Length == 0)
            {
                return;
            }
            // The time span is EndTime minus StartTime in seconds, e.g. a two-minute log gives
            // 120.
            double seconds = (log.EndTime - log.StartTime).ToTimeSpan().TotalSeconds;
            InfoDisplay.LblTimeSpan.Text = "Time span: " + SpectrumPC.Infrastructure.Converters.DurationStringConverter.Convert(seconds);
            InfoDisplay.LblSampleCount.Text = "Samples: " + log.SamplesArray.Length;
            // The rate divides the sample count by that span, e.g. 3000 samples over 120 s give
            // "Sample rate: 25.00 /s"; a zero-length span shows n/a instead of dividing by zero.
            InfoDisplay.LblSampleRate.Text = seconds > 0 ? string.Format("Sample rate: {0:0.00} /s", log.SamplesArray.Length / seconds) : "Sample rate: n/a";
        }

        private void OnPeakIntervalAnalysisResultsChanged(object sender, EventArgs e)
        {
            // Null results set every interval field to null; the threshold shown is the horizontal
            // cursor level, in dBm, at the moment of the change.
            var results = ViewModel.PeakIntervalAnalysisResults;
            IntervalInfoDisplay.ThresholdDbm = ViewModel.LogGraphViewModel.HorizontalCursorValue;
            IntervalInfoDisplay.PulseCount = results == null ? (int?)null : results.PulseStartIndexes.Count;
            IntervalInfoDisplay.AveragePulseIntervalSecs = results == null ? (double?)null : results.MeanIntervalInSecs;
            IntervalInfoDisplay.StdDeviationOfIntervalSec = results == null ? (double?)null : results.StdDeviationIntervalInSecs;
            IntervalInfoDisplay.AveragePulseDurationSecs = results == null ? (double?)null : results.MeanPulseDurationInSecs;
        }

        /// <summary>
        /// The detector frequency of the sample at the graph cursor; 0 when there is none.
        /// </summary>
        private double FrequencyAtCursor()
        {
            var graph = ViewModel == null ? null : ViewModel.LogGraphViewModel;
            if (graph == null || graph.Log == null || graph.Log.SamplesArray.Length == 0)
            {
                return 0;
            }
            // The cursor index is fractional, so it is rounded to the nearest sample and clamped
            // into the array, e.g. 12.6 in a 10-sample log gives index 9 and -0.4 gives 0.
            int index = (int)Math.Round(graph.CursorIndex);
            index = Math.Max(0, Math.Min(graph.Log.SamplesArray.Length - 1, index));
            return graph.Log.SamplesArray[index].DetectorFreqHz;
        }

        /// <summary>
        /// The item is enabled only when FrequencyAtCursor is non-zero, so no log, an empty log, or
        /// a sample whose detector frequency is 0 all leave it disabled.
        /// </summary>
        private void OnGraphContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // The menu's one item opens the band information.
            ((MenuItem)((ContextMenu)sender).Items[0]).IsEnabled = FrequencyAtCursor() != 0;
        }

        private void OnBandInformationClick(object sender, RoutedEventArgs e)
        {
            // The frequency is read again at click time, so the dialog shows the band for where
            // the cursor is now.
            var viewModel = ServiceLocator.Current.GetInstance<FreqBandInfoDialogViewModel>();
            viewModel.Frequency = FrequencyAtCursor();
            var dialog = ServiceLocator.Current.GetInstance<IFreqBandInfoDialogView>();
            dialog.AssignViewModel(viewModel);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }

        /// <summary>
        /// The graph as an image, at its size on screen.
        /// </summary>
        private RenderTargetBitmap RenderGraph()
        {
            // Each side is at least 1 pixel because a RenderTargetBitmap cannot have zero width or
            // height, which a graph that has not been laid out would give; at 96 DPI one pixel
            // equals one device-independent unit.
            var bitmap = new RenderTargetBitmap((int)Math.Max(1, GraphView.ActualWidth), (int)Math.Max(1, GraphView.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            GraphView.DrawToBitmap(bitmap, new Point(0, 0));
            return bitmap;
        }

        private void OnCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Clipboard.SetImage(RenderGraph());
        }

        private void ExportGraph()
        {
            var dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
            // A null or empty result ends the export without writing anything.
            string file = dialogService.SaveFileDialog(FileExtensions.ImageFilter, null, "Export Graph");
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            // The encoder is picked by comparing the lower-cased extension with the FileExtensions
            // constants; any extension other than the BMP and JPEG ones gets PNG.
            string extension = Path.GetExtension(file).ToLowerInvariant();
            BitmapEncoder encoder = extension == FileExtensions.BmpExtension ? new BmpBitmapEncoder()
                : extension == FileExtensions.JpgExtension || extension == FileExtensions.JpegExtension ? new JpegBitmapEncoder()
                : (BitmapEncoder)new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(RenderGraph()));
            // File.Create replaces a file that already exists at that path.
            using (var stream = File.Create(file))
            {
                encoder.Save(stream);
            }
        }

        private void PrintGraph()
        {
            var printDialog = new PrintDialog();
            if (printDialog.ShowDialog() != true)
            {
                return;
            }
            RenderTargetBitmap bitmap = RenderGraph();
            // The image is only scaled down, never up, e.g. a 1200 × 600 graph on an 800 × 1000
            // printable area gives min(1, 0.667, 1.667) = 0.667 and prints at 800 × 400.
            double scale = Math.Min(1, Math.Min(printDialog.PrintableAreaWidth / bitmap.Width, printDialog.PrintableAreaHeight / bitmap.Height));
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawImage(bitmap, new Rect(0, 0, bitmap.Width * scale, bitmap.Height * scale));
            }
            // The view's Title is passed to PrintVisual as the print job description.
            printDialog.PrintVisual(visual, Title);
        }
    }
}
