/*
 * INSERT statement form with a settable schema field; XX() always returns true.
 */
namespace djo160V
{
	internal sealed class jsU : UM, jsF
	{
		public string l;

		public jsU(sV parser) : base(parser)
		{
			this.l = null;
		}

		public string Xf()
		{
			return this.l;
		}

		public void XX(string schema)
		{
			this.l = schema;
		}

		public bool XX()
		{
			return true;
		}
	}
}
