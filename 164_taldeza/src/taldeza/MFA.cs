/*
 * Builds and runs one page of a select against a table. Va reads the connection and query from the
 * "language.service" object. It settles the column list, either as given or built from a
 * ListColumns lookup, and works out the page size and offset from the "rows@next" value. It then
 * puts the columns into the generated query text and passes the parameters in m to w.kY with a new
 * MbI. During the lookup this object goes to w.SC, and its VQ adds each row passed to it to
 * schemaColumns, which the loop after that call reads.
 */
using System;
namespace taldeza {
	/// <summary>
	/// SelectOps
	/// </summary>
	internal class MFA : Mrb, qW, UU
	{
		private MIt connection;
		/// <summary>
		/// Rows gathered by VQ during the column lookup, read once SC has returned.
		/// </summary>
		private Myo<MIt> schemaColumns;
		/// <summary>
		/// Offset of rows already returned: element 0 of the "rows@next" split on a later page,
		/// otherwise 0.
		/// </summary>
		private int pushedRows;
		/// <summary>
		/// Row cap, where -1 or any value of zero or below means no cap. It comes from element 1 of
		/// the "rows@next" split or from the query's LIMIT.
		/// </summary>
		private int limit = -1;

		public string QS()
		{
			string str = "";
			return str;
		} // function

		public void Va(MLN obj)
		{
			w = obj;
			n(w);
			MWq service = (MWq)obj.OX("language.service");
			connection = service.OO("_connection");

			MIt query = service.OO("_query");
			string table = query.YN("table");

			string columns = query.YN("SelectColumns");
			string aliases = query.YN(MrN.k);

			// pushSchema is set for any column list other than "*" or when the connection's LgK.bh
			// setting passes MGL.b. The lookup below runs only when pushSchema is false and
			// "rows@next" passes MGL.Tg.
			bool pushSchema = !columns.Equals("*") || MGL.b(connection.YN(LgK.bh), false);
			bool flag = pushSchema || !MGL.Tg(w.OL("rows@next"));
			// Try and get the schema				
			if(!flag) {
				// Lookup path: asks MFt for ListColumns with a fresh parameter set, then builds
				// the comma-separated list from the collected rows.
				schemaColumns = new Myo<MIt>();
				columns = "";
				MIt ht;
				ht = w.OO();
				string n1qlQuery = t(table, "ListColumns");
				ht.Qk("TableName", table);
				ht.Qk("N1QLQuery", n1qlQuery);
				ht.Qk("PushSchema", "true");
				w.SC(new MFt(), ht, this);
				using (Myp<MIt> columnEnum = schemaColumns.d()) {
					while (columnEnum.MoveNext()) {
						MIt column = columnEnum.Current;
						// A comma goes before every column except the first.
						flag = columns.Equals("");
						if (!flag) {
							columns = columns + ",";
						} // if
						// A column named id in any case is read from the document metadata. For
						// table users and column Id this adds META(`users`).id AS Id.
						flag = column.YN("ColumnName").ToLower().Equals("id");
						if (flag) {
							columns = columns + "META(`" + table + "`).id AS " + column.YN("ColumnName");
						} else {
							// Columns whose other:LeafName contains an underscore go through Mrb.U
							// with both names; all others go through Mrb.I.
							flag = column.YN("other:LeafName").IndexOf("_") >= 0;
							if (!flag) {
								columns = columns + Mrb.I(column.YN("ColumnName"));
							} else {
								columns = columns + Mrb.U(column.YN("ColumnName"), column.YN("other:LeafName"));
							}
						} // if
					} // while
				} // using
			} else {
				columns = Mrb.d(columns);
			} // if
			
			// Limit
			int pagesize = MGL.I(m.YN("pagesize"), 100000);
			// On a later page "rows@next" fails MGL.Tg, and elements 0 and 1 of its '|' split give
			// the offset and the cap.
			flag = MGL.Tg(w.OL("rows@next"));
			if(!flag) {
				pushedRows = MGL.Tk(MGL.h(w.OL("rows@next"), true, '|')[0]);
				this.limit = MGL.Tk(MGL.h(w.OL("rows@next"), true, '|')[1]);
				// Such a page returns without a query when the offset is below the page size.
				if(pushedRows < pagesize) {
					return;
				}
			} else {
				// First page: no offset, and the cap is taken from the query's LIMIT.
				pushedRows = 0;
				schemaColumns = null;
				this.limit = MGL.I(query.YN("LIMIT"), -1);
			} // if
			
			// Stop when a positive cap is reached (cap 50, offset 50), or when there is no cap and
			// the offset is above 0 but below the page size.
			flag = (this.limit > 0 && pushedRows >= this.limit) || (this.limit < 0 && pushedRows > 0 && pushedRows < pagesize);
			if(flag) {
				return;
			} // if
			// Shrink the last page to what the cap leaves: cap 500, offset 200 and page size
			// 100000 give a page of 300.
			flag = (this.limit > 0) && (pagesize > (this.limit - pushedRows));
			if(flag) {
				pagesize = this.limit - pushedRows;
			} // if

			string cq = n(table, "Select", pagesize, pushedRows);
			// The built column list replaces the text only where the generated query contains the
			// exact substring "SELECT *".
			flag = cq.IndexOf("SELECT *") > -1;
			if(flag) {
				cq = cq.Replace("SELECT *", "SELECT " + columns);
			} // if

			m.Qk("TableName", table);
			m.Qk("SelectColumns", columns);
			m.Qk("SelectAliases", aliases);
			m.Qk("PushSchema", "" + pushSchema);
			m.Qk("PushData", "true");
			m.Qk("PushedRows", "" + pushedRows);
			m.Qk("Limit", "" + limit);
			m.Qk("N1QLQuery", cq);
			// cfi is emptied before the query runs, so earlier results are not carried over.
			cfi.Clear();
			w.kY(new MbI(), m);
		} // function

		/// <summary>
		/// Calls w.OY before storing each incoming row.
		/// </summary>
		public void VQ(MIt tq)
		{
			w.OY();
			schemaColumns.Add(tq);
		} // function
	} // class
} // namespace
