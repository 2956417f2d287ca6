/*
 * An empty class; TableReference2 keeps one per reference and shares it across clones.
 */
namespace QueryEngine
{
	internal class QueryMetadata
	{
		public QueryMetadata()
		{
		}
	}
}
