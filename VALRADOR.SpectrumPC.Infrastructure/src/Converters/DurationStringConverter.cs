/*
 * Turns a duration in seconds into text in hours, minutes, seconds or milliseconds. It picks the
 * largest unit that the value strictly exceeds.
 */
using System;

namespace MitaLor.SpectrumPC.Infrastructure.Converters
{
    public class DurationStringConverter
    {
        public static string Convert(double durationSecs)
        {
            // The comparisons are strict, so exactly 3600 gives "60.00 mins" and 0.5 gives
            // "500.000 ms".
            if(durationSecs > (60*60))
            {
                return string.Format("{0:0.00} hrs", durationSecs/(60*60));
            }

            if(durationSecs > (60))
            {
                return string.Format("{0:0.00} mins", durationSecs/(60));
            }

            if(durationSecs > 1)
            {
                return string.Format("{0:0.00} s", durationSecs);
            }

            return string.Format("{0:0.000} ms", durationSecs*1000);

        }
    }
}
