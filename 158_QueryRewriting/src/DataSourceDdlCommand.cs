/*
 * Executes statements against the connection's BulkStore. Inserts, CreateTableQuery,
 * DeleteStatement3 and CreateTableStatement2 are handled directly, and any other statement goes
 * through a bulk data source. Prepare runs the capability check, OnBeforeExecute and
 * PrepareForExecution. PrepareForExecution resolves the target and, when the query has a dA()
 * column list, builds the bulkLoader that CreateStatement later uses for inserts. CreateStatement
 * picks its path by the runtime type of the query's statement object.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
    internal sealed class DataSourceDdlCommand : QueryCommandBase
    {
        /// <summary>
        /// Stays null unless PrepareForExecution finds a dA() part. In that case inserts return a
        /// result built with WithAllRows.
        /// </summary>
        private QvT bulkLoader = null;

        /// <summary>
        /// Returns null. The prepared BoundRequest is kept in CurrentStatement instead.
        /// </summary>
        public override ISqlContext Prepare()
        {
            this.CheckCapabilities();
            this.OnBeforeExecute();
            PrepareForExecution();
            this.CurrentStatement = new BoundRequest(this.ActiveConnection, new IOptions(this.CurrentQuery, 1));
            ISqlContext result = null;
            return result;
        }

        public override void PrepareForExecution()
        {
            // Skipped entirely when the query has no statement object or its keyword is null,
            // which leaves bulkLoader null.
            if (this.CurrentQuery.j() != null)
            {
                string text = this.CurrentQuery.j().GetKeyword();
                if (text != null)
                {
                    OperationType operation = this.CurrentQuery.Y();
                    // For a Query operation, i is applied with ColumnSet.M(ColumnSet.cgt) before
                    // the target is resolved. ResolveTarget may replace CurrentQuery, so the dA()
                    // check below sees the resolved query.
                    if (operation == OperationType.Query)
                    {
                        this.CurrentQuery.i(ColumnSet.M(ColumnSet.cgt), this.ActiveConnection);
                    }
                    this.ResolveTarget(operation);
                    if (this.CurrentQuery.dA() != null)
                    {
                        ColumnDescriptor[] targetColumns = this.GetTargetColumns();
                        ColumnCollection<NamedReference> columns = this.CurrentQuery.dA().Rg();
                        ReaderSource readerSource = this.ActiveConnection.Ug().F().i(this.Target, true);
                        // Each referenced column is registered on the reader source before the
                        // loader is built. The loader then receives the columns together with the
                        // target metadata, which is null if GetTargetColumns failed.
                        foreach (NamedReference current in columns)
                        {
                            readerSource.x(current);
                        }
                        this.bulkLoader = new QvT(this.ActiveConnection, readerSource);
                        this.bulkLoader.B(columns, targetColumns);
                    }
                }
            }
        }

        public override DataReaderWrapper CreateStatement()
        {
            BulkStore store = this.ActiveConnection.Ug().F();
            DbObject statement = this.CurrentQuery.j();
            if (statement is PlainInsertStatement)
            {
                PlainInsertStatement insertStatement = (PlainInsertStatement)statement;
                if (this.bulkLoader == null)
                {
                    return new ResultSetBuilder(this.ActiveConnection, null).WithAllRows().GetCurrent();
                }


                // When the insert has a D() part it goes through bulkLoader.h. Otherwise Rg() and
                // j() go through N. The returned count becomes the row limit, so a count of 3
                // gives WithRowLimit(3).
                if (insertStatement.D() != null)
                {
                    int affected = this.bulkLoader.h(insertStatement.D(), this.Parameters);
                    return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(affected).GetCurrent();
                }
                int inserted = this.bulkLoader.N(insertStatement.Rg(), insertStatement.j(), this.Parameters);
                return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(inserted).GetCurrent();
            }
            else
            {
                if (statement is CreateTableQuery)
                {
                    CreateTableQuery createQuery = (CreateTableQuery)statement;
                    store.A(createQuery);
                    return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(0).GetCurrent();
                }
                else
                {
                    if (statement is DeleteStatement3)
                    {
                        DeleteStatement3 deleteStatement = (DeleteStatement3)statement;
                        store.L(deleteStatement);
                        return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(0).GetCurrent();
                    }
                    else
                    {
                        if (statement is CreateTableStatement2)
                        {
                            CreateTableStatement2 tableStatement = (CreateTableStatement2)statement;
                            store.E(tableStatement);
                            return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(0).GetCurrent();
                        }
                        else
                        {
                            IOptions options = new IOptions(this.CurrentQuery, this.Timeout, null, null);
                            li evaluator = new li();
                            evaluator.Qw(this.ActiveConnection);
                            EvaluationContext evaluation = evaluator.Qe(options);
                            // Any evaluation code other than Success wraps the bulk source in an
                            // ExecutionModel, which uses that source for both of its source
                            // arguments.
                            bool useExecutionModel = evaluation.np() != ResultCode.Success;
                            store = this.ActiveConnection.Ug().F();
                            IDataSource bulkSource = new QvH(this.ActiveConnection, store);
                            IDataSource dataSource = useExecutionModel ? new ExecutionModel(this.ActiveConnection, bulkSource, bulkSource) : bulkSource;
                            this.CurrentStatement = dataSource.nZ(new IOptions(this.CurrentQuery, this.Timeout, null, null));
                            return dataSource.VQ(this.CurrentStatement, this.Parameters, this.RowLimit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the target's columns with UseCache on and UseIndex and UseJoin off. A null table
        /// name is passed as is; any other name goes through DefaultValues2.F first.
        /// </summary>
        private ColumnDescriptor[] GetTargetColumns()
        {
            string text = this.Target.M();
            text = ((text == null) ? text : DefaultValues2.F(text));
            FeatureFlags flags = new FeatureFlags();
            flags.UseCache = true;
            flags.UseIndex = false;
            flags.UseJoin = false;
            ColumnDescriptor[] result;
            try
            {
                result = this.ActiveConnection.A(this.Target.j(), this.Target.L(), text, flags);
                return result;
            }
            catch (Exception ex)
            {
                this.ActiveConnection.VJ(1, LogCategory.MetaCache, StringUtil.hR(ex), new object[0]);
            }
            result = null;
            return result;
        }

        /// <summary>
        /// For a Query, the resolver works on the query and the target is read back from it. For
        /// other operations, the resolver maps the identifier, which is then written back into the
        /// query. In both cases the cast RV() result becomes CurrentQuery.
        /// </summary>
        private void ResolveTarget(OperationType operation)
        {
            QueryDefinition query = (QueryDefinition)this.CurrentQuery.RV();
            QvB resolver = new QvB(this.ActiveConnection);
            if (operation == OperationType.Query)
            {
                resolver.yV(query);
                this.Target = query.j().GetIdentifier();
            }
            else
            {
                this.Target = resolver.r(query.j().GetIdentifier());
                query.j().SetIdentifier(this.Target);
            }
            this.CurrentQuery = query;
        }
    }
}
