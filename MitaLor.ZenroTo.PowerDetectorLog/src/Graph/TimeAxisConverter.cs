/*
 * Maps between instants and a linear plot axis whose zero is the start time and whose unit is
 * timeUnit. GetInstant inverts GetAxisValue, and GetOffsetDateTime restores the start time's
 * offset for display.
 */
using NodaTime;

namespace MitaLor.ZenroTo.PowerDetectorLog.Graph
{
	public class TimeAxisConverter
	{
		private readonly Offset startTimeOffset;
		private Instant startOffsetInstant;
		private Duration timeUnit;

		public TimeAxisConverter(OffsetDateTime startTime, Duration timeUnit)
		{
			startOffsetInstant = startTime.ToInstant();
			startTimeOffset = startTime.Offset;
			this.timeUnit = timeUnit;
		}

		public double GetAxisValue(Instant time)
		{
			// For example, with a one-second unit, an instant 90 s after the start gives 90.0, and
			// earlier instants give negative values.
			return ((time.ToUnixTimeTicks() - startOffsetInstant.ToUnixTimeTicks()) / ((double)timeUnit.BclCompatibleTicks));
		}

		public Instant GetInstant(double axisValue)
		{
			// The value is rounded to a whole tick, since instants are at tick resolution.
			return Instant.FromUnixTimeTicks((long)System.Math.Round(axisValue * timeUnit.BclCompatibleTicks + startOffsetInstant.ToUnixTimeTicks()));
		}

        public OffsetDateTime GetOffsetDateTime(double axisValue)
        {
            return GetInstant(axisValue).WithOffset(startTimeOffset);
        }
	} // class TimeAxisConverter
}
