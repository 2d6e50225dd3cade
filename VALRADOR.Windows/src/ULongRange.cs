using System;

namespace VALRADOR.Windows
{
	/// <summary>
	/// Represents a range of ulongs, from some minimum to some
	/// maximum. The range is inclusive.
	/// </summary>
	public class ULongRange
	{
		private ulong min;
		private ulong max;

		/// <summary>
		/// The minimum value in the range.
		/// </summary>
		public ulong Min
		{
			get { return min; }
		}

		/// <summary>
		/// The maximum value in the range.
		/// </summary>
		public ulong Max
		{
			get { return max; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="min">The minimum value in the range.</param>
		/// <param name="max">The maximum value in the range.</param>
		public ULongRange(ulong min, ulong max)
		{
			SetRange(min, max);
		}

		/// <summary>
		/// Sets the range.
		/// </summary>
		/// <param name="min">The minimum value in the range.</param>
		/// <param name="max">The maximum value in the range.</param>
		public void SetRange(ulong min, ulong max)
		{
			if (min > max)
				throw new ArgumentException("Min cannot be less than max.", "min");
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Gets whether this range intersects with another range.
		/// </summary>
		/// <param name="other">The other range.</param>
		public bool Intersects(ULongRange other)
		{
			// Two inclusive ranges overlap when the one that starts later begins no further than
			// where the other ends. Example: [5,10] and [10,20] touch at 10 and count as
			// intersecting.
			if (other.Min < min)
				return other.Max >= min;
			else
				return other.Min <= max;
		}

		/// <summary>
		/// Gets the intersection of this range with another range.
		/// </summary>
		/// <param name="other">The other range.</param>
		/// <returns>
		/// The intersection of the two ranges, if any. Null if not.
		/// </returns>
		public ULongRange Intersection(ULongRange other)
		{
			if (!Intersects(other))
				return null;

			// The overlap runs from the larger min to the smaller max. Both values lie inside both
			// ranges, so the constructor check holds.
			return new ULongRange((min < other.Min) ? other.Min : min, (max > other.Max) ? other.Max : max);
		}

		/// <summary>
		/// Gets whether this range can be union-ed with another.
		/// </summary>
		/// <param name="other">The other range.</param>
		/// <returns>
		/// True if the union would be continuous.
		/// False if the union would have a gap in the middle.
		/// </returns>
		public bool CanUnion(ULongRange other)
		{
			if (Intersects(other))
				return true;
			// Adjacent ranges also merge, for example [1,4] and [5,9]. The MaxValue guards stop
			// max + 1 wrapping to 0, which would otherwise make [x,MaxValue] look adjacent to
			// [0,y].
			return (max != ulong.MaxValue && other.Min == max + 1) || (other.Max != ulong.MaxValue && min == other.Max + 1);
		}

		/// <summary>
		/// Gets the union of this range with another range.
		/// </summary>
		/// <param name="other">The other range.</param>
		/// <returns>
		/// The union of the two ranges, if they are continuous.
		/// Null if they do not intersect.
		/// </returns>
		public ULongRange Union(ULongRange other)
		{
			if (!CanUnion(other))
				return null;

			// Only called once CanUnion has ruled out a gap, so the smaller min and larger max
			// form one continuous range.
			return new ULongRange((min < other.Min) ? min : other.Min, (max > other.Max) ? max : other.Max);
		}
	}
}
