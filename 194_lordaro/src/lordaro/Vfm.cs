namespace lordaro
{
	using System.Security;

	using MelmeTroClr;

	internal class Vfm
	{
		public string N;

		public string U;

		public string A;

		public string V;

		public string W;

		public string I;

		public bool y;

		public string e;

		public string g;

		public Vfm()
		{
		}

		public Vfm(string wValue)
		{
			W = wValue;
		}

		public Vfm(string nValue, string uValue, string aValue, string vValue)
		{
			N = nValue;
			U = uValue;
			A = aValue;
			V = vValue;
		}

		public Vfm(string wValue, string nValue, string uValue, string aValue, string vValue, string iValue, bool yValue)
			: this(nValue, uValue, aValue, vValue)
		{
			W = wValue;
			I = iValue;
			y = yValue;
		}

		public Vfm(string nValue, string uValue, string aValue, string vValue, string gValue, string eValue)
			: this(nValue, uValue, aValue, vValue)
		{
			g = gValue;
			e = eValue;
		}
	}
}
