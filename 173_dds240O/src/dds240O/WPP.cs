/*
 * Holds a string and a flag set together at construction; E() and m() return them, defaulting to
 * empty and false.
 */
namespace dds240O
{
	internal sealed class WPP
	{
		private string v = "";

		private bool U = false;

		public WPP()
		{
		}

		public WPP(string s, bool flag)
		{
			v = s;
			U = flag;
		}

		public string E()
		{
			string str;
			str = v;
			return str;
		}

		public bool m()
		{
			bool flag;
			flag = U;
			return flag;
		}
	}
}
