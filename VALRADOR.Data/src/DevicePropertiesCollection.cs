/*
 * Stores device properties keyed by their Name, so adding two properties with the same Name
 * throws.
 */
using System.Collections.ObjectModel;

namespace VALRADOR.Data
{
	public class DevicePropertiesCollection : KeyedCollection<string, DeviceProperty>
	{
		protected override string GetKeyForItem (DeviceProperty item)
		{
			return item.Name;
		}
	}
}
