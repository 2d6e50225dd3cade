using System;
using System.Drawing;
using VALRADOR.Windows.DirectX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// The sampling of a trace of byte samples, shared by TracePlot (a byte array) and
    /// DisposableBufferTracePlot (unmanaged memory): sample i lies at x0 + i * xResolution and byte b
    /// stands for yTable[b].
    /// </summary>
    internal static class ByteTrace
    {
        internal static double ComputeY(Func<int, byte> sample, int length, double x0, double xResolution, float[] yTable, double x)
        {
            // Adding 0.5 rounds to the nearest sample for x at or above X0; the cast truncates
            // toward zero.
            int sampleIndex = (int)((x - x0) / xResolution + 0.5);    //Sample index starts at zero

            if (sampleIndex < 0 || sampleIndex > length)
            {
                return double.NaN;
            }
            // An index one past the end is allowed through and clamped to the last sample, so x up
            // to half a sample beyond the data still gets a value.
            if (sampleIndex == length)
            {
                sampleIndex = length - 1;
            }

            return yTable[sample(sampleIndex)];
        }

        internal static double PeakYOverRange(Func<int, byte> sample, int length, double x0, double xResolution, float[] yTable, double xStart, double xStop, out double xAxisLocationOfPeak)
        {
            xAxisLocationOfPeak = double.NaN;
            int startSampleIndex = (int)((xStart - x0) / xResolution);    //Sample index starts at zero
            int stopSampleIndex = (int)((xStop - x0) / xResolution);      //Sample index starts at zero

            if (startSampleIndex >= length || stopSampleIndex < 0)
            {
                return double.NaN;
            }

            if (startSampleIndex < 0)
            {
                startSampleIndex = 0;
            }
            if (stopSampleIndex >= length)
            {
                stopSampleIndex = length - 1;
            }

            //Compute the x location of this sample
            double xLoc = (startSampleIndex) * xResolution + x0;
            // The peak starts from the lowest possible table value, so any sample replaces it only
            // if it is strictly larger.
            double peakValue = yTable[0];
            if (xLoc < xStart)
            {
                startSampleIndex++;
                xLoc += xResolution;
            }
            // No sample lies inside [xStart, xStop], so the sample nearer the range is returned.
            // The reported location is a sample index, not an x value.
            if (xLoc > xStop)   //Well, then both start and stop are in the same x index (interval)
            {
                startSampleIndex = (int)((xStart - x0) / xResolution);
                if (startSampleIndex + 1 < length)
                {
                    if (xStart - ((startSampleIndex) * xResolution + x0) < ((startSampleIndex + 1) * xResolution + x0) - xStop)
                    {
                        xAxisLocationOfPeak = startSampleIndex;
                        return yTable[sample(startSampleIndex)];
                    }
                    else
                    {
                        xAxisLocationOfPeak = startSampleIndex + 1;
                        return yTable[sample(startSampleIndex + 1)];
                    }
                }
                else
                {
                    xAxisLocationOfPeak = startSampleIndex;
                    return yTable[sample(startSampleIndex)];
                }
            }
            while (xLoc <= xStop && startSampleIndex <= stopSampleIndex)
            {
                //Add this trace point to the list if it is bigger than the previous one
                if (yTable[sample(startSampleIndex)] > peakValue)
                {
                    peakValue = yTable[sample(startSampleIndex)];
                    xAxisLocationOfPeak = startSampleIndex;
                }
                //Move on to the next trace sample
                startSampleIndex++;
                xLoc += xResolution;
            }
            

            return peakValue;
        }

        internal static int ComputePoints(Func<int, byte> sample, int length, Span xSpan, double x0, double xResolution, float[] yTable, float z, Color color, PositionColorVertex[] vertices)
        {
            //Ensure that the instance x span argument is copied so we don't inadvertently grab a new span value in the middle of our work
            xSpan = (Span)xSpan.Clone();

            //Determine how many actual samples are on the screen right now
            //Set the start and stop samples to all of the data items if the x span is wider than the dataBuffer,
            //else cap the range to between the 0 and data item length.
            int startSampleIndex = 0;
            int stopSampleIndex = length - 1;
            if (xSpan.Start > x0)
            {
                startSampleIndex = (int)((xSpan.Start - x0) / xResolution);
            }
            if (xSpan.Stop < x0 + (length - 1) * xResolution)
            {
                stopSampleIndex = (int)((xSpan.Stop - x0) / xResolution) + 1;
            }
            int fittingPower = 0;
            //Compute how many data points will fit on a line (actual) pixel.           
            while ((stopSampleIndex / (1 << fittingPower) - startSampleIndex / (1 << fittingPower) + 1) > vertices.Length / 2)
            {
                fittingPower++;
            }
            int fittingValue = (1 << fittingPower);
            int fittingMask = fittingValue - 1;

            //Compute the x distance from one drawn point to the next, which spans (1 << fittingPower) trace data samples
            double xDrawResolution = fittingValue * xResolution;

            //Compute the first data point as the leftmost point that falls on the data buffer array and which is before the xSpan.Start or x0.

            double xLoc = x0 + 0.5f * (fittingValue - 1) * xResolution + startSampleIndex * xResolution;

            int i = 0;
            uint abgr = (uint)color.ToArgb();
            while (startSampleIndex <= stopSampleIndex)
            {
                int maxValue = sample(startSampleIndex);
                int minValue = maxValue;

                //Move index to the next integer boundary of fittingIndex
                startSampleIndex++;
                // Each column covers samples up to the next multiple of fittingValue, and records
                // the smallest and largest bytes so that narrow peaks survive the reduction.
                while ((startSampleIndex & fittingMask) > 0 && startSampleIndex <= stopSampleIndex)
                {
                    if (sample(startSampleIndex) > maxValue)
                    {
                        maxValue = sample(startSampleIndex);
                    }
                    else if (sample(startSampleIndex) < minValue)
                    {
                        minValue = sample(startSampleIndex);
                    }
                    startSampleIndex++;
                }

                vertices[i++] = new PositionColorVertex() { x = (float)xLoc, y = yTable[maxValue], z = z, Color = abgr };
                vertices[i++] = new PositionColorVertex() { x = (float)xLoc, y = yTable[minValue], z = z, Color = abgr };


                xLoc += xDrawResolution;
            }
            // The number of vertices written.
            return i;
        }
    }
}
