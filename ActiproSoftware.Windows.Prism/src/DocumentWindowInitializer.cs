using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;


namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// An <see cref="DockingWindowInitializer"/> that configures a new <see cref="DocumentWindow"/>.</summary>
	public class DocumentWindowInitializer : DockingWindowInitializer {

		#region Fields

		/// <summary>
		/// Identifies the CanEditTitle dependency property.</summary>
		public static readonly DependencyProperty CanEditTitleProperty = DependencyProperty.Register(
			"CanEditTitle",
			typeof(bool?),
			typeof(DocumentWindowInitializer),
			new FrameworkPropertyMetadata(null, null)
		);

		/// <summary>
		/// Identifies the IsReadOnly dependency property.</summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
			"IsReadOnly",
			typeof(bool),
			typeof(DocumentWindowInitializer),
			new FrameworkPropertyMetadata(false, null)
		);

		/// <summary>
		/// Identifies the ReadOnlyContextImageSource dependency property.</summary>
		public static readonly DependencyProperty ReadOnlyContextImageSourceProperty = DependencyProperty.Register(
			"ReadOnlyContextImageSource",
			typeof(ImageSource),
			typeof(DocumentWindowInitializer),
			new FrameworkPropertyMetadata(null, null)
		);

		/// <summary>
		/// Identifies the FileName dependency property.</summary>
		public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register(
			"FileName",
			typeof(string),
			typeof(DocumentWindowInitializer),
			new FrameworkPropertyMetadata(null, null)
		);

		#endregion

		#region Freezable overrides

		/// <summary>
		/// Must return this type so that Freezable clones keep the document properties.
		/// </summary>
		protected override Freezable CreateInstanceCore() {
			return new DocumentWindowInitializer();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Determines what type of item should be associated with the item by <see cref="DockSiteRegionAdapter"/>.</summary>
		/// <param name="item">The item.</param>
		/// <returns>A <see cref="DockingWindowItemType"/>.</returns>
		public override DockingWindowItemType GetDockingWindowItemType(object item) {
			// The result is fixed whatever the item is. A view whose attached initializer is this
			// type becomes a document when no earlier lookup step in DockSiteRegionAdapter has
			// decided.
			return DockingWindowItemType.Document;
		}

		/// <summary>
		/// Initializes the specified <see cref="DockingWindow"/>.</summary>
		/// <param name="dockingWindow">The <see cref="DockingWindow"/> to be initialized.</param>
		/// <param name="item">The item for which the window exists.</param>
		public override void Initialize(DockingWindow dockingWindow, object item) {
			// Base setup runs first for any window, and the document bindings below are applied
			// after it.
			base.Initialize(dockingWindow, item);

			// A window that is not a DocumentWindow gets only the base setup, without error.
			DocumentWindow documentWindow = dockingWindow as DocumentWindow;
			if (documentWindow != null) {
				// Each call links one initializer property to the window property of the same
				// name.
				this.BindProperty(
					DocumentWindowInitializer.CanEditTitleProperty,
					documentWindow,
					DocumentWindow.CanEditTitleProperty
				);
				this.BindProperty(
					DocumentWindowInitializer.FileNameProperty,
					documentWindow,
					DocumentWindow.FileNameProperty
				);
				this.BindProperty(
					DocumentWindowInitializer.IsReadOnlyProperty,
					documentWindow,
					DocumentWindow.IsReadOnlyProperty
				);
				this.BindProperty(
					DocumentWindowInitializer.ReadOnlyContextImageSourceProperty,
					documentWindow,
					DocumentWindow.ReadOnlyContextImageSourceProperty
				);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether the context menu may include an option to edit the title.</summary>
		public bool? CanEditTitle {
			// Nullable with a null default, unlike IsReadOnly, which defaults to false.
			get {
				return (bool?)this.GetValue(DocumentWindowInitializer.CanEditTitleProperty);
			}
			set {
				this.SetValue(DocumentWindowInitializer.CanEditTitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the associated file name.</summary>
		[Localizability(LocalizationCategory.NeverLocalize)]
		public string FileName {
			// Marked NeverLocalize so WPF localization tools leave the file name untranslated.
			get {
				return (string)this.GetValue(DocumentWindowInitializer.FileNameProperty);
			}
			set {
				this.SetValue(DocumentWindowInitializer.FileNameProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the document is read-only.</summary>
		public bool IsReadOnly {
			get {
				return (bool)this.GetValue(DocumentWindowInitializer.IsReadOnlyProperty);
			}
			set {
				this.SetValue(DocumentWindowInitializer.IsReadOnlyProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the context image to display while read-only.</summary>
		public ImageSource ReadOnlyContextImageSource {
			get {
				return (ImageSource)this.GetValue(DocumentWindowInitializer.ReadOnlyContextImageSourceProperty);
			}
			set {
				this.SetValue(DocumentWindowInitializer.ReadOnlyContextImageSourceProperty, value);
			}
		}

		#endregion
	}
}
