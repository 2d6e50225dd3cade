namespace VALRADOR.Data.IO
{
    #region Delegates

    /// <summary>
    /// Handler signature for events that carry trace data stream arguments.
    /// </summary>
    public delegate void TraceBinaryDataStreamHandler(object o, TraceDataStreamEventArgs args);

    #endregion //Delegates
}
