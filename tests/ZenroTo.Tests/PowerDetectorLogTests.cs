/*
 * Tests the power detector log view models and analyses against a synthetic log and small
 * hand-made sample lists. ReadTestLog builds 200 samples through the real file reader.
 * CreateLogContainer wires a container with fresh analyses and a dialog service that answers
 * without a window. WaitFor polls because the analyses publish their results later, from the
 * background. Further tests check the FFT, the axis converters, probe change detection, that an
 * older overlapped analysis cannot replace newer results, plot peak searches at the edges of their
 * data, and the band dialog with its region setting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.Events;
using MitaLor.SpectrumPC.Menu.MainMenu;
using MitaLor.ZenroTo.PowerDetectorLog;
using MitaLor.ZenroTo.PowerDetectorLog.Analysis;
using MitaLor.ZenroTo.PowerDetectorLog.Graph;
using MitaLor.ZenroTo.PowerDetectorLog.Settings;
using MitaLor.ZenroTo.PowerDetectorLog.ViewModels;
using NodaTime;
using VALRADOR.Data.BandId;
using VALRADOR.Data.PowerDetector;
using VALRADOR.Data.PowerDetector.IO;
using Xunit;

namespace ZenroTo.Tests {
    /// <summary>
    /// Runs in the SharedState collection, so no other test in that collection runs at the same
    /// time.
    /// </summary>
    [Collection("SharedState")]
    public class PowerDetectorLogTests {
        private static readonly Instant Start = Instant.FromUtc(2024, 3, 5, 13, 0, 0);

        /// <summary>200 samples 0.1 s apart at -60 dBm with peaks at 20, 25, 100 and 130; probe HF, a one-sample LF glitch at 50, LF from 120.</summary>
        private static Log ReadTestLog() {
            // Keys are sample indexes and values are their power in dBm; every other sample reads
            // -60.
            var peaks = new Dictionary<int, float> { { 20, -20 }, { 25, -25 }, { 100, -30 }, { 130, -28 } };
            // Each row's timestamp is 100 ms after the one before and is written at +01:00, so
            // index 10 is 13:00:01.000 UTC.
            var lines = Enumerable.Range(0, 200).Select(i => string.Format(CultureInfo.InvariantCulture, "{0},{1},2437000000,0.01,{2}",
                (Start + Duration.FromMilliseconds(100 * i)).WithOffset(Offset.FromHours(1)).ToString("yyyy-MM-dd'T'HH:mm:ss.fffo<m>", CultureInfo.InvariantCulture),
                peaks.ContainsKey(i) ? peaks[i] : -60f, i == 50 || i >= 120 ? "LF" : "HF"));
            return new LogReaderFactory().GetLogReader(PowerDetectorLogFileTests.WriteLog(lines.ToArray())).ReadLog();
        }

        /// <summary>
        /// Polls every 20 ms for up to 200 tries, about four seconds, then asserts, so a condition
        /// that stays false fails the test instead of hanging it.
        /// </summary>
        private static void WaitFor(Func<bool> condition) {
            for (int i = 0; i < 200 && !condition(); i++) {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        private static LogContainerViewModel CreateLogContainer() {
            return new LogContainerViewModel(new LogGraphViewModel(), new LogPeakDetection(), new ColorTheme(), new FftAnalysis(), new FftAnalysis(),
                new EventAggregator(), new ProbeChangePointsAnalysis(), new PeakIntervalAnalysis(), new FileMenu(), new AnsweringDialogService());
        }

        [Fact]
        public void LoadedLogGetsPeakAndProbeChangeLabelsThatFollowSpacingAndToggle() {
            LogContainerViewModel container = CreateLogContainer();
            LogGraphViewModel graph = container.LogGraphViewModel;
            graph.Log = ReadTestLog();
            Assert.Equal(200, graph.GraphSpan.Width);
            Assert.False(graph.CanFitAll());

            WaitFor(() => graph.PeakFreqLabels != null && graph.ProbeChangeLabels != null);
            // The peak at 25 sits five samples after the higher peak at 20 and is dropped under
            // the default spacing. The one-sample LF glitch at 50 gives no probe change label,
            // while the lasting switch at 120 does.
            Assert.Equal(new[] { 20, 100, 130 }, graph.PeakFreqLabels);
            Assert.Equal(new[] { 120 }, graph.ProbeChangeLabels);

            // A wider spacing also drops 100 (-30 dBm), which is lower than 130 (-28 dBm) only
            // thirty samples away, leaving 20 and 130.
            container.SpacingSelectionIndex = 3;
            WaitFor(() => graph.PeakFreqLabels != null && graph.PeakFreqLabels.Count == 2);
            Assert.Equal(new[] { 20, 130 }, graph.PeakFreqLabels);

            // Turning the labels off clears them at once, with no wait for a background run.
            container.TogglePeakLabelsOnOffCommand.Execute();
            Assert.Null(graph.PeakFreqLabels);
            Assert.True(container.ShowAllFftResultsCommand.CanExecute());
            Assert.False(container.ShowVisiblePortionFftResultsCommand.CanExecute());
        }

        [Fact]
        public void IntervalAnalysisAtTheCursorLevelCountsPulses() {
            LogContainerViewModel container = CreateLogContainer();
            LogGraphViewModel graph = container.LogGraphViewModel;
            graph.Log = ReadTestLog();
            // At -26 dBm only the peaks at 20 (-20) and 25 (-25) rise above the cursor. They form
            // two one-sample pulses 5 samples apart, so the one interval gives a mean of 0.5 s, a
            // deviation of 0 and a pulse length of 0.1 s.
            graph.HorizontalCursorValue = -26;
            // Turning the analysis on is expected to activate the horizontal cursor.
            container.IsPeakIntervalAnalysisActive = true;
            Assert.True(graph.HorizontalCursorIsActive);

            WaitFor(() => container.PeakIntervalAnalysisResults != null);
            PeakIntervalResults results = container.PeakIntervalAnalysisResults;
            Assert.Equal(2, results.PulseStartIndexes.Count);
            Assert.Equal(0.5, results.MeanIntervalInSecs, 6);
            Assert.Equal(0, results.StdDeviationIntervalInSecs, 6);
            Assert.Equal(0.1, results.MeanPulseDurationInSecs, 6);

            // At -40 dBm all four peaks count: starts at 20, 25, 100 and 130 give intervals of
            // 0.5, 7.5 and 3 s, whose mean is 11/3 s.
            graph.HorizontalCursorValue = -40;
            WaitFor(() => container.PeakIntervalAnalysisResults != null && container.PeakIntervalAnalysisResults.PulseStartIndexes.Count == 4);
            Assert.Equal(11.0 / 3, container.PeakIntervalAnalysisResults.MeanIntervalInSecs, 6);
        }

        [Fact]
        public void FftOfASineFindsItsFrequency() {
            // 1000 samples 10 ms apart make 100 samples per second, and the sine completes 7
            // cycles every 100 samples, so its frequency is 7 Hz.
            var samples = Enumerable.Range(0, 1000).Select(i => new Sample {
                UtcTimeStamp = Start + Duration.FromMilliseconds(10 * i),
                Voltage = Math.Sin(2 * Math.PI * 7 * i / 100.0)
            }).ToList();
            var analysis = new FftAnalysis();
            // AnalyzeData returns a wait handle that the test waits on for up to ten seconds
            // before reading Results.
            Assert.True(analysis.AnalyzeData(samples).WaitOne(10000));
            FftResults results = analysis.Results;
            Assert.Equal(FftResultsError.OkNoError, results.Error);
            int peak = Array.IndexOf(results.FftBins, results.FftBins.Max());
            Assert.Equal(7, results.FrequencyScale[peak], 0);

            var fftGraph = new FftDataGraphViewModel { FftResults = results };
            // CursorIndex equal to Length reads the last bin, while one more reads as NaN.
            fftGraph.CursorIndex = results.Length;
            Assert.Equal(results.FftBins[results.Length - 1], fftGraph.CursorRelativePower);
            fftGraph.CursorIndex = results.Length + 1;
            Assert.True(double.IsNaN(fftGraph.CursorRelativePower));
        }

        [Fact]
        public void AxisConvertersMapBothWays() {
            // One axis unit is 100 ms from the start, so 1500 ms maps to 15 and 2.5 maps back to
            // 250 ms; the offset given with the start comes back on converted times.
            var time = new TimeAxisConverter(Start.WithOffset(Offset.FromHours(1)), Duration.FromMilliseconds(100));
            Assert.Equal(15, time.GetAxisValue(Start + Duration.FromMilliseconds(1500)), 6);
            Assert.Equal(Start + Duration.FromMilliseconds(250), time.GetInstant(2.5));
            Assert.Equal(Offset.FromHours(1), time.GetOffsetDateTime(0).Offset);

            // With a scale of 0.5, 1 and 2 Hz, index 1.5 gives 1.5 Hz between its neighbours and
            // index 0 gives a period of 1/0.5 = 2 s. Indexes outside 0 to 2 give NaN or an empty
            // string.
            var scale = new FftScaleToPeriodAxisConverter(new[] { 0.5, 1.0, 2.0 });
            Assert.Equal(1.5, scale.GetFreqInHz(1.5), 6);
            Assert.Equal(2.0, scale.GetPeriodInSeconds(0), 6);
            Assert.True(double.IsNaN(scale.GetFreqInHz(3)));
            Assert.Equal(string.Empty, scale.GetPeriodString(-1));
        }

        [Fact]
        public void ProbeChangeIgnoresAGlitchAndReportsAChangeHeldTwoSeconds() {
            var analysis = new ProbeChangePointsAnalysis();
            // A holds from 0 to 5 apart from a one-second B at 2; B starts at 6 and, but for an
            // empty name at 10, lasts to 11, so only 6 is reported.
            var names = new[] { "A", "A", "B", "A", "A", "A", "B", "B", "B", "B", "", "B" };
            var samples = names.Select((name, i) => new Sample { UtcTimeStamp = Start + Duration.FromSeconds(i), ProbeName = name }).ToList();
            var done = new ManualResetEventSlim();
            // Only a non-null Results ends the wait.
            analysis.ResultsChanged += (s, e) => { if (analysis.Results != null) done.Set(); };
            analysis.AnalyzeData(samples);
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { 6 }, analysis.Results);
        }

        [Fact]
        public void AnOverlappedAnalysisKeepsOnlyTheNewerResults() {
            List<Sample> samples = ReadTestLog().GetSamples();
            List<Sample> firstHalf = samples.Take(100).ToList();
            var peaks = new LogPeakDetection();
            var intervals = new PeakIntervalAnalysis();
            var fft = new FftAnalysis();
            AutoResetEvent fftDone = null;
            // Each HeldContext keeps what its analyses post back until the test runs it, so the
            // test picks the order in which the two runs complete; the older run starts first, on
            // the full log.
            HeldContext older = HeldContext.Start(() => {
                peaks.AnalyzeData(samples);
                intervals.AnalyzeData(samples, -40);
                fft.AnalyzeData(samples);
            });
            HeldContext newer = HeldContext.Start(() => {
                // Peaks are searched from 90 over 50 samples, finding 100 and 130; intervals are
                // taken over samples 0 to 60 at -40, finding the pulses at 20 and 25; the FFT uses
                // the first 100 samples only.
                peaks.AnalyzeDataWithinRange(samples, 90, 50);
                intervals.AnalyzeDataWithinRange(samples, 0, 60, -40);
                fftDone = fft.AnalyzeData(firstHalf);
            });
            // The newer analyses finish first; the older ones, finishing after them, must not replace their results.
            newer.RunUntil(() => peaks.Results != null && intervals.Results != null && fft.Results != null);
            older.RunAll();
            Assert.Equal(new[] { 100, 130 }, peaks.Results);
            Assert.Equal(2, intervals.Results.PulseStartIndexes.Count);
            // 48 bins belong to the FFT of the 100-sample half, not the full log, and the handle
            // from the newer FFT call must already be set.
            Assert.Equal(48, fft.Results.FftBins.Length);
            Assert.True(fftDone.WaitOne(0));
        }

        [Fact]
        public void PlotPeakSearchesStayInsideTheirData() {
            // The range 0 to 10 covers only the three values, giving peak 5 at index 1; a range
            // that starts past the end gives NaN.
            var plot = new FftDataPlot { DataBuffer = new[] { 1.0, 5.0, 3.0 } };
            Assert.Equal(5, plot.PeakYOverRange(0, 10, out double location));
            Assert.Equal(1, location);
            Assert.True(double.IsNaN(plot.PeakYOverRange(3, 5, out location)));

            var logPlot = new PowerDetectorPlot { TimeConverter = new TimeAxisConverter(Start.WithOffset(Offset.Zero), Duration.FromSeconds(1)) };
            // A log plot with no data returns double.MinValue rather than NaN.
            Assert.Equal(double.MinValue, logPlot.PeakYOverRange(0, 10, out location));
        }

        [Fact]
        public void BandDialogFillsTheBandAndCyclesRegionsThroughTheSetting() {
            // The setting class is created by reflection from the module's assembly by its full
            // name and then used through IItuRegionSetting.
            var setting = (IItuRegionSetting)Activator.CreateInstance(typeof(PowerDetectorLogModule).Assembly.GetType("MitaLor.ZenroTo.PowerDetectorLog.Settings.ItuRegionSetting"));
            setting.Set(ItuRegion.Region1);
            var dialog = new FreqBandInfoDialogViewModel(new BandIdDatabase(), setting) { Frequency = 100e6 };
            Assert.Equal("Region 1", dialog.ItuRegionString);
            Assert.False(string.IsNullOrEmpty(dialog.ItuDescription));
            Assert.Contains("MHz", dialog.BandFrequencyRangeString);
            Assert.True(dialog.BandStartFrequency <= 100e6 && dialog.BandStopFrequency >= 100e6);

            // Each toggle moves to the next region, wrapping from 3 back to 1, and writes the
            // choice into the setting.
            foreach (ItuRegion expected in new[] { ItuRegion.Region2, ItuRegion.Region3, ItuRegion.Region1 }) {
                dialog.ToggleItuRegionCommand.Execute();
                Assert.Equal(expected, dialog.ItuRegion);
                Assert.Equal(expected, setting.Get());
            }
            // The database has no band for 1e15 Hz, so the range text becomes the fixed message.
            dialog.Frequency = 1e15;
            Assert.Equal("No band information available for this frequency.", dialog.BandFrequencyRangeString);
        }
    }
}
