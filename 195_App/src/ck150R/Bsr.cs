namespace ck150R {
	using System.Web;

	internal class Bsr : Bse, xD, Fo {
		private BDr command;
		public string EJ() {
			string info = "";

			return info;
		}
		// The main method called by the engine after a TestConnection command is validated.
		public void Pt(BDr request) {
			command = request;
			R(command);		// must call this first.

			string uri = F(null, "ListTables");
			O.SetAttr("uri", uri);
			O.SetAttr("repeatelement", "/");

			w.Clear();

			command.JH(new BsF(), O, this);
		}
		// Called on each row returned by the request; nothing needs to be done with it.
		public void PE(Bns row) {
		}
	}
}
