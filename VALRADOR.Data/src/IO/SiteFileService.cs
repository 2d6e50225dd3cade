namespace VALRADOR.Data.IO {
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using VALRADOR.Data.IO.XmlSerialization;

    /// <summary>Defines the site file service.</summary>
    public class SiteFileService : ISiteFileService {
        /// <summary>Defines the name of the default site extension.</summary>
        private const string DefaultSiteExtension = "site";

        /// <summary>Defines the name of the default sweep extension.</summary>
        private const string DefaultSweepExtension = "sweep";

        /// <summary>Defines the site that is the context for the file.</summary>
        private Site context;

        /// <summary>Initializes a new instance of the <see cref="SiteFileService"/> class.</summary>
        private SiteFileService() {
        }

        /// <summary>Saves the sites contents based on the defined file path.</summary>
        public void Save() {
            SiteFile siteFile = new SiteFile(this.context);
            // The site file is written before any sweeps, and only sweeps marked dirty are saved.
            XmlMethods.SerializeToFile(this.context.FilePath, siteFile);

            foreach (Sweep sweep in this.context.Sweeps.Where(s => s.IsDirty)) {
                sweep.Save();
            }
        }

        /// <summary>Creates a new sweep in the site.</summary>
        /// <param name="sweepName">Defines the name of the sweep to create.</param>
        /// <returns>The sweep that is created for the site.</returns>
        public Sweep CreateSweep(string sweepName) {
            // Rejecting path characters keeps the name from escaping the site directory when
            // combined.
            if (PathUtilities.HasInvalidFilenameChars(sweepName) || PathUtilities.HasInvalidPathChars(sweepName)) {
                throw new ArgumentException("Sweep name has invalid characters");
            }

            string sweepFolder = this.GetSweepDirectoryName(sweepName);
            string sweepFileName = string.Format("{0}.{1}", sweepName, DefaultSweepExtension);
            // The stored path is relative: "<name>/<name>.sweep".
            string sweepFullName = Path.Combine(sweepName, sweepFileName);

            // An existing folder is refused rather than reused, so an old sweep is never
            // overwritten.
            if (Directory.Exists(sweepFolder)) {
                throw new ArgumentException("A directory with the name of the sweep already exists.");
            }

            try {
                Directory.CreateDirectory(sweepFolder);
            } catch (Exception ex) {
                throw new IOException("Unable to create directory for sweep", ex);
            }

            SweepFileService fileService = new SweepFileService();
            Sweep sweep = new Sweep(this.context, sweepName, sweepFullName, fileService);
            fileService.Context = sweep;
            // The sweep file is written at once so the new folder always holds a loadable sweep
            // file.
            fileService.Save();

            return sweep;
        }

        /// <summary>Gets the sweep directory name based on the sweep name.</summary>
        /// <param name="sweepName">Defines the name of the sweep.</param>
        /// <returns>The directory where the sweep exists.</returns>
        private string GetSweepDirectoryName(string sweepName) {
            string driveRoot = Path.GetPathRoot(this.context.FilePath);
            string siteDirectory = Path.GetDirectoryName(this.context.FilePath);
            string sweepDirectoryName = sweepName;
            return PathUtilities.CombinePath(driveRoot, siteDirectory, sweepDirectoryName);
        }

        /// <summary>Deletes the defined sweep.</summary>
        /// <param name="sweepToDelete">Defines the sweep to delete.</param>
        public void DeleteSweep(Sweep sweepToDelete) {
            // The folder is found by the sweep's current Name; if it is missing, nothing happens
            // and no error is raised.
            string sweepFolder = this.GetSweepDirectoryName(sweepToDelete.Name);
            if (Directory.Exists(sweepFolder)) {
                Directory.Delete(sweepFolder, true);
            }
        }

        /// <summary>Creates a new site containing the given site name.</summary>
        /// <param name="name">Defines the name of the site.</param>
        /// <param name="location">Defines the location.</param>
        /// <returns>The resulting Site model.</returns>
        public static Site CreateSite(string name, string location) {
            string siteFolder = PathUtilities.CombinePath(location, name);
            string siteFile = PathUtilities.CombinePath(siteFolder, string.Format("{0}.{1}", name, DefaultSiteExtension));

            // CreateDirectory does nothing when the folder already exists, so an existing site
            // file there is overwritten by Save.
            Directory.CreateDirectory(siteFolder);

            SiteFileService fileService = new SiteFileService();
            Site site = new Site(name, siteFile, fileService);
            fileService.context = site;
            fileService.Save();

            return site;
        }

        /// <summary>Opens the site associated with the defined filepath.</summary>
        /// <param name="filePath">Defines the file to open.</param>
        /// <returns>The opened site.</returns>
        public static Site OpenSite(string filePath) {
            SiteFile siteFile = XmlMethods.DeserializeFromFile<SiteFile>(filePath);

            SiteFileService fileService = new SiteFileService();
            Site loadedSite = new Site(siteFile.Id, siteFile.Name, filePath, fileService);
            fileService.context = loadedSite;

            // Locations are restored before sweeps load, because sweep loading looks up data-file
            // locations in this tree.
            loadedSite.RootLocation.Locations.AddRange(
                siteFile.Locations.Select(x => x.GetLocation()));

            loadedSite.InternalAddSweeps(
                siteFile.Sweeps.Select(sweepRef => {
                    SweepFileService sweepFileService = new SweepFileService();
                    Sweep sweep = new Sweep(loadedSite, sweepRef.Name, sweepRef.Filepath, sweepFileService, sweepRef.Id);
                    sweepFileService.Context = sweep;
                    return sweep;
                }));

            foreach (Sweep sweep in loadedSite.Sweeps) {
                sweep.Load();
            }

            foreach (RemoteDeviceReference deviceReference in siteFile.RemoteDevices) {
                // IPAddress.Parse throws on a malformed address, which aborts the whole open.
                loadedSite.AddRemoteDevice(
                    new RemoteDevice {
                        IPAddress = IPAddress.Parse(deviceReference.IPAddress),
                        RrcpPortNumber = deviceReference.RrcpIpPort,
                        RemoteProductType = deviceReference.ProductType,
                        UniqueId = deviceReference.UniqueId
                    });
            }

            // Cleared last because building the site above marks it dirty.
            loadedSite.IsDirty = false;
            return loadedSite;
        }
    }
}
