/*
 * Models a one-dimensional interval as a center and a width, held within optional limits on its
 * position (Min, Max) and on its width. Every change made through SetSpan is first clamped to
 * those limits. It is then offered to SpanChanging handlers, which may cancel it and roll it back,
 * and only then announced through SpanChanged. SetLimits and ResetSpan change the values without
 * going through that cancellable path.
 */
using System;

namespace VALRADOR.Windows.DirectX.Graph
{
    public class Span : ICloneable
    {
        public event SpanChangeEventHandler SpanChanged;
        public event SpanChangeEventHandler SpanChanging;

        private double center;
        private double width;

        public Span()
        {
            // Infinite limits mean nothing is clamped until SetLimits is called.
            MinWidth = double.NegativeInfinity;
            MaxWidth = double.PositiveInfinity;
            Min = double.NegativeInfinity;
            Max = double.PositiveInfinity;
            width = 2;
            center = 0;
        }
        public double Center { get { return center; } set {
            if (center.Equals(value))
            {
                return;
            }
            SetSpan(value, width);
        } }
        public double Width { get { return width; } set {
            if (width.Equals(value))
            {
                return;
            }
            SetSpan(center, value);
        } }
        /// <summary>
        /// Start and Stop are computed in decimal. For example, center 0.3 with width 0.2 gives a
        /// Start of 0.2 rather than the double result 0.19999999999999998.
        /// </summary>
        public double Start { get { return (double)((decimal)center - (decimal)width / 2); } }
        public double Stop { get { return (double)((decimal)center + (decimal)width / 2); } }

        public double Min { get; private set; }
        public double Max { get; private set; }
        public double MinWidth { get; private set; }
        public double MaxWidth { get; private set; }

        protected virtual void OnSpanChanged(SpanEventArgs spanEventArgs)
        {
            if (SpanChanged != null)
            {
                SpanChanged(this, spanEventArgs);
            }
        }
        private void OnSpanChanging(SpanEventArgs spanEventArgs)
        {
            if (SpanChanging != null)
            {
                SpanChanging(this, spanEventArgs);
            }
        }

        public void SetSpan(double center, double width)
        {
            // Compares against the requested values, before any clamping.
            if (width.Equals(this.width) && center.Equals(this.center))
            {
                return;
            }
            if (width < 0)
            {
                throw new ArgumentException("Width must be greater than or equal to zero");
            }
            if (double.IsInfinity(center) || double.IsInfinity(width))
            {
                throw new ArgumentException("value must be finite");
            }
            if (double.IsNaN(center) || double.IsNaN(width))
            {
                throw new ArgumentException("Value is not a number");
            }

            //Save the old values in case we need to roll back
            double oldCenter = this.center;
            double oldWidth = this.width;

            this.center = center;
            this.width = width;
            // Clamping happens before SpanChanging, so handlers see the adjusted center and width.
            // Example with Min 0 and Max 10: center 9 and width 4 span 7 to 11, so the center
            // moves to 8, giving 6 to 10.
            CheckAdjustLimits();

            SpanEventArgs spanEventArgs = new SpanEventArgs(this.center, this.width);
            OnSpanChanging(spanEventArgs);
            // On cancel the previous values come back and SpanChanged is not raised.
            if (spanEventArgs.Cancel)
            {
                this.width = oldWidth;
                this.center = oldCenter;
            }
            else
            {
                OnSpanChanged(spanEventArgs);
            }
        }

        public void SetLimits(double minValue, double maxValue, double minWidth, double maxWidth)
        {
            if (maxWidth < minWidth)
            {
                throw new ArgumentException("Maximum width less than minimum width");
            }
            if (maxValue < minValue)
            {
                throw new ArgumentException("Maximum value is less than minimum value");
            }
            // The minimum width must fit between minValue and maxValue, or no span could satisfy
            // both limits.
            if (minWidth > maxValue - minValue)
            {
                throw new ArgumentException("Impossible minimum width given minimum and maximum values");
            }
            Min = minValue;
            Max = maxValue;
            MinWidth = minWidth;
            MaxWidth = maxWidth;

            // Any center or width change made here raises neither event.
            CheckAdjustLimits();
        }

        private void CheckAdjustLimits()
        {
            if (width < MinWidth)
            {
                width = MinWidth;
            }
            else if (width > MaxWidth)
            {
                width = MaxWidth;
            }
            // Once the width is no larger than Max - Min, at most one of the two center shifts
            // below applies, and the result ends inside both limits.
            if (width > Max - Min)
            {
                width = Max - Min;
            }
            if (Start < Min)
            {
                center += (Min - Start);
            }
            if (Stop > Max)
            {
                center -= (Stop - Max);
            }
        }

        public void ResetSpan()
        {
            ResetLimits();
            width = 2;
            center = 0;
            // Only SpanChanged is raised, so a reset cannot be cancelled.
            OnSpanChanged(new SpanEventArgs(center, width));
        }

        public void ResetLimits()
        {
            MinWidth = double.NegativeInfinity;
            MaxWidth = double.PositiveInfinity;
            Min = double.NegativeInfinity;
            Max = double.PositiveInfinity;
        }

        public bool Contains(double value)
        {
            // Half-open: Start counts as inside, Stop does not.
            return value >= Start && value < Stop;
        }
        
        public bool Contains(Span s)
        {
            return s.Start >= Start && s.Stop <= Stop;
        }

        public bool IntersectsWith(Span s)
        {
            // The comparisons are strict, so spans that only touch, such as 0 to 2 and 2 to 4, do
            // not intersect.
            return Stop > s.Start && Start < s.Stop;
        }

        public object Clone()
        {
            Span s = new Span();
            // Limits are copied before the span so that SetSpan clamps against the source's
            // limits; event handlers are not copied.
            s.SetLimits(Min, Max, MinWidth, MaxWidth);
            s.SetSpan(center,width);
            return s;
        }
    }

    public class SpanEventArgs : EventArgs
    {
        //Live view span changed Event data structure

        private bool cancel;
        private double center;
        private double width;

        public double Center { get { return center; } }

        public double Width { get { return width; } }

        /// <summary>
        /// Only SpanChanging handlers can use this; setting it during SpanChanged has no effect.
        /// </summary>
        public bool Cancel { get { return cancel; } set { cancel = value; } }

        public SpanEventArgs(double center, double width)
            : base()
        {
            cancel = false;
            this.center = center;
            this.width = width;
        }

    }
}
