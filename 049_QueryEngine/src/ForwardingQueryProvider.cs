/*
 * Wraps an inner BaseProvider and forwards most calls to it. When no inner provider is set, it
 * returns neutral values instead: true, 0, empty arrays or null. BuildSelect does the real work.
 * Depending on the session block id, the enableTableAlias setting and the shape of the statement,
 * it delegates outright, builds a wrapped select, builds an empty result from the table list, or
 * rewrites the statement through RewriteStatement. In that last case the rewritten statement is
 * stored in the session before the inner provider runs, and the inner result is then
 * post-processed with ResultSetBuilder.
 */
using System;

namespace QueryEngine
{
	internal class ForwardingQueryProvider : BaseProvider
	{
		protected internal BaseProvider Inner;
		protected internal IConnectionSettings Context;
		private bool enableTableAlias;

		public ForwardingQueryProvider(AdapterOptions iAppCallback, BaseProvider upstreamOptimizer)
		{
			// The callback is cast to IConnectionSettings, so construction throws
			// InvalidCastException for an AdapterOptions that does not implement it.
			// enableTableAlias is read only here, so later setting changes do not reach this
			// instance.
			Context = (IConnectionSettings)iAppCallback;
                        Inner = upstreamOptimizer;
                        enableTableAlias = Context.Vz("enableTableAlias", false);
		}

		public bool IsOpen()
		{
			// With no inner provider the provider reports itself as open.
			return ((Inner == null) ? true : Inner.IsOpen());
		}

		public void SetAutoCommit(bool iSupported)
		{
			if (Inner != null)
			{
				Inner.SetAutoCommit(iSupported);
			}
		}

		public void BeginScope()
		{
			if (Inner != null)
			{
				Inner.BeginScope();
			}
		}

		public void EndScope()
		{
			if (Inner != null)
			{
				Inner.EndScope();
			}
		}

		public void Flush()
		{
			if (Inner != null)
			{
				Inner.Flush();
			}
		}

		public int GetTransactionLevel()
		{
			return ((Inner == null) ? 0 : Inner.GetTransactionLevel());
		}

		public void SetTimeout(int value)
		{
			if (Inner != null)
			{
				Inner.SetTimeout(value);
			}
		}

		public void Initialize()
		{
		}

		public TypeNameKey[] GetTables()
		{
			return ((Inner == null) ? new TypeNameKey[0] : Inner.GetTables());
		}

		public NamedDescriptor[] GetColumns(string iTable)
		{
			return ((Inner == null) ? new NamedDescriptor[0] : Inner.GetColumns(iTable));
		}

		public CacheKey[] GetIndexes(string iCatalog, string iSchema, string iTable, string[] iFunctions)
		{
			return ((Inner == null) ? new CacheKey[0] : Inner.GetIndexes(iCatalog, iSchema, iTable, iFunctions));
		}

		public ColumnMetadata[] GetForeignKeys(string iQualifier, string iOwner, string iName)
		{
			return ((Inner == null) ? new ColumnMetadata[0] : Inner.GetForeignKeys(iQualifier, iOwner, iName));
		}

		public IndexDefinition[] GetProcedures(string iCatalog, string iSchema, string iTable)
		{
			// Unlike the other catalog getters, this and GetParameters return null rather than an
			// empty array when no inner provider exists.
			return ((Inner == null) ? null : Inner.GetProcedures(iCatalog, iSchema, iTable));
		}

		public FieldDefinition[] GetParameters(string iCatalog, string iSchema, string iTable, int iReserved)
		{
			return ((Inner == null) ? null : Inner.GetParameters(iCatalog, iSchema, iTable, iReserved));
		}

		public ColumnSpec[] GetViews(string iCatalog, string iSchema, string iPrefix)
		{
			return ((Inner == null) ? new ColumnSpec[0] : Inner.GetViews(iCatalog, iSchema, iPrefix));
		}

		public ModuleDescriptor[] GetSequences(string iCatalog, string iSchema, string iPrefix)
		{
			return ((Inner == null) ? new ModuleDescriptor[0] : Inner.GetSequences(iCatalog, iSchema, iPrefix));
		}

		public ScanSettings[] GetTriggers(string iCatalog, string iSchema, string iPrefix)
		{
			return ((Inner == null) ? new ScanSettings[0] : Inner.GetTriggers(iCatalog, iSchema, iPrefix));
		}

		public ConnectionHandle PrepareQuery(SessionContext iSqlBlock)
		{
			return ((Inner == null) ? null : Inner.PrepareQuery(iSqlBlock));
		}

		public FunctionSignature ExecuteQuery(ConnectionHandle iScopeInfo)
		{
			return ((Inner == null) ? null : Inner.ExecuteQuery(iScopeInfo));
		}

		public DbConnection2 BuildSelect(ConnectionHandle iScopeInfo, DataValueCollection iClause, int iFlags)
		{
			SessionContext sqlBlock = iScopeInfo.Ke();
			SqlText subq = sqlBlock.GetSession();

			// Delegates straight to Inner only when Inner exists, GetId() is 1, and at least one
			// of enableTableAlias, iScopeInfo.KQ(), or subq.B() being a LiteralNode holds.
			if (!(sqlBlock.GetId() != 1 || (!this.enableTableAlias && !iScopeInfo.KQ() && !(subq.B() is LiteralNode))) 
				&& Inner != null)
			{
                return Inner.BuildSelect(iScopeInfo, iClause, iFlags);
			}

			if (subq.Z() is WrappedQuery)
			{
				return this.BuildWrappedSelect(iScopeInfo, iClause, iFlags);
			}

			// BuildFromTable is taken only when enableTableAlias and DisableTableRewrite are both
			// off, subq.Z() is non-null, and Z().M() equals "".
			if (!(this.enableTableAlias || Context.Gy(SettingKey.DisableTableRewrite, false) || subq.Z() == null || !subq.Z().M().Equals("")))
			{
				return BuildFromTable(subq);
			}

			SqlText subqAlias = subq;
			// The rewritten statement is stored in the session before Inner.BuildSelect is called,
			// so the inner provider builds from the rewritten form. ColumnBinder.E runs first
			// unless TestFlagTwo is true for iFlags.
			if (subq.Z() != null)
			{
				subqAlias = this.RewriteStatement(subq);
				if (!ColumnFlagHelper.TestFlagTwo(iFlags))
				{
					ColumnBinder.E(subqAlias, iClause, Context.KA());
				}
				iScopeInfo.Ke().SetSession(subqAlias);
			}

			DbConnection2 stmt = null;
			if (Inner != null)
			{
				stmt = Inner.BuildSelect(iScopeInfo, iClause, iFlags);
			}

			try
			{
				// subq still holds the statement as it was before rewriting, so the
				// post-processing below works on that form and not on subqAlias.
				IQueryNode selector = subq.B();
				QueryField selectionList = null;
				if (selector != null)
				{
					selectionList = selector.GetPrimaryField();
				}
				if (selectionList == null)
				{
					selectionList = new QueryField("");
				}

				if (subq.Z() != null)
				{
					// ExpressionResolver.S is applied when Z().t() is true on either the rewritten
					// or the original statement. Its result replaces subq only when it compares
					// unequal.
					if(subqAlias.Z() != null && subqAlias.Z().t() || subq.Z() != null && subq.Z().t())
					{
						SqlText dsq = ExpressionResolver.S(subq, stmt);
						if (!dsq.Equals(subq))
						{
							subq = dsq;
						}
					} 

					if (subq.B() is ColumnSource)
					{
						ColumnList<ColumnBase> sources = subq.B().GetTableSources();
						// FromItem entries in the list returned by GetTableSources are replaced in
						// place by a ResultColumn built from their n() value.
						for (int j = 0; j < sources.C(); j++)
						{
							ColumnBase source = sources.t(j);
							if (source is FromItem)
							{
								sources.J(j, new ResultColumn(source.n()));
							}
						}
					}

					return new ResultSetBuilder(Context, stmt).ApplySorting(new BindingCache(), subq.B(), Context.Gy(SettingKey.EnableStarColumns, false)).GetResultSet();
				}

	            // When subq.Z() is null, the inner statement is returned as is, which is null if
	            // there is no inner provider.
	            return stmt;

			}
			catch (System.Exception)
			{
				// On any failure the inner statement is disposed, errors from Dispose are ignored,
				// and the original exception is rethrown with throw; so its stack trace is kept.
				if (stmt != null)
				{
					try
					{
						stmt.Dispose();
					}
					catch (System.Exception)
					{
					}
				}
				throw;
			}
		}

		public void Reset()
		{
			if (Inner != null)
			{
				Inner.Reset();
			}
		}

		public void Open()
		{
			if (Inner != null)
			{
				Inner.Open();
			}
		}

		public void Release()
		{
			if (Inner != null)
			{
				Inner.Release();
			}
		}

		public BaseProvider GetInner()
		{
			BaseProvider result = Inner;
			return result;
		}

		public void Attach(ConnectionHandle iScopeInfo)
		{
			if (Inner != null)
			{
				Inner.Attach(iScopeInfo);
			}
		}

        public SqlText RewriteStatement(SqlText subqAlias)
        {
            // All four rewriters are constructed before any ProcessQuery call. ProjectionRewriter
            // and SubqueryFlattener gather their table-source lists in their constructors, so they
            // see the statement as it stood before EntityFilter ran. The order of the four calls
            // is fixed.
            SqlText subqCopy = (SqlText)subqAlias.bm();

            Lookup subqFuncFilter = Context.HQ(subqCopy.B());

            EntityFilter surrealSelector = new EntityFilter(subqCopy.Z().bF());

            ProjectionRewriter simpleSelector = new ProjectionRewriter(subqCopy, Context.Gy(SettingKey.EnableStarColumns, false));

            SubqueryFlattener subqDistinctFilter = new SubqueryFlattener(subqFuncFilter, subqCopy);

            ColumnZeroInjector subqEmptyColumnsFilter = new ColumnZeroInjector(subqCopy, Context.Gy(SettingKey.PreserveColumnNames, false),
                Context);
            try
            {

	            bool b1 = surrealSelector.ProcessQuery(subqCopy);
	            bool b2 = simpleSelector.ProcessQuery(subqCopy);
	            bool b3 = subqDistinctFilter.ProcessQuery(subqCopy);
	            bool b4 = subqEmptyColumnsFilter.ProcessQuery(subqCopy);

	            // If any rewriter reports a change, the statement returned by bm() is tagged with
	            // VisitKind.Modified through W and returned. Otherwise the argument itself is
	            // returned.
	            if (b1 || b2 || b3 || b4)
	            {
	                QueryOptionsBuilder hints = new QueryOptionsBuilder();
	                hints.J(VisitKind.Modified, true);
	                subqCopy.W(hints.q(), null);
	                return subqCopy;
	            }
            }
	        catch (Exception e)
	        {
		        // Any exception from the rewriters is wrapped in a SinkException under the
		        // FuncAliasContext key, with the original as its inner exception.
		        throw new SinkException("FuncAliasContext", StringUtil.vb(e), e);
	        }
            return subqAlias;
        }

        public DbConnection2 BuildFromTable(SqlText subq)
        {
           // Every table source must pass DataTypeMapper.J or the unspecified-table error is
           // thrown. Then an empty, column-less result set is wrapped in a ResultSetWrapper2 with
           // table validation disabled and name qualification off. Returns null when subq, its B()
           // or its table sources are null.
           if (subq != null && subq.B() != null && subq.B().GetTableSources() != null)
            {
                ColumnList<ColumnBase> s = subq.B().GetTableSources();
                using (ItemSequence<ColumnBase> it = s.n())
                {
                    while (it.MoveNext())
                    {
                        ColumnBase t = it.Current;
                        if (!DataTypeMapper.J(t))
                        {
                            throw ErrorFactory.q("Core", ErrorFactory.R("The table name is not specified.", new object[0]), new object[0]);
                        }
                    }
                }

                DbConnection2 ret = new ResultSetBuilder(Context, (DbConnection2)null).ApplySingleFilter(new ColumnMetadata[0], new CellBatch()).GetResultSet();

                DefaultEvaluationContext optionLink = new DefaultEvaluationContext(Context, (DbConnection2)null, new ColumnMetadata[0]);

                optionLink.ApplySetting(SettingKey.TableValidation, "Disable");
                ResultSetWrapper2 vInsert = new ResultSetWrapper2(Context, subq.B(), ret);
                vInsert.SetNameResolver(new TableRefResolver(ret.GetColumns()));
                vInsert.SetCursor(optionLink);
                vInsert.SetQualifyNames(false);

                vInsert.Initialize();
                return vInsert;


            }
            return null;
        }

		private DbConnection2 BuildWrappedSelect(ConnectionHandle iScopeInfo, DataValueCollection iClause, int iFlags)
		{
			DbConnection2 ret = null;

			SessionContext sqlBlock = iScopeInfo.Ke();
			SqlText subq = sqlBlock.GetSession();
			if (Inner != null)
			{
				ret = Inner.BuildSelect(iScopeInfo, iClause, iFlags);
			}

			// Each column of the inner result becomes a ResultColumn built from the column's name,
			// qualifier, catalog, display name and table name, and bound to that metadata through
			// a ColumnBinding.
			ColumnList<ColumnBase> outputNames = new ColumnList<ColumnBase>();
			ColumnMetadata[] outputs = ret.GetColumns();

			for (int j = 0; j < outputs.Length; j++)
			{
				ColumnMetadata output = outputs[j];
				ColumnBase outputName = new ResultColumn(
					new QueryField(
						output.GetName(),
						output.GetQualifier(),
						output.GetCatalogName()
						),
					output.GetDisplayName(),
					output.GetTableName()
					);
				outputName.O(new ColumnBinding(output));
				outputNames.Add(outputName);
			}

			QueryBlock newSelector = new QueryBlock((SqlDialect2)null);
			newSelector.SetTableSources(outputNames);

			QueryField selectionList = subq.B().GetPrimaryField();
			QueryField selectionList2 = null;
			// The new primary field copies the statement's column name and alias, or is DUMMY when
			// the statement has none. ResultSetBuilder then applies the block over the inner
			// result with star columns enabled.
			if (selectionList == null) {
				selectionList2 = new QueryField("DUMMY");
			} else {
				selectionList2 = new QueryField(
					selectionList.GetColumnName(),
					selectionList.GetAlias()
				);
			}
			newSelector.SetPrimaryField(selectionList2);
			DbConnection2 stmt = new ResultSetBuilder(Context, ret).ApplySorting(new BindingCache(), newSelector, true).GetResultSet();

			return stmt;
		}
	}
}
