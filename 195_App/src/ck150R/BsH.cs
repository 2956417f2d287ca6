namespace ck150R {
	using System.Web;

	internal class BsH : Bse, xD {
		public string EJ() {
			string info = "";
			return info;
		}
		// The main method called by the engine after a ListTables command is validated.
		public void Pt(BDr command) {
			a = command;
			R(a);		// must call this first.

			w.Clear();		// we don't want results from previous operations

			a.fw(new BKa(), O);		// List Tables
		}
	}
}
