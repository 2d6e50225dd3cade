using System.ComponentModel;
using ActiproSoftware.Windows.Prism.Regions;

namespace MitaLor.SpectrumPC.Infrastructure.MVVM
{
	/// <summary>
	/// A view hosted in a docking window of a DockSite region: the region asks it for its window
	/// type, and it sets up and opens its own window.
	/// </summary>
	public interface IDockingView : IView, INotifyPropertyChanged, IDockingWindowInitializer, IDockingWindowItemTypeProvider
	{
	}
}
