namespace ck150R {
	using System.Web;

	internal class Bsa : Bse, xD, Fo {
		private Bns connection;
		public string EJ() {
			string info = "";
			return info;
		}
		// The main method called by the engine after an UPDATE command is validated.
		public void Pt(BDr command) {
			a = command;
			R(a);		// must call this first.

			Bim languageService = (Bim)command.Gb("language.service");
			connection = languageService.GG("_connection");
			Bns query = languageService.GG("_query");

			string table = query.GetAttr("table");
			string[] columnNames = BHF.T(query.GetAttr(Bsq.cfr), false, '|');
			string[] columnValues = BHF.T(query.GetAttr(Bsq.B), false, '|');

			O.SetAttr("id", query.GetAttr(Bsq.O));		// the id of the document to update

			for (int index = 0; index < columnNames.Length; index++) {
				if (columnNames[index].ToLower().Equals("id")) {
					throw new BDs("CouchbaseException", "ID column (primary key) is read-only.");
				}
				O.SetAttr("columnname#", columnNames[index]);
				O.SetAttr("columnvalue#", columnValues[index]);
			}

			O.SetAttr("TableName", table);

			w.Clear();		// we don't want results from previous operations

			a.JH(new BKx(), O, this);		// PE called for each result

			ReturnResult();		// and complete the operation
		}

		private void ReturnResult() {
			BeB result;
			bool empty = w.j() <= 0;
			if (!empty) {
				result = (BeB)w.j(0);
				a.fP("id", result.d("id"));
				a.fP("successs", result.d("cb:success"));
				a.Gw();
			}
		}

		// Called on each row returned by the update operation.
		public void PE(Bns row) {
			BeB result = ((BnK)row).j();
			w.Add(result);
		}
	}
}
