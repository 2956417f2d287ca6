/*
 * Writes rows to a worksheet with PATCH requests sent through g.vc and ODq. Without a batch
 * source, it either hands the command to Ofb or targets the row after b() and sends one row. With
 * a batch source, InsertBatch reads the stored rows into a grid and sets dck to their range. It
 * then sends them in one body, {values:...}, and writes a LastResultInfo table with one success
 * row per response. Yu assigns increasing Ids from the first response's rss:rowIndex, and it
 * either emits each row or buffers it for the batch.
 */
using System;
using EvdeFen;
using System.Data.SqlTypes;
using System.Data.Odbc;
using EvdeFen.ODBCm;
namespace EvdeFen.ODBCm.ExcelOnline
{
	///<summary>
    ///Inserts rows into a worksheet, singly or as a batch.  
	///</summary>
	class ODJ : OWp, ry, iM {
		/// <summary>
		/// Set before InsertBatch runs; it tells Yu whether to buffer results or emit them at once.
		/// </summary>
		private bool batchMode = false;
		/// <summary>
		/// Filled by Yu and read by InsertBatch after g.vc returns.
		/// </summary>
		private JiJ<JrZ> results = new JiJ<JrZ>();
		/// <summary>
		/// -1 until the first response; after that it counts up. For example, an rss:rowIndex of 9
		/// yields Ids 10, 11, 12 and so on.
		/// </summary>
		private int nextRowIndex = -1;
		public void Qm(Jgl command) {
			U(command); //do not remove
			// INSERT with a range is rejected with code 500.
			if (G != null) { throw ODg.e("500", "[{0}] statement with range is not supported", "INSERT"); }
			
			dcc.NY("repeatelementxpath", "/json/values[i]");
			dcc.NY("pushprefix", "excel");
			dcc.NY("requesttype", "PATCH");
			dcc.NY("elementpath#", "json/rowIndex");
			dcc.NY("elementname#", "rss:rowIndex");
			
			q(dcc, dce);
			
			
			if ((dcd.P() == null) || (dcd.P().j() == null)) {
				// When Ofb.F rejects the command's uR(), the command is handed to a new Ofb for
				// this object, and nothing is sent.
				if (!Ofb.F(command.uR())) {
					command.hK(new Ofb((ry)this));
					return;
				}
				string worksheetsUrl = q((string)null) + "/items/" + i + "/workbook/worksheets/";
				// Targets the row after the value b returns; for example, 40 gives row 41.
				int row = b(g, dcc, worksheetsUrl, dci) + 1;
				C(row);
				string postData = s(row);
				dcc.NY("url", worksheetsUrl + dci + "/" + dck);
				dcc.NY("postdata", postData);
				g.vc(new ODq(), dcc, this);
				return;
			}
			batchMode = true;
			try {
				InsertBatch();  
			} 
			catch (Exception ex) {
				// Any failure in the batch is rethrown as a yl with code 500, carrying the text of
				// the original exception.
				throw new yl("500", Ts.Lb("Batch {0} failed.", "Insert") + " " + Ts.ud(ex));
			}
		}
		private void InsertBatch() {
			string tableName = ((HDg)dcd.P().j()).T();
			ui store = h.vo();
			ur rows = store.Qu(new Hsg(tableName));
			JiX json = new JiX();
			if ((rows != null) && (rows.Yg() > 0)) {
				JfK<int, OWp.GG> values = new Jff<int, OWp.GG>();
				uq reader = new uq(rows, dcd.P().j().dA(), dcd.P().dA(), dcd.P().dm(), (DO)h);
				// Reads until rows.YQ() returns false, keying each row by its position.
				for (int p = 0; rows.YQ(); p++) {
					OWp.GG rowValues = M(reader, rows, -1);
					values.QR(p, rowValues);
				}
				string worksheetsUrl = q((string)null) + "/items/" + i + "/workbook/worksheets/";
				int firstRow = b(g, dcc, worksheetsUrl, dci) + 1;
				OWp.Gi grid = new OWp.Gi(values);
				// For example, a first row of 41 and 3 stored rows call e(41, 2).
				dck = grid.e(firstRow, rows.Yg() - 1);
				string valuesJson = H(grid);
				json.uQ("{");
				json.uQ(Ts.Ly("values", true)).uQ(":");
				json.uQ(valuesJson);
				json.uQ("}");
			}
			// When rows is null or empty, the body stays empty and dck keeps its earlier value,
			// yet the request below is still sent.
			string url = q((string)null) + "/items/" + i + "/workbook/worksheets/" + dci + "/range(address='" + dck + "')";
			dcc.NY("url", url);
			dcc.NY("postdata", json.ToString());
			g.vc(new ODq(), dcc, this);

			HpO[] columns = new HpO[1];
			string[] keys = new string[1];
			keys[0] = "id";
			columns[0] = new HpO("id", 11, 7);
			try {
				store.Qm("LastResultInfo");
				store.Ql(columns);
			}
			catch (Exception ex) {
				throw new yl("", JCu.T(ex));
			}
			// One LastResultInfo row is written per buffered response; Success is "True" only when
			// the message is empty, and the id is copied over.
			for (int n = 0; n < results.k(); n++) {
				JrZ result = results.w(n);
				JrZ row = g.uo();
				string message = result.hS("message");
				row.NY("ErrorMessage", message);
				row.NY("Success", Ts.Jz(message) ? "True" : "False");
				for (int col = 0; col < keys.Length; col++) {
					if (!Ts.Jz(keys[col])) {
						row.NY(columns[col].I(), result.hS(keys[col]));
					}
				}
				try {
					store.P("LastResultInfo", row);
				}
				catch (Exception ex) {
					throw new yl("", JCu.T(ex));
				}
			}
			try {
				// Each store step rethrows its failure as a yl built from JCu.T(ex).
				store.Qm(tableName);
			}
			catch (Exception ex) {
				throw new yl("", JCu.T(ex));
			}
		}
		public void Yu(JrZ response) {
			if (nextRowIndex < 0) {
				nextRowIndex = Ts.yL(response.hS("rss:rowIndex"), 0) + 1;
			}
			// Every response gets the next Id, in both single and batch mode.
			g.gE("Id", "" + nextRowIndex++);
			if (batchMode) {
				JrZ result = g.uo();
				result.hf(true);
				// In batch mode, the current g.um() values are copied into a new row and kept for
				// InsertBatch instead of being emitted.
				Ts.CQ(g.um(), result, false);
				results.Add(result);
			} else {
				g.uZ();
			}
		}
		public string YA() {
			return null;
		}
	}
}
