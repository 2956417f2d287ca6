/*
 * Base command for SELECT-style queries. IdentityRetrievalCommand uses it directly, and the insert
 * and derived-select commands derive from it. PrepareForExecution rewrites the query for type
 * coercion and pseudo-columns, using column metadata read through the first QDg in the data source
 * chain. RewriteQuery applies column selection, optional plan rewriting and constant-filter
 * handling. CreatePlan reuses the current statement when the query F() values match; otherwise it
 * prepares a new statement that carries the statement builder as DataMetadata.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
    internal class SelectCommand2 : SelectStatementBase
    {
        public override void CheckCapabilities()
        {
            // The base check runs when there is no B() source or an o() part exists. Otherwise
            // schema restrictions apply only when HB() is false, and the syntax is validated in
            // both cases.
            if (this.CurrentQuery.B() == null || this.CurrentQuery.o() != null)
            {
                base.CheckCapabilities();
            }
            else
            {
                if (!this.ActiveConnection.HB())
                {
                    this.ApplySchemaRestrictions();
                }
                this.ValidateSyntax();
            }
        }

        protected internal override void OnPrepareStatement()
        {
            if (!this.ActiveConnection.HB())
            {
                this.BindParameters();
            }
        }

        public override void PrepareForExecution()
        {
            base.PrepareForExecution();
            // Nothing is rewritten when Capabilities.N() is true or the query has none of the six
            // checked parts.
            if (!this.Capabilities.N())
            {
                if (this.CurrentQuery.B() == null && this.CurrentQuery.dA() == null && this.CurrentQuery.dB() == null && this.CurrentQuery.dY() == null && this.CurrentQuery.du() == null && this.CurrentQuery.dx() == null)
                {
                }
                else
                {
                    new TypeCoercionRewriter(this.Context).Visit(this.CurrentQuery);
                    IDataSource dataSource = this.GetStatementFactory();
                    LookupTable<string, ColumnMapping> columnMappings = new LookupTable<string, ColumnMapping>();
                    // The chain is walked through KJ() until the first QDg. Metadata is then read
                    // through a new QDg, any failure is ignored, and the walk stops there either
                    // way. Without a QDg in the chain, the mappings stay empty.
                    while (dataSource != null)
                    {
                        if (dataSource is QDg)
                        {
                            try
                            {
                                QDg metadataSource = new QDg(this.Context, null);
                                ColumnCollection<MappingSpec> tables = SqlHelpers.CollectQueries(this.CurrentQuery.j());
                                if (tables != null)
                                {
                                    foreach (MappingSpec table in tables)
                                    {
                                        ColumnDescriptor[] columns = metadataSource.Vd(table.j(), table.L(), table.M(), null);
                                        if (columns != null)
                                        {
                                            // Keyed by the table's M() value. Only tables that
                                            // return columns get an entry.
                                            columnMappings.j(table.M(), new ColumnMapping(columns));
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        }
                        dataSource = dataSource.KJ();
                    }
                    new PseudoColumnRewriter(this.Context, columnMappings).Visit(this.CurrentQuery);
                    this.ApplyColumnMap();
                }
            }
        }

        protected internal override DataReaderWrapper WrapStatement(DataReaderWrapper reader)
        {
            DataReaderWrapper wrapped = base.WrapStatement(reader);
            this.Context.UI().o(this.Target, this.CurrentQuery, wrapped);
            return wrapped;
        }

        protected internal override DataReaderWrapper CreatePlan()
        {
            int rowLimit = this.GetRowLimit();
            IDataSource dataSource = this.GetStatementFactory();
            // Reuse needs an existing statement, a cursor, and F() values from the statement and
            // the current query that are equal ordinally. A rewrite that changes F() forces a new
            // statement.
            if (this.CurrentStatement != null && this.Cursor != null && String.Equals(this.CurrentStatement.pw().k().F(), this.CurrentQuery.F(), StringComparison.Ordinal))
            {
                return dataSource.VQ(this.CurrentStatement, this.Parameters, rowLimit);
            }

            IOptions options = new IOptions(this.CurrentQuery, this.GetTimeout(), null, null);
            LookupTable<string, object> properties = new LookupTable<string, object>();
            properties.j("DataMetadata", this.GetStatementBuilder());
            options.L(properties);
            this.CurrentStatement = this.CreatePreparedStatement(dataSource, options);
            return dataSource.VQ(this.CurrentStatement, this.Parameters, rowLimit);
        }

        /// <summary>
        /// result reports a change when plan rewriting returns a different query, when a
        /// constant-true filter is removed, or when the statement object was replaced, which also
        /// rebinds parameters. The non-short-circuit | makes base.RewriteQuery run every time.
        /// </summary>
        public override bool RewriteQuery()
        {
            bool result = false;
            DbObject originalObject = this.CurrentQuery.j();
            this.ApplyColumnSelection(this.CurrentQuery);
            // Plan rewriting needs a named target with wj() false, the RewriteQueryPlan flag, and
            // Capabilities.N() false.
            if (this.Target != null && !StringUtil.uu(this.Target.M()) && !this.Target.wj() && this.Context.dy(ConnectionFlag.RewriteQueryPlan, false) && !this.Capabilities.N())
            {
                QueryDefinition rewritten = PlanRewriter.k(this.CurrentQuery, this);
                if (!rewritten.Equals(this.CurrentQuery))
                {
                    result = true;
                    this.ReplaceQuery(rewritten);
                }
            }

            bool caseSensitive = StringUtil.nk("CaseSensitive", this.ActiveConnection.ym("QueryEngineMode"));
            if (this.HasConstantFilter(caseSensitive))
            {
                LiteralValue filterValue = SqlHelpers.ResolveTerm(this.CurrentQuery.B().Ry(), caseSensitive);
                // A constant filter that resolves to Boolean sets RowLimit to 2 when x(true) is
                // false. When x(true) is true, the filter is cleared with Ic(null) and the query
                // is replaced.
                if (filterValue.r() == LiteralKind.Boolean)
                {
                    if (!filterValue.x(true))
                    {
                        this.RowLimit = 2;
                    }
                    else
                    {
                        this.CurrentQuery.B().Ic(null);
                        this.ReplaceQuery(this.CurrentQuery);
                        result = true;
                    }
                }
            }

            // A source whose P() is 0 also sets RowLimit to 2.
            if (this.CurrentQuery.B() != null && this.CurrentQuery.B().P() == 0)
            {
                this.RowLimit = 2;
            }

            // This is a reference comparison, so any replacement of the statement object above
            // counts as a change.
            if (originalObject != this.CurrentQuery.j())
            {
                result = true;
                this.BindParameters();
            }

            return result | base.RewriteQuery();
        }

        public override bool HasColumnFilter()
        {
            return this.Context.dy(ConnectionFlag.IncludeAllColumns, false) || this.Capabilities.N() || this.CurrentQuery.B() == null || (this.CurrentQuery.B().Rn() != null && !SqlHelpers.IsHiddenName(this.CurrentQuery.B().Rn().M()));
        }

        /// <summary>
        /// False when EvaluateConstantFilters is off, when there is no Ry() filter, or when the
        /// source's h() gives wj() true. Otherwise SqlHelpers.ResolveFlag decides.
        /// </summary>
        private bool HasConstantFilter(bool caseSensitive)
        {
            if (!this.Context.dy(ConnectionFlag.EvaluateConstantFilters, true))
            {
                return false;
            }
            SourceItem source = this.CurrentQuery.B();
            if (source == null || source.Ry() == null)
            {
                return false;
            }
            if (source.Rn() != null && source.Rn().h() != null && source.Rn().h().wj())
            {
                return false;
            }

            return SqlHelpers.ResolveFlag(source.Ry(), caseSensitive);
        }
    }
}
