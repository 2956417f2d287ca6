/*
 * Drives a SELECT through validation, parameter binding, name normalisation, rewriting, plan
 * building and view cache registration. TryRewriteQuery applies several rewrites in order and
 * reports whether the query changed. PrepareExecution normalises the statement and, when it finds
 * a ScriptMetadataProvider in the statement factory chain, gathers table columns for ResultWriter.
 * BuildQuery reuses or creates the prepared statement, and WrapPlan registers each plan with the
 * session's view cache.
 */
namespace QueryRewriting
{
    using System;
    using System.Runtime.CompilerServices;
    
    internal class SelectCommand : CacheQueryBase
    {
        public override void ValidateQuery()
        {
            // Queries with an l() part and no H() part skip the base validation and get the
            // catalog filter plus a syntax check instead. The filter is skipped when
            // ReadLeadingFlag is set.
            if (query.l() != null && query.H() == null)
            {
                if (dataSource.ReadLeadingFlag() == false)
                {
                    ApplyCatalogFilter();
                }
                this.ValidateSyntax();
            }
            else
            {
                base.ValidateQuery();
            }
        }

        protected internal override void OnInitialize()
        {
            if (!dataSource.ReadLeadingFlag())
            {
                // Binding is skipped when ReadLeadingFlag is set, matching the catalog filter skip
                // in ValidateQuery.
                BindParameters();
            }
        }

        public override void PrepareExecution()
        {
            base.PrepareExecution();

            // Normalisation runs only when capabilities.p() is false and at least one of the six
            // statement parts is present.
            if (false == this.capabilities.p())
            {
                if (false == (query.l() == null && query.Sc() == null && query.SY() == null &&
                    query.SS() == null && query.Sk() == null && query.Sn() == null))
                {
                    new NormalizeRewriter(session).VisitStatement(query);
                    IQuerySource iterator1 = this.GetStatementFactory();

                    PropertyDictionary<string, ColumnList2> hashtable = new PropertyDictionary<string, ColumnList2>();

                    // Walks the chain through Clone until it reaches null or a
                    // ScriptMetadataProvider. Only the first provider found is used, and an error
                    // while reading columns leaves the map partly filled.
                    while (iterator1 != null)
                    {
                        if (iterator1 is ScriptMetadataProvider)
                        {
                            try
                            {
                                ScriptMetadataProvider dataMetadataReader = new ScriptMetadataProvider(session, null);
                                ExpressionList<SelectQuery> tableList = NameNormalizer.A(query.c());

                                if (tableList != null)
                                {
                                    using (ListEnumerator<SelectQuery> tableListEnum = tableList.c())
                                    {
                                        while (tableListEnum.MoveNext())
                                        {
                                            SelectQuery table = tableListEnum.Current;
                                            ColumnInfo2[] columns =
                                                dataMetadataReader.GetProcedures(table.GetCatalog(), table.GetSchema(), table.GetName(), null);

                                            // Tables whose column lookup returns null are left out
                                            // of the map.
                                            if (null != columns)
                                            {
                                                hashtable.W(table.GetName(), new ColumnList2(columns));
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                            break;
                        }

                        iterator1 = iterator1.Clone();
                    }

                    new ResultWriter(session, hashtable).VisitStatement(query);
                }
            }
        }

        protected internal override IItemCollection WrapPlan(IItemCollection plan)
        {
            plan = base.WrapPlan(plan);

            ResultState lineage = session.GetViewCache();
            // Every wrapped plan is registered with the session's view cache, together with the
            // table and the query.
            lineage.Initialize(objectName, query, plan);

            return plan;
        }

        protected internal override IItemCollection BuildQuery()
        {
            int num1 = ((QueryExecutor2) this).GetFlags();
            IQuerySource executor = this.GetStatementFactory();
            
            // Reuses the existing prepared statement when a cursor is open and its text matches
            // the current query exactly, case included; otherwise a new one is prepared.
            if (((this.preparedStatement != null) && (this.cursor != null)) &&
                String.Equals(this.preparedStatement.GetWorkspaceOptions().q().k(), query.k(), StringComparison.Ordinal))
            {
                return executor.GetItemOptions(this.preparedStatement, boundParameters, num1);
            }

            ConnectionSource request = new ConnectionSource(query, this.GetTimeout(), (string) null, (string) null);
            PropertyDictionary<string, object> map = new PropertyDictionary<string, object>();
            map.W("DataMetadata", (object) this.GetBinder());
            request.R(map);

            // The new prepared statement replaces the stored one, so a later call with an open
            // cursor and identical text can reuse it.
            this.preparedStatement = this.CreatePreparedStatement(executor, request);

            return executor.GetItemOptions(this.preparedStatement, boundParameters, num1);
        }

        /// <summary>
        /// Applies rewrites in order and returns true if any of them changed the query. First comes
        /// aw.R for named tables without a source, when option 62 is on and capabilities.p() is
        /// false. Then come criteria simplification, executionFlags 2 when A() is 0, and rebinding
        /// when the statement node was replaced. The base rewrite always runs last, and its result
        /// is or-ed in.
        /// </summary>
        public override bool TryRewriteQuery()
        {
            bool flag = false;

            QueryNode sqlStmt = query.c();
            
            this.ApplyOptions(query);
           
            if (((objectName != null) && StringUtil2.CZ(objectName.GetName()) == false) && !objectName.HasSource() && (session.GetBoolOptionOr((OptionKey)62, false) && !this.capabilities.p()))
            {
                ICommandText lq = aw.R(query, this);
               
                if (!lq.Equals(query))
                {
                    flag = true;
                    SetQueryAndBind(lq);
                }
            }

            String dataSourceMode =
                dataSource.GetSettingString("QueryEngineMode");
            // Case sensitivity is on only when the QueryEngineMode setting matches CaseSensitive.
            bool isCaseSensitive = StringUtil2.uQ("CaseSensitive", dataSourceMode);

            if (this.IsCriteriaRewritable(isCaseSensitive))
            {
                SqlValue p = NameNormalizer.G(query.l().Tf(), isCaseSensitive);

                // Only a value of kind 3 is acted on. When yc(true) is false, executionFlags
                // becomes 2; otherwise the criteria are removed with iw(null) and the query is
                // rebound.
                if (p.c() == (ValueKind) 3)
                {
                    if (false == p.yc(true))
                    {
                        this.executionFlags = 2;
                    }
                    else
                    {
                        query.l().iw(null);
                        SetQueryAndBind(query);
                        flag = true;
                    }
                }
            }

            if (((null != query.l()) && (query.l().A() == 0))) {
                executionFlags = 2;
            }

            // A reference comparison detects any rewrite above that replaced the statement node;
            // only then are parameters bound again.
            if (!ReferenceEquals(sqlStmt, query.c()))
            {
                flag = true;
                BindParameters();
            }

            flag |= base.TryRewriteQuery();

            return flag;
        }

        /// <summary>
        /// Parameter arrays are supported in any of four cases: capabilities.p() is true, option
        /// 163 is set, there is no l() part, or the table exists and NameNormalizer.O rejects its
        /// name.
        /// </summary>
        public override bool SupportsParameterArray()
        {
            bool disabledByOption = session.GetBoolOptionOr((OptionKey)163, false);

            return (this.capabilities.p() ||
                    disabledByOption ||
                    query.l() == null ||
                    ((query.l().Tv() != null) &&
                    false == NameNormalizer.O(query.l().Tv().GetName())));
        }

        /// <summary>
        /// Criteria can be rewritten only when all four hold: option 11 is on (it defaults to
        /// true), a criteria node exists, the table's root query has no source, and
        /// NameNormalizer.H accepts the criteria.
        /// </summary>
        private bool IsCriteriaRewritable(bool caseSensitive)
        {
            if (false == session.GetBoolOptionOr((OptionKey)11, true))
            {
                return false;
            }

            ColumnSetNode statement = query.l();

            if ((((statement == null) || (statement.Tf() == null))))
            {
                return false;
            }

            if ((((statement.Tv() != null) && (statement.Tv().GetRootQuery() != null)) &&
                 statement.Tv().GetRootQuery().HasSource()))
            {
                return false;
            }

            if (false == NameNormalizer.H(statement.Tf(), caseSensitive))
            {
                return false;
            }

            return true;
        }
    }
}
