namespace VALRADOR.Data.IO {
    /// <summary>Defines the copier to use to copy files.</summary>
    public class FileCopier {
        /// <summary>Initializes a new instance of the <see cref="FileCopier"/> class.</summary>
        public FileCopier() {
        }
    }

    /// <summary>Defines the utilities to utilize when working with Files.</summary>
    internal static class FileUtilities {
        /// <summary>Defines the process handler to update when intercepting the
        /// copy file native progress routine.</summary>
        /// <param name="percentComplete">The percentage of the file copied,
        /// ranging from 0 to 100.</param>
        public delegate void CopyFileProgressHandler(float percentComplete);

        /// <summary>Copies the file from the source path to the destination
        /// path while notifying the progress handler of the percentage that
        /// the file has copied.</summary>
        /// <param name="source">The source file path.</param>
        /// <param name="destination">The destination file path.</param>
        /// <param name="progressHandler">The process handler that is
        /// notified as to the files progress.</param>
        /// <param name="cancelCopy">If true the file copy will be
        /// cancelled.</param>
        public static void CopyFile(
            string source,
            string destination,
            CopyFileProgressHandler progressHandler,
            ref bool cancelCopy) {
        }
    }
}
