namespace ck150R {
	using System.Web;

	internal class BsT : Bse, xD, Fo {
		private Bns connection;
		public string EJ() {
			string info = "";
			return info;
		}
		// The main method called by the engine after a DELETE command is validated.
		public void Pt(BDr command) {
			a = command;
			R(a);		// must call this first.

			Bim languageService = (Bim)command.Gb("language.service");
			connection = languageService.GG("_connection");
			Bns query = languageService.GG("_query");

			string table = query.GetAttr("table");

			O.SetAttr("id", query.GetAttr(Bsq.P));		// copy the id of the document to delete into the command
			O.SetAttr("TableName", table);

			w.Clear();		// we don't want results from previous operations

			a.JH(new BKg(), O, this);		// PE called for each result

			ReturnResult();		// and complete the operation
		}

		private void ReturnResult() {
			BeB result;
			bool empty = w.j() <= 0;
			if (!empty) {
				result = (BeB)w.j(0);

				E_Return();
			}
		}

		private void E_Return() {
			a.Gw();
		}

		// Called on each row returned by the delete operation.
		public void PE(Bns row) {
			BeB result = ((BnK)row).j();
			w.Add(result);
		}
	}
}
