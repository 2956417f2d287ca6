namespace ck150R {
	using System.Web;

	internal class Bsv : Bse, xD {
		private string tableName;
		public string EJ() {
			string info = "";

			return info;
		}
		// The main method called by the engine after a ListColumns command is validated.
		public void Pt(BDr command) {
			a = command;
			R(a);		// must call this first.

			Bim languageService = (Bim)command.Gb("language.service");
			Bns query = languageService.GG("_query");

			tableName = O.GetAttr("tablename");

			string columnsQuery = base.N(tableName, "ListColumns");            // N1QL builder

			O.SetAttr("TableName", tableName);
			O.SetAttr("N1QLQuery", columnsQuery);
			O.SetAttr("PushSchema", "true");

			w.Clear();			// we don't want results from previous operations
			a.fw(new BKr(), O);
		}
	}
}
