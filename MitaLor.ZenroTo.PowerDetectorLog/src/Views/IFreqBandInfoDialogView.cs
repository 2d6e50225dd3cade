using System.Windows;
using MitaLor.SpectrumPC.Infrastructure.MVVM;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// The dialog that shows the frequency band of a frequency, over a FreqBandInfoDialogViewModel.
    /// </summary>
    public interface IFreqBandInfoDialogView : IDialogView
    {
        /// <summary>
        /// Set before ShowDialog so the dialog stays above and centred on its parent.
        /// </summary>
        Window Owner { get; set; }
    }
}
