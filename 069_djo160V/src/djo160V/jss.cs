/*
 * UPDATE statement form with a settable schema in V; XX() always returns true.
 */
namespace djo160V
{
	internal sealed class jss : sB, jsF
	{
		public string V;

		public jss(sV parser) : base(parser)
		{
			this.V = null;
		}

		public string Xf()
		{
			return this.V;
		}

		public void XX(string schema)
		{
			this.V = schema;
		}

		public bool XX()
		{
			return true;
		}
	}
}
