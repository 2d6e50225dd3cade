using System;
using System.Drawing;
using System.Runtime.InteropServices;
using VALRADOR.Windows.DirectX.Direct3D9;
using VALRADOR.Windows.DirectX.Graph;
using SlimDX;
using SlimDX.Direct3D9;

namespace MitaLor.ZenroTo.PowerDetectorLog.Graph
{
	/// <summary>
	/// Draws a buffer of values spaced one x unit apart, starting at X0. Dense data is reduced to a
	/// max/min vertex pair per column. Every setter that changes the picture sets
	/// ComputePointsNeeded so the next draw rebuilds the vertices.
	/// </summary>
	public class FftDataPlot : IPlot
	{
		/// <summary>
		/// ComputePoints caps the column count at 4096, and each column writes two vertices, so
		/// 8192 is exactly enough.
		/// </summary>
		private const int NUM_VERTICES = 8192;

		private readonly PositionColorVertex[] vertices;

		private Color color;

		private double[] dataBuffer;
		private int numLines;
		private bool useXAxis2;
		private bool useYAxis2;
		private double x0;
		private float z;

		public FftDataPlot()
		{
			VertexBuffer = null;
			ComputePointsNeeded = true;

			numLines = 0;
			Visible = true;
			useXAxis2 = false;
			useYAxis2 = false;
			x0 = 0;
			z = 0.5f;
			dataBuffer = null;

			color = Color.Blue;
			vertices = new PositionColorVertex[NUM_VERTICES];
		}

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
					ComputePointsNeeded = true;
				}
			}
		}

		public double X0
		{
			get
			{
				return x0;
			}
			set
			{
				if (x0 != value)
				{
					x0 = value;
					ComputePointsNeeded = true;
				}
			}
		}

		public float Z
		{
			get
			{
				return z;
			}
			set
			{
				if (z != value)
				{
					z = value;
					ComputePointsNeeded = true;
				}
			}
		}

		public double[] DataBuffer
		{
			get
			{
				return dataBuffer;
			}
			set
			{
				dataBuffer = value;
				ComputePointsNeeded = true;
			}
		}

		#region IPlot Members

		/// <summary>
		/// Does nothing if a buffer already exists. If creation throws, VertexBuffer stays null and
		/// the upload below is skipped. numLines + 1 is the vertex count from the last
		/// ComputePoints, so existing lines are restored into the new buffer.
		/// </summary>
		public void AllocateD3DBuffer(Device d3dDevice)
		{
			if (d3dDevice == null || VertexBuffer != null)
			{
				return;
			}
			try
			{
				VertexBuffer = new VertexBuffer(d3dDevice, (VertexSize*NUM_VERTICES), Usage.WriteOnly, VertexFormat, Pool.Default);
			}
			catch (Exception)
			{
			}

			UpdateVertexBufferFromVertices(numLines + 1);
		}

		public void DestroyD3DBuffer(Device d3dDevice)
		{
			if (VertexBuffer != null && !VertexBuffer.Disposed)
			{
				VertexBuffer.Dispose();
			}
			VertexBuffer = null;
		}

		public double ComputeY(double x)
		{
			if (dataBuffer == null)
			{
				return float.NaN;
			}

			// Rounds to the nearest sample. With x0 = 0, x = 2.6 gives index 3.
			int index = (int) (x - x0 + 0.5);

			if (index < 0 || index > dataBuffer.Length)
			{
				return float.NaN;
			}

			// An x up to half a sample past the last one maps to the last sample.
			if (index == dataBuffer.Length)
			{
				index = dataBuffer.Length - 1;
			}

			return dataBuffer[index];
		} // ComputeY

		public double PeakYOverRange(double xStart, double xStop, out double xAxisLocationOfPeak)
		{
			if (dataBuffer == null)
			{
				throw new InvalidOperationException("No data yet.");
			}

			xAxisLocationOfPeak = float.NaN;

			int startIndex = (int)(xStart - x0);
			int stopIndex = (int)(xStop - x0);

			if (startIndex >= dataBuffer.Length || stopIndex < 0)
			{
				// requested range does not exist within the data buffer
				return float.NaN;
			}

			// cap the search range to the available data in the buffer
			if (startIndex < 0)
			{
				startIndex = 0;
			}
			if (stopIndex >= dataBuffer.Length)
			{
				stopIndex = dataBuffer.Length - 1;
			}

			// if buffer contains data at x0, if x0 is less than start of range, increase start of 
			// the search range so that the start of search is to right of x0
			double x = startIndex + x0;
			if (x < xStart)
			{
				startIndex++;
				x++;
			}

			// if the stop of the search range is to the right of x0 (x size of data buffer),
			// then set the range to contain the single point at x = (int)(xStart - x0);
			// then return that point
			if (x > xStop)
			{
				// No sample lies inside [xStart, xStop], so the sample nearer the range is used.
				// With x0 = 0, xStart = 2.3 and xStop = 2.6, 0.3 < 0.4 picks sample 2. The
				// location is reported as a buffer index, not as an x value.
				startIndex = (int)(xStart - x0);

				// if the first point is the last point
				if (startIndex + 1 >= dataBuffer.Length)
				{
					xAxisLocationOfPeak = startIndex;
					return dataBuffer[startIndex];
				}

				if (xStart - (startIndex + x0) < (startIndex + 1 + x0) - xStop)
				{
					xAxisLocationOfPeak = startIndex;
					return dataBuffer[startIndex];
				}

				xAxisLocationOfPeak = startIndex + 1;
				return dataBuffer[startIndex + 1];
			}

			// search search range to find the peak
			double peakY = double.MinValue;
			// x and startIndex advance together, so x is always startIndex + x0; the search stops
			// at the end of the buffer.
			for (; x <= xStop && startIndex <= stopIndex; x++)
			{
				if (dataBuffer[startIndex] > peakY)
				{
					peakY = dataBuffer[startIndex];
					xAxisLocationOfPeak = startIndex;
				}
				startIndex++;
			}

			// return the peak
			return peakY;
		} // PeakYOverRange

		public void ComputePoints(VALRADOR.Windows.DirectX.Graph.Span xSpan)
		{
			if (dataBuffer == null || vertices == null)
			{
				// ComputePointsNeeded stays true, so the plot is retried on the next draw.
				numLines = 0; // no lines to display
				return;
			}

			ComputePointsNeeded = false;

			xSpan = (VALRADOR.Windows.DirectX.Graph.Span) xSpan.Clone();
			int startDataIndex = 0;
			int stopDataIndex = dataBuffer.Length - 1;

			// store first diplayable point
			if (xSpan.Start > (x0))
			{
				startDataIndex = (int) (xSpan.Start - (x0));
			}

			// store last diplayabe point
			if (xSpan.Stop < ((x0) + (dataBuffer.Length - 1)))
			{
				// Reaches one sample past the visible stop so the line runs to the right edge.
				stopDataIndex = (int) (xSpan.Stop - (x0)) + 1;
			}

			// Compute pixel width
			int weightRight = 0;
			// Finds the smallest power of two that keeps the columns at or below 4096. For indices
			// 0 to 9999, a divisor of 2 gives 5000 columns, so 4 (2500 columns) is used.
			while ((stopDataIndex/(1 << weightRight)) - (startDataIndex/(1 << weightRight)) + 1 > 4096)
			{
				weightRight += 1;
			}

			int weightRounded = 1 << weightRight;
			int weightRoundedMinus1 = weightRounded - 1;

			int pixelWidth = weightRounded;
			// Centres the column in its bucket. With weight 4, the centre is 1.5 past the bucket
			// start.
			double pixelX = (x0) + (0.5f*(weightRounded - 1)) + startDataIndex;
			int vertexCount = 0;

			uint rgbColor = (uint) Color.ToArgb();

			// For each pixel
			for (int i = startDataIndex; i <= stopDataIndex;)
			{
				// Find corresponding min and max data
				double maxData = dataBuffer[i];
				double minData = maxData;
				i++;
				// Buckets end on multiples of weightRounded within the whole buffer, not relative
				// to startDataIndex, so the first column can be shorter.
				for (; (i & weightRoundedMinus1) > 0 && i <= stopDataIndex; i++)
				{
					if (dataBuffer[i] > maxData)
					{
						maxData = dataBuffer[i];
					}
					else if (dataBuffer[i] < minData)
					{
						minData = dataBuffer[i];
					}
				}

			    // Max is written first and min second, both at the same x, giving a vertical line
			    // per column.
			    vertices[vertexCount++] = 
                    new PositionColorVertex() { 
                        x = (float) pixelX, 
                        y = (float) maxData, 
                        z = z, 
                        Color = rgbColor
                    };

			    vertices[vertexCount++] = 
                    new PositionColorVertex() { 
                        x = (float) pixelX, 
                        y = (float) minData, 
                        z = z, 
                        Color = rgbColor
                    };

                pixelX += pixelWidth;
			}

			// With no columns this is -1, which NumLines clamps to 0.
			numLines = vertexCount - 1;

			UpdateVertexBufferFromVertices(vertexCount);
		} // ComputePoints

		#endregion

		#region IFunction Members And Properties

		public bool Visible { get; set; }

		public int VertexSize
		{
			get
			{
                return Marshal.SizeOf(typeof(PositionColorVertex));
			}
		}

		public VertexFormat VertexFormat
		{
            get { return VertexFormat.Position | VertexFormat.Diffuse; }
		}

		public VertexBuffer VertexBuffer { get; private set; }

		public bool ComputePointsNeeded { get; set; }

		public int NumLines
		{
			get
			{
				return (numLines > 0) ? numLines : 0;
			}
		}

		// which axis is linked to this object's X values
		public bool UseXAxis2
		{
			get
			{
				return useXAxis2;
			}

			set
			{
				if (useXAxis2 != value)
				{
					useXAxis2 = value;
					ComputePointsNeeded = true;
				}
			}
		}

		// which axis is linked to this object's Y values
		public bool UseYAxis2
		{
			get
			{
				return useYAxis2;
			}
			set
			{
				if (useYAxis2 != value)
				{
					useYAxis2 = value;
					ComputePointsNeeded = true;
				}
			}
		}

		protected void UpdateVertexBufferFromVertices(int numVertices)
		{
            // Only uploads more than one vertex and no more than the buffer holds. A failed lock
            // or write is swallowed and the buffer keeps its old contents. Unlock is called only
            // when the lock succeeded.
            if (VertexBuffer != null && vertices != null && numVertices > 1 && numVertices <= NUM_VERTICES)
            {
                DataStream dataStream = null;
                try
                {
                    dataStream = VertexBuffer.Lock(0, VertexSize * numVertices, LockFlags.None);
                    dataStream.WriteRange(vertices, 0, numVertices);
                }
                catch (Exception)
                {
                }
                finally
                {
                    try
                    {
                        if (dataStream != null)
                        {
                            VertexBuffer.Unlock();
                        } // if
                    }
                    catch (Exception)
                    {
                    } // try/catch
                } // try/catch/finally
            } // if

		} // UpdateVertexBufferFromVertices

		#endregion
	} // class FftDataPlot
}
