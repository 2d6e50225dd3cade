namespace VALRADOR.Data.IO {
    /// <summary>Reads and writes a site's files.</summary>
    public interface ISiteFileService {
        /// <summary>Writes the site file and every changed sweep.</summary>
        void Save();

        /// <summary>Creates the folder and file of a new sweep.</summary>
        Sweep CreateSweep(string sweepName);

        /// <summary>Deletes the folder of a sweep.</summary>
        void DeleteSweep(Sweep sweepToDelete);
    }

    /// <summary>Reports the progress of a file copied into a sweep.</summary>
    public delegate void SweepCopyProgressRoutine(long totalBytesTransferred, long totalFileSize);

    /// <summary>Reads and writes a sweep's files.</summary>
    public interface ISweepFileService {
        bool CopyFileToSweep(string existingFile, string sweepFilePath, SweepCopyProgressRoutine progressRoutine, ref bool cancel);

        void Save();

        void Load();

        /// <summary>Moves the sweep's folder and file to the new name; returns the new file path.</summary>
        string Rename(string name);
    }
}
