using System.ComponentModel;
using System.Xml.Serialization;
using VALRADOR.Data.Annotations;

// ReSharper disable InconsistentNaming
#pragma warning disable 1591

namespace VALRADOR.Data
{
	public class RemoteFileSystemItem : INotifyPropertyChanged
	{
		private string name;
		private RemoteFileSystemItem parent;
		private RemoteFileSystemItemCollection children;
		private bool areChildrenLoaded;

		public RemoteFileSystemItem() { }

		public RemoteFileSystemItem(string name) : this()
		{
			// Sets the field directly, so no change notification is raised during construction.
			this.name = name;
		}

		public ItemFlags ItemFlags { get; set; }

		public bool AreChildrenLoaded
		{
			get { return areChildrenLoaded; }
			set
			{
				if (areChildrenLoaded == value)
					return;
				areChildrenLoaded = value;
				OnPropertyChanged("AreChildrenLoaded");
			}
		}

		public bool IsCapableOfChildren
		{
			// Devices as well as folders can hold children; files cannot.
			get { return IsFolder || IsDevice; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is a folder.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is a folder; otherwise, <c>false</c>.
		/// </value>
		public bool IsFolder
		{
			get { return (ItemFlags & ItemFlags.Folder) == ItemFlags.Folder; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is a file.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is a file; otherwise, <c>false</c>.
		/// </value>
		public bool IsFile
		{
			// Any item without the Folder or Device flag counts as a file, including one with no
			// flags at all.
			get { return !IsFolder && !IsDevice; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is a device.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is a device; otherwise, <c>false</c>.
		/// </value>
		public bool IsDevice
		{
			get { return (ItemFlags & ItemFlags.Device) == ItemFlags.Device; }
		}

		public ulong SizeInBytes { get; set; }

		public string FilePath { get; set; }

		public string Name
		{
			get { return name; }
			set
			{
				if (name == value)
					return;
				name = value;
				OnPropertyChanged("Name");
			}
		}

		public RemoteFileSystemItem Parent
		{
			get { return parent; }
			set
			{
				// Compares by reference, since this class does not override equality.
				if (parent == value)
					return;
				parent = value;
				OnPropertyChanged("Parent");
			}
		}

		public RemoteFileSystemItemCollection Children
		{
			get { return children; }
			set
			{
				if (children == value)
					return;
				children = value;
				OnPropertyChanged("Children");
				// A non-null collection marks the children as loaded, and setting null returns the
				// item to not loaded. This is raised after Children, so listeners see the new
				// collection first.
				AreChildrenLoaded = value != null;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public override string ToString()
		{
			// Returns null when no name has been set.
			return Name;
		}
		protected virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
#pragma warning restore 1591
