/*
 * Holds settings as public fields. Both constructors set N to 0, b to 3 and J to an empty map; the
 * string constructor also stores its argument in p.
 */
using System.Security.Cryptography.X509Certificates;

namespace EvdeFen.ODBCm.Snowflake
{
	internal class GTB
	{
		public GTB()
		{
			this.N = 0;
			this.b = 3;
			this.J = new VBG<string, string>();
		}

		public GTB(string value)
		{
			this.p = value;
			this.N = 0;
			this.b = 3;
			this.J = new VBG<string, string>();
		}

		public GTE j;

		public VBG<string, string> J;

		public string B;

		public string u;

		public string f;

		public string d;

		public string C;

		public string I;

		public string x;

		public bool dcg;

		public int b;

		public int N;

		public string p;

		public string H;

		public bool E;

		public string[] m;

		public string[] dch;

		public VBG<string, string>[] dci;
	}
}
