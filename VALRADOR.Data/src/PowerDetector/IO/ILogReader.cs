/*
 * Contract for reading a Log and for an implementation-defined validity check.
 */
namespace VALRADOR.Data.PowerDetector.IO
{
    public interface ILogReader
    {
        Log ReadLog();
        bool IsValid();
    }
}
