namespace ck150R {
	using System.Web;
	using System;

	internal class BsW : Bse, xD, Fo {
		private Bns connection;
		private int pushedRows = 0;				// used to track page offsets
		private BTe<Bns> columns = null;		// columns found by ListColumns for a SELECT *
		private int limit = -1;
		public string EJ() {
			string info = "";
			return info;
		}
		// The main method called by the engine after a SELECT command is validated.
		public void Pt(BDr command) {
			a = command;
			R(a);		// must call this first.

			Bim languageService = (Bim)command.Gb("language.service");
			connection = languageService.GG("_connection");
			Bns query = languageService.GG("_query");

			string table = query.GetAttr("table");

			string selectColumns = query.GetAttr("SelectColumns");
			string selectAliases = query.GetAttr( Bsq.v );


			bool pushSchema = !selectColumns.Equals("*") || BHF.ss(connection.GetAttr("QueryPassthrough"), false);

			// For SELECT * on the first page, build the column list from the ListColumns results
			if (!pushSchema && BHF.qd(a.GC("rows@next"))) {
				this.columns = new BTe<Bns>();
				selectColumns = "";

				Bns listColumns = a.GG();

				string columnsQuery = base.N(table, "ListColumns");

				listColumns.SetAttr("TableName", table);
				listColumns.SetAttr("N1QLQuery", columnsQuery);
				listColumns.SetAttr("PushSchema", "true");

				a.JH(new Bsv(), listColumns, this);       // ends up in PE() where it records the column schema found by ListColumns

				BTq<Bns> columnEnumerator = this.columns.Y();		// iterates the ListColumns results and adds them to the select clause.
				try {
					while (columnEnumerator.MoveNext()) {
						Bns column = columnEnumerator.Current;
						if (!selectColumns.Equals("")) {
							selectColumns += ",";
						}

						if (column.GetAttr("ColumnName").ToLower().Equals("id")) {        // built-in document id
							selectColumns += "META(`" + table + "`).id AS " + column.GetAttr("ColumnName");
						} else if(column.GetAttr("other:LeafName").IndexOf("_") < 0) {
							selectColumns += Bse.B(column.GetAttr("ColumnName"));
						} else {
							selectColumns += Bse.A(column.GetAttr("ColumnName"), column.GetAttr("other:LeafName"));
						}
					}
				} finally {
					if (columnEnumerator != null) {
						((IDisposable)columnEnumerator).Dispose();
					}
				}
			} else {
				selectColumns = Bse.F(selectColumns);
			}

			int pageSize = BHF.V(O.GetAttr("pagesize"), 100000);

			if (!BHF.qd(a.GC("rows@next"))) { // we are paging
				this.pushedRows = BHF.qC(BHF.T(a.GC("rows@next"), true, '|')[0]);
				this.limit = BHF.qC(BHF.T(a.GC("rows@next"), true, '|')[1]);
				if (this.pushedRows < pageSize) {
					return;		// the previous page was not full, so there is nothing more to fetch
				}
			} else {
				// first page
				this.pushedRows = 0;
				this.columns = null;

				this.limit = BHF.V(query.GetAttr("LIMIT"), -1);
			}

			// rebuild the query, enacting paging and the limit
			if ((this.limit <= 0 || this.pushedRows < this.limit) && (this.limit >= 0 || this.pushedRows <= 0 || !(this.pushedRows < pageSize))) {
				if (this.limit > 0 && pageSize > (this.limit - this.pushedRows)) {	// We have a limit. so enact it.
					pageSize = this.limit - this.pushedRows;
				}
				
				String selectQuery = base.C(table, "Select", pageSize, this.pushedRows);

				if (selectQuery.IndexOf("SELECT *") > -1) {
					selectQuery = selectQuery.Replace("SELECT *", "SELECT " + selectColumns);
				}
				O.SetAttr("TableName", table);
				O.SetAttr("SelectColumns", selectColumns);
				O.SetAttr("SelectAliases", selectAliases);
				O.SetAttr("PushSchema", pushSchema.ToString());
				O.SetAttr("PushData", "true");
				O.SetAttr("PushedRows", this.pushedRows.ToString());
				O.SetAttr("Limit", this.limit.ToString());
				O.SetAttr("N1QLQuery", selectQuery);

				w.Clear();			// we don't want results from previous SELECTS

				a.fw(new BKr(), O);
			}
		}

		public void PE(Bns row) {		// called on each row returned by ListColumns
			a.Gw();

			this.columns.Add(row);
		}
	}
}
