namespace VALRADOR.Data.IO.XmlSerialization {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>The .sweep file: the sweep's name and the data files it includes.</summary>
    [System.Xml.Serialization.XmlRoot("Sweep")]
    public class SweepFile {
        public SweepFile() {
            IncludedFiles = new List<FileInclude>();
        }

        public SweepFile(Sweep sweep) {
            Id = sweep.Id;
            Name = sweep.Name;
            IncludedFiles = sweep.Data.Select(x => new FileInclude {
                Path = x.Path,
                DataType = x.DataType,
                Id = x.Id,
                LocationId = x.Location == null ? Guid.Empty : x.Location.Id
            }).ToList();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        [System.Xml.Serialization.XmlArrayItem("File")]
        public List<FileInclude> IncludedFiles { get; set; }
    }

    /// <summary>A data file of the sweep, by its path relative to the sweep's folder.</summary>
    public class FileInclude {
        public string Path { get; set; }

        public SiteDataType DataType { get; set; }

        public Guid Id { get; set; }

        public Guid LocationId { get; set; }
    }
}
