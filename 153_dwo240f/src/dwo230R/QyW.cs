/*
 * Scans a JSON stream to find the repeat-element paths that mark tables, then outputs one item per
 * path found. Exec reads RowScanDepth and DataModel, creates a QyR reader registered with this
 * object, and parses the "uri" input through F. During parsing, each table path the reader pushes
 * reaches jt, which counts rows and adds new paths to repeatElements. After parsing, a stored
 * error is rethrown, "/json" is used when no path was found, and each path is pushed with a
 * "repeatelement" attribute.
 */
namespace dwo230R {
	using MelmeTro;

	/*
	   JSONStreamTables - Parses a list of Table Names from a JSON stream.
	*/
	internal class QyW: Qya, MelmeTro.RSBOperation, Qv {
		public string Info(){
			string info = "";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context){
			// Row scanning is capped only when rowScanDepth is above zero, because jt tests
			// rowScanDepth > 0.
			rowScanDepth = KK.Rs(context.GetInput("RowScanDepth"), 100);
			string model = KK.Rx(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
			// The DataModel text maps to 0, 1 or 2, and any other value throws before parsing
			// starts; only model 0 makes jt skip nested paths.
			if (model.Equals("DOCUMENT")) {
				dataModel = 0;
			} else if (model.Equals("FLATTENEDDOCUMENTS")) {
				dataModel = 1;
			} else if (model.Equals("RELATIONAL")) {
				dataModel = 2;
			} else {
				throw new MelmeTro.RSBException("JSONStreamTablesParser", "Invalid DataModel specified: " + model);
			}

			g = new QyR(context);
			g.E(this);

			((QyR)g).I(KK.Rx(context.GetInput("tableidentificationoptions"), ""));
			g.k(KK.Rx(context.GetInput("jsonformat"), "JSON"));

			// Pass any query parameters (via maps) that we were told for resultcodepath, resultsuccesscode, or errormsgxpath.
			jNy parameters = new jNy();
			if (!KK.aG(context.GetInput("resultcodexpath"))) {
				parameters.W(context.GetInput("resultcodexpath"), "resultcodexpath");
			}
			if (!KK.aG(context.GetInput("resultsuccesscode"))) {
				parameters.W(context.GetInput("resultsuccesscode"), "resultsuccesscode");
			}
			if (!KK.aG(context.GetInput("errormsgxpath"))) {
				parameters.W(context.GetInput("errormsgxpath"), "errormsgxpath");
			}
			g.R("");
			this.F(context, context.GetInput("uri", 0));
			// An error kept in E during parsing is rethrown here, before any table item is pushed.
			if (E != null){
				throw E;
			}
			// When no table is found, the whole document is reported as the single table "/json".
			if (repeatElements.hK() == 0) {
				repeatElements.Add("/json");
			}

			for (int k = 0; k < repeatElements.hK(); k++) {
				MelmeTro.RSBItem item = context.GetOutputItem();
				item.ClearAttrs("*");
				item.SetAttr("repeatelement", repeatElements.iu(k));
				context.PushItem();
			}
		}

		public void jt(MelmeTro.RSBContext context){
			rowCount++;
			// Once the count passes the cap, p() is called and the row is not inspected; with a
			// depth of 100, the 101st row triggers this.
			if (rowScanDepth > 0 && rowCount > rowScanDepth) {
				this.p();
			} else {
				if (!repeatElements.Contains(context.GetOutputItem().GetAttr("repeatelement"))) {
					if (dataModel == 0) {
						if (repeatElements.hK() == 0) {
							repeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
						} else {
							// document mode: only repeatelements that don't start with another repeatelement should be included.
							string[] known = (string[]) repeatElements.o(typeof (string));
							bool isNew = true;
							foreach (string existing in known) {
								// Adding "/" stops false matches: a known "/json/a" hides
								// "/json/a/b" but not "/json/ab". Only paths found earlier are
								// checked, so a shorter path found later does not remove longer
								// ones already stored.
								if (context.GetOutputItem().GetAttr("repeatelement").StartsWith(existing + "/")) {
									isNew = false;
									break;
								}
							}

							if (isNew) {
								repeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
							}
						}
					} else {
						repeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
					}
					// ensure the table list doesn't grow too big, and we don't do unnecessary allocations first
					if (repeatElements.hK() > 100000) {
						this.p();
						throw new MelmeTro.RSBException("JsonTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
					}
				}
			}
		}
		internal int rowScanDepth = 0;
		internal int dataModel = 0;
		internal BmU<string> repeatElements = new BmU<string>();
		internal int rowCount = 0;
	}
}
