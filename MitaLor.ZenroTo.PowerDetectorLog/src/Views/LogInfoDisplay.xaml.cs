/*
 * Code-behind for a user control with no logic of its own; it only builds the visual content
 * declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using Unity;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Converters;
using MitaLor.SpectrumPC.Infrastructure.Events;
using VALRADOR.Data;

namespace MitaLor.ZenroTo.PowerDetectorLog.Views
{
    /// <summary>
    /// Interaction logic for LogInfoDisplay.xaml
    /// </summary>
    public partial class LogInfoDisplay : UserControl
    {
        public LogInfoDisplay()
        {
            // Must run first, because it creates the named elements from the markup.
            InitializeComponent();
        }
    }
}
