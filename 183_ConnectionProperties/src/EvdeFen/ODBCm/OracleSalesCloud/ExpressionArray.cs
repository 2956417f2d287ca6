/*
 * Holds an array of expressions as one Cov; pr always reports false, and pG builds a new wrapper
 * around the same array reference, so the elements themselves are not cloned.
 */
namespace EvdeFen.ODBCm.OracleSalesCloud
{
	/// <summary>
	/// Holds a fixed list of expressions
	/// </summary>
	sealed class ExpressionArray : Cov
	{
		private readonly Cov[] expressions;

		public ExpressionArray(Cov[] expressions)
		{
			this.expressions = expressions;
		}

		public Cov[] GetExpressions()
		{
			return expressions;
		}

		public override bool pr()
		{
			return false;
		}

		public override CmA pB()
		{
			return CmA.D();
		}

		public override object pG()
		{
			ExpressionArray n = new ExpressionArray(expressions);
			n.pz(this);
			return n;
		}

		protected override void pz(Cov o)
		{
		}
	}
}
