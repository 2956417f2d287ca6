/*
 * Holds thirteen public string fields, each starting as an empty string rather than null, and has
 * no behavior of its own.
 */
namespace valritec
{
	internal sealed class AWZ
	{
		public string X = "";
		public string g = "";
		public string k = "";
		public string h = "";
		public string y = "";
		public string v = "";
		public string r = "";
		public string f = "";
		public string w = "";
		public string b = "";
		public string A = "";
		public string L = "";
		public string S = "";
	}
}
