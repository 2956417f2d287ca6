/*
 * Serves select statements through several execution paths, including an automatic cache.
 * PrepareSelect settles CacheMode and applies row filtering. ExecuteQuery then takes the first
 * matching path: metadata-only answers, FallbackExecutor for table functions, objects bound from
 * epu when eps is set, ForwardingQueryProvider, an autocache path that replicates every table and
 * runs a rewritten CacheQuery, and finally the subclass's BuildResultSet. mr and mP run
 * pre-execution checks against j.
 */
using System;

namespace QueryEngine
{
	internal abstract class CacheableQueryBase : StatementBase
	{
		
		/// <summary>
		/// 0 means not chosen yet. PrepareSelect then picks 2 (when V.Vz("autocache") is true and
		/// F.cN() is null) or 1. A non-zero value from SetCacheMode is kept.
		/// </summary>
		protected internal int CacheMode = 0;
		protected internal abstract DbConnection2 BuildResultSet();
		public void SetCacheMode(int mode)
		{
			CacheMode = mode;
		}
		
		protected internal override void mr()
		{
			// The checks apply only when mV() has the bit for 2 set. A null j raises error 240,
			// and j.a() being false raises error 201.
			if ((mV() & 2) > 0)
			{
				if (j == null)
				{
					throw ErrorFactory3.q(240);
				}
				if (!j.a())
				{
					throw ErrorFactory3.q(201);
				}
			}
		}
		
		protected internal override void mP()
		{
			// CH runs only when j.sO() is false.
			if (!j.sO())
			{
				CH();
			}
		}
		
		protected internal override void PrepareSelect()
		{
			if (CacheMode == 0)
			{
				if (F.cN() == null && V.Vz("autocache", false))
				{
					CacheMode = 2;
				}
				else
				{
					CacheMode = 1;
				}
			}
			
			// FilteredRowSet runs whenever F.Z() has a non-null bF(), even if epx.S() is true.
			// Only base.PrepareSelect is skipped in that case.
			if (F.Z() != null && F.Z().bF() != null)
			{
				new FilteredRowSet().ProcessQuery(F);
			}
			if (!epx.S())
			{
				base.PrepareSelect();
			}
		}
		
		protected internal override DbConnection2 ExecuteQuery()
		{
			// G is set to 2 by AutoCacheQuery.mH for pushdown and empty-source cases.
			bool metadataOnly = ColumnFlagHelper.TestFlagTwo(G);
			if (metadataOnly)
			{
				// In metadata-only mode, only the ExecSp table function is answered here. Other
				// table functions fall through to the paths below.
				if (IsTableFunction(F.Z()))
				{
					if (F.Z() != null && F.Z().bs() != null && StringUtil.Qn("ExecSp", F.Z().bs().GetColumnName()))
					{
						return ExecuteExecSp();
					}
				}
				else if (!V.Gy(SettingKey.SchemaOnlyExecution, false))
				{
					// An empty M() means the statement names no table. Every selected column must
					// then pass DataTypeMapper.J, or an error is thrown. An empty columnless
					// result is then wrapped with F.B() and a context whose ScanMode is "Disable".
					if (F.Z() != null && F.Z().M().Equals(""))
					{
						ColumnList<ColumnBase> selectedColumns = F.Z().bF();
						using (ItemSequence<ColumnBase> items = selectedColumns.n())
						{
							while (items.MoveNext())
							{
								ColumnBase column = items.Current;
								if (!DataTypeMapper.J(column))
								{
									throw ErrorFactory.q("Core", ErrorFactory.R("The table name is not specified.", new object[0]), new object[0]);
								}
							}
						}
						DbConnection2 empty = new ResultSetBuilder(V, null).ApplyFilter(new ColumnMetadata[0], new ValueList<CellBatch>()).GetResultSet();
						DefaultEvaluationContext context = new DefaultEvaluationContext(V, null, new ColumnMetadata[0]);
						context.ApplySetting(SettingKey.ScanMode, "Disable");
						ResultSetWrapper2 wrapper = new ResultSetWrapper2(V, F.B(), empty);
						wrapper.SetNameResolver(new TableRefResolver(empty.GetColumns()));
						wrapper.SetCursor(context);
						wrapper.SetQualifyNames(false);
						wrapper.Initialize();
						return wrapper;
					}
					SqlText statement = F;
					// Each select item is analysed against the resolver. The first error it
					// records is thrown at once.
					ColumnResolver3 resolver = new ColumnResolver3(V.Gy(SettingKey.CaseSensitive, false));
					resolver.SetExtended(statement.B().bb());
					resolver.SetDefaultSchema(V.Hb("PseudoColumns"));
					ColumnList<ColumnBase> columns = statement.B().bF();
					ColumnAnalyzer analyzer = new ColumnAnalyzer(V, statement.B());
					for (int index = 0; index < columns.C(); index++)
					{
						analyzer.Visit(columns.t(index), resolver);
						if (resolver.GetLastError() != null)
						{
							throw resolver.GetLastError();
						}
					}
					// Without ept, the resolved columns give an empty result built over j. With
					// ept, BuildTableResult over V is used.
					if (ept == null)
					{
						return new ResultSetBuilder(j, null).ApplyFilter(resolver.GetResults().GetAllColumns(), new ValueList<CellBatch>()).GetResultSet();
					}
					return new ResultSetBuilder(V, null).BuildTableResult(F, resolver.GetResults(), null, ept);
				}
			}
			
			if (!epx.S() && HasTableFunction(F))
			{
				// A table function outside metadata-only mode runs through FallbackExecutor, and Q
				// holds its prepared handle.
				BaseProvider provider = new FallbackExecutor(j, V.HN());
				this.Q = provider.Pj(new SessionContext(F, E(), (string)null, null));
				return provider.yj(this.Q, epo, R());
			}
			
			if (eps)
			{
				SqlText source = GetCurrentSource();
				ObjectResultSet objects = new ObjectResultSet(V, source.B(), new TypedList<ColumnSpec2>());
				objects.Bind(epu);
				return new ResultSetBuilder(V, objects).ApplySorting(new BindingCache(), source.B(), true).GetResultSet();
			}
			
			string userViewsSchema = j.Hb("UserViewsSchemaName");
			if (StringUtil.yv(userViewsSchema))
			{
				// "UserViews" is the default when j gives no UserViewsSchemaName.
				userViewsSchema = "UserViews";
			}
			UserViewSchemaFilter filter = new UserViewSchemaFilter(userViewsSchema);
			// The filter records whether any field's table name matches the schema. A match keeps
			// the statement out of the autocache path.
			filter.ProcessQuery(F);
			
			// This is the same condition under which mG returns false. A WrappedQuery that meets
			// it skips both forwarding and autocache and goes to BuildResultSet.
			if (!(epx.S() || V.Gy(SettingKey.SortPushDown, false) || F.Z() == null || F.Z().bs() != null && !DataTypeMapper.Y(F.Z().bs().GetColumnName())))
			{
				if (!(F.B() is WrappedQuery))
				{
					return new ForwardingQueryProvider(V, null).BuildFromTable(F);
				}
			}
			else if (!metadataOnly && !filter.IsMatched() && CacheMode == 2)
			{
				// Autocache needs metadata-only mode off, no user-view match and CacheMode 2.
				// Every table is replicated first, and any failure is rethrown as a single
				// AutoCache error that carries the original exception.
				ColumnList<QueryField> tables = DataTypeMapper.X(F.B());
				try
				{
					for (int index = 0; index < tables.C(); index++)
					{
						this.ReplicateTable(tables.t(index));
					}
				}
				catch (System.Exception ex)
				{
					throw ErrorFactory.u("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", ex, new object[]{StringUtil.vb(ex)});
				}
				
				CacheQuery cacheQuery = new CacheQuery();
				SqlText cachedStatement = (SqlText)F.bm();
				ConnectionOptions options = ConnectionOptions.L(V.Kj(), null, null);
				int tableCount = tables.C();
				// aliases maps each StringUtil.cH key, built as qualified name plus "[" display
				// name "]", to a unique alias. aliasColumns maps the alias back to the source
				// column. rules gains one target rule and one projection rule per column.
				SynchronizedTable<string, string> aliases = new SynchronizedTable<string, string>();
				SynchronizedTable<string, ColumnMetadata> aliasColumns = new SynchronizedTable<string, ColumnMetadata>();
				RuleRewriter rules = new RuleRewriter();
				for (int index = 0; index < tableCount; index++)
				{
					QueryField table = tables.t(index);
					ColumnCollection2 tableColumns = ColumnBinder.t(V, table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
					int columnCount = tableColumns.Count();
					for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
					{
						ColumnMetadata column = tableColumns.GetItem(columnIndex);
						string alias = ColumnNameDeduplicator.ResolveUniqueName(aliases, table, column.GetDisplayName(), options.V, !options.j);
						string key = StringUtil.cH(string.Concat(table.GetQualifiedName(), "[", column.GetDisplayName(), "]"));
						aliases.Swap(key, alias);
						aliasColumns.Swap(alias, column);
						rules.AddSingleTargetRule(table.GetSchemaName(), table.GetTableName(), table.GetColumnName(), column.GetDisplayName());
						rules.AddProjectionRule(table.GetSchemaName(), table.GetTableName(), table.GetColumnName(), column.GetDisplayName(), alias);
					}
				}
				// The rules and the alias overrides are applied to cachedStatement, the value
				// taken from F.bm(). resolved, below, is built from F.
				rules.ProcessQuery(cachedStatement);
				AliasOverrideRewriter overrides = new AliasOverrideRewriter();
				overrides.SetReplaceFlags(1);
				overrides.ProcessQuery(cachedStatement);
				
				cacheQuery.O(j);
				cacheQuery.ox(cachedStatement);
				cacheQuery.q(1);
				cacheQuery.my();
				cacheQuery.SetExternalSource(V.He(false));
				DbConnection2 cached = cacheQuery.oF(epo);
				ColumnMetadata[] cachedColumns = cached.GetColumns();
				ColumnMetadata[] resultColumns = new ColumnMetadata[cachedColumns.Length];
				
				SqlText resolved = F;
				if (F.Z() != null && F.Z().t())
				{
					resolved = ExpressionResolver.i(F, this);
				}
				ColumnList<ColumnBase> selected = resolved.B().bF();
				// Columns are matched by position: cached column i takes the label and name of
				// select item i. The label is the item's n() when wT() holds, and h() otherwise.
				// An alias found in aliasColumns restores the original metadata, and the original
				// schema doubles as the table name unless the item has bN().
				for (int index = 0; index < cachedColumns.Length; index++)
				{
					ColumnBase selectedColumn = selected.t(index);
					ColumnMetadata cachedColumn = cachedColumns[index];
					ColumnMetadata original = aliasColumns.GetItem(cachedColumn.GetDisplayName());
					string label = selectedColumn.wT() ? selectedColumn.n() : selectedColumn.h();
					if (original == null)
					{
						resultColumns[index] = ExtendedDescriptor.FromDescriptor(index, null, null, selectedColumn.h(), label, cachedColumn);
					}
					else
					{
						string tableName = selectedColumn.bN() == null ? original.GetSchemaName() : selectedColumn.bN().R();
						resultColumns[index] = ExtendedDescriptor.FromDescriptor(index, original.GetSchemaName(), tableName, selectedColumn.h(), label, original);
					}
				}
				return new StaticMetadataResultSet(V, cached, resultColumns);
			}
			// BuildResultSet is reached when no earlier path returned.
			return this.BuildResultSet();
		}
		
		private DbConnection2 ExecuteExecSp()
		{
			if (F.Z() != null)
			{
				ColumnSource source = F.Z();
				QueryField primary = source.bs();
				if (primary != null && primary.HasGroupSpec())
				{
					if (StringUtil.Qn("ExecSp", primary.GetColumnName()))
					{
						// ept comes from the first argument of the ExecSp group spec. With no
						// arguments, the ExecSP error is thrown.
						ColumnList<ExpressionBase> bm = primary.GetGroupSpec().E();
						if (bm != null && bm.C() > 0)
						{
							ept = ExecSpCommandBuilder.ParseFunctionInfo(bm.t(0));
						}
						else
						{
							throw ErrorFactory.q("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
						}
					}
				}
			}
			
			// F.Z() is read without a null check. The ExecSp check in ExecuteQuery has already
			// required it.
			ColumnList<ColumnBase> columns = F.Z().bF();
			ColumnCollection2 metaFields = BuildParameterColumns(columns);
			return new ResultSetBuilder(j, null).BuildKeyedResult(metaFields, null, ept);
		}
		
		private ColumnCollection2 BuildParameterColumns(ColumnList<ColumnBase> columns)
		{
			// Only parameters from j.X whose GetWidth() is 6 are used. A ColumnProjection adds
			// every such parameter, numbered from 0 by k. A named item adds the first such
			// parameter whose unit matches it, using its index in the full list, and throws when
			// none matches.
			ParameterCollection mutableParameters = j.X(ept.GetSchemaName(), ept.GetTableName(), ept.GetColumnName());
			ColumnCollection2 mf = new ColumnCollection2();
			using (ItemSequence<ColumnBase> items = columns.n())
			{
				while (items.MoveNext())
				{
					ColumnBase strcol = items.Current;
					if (strcol is ColumnProjection)
					{
						int k = 0;
						ScanSettings[] tempParams2 = mutableParameters.ToArray();
						for (int tempInt1 = 0, arLen1 = tempParams2.Length; tempInt1 < arLen1; tempInt1++)
						{
							ScanSettings pm = tempParams2[tempInt1];
							if (pm.GetWidth() == 6)
							{
								mf.Append(new ExtendedDescriptor(k++, pm.GetText(), pm.GetTitle(), pm.GetKind(), pm.GetKind(), pm.GetUnit(), pm.GetUnit(), pm.GetHeight(), 0, pm.GetDepth(), pm.GetLimit(), pm.GetOffset(), false, false, false, true, true, false, false, null, null, null));
							}
						}
					}
					else
					{
						string gc = strcol.n();
						string t = strcol.n();
						bool exist = false;
						ScanSettings pm;
						int tempInt3;
						for (tempInt3 = 0; tempInt3 < mutableParameters.Count(); tempInt3++)
						{
							pm = ((ColumnCollection<ScanSettings>) mutableParameters).GetItem(tempInt3);
							if (pm.GetWidth() == 6 && StringUtil.Qn(pm.GetUnit(), gc))
							{
								mf.Append(new ExtendedDescriptor(tempInt3, pm.GetText(), pm.GetTitle(), pm.GetKind(), pm.GetKind(), gc, t, pm.GetHeight(), 0, pm.GetDepth(), pm.GetLimit(), pm.GetOffset(), false, false, false, true, true, false, false, null, null, null));
								exist = true;
								break;
							}
						}
						if (!exist)
						{
							string ce = "";
							string co = "The column [{0}] does not exist.";
							object[] cn = new object[]{gc};
							throw ErrorFactory.q(ce, co, cn);
						}
					}
				}
			}
			return mf;
		}
		
		private static bool IsTableFunction(ColumnSource source)
		{
			// Recurses into a nested query, so a table function wrapped in a subquery still
			// counts. Any other primary field with a group spec returns true.
			if (source != null)
			{
				QueryField primary = source.bs();
				if (primary != null)
				{
					if (primary.HasNestedQuery())
					{
						return IsTableFunction(primary.GetNestedQuery());
					}
					else if (primary.HasGroupSpec())
					{
						return true;
					}
				}
			}
			return false;
		}
		
		private static bool HasTableFunction(SqlText statement)
		{
			// Checks only the top-level primary field, unlike IsTableFunction, which also looks
			// into nested queries.
			if (statement.Z() != null)
			{
				ColumnSource source = statement.Z();
				QueryField primary = source.bs();
				if (primary != null && primary.HasGroupSpec())
				{
					return true;
				}
			}
			return false;
		}
		
		public override void OnCommandBound(SqlText statement)
		{
			base.OnCommandBound(statement);
		}

		private void ReplicateTable(QueryField mTable)
		{
			// Prints a statement for the table and runs a ReplicationJob over it. Options.C is set
			// when j.f returns no index definitions. CacheTolerance comes from V (default 600).
			// Options.u and Options.r are filled from V.HU() when StringUtil.yv rejects them.
			FormulaPrinter mb = FormulaPrinter.C();
			SqlCommand SourceBuilder = new SqlCommand(null);
			SourceBuilder.xr(mTable);
			mb.g(SourceBuilder);
			
			ReplicationJob scan = new ReplicationJob(false);
			scan.O(j);
			scan.ox(SqlText.g(mb.p()));
			scan.q(1);
			scan.Initialize();
			
			IndexDefinition[] files = j.f(mTable.GetSchemaName(), mTable.GetTableName(), mTable.GetColumnName());
			if (files.Length == 0 && scan.Options != null)
			{
				scan.Options.C = true;
			}
			scan.CacheTolerance = V.Gj("CacheTolerance", 600);
			if (scan.Options != null && StringUtil.yv(scan.Options.u))
			{
				scan.Options.u = V.HU().t();
			}
			if (scan.Options != null && StringUtil.yv(scan.Options.r))
			{
				scan.Options.r = V.HU().d();
			}
			scan.oF(new DataValueCollection());
		}
		
		protected internal SqlText GetCurrentSource()
		{
			SqlText fsh = ResolveSource(null);
			return fsh;
		}
		
		protected internal SqlText ResolveSource(string name)
		{
			// mo() runs before F is read. Expression resolution applies only when F.Z().t() holds,
			// the same test the autocache path uses.
			mo();
			SqlText rs = F;
			if (F.Z() != null && F.Z().t())
			{
				rs = ExpressionResolver.i(F, this);
			}
			return rs;
		}
		
		internal sealed class UserViewSchemaFilter : SqlTreeRewriter
		{
			
			private bool matched;
			
			private string schemaName;
			
			public UserViewSchemaFilter(string schemaName)
			{
				this.schemaName = schemaName;
				matched = false;
			}
			public bool IsMatched()
			{
				return matched;
			}
			
			/// <summary>
			/// matched stays true once set, and every field is still passed on to base.Rewrite.
			/// </summary>
			protected override QueryField Rewrite(QueryField field)
			{
				if (StringUtil.Qn(field.GetTableName(), schemaName))
				{
					matched = true;
				}
				return base.Rewrite(field);
			}
		}
	}
}
