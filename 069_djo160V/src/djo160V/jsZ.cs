/*
 * DELETE statement form with a settable schema in L; XX() always returns true.
 */
namespace djo160V
{
	internal sealed class jsZ : UO, jsF
	{
		public string L;

		public jsZ(sV parser) : base(parser)
		{
			this.L = null;
		}

		public string Xf()
		{
			return this.L;
		}

		public void XX(string schema)
		{
			this.L = schema;
		}

		public bool XX()
		{
			return true;
		}
	}
}
