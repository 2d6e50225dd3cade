/*
 * Holds a band's start and stop frequencies plus optional text descriptions, and answers overlap
 * questions between bands. Ranges that touch at a single endpoint count as overlapping but give
 * zero overlap width.
 */
using System;

namespace VALRADOR.Data.BandId
{
    public class BandId
    {
        public BandId(double start, double stop)
        {
            StartFreq = start;
            StopFreq = stop;
        }

        public double StartFreq { get; set; }
        public double StopFreq { get; set; }
        public string ItuDescription { get; set; }
        public string WirelessDescription { get; set; }
        public string PointsOfInterestDescription { get; set; }
        public string FccPartNumDescription { get; set; }

        public double Bandwidth { get { return StopFreq - StartFreq; } }
        public double Center { get { return StartFreq + (Bandwidth / 2); } }

        // Return true if any of the given range overlaps this band's start-stop.
        public bool IsWithinFreqRange(double start, double stop)
        {
            // The ranges overlap when the larger start is not past the smaller stop. For example,
            // 100–200 and 200–300 give max 200 ≤ min 200, so the result is true.
            return Math.Max(start, StartFreq) <= Math.Min(stop, StopFreq);
        }

        public bool IsOverlap(BandId data)
        {
            return IsWithinFreqRange(data.StartFreq, data.StopFreq);
        }

        public double OverlapBw(BandId data)
        {
            if (!IsOverlap(data))
            {
                return 0;
            }

            // Width of the shared span. For 100–250 and 200–300 it is 250 − 200 = 50; touching
            // ranges give 0.
            return Math.Min(StopFreq, data.StopFreq) - Math.Max(StartFreq, data.StartFreq);
        }
    }
}
