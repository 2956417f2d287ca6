/*
 * RoZ - InsertBy, UpdateBy, and DeleteBy can be used instead of Insert, Update,
 * and Delete to create and modify a table.
 * 
*/
using rkb1s;
using rc3s2;
using rgo14;
using rfo1u;
using rbg1i;
using rhrofiy;

namespace fendavel {
	/// <summary>
	/// Creates (INSERT), alters (UPDATE) or drops (DELETE) a table by writing its schema.
	/// </summary>
	internal class RoZ : BriroTo, xM, Uts {	// InsertBy/UpdateBy/DeleteBy Table
		public string Fy() {
			string result = "";

			return result;
		}

		public void gZ(RRY request) {
			Y(request);

			// The "schema" row key sends the request to the table schema resource and not to a
			// row.
			dmc.cr ("rowkey", "schema");

			// Copy the ColumnFamily @ to a json array
			if (dmc.Ir ("ColumnFamily") > 0) {
				dmc.ct ("JSONRequestPath", "/json/name");
				RoB.H ("TableName", dmc);
				dmc.ct ("JSONRequestValue", dmc.IK ("TableName"));

				// Add the ColumnFamily definitions
				for (int c = 0; c < dmc.Ir ("ColumnFamily"); c++) {
					dmc.ct ("JSONRequestPath", "/json/ColumnSchema["+c+"]/name");
					dmc.ct ("JSONRequestValue", dmc.cK ("ColumnFamily", c));
				}				
			}

			// Can't insert a column which exist and can't update a column which doesn't exists
			if (t.C() == kUE.gB) { // INSERT
				dmc.cr ("operation", "INSERT");
			} else if (t.C() == kUE.e3) { // UPDATE
				dmc.cr ("operation", "UPDATE");
			} else if (t.C() == kUE.gE) { // DELETE
				dmc.cr ("operation", "DELETE");
			}
			
			// Create fails if the table exists; alter fails if it does not; drop is not checked
			// first.
			if (vE.IM (dmc.IK ("operation"), "").ToUpper().Equals ("INSERT")) {
				if (TableExists()) {
					throw new WY ("ApacheHBaseModifyTable", "Table [" + dmc.IK ("TableName") + "] already exists.");
				}
			} else if (vE.IM (dmc.IK ("operation"), "").ToUpper().Equals ("UPDATE")) {
				if (!TableExists()) {
					throw new WY ("ApacheHBaseModifyTable", "Table [" + dmc.IK ("TableName") + "] does not exist and cannot be updated.");
				}
			}
			
			try {
				J.yS(new RBp(), dmc, this);
			} catch (WY e) {
				// An HTTP 400 on alter is explained as a possibly disabled table; other errors
				// pass through unchanged.
				if (vE.IM (dmc.IK ("operation"), "").ToUpper().Equals ("UPDATE") && e.w().ToLower().Contains ("400 bad request")) {
					throw new WY ("ApacheHBaseDelete", "Update failed: The table could not be updated, please ensure that the table is enabled. (" + e.w() + ")");
				} else {
					throw;
				}
			}
		}
		
		/// <summary>
		/// Any failure when reading the schema, not only a 404, counts as the table being absent.
		/// </summary>
		private bool TableExists() {
			RZ schemaRequest = new RZ (dmc, dmf);
			schemaRequest.YW (RBv.Y(dmc) + vE.CS(dmc.IK("tablename")) + "/schema");
			schemaRequest.FZ (true);
			schemaRequest.O ("application/x-protobuf");
			Rf connection = new Rf (schemaRequest);

			try {
				connection.s ();
				return true;
			} catch(System.Exception) {
			} finally {
				connection.B ();
			}
			
			return false;
		}

		public void FZ(RGt result) {
			J.Qg();
		}
	}

}
