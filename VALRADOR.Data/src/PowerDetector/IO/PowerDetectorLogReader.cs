/*
 * Reads a power detector log line by line. IsValid only checks that the file exists and starts
 * with the header. ReadLog parses every sample, keeps the offset of the first one, and hands the
 * list to Log, which sorts it by time.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NodaTime;
using NodaTime.Text;

namespace VALRADOR.Data.PowerDetector.IO
{
    /// <summary>
    /// Reads a .pwrlog file: UTF-8 text, the header line, then one sample per line,
    /// "Time,EstimatedPowerDBm,DetectorFreqHz,Voltage,ProbeName" with the time in ISO 8601 with the
    /// device's offset and the numbers in invariant culture.
    /// </summary>
    public class PowerDetectorLogReader : ILogReader
    {
        public const string Extension = ".pwrlog";
        public const string Header = "Time,EstimatedPowerDBm,DetectorFreqHz,Voltage,ProbeName";

        private readonly string filename;

        public PowerDetectorLogReader(string filename)
        {
            this.filename = filename;
        }

        public bool IsValid()
        {
            if (!File.Exists(filename))
            {
                return false;
            }
            using (var reader = new StreamReader(filename, Encoding.UTF8))
            {
                return reader.ReadLine() == Header;
            }
        }

        public Log ReadLog()
        {
            var samples = new List<Sample>();
            Offset? offset = null;
            using (var reader = new StreamReader(filename, Encoding.UTF8))
            {
                if (reader.ReadLine() != Header)
                {
                    throw new InvalidDataException("Not a power detector log: " + filename);
                }
                string line;
                int lineNumber = 1;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    // Blank lines are skipped but still counted.
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    string[] fields = line.Split(',');
                    // A line without exactly five fields gets the same error as a bad time. A
                    // probe name that contains a comma gives six fields, so its line is rejected.
                    ParseResult<OffsetDateTime> time = fields.Length == 5 ? OffsetDateTimePattern.ExtendedIso.Parse(fields[0]) : null;
                    if (time == null || !time.Success)
                    {
                        throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Bad sample at line {0} of {1}", lineNumber, filename));
                    }
                    if (offset == null)
                    {
                        // Only the first sample's offset is kept. Later lines still convert to the
                        // right instant, but Log reports its start in this offset.
                        offset = time.Value.Offset;
                    }
                    // A number field that fails to parse throws FormatException, not
                    // InvalidDataException.
                    samples.Add(new Sample
                    {
                        UtcTimeStamp = time.Value.ToInstant(),
                        EstimatedPowerDBm = float.Parse(fields[1], CultureInfo.InvariantCulture),
                        DetectorFreqHz = double.Parse(fields[2], CultureInfo.InvariantCulture),
                        Voltage = double.Parse(fields[3], CultureInfo.InvariantCulture),
                        ProbeName = fields[4]
                    });
                }
            }
            // This check ensures that offset.Value below is never read while it is null, and it
            // rejects a file that holds only the header.
            if (samples.Count == 0)
            {
                throw new InvalidDataException("No samples in the power detector log: " + filename);
            }
            return new Log(samples, offset.Value);
        }
    }
}
