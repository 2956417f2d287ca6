/*
 * Holds three flags and four strings set by the constructor, whose argument order differs from the
 * field order; P is never set there and stays null.
 */
namespace cao220y
{
	internal class Cuj
	{
		public Dji<string> P = null;
		public bool K = false;
		public bool I = false;

		public bool J = false;

		public string h = "";
		public string ffx = "";
		public string t = "";
		public string f = "";

		public Cuj(bool kValue, bool iValue, string hValue, string ffxValue, string tValue, string fValue, bool jValue) 
		{
			K = kValue;
			h = hValue;
			I = iValue;
			ffx = ffxValue;
			t = tValue;
			f = fValue;
			J = jValue;
		}
	}
}
