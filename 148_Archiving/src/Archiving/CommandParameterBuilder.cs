using System;
using System.IO;
using System.Collections.Generic;

namespace Archiving {
	/// <summary>
	/// Validates the columns and potential conditions against metadata.
	/// </summary>
	internal class CommandParameterBuilder {
		private EvdeFenConnection _Connection;
		private SqlStatement _Stmt;
		private int Mapped_Name;
		private KeyedStore<string, ColumnCollection> _Tables;
		private ConnectionSettings _Columns = new ConnectionSettings();
		private bool _list = false;

		public CommandParameterBuilder(EvdeFenConnection connection) {
			this._Connection = connection;
		}
		public void SetSkipEmptyValues(bool list) {
			this._list = list;
		}

		/// <summary>
		/// Examines the statement for column values, and validates the
		/// columns against the table metadata.
		/// </summary>
		/// <param name="stmt"></param>
		/// <param name="pstmt"></param>
		/// <returns></returns>
		public ConnectionSettings BuildParameters(PlanOwner stmt, CommandParameterList pstmt) {
			ConnectionSettings retval;
			int command_type = 0;
			this._Stmt = stmt.GetStatement();
			this.Mapped_Name = 1;
			this._Columns = new ConnectionSettings();

			// These do not have a FROM clause, so only an empty collection
			// of column values is returned for them.
			if (stmt.GetCommandType() != 4 && !this._Stmt.IsCommand()) {
				if (this._Stmt.GetKind() == StatementKind.UNKNOWN) {
					if (!(ConnectionFactory3.IsMetadataOnly(_Connection, stmt) && !ConnectorSetup.DefaultSettings.GetBool(ContextKey.PerformSelectAutonomously, true))) {
						throw ErrorFactory3.Create(ErrorCode.INVALID_ARGUMENT, "Invalid statement for the command type specified.");
					}
				}

				if (_Stmt.GetKind() == StatementKind.INSERT) {
					command_type = 2;
				} else if (this._Stmt.GetKind() == StatementKind.UPDATE || this._Stmt.GetKind() == StatementKind.REPLACE) {
					command_type = 1;
				} else if (this._Stmt.GetKind() == StatementKind.DELETE) {
					command_type = 3;
				} else if (this._Stmt.GetKind() == StatementKind.SELECT) {
					command_type = 4;
				}

				if (this._Stmt.GetNode() != null)
					GetColumns(_Columns, this._Stmt.GetNode(), pstmt, command_type);
			}
			retval = _Columns;
			return retval;
		}
		private void GetColumns(ConnectionSettings cols, SqlStatement2 select, CommandParameterList pstmt, int cmdtype) {
			// Nothing is collected when any of these parts is present.
			if (select is InsertStatement2 && ((InsertStatement2) select).GetGrouping() != null ||
				select is SelectStatement && ((SelectStatement) select).GetOrdering() != null ||
				select is DeleteStatement && ((DeleteStatement) select).GetLimit() != null) {
				return;
			}

			// If we have an explicit column list and a known command type,
			// use those columns.
			if (select.GetColumnList() != null && cmdtype != 0) {
				ColumnCollection _Columns = null;
				BufferEnumerator<Clause> iter = select.GetColumnList().GetIterator();
				try {
					while (iter.MoveNext()) {
						Clause col = iter.Current;
						if (cmdtype == 2) {
							// Only on INSERT: verify that each listed column exists
							// and may be written.
							if (!ConnectorSetup.DefaultSettings.GetBool(ContextKey.DisableConnectorDefaultColumnValue, false)) {
								if (_Columns == null) {
									ObjectName tbinfo = select.GetTarget();
									_Columns = _Connection.CreateSchemaTable(tbinfo.GetCatalog(), tbinfo.GetSchema(), tbinfo.GetTable(), false, true);
								}
								DataTableIncludesColumn(this._Connection, col, _Columns);
							}
						}
						if (col is ColumnExpression) {
							AddColumns(cols, (ColumnExpression) col, null, pstmt, true);
						}
					}
				} finally {
					if (iter != null) {
						((IDisposable) iter).Dispose();
					}
				}
			}

			// Conditions may also provide column values...
			if (select.GetCondition() != null) {
				if (this._Connection.GetBoolSetting("EnableLooseCriteriaEvaluation", false)) {
					ProcessLooseCriteria(cols, select.GetCondition(), pstmt);
				} else {
					ProcessConditionals(cols, select.GetCondition(), pstmt);
				}
			}
		}
		private void ProcessLooseCriteria(ConnectionSettings tbcols, Expression cond, CommandParameterList pstmt) {
			if (cond is NotCriteriaNode) {
				// Just go ahead and recurse to the contained predicate.
				ProcessLooseCriteria(tbcols, ((NotCriteriaNode) cond).GetOperand(), pstmt);
			} else if (cond is Comparison) {
				if (((Comparison) cond).GetLeft() is ColumnExpression) {
					AddColumns(tbcols, (ColumnExpression) ((Comparison) cond).GetLeft(), ((Comparison) cond).GetRight(), pstmt, false);
				}
			} else if (cond is BinaryExpression) {
				// Need to examine both sides...
				ProcessLooseCriteria(tbcols, ((BinaryExpression) cond).GetLeft(), pstmt);
				ProcessLooseCriteria(tbcols, ((BinaryExpression) cond).GetRight(), pstmt);
			}
		}
		private bool ProcessConditionals(ConnectionSettings tbcols, Expression cond, CommandParameterList pstmt) {
			// Only equality comparisons with a column on the left are recorded.
			// Any connector other than AND clears the collected columns.
			Comparison comparison;

			if (cond is Comparison) {
				comparison = (Comparison) cond;
				if (comparison.GetOperator() == ComparisonOperator.EQUALS && comparison.GetLeft() is ColumnExpression) {
					AddColumns(tbcols, (ColumnExpression) ((Comparison) cond).GetLeft(), ((Comparison) cond).GetRight(), pstmt, false);
				}
			} else if (cond is BinaryExpression) {
				BinaryExpression connected = (BinaryExpression) cond;
				if (connected.GetConnector() != LogicalConnector.AND) {
					tbcols.Clear();
					return false;
				}
				if (!ProcessConditionals(tbcols, connected.GetLeft(), pstmt)) {
					return false;
				}
				if (!ProcessConditionals(tbcols, connected.GetRight(), pstmt)) {
					return false;
				}
			}
			return true;
		}
		private void AddColumns(ConnectionSettings tbcols, ColumnExpression colref, Expression value, CommandParameterList pstmt, bool explvals) {
			string coldb = this._Stmt.GetNode().GetTableName().ToLower();
			string col_nm = colref.GetName();

			// If no value passed, use the colref value if specified...
			if (value == null)
				value = colref.GetValue();

			// If Mapped Names are set, perform the mapping here.
			string mapped_name = col_nm;
			if (ConnectorSetup.DefaultSettings.IsEnabled(ContextKey.UseMappedNames)) {
				ColumnCollection tinfo = _Connection.CreateSchemaTable(null, null, coldb, false, true);
				string rname = GetColumnRealName(col_nm);
				if (((IndexedList<ColumnDefinition>) tinfo).Contains(rname)) {
					mapped_name = tinfo.GetPropertyValueByName(rname, "internalcolumnname");
				}
				if (mapped_name == null || mapped_name.Length == 0) {
					// Safety net...
					mapped_name = col_nm;
				}
			}

			// Get the type info so we can convert values...
			DataValue converter = _Connection.GetReadCache();
			DataValue rw = _Connection.GetWriteCache();
			DataValue read = _Connection.GetEmptyCache();
			ColumnCollection tables = null;
			if (colref.GetTableReference() != null) {
				tables = this.GetTables().Get(colref.GetTableReference().GetName().ToLower());
			} else
				tables = this.GetTables().Get(coldb);
			ColumnDefinition tbcol = new ColumnDefinition(colref.GetName(), 16, 2000);
			if (tables != null && ((IndexedList<ColumnDefinition>) tables).Contains(colref.GetName()))
				tbcol = tables.GetColumnByName(colref.GetName());

			if (this._list && StringUtil.IsBlank(tbcol.LookupValue("info:value"))) {
				return;
			}

			// First, get the value this column is being compared to...
			if (CallParser.IsParameter(value)) {
				// This is a parameter reference...
				CommandParameter col = GetValue(pstmt, ((ParameterExpression) value).GetName());
				if (col != null && col.GetValue() != null && !tbcols.ContainsKey(col_nm)) {
					object valtocvt = col.GetValue();
					string strval;
					if (valtocvt is string) {
						if (7 == tbcol.Precision() || 8 == tbcol.Precision() || 15 == tbcol.Precision() || 6 == tbcol.Precision() ||
							5 == tbcol.Precision()) {
							object obval = rw.Parse((string) valtocvt, tbcol.Precision(), tbcol.Rank());
							strval = converter.Format(obval);
						} else
							strval = (String) valtocvt;
					} else {
						strval = converter.Format(col.GetValue());
					}
					if (strval != null) {
						AddColumn(tbcols, mapped_name, strval, explvals);
					}
				}
			} else if (value is MultiValueNode) {
				HtmlWriter vals = new HtmlWriter();
				Expression[] vlist = ((MultiValueNode) value).GetItems();
				for (int i = 0; i < vlist.Length; i++) {
					Expression vexp = vlist[i];
					if (vals.Length() > 0)
						vals.Append(",");
					ValueKind vlcol = ValueKind.Unknown;
					String strval = "";
					if (CallParser.IsParameter(vexp)) {
						CommandParameter col = GetValue(pstmt, ((ParameterExpression) vexp).GetName());
						if (col != null && col.GetValue() != null && !tbcols.ContainsKey(col_nm)) {
							vlcol = ConnectionFactory3.ToValueKind(tbcol.Precision());
							object valtocvt = col.GetValue();
							if (valtocvt is string) {
								if (7 == tbcol.Precision() || 8 == tbcol.Precision() || 15 == tbcol.Precision() || 6 == tbcol.Precision() ||
									5 == tbcol.Precision()) {
									object obval = rw.Parse((string) valtocvt, tbcol.Precision(), tbcol.Rank());
									strval = converter.Format(obval);
								} else
									strval = (String) valtocvt;
							} else {
								strval = converter.Format(col.GetValue());
							}
						}
					} else {
						AggregateCall vlexp = vexp.Evaluate();
						vlcol = vlexp.GetKind();
						String vexps = vlexp.ToText("");
						if (ValueKind.BinaryData == vlcol) {
							Object cvtval = read.Parse(vexps, tbcol.Precision(), tbcol.Rank());
							strval = converter.Format(cvtval);
						} else {
							strval = vexps;
						}
					}
					if (vlcol == ValueKind.String || vlcol == ValueKind.Date) {
						vals.Append("'").Append(strval).Append("'");
					} else {
						vals.Append(strval);
					}
				}
				AddColumn(tbcols, mapped_name, "(" + vals.ToString() + ")", explvals);
			} else if (value is ParameterExpression) {
				AggregateCall cval = value == null ? null : value.Evaluate();
				if (cval != null && cval.GetKind() != ValueKind.ColumnReference) {
					Object pv;
					// In this case, we're just going to convert the value to the proper
					// type.
					if (7 == tbcol.Precision() || 8 == tbcol.Precision() ||
						15 == tbcol.Precision()) {
						if (ValueKind.BinaryData == cval.GetKind()) {
							pv = read.Parse(cval.ToText(null), tbcol.Precision(), tbcol.Rank());
						} else {
							pv = rw.Parse(cval.ToText(null), tbcol.Precision(), tbcol.Rank());
						}
						String sval = converter.Format(pv);

						if (sval != null) {
							AddColumn(tbcols, mapped_name, sval, explvals);
						}
					} else if (6 == tbcol.Precision() || 5 == tbcol.Precision()) {
						String sval = cval.ToText(null);
						try {
							pv = rw.Parse(sval, tbcol.Precision(), tbcol.Rank());
						} catch (LogException) {
							if (this._Connection.GetBoolSettingOr(ContextKey.SapHanaWraparoundBadXmlInserts, false)) {
								pv = sval;
							} else {
								throw;
							}
						}
						String strval = converter.Format(pv);

						if (strval != null) {
							AddColumn(tbcols, mapped_name, strval, explvals);
						}
					} else {
						String sval = cval.ToText(null);

						if (sval != null) {
							AddColumn(tbcols, mapped_name, sval, explvals);
						}
					}
				}
			}
		}
		/// <summary>
		/// Reads in the tables metadata if necessary, and returns the cached tables metadata.
		/// </summary>
		/// <returns></returns>
		private KeyedStore<string, ColumnCollection> GetTables() {
			KeyedStore<string, ColumnCollection> retval;

			// Grab the tables metadata if it isn't in memory yet...
			if (this._Tables == null) {
				this._Tables = new KeyedStore<string, ColumnCollection>();

				// Failing to read the metadata must not be fatal; the
				// dictionary is then left empty.
				if (this._Stmt.GetNode() != null) {
					try {
						this._Tables = _Connection.GetReferenceMap(this._Stmt.GetNode());
					} catch (Exception) {
						// Gracefully fail by leaving the tables dictionary empty...
					}
				}
			}
			retval = this._Tables;
			return retval;
		}

		/// <summary>
		/// Throws an exception if the column is not present in ht, or is read-only.
		/// </summary>
		/// <param name="xConn"></param>
		/// <param name="col"></param>
		/// <param name="ht"></param>
		private static void DataTableIncludesColumn(EvdeFenConnection xConn, Clause col, ColumnCollection ht) {
			if (!((IndexedList<ColumnDefinition>) ht).Contains(col.GetName())) {
				throw
					ErrorFactory3.Create(ErrorCode.INVALID_ARGUMENT, "The column [{0}] does not exist", col.GetName());
			}
			if (!(xConn.GetBoolSetting("allowreadonlycolumnsinupdate", false))) {
				// Now, check to see if the passed column is marked Read Only...
				if (ht.IsComputedByName(col.GetName())) {
					throw ErrorFactory3.Create(ErrorCode.INVALID_ARGUMENT, "Column [{0}] could not be updated. This column is read-only.", col.GetName());
				}
			}
		}
		private static CommandParameter GetValue(CommandParameterList pstmt, string pname) {
			CommandParameter retval = ConnectionFactory3.FindParameter(pstmt, pname);
			return retval;
		}
		/// <summary>
		/// Strip characters used to make a column name unique. (Such as '#'.)
		/// </summary>
		/// <param name="colname"></param>
		/// <returns></returns>
		private static String GetColumnRealName(String colname) {
			String retval;

			// Remove the part after '#' that makes a duplicate column name unique.
			if (colname.Contains("#")) {
				String newname = colname.Substring(0, colname.IndexOf('#'));
				if (StringUtil.IsBlank(newname)) {
					newname = StringUtil.ReplaceAll(colname, "#", "_");
				}
				retval = newname;
			} else {
				retval = colname;
			}
			return retval;
		}


		/// <summary>
		/// Merges the column value into the collection provided. If
		/// two or more values are passed for a column, they are kept
		/// together in a list.
		/// </summary>
		/// <param name="ht"></param>
		/// <param name="col_nm"></param>
		/// <param name="colv"></param>
		/// <param name="explvals"></param>
		private void AddColumn(ConnectionSettings ht, string col_nm, string colv, bool explvals) {
			String name = ConnectorSetup.DefaultSettings.IsEnabled(ContextKey.DisableConnectorDefaultColumnValue) ? col_nm : GetColumnRealName(col_nm);

			if (ConnectorSetup.DefaultSettings.IsEnabled(ContextKey.UseMappedNameKeys)) {
				ht.Set("map:mappedname" + Mapped_Name.ToString(), name);
				name = "mappedname" + (Mapped_Name++);
			}

			if (ht.ContainsKey(name) && explvals) {
				Object val = ht.Get(name);
				if (val is ItemList2<string>) {
					((ItemList2<string>) val).Add(colv);
				} else {
					String strval = (String) val;
					ht.Remove(name);
					ItemList2<string> valitems = new ItemList2<string>();
					valitems.Add(strval);
					valitems.Add(colv);
					ht.Set(name, valitems);
				}
			} else {
				ht.Set(name, colv);
			}
		}
	}
}
