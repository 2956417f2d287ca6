/*
 * Holds nine public fields. Each constructor fills a subset, and the six- and seven-argument forms
 * chain to the four-argument one for O, i, C and w. Fields a constructor does not set stay null or
 * false.
 */
using MelmeTro;

namespace fx230n
{
	internal class HGN
	{
		public HGN()
		{
		}

		public HGN(string jValue)
		{
			this.j = jValue;
		}

		public HGN(string oValue, string iValue, string cValue, string wValue)
		{
			this.O = oValue;
			this.i = iValue;
			this.C = cValue;
			this.w = wValue;
		}

		public HGN(string jValue, string oValue, string iValue, string cValue, string wValue, string bValue, bool aFlag) : this(oValue, iValue, cValue, wValue)
		{
			this.j = jValue;
			this.B = bValue;
			this.A = aFlag;
		}

		public HGN(string oValue, string iValue, string cValue, string wValue, string kValue, string mValue) : this(oValue, iValue, cValue, wValue)
		{
			this.k = kValue;
			this.M = mValue;
		}

		public string i;

		public string O;

		public string C;

		public string w;

		public string j;

		public string B;

		public bool A;

		public string M;

		public string k;
	}
}
