/*
 * Runs a delete or an update against a table. ExecuteDelete handles statements with a row source:
 * it reads the selected rows, builds a JSON key fragment per row from the unique key columns, and
 * queues the fragments under deleteitem_json. Without a row source, ab adds each unique key that
 * the dny statement supplies as key_name#, key_valuetype# and key_value# entries, plus an optional
 * Expected block, runs dAm and turns a conditional-request failure into mc. Each column's path and
 * type come from the PathKey and InternalTypeKey metadata that DynamoExecuteColumns writes.
 */
using System;

namespace dds200F {
	class DynamoExecuteUpdate : dnj, pt, iq {
		private string tableName = "";
		private string tablePath = "";
		private jHW results = new jHW();
		jHU keyValues = new jHU();
		public void ab(joK context) {
			this.c(context);
			KpZ tableInfo = W(cte.U().U());
			tableName = this.y(tableInfo);
			tablePath = this.q(tableInfo);

			// Delete the selected items if the statement selects rows; otherwise update by key
			bool deleted = ExecuteDelete();
			//Update items
			if (!deleted) {
				pZ dKeys = Sq.Z(ctd, cte.U().U());
				dny statement = new dny(tablePath, dnj.L(ctd));
				statement.A(cte.Z(), dKeys);
				for (int i = 0; i < dKeys.R(); i++) {
					string key = dKeys.U(i);
					// With a stored path, the key becomes the attribute path resolved against
					// tablePath by dnj.n.
					if (!nb.bF(dKeys.bX(i, DynamoExecuteColumns.PathKey)))
						key = dnj.n(dKeys.bX(i, DynamoExecuteColumns.PathKey), tablePath);
					string type = dKeys.bX(i, DynamoExecuteColumns.InternalTypeKey);
					bool is_unique = dKeys.vy(i);
					string value = dKeys.U(i);
					if (!nb.bF(type))
						keyValues.s(key + "_" + type, value);
					else {
						// Without InternalTypeKey, a unique column's type comes from its dKeys.x
						// code (11, 8 and 7 give N, 3 gives B, any other gives S), and key is
						// reset to the column name.
						if (is_unique) {
							int k = dKeys.x(i);
							if (k == 11 || k == 8 || k == 7)
								type = "N";
							else if (k == 3)
								type = "B";
							else
								type = "S";
							key = value;
						}
					}
					// If this key is unique, add it to the query
					if (is_unique && statement.q().ContainsKey(value)) {
						ctc.uX("key_name#", key); ctc.uX("key_valuetype#", type); ctc.uX("key_value#", statement.q().O(value));
					}
				}
				String expected = statement.D();
				if (!nb.bF(expected)) {
					// The Expected block is sent only when statement.D() returns text.
					expected = "  \"Expected\": {\r\n" + expected + "\r\n  }";
					ctc.uX("expected", expected);
				}

				ctc.uX("tablename", tableName);
				this.results.Clear();

				try {
					this.O(new dAm(), ctc, this);
				} catch (xq d) {
					// Only errors whose text contains the conditional-failure message become mc;
					// other errors are rethrown unchanged.
					if (nb.pL(d).Contains("The conditional request failed")) throw new mc(nb.pL(d));
					throw d;
				}
				this.g();
			}
		}
		// Process DELETE queries
		// Returns true when the statement selects rows and the matching items were deleted
		private bool ExecuteDelete() {
			// Check whether the statement has a row source
			bool hasSource = false;
			// Both cte.Z() and its O() must be non-null; the result also tells ab whether to skip
			// the update.
			if (cte.Z() != null)
				if (cte.Z().O() != null)
					hasSource = true;
			// Delete Items
			if (hasSource) {
				// Get keys
				pZ keys = Sq.Z(ctd, cte.U().U());
				// lower-case q_name --> real_name_type
				jHU allKeys = new jHU();
				// unique q_name --> real_name_type
				jHU uniqueKeys = new jHU();
				jHW uniqueNames = new jHW();
				for (int i = 0; i < keys.R(); i++) {
					string realName = keys.U(i);
					if (!nb.bF(keys.bX(i, DynamoExecuteColumns.PathKey)))
						realName = dnj.n(keys.bX(i, DynamoExecuteColumns.PathKey), tablePath);
					string type = keys.bX(i, DynamoExecuteColumns.InternalTypeKey);
					string queryName = keys.U(i);
					// For example, query column "Id" with type S maps as "id" to "Id_S", or to the
					// resolved path when PathKey is set.
					allKeys.s(queryName.ToLower(), realName + "_" + type);
					if (keys.vy(i)) {
						uniqueKeys.s(queryName, realName + "_" + type);
						uniqueNames.Add(queryName);
					}
				}

				String currentTable = ((KWK)cte.Z().O()).U();
				Sm source = ctd.rl();
				Sc rows = null;
				try {
					rows = source.n(new KqZ(currentTable));
				} catch (System.Exception sA) {
					throw new nq(jgx.v(sA));
				}

				if (rows != null && rows.au() > 0) {
					jHW items = new jHW();
					jHW itemKeys = new jHW();
					this.results.Clear();
					Si schema = new Si(rows, cte.Z().O().QP(), cte.Z().O().QP(), cte.Z().Qo(), ctd);
					int rowIndex = 0;
					while (rows.aa()) {
						jpd item = new jpd();
						jHU rowKeys = new jHU();
						// Only the unique key columns are written to the item
						for (int i = 0; i < schema.ays.Length; i++) {
							if (!rows.rG(i)) continue;
							KHt col = schema.d[i];
							string name = col.n();
							String keytype = "S";
							String value = rows.rX(i);
							if (uniqueKeys.ContainsKey(name)) {
								rowKeys.s(uniqueKeys.x(name), value);
							} else {
								continue;
							}
							if (allKeys.ContainsKey(name.ToLower())) {
								String realname = (String)allKeys.x(name.ToLower());
								// Both parts split at the last underscore: "user_id_N" gives
								// keytype "N" and name "user_id".
								keytype = realname.Substring(realname.Length - (realname.Length - realname.LastIndexOf("_") - 1));
								name = realname.Substring(0, realname.LastIndexOf("_"));
							} else {
								if (nb.bY(value)) {
									keytype = "N";
								} else if (value.StartsWith("[") && value.EndsWith("]")) {
									if (dnj.B(name, value))
										keytype = "NS";
									else
										keytype = "SS";
								}
							}
							if (item.B() > 0)
								item.SF(",\r\n");
							item.SF("            " + nb.xp(name) + ": {\r\n");

							// N and S values are escaped through nb.bs, and other types are
							// inserted raw.
							if (keytype.Equals("N") || keytype.Equals("S")) {
								jpd escaped = new jpd();
								nb.bs(value, true, escaped);
								item.SF("              " + nb.xp(keytype) + ": " + escaped + "\r\n");
							} else
								item.SF("              " + nb.xp(keytype) + ": " + value + "\r\n");
							item.SF("            }");
						}
						items.Add(item.ToString());
						// Each row's key map is stored at its row index and passed with keyNames
						// to every this.O call.
						itemKeys.B(rowKeys, rowIndex++);
					}

					// The result columns are Status, TableName and Operation, then one per unique
					// key; keyNames takes the "name_type" values in the enumerator's order.
					KHt[] columns = new KHt[uniqueKeys.B() + 3];
					columns[0] = new KHt("Status", 16, 2000);
					columns[1] = new KHt("TableName", 16, 255);
					columns[2] = new KHt("Operation", 16, 30);
					int columnIndex = 3;
					string[] keyNames = new string[uniqueKeys.B()];
					jHv keyEnumerator = uniqueKeys.A();
					while (keyEnumerator.Gl()) {
						String key = (String)keyEnumerator.Gb();
						String value = (String)uniqueKeys.x(key);
						keyNames[columnIndex - 3] = value;
						columns[columnIndex++] = new KHt(key, 16, 255);
					}
					try {
						source.H(columns);
					} catch (System.Exception sA) {
						throw new xq("", jgx.v(sA));
					}

					// Retry settings are passed through only when they are set.
					if (!nb.bF(ctd.lb("retrycount")))
						ctc.uX("retrycount", ctd.lb("retrycount"));
					if (!nb.bF(ctd.lb("retrydelay")))
						ctc.uX("retrydelay", ctd.lb("retrydelay"));
					ctc.uX("tablename", tableName);
					for (int i = 0; i < items.f(); i++) {
						String next = (String)items.L(i);
						ctc.uX("deleteitem_json#", next);
						// this.O is called each time the queued count equals 25, and once more if
						// the count is above zero after the loop.
						if (ctc.Sw("deleteitem_json") == 25) {
							this.O(cte.y(), tableName, itemKeys, "", keyNames);
						}
					}
					if (ctc.Sw("deleteitem_json") > 0) {
						this.O(cte.y(), tableName, itemKeys, "", keyNames);
					}
				}
			}
			return hasSource;
		}

		public string aP() {
			string a = "";
			return a;
		}

		public void aF(jrn a) {
			this.results.Add(a);
		}
	}
}
