using System;
using System.Collections.ObjectModel;

namespace VALRADOR.Data
{
	/// <summary>
	/// The product a remote device is.
	/// </summary>
	public enum RemoteProductType
	{
		Unknown
	}

	/// <summary>
	/// The remote protocols a device answers.
	/// </summary>
	[Flags]
	public enum RemoteProtocolSupport
	{
		None = 0
	}

	/// <summary>
	/// What a RemoteFileSystemItem is.
	/// </summary>
	[Flags]
	public enum ItemFlags
	{
		None = 0,
		Folder = 1,
		Device = 2
	}

	/// <summary>
	/// The children of a RemoteFileSystemItem.
	/// </summary>
	public class RemoteFileSystemItemCollection : ObservableCollection<RemoteFileSystemItem>
	{
	}
}

namespace VALRADOR.Data.Annotations
{
	/// <summary>
	/// Marks a method that raises PropertyChanged for the property name it is given.
	/// </summary>
	[AttributeUsage (AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
	{
	}
}
