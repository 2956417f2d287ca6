/*
 * Turns one parsed SQL statement into the parts of a SOQL query: WHERE and HAVING text, the select
 * list, ORDER BY and GROUP BY text, join mappings, and the bounds of a GETDELETED range. D, Y, W,
 * Q and i each call Initialize first. On its first run for a select, Initialize takes
 * pseudo-column comparisons out of the WHERE tree, records the tables, strips column-to-column
 * join equalities and resolves the first join into a CPO describing a parent or child
 * relationship, and later calls reuse that state. Setters such as MS, MM and MI must therefore run
 * before the first builder call, and W caches its result. Criteria that cannot be expressed throw
 * dM or fd, unless dhs is set, in which case they are collected in the list EE returns.
 */
using System;
using System.Data.Common;
using System.Text.RegularExpressions;
namespace zenrovik
{
	internal class CPj : OV
	{
		private VZ logger;
		/// <summary>
		/// Filled by GetTables during Initialize: the main table first, then each join's table. W
		/// reads its count to decide whether to append Id columns.
		/// </summary>
		private huw<hLZ> tables;
		/// <summary>
		/// Set by BuildCondition when a non-filterable comparison is skipped because dhs is set.
		/// From then on BuildCriteria drops every OR group it meets.
		/// </summary>
		private bool hasSkippedCriteria;
		private bool translateNames;
		private bool mapColumnNames;
		private string metadataTableName;
		private string filterScope;
		/// <summary>
		/// Created only by MM(true). W adds the zero-based position, within the selected list, of
		/// each column it drops as base64 binary.
		/// </summary>
		private hkk<int> binaryColumns;
		/// <summary>
		/// When true, many rejections put the offending item in unsupportedCriteria, or simply
		/// return, instead of throwing dM or fd.
		/// </summary>
		public bool dhs;
		/// <summary>
		/// Cache for W. Once set, later W calls return it unchanged, even if setters have changed
		/// since.
		/// </summary>
		private string selectList;
		/// <summary>
		/// Collects join entries, WHERE comparisons, groups and subquery parts that were left out
		/// of the generated text. It is returned by EE so the caller can evaluate them another way.
		/// </summary>
		private hkk<object> unsupportedCriteria;
		/// <summary>
		/// CPO objects added by ParseJoins. Only the first join of a statement is ever resolved, so
		/// this holds at most one entry per Initialize.
		/// </summary>
		private hkk<CPO> joins;
		/// <summary>
		/// Values of WHERE comparisons whose column is a pseudo column, keyed by the column name as
		/// written. ResolveRelationship reads the "SFRealtionshipType" entry.
		/// </summary>
		private XTw<string, string> pseudoColumnValues;
		private XTw<string, string> pseudoColumns;
		private bool isJoin;
		private bool hasGroupBy;
		private bool hasLeftChildJoin;
		private bool hasInnerChildJoin;
		private bool hasLeftParentJoin;
		/// <summary>
		/// Counts parent-to-child joins (CPO.L true). A value above zero routes child columns and
		/// child criteria into subqueries in W and D.
		/// </summary>
		private int childRelationCount;
		private VX tableMetadata;
		/// <summary>
		/// Maps the lower-cased, translated child table name to its relationship name (CPO.G).
		/// GetRelationPrefix results are looked up here.
		/// </summary>
		private XTw<string, string> childRelations;
		private string tableName;
		/// <summary>
		/// The WHERE tree after Initialize has removed pseudo-column and join comparisons. It can
		/// be null when nothing is left.
		/// </summary>
		private huR criteria;
		private bool initialized;
		/// <summary>
		/// Set by ResolveJoin when the join only resolved after swapping the tables. Mu then
		/// reports the first join's source table instead of its argument.
		/// </summary>
		private bool joinReversed;
		/// <summary>
		/// GETDELETED bounds, filled together by ParseDeletedRange when m or U is first called.
		/// </summary>
		private string deletedStart;
		private string deletedEnd;
		private aj connection;
		private haZ statement;
		private hLn selectStatement;
		private bool convertCurrency;
		private bool validateFieldTypes;
		private bool isView;
		private bool skipBinaryColumns;
		/// <summary>
		/// All defaults are assigned before the arguments. selectStatement stays null unless the
		/// statement is an hLn, which makes D and Y return empty strings for other statements.
		/// </summary>
		public CPj(aj connection, haZ statement)
		{
			this.dhs = false;
			this.selectList = null;
			this.unsupportedCriteria = new hkk<object>();
			this.joins = new hkk<CPO>();
			this.pseudoColumnValues = new XTw<string, string>();
			this.pseudoColumns = new XTw<string, string>();
			this.isJoin = false;
			this.hasGroupBy = false;
			this.hasLeftChildJoin = false;
			this.hasInnerChildJoin = false;
			this.hasLeftParentJoin = false;
			this.childRelationCount = 0;
			this.tableMetadata = null;
			this.childRelations = new XTw<string, string>();
			this.tableName = "";
			this.criteria = null;
			this.initialized = false;
			this.joinReversed = false;
			this.deletedStart = null;
			this.deletedEnd = null;
			this.connection = null;
			this.statement = null;
			this.selectStatement = null;
			this.convertCurrency = false;
			this.validateFieldTypes = false;
			this.isView = false;
			this.skipBinaryColumns = false;
			this.connection = connection;
			this.statement = statement;
			if (!(statement is hLn))
			{
				return;
			}
			this.selectStatement = (hLn)statement;
		}
		/// <summary>
		/// Builds the WHERE text. Comparisons are written by AppendCriteria into one XQC. The test
		/// on selectStatement.PO() uses the original WHERE clause, while the text comes from the
		/// stripped criteria, which may be null and then writes nothing.
		/// </summary>
		public string D()
		{
			this.Initialize();
			XQC builder = new XQC();
			huR where = this.criteria;
			// An IN comparison whose inner query's table reports hR() goes through Unsupported. It
			// throws unless dhs is set, and is still built below when dhs is set.
			if (where is huM && ((huM)where).s().PV().hR())
			{
				this.Unsupported(where, "sql:in", "The where clause cannot support the 'IN' which has the NestedQuery");
			}
			if (this.selectStatement != null && this.selectStatement.PO() != null)
			{
				// With a parent-to-child join, only the criteria that belong to the main table or
				// to joined tables that are not child relations stay here, joined with AND.
				// Criteria on child tables are written inside the child subqueries W builds.
				if (this.isJoin && this.childRelationCount > 0)
				{
					CPu tableCriteria = this.ExtractCriteria(this.tableName, this.criteria);
					if (tableCriteria != null)
					{
						this.AppendCriteria(tableCriteria.v, builder, this.selectStatement, false);
					}
					using (huk<hPe> joinEnumerator = this.selectStatement.PB().F())
					{
						while (joinEnumerator.MoveNext())
						{
							hPe join = joinEnumerator.Current;
							string joinTable = join.F();
							// childRelations keys are lower-case, so the join's table name is
							// lowered before the lookup.
							if (!this.childRelations.ContainsKey(joinTable.ToLower()))
							{
								tableCriteria = this.ExtractCriteria(joinTable, this.criteria);
								if (tableCriteria != null)
								{
									if (builder.R() > 0)
									{
										builder.yk(" AND ");
									}
									this.AppendCriteria(tableCriteria.v, builder, this.selectStatement, false);
								}
							}
						}
					}
				}
				else
				{
					this.AppendCriteria(where, builder, this.selectStatement, false);
				}
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Builds the HAVING text. The negate flag passed as true reaches only groups and NOT
		/// nodes; BuildHavingCondition writes comparisons without looking at it.
		/// </summary>
		public string Y()
		{
			this.Initialize();
			XQC builder = new XQC();
			if (this.selectStatement != null && this.selectStatement.K() != null)
			{
				this.BuildCriteria(this.selectStatement.K(), builder, this.selectStatement, true, true);
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Builds the comma-separated select list. The first pass filters the statement's columns
		/// and decides whether Id columns are added. The second pass maps each column to its SOQL
		/// name, skips duplicates, binary and child columns, and then adds child subqueries. Throws
		/// dM when a select yields no column, unless binary skipping removed them all.
		/// </summary>
		public string W()
		{
			this.Initialize();
			// The cached list is returned even if Initialize-dependent setters changed since, so
			// configuration must come first.
			if (this.selectList != null)
			{
				return this.selectList;
			}
			XQC builder = new XQC();
			huw<huu> columns = this.statement.Pn();
			huw<hua> groupBy = ((hLn)this.statement).PE();
			hkk<huu> selected = new hkk<huu>();
			// Metadata for the main table is loaded only for single-table queries. Inside the loop
			// it is reloaded whenever a column names a different table than the one last loaded.
			VX metadata = this.isJoin ? null : OP.W(this.connection, this.statement.p());
			if (columns != null)
			{
				// Ids are appended only when there is no GROUP BY, no selected function listed in
				// CaM.f and no heL column, and there is more than one table. For example, two
				// tables and a plain select add hPT(table, "Id") for each of them.
				bool addIds = groupBy == null || groupBy.e() == 0;
				string currentTable = this.isJoin ? "" : this.statement.p();
				using (huk<huu> columnEnumerator = columns.F())
				{
					while (columnEnumerator.MoveNext())
					{
						huu column = columnEnumerator.Current;
						// Columns whose metadata has ispseudocolumn equal to "true" are left out
						// of the select list entirely.
						if (column is hPT)
						{
							if (!fb.hL(column.Y()) && !currentTable.Equals(column.Y()))
							{
								metadata = OP.W(this.connection, column.Y());
								currentTable = column.Y();
							}
							hVk columnMetadata = (metadata != null) ? metadata.s(column.C()) : null;
							if (columnMetadata != null && fb.he(columnMetadata.dh("ispseudocolumn"), "true"))
							{
								continue;
							}
						}
						selected.Add(column);
						// The function name is upper-cased before comparison, so only upper-case
						// entries of CaM.f can match and turn off the Id columns.
						if (column is hPf)
						{
							string function = ((hPf)column).C().ToUpper();
							foreach (string aggregate in CaM.f)
							{
								if (aggregate.Equals(function))
								{
									addIds = false;
									break;
								}
							}
						}
						else if (column is heL)
						{
							addIds = false;
						}
					}
				}
				if (addIds && this.tables.e() > 1)
				{
					using (huk<hLZ> tableEnumerator = this.tables.F())
					{
						while (tableEnumerator.MoveNext())
						{
							hLZ table = tableEnumerator.Current;
							selected.Add(new hPT(table, "Id"));
						}
					}
				}
			}
			// The second pass runs only for select statements with at least one column left from
			// the first pass. Otherwise the list falls through to "*".
			if (this.statement is hLn && selected.dS() > 0)
			{
				hkk<string> childColumns = new hkk<string>();
				XbO added = new XbO();
				int groupFieldIndex = 1;
				XTw<string, VX> metadataByTable = null;
				// metadataByTable is created only when one of these four flags needs per-table
				// metadata, which is why the currency and binary branches below can use it
				// directly. The main table entry comes from metadataTableName when that is set.
				if (this.skipBinaryColumns || this.convertCurrency || this.translateNames || this.mapColumnNames)
				{
					metadataByTable = new XTw<string, VX>();
					metadataByTable.qS(this.tableName.ToLower(), OP.W(this.connection, (this.metadataTableName == null) ? this.tableName : this.metadataTableName));
				}
				int columnIndex = 0;
				using (XbR<huu> selectedEnumerator = selected.D())
				{
					while (selectedEnumerator.MoveNext())
					{
						huu column = selectedEnumerator.Current;
						// Counts every selected entry, including huQ and function entries that are
						// skipped, so the index stored in binaryColumns matches the position in
						// the selected list.
						columnIndex++;
						if (column is huQ)
						{
							continue;
						}
						// Functions are deduplicated by the alias OP.i gives them and written by
						// Oh. A repeated aggregate with the same alias appears once.
						if (column is hPf)
						{
							hPf function = (hPf)column;
							string alias = OP.i(function);
							if (!added.Contains(alias))
							{
								this.Oh(this.statement, function, builder, false);
								added.Add(alias);
							}
							continue;
						}
						CPa reference = new CPa();
						reference.V = column.C();
						string table;
						// The column's own table is resolved through the statement's alias lookup
						// (ay). It falls back to the column's table object, or to the main table
						// when the column names none, and is lower-cased to match the
						// metadataByTable keys.
						hLZ columnTable = column.Pa();
						if (columnTable == null)
						{
							table = this.tableName.ToLower();
						}
						else
						{
							hLZ resolvedTable = this.statement.ay(columnTable.Y());
							if (resolvedTable == null)
							{
								resolvedTable = columnTable;
							}
							table = resolvedTable.Y().ToLower();
						}
						// In joins the reference is replaced by the relationship path from
						// GetColumnReference, and the plain name set above is discarded.
						if (this.isJoin)
						{
							reference = this.GetColumnReference(column);
						}
						// Columns whose metadata marks iscurrency are wrapped as
						// convertCurrency(name). The cached metadata for the table is loaded first
						// if missing.
						if (this.convertCurrency)
						{
							if (!metadataByTable.ContainsKey(table))
							{
								metadataByTable.qS(table, OP.W(this.connection, table));
							}
							hVk columnMetadata = metadataByTable.Pz(table).s(column.C());
							if (columnMetadata != null && fb.hk(columnMetadata.dh("iscurrency"), false))
							{
								reference.V = "convertCurrency(" + reference.V + ")";
							}
						}
						// A column whose int_DSType is xsd:base64Binary is not selected at all.
						// Only its position is kept so the caller can fetch it separately.
						if (this.skipBinaryColumns)
						{
							if (!metadataByTable.ContainsKey(table))
							{
								metadataByTable.qS(table, OP.W(this.connection, table));
							}
							bool isBinary = fb.he(metadataByTable.Pz(table).OG(column.C(), "int_DSType"), "xsd:base64Binary");
							if (isBinary)
							{
								this.binaryColumns.Add(columnIndex - 1);
								continue;
							}
						}
						// Duplicates are detected on the lower-cased reference, so the same column
						// given twice with different case is selected once. Pseudo-column names
						// are also excluded.
						string lower = reference.V.ToLower();
						if (added.Contains(lower) || this.pseudoColumns.ContainsKey(lower))
						{
							continue;
						}
						added.Add(lower);
						// In parent-to-child joins, a column whose first path segment is a child
						// relationship is held back for that relationship's subquery instead of
						// being written in the outer list.
						if (this.isJoin && this.childRelationCount > 0 && this.childRelations.ContainsKey(this.GetRelationPrefix(reference.V)))
						{
							childColumns.Add(reference.V);
							continue;
						}
						if (builder.R() > 0)
						{
							builder.yk(",");
						}
						// When selecting from a nested query that does not report Ph(), the outer
						// column is replaced by the matching column name of the inner select.
						if (this.statement.PV() != null && this.statement.PV().hR() && !this.statement.Ph())
						{
							reference.X = this.ResolveColumnAlias(column);
						}
						string name = (!fb.hL(reference.X)) ? reference.X : reference.V;
						builder.yk(Cuh.U(this.translateNames || this.mapColumnNames, (metadataByTable == null) ? null : metadataByTable.Pz(table), name));
						// Grouped join columns get an alias of the form "Table_Column". A name
						// longer than 25 characters becomes "GroupField<n>", and n advances only
						// when such a generated alias was used. For example,
						// "Invoice_LineItemDescription" (27 characters) becomes GroupField1.
						bool isGrouped = ((hLn)this.statement).PE() != null && ((hLn)this.statement).PE().e() > 0 && !fb.hL(column.Y()) && this.isJoin;
						if (isGrouped)
						{
							string groupAlias = this.GetGroupFieldAlias(column.Y() + "_" + column.C(), groupFieldIndex);
							if (fb.he(groupAlias, "GroupField" + groupFieldIndex))
							{
								groupFieldIndex++;
							}
							builder.yk(" ").yk(groupAlias);
						}
					}
				}
				// F returns the column on the far side of a single join's ON condition. If it was
				// not selected, it is added to the child columns, or appended to the outer list
				// only when the join is LEFT and its ON tables include both the reference's table
				// (h) and its source (n).
				huu joinColumn = this.F();
				if (joinColumn != null && this.statement != null && ((hLn)this.statement).PB() != null && ((hLn)this.statement).PB().e() > 0)
				{
					CPa joinReference = this.GetColumnReference(joinColumn);
					if (!added.Contains(joinReference.V.ToLower()))
					{
						if (this.childRelationCount > 0 && this.childRelations.ContainsKey(this.GetRelationPrefix(joinReference.V)))
						{
							childColumns.Add(joinReference.V);
						}
						else
						{
							huw<hPe> joinList = ((hLn)this.statement).PB();
							using (huk<hPe> joinEnumerator = joinList.F())
							{
								while (joinEnumerator.MoveNext())
								{
									hPe join = joinEnumerator.Current;
									huV condition = (huV)join.e();
									string leftName = condition.p();
									string rightName = condition.R();
									string leftTable = fb.nS(leftName.ToLower(), false, ".")[0];
									string rightTable = fb.nS(rightName.ToLower(), false, ".")[0];
									// leftTable and rightTable are the lower-cased parts before
									// the first '.' of each ON operand. A join is skipped unless
									// those parts contain both reference tables and the join type
									// is Left.
									if ((!leftTable.Equals(joinReference.h.ToLower()) && !rightTable.Equals(joinReference.h.ToLower())) || (!leftTable.Equals(joinReference.n.ToLower()) && !rightTable.Equals(joinReference.n.ToLower())) || join.s() != hak.Left)
									{
										continue;
									}
									builder.yk(",").yk(joinReference.V);
									break;
								}
							}
						}
					}
				}
				// An empty list here means every selected column was filtered out. If binary
				// columns caused that, "Id" keeps the query valid; otherwise the InvalidJoin error
				// is thrown.
				if (builder.R() == 0)
				{
					if (this.skipBinaryColumns && this.binaryColumns.dS() > 0)
					{
						builder.yk("Id");
					}
					else
					{
						throw new dM("InvalidJoin", "You must select at least one column from each of the join tables. No column from " + this.tableName + " was selected.");
					}
				}
				// Each child relationship with held-back columns becomes " ( SELECT cols FROM
				// parent.relationship WHERE ... ORDER BY ... ) ". Only columns whose lower-cased
				// text starts with that relationship key are placed in it.
				if (this.childRelationCount > 0)
				{
					string[] relations = fb.Ok<string>(this.childRelations);
					for (int relationIndex = 0; relationIndex < relations.Length; relationIndex++)
					{
						string relation = relations[relationIndex];
						if (childColumns.dS() > 0)
						{
							if (builder.R() > 0)
							{
								builder.yk(",");
							}
							builder.yk(" ( SELECT ");
							int count = 0;
							using (XbR<string> childEnumerator = childColumns.D())
							{
								while (childEnumerator.MoveNext())
								{
									string childColumn = childEnumerator.Current;
									if (childColumn.ToLower().StartsWith(relation))
									{
										if (count++ != 0)
										{
											builder.yk(", ");
										}
										builder.yk(childColumn);
									}
								}
							}
							// Mu gives the parent table name, or the first join's source table
							// when the join was reversed.
							builder.yk(" FROM " + this.Mu(this.tableName) + "." + this.childRelations.Pz(relation));
							CPu childCriteria = this.ExtractCriteria(relation, this.criteria);
							XQC where = new XQC();
							if (childCriteria != null)
							{
								this.BuildCriteria(childCriteria.v, where, (hLn)this.statement, false, false);
							}
							// BuildCriteria wraps its output in parentheses. The Length > 2 test
							// passes positions 1 and Length - 1 to XbZ.x so the outer pair is not
							// repeated inside the subquery's WHERE.
							string whereText = where.ToString();
							if (whereText.Length > 2)
							{
								whereText = XbZ.x(whereText, 1, whereText.Length - 1);
								builder.yk(" WHERE " + whereText);
							}
							string orderBy = this.BuildOrderBy(relation);
							if (!orderBy.Equals(""))
							{
								builder.yk(" ORDER BY " + orderBy);
							}
							builder.yk(" ) ");
						}
					}
				}
				// This check runs after the list is built, so a GROUP BY on a parent-to-child join
				// fails even when the list itself was valid.
				if (this.isJoin && groupBy != null && groupBy.e() > 0 && this.childRelationCount > 0)
				{
					throw new dM("InvalidQuery", "GROUP BY clause cannot be used with parent-to-child relationship (join) queries. Switch the order of tables in your query to use the child-to-parent relationship.");
				}
			}
			// Statements that are not selects, or selects without columns, produce "*"; this value
			// is cached like any other.
			if (builder.R() == 0)
			{
				builder.yk("*");
			}
			this.selectList = builder.ToString();
			return this.selectList;
		}
		/// <summary>
		/// Looks through the nested query's columns for one whose e() or C() matches the outer
		/// column's name and returns that column's C(). Throws dM with an empty code when nothing
		/// matches.
		/// </summary>
		private string ResolveColumnAlias(huu column)
		{
			hLn subquery = (hLn)this.statement.PV().g();
			using (huk<huu> columnEnumerator = subquery.Pn().F())
			{
				while (columnEnumerator.MoveNext())
				{
					huu subqueryColumn = columnEnumerator.Current;
					string name = column.C();
					if (!fb.he(name, subqueryColumn.e()) && !fb.he(name, subqueryColumn.C()))
					{
						continue;
					}
					string result = subqueryColumn.C();
					return result;
				}
			}
			throw new dM("", "Column alias could not be resolved.");
		}
		public string Q()
		{
			this.Initialize();
			string text = this.BuildOrderBy(this.tableName);
			return text;
		}
		/// <summary>
		/// m and U share ParseDeletedRange, which fills both bounds in one pass. Whichever is
		/// called first parses, and the other parses again only if its own bound came out null or
		/// empty. The date columns allowed in the range come from OP.Q.
		/// </summary>
		public string m()
		{
			if (this.statement is hPk && (this.deletedStart == null || this.deletedStart.Equals("")))
			{
				this.Initialize();
				string[] dateColumns = OP.Q(this.connection, this.statement.PV(), this.connection.Xq());
				this.ParseDeletedRange(this.criteria, dateColumns);
			}
			string result = this.deletedStart;
			return result;
		}
		public string U()
		{
			if (this.statement is hPk && (this.deletedEnd == null || this.deletedEnd.Equals("")))
			{
				this.Initialize();
				string[] dateColumns = OP.Q(this.connection, this.statement.PV(), this.connection.Xq());
				this.ParseDeletedRange(this.criteria, dateColumns);
			}
			string result = this.deletedEnd;
			return result;
		}
		/// <summary>
		/// Builds GROUP BY text by passing each GROUP BY expression to F with the connection's
		/// function information from hE. The statement is cast to hLn, so this is only valid for
		/// selects.
		/// </summary>
		public string i()
		{
			this.Initialize();
			XQC builder = new XQC();
			huw<hua> groupBy = ((hLn)this.statement).PE();
			if (groupBy != null)
			{
				Rg functions = this.connection.hE(this.statement);
				for (int index = 0; index < groupBy.e(); index++)
				{
					this.F(builder, groupBy.Y(index), functions);
				}
			}
			string result = builder.ToString();
			return result;
		}
		public bool K()
		{
			this.Initialize();
			bool result;
			if (this.statement is hes)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Returns the column of the single join's ON comparison that is not on the main table: the
		/// side whose g() text starts with the main table name is taken as the main side. For
		/// example, with main table Orders and ON Orders.CustomerId = Customers.Id, it returns
		/// Customers.Id. Returns null for no join, several joins or a non-comparison condition.
		/// </summary>
		public huu F()
		{
			huu result = null;
			if (this.statement is hLn)
			{
				huw<hPe> joinList = ((hLn)this.statement).PB();
				if (joinList != null && joinList.e() == 1)
				{
					hPe join = joinList.Y(0);
					if (join.e() == null)
					{
						this.RemoveJoinCriteria(this.statement.PO(), joinList);
					}
					if (join.e() != null && join.e() is huV)
					{
						huV condition = (huV)join.e();
						huu left = (huu)condition.C();
						huu right = (huu)condition.F();
						string table = this.statement.p();
						if (left.g().ToLower().StartsWith(table.ToLower()))
						{
							result = right;
						}
						else
						{
							result = left;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Builds a comma-separated list of "name=alias" entries, in the order the names first
		/// appear across the joins. The source table is keyed by its name passed through Cuh.x. A
		/// child-to-parent target is keyed by its relationship name J, and a parent-to-child join
		/// also adds its bare relationship name G.
		/// </summary>
		public string A()
		{
			this.Initialize();
			hkk<string> order = new hkk<string>();
			XTw<string, string> mappings = new XTw<string, string>();
			using (XbR<CPO> joinEnumerator = this.joins.D())
			{
				while (joinEnumerator.MoveNext())
				{
					CPO join = joinEnumerator.Current;
					string target = join.T.Y();
					string source = join.s.Y();
					// For child-to-parent joins the target key is the relationship name, which can
					// be null; the null check below then leaves the target out.
					if (!join.L)
					{
						target = join.J;
					}
					if (!mappings.ContainsKey(source))
					{
						mappings.qS(source, Cuh.x(this.translateNames, this.connection, source) + "=" + join.s.s());
						order.Add(source);
					}
					if (target != null && !mappings.ContainsKey(target))
					{
						mappings.qS(target, target + "=" + join.T.s());
						order.Add(target);
					}
					if (join.L)
					{
						string relation = join.G;
						if (!mappings.ContainsKey(relation))
						{
							mappings.qS(relation, relation);
							order.Add(relation);
						}
					}
				}
			}
			XQC builder = new XQC();
			using (XbR<string> nameEnumerator = order.D())
			{
				while (nameEnumerator.MoveNext())
				{
					string name = nameEnumerator.Current;
					if (builder.R() > 0)
					{
						builder.yk(",");
					}
					builder.yk(mappings.Pz(name));
				}
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// v, x and s expose flags set by ParseJoins: a LEFT child join, an INNER child join, and a
		/// LEFT parent join.
		/// </summary>
		public bool v()
		{
			this.Initialize();
			bool result = this.hasLeftChildJoin;
			return result;
		}
		public bool x()
		{
			this.Initialize();
			bool result = this.hasInnerChildJoin;
			return result;
		}
		public bool s()
		{
			this.Initialize();
			bool result = this.hasLeftParentJoin;
			return result;
		}
		/// <summary>
		/// Builds a lower-cased list of "key=value;" pairs linking output names to selected
		/// entries. Each column is handled once, keyed by its g() text. Functions give "size=..."
		/// for a Count whose table's Id metadata is not aggregatable, and "&lt;OP.i alias&gt;=..."
		/// otherwise. Join columns give owner/who/what suffix entries, and grouped join columns
		/// give their group alias.
		/// </summary>
		public string N()
		{
			this.Initialize();
			int groupFieldIndex = 1;
			hkk<string> handled = new hkk<string>();
			huw<huu> columns = this.statement.Pn();
			columns = (columns == null) ? new huw<huu>() : columns;
			XQC builder = new XQC();
			using (huk<huu> columnEnumerator = columns.F())
			{
				while (columnEnumerator.MoveNext())
				{
					huu column = columnEnumerator.Current;
					if (column is huQ)
					{
						continue;
					}
					// The function entries are written before the duplicate check, so a repeated
					// function produces a repeated pair.
					if (column is hPf)
					{
						bool countAll = fb.he(column.C(), "Count") && !fb.hk(OP.W(this.connection, fb.ha(column.Y(), this.statement.p())).s("Id").dh("aggregatable"), false);
						if (countAll)
						{
							builder.yk("size=").yk(column.e()).yk(";");
						}
						else
						{
							builder.yk(OP.i((hPf)column)).yk("=").yk(column.e()).yk(";");
						}
					}
					if (handled.Contains(column.g()))
					{
						continue;
					}
					// Only references that contain "owner.", "who." or "what." produce an entry.
					// The key starts at that word, and the value is the column's table alias and
					// name.
					if (this.isJoin && !fb.hL(column.Y()))
					{
						string reference = this.GetColumnReference(column).V.ToLower();
						if (reference.Contains("owner."))
						{
							builder.yk(XbZ.W(reference, reference.IndexOf("owner")) + "=" + column.Pa().s() + "." + column.C() + ";");
						}
						else if (reference.Contains("who."))
						{
							builder.yk(XbZ.W(reference, reference.IndexOf("who")) + "=" + column.Pa().s() + "." + column.C() + ";");
						}
						else if (reference.Contains("what."))
						{
							builder.yk(XbZ.W(reference, reference.IndexOf("what")) + "=" + column.Pa().s() + "." + column.C() + ";");
						}
						handled.Add(column.g());
					}
					// Uses the same GetGroupFieldAlias numbering as W, so keys here line up with
					// the aliases written into the select list.
					if (this.hasGroupBy && this.isJoin)
					{
						huw<hua> groupBy = ((hLn)this.statement).PE();
						if (groupBy != null && groupBy.e() > 0 && !fb.hL(column.Y()))
						{
							string alias = this.GetGroupFieldAlias(column.Y() + "_" + column.C(), groupFieldIndex);
							builder.yk(alias + "=" + column.Pa().s() + "." + column.C() + ";");
							if (fb.he(alias, "GroupField" + groupFieldIndex))
							{
								groupFieldIndex++;
							}
							handled.Add(column.g());
						}
					}
				}
			}
			// The whole result, values included, is lower-cased.
			string result = builder.ToString().ToLower();
			return result;
		}
		/// <summary>
		/// Collects values given for related-record columns, each wrapped as
		/// "&lt;field&gt;value&lt;/field&gt;" and keyed by relation. Columns with an empty value
		/// are skipped.
		/// </summary>
		public XTw<string, string> H()
		{
			XTw<string, string> relations = new XTw<string, string>();
			for (int index = 0; index < this.statement.Pn().e(); index++)
			{
				string column = this.statement.Pn().Y(index).C();
				string lower = column.ToLower();
				// Accepts names whose first '.' is the one in "__r." and that have text after it.
				// For example, "owner__r.name" has "__r." at 5 and its first '.' at 8 (5 + 3), and
				// its length 13 exceeds 9, so relation "owner__r" and field "name" are used.
				bool isRelationColumn = lower.IndexOf("__r.") > 0 && lower.IndexOf("__r.") + 3 == lower.IndexOf(".") && lower.Length > lower.IndexOf(".") + 1;
				if (isRelationColumn)
				{
					string relation = XbZ.x(lower, 0, lower.IndexOf('.'));
					lower = XbZ.W(lower, relation.Length + 1);
					string value = this.GetColumnValue(index);
					if (!value.Equals(""))
					{
						relations.qS(relation, fb.XZ("<{0}>{1}</{0}>", new string[]
						{
							fb.hf(lower),
							value
						}));
					}
				}
				else if (column.IndexOf(".") > 0)
				{
					// Other dotted names with exactly two parts, where the first part is not the
					// main table, are keyed by that first part plus the fixed suffix shown.
					string[] parts = fb.nI(column, true, '.');
					if (parts.Length == 2 && !fb.he(parts[0], this.statement.p()))
					{
						string value = this.GetColumnValue(index);
						if (!value.Equals(""))
						{
							relations.qS(parts[0] + "@evdefen_relation", fb.XZ("<{0}>{1}</{0}>", new string[]
							{
								parts[1],
								value
							}));
						}
					}
				}
			}
			return relations;
		}
		/// <summary>
		/// Returns polymorphic reference columns that came with both companion values. As a side
		/// effect it loads the main table's metadata into tableMetadata, which b, F and HasEmptyId
		/// then consult.
		/// </summary>
		public hkk<CPf> l()
		{
			hkk<CPf> polymorphic = new hkk<CPf>();
			this.tableMetadata = OP.W(this.connection, this.statement.p());
			huw<huu> columns = this.statement.Pn();
			for (int index = 0; index < columns.e(); index++)
			{
				string name = columns.Y(index).C();
				string alias = columns.Y(index).e();
				if (this.tableMetadata.C(name, alias))
				{
					hVk columnMetadata = this.tableMetadata.s(name);
					if (fb.hk(columnMetadata.dh("IsPolymorphic"), false))
					{
						CPf reference = new CPf();
						reference.V = name;
						reference.n = this.GetColumnValue(index);
						reference.X = columnMetadata.dh("RelationShipName");
						polymorphic.Add(reference);
					}
				}
			}
			// For each polymorphic column named X, the values of the columns X + "Type" and X +
			// "ExternalFieldName" are stored in O and h. The reference is kept only when fb.hL is
			// false for both.
			hkk<CPf> result = new hkk<CPf>();
			using (XbR<CPf> referenceEnumerator = polymorphic.D())
			{
				while (referenceEnumerator.MoveNext())
				{
					CPf reference = referenceEnumerator.Current;
					string typeColumn = reference.V + "Type";
					string externalColumn = reference.V + "ExternalFieldName";
					for (int index = 0; index < columns.e(); index++)
					{
						if (fb.he(typeColumn, columns.Y(index).C()))
						{
							reference.O = this.GetColumnValue(index);
						}
						else if (fb.he(externalColumn, columns.Y(index).C()))
						{
							reference.h = this.GetColumnValue(index);
						}
					}
					if (!fb.hL(reference.O) && !fb.hL(reference.h))
					{
						result.Add(reference);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Reads the literal value of the selected entry at index. Any failure yields "" and is
		/// logged at level 3 when a logger is set.
		/// </summary>
		private string GetColumnValue(int index)
		{
			string result = "";
			try
			{
				result = this.statement.Pn().Y(index).Pd().Pw().p("");
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.OP(3, "", ex);
				}
			}
			return result;
		}
		/// <summary>
		/// g and C return column definitions for CREATE TABLE and ALTER TABLE statements, wrapping
		/// any exception in fd. Other statements get an empty list, whereas ED throws for anything
		/// that is not an ALTER TABLE.
		/// </summary>
		public huw<huP> g()
		{
			huw<huP> result;
			if (this.statement is hPi)
			{
				try
				{
					hPi createTable = (hPi)this.statement;
					result = createTable.D();
				}
				catch (Exception ex)
				{
					throw new fd("Create table exception: " + fb.qu(ex));
				}
			}
			else
			{
				result = new huw<huP>();
			}
			return result;
		}
		public huw<huP> C()
		{
			huw<huP> result;
			if (this.statement is hui)
			{
				try
				{
					hui alterTable = (hui)this.statement;
					result = alterTable.Y().i();
				}
				catch (Exception ex)
				{
					throw new fd("Alter table exception: " + fb.qu(ex));
				}
			}
			else
			{
				result = new huw<huP>();
			}
			return result;
		}
		public haQ ED()
		{
			if (this.statement is hui)
			{
				hui alterTable = (hui)this.statement;
				return alterTable.Y().e();
			}
			throw new fd("Invalid statement type");
		}
		/// <summary>
		/// Used for the FROM of child subqueries. When the join was built reversed, the first
		/// join's source table replaces the argument.
		/// </summary>
		public string Mu(string table)
		{
			if (this.joinReversed)
			{
				table = this.joins.aV(0).s.Y();
			}
			string result = table;
			return result;
		}
		/// <summary>
		/// Reads a list-valued metadata entry through Cuh.Z and splits it with fb.Xj. An absent
		/// entry gives an empty array, so callers can compare lengths safely.
		/// </summary>
		private string[] GetMetadataList(hVk column, string key)
		{
			string[] result = new string[0];
			if (Cuh.Z(column, key) != null)
			{
				result = fb.Xj(Cuh.Z(column, key), false);
			}
			return result;
		}
		/// <summary>
		/// Walks the table's nesting to find the table whose s() equals alias. While the alias does
		/// not match, it follows R() when hg() holds, or e().U() when an alias was given. With no
		/// alias it only follows the hg() chain. When neither step applies, it returns the table it
		/// stopped at.
		/// </summary>
		public static hLZ C(hLZ table, string alias)
		{
			hLZ result;
			if (fb.hL(alias) || !fb.he(table.s(), alias))
			{
				if (table.hg())
				{
					result = C(table.R(), alias);
					return result;
				}
				if (table.e() != null && !fb.hL(alias))
				{
					result = C(table.e().U(), alias);
					return result;
				}
				result = table;
				return result;
			}
			result = table;
			return result;
		}
		public hkk<object> EE()
		{
			hkk<object> result = this.unsupportedCriteria;
			return result;
		}
		/// <summary>
		/// Builds the CPO for a join of source to target. It orients the ON columns so that
		/// sourceColumn belongs to source, handles ON conditions through an intermediate table by
		/// chaining to an existing join, and then lets ResolveRelationship decide the relationship
		/// kind. join.k stays false when no relationship is found.
		/// </summary>
		private CPO CreateJoin(hLZ source, hLZ target, huV condition, hak joinType, hkk<CPO> existingJoins)
		{
			CPO join = new CPO();
			// Tables that are nested queries are rejected before any metadata is loaded.
			if (source.hR())
			{
				throw new fd("Unsupported join to a nested query " + source.Y() + ".");
			}
			if (target.hR())
			{
				throw new fd("Unsupported join to a nested query " + target.Y() + ".");
			}
			string sourceName = source.Y();
			string targetName = target.Y();
			join.k = false;
			join.div = joinType;
			join.s = source;
			join.T = target;
			XbT<string> tableNames = new XbT<string>();
			tableNames.Add(sourceName);
			tableNames.Add(targetName);
			XTw<string, hVk[]> metadata = this.LoadColumns(null, null, tableNames);
			huu sourceColumn = null;
			huu targetColumn = null;
			if (condition != null)
			{
				huu left = (huu)condition.C();
				huu right = (huu)condition.F();
				if (sourceName.Equals(left.Y()))
				{
					sourceColumn = left;
					targetColumn = right;
				}
				else if (sourceName.Equals(right.Y()))
				{
					sourceColumn = right;
					targetColumn = left;
				}
				else
				{
					// Neither ON side is on the source table, so the side not on the target
					// becomes the join's source (the intermediate table), and its metadata is
					// loaded if missing. An existing join that starts (first try) or ends (second
					// try) at that table, and has a column whose relationshipName equals the
					// target, becomes join.I.
					hLZ intermediate;
					if (fb.he(target.Y(), left.Y()))
					{
						intermediate = right.Pa();
						sourceColumn = right;
						targetColumn = left;
						join.s = right.Pa();
					}
					else
					{
						intermediate = left.Pa();
						sourceColumn = left;
						targetColumn = right;
						join.s = left.Pa();
					}
					hVk[] intermediateColumns;
					if (metadata.ContainsKey(intermediate.Y().ToLower()))
					{
						intermediateColumns = metadata.Pz(intermediate.Y().ToLower());
					}
					else
					{
						if (!tableNames.Contains(intermediate.Y()))
						{
							tableNames.Add(intermediate.Y());
							metadata = this.LoadColumns(null, null, tableNames);
						}
						intermediateColumns = metadata.Pz(intermediate.Y().ToLower());
					}
					using (XbR<CPO> joinEnumerator = existingJoins.D())
					{
						while (joinEnumerator.MoveNext())
						{
							CPO existing = joinEnumerator.Current;
							bool matched = this.MatchRelationship(intermediateColumns, intermediate, existing, join, target, true);
							if (!matched)
							{
								matched = this.MatchRelationship(intermediateColumns, intermediate, existing, join, target, false);
							}
							if (matched)
							{
								source = join.s;
								target = join.T;
								bool reload = false;
								if (!metadata.ContainsKey(join.s.Y().ToLower()))
								{
									tableNames.Add(join.s.Y());
									reload = true;
								}
								if (!metadata.ContainsKey(join.T.Y().ToLower()))
								{
									tableNames.Add(join.T.Y());
									reload = true;
								}
								if (reload)
								{
									metadata = this.LoadColumns(null, null, tableNames);
								}
								break;
							}
						}
					}
				}
			}
			// targetReferenced is true when ORDER BY or the original WHERE mentions the target
			// table. ResolveRelationship then keeps a child-to-parent reading instead of forcing a
			// child relationship.
			bool targetReferenced = this.IsOrderedBy(join.T.Y());
			if (!targetReferenced)
			{
				targetReferenced = this.CriteriaReferencesTable(join.T.Y(), this.statement.PO());
			}
			// With an ON condition whose column on either side is still null, no relationship is
			// resolved and the join is returned with k false.
			bool incomplete = condition != null && (targetColumn == null || sourceColumn == null);
			if (!incomplete)
			{
				this.ResolveRelationship(join, metadata, sourceColumn, targetColumn, source, target, targetReferenced, existingJoins);
			}
			return join;
		}
		/// <summary>
		/// matchSource chooses whether existing's source or target must be the given table. On a
		/// match the join becomes table -&gt; target, chained to existing through I.
		/// </summary>
		private bool MatchRelationship(hVk[] columns, hLZ table, CPO existing, CPO join, hLZ target, bool matchSource)
		{
			bool result = false;
			if (fb.he(matchSource ? existing.s.Y() : existing.T.Y(), table.Y()))
			{
				foreach (hVk column in columns)
				{
					if (!fb.hL(column.dh("relationshipName")) && fb.he(target.Y(), column.dh("relationshipName")))
					{
						join.k = true;
						join.s = table;
						join.T = target;
						join.I = existing;
						result = true;
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Decides the relationship kind. A child-to-parent join sets J (relationship name) with L
		/// false; a parent-to-child join sets G with L true. The per-table lists childtables,
		/// childtableRelatedFields and RelationshipNames are read from the first column's metadata
		/// and indexed in parallel. Both lookup directions are tried first, then any column whose
		/// referenceto includes the target. Finally a child relationship is forced unless the
		/// target is referenced or a parent link is allowed.
		/// </summary>
		private void ResolveRelationship(CPO join, XTw<string, hVk[]> metadata, huu sourceColumn, huu targetColumn, hLZ source, hLZ target, bool targetReferenced, hkk<CPO> existingJoins)
		{
			string sourceTable = (sourceColumn != null) ? sourceColumn.Pa().Y().ToLower() : source.Y().ToLower();
			string targetTable = (targetColumn != null) ? targetColumn.Pa().Y().ToLower() : target.Y().ToLower();
			// Metadata is reloaded when any of the three tables involved is missing, since columns
			// can belong to a table other than source or target.
			if (!metadata.ContainsKey(source.Y().ToLower()) || !metadata.ContainsKey(targetTable) || !metadata.ContainsKey(sourceTable))
			{
				XbT<string> tableNames = new XbT<string>();
				tableNames.Add(source.Y().ToLower());
				tableNames.Add(targetTable);
				if (!tableNames.Contains(sourceTable))
				{
					tableNames.Add(sourceTable);
				}
				metadata = this.LoadColumns(null, null, tableNames);
			}
			hVk[] sourceColumns = metadata.Pz(source.Y().ToLower());
			hVk[] targetColumns = metadata.Pz(targetTable);
			string[] sourceChildTables = this.GetMetadataList(sourceColumns[0], "childtables");
			string[] targetChildTables = this.GetMetadataList(targetColumns[0], "childtables");
			string[] sourceChildFields = this.GetMetadataList(sourceColumns[0], "childtableRelatedFields");
			string[] targetChildFields = this.GetMetadataList(targetColumns[0], "childtableRelatedFields");
			string[] sourceRelationships = this.GetMetadataList(sourceColumns[0], "RelationshipNames");
			string[] targetRelationships = this.GetMetadataList(targetColumns[0], "RelationshipNames");
			// The parallel lists must have matching lengths for the index lookups below. Otherwise
			// an InternalError is thrown, or with dhs set the join is left unresolved.
			if (sourceChildTables.Length != sourceRelationships.Length || targetChildTables.Length != targetRelationships.Length)
			{
				if (!this.dhs)
				{
					throw new dM("InternalError", "Unable to get the child tables and the relationship necessary to execute a join query.");
				}
				return;
			}
			// A WHERE comparison on the pseudo column with this name can force ParentToChild. The
			// key is spelled as the code spells it.
			string relationshipType = this.pseudoColumnValues.Pz("SFRealtionshipType");
			string columnName = null;
			if (sourceColumn != null)
			{
				columnName = sourceColumn.C();
				string tableReference = Cuh.x(this.translateNames, this.connection, sourceTable);
				string fieldReference = Cuh.F(this.translateNames, this.connection, sourceColumn.Y(), columnName);
				// Finds the source among the target's child tables, matching both the related
				// field and the table. That makes the source the child, so J and the namepointing
				// flag are taken from the source column's metadata. k is true only for a non-empty
				// J that is not namepointing.
				for (int index = 0; index < targetChildFields.Length; index++)
				{
					if (!XbZ.Q(fieldReference, targetChildFields[index]) || !fb.he(tableReference, targetChildTables[index]))
					{
						continue;
					}
					foreach (hVk column in metadata.Pz(sourceTable))
					{
						if (XbZ.Q(columnName, column.o()))
						{
							join.J = Cuh.Z(column, "relationshipName");
							join.V = fb.hk(Cuh.Z(column, "namepointing"), false);
							join.k = !fb.hL(join.J) && !join.V;
							join.L = false;
							break;
						}
					}
					break;
				}
				// If no parent link was found and the target is not referenced elsewhere, the
				// reverse lookup makes the target a child of the source, using G from
				// RelationshipNames.
				if (join.J == null && !targetReferenced)
				{
					string targetColumnName = targetColumn.C();
					tableReference = Cuh.x(this.translateNames, this.connection, targetTable);
					fieldReference = Cuh.F(this.translateNames, this.connection, targetColumn.Y(), targetColumnName);
					for (int index = 0; index < sourceChildFields.Length; index++)
					{
						if (XbZ.Q(fieldReference, sourceChildFields[index]) && fb.he(tableReference, sourceChildTables[index]) && !fb.hL(sourceRelationships[index]))
						{
							join.k = true;
							join.G = sourceRelationships[index];
							join.L = true;
							break;
						}
					}
				}
			}
			// A child-to-parent join is chained to an earlier join whose target is this join's
			// source. AppendRelationshipPath then prefixes that join's path.
			if (join.k && !join.L)
			{
				using (XbR<CPO> joinEnumerator = existingJoins.D())
				{
					while (joinEnumerator.MoveNext())
					{
						CPO existing = joinEnumerator.Current;
						if (!fb.hL(existing.J) && fb.he(existing.T.Y(), join.s.Y()))
						{
							join.I = existing;
							break;
						}
					}
				}
			}
			// A relationship found by either lookup above is final; the fallback and the forced
			// child relationship below apply only when both lookups found nothing.
			if (join.J != null || join.G != null)
			{
				return;
			}
			// Fallback: the first source column whose lower-cased referenceto list contains the
			// target, and whose name matches the ON column when there is one, supplies J.
			foreach (hVk column in metadata.Pz(sourceTable))
			{
				string referenceTo = Cuh.Z(column, "referenceto");
				hkk<string> referencedTables = (referenceTo != null) ? fb.XG(fb.Xj(referenceTo.ToLower(), true)) : null;
				if ((columnName == null || XbZ.Q(columnName, column.o())) && referencedTables != null && referencedTables.Contains(targetTable))
				{
					join.J = Cuh.Z(column, "relationshipName");
					join.V = fb.hk(Cuh.Z(column, "namepointing"), false);
					join.k = true;
					join.L = false;
					break;
				}
			}
			// The parent reading survives only if the target is referenced, or if J was found and
			// relationshipType is absent or not ParentToChild. Otherwise J is cleared and the
			// target is searched among the source's child tables.
			bool keepParent = targetReferenced || (join.J != null && (relationshipType == null || !XbZ.Q(relationshipType, "ParentToChild")));
			if (!keepParent)
			{
				join.J = null;
				for (int index = 0; index < sourceChildTables.Length; index++)
				{
					string childTable = sourceChildTables[index].Trim();
					if (XbZ.Q(childTable, targetTable) && !sourceRelationships[index].Trim().Equals(""))
					{
						join.G = sourceRelationships[index].Trim();
						join.k = true;
						join.L = true;
						break;
					}
				}
			}
		}
		private CPa GetColumnReference(huu column)
		{
			CPa reference = this.BuildColumnReference(column);
			return reference;
		}
		/// <summary>
		/// Builds a CPa for a column. n is the table (main table when absent), O the mapped column
		/// name, V the path written into SOQL, and h the table that path belongs to (empty when no
		/// join matches). The column's alias decides which join applies: a match on a join's target
		/// alias beats a match on its source alias.
		/// </summary>
		private CPa BuildColumnReference(huu column)
		{
			CPa reference = new CPa();
			reference.n = column.Y();
			// The main table's alias is the default and is replaced by the column's own table
			// alias when it has one.
			string alias = (this.statement.ay(this.tableName) != null) ? this.statement.ay(this.tableName).s() : "";
			if (reference.n == null)
			{
				reference.n = this.tableName;
			}
			VX metadata = null;
			if (this.translateNames)
			{
				string table = reference.n;
				if (this.statement != null && this.statement.ay(table) != null)
				{
					table = this.statement.p(table);
				}
				metadata = OP.W(this.connection, table);
			}
			reference.O = Cuh.U(this.translateNames, metadata, column.C());
			reference.h = "";
			reference.V = reference.n + "." + reference.O;
			if (column.Pa() != null)
			{
				alias = column.Pa().s();
			}
			string name = column.C();
			string mappedName = name;
			if (this.joins.dS() > 0)
			{
				mappedName = Cuh.U(this.translateNames, metadata, name);
			}
			// Ranks are 1 for a source match and 0 for a target match. Because only a lower rank
			// replaces the choice, the first source match stands until any target match replaces
			// it.
			int bestRank = 99;
			CPO sourceJoin = null;
			CPO targetJoin = null;
			using (XbR<CPO> joinEnumerator = this.joins.D())
			{
				while (joinEnumerator.MoveNext())
				{
					CPO join = joinEnumerator.Current;
					if (XbZ.Q(alias, join.s.s()))
					{
						int rank = 1;
						if (rank < bestRank)
						{
							sourceJoin = join;
							targetJoin = null;
							bestRank = rank;
						}
					}
					if (XbZ.Q(alias, join.T.s()))
					{
						int rank = 0;
						if (rank < bestRank)
						{
							sourceJoin = null;
							targetJoin = join;
							bestRank = rank;
						}
					}
				}
			}
			// For a target column the path comes from AppendRelationshipPath. For example, with
			// source Orders, J "Customer__r" and column Name, and Cuh leaving names as they are, V
			// becomes "Orders.Customer__r.Name" with h "Orders". A source column becomes
			// relationship name plus "." plus the mapped name.
			if (targetJoin != null)
			{
				XQC path = new XQC();
				this.AppendRelationshipPath(targetJoin, name, reference, path);
				reference.V = path.ToString();
			}
			else if (sourceJoin != null)
			{
				reference.V = Cuh.x(this.translateNames, this.connection, this.GetRelationshipName(sourceJoin, this.tableName)) + "." + mappedName;
				reference.h = Cuh.x(this.translateNames, this.connection, sourceJoin.s.Y());
			}
			return reference;
		}
		private void AppendRelationshipPath(CPO join, string column, CPa reference, XQC path)
		{
			if (join.I != null)
			{
				this.AppendRelationshipPath(join.I, null, reference, path);
			}
			if (join.L && join.I == null)
			{
				if (path.R() == 0)
				{
					reference.h = join.T.Y();
				}
				path.yk(Cuh.x(this.translateNames, this.connection, join.T.Y())).yk((column != null) ? ("." + Cuh.F(this.translateNames, this.connection, join.T.Y(), column)) : "");
			}
			else
			{
				// Namepointing parent relationships only accept the columns
				// ValidatePolymorphicColumn allows; other columns throw fd.
				if (join.V && column != null)
				{
					this.ValidatePolymorphicColumn(column, join.J, this.tableName);
				}
				if (join.I == null)
				{
					path.yk(Cuh.x(this.translateNames, this.connection, this.GetRelationshipName(join, join.s.Y())));
					reference.h = join.s.Y();
				}
				path.yk((join.J != null) ? ("." + join.J) : "").yk((column != null) ? ("." + Cuh.F(this.translateNames, this.connection, join.T.Y(), column)) : "");
			}
		}
		/// <summary>
		/// The column is lower-cased, so the check against the 17 allowed names ignores case.
		/// </summary>
		private void ValidatePolymorphicColumn(string column, string relationship, string table)
		{
			column = column.ToLower();
			bool available = column.Equals("alias") || column.Equals("email") || column.Equals("firstname") || column.Equals("isactive") || column.Equals("lastname") || column.Equals("lastreferencedate") || column.Equals("lastvieweddate") || column.Equals("name") || column.Equals("nameoralias") || column.Equals("phone") || column.Equals("profileid") || column.Equals("recordtypeid") || column.Equals("title") || column.Equals("type") || column.Equals("userroleid") || column.Equals("username") || column.Equals("id");
			if (!available)
			{
				throw new fd(string.Concat(new string[]
				{
					"The column ",
					column,
					" is not available for the relationship ",
					relationship,
					" on table ",
					table,
					"."
				}));
			}
		}
		/// <summary>
		/// When table differs from the join's source, the name is replaced by the relationship name
		/// J of a join that ends at that source (compared case-insensitively). This lets a chained
		/// path use the parent relationship instead of a table name.
		/// </summary>
		private string GetRelationshipName(CPO join, string table)
		{
			string name = join.s.Y();
			if (!XbZ.Q(table, name))
			{
				using (XbR<CPO> joinEnumerator = this.joins.D())
				{
					while (joinEnumerator.MoveNext())
					{
						CPO other = joinEnumerator.Current;
						if (other.T.Y().ToLower().Equals(name.ToLower()) && other.J != null)
						{
							name = other.J;
							break;
						}
					}
				}
			}
			return name;
		}
		/// <summary>
		/// Only the first join is resolved; every later join entry goes straight to
		/// unsupportedCriteria. Joins that fail to resolve with dhs set are recorded the same way.
		/// </summary>
		private void ParseJoins(hLn select)
		{
			hLZ mainTable = C(select.PV(), null);
			huw<hPe> joinList = select.PB();
			for (int index = 0; index < joinList.e(); index++)
			{
				if (index != 0)
				{
					this.unsupportedCriteria.Add(joinList.Y(index));
					continue;
				}
				hak joinType = joinList.Y(index).s();
				CPO join = this.ResolveJoin(mainTable, joinList.Y(index), this.joins, joinList.e(), joinList.Y(index).e());
				if (join == null)
				{
					this.unsupportedCriteria.Add(joinList.Y(index));
					continue;
				}
				// Child joins update the LEFT/INNER flags and register their relationship in
				// childRelations. For parent joins, only the LEFT case sets a flag.
				if (join.L)
				{
					if (joinType == hak.Left)
					{
						this.hasLeftChildJoin = true;
					}
					if (joinType == hak.Inner)
					{
						this.hasInnerChildJoin = true;
					}
					this.childRelationCount++;
					this.childRelations.qS(Cuh.x(this.translateNames, this.connection, join.T.Y()).ToLower(), join.G);
				}
				else if (joinType == hak.Left)
				{
					this.hasLeftParentJoin = true;
				}
				this.joins.Add(join);
			}
		}
		/// <summary>
		/// Turns one join entry into a CPO, or null. The ON condition must be a single comparison,
		/// unless dhs is set and it is an AND group. In that case the left part is tried first, and
		/// whichever part is not used goes into unsupportedCriteria, so ON a AND b resolves on a
		/// and records b. Any other shape is recorded and gives null.
		/// </summary>
		private CPO ResolveJoin(hLZ mainTable, hPe join, hkk<CPO> existingJoins, int joinCount, hua condition)
		{
			hak joinType = join.s();
			huV comparison = null;
			if (condition != null)
			{
				if (condition is huV)
				{
					comparison = (huV)condition;
				}
				else
				{
					if (!this.dhs)
					{
						throw new dM("InvalidJoin", "Only one criteria may be specified for a join condition.");
					}
					if (condition is hug && ((hug)condition).Q() == hPV.And)
					{
						hug group = (hug)condition;
						CPO result = this.ResolveJoin(mainTable, join, existingJoins, joinCount, group.g());
						if (result != null)
						{
							if (!this.unsupportedCriteria.Contains(group.t()))
							{
								this.unsupportedCriteria.Add(group.t());
							}
							return result;
						}
						if (!this.unsupportedCriteria.Contains(group.g()))
						{
							this.unsupportedCriteria.Add(group.g());
						}
						return this.ResolveJoin(mainTable, join, existingJoins, joinCount, group.t());
					}
					this.unsupportedCriteria.Add(condition);
					return null;
				}
			}
			hLZ joinedTable = null;
			string alias = null;
			// A join whose table is the main table itself is not resolved and ends up in
			// unsupportedCriteria.
			if (fb.he(mainTable.Y(), join.U().Y()))
			{
				return null;
			}
			if (comparison == null)
			{
				joinedTable = C(join.U(), null);
			}
			else
			{
				// Both ON operands must be columns, one on the main table and one on the joined
				// table. The alias kept is the one of the side that is not on the main table, and
				// C then looks that alias up from the main table to find the joined table.
				string rightAlias = null;
				string leftAlias = null;
				if (!(comparison.C() is huu) || !(comparison.F() is huu))
				{
					return null;
				}
				huu left = (huu)comparison.C();
				huu right = (huu)comparison.F();
				if ((!fb.he(right.Y(), mainTable.Y()) || !fb.he(left.Y(), join.U().Y())) && (!fb.he(left.Y(), mainTable.Y()) || !fb.he(right.Y(), join.U().Y())))
				{
					return null;
				}
				if (!fb.he(right.Y(), mainTable.Y()))
				{
					rightAlias = right.Pa().s();
				}
				if (!fb.he(left.Y(), mainTable.Y()))
				{
					leftAlias = left.Pa().s();
				}
				if (rightAlias == null && leftAlias == null)
				{
					rightAlias = right.Pa().s();
				}
				// When both sides carry aliases, the side whose partner is already the target of a
				// join from the main alias is treated as known, and the other alias is used.
				if (!fb.hL(rightAlias) && !fb.hL(leftAlias))
				{
					using (XbR<CPO> joinEnumerator = this.joins.D())
					{
						while (joinEnumerator.MoveNext())
						{
							CPO existing = joinEnumerator.Current;
							if (existing.T.s().Equals(leftAlias) && existing.s.s().Equals(mainTable.s()))
							{
								alias = rightAlias;
								break;
							}
							if (existing.T.s().Equals(rightAlias) && existing.s.s().Equals(mainTable.s()))
							{
								alias = leftAlias;
								break;
							}
						}
					}
					if (alias == null)
					{
						alias = rightAlias;
					}
				}
				else
				{
					if (!fb.hL(rightAlias))
					{
						alias = rightAlias;
					}
					else
					{
						alias = leftAlias;
					}
				}
				joinedTable = C(mainTable, alias);
			}
			// FULL joins always fail: they throw, or return null with dhs set.
			if (joinType == hak.Full)
			{
				if (!this.dhs)
				{
					throw new dM("InvalidJoin", string.Concat(new string[]
					{
						"Salesforce does not support FULL joins. There is no valid relationship from table ",
						mainTable.Y(),
						" to ",
						joinedTable.Y(),
						" for the join condition specified in the query."
					}));
				}
				return null;
			}
			if (joinedTable == null)
			{
				if (!this.dhs)
				{
					throw new dM("InvalidJoin", string.Concat(new object[]
					{
						"Attempted to join to table ",
						C(join.U(), null),
						" with ON condition referencing a table not recognized at this point [",
						alias,
						"]."
					}));
				}
				return null;
			}
			// If the relationship is not found in the given direction, a lone LEFT join is retried
			// with the tables swapped. joinReversed is set only when that retry succeeds, because
			// otherwise the call throws or returns null first.
			CPO created = this.CreateJoin(mainTable, joinedTable, comparison, joinType, existingJoins);
			if (!created.k)
			{
				if (joinCount == 1 && joinType == hak.Left)
				{
					created = this.CreateJoin(joinedTable, mainTable, comparison, joinType, existingJoins);
				}
				if (!created.k)
				{
					if (!this.dhs)
					{
						throw new dM("InvalidJoin", string.Concat(new string[]
						{
							"Salesforce allows you to join based on a relationship between tables. There is no valid relationship from table ",
							mainTable.Y(),
							" to ",
							joinedTable.Y(),
							" for the join condition specified in the query."
						}));
					}
					return null;
				}
				this.joinReversed = true;
			}
			return created;
		}
		/// <summary>
		/// For selects, the work is done once and guarded by initialized. translateNames must
		/// already be set, because ParseJoins uses it for childRelations keys. For GETDELETED
		/// statements, table name and criteria are reset on every call, with no stripping.
		/// </summary>
		private void Initialize()
		{
			if (this.statement is hLn)
			{
				if (!this.initialized)
				{
					hLn select = (hLn)this.statement;
					this.criteria = this.ExtractPseudoColumnCriteria(select.PO());
					this.tableName = this.statement.p();
					this.tables = this.GetTables(this.statement);
					if (select.PB() != null && select.PB().e() > 0)
					{
						this.isJoin = true;
						huR where = select.PO();
						// For joins the criteria are rebuilt from the original WHERE, so
						// pseudo-column comparisons stay in the tree here while their values are
						// still recorded in pseudoColumnValues.
						this.criteria = this.RemoveJoinCriteria(where, select.PB());
						this.ParseJoins(select);
					}
					if (select != null && select.PE() != null && select.PE().e() > 0)
					{
						this.hasGroupBy = true;
					}
					this.initialized = true;
				}
			}
			else if (this.statement is hPk)
			{
				this.tableName = this.statement.p();
				this.criteria = this.statement.PO();
			}
		}
		/// <summary>
		/// Lists the main table and each join's table, each unwrapped through C with no alias.
		/// </summary>
		private huw<hLZ> GetTables(haZ query)
		{
			huw<hLZ> result = new huw<hLZ>();
			if (query.PV() != null)
			{
				result.Add(C(query.PV(), null));
			}
			if (query is hLn)
			{
				huw<hPe> joinList = ((hLn)query).PB();
				using (huk<hPe> joinEnumerator = joinList.F())
				{
					while (joinEnumerator.MoveNext())
					{
						hPe join = joinEnumerator.Current;
						hLZ table = C(join.U(), null);
						if (table != null)
						{
							result.Add(table);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only join queries are checked. The result is true as soon as one ORDER BY item is a
		/// column of table, or a function with such a column among its arguments at any depth.
		/// </summary>
		private bool IsOrderedBy(string table)
		{
			bool result = false;
			if (this.statement == null || !this.isJoin)
			{
				return result;
			}
			hLn select = (hLn)this.statement;
			if (select.Pj() != null)
			{
				huw<hLT> orderBy = select.Pj();
				using (huk<hLT> orderEnumerator = orderBy.F())
				{
					while (orderEnumerator.MoveNext())
					{
						hLT order = orderEnumerator.Current;
						huu column = (huu)order.W();
						if (column is hPf)
						{
							result = this.FunctionReferencesTable((hPf)column, table);
						}
						else if (column is hPT)
						{
							result = fb.he(column.Y(), table);
						}
						if (result)
						{
							break;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Writes the ORDER BY items that b accepts for table. Comparing the builder length before
		/// and after tells whether b wrote anything, so NULLS FIRST/LAST is added only after items
		/// that were actually written.
		/// </summary>
		private string BuildOrderBy(string table)
		{
			XQC builder = new XQC();
			if (this.statement != null)
			{
				hLn select = (hLn)this.statement;
				if (select.Pj() != null)
				{
					huw<hLT> orderBy = select.Pj();
					using (huk<hLT> orderEnumerator = orderBy.F())
					{
						while (orderEnumerator.MoveNext())
						{
							hLT order = orderEnumerator.Current;
							int lengthBefore = builder.R();
							this.b(order, builder, table);
							if (order.m() && builder.R() > lengthBefore)
							{
								builder.yk(" NULLS " + (order.Q() ? "FIRST" : "LAST"));
							}
						}
					}
				}
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Appends one ORDER BY item. Functions are always written, with DESC when descending and
		/// nothing for ascending. Columns are skipped when tableMetadata does not mark them
		/// sortable. In joins, a column is written only if its reference belongs to table, which is
		/// how the outer query and each child subquery get their own items.
		/// </summary>
		public void b(hLT order, XQC builder, string table)
		{
			huu column = (huu)order.W();
			if (column is hPf)
			{
				XQC function = new XQC();
				this.BuildFunction(function, (hPf)column);
				if (builder.R() > 0)
				{
					builder.yk(",");
				}
				builder.yk(function.ToString());
				if (order.Y() == hab.Descending)
				{
					builder.yk(" DESC");
				}
				return;
			}
			string name = column.C();
			if (this.tableMetadata != null && !fb.hk(this.tableMetadata.OG(name, "sortable"), true))
			{
				return;
			}
			if (this.isJoin)
			{
				CPa reference = this.GetColumnReference(column);
				if (reference.h.ToLower().Equals(table.ToLower()))
				{
					name = reference.V;
				}
				else
				{
					name = "";
				}
			}
			if (name.Equals(""))
			{
				return;
			}
			// With field-type validation, columns whose Cuh.o type is "address" cannot be ordered:
			// dM is thrown, or the item is dropped when dhs is set.
			if (this.validateFieldTypes && this.tableMetadata != null)
			{
				foreach (hVk columnMetadata in this.tableMetadata.p())
				{
					if (!fb.he(columnMetadata.o(), name))
					{
						continue;
					}
					string type = Cuh.o(columnMetadata);
					if ("address".Equals(type))
					{
						if (!this.dhs)
						{
							throw new dM("500", "Field '{0}' can not be ordered in a query call.", name);
						}
						return;
					}
					break;
				}
			}
			if (builder.R() > 0)
			{
				builder.yk(", ");
			}
			builder.yk(Cuh.F(this.translateNames || this.mapColumnNames, this.connection, table, name));
			builder.yk(" " + ((order.Y() == hab.Ascending) ? "ASC" : "DESC"));
		}
		/// <summary>
		/// Appends one GROUP BY expression. A column is rejected when its metadata has isgroupable
		/// "false" or type address or location, or when the select list applies a function to that
		/// same column that functions.qj reports with qz and uV. Function expressions must be
		/// listed in CaM.k.
		/// </summary>
		public void F(XQC builder, hua expression, Rg functions)
		{
			if (expression is hPT)
			{
				hPT column = (hPT)expression;
				string name = column.C();
				if (this.tableMetadata != null)
				{
					foreach (hVk columnMetadata in this.tableMetadata.p())
					{
						if (!fb.he(columnMetadata.o(), name))
						{
							continue;
						}
						string type = Cuh.o(columnMetadata);
						if ("false".Equals(columnMetadata.dh("isgroupable")) || "address".Equals(type) || "location".Equals(type))
						{
							if (!this.dhs)
							{
								throw new dM("500", "Field '{0}' can not be grouped in a query call.", name);
							}
							return;
						}
						break;
					}
				}
				// A function that qj cannot describe is logged and ignored for this check instead
				// of failing the query.
				using (huk<huu> columnEnumerator = this.statement.Pn().F())
				{
					while (columnEnumerator.MoveNext())
					{
						huu selected = columnEnumerator.Current;
						if (!(selected is hPf) || functions == null)
						{
							continue;
						}
						huw<hua> arguments = ((hPf)selected).t();
						string groupedName = ((hPT)expression).g();
						en info;
						try
						{
							info = functions.qj((hPf)selected);
						}
						catch (Exception ex)
						{
							if (this.logger != null)
							{
								this.logger.OP(3, "300", ex);
							}
							continue;
						}
						if (info.qz() && info.uV() && arguments.e() > 0 && arguments.Y(0) is hPT && fb.he(groupedName, ((hPT)arguments.Y(0)).g()))
						{
							this.Unsupported(selected, "300", fb.Ci("Grouped field '{0}' should not be aggregated.", groupedName));
							return;
						}
					}
				}
				if (this.isJoin)
				{
					name = this.GetColumnReference(column).V;
				}
				else
				{
					name = column.C();
				}
				builder.yk((builder.R() == 0) ? "" : ", ").yk(Cuh.F(this.translateNames, this.connection, this.tableName, name));
			}
			else if (expression is hPf)
			{
				// Function names are upper-cased before the CaM.k comparison. With dhs set, a
				// function not listed there is silently left out of GROUP BY.
				bool isDateFunction = false;
				string function = ((hPf)expression).g().ToUpper();
				for (int index = 0; index < CaM.k.Length; index++)
				{
					if (CaM.k[index].Equals(function))
					{
						isDateFunction = true;
						break;
					}
				}
				if (!isDateFunction && !this.dhs)
				{
					throw COj.D("500", "Only date aggregate functions are allowed as grouping expressions.", new object[0]);
				}
				if (isDateFunction)
				{
					XQC functionBuilder = new XQC();
					this.BuildFunction(functionBuilder, (hPf)expression);
					builder.yk((builder.R() == 0) ? "" : ", ").yk(functionBuilder.ToString());
				}
			}
		}
		/// <summary>
		/// Writes one selected function as NAME(args) followed by its OP.i alias, rewriting COUNT
		/// forms first. keepArguments leaves the arguments as given. COUNT() is written bare, with
		/// no alias, when the table's Id metadata reports aggregatable for an empty, heL or heu
		/// argument, or reports not aggregatable for COUNT(Id).
		/// </summary>
		public void Oh(haZ query, hPf function, XQC builder, bool keepArguments)
		{
			// start is taken before the separator, so rolling back to it also removes the comma.
			int start = builder.R();
			if (builder.R() > 0)
			{
				builder.yk(",");
			}
			string name = function.C();
			if (fb.he(name, "COUNT"))
			{
				bool aggregatable = fb.hk(OP.W(this.connection, query.p()).s("Id").dh("aggregatable"), false);
				// With no arguments and Id not aggregatable, an Id column of the main table is
				// added as the argument, so the result reads COUNT(Id) with the alias.
				if (function.t().e() == 0)
				{
					if (!keepArguments)
					{
						if (!aggregatable)
						{
							function.t().Add(new hPT(query.PV(), "Id"));
						}
						else
						{
							builder.yk("COUNT()");
							return;
						}
					}
				}
				else if (function.t().e() == 1)
				{
					// A heu argument whose K() is 11 is replaced by a heL. The aggregatable test
					// that follows still looks at the original argument object.
					hua argument = function.t().Y(0);
					if (argument is heu && ((heu)argument).K() == 11)
					{
						function.t().Clear();
						function.t().Add(new heL());
					}
					if (argument is heL || argument is heu)
					{
						if (!keepArguments)
						{
							if (!aggregatable)
							{
								function.t().Clear();
								function.t().Add(new hPT(query.PV(), "Id"));
							}
							else
							{
								builder.yk("COUNT()");
								return;
							}
						}
					}
					else
					{
						if (argument is hPT && fb.he(((hPT)argument).C(), "Id") && !aggregatable)
						{
							builder.yk("COUNT()");
							return;
						}
						// COUNT(DISTINCT x) is rewritten to COUNT_DISTINCT(x), or
						// COUNT_DISTINCT(Id) when DISTINCT has no argument. Any other nested
						// function inside COUNT throws dM.
						if (argument is hPf)
						{
							hPf inner = (hPf)argument;
							if ("DISTINCT".Equals(inner.C().ToUpper()))
							{
								if (!keepArguments)
								{
									name = "COUNT_DISTINCT";
									function.t().Clear();
									if (inner.t().e() > 0)
									{
										hua innerArgument = inner.t().Y(0);
										function.t().Add(innerArgument);
									}
									else
									{
										function.t().Add(new hPT(query.PV(), "Id"));
									}
								}
							}
							else
							{
								throw new dM("Distinct", inner.C() + " cannot be used with COUNT, only DISTINCT is allowed.");
							}
						}
					}
				}
			}
			// Every argument must be a column, or a DISTINCT under COUNT. MINDATE is written as
			// MIN. In joins a column is replaced by its relationship path, and aggregating a
			// column of a parent-to-child join throws fd.
			bool first = true;
			huw<hua> functionArguments = function.t();
			VX metadata = null;
			if (this.translateNames)
			{
				metadata = OP.W(this.connection, this.tableName);
			}
			using (huk<hua> argumentEnumerator = functionArguments.F())
			{
				while (argumentEnumerator.MoveNext())
				{
					hua current = argumentEnumerator.Current;
					if (!(current is huu || (function.C().ToUpper().Equals("COUNT") && current is hPf && ((hPf)current).C().ToUpper().Equals("DISTINCT"))))
					{
						throw new fd("Only column names may be specified as inputs for server side formulas.");
					}
					huu column = (huu)current;
					if (current is hPf && ((hPf)current).C().ToUpper().Equals("DISTINCT") && !name.ToUpper().Equals("COUNT") && !name.ToUpper().Equals("COUNT_DISTINCT"))
					{
						throw new dM("Distinct", name + " cannot be used with DISTINCT.");
					}
					if (column is hPf)
					{
						// A nested function is written through BuildFunction, after the opening
						// "NAME(" or the separator; a rejected one drops this aggregate.
						XQC nested = new XQC();
						this.BuildFunction(nested, (hPf)column);
						if (nested.R() == 0)
						{
							builder.F(start);
							return;
						}
						builder.yk(!first ? "," : (XbZ.Q(name, "MINDATE") ? "MIN" : name) + "(");
						builder.yk(nested.ToString());
						first = false;
					}
					else
					{
						string columnName = column.C();
						if (this.isJoin)
						{
							CPa reference = this.GetColumnReference(column);
							if (this.childRelationCount > 0)
							{
								throw new fd("Aggregations on the Child table in Parent to Child queries are not supported by Salesforce.");
							}
							columnName = reference.V;
						}
						if (!first)
						{
							builder.yk(",");
						}
						else
						{
							if (XbZ.Q(name, "MINDATE"))
							{
								builder.yk("MIN(");
							}
							else
							{
								builder.yk(name + "(");
							}
							first = false;
						}
						builder.yk(Cuh.U(this.translateNames, metadata, columnName));
					}
				}
			}
			// The alias follows ") ". For example, MAX over column Amount writes "MAX(Amount) "
			// and then the alias OP.i gives the function.
			builder.yk(") ");
			builder.yk(OP.i(function));
		}
		/// <summary>
		/// Walks AND/OR groups, and for each comparison checks the left operand and then the right.
		/// Columns compare their table name with table; functions defer to FunctionReferencesTable.
		/// </summary>
		private bool CriteriaReferencesTable(string table, hua condition)
		{
			bool result = false;
			if (condition is hug)
			{
				result = this.CriteriaReferencesTable(table, ((hug)condition).g());
				if (!result)
				{
					result = this.CriteriaReferencesTable(table, ((hug)condition).t());
				}
			}
			else if (condition is huV)
			{
				huV comparison = (huV)condition;
				if (comparison.C() is hPf)
				{
					result = this.FunctionReferencesTable((hPf)comparison.C(), table);
				}
				else if (comparison.C() is hPT)
				{
					result = fb.he(table, ((hPT)comparison.C()).Y());
				}
				if (!result)
				{
					if (comparison.F() is hPf)
					{
						result = this.FunctionReferencesTable((hPf)comparison.F(), table);
					}
					else if (comparison.F() is hPT)
					{
						result = fb.he(table, ((hPT)comparison.F()).Y());
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the part of condition that belongs to table, wrapped in a CPu whose D is table,
		/// or null when nothing belongs. Every non-null CPu built here carries that same table, so
		/// the D tests below act as null checks. For example, for Orders, "o.Status = 'A' AND
		/// c.Name = 'B'" keeps only the o.Status comparison.
		/// </summary>
		private CPu ExtractCriteria(string table, hua condition)
		{
			if (condition == null)
			{
				return null;
			}
			CPu result = new CPu();
			result.D = table;
			if (condition is hug)
			{
				hug group = (hug)condition;
				CPu left = this.ExtractCriteria(table, group.g());
				CPu right = this.ExtractCriteria(table, group.t());
				// AND keeps whichever sides belong and rebuilds the group only when both do.
				if (group.Q() == hPV.And)
				{
					if (!(left != null && left.D.Equals(table)))
					{
						if (right != null && right.D.Equals(table))
						{
							result = right;
						}
						else
						{
							result = null;
						}
					}
					else if (!(right != null && right.D.Equals(table)))
					{
						if (left != null && left.D.Equals(table))
						{
							result = left;
						}
						else
						{
							result = null;
						}
					}
					else if (left.D.Equals(table) && right.D.Equals(table))
					{
						result.v = new hug(left.v, hPV.And, right.v);
					}
					else
					{
						result = null;
					}
				}
				else if (group.Q() == hPV.Or)
				{
					// OR must belong to table entirely or not at all. A mixed OR, such as
					// "o.Status = 'A' OR c.Name = 'B'", throws InvalidJoinCriteria.
					if (left == null && right == null)
					{
						result = null;
					}
					else
					{
						if (left == null || right == null)
						{
							throw new dM("InvalidJoinCriteria", "You cannot use the OR operator between conditions of two different tables.");
						}
						result.v = new hug(left.v, hPV.Or, right.v);
					}
				}
			}
			else
			{
				// A comparison belongs when CriteriaBelongsTo matches its left operand to table.
				huV comparison = (huV)condition;
				if (this.CriteriaBelongsTo(table, comparison))
				{
					result.v = comparison;
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		/// <summary>
		/// Removes join equalities (see IsJoinCondition) from AND chains and collapses any AND left
		/// with one side. OR groups and hub nodes are kept whole, even if they contain a join
		/// equality.
		/// </summary>
		private huR RemoveJoinCriteria(hua condition, huw<hPe> joinList)
		{
			if (condition == null)
			{
				return null;
			}
			if (condition is hug)
			{
				hug group = (hug)condition;
				if (group.Q() == hPV.And)
				{
					huR left = this.RemoveJoinCriteria(group.g(), joinList);
					huR right = this.RemoveJoinCriteria(group.t(), joinList);
					if (left == null)
					{
						return right;
					}
					if (right == null)
					{
						return left;
					}
					return new hug(left, hPV.And, right);
				}
				return (huR)condition;
			}
			if (condition is hub)
			{
				return (huR)condition;
			}
			huV comparison = (huV)condition;
			if (this.IsJoinCondition(comparison, this.tables, joinList))
			{
				return null;
			}
			return comparison;
		}
		/// <summary>
		/// Same AND-chain walk as RemoveJoinCriteria. A comparison on a registered pseudo column
		/// has its literal value stored under the column name and is removed from the tree. Any
		/// exception during the walk is rethrown as fd.
		/// </summary>
		private huR ExtractPseudoColumnCriteria(hua condition)
		{
			if (condition == null)
			{
				return null;
			}
			if (condition is hug)
			{
				hug group = (hug)condition;
				if (group.Q() == hPV.And)
				{
					huR left = this.ExtractPseudoColumnCriteria(group.g());
					huR right = this.ExtractPseudoColumnCriteria(group.t());
					if (left == null)
					{
						return right;
					}
					if (right == null)
					{
						return left;
					}
					return new hug(left, hPV.And, right);
				}
				return (huR)condition;
			}
			if (condition is hub)
			{
				return (huR)condition;
			}
			try
			{
				huV comparison = (huV)condition;
				huu column = (huu)comparison.C();
				string name = column.C();
				string value = comparison.F().Pw().p(null);
				if (this.pseudoColumns.ContainsKey(name.ToLower()))
				{
					this.pseudoColumnValues.qS(name, value);
					return null;
				}
				return comparison;
			}
			catch (Exception ex)
			{
				throw new fd(XQQ.i(ex));
			}
		}
		/// <summary>
		/// Decides the owning table from the left operand only. A column belongs when its
		/// reference's h equals table. A function belongs when any column argument does, and a
		/// function BuildFunction cannot write goes to Unsupported.
		/// </summary>
		private bool CriteriaBelongsTo(string table, huV comparison)
		{
			bool result = false;
			if (comparison.C() is hPT)
			{
				hPT column = (hPT)comparison.C();
				CPa reference = this.GetColumnReference(column);
				if (fb.he(reference.h, table))
				{
					result = true;
				}
			}
			else if (comparison.C() is hPf)
			{
				XQC builder = new XQC();
				hPf function = (hPf)comparison.C();
				this.BuildFunction(builder, function);
				if (builder.R() == 0)
				{
					this.Unsupported(comparison, "Evaluation", "The specified criteria cannot be supported by SOQL.");
				}
				else
				{
					using (huk<hua> argumentEnumerator = function.t().F())
					{
						while (argumentEnumerator.MoveNext())
						{
							hua argument = argumentEnumerator.Current;
							if (argument is hPT && fb.he(this.GetColumnReference((hPT)argument).h, table))
							{
								result = true;
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// True only for an equality between two columns, with g() false, where both tables have
		/// column metadata and either table is one of the join tables. Nested-query tables throw
		/// fd, and every exception is rethrown as fd.
		/// </summary>
		private bool IsJoinCondition(huV comparison, huw<hLZ> tableList, huw<hPe> joinList)
		{
			bool result = false;
			if (comparison.Y() == hah.Equal)
			{
				hua left = comparison.C();
				hua right = comparison.F();
				if (left is hPT && right is hPT && !comparison.g())
				{
					try
					{
						hVk[] leftColumns = null;
						hVk[] rightColumns = null;
						hLZ leftTable = ((hPT)left).Pa();
						hLZ rightTable = ((hPT)right).Pa();
						if (leftTable != null && leftTable.hR())
						{
							throw new fd("Unsupported join to a nested query " + leftTable.Y() + ".");
						}
						if (rightTable != null && rightTable.hR())
						{
							throw new fd("Unsupported join to a nested query " + rightTable.Y() + ".");
						}
						if (leftTable != null)
						{
							leftColumns = this.GetColumns(null, null, leftTable.Y());
						}
						if (rightTable != null)
						{
							rightColumns = this.GetColumns(null, null, rightTable.Y());
						}
						if (leftColumns != null && rightColumns != null)
						{
							using (huk<hPe> joinEnumerator = joinList.F())
							{
								while (joinEnumerator.MoveNext())
								{
									hPe join = joinEnumerator.Current;
									if (leftTable.Y().Equals(join.F()) || rightTable.Y().Equals(join.F()))
									{
										result = true;
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						throw new fd(XQQ.i(ex));
					}
				}
			}
			return result;
		}
		private void AppendCriteria(huR condition, XQC builder, hLn select, bool negate)
		{
			this.BuildCriteria(condition, builder, select, negate, false);
		}
		/// <summary>
		/// Writes condition into builder, building each group side into its own buffer first. NOT
		/// (hub) passes negate true to its direct child only, and group children are always built
		/// with negate false. The having flag routes comparisons to BuildHavingCondition.
		/// </summary>
		private void BuildCriteria(huR condition, XQC builder, hLn select, bool negate, bool having)
		{
			if (condition == null)
			{
				return;
			}
			if (condition is hug)
			{
				hug group = (hug)condition;
				XQC combined = new XQC();
				XQC left = new XQC();
				XQC right = new XQC();
				this.BuildCriteria((huR)group.g(), left, select, false, having);
				this.BuildCriteria((huR)group.t(), right, select, false, having);
				string logicalOperator = "";
				if (group.Q() == hPV.And)
				{
					logicalOperator = "AND";
				}
				else if (group.Q() == hPV.Or)
				{
					// This test runs after both sides were built. A skipped non-filterable
					// comparison anywhere so far, including inside this OR, drops the whole OR,
					// because writing only one side would widen the filter.
					if (this.hasSkippedCriteria)
					{
						return;
					}
					logicalOperator = "OR";
					if (this.isView)
					{
						this.Unsupported(group, "300", "Only AND logic operator is supported in views");
						return;
					}
				}
				// With one side empty, the operator is dropped. An AND with an empty side is still
				// written as "(side)", while an OR with an empty side is not written at all.
				logicalOperator = (left.R() == 0 || right.R() == 0) ? "" : (" " + logicalOperator + " ");
				if (left.R() != 0 || right.R() != 0)
				{
					combined.yk("(").yk(left).yk(logicalOperator).yk(right).yk(")");
				}
				if (group.Q() != hPV.Or || !fb.hL(logicalOperator))
				{
					builder.yk(combined);
				}
			}
			else if (condition is hub)
			{
				this.BuildCriteria((huR)((hub)condition).C(), builder, select, true, having);
			}
			else
			{
				huV comparison = (huV)condition;
				// Comparisons whose value matches the fixed literal that HasEmptyId checks are not
				// written and are listed as unsupported instead.
				if (this.HasEmptyId(comparison))
				{
					this.unsupportedCriteria.Add(comparison);
					return;
				}
				// For IN over a plain table subquery, any subquery column or outer column whose
				// int_dstype is not tns:ID puts the subquery part in unsupportedCriteria. The
				// comparison is still written below.
				if (condition is huM)
				{
					huM inQuery = (huM)condition;
					if (inQuery.s().PV().g() == null)
					{
						VX metadata = OP.W(this.connection, inQuery.s().PV().Y());
						huw<huu> columns = inQuery.s().Pn();
						using (huk<huu> columnEnumerator = columns.F())
						{
							while (columnEnumerator.MoveNext())
							{
								huu column = columnEnumerator.Current;
								if (!fb.he(metadata.OG(column.C(), "int_dstype"), "tns:ID"))
								{
									this.unsupportedCriteria.Add(inQuery.F());
								}
							}
						}
						string columnName = ((hPT)inQuery.C()).C();
						VX mainMetadata = OP.W(this.connection, this.tableName);
						if (!fb.he(mainMetadata.OG(columnName, "int_dstype"), "tns:ID"))
						{
							this.unsupportedCriteria.Add(inQuery.F());
						}
					}
				}
				if (!having)
				{
					this.BuildCondition(comparison, builder, negate);
				}
				else
				{
					this.BuildHavingCondition(comparison, builder);
				}
			}
		}
		/// <summary>
		/// Writes NAME(column) op value for HAVING. The left operand must be a function with
		/// exactly one column argument. IS and IS NOT become = null and != null, and other values
		/// are formatted with the connection's formatter.
		/// </summary>
		private void BuildHavingCondition(huV comparison, XQC builder)
		{
			hua left = comparison.C();
			if (!(left is hPf))
			{
				this.Unsupported(comparison, "sql:having", "The HAVING clause can only have aggregate functions in the criteria.");
				return;
			}
			string name = ((hPf)left).C();
			builder.yk(name);
			builder.yk("(");
			if (((hPf)left).t().e() != 1)
			{
				this.Unsupported(comparison, "sql:having", "The HAVING clause can only have aggregate funtions with one parameter in criteria.");
				return;
			}
			hua argument = ((hPf)left).t().Y(0);
			if (argument is heL || argument is heu)
			{
				this.Unsupported(comparison, "sql:having", "The HAVING clause cannot aggregate functions with values/wildcards.");
				return;
			}
			if (!(argument is hPT))
			{
				this.Unsupported(comparison, "sql:having", "The aggregate function  in the HAVING clause must take a column as the parameter.");
				return;
			}
			huu column = (huu)((hPf)left).t().Y(0);
			string argumentText = Cuh.F(this.translateNames, this.connection, column.Y(), column.C());
			if (this.isJoin)
			{
				CPa reference = this.GetColumnReference(column);
				argumentText = reference.V;
			}
			builder.yk(argumentText);
			builder.yk(")");
			string comparisonOperator = comparison.A();
			if (comparisonOperator.Equals("IS"))
			{
				builder.yk(" = null ");
			}
			else if (comparisonOperator.Equals("IS NOT"))
			{
				builder.yk(" != null ");
			}
			else
			{
				builder.yk(" ");
				builder.yk(comparison.A());
				builder.yk(" ");
				try
				{
					builder.yk(comparison.F().Pw().F("", ((eT)this.connection).Xk().p()));
				}
				catch (Exception ex)
				{
					this.Unsupported(comparison, "sql:having", XQQ.i(ex));
				}
			}
		}
		/// <summary>
		/// Searches the function's arguments depth-first and stops at the first column whose table
		/// name equals table.
		/// </summary>
		private bool FunctionReferencesTable(hPf function, string table)
		{
			bool result = false;
			using (huk<hua> argumentEnumerator = function.t().F())
			{
				while (argumentEnumerator.MoveNext())
				{
					hua argument = argumentEnumerator.Current;
					if (argument is hPf)
					{
						result = this.FunctionReferencesTable((hPf)argument, table);
					}
					else if (argument is hPT)
					{
						result = fb.he(table, ((hPT)argument).Pa().Y());
					}
					if (result)
					{
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Writes NAME(args) when the name is listed in CaM.f. An unlisted name throws, unless dhs
		/// is set, in which case builder.F(0) leaves the builder empty. BuildFunctionArgument
		/// writes nested functions into the same builder, so that emptiness carries up to every
		/// enclosing call, which checks R() == 0 and stops.
		/// </summary>
		private void BuildFunction(XQC builder, hPf function)
		{
			string name = function.C();
			bool supported = false;
			foreach (string supportedFunction in CaM.f)
			{
				if (fb.he(name, supportedFunction))
				{
					supported = true;
					break;
				}
			}
			if (!supported && this.dhs)
			{
				builder.F(0);
			}
			else
			{
				if (!supported)
				{
					throw COj.D("500", "Unsupported function (" + function.C() + ").", new object[0]);
				}
				builder.yk(name + "(");
				for (int index = 0; index < function.t().e(); index++)
				{
					if (index > 0)
					{
						builder.yk(", ");
					}
					this.BuildFunctionArgument(function.t().Y(index), builder);
					if (builder.R() == 0 && this.dhs)
					{
						return;
					}
				}
				builder.yk(")");
			}
		}
		/// <summary>
		/// Nested functions recurse into BuildFunction; columns are written as their relationship
		/// path in joins, and heu literals as their A() text. Other argument kinds write nothing.
		/// </summary>
		private void BuildFunctionArgument(hua argument, XQC builder)
		{
			if (argument is hPf)
			{
				this.BuildFunction(builder, (hPf)argument);
				if (builder.R() == 0 && this.dhs)
				{
					return;
				}
				if (builder.R() == 0)
				{
					throw COj.D("500", "Unsupported function (" + ((hPf)argument).C() + ").", new object[0]);
				}
			}
			else if (argument is hPT)
			{
				string name = ((hPT)argument).C();
				if (this.isJoin)
				{
					CPa reference = this.GetColumnReference((huu)argument);
					name = reference.V;
				}
				builder.yk(name);
			}
			else if (argument is heu)
			{
				builder.yk(((heu)argument).A());
			}
		}
		/// <summary>
		/// Writes one comparison as "(column op value)". It first resolves the column text (built
		/// function, relationship path, or main-table column with filterability checks), then
		/// decides whether SOQL can take the comparison, then formats the value by the column's
		/// int_dstype. Comparisons judged unsupported go to Unsupported after nothing has been
		/// written.
		/// </summary>
		private void BuildCondition(huV comparison, XQC builder, bool negate)
		{
			if (comparison == null)
			{
				return;
			}
			string column = comparison.p();
			CPa reference = null;
			VX metadata = null;
			bool isFunction = false;
			bool supported = true;
			string functionName = null;
			hVk columnMetadata = null;
			hua left = comparison.C();
			// The column text becomes the built function. A function not listed in CaM.f throws
			// inside BuildFunction unless dhs is set, so supported is set to false only in the dhs
			// case.
			if (left is hPf)
			{
				XQC functionBuilder = new XQC();
				this.BuildFunction(functionBuilder, (hPf)left);
				if (this.ML((hPf)left))
				{
					functionName = ((hPf)left).C();
					column = functionBuilder.ToString();
					isFunction = true;
				}
				else
				{
					supported = false;
				}
			}
			else if (this.isJoin)
			{
				// In joins the column becomes its relationship path, and metadata is that of the
				// reference's table. dM errors while reading metadata are ignored and the path is
				// used as is.
				reference = this.GetColumnReference((huu)comparison.C());
				string table = reference.n;
				column = reference.V;
				metadata = OP.W(this.connection, table);
				try
				{
					hVk polymorphic = metadata.s(comparison.p());
					// For a column with polymorphicnamepointing, the last path part is replaced by
					// that value plus ".Type". For example, with value "Owner", the path
					// "Orders.OwnerId" becomes "Orders.Owner.Type".
					if (polymorphic != null && !fb.hL(polymorphic.dh("polymorphicnamepointing")))
					{
						string[] parts = fb.XT(column, ".");
						if (parts.Length > 1)
						{
							column = "";
							for (int index = 0; index < parts.Length; index++)
							{
								if (index == parts.Length - 1)
								{
									column = column + polymorphic.dh("polymorphicnamepointing") + ".Type";
								}
								else
								{
									column = column + parts[index] + ".";
								}
							}
						}
						else if (parts.Length == 1)
						{
							column = polymorphic.dh("polymorphicnamepointing") + ".Type";
						}
					}
				}
				catch (dM)
				{
				}
			}
			else
			{
				// Single-table comparisons check filterability in the metadata. Pseudo columns
				// count as filterable, PickListValues and JobRecordResultsV2 allow only equality,
				// and with field-type validation only columns for which fb.hL holds on their Cuh.o
				// type stay filterable.
				column = comparison.p();
				try
				{
					metadata = OP.W(this.connection, this.tableName);
					hVk info = OP.x(column, metadata);
					bool filterable = fb.hk(info.dh("filterable"), false);
					if (!filterable)
					{
						filterable = fb.hk(info.dh("IsPseudoColumn"), false);
					}
					if (!fb.hL(info.dh("polymorphicnamepointing")))
					{
						column = info.dh("polymorphicnamepointing") + ".Type";
					}
					if (filterable && (fb.he(this.tableName, "PickListValues") || fb.he(this.tableName, "JobRecordResultsV2")))
					{
						filterable = comparison.Y() == hah.Equal;
					}
					if (filterable && this.validateFieldTypes)
					{
						filterable = fb.hL(Cuh.o(info));
					}
					// A non-filterable column whose metadata name matches throws fd. With dhs set
					// it is recorded, hasSkippedCriteria is set, and nothing is written.
					if (fb.he(info.o(), column) && !filterable)
					{
						if (!this.dhs)
						{
							throw new fd("Column is not filterable.");
						}
						this.unsupportedCriteria.Add(comparison);
						this.hasSkippedCriteria = true;
						return;
					}
				}
				catch (dM)
				{
				}
			}
			// Description columns are never filtered in SOQL. LIKE is refused on id columns, on
			// reference-type columns, and on patterns containing a bracketed range.
			string comparisonOperator = comparison.A();
			if (XbZ.Q(column, "description") || (reference != null && reference.O.ToLower().Equals("description")))
			{
				supported = false;
			}
			else if (comparisonOperator.Equals("LIKE"))
			{
				string pattern = ((heu)comparison.F()).A();
				// Matches a bracket holding a digit range or a letter range anywhere in the
				// pattern, ignoring case. For example, "A[1-5]%" and "[a-f]x" match, while "[x]"
				// does not.
				string rangePattern = "^.*\\[(\\d+-\\d+|[A-Z]-[A-Z])].*$";
				Regex range = new Regex(rangePattern, RegexOptions.IgnoreCase);
				bool hasRange = range.IsMatch(pattern);
				if (XbZ.Q(column, "id") || hasRange)
				{
					supported = false;
				}
				else if (metadata != null)
				{
					hVk info = metadata.p(column, null);
					if (info != null)
					{
						supported = !"reference".Equals(info.dh("sf_type"));
					}
				}
			}
			// Views accept only "=" on TableName. Any other comparison goes to Unsupported and is
			// not written.
			if (this.isView)
			{
				if (comparisonOperator.Equals("="))
				{
					if (!fb.he(column, "TableName"))
					{
						this.Unsupported(comparison, "300", "You can only filter with TableName.");
						return;
					}
				}
				else
				{
					this.Unsupported(comparison, "300", "Only '=' is supported for this view.");
					return;
				}
			}
			if (!supported)
			{
				builder = new XQC();
			}
			// FilterScope = value is not written into the WHERE when the metadata has no such
			// column. The literal is kept for EU instead.
			if (comparisonOperator.Equals("=") && fb.he(column, "FilterScope") && metadata != null && metadata.l(column, column) == -1)
			{
				if (comparison.F() is heu)
				{
					this.filterScope = ((heu)comparison.F()).A();
				}
				return;
			}
			if (supported)
			{
				builder.yk("(");
				// negate changes only LIKE (NOT prefix), IN (NOT IN) and IS / IS NOT (swapped).
				// Other operators are written the same whether or not negate is set.
				if (comparisonOperator.Equals("LIKE") && negate)
				{
					builder.yk("NOT ");
				}
				if ((comparisonOperator.Equals("IN") && negate) || comparisonOperator.Equals("NOT IN"))
				{
					comparisonOperator = "NOT IN";
				}
				builder.yk(Cuh.F(this.translateNames || this.mapColumnNames, this.connection, this.tableName, column));
				if (comparisonOperator.Equals("IS"))
				{
					builder.yk(negate ? " != null " : " = null ");
				}
				else if (comparisonOperator.Equals("IS NOT"))
				{
					builder.yk(negate ? " = null " : " != null ");
				}
				else
				{
					// Function results are typed as numbers, except tolabel which stays a string.
					// Plain columns take their lower-cased int_dstype from metadata when present
					// and default to string.
					string type = (isFunction && !fb.he(functionName, "tolabel")) ? "number" : "string";
					bool isList = false;
					bool isSubquery = false;
					string value = null;
					if (IsComparisonOperator(comparisonOperator) && comparison.C() is hPT && comparison.F() is hPT)
					{
						this.Unsupported(comparison, "300", "Filtering using operators `=, !=, <, >, <=, >=, <>` does not work when both operands are columns.");
					}
					if (!isFunction)
					{
						string name = column;
						if (reference != null)
						{
							name = reference.O;
						}
						if (metadata != null)
						{
							hVk info = metadata.p(name, null);
							if (info != null && info.o() != null)
							{
								string dataType = Cuh.Z(info, "int_dstype");
								if (dataType != null)
								{
									type = dataType.ToLower();
								}
								columnMetadata = info;
							}
						}
						type = type.ToLower();
						try
						{
							hua right = comparison.F();
							// A subquery on the right side is written with a new CPj that uses the
							// same name translation, from its select list and WHERE text. The
							// operator becomes IN and the value is not quoted. A subquery on the
							// outer statement's own table is rejected.
							if (right is hLQ)
							{
								hLO subquery = ((hLQ)right).p();
								if (subquery is hLn)
								{
									if (((haZ)subquery).p().ToLower().Equals(this.statement.p().ToLower()))
									{
										this.Unsupported(right, "300", "Sub-queries are on the same object are not supported by Salesforce.");
										return;
									}
									CPj inner = new CPj(this.connection, (hLn)subquery);
									inner.MS(this.translateNames);
									string innerWhere = inner.D();
									value = "(SELECT " + inner.W() + " FROM " + Cuh.x(this.translateNames, this.connection, ((haZ)subquery).p());
									if (innerWhere != null && !innerWhere.Equals(""))
									{
										value = value + " WHERE " + innerWhere;
									}
									value += ")";
									comparisonOperator = "IN";
									type = "string";
									isSubquery = true;
								}
							}
							if (value == null)
							{
								// The type suffix picks the formatting. date and datetime use
								// t("", false), time goes through dQ, and other types use the
								// connection's formatter.
								if (type.EndsWith("datetime") || type.EndsWith("date"))
								{
									value = comparison.F().Pw().t("", false).Trim();
								}
								else if (type.EndsWith("time"))
								{
									value = dQ.x(comparison.F().Pw().p(""), false, true).nM("");
								}
								else
								{
									MY formatter = ((eT)this.connection).Xk();
									value = comparison.F().Pw().F("", formatter.p()).Trim();
									// Doubles are reparsed and rewritten. For a column whose
									// internal name ends in "__c", ".0" is added when the result
									// has no '.', so 5 becomes 5.0.
									if (type.EndsWith("double"))
									{
										double number = (double)formatter.m(value, 8, -1);
										value = fb.hk(number);
										if (columnMetadata != null && fb.ha(Cuh.Z(columnMetadata, "internal"), "").EndsWith("__c") && !value.Contains("."))
										{
											value += ".0";
										}
									}
								}
							}
						}
						catch (Exception ex)
						{
							throw new dM("", XQQ.i(ex));
						}
						// IN lists of non-date values become "(v1,v2)", with numbers bare and
						// other values quoted. Date lists instead become terms built by
						// AppendDateValue: "col = d1 OR col = d2", or "col != d1 AND col != d2"
						// for NOT IN.
						if ((XbZ.Q(comparisonOperator, "IN") || XbZ.Q(comparisonOperator, "NOT IN")) && !isSubquery)
						{
							isList = true;
							bool isDate = type.EndsWith("datetime") || type.EndsWith("date");
							bool exclude = XbZ.Q(comparisonOperator, "NOT IN");
							XQC list = new XQC();
							XQC values = new XQC();
							if (!isDate)
							{
								list.yk("(");
							}
							try
							{
								if (comparison.F() is hPs)
								{
									hPs items = (hPs)comparison.F();
									foreach (hua item in items.p())
									{
										string itemValue = ((heu)item).Pw().p("");
										if (isDate)
										{
											this.AppendDateValue(values, type, itemValue, exclude, column);
										}
										else
										{
											if (values.R() > 0)
											{
												values.yk(",");
											}
											if (((heu)item).Pw().b() == heP.Number)
											{
												values.yk(itemValue);
											}
											else
											{
												values.yk(this.QuoteString(itemValue, comparison.Y()));
											}
										}
									}
									list.yk(values.ToString());
								}
								else
								{
									if (comparison.F() is hPT)
									{
										throw new fd("The right criteria is a general column which does not supported in this version.");
									}
									string itemValue = ((heu)comparison.F()).Pw().p("");
									if (isDate)
									{
										this.AppendDateValue(values, type, itemValue, exclude, column);
										list.yk(values);
									}
									else if (((heu)comparison.F()).Pw().b() == heP.Number)
									{
										list.yk(itemValue);
									}
									else
									{
										list.yk(this.QuoteString(itemValue, comparison.Y()));
									}
								}
								if (!isDate)
								{
									list.yk(")");
								}
								value = list.ToString();
							}
							catch (Exception ex)
							{
								throw new dM("", XQQ.i(ex));
							}
						}
					}
					else
					{
						try
						{
							value = comparison.F().Pw().F("", ((eT)this.connection).Xk().p()).Trim();
						}
						catch (Exception ex)
						{
							throw new dM("", XQQ.i(ex));
						}
					}
					// Multipicklist columns use includes for IN or = and excludes for NOT IN or
					// !=. A single value given with = or != is put in parentheses.
					if ((comparisonOperator.Equals("IN") || comparisonOperator.Equals("NOT IN") || comparisonOperator.Equals("=") || comparisonOperator.Equals("!=")) && columnMetadata != null)
					{
						string salesforceType = columnMetadata.dh("sf_type");
						if (!fb.hL(salesforceType) && salesforceType.Equals("multipicklist"))
						{
							comparisonOperator = (comparisonOperator.Equals("IN") || comparisonOperator.Equals("=")) ? "includes" : "excludes";
						}
					}
					builder.yk(" ").yk(comparisonOperator).yk(" ");
					// string and id values are quoted with QuoteString, and an empty value becomes
					// ''. Lists and subqueries were already formatted.
					if (type.EndsWith("string") || type.EndsWith("id"))
					{
						if (!isList && !isSubquery)
						{
							if (fb.hL(value))
							{
								value = "''";
							}
							else
							{
								value = this.QuoteString(value, comparison.Y());
							}
						}
						string originalOperator = comparison.A();
						if ((comparisonOperator.Equals("includes") || comparisonOperator.Equals("excludes")) && (originalOperator.Equals("=") || originalOperator.Equals("!=")))
						{
							value = "(" + value + ")";
						}
						builder.yk(value);
					}
					else if (type.EndsWith("datetime") || type.EndsWith("date"))
					{
						// For date lists, the text after the first "(" in builder is replaced with
						// "" through builder.g before the date terms are appended, since each term
						// repeats the column and operator itself. Single dates are reparsed as dQ
						// and written in the default format for datetime or as yyyy-MM-dd for
						// date, keeping the raw text when parsing fails.
						if (isList)
						{
							builder.g(builder.b("(") + 1, builder.R(), "");
						}
						else
						{
							string formatted = "";
							try
							{
								dQ date = dQ.x(value, false, true);
								if (type.EndsWith("datetime"))
								{
									formatted = date.nM("");
								}
								else if (type.EndsWith("date"))
								{
									formatted = date.nM("yyyy-MM-dd");
								}
							}
							catch (Exception)
							{
							}
							if (!formatted.Equals(""))
							{
								value = formatted;
							}
						}
						builder.yk(value);
					}
					else if (type.EndsWith("boolean"))
					{
						// Boolean columns accept no IN list. The value is written as true or false
						// by fb.hk with false as the default.
						if (isList)
						{
							throw new dM("SFSQL", "The IN and NOT IN operators are supported with only string and number columns.");
						}
						builder.yk(fb.hk(value, false) ? "true" : "false");
					}
					else
					{
						builder.yk(value);
					}
				}
				builder.yk(")");
			}
			if (!supported)
			{
				this.Unsupported(comparison, "Evaluation", "The specified criteria cannot be supported by SOQL.");
			}
		}
		private static bool IsComparisonOperator(string comparisonOperator)
		{
			bool result = comparisonOperator.Equals("=") || comparisonOperator.Equals("!=") || comparisonOperator.Equals("<>") || comparisonOperator.Equals("<") || comparisonOperator.Equals("<=") || comparisonOperator.Equals(">") || comparisonOperator.Equals(">=");
			return result;
		}
		/// <summary>
		/// The single point where dhs decides between throwing dM with the given code and recording
		/// the item for later evaluation.
		/// </summary>
		private void Unsupported(object criteria, string code, string message)
		{
			if (!this.dhs)
			{
				throw new dM(code, message);
			}
			this.unsupportedCriteria.Add(criteria);
		}
		/// <summary>
		/// Uses OP.x to pull the comparison's value or values. Returns true when any of them equals
		/// the fixed literal shown, checking the list when one was filled and the single value
		/// otherwise.
		/// </summary>
		private bool HasEmptyId(huV comparison)
		{
			Mj values = new Mj();
			if (OP.x(comparison, new Mj(), values, this.tableMetadata, comparison.Y(), "other:internalname"))
			{
				if (values.Tr() != null && values.Tr().dS() > 0)
				{
					using (XbR<string> valueEnumerator = values.Tr().D())
					{
						while (valueEnumerator.MoveNext())
						{
							string value = valueEnumerator.Current;
							if ("000000000000000AAA".Equals(value))
							{
								return true;
							}
						}
					}
				}
				else if ("000000000000000AAA".Equals(values.Ta()))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True when the function name matches an entry of CaM.f through fb.he, the same test
		/// BuildFunction applies.
		/// </summary>
		public bool ML(hPf c)
		{
			bool result = false;
			string[] functions = CaM.f;
			for (int index = 0; index < functions.Length; index++)
			{
				string name = functions[index];
				if (fb.he(name, c.C()))
				{
					result = true;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Appends one "column = value" term, or "column != value" when exclude is set, joining
		/// terms with OR or AND respectively. The value is reformatted as datetime or yyyy-MM-dd
		/// when dQ can parse it. Empty values add no term.
		/// </summary>
		private void AppendDateValue(XQC builder, string type, string value, bool exclude, string column)
		{
			string formatted = "";
			try
			{
				dQ date = dQ.x(value, false, true);
				if (type.EndsWith("datetime"))
				{
					formatted = date.nM("");
				}
				else if (type.EndsWith("date"))
				{
					formatted = date.nM("yyyy-MM-dd");
				}
			}
			catch (dM)
			{
			}
			if (!formatted.Equals(""))
			{
				value = formatted;
			}
			if (!fb.hL(value))
			{
				if (builder.R() > 0)
				{
					builder.yk(exclude ? " AND " : " OR ");
				}
				builder.yk(column).yk(exclude ? " != " : " = ").yk(value);
			}
		}
		/// <summary>
		/// Accepts only AND chains of comparisons on the given date columns using &lt;, &lt;=, &gt;
		/// or &gt;=. &lt; and &lt;= set the end and &gt; and &gt;= set the start, and a later
		/// comparison replaces an earlier one. Any other shape throws InvalidGetDeletedQuery, and
		/// an OR throws only after its left side has been parsed.
		/// </summary>
		private void ParseDeletedRange(huR condition, string[] dateColumns)
		{
			if (condition == null)
			{
				return;
			}
			if (condition is hug)
			{
				hug group = (hug)condition;
				this.ParseDeletedRange((huR)group.g(), dateColumns);
				if (group.Q() == hPV.Or)
				{
					throw new dM("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
				}
				this.ParseDeletedRange((huR)group.t(), dateColumns);
				return;
			}
			huV comparison = (huV)condition;
			string column = comparison.p();
			string comparisonOperator = comparison.A();
			bool isDateColumn = false;
			if (dateColumns != null)
			{
				for (int index = 0; index < dateColumns.Length; index++)
				{
					if (fb.he(column, dateColumns[index]))
					{
						isDateColumn = true;
						break;
					}
				}
			}
			if (isDateColumn && (comparisonOperator.Equals("<") || comparisonOperator.Equals(">") || comparisonOperator.Equals("<=") || comparisonOperator.Equals(">=")))
			{
				string value = null;
				string formatted = "";
				try
				{
					value = comparison.F().Pw().p(null);
				}
				catch (Exception ex)
				{
					throw new dM("", XQQ.i(ex));
				}
				try
				{
					dQ date = dQ.x(value, false, true);
					formatted = date.nM("");
				}
				catch (Exception)
				{
				}
				if (comparisonOperator.Equals("<") || comparisonOperator.Equals("<="))
				{
					this.deletedEnd = formatted;
				}
				if (comparisonOperator.Equals(">") || comparisonOperator.Equals(">="))
				{
					this.deletedStart = formatted;
				}
			}
			else
			{
				throw new dM("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
			}
		}
		public void My(VX c)
		{
			this.tableMetadata = c;
		}
		public void Mj(bool c)
		{
			this.convertCurrency = c;
		}
		/// <summary>
		/// binaryColumns exists only after MM(true), so this must run before W when binary columns
		/// are to be skipped.
		/// </summary>
		public void MM(bool c)
		{
			this.skipBinaryColumns = c;
			if (c)
			{
				this.binaryColumns = new hkk<int>();
			}
		}
		public bool EW()
		{
			bool result = this.skipBinaryColumns;
			return result;
		}
		public hkk<int> EP()
		{
			hkk<int> result = this.binaryColumns;
			return result;
		}
		/// <summary>
		/// Returns the lower-cased text before the first '.', or the whole name when there is none
		/// or it begins with '.'. For example, "LineItems.Amount" gives "lineitems".
		/// </summary>
		private string GetRelationPrefix(string column)
		{
			int length = (column.IndexOf(".") > 0) ? column.IndexOf(".") : column.Length;
			string lower = column.ToLower();
			string result = XbZ.x(lower, 0, length);
			return result;
		}
		/// <summary>
		/// Names longer than 25 characters are replaced by "GroupField" plus index. Callers advance
		/// index only when that replacement happened.
		/// </summary>
		private string GetGroupFieldAlias(string name, int index)
		{
			string result;
			if (name.Length > 25)
			{
				result = "GroupField" + index;
			}
			else
			{
				result = name;
			}
			return result;
		}
		private hVk[] GetColumns(string catalog, string schema, string table)
		{
			XbT<string> tableNames = new XbT<string>();
			tableNames.Add(table);
			XTw<string, hVk[]> columns = this.LoadColumns(catalog, schema, tableNames);
			hVk[] result = columns.Pz(table.ToLower());
			return result;
		}
		/// <summary>
		/// Fetches column metadata for each non-empty table name through OP.c and keys it by the
		/// lower-cased name. Any failure is rethrown as dM with an empty code.
		/// </summary>
		private XTw<string, hVk[]> LoadColumns(string catalog, string schema, XbT<string> tableNames)
		{
			XTw<string, hVk[]> result;
			try
			{
				XTw<string, hVk[]> columns = new XTw<string, hVk[]>();
				foreach (string table in tableNames)
				{
					if (table != null && table.Length > 0)
					{
						hVk[] tableColumns = OP.c(this.connection, catalog, schema, table);
						columns.qS(table.ToLower(), tableColumns);
					}
				}
				result = columns;
			}
			catch (Exception ex)
			{
				throw new dM("", XQQ.i(ex));
			}
			return result;
		}
		/// <summary>
		/// Wraps value in single quotes, escaping each backslash and quote with a backslash. In
		/// LIKE, a backslash followed by any character other than a quote is copied with that
		/// character unchanged, so "50\%" stays '50\%', while O'Brien becomes 'O\'Brien'.
		/// </summary>
		private string QuoteString(string value, hah comparisonOperator)
		{
			XQC builder = new XQC("'");
			for (int index = 0; index < value.Length; index++)
			{
				char current = value[index];
				if (current == '\\' && comparisonOperator == hah.Like && index + 1 < value.Length && value[index + 1] != '\'')
				{
					builder.yk(current);
					current = value[++index];
				}
				else if (current == '\\' || current == '\'')
				{
					builder.yk('\\');
				}
				builder.yk(current);
			}
			builder.yk("'");
			return builder.ToString();
		}
		public haZ EQ()
		{
			haZ result = this.statement;
			return result;
		}
		public huw<hLZ> Em()
		{
			huw<hLZ> result = this.tables;
			return result;
		}
		public void ME(bool c)
		{
			this.mapColumnNames = c;
		}
		/// <summary>
		/// Must be set before the first builder call, because Initialize uses it when keying child
		/// relationships.
		/// </summary>
		public void MS(bool c)
		{
			this.translateNames = c;
		}
		public void MI(string c)
		{
			this.metadataTableName = c;
		}
		public void MG(bool c)
		{
			this.validateFieldTypes = c;
		}
		public void Mc(VZ c)
		{
			this.logger = c;
		}
		public string EU()
		{
			string result = this.filterScope;
			return result;
		}
		public void Mz(bool c)
		{
			this.isView = c;
		}
	}
}
