using System;
using System.Collections.Generic;
using VALRADOR.Data.IO;

namespace VALRADOR.Data
{
	/// <summary>
	/// A site project: a folder with its .site file, the sweeps made there, its locations and the
	/// remote devices used. Changes mark it dirty until it is saved.
	/// </summary>
	public class Site : GuidObject, IDirtyObject
	{
		private readonly ISiteFileService fileService;
		private readonly List<Sweep> sweeps = new List<Sweep> ();
		private readonly List<RemoteDevice> remoteDevices = new List<RemoteDevice> ();
		private bool isDirty;

		public Site (string name, string filePath, ISiteFileService fileService)
			: this (Guid.NewGuid (), name, filePath, fileService)
		{
		}

		public Site (Guid id, string name, string filePath, ISiteFileService fileService)
			: base (id)
		{
			Name = name;
			FilePath = filePath;
			this.fileService = fileService;
			RootLocation = new Location (name, Guid.NewGuid (), true);
		}

		public event EventHandler DirtyChanged;

		public string Name { get; private set; }

		/// <summary>Full path of the .site file.</summary>
		public string FilePath { get; private set; }

		/// <summary>The top of the location tree; its children are the site's locations.</summary>
		public Location RootLocation { get; private set; }

		public IEnumerable<Sweep> Sweeps {
			get { return sweeps; }
		}

		public IEnumerable<RemoteDevice> RemoteDevices {
			get { return remoteDevices; }
		}

		public bool IsDirty {
			get { return isDirty; }
			set {
				if (isDirty != value) {
					isDirty = value;
					DirtyChanged?.Invoke (this, EventArgs.Empty);
				}
			}
		}

		/// <summary>Creates a sweep folder and file in the site and adds the sweep.</summary>
		public Sweep CreateSweep (string name)
		{
			Sweep sweep = fileService.CreateSweep (name);
			InternalAddSweeps (new[] { sweep });
			return sweep;
		}

		/// <summary>Deletes the sweep's folder and removes the sweep from the site.</summary>
		public void DeleteSweep (Sweep sweep)
		{
			fileService.DeleteSweep (sweep);
			sweeps.Remove (sweep);
			IsDirty = true;
		}

		/// <summary>Writes the site file and every changed sweep.</summary>
		public void Save ()
		{
			fileService.Save ();
			IsDirty = false;
		}

		public void AddRemoteDevice (RemoteDevice device)
		{
			remoteDevices.Add (device);
			IsDirty = true;
		}

		internal void InternalAddSweeps (IEnumerable<Sweep> newSweeps)
		{
			sweeps.AddRange (newSweeps);
			IsDirty = true;
		}
	}
}
