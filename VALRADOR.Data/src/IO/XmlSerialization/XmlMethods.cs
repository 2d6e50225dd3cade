/*
 * Wraps XmlSerializer to read and write whole files, and builds a new serializer for T on each
 * call.
 */
namespace VALRADOR.Data.IO.XmlSerialization {
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>Writes and reads the XML files of sites and sweeps.</summary>
    public static class XmlMethods {
        public static void SerializeToFile<T>(string path, T value) {
            // FileMode.Create empties an existing file first, so a shorter document leaves none of
            // the old bytes behind.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }

        public static T DeserializeFromFile<T>(string path) {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
