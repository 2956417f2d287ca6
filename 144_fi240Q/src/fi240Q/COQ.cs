/*
 * Supplies the OLF variant named MySQLNoOffset, built from OYU.N.u() with L(false) applied; COU
 * registers it with FOh.
 */
namespace fi240Q
{
    internal sealed class COQ : OLF
    {
        public COQ()
            : base(null)
        {
            OYU options = OYU.N.u();
            options.L(false);
            this.RN(options);
        }

		public override string ba()
		{
			string name = ("MySQL" + "NoOffset");
			return name;
		}

		public override OLF bi()
		{
			OLF copy = new COQ();
			return copy;
		}
    }
}
