using System;
using System.Drawing;

using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
	// ********************************************************************

	/// <summary>
	/// Text drawn on the graph, centred above the axis point (X, Y).
	/// </summary>
	public class D3DGraphTextLabel : GraphAdornment, IDisposable
	{
		private SlimDX.Direct3D9.Font dxFont;
		private Sprite fontSprite;

		public string Text { get; set; }

		public System.Drawing.Font Font { get; set; }

		public double X { get; set; }

		public double Y { get; set; }

		public Color Color { get; set; }

		/// <summary>
		/// Visible defaults to false, while the cursor starts visible.
		/// </summary>
		public override bool Visible { get; set; }

		public override void AllocateD3DResources(Device d3dDevice)
		{
			if (dxFont == null)
				dxFont = new SlimDX.Direct3D9.Font(d3dDevice, Font ?? graph.Font);
			if (fontSprite == null)
				fontSprite = new Sprite(d3dDevice);
		}

		public override void DestroyD3DResources(Device d3dDevice)
		{
			Dispose();
		}

		public void Dispose()
		{
			if (dxFont != null)
				dxFont.Dispose();
			if (fontSprite != null)
				fontSprite.Dispose();
			dxFont = null;
			fontSprite = null;
		}

		public override void Render(Device d3dDevice)
		{
			if (dxFont == null || fontSprite == null || string.IsNullOrEmpty(Text) || graph.GraphBounds.Width <= 0)
				return;
			int left = (int)graph.ConvertFromXAxisToControlBounds((float)X);
			int top = (int)graph.ConvertFromYAxisToControlBounds((float)Y);
			Rectangle bounds = dxFont.MeasureString(fontSprite, Text, DrawTextFormat.Left);
			// The text is centred on X, with its bottom edge at Y, so it sits above the point.
			bounds.Offset(left - bounds.Width / 2, top - bounds.Height);
			fontSprite.Begin(SpriteFlags.AlphaBlend);
			dxFont.DrawString(fontSprite, Text, bounds, DrawTextFormat.Left, Color.ToArgb());
			fontSprite.End();
		}
	}
}
