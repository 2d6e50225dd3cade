namespace VALRADOR.Data
{
	/// <summary>
	/// The kind of data a file in a sweep holds, as FileExtensions tells it from the extension.
	/// </summary>
	public enum SiteDataType
	{
		None,
		Trace,
		Image,
		Audio,
		Signal
	}
}
