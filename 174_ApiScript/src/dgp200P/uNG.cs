/*
 * Rewrites an equality test against a null literal, x = NULL, into (x = NULL) OR (x IS NULL);
 * other comparisons are returned as they are, and other nodes go to base.FV.
 */
namespace dgp200P
{
	internal sealed class uNG : rE
	{
		private static lEN nullLiteral = new lEN(lEh.f());
		protected override lTX FV(lTX b)
		{
			if (!(b is lTo))
			{
				return base.FV(b);
			}

			lTo comparison = (lTo) b;

			if (comparison.L() == lhz.Equal && comparison.u().YF())
			{
				lEh literal = comparison.u().Yh();
				if (literal.a() == lET.Null)
				{
					lTo isNullCheck = new lTo(comparison.i(), lhz.Is, nullLiteral);
					return(new lTK(comparison, lrG.Or, isNullCheck));
				}
			}

			return comparison;
		}
	}
}
