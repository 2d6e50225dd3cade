namespace VALRADOR.Data.IO {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using VALRADOR.Data.IO.XmlSerialization;

    /// <summary>Defines the service file that is to be used for manipulating
    /// sweeps.</summary>
    internal class SweepFileService : ISweepFileService {
        /// <summary>Gets or sets the sweep for this service.</summary>
        internal Sweep Context { get; set; }

        /// <summary>Performs a windows copy of the existing sweep data file,
        /// invoking progress updates as to the progress.</summary>
        /// <param name="existingFile">the source data file to copy to the sweep.</param>
        /// <param name="sweepFilePath">The destination location of the file to be
        /// copied.</param>
        /// <param name="progressRoutine">Gets or sets the routine to invoke when
        /// providing sweep progress.</param>
        /// <param name="cancel">If true the file copying will be cancelled.</param>
        /// <returns>True always; if false is returned the file copy was cancelled.</returns>
        public bool CopyFileToSweep(
            string existingFile,
            string sweepFilePath,
            SweepCopyProgressRoutine progressRoutine,
            ref bool cancel) {
            // The destination is resolved against the directory of the sweep's FilePath, so
            // sweepFilePath is taken as relative to it.
            string siteDir = Path.GetDirectoryName(Context.FilePath);
            string pathToSaveLocation = Path.Combine(siteDir, sweepFilePath);

            // The routine is always passed: CopyFileEx hands it the address of the caller's cancel
            // flag as its data, and the copy stops once another thread sets the flag.
            NativeMethods.CopyProgressRoutine cpr =
                    (totalFileSize,
                    totalBytesTransferred,
                    streamSize,
                    streamBytesTransferred,
                    streamNumber,
                    callbackReason,
                    sourceFile,
                    destinationFile,
                     data) => {
                         // Reports bytes copied so far against the total file size; the
                         // stream-level values are not used.
                         if (progressRoutine != null) {
                             progressRoutine(totalBytesTransferred, totalFileSize);
                         }
                         return Marshal.ReadByte(data) != 0 ? NativeMethods.CopyProgressResult.ProgressCancel : NativeMethods.CopyProgressResult.ProgressContinue;
                     };

            bool copied;
            unsafe {
                // The flag is pinned so that its address stays valid while the copy runs.
                fixed (bool* cancelFlag = &cancel) {
                    copied = NativeMethods.CopyFileEx(
                        existingFile, 
                        pathToSaveLocation, 
                        cpr, 
                        (IntPtr)cancelFlag, 
                        IntPtr.Zero, 
                        NativeMethods.CopyFileFlags.AllowDecryptedDestination);
                }
            }
            if (copied == false) {
                int lastWin32Error = Marshal.GetLastWin32Error();
                // A cancelled copy returns false instead of throwing; any other failure becomes a
                // Win32Exception.
                if (lastWin32Error == 1235) { // ERROR_REQUEST_ABORTED
                    return false;
                }

                throw new Win32Exception(lastWin32Error);
            }

            return true;
        }

        /// <summary>Saves the sweep file.</summary>
        public void Save() {
            try {
                // Any serializer or file failure is wrapped in an IOException that keeps the inner
                // exception.
                SweepFile sweepFile = new SweepFile(Context);
                XmlMethods.SerializeToFile(Context.AbsoluteFilePath, sweepFile);
            } catch (Exception e) {
                throw new IOException("Unable to save sweep file", e);
            }
        }

        /// <summary>Loads the sweep for the defined record.</summary>
        public void Load() {
            SweepFile sweepFile = XmlMethods.DeserializeFromFile<SweepFile>(
                Context.AbsoluteFilePath);

            // Stops a sweep file from being loaded into a sweep whose id differs.
            if (sweepFile.Id != Context.Id) {
                throw new ArgumentException(
                    "Sweep id does not match id from file");
            }

            Context.Name = sweepFile.Name;

            // Appends to Data without clearing it, so loading twice would duplicate entries.
            Context.Data.AddRange(
                sweepFile.IncludedFiles.Select(fileInclude =>
                    new DataFile(
                        fileInclude.Path,
                        Path.GetDirectoryName(Context.AbsoluteFilePath),
                        fileInclude.DataType,
                        fileInclude.Id) {
                        Location = Context.Site.RootLocation.Locations.FirstOrDefaultFromMany(
                            x => x.Locations,
                            x => x.Id == fileInclude.LocationId)
                    }));
        }

        /// <summary>Performs a rename of the sweep file.</summary>
        /// <param name="name">Defines the new name of the file.</param>
        /// <returns>The rename location of the file.</returns>
        public string Rename(string name) {
            string extension = Path.GetExtension(Context.FilePath);
            string folderToRename = Path.GetDirectoryName(Context.AbsoluteFilePath);
            string siteRoot = Path.GetDirectoryName(Context.Site.FilePath);
            // The new folder is a sibling in the site directory, and the sweep file inside it
            // takes the new name with the old extension.
            string folderToMoveTo = Path.Combine(siteRoot, name);
            string fileToMoveTo = Path.Combine(folderToMoveTo, name + extension);

            if (Directory.Exists(folderToRename) == false) {
                throw new IOException("Rename Sweep: folder to rename is missing");
            }

            if (File.Exists(Context.AbsoluteFilePath) == false) {
                throw new IOException("Rename Sweep: file to rename is missing");
            }

            try {
                // The folder must move first, because the file's old path is then found under the
                // new folder.
                Directory.Move(folderToRename, folderToMoveTo);

                // Rename the sweep file inside the sweep folder.
                File.Move(
                    Path.Combine(folderToMoveTo, Path.GetFileName(Context.FilePath)),
                    fileToMoveTo);

                return fileToMoveTo;
            } catch (Exception ex) {
                // A failed file move after the folder move is not undone, so the folder can end up
                // renamed while the file keeps its old name.
                throw new IOException("Unable to Rename sweep file and folder", ex);
            }
        }
    }
}
