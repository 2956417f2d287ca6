/*
 * Mutable holder for one query flag: whether results are distinct.
 */
namespace QueryRewriting
{
	public sealed class QueryFlags2
	{
		public bool Distinct;
	}
}
