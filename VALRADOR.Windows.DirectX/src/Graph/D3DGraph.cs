using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;
using VALRADOR.Windows.DirectX.Direct3D9;
using System.Threading;
using Font = System.Drawing.Font;

namespace VALRADOR.Windows.DirectX.Graph
{
	/// <summary>
	/// This is the main graph class which draws the graph and displays everything.
	/// </summary>
	public class D3DGraph : SlimDXD3D9Control
	{
		#region Constants
		public const float FRONT_CLIPPING_PLANE = 0.0f;
		public const float SIDE_CLIPPING_PLANE = 0.001f;
		public const float FRONT_ADORN_Z_FRONT = 0.2f; // between Z_FRONT and Z_BACK directly in front of all plots.
		public const float FRONT_ADORN_Z_BACK = 0.3f; // only use side clipping plane!!!
		public const float TRACE_Z_FRONT = 0.5f; // Traces that are brought to front with mouse are at 0.5f and 0.6f in Z order.
		public const float TRACE_Z_BACK = 0.6f;
		public const float BACK_ADORN_Z_FRONT = 0.7f; // between Z_FRONT and Z_BACK directly behind all plots.
		public const float BACK_ADORN_Z_BACK = 0.8f; // Normal traces are drawn in Z range 0.7 to 1.0.
		public const float GRID_Z = 0.9f;
		public const float BACK_CLIPPING_PLANE = 1.0f;
		#endregion
		#region Delegates
		public delegate void IPlotDel(IPlot plot);
		public delegate void AdornmentDel(GraphAdornment adornment);
		#endregion
		#region Variables
		// Plots
		private List<IPlot> plots;
		// Axis
		private Span xSpan;
		private volatile bool xSpanChanged;
		private Span ySpan;
		private Span xSpan2;
		private Span ySpan2;
		// Graphical
		protected Padding graphMargin;
		protected Rectangle graphBounds;
		protected Font hAxisFont;
		protected Font vAxisFont;
		protected Font hAxis2Font; // top horizontal axis font.
		protected Font vAxis2Font; // left vertical axis font.
		protected Color gridColor;
		protected Color gridCenterColor;
		protected Color borderColor;
		protected FormatAxisDel rightVerticalAxisFormat;
		protected FormatAxisDel leftVerticalAxisFormat;
		protected FormatAxisDel topHorizontalAxisFormat;
		protected FormatAxisDel bottomHorizontalAxisFormat;
		// Mouse
		protected Point mouseDownPt;
		protected Point lastMousePt;
		protected bool isPanning;
		protected bool isZooming;
		protected bool isComboZooming; // for drag zooming
		protected bool zoomIn;
		protected bool allowDragZoom;
		protected bool allowWheelZoom;
		protected Span zoomSpan;
		// Direct3d
		protected Line line; // for rendering lines
		protected SlimDX.Direct3D9.Font hAxisDXFont;
		protected SlimDX.Direct3D9.Font vAxisDXFont;
		protected SlimDX.Direct3D9.Font hAxis2DXFont; // top horizontal axis font
		protected SlimDX.Direct3D9.Font vAxis2DXFont; // left vertical axis font
		protected FontQuality fontQuality;
		protected Sprite fontSprite;
		// Clip rectangles
		protected int NUM_CLIP_RECTANGLE_VERTICES = 24;
		protected VertexBuffer vbClipRectangles;
		// For animation
		protected object mouseDownAnimatedObject;
		// Adornments
		private GraphAdornmentCollection adornments;
		#endregion
		#region Properties

		/// <summary>
		/// Spans of the X Axis
		/// </summary>
		public Span XSpan
		{
			get { return xSpan; }
		}
		/// <summary>
		/// Spans of the Y Axis
		/// </summary>
		public Span YSpan
		{
			get { return ySpan; }
		}
		/// <summary>
		/// The second span in the X direction
		/// NOTE: This feature is not fully supported as of yet!
		/// </summary>
		public Span XSpan2
		{
			get { return xSpan2; }
		}
		/// <summary>
		/// The second span in the Y direction
		/// NOTE: This feature is not fully supported as of yet!
		/// </summary>
		public Span YSpan2
		{
			get { return ySpan2; }
		}
		/// <summary>
		/// Gets and sets the number of major vertical grid lines.
		/// This is one more than the number of sectors.
		/// </summary>
		public int GridLinesVertical
		{
			set; get;
		}
		/// <summary>
		/// Gets and sets the number of major horizontal grid lines.
		/// This is one more than the number of sectors.
		/// </summary>
		public int GridLinesHorizontal
		{
			set; get;
		}
		/// <summary>
		/// Gets and sets the grid color. Sectors are drawn in this color.
		/// </summary>
		public Color GridColor
		{
			set { gridColor = value; }
			get { return gridColor; }
		}
		/// <summary>
		/// Gets and sets the centeral grid color.
		/// For instance, for a 4 sector grid, the two middle grid lines would be drawn with almost the same intensity (or maybe the same) as GridCenterColor.
		/// </summary>
		public Color GridCenterColor
		{
			set { gridCenterColor = value; }
			get { return gridCenterColor; }
		}
		/// <summary>
		/// Gets and sets the border color.
		/// If it is Color.Transparent, no border is drawn.
		/// </summary>
		public Color BorderColor
		{
			set { borderColor = value; }
			get { return borderColor; }
		}
		/// <summary>
		/// Gets and sets the entire graph's bounds (where the grid is drawn).
		/// Setting this to a value causes GraphMargin to be set to this.Bounds.Remove(_graphBounds).
		/// The graph area and graph bounds are not the same thing.
		/// The graph area will overflow at the bounds of the control (ClientRectangle?), whereas the graph area
		/// will overflow outside of the bounds.
		/// </summary>
		public Rectangle GraphBounds
		{
			set 
			{ 
				graphBounds = value;
				graphMargin = new Padding(graphBounds.Left, graphBounds.Top, ClientRectangle.Width - graphBounds.Width - graphBounds.Left, ClientRectangle.Height - graphBounds.Height - graphBounds.Top);
			}
			get { return graphBounds; }
		}
		/// <summary>
		/// Gets and sets the graph's margin. Setting this to an insets results in the GraphArea property being set to
		/// Bounds.Remove(_graphMargin).
		/// </summary>
		public Padding GraphMargin
		{
			set
			{
				if ( graphMargin != value )
				{
					graphMargin = value;
					GraphBounds = new Rectangle(graphMargin.Left, graphMargin.Top,
												ClientRectangle.Width - graphMargin.Left - graphMargin.Right,
												ClientRectangle.Height - graphMargin.Top - graphMargin.Bottom);
				}
			}
			get
			{
				return graphMargin;
			}
		}
		/// <summary>
		/// Gets and sets the font drawn on the horizontal axis.
		/// </summary>
		public Font HAxisFont
		{
			set
			{
				if ( value != null && value != hAxisFont )
				{
					if ( hAxisFont != null )
						hAxisFont.Dispose();

					hAxisFont = value.Clone() as Font;
				}
			}
			get
			{
				return hAxisFont;
			}
		}
		/// <summary>
		/// Gets and sets the font drawn on the vertical axis.
		/// </summary>
		public Font VAxisFont
		{
			set
			{
				if ( value != null && value != vAxisFont )
				{
					if ( vAxisFont != null )
						vAxisFont.Dispose();

					vAxisFont = value.Clone() as Font;
				}
			}
			get
			{
				return vAxisFont;
			}
		}
		/// <summary>
		/// Gets and sets the font drawn on the horizontal axis for the secondary axis.
		/// </summary>
		public Font HAxis2Font
		{
			set
			{
				if ( value != null && value != hAxis2Font )
				{
					if ( hAxis2Font != null )
						hAxis2Font.Dispose();

					hAxis2Font = value.Clone() as Font;
				}
			}
			get
			{
				return hAxis2Font;
			}
		}
		/// <summary>
		/// Gets and sets the font drawn on the vertical axis for the secondary axis.
		/// </summary>
		public Font VAxis2Font
		{
			set
			{
				if ( value != null && value != vAxis2Font )
				{
					if ( vAxis2Font != null )
						vAxis2Font.Dispose();

					vAxis2Font = value.Clone() as Font;
				}
			}
			get
			{
				return vAxis2Font;
			}
		}
		/// <summary>
		/// Gets and sets the font quality for axis fonts.
		/// Bad Quality means use bitmapped fonts.
		/// </summary>
		public FontQuality FontQuality
		{
			set { fontQuality = value; }
			get { return fontQuality; }
		}
		/// <summary>
		/// Gets and sets the right vertical axis's formatting delegate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FormatAxisDel RightVerticalAxisFormat
		{
			set
			{
				if ( null == value )
					rightVerticalAxisFormat = DefaultAxisFormat;
				else
					rightVerticalAxisFormat = value;
			}
			get
			{
				return rightVerticalAxisFormat;
			}
		}
		/// <summary>
		/// Gets and sets the left vertical axis's formatting delegate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FormatAxisDel LeftVerticalAxisFormat
		{
			set
			{
				if ( null == value )
					leftVerticalAxisFormat = DefaultAxisFormat;
				else
					leftVerticalAxisFormat = value;
			}
			get
			{
				return leftVerticalAxisFormat;
			}
		}
		/// <summary>
		/// Gets and sets the top horizontal axis's formatting delegate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FormatAxisDel TopHorizontalAxisFormat
		{
			set
			{
				if ( null == value )
					topHorizontalAxisFormat = DefaultAxisFormat;
				else
					topHorizontalAxisFormat = value;
			}
			get
			{
				return topHorizontalAxisFormat;
			}
		}
		/// <summary>
		/// Gets and sets the bottom horizontal axis's formatting delegate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FormatAxisDel BottomHorizontalAxisFormat
		{
			set
			{
				if ( null == value )
					bottomHorizontalAxisFormat = DefaultAxisFormat;
				else
					bottomHorizontalAxisFormat = value;
			}
			get
			{
				return bottomHorizontalAxisFormat;
			}
		}
		/// <summary>
		/// Sets and gets the background color of this control.
		/// </summary>
		public override Color BackColor
		{
			set 
			{ 
				base.BackColor = value;
				
				if ( d3dDevice != null )
					ReInitD3DDevice();
			}
			get { return base.BackColor; }
		}
		/// <summary>
		/// Gets and sets whether a drag zoom is allowed with the left mouse button.
		/// </summary>
		public bool DragZoomEnabled
		{
			set { allowDragZoom = value; }
			get { return allowDragZoom; }
		}
		/// <summary>
		/// Gets and sets whether a wheel zoom is allowed.
		/// </summary>
		public bool WheelZoomEnabled
		{
			set { allowWheelZoom = value; }
			get { return allowWheelZoom; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Constructs this control.
		/// </summary>
		public D3DGraph()
		{
			// Initialize some variables
			hAxisFont = new Font(this.Font, FontStyle.Regular);
			hAxis2Font = new Font(this.Font, FontStyle.Regular);
			vAxisFont = new Font(this.Font, FontStyle.Regular);
			vAxis2Font = new Font(this.Font, FontStyle.Regular);

			// Variables
			plots = new List<IPlot>();
			adornments = new GraphAdornmentCollection(this);
			
			// Plot Spans and Axis
			xSpan = new Span();
			ySpan = new Span();
			xSpan2 = new Span();
			ySpan2 = new Span();
			xSpanChanged = true;

			// Graph Bounds
			GraphBounds = this.Bounds;

			// Graphical
			gridColor = Color.Gray;
			gridCenterColor = Color.Gray;
			borderColor = Color.White;
			XSpan.SpanChanged += new SpanChangeEventHandler(XSpan_SpanChanged);
			
			// Mouse
			mouseDownPt = new Point(0, 0);
			lastMousePt = new Point(0, 0);
			mouseDownAnimatedObject = new Object();
			isPanning = false;
			isZooming = false;
			isComboZooming = false;
			allowWheelZoom = true;
			allowDragZoom = true;
			zoomIn = false;
			zoomSpan = null;

			// Direct3d
			line = null;
			hAxisDXFont = null;
			vAxisDXFont = null;
			hAxis2DXFont = null;
			vAxis2DXFont = null;
			fontQuality = FontQuality.ClearType;
			fontSprite = null; // converts from font to texture (hopefully)

			// Vertical Axis Formats
			rightVerticalAxisFormat = DefaultAxisFormat;
			leftVerticalAxisFormat = DefaultAxisFormat;
			topHorizontalAxisFormat = DefaultAxisFormat;
			bottomHorizontalAxisFormat = DefaultAxisFormat;
		
			// Start the graph
			Load += new EventHandler(D3DGraph_Load);
		}

		/// <summary>
		/// Start the render loop.
		/// </summary>
		private void D3DGraph_Load(Object sender, EventArgs e)
		{
			StartRenderLoop();
			Load -= new EventHandler(D3DGraph_Load);
		}

		public void AddPlot(IPlot plot)
		{
			if ( InvokeRequired )
			{
				Invoke(new IPlotDel(AddPlot), new Object[] { plot });
			
				return;
			}

			if ( !plots.Contains(plot) )
			{
				plots.Add(plot);
				if (RenderLoopRunning && d3dDevice != null)
					plot.AllocateD3DBuffer(d3dDevice);
			}
		}

		public void RemovePlot(IPlot plot)
		{
			if ( InvokeRequired )
			{
				Invoke(new IPlotDel(RemovePlot), new Object[] { plot });

				return;
			}

			if ( plots.Contains(plot) )
			{
				plots.Remove(plot);
				if (RenderLoopRunning && d3dDevice != null)
					plot.DestroyD3DBuffer(d3dDevice);
			}
		}

		public void ClearPlots()
		{
			if ( InvokeRequired )
			{
				Invoke(new ThreadStart(ClearPlots));
				return;
			}

			// Remove render allocs
			if (RenderLoopRunning && d3dDevice != null)
				foreach (IPlot plot in plots)
					plot.DestroyD3DBuffer(d3dDevice);
			plots.Clear();
		}

		#region Adornments
		public GraphAdornmentCollection Adornments
		{
			get { return adornments; }
		}
		internal void AddAdornment(GraphAdornment adornment)
		{
			if (RenderLoopRunning && d3dDevice != null)
			{
				adornment.AllocateD3DResources(d3dDevice);
			}
		}
		internal void RemoveAdornment(GraphAdornment adornment)
		{
			if (RenderLoopRunning && d3dDevice != null)
			{
				adornment.DestroyD3DResources(d3dDevice);
			}
		}
		#endregion

		#region Conversion Functions
		public double ConvertToXAxisFromGraphBounds(float xVal)
		{
			return (double)xSpan.Start + (double)xSpan.Width * (xVal / GraphBounds.Width);
		}
		public double ConvertFromXAxisToGraphBounds(float xVal)
		{
			return (xVal - xSpan.Start) * ((float)GraphBounds.Width / xSpan.Width);
		}
		public double ConvertToXAxisFromControlBounds(float xVal)
		{
			return (double)xSpan.Start + (double)xSpan.Width * ((xVal - GraphBounds.Left) / GraphBounds.Width);
		}
		public double ConvertFromXAxisToControlBounds(float xVal)
		{
			return (xVal - xSpan.Start) * ((float)GraphBounds.Width / xSpan.Width) + GraphBounds.Left;
		}
		public double ConvertToYAxisFromGraphBounds(float yVal)
		{
			return (double)ySpan.Start + (double)ySpan.Width * (yVal / GraphBounds.Height);
		}
		public double ConvertFromYAxisToGraphBounds(float yVal)
		{

			return (yVal - ySpan.Start) * ((float)GraphBounds.Height / ySpan.Width);
		}
		public double ConvertToYAxisFromControlBounds(float yVal)
		{
			return (double)ySpan.Start + (double)ySpan.Width * ((GraphBounds.Bottom - yVal) / GraphBounds.Height);
		}
		public double ConvertFromYAxisToControlBounds(float yVal)
		{
			return GraphBounds.Bottom - (yVal - ySpan.Start) * ((float)GraphBounds.Height / ySpan.Width);
		}
		#endregion

		#region Direct3d Rendering
		/// <summary>
		/// Sets up the lighting.
		/// </summary>
		protected virtual void SetupLighting()
		{
			// nearest clip plane is at 0.0f
			// farthest clip plane is at 1.0f
			// SIDE_CLIPPING_PLANE is for the edges drawn behind the grid graph but in the graph bounds region.
			float dSlope = TRACE_Z_BACK - TRACE_Z_FRONT;
			float zPointLight = FRONT_ADORN_Z_FRONT + dSlope / 2f; 
			// Initialize Lights
			Light light0 = new Light()
			{
				Ambient = new Color4(Color.Black),
				Diffuse = new Color4(Color.Black),
				Specular = new Color4(Color.White),
				Type = LightType.Point,
				Position = new Vector3(-1, 0, zPointLight),
				Range = 3000f,
				Attenuation0 = 1.0f,
				Attenuation2 = 0
			};
			Light light1 = new Light()
			{
				Ambient = new Color4(Color.Black),
				Diffuse = new Color4(Color.Black),
				Specular = new Color4(Color.White),
				Type = LightType.Point,
				Direction = new Vector3(-0.8f, 0.5f, 1.0f),
				Position = new Vector3(0.0f, -2, -2f),
				Range = 3000f,
				Attenuation0 = 1.0f,
				Attenuation2 = 0
			};
			Vector3 dir = light1.Direction;
			dir.Normalize();
			Light light2 = new Light()
			{
				Ambient = new Color4(Color.Black),
				Diffuse = new Color4(0.9f, 0.9f, 0.9f),
				Specular = new Color4(Color.White),
				Type = LightType.Point,
				Position = new Vector3(0.5f, -0.95f, -0.5f),
				Range = 3000f,
				Attenuation0 = 1.0f,
				Attenuation2 = 0
			};
			light0.Attenuation1 = 0.0f;
			light1.Attenuation1 = 0.0f;
			light2.Attenuation1 = 1.0f / light2.Position.Length();
			// Initialize Material
			Material material = new Material
			{
				Ambient = new Color4(Color.Black),
				Diffuse = new Color4(Color.Black),
				Specular = new Color4(Color.Black),
				Emissive = new Color4(Color.Black),
				Power = 80,
			};
			// Set lights and materials
			d3dDevice.SetLight(0, light0);
			d3dDevice.EnableLight(0, false);
			d3dDevice.SetLight(1, light1);
			d3dDevice.EnableLight(1, false);
			d3dDevice.SetLight(2, light2);
			d3dDevice.EnableLight(2, true);
			d3dDevice.SetRenderState(RenderState.Ambient, unchecked((int)0xff686868));
			d3dDevice.Material = material;
			d3dDevice.SetRenderState(RenderState.EmissiveMaterialSource, ColorSource.Color1);
			d3dDevice.SetRenderState(RenderState.AlphaBlendEnable, true);
			d3dDevice.SetRenderState(RenderState.SourceBlend, Blend.SourceAlpha);
			d3dDevice.SetRenderState(RenderState.DestinationBlend, Blend.InverseSourceAlpha);
			d3dDevice.SetRenderState(RenderState.SpecularEnable, true);
			d3dDevice.SetRenderState(RenderState.LocalViewer, true);
			d3dDevice.SetRenderState(RenderState.NormalizeNormals, true);
		}

		/// <summary>
		/// Draws the entire graph.
		/// </summary>
		private void Render()
		{
			// Calculate transformation
			SlimDX.Matrix model2Scale = SlimDX.Matrix.Translation((float)(-xSpan.Start), (float)(-ySpan.Start), 0);
			// Maps the visible X and Y spans to -1..1: translate by -Start, scale by 2/Width, then
			// shift by -1. Example: X span 10..30 gives x=20 -> (20-10)*2/20-1 = 0. A zero width
			// yields an infinite scale.
			SlimDX.Matrix scale2Proj = SlimDX.Matrix.Scaling((2f / (float)XSpan.Width), (2f / (float)YSpan.Width), 1);
			SlimDX.Matrix proj2Clip = SlimDX.Matrix.Translation(-1, -1, 0);
			SlimDX.Matrix modelToClip = SlimDX.Matrix.Multiply(model2Scale, scale2Proj);
			modelToClip = SlimDX.Matrix.Multiply(modelToClip, proj2Clip);

			// Shrinks clip space from the whole control to the graph bounds. Example: control 400
			// wide, graph 300 wide gives an X scale of 0.75.
			SlimDX.Matrix clip2Graph = SlimDX.Matrix.Scaling((float)GraphBounds.Width / (float)Bounds.Width,
																	(float)GraphBounds.Height / (float)Bounds.Height,
																	1);
			// Moves the shrunk region to where GraphBounds sits. Example: Bounds.Width 400,
			// GraphBounds 300 wide at Left 50 gives (-(100)+100)/400 = 0, so it stays centred. Y
			// is flipped because device Y grows upward while control Y grows downward.
			SlimDX.Matrix graph2Dev = SlimDX.Matrix.Translation(
											(-(Bounds.Width - GraphBounds.Width) + 2f * GraphBounds.Left) / Bounds.Width,
											(Bounds.Height - GraphBounds.Height - 2f * GraphBounds.Top) / Bounds.Height,
											0);
			modelToClip = SlimDX.Matrix.Multiply(modelToClip, clip2Graph);
			modelToClip = SlimDX.Matrix.Multiply(modelToClip, graph2Dev);

			// Convert from normal device region calculation to one with graph's bounds
			SlimDX.Matrix graphToDev = SlimDX.Matrix.Multiply(clip2Graph, graph2Dev);
			// The clipping rectangles are drawn first so they fill the depth values outside the
			// graph area before the border, grid, plots and labels are drawn.
			RenderGraphClippingRectangles();
			RenderGraphBorder(graphToDev);
			RenderGrid(graphToDev);
			RenderGraphArea();
			// Both label passes must stay between Begin and End of the same sprite, because the
			// label methods draw through fontSprite without starting it.
			fontSprite.Begin(SpriteFlags.AlphaBlend);
			RenderHorizontalAxisLabels(true, false, 3);
			RenderVerticalAxisLabels(true, true, 3);
			fontSprite.End();
	
		}

		/// <summary>
		/// This renders the graph area in graph coordinates.
		/// </summary>
		private void RenderGraphArea()
		{
			// The world transform is replaced for plot and adornment drawing and restored at the
			// end, so later passes in Render keep the previous transform.
			SlimDX.Matrix oldTransform = d3dDevice.GetTransform(SlimDX.Direct3D9.TransformState.World);
			
			SlimDX.Matrix model2Scale = SlimDX.Matrix.Translation((float)(-xSpan.Start), (float)(-ySpan.Start), 0);
			SlimDX.Matrix scale2Proj = SlimDX.Matrix.Scaling(2f / (float)XSpan.Width, (2f / (float)YSpan.Width), 1);
			SlimDX.Matrix proj2Clip = SlimDX.Matrix.Translation(-1, -1, 0);
			SlimDX.Matrix modelToClip = SlimDX.Matrix.Multiply(model2Scale, scale2Proj);
			modelToClip = SlimDX.Matrix.Multiply(modelToClip, proj2Clip);

			SlimDX.Matrix clip2Graph = SlimDX.Matrix.Scaling((float)GraphBounds.Width / (float)Bounds.Width,
																	(float)GraphBounds.Height / (float)Bounds.Height,
																	1);
			SlimDX.Matrix graph2Dev = SlimDX.Matrix.Translation(
											(-(Bounds.Width - GraphBounds.Width) + 2f * GraphBounds.Left) / Bounds.Width,
											(Bounds.Height - GraphBounds.Height - 2f * GraphBounds.Top) / Bounds.Height,
											0);

			modelToClip = SlimDX.Matrix.Multiply(modelToClip, clip2Graph);
			modelToClip = SlimDX.Matrix.Multiply(modelToClip, graph2Dev);

			// Convert from normal device region calculation to one with graph's bounds
			d3dDevice.SetTransform(SlimDX.Direct3D9.TransformState.World, modelToClip);

			// The flag is cleared before plots and adornments are notified. A span change raised
			// on another thread during the loop sets it again and is picked up on the next frame
			// rather than lost.
			if ( xSpanChanged )
			{
				xSpanChanged = false;

				// Tell plots that the xSpan has changed.
				foreach(IPlot plot in plots)
					plot.ComputePointsNeeded = true;
				foreach(GraphAdornment gAdornment in adornments)
					gAdornment.OnXSpanChanged();
			}
			// Tell plots to recalculate their points if needed
			foreach (IPlot plot in plots)
				if ( plot.ComputePointsNeeded )
					plot.ComputePoints((plot.UseXAxis2 ? XSpan2 : xSpan));

			for (int i = 0; i < plots.Count; ++i)
			{
				// NumLines is passed as the primitive count of a line strip, so the vertex buffer
				// must hold at least NumLines + 1 vertices.
				if ( plots[i].Visible && plots[i].NumLines > 0 )
				{
					d3dDevice.SetStreamSource(0, plots[i].VertexBuffer, 0, plots[i].VertexSize);
					d3dDevice.VertexFormat = plots[i].VertexFormat;
					d3dDevice.DrawPrimitives(SlimDX.Direct3D9.PrimitiveType.LineStrip, 0, plots[i].NumLines);
				}
			}

			// Render adornments.
			for( int i = 0; i < adornments.Count; i++ )
				if (adornments[i].Visible)
					adornments[i].Render(d3dDevice);
			
			d3dDevice.SetTransform(SlimDX.Direct3D9.TransformState.World, oldTransform);
	
		}

		/// <summary>
		/// Computes clip rectangles in device coordinates.
		/// </summary>
		private void ComputeGraphClippingRectangles()
		{
			PositionColorVertex[] quad = new PositionColorVertex[NUM_CLIP_RECTANGLE_VERTICES];
			
			// Each margin as a fraction of the 2-unit clip extent. Example: GraphBounds.Y 20 in a
			// 200-high control gives a topOffset of 0.2.
			float topOffset = (float)(GraphBounds.Y * 2) / (float)Bounds.Height;
			float leftOffset = (float)(GraphBounds.X * 2) / (float)Bounds.Width;
			float rightOffset = (float)(Bounds.Width - GraphBounds.X - GraphBounds.Width) * 2f / (float)Bounds.Width;
			float bottomOffset = (float)(Bounds.Height - GraphBounds.Y - GraphBounds.Height) * 2f / (float)Bounds.Height;

			// Set up quad
			quad[0] = quad[3] = new PositionColorVertex { x = -1 - 1f / (float)Bounds.Width, y = 1, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[1] = new PositionColorVertex { x = 1, y = 1, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[2] = quad[4] = quad[19] = new PositionColorVertex { x = 1, y = 1 - topOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[5] = quad[6] = quad[9] = new PositionColorVertex { x = -1 - 1f / (float)Bounds.Width, y = 1 - topOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[7] = new PositionColorVertex { x = -1 + leftOffset, y = 1 - topOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[8] = quad[10] = new PositionColorVertex { x = -1 + leftOffset, y = -1 + bottomOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[11] = quad[12] = quad[15] = new PositionColorVertex { x = -1 - 1f / (float)Bounds.Width, y = -1 + bottomOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[13] = quad[20] = quad[22] = new PositionColorVertex { x = 1, y = -1 + bottomOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[14] = quad[16] = new PositionColorVertex { x = 1, y = -1, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[17] = new PositionColorVertex { x = -1 - 1f / (float)Bounds.Width, y = -1, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[18] = quad[21] = new PositionColorVertex { x = 1 - rightOffset, y = 1 - topOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };
			quad[23] = new PositionColorVertex { x = 1 - rightOffset, y = -1 + bottomOffset, z = SIDE_CLIPPING_PLANE, Color = (UInt32)BackColor.ToArgb() };

			// Copy the quad to our vertex buffer
			DataStream ds = null;
			try
			{
				// Lock and write failures are swallowed, so the clip rectangles may keep their
				// previous contents. Unlock is attempted only if the lock returned a stream.
				ds = vbClipRectangles.Lock(0,
					Marshal.SizeOf(typeof(PositionColorVertex)) * NUM_CLIP_RECTANGLE_VERTICES, LockFlags.None);

				ds.WriteRange(quad, 0, NUM_CLIP_RECTANGLE_VERTICES);
			}
			catch(Exception)
			{}
			finally
			{
				try
				{
					if ( ds != null )
						vbClipRectangles.Unlock();
				}
				catch(Exception)
				{}
			}
		}
		/// <summary>
		/// Draws graph clipping rectangles. This must be called before drawing the graph's border and grid 
		/// because the clipping rectangles fill in Z values so that they are clicked before the color
		/// values are written.
		/// </summary>
		private void RenderGraphClippingRectangles()
		{
			d3dDevice.SetStreamSource(0, vbClipRectangles, 0, Marshal.SizeOf(typeof(PositionColorVertex)));
			d3dDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
			// NUM_CLIP_RECTANGLE_VERTICES must stay a multiple of 3 to match the TriangleList
			// primitive count.
			d3dDevice.DrawPrimitives(SlimDX.Direct3D9.PrimitiveType.TriangleList, 0, NUM_CLIP_RECTANGLE_VERTICES / 3);
		}

		/// <summary>
		/// Renders a border from transform coordinates.
		/// </summary>
		private void RenderGraphBorder(SlimDX.Matrix transform)
		{
			if (line == null)
				return;

			line.Begin();
			line.DrawTransformed(new Vector3[] {	
														new Vector3(-1, 1, 0f),
														new Vector3(1, 1, 0f),
														new Vector3(1, -1, 0f),
														new Vector3(-1, -1, 0f),
														new Vector3(-1, 1, 0f)},
								transform, new Color4(borderColor));
			line.End();	
		}
		/// <summary>
		/// Renders the grid in graph coordinates.
		/// </summary>
		private void RenderGrid(SlimDX.Matrix transform)
		{
			if (line == null)
				return;
			
			// GridLinesVertical and GridLinesHorizontal are sector counts here. Interior lines run
			// from 1 to count-1, and with an even count the middle line uses gridCenterColor.
			// Example: 4 gives lines at -0.5, 0 (centre colour) and 0.5. Zero gives an infinite
			// step and draws nothing.
			float dX = 2f / (float)GridLinesVertical;
			float dY = 2f / (float)GridLinesHorizontal;
			float hModelPos = -1 + dX, vModelPos = -1 + dY;
			SlimDX.Vector3[] points;

			line.Begin();
			for (int i = 1; i < GridLinesHorizontal; ++i)
			{
				points = new SlimDX.Vector3[] {new SlimDX.Vector3(-1, vModelPos, GRID_Z),
												new SlimDX.Vector3(1, vModelPos, GRID_Z)};
				line.DrawTransformed(points, transform,
										new Color4((GridLinesHorizontal % 2 == 0 && i == GridLinesHorizontal / 2) ?
											gridCenterColor : gridColor));
				vModelPos += dY;
			}
			for (int j = 1; j < GridLinesVertical; ++j)
			{
				points = new SlimDX.Vector3[] {new SlimDX.Vector3(hModelPos, -1, GRID_Z),
												new SlimDX.Vector3(hModelPos, 1, GRID_Z)};
				line.DrawTransformed(points, transform,
										new Color4((GridLinesVertical % 2 == 0 && j == GridLinesVertical / 2) ?
											gridCenterColor : gridColor));
				hModelPos += dX;
			}
			line.End();
		}

		#region Axis Format
		public string DefaultAxisFormat(double value)
		{
			return value.ToString();
		}
		#endregion
		/// <summary>
		/// Renders axis labels from graph bounds in device coordinates.
		/// You must call fontSprite.Begin() and end.
		/// </summary>
		private void RenderHorizontalAxisLabels(bool top, bool labelAllGridLines, int numLabels)
		{
			if ( top )
			{
				if ( labelAllGridLines )
					numLabels = GridLinesHorizontal;

				double xValue = xSpan.Start;
				string label;
				Rectangle bounds;

				for (int i = 0; i < numLabels; ++i)
				{
					label = topHorizontalAxisFormat(xValue);
					bounds = hAxisDXFont.MeasureString(fontSprite, label, DrawTextFormat.Right);
					
					// Labels are spaced evenly across the graph width, and the first and last are
					// shifted inward by half their width so they stay inside the graph's
					// horizontal extent. numLabels must be at least 2, or the division by
					// numLabels - 1 fails.
					bounds.X = GraphBounds.X - (bounds.Width >> 1) + i * GraphBounds.Width / (numLabels - 1);
					bounds.Y = GraphBounds.Top - 3 - bounds.Height;
					if (i == 0) bounds.X += bounds.Width >> 1;
					else if (i == numLabels - 1) bounds.X -= bounds.Width >> 1;

					hAxisDXFont.DrawString(fontSprite, label, bounds, DrawTextFormat.Right, ForeColor.ToArgb());
					xValue += xSpan.Width / (numLabels - 1);
				}
			}
			else
			{
				if ( labelAllGridLines )
					numLabels = GridLinesHorizontal;

				double xValue = xSpan.Start;
				string label;
				Rectangle bounds;

				for (int i = 0; i < numLabels; ++i)
				{
					label = topHorizontalAxisFormat(xValue);
					bounds = hAxis2DXFont.MeasureString(fontSprite, label, DrawTextFormat.Right);
					
					bounds.X = GraphBounds.X - (bounds.Width >> 1) + i * GraphBounds.Width / (numLabels - 1);
					bounds.Y = GraphBounds.Top - 3 - bounds.Height;
					if (i == 0) bounds.X += bounds.Width >> 1;
					else if (i == numLabels - 1) bounds.X -= bounds.Width >> 1;

					hAxis2DXFont.DrawString(fontSprite, label, bounds, DrawTextFormat.Right, ForeColor.ToArgb());
					xValue += xSpan.Width / (numLabels - 1);
				}
			}
		}

		/// <summary>
		/// Renders axis labels from graph bounds in device coordinates.
		/// You must call fontSprite.Begin() and end.
		/// </summary>
		private void RenderVerticalAxisLabels(bool rightSide, bool labelAllGridLines, int numLabels)
		{
			if (rightSide)
			{
				if ( labelAllGridLines )
					numLabels = GridLinesHorizontal - 1;

				double yValue = ySpan.Stop;
				string label;
				Rectangle bounds;

				for (int i = 0; i <= numLabels; ++i)
				{
					label = leftVerticalAxisFormat(yValue);
					bounds = vAxisDXFont.MeasureString(fontSprite, label, DrawTextFormat.Right);

					bounds.X = GraphBounds.Left + 3;
					bounds.Y = GraphBounds.Y - (bounds.Height >> 1) + i * GraphBounds.Height / GridLinesHorizontal;
					bounds.Y += bounds.Height >> 1;

					vAxisDXFont.DrawString(fontSprite, label, bounds, DrawTextFormat.Right, ForeColor.ToArgb());
					yValue -= ySpan.Width / GridLinesHorizontal;
				}
			}
		}
	
		#region Overided Control Methods
		
		#region Rendering
		/// <summary>
		/// Resources are created in dependency order: plot and adornment buffers, then the line,
		/// fonts and sprite. The clip rectangle buffer is filled last, because
		/// ComputeGraphClippingRectangles writes into it.
		/// </summary>
		protected override void OnDeviceCreated()
		{
			// Allocate plot memory
			for (int i = 0; i < plots.Count; ++i)
				plots[i].AllocateD3DBuffer(d3dDevice);

			// Allocate Adornment memory
			for (int i = 0; i < adornments.Count; ++i)
				adornments[i].AllocateD3DResources(d3dDevice);

			// Create lines
			line = new Line(d3dDevice);

			// Convert graph from font to directx font
			hAxisDXFont = CreateSlimDXFontFromFormsFont(hAxisFont, fontQuality);
			vAxisDXFont = CreateSlimDXFontFromFormsFont(vAxisFont, fontQuality);
			hAxis2DXFont = CreateSlimDXFontFromFormsFont(hAxis2Font, fontQuality);
			vAxis2DXFont = CreateSlimDXFontFromFormsFont(vAxis2Font, fontQuality);

			// Create Sprite
			fontSprite = new Sprite(d3dDevice);

			// Create clip rectangles
			vbClipRectangles = new VertexBuffer(d3dDevice,
										NUM_CLIP_RECTANGLE_VERTICES * Marshal.SizeOf(typeof(PositionColorVertex)),
										Usage.WriteOnly,
										VertexFormat.Position | VertexFormat.Diffuse,
										Pool.Default);
			ComputeGraphClippingRectangles();
			
			// Setup lighting
			SetupLighting();
			
			// Call base
			base.OnDeviceCreated();
		}
		protected override void OnDeviceDisposed()
		{
			// Call base
			base.OnDeviceDisposed();
		}

		protected override void OnDeviceDisposing()
		{
			for (int i = 0; i < plots.Count; ++i)
				plots[i].DestroyD3DBuffer(d3dDevice);
			for (int i = 0; i < adornments.Count; ++i)
				adornments[i].DestroyD3DResources(d3dDevice);

			line.Dispose();
			line = null;

			// Free font
			hAxisDXFont.Dispose();
			vAxisDXFont.Dispose();
			hAxis2DXFont.Dispose();
			vAxis2DXFont.Dispose();
			hAxisDXFont = null;
			vAxisDXFont = null;
			hAxis2DXFont = null;
			vAxis2DXFont = null;

			fontSprite.Dispose();
			fontSprite = null;

			if (vbClipRectangles != null)
			{
				vbClipRectangles.Dispose();
				vbClipRectangles = null;
			}
			
			base.OnDeviceDisposing();
		}

		/// <summary>
		/// Default-pool vertex buffers cannot survive a device reset, so the clip buffer is
		/// disposed and recreated. The line, fonts and sprite only get OnLostDevice and
		/// OnResetDevice.
		/// </summary>
		protected override void OnDeviceReInitializing()
		{
			// Free memory
			for (int i = 0; i < plots.Count; ++i)
				plots[i].DestroyD3DBuffer(d3dDevice);
			for (int i = 0; i < adornments.Count; ++i)
				adornments[i].DestroyD3DResources(d3dDevice);

			line.OnLostDevice();
			hAxisDXFont.OnLostDevice();
			vAxisDXFont.OnLostDevice();
			hAxis2DXFont.OnLostDevice();
			vAxis2DXFont.OnLostDevice();
			fontSprite.OnLostDevice();

			if (vbClipRectangles != null)
			{
				vbClipRectangles.Dispose();
				vbClipRectangles = null;
			}

			base.OnDeviceReInitializing();
		}

		/// <summary>
		/// Every resource released in OnDeviceReInitializing must be restored here, or the next
		/// Render uses a null or lost buffer.
		/// </summary>
		protected override void OnDeviceReInitialized()
		{
			// Allocate plot memory
			for (int i = 0; i < plots.Count; ++i)
				plots[i].AllocateD3DBuffer(d3dDevice);

			// Allocate Adornment memory
			for (int i = 0; i < adornments.Count; ++i)
				adornments[i].AllocateD3DResources(d3dDevice);

			// Create lines
			line.OnResetDevice();
			hAxisDXFont.OnResetDevice();
			vAxisDXFont.OnResetDevice();
			hAxis2DXFont.OnResetDevice();
			vAxis2DXFont.OnResetDevice();
			fontSprite.OnResetDevice();

			// Create clip rectangles
			vbClipRectangles = new VertexBuffer(d3dDevice,
										NUM_CLIP_RECTANGLE_VERTICES * Marshal.SizeOf(typeof(PositionColorVertex)),
										Usage.WriteOnly,
										VertexFormat.Position | VertexFormat.Diffuse,
										Pool.Default);
			ComputeGraphClippingRectangles();

			// Setup lighting
			SetupLighting();

			// Call base
			base.OnDeviceReInitialized();
		}

		/// <summary>
		/// Draw event handler
		/// </summary>
		protected override void OnRender()
		{
			Render();
			base.OnRender();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// Free up memory
			if (hAxisFont != null)
			{
				hAxisFont.Dispose();
				hAxisFont = null;
			}
			if ( vAxisFont != null )
			{
				vAxisFont.Dispose();
				vAxisFont = null;
			}

			if (hAxis2Font != null)
			{
				hAxis2Font.Dispose();
				hAxis2Font = null;
			}

			if ( vAxis2Font != null )
			{
				vAxis2Font.Dispose();
				vAxis2Font = null;
			}
			// Removing a newly constructed delegate works because delegates built on the same
			// method and target compare equal.
			XSpan.SpanChanged -= new SpanChangeEventHandler(XSpan_SpanChanged);
			base.Dispose(disposing);
		}
		/// <summary>
		/// Changes the GraphBounds when the form is resized.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			GraphBounds = new Rectangle(graphMargin.Left, graphMargin.Top,
												ClientRectangle.Width - graphMargin.Left - graphMargin.Right,
												ClientRectangle.Height - graphMargin.Top - graphMargin.Bottom);
			base.OnResize(e);
		}

		/// <summary>
		/// Only marks the span as changed; the points themselves are recomputed on the render
		/// thread in RenderGraphArea. An immediate redraw is requested only when no animation is
		/// already redrawing continuously.
		/// </summary>
		private void XSpan_SpanChanged(Span sender, SpanEventArgs args)
		{
			xSpanChanged = true;

			if ( !Animating && RenderLoopRunning )
				DoRender();
		}
		protected override void OnMouseDown(MouseEventArgs args)
		{
			// Registering an animated object keeps frames rendering while a button is held.
			// OnMouseUp removes it, but if an adornment consumes the mouse-up it is never removed.
			AddAnimatedObject(mouseDownAnimatedObject);
			bool adornmentClickedOn = false;
			foreach (GraphAdornment ga in adornments)
			{
				ga.OnMouseDown(args, ref adornmentClickedOn);
				if (adornmentClickedOn)
					return;
			}

			base.OnMouseDown(args);

			// Set the mouse down pt
			mouseDownPt = new Point(args.X, args.Y);

			// Is the mouse on the graph panel?
			if (GraphBounds.Contains(mouseDownPt))
			{
				if (mouseDownPt.Y >= GraphBounds.Bottom)
					mouseDownPt.Y = GraphBounds.Bottom - 1;
				else if (mouseDownPt.Y <= 0)
					mouseDownPt.Y = 1;

				// Make it relative to the graph bounds
				mouseDownPt = new Point(mouseDownPt.X - GraphBounds.X, mouseDownPt.Y - GraphBounds.Y);

				// Set the last one as well
				lastMousePt = new Point(mouseDownPt.X, mouseDownPt.Y);
				
				// Button specific
				if (args.Button == MouseButtons.Left)
				{
					if (allowDragZoom)
					{
						// Is zooming?
						if (mouseDownPt.Y < ((float)GraphBounds.Height * 0.10f))
						{
							isComboZooming = true;
							zoomIn = true;
							zoomSpan = new Span();
							zoomSpan.SetLimits(Double.NegativeInfinity, Double.PositiveInfinity, xSpan.Width / 16.0,
												xSpan.Width);
							zoomSpan.SetSpan(ConvertToXAxisFromGraphBounds(mouseDownPt.X), xSpan.Width);

							return;
						}
						if ( allowDragZoom )
						{
							if (mouseDownPt.Y > ((float)GraphBounds.Height * 0.9f))
							{
								isComboZooming = true;
								zoomIn = false;
								zoomSpan = new Span();
								zoomSpan.SetLimits(Double.NegativeInfinity, Double.PositiveInfinity, xSpan.Width, xSpan.Width * 16.0);
								zoomSpan.SetSpan(ConvertToXAxisFromGraphBounds(mouseDownPt.X), xSpan.Width);
						
								return;
							}
						}
					}
			
					isPanning = true;
				}
				else if (args.Button == MouseButtons.Right)
				{
					// Right Click
					isZooming = true;
				}
			}
		}
		/// <summary>
		/// Override the mouse up to signal the pan, combo zoom, and zoom to all quit.
		/// Call base first!
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs args)
		{
			bool adornmentClickedOn = false;
			foreach (GraphAdornment ga in adornments)
			{
				ga.OnMouseUp(args, ref adornmentClickedOn);
				if (adornmentClickedOn)
					return;
			}
			
			base.OnMouseUp(args);

			isPanning = false;
			isZooming = false;
			isComboZooming = false;
			
			RemoveAnimatedObject(mouseDownAnimatedObject);
		}
		/// <summary>
		/// Override the mouve move event and do the pan, combo zoom, and zoom to Axis.
		/// Call base first!
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs args)
		{
			// Normalize to device coordinates
			Point mouse_pt = new Point(args.X - GraphBounds.X, args.Y - GraphBounds.Y);

			bool adornmentClickedOn = false;
			foreach (GraphAdornment ga in adornments)
			{
				ga.OnMouseMove(args, ref adornmentClickedOn);
				if (adornmentClickedOn)
					return;
			}

			base.OnMouseMove(args);
			
			// Do panning
			if (isPanning)
			{
				// Translate the pan
				xSpan.Center = xSpan.Center + (lastMousePt.X - mouse_pt.X) * xSpan.Width / GraphBounds.Width;

				// Set the last mouse point
				lastMousePt.X = mouse_pt.X;
			}
			// All zooming has function through combo zooming
			else if (isComboZooming)
			{
				// Get Zoom state
				if (zoomIn)
				{
					// Zooming In
					// Clamp to legal bounds
					if (mouse_pt.Y < mouseDownPt.Y)
						mouse_pt.Y = mouseDownPt.Y;
					else if (mouse_pt.Y > GraphBounds.Height)
						mouse_pt.Y = GraphBounds.Height;
				}
				else
				{
					// Clamp to legal bounds
					if (mouse_pt.Y > mouseDownPt.Y)
						mouse_pt.Y = mouseDownPt.Y;
					else if (mouse_pt.Y <= 0)
						mouse_pt.Y = 1;
				}
				if (mouse_pt.X <= 0)
					mouse_pt.X = 1;
				else if ( mouse_pt.X > GraphBounds.Width)
					mouse_pt.X = GraphBounds.Width;

				// Calculate the zoom
				if (zoomIn)
				{
					// The width shrinks linearly from MaxWidth to MinWidth as the mouse moves from
					// the press point to the graph bottom. Example: press at y=10, height 210, now
					// at y=110 gives Max - (Max-Min)*0.5.
					double dWidth = zoomSpan.MaxWidth - (zoomSpan.MaxWidth - zoomSpan.MinWidth) * ((float)(mouse_pt.Y - mouseDownPt.Y) / (GraphBounds.Height - mouseDownPt.Y));
					xSpan.Width = dWidth;

					// Change the X Span
					xSpan.Center = zoomSpan.Center + dWidth * (0.5f - (float)mouse_pt.X / GraphBounds.Width);
				}
				else
				{
					// The width grows linearly from MinWidth to MaxWidth as the mouse moves up
					// from the press point towards y=0. mouseDownPt.Y is greater than 90% of the
					// height here, so it is never zero.
					double dWidth = zoomSpan.MinWidth + (zoomSpan.MaxWidth - zoomSpan.MinWidth) * ((float)(mouseDownPt.Y - mouse_pt.Y) / mouseDownPt.Y);
					xSpan.Width = dWidth;

					// Change the X Span
					xSpan.Center = zoomSpan.Center + dWidth * (0.5f - (float)mouse_pt.X / GraphBounds.Width);
				}
			}
		}
		protected override void OnMouseClick(MouseEventArgs args)
		{
			base.OnMouseClick(args);

			// Ensure that everything is rendered.
			DoRender();
		}

		protected override void OnMouseDoubleClick(MouseEventArgs args)
		{
			base.OnMouseDoubleClick(args);
		}

		/// <summary>
		/// Override mouse wheel to change the X axis when the mouse is on the graph panel.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs args)
		{
			base.OnMouseWheel(args);

			if (!allowWheelZoom)
				return;

			// Is mouse on the panel?
			if (GraphBounds.Contains(args.X, args.Y))
			{
				// Find the point on the X axis where the mouse is clicked
				double xAxisMouseClickedPt = ConvertToXAxisFromControlBounds(args.X);
				// Normalize the delta to 100 = 1.0;
				double normDelta = ((double)args.Delta / 100);
				// Offset from the center of the X axis
				double xAxisModifier = xSpan.Center - xAxisMouseClickedPt;
				// This completely internal though is the zoom factor to calculate based on the mouse wheel.
				double zoomFactor = 1.0;

				// Scrolling back widens the span by 1.1 to the power of the notches, and scrolling
				// forward narrows it by 0.9 to the power of the notches. Both are clamped to the
				// span's MaxWidth and MinWidth. Example: one notch forward on width 100 gives
				// 100*0.9^1.2, about 88.1.
				if (normDelta < 0.0)
				{
					zoomFactor = Math.Pow(1.1, -normDelta);
					if (xSpan.Width * zoomFactor > xSpan.MaxWidth)
						zoomFactor = xSpan.MaxWidth / xSpan.Width;
				}
				else if (normDelta > 0.0)
				{
					zoomFactor = Math.Pow(0.9, normDelta);
					if (xSpan.Width * zoomFactor < xSpan.MinWidth)
						zoomFactor = xSpan.MinWidth / xSpan.Width;
				}

				// Change the X axis.
				xSpan.SetSpan(xAxisMouseClickedPt + xAxisModifier * zoomFactor,
					xSpan.Width * zoomFactor);

				// Because we have modified this directly without calling DoRender,
				// we must do it ourselves.
				DoRender();
			}
		}
		#endregion
		#region Keyboard
		protected override bool ProcessDialogKey(Keys keyData)
		{
			bool adornmentKeyAccepted = false;
			foreach (GraphAdornment ga in adornments)
			{
				ga.ProcessKey(keyData, ref adornmentKeyAccepted);
				if (adornmentKeyAccepted)
					return false;
			}

			return base.ProcessDialogKey(keyData);
		}
		protected override bool IsInputKey(Keys keyData)
		{
			// This fixes the side effects of barrowing the arrow keys.
			if (keyData == Keys.Left || keyData == Keys.Right)
				return true;
			return base.IsInputKey(keyData);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			bool adorment = false;
			foreach (GraphAdornment ga in adornments)
			{
				ga.OnKeyDown(e, ref adorment);
				if (adorment)
					return;
			}
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			bool adorment = false;
			foreach (GraphAdornment ga in adornments)
			{
				ga.OnKeyUp(e, ref adorment);
				if (adorment)
					return;
			}
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

			bool adorment = false;
			foreach (GraphAdornment ga in adornments)
			{
				ga.OnKeyPress(e, ref adorment);
				if (adorment)
					return;
			}
		}
		#endregion


		#endregion
		#endregion
	}
}
