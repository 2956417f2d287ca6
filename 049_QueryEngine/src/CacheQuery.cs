/*
 * Runs a statement against a cache source, either handing the query to the source unchanged or
 * rewriting it first. ValidateQuery checks that the provider permits cache statements and that a
 * usable query exists. OpenSession reads the connection options and opens an owned source unless a
 * source is already present. OpenSession must run before the rewritten path, which reads those
 * options. For a query block, ExecuteQuery resolves the query against column metadata and replaces
 * the listed JSON/XML/EXPR calls with their column arguments. It then shortens names, overrides
 * aliases and executes, and builds the final result through QueryNodeConverter and a column
 * mapper.
 */
using System;

namespace QueryEngine
{
	internal class CacheQuery : StatementBase
	{
		internal static readonly Lookup defaultFactory = new ColumnNameChecker();
		/// <summary>
		/// Calls to these names, matched case-insensitively, are replaced by their column arguments
		/// before execution; QueryNodeConverter reads the same array to rebuild them.
		/// </summary>
		public static readonly string[] jsonFunctionNames = new string[] {"JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR"
		};
		private ConnectionOptions connectionOptions;
		/// <summary>
		/// Opened by OpenSession and closed by ReleaseSource; the external source is never closed
		/// here.
		/// </summary>
		private BaseProvider ownedSource;
		private BaseProvider externalSource;
		private SqlText resolvedQuery;
		/// <summary>
		/// Filled on the first LoadColumnSets call and reused afterwards, keyed by each reference's
		/// lowercased column name.
		/// </summary>
		private SynchronizedTable<string, ColumnCollection2> columnSets;
		public CacheQuery()
		{
		}

		public void SetExternalSource(BaseProvider source)
		{
			externalSource = source;
		}

		public override void ReleaseSource()
		{
			bool noSource = ownedSource == null;
			if (!noSource)
			{
				ownedSource.Close();
			}
			ownedSource = null;
			base.ReleaseSource();
		}

		protected internal override SynchronizedTable<string, ColumnCollection2> LoadColumnSets()
		{
			// Built only once per instance; later calls return the same table.
			if (columnSets == null)
			{
				SynchronizedTable<string, ColumnCollection2> sets = new SynchronizedTable<string, ColumnCollection2>();
				ColumnList<QueryField> tables = DataTypeMapper.GetTableReferences(Query.GetQueryBlock());
				ItemSequence<QueryField> items = tables.GetItems();
				try
				{
					while (items.MoveNext())
					{
						QueryField table = items.Current;
						string schema = table.GetSchemaName();
						string tableName = table.GetTableName();
						string columnName = table.GetColumnName();
						// A missing schema or table name falls back to the provider's defaults
						// before columns are requested.
						if (schema == null)
						{
							schema = Provider.GetDefaultSchema();
						}
						if (tableName == null)
						{
							tableName = Provider.GetDefaultTable();
						}
						ColumnMetadata[] columns = GetSource().GetColumns(schema, tableName, columnName);
						// References that return no columns are skipped, so the table can end up
						// empty, which ExecuteRewritten rejects.
						if (columns != null && columns.Length > 0)
						{
							sets.Swap(table.GetColumnName().ToLower(), new ColumnCollection2(columns));
						}
					}
				}
				finally
				{
					if (items != null)
					{
						((System.IDisposable)items).Dispose();
					}
				}
				columnSets = sets;
			}
			return columnSets;
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			// Only cache statements need provider support for CacheFlag; every other statement
			// passes this check.
			bool allowed = !this.IsCacheStatement || Provider.SupportsOperation(CacheOperationFlags.CacheFlag);
			object[] args;
			if (!allowed)
			{
				string errorName = "CacheQueryStatement";
				string message = "The provider does not allow the \"{0}\" operation.";
				args = new object[1];
				args[0] = "CACHE QUERY";
				throw ErrorFactory.Create(errorName, message, args);
			}
			bool hasQuery = !(Query == null);
			if (!hasQuery)
			{
				string errorName = "ExecutionException";
				string message = "Invalid query [{0}].";
				args = new object[1];
				args[0] = "<NULL>";
				throw ErrorFactory.Create(errorName, message, args);
			}
			// A Select command must carry a query block; other command kinds pass.
			bool valid = Query.GetCommandKind() != CommandKind.Select || Query.GetQueryBlock() != null;
			if (!valid)
			{
				string errorName = "ExecutionException";
				string message = "Invalid query [{0}].";
				args = new object[1];
				args[0] = Query.GetText();
				throw ErrorFactory.Create(errorName, message, args);
			}
		}

		protected internal override void OpenSession()
		{
			connectionOptions = Provider.GetConnectionOptions();
			// A source is opened at most once, and a caller-supplied source suppresses it
			// entirely.
			bool hasSource = externalSource != null || ownedSource != null;
			if (!hasSource)
			{
				ownedSource = Provider.CreateSource(true);
				ownedSource.Open();
			}
		}

		protected internal override DbConnection2 ExecuteQuery()
		{
			DbConnection2 result;
			// Only a QueryBlock body takes the rewriting path; any other body is executed as
			// written.
			bool isPassthrough = !(Query.GetBody() is QueryBlock);
			if (!isPassthrough)
			{
				result = this.ExecuteRewritten();
			}
			else
			{
				result = this.ExecutePassthrough();
			}
			return result;
		}

		protected internal override DbConnection2 DecorateResult(DbConnection2 result)
		{
			result = base.DecorateResult(result);
			ExtraProperties properties = Provider.GetExtraProperties();
			properties.Apply(this.GetSessionId(), Query, result);
			return result;
		}

		private DbConnection2 ExecutePassthrough()
		{
			// The passthrough path prepares with the statement's own commandFlags, unlike the
			// rewritten path.
			this.Command = GetSource().Prepare(new SessionContext(Query, commandFlags, null, null));
			DbConnection2 result = GetSource().Execute(this.Command, parameters, base.executionOptions);
			return result;
		}

		private DbConnection2 ExecuteRewritten()
		{
			LoadColumnSets();
			// A null or empty column table stops execution, since resolution needs metadata.
			bool hasSchema = columnSets != null && columnSets.GetCount() != 0;
			if (!hasSchema)
			{
				throw ErrorFactory.Create("ExecutionException", "Unable to get schema.", new object[0]);
			}
			// resolvedQuery keeps the full function calls and is used later for mapping and
			// sorting; only the further rewritten copy is sent to the source.
			this.resolvedQuery = ExpressionResolver.Resolve(Query, columnSets, null);
			BindQuery(resolvedQuery);
			SqlText flattened = FlattenFunctionArguments(resolvedQuery);
			// Cloning keeps flattened intact, because its select list is passed to the column
			// mapper below.
			SqlText cacheQuery = (SqlText)flattened.Clone();
			cacheQuery = ShortenColumnNames(cacheQuery, this.connectionOptions.MaxColumnNameLength, this.connectionOptions.KeepVowels);
			cacheQuery = OverrideAlias(cacheQuery, Provider.GetDefaultTable());
			this.Command = GetSource().Prepare(new SessionContext(cacheQuery, 1, null, null));
			DbConnection2 result = GetSource().Execute(this.Command, parameters, base.executionOptions);
			ColumnMetadata[] columns = null;
			try
			{
				ColumnResolver4 resolver = new ColumnResolver4((AdapterOptions)Provider, resolvedQuery.GetQueryBlock());
				columns = (ColumnMetadata[])resolver.CollectColumns().ToTypedArray(typeof(ColumnMetadata));
			}
			catch (System.Exception)
			{
			}
			QueryNodeConverter converter = new QueryNodeConverter();
			// The mapper receives the resolved and flattened select lists, the collected columns
			// and the metadata of the executed result.
			ColumnMapper2 mapper = new ColumnMapper2(resolvedQuery.GetQueryBlock().GetTableSources(), flattened.GetQueryBlock().GetTableSources(), columns, result.GetMetadata());
			DbConnection2 output = new ResultSetBuilder(Provider, result).ApplyCustomSorting((BindingCache)converter, (ColumnResolverBase)mapper, resolvedQuery.GetQueryBlock(), true).GetResultSet();
			return output;
		}

		private BaseProvider GetSource()
		{
			// A caller-supplied source takes precedence over the owned one.
			BaseProvider source = (externalSource == null ? ownedSource : externalSource);
			return source;
		}

		private static SqlText FlattenFunctionArguments(SqlText query)
		{
			ColumnList<ColumnBase> fields = new ColumnList<ColumnBase>();
			ItemSequence<ColumnBase> items = query.GetQueryBlock().GetTableSources().GetItems();
			try
			{
				while (items.MoveNext())
				{
					ColumnBase field = items.Current;
					// Expressions other than routine calls are copied through unchanged.
					if (field is RoutineReference)
					{
						RoutineReference routine = (RoutineReference)field;
						string name = routine.GetName();
						ColumnList<ExpressionBase> arguments = routine.GetArguments();
						bool keep = true;
						// For example, JSON_SUM(price, qty) with two column arguments contributes
						// price and qty and drops the call; a literal argument is dropped, and an
						// unlisted routine is kept whole.
						for (int index = 0; index < jsonFunctionNames.Length; index++)
						{
							if (StringUtil.EqualsIgnoreCase(jsonFunctionNames[index], name))
							{
								ItemSequence<ExpressionBase> argumentItems = arguments.GetItems();
								try
								{
									while (argumentItems.MoveNext())
									{
										ExpressionBase argument = argumentItems.Current;
										if (argument is ColumnBase)
										{
											fields.Add((ColumnBase)argument);
										}
									}
								}
								finally
								{
									if (argumentItems != null)
									{
										((System.IDisposable)argumentItems).Dispose();
									}
								}
								keep = false;
							}
						}
						if (keep)
						{
							fields.Add(field);
						}
					}
					else
					{
						fields.Add(field);
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
			// The input query is not modified; the rewritten select list goes into a clone.
			SqlText result = (SqlText)query.Clone();
			result.GetQueryBlock().SetTableSources(fields);
			return result;
		}

		private static SqlText ShortenColumnNames(SqlText query, int maxLength, bool keepVowels)
		{
			// With maxLength at 0 or below and vowels kept, no rewriting happens and the same
			// instance is returned.
			bool needed = maxLength > 0 || !keepVowels;
			if (needed)
			{
				query = (SqlText)query.Clone();
				ColumnNameDeduplicator deduplicator = new ColumnNameDeduplicator();
				deduplicator.SetMaxLength(maxLength);
				deduplicator.SetRemoveVowels(!keepVowels);
				deduplicator.ProcessQuery(query);
			}
			return query;
		}

		private static SqlText OverrideAlias(SqlText query, string alias)
		{
			// A null or empty alias leaves the query as given.
			bool empty = StringUtil.IsNullOrEmpty(alias);
			if (!empty)
			{
				query = (SqlText)query.Clone();
				AliasOverrideRewriter rewriter = new AliasOverrideRewriter();
				rewriter.SetReplaceFlags(7);
				rewriter.SetSchemaOverride(null);
				rewriter.SetAliasOverride(alias);
				rewriter.ProcessQuery(query);
			}
			return query;
		}
	}
}
