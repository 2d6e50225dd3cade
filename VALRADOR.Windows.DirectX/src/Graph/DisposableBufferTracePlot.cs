/*
 * Draws a trace of byte samples from a DisposableBuffer as a Direct3D9 line strip, and answers Y
 * queries against the same samples. Table entry i holds y0 + i × yResolution, so every byte value
 * has a precomputed Y. Setters that change the geometry set computePointsNeeded. ComputePoints
 * then fills the CPU-side vertex array through ByteTrace and copies it into the vertex buffer,
 * which exists only between AllocateD3DBuffer and DestroyD3DBuffer. ComputeY and PeakYOverRange
 * read the samples through Sample and never touch the vertex buffer.
 */
using System;
using SlimDX.Direct3D9;
using System.Drawing;
using VALRADOR.Windows.DirectX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
	// ********************************************************************

	public class DisposableBufferTracePlot : IPlot, IFunction
	{
		/// <summary>
		/// This is the capacity of both the vertex array and the vertex buffer;
		/// UpdateVertexBufferFromVertices writes nothing when asked for more.
		/// </summary>
		private const int NUM_VERTICES = 8192;

		VertexBuffer vb;
		/// <summary>
		/// Set to count - 1 by ComputePoints, so it is -1 when no vertices were produced; NumLines
		/// hides that.
		/// </summary>
		int numLines;
		bool visible;
		bool useXAxis2;
		bool useYAxis2;
		double xResolution;
		double x0;
		double yResolution;
		double y0;
		float z;
		bool computePointsNeeded;
		Color color;
		DisposableBuffer dataBuffer;
		/// <summary>
		/// Passed to ByteTrace with the buffer as the sample count; this class only keeps it
		/// non-negative.
		/// </summary>
		int numPointsInBuffer;
		float[] yTable;
		PositionColorVertex[] vertices;

		// ****************************************************************

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		// ****************************************************************

		public Color Color
		{
			get { return color; }

			set
			{
				if (color != value)
				{
					color = value;
					computePointsNeeded = true;
				}
			}
		}

		// ****************************************************************

		public int VertexSize
		{
			// Marshal.SizeOf gives the unmanaged byte size of one vertex, used both for allocation
			// and for the lock length.
			get { return System.Runtime.InteropServices.Marshal.SizeOf(typeof(PositionColorVertex)); }
		}

		// ****************************************************************

		public VertexFormat VertexFormat
		{
			get { return VertexFormat.Position | VertexFormat.Diffuse; }
		}

		// ****************************************************************

		public VertexBuffer VertexBuffer
		{
			get { return vb; }
		}

		// ****************************************************************

		public bool ComputePointsNeeded
		{
			get { return computePointsNeeded; }
			set { computePointsNeeded = value; }
		}

		// ****************************************************************

		public int NumLines
		{
			get
			{
				// Clamps the -1 left after an empty ComputePoints result.
				if (numLines <= 0)
					return 0;
				return numLines;
			}
		}

		// ****************************************************************

		public bool UseXAxis2
		{
			get { return useXAxis2; }
			set
			{
				if (useXAxis2 != value)
				{
					useXAxis2 = value;
					computePointsNeeded = true;
				}
			}
		}

		// ****************************************************************

		public bool UseYAxis2
		{
			get { return useYAxis2; }

			set
			{
				if (useYAxis2 != value)
				{
					useYAxis2 = value;
					computePointsNeeded = true;
				}
			}
		}

		// ****************************************************************

		public double XResolution
		{
			get { return xResolution; }

			set
			{
				if (xResolution != value)
				{
					xResolution = value;
					computePointsNeeded = true;
				}
			}
		}

		// ****************************************************************

		public double X0
		{
			get { return x0; }

			set
			{
				if (x0 != value)
				{
					x0 = value;
					computePointsNeeded = true;
				}
			}
		}

		// ****************************************************************

		public double YResolution
		{
			get { return yResolution; }

			set
			{
				// Y scaling is applied through yTable, so the table is rebuilt at once and the
				// points are recomputed from it.
				yResolution = value;
				ComputeYTable();
				computePointsNeeded = true;
			}
		}

		// ****************************************************************

		public double Y0
		{
			get { return y0; }

			set
			{
				// Unlike most setters there is no equality check, so assigning the same value
				// still rebuilds the table and flags a recompute.
				y0 = value;
				ComputeYTable();
				computePointsNeeded = true;
			}
		}

		// ****************************************************************

		public float Z
		{
			get { return z; }

			set
			{
				if (z != value)
				{
					z = value;
					computePointsNeeded = true;
				}
			}
		}

		// ****************************************************************

		public DisposableBuffer DataBuffer
		{
			get { return dataBuffer; }
			set
			{
				// Reassigning the current buffer must return here, or it would be released while
				// still in use.
				if (dataBuffer == value)
					return;

				// The previous buffer is released after the swap; the plot is responsible for
				// releasing whatever buffer it holds when that buffer is replaced.
				DisposableBuffer oldBuffer = dataBuffer;
				dataBuffer = value;
				if (null != oldBuffer)
					oldBuffer.Release();
				computePointsNeeded = true;
			}
		}

		// ****************************************************************

		public int NumPointsInBuffer
		{
			get { return numPointsInBuffer; }

			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("NumPointsInBuffer cannot be set less than zero.");
				numPointsInBuffer = value;
			}
		}

		// ****************************************************************

		public DisposableBufferTracePlot()
		{
			vb = null;
			computePointsNeeded = true;
			numLines = 0;
			visible = true;
			useXAxis2 = false;
			useYAxis2 = false;
			x0 = 0.0;
			xResolution = 1.0;
			y0 = 0.0;
			yResolution = 1.0;
			z = 0.5f;
			dataBuffer = null;
			numPointsInBuffer = 0;
			color = Color.Blue;
			// One entry per byte value; ComputeYTable runs here and after y0 or yResolution change
			// to keep it current.
			yTable = new float[256];
			ComputeYTable();
			vertices = new PositionColorVertex[NUM_VERTICES];
		}

		// ****************************************************************

		public void AllocateD3DBuffer(Device d3dDevice)
		{
			// Does nothing without a device or when a buffer already exists, so repeated calls do
			// not allocate twice.
			if (null == d3dDevice || null != vb)
				return;
			try
			{
				// Direct3D9 Default-pool resources must be released before a device reset and
				// created again afterwards, which the separate allocate and destroy calls allow.
				vb = new VertexBuffer(d3dDevice, VertexSize * NUM_VERTICES,
				                      Usage.WriteOnly, VertexFormat, Pool.Default);
			}
			catch (Exception) { /* we deal with this problem in UpdateVertexBufferFromVertices */ }
			// Re-uploads the last computed vertices (numLines + 1 of them) without recomputing;
			// with no lines this is below 2 and nothing is written.
			UpdateVertexBufferFromVertices(numLines + 1);
		}

		// ****************************************************************

		public void DestroyD3DBuffer(Device d3dDevice)
		{
			// The Disposed check avoids disposing twice.
			if (null != vb && !vb.Disposed)
				vb.Dispose();
			vb = null;
		}

		// ****************************************************************

		protected void UpdateVertexBufferFromVertices(int numVertices)
		{
			if (null == vb)
				return;
			if (null == vertices)
				return;
			// Fewer than two vertices cannot form a segment.
			if (numVertices < 2)
				return;
			if (numVertices > NUM_VERTICES)
				return;

			SlimDX.DataStream dstream = null;
			try
			{
				// Locks only the bytes needed; for example, 100 vertices lock 100 × VertexSize
				// bytes from offset 0.
				dstream = vb.Lock(0, VertexSize * numVertices, LockFlags.None);
				dstream.WriteRange(vertices, 0, numVertices);
			}
			catch (Exception) { /* not much we can do */ }
			finally
			{
				try
				{
					// Unlock only when Lock returned a stream, since a failed Lock leaves nothing
					// to unlock.
					if (null != dstream)
						vb.Unlock();
				}
				catch (Exception) { };
			}
		}

		// ****************************************************************

		public double ComputeY(double x)
		{
			// Returns NaN without data, whereas PeakYOverRange throws in the same case.
			if (null == dataBuffer)
				return double.NaN;
			return ByteTrace.ComputeY(Sample, numPointsInBuffer, x0, xResolution, yTable, x);
		}

		// ****************************************************************

		public double PeakYOverRange(double xStart, double xStop, out double xAxisLocationOfPeak)
		{
			if (null == dataBuffer)
				throw new InvalidOperationException("No data yet.");
			return ByteTrace.PeakYOverRange(Sample, numPointsInBuffer, x0, xResolution, yTable, xStart, xStop, out xAxisLocationOfPeak);
		}

		// ****************************************************************

		public void ComputePoints(Span xSpan)
		{
			if (null == dataBuffer || null == vertices)
			{
				numLines = 0;
				return;
			}
			// Cleared only after the null checks, so a missing buffer leaves the request pending.
			computePointsNeeded = false;
			// ByteTrace writes into the vertices array and returns how many entries it filled.
			int count = ByteTrace.ComputePoints(Sample, numPointsInBuffer, xSpan, x0, xResolution, yTable, z, color, vertices);
			// Columns are joined as one strip, so count vertices give count - 1 segments.
			numLines = count - 1;
			UpdateVertexBufferFromVertices(count);
		}

		// ****************************************************************

		private unsafe byte Sample(int index)
		{
			// Adapter passed to ByteTrace so it reads each sample byte from whichever dataBuffer
			// is current.
			return dataBuffer.Buffer[index];
		}

		// ****************************************************************

		protected void ComputeYTable()
		{
			// The sum accumulates in double before each cast; for example, y0 = -1 and yResolution
			// = 0.5 give entries -1, -0.5, 0, 0.5, 1.0 for i = 0 to 4.
			double dval = y0;
			for (int i = 0; i <= 255; i++)
			{
				yTable[i] = (float)dval;
				dval += yResolution;
			}
		}
	} // public class DisposableBufferTracePlot
} // namespace VALRADOR.Windows.DirectX.Graph
