/*
 * Draws a power detector log as a line of vertices on a time axis. ComputePoints uses
 * TimeConverter to find the samples inside the visible span, widens that range by one sample on
 * each side, and has GraphSamples fill a growable vertex list. GraphSamples plots either every
 * sample or, for dense data, a min/max pair per pixel column. The list is copied into a Direct3D
 * vertex buffer, which is rebuilt larger whenever the list outgrows it. Both Log and TimeConverter
 * must be set before points or peaks can be computed.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NodaTime;
using VALRADOR.Data;
using VALRADOR.Data.PowerDetector;
using VALRADOR.Windows.DirectX.Direct3D9;
using VALRADOR.Windows.DirectX.Graph;
using SlimDX;
using SlimDX.Direct3D9;

namespace MitaLor.ZenroTo.PowerDetectorLog.Graph
{
	public class PowerDetectorPlot : IPlot
	{
		private const int NUM_VERTICES = 2 * 8192;

		/// <summary>
		/// Compares a Sample with an Instant, so Array.BinarySearch can look up the sample array by
		/// time without building a key sample.
		/// </summary>
		private static readonly PowerSampleDateComparer DateComparer = new PowerSampleDateComparer();

		/// <summary>
		/// Kept from AllocateD3DBuffer so that SizeChanged can create a larger buffer on the same
		/// device later.
		/// </summary>
		private Device device;
		private Log log;
		private TimeAxisConverter timeAxisConverter;

		/// <summary>
		/// Capacity in vertices of the current GPU buffer. It starts at NUM_VERTICES and only ever
		/// grows.
		/// </summary>
		private int vertexBufferSize;
		private VertexBuffer vertexBuffer;
		private float z;
		private GradientVertexArrayList vertices;

		public Log Log
		{
			get { return log; }
			set
			{
				log = value;
				ComputePointsNeeded = true;
			}
		}

		public TimeAxisConverter TimeConverter
		{
			get { return timeAxisConverter; }
			set
			{
				timeAxisConverter = value;
				ComputePointsNeeded = true;
			}
		}

		public float Z
		{
			get { return z; }
			set
			{
				if (!z.Equals(value))
				{
					z = value;
					ComputePointsNeeded = true;
				}
			}
		}

		public PowerDetectorPlot()
		{
			vertexBuffer = null;
			vertexBufferSize = NUM_VERTICES;
			ComputePointsNeeded = true;
			Visible = true;
            // set the Z axis in terms of the image
			z = 0.5f;

            vertices = new GradientVertexArrayList(
                NUM_VERTICES,
                GradientColorKey.DefaultRSSIGradient
                );

			vertices.SizeChanged += SizeChanged;
		} // constructor

		/// <summary>
		/// Rebuilds the GPU buffer only when one exists and the vertex list has outgrown it. The
		/// buffer never shrinks, and the new buffer holds no data until it is next written.
		/// </summary>
		private void SizeChanged(object sender, EventArgs e)
		{
			if (VertexBuffer != null && vertexBufferSize < vertices.Size)
			{
				DisposeVertexBuffer();
				CreateVertexBuffer(vertices.Size);
			} // if
		} // SizeChanged

		#region IPlot Members

		public double ComputeY(double x)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns double.MinValue without TimeConverter or Log. When both ends fall into the same
		/// gap between two samples, the value comes from the line joining those samples. Otherwise
		/// it is the highest sample in the range, and xAxisLocationOfPeak holds that sample's array
		/// index.
		/// </summary>
		public double PeakYOverRange(double xStart, double xStop, out double xAxisLocationOfPeak)
		{
			xAxisLocationOfPeak = float.NaN;

			if(TimeConverter == null || Log == null)
			{
				return double.MinValue;
			}

			var startInstant = TimeConverter.GetInstant(xStart);
			var stopInstant = TimeConverter.GetInstant(xStop);

			var samples = Log.SamplesArray;

			// BinarySearch returns the index of an exact match, or else the bitwise complement of
			// the index of the first later sample.
			int startIndex = Array.BinarySearch(samples, startInstant, DateComparer);
			int stopIndex = Array.BinarySearch(samples, stopInstant, DateComparer);

			if (startIndex < 0 && stopIndex < 0 && startIndex == stopIndex)
			{
				// the x axes are between two samples
				// interpolate the value

				// First find the two samples
				var x2 = ~startIndex;

				// A gap before the first sample or after the last has only one neighbour, so there
				// is no line to interpolate.
				if (x2 == 0 || x2 == samples.Length)
				{
					return float.NaN;
				}

				var s1 = samples[x2 - 1];
				var s2 = samples[x2];

				// Calculate the m and b
				float m = (float)((s2.EstimatedPowerDBm - s1.EstimatedPowerDBm)/(timeAxisConverter.GetAxisValue(s2.UtcTimeStamp) - timeAxisConverter.GetAxisValue(s1.UtcTimeStamp)));
				// For example, with s1 at axis 10 and -50 dBm and s2 at axis 20 and -40 dBm, m is
				// 1 and b is -60. A range of 12 to 14 then gives -48 and -46, so -46 is returned.
				float b = (float)(s2.EstimatedPowerDBm - m*timeAxisConverter.GetAxisValue(s2.UtcTimeStamp));

				// Set the peak x value
				xAxisLocationOfPeak = x2;

				// Return the higher end of the range
				return Math.Max(m*xStart + b, m*xStop + b);
			} // if

			if (startIndex < 0)
			{
				startIndex = ~startIndex;
			}

			if (stopIndex < 0)
			{
				stopIndex = ~stopIndex;
			}

			double peakRSSI = double.NegativeInfinity;
			// stopIndex is exclusive, so a sample exactly at xStop is not searched. If the range
			// holds no samples, the result stays NegativeInfinity.
			for(int i = startIndex; i < stopIndex; i++)
			{
				if(samples[i].EstimatedPowerDBm > peakRSSI)
				{
					peakRSSI = samples[i].EstimatedPowerDBm;
					xAxisLocationOfPeak = i;
				}
			}

			return peakRSSI;
		} // PeakYOverRange

		public bool Visible { get; set; }

		public int VertexSize
		{
			get
			{
				return Marshal.SizeOf(typeof (PositionColorVertex));
			}
		}

		public VertexFormat VertexFormat
		{
			get { return VertexFormat.Position | VertexFormat.Diffuse; }
		}

		public VertexBuffer VertexBuffer
		{
			get { return vertexBuffer; }
		}

		public int NumLines
		{
			get { return vertices.NumLines; }
		}

		public bool UseXAxis2 { get; set; }

		public bool UseYAxis2 { get; set; }

		public bool ComputePointsNeeded { get; set; }

		/// <summary>
		/// Returns without clearing ComputePointsNeeded when there is no log or no samples, so it
		/// is tried again on a later pass.
		/// </summary>
		public void ComputePoints(Span xSpan)
		{
			if (Log == null)
				return;

			if (Log.GetSamples().Count == 0)
				return;

			ComputePointsNeeded = false;

			var samples = Log.SamplesArray;

			// Start the search at one sample before X Span
			var minIndex = Array.BinarySearch(samples, TimeConverter.GetInstant(xSpan.Start), DateComparer);

			// Stop the search one sample after
			var maxIndex = Array.BinarySearch(samples, TimeConverter.GetInstant(xSpan.Stop), DateComparer); 

			// If not found, take the next smallest sample
			if (minIndex < 0)
			{
				// minIndex becomes the first sample at or after the span start, and maxIndex
				// becomes the last sample at or before the span stop.
				minIndex = ~minIndex;
			}

			// If not found, take the next biggest sample
			if (maxIndex < 0)
			{
				maxIndex = ~maxIndex - 1;
			}

			// Sanity Check
			if (minIndex == samples.Length || maxIndex == 0 || maxIndex == minIndex )
			{
				return;
			}

			// Widening by one sample on each side lets the line run past both plot edges instead
			// of stopping at the last sample inside the span.
			if (minIndex > 0)
			{
				minIndex--;
			}

			if (maxIndex < samples.Length - 1)
			{
				maxIndex++;
			}

			var stopWatch = new Stopwatch();
			stopWatch.Reset();
			stopWatch.Start();

			GraphSamples(minIndex, maxIndex, xSpan);

			stopWatch.Stop();
			// Writes the time taken by GraphSamples to the console on every recompute.
			System.Console.WriteLine( @"GraphSamples() time: " + stopWatch.ElapsedMilliseconds.ToString(@"0.00") + @" ms");
		} // ComputePoints

		public void DestroyD3DBuffer(Device d3dDevice)
		{
			DisposeVertexBuffer();
		}

		/// <summary>
		/// Writes any vertices already computed into the new buffer, so the last computed line
		/// reappears after the device is recreated.
		/// </summary>
		public void AllocateD3DBuffer(Device d3dDevice)
		{
			device = d3dDevice;
			if (vertexBufferSize > 0)
			{
				CreateVertexBuffer(vertexBufferSize);
				UpdateVertexBufferFromVertices(vertices.NumVertices);
			}
		} // AllocateD3DBuffer

		#endregion

		private void GraphSamples(int firstSample, int lastSample, Span xSpan)
		{
			var numSamples = lastSample - firstSample + 1;
			var samples = Log.SamplesArray;
			
			vertices.Clear();

			// Treated as the number of pixel columns across the span. Below about 2.02 samples per
			// column, which is fewer than about 14,893 samples, each sample becomes its own vertex
			// at its own time.
			const double nPixelWidth = 7372.8;

			if (numSamples/nPixelWidth < 2.02)
			{
				var vertex = new PositionColorVertex
				{
					x = (float) TimeConverter.GetAxisValue(samples[firstSample].UtcTimeStamp),
					y = samples[firstSample].EstimatedPowerDBm,
					z = z
				};

				vertices.AddVertex(vertex);

				for (var i = firstSample + 1; i <= lastSample; i++)
				{
					vertex.x = (float) TimeConverter.GetAxisValue(samples[i].UtcTimeStamp);
					vertex.y = samples[i].EstimatedPowerDBm;

					vertices.AddVertex(vertex);
				}
			}
				// min/max strategy
			else
			{
				// For example, a span 7372.8 units wide gives columns 1 unit wide. The first
				// column ends at Start + 1 and its vertices are placed at Start + 0.5.
				float pixelWidthInDataUnits = (float) (xSpan.Width/nPixelWidth);

				float pixelX = (float) xSpan.Start + pixelWidthInDataUnits;
				float pixelXOffset = pixelWidthInDataUnits/2;

				float minData = float.MaxValue;
				float maxData = float.MinValue;

				var sampleTime = (float)TimeConverter.GetAxisValue(samples[firstSample].UtcTimeStamp);

				var vertex = new PositionColorVertex
				{
					z = z
				};

				for (var i = firstSample; i <= lastSample;)
				{
					// pixelX is the right edge of the current column. Columns without samples are
					// skipped, so no vertex is made for them.
					while (sampleTime > pixelX)
					{
						pixelX += pixelWidthInDataUnits;
					}

					minData = float.MaxValue;
					maxData = float.MinValue;

					while (sampleTime <= pixelX)
					{
						var sampleValue = samples[i].EstimatedPowerDBm;
						if (sampleValue > maxData)
						{
							maxData = sampleValue;
						}
						if (sampleValue < minData)
						{
							minData = sampleValue;
						}

						i++;

						// After the last sample the inner loop exits, and because i now exceeds
						// lastSample the outer loop also ends once this column's vertices are
						// added.
						if (i > lastSample)
						{
							break;
						} // if

						sampleTime = (float) TimeConverter.GetAxisValue(samples[i].UtcTimeStamp);
					}

					vertex.x = pixelX - pixelXOffset;
					vertex.y = minData;
					vertices.AddVertex(vertex);

					// A column whose samples all have one value gets a single vertex. Otherwise it
					// gets a vertical stroke from min to max.
					if (maxData > minData)
					{
						vertex.y = maxData;
						vertices.AddVertex(vertex);
					}
				}
			}

			if(vertexBuffer != null)
			{
				WriteVertexBuffer(0, vertices.NumVertices);
			}

		} // GraphSamples

		private void CreateVertexBuffer(int numVertices)
		{
			try
			{
				// The size is recorded before creation. If creation fails, the exception is
				// swallowed and vertexBuffer keeps its previous value, which is null after
				// DisposeVertexBuffer.
				vertexBufferSize = numVertices;

				vertexBuffer = 
					new VertexBuffer
					(
						device, 
						Marshal.SizeOf(typeof (PositionColorVertex))*numVertices, 
						Usage.WriteOnly,
						VertexFormat,
						Pool.Default
					);
			}
			catch (Exception)
			{
			}
		}
		
		private void DisposeVertexBuffer()
		{
			if(VertexBuffer == null)
			{
				return;
			}

			vertexBuffer.Dispose();
			vertexBuffer = null;
		}

		protected void WriteVertexBuffer(int startIndex, int count)
		{
			DataStream dataStream = null;
			try
			{
				// The lock always starts at the buffer's first byte, while startIndex selects
				// where reading begins in the vertex array. Unlock runs only if the lock
				// succeeded, and all errors are swallowed.
				dataStream = vertexBuffer.Lock(0, Marshal.SizeOf(typeof (PositionColorVertex))*count, LockFlags.None);
				dataStream.WriteRange(vertices.Vertices, startIndex, count);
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
						vertexBuffer.Unlock();
					} // if
				}
				catch (Exception)
				{
				} // try/catch
			} // try/catch/finally
		}

		protected void UpdateVertexBufferFromVertices(int numVertices)
		{
			// Copies only when at least two vertices exist, enough for one line, and the count
			// fits the list's capacity.
			if (vertexBuffer != null && vertices != null && numVertices > 1 && numVertices <= vertices.Size)
			{
				DataStream dataStream = null;
				try
				{
					dataStream = vertexBuffer.Lock(0, VertexSize * numVertices, LockFlags.None);
					dataStream.WriteRange(vertices.Vertices, 0, numVertices);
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
							vertexBuffer.Unlock();
						} // if
					}
					catch (Exception)
					{
					} // try/catch
				} // try/catch/finally
			} // if

		} // UpdateVertexBufferFromVertices

		private class PowerSampleDateComparer : IComparer
		{
			/// <summary>
			/// Array.BinarySearch passes the array element first and the searched value second, so
			/// x is always a Sample and y is always an Instant.
			/// </summary>
			public int Compare(object x, object y)
			{
			    var time1 = ((Sample) x).UtcTimeStamp;
			    var time2 = (Instant) y;
			    return time1.CompareTo(time2);
			}
		} // class PowerSampleDateComparer
	} // class PowerDetectorPlot
}
