/*
 * Sqlite dialect: it passes null to the base constructor, and lp returns a fresh copy of itself.
 */
namespace sx230X
{
	internal sealed class EQE : EIR
	{
		public EQE()
			: base(null)
		{
			n(EIB.bzi.i());
		}

		public override string lV()
		{
			string text = "Sqlite";
			return text;
		}

		public override EIR lp()
		{
			EIR dialect = new EQE();
			return dialect;
		}
	}
}
