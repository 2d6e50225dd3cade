namespace VALRADOR.Data.IO {
    using System;
    using System.Collections.Generic;

    /// <summary>Defines the base abstraction for a list of signals
    /// and the available signal list operations.</summary>
    public abstract class SignalList : IDirtyObject {
        /// <summary>Defines the bool to indicate if the signal list is dirty.</summary>
        private bool isDirty;

        public abstract void Save();

        /// <summary>Initializes a new instance of the <see cref="SignalList"/> class.</summary>
        /// <param name="fileName">Defines the file name to use
        /// when initializing or saving the signal list.</param>
        protected SignalList(string fileName) {
            this.FileName = fileName;
            this.Signals = new SignalCollection();
            // Any add, remove or change in the collection marks the list dirty; nothing here
            // clears the flag.
            this.Signals.TrackableCollectionChanged
                += this.OnTrackableCollectionChanged;
        }

        /// <summary>Initializes a new instance of the <see cref="SignalList"/> class.</summary>
        /// <param name="fileName">Defines the file name.</param>
        /// <param name="signals">Defines the collection of signals.</param>
        protected SignalList(string fileName, IEnumerable<Signal> signals) {
            this.FileName = fileName;
            this.Signals = new SignalCollection(signals);
            this.Signals.TrackableCollectionChanged
                += this.OnTrackableCollectionChanged;
        }

        /// <summary>Defines the event to fire to notify that the
        /// is dirty changed.</summary>
        public event EventHandler DirtyChanged;

        /// <summary>Gets the bool to indicate if the signal list is dirty.</summary>
        public bool IsDirty {
            get { return isDirty; }
            // Only derived classes may set the flag, and DirtyChanged fires only when its value
            // changes.
            protected set {
                if (isDirty != value) {
                    isDirty = value;
                    OnIsDirtyChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Gets the signals for this signal list.</summary>
        public SignalCollection Signals { get; private set; }

        /// <summary>Gets or sets the file name for this signal list.</summary>
        public string FileName { get; set; }

        /// <summary>Defines the function that is performed when
        /// the IsDirty value changes.</summary>
        /// <param name="args">The event arguments for the when value
        /// changes event.</param>
        private void OnIsDirtyChanged(EventArgs args) {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a null reference.
            EventHandler isDirtyChanged = DirtyChanged;

            if (isDirtyChanged != null) {
                isDirtyChanged(this, args);
            }
        }

        /// <summary>Handles the event when the signals collection
        /// notifies that it has changed.</summary>
        /// <param name="sender">The signals changed collection.</param>
        /// <param name="args">Defines the arguments for the event.</param>
        private void OnTrackableCollectionChanged(
            object sender,
            TrackableCollectionChangedEventArgs args) {
            // Other actions leave the flag as it is.
            switch (args.Action) {
                case TrackableCollectionChangedAction.Added:
                case TrackableCollectionChangedAction.Removed:
                case TrackableCollectionChangedAction.Changed:
                    this.IsDirty = true;
                    break;
            }
        }
    }
}
