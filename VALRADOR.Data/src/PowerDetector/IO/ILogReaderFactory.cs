/*
 * Creates an ILogReader for a file name; selection is implementation-defined.
 */
namespace VALRADOR.Data.PowerDetector.IO
{
    public interface ILogReaderFactory
    {
        ILogReader GetLogReader(string filename);
    }
}
