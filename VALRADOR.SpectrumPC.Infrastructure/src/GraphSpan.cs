/*
 * Models a visible one-dimensional window, stored as center and width. The window must stay inside
 * limit values and between a minimum and maximum width. Every span change goes through
 * SetCenterWidth. Both SetCenterWidth and SetLimits run CheckAdjustLimits, which clamps the width
 * and slides the center back inside the limits, before raising SpanChanged or LimitsChanged. Start
 * and Stop are recomputed from center and width on every read.
 */
using System;
using MitaLor.SpectrumPC.Infrastructure.Converters;

namespace MitaLor.SpectrumPC.Infrastructure
{
    /// <summary>
    /// Class to handle the Span.
    /// This allows the graphs/controls to access span related fucntions.
    /// </summary>
    public sealed class GraphSpan
    {
        private double center;
        private double width;
        private double min;
        private double max;
        private double minWidth;
        private double maxWidth;

        public event EventHandler SpanChanged;

        public event EventHandler LimitsChanged;
 
        public GraphSpan()
        {
            // These defaults leave the limits unbounded, so until SetLimits runs a span is checked
            // only for sign and finiteness.
            this.minWidth = 0;
            this.maxWidth = double.PositiveInfinity;
            this.min = double.NegativeInfinity;
            this.max = double.PositiveInfinity;

            this.center = 0;
            this.width = 0;
         
        }

        public double Start
        {
            // Computed in decimal: center 0.3 and width 0.2 give Start 0.2 exactly, where double
            // arithmetic gives 0.19999999999999998. A center or width beyond the decimal range
            // makes the cast throw OverflowException.
            get { return (double)((decimal)this.center - (decimal)this.width / 2); }
        }

        public double Stop
        {
            get { return (double)((decimal)this.center + (decimal)this.width / 2); }
        }

        public double Center
        {
            get { return this.center; }
        }

        public double Width
        {
            get { return this.width;  }
        }

        public double Min
        {
            get { return this.min; }
        }

        public double Max
        {
            get { return this.max;  }
        }

        public double MinWidth
        {
            get { return this.minWidth; }
        }

        public double MaxWidth
        {
            get { return this.maxWidth; }
        }

        /// <summary>
        /// Rejects an inverted width range, inverted limits, or a minimum width larger than the
        /// limit range, then clamps the current span. Only LimitsChanged is raised, even when the
        /// clamp moves the span.
        /// </summary>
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
            if (minWidth > maxValue - minValue)
            {
                throw new ArgumentException("Impossible minimum width given minimum and maximum values");
            }
            
            this.min = minValue;
            this.max = maxValue;
            this.minWidth = minWidth;
            this.maxWidth = maxWidth;

            CheckAdjustLimits();

            OnLimitsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// First clamps the width into [minWidth, maxWidth]. If the width still exceeds the limit
        /// range, the span fills that range and is centered on it. Finally the center slides until
        /// the span lies inside the limits. Example: limits 0 to 100, center 95, width 20 give Stop
        /// 105, so the center drops by 5 to 90 and the span becomes 80 to 100.
        /// </summary>
        private void CheckAdjustLimits()
        {
            if (this.width < minWidth)
            {
                this.width = minWidth;
            }
            else if (this.width > maxWidth)
            {
                this.width = maxWidth;
            }

            if (this.width > this.max - this.min)
            {
                this.width = this.max - this.min;
                this.center = (this.max + this.min)/2;
            }

            if (Start < min)
            {
                this.center += (min - Start);
            }
            else if (Stop > max)
            {
                this.center -= (Stop - max);
            }
        }

        /// <summary>
        /// Sets the start and stop of the span
        /// </summary>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        public void SetStartStop(double start, double stop)
        {
            // Converts to center and width in decimal, so start 1 and stop 3 give center 2 and
            // width 2. Equal start and stop give width 0.
            if (stop < start)
            {
                throw new ArgumentOutOfRangeException("Start value is less than stop value");
            }
            if (double.IsInfinity(start) || double.IsInfinity(stop))
            {
                throw new ArgumentException("value must be finite");
            }
            if (double.IsNaN(start) || double.IsNaN(stop))
            {
                throw new ArgumentException("value is not a number");
            }

            SetCenterWidth((double)((((decimal)stop) + ((decimal)start)) / 2), (double)(((decimal)stop) - ((decimal)start)));
        }

        /// <summary>
        /// Set the center and width of the span
        /// </summary>
        /// <param name="center"></param>
        /// <param name="width"></param>
        public void SetCenterWidth(double center, double width)
        {
            // An unchanged pair returns before validation, clamping or SpanChanged, so setting the
            // same value again raises no event.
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

            // Values are stored first and clamped afterwards, so the stored span can differ from
            // the arguments. For example, a width above MaxWidth is cut to MaxWidth.
            this.center = center;
            this.width = width;

            CheckAdjustLimits();

            OnSpanChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Shifts the center by the amount, but the limits may stop the move short. A negative
        /// amount moves the other way.
        /// </summary>
        public void MoveLeft(double amount)
        {
            SetCenterWidth(this.Center - amount, Width);
        }

        public void MoveRight(double amount)
        {
            SetCenterWidth(Center + amount, Width);
        }

        public void ZoomIn()
        {
            ZoomIn(Center);
        }

        public void ZoomIn(double focus)
        {
            ZoomIn(focus, 2);
        }

        /// <summary>
        /// The focus becomes the new center. For example, width 10 zoomed at 50 by a factor of 2
        /// gives center 50 and width 5, before clamping.
        /// </summary>
        public void ZoomIn(double focus, double factor)
        {
            if (factor < 1)
            {
                throw new ArgumentException("Zoom factor must be greater than 1");
            }
            SetCenterWidth(focus, Width/factor);
        }

        public void ZoomOut()
        {
            ZoomOut(Center);
        }

        public void ZoomOut(double focus)
        {
            ZoomOut(focus, 2);
        }

        public void ZoomOut(double focus, double factor)
        {
            if (factor < 1)
            {
                throw new ArgumentException("Zoom factor must be greater than 1");
            }
            SetCenterWidth(focus, Width*factor);
        }

        /// <summary>
        /// Both containment tests include their endpoints.
        /// </summary>
        public bool LimitsContain(double value)
        {
            return value >= min && value <= max;
        }

        public bool SpanContains(double value)
        {
            return value >= Start && value <= Stop;
        }

        /// <summary>
        /// Widening the limits back to unbounded can never push the span out of bounds, so no clamp
        /// runs and only LimitsChanged is raised.
        /// </summary>
        public void ResetLimits()
        {
            this.minWidth = 0;
            this.maxWidth = double.PositiveInfinity;
            this.min = double.NegativeInfinity;
            this.max = double.PositiveInfinity;

            OnLimitsChanged(EventArgs.Empty);
        }

        private void OnSpanChanged(EventArgs args)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null dereference.
            var handler = this.SpanChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void OnLimitsChanged(EventArgs args)
        {
            var handler = this.LimitsChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
