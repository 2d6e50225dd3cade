using System;
using System.Linq;
using VALRADOR.Windows.DirectX.Direct3D9;
using SlimDX.Direct3D9;
using System.Runtime.InteropServices;
using SlimDX;
using System.Drawing;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// Draws byte samples as vertical min/max lines. Sample i sits at X0 + i * XResolution, and
    /// byte b maps to Y0 + b * YResolution.
    /// </summary>
    public class TracePlot : IPlot, IFunction
    {
        /// <summary>
        /// 8192 vertices, two per drawn column, allow up to 4096 columns.
        /// </summary>
        const int NUM_VERTICES = 1024 * 8;   //Enough to hold a fully structured screen full of
        //points (assuming the trace plot is near the same resolution as the video
        //display).  This way, a new buffer is not allocated with every frame


        private VertexBuffer vb;
        private int numLines;
        private double xResolution;
        private double x0;
        private double yResolution;
        private double y0;
        private float z;
        private bool useXAxis2;
        private bool useYAxis2;
        private bool computePointsNeeded;
        private Color color;

        private byte[] dataBuffer;
        private float[] yTable;
        private PositionColorVertex[] vertices;

        #region IPlot Members

        public bool Visible { get; set; }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    computePointsNeeded = true;
                }
            }
        }

        public int VertexSize { get { return Marshal.SizeOf(typeof(PositionColorVertex)); } }
        public VertexFormat VertexFormat { get { return VertexFormat.Position | VertexFormat.Diffuse; } }

        public VertexBuffer VertexBuffer { get { return vb; } }

        public bool ComputePointsNeeded { get { return computePointsNeeded; } set { computePointsNeeded = value; } }

        public int NumLines { get { return numLines <= 0 ? 0 : numLines; } }

        #endregion

        public bool UseXAxis2 { get { return useXAxis2; } set {
            if (useXAxis2 != value)
            {
                useXAxis2 = value;
                computePointsNeeded = true;
            }
        } }
        public bool UseYAxis2 { get { return useYAxis2; } set {
            if (useYAxis2 != value)
            {
                useYAxis2 = value;
                computePointsNeeded = true;
            }
        } }

        public double XResolution { get { return xResolution; } set {
            if (xResolution != value)
            {
                xResolution = value;
                computePointsNeeded = true;
            }
        } }  //unit per sample
        public double X0 { get { return x0; } 
            set {
            if (x0 != value) {
                x0 = value;
                computePointsNeeded = true;
            }
            } }          //units at sample 0
        /// <summary>
        /// Unlike the other setters, this one does not set computePointsNeeded, so the y table
        /// changes but the vertices are kept until another change requests a recompute.
        /// </summary>
        public double YResolution { get { return yResolution; } 
            set {
                yResolution = value;
                ComputeYTable();
            } }  //units per int8
        public double Y0 {
            get { return y0; }
            set
            {
                y0 = value;
                ComputeYTable();
            }
        }
        public float Z { get { return z; } 
            set {
            if (z != value)
            {
                z = value;
                computePointsNeeded = true;
            }
            } }
        public byte[] DataBuffer
        {
            get
            {
                return dataBuffer;
            }
            set
            {
                dataBuffer = value;
                computePointsNeeded = true;
            }

        }

        public TracePlot()
        {
            vb = null;
            computePointsNeeded = true;
            numLines = 0;

            Visible = true;
            useXAxis2 = false;
            useYAxis2 = false;
            x0 = 0;
            xResolution = 1;
            y0 = 0;
            yResolution = 1;
            z = 0.5f;
            dataBuffer = null;
            color = Color.Blue;

            yTable = new float[256];
            vertices = new PositionColorVertex[NUM_VERTICES];
        }

        public void AllocateD3DBuffer(Device d3dDevice)
        {
            if (d3dDevice == null || vb != null)
            {
                return;
            }
            try
            {
                // Pool.Default buffers are lost on device reset, which is why the destroy and
                // allocate pair exists.
                vb = new VertexBuffer(d3dDevice, VertexSize * NUM_VERTICES, Usage.WriteOnly, VertexFormat, Pool.Default);
            }
            catch (Exception)
            {
            }

            //If we were previously rendering data, synchronize the vertex buffer to the last know set of vertices
            UpdateVertexBufferFromVertices(numLines + 1);
        }

        public void DestroyD3DBuffer(Device d3dDevice)
        {
            if (vb != null && !vb.Disposed)
            {
                vb.Dispose();
            }
            vb = null;
        }

        public double ComputeY(double x)
        {
            if (dataBuffer == null)
            {
                return double.NaN;
            }
            // Adding 0.5 rounds to the nearest sample for x at or above X0; the cast truncates
            // toward zero.
            int sampleIndex = (int)((x - x0) / xResolution + 0.5);    //Sample index starts at zero

            if (sampleIndex < 0 || sampleIndex > dataBuffer.Length)
            {
                return double.NaN;
            }
            // An index one past the end is allowed through and clamped to the last sample, so x up
            // to half a sample beyond the data still gets a value.
            if (sampleIndex == dataBuffer.Length)
            {
                sampleIndex = dataBuffer.Length - 1;
            }

            return yTable[dataBuffer[sampleIndex]];
        }

        public double PeakYOverRange(double xStart, double xStop, out double xAxisLocationOfPeak)
        {
            xAxisLocationOfPeak = double.NaN;
            if (dataBuffer == null || yTable == null)
            {
                throw new InvalidOperationException("No data yet.");
            }
            int startSampleIndex = (int)((xStart - x0) / xResolution);    //Sample index starts at zero
            int stopSampleIndex = (int)((xStop - x0) / xResolution);      //Sample index starts at zero

            if (startSampleIndex > dataBuffer.Length || stopSampleIndex < 0)
            {
                return double.NaN;
            }

            if (startSampleIndex < 0)
            {
                startSampleIndex = 0;
            }
            if (stopSampleIndex >= dataBuffer.Length)
            {
                stopSampleIndex = dataBuffer.Length - 1;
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
                if (startSampleIndex + 1 < dataBuffer.Length)
                {
                    if (xStart - ((startSampleIndex) * xResolution + x0) < ((startSampleIndex + 1) * xResolution + x0) - xStop)
                    {
                        xAxisLocationOfPeak = startSampleIndex;
                        return yTable[dataBuffer[startSampleIndex]];
                    }
                    else
                    {
                        xAxisLocationOfPeak = startSampleIndex + 1;
                        return yTable[dataBuffer[startSampleIndex + 1]];
                    }
                }
                else
                {
                    xAxisLocationOfPeak = startSampleIndex;
                    return yTable[dataBuffer[startSampleIndex]];
                }
            }
            while (xLoc <= xStop && startSampleIndex <= stopSampleIndex)
            {
                //Add this trace point to the list if it is bigger than the previous one
                if (yTable[dataBuffer[startSampleIndex]] > peakValue)
                {
                    peakValue = yTable[dataBuffer[startSampleIndex]];
                    xAxisLocationOfPeak = startSampleIndex;
                }
                //Move on to the next trace sample
                startSampleIndex++;
                xLoc += xResolution;
            }
            

            return peakValue;
        }

        public void ComputePoints(Span xSpan)
        {
            if (dataBuffer == null || vertices == null)
            {
                numLines = 0;
                return;
            }

            // This is cleared only after the null checks, so a missing buffer leaves the request
            // pending.
            computePointsNeeded = false;    //The 'reset' condition on ComputePointsNeeded is here.  It has to be here, not prior to 
            //the null checks above, because we were not able to compute points because one or more of the required data structures
            //were not set yet.

            //Ensure that the instance x span argument is copied so we don't inadvertently grab a new span value in the middle of our work
            xSpan = (Span)xSpan.Clone();

            //Determine how many actual samples are on the screen right now
            //Set the start and stop samples to all of the data items if the x span is wider than the dataBuffer,
            //else cap the range to between the 0 and data item length.
            int startSampleIndex = 0;
            int stopSampleIndex = dataBuffer.Length - 1;
            if (xSpan.Start > x0)
            {
                startSampleIndex = (int)((xSpan.Start - x0) / xResolution);
            }
            if (xSpan.Stop < x0 + (dataBuffer.Length - 1) * xResolution)
            {
                stopSampleIndex = (int)((xSpan.Stop - x0) / xResolution) + 1;
            }
            int fittingPower = 0;
            //Compute how many data points will fit on a line (actual) pixel.           
            while ((stopSampleIndex / (1 << fittingPower) - startSampleIndex / (1 << fittingPower) + 1) > NUM_VERTICES / 2)
            {
                fittingPower++;
            }
            int fittingValue = (1 << fittingPower);
            int fittingMask = fittingValue - 1;

            //Compute the x distance from one drawn point to the next, which spans (1 << fittingPower) trace data samples
            double xDrawResolution = fittingValue * xResolution;

            //Compute the first data point as the leftmost point that falls on the data buffer array and which is before the xSpan.Start or x0.

            double xLoc = x0 + 0.5f * (fittingValue - 1) * xResolution + startSampleIndex * XResolution;

            int i = 0;
            uint abgr = (uint)Color.ToArgb();
            while (startSampleIndex <= stopSampleIndex)
            {
                int maxValue = dataBuffer[startSampleIndex];
                int minValue = maxValue;

                //Move index to the next integer boundary of fittingIndex
                startSampleIndex++;
                // Each column covers samples up to the next multiple of fittingValue, and records
                // the smallest and largest bytes so that narrow peaks survive the reduction.
                while ((startSampleIndex & fittingMask) > 0 && startSampleIndex <= stopSampleIndex)
                {
                    if (dataBuffer[startSampleIndex] > maxValue)
                    {
                        maxValue = dataBuffer[startSampleIndex];
                    }
                    else if (dataBuffer[startSampleIndex] < minValue)
                    {
                        minValue = dataBuffer[startSampleIndex];
                    }
                    startSampleIndex++;
                }

                vertices[i++] = new PositionColorVertex() { x = (float)xLoc, y = yTable[maxValue], z = z, Color = abgr };
                vertices[i++] = new PositionColorVertex() { x = (float)xLoc, y = yTable[minValue], z = z, Color = abgr };


                xLoc += xDrawResolution;
            }
            // Columns are joined as one strip, so i vertices give i - 1 segments.
            numLines = i - 1;

            //Copy the computed vertices to the vertex buffer
            UpdateVertexBufferFromVertices(i);
        }

        protected void UpdateVertexBufferFromVertices(int numVertices)
        {
            // This requires at least one segment, and refuses counts larger than the buffer.
            if (vb != null && vertices != null && numVertices > 1 && numVertices <= NUM_VERTICES)
            {
                DataStream data = null;
                try
                {
                    data = vb.Lock(0, VertexSize * numVertices, LockFlags.None);
                    data.WriteRange(vertices, 0, numVertices);
                }
                catch (Exception)
                {
                }
                finally
                {
                    try
                    {
                        if (data != null)
                        {
                            vb.Unlock();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Precomputes y for every byte value, e.g. with Y0 = -100 and YResolution = 0.5, byte 40
        /// gives -80.
        /// </summary>
        protected void ComputeYTable()
        {
            double y = y0;
            for (int i = 0; i <= 255; i++)
            {
                yTable[i] = (float)y;
                y += yResolution;
            }
        }
    }

}
