using System;
using System.IO;

namespace VALRADOR.Data.IO
{
    #region Delegates

    /// <summary>
    /// Handler signature for events that carry trace data stream arguments.
    /// </summary>
    public delegate void TraceBinaryDataStreamHandler(object o, TraceDataStreamEventArgs args);

    #endregion //Delegates

    /// <summary>
    /// Writes one Trace, fixed when the writer is created, to a stream.
    /// </summary>
    public interface ITraceWriter
    {
        void Write(Stream stream);
    }

    /// <summary>
    /// Arguments of a TraceBinaryDataStreamHandler.
    /// </summary>
    public class TraceDataStreamEventArgs : EventArgs
    {
    }
}
