namespace ck150R {
	using System.Web;

	internal class Bsm : Bse, xD, Fo {
		private Bns connection;
		public string EJ() {
			string info = "";
			return info;
		}
		// The main method called by the engine after an INSERT command is validated.
		public void Pt(BDr command) {
			a = command;
			R(a);		// must call this first.

			Bim languageService = (Bim)command.Gb("language.service");
			connection = languageService.GG("_connection");
			Bns query = languageService.GG("_query");

			string table = query.GetAttr("table");
			string[] columnNames = BHF.T(query.GetAttr(Bsq.m), false, '|');
			string[] columnValues = BHF.T(query.GetAttr(Bsq.u), false, '|');

			for (int index = 0; index < columnNames.Length; index++) {
				string name = columnNames[index];
				string value = columnValues[index];
				if (name.ToLower().Equals("id")) {		// the document id is passed separately
					O.SetAttr("id", value);
				} else {
					O.SetAttr("columnname#", name);
					O.SetAttr("columnvalue#", value);
				}
			}

			O.SetAttr("TableName", table);

			w.Clear();		// we don't want results from previous operations

			a.JH(new BKW(), O, this);		// PE called for each result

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

		// Called on each row returned by the insert operation.
		public void PE(Bns row) {
			BeB result = ((BnK)row).j();
			w.Add(result);
		}
	}
}
