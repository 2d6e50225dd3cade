using System;
using System.IO;
using VALRADOR.Data.IO;

namespace VALRADOR.Data
{
	/// <summary>
	/// A sweep of a site: a folder in the site's folder holding the sweep file and its data files.
	/// </summary>
	public class Sweep : GuidObject, IDirtyObject
	{
		private readonly ISweepFileService fileService;
		private string name;
		private bool isDirty;

		public Sweep (Site site, string name, string filePath, ISweepFileService fileService)
			: this (site, name, filePath, fileService, Guid.NewGuid ())
		{
		}

		public Sweep (Site site, string name, string filePath, ISweepFileService fileService, Guid id)
			: base (id)
		{
			Site = site;
			this.name = name;
			FilePath = filePath;
			this.fileService = fileService;
			Data = new DataFileCollection ();
			Data.TrackableCollectionChanged += (s, e) => IsDirty = true;
		}

		public event EventHandler DirtyChanged;

		public Site Site { get; private set; }

		public string Name {
			get { return name; }
			set {
				if (name != value) {
					name = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>Path of the sweep file relative to the site's folder.</summary>
		public string FilePath { get; private set; }

		public string AbsoluteFilePath {
			get { return Path.Combine (Path.GetDirectoryName (Site.FilePath), FilePath); }
		}

		public DataFileCollection Data { get; private set; }

		public bool IsDirty {
			get { return isDirty; }
			private set {
				if (isDirty != value) {
					isDirty = value;
					DirtyChanged?.Invoke (this, EventArgs.Empty);
				}
			}
		}

		public void Save ()
		{
			fileService.Save ();
			IsDirty = false;
		}

		public void Load ()
		{
			fileService.Load ();
			IsDirty = false;
		}

		/// <summary>Moves the sweep's folder and file to the new name; the site must be saved to keep it.</summary>
		public void Rename (string newName)
		{
			string newFile = fileService.Rename (newName);
			FilePath = Path.Combine (newName, Path.GetFileName (newFile));
			Name = newName;
			Site.IsDirty = true;
		}

		/// <summary>Copies a file into the sweep's folder (Windows only: CopyFileEx).</summary>
		public bool CopyFileToSweep (string existingFile, string sweepFilePath, SweepCopyProgressRoutine progressRoutine, ref bool cancel)
		{
			return fileService.CopyFileToSweep (existingFile, sweepFilePath, progressRoutine, ref cancel);
		}
	}
}
