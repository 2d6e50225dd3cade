/*
 * Pairs a file extension with a path-based reader and Trace-bound writer.
 */
using VALRADOR.Data.IO.OSCORII;

namespace VALRADOR.Data.IO
{
    public interface ITraceFileExtension
    {
        string Extension { get; }
        ITraceReader GetReader(string file);
        ITraceWriter GetWriter(Trace trace);
    }
}
