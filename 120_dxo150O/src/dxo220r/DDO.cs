/*
 * Builds a map of column names to value strings from a statement's From clause, taking them from
 * its join column list and its filter criteria. T resets the map and the mapped-name counter,
 * picks a statement type from the statement kind, and hands the From clause to CollectValues.
 * CollectValues reads the join columns and then walks the criteria in either strict or loose mode.
 * AddValue turns each column's value into a string, and PutValue applies the naming options and
 * handles duplicates. M must be called before T to switch on insert handling, and the column
 * metadata cache lasts for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace dxo220r {
        /// <summary>
        /// Collects the column values named by a statement's join and filter criteria.
        /// </summary>
        internal class DDO {
                private LX connection;
		private DPr statement;
		/// <summary>
		/// Reset to 1 by each T call; it rises by one per PutValue call while MappedColumnNames is
		/// on.
		/// </summary>
		private int mappedNameIndex;
		/// <summary>
		/// Filled lazily by GetColumns and never cleared, so later T calls reuse the first
		/// statement's metadata.
		/// </summary>
		private XTO<string, JA> columnCache;

                private Xvu values = new Xvu();

                /// <summary>
                /// When true, AddValue skips any column whose "info:value" attribute is empty.
                /// </summary>
                private bool isInsert = false;

                public DDO(LX connection) {
                        this.connection = connection;
                }

                public void M(bool isInsert) {
                        this.isInsert = isInsert;
                }

                /// <summary>
                /// The result stays empty when dbLayerStatement.T() is 4, when statement.X() is
                /// true, or when the statement has no From clause.
                /// </summary>
                public Xvu T(DqT dbLayerStatement, DqS dbLayerState) {
			statement = dbLayerStatement.p();
			mappedNameIndex = 1;

			this.values = new Xvu();

			int statementType = 0;
			if (dbLayerStatement.T() != 4 && !statement.X()) {
				if (statement.s() == DLY.U) {
					// A DLY.U statement throws when Gn.DS rejects it or the ReadOnly setting is
					// on.
					if (!Gn.DS(this.connection, dbLayerStatement) || STS.S.i(DAu.ReadOnly, true)) {
						throw Aq.F("ConnectionException", "Invalid statement for the command type specified.");
					}
				}
				// Any other kind keeps type 0, which skips the join columns in CollectValues, but
				// criteria are still collected.
				if (statement.s() == DLY.eL) {
					statementType = 2;
				} else if (statement.s() == DLY.DSM || statement.s() == DLY.PiO) {
					statementType = 1;
				} else if (statement.s() == DLY.DAO) {
					statementType = 3;
				} else if (statement.s() == DLY.DAB) {
					statementType = 4;
				}
				if (statement.U() != null) {
					this.CollectValues(this.values, statement.U(), dbLayerState, statementType);
				}
			}

			return this.values;
		}

		/// <summary>
		/// Collects the values from the join columns and the criteria of the From clause.
		/// </summary>
		private void CollectValues(Xvu values, Duf from, DqS dbLayerState, int statementType) {
			// Handle a From clause that was built from a selection on either a procedure or a stored procedure.
			if (from is DMr && ((DMr) from).y() != null) {
				return;
			}
			// Handle a From clause that was built from a SQL Select.
			if (from is DPz && ((DPz) from).tY() != null) {
				return;
			}
			// Handle a From clause where the table name was specified as a Stored Procedure in the
			// original query.
			if (from is Dkv && ((Dkv) from).o() != null) {
				return;
			}

			// Only type 2 validates each column, and only when UseColumnCaptions is off; the
			// table's columns are fetched once per call, on the first expression. Join columns are
			// added with duplicates allowed, so repeats build a list.
			if (from.Cj() != null && statementType != 0) {
				JA columns = null;
				foreach (Dkn expression in from.Cj().b()) { 
					if (statementType == 2) {
						if (!STS.S.i(DAu.UseColumnCaptions, false)) {
							if (columns == null) {
								DPf tvds = from.CB();
								columns = this.connection.A(tvds.h(), tvds.X(), tvds.i(), false, true);
							}
							ValidateColumn(this.connection, expression, columns);
						}
					}
					if (expression is DMS) {
						AddValue(values, (DMS) expression, null, dbLayerState, true);
					}
				}
			}
			if (from.Cq() != null) {
				// Loose mode keeps comparisons under any operator; strict mode gives up on
				// anything other than AND.
				if (this.connection.uf("EnableLooseCriteriaEvaluation", false)) {
					CollectLooseCriteria(values, from.Cq(), dbLayerState);
				} else {
					this.CollectCriteria(values, from.Cq(), dbLayerState);
				}
			}
		}

		/// <summary>
		/// Descends into a DkG through U() and into both sides of every Dkk, whatever its operator.
		/// It adds any comparison whose left side is a column, whatever the comparison operator.
		/// </summary>
		private void CollectLooseCriteria(Xvu values, Dkr expression, DqS dbLayerState) {
			if (expression is DkG) {
				CollectLooseCriteria(values, ((DkG) expression).U(), dbLayerState);
			} else if (expression is DkP) {
				if (((DkP) expression).d() is DMS) {
					AddValue(values, (DMS) ((DkP) expression).d(), ((DkP) expression).o(), dbLayerState, false);
				}
			} else if (expression is Dkk) {
				CollectLooseCriteria(values, ((Dkk) expression).i(), dbLayerState);
				CollectLooseCriteria(values, ((Dkk) expression).X(), dbLayerState);         
			}
		}

		/// <summary>
		/// Adds only DYA.U comparisons on a column. A Dkk other than And clears the whole map,
		/// including join values, and returns false up the chain. For a AND (b OR c), a is added
		/// first, then the OR node empties the map. Other node types, such as DkG, add nothing and
		/// return true.
		/// </summary>
		private bool CollectCriteria(Xvu values, Dkr expression, DqS dbLayerState) {
			bool returnVal = true;
			if (expression is DkP) {
				DkP comp = (DkP) expression;
				if (comp.a() == DYA.U && comp.d() is DMS) {
					AddValue(values, (DMS) ((DkP) expression).d(), ((DkP) expression).o(), dbLayerState, false);
				}
			} else if (expression is Dkk) {
				Dkk logical = (Dkk) expression;
				if (logical.K() != DMP.And) {
					values.Clear();
					return false;
				}

				if (!this.CollectCriteria(values, logical.i(), dbLayerState)) {
					return false;
				}
				if (!this.CollectCriteria(values, logical.X(), dbLayerState)) {
					return false;
				}
			}
			return returnVal;
		}

		/// <summary>
		/// A null value means a join column, so the column's own tl() supplies the value.
		/// </summary>
		private void AddValue(Xvu values, DMS dbLayerCol, Dkr value, DqS dbLayerState, bool forceAnything) {
			if (value == null) {
				value = dbLayerCol.tl();
			}
			string tableName = statement.U().tl().ToLower();
			string colName = dbLayerCol.d();
			string EVDEFEN_INTERNAL = colName;
			// The name with its '#' part stripped is looked up for an "internalcolumnname"
			// attribute; if that is empty, the plain column name is kept.
			if (STS.S.U(DAu.InternalColumnNames)) {
				JA tableColumns = this.connection.A(null, null, tableName, false, true);
				string cname = GetInternalColumnName(colName);
				if (tableColumns.Q(cname)) {
					EVDEFEN_INTERNAL = tableColumns.uq(cname, "internalcolumnname");
				}
				if (EVDEFEN_INTERNAL == null || EVDEFEN_INTERNAL.Length <= 0) {
					EVDEFEN_INTERNAL = colName;
				}
			}

			Av cs = this.connection.DO();
			Av serializer = this.connection.De();

			// The column list
			JA columns = null;
			// A qualified column uses its own table's metadata; otherwise the statement's
			// lower-cased table name is used.
			if (dbLayerCol.tD() != null) {
				columns = GetColumns().T(dbLayerCol.tD().E());
			} else {
				columns = GetColumns().T(tableName);
			}

			// The column object for the name indicated.
			DAO col = new DAO(dbLayerCol.d(), 0x10, 2000);
			if (columns != null && columns.Q(dbLayerCol.d())) {
				col = columns.o(dbLayerCol.d());
			}

			if (this.isInsert && nG.FR(col.Hn("info:value"))) {
				return;
			}

			// A parameter is skipped when its value is null or the column name is already in the
			// map. For types 7, 8, 15, 6 and 5, a string is parsed by the connection serializer
			// and then formatted by cs. Other strings pass through unchanged, and non-strings are
			// formatted by cs.
			if (DWO.M(value)) {
				DqX val = GetParameterValue(dbLayerState, ((DLn) value).E());
				if (null != val && null != val.F()
					&& !values.ContainsKey(colName)) {
					Object valueRaw = val.F();
					string objString;
					if (valueRaw is string) {
						if (7 == col.tZ() || 8 == col.tZ() || 15 == col.tZ() || 6 == col.tZ() || 5 == col.tZ()) {
							Object obj = serializer.X((string) valueRaw, col.tZ(), col.eP());
							objString = cs.du(obj);
						} else {
							objString = (string) valueRaw;
						}
					} else {
						objString = cs.du(val.F());
					}
					if (null != objString) {
						this.PutValue(values, EVDEFEN_INTERNAL, objString, forceAnything);
					}
				}

			} else if (value is DMh) {
				// Items are joined with commas inside parentheses, and kinds tD and McC are
				// single-quoted, so two such literals give "('a','b')". A skipped parameter adds
				// an empty item.
				Xvz builder = new Xvz();
				foreach (Dkr currentVal in ((DMh) value).X()) {
					if (builder.U() > 0) {
						builder.nZ(",");
					}

					DLi nl = default(DLi);

					string objectStringVal = "";

					if (DWO.M(currentVal)) {
						DqX val = GetParameterValue(dbLayerState, ((DLn) currentVal).E());
						if (null != val && null != val.F()
							&& !values.ContainsKey(colName)) {
							nl = Gn.DX(col.tZ());

							Object valueRaw = val.F();
							if (valueRaw is string) {
								if (7 == col.tZ() || 8 == col.tZ() || 15 == col.tZ() || 6 == col.tZ() || 5 == col.tZ()) {
									Object valueObj = serializer.X((string) valueRaw, col.tZ(), col.eP());
									objectStringVal = cs.du(valueObj);
								} else {
									objectStringVal = (string) valueRaw;
								}
							} else {
								objectStringVal = (cs.du(valueRaw));
							}
						}
					} else {
						DLr literal = currentVal.tP();
						nl = literal.tY();
						string stringVal = literal.L("");
						if (DLi._m == nl) {
							// Literals of kind _m are converted by the static Av.S and not by the
							// connection serializer.
							Object valueObj = Av.S.X(stringVal, col.tZ(), col.eP());
							objectStringVal = cs.du(valueObj);
						} else {
							objectStringVal = (stringVal);
						}
					}

					if (DLi.tD == nl || DLi.McC == nl) {
						builder.nZ("'").nZ(objectStringVal).nZ("'");
					} else {
						builder.nZ(objectStringVal);
					}
				}
				this.PutValue(values, EVDEFEN_INTERNAL, "(" + builder.ToString() + ")", forceAnything);
			} else if (value is DLn) {
				// Values of kind tr are dropped. For types 6 and 5, a BL conversion error is
				// rethrown unless IgnoreConversionErrors is set; if it is set, the raw string is
				// kept.
				DLr boundVal = value == null ? null : value.tP();
				if (boundVal != null && DLi.tr != boundVal.tY()) {
					string objectStringVal;
					if (7 == col.tZ() || 8 == col.tZ() || 15 == col.tZ()) {
						if (DLi._m == boundVal.tY()) {
							Object valueObj = Av.S.X(boundVal.L(null), col.tZ(), col.eP());
							objectStringVal = cs.du(valueObj);
						} else {
							Object valueObj = serializer.X(boundVal.L(null), col.tZ(), col.eP());
							objectStringVal = cs.du(valueObj);
						}
					} else if (6 == col.tZ() || 5 == col.tZ()) {
						string valueString = boundVal.L(null);
						Object valueObj;
						try {
							valueObj = serializer.X(valueString, col.tZ(), col.eP());
						} catch (BL e) {
							if (this.connection.ul(DAu.IgnoreConversionErrors, false)) {
								valueObj = valueString;
							} else {
								throw e;
							}
						}
						objectStringVal = cs.du(valueObj);
					} else {
						objectStringVal = boundVal.L(null);
					}
					if (null != objectStringVal) {
						this.PutValue(values, EVDEFEN_INTERNAL, objectStringVal, forceAnything);
					}
				}
			}
		}

		/// <summary>
		/// If loading fails, the cache stays an empty map, and AddValue then falls back to the
		/// default column.
		/// </summary>
		private XTO<string, JA> GetColumns() {
			if (columnCache == null) {
				columnCache = new XTO<string, JA>();
				if (statement.U() != null) {
					try {
						columnCache = this.connection.PZ(statement.U());
					} catch (System.Exception) {
					}
				}
			}
			return columnCache;
		}

		/// <summary>
		/// Throws when the column is missing, or when it is read-only and
		/// allowreadonlycolumnsinupdate is off.
		/// </summary>
		private static void ValidateColumn(LX activeConnection, Dkn from, JA columns) {
			if (!columns.Q(from.d())) {
				throw Aq.F("ColumnDoesNotExistException", "The column [{0}] does not exist", from.d());
			}
			if (!activeConnection.uf("allowreadonlycolumnsinupdate", false)) {
				if (columns.dB(from.d())) {
					throw Aq.F("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", from.d());
				}
			}
		}

		private static DqX GetParameterValue(DqS dbLayerState, string columnName) {
			DqX value = Gn.L(dbLayerState, columnName);
			return value;
		}

		/// <summary>
		/// When there is a '#', the name is cut with XvA.U before the first '#'. If that leaves
		/// nothing, nG.yH is called with '#' and '_'.
		/// </summary>
		private static string GetInternalColumnName(string colName) {
			if (colName.Contains("#")) {
				string internalColName = XvA.U(colName, 0, colName.IndexOf('#'));
				if (nG.FR(internalColName)) {
					internalColName = nG.yH(colName, "#", "_");
				}
				return internalColName;
			}
			return colName;
		}

		private void PutValue(Xvu values, string colCaptionName, string escapedValue, bool allowDuplicateToBeOverwrittenInValues) {
			// With MappedColumnNames on, the real name is stored under "map:mappedname" plus the
			// counter, and the value goes under the counter key. The first call stores
			// "map:mappedname1" and "mappedname1", and the counter moves to 2.
			string colName = STS.S.U(DAu.UseColumnCaptions) ? colCaptionName : GetInternalColumnName(colCaptionName);
			if (STS.S.U(DAu.MappedColumnNames)) {
				values.F("map:mappedname" + mappedNameIndex, colName);
				colName = "mappedname" + (mappedNameIndex++);
			}
			// A repeated key with duplicates allowed becomes a DCO list holding the old and the
			// new value; otherwise F is called with the new value.
			if (values.ContainsKey(colName) && allowDuplicateToBeOverwrittenInValues) {
				Object orig = values.W(colName);
				if (orig is DCO<string>) {
					((DCO<string>) orig).Add(escapedValue);
				} else {
					string origString = (string) orig;
					values.Remove(colName);
					DCO<string> dupeVals = new DCO<string>();
					dupeVals.Add(origString);
					dupeVals.Add(escapedValue);
					values.F(colName, dupeVals);
				}
			} else {
				values.F(colName, escapedValue);
			}
		}
	}
}
