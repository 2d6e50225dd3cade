/*
 * Derives a docking site type from DockSite without adding any behavior.
 */
using ActiproSoftware.Windows.Controls.Docking;

namespace MitaLor.SpectrumPC.Infrastructure.Controls
{
    public class CustomDockSite : DockSite
    {
        public CustomDockSite()
        { }
    }
}
