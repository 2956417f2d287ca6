/*
 * Extends the base builder with column-type enrichment, result caching and query rewriting.
 * PrepareSchema runs a permission check. It then walks the session's chain of provider contexts to
 * the first typed one, gathers column types for each referenced table, and hands them to
 * ColumnTypeApplier to apply to the query. RewriteQuery normalises and simplifies the statement
 * before execution. CreateStatement reuses the cursor while the query text is unchanged, and
 * WrapResult stores each wrapped result in the session's metadata cache.
 */
using System;

namespace DataProviderSettings
{
	class CachingQueryBuilder : QueryBuilderBase
	{
		internal static char[] Delimiters;

		protected internal override void PrepareSchema()
		{
			base.PrepareSchema();

			// Type enrichment is skipped for native queries and for any statement kind not listed
			// here.
			if (!settings.IsNativeQuery() && (query.AsSelectModel() != null || query.AsQueryStatement() != null || query.AsProcedureModel() != null || query.AsLoadStatement() != null || query.AsExecuteModel() != null || query.AsTableModel() != null))
			{
				(new PermissionChecker(session)).Check(query);

				ProviderContext conn = GetSession();
				ColumnMap<String, ColumnSet> tableTypesMetaData = new ColumnMap<String, ColumnSet>();

				// Walks outward through GetInner until a TypedProviderContext is found. The tables
				// are then read through a fresh TypedProviderContext on the session, and the break
				// stops after that first match. If no typed context exists, the map stays empty.
				while (conn != null)
				{
					if (conn is TypedProviderContext)
					{
						// Any failure while reading table columns is swallowed, so the query is
						// still typed with whatever tables were collected before the error.
						try
						{
							TypedProviderContext type_scanner = new TypedProviderContext(session, null);

							ColumnList<ClientInfo> rt_list = ExpressionHelper.GetTables(query.GetStatement());
							if (rt_list != null)
							{
								using (RowValueEnumerator<ClientInfo> rt_enum = rt_list.Enumerate())
								{
									while (rt_enum.MoveNext())
									{
										ClientInfo rt = rt_enum.Current;

										ColumnInfo[] types = type_scanner.GetTableColumns(rt.GetCatalog(), rt.GetSchema(), rt.GetTable());
										if (types != null)
										{
											// Keyed only by table name, without catalog or schema.
											tableTypesMetaData.Put(rt.GetTable(), new ColumnSet(types));
										}
									}
								}
							}
						}
						catch (Exception)
						{
						}

						break;
					}

					conn = conn.GetInner();
				}

				(new ColumnTypeApplier(session, tableTypesMetaData)).Apply(query);
			}

		}

		protected internal override IRowSet WrapResult(IRowSet stmt)
		{
			// The base wrap runs first, so the cache receives the final wrapped row set together
			// with schemaInfo and the query.
			stmt = base.WrapResult(stmt);
			(session.GetMetadataCache()).Store(this.schemaInfo, query, stmt);
			return stmt;
		}

		protected internal override IRowSet CreateStatement()
		{
			int dt = GetOffset();
			ProviderContext conn = GetSession();
			IRowSet res;

			// The cursor is rebuilt only when none exists or the query text changed. The text
			// comparison is case sensitive.
			if (this.dataReader == null || this.dataSource == null || !String.Equals(this.dataReader.GetQuery().GetParsedStatement().GetSourceText(), query.GetSourceText(), StringComparison.Ordinal))
			{
				CommandRequest smt = new CommandRequest(query, GetParameterMode(), null, null);
				// The new cursor is kept in dataReader, so the next call with the same query text
				// executes it again instead of creating another.
				this.dataReader = conn.CreateCursor(smt);

				res = conn.ExecuteStatement(this.dataReader, this.parameters, dt);
			}
			else
			{
				res = conn.ExecuteStatement(this.dataReader, this.parameters, dt);
			}

			return res;
		}

		public override bool RewriteQuery()
		{
			// Records whether any step changed the query; the base rewrite's result is OR-ed in at
			// the end.
			bool p = false;

			if (query.AsSelectModel() != null)
			{
				ExpressionHelper.Normalize(query.AsSelectModel());
			}

			CommandBase origObject = query.GetStatement();

			this.ApplyColumnList(query);

			// Target-namespace normalisation needs a non-native query, the UseTargetNamespace
			// option on, and a non-empty table name in schemaInfo.
			if (!settings.IsNativeQuery() && session.GetBoolOption(CacheFeature.UseTargetNamespace, false) && this.schemaInfo != null && !KeywordHelper.IsNullOrEmpty(this.schemaInfo.GetTable()))
			{
				ParsedStatement newOwner = QueryNormalizer.Normalize(query, this);

				if (!newOwner.Equals(query))
				{
					p = true;
					ReplaceQuery(newOwner);
				}
			}

			if (session.GetBoolOption(CacheFeature.FoldConstantWhere, true) && (query.AsSelectModel() != null) && ((query.AsSelectModel().GetWhere() != null) && query.AsSelectModel().GetWhere().HasCondition()))
			{
				ColumnMapping b = query.AsSelectModel().GetWhere().GetCondition();
				// When a boolean condition fails Matches(true), offset is set to 2, which
				// QueryBuilderBase.BuildStatement later reads through
				// StatementFlags.IsDescribeOnly. When the condition equals true instead, the
				// select is rebuilt without a WHERE clause and reparsed.
				if (b.GetKind() == FieldKind.Boolean && !b.Matches(true))
				{
					offset = 2;
				}
				else if (b.Equals(true))
				{
					RequestSender tmp = RequestSender.Create();
					tmp.SetStatement(query.AsSelectModel());
					tmp.SetWhere(null);
					ReplaceQuery(ParsedStatement.Parse(tmp.Build()));
					p = true;
				}
			}

			// This is a reference comparison, so any replacement of the statement object counts as
			// a change and forces parameters to be bound again against the new statement.
			if (origObject != query.GetStatement())
			{
				p = true;
				BindParameters();
			}

			p |= base.RewriteQuery();
			return p;
		}

		public override bool HasColumnFilter()
		{
			bool passthrough = session.GetBoolOption(CacheFeature.QueryPassthrough, false);
			// True for native, passthrough, non-select, or select-with-target-name queries, the
			// same conditions that send QueryBuilderBase.BuildStatement to DirectExecutor.
			return settings.IsNativeQuery() || passthrough || query.AsSelectModel() == null || !query.AsSelectModel().GetTargetName().Equals("") ? true : false;
		}

	}
}
