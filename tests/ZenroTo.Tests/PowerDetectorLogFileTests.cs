/*
 * Tests reading .pwrlog files through LogReaderFactory. WriteLog writes a header row plus the
 * given sample rows to a new temporary file, and each test asks the factory for a reader by path,
 * checks IsValid, then calls ReadLog. The tests check that samples come back sorted by time with
 * their offsets converted to UTC. They also check how a wrong header, a missing file, another
 * extension and a header with no samples are each refused.
 */
using System.IO;
using System.Linq;
using NodaTime;
using VALRADOR.Data.PowerDetector;
using VALRADOR.Data.PowerDetector.IO;
using Xunit;

namespace ZenroTo.Tests {
    public class PowerDetectorLogFileTests {
        /// <summary>
        /// The header names the five columns that each sample row fills in order, and the random
        /// file name keeps every call's file apart.
        /// </summary>
        public static string WriteLog(params string[] samples) {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pwrlog");
            File.WriteAllLines(path, new[] { "Time,EstimatedPowerDBm,DetectorFreqHz,Voltage,ProbeName" }.Concat(samples));
            return path;
        }

        [Fact]
        public void PwrlogReadsIntoALogInTimeOrder() {
            // The second row is the earliest, so the reader must sort: 14:00:00.500 at +01:00 is
            // 13:00:00.500 UTC, which is the StartTime checked below.
            string path = WriteLog(
                "2024-03-05T14:00:01.000+01:00,-40.5,2437000000,0.5,HF-Probe",
                "2024-03-05T14:00:00.500+01:00,-41,0,0.25,",
                "2024-03-05T14:00:02.000+01:00,-39,2437000000,1,LF-Probe");
            ILogReader reader = new LogReaderFactory().GetLogReader(path);
            Assert.True(reader.IsValid());

            Log log = reader.ReadLog();

            Assert.Equal(new[] { -41f, -40.5f, -39f }, log.SamplesArray.Select(x => x.EstimatedPowerDBm));
            Assert.Equal(Instant.FromUtc(2024, 3, 5, 13, 0, 0) + Duration.FromMilliseconds(500), log.StartTime);
            Assert.Equal(Instant.FromUtc(2024, 3, 5, 13, 0, 2), log.EndTime);
            Assert.Equal(Offset.FromHours(1), log.StartTimeWithOffset.Offset);
            // Probe names follow the sorted order, and an empty last field reads back as an empty
            // string.
            Assert.Equal(new[] { "", "HF-Probe", "LF-Probe" }, log.SamplesArray.Select(x => x.ProbeName));
            // After sorting, index 1 is the HF-Probe row, which was written first.
            Assert.Equal(2437000000, log.SamplesArray[1].DetectorFreqHz);
        }

        [Fact]
        public void OtherFilesGetNoReaderOrAreNotValidAndALogWithNoSamplesIsRefused() {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "Time,Power\n");
            string renamed = path + ".pwrlog";
            File.Move(path, renamed);
            var factory = new LogReaderFactory();
            // A header with only two columns makes the reader invalid, as does a path that does
            // not exist; an extension other than .pwrlog gets no reader at all.
            Assert.False(factory.GetLogReader(renamed).IsValid());
            Assert.False(factory.GetLogReader(renamed + "-missing.pwrlog").IsValid());
            Assert.Null(factory.GetLogReader("log.txt"));

            // A header with no samples still passes IsValid, so the refusal comes only from
            // ReadLog, and its message names the file.
            string empty = WriteLog();
            Assert.True(factory.GetLogReader(empty).IsValid());
            Assert.Contains(empty, Assert.Throws<InvalidDataException>(() => factory.GetLogReader(empty).ReadLog()).Message);
        }
    }
}
