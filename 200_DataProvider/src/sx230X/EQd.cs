/*
 * MySQL dialect: it is built on a new EId, and lp returns a fresh copy of itself.
 */
namespace sx230X
{
	internal sealed class EQd : EIR
	{
		public EQd()
			: base(new EId())
		{
			n(EIB.D.i());
		}

		public override string lV()
		{
			string text = "MySQL";
			return text;
		}

		public override EIR lp()
		{
			EIR dialect = new EQd();
			return dialect;
		}
	}
}
