/*
 * Rol -Insert, Update, and Delete
 * 
*/
using System.Globalization;
using rkb1s;
using rc3s2;
using rgo14;
using rfo1u;
using rbg1i;
using rhrofiy;

namespace fendavel {
	/// <summary>
	/// Each call to gZ turns an insert, update, replace or delete into row and cell values under
	/// JSONRequestPath and JSONRequestValue in dmc. It then runs RBp with this object as the
	/// callback. FZ turns the success flag in each result into an affected-rows count.
	/// </summary>
	internal class Rol : BriroTo, xM, Uts {	// Insert/Update/Delete
		/// <summary>
		/// Holds one row-key value per source row, by row position. It stays null unless a
		/// criteria-driven branch runs, and then feeds SetLastResultInfo.
		/// </summary>
		protected internal RhR<string> rowKeys = null;

		public string Fy() {
			string result = "";

			return result;
		}

		public void gZ(RRY request) {
			Y(request);

			UxW statement = t.n();
			kti table = statement.oF ();
			xD  metadata = null;
			
			// get the tablename from the table metadata
			string TableName = null;
			// A failed metadata lookup is rethrown only when statement.oh() is true. Otherwise
			// metadata stays null and the table's own name is used.
			try {
				kkY[] columnInfo = dmd.MF(table.p (), table.R (), table.l ());
				
				metadata = new xD(columnInfo);
				TableName = metadata.e (0);
			} catch(System.Exception e) {
				if (statement.oh ()) {
					throw new fh(Rfc.j(e));
				}
			}

			// If the metadata doesn't provide a table name use the table by default
			if (vE.DZ(TableName)) {
				TableName = table.l ();
			}

			// Set the tablename
			dmc.ct("tablename", TableName);

			// Becomes true when AddRowColumns reports an auto-detected column type, or on delete
			// from the ResetTableMetadataOnDelete option. It decides whether dmd.x runs at the
			// end.
			bool Success = false;
			if (t.C () == kUE.gB) {	// INSERT
				dmc.cr ("operation", "INSERT");
				dmc.cr ("rowkey", "fake-row-key");

				ktE c = null;
				
				// Column values come from JC when it is present, and from Je otherwise.
				if (t.JC () != null) {
					c = t.JC ().s ();
				} else {
					c = t.Je ().s ();
				}

				if (c != null) {
					try {
						// Save the values of the rowkeys to query back later
						rowKeys = new RhR <string> ();

						RGt[] rows = null;

						// Rows are fetched with the criteria's i() text, and each fetched row j
						// becomes JSON Row[j].
						rows = dmd.XV ().O (c.i ());

						// Loop for each row found.
						for (int j = 0; j < rows.Length; j++) {
							UxB<Uxa> columns = new UxB<Uxa>();
							using (Uxn<string> names = c.O ().v ()) {
								while (names.MoveNext ()) {
									string columnName = names.Current;
									columns.Add (new UlD (columnName, new kUt (columnName, new ktZ (kUU.d5, rows [j].IK (columnName)))));
				
									// A key column appends when rowKeys holds exactly j entries,
									// and overwrites slot j otherwise. This keeps one key per row
									// even when a row has several key-named columns.
									if (Rho.G (columnName, RBv.O)) {
										if (rowKeys.O () == j) {
											rowKeys.Add (rows [j].IK (columnName));
										} else {
											rowKeys [j] = rows [j].IK (columnName);
										}
									}
								}
							}
						
							bool r = AddRowColumns(dmc, columns, metadata, true, j);
							if (!Success) {
								Success = r;
							}
						}
					} catch(System.Exception e) {
						// Any failure, including a WY with its own code, is rewrapped as a WY with
						// an empty code and only the message kept.
						throw new WY ("", e.Message);
					}
				} else {
					// Without criteria, the statement's own column list is written as row 0.
					bool r = AddColumns(dmc, t.JC () != null ? t.JC ().oJ () : t.Je ().oJ (), metadata, true);
					
					if (!Success) {
						Success = r;
					}
				}

				J.yS(new RBp(), dmc, this);

				// Only the criteria branch fills rowKeys, so the column-list path produces no
				// LastResultInfo.
				if (rowKeys != null && rowKeys.O () > 0) {
					SetLastResultInfo (rowKeys);
				}
			} else if (t.C () == kUE.e3 || t.C() == kUE.gJ) {	// REPLACE OR UPDATE
				var c = t.C () == kUE.gJ ? t.Je ().s () : t.Jm ().R ();

				dmc.cr ("operation", "UPDATE");
				dmc.cr ("rowkey", "fake-row-key");

				if (c != null) {
					try {
						// Save the values of the rowkeys to query back later
						rowKeys = new RhR <string> ();

						RGt[] rows = null;

						rows = dmd.XV ().O (c.i ());

						// Loop for each row found.
						for (int j = 0; j < rows.Length; j++) {
							UxB<Uxa> columns = new UxB<Uxa>();
							using (Uxn<string> names = c.O ().v ()) {
								while (names.MoveNext ()) {
									string columnName = names.Current;
									columns.Add (new UlD (columnName, new kUt (columnName, new ktZ (kUU.d5, rows [j].IK (columnName)))));
				
									if (Rho.G (columnName, RBv.O)) {
										if (rowKeys.O () == j) {
											rowKeys.Add (rows [j].IK (columnName));
										} else {
											rowKeys [j] = rows [j].IK (columnName);
										}
									}
								}
							}
						
							bool r = AddRowColumns(dmc, columns, metadata, true, j);
							if (!Success) {
								Success = r;
							}
						}
					} catch(System.Exception e) {
						throw new WY ("", e.Message);
					}
				} else {
					var fields = t.C () == kUE.gJ ? t.Je ().oJ () : t.Jm ().oJ ();
					var keyValues = t.C () == kUE.gJ ? base.P.O (t.Je (), dme) : base.P.O (t.Jm (), dme);
					
					// An update without a key value is refused here, before any request is built.
					if (keyValues == null || keyValues.Length < 1) {
						throw new WY ("ApacheHBaseADOModify", "A " + RBv.O + " must be specified to update a record.");
					}
					
					foreach (string keyValue in keyValues) {
						fields.Add (new UlD (RBv.O, new kUt (RBv.O, new ktZ (kUU.d5, keyValue))));
					}

					bool r = AddColumns (dmc, fields, metadata, true);
					
					if (!Success) {
						Success = r;
					}
				}

				J.yS(new RBp(), dmc, this);
				
				if (rowKeys != null && rowKeys.O () > 0) {
					SetLastResultInfo (rowKeys);
				}
			} else if (t.C() == kUE.gE) { // DELETE
				
				// Deletes never go through AddRowColumns, so only this option can trigger the
				// metadata call at the end.
				Success = vE.Ij(dmc.IK("ResetTableMetadataOnDelete"), false);
				dmc.cr ("operation", "DELETE");

				ktE criteria = t.Ja ().C ();

				if (criteria != null) {
					try {
						// Save the values of the rowkeys to query back later
						rowKeys = new RhR <string> ();

						RGt[] rows = null;

						rows = dmd.XV ().O (criteria.i ());

						// Loop for each row found.
						for (int j = 0; j < rows.Length; j++) {
							// Each fetched row must yield exactly one key. A second key column
							// throws, and no key throws after the loop. Each row is then sent as
							// its own RBp request with rowkey set.
							string rowKey = "";
							using (Uxn<string> names = criteria.O ().v ()) {
								while (names.MoveNext ()) {
									string columnName = names.Current;
									if (Rho.G (columnName, RBv.O)) {
										if (!vE.DZ(rowKey)) {
											throw new WY ("ApacheHBaseADOModify", "Only one row can be deleted at a time.");
										}
										
										rowKey = rows[j].IK (columnName);
										rowKeys.Add (rowKey);
									}
								}
							}
							
							if (vE.DZ(rowKey)) {
								throw new WY ("ApacheHBaseADOModify", "A " + RBv.O + " must be specified to delete a record.");
							}

							dmc.cr("rowkey", rowKey);
							J.yS(new RBp(), dmc, this);
						}

						if (rowKeys != null && rowKeys.O () > 0) {
							SetLastResultInfo (rowKeys);
						}
					} catch(System.Exception e2) {
						throw new WY ("", e2.Message);
					}
				} else {
					// Without criteria exactly one key value is allowed, and CheckRow confirms the
					// row exists before the delete is sent.
					string[] keyValues = base.P.O(t.Ja(), dme);
					
					if (keyValues == null || keyValues.Length < 1) {
						throw new WY ("ApacheHBaseADOModify", "A " + RBv.O + " must be specified to delete a record.");
					}
					
					if (keyValues.Length > 1) {
						throw new WY ("ApacheHBaseADOModify", "Only one row can be deleted at a time.");
					}

					CheckRow (dmc, keyValues [0]);
					dmc.cr ("rowkey", keyValues [0]);
					J.yS(new RBp(), dmc, this);
				}
			}

			if (Success) {
				try {
					// Errors from dmd.x are swallowed, so a failure here never fails the
					// statement.
					dmd.x (table.p (), table.R (), table.l ());
				} catch(System.Exception) {
				}
			}
		}

		public void FZ(RGt result) {
			// Only the first result flagged as successful on this instance emits @affectedrows as
			// "1" and then Success. Later results only call J.Qg.
			if (vE.Ij (result.IK ("Success"), false) && !this.affectedRowsSet) {
				J.JV ("@affectedrows", "1");
				J.Qg ();
				
				this.affectedRowsSet = true;
				
				J.JV ("Success", result.IK ("Success"));
				J.Qg ();
				
			} else {
				J.Qg ();
			}
		}

		private bool AddColumns(RGt request, UxB<Uxa> columns, xD metadata, bool checkRow) {
			bool detected = AddRowColumns(request, columns, metadata, checkRow, 0);
			
			return detected;
		}
		
		private bool AddRowColumns(RGt request, UxB<Uxa> columns, xD metadata, bool checkRow, int rowNumber) {
			kJB <int, int> cellCounts = new kJB <int, int> ();
			
			bool foundRowKey = false; // found a row key
			bool detected = false;
			
			// A "#n" suffix on a column name chooses the row: the text after '#' is parsed with a
			// default of 0 and reduced by one. So a suffix of 2 targets Row[1], while an
			// unparsable suffix gives -1.
			for (int index = 0; index < columns.Y (); index++) {
				Uxa column = columns.B (index);
				string columnName = column.G();

				int rowIndex = rowNumber;

				int hashIndex = columnName.IndexOf ("#");
				if (hashIndex >= 0) {
					rowIndex = vE.Ih (Rho.R (columnName, hashIndex + 1), 0);
					rowIndex = rowIndex - 1;

					columnName = Rho.a (columnName, 0, hashIndex);
				}

				bool found = true;
				
				// A column found in the metadata is renamed to its "other:sourcefield" value, or
				// keeps its name when that is absent. Its type and length are then read under that
				// name.
				if (metadata != null && metadata.m(columnName)) {
					columnName = vE.IM(metadata.Nr(columnName, "other:sourcefield"), columnName);
				} else {
					found = false;
				}

				string value = null;

				try {
					int ColumnType;
					int length;

					if (found) {
						ColumnType = metadata.T(columnName);
						length = metadata.a (columnName);
					} else {
						// For a column missing from the metadata, the type is detected from the
						// column's value formatted with the invariant culture, and the length is
						// 0.
						value = column.k().e (null, CultureInfo.InvariantCulture);
						
						fU DetectorOptions = new fU ();
						DetectorOptions.s ();
						DetectorOptions.M = true;
						DetectorOptions.f = true;
						DetectorOptions.H = true;
						DetectorOptions.q = true;
						DetectorOptions.A = true;
						DetectorOptions.o = true;

						ft ColumnTypeDetector = new ft (DetectorOptions);
						
						// Detect the type from the string
						ColumnTypeDetector.B (columnName, value);
						string detectedTypeName = ColumnTypeDetector.B (columnName);
						
						// The detected names datetime, double and string map to 6, 8 and 12. Any
						// other name falls back to 16.
						if (detectedTypeName.Equals ("datetime")) {
							ColumnType = 6;
						} else if (detectedTypeName.Equals ("double")) {
							ColumnType = 8;
						} else if (detectedTypeName.Equals ("string")) {
							ColumnType = 12;
						} else {
							ColumnType = 16;
						}
						
						length = 0;
						detected = true;
					}
					
					value = BriroTo.B(ColumnType, column.k(), length, dmd);
				} catch(System.Exception ex) {
					throw new WY ("", Rfc.j(ex));
				}

				// The key column fills Row[rowIndex]/key and is checked by CheckRow when checkRow
				// is set. The key never becomes a cell.
				if (Rho.G (columnName, RBv.O)) {
					if (checkRow) {
						CheckRow (request, value);
					}
					
					// Set the metadata for the rowkey
					request.ct ("JSONRequestPath", "/json/Row["+rowIndex+"]/key");
					request.ct ("JSONRequestValue", vE.Ck (value));
					
					foundRowKey = true;
				} else {
					// Cell numbers restart at 0 for each row index. For example, two non-key
					// columns on row 0 become Cell[0] and Cell[1], and each cell writes its column
					// name first and then its value.
					if (cellCounts.ContainsKey(rowIndex)) {
						cellCounts.B(rowIndex, cellCounts.w (rowIndex) + 1);
					} else {
						// Reset the key incase theirs multiples
						cellCounts.B(rowIndex, 0);
					}
					
					request.ct ("JSONRequestPath", "/json/Row["+rowIndex+"]/Cell["+cellCounts.w (rowIndex)+"]/column");
					request.ct ("JSONRequestValue", vE.Ck (columnName));
					
					request.ct ("JSONRequestPath", "/json/Row["+rowIndex+"]/Cell["+cellCounts.w (rowIndex)+"]/$");
					request.ct ("JSONRequestValue", vE.Ck (value));
				}
			}
			
			// Every call must include a key column, whatever the operation.
			if (!foundRowKey) {
				throw new WY ("ApacheHBaseModify", "A RowKey must be specified when inserting or modifying a row.");
			}

			for (int index = 0; index < cellCounts.C(); index++) {
				if (!cellCounts.ContainsKey(index) && rowNumber > 0 && !cellCounts.ContainsKey (rowNumber)) {
					throw new WY ("ApacheHBaseModify", "The columns using the # syntax are incorrectly sequenced. They must start with 1 and increment sequentially.");
				}
			}

			return detected;
		}

		// For Update and Delete confirm the key exist by checking to see if the row is there
		private void CheckRow(RGt request, string rowKey) {
			// The query copies the request settings, then overrides row_key and pushschema before
			// running RBi.
			RGt query = J.QX ();
			vE.NP(request, query, true);
			query.cr ("row_key", rowKey);
			query.cr ("pushschema", "FALSE"); // Can't push schema with select
			
			RGt[] rows = null;

			try {
				rows = J.cM(new RBi(), query);
			} catch(System.Exception ex) {
				// For update or delete, a "404" in the message becomes a UEE saying the row does
				// not exist. All other failures are ignored, and rows stays null.
				if (t.C() == kUE.e3 || t.C() == kUE.gE) {
					if (ex.Message.Contains ("404")) {
						throw new UEE ("The row [" + rowKey + "] does not exist.");
					}
				}
			}

			// For insert, a lookup returning exactly one row means the key is already taken.
			if (t.C() == kUE.gB && rows != null && rows.Length == 1) {
				throw new WY ("ApacheHBaseModify", "The row [" + rowKey + "] already exists.");
			}
		}

		// Fake providing a result for SQL Handlers
		private void SetLastResultInfo(RhR <string> keys) {
			// LastResultInfo is registered and then filled with one row per key, holding the key,
			// "true" and "1".
			try {
				kkY[] columnInfo = new kkY[1];
				columnInfo[0] = new kkY(RBv.O, 16, 255);
				
				dmd.XV().H ("LastResultInfo");
				dmd.XV().w(columnInfo);
				
				Rhv header = null;

				for (int j = 0; j < keys.O(); j++) {
					RGt row = J.QX ();
					
					string rowKey = keys.C(j);
					
					row.IZ(true);
					
					Rhk values = new Rhk();
					
					// The header is built once, on the first key, and then shared by every row.
					if (header == null) {
						int ix = 0;
						header = new Rhv();
						header.k(RBv.O, ix++);
						header.k("Success", ix++);
						header.k("AffectedRows", ix++);
					}
					
					values.Add(rowKey);
					values.Add("true");
					values.Add("1");
					
					row.SW(header);
					row.Su(values);
					
					dmd.XV().j ("LastResultInfo", row);
				}
			} catch(System.Exception e) {
				// Any failure is rewrapped as a WY with an empty code and only the message kept.
				throw new WY ("", e.Message);
			}
		}

		// Insert/Update/Delete
		private bool affectedRowsSet = false;
	}

}
