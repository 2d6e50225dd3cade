/*
 * Plots a byte array as a trace of position-color line vertices and uploads them to a Direct3D
 * vertex buffer. Each byte becomes a y value through a 256-entry table built from Y0 and
 * YResolution, while X0 and XResolution place the samples along x. ByteTrace does the sampling for
 * drawing, point lookup and peak search. Setters that change the picture raise
 * computePointsNeeded; ComputePoints then rebuilds the vertices for a given x span, clears the
 * flag and copies them into the buffer. The buffer is created and released separately through
 * AllocateD3DBuffer and DestroyD3DBuffer.
 */
using System;
using System.Linq;
using VALRADOR.Windows.DirectX.Direct3D9;
using SlimDX.Direct3D9;
using System.Runtime.InteropServices;
using SlimDX;
using System.Drawing;

namespace VALRADOR.Windows.DirectX.Graph
{
    public class TracePlot : IPlot, IFunction
    {
        /// <summary>
        /// Both the vertex array and the vertex buffer have this fixed size of 8192 vertices.
        /// </summary>
        const int NUM_VERTICES = 1024 * 8;   //Enough to hold a fully structured screen full of
        //points (assuming the trace plot is near the same resolution as the video
        //display).  This way, a new buffer is not allocated with every frame


        private VertexBuffer vb;
        /// <summary>
        /// Number of line segments from the last ComputePoints, one less than its vertex count. It
        /// can be -1, which NumLines reports as 0.
        /// </summary>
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
        /// <summary>
        /// Entry i holds the y value for byte i, that is, Y0 plus i steps of YResolution.
        /// </summary>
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
        /// Like the other setters, this rebuilds what the vertices are made from, the y table, and
        /// requests a recompute.
        /// </summary>
        public double YResolution { get { return yResolution; } 
            set {
                // These two setters rebuild the table and flag a recompute even when the value is
                // unchanged.
                yResolution = value;
                ComputeYTable();
                computePointsNeeded = true;
            } }  //units per int8
        public double Y0 {
            get { return y0; }
            set
            {
                y0 = value;
                ComputeYTable();
                computePointsNeeded = true;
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
            ComputeYTable();
            vertices = new PositionColorVertex[NUM_VERTICES];
        }

        /// <summary>
        /// Does nothing without a device or when a buffer already exists. If creation throws, vb
        /// stays null and later uploads are skipped. After creation, the vertices from the last
        /// ComputePoints are uploaded again, so a recreated buffer shows the previous trace without
        /// a recompute.
        /// </summary>
        public void AllocateD3DBuffer(Device d3dDevice)
        {
            if (d3dDevice == null || vb != null)
            {
                return;
            }
            try
            {
                // A Pool.Default buffer must be released before a Direct3D 9 device reset;
                // DestroyD3DBuffer does that.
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

        /// <summary>
        /// Returns NaN when no data is set, whereas PeakYOverRange throws in that case.
        /// </summary>
        public double ComputeY(double x)
        {
            if (dataBuffer == null)
            {
                return double.NaN;
            }
            return ByteTrace.ComputeY(i => dataBuffer[i], dataBuffer.Length, x0, xResolution, yTable, x);
        }

        public double PeakYOverRange(double xStart, double xStop, out double xAxisLocationOfPeak)
        {
            if (dataBuffer == null || yTable == null)
            {
                throw new InvalidOperationException("No data yet.");
            }
            return ByteTrace.PeakYOverRange(i => dataBuffer[i], dataBuffer.Length, x0, xResolution, yTable, xStart, xStop, out xAxisLocationOfPeak);
        }

        public void ComputePoints(Span xSpan)
        {
            if (dataBuffer == null || vertices == null)
            {
                numLines = 0;
                return;
            }
            // Cleared only after the null checks, so a missing buffer leaves the request pending.
            computePointsNeeded = false;
            // The returned count is used as the number of vertices to upload, and numLines is one
            // less.
            int i = ByteTrace.ComputePoints(i2 => dataBuffer[i2], dataBuffer.Length, xSpan, x0, xResolution, yTable, z, Color, vertices);
            numLines = i - 1;
            UpdateVertexBufferFromVertices(i);
        }

        protected void UpdateVertexBufferFromVertices(int numVertices)
        {
            // Uploads only when a buffer exists and there is at least one line, and never more
            // vertices than the buffer holds.
            if (vb != null && vertices != null && numVertices > 1 && numVertices <= NUM_VERTICES)
            {
                DataStream data = null;
                try
                {
                    data = vb.Lock(0, VertexSize * numVertices, LockFlags.None);
                    // Lock and write failures are swallowed, leaving the buffer's earlier
                    // contents; Unlock is called only if Lock returned a stream.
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

        protected void ComputeYTable()
        {
            double y = y0;
            for (int i = 0; i <= 255; i++)
            {
                // Example: Y0 -100 and YResolution 0.5 give yTable[0] = -100, yTable[1] = -99.5
                // and yTable[255] = 27.5. Each step adds to the running double before it is
                // converted to float.
                yTable[i] = (float)y;
                y += yResolution;
            }
        }
    }

}
