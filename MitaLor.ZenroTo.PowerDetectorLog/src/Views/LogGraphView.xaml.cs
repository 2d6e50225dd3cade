/*
 * Draws a power-detector log as a time-based graph on a DirectX surface inside this WPF view, with
 * a selection cursor, an optional horizontal level cursor, and text labels for peaks and probe
 * changes. When the DataContext becomes a LogGraphViewModel, OnPropertyChanged moves every event
 * subscription from the old view model to the new one, reapplies the colour theme and calls
 * RenderGraph. RenderGraph builds the shared axisConverter from the log's start time and
 * per-sample duration, sets the x and y limits, and hands the log and converter to the plot. The x
 * span is synchronised both ways: XSpanOnSpanChanged pushes the surface span into the view model's
 * GraphSpan, and GraphSpanOnSpanChanged copies it back. Axis labels and the mouse-position text
 * stay empty until axisConverter exists. Keyboard and mouse handlers pan, zoom and place the
 * cursor, and DrawToBitmap copies a captured frame into a RenderTargetBitmap.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NodaTime;
using VALRADOR.Data.PowerDetector;
using VALRADOR.Windows.DirectX;
using VALRADOR.Windows.DirectX.Graph;
using MitaLor.ZenroTo.PowerDetectorLog.Graph;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;
using MitaLor.SpectrumPC.Infrastructure.Converters;
using Rectangle=System.Drawing.Rectangle;
using Point=System.Drawing.Point;
using Color=System.Drawing.Color;
using MouseEventArgs=System.Windows.Forms.MouseEventArgs;
using KeyEventArgs=System.Windows.Forms.KeyEventArgs;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// Interaction logic for LogGraphView.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's ok.")]
    public partial class LogGraphView : IDisposable
    {
        /// <summary>
        /// Releases a GDI handle through gdi32; DrawToBitmap uses it to free the HBITMAP made by
        /// GetHbitmap, which managed code does not free on its own.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Runtime.InteropServices.SafeHandle.DangerousGetHandle", Justification = "Ok. This is how it's done in examples."), DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(System.IntPtr hObject);

        /// <summary>
        /// Maps between x-axis values and log times; null until RenderGraph has run for a non-empty
        /// log, and every formatter checks it and shows nothing while it is null.
        /// </summary>
        private Graph.TimeAxisConverter axisConverter;
        /// <summary>
        /// Horizontal level cursor; it is configured once in the constructor but is drawn only
        /// while OnHorizontalCursorIsActiveChanged has it in the surface's Adornments.
        /// </summary>
        private D3DGraphCursor horizontalCursor = new D3DGraphCursor();
        /// <summary>
        /// Control-coordinate point of the last left-button press; Point.Empty stands for "no press
        /// recorded".
        /// </summary>
        private Point mouseDownPoint;

        /// <summary>
        /// Peak labels this view added to the surface, kept so they can be removed later without
        /// touching other adornments.
        /// </summary>
        private readonly List<D3DGraphTextLabel> peakLabels = new List<D3DGraphTextLabel>();

        /// <summary>
        /// Probe-change labels this view added, tracked the same way as peakLabels.
        /// </summary>
        private readonly List<D3DGraphTextLabel> probeChangeLabels = new List<D3DGraphTextLabel>();

        /// <summary>
        /// Not readonly because Dispose sets it to null.
        /// </summary>
        private PowerDetectorPlot plot = new PowerDetectorPlot();

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "It's ok.")]
        public LogGraphView()
        {
            this.InitializeComponent();
            this.DxSurface.FontQuality = SlimDX.Direct3D9.FontQuality.ClearType;
            this.DxSurface.AddPlot(this.plot);
            // SetSpan takes a centre and a width, so until a log is rendered the y view runs from
            // -110 to -10 dBm.
            this.DxSurface.YSpan.SetSpan(-60, 100);
            // Top axis labels turn x positions into date-time text, falling back to an empty
            // string until both the converter and a view model exist.
            this.DxSurface.TopHorizontalAxisFormat = d =>
                {
                    if (this.axisConverter == null)
                    {
                        return string.Empty;
                    }
                    if (this.ViewModel == null)
                    {
                        return string.Empty;
                    }
                    // fixedSize false selects the culture's general "G" pattern.
                    var converted = this.ConvertXAxisLocationToDateTimeString(d, false);
                    return converted;
                };
            this.DxSurface.LeftVerticalAxisFormat = d =>
                {
                    // The "#.0" pattern keeps one decimal, e.g. -42.37 becomes "-42.4 dBm", while
                    // a value such as 0.5 loses its leading zero and shows ".5 dBm".
                    return this.axisConverter != null ? d.ToString("#.0 dBm") : string.Empty;
                };
            this.mouseDownPoint = Point.Empty;
            // The MouseDown and MouseUp handlers together tell a click from a drag when placing
            // the cursor.
            this.DxSurface.MouseDown += this.dxSurface_MouseDown_CursorPlacement;
            this.DxSurface.MouseUp += this.dxSurface_MouseUp_CursorPlacement;
            this.DxSurface.MouseMove += this.dxSurface_MouseMove;
            this.DxSurface.KeyDown += this.dxSurface_KeyDown;
            // Every pan or zoom on the surface is pushed into the view model's GraphSpan.
            this.DxSurface.XSpan.SpanChanged += this.XSpanOnSpanChanged;
            this.CursorAdornment.SelectedFunction = this.plot;
            this.horizontalCursor.Orientation = D3DGraphCursor.CursorOrientation.Horizontal;
            this.horizontalCursor.Color = Color.LightSteelBlue;
            this.horizontalCursor.Style = D3DGraphCursor.CursorStyle.Triangle;
            // Initial level of -25 dBm; OnHorizontalCursorIsActiveChanged replaces it with the
            // view model's value when the cursor is shown.
            this.horizontalCursor.Y = -25;
            this.horizontalCursor.SelectedFunction = this.plot;
            this.horizontalCursor.Visible = true;
            // Dragging the level cursor writes its new Y back to the view model.
            this.horizontalCursor.YChanged += this.HorizontalCursorOnYChanged;
            // Returns at once while no view model is set; OnPropertyChanged calls it again when
            // one arrives.
            this.RefreshColorScheme();

            // Margins are sized from the system DPI so the axis text fits at any scaling.
            this.DxSurface.GraphMargin = GraphMarginHelper.CalculateGraphMarginFromSystemDpi(this.DxSurface);
        }

        public LogGraphViewModel ViewModel
        {
            get
            {
                // Null when the DataContext is unset or of another type, which is why most
                // handlers check it first.
                return this.DataContext as LogGraphViewModel;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Keeps the view model's HorizontalCursorValue equal to the cursor position after each
        /// change.
        /// </summary>
        private void HorizontalCursorOnYChanged(object sender, EventArgs eventArgs)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.HorizontalCursorValue = this.horizontalCursor.Y;
            }
        }

        /// <summary>
        /// Returns an empty string without a view model or converter. With DeviceTime the
        /// converter's own offset is used; otherwise the instant is shown in UTC (Offset.Zero).
        /// </summary>
        private string ConvertXAxisLocationToDateTimeString(double d, bool fixedSize)
        {
            if (this.ViewModel == null)
            {
                return "";
            }
            if (this.axisConverter == null)
            {
                return "";
            }
            OffsetDateTime offsetDateTime = this.ViewModel.DisplayedTimeOption == DisplayedTimeOption.DeviceTime
                                                 ? this.axisConverter.GetOffsetDateTime(d)
                                                 : this.axisConverter.GetInstant(d).WithOffset(Offset.Zero);
            if (fixedSize)
            {
                var dto = offsetDateTime.ToDateTimeOffset();
                // Fixed, zero-padded fields on a 12-hour clock; used for the mouse-position label.
                return dto.ToString("MM/dd/yyyy hh:mm:ss tt");
            }
            else
            {
                var dto = offsetDateTime.ToDateTimeOffset();
                return dto.ToString("G");
            }
        }

        private void dxSurface_MouseMove(object sender, MouseEventArgs e)
        {
            // Outside the graph bounds the label keeps its last text.
            if (DxSurface.GraphBounds.Contains(e.X, e.Y))
            {
                var d = this.DxSurface.ConvertToXAxisFromControlBounds(e.X);
                this.LblMouseLocation.Text = this.ConvertXAxisLocationToDateTimeString(d, true);
            }
        }

        /// <summary>
        /// Applies the theme colours to the surface, the cursor arrow and every text label on the
        /// surface, marks the plot for point recomputation, redraws, then swaps the WPF brushes by
        /// colour mode.
        /// </summary>
        private void RefreshColorScheme()
        {
            if (this.ViewModel == null)
            {
                return;
            }
            IColorTheme theme = this.ViewModel.ColorTheme;
            this.DxSurface.BackColor = theme.BackgroundColor;
            this.DxSurface.ForeColor = theme.ForegroundColor;
            this.DxSurface.GridColor = theme.GridColor;
            this.DxSurface.BorderColor = theme.BorderColor;
            this.DxSurface.GridCenterColor = theme.GridCenterColor;

            // The format is read, changed and assigned back so the setter receives the new colour.
            ArrowFormat arrowFormat = this.CursorAdornment.ArrowFormat;
            arrowFormat.Color = theme.ForegroundColor;
            this.CursorAdornment.ArrowFormat = arrowFormat;
            this.CursorAdornment.Color = theme.ForegroundColor;

            // Covers every text label on the surface, not only the peak and probe-change labels
            // this view tracks.
            foreach (GraphAdornment adornment in this.DxSurface.Adornments)
            {
                var label = adornment as D3DGraphTextLabel;
                if (label != null)
                {
                    label.Color = theme.ForegroundColor;
                }
            }
            this.plot.ComputePointsNeeded = true;
            this.DxSurface.DoRender();


            // Light-theme brushes are the default; only ColorMode.Black switches to the dark ones.
            SolidColorBrush foreground = (SolidColorBrush)this.FindResource("LightThemeForegroundBrush");
            SolidColorBrush background = (SolidColorBrush)this.FindResource("LightThemeBackgroundBrush");

            if (this.ViewModel.ColorMode == ColorMode.Black)
            {
                foreground = (SolidColorBrush)this.FindResource("DarkThemeForegroundBrush");
                background = (SolidColorBrush)this.FindResource("DarkThemeBackgroundBrush");
            }

            // Replaces the entries under these keys in this view's own Resources.
            this.Resources["ThemeForegroundBrush"] = foreground;
            this.Resources["ThemeBackgroundBrush"] = background;
        }

        /// <summary>
        /// Copies the view model's span into the surface; it reads ViewModel without a check
        /// because it is only subscribed while a view model is attached.
        /// </summary>
        private void GraphSpanOnSpanChanged(object sender, EventArgs eventArgs)
        {
            double min = this.ViewModel.GraphSpan.Min;
            double max = this.ViewModel.GraphSpan.Max;
            double minWidth = this.ViewModel.GraphSpan.MinWidth;
            double maxWidth = this.ViewModel.GraphSpan.MaxWidth;
            // Limits are applied before the centre and width.
            this.DxSurface.XSpan.SetLimits(min, max, minWidth, maxWidth);
            this.DxSurface.XSpan.SetSpan(this.ViewModel.GraphSpan.Center, this.ViewModel.GraphSpan.Width);
            this.LblLogTimeSpan.Text = this.ViewModel.SpanTimeSpanAsString;
            this.DxSurface.DoRender();
        }

        /// <summary>
        /// Reverse direction of GraphSpanOnSpanChanged: the surface's current centre and width are
        /// written into GraphSpan when one exists.
        /// </summary>
        private void XSpanOnSpanChanged(Span sender, SpanEventArgs args)
        {
            if (this.ViewModel == null)
            {
                return;
            }
            if (this.ViewModel.GraphSpan != null)
            {
                this.ViewModel.GraphSpan.SetCenterWidth(this.DxSurface.XSpan.Center, this.DxSurface.XSpan.Width);
            }
        }

        #region Disposable Pattern

        /// <summary>
        /// Calls Dispose(false), which releases nothing; all cleanup happens on the disposing path.
        /// </summary>
        ~LogGraphView()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Detaches the plot and all adornments, disposes the cursors and the host, then drops
        /// references.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DxSurface.RemovePlot(this.plot);
                this.DxSurface.ClearPlots();
                this.DxSurface.Adornments.Clear();
                this.CursorAdornment.Dispose();
                this.horizontalCursor.Dispose();
                this.WfhostGraph.Dispose();
                this.WfhostGraph = null;
                // Must run before DataContext is cleared, because ViewModel reads DataContext.
                this.ViewModel.Log = null;
                // Clearing DataContext re-enters OnPropertyChanged, which unsubscribes this view
                // from the old view model's events.
                this.DataContext = null;
                this.plot.Log = null;
                this.plot = null;
                this.CursorAdornment = null;
                this.axisConverter = null;
                this.horizontalCursor = null;
            }
        }

        #endregion

        /// <summary>
        /// On a DataContext change, subscriptions move from the old view model to the new one, so
        /// the old one no longer calls into this view; a new view model also gets a colour refresh
        /// and a full render.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == LogGraphView.DataContextProperty)
            {
                var oldViewModel = e.OldValue as LogGraphViewModel;
                var newViewModel = e.NewValue as LogGraphViewModel;
                if (oldViewModel != null)
                {
                    oldViewModel.PeakFreqLabelsChanged -= this.OnPeakFreqLabelsChanged;
                    oldViewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
                    oldViewModel.GraphSpan.SpanChanged -= this.GraphSpanOnSpanChanged;
                    oldViewModel.DisplayedTimeOptionChanged -= this.OnViewModelDisplayedTimeOptionChanged;
                    oldViewModel.ColorTheme.ColorThemeChanged -= this.OnViewModelColorThemeChanged;
                    oldViewModel.ProbeChangedLabelsChanged -= this.OnProbeChangedLabelsChanged;
                    oldViewModel.HorizontalCursorIsActiveChanged -= this.OnHorizontalCursorIsActiveChanged;
                }
                if (newViewModel != null)
                {
                    newViewModel.PeakFreqLabelsChanged += this.OnPeakFreqLabelsChanged;
                    newViewModel.PropertyChanged += this.OnViewModelPropertyChanged;
                    newViewModel.GraphSpan.SpanChanged += this.GraphSpanOnSpanChanged;
                    newViewModel.DisplayedTimeOptionChanged += this.OnViewModelDisplayedTimeOptionChanged;
                    newViewModel.ColorTheme.ColorThemeChanged += this.OnViewModelColorThemeChanged;
                    newViewModel.ProbeChangedLabelsChanged += this.OnProbeChangedLabelsChanged;
                    newViewModel.HorizontalCursorIsActiveChanged += this.OnHorizontalCursorIsActiveChanged;

                    this.RefreshColorScheme();
                    this.RenderGraph();
                }
            }
            else if (e.Property == ActualWidthProperty || e.Property == ActualHeightProperty)
            {
                this.plot.ComputePointsNeeded = true;
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Shows or hides the level cursor; Y is loaded from the view model before the cursor is
        /// added so it appears at the stored level.
        /// </summary>
        private void OnHorizontalCursorIsActiveChanged(object sender, EventArgs eventArgs)
        {
            if (this.ViewModel.HorizontalCursorIsActive)
            {
                this.horizontalCursor.Y = this.ViewModel.HorizontalCursorValue;
                this.DxSurface.Adornments.Add(this.horizontalCursor);
            }
            else
            {
                this.DxSurface.Adornments.Remove(this.horizontalCursor);
            }
            this.DxSurface.DoRender();
        }

        /// <summary>
        /// Rebuilds the probe-change labels: old ones are removed first, and with no indices or no
        /// samples the surface is only redrawn.
        /// </summary>
        private void OnProbeChangedLabelsChanged(object sender, EventArgs eventArgs)
        {
            this.RemoveAllProbeChangeLabels();
            if (this.ViewModel.ProbeChangeLabels == null || this.ViewModel.ProbeChangeLabels.Count == 0)
            {
                this.DxSurface.DoRender();
                return;
            }
            List<Sample> samples = this.ViewModel.Log.GetSamples();
            if (samples.Count == 0)
            {
                this.DxSurface.DoRender();
                return;
            }
            // Labels sit 2 dB below the lowest sample, e.g. a minimum of -47.5 puts them at -49.5,
            // inside the y range RenderGraph opens down to minimum - 3.
            var min = samples.Min(x => x.EstimatedPowerDBm);
            foreach (int index in this.ViewModel.ProbeChangeLabels)
            {
                var label = new D3DGraphTextLabel
                    {
                        Text = "Probe Chg",
                        Font = new Font("Segoe UI", 8f),
                        X = index,
                        Y = min - 2,
                        Color = this.ViewModel.ColorTheme.ForegroundColor,
                        Visible = true
                    };
                this.DxSurface.Adornments.Add(label);
                this.probeChangeLabels.Add(label);
            }
            this.DxSurface.DoRender();
        }

        /// <summary>
        /// Removes only the labels this view added, then empties the tracking list.
        /// </summary>
        private void RemoveAllProbeChangeLabels()
        {
            foreach (D3DGraphTextLabel label in this.probeChangeLabels)
            {
                this.DxSurface.Adornments.Remove(label);
            }
            this.probeChangeLabels.Clear();
            this.DxSurface.DoRender();
        }

        private void OnViewModelColorThemeChanged(object sender, EventArgs eventArgs)
        {
            this.RefreshColorScheme();
        }

        /// <summary>
        /// Rebuilds the peak labels the same way as probe-change labels, but each one shows the
        /// sample's detector frequency at two digits of precision and sits at that sample's own
        /// power.
        /// </summary>
        private void OnPeakFreqLabelsChanged(object sender, EventArgs eventArgs)
        {
            this.RemoveAllPeakLabels();
            if (this.ViewModel.PeakFreqLabels == null || this.ViewModel.PeakFreqLabels.Count == 0)
            {
                this.DxSurface.DoRender();
                return;
            }
            List<Sample> samples = this.ViewModel.Log.GetSamples();
            if (samples.Count == 0)
            {
                this.DxSurface.DoRender();
                return;
            }
            foreach (int index in this.ViewModel.PeakFreqLabels)
            {
                var label = new D3DGraphTextLabel
                    {
                        Text = FrequencyStringConverter.ConvertWithSimplePrecision(samples[index].DetectorFreqHz, 2, false),
                        Font = new Font("Segoe UI", 7f),
                        X = index,
                        Y = samples[index].EstimatedPowerDBm,
                        Color = this.ViewModel.ColorTheme.ForegroundColor,
                        Visible = true
                    };
                this.DxSurface.Adornments.Add(label);
                this.peakLabels.Add(label);
            }
            this.DxSurface.DoRender();
        }

        private void RemoveAllPeakLabels()
        {
            foreach (D3DGraphTextLabel label in this.peakLabels)
            {
                this.DxSurface.Adornments.Remove(label);
            }
            this.peakLabels.Clear();
            this.DxSurface.DoRender();
        }

        /// <summary>
        /// A redraw is enough because the top-axis formatter reads DisplayedTimeOption every time
        /// it runs.
        /// </summary>
        private void OnViewModelDisplayedTimeOptionChanged(object sender, EventArgs eventArgs)
        {
            this.DxSurface.DoRender();
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only a change of Log rebuilds the graph; other property names are ignored.
                case "Log":
                    this.RenderGraph();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the axes for the current log; nothing happens if it is null or empty.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "It's ok.")]
        private void RenderGraph()
        {
            Log log = this.ViewModel.Log;
            if (log == null)
            {
                return;
            }
            if (log.SamplesArray.Length == 0)
            {
                return;
            }

            // Withouth 1 + so that all of the data appears within the graph bounds, otherwise
            // Sometimes some data will appear off to the right side.
            var duration = NodaTime.Duration.FromTicks((long)Math.Round((log.EndTime.ToUnixTimeTicks() - log.StartTime.ToUnixTimeTicks()) / (double)log.SamplesArray.Length));
            // Example: a 10 s log (100,000,000 ticks) with 1000 samples gives 100,000 ticks, i.e.
            // 10 ms per sample.
            this.axisConverter = new TimeAxisConverter(log.StartTimeWithOffset, duration);
            Span xspan = this.DxSurface.XSpan;
            xspan.ResetLimits();
            double minX = this.axisConverter.GetAxisValue(log.StartTime);
            double maxX = this.axisConverter.GetAxisValue(log.EndTime);
            double maxWidth = maxX - minX;
            // Zooming in stops at a width of 100 axis units, which is also the width Shift+Plus
            // jumps to; a log shorter than that cannot be zoomed.
            double minWidth = Math.Min(100, maxWidth);
            xspan.SetLimits(minX, maxX, minWidth, maxWidth);
            // After the limits are set, the view shows the whole log.
            xspan.SetSpan((xspan.Max + xspan.Min) / 2, xspan.Max - xspan.Min);

            this.plot.TimeConverter = this.axisConverter;
            this.plot.Log = this.ViewModel.Log;

            // Max and Min on an empty array would throw, so the length check above is required.
            float max = log.SamplesArray.Max(sample => sample.EstimatedPowerDBm);
            float min = log.SamplesArray.Min(sample => sample.EstimatedPowerDBm);

            // Adds 5 dB of headroom above and 3 dB below, e.g. samples from -50 to -20 give
            // -53..-15, range 38 and centre -34.
            max = max + 5;
            min = min - 3;
            float range = max - min;
            float center = min + range / 2;
            // As for the x span, the previous log's limits are cleared before the new span is set.
            this.DxSurface.YSpan.ResetLimits();
            this.DxSurface.YSpan.SetSpan(center, range);
            // Allowed widths of range - 1 to range + 1 (37 to 39 in the example) leave almost no
            // vertical zoom.
            this.DxSurface.YSpan.SetLimits(min, max, range - 1, range + 1);

            this.DxSurface.DoRender();
        }

        /// <summary>
        /// Captures the current frame, converts it through an HBITMAP into a BitmapSource, draws it
        /// at the host's place and size, shifts it by point, and renders it into outputBitmap.
        /// </summary>
        public void DrawToBitmap(RenderTargetBitmap outputBitmap, System.Windows.Point point)
        {
            // The host's top-left corner relative to graphLayout, so the image lands where the
            // graph sits in that layout.
            System.Windows.Point pos = this.WfhostGraph.TranslatePoint(new System.Windows.Point(0, 0), this.graphLayout);
            var visual = new DrawingVisual();
            Bitmap bitmap = null;
            BitmapSource imageSource;
            using (CapturedFrame capture = this.DxSurface.CaptureFrame())
            {
                using (System.IO.Stream stream = capture.GetStream())
                {
                    // The decoded bitmap reads from the stream, so it is used and disposed while
                    // the stream is open.
                    using (bitmap = (Bitmap)Image.FromStream(stream))
                    {
                        // GetHbitmap creates a GDI object that the garbage collector does not
                        // release, so it is deleted by hand once the BitmapSource has been built.
                        IntPtr hBitmap = bitmap.GetHbitmap();
                        imageSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        LogGraphView.DeleteObject(hBitmap);
                    }
                }
            }
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawImage(imageSource, new Rect(pos, new System.Windows.Size(this.WfhostGraph.ActualWidth, this.WfhostGraph.ActualHeight)));
            }
            // Offsets the whole drawing so the caller can place this view inside a larger bitmap.
            visual.Transform = new TranslateTransform(point.X, point.Y);
            outputBitmap.Render(visual);
        }

        /// <summary>
        /// Records only left presses; the cursor is moved on release.
        /// </summary>
        protected virtual void dxSurface_MouseDown_CursorPlacement(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.mouseDownPoint = new Point(e.X, e.Y);
            }
        }

        /// <summary>
        /// A left release within 10 pixels of the press counts as a click. For example, a press at
        /// (100,50) and release at (106,58) is exactly 10 apart, so it is not a click. On a click
        /// inside the graph bounds, the press point is made graph-relative and converted to the
        /// cursor's X. The surface is redrawn on every release.
        /// </summary>
        protected virtual void dxSurface_MouseUp_CursorPlacement(object sender, MouseEventArgs e)
        {
            if (this.mouseDownPoint != Point.Empty && e.Button == MouseButtons.Left)
            {
                Point mouse = new Point(e.X, e.Y);
                float dist = (float)Math.Sqrt(Math.Pow(mouse.X - this.mouseDownPoint.X, 2) + Math.Pow(mouse.Y - this.mouseDownPoint.Y, 2));
                if (dist < 10)
                {
                    Rectangle rect = this.DxSurface.GraphBounds;
                    if (rect.Contains(this.mouseDownPoint))
                    {
                        this.mouseDownPoint.X -= this.DxSurface.GraphBounds.X;
                        this.mouseDownPoint.Y -= this.DxSurface.GraphBounds.Y;
                        this.CursorAdornment.X = this.DxSurface.ConvertToXAxisFromGraphBounds(this.mouseDownPoint.X);
                    }
                }
            }
            this.DxSurface.DoRender();
        }

        private void cursor_XChanged(object sender, EventArgs e)
        {
            if (this.ViewModel != null)
            {
                // Prefers the cursor's peak location and falls back to its plain X when the peak
                // location is NaN.
                this.ViewModel.CursorIndex = double.IsNaN(this.CursorAdornment.XAxisLocationOfPeak) ? this.CursorAdornment.X : this.CursorAdornment.XAxisLocationOfPeak;
            }
        }

        /// <summary>
        /// PageUp/PageDown pan by half a width, e.g. width 400 at centre 1000 moves to 800 or 1200,
        /// while Shift jumps to the start or end. Plus halves the width and Minus doubles it, both
        /// re-centred on the cursor. Shift+Plus goes to MinWidth, Shift+Minus shows the full
        /// limits, and Ctrl+C runs Copy on this view.
        /// </summary>
        private void dxSurface_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Prior:
                    if (e.Shift)
                    {
                        this.DxSurface.XSpan.Center = this.DxSurface.XSpan.Min + this.DxSurface.XSpan.Width / 2;
                    }
                    else
                    {
                        this.DxSurface.XSpan.Center -= this.DxSurface.XSpan.Width / 2;
                    }
                    break;
                case Keys.Next:
                    if (e.Shift)
                    {
                        this.DxSurface.XSpan.Center = this.DxSurface.XSpan.Max - this.DxSurface.XSpan.Width / 2;
                    }
                    else
                    {
                        this.DxSurface.XSpan.Center += this.DxSurface.XSpan.Width / 2;
                    }
                    break;
                case Keys.Add:
                    case Keys.Oemplus:
                    if (e.Shift)
                    {
                        // The width is changed before the centre, so the new window is placed
                        // around the cursor at its final size.
                        this.DxSurface.XSpan.Width = this.DxSurface.XSpan.MinWidth;
                        this.DxSurface.XSpan.Center = this.CursorAdornment.X;
                    }
                    else
                    {
                        this.DxSurface.XSpan.Width /= 2;
                        this.DxSurface.XSpan.Center = this.CursorAdornment.X;
                    }
                    break;
                case Keys.Subtract:
                    case Keys.OemMinus:
                    if (e.Shift)
                    {
                        Span span = this.DxSurface.XSpan;
                        span.SetSpan((span.Min + span.Max) / 2, span.Max - span.Min);
                    }
                    else
                    {
                        this.DxSurface.XSpan.Width *= 2;
                        this.DxSurface.XSpan.Center = this.CursorAdornment.X;
                    }
                    break;
                case Keys.C:
                    if (e.Control)
                    {
                        ApplicationCommands.Copy.Execute(null, this);
                    }
                    break;
            }
        }

        private void dxSurface_MouseDown(object sender, MouseEventArgs e)
        {
            // Makes the host the focused element in this view's focus scope; a right click also
            // opens the context menu when one is set.
            FocusManager.SetFocusedElement(this, this.WfhostGraph);

            if (e.Button == MouseButtons.Right && this.ContextMenu != null)
            {
                this.ContextMenu.IsOpen = true;
            }
        }
    }
}
