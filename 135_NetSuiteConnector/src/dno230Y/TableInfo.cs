/*
 * Plain holder for one table's metadata, filled by qJX from provider rows or custom-record
 * listings and written out as one schema row.
 */
using dno230Y;

namespace dno230Y {
	internal sealed class TableInfo
	{
		public string j = "";

		public string X = "";

		public string I = "";

		public string Q = "";

		public string g = "";

		public string D = "";

		public string T = "";

		public string a = "";

		public string U = "";

		public string S = "";

		public string v = "";

		public string l = "";

		public string p = "";

		public string c = "";

		public string h = "";

		public bool N = false;

		public bool x = false;

		public bool W = false;
	}
}
