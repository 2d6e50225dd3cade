/*
 * Round-trips spectrum data through its file formats: an AverageTrace through the XML writer and
 * reader, binary OSCOR II average files built byte by byte, OSCOR II signal lists in two text
 * versions, band lookup by frequency and ITU region, and a site saved to a folder and reopened.
 * Each test builds input, runs the real reader or writer and checks the values that come back.
 * Bytes copies a segment's samples out of its unmanaged Data pointer so they can be compared with
 * arrays.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VALRADOR.Data;
using VALRADOR.Data.BandId;
using VALRADOR.Data.IO;
using VALRADOR.Data.IO.OSCORII;
using Xunit;

namespace ZenroTo.Tests {
    public class DataTests {
        [Fact]
        public void TraceWrittenAsXmlReadsBack() {
            // Both times are UTC so they can be compared after the read-back value is turned to
            // UTC.
            var trace = new AverageTrace { BeginTime = new DateTime(2024, 3, 5, 14, 0, 0, DateTimeKind.Utc), EndTime = new DateTime(2024, 3, 5, 14, 1, 0, DateTimeKind.Utc) };
            trace.DeviceProperties.Add(new DeviceProperty("Serial", "A123"));
            trace.Location = new Location("Office", Guid.NewGuid(), false);
            var segment = new TraceSegment();
            segment.FrequencySpan.Offset = 1e6;
            segment.FrequencySpan.Resolution = 1000;
            segment.AmplitudeSpan.Offset = -120;
            segment.AmplitudeSpan.Resolution = 0.5;
            // The overflow range 1 to 2 must come back unchanged.
            segment.Overflows.Add(new TraceOverflow { Start = 1, Stop = 2 });
            segment.SetData(new byte[] { 1, 2, 250 });
            trace.TraceSegments.Add(segment);
            var second = new TraceSegment();
            second.FrequencySpan.Offset = 2e6;
            second.AmplitudeSpan.Offset = -100;
            second.SetData(new byte[] { 7, 8 });
            trace.TraceSegments.Add(second);
            // The writer fills the stream, and it is rewound before the reader starts on it.
            var stream = new MemoryStream();
            new AverageTraceWriter(trace).Write(stream);
            stream.Position = 0;

            Trace read = new AverageTraceReader(XmlReader.Create(stream)).ReadTrace();

            Assert.IsType<AverageTrace>(read);
            Assert.Equal("A123", read.DeviceProperties["Serial"].Value);
            // ToUniversalTime makes the comparison hold whatever DateTimeKind the reader returns.
            Assert.Equal(trace.BeginTime, read.BeginTime.ToUniversalTime());
            Assert.Equal(trace.Location.Id, read.Location.Id);
            Assert.Equal(2, read.TraceSegments.Count);
            TraceSegment back = read.TraceSegments[0];
            // The trace's MinFrequency is the first segment's frequency offset, 1e6.
            Assert.Equal(1e6, read.MinFrequency);
            // Three samples at 1000 Hz steps from 1e6 put the last sample at 1e6 + 2 * 1000 =
            // 1.002e6.
            Assert.Equal(1.002e6, back.MaxFrequency);
            Assert.Equal(-120, back.AmplitudeSpan.Offset);
            Assert.Equal(2, back.Overflows.Single().Stop);
            Assert.Equal(new byte[] { 1, 2, 250 }, Bytes(back));
            Assert.Equal(2e6, read.TraceSegments[1].FrequencySpan.Offset);
            Assert.Equal(-100, read.TraceSegments[1].AmplitudeSpan.Offset);
            Assert.Equal(new byte[] { 7, 8 }, Bytes(read.TraceSegments[1]));
        }

        [Fact]
        public void Oscor2AverageTraceReadsHeaderAndSamples() {
            string path = Path.GetTempFileName();
            // A 200-byte header followed by four sample bytes; the header is zero except the
            // fields set below.
            var file = new byte[200 + 4];
            // The asserts below tie offset 8 to ResolutionBandwidth, 32 and 36 to the start and
            // stop frequency, and 40 to Averaged.
            BitConverter.GetBytes((ushort)3000).CopyTo(file, 8);
            file[12] = 3;
            BitConverter.GetBytes(7UL).CopyTo(file, 16);
            BitConverter.GetBytes(100000000u).CopyTo(file, 32);
            BitConverter.GetBytes(100009000u).CopyTo(file, 36);
            BitConverter.GetBytes(16u).CopyTo(file, 40);
            BitConverter.GetBytes(4u).CopyTo(file, 44);
            BitConverter.GetBytes(200u).CopyTo(file, 48);
            new byte[] { 10, 20, 30, 40 }.CopyTo(file, 200);
            File.WriteAllBytes(path, file);

            // AvgExtension picks the reader for the path, and the result is expected to be an
            // AverageTrace.
            var trace = (AverageTrace)new AvgExtension().GetReader(path).ReadTrace();

            Assert.Equal(16, trace.Averaged);
            Assert.Equal(1e8, trace.MinFrequency);
            // Compared to three decimal places, as the stop frequency may not come back as an
            // exact double.
            Assert.Equal(100009000, trace.MaxFrequency, 3);
            Assert.Equal(3000, trace.ResolutionBandwidth);
            Assert.Equal(new byte[] { 10, 20, 30, 40 }, Bytes(trace.TraceSegments[0]));

            // With byte 12 set to 1 instead of 3, the reader rejects the file with an IOException.
            file[12] = 1;
            File.WriteAllBytes(path, file);
            Assert.Throws<IOException>(() => new Oscor2AverageTraceReader(path).ReadTrace());
        }

        [Fact]
        public void Oscor2SignalListLoadsBothVersionsSavesAndTracksChanges() {
            string v110 = Path.GetTempFileName();
            // A comma-separated file: two header lines, one full signal and one line that is not a
            // signal, which the load skips.
            File.WriteAllLines(v110, new[] {
                "OSCOR Green", "02010100",
                "100000000,-50.5,25000,3/5/2024 2:03:04 PM,Threat,Inside,bug,3/6/2024 12:00:00 AM,4",
                "not,a,signal"
            });
            string v100 = Path.GetTempFileName();
            // An older tab-separated file with no last-seen time or count, and "(none)" as its
            // comment.
            File.WriteAllLines(v100, new[] { "OSCOR Blue", "1.00", "2000000\t-60.0\t100\t12/31/2023 11:59:59 AM\tknown\toutside\t(none)" });

            var list = new Oscor2SignalList(v110);
            var signal = (Oscor2Signal)list.Signals.Single();
            // The 12-hour time 2:03:04 PM is read as 14:03:04.
            Assert.Equal(new DateTime(2024, 3, 5, 14, 3, 4), signal.Timestamp);
            Assert.Equal(Oscor2Signal.ThreatLevel.Threat, signal.Threat);
            Assert.Equal(4, signal.NumTimesSeen);
            // Loading alone leaves the list clean.
            Assert.False(list.IsDirty);

            var old = (Oscor2Signal)new Oscor2SignalList(v100).Signals.Single();
            Assert.Equal(Oscor2Signal.SignalLocale.Outside, old.Locale);
            // The "(none)" comment is read as no comment, and a missing count as null.
            Assert.Null(old.Comments);
            Assert.Null(old.NumTimesSeen);

            signal.Amplitude = -40.5;
            signal.Comments = "bug, in the wall";
            // Changing a signal in the list marks the list dirty.
            Assert.True(list.IsDirty);
            // The older signal is added to the newer list, so it is saved in that file's format
            // too.
            list.Signals.Add(old);
            // A machine whose culture writes a decimal comma and no AM/PM saves the same file.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try {
                list.Save();
            } finally {
                // Restored in finally so a failed save does not leave later code running under
                // de-DE.
                CultureInfo.CurrentCulture = culture;
            }
            var reloaded = new Oscor2SignalList(v110).Signals.Cast<Oscor2Signal>().ToList();
            // Both amplitudes read back as written, although the save ran under a decimal-comma
            // culture.
            Assert.Equal(new[] { -40.5, -60.0 }, reloaded.Select(x => x.Amplitude));
            Assert.Equal(new DateTime(2024, 3, 5, 14, 3, 4), reloaded[0].Timestamp);
            Assert.Equal(new DateTime(2024, 3, 6), reloaded[0].LastTimeSeen);
            // The comma inside the comment comes back as a semicolon after saving.
            Assert.Equal("bug; in the wall", reloaded[0].Comments);
        }

        [Fact]
        public void BandLookupFindsTheBandInEachRegion() {
            // For each region, a band is found that contains 100 MHz and has an ITU description; a
            // range lookup around 100 MHz returns the same band, and 1e15 Hz finds nothing.
            var database = new BandIdDatabase();
            foreach (ItuRegion region in new[] { ItuRegion.Region1, ItuRegion.Region2, ItuRegion.Region3 }) {
                BandId band = database.Find(100e6, region);
                Assert.True(band.StartFreq <= 100e6 && band.StopFreq >= 100e6);
                Assert.False(string.IsNullOrEmpty(band.ItuDescription));
                Assert.Equal(band.StartFreq, database.Find(99.99e6, 100.01e6, region).StartFreq);
                Assert.Null(database.Find(1e15, region));
            }
            // An FCC part description is expected for Region 2 only, not Region 1.
            Assert.NotNull(database.Find(100e6, ItuRegion.Region2).FccPartNumDescription);
            Assert.Null(database.Find(100e6, ItuRegion.Region1).FccPartNumDescription);
        }

        [Fact]
        public void SiteSavesAndOpensWithItsSweepsAndLocations() {
            // A fresh folder under the temp path so runs do not see each other's sites.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Site site = SiteFileService.CreateSite("Office", folder);
            var room = new Location("Room 1", Guid.NewGuid(), false);
            room.Locations.Add(new Location("Desk", Guid.NewGuid(), true));
            site.RootLocation.Locations.Add(room);
            Sweep first = site.CreateSweep("Monday");
            // The data file points at the nested Desk location, which must be resolved again after
            // reopening.
            first.Data.Add(new DataFile("scan.tracex", "", SiteDataType.Trace, Guid.NewGuid()) { Location = room.Locations[0] });
            Sweep second = site.CreateSweep("Tuesday");
            site.AddRemoteDevice(new RemoteDevice { IPAddress = IPAddress.Loopback, RrcpPortNumber = 5000, UniqueId = "A1" });
            site.Save();
            // Saving clears IsDirty.
            Assert.False(site.IsDirty);

            Site opened = SiteFileService.OpenSite(site.FilePath);
            Assert.Equal(new[] { "Monday", "Tuesday" }, opened.Sweeps.Select(x => x.Name));
            Assert.Equal("Desk", opened.RootLocation.Locations.Single().Locations.Single().Name);
            DataFile data = opened.Sweeps.First().Data.Single();
            Assert.Equal(SiteDataType.Trace, data.DataType);
            Assert.Equal("Desk", data.Location.Name);
            // Opening a saved site also leaves it clean.
            Assert.False(opened.IsDirty);

            Sweep monday = opened.Sweeps.First();
            monday.Rename("Wednesday");
            opened.DeleteSweep(opened.Sweeps.Last());
            opened.Save();
            // Saving after the delete removes the Tuesday folder, and the rename writes
            // Wednesday.sweep in a Wednesday folder under folder/Office.
            Assert.False(Directory.Exists(Path.Combine(folder, "Office", "Tuesday")));
            Assert.True(File.Exists(Path.Combine(folder, "Office", "Wednesday", "Wednesday.sweep")));
            Site again = SiteFileService.OpenSite(site.FilePath);
            Assert.Equal("Wednesday", again.Sweeps.Single().Name);
            Assert.Single(again.Sweeps.Single().Data);
            // A sweep name already in the site is rejected.
            Assert.Throws<ArgumentException>(() => again.CreateSweep("Wednesday"));
            Assert.Equal(IPAddress.Loopback, again.RemoteDevices.Single().IPAddress);

            // The site's remote device also saves on its own, as XML and as JSON.
            var xml = new StringWriter();
            new XmlSerializer(typeof(RemoteDevice)).Serialize(xml, again.RemoteDevices.Single());
            var fromXml = (RemoteDevice)new XmlSerializer(typeof(RemoteDevice)).Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(IPAddress.Loopback, fromXml.IPAddress);
            Assert.Equal(IPAddress.Loopback, JsonConvert.DeserializeObject<RemoteDevice>(JsonConvert.SerializeObject(fromXml)).IPAddress);
        }

        /// <summary>
        /// Copies segment.Length bytes from the unmanaged Data pointer into a new managed array.
        /// </summary>
        private static byte[] Bytes(TraceSegment segment) {
            var bytes = new byte[segment.Length];
            Marshal.Copy(segment.Data, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
