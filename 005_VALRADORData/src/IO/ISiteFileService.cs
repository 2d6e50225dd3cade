namespace VALRADOR.Data.IO {
    /// <summary>Reads and writes a site's files.</summary>
    public interface ISiteFileService {
    }

    /// <summary>Reports the progress of a file copied into a sweep.</summary>
    public delegate void SweepCopyProgressRoutine(long totalBytesTransferred, long totalFileSize);

    /// <summary>Reads and writes a sweep's files.</summary>
    public interface ISweepFileService {
        void Save();

        void Load();
    }
}
