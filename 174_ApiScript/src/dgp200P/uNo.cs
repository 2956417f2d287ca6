/*
 * Rewrites a negated LIKE against a null literal, NOT (x LIKE NULL), into NOT (x LIKE NULL) OR (x
 * IS NULL), keeping the whole negation as the left operand.
 */
namespace dgp200P
{
	internal sealed class uNo : rE
	{
		private static lEN nullLiteral = new lEN(lEh.f());
		protected override lTX FV(lTX b)
		{
			if (!(b is lTd))
			{
				return base.FV(b);
			}

			lTd negation = (lTd) b;

			if (!(negation.i() is lTo))
			{
				return base.FV(b);
			}

			lTo comparison = (lTo) negation.i();
				
			if (comparison.L() == lhz.Like && comparison.u().YF())
			{
				lEh literal = comparison.u().Yh();
				if (literal.a() == lET.Null)
				{
					lTo isNullCheck = new lTo(comparison.i(), lhz.Is, nullLiteral);
					return(new lTK(b, lrG.Or, isNullCheck));
				}
			}

			return comparison;
		}
	}
}
