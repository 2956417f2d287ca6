/*
 * Expression set with kind -99 whose lookups compare candidates exactly as given, with no
 * rewriting.
 */
namespace QueryRewriting
{
	internal sealed class LenientExpressionSet : ExpressionSet
	{
		public LenientExpressionSet(IWriterCursor cursor)
			: base(-99, cursor)
		{
		}

		public override bool ContainsCandidate(IObjectHolder2 candidate)
		{
			return ContainsKey(candidate);
		}
	}
}
