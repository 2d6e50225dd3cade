/*
 * Code-behind that shows pulse statistics for a log interval in named text elements. Each property
 * setter stores the value and then at once rewrites its element's text. Getters return the stored
 * field and never read the text back. Until a setter runs, each element keeps the text it got from
 * the markup. Nullable values show "n/a" when null, and the duration values also show "n/a" when
 * NaN.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Unity;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Converters;
using MitaLor.SpectrumPC.Infrastructure.Events;
using VALRADOR.Data;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// Interaction logic for LogIntervalInfoDisplay.xaml
    /// </summary>
    public partial class LogIntervalInfoDisplay : UserControl
    {
        double? averagePulseDurationSecs;
        double? averagePulseIntervalSecs;
        /// <summary>
        /// Not nullable, so its label always shows a number.
        /// </summary>
        double thresholdDbm;
        int? pulseCount;
        double? stdDeviationOfIntervalSec;

        public LogIntervalInfoDisplay()
        {
            InitializeComponent();
        }

        public double ThresholdDbm
        {
            get { return thresholdDbm; }
            set
            {
                thresholdDbm = value;
                // For example, -12.3 becomes "-12.30 dBm"; the decimal separator follows the
                // current culture.
                LblThreshold.Text = string.Format("{0:0.00} dBm", thresholdDbm);
            }
        }

        public int? PulseCount
        {
            get { return pulseCount; }
            set
            {
                pulseCount = value;
                // Null shows "n/a"; 42 shows "42".
                LblPulseCount.Text = pulseCount.HasValue ? string.Format("{0}", pulseCount) : "n/a";
            }
        }

        public double? AveragePulseIntervalSecs
        {
            get { return averagePulseIntervalSecs; }
            set
            {
                averagePulseIntervalSecs = value;
                // NaN is treated like null, so the shared converter only ever gets a real number.
                LblAvgInterval.Text = averagePulseIntervalSecs.HasValue && !double.IsNaN(averagePulseIntervalSecs.Value) ? DurationStringConverter.Convert(averagePulseIntervalSecs.Value) : "n/a";
            }
        }

        public double? StdDeviationOfIntervalSec
        {
            get { return stdDeviationOfIntervalSec; }
            set
            {
                stdDeviationOfIntervalSec = value;
                LblStdDeviation.Text = stdDeviationOfIntervalSec.HasValue && !double.IsNaN(stdDeviationOfIntervalSec.Value) ? DurationStringConverter.Convert(stdDeviationOfIntervalSec.Value) : "n/a";
            }
        }

        public double? AveragePulseDurationSecs
        {
            get { return averagePulseDurationSecs; }
            set
            {
                averagePulseDurationSecs = value;
                LblPulseDuration.Text = averagePulseDurationSecs.HasValue && !double.IsNaN(averagePulseDurationSecs.Value) ? DurationStringConverter.Convert(averagePulseDurationSecs.Value) : "n/a";
            }
        }
    }
}
