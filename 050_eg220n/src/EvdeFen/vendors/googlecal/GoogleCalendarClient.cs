/*
 * Rewrites SELECT commands before they run so that queries on chosen tables get an extra WHERE
 * condition built from a related table, a fixed value list or a connection property. KG always
 * delegates to the base KG, calling PrepareCommand first unless JkR.q(definition, stmt) holds.
 * PrepareCommand uses SelectCollector to gather the gvh nodes, and for the MW() source and each
 * join source of a query, AddSubqueries records that query's Equal and In filters in
 * decodeArrayIndexMap. It then fetches candidate definitions from GetSubqueryDefinitions and trims
 * them with limitDefinitions, which reads those filters. A SubqueryInjector then ANDs each
 * remaining definition's condition into the matching WHERE. Both maps are replaced when
 * PrepareCommand finishes.
 */
using System;

using JCNS;

using evdefen.driver;
using evdefen.hive;
using evdefen.jdbc;
using evdefen.jdbc.attunity;
using evdefen.jdbc.jdbc4;
using evdefen.util;
using evdefen.ssh;


namespace evdefen.vendors.googlecal {
	internal class GoogleCalendarClient : Jls {
		
		/// <summary>
		/// The connection passed to the constructor, cast to JvA; it supplies property values to
		/// getKind and buildFilter and is handed to every SubqueryInjector.
		/// </summary>
		protected internal JvA definition = null;
		/// <summary>
		/// Filters recorded by CollectFilters for the query being processed, keyed by
		/// toAlias(prefix, column), or by the lower-cased bare column name when the column has no
		/// table; columnFitsFilters reads it back.
		/// </summary>
		protected internal RFJ<string,MQM> decodeArrayIndexMap = new RFJ<string,MQM>();
		/// <summary>
		/// Per-table cap for limitDefinitions, looked up by lower-cased table name; a table with no
		/// entry gets a cap of 1.
		/// </summary>
		protected internal RFJ<string,int> maxResultsPerHiveUrl = new RFJ<string,int>();
		/// <summary>
		/// When true, CollectFilters follows only AND nodes, so comparisons under any other binary
		/// operator are never recorded; when false it follows every binary node.
		/// </summary>
		public bool supportsFetchPagesOnExec = false;
		
		public GoogleCalendarClient(JwA conn, Jhy nativeConn) : base(conn, nativeConn) {
			this.definition = (JvA) conn;
		}

		/// <summary>
		/// Both branches run the same base KG; the only difference is that the command is mutated
		/// by PrepareCommand first when JkR.q returns false.
		/// </summary>
		public override JFx KG(JOO stmt, gAJ resultProps, int maxRows)  {
			gAI command = stmt.RS();
			JFx result = null;
			
			if (JkR.q(definition, stmt)) {
				result = base.KG(stmt, resultProps, maxRows);
			} else {
				PrepareCommand(command);
				result = base.KG(stmt, resultProps, maxRows);
			}
			return result;
		}

		/// <summary>Make any modifications necessary to the underlying command before it is executed.</summary>
		public virtual void PrepareCommand(gAI command)   {
			// Only SELECT commands are rewritten; everything else reaches the base KG untouched.
			if (command.X().X() != glh.Select) {
				return;
			}

			SelectCollector collector = new SelectCollector(command.X());
			gTR<gvh> queries = collector.Collect();

			using (RZF<gvh> queryEnum = queries.c()) {
				while (queryEnum.MoveNext()) {
					gvh query = queryEnum.Current;
					// Reset before the skip test so filters collected for one query can never
					// influence the definitions chosen for the next.
					decodeArrayIndexMap = new RFJ<string,MQM>();

					// gvO nodes and queries whose MW() is null are skipped, and their filters are
					// not collected.
					if (query is gvO || query.MW() == null) {
						continue;
					}

					if (!query.MW().Cu()) {
						AddSubqueries(query, query.MW().g(), query.MW().h());
					}

					using (gug<gPx> joinEnum = query.QQ().h()) {
						while (joinEnum.MoveNext()) {
							gPx join = joinEnum.Current;
							if (!join.h().Cu()) {
								AddSubqueries(query, join.h().g(), join.h().h());
							}
						}
					}
				}
			}

			// Replacing both maps here keeps state from this command out of the next
			// PrepareCommand call.
			decodeArrayIndexMap = new RFJ<string,MQM>();
			maxResultsPerHiveUrl = new RFJ<string,int>();
		}

		/// <summary>
		/// The order is required: CollectFilters must fill decodeArrayIndexMap before
		/// limitDefinitions runs, because limitDefinitions decides through columnFitsFilters. A
		/// null or empty definition list ends the call after the filters are recorded.
		/// </summary>
		public virtual void AddSubqueries(gvh query, string tableName, string alias) {
			if (query.QH() != null) {
				CollectFilters(query.QH(), alias);
			}

			gTR<HiveDataDefinition> subqueries = GetSubqueryDefinitions(tableName, alias);
			if (subqueries == null || subqueries.MP() <= 0) {
				return;
			}

			subqueries = limitDefinitions(tableName, alias, subqueries);

			// ValueList and Subquery definitions share one slot: only the first of them in list
			// order is kept and later ones are counted and dropped. Plain and ConnectionProperty
			// definitions are all kept, and None is dropped. Example: kinds [Subquery, ValueList,
			// Plain] keep Subquery and Plain.
			int inputCount = 0;
			gTR<HiveDataDefinition> applicable = new gTR<HiveDataDefinition>();
			using (RZF<HiveDataDefinition> subqueryEnum = subqueries.c()) {
				while (subqueryEnum.MoveNext()) {
					HiveDataDefinition subquery = subqueryEnum.Current;
					SubqueryKind kind = getKind(subquery, definition);
					// The kind is stored on the definition object because
					// SubqueryInjector.buildFilter chooses its SQL template from it.
					subquery.kind = kind;

					if (kind == SubqueryKind.ValueList || kind == SubqueryKind.Subquery) {
						if (inputCount == 0) {
							applicable.Add(subquery);
						}
						inputCount++;
					} else if (kind != SubqueryKind.None) {
						applicable.Add(subquery);
					}
				}
			}

			using (RZF<HiveDataDefinition> subqueryEnum = applicable.c()) {
				while (subqueryEnum.MoveNext()) {
					HiveDataDefinition subquery = subqueryEnum.Current;
					// Copies the outer query's own conditions on filterColumns into the inner
					// query. A null QH() reaches buildWhere as null and yields an empty string.
					// When JhI.JF(where) holds, whereClause keeps its constructor value.
					if (subquery.filterColumns.Length > 0) {
						string where = buildWhere(query.QH(), subquery.filterColumns, subquery.getColumnMap());
						if (!JhI.JF(where)) {
							subquery.whereClause = "WHERE " + where;
						}
					}
					// A new injector is created for each definition, because an injector's state
					// marks one injection per scope and one set of injected queries.
					new SubqueryInjector(definition, tableName, alias, subquery).Apply(query);
				}
			}
		}

		/// <summary>
		/// Turns the outer condition into SQL text that only mentions the listed columns. An AND is
		/// split, and each side is rebuilt recursively with no column map. A comparison is emitted
		/// only when one side is a gPJ named in columns and the other side is a glN literal.
		/// Example: with columns [Id], Id = 'it's' becomes Id = 'it''s'. Any other expression shape
		/// yields an empty string.
		/// </summary>
		private string buildWhere(guM expression, string[] columns, RFJ<string,string> columnMap) {
			RZB result = new RZB();

			if (expression is guF && ((guF) expression).o() == gPw.And) {
				guF binary = (guF) expression;
				string left = buildWhereTerm(binary.I(), columns);
				string right = buildWhereTerm(binary.w(), columns);

				if (!JhI.JF(left) && !JhI.JF(right)) {
					result.CT("(").CT(left).CT(" ").CT(binary.o()).CT(" ").CT(right).CT(")");
				} else if (!JhI.JF(left)) {
					result.CT(left);
				} else {
					result.CT(right);
				}
			} else if (expression is guw) {
				guw comparison = (guw) expression;
				foreach (string column in columns) {
					if (comparison.s() is gPJ && JhI.JL(((gPJ) comparison.s()).X(), column)) {
						if (comparison.g() is glN) {
							result.CT(mapColumnName(((gPJ) comparison.s()).X(), columnMap)).CT(" ").CT(comparison.V()).CT(" '").CT(escapeLiteral(((glN) comparison.g()).QD())).CT("'");
						}
					} else if (comparison.g() is gPJ && JhI.JL(((gPJ) comparison.g()).X(), column)) {
						if (comparison.s() is glN) {
							result.CT("'").CT(escapeLiteral(((glN) comparison.s()).QD())).CT("' ").CT(comparison.V()).CT(" ").CT(mapColumnName(((gPJ) comparison.g()).X(), columnMap));
						}
					}
				}
			}

			return result.ToString();
		}

		private string buildWhereTerm(guM expression, string[] columns) {
			return buildWhere(expression, columns, null);
		}

		/// <summary>
		/// Returns the name unchanged when there is no map, when the map is empty, or when the name
		/// is not a key.
		/// </summary>
		private string mapColumnName(string columnName, RFJ<string,string> columnMap) {
			if (columnMap == null || columnMap.d() == 0) {
				return columnName;
			}
			return columnMap.ContainsKey(columnName) ? columnMap.Y(columnName) : columnName;
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside one SQL string literal: O'Neil becomes
		/// O''Neil. A null value stays null.
		/// </summary>
		private static string escapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Doubles braces so literal values cannot be confused with the {0} to {4} placeholders in
		/// buildFilter's templates; it is applied after escapeLiteral.
		/// </summary>
		private static string escapeBraces(string value) {
			return value == null ? null : value.Replace("{", "{{").Replace("}", "}}");
		}

		/// <summary>
		/// Walks the condition tree and records each supported comparison between a gPJ column and
		/// a value whose Qi() is non-null as an MQM. The column may be on either side. guu nodes
		/// are unwrapped through QO(). The return value is always false; callers use only the side
		/// effect on decodeArrayIndexMap.
		/// </summary>
		public virtual bool CollectFilters(guM expression, string alias) {
			if (expression is guF) {
				guF binary = (guF) expression;
				if (!supportsFetchPagesOnExec || binary.o() == gPw.And) {
					CollectFilters(binary.I(), alias);
					CollectFilters(binary.w(), alias);
				}
			} else if (expression is guu) {
				return CollectFilters(((guu) expression).QO(), alias);
			} else if (expression is guw) {
				guw comparison = (guw) expression;
				gwk op = comparison.d();

				if (this.IsSupportedOperator(op)) {
					gPJ column = null;
					guM value = null;

					if (comparison.s() is gPJ) {
						column = (gPJ) comparison.s();
						value = comparison.g();
					} else if (comparison.g() is gPJ) {
						column = (gPJ) comparison.g();
						value = comparison.s();
					}

					if (column != null && value != null && value.Qi() != null) {
						gvv table = column.QS();
						MQM filter = new MQM();
						filter.m(column.X());
						filter.a(value.Qi().m(null));
						filter.Y(table);
						filter.X(op);

						if (table != null) {
							// The key prefix is chosen through JhI.Jg among table.h(), table.g()
							// and the caller's alias, so columnFitsFilters can look up the same
							// dotted path.
							alias = JhI.Jg(JhI.Jg(table.h(), table.g()), alias);
							decodeArrayIndexMap.p(toAlias(alias, filter.V()), filter);
						} else {
							// Columns without a table are keyed by lower-cased bare name, which
							// columnFitsFilters tries as its second lookup.
							decodeArrayIndexMap.p(filter.V().ToLower(), filter);
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Only equality and IN comparisons are recorded; subclasses may override this to accept
		/// more operators.
		/// </summary>
		public virtual bool IsSupportedOperator(gwk op) {
			return op == gwk.Equal || op == gwk.In;
		}

		/// <summary>
		/// Produces "path.column", or only the column when JhI.JF accepts the path, then applies
		/// JhI.JS. For example, ("c", "calendarid") becomes c.calendarid before JhI.JS.
		/// </summary>
		protected internal virtual string toAlias(string optColumnPath, string columnName) {
			columnName = JhI.Jg(columnName, "");
			string colName = JhI.JS(JhI.JF(optColumnPath) ? columnName : optColumnPath + "." + columnName);
			return colName;
		}

		/// <summary>
		/// A lookup by path.column is tried first, then the bare lower-cased name; no entry means
		/// false. When the recorded filter has a non-null a(), its h() must also match the path
		/// through JhI.JL.
		/// </summary>
		protected internal bool columnFitsFilters(string optColumnPath, string columnName) {
			columnName = JhI.Jg(columnName, "").ToLower();
			MQM colName = decodeArrayIndexMap.Y(toAlias(optColumnPath, columnName));
			if (colName == null) {
				colName = decodeArrayIndexMap.Y(columnName);
			}
			if (colName == null) {
				return false;
			} else {
				return colName.a() == null || JhI.JL(colName.a().h(), optColumnPath);
			}
		}

		/// <summary>
		/// A hook for subclasses. The base chain ends in GetTableSubqueryDefinitions returning
		/// null, which AddSubqueries treats as having no definitions.
		/// </summary>
		public virtual gTR<HiveDataDefinition> GetSubqueryDefinitions(string tableName, string alias) {
			return GetTableSubqueryDefinitions(tableName);
		}

		public virtual gTR<HiveDataDefinition> GetTableSubqueryDefinitions(string tableName) {
			return null;
		}

		/// <summary>
		/// Tests run in priority order. No sourceTable gives Plain. Otherwise, a propertyName whose
		/// definition.fP value passes the JhI.JF check gives ConnectionProperty. Next comes a
		/// non-empty values array, then a sourceColumn, and anything else gives None. Example:
		/// (CalendarId, Calendars, Id) with no property or values gives Subquery.
		/// </summary>
		private static SubqueryKind getKind(HiveDataDefinition subquery, JvA definition) {
			if (JhI.JF(subquery.sourceTable)) {
				return SubqueryKind.Plain;
			}
			if (subquery.propertyName != null && !JhI.JF(definition.fP(subquery.propertyName))) {
				return SubqueryKind.ConnectionProperty;
			}
			if (subquery.values != null && subquery.values.Length > 0) {
				return SubqueryKind.ValueList;
			}
			if (!JhI.JF(subquery.sourceColumn)) {
				return SubqueryKind.Subquery;
			}
			return SubqueryKind.None;
		}

		/// <summary>
		/// First counts the definitions whose column already has a recorded outer filter against
		/// the cap. It then keeps unfiltered definitions up to the remaining capacity. Example:
		/// with a cap of 1 and WHERE CalendarId = 'x', the CalendarId definition sets used to 1 and
		/// the result is empty; without that filter it is kept.
		/// </summary>
		private gTR<HiveDataDefinition> limitDefinitions(string tableName, string alias, gTR<HiveDataDefinition> subqueries) {
			gTR<HiveDataDefinition> retVal = new gTR<HiveDataDefinition>();
			int used = 0;
			int max = maxResultsPerHiveUrl.ContainsKey(tableName.ToLower()) ? maxResultsPerHiveUrl.Y(tableName.ToLower()) : 1;

			using (RZF<HiveDataDefinition> subqueryEnum = subqueries.c()) {
				while (subqueryEnum.MoveNext()) {
					HiveDataDefinition subquery = subqueryEnum.Current;
					if (this.columnFitsFilters(alias, subquery.columnName)) {
						used++;
					}
				}
			}

			using (RZF<HiveDataDefinition> subqueryEnum = subqueries.c()) {
				while (subqueryEnum.MoveNext()) {
					HiveDataDefinition subquery = subqueryEnum.Current;
					if (!this.columnFitsFilters(alias, subquery.columnName) && used < max) {
						retVal.Add(subquery);
						used++;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Set by getKind. buildFilter has one template for each kind except None, and
		/// AddSubqueries drops None definitions.
		/// </summary>
		public enum SubqueryKind {
			None = 0,
			Plain = 1,
			ConnectionProperty = 2,
			ValueList = 3,
			Subquery = 4
		}

		/// <summary>
		/// One injectable condition. columnName on the target table is constrained by sourceColumn
		/// of sourceTable, by values, or by a connection property. whereClause fills the {4} slot
		/// of the Plain and Subquery templates.
		/// </summary>
		public sealed class HiveDataDefinition {
			public string columnName;
			public string sourceTable;
			public string sourceColumn;
			public string propertyName;
			public string whereClause;
			public string[] values;
			public SubqueryKind kind;
			/// <summary>
			/// Outer column names whose conditions buildWhere copies into whereClause; an empty
			/// array means nothing is copied.
			/// </summary>
			public string[] filterColumns = new string[0];
			/// <summary>
			/// Renames an outer column when buildWhere emits a top-level comparison; it is empty
			/// unless filled through getColumnMap.
			/// </summary>
			private RFJ<string,string> columnMap = new RFJ<string,string>();

			public HiveDataDefinition(string columnName, string sourceTable, string sourceColumn) : this(columnName, sourceTable, sourceColumn, null, null) {
			}

			public HiveDataDefinition(string columnName, string sourceTable, string sourceColumn, string propertyName, string whereClause) {
				this.columnName = columnName;
				this.sourceTable = sourceTable;
				this.sourceColumn = sourceColumn;
				this.propertyName = propertyName;
				this.whereClause = whereClause;
			}

			public RFJ<string,string> getColumnMap() {
				return columnMap;
			}
		}

		/// <summary>
		/// Walks a query tree and remembers the non-Cu() tables it visits. At the first Where
		/// position of an ff call whose tables include tableName under alias, it ANDs in the
		/// condition from buildFilter. Nodes it injected are recorded so that later ff calls skip
		/// them.
		/// </summary>
		private sealed class SubqueryInjector : JFs {
			private bool injected;
			private readonly string tableName;
			private readonly JvA definition;
			private readonly string alias;
			private readonly HiveDataDefinition subquery;
			/// <summary>
			/// Set when a visited table's Cu() is true; the next ff call then returns false at once
			/// without visiting.
			/// </summary>
			private bool skipNext = false;
			private gTR<gvv> tables = new gTR<gvv>();
			private readonly gTR<gOv> injectedQueries = new gTR<gOv>();

			public SubqueryInjector(JvA definition, string tableName, string alias, HiveDataDefinition subquery) {
				this.definition = definition;
				this.tableName = tableName;
				this.alias = alias;
				this.subquery = subquery;
			}

			/// <summary>
			/// Any exception from the walk is rethrown wrapped in JIN.
			/// </summary>
			public void Apply(gOv node) {
				try {
					ff(node);
				} catch (System.Exception ex) {
					throw new JIN("", JhI.ie(ex));
				}
			}

			protected override bool ff(gOv node) {
				if (this.skipNext) {
					this.skipNext = false;
					return false;
				}

				// State is reset on every ff call before the base visit, so injection is limited
				// to once per call.
				this.injected = false;
				tables = new gTR<gvv>();
				if (injectedQueries.Contains(node)) {
					return false;
				}
				return base.ff(node);
			}

			protected override gvv fG(gvv table) {
				this.skipNext = table.Cu();
				if (!this.skipNext) {
					tables.Add(table);
				}
				return base.fG(table);
			}

			protected override guQ fG(guQ condition) {
				// dbi must report the Where position. An existing condition is kept and ANDed with
				// the filter; a null condition is replaced by the filter.
				if (dbi == gwl.Where && !this.injected && this.matchesTable()) {
					this.injected = true;
					guQ filter = buildFilter();
					// Recording the guO's QO() makes ff return false for that node, so the added
					// subquery is not rewritten in turn.
					if (filter is guO) {
						injectedQueries.Add(((guO) filter).QO());
					}
					condition = condition == null ? filter : new guF(condition, gPw.And, filter);
				}
				return base.fG(condition);
			}

			/// <summary>
			/// A table matches only when both table.g() equals tableName and table.h() equals alias
			/// through JhI.JL; any one matching table is enough.
			/// </summary>
			private bool matchesTable() {
				bool matches = false;
				using (RZF<gvv> tableEnum = tables.c()) {
					while (tableEnum.MoveNext()) {
						gvv table = tableEnum.Current;
						matches |= JhI.JL(table.g(), tableName) && JhI.JL(table.h(), alias);
					}
				}
				return matches;
			}

			/// <summary>
			/// Builds SQL text for the definition's kind and parses it, only to extract its
			/// condition. The array passed to JhI.dA follows the placeholder order: {0} the alias
			/// or table name, {1} columnName, {2} sourceTable, {3} sourceColumn and {4} whereClause
			/// or empty.
			/// </summary>
			private guQ buildFilter() {
				RZB sql = new RZB();
				string tableRef;
				if (JhI.JF(alias)) {
					tableRef = "[" + tableName + "]";
				} else {
					tableRef = "[" + tableName + "] AS [" + alias + "]";
				}

				if (this.subquery.kind == SubqueryKind.Plain) {
					sql.CT("Select * From ").CT(tableRef).CT(" {4}");
				} else if (this.subquery.kind == SubqueryKind.ConnectionProperty) {
					sql.CT("Select * From ").CT(tableRef).CT(" WHERE [{0}].[{1}] = '").CT(escapeBraces(escapeLiteral(definition.fP(this.subquery.propertyName)))).CT("'");
				} else if (this.subquery.kind == SubqueryKind.ValueList) {
					sql.CT("Select * From ").CT(tableRef).CT(" WHERE [{0}].[{1}] IN (");
					for (int idx = 0; idx < this.subquery.values.Length; idx++) {
						sql.CT(idx == 0 ? "" : ",").CT("'").CT(escapeBraces(escapeLiteral(this.subquery.values[idx]))).CT("'");
					}
					sql.CT(")");
				} else if (this.subquery.kind == SubqueryKind.Subquery) {
					sql.CT("Select * From ").CT(tableRef).CT(" WHERE [{0}].[{1}] IN (SELECT [{2}].[{3}] FROM [{2}] {4})");
				}

				string query = JhI.dA(sql.ToString(), new string[] {
					JhI.Jg(alias, tableName),
					this.subquery.columnName,
					this.subquery.sourceTable,
					this.subquery.sourceColumn,
					JhI.Jg(this.subquery.whereClause, "")
				});

				// The parsed statement is bound to the connection and passed through JkN and
				// resolveColumns before its condition is taken from d().QH().
				gvM statement = gvM.X(query);
				statement.J(gOM.X(new string[] { "ResolveTableAlias" }), new JBC(definition));
				new JkN(definition).ff(statement);
				resolveColumns(statement);
				return statement.d().QH();
			}

			/// <summary>
			/// Follows SN() along the native connection chain to the first gFQ and loads column
			/// lists for each table in the parsed statement. Exceptions raised while loading are
			/// caught and dropped, so columnsByTable may be partial or empty when JlZ runs.
			/// </summary>
			private void resolveColumns(gvM statement) {
				Jhy conn = definition.bG();
				RFJ<string, JBv> columnsByTable = new RFJ<string, JBv>();

				while (conn != null) {
					if (conn is gFQ) {
						try {
							gFQ schemaConn = new gFQ(definition, null);
							gus<gvv> statementTables = gls.Oj(statement.h());
							using (gug<gvv> tableEnum = statementTables.h()) {
								while (tableEnum.MoveNext()) {
									gvv table = tableEnum.Current;
									gCR[] columns = schemaConn.KT(table.I(), table.F(), table.g());
									if (columns != null) {
										columnsByTable.p(table.g(), new JBv(columns));
									}
								}
							}
						} catch (System.Exception) {
						}
						// The loop ends at the first gFQ whether or not loading succeeded; without
						// one, JlZ gets an empty map.
						break;
					}
					conn = conn.SN();
				}

				new JlZ(definition, columnsByTable).ff(statement);
			}
		}

		/// <summary>
		/// Gathers every gvh node the walk visits, in visit order, and returns them for
		/// PrepareCommand; Collect rethrows walk failures wrapped in JIN.
		/// </summary>
		private sealed class SelectCollector : JFs {
			private readonly gvM statement;
			private readonly gTR<gvh> queries = new gTR<gvh>();

			public SelectCollector(gvM statement) {
				this.statement = statement;
			}

			protected override bool ff(gOv node) {
				if (node is gvh) {
					queries.Add((gvh) node);
				}
				return base.ff(node);
			}

			public gTR<gvh> Collect() {
				try {
					ff(this.statement);
				} catch (System.Exception ex) {
					throw new JIN("", JhI.ie(ex));
				}
				return queries;
			}
		}
	}

}
