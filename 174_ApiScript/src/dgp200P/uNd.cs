/*
 * Analyzer that calls H(lXW.Full) before base.gU, then rejects every comparison with lXW.Partial.
 * A function expression is passed to L and refused without a call to H.
 */
namespace dgp200P
{
	internal sealed class uNd : Ju
	{
		protected internal override bool gw(lTI i)
		{
			H(lXW.Partial);
			L(i);
			return false;
		}
		public override Jh gU(lXo e)
		{
			H(lXW.Full);
			Jh span = base.gU(e); 
			return span;
		}
		protected internal override bool gS(lTE e)
		{
			if (e is lru)
			{
				L(e);
				return false;
			}
			return base.gS(e);
		}

	}
}
