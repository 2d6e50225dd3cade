using System;
using System.IO;

namespace VALRADOR.Data.PowerDetector.IO
{
    /// <summary>
    /// Gives the reader for a log file by its extension; null for a file no reader knows.
    /// </summary>
    public class LogReaderFactory : ILogReaderFactory
    {
        public ILogReader GetLogReader(string filename)
        {
            return string.Equals(Path.GetExtension(filename), PowerDetectorLogReader.Extension, StringComparison.OrdinalIgnoreCase)
                ? new PowerDetectorLogReader(filename)
                : null;
        }
    }
}
