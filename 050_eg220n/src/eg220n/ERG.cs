/*
 * Wraps a query so it can stand as an expression value. Po is always false, Pl returns EqD.w(),
 * and cloning also clones the wrapped query.
 */
namespace eg220n
{
	internal sealed class ERG : EID
	{
		public ERG(ERR query)
		{
			this.query = query;
		}

		public ERR i()
		{
			ERR result = this.query;
			return result;
		}

		public override bool Po()
		{
			bool result = false;
			return result;
		}

		public override EqD Pl()
		{
			EqD result = EqD.w();
			return result;
		}

		public override object XS()
		{
			return new ERG((ERR)this.query.XS());
		}

		protected override void vJ(EID source)
		{
		}

		private readonly ERR query;
	}
}
