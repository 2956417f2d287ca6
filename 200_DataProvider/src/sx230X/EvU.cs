/*
 * Represents a COMMIT statement node. The parsing constructor consumes the COMMIT keyword and
 * requires the next token to pass P(); otherwise it throws a QueryException that names that token.
 */
namespace sx230X
{
	public class EvU : EII
	{
		public EvU(IU context) : base(context)
		{
		}
		public override void BZ(EIx visitor)
		{
		}
		public EvU(ERs SqlTokenizerSqlPlus, IU context) : base(context)
		{
			SqlTokenizerSqlPlus.a("COMMIT");
			ERm next = SqlTokenizerSqlPlus.d();
			if(!next.P())
			{
				throw EKU.a("QueryException", "Unexpected token encountered: [{0}].", new object[] { next.A });
			}
		}
		public override object lG()
		{
			// Builds an instance with a null context, then takes this node's state through Sy.
			EvU result = new EvU((IU)null);
			result.Sy(this);
			return result;
		}
		protected override void Sy(EII source)
		{
			base.Sy(source);
		}
	}
}
