/*
 * Gives the .site file its shape for XmlSerializer. SiteFile copies a Site's id, name, locations,
 * sweep references and remote devices into serializable lists. Its parameterless constructor
 * starts with empty lists for reading. SweepReference and RemoteDeviceReference keep only what is
 * needed to find a sweep's file or reach a device again.
 */
namespace VALRADOR.Data.IO.XmlSerialization {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>The .site file: the site's locations, sweeps and remote devices.</summary>
    [System.Xml.Serialization.XmlRoot("Site")]
    public class SiteFile {
        public SiteFile() {
            Locations = new List<LocationElement>();
            Sweeps = new List<SweepReference>();
            RemoteDevices = new List<RemoteDeviceReference>();
        }

        public SiteFile(Site site) {
            Id = site.Id;
            Name = site.Name;
            // Only the root location's children are copied. The root itself is not written,
            // because the Site constructor creates a new one each time.
            Locations = site.RootLocation.Locations.Select(x => new LocationElement(x)).ToList();
            Sweeps = site.Sweeps.Select(x => new SweepReference { Id = x.Id, Name = x.Name, Filepath = x.FilePath }).ToList();
            // The device's address is stored as its text form, so the file holds it as a plain
            // string.
            RemoteDevices = site.RemoteDevices.Select(x => new RemoteDeviceReference {
                IPAddress = x.IPAddress.ToString(),
                RrcpIpPort = x.RrcpPortNumber,
                ProductType = x.RemoteProductType,
                UniqueId = x.UniqueId
            }).ToList();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Location")]
        public List<LocationElement> Locations { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Sweep")]
        public List<SweepReference> Sweeps { get; set; }

        [System.Xml.Serialization.XmlArrayItem("RemoteDevice")]
        public List<RemoteDeviceReference> RemoteDevices { get; set; }
    }

    /// <summary>A sweep of the site, by its file path relative to the site's folder.</summary>
    public class SweepReference {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Filepath { get; set; }
    }

    /// <summary>A remote device used at the site.</summary>
    public class RemoteDeviceReference {
        public string IPAddress { get; set; }

        public ushort RrcpIpPort { get; set; }

        public RemoteProductType ProductType { get; set; }

        public string UniqueId { get; set; }
    }
}
