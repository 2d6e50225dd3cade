/*
 * A trace that also records how many inputs were averaged, and by which method.
 */
namespace VALRADOR.Data
{
    public class AverageTrace : Trace
    {
        public enum AverageMethod
        {
            Exact = 0, Running = 1
        }

        public int Averaged { get; set; }
        public AverageMethod Method { get; set; }
    }
}
