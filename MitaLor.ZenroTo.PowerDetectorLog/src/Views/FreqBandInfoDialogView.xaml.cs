/*
 * Code-behind for the band information dialog that only builds its content and implements
 * IFreqBandInfoDialogView, the type LogContainerView resolves.
 */
using MitaLor.SpectrumPC.Infrastructure.MVVM;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// Interaction logic for FreqBandInfoDialogView.xaml
    /// </summary>
    public partial class FreqBandInfoDialogView : DialogView, IFreqBandInfoDialogView
    {
        public FreqBandInfoDialogView()
        {
            InitializeComponent();
        }
    }
}
