/*
 * Defines reading one Trace from a source chosen by the implementation.
 */
namespace VALRADOR.Data.IO
{
    public interface ITraceReader
    {
        Trace ReadTrace();
    }
}
