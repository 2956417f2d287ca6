/*
 * Plain data holder that pairs a Name and a Value string with their MetaOwner.
 */
namespace QueryEngine
{
	internal class MetaRecord
	{
		public string Name;

		public string Value;

		public MetaOwner Owner;
	}
}
