/*
 * Translates parsed SQL into BigQuery query text and writes result-column metadata into a
 * ConfigRecord. Callers first set state through the Set methods (project, dataset, column schemas,
 * schema reader, parameters and flags), then call TranslateStatement or TranslateLoad.
 * TranslateStatement takes one of three paths: legacy SQL through RewriteSelect, standard SQL
 * through the schema builder and query writer, or passthrough with only parameter rewriting. The
 * standard path leaves its statements, tableMeta and columnMeta in fields that the Get methods
 * return afterwards. WriteFieldMetadata and WriteTableMetadata walk the first SELECT's columns and
 * record field, table, column and key names for each one.
 */
using System;
using nDB.mo;
using nDB.Op;
using nDB.QZ;
using nDB.Wx;
using nDB.Zz;
using nDB.bk;
using nDB.bw;

namespace BigQueryConnector
{
	internal class QueryTranslator : TranslatorBase
	{
		/// <summary>
		/// Returns the list that the schema builder produced during the last standard-SQL
		/// TranslateStatement call. It is null when that list was empty or no such call has run
		/// yet.
		/// </summary>
		public ConditionBatch<string> GetStatements()
		{
			ConditionBatch<string> result = statements;
			return result;
		}

		/// <summary>
		/// Holds writer.GetTypeHints() from the last standard-SQL translation, or null when that
		/// map was empty.
		/// </summary>
		public NameMap<string, string> GetTableMeta()
		{
			NameMap<string, string> result = tableMeta;
			return result;
		}

		/// <summary>
		/// Holds writer.GetProjectedColumns() from the last standard-SQL translation, or null when
		/// that map was empty.
		/// </summary>
		public NameMap<string, string> GetColumnMeta()
		{
			NameMap<string, string> result = columnMeta;
			return result;
		}

		/// <summary>
		/// When true, TranslateStatement and TranslateLoad skip tree rewriting and start from the
		/// statement text returned by the parser's h().
		/// </summary>
		public void SetPassthrough(bool value)
		{
			this.passthrough = value;
		}

		/// <summary>
		/// The keys in this map are compared with lower-cased table names in AddTableColumns and
		/// RewriteCondition. IsSimpleSelect looks up entries through StringUtils.ho.
		/// </summary>
		public void SetColumnSchemas(NameMap<string, TableSchema> value)
		{
			this.columnSchemas = value;
		}

		/// <summary>
		/// Becomes the default catalog for the writers and the schema builders.
		/// </summary>
		public void SetProjectId(string value)
		{
			this.projectId = value;
		}

		/// <summary>
		/// Becomes the default schema for the writers and the schema builders.
		/// </summary>
		public void SetDatasetId(string value)
		{
			this.datasetId = value;
		}

		/// <summary>
		/// These parameters feed PassthroughQueryRewriter and the load-table copy in TranslateLoad.
		/// </summary>
		public void SetSession(ParameterSet value)
		{
			this.parameters = value;
		}

		/// <summary>
		/// When true, QualifyColumn adds no table prefix, and WriteFieldMetadata keeps underscore
		/// names instead of mapping them to "_evdefen_N" aliases.
		/// </summary>
		public void SetUnqualifiedNames(bool value)
		{
			this.unqualifiedNames = value;
		}

		/// <summary>
		/// When true, IsColumnEligible rejects any column marked as needing a partition filter. The
		/// writers also receive the flag through SetRequiresPartitionFilter.
		/// </summary>
		public void SetPartitionFilter(bool value)
		{
			this.partitionFilter = value;
		}

		/// <summary>
		/// A value above zero makes IsSimpleSelect return false and is passed to the standard
		/// writer as its table sample percent.
		/// </summary>
		public void SetRowLimit(int value)
		{
			this.rowLimit = value;
		}

		/// <summary>
		/// A column is eligible only if it passes every check in order. It must not be a partition
		/// pseudo column, must not be flagged partitionFilterReq while partitionFilter is on, and
		/// must not be an aggregate unless aggregates are allowed. Its table type, passed through
		/// StringUtils.BP with "TABLE" and upper-cased, must satisfy BigQueryCommand.IsNativeTable.
		/// </summary>
		private bool IsColumnEligible(ColumnRecord column, bool allowAggregates)
		{
			string name = column.Q();
			bool result;
			// The two partition pseudo columns are never eligible, whatever their properties say.
			if (name.Equals("_PARTITIONTIME") || name.Equals("_PARTITIONDATE"))
			{
				result = false;
			}
			else if (this.partitionFilter && StringUtils.Bv(column.iK("other:partitionFilterReq"), false))
			{
				result = false;
			}
			else if (!allowAggregates && StringUtils.Bv(column.iK("other:aggregate"), false))
			{
				result = false;
			}
			else
			{
				// The double negation below reduces to result = IsNativeTable(upperType).
				string tableType = column.iK("other:tableType");
				string upperType = StringUtils.BP(tableType, "TABLE").ToUpper();
				bool notNative = !BigQueryCommand.IsNativeTable(upperType);
				result = !notNative;
			}
			return result;
		}

		public void SetSchemaProvider(SchemaReader value)
		{
			this.schemaProvider = value;
		}

		/// <summary>
		/// Each check returns false as soon as the statement holds anything beyond a bare column
		/// list over one table. Examples are a row limit, a source that is not a QueryList, a
		/// non-null or non-empty member of the select, more than one entry in select.Q(), or a
		/// table carrying t(), m(), U() or f(). Only when every check passes does the column check
		/// against the schema run.
		/// </summary>
		public bool IsSimpleSelect(SqlParser parser, bool allowAggregates)
		{
			if (this.rowLimit > 0)
			{
				return false;
			}
			CommandSource source = parser.k();
			if (!(source is QueryList))
			{
				return false;
			}
			QueryList select = (QueryList)source;
			if (select.iM() != null)
			{
				return false;
			}
			if (select.iF())
			{
				return false;
			}
			if (select.v())
			{
				return false;
			}
			if (select.uT().t() > 0)
			{
				return false;
			}
			if (select.D() != null)
			{
				return false;
			}
			if (select.ua().t() > 0)
			{
				return false;
			}
			if (select.Q().t() > 1)
			{
				return false;
			}
			if (select.X() != null)
			{
				return false;
			}
			DatasetReference table = select.iu();
			if (table == null)
			{
				return false;
			}
			if (table.t() != null)
			{
				return false;
			}
			if (table.m() != null)
			{
				return false;
			}
			if (table.U() != null)
			{
				return false;
			}
			if (table.f() != null)
			{
				return false;
			}
			if (select.O() != null)
			{
				return false;
			}
			// With aggregates allowed, select.b() may be present only when select.y() is not -1.
			// Without them, any select.b() disqualifies the statement.
			if (allowAggregates)
			{
				if (select.b() != null && select.y() == -1)
				{
					return false;
				}
			}
			else if (select.b() != null)
			{
				return false;
			}
			// If no schema is found for the source name, the column checks are skipped and the
			// select counts as simple.
			TableSchema schema = columnSchemas.X(StringUtils.ho(source.k()));
			if (schema != null)
			{
				ExpressionList<ColumnExpr> columns = select.iH();
				// Only the counts are compared here. For example, a schema of 5 columns with a
				// select list of 3 named columns is neither allColumns nor star, so the method
				// returns false.
				bool allColumns = columns.t() == ((ItemList<ColumnRecord>)schema).r();
				bool star = columns.t() == 1 && columns.D(0) is ColumnReference;
				if (!allColumns && !star)
				{
					return false;
				}
				// Explicit list: every item must be a ColumnRef that is not a ColumnReference and
				// has no alias flag (y()). Its schema record, found by column.p(), must also be
				// eligible.
				if (!star)
				{
					for (int index = 0; index < columns.t(); index++)
					{
						ColumnExpr column = columns.D(index);
						if (!(column is ColumnRef))
						{
							return false;
						}
						if (column is ColumnReference)
						{
							return false;
						}
						if (column.y())
						{
							return false;
						}
						ColumnRecord record = schema.O(column.p());
						if (!IsColumnEligible(record, allowAggregates))
						{
							return false;
						}
					}
				}
				else
				{
					// Star path: every schema column must be eligible. A star over a table whose
					// schema holds _PARTITIONTIME therefore returns false.
					for (int index = 0; index < ((ItemList<ColumnRecord>)schema).r(); index++)
					{
						ColumnRecord record = schema.r(index);
						if (!IsColumnEligible(record, allowAggregates))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the SQL text sent to BigQuery from the tree returned by parser.ii(). The
		/// passthrough branch instead reads the target table from the original parser. Every
		/// failure in the rewrite branches, including the unsupported-statement error, is rethrown
		/// as a new BigQueryException tagged "GoogleBigQuery".
		/// </summary>
		public string TranslateStatement(ConnectionCore connection, SqlParser parser, NameMap<string, string> options, int maxRows, bool useOriginalNames)
		{
			// "UseLegacySQL" is read with true as its second argument, and it picks between the
			// legacy and standard rewrite branches.
			bool legacySql = connection.Pj("UseLegacySQL", true);
			SqlParser copy = (SqlParser)parser.ii();
			CommandSource source = copy.k();
			// In schema-only mode ApplySchemaOnlyFilter changes the node in place. It sets a 0 = 1
			// condition, or clears the condition when there is no table, so the query returns no
			// rows.
			bool schemaOnly = ParamHelper.f(maxRows);
			string sql;
			if (schemaOnly && source is QueryNode)
			{
				source = this.ApplySchemaOnlyFilter((QueryNode)source);
			}
			// The variable flag is reused for each later test and changes meaning at each
			// assignment, so read every branch against its latest assignment.
			bool flag = !this.passthrough;
			if (flag)
			{
				try
				{
					flag = !legacySql;
					if (!flag)
					{
						// Legacy branch: only a QueryList is accepted. It is rebuilt by
						// RewriteSelect, which qualifies columns and rewrites joins, and is then
						// rendered by BigQueryDialect2.
						BigQueryDialect2 legacyWriter = new BigQueryDialect2(SqlDialect.G("Sqlite"));
						legacyWriter.t().h(true);
						legacyWriter.SetLegacySql(schemaOnly);
						flag = !(source is QueryList);
						if (flag)
						{
							throw new BigQueryException("GoogleBigQueryAttributeBuilder", "Invalid statement type, only SELECT statements are supported.");
						}
						legacyWriter.E(this.RewriteSelect(options, (QueryList)source));
						sql = legacyWriter.A();
					}
					else
					{
						// Standard branch: AggregateSubqueryRewriter runs first, so the schema
						// builder and the writer both see the rewritten tree.
						source = AggregateSubqueryRewriter.Rewrite((QueryNode)source);
						ResultSchemaBuilder schemaBuilder = new ResultSchemaBuilder(this.schemaProvider, this.projectId, this.datasetId, useOriginalNames);
						// With "SupportCaseSensitiveTables" on, the schema builder keeps original
						// names. Further down, the writer also turns on its rewrite filter.
						flag = !connection.Pj("SupportCaseSensitiveTables", false);
						if (!flag)
						{
							schemaBuilder.SetUseOriginalNames(true);
						}
						// RegisterTable must run before GetEvdefenNames and before the builder is
						// handed to the writer as its catalog provider.
						schemaBuilder.RegisterTable(source, null, null);
						this.statements = schemaBuilder.GetEvdefenNames();
						flag = !(this.statements.oo() == 0);
						if (!flag)
						{
							this.statements = null;
						}
						// Every writer setting must be applied before writer.E(source) renders the
						// tree. A() then returns the text.
						BigQueryQueryWriter writer = new BigQueryQueryWriter(SqlDialect.E(new BigQueryDialect()));
						flag = !connection.Pj("SupportCaseSensitiveTables", false);
						if (!flag)
						{
							writer.SetUseRewriteFilter(true);
						}
						flag = this.schemaProvider == null;
						if (!flag)
						{
							writer.SetSchemaReader(this.schemaProvider);
						}
						writer.SetDefaultCatalog(this.projectId);
						writer.SetDefaultSchema(this.datasetId);
						writer.SetSchemas(this.columnSchemas);
						writer.SetCorrelated(schemaOnly);
						writer.SetRequiresPartitionFilter(this.partitionFilter);
						writer.SetTableSamplePercent(this.rowLimit);
						// SetSkipSampleSuffix(false) is applied only when useOriginalNames is
						// true. Otherwise the writer keeps its own setting.
						flag = !useOriginalNames;
						if (!flag)
						{
							writer.SetSkipSampleSuffix(false);
						}
						writer.SetCatalogProvider(schemaBuilder);
						writer.E(source);
						sql = writer.A();
						// Type hints and projected columns can be read only after rendering. Empty
						// maps are stored as null.
						this.tableMeta = writer.GetTypeHints();
						flag = !(this.tableMeta.f() == 0);
						if (!flag)
						{
							this.tableMeta = null;
						}
						this.columnMeta = writer.GetProjectedColumns();
						flag = !(this.columnMeta.f() == 0);
						if (!flag)
						{
							this.columnMeta = null;
						}
					}
				}
				catch (Exception ex)
				{
					// StringUtils.sA(ex) becomes the message, and the original exception is kept
					// as the inner exception.
					throw new BigQueryException("GoogleBigQuery", StringUtils.sA(ex), ex);
				}
			}
			else
			{
				// Passthrough: the text is used as written. The target table is taken from the
				// first of parser.ul().X(), parser.uh().k() and parser.uu().L() that is non-null.
				sql = copy.h();
				DatasetReference target = null;
				flag = parser.ul() == null || parser.ul().X() == null;
				if (!flag)
				{
					target = parser.ul().X().iu();
				}
				else
				{
					flag = parser.uh() == null || parser.uh().k() == null;
					if (!flag)
					{
						target = parser.uh().k().iu();
					}
					else
					{
						flag = parser.uu() == null || parser.uu().L() == null;
						if (!flag)
						{
							target = parser.uu().L().iu();
						}
					}
				}
				// When ConditionFactory.G accepts the target's v(), the statement is rejected as a
				// bulk DML operation.
				flag = target == null || !ConditionFactory.G(target.v());
				if (!flag)
				{
					throw new BigQueryException("GoogleBigQuery", "Bulk DML operations are not allowed, please disable QueryPassthrough");
				}
				// PassthroughQueryRewriter substitutes the session parameters into the text.
				// "AllowAggregateParameters" is read with false as its second argument.
				bool allowAggregateParameters = connection.Pj("AllowAggregateParameters", false);
				PassthroughQueryRewriter rewriter = new PassthroughQueryRewriter(sql, this.parameters, allowAggregateParameters);
				sql = rewriter.Rewrite();
			}
			string result = sql;
			return result;
		}

		/// <summary>
		/// For an INSERT with parser.ul().X() set, a DataReader is first obtained for the target
		/// table and later passed to the generator through SetOptions. When ConditionFactory.G
		/// accepts the table's v(), the reader comes from service.J, and any failure leaves it
		/// null. Otherwise, for a metadata table, rows are copied into a "ViewLoadTable" reference,
		/// read through service.J, and then passed to service.BV.
		/// </summary>
		public string TranslateLoad(ConnectionCore connection, ConnectionContext context, SqlParser parser)
		{
			SqlParser copy = (SqlParser)parser.ii();
			DataReader reader = null;
			bool flag = parser.X() == NodeKind.Insert && parser.ul().X() != null;
			if (flag)
			{
				BigQueryService service = connection.Kw();
				DatasetReference table = parser.ul().X().iu();
				flag = !ConditionFactory.G(table.v());
				if (!flag)
				{
					try
					{
						reader = service.J(table);
					}
					catch (Exception)
					{
					}
				}
				else
				{
					flag = !NativeQueryValidator.IsMetadataTable(table.v());
					if (!flag)
					{
						try
						{
							DatasetReference loadTable = DatasetReference.W("ViewLoadTable").U();
							BigQueryWriter.CopyRowsInto(connection, context, parser, this.parameters, service, loadTable);
							reader = service.J(loadTable);
							service.BV(loadTable);
						}
						catch (Exception ex)
						{
							// Failures in the copy path are rethrown tagged "BigQuery" with the
							// original as the inner exception, unlike the lookup above whose
							// errors are ignored.
							throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
						}
					}
				}
			}
			string sql;
			bool translate = !this.passthrough;
			if (translate)
			{
				try
				{
					// The load statement is rendered with a MySQL-based dialect. Case-sensitive
					// mode adds a schema builder that keeps original names, plus the rewrite
					// filter.
					BigQuerySqlGenerator generator = new BigQuerySqlGenerator(SqlDialect.G("MySQL"));
					translate = !connection.Pj("SupportCaseSensitiveTables", false);
					if (!translate)
					{
						ResultSchemaBuilder schemaBuilder = new ResultSchemaBuilder(this.schemaProvider, this.projectId, this.datasetId, false);
						schemaBuilder.SetUseOriginalNames(true);
						schemaBuilder.RegisterTable(copy.k(), null, null);
						generator.SetSchemaReader(this.schemaProvider);
						generator.SetCatalogProvider(schemaBuilder);
						generator.SetUseRewriteFilter(true);
					}
					generator.SetOptions(reader);
					generator.SetSchemas(this.columnSchemas);
					generator.SetDefaultCatalog(this.projectId);
					generator.SetDefaultSchema(this.datasetId);
					generator.SetRequiresPartitionFilter(this.partitionFilter);
					// Prepare must come before A(). ThrowPendingError runs after the text is
					// produced, so a deferred generator error still aborts the call.
					generator.Prepare(copy.k());
					sql = generator.A();
					generator.ThrowPendingError();
				}
				catch (Exception ex)
				{
					// Any failure is rethrown with an empty source and the ErrorFormatter.Q(ex)
					// message, without the inner exception.
					throw new BigQueryException("", ErrorFormatter.Q(ex));
				}
			}
			else
			{
				sql = copy.h();
			}
			string result = sql;
			return result;
		}

		/// <summary>
		/// Rebuilds a SELECT for the legacy writer. The FROM part is handled as a join through
		/// RewriteJoin, a table function whose arguments are qualified, a subquery rewritten
		/// recursively under the same name and alias, or an unchanged table. Columns, WHERE,
		/// HAVING, ORDER BY and GROUP BY are then qualified. The remaining members go to the
		/// QueryList constructor unchanged, in the order that constructor takes them.
		/// </summary>
		private QueryList RewriteSelect(NameMap<string, string> options, QueryList select)
		{
			DatasetReference from = null;
			bool flag;
			if (select.iF())
			{
				from = this.RewriteJoin(options, select.iu());
			}
			else
			{
				flag = !(select.iu().t() == null);
				if (flag)
				{
					// The table function is converted to a Bar so that QualifyFunction can rewrite
					// its arguments, and is then converted back into a JoinTarget.
					Bar function = this.ToFunction(select.iu().t());
					function = this.QualifyFunction(function, select.iF());
					JoinTarget target = this.ToJoinTarget(function);
					from = DatasetReference.W(target.U()).N(target).U();
				}
				else
				{
					flag = !(select.iu().m() == null);
					if (flag)
					{
						QueryList subquery = this.RewriteSelect(options, (QueryList)select.iu().m());
						from = DatasetReference.W(select.iu().v()).A(subquery).h(select.iu().y()).U();
					}
					else
					{
						from = select.iu();
					}
				}
			}
			ExpressionList<ColumnExpr> columns = this.QualifyColumns(select, select.iF());
			// If qualification leaves no columns, a single star is added so the rebuilt SELECT
			// still has a column list.
			flag = !(columns.t() == 0);
			if (!flag)
			{
				columns.Add(new ColumnReference());
			}
			// RewriteCondition returns unknown condition types, including null, unchanged, so the
			// cast keeps an absent clause null.
			Condition whereClause = (Condition)RewriteCondition(select, select.iM(), select.iF());
			ExpressionList<OrderByItem> orderBy = this.RewriteOrderBy(select);
			ExpressionList<ConditionOperand> groupBy = this.RewriteGroupBy(select);
			Condition havingClause = (Condition)RewriteCondition(select, select.D(), select.iF());
			QueryList result = new QueryList(columns, havingClause, whereClause, orderBy, groupBy, select.uB(), from, select.m(), select.uS(), select.b(), select.O(), select.v(), select.E());
			return result;
		}

		/// <summary>
		/// Follows O() through nested set operations until it reaches a node that is not a
		/// SetOpNode. That node must be a QueryList, otherwise an error is thrown.
		/// </summary>
		private QueryList GetFirstSelect(QueryNode node)
		{
			QueryNode current = node;
			while (current is SetOpNode)
			{
				current = ((SetOpNode)current).O();
			}
			bool flag = current is QueryList;
			QueryList result;
			if (flag)
			{
				result = (QueryList)current;
			}
			else
			{
				throw new BigQueryException("GoogleBigQueryAttributeBuilder", "Invalid statement type, only SELECT or UNION statements are supported.");
			}
			return result;
		}

		/// <summary>
		/// Appends four values per output column of the first SELECT: FieldQueryMeta,
		/// TableQueryMeta, ColumnQueryMeta and KeyIndexQueryMeta, always in that order. Field names
		/// are made unique ignoring case, and join columns get table-qualified keys.
		/// </summary>
		public void WriteFieldMetadata(SqlParser parser, ConfigRecord record, ConditionBatch<string> evdefenNames)
		{
			QueryList select = this.GetFirstSelect((QueryNode)parser.k());
			bool isJoin = parser.k().iF();
			NameMap<string, string> aliases = new NameMap<string, string>();
			bool flag = evdefenNames != null;
			if (flag)
			{
				int index;
				for (index = 0; index < evdefenNames.oo(); index++)
				{
					// Each name returned by the schema builder is given the alias "_evdefen_N",
					// where N is its position in the list.
					aliases.X(evdefenNames.dC(index), "_evdefen_" + index);
				}
			}
			ConditionBatch<NameOptions> names = new ConditionBatch<NameOptions>();
			this.CollectColumnNames(select, names);
			NameMap<string, string> used = new NameMap<string, string>();
			SetCursor<NameOptions> cursor = names.N();
			try
			{
				while (cursor.MoveNext())
				{
					NameOptions entry = cursor.Current;
					string column = entry.Kind;
					string field = column;
					// The aliases "_evdefen_PartitionDate" and "_evdefen_PartitionTime" map back
					// to the pseudo columns they stand for.
					flag = !field.Equals("_evdefen_PartitionDate");
					if (!flag)
					{
						column = "_PARTITIONDATE";
					}
					else
					{
						flag = !field.Equals("_evdefen_PartitionTime");
						if (!flag)
						{
							column = "_PARTITIONTIME";
						}
						else
						{
							// An underscore-prefixed name that is not marked IsRequired is swapped
							// for its "_evdefen_N" alias, unless unqualifiedNames is set.
							flag = this.unqualifiedNames || !field.StartsWith("_") || entry.IsRequired;
							if (!flag)
							{
								field = aliases.X(field);
							}
						}
					}
					// Duplicates are found ignoring case, and the first free numeric suffix is
					// used. For example, the fields "id", "ID", "id" become "id", "ID_1", "id_2":
					// the second finds "id" taken, and the third finds "id" and "id_1" taken.
					bool renamed = false;
					int suffix = 1;
					flag = !used.ContainsKey(field.ToLower());
					if (!flag)
					{
						while (used.ContainsKey(field.ToLower() + "_" + suffix))
						{
							suffix++;
						}
						renamed = true;
						field = field + "_" + suffix;
					}
					used.X(field.ToLower(), field);
					record.de("FieldQueryMeta", field);
					record.de("TableQueryMeta", entry.Text);
					// In a join, a column that is not IsQuoted gets a "table.column" key in lower
					// case. A renamed column gets the same suffix on its column name and the
					// renamed field as its key. All other columns use the lower-cased column name
					// as their key.
					flag = !isJoin || entry.IsQuoted;
					if (!flag)
					{
						record.de("ColumnQueryMeta", column);
						record.de("KeyIndexQueryMeta", (entry.Text + "." + column).ToLower());
						continue;
					}
					flag = !renamed;
					if (!flag)
					{
						record.de("ColumnQueryMeta", column + "_" + suffix);
						record.de("KeyIndexQueryMeta", field);
						continue;
					}
					record.de("ColumnQueryMeta", column);
					record.de("KeyIndexQueryMeta", column.ToLower());
				}
			}
			finally
			{
				flag = cursor == null;
				if (!flag)
				{
					((IDisposable)cursor).Dispose();
				}
			}
		}

		/// <summary>
		/// Re-parses the translated SQL with SqlParser.f and falls back to parser.ii() when that
		/// yields no source. Only a SELECT or a set operation is handled. If any qualified column
		/// is a star, nothing is written. Otherwise each column's alias, or its name when it has no
		/// alias, is written as both field and column, with the lower-cased name as key.
		/// </summary>
		public void WriteTableMetadata(string sql, SqlParser parser, ConfigRecord record)
		{
			SqlParser parsed = SqlParser.f(sql);
			bool flag = !(parsed.k() == null);
			if (!flag)
			{
				parsed = (SqlParser)parser.ii();
			}
			CommandSource source = parsed.k();
			flag = !(source is QueryList) && !(source is SetOpNode);
			if (!flag)
			{
				QueryList select = this.GetFirstSelect((QueryNode)source);
				ExpressionList<ColumnExpr> columns = this.QualifyColumns(select, select.iF());
				Cursor2<ColumnExpr> cursor = columns.O();
				try
				{
					while (cursor.MoveNext())
					{
						ColumnExpr column = cursor.Current;
						flag = !(column is ColumnReference);
						if (!flag)
						{
							return;
						}
					}
				}
				finally
				{
					flag = cursor == null;
					if (!flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
				DatasetReference table = parsed.k().iu();
				cursor = columns.O();
				try
				{
					string name;
					while (cursor.MoveNext())
					{
						ColumnExpr column = cursor.Current;
						name = ((!column.y()) ? column.p() : column.f());
						record.de("FieldQueryMeta", name);
						// The table is read from parsed.k().iu() rather than from the first
						// SELECT. When that is null, an empty string is written.
						record.de("TableQueryMeta", (table != null) ? table.y() : "");
						record.de("ColumnQueryMeta", name);
						record.de("KeyIndexQueryMeta", name.ToLower());
					}
				}
				finally
				{
					flag = cursor == null;
					if (!flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Collects a NameOptions entry for each column of the first SELECT. Expressions that are
		/// not column references are named by f() under the FROM table. A star is expanded through
		/// ExpandTableColumns. A plain column gets its owning table from the builder's column
		/// scope, or else from ResolveTableReference using the column's table alias. A star or
		/// column in a query without a table throws.
		/// </summary>
		private void CollectColumnNames(CommandSource source, ConditionBatch<NameOptions> names)
		{
			QueryList select;
			bool flag = source is QueryList || source is SetOpNode;
			if (flag)
			{
				select = this.GetFirstSelect((QueryNode)source);
				DatasetReference from = select.iu();
				ConditionBatch<DatasetReference> tables = new ConditionBatch<DatasetReference>();
				Cursor2<DatasetReference> tableCursor = select.Q().O();
				try
				{
					while (tableCursor.MoveNext())
					{
						DatasetReference table = tableCursor.Current;
						QueryTranslator.CollectTables(table, tables);
					}
				}
				finally
				{
					flag = tableCursor == null;
					if (!flag)
					{
						((IDisposable)tableCursor).Dispose();
					}
				}
				// This builder is created here without a RegisterTable call, unlike those in
				// TranslateStatement and TranslateLoad.
				ResultSchemaBuilder schemaBuilder = new ResultSchemaBuilder(this.schemaProvider, this.projectId, this.datasetId, false);
				Cursor2<ColumnExpr> columnCursor = select.iH().O();
				try
				{
					string tableAlias;
					DatasetReference owner;
					while (columnCursor.MoveNext())
					{
						ColumnExpr column = columnCursor.Current;
						flag = !(column is ColumnRef);
						if (flag)
						{
							names.Add(new NameOptions((from != null) ? from.y() : "", column.f(), true, false));
							continue;
						}
						flag = column is ColumnReference;
						if (flag)
						{
							flag = !(from != null);
							if (flag)
							{
								throw new BigQueryException("GoogleBigQuery", "Asterisk invalid query with no table");
							}
							this.ExpandTableColumns(from, names);
							continue;
						}
						ColumnRef columnRef = (ColumnRef)column;
						flag = !(from != null);
						if (flag)
						{
							throw new BigQueryException("GoogleBigQuery", "Column [" + columnRef.p() + "] invalid in query with no table");
						}
						tableAlias = null;
						flag = columnRef.ig() != null;
						if (flag)
						{
							tableAlias = columnRef.ig().y();
						}
						ColumnScope scope = schemaBuilder.FindColumnScope(source);
						bool noScope = scope == null;
						if (noScope)
						{
							owner = QueryTranslator.ResolveTableReference(tableAlias, tables);
						}
						else
						{
							moZ match = scope.FindColumn(source, column, false);
							owner = match.R;
						}
						names.Add(new NameOptions(owner.y(), column.f(), column.y(), false));
					}
				}
				finally
				{
					flag = columnCursor == null;
					if (!flag)
					{
						((IDisposable)columnCursor).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Flattens a table tree into a list, depth first. When h() is true, the method recurses
		/// into U() instead of adding the table itself. Then, when Gv() is true, it also recurses
		/// into the join target L().b(), so left-side tables are listed before joined ones.
		/// </summary>
		public static void CollectTables(DatasetReference table, ConditionBatch<DatasetReference> tables)
		{
			bool flag = table.h();
			if (flag)
			{
				QueryTranslator.CollectTables(table.U(), tables);
			}
			else
			{
				tables.Add(table);
			}
			flag = table.Gv();
			if (flag)
			{
				QueryTranslator.CollectTables(table.L().b(), tables);
			}
		}

		/// <summary>
		/// Accepts a non-empty name that does not start with an underscore and uses only ASCII
		/// letters, underscores and, after the first character, digits. For example, "col_1"
		/// passes, while "1col", "_x" and "a-b" fail. The loop stops at the first bad character.
		/// </summary>
		public static bool IsValidIdentifier(string name)
		{
			bool result;
			if (name.Length == 0)
			{
				result = false;
			}
			else
			{
				bool startsWithUnderscore = name.StartsWith("_");
				if (startsWithUnderscore)
				{
					result = false;
				}
				else
				{
					result = true;
					int index;
					for (index = 0; index < name.Length && result; index++)
					{
						char c = name[index];
						bool valid = c == '_'
							|| (c >= 'a' && c <= 'z')
							|| (c >= 'A' && c <= 'Z')
							|| (index > 0 && c >= '0' && c <= '9');
						if (!valid)
						{
							result = false;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false for a leading underscore or any dot, so "ds.t" gives false. An empty
		/// string gives true.
		/// </summary>
		public static bool IsNotDotted(string name)
		{
			bool result;
			if (name.StartsWith("_"))
			{
				result = false;
			}
			else
			{
				int index;
				for (index = 0; index < name.Length; index++)
				{
					char c = name[index];
					bool isDot = c == '.';
					if (isDot)
					{
						return false;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// An empty alias, as judged by StringUtils.bJ, resolves to the first collected table.
		/// Otherwise a match on a table's alias y() is returned at once, and the first match on a
		/// table name v() is kept as a fallback. When neither matches, an error is thrown. Both
		/// comparisons use StringUtils.BY.
		/// </summary>
		public static DatasetReference ResolveTableReference(string alias, ConditionBatch<DatasetReference> tables)
		{
			bool flag = StringUtils.bJ(alias);
			DatasetReference result;
			if (flag)
			{
				result = tables.dC(0);
			}
			else
			{
				DatasetReference byName = null;
				SetCursor<DatasetReference> cursor = tables.N();
				try
				{
					while (cursor.MoveNext())
					{
						DatasetReference table = cursor.Current;
						flag = StringUtils.BY(alias, table.y());
						if (flag)
						{
							return table;
						}
						bool nameMatch = byName == null && StringUtils.BY(alias, table.v());
						if (nameMatch)
						{
							byName = table;
						}
					}
				}
				finally
				{
					flag = cursor == null;
					if (!flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
				flag = byName == null;
				if (flag)
				{
					throw new BigQueryException("GoogleBigQuery", "Could not resolve table reference: " + alias);
				}
				result = byName;
			}
			return result;
		}

		/// <summary>
		/// Expands a star for one table. When J() is true, the inner column names are collected
		/// recursively and re-labelled with this table's y(), keeping IsRequired. Otherwise the
		/// columns come from schemaProvider.Re, with the two partition pseudo columns left out.
		/// </summary>
		private void ExpandTableColumns(DatasetReference table, ConditionBatch<NameOptions> names)
		{
			bool flag = table.J();
			if (flag)
			{
				ConditionBatch<NameOptions> inner = new ConditionBatch<NameOptions>();
				this.CollectColumnNames(table.m(), inner);
				SetCursor<NameOptions> cursor = inner.N();
				try
				{
					while (cursor.MoveNext())
					{
						NameOptions entry = cursor.Current;
						names.Add(new NameOptions(table.y(), entry.Kind, false, entry.IsRequired));
					}
				}
				finally
				{
					flag = cursor == null;
					if (!flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			else
			{
				ColumnRecord[] columns;
				try
				{
					columns = this.schemaProvider.Re(table.G(), table.D(), table.v());
				}
				catch (BigQueryException)
				{
					// A BigQueryException passes through unchanged. Other failures are wrapped
					// with the table's I() text in the message.
					throw;
				}
				catch (Exception ex)
				{
					throw new BigQueryException("GoogleBigQuery", "Could not find columns in table [" + table.I() + "]: " + StringUtils.sA(ex), ex);
				}
				ColumnRecord[] list = columns;
				for (int index = 0; index < list.Length; index++)
				{
					ColumnRecord column = list[index];
					flag = !column.Q().Equals("_PARTITIONDATE") && !column.Q().Equals("_PARTITIONTIME");
					if (flag)
					{
						names.Add(new NameOptions(table.y(), column.Q(), false, true));
					}
				}
			}
		}

		/// <summary>
		/// When the parse has no table name, the name is cut from the SQL text. It is the word
		/// after the first FROM (any case, with blanks or line breaks around it), with surrounding []
		/// removed. For example, "SELECT * FROM [t] x" gives "t".
		/// </summary>
		public DatasetReference GetSourceTable(SqlParser parser)
		{
			bool flag = parser.k() == null || StringUtils.bJ(parser.k().k());
			DatasetReference result;
			if (!flag)
			{
				result = parser.k().iu();
			}
			else
			{
				string sql = parser.h();
				string marker = " FROM ";
				string scan = sql.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
				// When " FROM " is not found, IndexOf returns -1 and the start offset becomes 5.
				string tableName = StringHelper.m(scan, scan.IndexOf(marker, StringComparison.OrdinalIgnoreCase) + marker.Length);
				// The cut happens only when a space appears after position 0, so a name followed
				// by nothing is kept whole.
				flag = tableName.IndexOf(" ") > 0;
				if (flag)
				{
					tableName = StringHelper.m(tableName, 0, tableName.IndexOf(" "));
				}
				flag = tableName.StartsWith("[") && tableName.EndsWith("]");
				if (flag)
				{
					tableName = StringHelper.m(tableName, 1, tableName.Length - 1);
				}
				result = DatasetReference.W(tableName).U();
			}
			return result;
		}

		/// <summary>
		/// Adds the columns that a star stands for in one table. Schema columns come from
		/// columnSchemas under the lower-cased v() key and are tied to the table when in a join.
		/// Select-list items of a subquery m() are added too, with stars kept as they are. Below
		/// the top level, the method also recurses into U() and the join target.
		/// </summary>
		private void AddTableColumns(DatasetReference table, bool isJoin, bool topLevel, ExpressionList<ColumnExpr> columns)
		{
			bool flag = this.columnSchemas.ContainsKey(table.v().ToLower());
			if (flag)
			{
				TableSchema schema = this.columnSchemas.X(table.v().ToLower());
				ColumnRecord[] records = schema.r();
				for (int index = 0; index < records.Length; index++)
				{
					ColumnRecord record = records[index];
					bool qualify = isJoin;
					if (qualify)
					{
						columns.Add(this.QualifyColumn(new ColumnRef(table, record.Q()), isJoin, true));
					}
					else
					{
						columns.Add(this.QualifyColumn(new ColumnRef(record.Q()), isJoin, true));
					}
				}
			}
			flag = !(table.m() == null);
			if (flag)
			{
				Cursor2<ColumnExpr> cursor = table.m().iH().O();
				try
				{
					while (cursor.MoveNext())
					{
						ColumnExpr column = cursor.Current;
						flag = column is ColumnReference;
						if (flag)
						{
							columns.Add(column);
						}
						else
						{
							flag = column is ColumnRef;
							if (flag)
							{
								columns.Add(this.QualifyColumn((ColumnRef)column, isJoin, true));
							}
							else
							{
								flag = column is Bar;
								if (flag)
								{
									columns.Add(this.QualifyFunction((Bar)column, isJoin));
								}
								else
								{
									columns.Add(column);
								}
							}
						}
					}
				}
				finally
				{
					flag = cursor == null;
					if (!flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			flag = !topLevel;
			if (flag)
			{
				flag = table.h();
				if (flag)
				{
					this.AddTableColumns(table.U(), isJoin, false, columns);
				}
				flag = table.Gv();
				if (flag)
				{
					this.AddTableColumns(table.L().b(), isJoin, false, columns);
				}
			}
		}

		/// <summary>
		/// Rebuilds the select list with qualified names. A star naming a table expands only that
		/// table, resolved through select.nS. A bare star, or one whose table is not found, expands
		/// every table in select.Q(). The star is kept only if the whole list is still empty
		/// afterwards, so a star that expands to nothing is kept only when nothing came before it.
		/// </summary>
		private ExpressionList<ColumnExpr> QualifyColumns(QueryList select, bool isJoin)
		{
			ExpressionList<ColumnExpr> columns = new ExpressionList<ColumnExpr>();
			Cursor2<ColumnExpr> cursor = select.iH().O();
			bool flag;
			try
			{
				while (cursor.MoveNext())
				{
					ColumnExpr column = cursor.Current;
					flag = column is ColumnReference;
					if (flag)
					{
						DatasetReference table = column.ig();
						flag = !(table == null);
						if (flag)
						{
							table = select.nS(table.y());
						}
						flag = !(table == null);
						if (flag)
						{
							this.AddTableColumns(table, isJoin, true, columns);
						}
						else
						{
							Cursor2<DatasetReference> tableCursor = select.Q().O();
							try
							{
								while (tableCursor.MoveNext())
								{
									DatasetReference source = tableCursor.Current;
									this.AddTableColumns(source, isJoin, false, columns);
								}
							}
							finally
							{
								flag = tableCursor == null;
								if (!flag)
								{
									((IDisposable)tableCursor).Dispose();
								}
							}
						}
						flag = !(columns.t() == 0);
						if (!flag)
						{
							columns.Add(column);
						}
					}
					else
					{
						flag = column is ColumnRef;
						if (flag)
						{
							columns.Add(this.QualifyColumn((ColumnRef)column, isJoin, true));
						}
						else
						{
							flag = column is Bar;
							if (flag)
							{
								columns.Add(this.QualifyFunction((Bar)column, isJoin));
							}
							else
							{
								columns.Add(column);
							}
						}
					}
				}
			}
			finally
			{
				flag = cursor == null;
				if (!flag)
				{
					((IDisposable)cursor).Dispose();
				}
			}
			ExpressionList<ColumnExpr> result = columns;
			return result;
		}

		private Bar ToFunction(JoinTarget target)
		{
			Bar function = new Bar(target.U(), target.m());
			return function;
		}

		private JoinTarget ToJoinTarget(Bar function)
		{
			JoinTarget target = new JoinTarget(function.p(), function.h());
			return target;
		}

		/// <summary>
		/// Rebuilds a function with qualified column arguments, recursing into nested functions.
		/// For a function whose c() is "cast" in any case, any Literal argument whose L() is "-1"
		/// is dropped, so CAST(x, -1) keeps only the qualified x.
		/// </summary>
		private Bar QualifyFunction(Bar function, bool isJoin)
		{
			ExpressionList<ConditionOperand> arguments = new ExpressionList<ConditionOperand>();
			ExpressionList<ConditionOperand> original = function.h();
			ConditionOperand argument;
			ColumnRef column;
			Bar nested;
			Bar result;
			Cursor2<ConditionOperand> cursor = original.O();
			bool flag;
			try
			{
				while (cursor.MoveNext())
				{
					argument = cursor.Current;
					flag = argument is ColumnRef;
					if (flag)
					{
						column = this.QualifyColumn((ColumnRef)argument, isJoin, true);
						arguments.Add(column);
					}
					else
					{
						flag = argument is Bar;
						if (flag)
						{
							nested = this.QualifyFunction((Bar)argument, isJoin);
							arguments.Add(nested);
						}
						else
						{
							flag = (function.c().ToLower().Equals("cast") && argument is Literal && ((Literal)argument).L().Equals("-1"));
							if (!flag)
							{
								arguments.Add(argument);
							}
						}
					}
				}
			}
			finally
			{
				flag = cursor == null;
				if (!flag)
				{
					((IDisposable)cursor).Dispose();
				}
			}
			result = new Bar(function.p(), function.f(), arguments, function.N());
			return result;
		}

		/// <summary>
		/// Qualifies without keeping any alias, for use inside conditions and join conditions.
		/// </summary>
		private ColumnRef QualifyColumnRef(ColumnRef column, bool isJoin)
		{
			ColumnRef result = this.QualifyColumn(column, isJoin, false);
			return result;
		}

		/// <summary>
		/// Unless unqualifiedNames is set, the prefix is the y() of the column's table when that
		/// table exists and its GK() is true, and column.s() otherwise. For example, s() "o" with
		/// p() "amount" gives "o.amount". The alias f() is kept only when keepAlias is set and y()
		/// is true.
		/// </summary>
		private ColumnRef QualifyColumn(ColumnRef column, bool isJoin, bool keepAlias)
		{
			string qualifier = null;
			bool flag = this.unqualifiedNames;
			if (!flag)
			{
				qualifier = ((column.ig() != null && column.ig().GK()) ? column.ig().y() : column.s());
			}
			string name = (qualifier == null) ? column.p() : (qualifier + "." + column.p());
			flag = !keepAlias;
			ColumnRef result;
			if (!flag)
			{
				result = (column.y() ? new ColumnRef(name, column.f()) : new ColumnRef(name));
			}
			else
			{
				result = new ColumnRef(name);
			}
			return result;
		}

		/// <summary>
		/// Rewrites WHERE and HAVING trees. Composite and NOT nodes are rebuilt recursively, and
		/// column or function operands of comparisons are qualified. A literal right side whose y()
		/// is false is compared against a column of type code 6 in columnSchemas and reformatted
		/// through FormatTimestamp. Other node types are returned as they are.
		/// </summary>
		private ConditionOperand RewriteCondition(CommandSource source, ConditionOperand condition, bool isJoin)
		{
			bool flag = condition is CompositeCondition;
			ConditionOperand result;
			if (flag)
			{
				ConditionOperand left = ((CompositeCondition)condition).N();
				left = this.RewriteCondition(source, left, isJoin);
				ConditionOperand right = ((CompositeCondition)condition).E();
				right = this.RewriteCondition(source, right, isJoin);
				LogicalOperator logicalOperator = ((CompositeCondition)condition).h();
				result = new CompositeCondition(left, logicalOperator, right);
			}
			else
			{
				flag = condition is Comparison;
				if (flag)
				{
					ConditionOperand left = ((Comparison)condition).h();
					string columnName = null;
					string tableName = null;
					flag = left is ColumnRef;
					if (flag)
					{
						columnName = ((ColumnRef)left).p();
						tableName = ((ColumnRef)left).s();
						flag = tableName == null;
						if (flag)
						{
							// An unqualified column is looked up under the source's own name.
							tableName = source.k();
						}
						left = this.QualifyColumnRef((ColumnRef)left, isJoin);
					}
					else
					{
						flag = left is Bar;
						if (flag)
						{
							left = this.QualifyFunction((Bar)left, isJoin);
						}
					}
					ConditionOperand right = ((Comparison)condition).N();
					flag = right is Literal && !((Literal)right).y();
					if (flag)
					{
						flag = !StringUtils.bJ(columnName);
						if (flag)
						{
							// An alias is resolved through source.nS to the table's v() in lower
							// case. Otherwise the name is used as it stands.
							string schemaKey = tableName;
							flag = source.nS(tableName) != null;
							if (flag)
							{
								schemaKey = source.nS(tableName).v().ToLower();
							}
							TableSchema schema = this.columnSchemas.X(schemaKey);
							flag = (schema != null && schema.X(columnName, columnName) != -1);
							if (flag)
							{
								int typeCode = schema.c(columnName);
								flag = (typeCode == 6);
								if (flag)
								{
									// The literal text is parsed by CacheableResult.r and written
									// as an unquoted "yyyy-MM-dd HH:mm:ss UTC" string literal.
									string text = ((Literal)right).iY().v((string)null);
									CacheableResult timestamp = CacheableResult.r(text, false, true);
									LiteralData data = new LiteralData(LiteralKind.String, FormatTimestamp(timestamp, false));
									right = new Literal(data);
								}
							}
						}
					}
					else
					{
						flag = right is ColumnRef;
						if (flag)
						{
							right = this.QualifyColumnRef((ColumnRef)right, isJoin);
						}
						else
						{
							flag = right is Bar;
							if (flag)
							{
								right = this.QualifyFunction((Bar)right, isJoin);
							}
						}
					}
					ComparisonOp comparisonOp = ((Comparison)condition).A();
					string operatorText = ((Comparison)condition).W();
					result = new Comparison(left, comparisonOp, operatorText, right);
				}
				else
				{
					flag = condition is NotExpr;
					if (flag)
					{
						ConditionOperand inner = ((NotExpr)condition).Q();
						inner = this.RewriteCondition(source, inner, isJoin);
						result = new NotExpr(inner);
					}
					else
					{
						result = condition;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads "gbqoImplicitJoinAsUnion" from the options, and when it is true, implicit joins
		/// become Union. The join target, the left side U() and the table's own subquery are
		/// rewritten recursively. The reference is then rebuilt with the same G(), D(), v(), alias
		/// and t().
		/// </summary>
		private DatasetReference RewriteJoin(NameMap<string, string> options, DatasetReference table)
		{
			string setting = options.X("gbqoImplicitJoinAsUnion");
			bool joinAsUnion = setting != null && StringUtils.Bv(setting, false);
			JoinDescriptor join = table.L();
			Condition condition = this.RewriteJoinCondition(join.f());
			DatasetReference joined = join.b();
			bool flag = joined.L() != null;
			if (flag)
			{
				joined = this.RewriteJoin(options, joined);
			}
			else
			{
				flag = joined.m() != null;
				if (flag)
				{
					QueryList subquery = this.RewriteSelect(options, (QueryList)joined.m());
					joined = DatasetReference.W(joined.v()).A(subquery).h(joined.y()).U();
				}
			}
			DatasetReference left = null;
			flag = table.U() != null;
			if (flag)
			{
				left = this.RewriteJoin(options, table.U());
			}
			QueryList select = (QueryList)table.m();
			flag = table.m() != null;
			if (flag)
			{
				select = this.RewriteSelect(options, (QueryList)table.m());
			}
			JoinKind kind = join.v();
			flag = (kind == JoinKind.Implicit && joinAsUnion);
			if (flag)
			{
				kind = JoinKind.Union;
			}
			JoinDescriptor rewrittenJoin = new JoinDescriptor(kind, joined, condition, join.J());
			DatasetReference result = DatasetReference.b(table.G(), table.D(), table.v()).h(table.y()).f(rewrittenJoin).b(left).A(select).N(table.t()).U();
			return result;
		}

		/// <summary>
		/// A null condition is returned as null. For a Comparison, ColumnRef sides are qualified as
		/// join columns and other operands are kept. Any condition that is not a Comparison is cast
		/// to CompositeCondition and both sides are rewritten.
		/// </summary>
		private Condition RewriteJoinCondition(Condition condition)
		{
			bool flag = condition == null;
			Condition result;
			if (flag)
			{
				result = condition;
			}
			else
			{
				flag = condition is Comparison;
				if (flag)
				{
					ConditionOperand left = ((Comparison)condition).h();
					flag = left is ColumnRef;
					if (flag)
					{
						left = this.QualifyColumnRef((ColumnRef)left, true);
					}
					ConditionOperand right = ((Comparison)condition).N();
					flag = right is ColumnRef;
					if (flag)
					{
						right = this.QualifyColumnRef((ColumnRef)right, true);
					}
					ComparisonOp comparisonOp = ((Comparison)condition).A();
					string operatorText = ((Comparison)condition).W();
					result = new Comparison(left, comparisonOp, operatorText, right);
				}
				else
				{
					Condition leftCondition = (Condition)((CompositeCondition)condition).N();
					leftCondition = this.RewriteJoinCondition(leftCondition);
					Condition rightCondition = (Condition)((CompositeCondition)condition).E();
					rightCondition = this.RewriteJoinCondition(rightCondition);
					LogicalOperator logicalOperator = ((CompositeCondition)condition).h();
					result = new CompositeCondition(leftCondition, logicalOperator, rightCondition);
				}
			}
			return result;
		}

		/// <summary>
		/// Produces "yyyy-MM-dd HH:mm:ss UTC", wrapped in single quotes only when quoted is true.
		/// </summary>
		private static string FormatTimestamp(CacheableResult timestamp, bool quoted)
		{
			string result;
			bool unquoted = !quoted;
			if (!unquoted)
			{
				result = "'" + timestamp.U("yyyy-MM-dd HH:mm:ss", true) + " UTC'";
			}
			else
			{
				result = timestamp.U("yyyy-MM-dd HH:mm:ss", true) + " UTC";
			}
			return result;
		}

		/// <summary>
		/// Returns null for a null node. Only ColumnRef and Bar items are allowed, and they are
		/// qualified with the node's join flag. Any other item throws and names the item. The N(),
		/// c() and J() settings of each item are carried over.
		/// </summary>
		private ExpressionList<OrderByItem> RewriteOrderBy(QueryNode node)
		{
			bool flag = !(node == null);
			ExpressionList<OrderByItem> result;
			if (!flag)
			{
				result = null;
			}
			else
			{
				ExpressionList<OrderByItem> original = node.ua();
				ExpressionList<OrderByItem> items = new ExpressionList<OrderByItem>();
				Cursor2<OrderByItem> cursor = original.O();
				try
				{
					while (cursor.MoveNext())
					{
						OrderByItem item = cursor.Current;
						flag = (item.s() is ColumnRef);
						if (flag)
						{
							OrderByItem rewritten = new OrderByItem(this.QualifyColumn((ColumnRef)item.s(), node.iF(), true), item.N(), item.c(), item.J());
							items.Add(rewritten);
						}
						else
						{
							flag = (item.s() is Bar);
							if (!flag)
							{
								throw new BigQueryException("GoogleBigQueryAttributeBuilder", "Invalid Order By Clause '" + item.ToString() + "'");
							}
							OrderByItem rewrittenFunction = new OrderByItem(this.QualifyFunction((Bar)item.s(), node.iF()), item.N(), item.c(), item.J());
							items.Add(rewrittenFunction);
						}
					}
				}
				finally
				{
					flag = cursor == null;
					if (!flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
				result = items;
			}
			return result;
		}

		/// <summary>
		/// Works like RewriteOrderBy, except that the error message shows the whole GROUP BY list.
		/// </summary>
		private ExpressionList<ConditionOperand> RewriteGroupBy(QueryNode node)
		{
			bool flag = !(node == null);
			ExpressionList<ConditionOperand> result;
			if (!flag)
			{
				result = null;
			}
			else
			{
				ExpressionList<ConditionOperand> original = node.uT();
				ExpressionList<ConditionOperand> items = new ExpressionList<ConditionOperand>();
				Cursor2<ConditionOperand> cursor = original.O();
				ConditionOperand rewritten;
				try
				{
					while (cursor.MoveNext())
					{
						ConditionOperand item = cursor.Current;
						flag = (item is ColumnRef);
						if (flag)
						{
							rewritten = this.QualifyColumn((ColumnRef)item, node.iF(), true);
							items.Add(rewritten);
						}
						else
						{
							flag = (item is Bar);
							if (!flag)
							{
								throw new BigQueryException("GoogleBigQueryAttributeBuilder", "Invalid Group By Clause '" + original.ToString() + "'");
							}
							rewritten = this.QualifyFunction((Bar)item, node.iF());
							items.Add(rewritten);
						}
					}
				}
				finally
				{
					flag = cursor == null;
					if (!flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
				result = items;
			}
			return result;
		}

		/// <summary>
		/// Changes the node in place and returns it. A node without a table has its condition
		/// cleared, while any other node gets 0 = 1 so that no rows match.
		/// </summary>
		private CommandSource ApplySchemaOnlyFilter(QueryNode node)
		{
			bool flag = node != null;
			CommandSource result;
			if (!flag)
			{
				result = null;
			}
			else
			{
				flag = node.iu() == null;
				if (flag)
				{
					node.nP(null);
					result = node;
				}
				else
				{
					Comparison falseCondition = new Comparison((ConditionOperand)new Literal(new LiteralData(LiteralKind.Number, "0")), ComparisonOp.Equal, (ConditionOperand)new Literal(new LiteralData(LiteralKind.Number, "1")));
					node.nP(falseCondition);
					result = node;
				}
			}
			return result;
		}

		/// <summary>
		/// Only a plain table, one whose h() and J() are both false, is looked up through
		/// schemaProvider.Rx. The "other:originalName" property of the first match is returned. Any
		/// exception, or no match, gives null.
		/// </summary>
		public string GetOriginalName(CommandSource source)
		{
			string result;
			try
			{
				string originalName = null;
				DatasetReference table = source.iu();
				string[] parts = QueryResponseHandler.SplitTableName(table.G(), table.D(), table.v(), false);
				bool flag = table.h() || table.J();
				if (!flag)
				{
					TableIdentity[] matches = this.schemaProvider.Rx(parts[0], parts[1], table.v());
					flag = (matches.Length > 0);
					if (flag)
					{
						originalName = matches[0].iK("other:originalName");
					}
				}
				result = originalName;
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		public QueryTranslator()
		{
		}

		private NameMap<string, TableSchema> columnSchemas;

		private ParameterSet parameters;

		private bool passthrough;

		private bool unqualifiedNames;

		private string projectId;

		private string datasetId;

		/// <summary>
		/// Only the standard-SQL branch of TranslateStatement assigns this. Legacy and passthrough
		/// calls leave a previous value in place, and the same holds for tableMeta and columnMeta.
		/// </summary>
		private ConditionBatch<string> statements;

		private NameMap<string, string> tableMeta;

		private NameMap<string, string> columnMeta;

		private SchemaReader schemaProvider;

		private bool partitionFilter;

		/// <summary>
		/// Zero means no sampling and does not by itself stop IsSimpleSelect from returning true.
		/// </summary>
		private int rowLimit = 0;
	}
}
