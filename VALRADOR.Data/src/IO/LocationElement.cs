namespace VALRADOR.Data.IO {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>Defines the XmlLocation element to use when serializing
    /// locations to an xml file.</summary>
    public class LocationElement {
        /// <summary>Initializes a new instance of the <see cref="LocationElement"/> class.</summary>
        public LocationElement() {
        }

        /// <summary>Initializes a new instance of the <see cref="LocationElement"/> class.</summary>
        /// <param name="location">Defines the location to serialize.</param>
        public LocationElement(Location location) {
            Id = location.Id;
            ReadOnly = location.ReadOnly;
            Name = location.Name;
            // Copies the child tree recursively, so the whole nested hierarchy is written as
            // Location elements.
            Locations = new List<LocationElement>(location.Locations.Select(x => new LocationElement(x)));
        }

        /// <summary>Gets or sets the unique identifier of the serialized
        /// location.</summary>
        [XmlAttribute]
        public Guid Id { get; set; }

        /// <summary>Gets or sets a value indicating whether the location
        /// is read only or not.</summary>
        [XmlAttribute]
        public bool ReadOnly { get; set; }

        /// <summary>Gets or sets the name of the serialized location.</summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>Gets or sets the location array of items serialized within
        /// this location.</summary>
        [XmlElement("Location")]
        public List<LocationElement> Locations { get; set; }

        /// <summary>Gets the deserialized location from the XmlLocation.</summary>
        /// <returns>The location that matches this XmlLocation type.</returns>
        public Location GetLocation() {
            var location = new Location(Name, Id, ReadOnly);
            // Assumes Locations is not null; an element read with no Location children may leave
            // the list null, in which case this throws.
            location.Locations.AddRange(Locations.Select(x => x.GetLocation()));
            return location;
        }

        /// <summary>Determines if the Locations should be serialized.</summary>
        /// <returns>True if the locations collection should be serialized false
        /// if it should not.</returns>
        public bool ShouldSerializeLocations() {
            // XmlSerializer calls this by naming convention, so an empty list writes no elements.
            return Locations != null && Locations.Count > 0;
        }

        /// <summary>Determines if the ReadOnly value should be serialized.</summary>
        /// <returns>True if the ReadOnly value is true false if it
        /// is not.</returns>
        public bool ShouldSerializeReadOnly() {
            // Writes the attribute only when true, so a missing attribute reads back as false.
            return ReadOnly;
        }
    }
}
