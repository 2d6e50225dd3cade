/*
 * Converts a fractional position on an FFT plot's x axis into a frequency by linear interpolation
 * over a table of per-bin frequencies in hertz, then into a period and a readable period label.
 * Each step repeats the range check and returns NaN, or an empty string, for positions before 0 or
 * at or past the table length.
 */
using System;

namespace MitaLor.ZenroTo.PowerDetectorLog.Graph
{
	public class FftScaleToPeriodAxisConverter
	{
		private readonly double[] scale;

		public FftScaleToPeriodAxisConverter(double [] scale)
		{
			this.scale = scale;
		} // FftScaleToPeriodAxisConverter

		public double GetFreqInHz(double axisLocation)
		{
			if (axisLocation < 0)
			{
				return float.NaN;
			}

			if (axisLocation >= scale.Length)
			{
				return float.NaN;
			}

			int lowerIndex = (int)Math.Floor(axisLocation);
			int upperIndex = (int)Math.Ceiling(axisLocation);

			// Ceiling can reach scale.Length for a position inside the last entry; for example,
			// 2.5 with three entries clamps both indices to 2, so the last frequency is held flat.
			upperIndex = Math.Min(scale.Length - 1, upperIndex);
			lowerIndex = Math.Min(scale.Length - 1, lowerIndex);

			upperIndex = Math.Max(0, upperIndex);
			lowerIndex = Math.Max(0, lowerIndex);

			double freqLowerIndex = scale[lowerIndex];
			double freqUpperIndex = scale[upperIndex];

			// For example, with scale {0, 0.5, 1} at 1.25 the lower index is 1, the upper is 2 and
			// diff is 0.25, giving 0.625 Hz and a period of 1.6 s.
			double diff = axisLocation - lowerIndex;

			double freqHz = ((freqUpperIndex - freqLowerIndex)*diff) + freqLowerIndex;
			
			return freqHz;
		}

		public double GetPeriodInSeconds(double axisLocation)
		{
			if (axisLocation < 0)
			{
				return float.NaN;
			}

			if (axisLocation >= scale.Length)
			{
				return float.NaN;
			}


			var freqHz = GetFreqInHz(axisLocation);

			double periodSeconds = 1/freqHz;


			return periodSeconds;

		}

		public string GetPeriodString(double axisLocation)
		{
			if (axisLocation < 0)
			{
				return string.Empty;
			}

			if (axisLocation >= scale.Length)
			{
				return string.Empty;
			}


			var periodSeconds = GetPeriodInSeconds(axisLocation);


			// For example, 5400 s becomes "1.50 hrs" and 90 s becomes "1.50 mins".
			if (periodSeconds > 3600)
			{
				return string.Format("{0:0.00} hrs", periodSeconds/3600);
			}

			if (periodSeconds > 60)
			{
				return string.Format("{0:0.00} mins", periodSeconds/60);
			}

			return string.Format("{0:0.00} s", periodSeconds);

		}

	} // class FftScaleToPeriodAxisConverter
}
