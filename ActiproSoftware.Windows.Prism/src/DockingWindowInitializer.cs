using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Docking;


namespace ActiproSoftware.Windows.Prism.Regions {

	/// <summary>
	/// Base of the objects that set up the docking window of a region view, attached to the view
	/// through the Initializer attached property.
	/// </summary>
	public abstract class DockingWindowInitializer : Freezable, IDockingWindowInitializer, IDockingWindowItemTypeProvider {

		#region Fields

		/// <summary>
		/// Identifies the Initializer attached dependency property.</summary>
		public static readonly DependencyProperty InitializerProperty = DependencyProperty.RegisterAttached(
			"Initializer",
			typeof(IDockingWindowInitializer),
			typeof(DockingWindowInitializer),
			new FrameworkPropertyMetadata(null)
		);

		public static readonly DependencyProperty DefaultDockGroupProperty = DependencyProperty.Register(
			"DefaultDockGroup",
			typeof(string),
			typeof(DockingWindowInitializer),
			new FrameworkPropertyMetadata(null)
		);

		public static readonly DependencyProperty DefaultDockRelativeGroupProperty = DependencyProperty.Register(
			"DefaultDockRelativeGroup",
			typeof(string),
			typeof(DockingWindowInitializer),
			new FrameworkPropertyMetadata(null)
		);

		public static readonly DependencyProperty DefaultDockDirectionProperty = DependencyProperty.Register(
			"DefaultDockDirection",
			typeof(Dock?),
			typeof(DockingWindowInitializer),
			new FrameworkPropertyMetadata(null)
		);

		#endregion

		#region Properties

		/// <summary>
		/// Tool windows with the same group are docked together.</summary>
		public string DefaultDockGroup {
			get {
				return (string)this.GetValue(DockingWindowInitializer.DefaultDockGroupProperty);
			}
			set {
				this.SetValue(DockingWindowInitializer.DefaultDockGroupProperty, value);
			}
		}

		/// <summary>
		/// The group of the tool window that DefaultDockDirection is relative to.</summary>
		public string DefaultDockRelativeGroup {
			get {
				return (string)this.GetValue(DockingWindowInitializer.DefaultDockRelativeGroupProperty);
			}
			set {
				this.SetValue(DockingWindowInitializer.DefaultDockRelativeGroupProperty, value);
			}
		}

		public Dock? DefaultDockDirection {
			get {
				return (Dock?)this.GetValue(DockingWindowInitializer.DefaultDockDirectionProperty);
			}
			set {
				this.SetValue(DockingWindowInitializer.DefaultDockDirectionProperty, value);
			}
		}

		#endregion

		#region Methods

		public static IDockingWindowInitializer GetInitializer(DependencyObject obj) {
			return (IDockingWindowInitializer)obj.GetValue(DockingWindowInitializer.InitializerProperty);
		}

		public static void SetInitializer(DependencyObject obj, IDockingWindowInitializer value) {
			obj.SetValue(DockingWindowInitializer.InitializerProperty, value);
		}

		/// <summary>
		/// Binds the window's property to this initializer's property when this one has a value.</summary>
		protected void BindProperty(DependencyProperty sourceProperty, DependencyObject target, DependencyProperty targetProperty) {
			if (this.ReadLocalValue(sourceProperty) == DependencyProperty.UnsetValue)
				return;
			BindingOperations.SetBinding(target, targetProperty, new Binding() {
				Source = this,
				Path = new PropertyPath(sourceProperty),
				Mode = BindingMode.OneWay
			});
		}

		public virtual DockingWindowItemType GetDockingWindowItemType(object item) {
			return DockingWindowItemType.Document;
		}

		/// <summary>
		/// Sets up the window before it opens; nothing is common to every window.</summary>
		public virtual void Initialize(DockingWindow dockingWindow, object item) {
		}

		/// <summary>
		/// Opens the window by activating it.</summary>
		public virtual void Open(DockingWindow dockingWindow, object item) {
			dockingWindow.Activate();
		}

		#endregion

	}

}
