/*
 * Wraps one ERh expression as an Eva condition. TA and TO always return false, its evaluated value
 * is always EpY.E(), and TB does nothing.
 */
namespace sx230X
{
	internal sealed class EvN : Eva
	{
		private readonly ERh expression;
		public EvN(ERh expression)
		{
			this.expression = expression;
		}
		public override void BZ(EIx visitor)
		{
			visitor.SA((Eva)this);
		}
		public override bool TA()
		{
			bool returning__ = false;
			return returning__;
		}
		public override EpY TR()
		{
			EpY returning__ = EpY.E();
			return returning__;
		}
		public override bool TO()
		{
			bool parameter0 = false;
			return parameter0;
		}
		public override void TB()
		{
		}
		public ERh v()
		{
			return this.expression;
		}
		public override object lG()
		{
			// The clone receives the same expression reference that this node holds.
			object returnObj = new EvN(this.v());
			return returnObj;
		}
	}
}
