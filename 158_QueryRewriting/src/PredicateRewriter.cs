/*
 * Turns an EQ JoinSource without u() into an IN JoinSource over the same D() and q(), and an NE
 * one with u() into NOT of that IN form. Everything else goes to the base rewrite.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class PredicateRewriter : BaseRewriter
	{
		protected override TableRef Rewrite(TableRef condition)
		{
			if (condition is JoinSource source)
			{
				if (source.W() == ComparisonOp.EQ && !source.u())
					return new JoinSource(source.D(), source.q(), false, ComparisonOp.IN);
				if (source.W() == ComparisonOp.NE && source.u())
					return new NotNode(new JoinSource(source.D(), source.q(), false, ComparisonOp.IN));
			}
			return base.Rewrite(condition);
		}
	}
}
