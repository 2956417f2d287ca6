/*
 * Rewrites parsed SELECT statements so that wildcard columns become explicit column references.
 * RewriteQuery expands qualified wildcards from a ResultSet's column metadata. RewriteSource and
 * RewriteWithSchema expand from a table-to-column map, falling back to the DataStatement's column
 * map. ApplyPermissions instead runs a TreeRewriter visitor whose ColumnAnalyzer reports columns
 * to a ColumnCollector. NeedsRewrite and its helpers first walk select lists, table sources, joins
 * and subquery predicates, so a statement needing no change comes back as the same object.
 * Compound statements are rewritten branch by branch and rebuilt around the new sides.
 */
using System;

namespace DataProvider
{
	internal sealed class QueryRewriter
	{
		/// <summary>
		/// With no DataStatement the statement is returned as given. Otherwise the analyzer is
		/// bound to the database and gets the Normalize flag when the NormalizeColumnNames option
		/// is set (default false). The collector receives the filter from Database.aC() before any
		/// node is visited.
		/// </summary>
		public static ParsedStatement ApplyPermissions(ParsedStatement statement, DataStatement dataStatement)
		{
			bool noStatement = dataStatement == null;
			ParsedStatement result;
			if (noStatement)
			{
				result = statement;
			}
			else
			{
				ColumnAnalyzer analyzer = new ColumnAnalyzer(dataStatement.Database, null);
				bool normalize = dataStatement.Database.DR(ConnectionOption.NormalizeColumnNames, false);
				if (normalize)
				{
					analyzer.SetFlags(ColumnAnalyzer.ResolveFlags.Normalize);
				}
				QueryRewriter.TreeRewriter rewriter = new QueryRewriter.TreeRewriter(analyzer);
				rewriter.RewriteItem(dataStatement.Database.aC());
				// The visitor works on the object from Clone2, not on statement itself. That
				// object is returned whether or not anything changed.
				ParsedStatement copy = (ParsedStatement)statement.Clone2();
				rewriter.VisitNode(copy);
				result = copy;
			}
			return result;
		}

		public static ParsedStatement RewriteQuery(ParsedStatement statement, ResultSet resultSet)
		{
			SelectStatement select = QueryRewriter.ExpandWildcards(statement.AsSelect(), resultSet);
			// This is a reference comparison. ExpandWildcards returns its input unchanged when
			// nothing needs rewriting, including when AsSelect() is null. Only a real rewrite
			// builds a new ParsedStatement, which keeps the original text and uses
			// CommandKind.Select.
			bool changed = select != statement.AsSelect();
			ParsedStatement result;
			if (changed)
			{
				result = new ParsedStatement(statement.GetText(), select, CommandKind.Select);
			}
			else
			{
				result = statement;
			}
			return result;
		}

		/// <summary>
		/// Expands wildcards against the result set's columns. Non-wildcard items seen so far go
		/// into explicitColumns. A later result column whose name matches one of them consumes that
		/// entry instead of being added, so an explicitly listed column is not repeated. Example:
		/// a, t.* with result columns t.a and t.b gives a, t.b.
		/// </summary>
		private static SelectStatement ExpandWildcards(SelectStatement statement, ResultSet resultSet)
		{
			bool rewrite = statement != null && QueryRewriter.NeedsRewrite(statement);
			SelectStatement result;
			if (!rewrite)
			{
				result = statement;
			}
			else if (statement is CompoundSource)
			{
				// For a compound query both branches are expanded and combined again.
				CompoundSource compound = (CompoundSource)statement;
				SelectStatement left = QueryRewriter.ExpandWildcards(compound.GetLeft(), resultSet);
				SelectStatement right = QueryRewriter.ExpandWildcards(compound.GetRight(), resultSet);
				CompoundSource rewritten = new CompoundSource(left, ((ColumnSchemaRow)compound).d());
				rewritten.SetTableRef(compound.GetTableRef());
				rewritten.SetRight(right);
				result = rewritten;
			}
			else
			{
				DerivedTable select = (DerivedTable)statement;
				ItemList2<SqlNode> originalColumns = select.Ga();
				// The select list is copied into a new list, so the removals and insertions below
				// leave select.Ga() as it was.
				ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
				foreach (SqlNode column in originalColumns)
				{
					columns.Add(column);
				}
				int count = columns.GetCount();
				RecordList2<SqlNode> explicitColumns = new RecordList2<SqlNode>();
				int i = 0;
				// count is adjusted on every RemoveAt and InsertAt, so the loop bound follows the
				// changing list.
				while (i < count)
				{
					SqlNode column = columns.GetAt(i);
					bool isWildcard = column is WildcardSource;
					if (!isWildcard)
					{
						explicitColumns.Add(column);
						i++;
						continue;
					}
					QualifiedName table = column.Gk();
					// An unqualified wildcard is replaced by one qualified wildcard per table that
					// CollectColumnsByRule reports under ConditionRewriter. i is not advanced, so
					// the first inserted wildcard is expanded on the next pass. If no tables are
					// reported, the wildcard is simply removed.
					if (table == null)
					{
						ItemList2<QualifiedName> tables = SqlTypeMapper.CollectColumnsByRule(select, new QueryRewriter.ConditionRewriter());
						columns.RemoveAt(i);
						count--;
						for (int j = 0; j < tables.GetCount(); j++)
						{
							columns.InsertAt(i + j, new WildcardSource(tables.GetAt(j)));
							count++;
						}
						continue;
					}
					QualifiedName wildcardTable = column.Gk();
					RecordList2<ConnectionSettings5> matches = new RecordList2<ConnectionSettings5>();
					ConnectionSettings5[] resultColumns = resultSet.Rc();
					for (int k = 0; k < resultColumns.Length; k++)
					{
						ConnectionSettings5 resultColumn = resultColumns[k];
						string alias = wildcardTable.GetAlias();
						// A column's table is its GetDisplayName() when set, else its
						// GetUsername(), compared with the wildcard's alias through StringUtil.tA.
						string tableName = (resultColumn.GetDisplayName() != null) ? resultColumn.GetDisplayName() : resultColumn.GetUsername();
						bool sameTable = StringUtil.tA(alias, tableName);
						if (!sameTable)
						{
							continue;
						}
						bool found = false;
						// The search runs from the end. The first matching explicit column is
						// removed, so each explicit column suppresses at most one result column.
						for (int l = explicitColumns.Length() - 1; l >= 0; l--)
						{
							SqlNode explicitColumn = explicitColumns.GetAt(l);
							string explicitName = (explicitColumn.l() != null) ? explicitColumn.l() : explicitColumn.q();
							string columnName = (resultColumn.GetUnitName() != null) ? resultColumn.GetUnitName() : resultColumn.GetPassword();
							bool sameColumn = StringUtil.tA(explicitName, columnName);
							if (sameColumn)
							{
								explicitColumns.RemoveAtPosition(l);
								found = true;
								break;
							}
						}
						if (!found)
						{
							// This also skips result columns whose name is already in matches, so
							// a name is added once per wildcard.
							using (ItemEnumerator<ConnectionSettings5> enumerator = matches.CreateEnumerator())
							{
								while (enumerator.MoveNext())
								{
									ConnectionSettings5 match = enumerator.Current;
									string matchName = (match.GetUnitName() != null) ? match.GetUnitName() : match.GetPassword();
									string columnName = (resultColumn.GetUnitName() != null) ? resultColumn.GetUnitName() : resultColumn.GetPassword();
									bool sameColumn = StringUtil.tA(matchName, columnName);
									if (sameColumn)
									{
										found = true;
										break;
									}
								}
							}
						}
						if (!found)
						{
							matches.Add(resultColumn);
						}
					}
					bool noMatches = matches.Length() == 0;
					// When no result column matches, the qualified wildcard stays in the list and
					// the loop moves past it.
					if (noMatches)
					{
						i++;
						continue;
					}
					columns.RemoveAt(i);
					count--;
					for (int k = 0; k < matches.Length(); k++)
					{
						ConnectionSettings5 match = matches.GetAt(k);
						columns.InsertAt(i + k, new ColumnExpression(wildcardTable, (match.GetUnitName() != null) ? match.GetUnitName() : match.GetPassword()));
						count++;
					}
					// Skip past the inserted ColumnExpressions so they are not examined again. For
					// example, at i = 1 with two matches, the next item read is at 3.
					i += matches.Length();
				}
				// The rebuilt DerivedTable takes the expanded list and every other part from
				// select, then receives select.o().
				DerivedTable rewritten = new DerivedTable(columns, select.x(), select.Gy(), select.tu(), select.tD(), select.tR(), select.r(), ((ColumnSchemaRow)select).Y(), select.tb(), select.E(), select.W(), select.d(), ((ColumnSchemaRow)select).d());
				rewritten.o(select.o());
				result = rewritten;
			}
			return result;
		}

		public static ParsedStatement RewriteWithSchema(ParsedStatement statement, ConnectionProperties<string, ColumnInfoCollection> schema, DataStatement dataStatement)
		{
			// Same as RewriteSource with pseudo-columns excluded.
			ParsedStatement result = QueryRewriter.RewriteSource(statement, schema, dataStatement, true);
			return result;
		}

		public static ParsedStatement RewriteSource(ParsedStatement statement, ConnectionProperties<string, ColumnInfoCollection> schema, DataStatement dataStatement, bool excludePseudoColumns)
		{
			// Only a non-null select that NeedsRewrite flags is rebuilt. The new ParsedStatement
			// keeps the original text and kind.
			bool rewrite = statement.AsSelect() != null && QueryRewriter.NeedsRewrite(statement.AsSelect());
			ParsedStatement result;
			if (rewrite)
			{
				SelectStatement select = QueryRewriter.RewriteSelect(statement.AsSelect(), schema, dataStatement, excludePseudoColumns);
				result = new ParsedStatement(statement.GetText(), select, statement.GetKind());
			}
			else
			{
				result = statement;
			}
			return result;
		}

		/// <summary>
		/// A DerivedTable defers to SelectNeedsRewrite, and a CompoundSource is true if either
		/// branch is. Any other type, and null, gives false.
		/// </summary>
		private static bool NeedsRewrite(SelectStatement statement)
		{
			bool isSelect = statement is DerivedTable;
			bool result;
			if (isSelect)
			{
				result = QueryRewriter.SelectNeedsRewrite((DerivedTable)statement);
			}
			else
			{
				isSelect = (statement as CompoundSource) != null;
				if (isSelect)
				{
					result = (QueryRewriter.NeedsRewrite(((CompoundSource)statement).GetLeft()) || QueryRewriter.NeedsRewrite(((CompoundSource)statement).GetRight()));
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true when select.B() is set, when the table from GX() needs a rewrite, or when a
		/// subquery in Gy() or x() does. The checks run in that order and stop at the first hit.
		/// </summary>
		private static bool SelectNeedsRewrite(DerivedTable select)
		{
			bool result;
			if (select.B())
			{
				result = true;
			}
			else if (QueryRewriter.TableNeedsRewrite(select.GX()))
			{
				result = true;
			}
			else if (QueryRewriter.PredicateNeedsRewrite(select.Gy()))
			{
				result = true;
			}
			else
			{
				result = QueryRewriter.PredicateNeedsRewrite(select.x());
			}
			return result;
		}

		/// <summary>
		/// Checks a derived-table source first, then follows the join chain through
		/// GetCondition().g(). It recurses into each joined table until one needs rewriting. A null
		/// table gives false.
		/// </summary>
		private static bool TableNeedsRewrite(QualifiedName table)
		{
			bool found = false;
			if (table != null)
			{
				if (table.HasSource())
				{
					found = QueryRewriter.NeedsRewrite(table.GetSource());
				}
				if (!found)
				{
					while (table.HasCondition())
					{
						QualifiedName joined = table.GetCondition().g();
						found = QueryRewriter.TableNeedsRewrite(joined);
						if (found)
						{
							break;
						}
						table = joined;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Only a ValuePredicate's value or an IJoinNode's tu() subquery is inspected. Other
		/// predicate types, and null, give false.
		/// </summary>
		private static bool PredicateNeedsRewrite(Predicate predicate)
		{
			bool found = false;
			bool isValue = predicate is ValuePredicate;
			if (isValue)
			{
				ValuePredicate valuePredicate = (ValuePredicate)predicate;
				found = QueryRewriter.NeedsRewrite(valuePredicate.GetValue());
			}
			else
			{
				isValue = (predicate as IJoinNode) != null;
				if (isValue)
				{
					IJoinNode joinNode = (IJoinNode)predicate;
					found = QueryRewriter.NeedsRewrite(joinNode.tu());
				}
			}
			return found;
		}

		/// <summary>
		/// Records in tableColumns, and appends to tableNames, the explicit columns each table
		/// contributes, keyed by StringUtil.SZ of its alias. A derived source is rewritten
		/// recursively and its output columns are re-qualified with the alias. A table with a
		/// parent delegates to the parent, and a plain table is looked up in the schema by name.
		/// Tables joined through GetCondition() are then expanded separately and merged in.
		/// </summary>
		private static QualifiedName ExpandTable(QualifiedName table, ConnectionProperties<string, ColumnInfoCollection> schema, DataStatement dataStatement, ConnectionProperties<string, ItemList2<SqlNode>> tableColumns, RecordList2<string> tableNames, bool excludePseudoColumns)
		{
			QualifiedName result = table;
			bool hasSource = table.HasSource();
			if (hasSource)
			{
				SelectStatement source = table.GetSource();
				source = QueryRewriter.RewriteSelect(source, schema, dataStatement, excludePseudoColumns);
				string key = StringUtil.SZ(table.GetAlias());
				ItemList2<SqlNode> sourceColumns = new ItemList2<SqlNode>();
				foreach (SqlNode column in source.Ga())
				{
					string alias = result.GetAlias();
					QualifiedName reference = QualifiedName.Begin(alias).U();
					// Each output column of the source is named by l() when set, else q(), and is
					// qualified with this table's alias.
					sourceColumns.Add(new ColumnExpression(reference, (column.l() != null) ? column.l() : column.q()));
				}
				tableNames.Add(key);
				tableColumns.I(key, sourceColumns);
				// The table is rebuilt with the rewritten source passed to H and catalog and
				// schema set to null; its other parts are carried over from table.
				result = QualifiedName.BeginWithParts(null, null, table.GetName()).U(table.GetAlias()).o(table.GetCondition()).E(table.GetParent()).H(source).r(table.GetOptions()).F(table.GetOrdering()).l(table.GetHint()).U();
			}
			else
			{
				bool hasParent = table.HasParent();
				if (hasParent)
				{
					// The parent's returned table is discarded; only the entries it records are
					// used.
					QueryRewriter.ExpandTable(table.GetParent(), schema, dataStatement, tableColumns, tableNames, excludePseudoColumns);
				}
				else
				{
					string tableKey = StringUtil.SZ(table.GetName());
					// Without a schema argument, the DataStatement's column map is used. The
					// reassignment affects only this call and the join recursion below.
					bool noSchema = null == schema;
					if (noSchema)
					{
						bool hasStatement = dataStatement != null;
						if (hasStatement)
						{
							schema = dataStatement.GetColumnMap();
						}
					}
					// A table missing from the schema records nothing, so a wildcard over it later
					// finds no columns.
					bool known = schema != null && schema.ContainsKey(tableKey);
					if (known)
					{
						ColumnInfoCollection columnInfo = schema.j(tableKey);
						ItemList2<SqlNode> columnList = new ItemList2<SqlNode>();
						for (int j = 0; j < columnInfo.U(); j++)
						{
							string internalTable = columnInfo.GetRowProperty(j, "InternalTableName");
							// With excludePseudoColumns set, rows whose IsPseudoColumn property
							// matches "true" through tA are left out.
							bool skip = excludePseudoColumns && StringUtil.tA(columnInfo.GetRowProperty(j, "IsPseudoColumn"), "true");
							if (!skip)
							{
								// The qualifier is InternalTableName, or the row's table name when
								// that is empty per vO. If the result does not match the looked-up
								// key, the table's own name is used instead. A distinct alias
								// overrides all of these, so for a table aliased o every column
								// becomes o.name.
								bool noInternalTable = StringUtil.vO(internalTable);
								if (noInternalTable)
								{
									internalTable = columnInfo.GetTableName(j);
								}
								bool sameTable = StringUtil.tA(internalTable, tableKey);
								if (!sameTable)
								{
									internalTable = table.GetName();
								}
								bool hasAlias = table.HasDistinctAlias();
								if (hasAlias)
								{
									internalTable = table.GetAlias();
								}
								ColumnExpression item = new ColumnExpression(QualifiedName.Begin(internalTable).U(), columnInfo.GetColumnName(j));
								columnList.Add(item);
							}
						}
						tableNames.Add(StringUtil.SZ(table.GetAlias()));
						tableColumns.I(StringUtil.SZ(table.GetAlias()), columnList);
						// Tables linked through GetOrdering() are recorded after this table's own
						// entry.
						QueryRewriter.AddLinkedTables(table, tableColumns, tableNames);
					}
				}
			}
			bool hasCondition = table.HasCondition();
			if (hasCondition)
			{
				Projection projection = table.GetCondition();
				QualifiedName joinedTable = projection.g();
				// Joined tables are expanded into their own map and list first. They are merged
				// only for keys not already present, so an earlier entry wins on a duplicate key.
				ConnectionProperties<string, ItemList2<SqlNode>> joinedColumns = new ConnectionProperties<string, ItemList2<SqlNode>>();
				RecordList2<string> joinedNames = new RecordList2<string>();
				QualifiedName expandedJoin = QueryRewriter.ExpandTable(joinedTable, schema, dataStatement, joinedColumns, joinedNames, excludePseudoColumns);
				projection = new Projection(projection.q(), expandedJoin, projection.j(), projection.n(), projection.m());
				// Rebuilt from result rather than table, so a source rewritten above is kept along
				// with the new join projection.
				result = QualifiedName.BeginWithParts(result.GetCatalog(), result.GetSchema(), result.GetName()).U(result.GetAlias()).o(projection).E(result.GetParent()).H(result.GetSource()).r(result.GetOptions()).F(result.GetOrdering()).l(result.GetHint()).U();
				bool hasJoinedColumns = joinedColumns.F() > 0;
				if (hasJoinedColumns)
				{
					using (ItemEnumerator<string> enumerator = joinedNames.CreateEnumerator())
					{
						while (enumerator.MoveNext())
						{
							string name = enumerator.Current;
							ItemList2<SqlNode> columns = joinedColumns.j(name);
							bool missing = !tableColumns.ContainsKey(name);
							if (missing)
							{
								tableColumns.I(name, columns);
								tableNames.Add(name);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the CsvDialect chain from GetOrdering() through g(), recording one entry per link.
		/// </summary>
		private static void AddLinkedTables(QualifiedName table, ConnectionProperties<string, ItemList2<SqlNode>> tableColumns, RecordList2<string> tableNames)
		{
			CsvDialect link = table.GetOrdering();
			while (link != null)
			{
				QueryRewriter.AddLinkedTableColumns(link, tableColumns, tableNames);
				link = link.g();
			}
		}

		private static void AddLinkedTableColumns(CsvDialect link, ConnectionProperties<string, ItemList2<SqlNode>> tableColumns, RecordList2<string> tableNames)
		{
			QualifiedName table = link.n();
			ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
			foreach (ColumnSpec3 spec in link.j())
			{
				// Each column is qualified with link.n() and named by the spec's Label. The entry
				// is keyed by StringUtil.SZ(link.l()).
				ColumnExpression item = new ColumnExpression(table, spec.Label);
				columns.Add(item);
			}
			tableNames.Add(StringUtil.SZ(link.l()));
			tableColumns.I(StringUtil.SZ(link.l()), columns);
		}

		/// <summary>
		/// This is the schema-driven counterpart of ExpandWildcards. Compound statements are
		/// rebuilt from rewritten branches. A DerivedTable needing rewrite has its tables expanded
		/// first, then its wildcards replaced from the collected map, then subqueries in x() and
		/// Gy() rewritten. Anything else is returned as is.
		/// </summary>
		private static SelectStatement RewriteSelect(SelectStatement statement, ConnectionProperties<string, ColumnInfoCollection> schema, DataStatement dataStatement, bool excludePseudoColumns)
		{
			bool notSelect = !(statement is DerivedTable && QueryRewriter.NeedsRewrite(statement));
			SelectStatement result;
			if (notSelect)
			{
				bool isCompound = statement is CompoundSource && QueryRewriter.NeedsRewrite(statement);
				if (isCompound)
				{
					CompoundSource compound = (CompoundSource)statement;
					SelectStatement left = QueryRewriter.RewriteSelect(compound.GetLeft(), schema, dataStatement, excludePseudoColumns);
					SelectStatement right = QueryRewriter.RewriteSelect(compound.GetRight(), schema, dataStatement, excludePseudoColumns);
					CompoundSource rewritten = new CompoundSource(left, ((ColumnSchemaRow)compound).d());
					rewritten.SetTableRef(compound.GetTableRef());
					rewritten.SetRight(right);
					result = rewritten;
				}
				else
				{
					result = statement;
				}
			}
			else
			{
				DerivedTable select = (DerivedTable)statement;
				ItemList2<SqlNode> columns = select.Ga();
				Predicate condition = select.x();
				Predicate filter = select.Gy();
				ItemList2<AliasedExpression> aliases = select.tu();
				ItemList2<Expression> expressions = select.tD();
				ItemList2<QualifiedName> tables = select.r();
				ItemList2<ValueExpression> values = ((ColumnSchemaRow)select).Y();
				bool distinct = select.tb();
				Expression compositeKeyColumn = select.E();
				Expression positionColumn = select.W();
				ItemList2<SqlNode> expandedColumns = new ItemList2<SqlNode>();
				ItemList2<QualifiedName> expandedTables = new ItemList2<QualifiedName>();
				ConnectionProperties<string, ItemList2<SqlNode>> tableColumns = new ConnectionProperties<string, ItemList2<SqlNode>>();
				RecordList2<string> tableNames = new RecordList2<string>();
				bool noSchema = schema == null;
				if (noSchema)
				{
					bool hasStatement = dataStatement != null;
					if (hasStatement)
					{
						schema = dataStatement.GetColumnMap();
					}
				}
				// With no usable schema, even after the DataStatement fallback, the statement
				// comes back unchanged, nested subqueries included.
				bool emptySchema = schema == null || schema.F() <= 0;
				if (emptySchema)
				{
					result = statement;
				}
				else
				{
					// This must run before the column loop, because wildcard expansion reads only
					// what ExpandTable put into tableColumns and tableNames.
					foreach (QualifiedName table in tables)
					{
						QualifiedName item = QueryRewriter.ExpandTable(table, schema, dataStatement, tableColumns, tableNames, excludePseudoColumns);
						expandedTables.Add(item);
					}
					for (int i = 0; i < columns.GetCount(); i++)
					{
						SqlNode column = columns.GetAt(i);
						bool isWildcard = column is WildcardSource;
						if (isWildcard)
						{
							QualifiedName wildcardTable = column.Gk();
							bool qualified = wildcardTable != null;
							if (qualified)
							{
								string key = StringUtil.SZ(wildcardTable.GetAlias());
								bool missing = !tableColumns.ContainsKey(key);
								if (missing)
								{
									// An alias not found directly is resolved through
									// statement.aZ, and that result's alias is tried instead. A
									// qualified wildcard whose key is still unknown adds no
									// columns.
									key = StringUtil.SZ(statement.aZ(key).GetAlias());
								}
								bool known = tableColumns.ContainsKey(key);
								if (known)
								{
									ItemList2<SqlNode> found = tableColumns.j(key);
									foreach (SqlNode item in found)
									{
										expandedColumns.Add(item);
									}
								}
							}
							else
							{
								// An unqualified wildcard expands to the columns of every table
								// recorded in tableNames, taken as the enumerator yields them.
								bool hasColumns = tableColumns.F() > 0;
								if (hasColumns)
								{
									using (ItemEnumerator<string> enumerator = tableNames.CreateEnumerator())
									{
										while (enumerator.MoveNext())
										{
											string key = enumerator.Current;
											ItemList2<SqlNode> found = tableColumns.j(key);
											foreach (SqlNode item in found)
											{
												expandedColumns.Add(item);
											}
										}
									}
								}
							}
						}
						else
						{
							expandedColumns.Add(column);
						}
					}
					bool conditionIsValue = condition is ValuePredicate;
					if (conditionIsValue)
					{
						ValuePredicate valuePredicate = (ValuePredicate)condition;
						// Only a subquery inside a ValuePredicate or an IJoinNode is rewritten.
						// The predicate is rebuilt around it, with its other parts kept.
						condition = new ValuePredicate(QueryRewriter.RewriteSelect(valuePredicate.GetValue(), schema, dataStatement, excludePseudoColumns));
					}
					else
					{
						bool conditionIsJoin = condition is IJoinNode;
						if (conditionIsJoin)
						{
							IJoinNode joinNode = (IJoinNode)condition;
							condition = new IJoinNode(joinNode.r(), QueryRewriter.RewriteSelect(joinNode.tu(), schema, dataStatement, excludePseudoColumns), joinNode.tb(), joinNode.d());
						}
					}
					bool filterIsValue = filter is ValuePredicate;
					if (filterIsValue)
					{
						ValuePredicate valuePredicate = (ValuePredicate)filter;
						filter = new ValuePredicate(QueryRewriter.RewriteSelect(valuePredicate.GetValue(), schema, dataStatement, excludePseudoColumns));
					}
					else
					{
						bool filterIsJoin = filter is IJoinNode;
						if (filterIsJoin)
						{
							IJoinNode joinNode = (IJoinNode)filter;
							filter = new IJoinNode(joinNode.r(), QueryRewriter.RewriteSelect(joinNode.tu(), schema, dataStatement, excludePseudoColumns), joinNode.tb(), joinNode.d());
						}
					}
					// Rebuilt with the expanded columns and tables and the possibly rebuilt
					// predicates; the remaining parts come from select and statement.
					DerivedTable rewritten = new DerivedTable(expandedColumns, condition, filter, aliases, expressions, select.tR(), expandedTables, values, distinct, compositeKeyColumn, positionColumn, statement.d(), ((ColumnSchemaRow)statement).d());
					rewritten.o(select.o());
					result = rewritten;
				}
			}
			return result;
		}

		public QueryRewriter()
		{
		}

		/// <summary>
		/// Rule object passed to CollectColumnsByRule in ExpandWildcards. TransformForKind returns
		/// a new reference for each item: Join keeps the parent nested join, and Subquery keeps the
		/// source. Table, View and any other kind keep only the name and alias. IsTrimmable is
		/// false only for Function, and IsPreserved is always false.
		/// </summary>
		private sealed class ConditionRewriter : IRowComparer
		{
			public QualifiedName TransformForKind(QualifiedName table, CollectKind kind)
			{
				bool isTable = CollectKind.Table == kind;
				QualifiedName result;
				if (isTable)
				{
					result = QualifiedName.Begin(table.GetName()).U(table.GetAlias()).U();
				}
				else
				{
					bool isJoin = CollectKind.Join == kind;
					if (isJoin)
					{
						result = QualifiedName.BeginNestedJoin(table.GetParent()).yV(table.GetAlias()).r();
					}
					else
					{
						bool isSubquery = CollectKind.Subquery == kind;
						if (isSubquery)
						{
							result = QualifiedName.BeginNestedQuery(table.GetSource()).U(table.GetAlias()).tV();
						}
						else
						{
							bool isView = CollectKind.View == kind;
							if (isView)
							{
								result = QualifiedName.Begin(table.GetName()).U(table.GetAlias()).U();
							}
							else
							{
								result = QualifiedName.Begin(table.GetName()).U(table.GetAlias()).U();
							}
						}
					}
				}
				return result;
			}

			public bool IsTrimmable(QualifiedName table, CollectKind kind)
			{
				return CollectKind.Function != kind;
			}

			public bool IsPreserved(QualifiedName table, CollectKind kind)
			{
				return false;
			}
		}

		/// <summary>
		/// Visitor used by ApplyPermissions. On entering a nested source it swaps the analyzer for
		/// a clone bound to that source, and restores the saved one after the base call. This
		/// leaves the outer scope's binding unchanged when the walk returns. One collector is
		/// shared and is reset after each wildcard.
		/// </summary>
		private sealed class TreeRewriter : QueryRewriterBase
		{
			private ColumnAnalyzer analyzer;

			private QueryRewriter.ColumnCollector collector;

			public TreeRewriter(ColumnAnalyzer analyzer)
			{
				this.analyzer = analyzer;
				this.collector = new QueryRewriter.ColumnCollector();
			}

			public void RewriteItem(PseudoColumnFilter filter)
			{
				this.collector.SetColumnFilter(filter);
			}

			/// <summary>
			/// Returns the original list when no item changed and none was a wildcard, so callers
			/// can detect a change by reference. A wildcard is replaced by the columns the analyzer
			/// reports to the collector. Null rewritten items are dropped.
			/// </summary>
			protected override ItemList2<T> RewriteList<T>(ItemList2<T> items)
			{
				ItemList2<T> rewritten = new ItemList2<T>();
				bool changed = false;
				foreach (T item in items)
				{
					T newItem = this.RewriteItem<T>(item);
					bool differs = (object)item != (object)newItem;
					if (differs)
					{
						changed = true;
					}
					bool isWildcard = item is WildcardSource;
					if (isWildcard)
					{
						changed = true;
						this.analyzer.AnalyzeColumn((SqlNode)((object)item), this.collector);
						// GetColumns returns the collector's own list, so its items are copied out
						// before Reset clears it for the next wildcard.
						ItemList2<SqlNode> collected = this.collector.GetColumns();
						foreach (SqlNode column in collected)
						{
							rewritten.Add((T)((object)column));
						}
						this.collector.Reset();
					}
					else
					{
						bool hasItem = newItem != null;
						if (hasItem)
						{
							rewritten.Add(newItem);
						}
					}
				}
				return changed ? rewritten : items;
			}

			protected override SqlNode RewriteSelectItem(SqlNode node)
			{
				bool isColumnItem = node is ColumnItem;
				SqlNode result;
				if (isColumnItem)
				{
					ColumnItem columnItem = (ColumnItem)node;
					// The item is cast to SourceExpression without a check, so a ColumnItem must
					// hold one.
					SourceExpression source = (SourceExpression)((object)columnItem.GetItem());
					ColumnAnalyzer saved = this.analyzer;
					this.analyzer = this.analyzer.CloneAnalyzer();
					this.analyzer.SetSource(source.GetSource());
					result = base.RewriteSelectItem(node);
					this.analyzer = saved;
				}
				else
				{
					result = base.RewriteSelectItem(node);
				}
				return result;
			}

			protected override QualifiedName RewriteTableExpression(QualifiedName table)
			{
				bool hasSource = table.HasSource();
				QualifiedName result;
				if (hasSource)
				{
					ColumnAnalyzer saved = this.analyzer;
					this.analyzer = this.analyzer.CloneAnalyzer();
					this.analyzer.SetSource(table.GetSource());
					result = base.RewriteTableExpression(table);
					this.analyzer = saved;
				}
				else
				{
					result = base.RewriteTableExpression(table);
				}
				return result;
			}

			protected override bool VisitNodeCore(ColumnSchemaRow node)
			{
				// Binds the current analyzer to this node before the base visit runs.
				this.analyzer.SetSource(node);
				return base.VisitNodeCore(node);
			}
		}

		/// <summary>
		/// Passed to ColumnAnalyzer.AnalyzeColumn; each CollectColumn call may add one
		/// ColumnExpression. A pseudo-column (IsPseudoColumn parsed by tF, default false) is kept
		/// only when there is no filter or the filter matches. A column with UseCache() true is
		/// skipped either way.
		/// </summary>
		private sealed class ColumnCollector : IRowLogger
		{
			private ItemList2<SqlNode> columns;

			private PseudoColumnFilter filter;

			public ColumnCollector()
			{
				this.columns = new ItemList2<SqlNode>();
			}

			public void Reset()
			{
				this.columns.Clear();
			}

			public ItemList2<SqlNode> GetColumns()
			{
				ItemList2<SqlNode> result = this.columns;
				return result;
			}

			public void SetColumnFilter(PseudoColumnFilter filter)
			{
				this.filter = filter;
			}

			public void CollectColumn(CommandColumnMapper mapper, QualifiedName table, SqlNode node, ConnectionSettings5 column)
			{
				// The filter sees the table alias when a table is given, else the column's
				// GetUsername(). The column name passed is GetPassword().
				string tableName = column.GetUsername();
				string columnName = column.GetPassword();
				bool hasTable = table != null;
				if (hasTable)
				{
					tableName = table.GetAlias();
				}
				bool isPseudo = StringUtil.tF(column.ResolveName("IsPseudoColumn"), false);
				bool skip = false;
				bool visible = !isPseudo || this.filter == null || this.filter.Matches(tableName, columnName);
				if (!visible)
				{
					skip = true;
				}
				else
				{
					bool hidden = column.UseCache();
					if (hidden)
					{
						skip = true;
					}
				}
				bool include = !skip;
				if (include)
				{
					this.columns.Add(new ColumnExpression(table, column.GetPassword()));
				}
			}

			/// <summary>
			/// Reported errors are not acted on, and handled is left as passed.
			/// </summary>
			public void OnError(CommandColumnMapper mapper, QualifiedName table, SqlNode node, DetailedException error, bool[] handled)
			{
			}
		}
	}
}
