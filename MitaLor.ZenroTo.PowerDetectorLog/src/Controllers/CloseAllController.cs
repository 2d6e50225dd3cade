/*
 * On each CloseAllFilesEvent, closes every DocumentView in the main region, while views of other
 * types stay open.
 */
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using MitaLor.ZenroTo.PowerDetectorLog.Views;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.ZenroTo.PowerDetectorLog.Controllers
{
    public class CloseAllController
    {
        readonly IRegionManager regionManager;

        public CloseAllController(IEventAggregator events, IRegionManager regionManager)
        {
            this.regionManager = regionManager;
            // By default Prism holds this subscription weakly, so it lasts only while something
            // else keeps the controller alive.
            events.GetEvent<CloseAllFilesEvent>().Subscribe(OnCloseAllOpenFilesEvent);
        }

        void OnCloseAllOpenFilesEvent(object o)
        {
            var region = regionManager.Regions[RegionNames.MainRegion];
            // Copied first so the loop does not enumerate the live collection while Close may
            // change it.
            foreach (var view in region.Views.ToArray())
            {
                var docView = view as DocumentView;

                if (docView != null)
                    docView.Close();
            }
        }
    }
}
