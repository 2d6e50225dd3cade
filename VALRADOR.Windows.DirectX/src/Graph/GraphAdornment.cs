using System.Windows.Forms;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
	// ********************************************************************

	public abstract class GraphAdornment
	{
		/// <summary>
		/// Graph this adornment draws on; it is set from outside through Graph and may be null
		/// until then.
		/// </summary>
		protected D3DGraph graph;

		/// <summary>
		/// Lets the graph skip rendering and input for a hidden adornment.
		/// </summary>
		public abstract bool Visible { get; set; }
		/// <summary>
		/// Called to create device resources, including after a device reset; it pairs with
		/// DestroyD3DResources.
		/// </summary>
		public abstract void AllocateD3DResources(Device d3dDevice);
		/// <summary>
		/// Must release every resource that AllocateD3DResources created, so the device can be
		/// reset or disposed.
		/// </summary>
		public abstract void DestroyD3DResources(Device d3dDevice);
		/// <summary>
		/// Draws the adornment with the graph's current device.
		/// </summary>
		public abstract void Render(Device d3dDevice);

		// ****************************************************************

		/// <summary>A virtual property to allow the exterior environment to explicitly set or
		/// retrieve the graph that the adornment is adorning.</summary>
		public virtual D3DGraph Graph
		{
			get { return graph; }
			set { graph = value; }
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when the X-span is changed.</summary>
		public virtual void OnXSpanChanged()
		{
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when the Y-span is changed.</summary>
		public virtual void OnYSpanChanged()
		{
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when this instance has the mouse captured
		/// and the mouse button is depressed.</summary>
		/// <param name="args">The mouse event args.</param>
		/// <param name="handled">If this method processes the passed event args, set this to true.</param>
		public virtual void OnMouseDown(MouseEventArgs args, ref bool handled)
		{
			
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when this instance has the mouse captured
		/// and the mouse button is released.</summary>
		/// <param name="args">The mouse event args.</param>
		/// <param name="handled">If this method processes the passed event args, set this to true.</param>
		public virtual void OnMouseUp(MouseEventArgs args, ref bool handled)
		{
			
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when this instance has the mouse captured
		/// and the mouse is moved.</summary>
		/// <param name="args">The mouse event args.</param>
		/// <param name="handled">If this method processes the passed event args, set this to true.</param>
		public virtual void OnMouseMove(MouseEventArgs args, ref bool handled)
		{
			
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when a key event occurs.</summary>
		/// <param name="e">The keydown event args.</param>
		/// <param name="handled">If this method processes the passed event args, set this to true.</param>
		public virtual void OnKeyDown(KeyEventArgs e, ref bool handled)
		{
			
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when a key event occurs.</summary>
		/// <param name="e">The keyup event args.</param>
		/// <param name="handled">If this method processes the passed event args, set this to true.</param>
		public virtual void OnKeyUp(KeyEventArgs e, ref bool handled)
		{
			
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// It will be called by the base class (D3DGraph) when a key event occurs.</summary>
		/// <param name="e">The key press event args.</param>
		/// <param name="handled">If this method processes the passed event args, set this to true.</param>
		public virtual void OnKeyPress(KeyPressEventArgs e, ref bool handled)
		{
			
		}

		// ****************************************************************

		/// <summary>A virtual method that subclasses can overload.
		/// This will be called by <seealso cref="OnKeyUp"/> with an "uninterpreted key".</summary>
		/// <param name="key">The key pressed.</param>
		/// <param name="handled">If this method processes the passed key, set this to true.</param>
		public virtual void ProcessKey(Keys key, ref bool handled)
		{
		}
	} // public abstract class GraphAdornment
} // namespace VALRADOR.Windows.DirectX.Graph
