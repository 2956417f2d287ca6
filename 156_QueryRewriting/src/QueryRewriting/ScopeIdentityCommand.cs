/*
 * Answers a SCOPE_IDENTITY query in one of two ways. PrepareExecution asks the connector to
 * compile a SCOPE_IDENTITY call and records whether the result IsConstant. CreatePlan depends on
 * that flag, so it must run after PrepareExecution. When the flag is set, the query runs through a
 * fresh SelectCommand. Otherwise it is evaluated locally over a result built with no columns.
 */
namespace QueryRewriting
{
    using System.Data.Odbc;
    using System.Runtime.CompilerServices;
    
    internal sealed class ScopeIdentityCommand : QueryExecutor2
    {
        private bool scopeIdentitySupported = false;
        
        public override void PrepareExecution()
        {
            IExpression parameters = dataSource.GetConnector().CompileExpression(new AliasedColumn("SCOPE_IDENTITY", new ExpressionList<Expression>()));
            this.scopeIdentitySupported = parameters.IsConstant();
        }

        public override IItemCollection CreatePlan()
        {
            IItemCollection statement;
            if (scopeIdentitySupported)
            {
                SelectCommand sqlExecutor = new SelectCommand();

                sqlExecutor.SetDataSource(dataSource);
                sqlExecutor.SetQuery(query);
                sqlExecutor.SetTimeout(1);
                sqlExecutor.RefreshObjectName();
                statement = sqlExecutor.CreatePlan();
            }
            else
            {
                IItemCollection cachedExecutor = new ResultSetBuilder(dataSource, null).CreateFromSingleParameter(new ColumnInfo2[0], new RowValues()).GetResult();

                QueryContext cacheDataSourceStatementConfiguration = new QueryContext(dataSource, null, new ColumnInfo2[0]);
                // Option 146 is set to Disable on the context used as the row source for the local
                // evaluation.
                cacheDataSourceStatementConfiguration.SetOption((OptionKey)146, "Disable");

                FilteredResultSet delegatingExecutor = new FilteredResultSet(dataSource, query.c(), cachedExecutor);
                // Columns resolve against the built result's own items, and source names are not
                // used.
                delegatingExecutor.SetDataSource(new ColumnResolver2(cachedExecutor.GetAllItems()));
                delegatingExecutor.SetRowSource(cacheDataSourceStatementConfiguration);
                delegatingExecutor.SetUseSourceName(false);
                delegatingExecutor.Initialize();

                statement = delegatingExecutor;
            }

            return statement;
        }
    }
}
