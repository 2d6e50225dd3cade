namespace VALRADOR.Data.IO {
    using System.IO;

    /// <summary>Checks and joins file system paths.</summary>
    public static class PathUtilities {
        public static bool HasInvalidFilenameChars(string name) {
            return name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
        }

        public static bool HasInvalidPathChars(string path) {
            return path.IndexOfAny(Path.GetInvalidPathChars()) >= 0;
        }

        /// <summary>Joins the parts; a rooted part starts the path afresh.</summary>
        public static string CombinePath(params string[] paths) {
            return Path.Combine(paths);
        }
    }
}
