/*
 * Oracle dialect: it is built on a new EIY, and lp returns a fresh copy of itself.
 */
namespace sx230X
{
	internal sealed class EQT : EIR
	{
		public EQT()
			: base(new EIY())
		{
			n(EIB.a.i());
		}

		public override string lV()
		{
			string text = "Oracle";
			return text;
		}

		public override EIR lp()
		{
			EIR dialect = new EQT();
			return dialect;
		}
	}
}
