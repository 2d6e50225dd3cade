/*
 * Covers infrastructure helpers: GraphSpan's limits, zooming and moving, string converters for
 * frequency, decibels and duration, file extension filters and classification, ViewModelBase error
 * tracking and cancellable removal, and the recent-files menu service. ErrorModel is a minimal
 * ViewModelBase whose Name setter sets a "required" error when empty and clears it otherwise.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Converters;
using MitaLor.SpectrumPC.Infrastructure.Services;
using MitaLor.SpectrumPC.Infrastructure.Views;
using VALRADOR.Data;
using VALRADOR.Windows.MVVM;
using VALRADOR.Windows.Utils;
using Xunit;

namespace ZenroTo.Tests {
    public class InfrastructureTests {
        [Fact]
        public void GraphSpanKeepsWithinLimitsZoomsAndMoves() {
            var span = new GraphSpan();
            int changes = 0;
            span.SpanChanged += (s, e) => changes++;
            // Start and stop kept within 0 to 1000, width within 10 to 500.
            span.SetLimits(0, 1000, 10, 500);
            span.SetStartStop(100, 300);
            Assert.Equal(200, span.Center);
            Assert.Equal(200, span.Width);
            // Width 200 becomes 100 centred on 150, giving 100 to 200.
            span.ZoomIn(150);
            Assert.Equal(100, span.Start);
            Assert.Equal(200, span.Stop);
            // Moving 500 left from start 100 stops at the lower limit 0.
            span.MoveLeft(500);
            Assert.Equal(0, span.Start);
            // The width is capped at 500 and the span pushed back to end at the 1000 limit.
            span.ZoomOut(900, 10);
            Assert.Equal(500, span.Width);
            Assert.Equal(1000, span.Stop);
            // Four SpanChanged events are expected for the five calls made since subscribing.
            Assert.Equal(4, changes);
            Assert.Throws<ArgumentException>(() => span.SetCenterWidth(500, -1));
            // A start above the stop throws a different exception type from a negative width.
            Assert.Throws<ArgumentOutOfRangeException>(() => span.SetStartStop(5, 1));
        }

        [Fact]
        public void ConvertersFormatAcrossUnits() {
            // The unit steps up with size: 12500 Hz is 12.50 kHz, and 2437000000 Hz rounds to 2.44
            // GHz.
            Assert.Equal("12.50 kHz", FrequencyStringConverter.ConvertWithSimplePrecision(12500, 2));
            Assert.Equal("2.44 GHz", FrequencyStringConverter.ConvertWithSimplePrecision(2437000000, 2));
            Assert.Equal("1.0000 - 2.0000 MHz", FrequencyStringConverter.ConvertRangeWithSimplePrecision(1e6, 2e6));
            // When the ends fall in different units, each end gets its own unit.
            Assert.Equal("999.0000 kHz - 2.0000 MHz", FrequencyStringConverter.ConvertRangeWithSimplePrecision(999e3, 2e6));
            // The static call with true gives dB; the instance call gives dBm.
            Assert.Equal("-3.5 dB", DecibelStringConverter.Convert(-3.5, true));
            Assert.Equal("-41.5 dBm", new DecibelStringConverter().Convert(-41.5));
            // Input is seconds: 7200 is 2.00 hrs, 90 is 1.50 mins, 0.25 is 250.000 ms.
            Assert.Equal("2.00 hrs", DurationStringConverter.Convert(7200));
            Assert.Equal("1.50 mins", DurationStringConverter.Convert(90));
            Assert.Equal("250.000 ms", DurationStringConverter.Convert(0.25));
        }

        [Fact]
        public void FileExtensionsClassifyFiles() {
            Assert.Equal("Traces|*.tracex;*.peak;*.avg", FileExtensions.TraceFilter);
            Assert.Contains("*.png", FileExtensions.ImageFilter);
            // The extension is matched ignoring case; a log extension belongs to no site data
            // type.
            Assert.Equal(SiteDataType.Trace, FileExtensions.GetSiteDataType("a.AVG"));
            Assert.Equal(SiteDataType.Image, FileExtensions.GetSiteDataType("b.jpeg"));
            Assert.Equal(SiteDataType.Audio, FileExtensions.GetSiteDataType("c.wav"));
            Assert.Equal(SiteDataType.Signal, FileExtensions.GetSiteDataType("d.signals"));
            Assert.Equal(SiteDataType.None, FileExtensions.GetSiteDataType("log.pwrlog"));
        }

        [Fact]
        public void ViewModelBaseKeepsErrorsAndLetsRemovalBeCancelled() {
            var model = new ErrorModel();
            model.Name = "";
            Assert.True(model.HasErrors);
            // The indexer returns the error message for a property name, and null once the error
            // is cleared.
            Assert.Equal("required", model["Name"]);
            model.Name = "x";
            Assert.False(model.HasErrors);
            Assert.Null(model["Name"]);

            bool removed = false;
            model.Removed += (s, e) => removed = true;
            model.Removing += (s, e) => e.Cancel = true;
            // Cancelling Removing makes Remove return false and Removed is not raised.
            Assert.False(model.Remove());
            Assert.False(removed);
        }

        [Fact]
        public void RecentFilesMenuListsFilesNewestFirstOrAPlaceholder() {
            var menu = new MenuItemNode { Text = "Recent Files" };
            var open = new DelegateCommand(() => { });
            var service = new MostRecentlyUsedMenuService();
            service.InitializeServiceAndMenu(menu, open, new MostRecentlyUsedItems());
            var placeholder = (MenuItemNode)menu.Children.Single();
            // An empty list shows a "(none)" item whose command cannot run.
            Assert.Equal("(none)", placeholder.Text);
            Assert.False(placeholder.Command.CanExecute(null));

            service.AddFile(@"C:\logs\first.pwrlog");
            service.AddFile(@"C:\logs\second.pwrlog");
            var items = menu.Children.Cast<MostRecentlyUsedMenuItemNode>().ToList();
            // The newest file comes first, and its text starts with its number.
            Assert.Equal(new[] { @"C:\logs\second.pwrlog", @"C:\logs\first.pwrlog" }, items.Select(x => x.Filename));
            Assert.StartsWith("_1: ", items[0].Text);
            // Each entry runs the open command passed to InitializeServiceAndMenu.
            Assert.Same(open, items[1].Command);
            service.RemoveFile(items[0]);
            // Entries can be removed by node or by path; removing the last brings back the
            // placeholder.
            service.RemoveFile(@"C:\logs\first.pwrlog");
            Assert.Equal("(none)", ((MenuItemNode)menu.Children.Single()).Text);
        }

        private class ErrorModel : ViewModelBase {
            private string name;

            public string Name {
                get { return name; }
                set {
                    name = value;
                    // A null message clears the error for Name.
                    SetError(() => Name, string.IsNullOrEmpty(value) ? "required" : null);
                }
            }
        }
    }
}
