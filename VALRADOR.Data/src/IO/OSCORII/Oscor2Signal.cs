namespace VALRADOR.Data.IO.OSCORII {
    using System;

    /// <summary>Defines the OscorII signal.</summary>
    public class Oscor2Signal : Signal {
        /// <summary>Defines the signal locale details.</summary>
        public enum SignalLocale {
            /// <summary>Defines the signal locale as being unknown.</summary>
            Unknown,

            /// <summary>Defines the signal locale as being outside.</summary>
            Outside,

            /// <summary>Defines the signal locale as being inside.</summary>
            Inside
        }

        /// <summary>Defines the threat locals for the signals.</summary>
        public enum ThreatLevel {
            /// <summary>Defines the threat as being unknown.</summary>
            Unknown,

            /// <summary>Defines the signal known threat level.</summary>
            Known,

            /// <summary>Defines the threat level as being a threat.</summary>
            Threat,

            /// <summary>Defines the threat as correlates.</summary>
            Correlates
        }

        /// <summary>Defines the locale enum value of the signal.</summary>
        private SignalLocale locale;

        /// <summary>Defines the threat value of the signal.</summary>
        private ThreatLevel threat;

        /// <summary>Initializes a new instance of the <see cref="Oscor2Signal"/> class.</summary>
        public Oscor2Signal() {
        }

        /// <summary>Initializes a new instance of the <see cref="Oscor2Signal"/> class.</summary>
        /// <param name="id">Defines the unique identifier assigned to the signal.</param>
        public Oscor2Signal(Guid id)
            : base(id) {
        }

        /// <summary>Gets or sets the locale value for the signal.</summary>
        public SignalLocale Locale {
            get { return locale; }
            set {
                // Raises PropertyChanged only on a real change, so a parser setting the same value
                // notifies nothing.
                if (locale != value) {
                    locale = value;
                    OnPropertyChanged("Locale");
                }
            }
        }

        /// <summary>Gets or sets the threat value for the signal.</summary>
        public ThreatLevel Threat {
            get { return threat; }
            set {
                // Same rule as Locale: assigning the current value raises no notification.
                if (threat != value) {
                    threat = value;
                    OnPropertyChanged("Threat");
                }
            }
        }
    }
}
