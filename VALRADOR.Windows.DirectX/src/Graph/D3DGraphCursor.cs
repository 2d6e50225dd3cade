using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VALRADOR.Windows.DirectX.Direct3D9;

using SlimDX;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
	// ********************************************************************

	/// <summary>
	/// A cursor across the graph: a vertical line at X or a horizontal line at Y, with triangle
	/// markers at the graph's edges. A left-button drag on the line moves it. For a vertical cursor
	/// XAxisLocationOfPeak is where SelectedFunction peaks within a few pixels of X.
	/// </summary>
	public class D3DGraphCursor : GraphAdornment, IDisposable
	{
		public enum CursorOrientation
		{
			/// <summary>A vertical line at X.</summary>
			Vertical,
			/// <summary>A horizontal line at Y.</summary>
			Horizontal
		}

		[Flags]
		public enum CursorStyle
		{
			Line = 1,
			/// <summary>Flat triangles at the graph's edges, pointing at the line.</summary>
			Triangle = 2,
			/// <summary>A 3D arrow pointing at the peak (D3DGraph3DCursor).</summary>
			Arrow = 4
		}

		protected const int NUM_VERTICES_PER_BAR_LINE = 2;
		protected const int NUM_LINE_VERTICES = NUM_VERTICES_PER_BAR_LINE;
		private const int NUM_ARROW_VERTICES = 6;
		/// <summary>How near, in pixels, a press must be to grab the line, and how far the peak is looked for.</summary>
		private const int NEAR_PIXELS = 5;

		protected bool visible = true;
		protected CursorStyle style = CursorStyle.Line | CursorStyle.Triangle;
		protected CursorOrientation orientation = CursorOrientation.Vertical;
		protected bool useXAxis2;
		protected bool useYAxis2;
		protected ArrowFormat arrowFmt = new ArrowFormat { Width = 12, Height = 8, Thickness = 1, Color = Color.White };
		protected float arrowRotation;
		protected VertexBuffer vbLine;
		protected VertexBuffer vbArrow;
		protected SlimDX.Direct3D9.Font dxFont;
		protected Sprite fontSprite;
		protected int numBarLines;
		protected PositionColorVertex[] verticesLine = new PositionColorVertex[NUM_LINE_VERTICES];
		protected PositionColorVertex[] verticesArrow = new PositionColorVertex[NUM_ARROW_VERTICES];

		private double x;
		private double y;
		private Color color = Color.White;
		private bool dragging;

		public D3DGraphCursor()
		{
			// NaN rather than 0 means no peak, so a peak is reported only once X is set and
			// SelectedFunction gives one.
			XAxisLocationOfPeak = double.NaN;
		}

		public event EventHandler XChanged;
		public event EventHandler YChanged;

		public IFunction SelectedFunction { get; set; }

		public CursorOrientation Orientation
		{
			get { return orientation; }
			set { orientation = value; }
		}

		public CursorStyle Style
		{
			get { return style; }
			set { style = value; }
		}

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		public ArrowFormat ArrowFormat
		{
			get { return arrowFmt; }
			set { arrowFmt = value; }
		}

		/// <summary>Font of the value written beside the cursor; null writes none.</summary>
		public System.Drawing.Font Font { get; set; }

		public override bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public double X
		{
			get { return x; }
			set
			{
				x = value;
				// FindPeak runs before XChanged is raised, so handlers already see the peak for
				// the new X. Y has no peak search.
				FindPeak();
				XChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public double Y
		{
			get { return y; }
			set
			{
				y = value;
				YChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>Where SelectedFunction peaks near X; NaN when it gives none.</summary>
		public double XAxisLocationOfPeak { get; private set; }

		protected virtual VertexFormat ARROW_VERTEX_FORMAT { get { return PositionColorVertex.Format; } }
		protected virtual int LINE_VERTEX_SIZE { get { return Marshal.SizeOf(typeof(PositionColorVertex)); } }
		protected virtual int ARROW_VERTEX_SIZE { get { return Marshal.SizeOf(typeof(PositionColorVertex)); } }

		private Span XAxis { get { return useXAxis2 ? graph.XSpan2 : graph.XSpan; } }
		private Span YAxis { get { return useYAxis2 ? graph.YSpan2 : graph.YSpan; } }

		// ****************************************************************

		public override void AllocateD3DResources(Device d3dDevice)
		{
			if (vbLine == null)
				vbLine = new VertexBuffer(d3dDevice, NUM_LINE_VERTICES * LINE_VERTEX_SIZE, Usage.WriteOnly, PositionColorVertex.Format, Pool.Default);
			if (vbArrow == null)
				vbArrow = new VertexBuffer(d3dDevice, NUM_ARROW_VERTICES * ARROW_VERTEX_SIZE, Usage.WriteOnly, ARROW_VERTEX_FORMAT, Pool.Default);
			// The Direct3D font is made only when Font is set. Because it is made only while null,
			// a Font set after allocation is not used until the resources are destroyed and
			// allocated again.
			if (dxFont == null && Font != null)
				dxFont = new SlimDX.Direct3D9.Font(d3dDevice, Font);
			if (fontSprite == null)
				fontSprite = new Sprite(d3dDevice);
		}

		public override void DestroyD3DResources(Device d3dDevice)
		{
			// Pool.Default buffers must be released before a Direct3D 9 device reset, so
			// destroying here disposes everything.
			Dispose();
		}

		public void Dispose()
		{
			// Null entries are skipped. The fields are then nulled, so a second Dispose does
			// nothing and AllocateD3DResources builds everything again.
			foreach (ComObject resource in new ComObject[] { vbLine, vbArrow, dxFont, fontSprite })
			{
				if (resource != null)
					resource.Dispose();
			}
			vbLine = null;
			vbArrow = null;
			dxFont = null;
			fontSprite = null;
		}

		// ****************************************************************

		public override void Render(Device d3dDevice)
		{
			// A zero-sized graph would make the per-pixel sizes in ComputeArrow infinite.
			if (graph == null || graph.GraphBounds.Width <= 0 || graph.GraphBounds.Height <= 0)
				return;
			Span xSpan = XAxis, ySpan = YAxis;
			uint argb = (uint)color.ToArgb();
			if ((style & CursorStyle.Line) == CursorStyle.Line)
			{
				bool vertical = orientation == CursorOrientation.Vertical;
				// Vertices are in axis units. A vertical line runs the full Y span at x, and a
				// horizontal one runs the full X span at y.
				verticesLine[0] = new PositionColorVertex { x = (float)(vertical ? x : xSpan.Start), y = (float)(vertical ? ySpan.Start : y), z = D3DGraph.FRONT_ADORN_Z_FRONT, Color = argb };
				verticesLine[1] = new PositionColorVertex { x = (float)(vertical ? x : xSpan.Stop), y = (float)(vertical ? ySpan.Stop : y), z = D3DGraph.FRONT_ADORN_Z_FRONT, Color = argb };
				numBarLines = 1;
				UpdateLineVertexBufferFromVertices(numBarLines * NUM_VERTICES_PER_BAR_LINE);
				d3dDevice.SetStreamSource(0, vbLine, 0, LINE_VERTEX_SIZE);
				d3dDevice.VertexFormat = PositionColorVertex.Format;
				d3dDevice.DrawPrimitives(PrimitiveType.LineStrip, 0, numBarLines);
			}
			// ComputeArrow checks the Triangle flag itself.
			ComputeArrow();
			if ((style & (CursorStyle.Triangle | CursorStyle.Arrow)) != 0)
			{
				double peakY = double.NaN;
				if (!double.IsNaN(XAxisLocationOfPeak) && SelectedFunction != null)
				{
					double unused;
					peakY = SelectedFunction.PeakYOverRange(XAxisLocationOfPeak, XAxisLocationOfPeak, out unused);
				}
				// NaN or double.MinValue counts as no peak, and the span's Stop is passed instead.
				RenderArrow(d3dDevice, double.IsNaN(peakY) || peakY == double.MinValue ? ySpan.Stop : peakY);
			}
			RenderValue(xSpan, ySpan);
		}

		/// <summary>Builds the two triangles that point at the line from the graph's edges.</summary>
		protected virtual void ComputeArrow()
		{
			if (graph == null || !visible || (style & CursorStyle.Triangle) != CursorStyle.Triangle)
				return;
			Span xSpan = XAxis, ySpan = YAxis;
			// Axis units per pixel convert arrowFmt's pixel sizes to axis units. For example, a
			// span of 100 over 500 pixels gives 0.2, so a Width of 12 gives a half width of 6 px,
			// or 1.2 units.
			double pixelX = xSpan.Width / graph.GraphBounds.Width, pixelY = ySpan.Width / graph.GraphBounds.Height;
			double half = arrowFmt.halfWidth, height = arrowFmt.Height;
			uint argb = (uint)arrowFmt.Color.ToArgb();
			for (int end = 0; end < 2; end++)
			{
				// The sign makes each triangle point inward: +1 from the Start edge and -1 from
				// the Stop edge.
				int sign = end == 0 ? 1 : -1;
				for (int corner = 0; corner < 3; corner++)
				{
					// Corner 0 is the tip on the line; 1 and 2 lie on the graph's edge.
					double along = corner == 0 ? 0 : (corner == 1 ? -half : half);
					double across = corner == 0 ? height : 0;
					double px, py;
					if (orientation == CursorOrientation.Vertical)
					{
						px = x + along * pixelX;
						py = (end == 0 ? ySpan.Start : ySpan.Stop) + sign * across * pixelY;
					}
					else
					{
						px = (end == 0 ? xSpan.Start : xSpan.Stop) + sign * across * pixelX;
						py = y + along * pixelY;
					}
					// Vertices 0–2 form the first triangle and 3–5 the second, matching the two
					// triangles drawn from the TriangleList.
					verticesArrow[end * 3 + corner] = new PositionColorVertex { x = (float)px, y = (float)py, z = D3DGraph.FRONT_ADORN_Z_FRONT, Color = argb };
				}
			}
			UpdateArrowVertexBufferFromVertices(NUM_ARROW_VERTICES);
		}

		protected virtual void UpdateArrowVertexBufferFromVertices(int numVertices)
		{
			Upload(vbArrow, verticesArrow, numVertices, ARROW_VERTEX_SIZE);
		}

		protected void UpdateLineVertexBufferFromVertices(int numVertices)
		{
			Upload(vbLine, verticesLine, numVertices, LINE_VERTEX_SIZE);
		}

		/// <summary>Draws the edge triangles; yVal is where the cursor meets its function.</summary>
		protected virtual void RenderArrow(Device d3dDevice, double yVal)
		{
			// yVal is not used by this drawing; overrides receive it.
			if ((style & CursorStyle.Triangle) != CursorStyle.Triangle || vbArrow == null)
				return;
			d3dDevice.SetStreamSource(0, vbArrow, 0, ARROW_VERTEX_SIZE);
			d3dDevice.VertexFormat = ARROW_VERTEX_FORMAT;
			d3dDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, NUM_ARROW_VERTICES / 3);
		}

		private void RenderValue(Span xSpan, Span ySpan)
		{
			if (dxFont == null || fontSprite == null)
				return;
			bool vertical = orientation == CursorOrientation.Vertical;
			FormatAxisDel format = vertical ? graph.TopHorizontalAxisFormat : graph.LeftVerticalAxisFormat;
			// Without an axis formatter the value is written with G4, so 1234.567 shows as "1235".
			string text = format != null ? format(vertical ? x : y) : (vertical ? x : y).ToString("G4");
			int left = (int)(vertical ? graph.ConvertFromXAxisToControlBounds((float)x) : graph.GraphBounds.Left);
			int top = (int)(vertical ? graph.GraphBounds.Top : graph.ConvertFromYAxisToControlBounds((float)y));
			Rectangle bounds = dxFont.MeasureString(fontSprite, text, DrawTextFormat.Left);
			// The text is moved NEAR_PIXELS right of the line. A horizontal cursor's text is also
			// raised by its own height so it sits above the line.
			bounds.Offset(left + NEAR_PIXELS, vertical ? top : top - bounds.Height);
			fontSprite.Begin(SpriteFlags.AlphaBlend);
			dxFont.DrawString(fontSprite, text, bounds, DrawTextFormat.Left, color.ToArgb());
			fontSprite.End();
		}

		private static void Upload(VertexBuffer buffer, PositionColorVertex[] vertices, int numVertices, int vertexSize)
		{
			// Counts outside 1 to the array length are skipped, so the lock never goes past the
			// array or the buffer.
			if (buffer == null || numVertices < 1 || numVertices > vertices.Length)
				return;
			DataStream ds = buffer.Lock(0, vertexSize * numVertices, LockFlags.None);
			ds.WriteRange(vertices, 0, numVertices);
			buffer.Unlock();
		}

		private void FindPeak()
		{
			// Resetting first means any early return or caught exception leaves no peak.
			XAxisLocationOfPeak = double.NaN;
			if (SelectedFunction == null || graph == null || graph.GraphBounds.Width <= 0)
				return;
			// The search window is NEAR_PIXELS converted to axis units. For example, 5 px × 100
			// units / 500 px gives 1 unit each side of x.
			double near = NEAR_PIXELS * XAxis.Width / graph.GraphBounds.Width;
			double location;
			try
			{
				SelectedFunction.PeakYOverRange(x - near, x + near, out location);
			}
			catch (InvalidOperationException)
			{
				// A plot with no data yet has no peak.
				return;
			}
			XAxisLocationOfPeak = location;
		}

		// ****************************************************************

		public override void OnXSpanChanged()
		{
			// The window's size in axis units depends on the span, so the peak is searched again.
			FindPeak();
		}

		public override void OnMouseDown(MouseEventArgs args, ref bool handled)
		{
			if (!visible || graph == null || args.Button != MouseButtons.Left)
				return;
			double distance = orientation == CursorOrientation.Vertical
				? Math.Abs(args.X - graph.ConvertFromXAxisToControlBounds((float)x))
				: Math.Abs(args.Y - graph.ConvertFromYAxisToControlBounds((float)y));
			// The press must also lie inside the graph bounds, not just near the line.
			if (graph.GraphBounds.Contains(args.X, args.Y) && distance <= NEAR_PIXELS)
			{
				dragging = true;
				// Marking the press handled claims it for this cursor.
				handled = true;
			}
		}

		public override void OnMouseMove(MouseEventArgs args, ref bool handled)
		{
			if (!dragging)
				return;
			if (orientation == CursorOrientation.Vertical)
				X = graph.ConvertToXAxisFromControlBounds(args.X);
			else
				Y = YAxis.Start + YAxis.Width * (graph.GraphBounds.Bottom - args.Y) / graph.GraphBounds.Height;
			graph.DoRender();
			handled = true;
		}

		public override void OnMouseUp(MouseEventArgs args, ref bool handled)
		{
			if (!dragging)
				return;
			// A release of any button ends the drag.
			dragging = false;
			handled = true;
		}
	}
}
