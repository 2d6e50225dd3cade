using System.Collections.Generic;
using System.Collections;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// Combines functions as their upper envelope: at each x the largest result wins, and functions
    /// returning NaN are ignored.
    /// </summary>
    public class MultiFunction : IFunction
    {
        public IEnumerable<IFunction> Functions { get; set; }

        public MultiFunction(IEnumerable<IFunction> functions)
        {
            Functions = functions;
        }

        #region IFunction Members

        public double ComputeY(double x)
        {
            bool isValidValue = false;
            double maxValue = double.NegativeInfinity;
            foreach (IFunction f in Functions)
            {
                double d = f.ComputeY(x);
                if (!double.IsNaN(d))
                {
                    //We have a valid set of one or more points where the functions cross the x value.   Compute the
                    //maximum of all the functions at the given x value.
                    isValidValue = true;
                    if (d > maxValue)
                    {
                        maxValue = d;
                    }
                }
            }
            // All NaN, or an empty set of functions, gives NaN rather than negative infinity.
            return isValidValue ? maxValue : double.NaN;
        }

        public double PeakYOverRange(double xStart, double xStop, out double xAxisLocationOfPeak)
        {
            bool isValidValue = false;
            double maxValue = double.NegativeInfinity;
            xAxisLocationOfPeak = double.NaN;
            foreach (IFunction f in Functions)
            {
                double xAxisLocationOfPeakTmp = double.NaN;
                double d = f.PeakYOverRange(xStart, xStop, out xAxisLocationOfPeakTmp);
                if (!double.IsNaN(d))
                {
                    //We have a valid set of one or more points where the functions cross the x value.   Compute the
                    //maximum of all the functions at the given x value.
                    isValidValue = true;
                    if (d > maxValue)
                    {
                        maxValue = d;
                        // The peak location reported is the one from whichever function produced
                        // the winning value.
                        xAxisLocationOfPeak = xAxisLocationOfPeakTmp;
                    }
                }
            }
            return isValidValue ? maxValue : double.NaN;
        }

        #endregion
    }
	
}
