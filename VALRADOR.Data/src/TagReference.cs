/*
 * Builds a reference from a Tag by copying its Id and Name. The parameterless constructor leaves
 * both at their defaults.
 */
namespace VALRADOR.Data
{
	public class TagReference : NamedReference
	{
		public TagReference () {}
		public TagReference (Tag tag) 
		{
			Id = tag.Id;
			Name = tag.Name;
		}
	}
}
