/*
 * Signal holds one measured signal's frequency, amplitude, bandwidth, comments and sighting times,
 * and raises PropertyChanged only when a setter actually changes a value. Each such change also
 * goes through OnPropertyChanged, which restamps LastModified with the current UTC time before
 * notifying listeners. Frequency, Bandwidth and NumTimesSeen reject negative values. GetElement
 * wraps the object in its XML serialization element.
 */
using System;
using System.ComponentModel;

namespace VALRADOR.Data
{
    public class Signal : GuidObject, INotifyPropertyChanged
    {
        private double amplitude;

        private double bandwidth;

        private string comments;

        private double frequency;

        /// <summary>
        /// Starts at construction time in UTC, so an object that is never edited still has a
        /// modification time.
        /// </summary>
        private DateTime lastModified = DateTime.UtcNow;

        private DateTime? lastTimeSeen;

        private int? numTimesSeen;

        private DateTime timestamp;

        public Signal()
        {
        }

        public Signal(Guid id) : base(id)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double Frequency
        {
            get
            {
                return frequency;
            }
            set
            {
                // Returning early on an equal value means no event is raised and LastModified
                // keeps its old time.
                if (frequency == value)
                    return;
                // A negative value throws before the field is assigned, so the old value stays and
                // no event is raised.
                if (value < 0)
                    throw new ArgumentOutOfRangeException();
                frequency = value;
                OnPropertyChanged("Frequency");
            }
        }

        public double Amplitude
        {
            get
            {
                return amplitude;
            }
            set
            {
                if (amplitude == value)
                    return;
                amplitude = value;
                OnPropertyChanged("Amplitude");
            }
        }

        public double Bandwidth
        {
            get
            {
                return bandwidth;
            }
            set
            {
                if (bandwidth == value)
                    return;
                if (value < 0)
                    throw new ArgumentOutOfRangeException();
                bandwidth = value;
                OnPropertyChanged("Bandwidth");
            }
        }

        public string Comments
        {
            get
            {
                return comments;
            }
            set
            {
                if (comments == value)
                    return;
                comments = value;
                OnPropertyChanged("Comments");
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                if (timestamp == value)
                    return;
                timestamp = value;
                OnPropertyChanged("Timestamp");
            }
        }

        public DateTime? LastTimeSeen
        {
            get
            {
                return lastTimeSeen;
            }
            set
            {
                if (lastTimeSeen == value)
                    return;
                lastTimeSeen = value;
                OnPropertyChanged("LastTimeSeen");
            }
        }

        public int? NumTimesSeen
        {
            get
            {
                return numTimesSeen;
            }
            set
            {
                if (numTimesSeen == value)
                    return;
                // A null value passes this check, because a lifted comparison with null is false,
                // so NumTimesSeen can be cleared.
                if (value < 0)
                    throw new ArgumentOutOfRangeException();
                numTimesSeen = value;
                OnPropertyChanged("NumTimesSeen");
            }
        }

        public DateTime LastModified
        {
            get
            {
                return lastModified;
            }
            set
            {
                if (lastModified == value)
                    return;
                lastModified = value;
                OnPropertyChanged("LastModified");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The LastModified setter calls back into this method, and this check stops that from
            // recursing. Setting Frequency from 1 to 2 raises two events: LastModified first, then
            // Frequency.
            if (propertyName != "LastModified")
                LastModified = DateTime.UtcNow;
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The method is virtual, so derived types can return their own element type.
        /// </summary>
        internal virtual IO.XmlSerialization.SignalElement GetElement()
        {
            return new IO.XmlSerialization.SignalElement(this);
        }
    }
}
