/*
 * One trace shown on a graph: its data, name, color, visibility and selection, with a color picker
 * command. Events report selection or trace changes, and the object can be cloned.
 */
using System;
using System.Windows.Input;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public interface ITraceViewModel : ICloneable
	{
		bool Selected { get; set; }
		event EventHandler SelectedChanged;
		event EventHandler TraceChanged;
		bool Visible { get; set; }

		string Name { get; set; }
		ICommand SelectColorCommand { get; }

		VALRADOR.Data.Trace Trace { get; set; } // commonality

		System.Drawing.Color Color { get; set; }
	}
}
