namespace VALRADOR.Data.IO.OSCORII {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>Defines the signal list for an Osocr II device.</summary>
    public sealed class Oscor2SignalList : SignalList {
        /// <summary>Defines the Culture Info for Oscor2Signals.</summary>
        private static readonly CultureInfo OscorCultureInfo = new CultureInfo("en-US");

        /// <summary>Defines the current version number to use when reading and writing.</summary>
        private const uint CurrentVersion = Version110;

        /// <summary>Defines the label for the product name in the Signal List.</summary>
        private const string ProductName = "OSCOR Green";

        /// <summary>Defines the 32 bit value for version 1.00.</summary>
        private const uint Version100 = 0x02010000;

        /// <summary>Defines the 32 bit value for version 1.10.</summary>
        private const uint Version110 = 0x02010100;

        /// <summary>Initializes a new instance of the <see cref="Oscor2SignalList"/> class.</summary>
        /// <param name="fileName">Defines the file name to load the vsignals from.</param>
        public Oscor2SignalList(string fileName)
            : base(fileName, Load(fileName)) {
        }

        /// <summary>Loads the signal list from the defined path.</summary>
        /// <param name="fileName">Defines the file path to load from.</param>
        /// <returns>The list of devices that have been sent over to the device.</returns>
        private static IEnumerable<Signal> Load(string fileName) {
            if (string.IsNullOrEmpty(fileName)) {
                throw new ArgumentException("File name is not valid");
            }

            using (var sr = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read))) {
                string s = sr.ReadLine();
                // Only checks that the first line contains "OSCOR", so any product label with that
                // text is accepted.
                if (s == null || s.Contains("OSCOR") == false) {
                    throw new IOException("Invalid product name for signal file");
                }

                s = sr.ReadLine();
                if (s == null) {
                    throw new IOException("Invalid or missing version");
                }

                uint version;
                try {
                    // A version line with a dot is treated as version 1.00; otherwise it is parsed
                    // as hex, so the "02010100" written by Save reads back as Version110.
                    version = s.Contains(".") ?
                              Version100 : // WCA files version
                              uint.Parse(s, NumberStyles.HexNumber);
                } catch {
                    throw new IOException("Invalid or missing version");
                }

                if (version == Version100) {
                    return LoadV100(sr);
                }

                if (version == Version110) {
                    return LoadV110(sr);
                }

                throw new IOException("Unknown version number");
            }
        }

        /// <summary>Loads the signal list from the defined path.</summary>
        /// <param name="sr">The text reader to stream the file from.</param>
        /// <returns>The list of devices that have been sent over to the device.</returns>
        private static List<Signal> LoadV110(TextReader sr) {
            var signals = new List<Signal>();

            string s;
            while ((s = sr.ReadLine()) != null) {
                Oscor2Signal signal;
                try {
                    string[] Tokens = s.Split(',', '\t');

                    // Lines with any other field count, including blank lines, are skipped without
                    // error.
                    if (Tokens.Length != 9) {
                        continue; // Invalid end of file
                    }

                    for (int i = 0; i < Tokens.Length; i++) {
                        Tokens[i] = Tokens[i].Trim();
                    }

                    // Numbers use en-US, so a decimal point is expected whatever the machine's
                    // culture.
                    double Freq = double.Parse(Tokens[0], OscorCultureInfo);
                    double Amp = double.Parse(Tokens[1], OscorCultureInfo);
                    double BW = double.Parse(Tokens[2], OscorCultureInfo);
                    DateTime Time = ParseO2Timestamp(Tokens[3]);
                    Oscor2Signal.ThreatLevel Type = (Oscor2Signal.ThreatLevel)Enum.Parse(typeof(Oscor2Signal.ThreatLevel), Tokens[4], true);
                    Oscor2Signal.SignalLocale PlaceType = (Oscor2Signal.SignalLocale)Enum.Parse(typeof(Oscor2Signal.SignalLocale), Tokens[5], true);
                    // The literal "(none)" reads as a null comment; since Save writes null as an
                    // empty field, a saved file keeps an empty comment.
                    string Comments = Tokens[6] == "(none)" ? null : Tokens[6];
                    // An empty field means never seen again; otherwise it uses the same timestamp
                    // format as column 3.
                    DateTime? LastTimeSeen = Tokens[7] == string.Empty ? (DateTime?)null : ParseO2Timestamp(Tokens[7]);
                    int? NumTimesSeen = Tokens[8] == string.Empty ? (int?)null : int.Parse(Tokens[8], OscorCultureInfo);

                    signal = new Oscor2Signal() {
                        Frequency = Freq,
                        Amplitude = Amp,
                        Bandwidth = BW,
                        Threat = Type,
                        Locale = PlaceType,
                        Comments = Comments,
                        Timestamp = Time,
                        LastTimeSeen = LastTimeSeen,
                        NumTimesSeen = NumTimesSeen
                    };
                } catch {
                    // A line that fails to parse is dropped, so a partly bad file loads only its
                    // good lines.
                    continue;
                }

                signals.Add(signal);
            }

            return signals;
        }

        /// <summary>Loads the signal list from the defined path.</summary>
        /// <param name="sr">The text reader to stream the file from.</param>
        /// <returns>The list of devices that have been sent over to the device.</returns>
        private static IEnumerable<Signal> LoadV100(TextReader sr) {
            var signals = new List<Signal>();

            string s;
            while ((s = sr.ReadLine()) != null) {
                Oscor2Signal signal;
                try {
                    string[] Tokens = s.Split(',', '\t');

                    // Version 1.00 lines have seven fields, lacking last-seen time and count.
                    if (Tokens.Length != 7) {
                        continue; // Invalid end of file
                    }

                    for (int i = 0; i < Tokens.Length; i++) {
                        Tokens[i] = Tokens[i].Trim();
                    }

                    double Frequency = double.Parse(Tokens[0], OscorCultureInfo);
                    double Amplitude = double.Parse(Tokens[1], OscorCultureInfo);
                    double Bandwidth = double.Parse(Tokens[2], OscorCultureInfo);
                    DateTime Time = ParseO2Timestamp(Tokens[3]);
                    Oscor2Signal.ThreatLevel Type = (Oscor2Signal.ThreatLevel)Enum.Parse(typeof(Oscor2Signal.ThreatLevel), Tokens[4], true);
                    Oscor2Signal.SignalLocale PlaceType = (Oscor2Signal.SignalLocale)Enum.Parse(typeof(Oscor2Signal.SignalLocale), Tokens[5], true);
                    string Comments = Tokens[6] == "(none)" ? null : Tokens[6];

                    signal = new Oscor2Signal() {
                        Frequency = Frequency,
                        Amplitude = Amplitude,
                        Bandwidth = Bandwidth,
                        Threat = Type,
                        Locale = PlaceType,
                        Comments = Comments,
                        Timestamp = Time
                    };
                } catch {
                    continue;
                }

                signals.Add(signal);
            }

            return signals;
        }

        /// <summary>
        /// Parses "M/d/yyyy h:mm:ss AM|PM" by hand, as month/day/year with a 12-hour clock and
        /// local time.
        /// </summary>
        private static DateTime ParseO2Timestamp(string timestamp) {
            string[] TimeTokens = timestamp.Split(' ');
            if (TimeTokens.Length != 3) {
                throw new FormatException($"Invalid number of tokens ({TimeTokens.Length}) in timestamp string.");
            }

            string[] DateTokens = TimeTokens[0].Split('/');
            if (DateTokens.Length != 3) {
                throw new FormatException($"Invalid number of tokens ({DateTokens.Length}) in date string.");
            }

            string[] ClockTokens = TimeTokens[1].Split(':');
            if (ClockTokens.Length != 3) {
                throw new FormatException($"Invalid number of tokens ({ClockTokens.Length}) in time string.");
            }

            int month = int.Parse(DateTokens[0]);
            int day = int.Parse(DateTokens[1]);
            int year = int.Parse(DateTokens[2]);

            int hour = int.Parse(ClockTokens[0]);
            int minute = int.Parse(ClockTokens[1]);
            int second = int.Parse(ClockTokens[2]);

            // Converts the 12-hour clock: 12:05 AM becomes 0:05 and 12:05 PM becomes 12:05; 3 PM
            // becomes 15.
            if (hour == 12) {
                hour = 0;
            }

            // Any suffix other than exactly "PM" is taken as AM.
            if (TimeTokens[2] == "PM") {
                hour += 12;
            }

            // Out-of-range values throw ArgumentOutOfRangeException, which the loaders treat as a
            // bad line.
            return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local);
        }

        public override void Save() {
            // FileMode.Create truncates an existing file, and FileShare.None blocks other readers
            // while writing.
            using (var fileStream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
                this.Save(fileStream);
            } 
        }

        /// <summary>Saves the signal list to the defined stream path.</summary>
        /// <param name="stream">Defines the stream to save the signal list to.</param>
        private void Save(Stream stream) {
            // The writer is flushed but not disposed; the caller's using block closes the
            // underlying stream.
            var sw = new StreamWriter(stream);

            sw.WriteLine(ProductName);
            // Always writes the newest version, so a 1.00 file is upgraded when saved.
            sw.WriteLine(CurrentVersion.ToString("X8"));

            foreach (Signal s in Signals) {
                sw.WriteLine(FormatSignalString(s));
            }

            sw.Flush();
        }

        /// <summary>Converts the signal object to the Oscor signal string.</summary>
        /// <param name="s">Defines the signal to convert.</param>
        /// <returns>The Oscor string representation of the data.</returns>
        private static string FormatSignalString(Signal s) {
            var signal = s as Oscor2Signal;
            string formattedString;
            if (signal != null) {
                // Rounds frequency and bandwidth to whole numbers and amplitude to one decimal, so
                // precision is lost on save, e.g. 101.7 becomes 102. Numbers and dates are written
                // in en-US, as the parser reads them, and a comment's commas and tabs, which
                // separate the fields, are replaced.
                formattedString = string.Format(
                    OscorCultureInfo,
                    "{0:0},{1:0.0},{2:0},{3},{4},{5},{6},{7},{8}",
                    signal.Frequency,
                    signal.Amplitude,
                    signal.Bandwidth,
                    signal.Timestamp.ToString("M\\/d\\/yyyy h\\:mm\\:ss tt", OscorCultureInfo),
                    signal.Threat,
                    signal.Locale,
                    signal.Comments?.Replace(',', ';').Replace('\t', ' '),
                    signal.LastTimeSeen == null ? string.Empty : signal.LastTimeSeen.Value.ToString("M\\/d\\/yyyy h\\:mm\\:ss tt", OscorCultureInfo),
                    signal.NumTimesSeen == null ? string.Empty : signal.NumTimesSeen.Value.ToString("G", OscorCultureInfo));
            } else {
                // Signals of other types are written as Unknown threat and locale so the line
                // still has nine fields.
                formattedString = string.Format(
                    OscorCultureInfo,
                    "{0:0},{1:0.0},{2:0},{3},{4},{5},{6},{7},{8}",
                    s.Frequency,
                    s.Amplitude,
                    s.Bandwidth,
                    s.Timestamp.ToString("M\\/d\\/yyyy h\\:mm\\:ss tt", OscorCultureInfo),
                    Oscor2Signal.ThreatLevel.Unknown,
                    Oscor2Signal.SignalLocale.Unknown,
                    s.Comments?.Replace(',', ';').Replace('\t', ' '),
                    s.LastTimeSeen == null ? string.Empty : s.LastTimeSeen.Value.ToString("M\\/d\\/yyyy h\\:mm\\:ss tt", OscorCultureInfo),
                    s.NumTimesSeen == null ? string.Empty : s.NumTimesSeen.Value.ToString("G", OscorCultureInfo));
            }

            return formattedString;
        }
    }
}
