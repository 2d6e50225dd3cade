using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// A document with the FFT of a log or of its visible part.
    /// </summary>
    public partial class FftDataContainerView : DocumentView
    {
        public FftDataContainerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the graph once the view is closed.
        /// </summary>
        public void CleanUp()
        {
            GraphView.Dispose();
        }
    }
}
