/*
 * Fourteen string fields default to empty and two flags to false; cTP fills them and PushTables
 * copies them into cjq.
 */
namespace dno150L {
	internal sealed class TableInfo {
		public string J = "";
		public string V = "";
		public string w = "";
		public string i = "";
		public string c = "";
		public string m = "";
		public string R = "";
		public string H = "";
		public string g = "";
		public string l = "";
		public string s = "";
		public string K = "";
		public string a = "";
		public string N = "";

		public bool v = false;
		public bool ckx = false;
	}
}
