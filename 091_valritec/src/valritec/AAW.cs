/*
 * Holds state as public mutable fields, with no methods. Every string starts as null, a starts at
 * -1 and X at 60.
 */
namespace valritec
{
	internal class AAW
	{
		public int a = -1;

		public string o = null;

		public string T = null;

		public string s = null;

		public string C = null;

		public string r = null;

		public string v = null;

		public int X = 60;

		public string Y = null;

		public string e = null;

		public string x = null;

		public string u = null;

		public string H = null;

		public string m = null;

		public string J = null;

		public string D = null;

		/// <summary>
		/// These are static and not readonly, so they are shared by all instances and can be
		/// reassigned.
		/// </summary>
		public static int E = 0;

		public static int t = 1;

		public static int I = 2;
	}
}
