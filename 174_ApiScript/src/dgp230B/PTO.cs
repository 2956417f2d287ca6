/*
 * Represents a COMMIT statement read from a PNj. It visits nothing and copies only base state.
 */
using dgq230Bj;
using dp8B;

namespace dgp230B
{
	public class PTO : PHR
	{
		public PTO(Hs context) : base(context)
		{
		}

		public override void TN(PHI visitor)
		{
			return;
		}

		public PTO(PNj parser, Hs context) : base(context)
		{
			// After t("COMMIT"), the next token from X() must pass J(). Any other token raises a
			// QueryException that quotes its cik.
			parser.t("COMMIT");
			PNP token = parser.X();
			if (!token.J())
			{
				string errorCode = "QueryException";
				string message = "Unexpected token encountered: [{0}].";
				object[] arguments = new object[1];
				arguments[0] = token.cik;
				throw PFa.q(errorCode, message, arguments);
			}
		}

		public override object Ag()
		{
			PTO copy = new PTO((Hs)null);
			copy.TA(this);
			object result = copy;
			return result;
		}

		protected override void TA(PHR source)
		{
			base.TA(source);
		}
	}
}
