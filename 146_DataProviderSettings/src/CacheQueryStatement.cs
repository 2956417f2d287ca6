/*
 * Runs a query against a cache provider context, using either a direct prepare-and-execute or, for
 * QueryCommand selects, an expanded path. The expanded path loads columns for each referenced
 * table and expands the query with them. It then replaces JSON/XML extraction calls with their
 * first argument, applies the cache row limit and schema, executes, and projects the rows back
 * onto the expanded columns. PrepareSchema opens an owned cache context unless one exists or an
 * external one was given; GetContext prefers the external one. Wrapped results are stored in the
 * connection's metadata cache.
 */
using System;
namespace DataProviderSettings
{
	internal class CacheQueryStatement : StatementBase
	{
		private CacheInfo cacheInfo;
		private ProviderContext cacheContext;
		private ProviderContext externalContext;
		private ParsedStatement expandedQuery;
		private ColumnMap<string, ColumnSet> tableColumns;
		public CacheQueryStatement()
		{
		}

		/// <summary>
		/// When set, this context is used for every prepare and execute, PrepareSchema creates no
		/// context of its own, and Reset does not close it.
		/// </summary>
		public void SetExternalSession(ProviderContext a)
		{
			externalContext = a;
		}

		public override void Reset()
		{
			if (cacheContext != null)
			{
				cacheContext.Close();
			}

			cacheContext = null;
			base.Reset();
		}

		/// <summary>
		/// Built once and kept in tableColumns, so later calls return the stored map even if the
		/// query changes. A missing catalog or schema falls back to the connection's cache catalog
		/// and schema. Tables with no columns are left out, and keys are lower-cased table names.
		/// </summary>
		protected internal override ColumnMap<string, ColumnSet> LoadColumnMetadata()
		{
			if (tableColumns == null)
			{
				ColumnMap<string, ColumnSet> a = new ColumnMap<string, ColumnSet>();
				ColumnList<ClientInfo> d = ExpressionHelper.GetTables(query.GetStatement());
				RowValueEnumerator<ClientInfo> aa = d.Iterate();
				try
				{
					while (aa.MoveNext())
					{
						ClientInfo e = aa.Current;
						string g = e.GetCatalog();
						string o = e.GetSchema();
						string p = e.GetName();
						if (g == null)
						{
							g = base.connection.GetCacheCatalog();
						}

						if (o == null)
						{
							o = base.connection.GetCacheSchema();
						}

						ColumnInfo[] t = this.GetContext().GetColumns(g, o, p);
						if (t != null && t.Length > 0)
						{
							a.Put(e.GetName().ToLower(), new ColumnSet(t));
						}
					}
				}
				finally
				{
					if (aa != null)
					{
						aa.Dispose();
					}
				}

				tableColumns = a;
			}

			ColumnMap<string, ColumnSet> v = tableColumns;
			return v;
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			if (allowOperation && !base.connection.HasPermission(Permissions.CacheQuery))
			{
				throw ErrorFactory.Create("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", "CACHE QUERY");
			}

			if (query == null)
			{
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", "<NULL>");
			}

			// A select without a parsed statement cannot be expanded, so it is rejected with its
			// source text.
			if (query.GetKind() == ParameterKind.Select && query.GetStatement() == null)
			{
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", query.GetSourceText());
			}
		}

		protected internal override void PrepareSchema()
		{
			this.cacheInfo = base.connection.GetCacheInfo();
			// cacheInfo is refreshed on every call, but an existing owned context or an external
			// one stops a new context from being created.
			if (externalContext != null || cacheContext != null)
			{
				return;
			}

			cacheContext = base.connection.CreateCache(true);
			cacheContext.Open();
		}

		protected internal override IRowSet BuildStatement()
		{
			if (query.AsSelectModel() is QueryCommand)
			{
				return ExecuteExpanded();
			}
			else
			{
				return this.ExecuteDirect();
			}
		}

		protected internal override IRowSet WrapResult(IRowSet a)
		{
			a = base.WrapResult(a);
			ResultMetadataCache d = base.connection.GetMetadataCache();
			d.Store(GetCatalogName(), query, a);
			IRowSet e = a;
			return e;
		}

		private IRowSet ExecuteDirect()
		{
			dataReader = this.GetContext().Prepare(new CommandRequest(query, base.parameterMode, null, null));
			IRowSet a = this.GetContext().Execute(dataReader, base.parameters, offset);
			return a;
		}

		private IRowSet ExecuteExpanded()
		{
			LoadColumnMetadata();
			if (tableColumns == null || tableColumns.Count() == 0)
			{
				throw ErrorFactory.Create("ExecutionException", "Unable to get schema.");
			}

			this.expandedQuery = QueryExpander.Expand(query, tableColumns, null);
			this.ApplyColumnList(this.expandedQuery);
			// a keeps the unwrapped select list for the projection; d is a separate clone that
			// gets the row limit and schema rewrites.
			ParsedStatement a = UnwrapFunctions(this.expandedQuery);
			ParsedStatement d = (ParsedStatement)a.Clone();
			d = ApplyRowLimit(d, this.cacheInfo.RowLimit, this.cacheInfo.AllowUnlimited);
			d = ApplySchema(d, base.connection.GetCacheSchema());
			dataReader = this.GetContext().Prepare(new CommandRequest(d, 1, null, null));
			IRowSet e = this.GetContext().Execute(dataReader, base.parameters, offset);
			ColumnInfo[] g = null;
			// Column info from the expanded statement is best-effort: on any failure g stays null
			// and the projection goes on without it.
			try
			{
				StatementScope o = new StatementScope((IDataSource)base.connection, this.expandedQuery.GetStatement());
				g = o.GetColumns().ToArray(typeof(ColumnInfo));
			}
			catch (Exception)
			{
			}

			RowTransformer t = new RowTransformer();
			// Pairs the expanded select columns with the executed, unwrapped ones, so each
			// original column can be read from the cache result.
			ColumnProjection v = new ColumnProjection(this.expandedQuery.GetStatement().GetSelectColumns(), a.GetStatement().GetSelectColumns(), g, e.GetColumns());
			IRowSet w = new ResultBuilder(base.connection, e).Transform(t, v, this.expandedQuery.GetStatement(), true).ToRowSet();
			return w;
		}

		private ProviderContext GetContext()
		{
			ProviderContext a = externalContext == null ? cacheContext : externalContext;
			return a;
		}

		private static ParsedStatement UnwrapFunctions(ParsedStatement a)
		{
			ColumnList<CommandNode> d = new ColumnList<CommandNode>();
			RowValueEnumerator<CommandNode> ab = a.GetStatement().GetSelectColumns().Iterate();
			try
			{
				while (ab.MoveNext())
				{
					CommandNode e = ab.Current;
					// Names are matched case-insensitively; for example JSON_EXTRACT(col, path)
					// becomes col, while other functions and plain columns are kept as they are.
					if (e is FunctionCall)
					{
						FunctionCall g = (FunctionCall)e;
						string o = g.GetName();
						ColumnList<EntityLink> p = g.GetArguments();
						bool t = true;
						for (int v = 0; v < JsonFunctionNames.Length; v++)
						{
							if (KeywordHelper.EqualsIgnoreCase(JsonFunctionNames[v], o))
							{
								d.Add((CommandNode)p.Get(0));
								t = false;
								break;
							}
						}

						if (t)
						{
							d.Add(e);
						}
					}
					else
					{
						d.Add(e);
					}
				}
			}
			finally
			{
				if (ab != null)
				{
					ab.Dispose();
				}
			}

			ParsedStatement w = (ParsedStatement)a.Clone();
			w.GetStatement().SetSelectColumns(d);
			ParsedStatement aa = w;
			return aa;
		}

		private static ParsedStatement ApplyRowLimit(ParsedStatement a, int d, bool e)
		{
			// A non-positive limit with unlimited allowed leaves the statement untouched;
			// otherwise a clone is rewritten, and the limit is enforced only when unlimited rows
			// are not allowed.
			if (d <= 0 && e)
			{
				return a;
			}

			a = (ParsedStatement)a.Clone();
			RowLimitRewriter g = new RowLimitRewriter();
			g.SetMaxRows(d);
			g.SetEnforceLimit(!e);
			g.Apply(a);
			ParsedStatement o = a;
			return o;
		}

		private static ParsedStatement ApplySchema(ParsedStatement a, string d)
		{
			// An empty schema means no rewrite; otherwise a clone is rewritten with mode 7, no
			// catalog and the given schema.
			if (KeywordHelper.IsNullOrEmpty(d))
			{
				return a;
			}

			a = (ParsedStatement)a.Clone();
			SchemaRewriter e = new SchemaRewriter();
			e.SetMode(7);
			e.SetCatalog(null);
			e.SetSchema(d);
			e.Apply(a);
			ParsedStatement g = a;
			return g;
		}

		internal static readonly ITypeResolver Formatter = new FunctionTypeResolver();
		public static readonly string[] JsonFunctionNames = new string[]{"JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT"};
	}
}
