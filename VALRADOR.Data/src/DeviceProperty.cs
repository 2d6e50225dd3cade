/*
 * Mutable value type that pairs a property name with its string value. Because it is a struct,
 * changing a copy leaves the original unchanged.
 */
namespace VALRADOR.Data
{
	public struct DeviceProperty
	{
		string name;
		string value;
		
		public DeviceProperty (string name, string value)
		{
			this.name = name;
			this.value = value;
		}
		
		public string Name { get { return name; } set { name = value; } }
		public string Value { get { return value; } set { this.value = value; } }
	}
}
