/*
 * Wraps an FFT graph view model with a shared color theme. It hands the theme to the graph,
 * exposes the theme's current mode, swaps modes through a command, and re-raises the theme's
 * change event as its own ColorThemeChanged with itself as the sender.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using MitaLor.ZenroTo.PowerDetectorLog.Graph;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
	public class FftDataContainerViewModel : ViewModelBase
	{
		private readonly IColorTheme colorTheme;
        private FftDataGraphViewModel graphViewModel;

		public FftDataContainerViewModel(FftDataGraphViewModel graphViewModel, IColorTheme colorTheme, IEventAggregator events)
		{
			this.colorTheme = colorTheme;
			SwapColorsCommand = new DelegateCommand(SwapColors);
			
            FftDataGraphViewModel = graphViewModel;
            FftDataGraphViewModel.ColorTheme = colorTheme;

			// The handler captures this view model, so the theme keeps it reachable for as long as
			// the subscription stands.
			this.colorTheme.ColorThemeChanged +=
				(sender, args) => ColorThemeChanged(this, EventArgs.Empty);
		}

		public bool IsResultsFromEntireLog { get; set; }

		public ColorMode ColorMode
		{
			get
			{
				return colorTheme.Mode;
			}
		}

		public DelegateCommand SwapColorsCommand { get; private set; }

		public FftDataGraphViewModel FftDataGraphViewModel
		{
			get
			{
				return graphViewModel;
			}
			private set
			{
				// A null value keeps the current graph but still raises the property change.
				if (value != null)
				{
					value.ColorTheme = colorTheme;
					graphViewModel = value;
				}
				RaisePropertyChanged(() => FftDataGraphViewModel);
			}
		}

		public string Title { get; set; }
		public string OriginalLogFilename { get; set; }

		/// <summary>
		/// Starting with an empty handler lets the event be raised without a null check.
		/// </summary>
		public event EventHandler ColorThemeChanged = (sender, args) => { };
		
		private void SwapColors()
		{
			colorTheme.SwapModes();
		}

		private void LogGraphViewModelOnLogChanged(object sender, EventArgs eventArgs)
		{
		}
	} // class FftDataContainerViewModel
}
