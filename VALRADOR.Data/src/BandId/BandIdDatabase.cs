/*
 * Looks up a frequency range in per-region band tables. It builds a BandId whose start and stop
 * come from the ITU entry that overlaps the range most, then adds wireless, points-of-interest and
 * FCC part descriptions when those tables also overlap. The region chooses which tables are
 * searched: only Region2 has points-of-interest and FCC tables, so other regions leave those
 * descriptions null. Each table is scanned by one helper that reports the index of the largest
 * overlap. Descriptions are then read from the shared description table by that entry's lookup id.
 */
using System;
using System.Runtime.CompilerServices;
using VALRADOR.Data.BandId;

namespace VALRADOR.Data.BandId
{
    public class BandIdDatabase : IBandIdDatabase
    {
        public BandId Find(double startFreqHz, double stopFreqHz, ItuRegion desiredRegion)
        {
            BandId output = null;

            BandInfoToLookupIdList ituToSearch = null;
            BandInfoToLookupIdList wirelessToSearch = null;
            BandInfoToLookupIdList pointsOfInterestToSearch = null;
            BandInfoToLookupIdList fccPartNumToSearch = null;

            switch (desiredRegion)
            {
                // RegionMinimumValue is given the region-1 ITU and wireless tables only.
                case ItuRegion.RegionMinimumValue:
                    {
                        ituToSearch = BandIdRawData.ItuRegion1;
                        wirelessToSearch = BandIdRawData.WirelessRegion1;
                    }
                    break;
                case ItuRegion.Region2:
                    {
                        ituToSearch = BandIdRawData.ItuRegion2;
                        wirelessToSearch = BandIdRawData.WirelessRegion2;
                        pointsOfInterestToSearch = BandIdRawData.PointsOfInterestRegion2;
                        fccPartNumToSearch = BandIdRawData.FccPartNumberRegion2;
                    }
                    break;
                case ItuRegion.Region3:
                    {
                        ituToSearch = BandIdRawData.ItuRegion3;
                        wirelessToSearch = BandIdRawData.WirelessRegion3;
                    }
                    break;
                default:
                    // Any region value not handled above throws, so callers must pass one of the
                    // three listed values.
                    throw new Exception("Unknown enum in BandIdDatabase Find method!");
            }


            // The helper writes this index only when it returns true, so the -1 is never used as a
            // table index.
            int ituBestMatchIndex = -1;
            if (FindGreatestOverlappingMatch(startFreqHz, stopFreqHz, ituToSearch, ref ituBestMatchIndex))
            {
                // Fill in the start-stop values from the file data. Even though the user specified some band in the ITU region, the raw data
                // in the ITU file may have a tad bit different start-stop - which we will prefer and use.
                BandInfoToLookupId ituMatchInfo = ituToSearch[ituBestMatchIndex];
                output = new BandId(ituMatchInfo.StartHz, ituToSearch[ituBestMatchIndex].StopHz)
                {
                    ItuDescription = BandIdRawData.BandDescriptions[ituToSearch[ituBestMatchIndex].LookupIdToTextDescription]
                };

                // For the wireless data we only provide a wireless description if the have a wireless match.
                // We don't worry about setting the start-stop since we've already captured the ITU start-stop.
                if (wirelessToSearch != null)
                {
                    int wirelessBestMatchIndex = -1;
                    if (FindGreatestOverlappingMatch(startFreqHz, stopFreqHz, wirelessToSearch, ref wirelessBestMatchIndex))
                    {
                        output.WirelessDescription = BandIdRawData.BandDescriptions[wirelessToSearch[wirelessBestMatchIndex].LookupIdToTextDescription];
                    }
                }

                if (pointsOfInterestToSearch != null)
                {
                    int pointsOfInterestMatchIndex = -1;
                    if (FindGreatestOverlappingMatch(startFreqHz, stopFreqHz, pointsOfInterestToSearch, ref pointsOfInterestMatchIndex))
                    {
                        output.PointsOfInterestDescription = BandIdRawData.BandDescriptions[pointsOfInterestToSearch[pointsOfInterestMatchIndex].LookupIdToTextDescription];
                    }
                }

                // Currently none of the FCC part numbers are in any other region except 2
                if(fccPartNumToSearch != null)
                {
                    int fccMatchIndex = -1;
                    if(FindGreatestOverlappingMatch(startFreqHz, stopFreqHz, fccPartNumToSearch, ref fccMatchIndex))
                    {
                        output.FccPartNumDescription = BandIdRawData.BandDescriptions[fccPartNumToSearch[fccMatchIndex].LookupIdToTextDescription];
                    }
                }
            }
            else
            {
                // Without an ITU overlap the result is null, even if the other tables would have
                // matched.
                return null;
            }

            return output;
        }

        // Provide a region we don't know the exact start-stop for.
        public BandId Find(double centerFreqHz, ItuRegion region)
        {
            // A fixed window of ±100000 Hz around the center. For example, a center of 915000000
            // searches 914900000–915100000, a span 200000 Hz wide.
            return Find(centerFreqHz - 100000, centerFreqHz + 100000, region);
        }

        // Returns the greatest overlapping match 
        private bool FindGreatestOverlappingMatch(double startFreqHz, double stopFreqHz, BandInfoToLookupIdList regionDbToSearch, ref int outItuBestMatchIndex)
        {
            BandId inputData = new BandId(startFreqHz, stopFreqHz);
            bool foundMatch = false;
            double overlapBw = 0;
            // A single instance is reused, and its start and stop are overwritten for each table
            // entry.
            BandId compare = new BandId(0, 0);

            for (int i = 0; i < regionDbToSearch.Count; i++)
            {
                compare.StartFreq = regionDbToSearch[i].StartHz;
                compare.StopFreq = regionDbToSearch[i].StopHz;

                if (inputData.IsOverlap(compare))
                {
                    double newOverlapBw = compare.OverlapBw(inputData);
                    // The first overlap is always taken, even one with zero width from touching
                    // ranges. After that, only a strictly larger width replaces it, so on ties the
                    // earlier entry wins. For example, two entries each overlapping by 50 Hz keep
                    // the first index.
                    if (!foundMatch || newOverlapBw > overlapBw)
                    {
                        overlapBw = newOverlapBw;
                        outItuBestMatchIndex = i;
                    }
                    foundMatch = true;
                }
            }

            // True means the ref index now points at the entry with the widest overlap.
            return foundMatch;
        }
    }
}
