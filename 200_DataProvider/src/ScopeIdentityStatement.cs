/*
 * Answers SCOPE_IDENTITY queries. InitializeParameters asks the engine whether the function
 * resolves to an aggregate, and BuildResult branches on that answer. In the aggregate case the
 * query runs through a fresh DefaultCacheStatement; otherwise BuildResult returns a wrapper over
 * an empty result that a local engine context evaluates.
 */
namespace DataProvider
{
    internal sealed class ScopeIdentityStatement : DataStatement
    {
        /// <summary>
        /// Set by InitializeParameters. If that method has not run, the flag stays false and
        /// BuildResult takes the local path.
        /// </summary>
        private bool isAggregate = false;

        protected internal override void InitializeParameters()
        {
            IDataNode function = Database.GetEngineContext().CreateResolver(new FunctionCall("SCOPE_IDENTITY", new ItemList2<Expression>()));
            isAggregate = function.IsAggregate();
        }

        protected internal override ResultSet BuildResult()
        {
            DefaultCacheStatement statement;
            ResultSet empty;
            DefaultEngineContext context;
            WrapperResultSet wrapper;
            bool local = !isAggregate;
            if (!local)
            {
                // The inner statement gets this query, options set to 1 and a refreshed schema
                // before building its result.
                statement = new DefaultCacheStatement();
                statement.Attach(Database);
                statement.SetQuery(Query);
                statement.SetOptions(1);
                statement.RefreshSchema();
                return statement.BuildResult();
            }
            else
            {
                // The wrapper evaluates against an empty result with no columns, and row binding
                // uses a context with caching disabled.
                empty = new QueryBuilder(Database, null).WithColumns(new ConnectionSettings5[0], new TypeMappingList()).Build();
                context = new DefaultEngineContext(Database, null, new ConnectionSettings5[0]);
                context.SetValue(ConnectionOption.AutoCache, "Disable");
                wrapper = new WrapperResultSet(Database, Query.GetNode(), empty);
                wrapper.SetColumnNamer(new ColumnBuilder(empty.GetColumns()));
                wrapper.SetRowBinder(context);
                wrapper.SetReady(false);
                wrapper.Initialize();
                return wrapper;
            }
        }
    }
}
