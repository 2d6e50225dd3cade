/*
 * Generic contract for one plot on a graph: name, visibility, selection and color with a picker
 * command, plus extra commands. T is its data; events signal selection or trace changes.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public interface IGraphPlot<T>
	{
		string Name { get; set; }
		bool Visible { get; set; }

		bool Selected { get; set; }
		event System.EventHandler SelectedChanged;
		event System.EventHandler TraceChanged;

		System.Drawing.Color Color { get; set; }
		ICommand SelectColorCommand { get; }

		IEnumerable<ICommand> PlotCommands { get; }

		T Data { get; set; }	// trace commonality
	}
}
