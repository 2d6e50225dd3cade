/*
 * Keeps the DirectX surface and its FftDataGraphViewModel in step both ways: a change to the view
 * model's GraphSpan is copied into the surface's XSpan, and a pan or zoom on the surface is
 * written back into the GraphSpan. A data context change moves the subscriptions from the old view
 * model to the new one, then redraws results and colours. Dispose clears the data context first,
 * which unsubscribes from the view model, before releasing the plots, the cursor and the host.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MitaLor.ZenroTo.PowerDetectorLog.Analysis;
using MitaLor.ZenroTo.PowerDetectorLog.Graph;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;
using VALRADOR.Windows.DirectX.Graph;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// Draws the FFT bins of an FftDataGraphViewModel: the x axis is the bin index, labelled with
    /// the period; the cursor feeds the view model's CursorIndex; the span follows its GraphSpan.
    /// </summary>
    public partial class FftDataGraphView : UserControl, IDisposable
    {
        private readonly FftDataPlot plot = new FftDataPlot();
        private FftScaleToPeriodAxisConverter converter;

        public FftDataGraphView()
        {
            InitializeComponent();
            DxSurface.AddPlot(plot);
            DxSurface.FontQuality = SlimDX.Direct3D9.FontQuality.ClearType;
            // The period labels need a converter built from the results' frequency scale; until
            // results arrive the top axis shows empty labels.
            DxSurface.TopHorizontalAxisFormat = d => converter != null ? converter.GetPeriodString(d) : string.Empty;
            DxSurface.LeftVerticalAxisFormat = d => d.ToString("0.0 dB");
            DxSurface.GraphMargin = GraphMarginHelper.CalculateGraphMarginFromSystemDpi(DxSurface);
            DxSurface.XSpan.SpanChanged += XSpanOnSpanChanged;
            CursorAdornment.SelectedFunction = plot;
            DataContextChanged += OnDataContextChanged;
        }

        private FftDataGraphViewModel ViewModel
        {
            get { return DataContext as FftDataGraphViewModel; }
        }

        public void Dispose()
        {
            // Clearing DataContext runs OnDataContextChanged with the old view model, which
            // unhooks its handlers before the surface is torn down.
            DataContext = null;
            DxSurface.ClearPlots();
            DxSurface.Adornments.Clear();
            CursorAdornment.Dispose();
            WfhostGraph.Dispose();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as FftDataGraphViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                oldViewModel.GraphSpan.SpanChanged -= GraphSpanOnSpanChanged;
            }
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
                ViewModel.GraphSpan.SpanChanged += GraphSpanOnSpanChanged;
                ShowResults();
                ApplyColors();
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FftResults and ColorMode change the drawing; other properties are ignored here.
            if (e.PropertyName == "FftResults")
            {
                ShowResults();
            }
            else if (e.PropertyName == "ColorMode")
            {
                ApplyColors();
            }
        }

        private void ShowResults()
        {
            FftResults results = ViewModel.FftResults;
            // Null or empty results leave the previous plot as it was.
            if (results == null || results.Length == 0)
            {
                return;
            }
            converter = new FftScaleToPeriodAxisConverter(results.FrequencyScale);
            plot.DataBuffer = results.FftBins;
            // Infinite bins are left out of the minimum so the y range can be computed from the
            // finite values; if every bin is infinite the minimum falls back to 0.
            double max = results.FftBins.Max(), min = results.FftBins.Where(x => !double.IsInfinity(x)).DefaultIfEmpty(0).Min();
            DxSurface.YSpan.ResetLimits();
            // The y span is centred on the middle of the data and is 6 dB taller than it, e.g.
            // bins from -80 to -20 dB give centre -50 and height 66, 3 dB of room at each side.
            DxSurface.YSpan.SetSpan((max + min) / 2, max - min + 6);
            // The surface first takes the current GraphSpan, then SetStartStop asks the view model
            // to show every bin from 0 to Length - 1.
            GraphSpanOnSpanChanged(this, EventArgs.Empty);
            ViewModel.GraphSpan.SetStartStop(0, results.Length - 1);
        }

        private void ApplyColors()
        {
            IColorTheme theme = ViewModel.ColorTheme;
            DxSurface.BackColor = theme.BackgroundColor;
            DxSurface.ForeColor = theme.ForegroundColor;
            DxSurface.GridColor = theme.GridColor;
            DxSurface.BorderColor = theme.BorderColor;
            DxSurface.GridCenterColor = theme.GridCenterColor;
            CursorAdornment.Color = theme.ForegroundColor;
            plot.ComputePointsNeeded = true;
            DxSurface.DoRender();
        }

        private void GraphSpanOnSpanChanged(object sender, EventArgs e)
        {
            var span = ViewModel.GraphSpan;
            // Limits are set before the span so the new centre and width are placed within the
            // current bounds.
            DxSurface.XSpan.SetLimits(span.Min, span.Max, span.MinWidth, span.MaxWidth);
            DxSurface.XSpan.SetSpan(span.Center, span.Width);
            DxSurface.DoRender();
        }

        private void XSpanOnSpanChanged(Span sender, SpanEventArgs args)
        {
            // Surface changes are written back only once results exist, so the surface's span
            // before any data does not overwrite the view model's.
            if (ViewModel != null && ViewModel.FftResults != null)
            {
                ViewModel.GraphSpan.SetCenterWidth(DxSurface.XSpan.Center, DxSurface.XSpan.Width);
            }
        }

        private void cursor_XChanged(object sender, EventArgs e)
        {
            if (ViewModel != null && ViewModel.FftResults != null)
            {
                // The cursor index is the peak location the adornment reports, or its plain X when
                // that location is NaN.
                ViewModel.CursorIndex = double.IsNaN(CursorAdornment.XAxisLocationOfPeak) ? CursorAdornment.X : CursorAdornment.XAxisLocationOfPeak;
            }
        }
    }
}
