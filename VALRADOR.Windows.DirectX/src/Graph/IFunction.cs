/*
 * A function of x that yields y and reports its peak over an x range.
 */
#region using
using System.Windows.Forms;
#endregion

namespace VALRADOR.Windows.DirectX.Graph
{
    public interface IFunction
    {
        double ComputeY         (double x);
        
        double PeakYOverRange   (double xStart, double xStop, out double xAxisLocationOfPeak);
    }
}
