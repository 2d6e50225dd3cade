using System;
using System.Collections.Generic;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Converters;
using MitaLor.SpectrumPC.Infrastructure.Views;
using VALRADOR.Data.PowerDetector;

namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
	/// <summary>
	/// The state of one log graph: the log, the visible span in sample indices, the colours, the
	/// labels and cursors drawn on it. LogGraphView shows it; LogContainerViewModel drives it.
	/// </summary>
	public class LogGraphViewModel : ViewModelBase
	{
		private Log log;
		private IColorTheme colorTheme;
		private DisplayedTimeOption displayedTimeOption = DisplayedTimeOption.DeviceTime;
		private bool horizontalCursorIsActive;
		// The level the horizontal cursor starts at, in dBm, as LogGraphView places it.
		private double horizontalCursorValue = -25;
		private List<int> peakFreqLabels;
		private List<int> probeChangeLabels;
		private double cursorIndex;

		public event EventHandler LogChanged = delegate { };
		public event EventHandler SpanChanged = delegate { };
		public event EventHandler DisplayedTimeOptionChanged = delegate { };
		public event EventHandler HorizontalCursorIsActiveChanged = delegate { };
		public event EventHandler HorizontalCursorValueChanged = delegate { };
		public event EventHandler PeakFreqLabelsChanged = delegate { };
		public event EventHandler ProbeChangedLabelsChanged = delegate { };

		public LogGraphViewModel()
		{
			GraphSpan = new GraphSpan();
			GraphSpan.SpanChanged += (sender, args) =>
			{
				RaisePropertyChanged(() => SpanTimeSpanAsString);
				SpanChanged(this, EventArgs.Empty);
			};
		}

		/// <summary>The visible part of the log, in sample indices.</summary>
		public GraphSpan GraphSpan { get; private set; }

		/// <summary>
		/// Setting a log limits the span to its samples and shows them all, then raises
		/// PropertyChanged("Log") and LogChanged.
		/// </summary>
		public Log Log
		{
			get { return log; }
			set
			{
				log = value;
				if (log != null)
				{
					int count = log.SamplesArray.Length;
					GraphSpan.SetLimits(0, count, Math.Min(100, count), count);
					GraphSpan.SetStartStop(0, count);
				}
				RaisePropertyChanged(() => Log);
				LogChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>True when the span shows less than the whole log.</summary>
		public bool CanFitAll()
		{
			return GraphSpan.Width < GraphSpan.MaxWidth && GraphSpan.Width < GraphSpan.Max - GraphSpan.Min;
		}

		public IColorTheme ColorTheme
		{
			get { return colorTheme; }
			set
			{
				if (colorTheme != null)
				{
					colorTheme.ColorThemeChanged -= ColorThemeOnColorThemeChanged;
				}
				colorTheme = value;
				if (colorTheme != null)
				{
					colorTheme.ColorThemeChanged += ColorThemeOnColorThemeChanged;
				}
				RaisePropertyChanged(() => ColorTheme);
				RaisePropertyChanged(() => ColorMode);
			}
		}

		public ColorMode ColorMode
		{
			get { return colorTheme.Mode; }
		}

		/// <summary>Whether times are shown at the device's offset or in UTC.</summary>
		public DisplayedTimeOption DisplayedTimeOption
		{
			get { return displayedTimeOption; }
			set
			{
				if (value == displayedTimeOption)
				{
					return;
				}
				displayedTimeOption = value;
				RaisePropertyChanged(() => DisplayedTimeOption);
				DisplayedTimeOptionChanged(this, EventArgs.Empty);
			}
		}

		public bool HorizontalCursorIsActive
		{
			get { return horizontalCursorIsActive; }
			set
			{
				if (value == horizontalCursorIsActive)
				{
					return;
				}
				horizontalCursorIsActive = value;
				RaisePropertyChanged(() => HorizontalCursorIsActive);
				HorizontalCursorIsActiveChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>The level of the horizontal cursor, in dBm.</summary>
		public double HorizontalCursorValue
		{
			get { return horizontalCursorValue; }
			set
			{
				if (value.Equals(horizontalCursorValue))
				{
					return;
				}
				horizontalCursorValue = value;
				RaisePropertyChanged(() => HorizontalCursorValue);
				HorizontalCursorValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Sample indices that get a frequency label; null for none.</summary>
		public List<int> PeakFreqLabels
		{
			get { return peakFreqLabels; }
			set
			{
				peakFreqLabels = value;
				RaisePropertyChanged(() => PeakFreqLabels);
				PeakFreqLabelsChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Sample indices where the probe changes; null for none.</summary>
		public List<int> ProbeChangeLabels
		{
			get { return probeChangeLabels; }
			set
			{
				probeChangeLabels = value;
				RaisePropertyChanged(() => ProbeChangeLabels);
				ProbeChangedLabelsChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>The time the visible span covers, e.g. "1.50 mins".</summary>
		public string SpanTimeSpanAsString
		{
			get
			{
				if (log == null || log.SamplesArray.Length == 0)
				{
					return string.Empty;
				}
				double secondsPerSample = (log.EndTime - log.StartTime).ToTimeSpan().TotalSeconds / log.SamplesArray.Length;
				return DurationStringConverter.Convert(GraphSpan.Width * secondsPerSample);
			}
		}

		/// <summary>The sample index at the graph cursor.</summary>
		public double CursorIndex
		{
			get { return cursorIndex; }
			set
			{
				cursorIndex = value;
				RaisePropertyChanged(() => CursorIndex);
			}
		}

		private void ColorThemeOnColorThemeChanged(object sender, EventArgs eventArgs)
		{
			RaisePropertyChanged(() => ColorMode);
		}
	}
}
