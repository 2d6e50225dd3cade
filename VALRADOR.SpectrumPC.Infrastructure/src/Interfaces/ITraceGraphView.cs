/*
 * Lets a trace graph view render itself into a WPF bitmap at a point.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces {
	public interface ITraceGraphView {
		void DrawToBitmap(RenderTargetBitmap outputBitmap, Point point);
	}
}
