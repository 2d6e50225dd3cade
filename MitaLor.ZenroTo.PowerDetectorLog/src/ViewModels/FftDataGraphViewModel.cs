/*
 * Backs an FFT graph. It holds the FftResults, keeps a GraphSpan of bin indices sized to the
 * result length, and turns a fractional cursor index into a frequency, a period and a bin power
 * through a converter built from the results' frequency scale. The zoom, fit and step commands act
 * on the GraphSpan, and each span change makes all five commands re-query their enablement before
 * SpanChanged is forwarded. FftResults must be set before CursorIndex, because the cursor update
 * reads both the results and the converter without a null check. ColorMode reads and writes
 * through the current IColorTheme, whose change event is re-raised as property changes.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using Microsoft.Practices.Prism.Commands;
using MitaLor.ZenroTo.PowerDetectorLog.Analysis;
using MitaLor.ZenroTo.PowerDetectorLog.Graph;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
	public class FftDataGraphViewModel : ViewModelBase
	{
		private double cursorFreqHz;
		private double cursorIndex;
		private FftResults fftResults;
		private GraphSpan graphSpan;
		private FftScaleToPeriodAxisConverter converter;
		private double cursorPeriod;
		private double cursorRelativePower;
		/// <summary>
		/// Both events start with an empty handler, so they can be raised without checking for
		/// null.
		/// </summary>
		public event EventHandler CursorChanged = (sender, args) => { };
		public event EventHandler SpanChanged = (sender, args) => { };
		private IColorTheme colorTheme = new ColorTheme();

		public FftDataGraphViewModel()
		{
			AutoLimits = true;
			ZoomInCommand = new DelegateCommand(ZoomIn, CanZoomIn);
			ZoomOutCommand = new DelegateCommand(ZoomOut, CanZoomOut);
			FitAllCommand = new DelegateCommand(FitAll, CanFitAll);
			StepLeftCommand = new DelegateCommand(StepLeft, CanStepLeft);
			StepRightCommand = new DelegateCommand(StepRight, CanStepRight);
			GraphSpan = new GraphSpan();
			cursorIndex = 0;
			// FftResults is still null here, so SetLimits returns at once and the real limits are
			// set when results arrive.
			SetLimits();
			colorTheme.ColorThemeChanged += ColorThemeOnColorThemeChanged;
		}

		public GraphSpan GraphSpan
		{
			get { return graphSpan; }
			set
			{
				// Assigning the same span again does nothing. Otherwise the old span is
				// unsubscribed before the swap, so only the current span drives command refreshes.
				if (!ReferenceEquals(graphSpan, value))
				{
					if (GraphSpan != null)
					{
						GraphSpan.SpanChanged -= OnSpanChanged;
					}
					graphSpan = value;
					if (GraphSpan != null)
					{
						GraphSpan.SpanChanged += OnSpanChanged;
					}
					RaisePropertyChanged(() => GraphSpan);
				}
			}
		}

		internal IColorTheme ColorTheme
		{
			get { return colorTheme; }
			set
			{
				if (value == null)
				{
					throw new Exception("color theme must not be null");
				}
				// The handler moves from the old theme to the new one, so changes on a replaced
				// theme no longer raise ColorMode or ColorTheme.
				colorTheme.ColorThemeChanged -= ColorThemeOnColorThemeChanged;
				colorTheme = value;
				colorTheme.ColorThemeChanged += ColorThemeOnColorThemeChanged;
				RaisePropertyChanged(() => ColorMode);
				RaisePropertyChanged(() => ColorTheme);
			}
		}

		public ColorMode ColorMode
		{
			get { return colorTheme.Mode; }
			set
			{
				if (value == colorTheme.Mode)
				{
					return;
				}
				colorTheme.Mode = value;
				RaisePropertyChanged(() => ColorMode);
			}
		}

		public double CursorIndex
		{
			get { return cursorIndex; }
			set
			{
				// There is no equality check, so every assignment recomputes frequency, period and
				// power and raises CursorChanged, even when the index is unchanged.
				cursorIndex = value;
				RaisePropertyChanged(() => CursorIndex);
				UpdateCursorProperties();
				OnCursorChanged(EventArgs.Empty);
			}
		}

		public double CursorRelativePower
		{
			get { return cursorRelativePower; }
			set
			{
				if (value.Equals(cursorRelativePower))
				{
					return;
				}
				cursorRelativePower = value;
				RaisePropertyChanged(() => CursorRelativePower);
			}
		}

		public double CursorFrequency
		{
			get { return cursorFreqHz; }
			private set
			{
				cursorFreqHz = value;
				RaisePropertyChanged(() => CursorFrequency);
			}
		}

		public double CursorPeriod
		{
			get { return cursorPeriod; }
			private set
			{
				cursorPeriod = value;
				RaisePropertyChanged(() => CursorPeriod);
			}
		}

		public bool UserZoomable { get; set; }
		public bool AutoLimits { get; set; }
		public ICommand ZoomInCommand { get; private set; }
		public ICommand ZoomOutCommand { get; private set; }
		public ICommand FitAllCommand { get; private set; }
		public ICommand StepLeftCommand { get; private set; }
		public ICommand StepRightCommand { get; private set; }

		public FftResults FftResults
		{
			get { return fftResults; }
			set
			{
				if (Equals(value, fftResults))
				{
					return;
				}
				fftResults = value;
				// The converter is rebuilt from each new result's frequency scale. A null value
				// throws here, because FrequencyScale is read without a check.
				converter = new FftScaleToPeriodAxisConverter(fftResults.FrequencyScale);
				SetLimits();
				RaisePropertyChanged(() => FftResults);
			}
		}

		private void ColorThemeOnColorThemeChanged(object sender, EventArgs eventArgs)
		{
			RaisePropertyChanged(() => ColorMode);
			RaisePropertyChanged(() => ColorTheme);
		}

		private void UpdateCursorProperties()
		{
			CursorFrequency = converter.GetFreqInHz(CursorIndex);
			CursorPeriod = converter.GetPeriodInSeconds(CursorIndex);
			double power;
			// Adding 0.5 and casting rounds half up for non-negative indexes: 2.4 gives 2 and 2.5
			// gives 3. Because the cast truncates toward zero, -1.2 gives 0, while -1.6 gives -1.
			var fftBinIndex = (int)(CursorIndex + 0.5);
			// Outside 0 to Length the power reads NaN rather than throwing; Length, half a bin past
			// the end, reads the last bin.
			if (fftBinIndex < 0 || fftBinIndex > FftResults.Length)
			{
				power = double.NaN;
			}
			else if (fftBinIndex == FftResults.Length)
			{
				power = FftResults.FftBins[FftResults.Length - 1];
			}
			else
			{
				power = FftResults.FftBins[fftBinIndex];
			}
			CursorRelativePower = power;
		}

		private void SetLimits()
		{
			if (FftResults == null)
			{
				return;
			}
			// The third argument is capped at 100. With Length 1024 the call is (0, 1023, 100,
			// 1024); with Length 50 it is (0, 49, 49, 50).
			GraphSpan.SetLimits(0, FftResults.Length - 1, fftResults.Length > 100 ? 100 : fftResults.Length - 1, fftResults.Length);
		}

		private void OnSpanChanged(object sender, EventArgs args)
		{
			(ZoomInCommand as DelegateCommand).RaiseCanExecuteChanged();
			(ZoomOutCommand as DelegateCommand).RaiseCanExecuteChanged();
			(StepLeftCommand as DelegateCommand).RaiseCanExecuteChanged();
			(StepRightCommand as DelegateCommand).RaiseCanExecuteChanged();
			(FitAllCommand as DelegateCommand).RaiseCanExecuteChanged();
			// The commands are refreshed first, so listeners of SpanChanged already see the new
			// enablement.
			SpanChanged(this, EventArgs.Empty);
		}

		private bool CanZoomIn()
		{
			return GraphSpan.Width > GraphSpan.MinWidth;
		}

		private void ZoomIn()
		{
			GraphSpan.ZoomIn(CursorIndex);
		}

		private bool CanZoomOut()
		{
			// Zooming out is allowed only while the width is below both MaxWidth and the full
			// Min-to-Max range.
			return GraphSpan.Width < GraphSpan.MaxWidth && GraphSpan.Width < GraphSpan.Max - GraphSpan.Min;
		}

		private void ZoomOut()
		{
			GraphSpan.ZoomOut(CursorIndex);
		}

		private bool CanFitAll()
		{
			// FitAll is enabled exactly when ZoomOut is.
			return CanZoomOut();
		}

		private void FitAll()
		{
			if (FftResults == null)
			{
				return;
			}
			// Fits the view to the whole bin range, from 0 to Length - 1.
			GraphSpan.SetStartStop(0, FftResults.Length - 1);
		}

		private bool CanStepLeft()
		{
			// Start must be more than one unit past Min. With Min 0, a Start of 1 disables
			// stepping left.
			return GraphSpan.Start > GraphSpan.Min + 1;
		}

		private void StepLeft()
		{
			// Each step moves the view by one full span width.
			GraphSpan.MoveLeft(GraphSpan.Width);
		}

		private bool CanStepRight()
		{
			return GraphSpan.Stop < GraphSpan.Max - 1;
		}

		private void StepRight()
		{
			GraphSpan.MoveRight(GraphSpan.Width);
		}

		protected virtual void OnCursorChanged(EventArgs args)
		{
			CursorChanged(this, args);
		}
	}
}
