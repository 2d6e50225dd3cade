using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public interface ITraceGraphViewModel : IRemovable
	{
		/// <summary>
		/// CursorChanged is raised when CursorFrequency changes, letting other views follow the
		/// cursor.
		/// </summary>
		event EventHandler CursorChanged;
		double CursorFrequency { get; set; }

		bool UserZoomable { get; set; }
		/// <summary>
		/// AutoLimits and UserZoomable together decide whether the zoom and step commands or
		/// automatic limits set the GraphSpan.
		/// </summary>
		bool AutoLimits { get; set; }

		ITraceViewModel SelectedTrace { get; set; }
		/// <summary>
		/// The setter swaps the whole collection, so listeners on the old collection must be
		/// rewired.
		/// </summary>
		ObservableCollection<ITraceViewModel> Traces { get; set; }

		//Command for Zoom In to graph
		ICommand ZoomInCommand { get; }

		//Command for Zoom Out to graph
		ICommand ZoomOutCommand { get; }

		//Command for Fit All to graph
		ICommand FitAllCommand { get; }

		//Command to step left
		ICommand StepLeftCommand { get; }

		//Command to step right
		ICommand StepRightCommand { get; }

		GraphSpan GraphSpan { get; set; }
	}
}
