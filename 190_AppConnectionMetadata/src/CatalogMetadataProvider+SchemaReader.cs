/*
 * Wraps a session's metadata queries for columns, procedures, procedure parameters and indexes
 * with log entries and a per-row rewrite pass driven by the owner's ProviderOptions. Each of these
 * methods logs a start entry at level 2 and fetches rows from the session returned by MR(). It
 * then overwrites elements of the returned array in place and logs a success entry with the row
 * count and end minus start, or logs the error and rethrows. The rewrite pass nulls the catalog
 * when W is off and the schema when bha is off, and passes names through TextUtil.Wt when bhd is
 * on; only rows marked changed are rebuilt. CollectTablesAndViews merges the server's tables and
 * views with the name lists held in the options, using AppendMatchingTables to turn each comma
 * list into entries. FindEntry, FindEntryRecursive and Invalidate forward to bhh when it
 * implements IMetadataQuery.
 */
using System;
using System.Collections.Generic;


namespace App.ConnectionMetadata {
	internal partial class CatalogMetadataProvider {
		internal sealed partial class SchemaReader : MetadataQueryBase, IMetadataQuery {
			/// <summary>
			/// The caller gets back the same array the session returned, with some elements
			/// replaced by rebuilt rows. A null array skips the pass and is returned as null.
			/// </summary>
			public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
				// The start entry is logged at level 2 and the end entries at level 1. A null
				// table name is shown as <NULL>.
				this.owner.OE(2, LogCategory.jm, MessageFormatter.w("Executing column schema query: [{0}]", (table == null ? "<NULL>" : table)), new object[0]);
				long start = Clock.J();
				try {
					ColumnInfo[] columns = this.MR().K(catalog, schema, table, column);
					ProviderOptions opts = owner.AF();
					// resetOrdinals is true when IndexOfName finds "Columns" at index 0 or more in
					// the list from owner.EG(ColumnType.OrdinalResetCollections).
					bool resetOrdinals = CatalogMetadataProvider.IndexOfName((string[])owner.EG(ColumnType.OrdinalResetCollections), "Columns") > -1;
					// The rewrite pass is skipped when there are no columns, or when no case
					// folding is on, catalogs and schemas are both kept, and ordinals are not
					// reset. In that case the rows come back exactly as the session returned them.
					if (columns != null && !(!opts.bhd && opts.W && opts.bha && !resetOrdinals)) {
						// ordinal runs across the whole array and restarts at 0 only when a row's
						// table, schema or catalog differs from the previous row's. For example,
						// rows for tables A, A, B, A get ordinals 0, 1, 0, 0.
						int ordinal = 0;
						for (int i = 0; i < columns.Length; i++) {
							ColumnInfo col = columns[i];
							string colCatalog = col.v();
							string colSchema = col.m();
							string colTable = col.N();
							string colName = col.e();
							int colOrdinal = col.y();
							bool changed = false;
							// A row whose catalog is already null is not marked changed by this
							// step.
							if (!opts.W && colCatalog != null) {
								colCatalog = null;
								changed = true;
							}
							if (!opts.bha && colSchema != null) {
								colSchema = null;
								changed = true;
							}
							// With bhd on, every row is marked changed and rebuilt, even if
							// TextUtil.Wt leaves its strings as they were.
							if (opts.bhd) {
								colCatalog = TextUtil.Wt(colCatalog);
								colSchema = TextUtil.Wt(colSchema);
								colTable = TextUtil.Wt(colTable);
								colName = TextUtil.Wt(colName);
								changed = true;
							}
							if (resetOrdinals) {
								if (i > 0) {
									ColumnInfo previous = columns[i - 1];
									// previous is read from columns[i - 1], which already holds
									// the rebuilt row if that row changed. The current row's
									// rewritten names are therefore compared with the previous row
									// after its own rewrite.
									if (!(TextUtil.sU(colTable, previous.N()) && TextUtil.sU(colSchema, previous.m()) && TextUtil.sU(colCatalog, previous.v()))) {
										ordinal = 0;
									}
								}
								// A row that already carries the right ordinal is not marked
								// changed by this step.
								if (colOrdinal != ordinal) {
									colOrdinal = ordinal;
									changed = true;
								}
								ordinal++;
							}
							if (changed) {
								// The table and column names are each passed twice, and every
								// other field is copied from col through its accessors.
								columns[i] = ColumnInfo.i(col, colOrdinal, colCatalog, colSchema, colTable, colTable, colName, colName, col.B(), col.o(), col.t(), col.f(), col.c(), col.L(), col.k(), col.jh(), col.jj(), col.jy(), col.jv(), col.jm(), col.jN(), col.js());
							}
						}
					}
					// This entry is still inside the try, so if logging the success fails, the
					// catch below logs an error and rethrows.
					long end = Clock.J();
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed  column schema query: [{0}]", (table == null ? "<NULL>" : table)),
						" ",
						MessageFormatter.w("Success: {0} results ({1} ms)", (columns == null ? 0 : columns.Length), end - start)
					}), new object[0]);
					return columns;
				} catch (Exception ex) {
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed  column schema query: [{0}]", (table == null ? "<NULL>" : table)),
						" ",
						MessageFormatter.w("Error: {0}", TextUtil.Qr(ex))
					}), new object[0]);
					throw;
				}
			}
			/// <summary>
			/// Follows the same steps as GetColumns without the ordinal handling. Each row's
			/// catalog, schema and procedure name go through the rewrite.
			/// </summary>
			public override FunctionParameter[] GetProcedures(string catalog, string schema, string procedure) {
				this.owner.OE(2, LogCategory.jm, MessageFormatter.w("Executing procedure schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)), new object[0]);
				long start = Clock.J();
				try {
					FunctionParameter[] procedures = this.MR().On(catalog, schema, procedure);
					if (procedures != null) {
						ProviderOptions opts = owner.AF();
						// The pass is skipped when bhd is off and both W and bha are on, because
						// then no row could change.
						if (!(!opts.bhd && opts.W && opts.bha)) {
							int count = procedures.Length;
							for (int i = 0; i < count; i++) {
								FunctionParameter proc = procedures[i];
								string procCatalog = proc.y();
								string procSchema = proc.v();
								string procName = proc.m();
								bool changed = false;
								if (!opts.W && procCatalog != null) {
									procCatalog = null;
									changed = true;
								}
								if (!opts.bha && procSchema != null) {
									procSchema = null;
									changed = true;
								}
								if (opts.bhd) {
									procCatalog = TextUtil.Wt(procCatalog);
									procSchema = TextUtil.Wt(procSchema);
									procName = TextUtil.Wt(procName);
									changed = true;
								}
								if (changed) {
									// FunctionParameter.J takes the three rewritten names and
									// copies e, B and o from the original row.
									procedures[i] = FunctionParameter.J(proc, procCatalog, procSchema, procName, proc.e(), proc.B(), proc.o());
								}
							}
						}
					}
					long end = Clock.J();
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Success: {0} results ({1} ms)", (procedures == null ? 0 : procedures.Length), end - start)
					}), new object[0]);
					return procedures;
				} catch (Exception ex) {
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Error: {0}", TextUtil.Qr(ex))
					}), new object[0]);
					throw;
				}
			}
			/// <summary>
			/// Like GetProcedures, but also maps one direction value. That is why the skip test
			/// here also requires n to be off.
			/// </summary>
			public override MetadataRow[] GetProcedureParameters(string catalog, string schema, string procedure) {
				this.owner.OE(2, LogCategory.jm, MessageFormatter.w("Executing procedure parameters schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)), new object[0]);
				long start = Clock.J();
				try {
					MetadataRow[] parameters = this.MR().Ol(catalog, schema, procedure);
					if (parameters != null) {
						ProviderOptions opts = owner.AF();
						// With n on, the pass must run even when nothing else would change, since
						// a row with direction 6 has to be rewritten to 4.
						if (!(!opts.bhd && opts.W && opts.bha && !opts.n)) {
							for (int i = 0; i < parameters.Length; i++) {
								MetadataRow param = parameters[i];
								string paramCatalog = param.m();
								string paramSchema = param.N();
								string paramProcedure = param.e();
								string paramName = param.o();
								int direction = param.t();
								bool changed = false;
								if (!opts.W && paramCatalog != null) {
									paramCatalog = null;
									changed = true;
								}
								if (!opts.bha && paramSchema != null) {
									paramSchema = null;
									changed = true;
								}
								// Only the value 6 is mapped, to 4; every other direction passes
								// through as read.
								if (opts.n && direction == 6) {
									direction = 4;
									changed = true;
								}
								if (opts.bhd) {
									paramCatalog = TextUtil.Wt(paramCatalog);
									paramSchema = TextUtil.Wt(paramSchema);
									paramProcedure = TextUtil.Wt(paramProcedure);
									paramName = TextUtil.Wt(paramName);
									changed = true;
								}
								if (changed) {
									// direction is passed in the slot it was read from
									// (param.t()), so it carries the mapped value when n applied.
									parameters[i] = MetadataRow.l(param, param.y(), param.v(), paramCatalog, paramSchema, paramProcedure, paramName, direction, param.f(), param.c(), param.P(), param.L(), param.k(), param.jh(), param.jj(), param.jy());
								}
							}
						}
					}
					long end = Clock.J();
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure parameters schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Success: {0} results ({1} ms)", (parameters == null ? 0 : parameters.Length), end - start)
					}), new object[0]);
					return parameters;
				} catch (Exception ex) {
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure parameters schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Error: {0}", TextUtil.Qr(ex))
					}), new object[0]);
					throw;
				}
			}
			/// <summary>
			/// Has the same steps and log text as GetProcedures, but reads through the session's Os
			/// query and rebuilds through FunctionParameter.i, which also copies proc.N().
			/// </summary>
			public override FunctionParameter[] GetProcedureDefinitions(string catalog, string schema, string procedure) {
				this.owner.OE(2, LogCategory.jm, MessageFormatter.w("Executing procedure schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)), new object[0]);
				long start = Clock.J();
				try {
					FunctionParameter[] procedures = this.MR().Os(catalog, schema, procedure);
					if (procedures != null) {
						ProviderOptions opts = owner.AF();
						if (!(!opts.bhd && opts.W && opts.bha)) {
							int count = procedures.Length;
							for (int i = 0; i < count; i++) {
								FunctionParameter proc = procedures[i];
								string procCatalog = proc.y();
								string procSchema = proc.v();
								string procName = proc.m();
								bool changed = false;
								if (!opts.W && procCatalog != null) {
									procCatalog = null;
									changed = true;
								}
								if (!opts.bha && procSchema != null) {
									procSchema = null;
									changed = true;
								}
								if (opts.bhd) {
									procCatalog = TextUtil.Wt(procCatalog);
									procSchema = TextUtil.Wt(procSchema);
									procName = TextUtil.Wt(procName);
									changed = true;
								}
								if (changed) {
									procedures[i] = FunctionParameter.i(proc, procCatalog, procSchema, procName, proc.N(), proc.e(), proc.B(), proc.o());
								}
							}
						}
					}
					long end = Clock.J();
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Success: {0} results ({1} ms)", (procedures == null ? 0 : procedures.Length), end - start)
					}), new object[0]);
					return procedures;
				} catch (Exception ex) {
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Error: {0}", TextUtil.Qr(ex))
					}), new object[0]);
					throw;
				}
			}
			/// <summary>
			/// Like GetProcedureParameters but without the direction rule, so n plays no part in
			/// the skip test.
			/// </summary>
			public override MetadataRow[] GetParameterSchema(string catalog, string schema, string procedure) {
				this.owner.OE(2, LogCategory.jm, MessageFormatter.w("Executing procedure parameters schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)), new object[0]);
				long start = Clock.J();
				try {
					MetadataRow[] parameters = this.MR().OK(catalog, schema, procedure);
					if (parameters != null) {
						ProviderOptions opts = owner.AF();
						if (!(!opts.bhd && opts.W && opts.bha)) {
							for (int i = 0; i < parameters.Length; i++) {
								MetadataRow param = parameters[i];
								string paramCatalog = param.m();
								string paramSchema = param.N();
								string paramProcedure = param.e();
								string paramName = param.o();
								bool changed = false;
								if (!opts.W && paramCatalog != null) {
									paramCatalog = null;
									changed = true;
								}
								if (!opts.bha && paramSchema != null) {
									paramSchema = null;
									changed = true;
								}
								if (opts.bhd) {
									paramCatalog = TextUtil.Wt(paramCatalog);
									paramSchema = TextUtil.Wt(paramSchema);
									paramProcedure = TextUtil.Wt(paramProcedure);
									paramName = TextUtil.Wt(paramName);
									changed = true;
								}
								if (changed) {
									// MetadataRow.v also takes param.B() between the procedure
									// name and the parameter name, and copies direction unchanged
									// from param.t().
									parameters[i] = MetadataRow.v(param, param.y(), param.v(), paramCatalog, paramSchema, paramProcedure, param.B(), paramName, param.t(), param.f(), param.c(), param.P(), param.L(), param.k(), param.jh(), param.jj(), param.jy());
								}
							}
						}
					}
					long end = Clock.J();
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure parameters schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Success: {0} results ({1} ms)", (parameters == null ? 0 : parameters.Length), end - start)
					}), new object[0]);
					return parameters;
				} catch (Exception ex) {
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed procedure parameters schema query: [{0}]", (procedure == null ? "<NULL>" : procedure)),
						" ",
						MessageFormatter.w("Error: {0}", TextUtil.Qr(ex))
					}), new object[0]);
					throw;
				}
			}
			/// <summary>
			/// Rewrites the catalog, schema, table, column and index name of each row. It is the
			/// only query here that logs a separate warning case.
			/// </summary>
			public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
				this.owner.OE(2, LogCategory.jm, MessageFormatter.w("Executing indexes schema query: [{0}]", (table == null ? "<NULL>" : table)), new object[0]);
				long start = Clock.J();
				try {
					IndexInfo[] indexes = this.MR().OR(catalog, schema, table);
					if (indexes != null) {
						ProviderOptions opts = owner.AF();
						if (!(!opts.bhd && opts.W && opts.bha)) {
							for (int i = 0; i < indexes.Length; i++) {
								IndexInfo index = indexes[i];
								string indexCatalog = index.y();
								string indexSchema = index.v();
								string indexTable = index.m();
								string indexColumn = index.e();
								string indexName = index.N();
								bool changed = false;
								if (!opts.W && indexCatalog != null) {
									indexCatalog = null;
									changed = true;
								}
								if (!opts.bha && indexSchema != null) {
									indexSchema = null;
									changed = true;
								}
								if (opts.bhd) {
									indexCatalog = TextUtil.Wt(indexCatalog);
									indexSchema = TextUtil.Wt(indexSchema);
									indexTable = TextUtil.Wt(indexTable);
									indexColumn = TextUtil.Wt(indexColumn);
									indexName = TextUtil.Wt(indexName);
									changed = true;
								}
								if (changed) {
									// The rebuild takes indexName before indexColumn, the reverse
									// of the order they were read.
									indexes[i] = IndexInfo.q(index, indexCatalog, indexSchema, indexTable, indexName, indexColumn, index.t(), index.f(), index.B(), index.o(), index.c());
								}
							}
						}
					}
					long end = Clock.J();
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed  indexes schema query: [{0}]", (table == null ? "<NULL>" : table)),
						" ",
						MessageFormatter.w("Success: {0} results ({1} ms)", (indexes == null ? 0 : indexes.Length), end - start)
					}), new object[0]);
					return indexes;
				} catch (SchemaWarningException warning) {
					this.owner.OE(2, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed  indexes schema query: [{0}]", (table == null ? "<NULL>" : table)),
						" ",
						MessageFormatter.w("Warning: {0}", TextUtil.Qr(warning))
					}), new object[0]);
					throw;
				} catch (Exception ex) {
					this.owner.OE(1, LogCategory.jm, TextUtil.Ws("{0}{1}{2}", new string[] {
						MessageFormatter.w("Executed  indexes schema query: [{0}]", (table == null ? "<NULL>" : table)),
						" ",
						MessageFormatter.w("Error: {0}", TextUtil.Qr(ex))
					}), new object[0]);
					throw;
				}
			}
			/// <summary>
			/// Returns null whenever bhh does not implement IMetadataQuery, including when bhh is
			/// null, since "is" is false for null.
			/// </summary>
			public DataRecord FindEntry(string name) {
				DataRecord result;
				if (this.bhh is IMetadataQuery) {
					result = ((IMetadataQuery)this.bhh).FindEntry(name);
				} else {
					result = null;
				}
				return result;
			}
			/// <summary>
			/// Same forwarding rule as FindEntry, with the same null result when bhh is not an
			/// IMetadataQuery.
			/// </summary>
			public DataRecord FindEntryRecursive(string name) {
				DataRecord result;
				if (this.bhh is IMetadataQuery) {
					result = ((IMetadataQuery)this.bhh).FindEntryRecursive(name);
				} else {
					result = null;
				}
				return result;
			}
			/// <summary>
			/// Does nothing when bhh is not an IMetadataQuery.
			/// </summary>
			public void Invalidate(string name) {
				if (this.bhh is IMetadataQuery) {
					((IMetadataQuery)this.bhh).Invalidate(name);
				}
			}
			/// <summary>
			/// Passes straight through to the session with no logging, timing or rewrite pass.
			/// </summary>
			public override TableInfo[] GetTables(string catalog, string schema, string table, int flags) {
				TableInfo[] tables = this.MR().b(catalog, schema, table, flags);
				return tables;
			}
			/// <summary>
			/// When the options give no table list (bhc) and no view list (m) for the requested
			/// types, this returns the session's rows for those types. Otherwise each configured
			/// list is merged with the server's rows of that kind. The rows then get the same
			/// rewrite pass as the query methods, plus retyping of views under b, and views may
			/// finally be appended through a recursive call.
			/// </summary>
			private ProcedureResult[] CollectTablesAndViews(string catalog, string schema, string table, string[] types) {
				// options.Q(owner) runs before any option is read, so every value read below
				// reflects that call.
				owner.options.Q(this.owner);
				ProviderOptions opts = owner.options;
				// When WX gives null, both lists are taken. Otherwise a list is taken only when
				// its key, "TABLE" or "VIEW", is in the filter.
				IDictionary<string, string> typeFilter = TextUtil.WX(types);
				string tableList = null;
				string viewList = null;
				WorkingList results;
				if (typeFilter != null) {
					if (typeFilter.ContainsKey("TABLE")) {
						tableList = opts.bhc;
					}
					if (typeFilter.ContainsKey("VIEW")) {
						viewList = opts.m;
					}
				} else {
					tableList = opts.bhc;
					viewList = opts.m;
				}
				results = new WorkingList();
				DbSession session = this.MR();
				// The session is asked with the raw types only when Wv holds for both lists;
				// otherwise only the kinds whose list fails Wv are read.
				if (!(TextUtil.Wv(tableList) && TextUtil.Wv(viewList))) {
					if (!TextUtil.Wv(tableList)) {
						// Server tables are fetched with the type list from owner.Al().lR(); views
						// use owner.Al().ln() from the same source.
						WorkingList serverTables = new WorkingList(session.s(catalog, schema, table, owner.Al().lR()));
						WorkingList listedTables = new WorkingList();
						// includeAllTables is true only when the list holds the entry "*". In that
						// case every server table is added first.
						bool includeAllTables = this.AppendMatchingTables(tableList, listedTables, true, catalog, schema);
						if (includeAllTables) {
							results.AM(serverTables);
						}
						using (Enumerator<ProcedureResult> entries = listedTables.w().J()) {
							while (entries.MoveNext()) {
								ProcedureResult entry = entries.Current;
								// A listed entry the server did not return is added as built from
								// the list. One the server did return is added as the server's
								// row, but only without "*", since with "*" it is already in
								// results. Example: list "*,X" with server rows A and X gives A,
								// X; list "X,Y" gives the server's X and the listed Y.
								int found = serverTables.N(entry.bR(), entry.bn(), entry.bl());
								if (found <= -1) {
									results.AU(entry);
								} else if (!includeAllTables) {
									results.AU(serverTables.AA(found));
								}
							}
						}
					}
					if (!TextUtil.Wv(viewList)) {
						WorkingList serverViews = new WorkingList(session.s(catalog, schema, table, owner.Al().ln()));
						WorkingList listedViews = new WorkingList();
						// The same merge as for tables, with listed entries built as type "VIEW".
						bool includeAllViews = this.AppendMatchingTables(viewList, listedViews, false, catalog, schema);
						if (includeAllViews) {
							results.AM(serverViews);
						}
						using (Enumerator<ProcedureResult> entries = listedViews.w().J()) {
							while (entries.MoveNext()) {
								ProcedureResult entry = entries.Current;
								int found = serverViews.N(entry.bR(), entry.bn(), entry.bl());
								if (found <= -1) {
									results.AU(entry);
								} else if (!includeAllViews) {
									results.AU(serverViews.AA(found));
								}
							}
						}
					}
				} else {
					// types is passed on unchanged, including when it is null.
					results.Ap(session.s(catalog, schema, table, types));
				}
				// The pass is skipped only when bhd is off, W and bha are on and b is off. Here b
				// also forces a pass, because view rows may need retyping.
				if (!(!opts.bhd && opts.W && opts.bha && !opts.b)) {
					int count = results.k();
					for (int i = 0; i < count; i++) {
						ProcedureResult entry = results.AA(i);
						string entryCatalog = entry.bR();
						string entrySchema = entry.bn();
						string entryName = entry.bl();
						string entryType = entry.bs();
						bool changed = false;
						if (!opts.W && entryCatalog != null) {
							entryCatalog = null;
							changed = true;
						}
						if (!opts.bha && entrySchema != null) {
							entrySchema = null;
							changed = true;
						}
						if (opts.bhd) {
							entryCatalog = TextUtil.Wt(entryCatalog);
							entrySchema = TextUtil.Wt(entrySchema);
							entryName = TextUtil.Wt(entryName);
							changed = true;
						}
						// With b on, a row whose type matches owner.Al().ln() by TextUtil.se is
						// retyped as "TABLE".
						if (opts.b && TextUtil.se(owner.Al().ln(), entryType)) {
							entryType = "TABLE";
							changed = true;
						}
						if (changed) {
							ProcedureResult updated = ProcedureResult.v(entry, entryCatalog, entrySchema, entryName, entryType, entry.bK(), entry.bb(), entry.bW());
							// The row is replaced by index. This is sound because count was read
							// before the loop and the loop does not resize results.
							results.N(i, updated);
						}
					}
				}
				bool addViewsAsTables = false;
				// With b set and a request for TABLE (or no filter at all), views are collected
				// through a recursive call using only the view type, unless the first read already
				// returned them. Because the types are no longer null, that call can read the view
				// list only when its filter contains "VIEW".
				if (opts.b) {
					if (typeFilter != null) {
						addViewsAsTables = typeFilter.ContainsKey("TABLE");
					} else {
						addViewsAsTables = true;
					}
					// viewsRead is true when a view list was merged above, or when neither list
					// was set and the raw read covered views because the filter was null or held
					// "VIEW". Example: types {"TABLE"} with both lists set leaves viewList null,
					// so viewsRead is false and views are fetched recursively.
					bool viewsRead = !TextUtil.Wv(viewList) || TextUtil.Wv(tableList) && (typeFilter == null || typeFilter.ContainsKey("VIEW"));
					addViewsAsTables = addViewsAsTables && !viewsRead;
					if (addViewsAsTables) {
						// The recursive call runs its own rewrite pass with b on, so its view rows
						// come back typed "TABLE" wherever se matches. The pass above has already
						// run, so these rows are not rewritten twice.
						results.Ap(this.CollectTablesAndViews(catalog, schema, table, owner.Al().ln()));
					}
				}
				ProcedureResult[] collected = results.u();
				return collected;
			}
			/// <summary>
			/// Splits a comma list into entries typed "TABLE" or "VIEW" and appends to target only
			/// those placed in the current catalog and schema, filling in any parts they lack. It
			/// returns whether the list contained "*".
			/// </summary>
			private bool AppendMatchingTables(string nameList, WorkingList target, bool isTable, string catalog, string schema) {
				bool includeAll;
				if (!TextUtil.Wv(nameList)) {
					bool singleLevel = owner.pU(ColumnType.SingleLevelQualifier, false);
					bool catalogSupported = owner.pU(ColumnType.CatalogSupported, false);
					bool schemaSupported = owner.pU(ColumnType.SchemaSupported, false);
					string defaultCatalog = owner.UZ();
					string defaultSchema = owner.Ei();
					// A requested catalog is used only when the CatalogSupported flag is set and
					// it passes the !Wv test; otherwise owner.UZ() is used even when a catalog was
					// given. The schema follows the same rule with owner.Ei().
					string currentCatalog = catalogSupported && !TextUtil.Wv(catalog) ? catalog : defaultCatalog;
					string currentSchema = schemaSupported && !TextUtil.Wv(schema) ? schema : defaultSchema;
					includeAll = false;
					string[] names = TextUtil.H(nameList, true, ',', true, true);
					for (int i = 0; i < names.Length; i++) {
						string name = names[i];
						if (name.Equals("*")) {
							// The "*" entry sets the flag and adds nothing to target.
							includeAll = true;
						} else {
							NamePart part = new NamePart(name);
							MetadataContext parsed = NameParser.L(part);
							string entryCatalog = parsed.Q();
							string entrySchema = parsed.B();
							// With a single-level qualifier, the parser's schema part becomes the
							// catalog when catalogs are supported. When only schemas are
							// supported, the parsed catalog is dropped.
							if (singleLevel && catalogSupported) {
								entryCatalog = entrySchema;
								entrySchema = null;
							} else if (singleLevel && schemaSupported) {
								entryCatalog = null;
							}
							// An entry is out of place when it names a catalog or schema that
							// differs, by TextUtil.sU, from a current value that passes the !Wv
							// test. Names with neither part are never out of place. Example: with
							// current catalog A, an entry whose catalog is B is dropped.
							bool otherLocation = entryCatalog != null && !TextUtil.Wv(currentCatalog) && !TextUtil.sU(entryCatalog, currentCatalog)
								|| entrySchema != null && !TextUtil.Wv(currentSchema) && !TextUtil.sU(entrySchema, currentSchema);
							if (!otherLocation) {
								entryCatalog = (entryCatalog == null) ? currentCatalog : entryCatalog;
								entrySchema = (entrySchema == null) ? currentSchema : entrySchema;
								// Only the name goes through Wt here. The filled-in catalog and
								// schema are rewritten later by the caller's pass, since these
								// entries are added to results before it runs.
								string entryName = owner.options.bhd ? TextUtil.Wt(parsed.o()) : parsed.o();
								target.AU(new ProcedureResult(entryCatalog, entrySchema, entryName, isTable ? "TABLE" : "VIEW", null, null, false, null));
							}
						}
					}
				} else {
					// When Wv holds for the list, the result is false and target is left
					// unchanged.
					includeAll = false;
				}
				return includeAll;
			}
		}
	}
}
