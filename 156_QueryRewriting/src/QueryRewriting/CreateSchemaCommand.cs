/*
 * Runs a CREATE SCHEMA statement as a prepared statement from the statement factory, then resets
 * the schema cache when data source option 132 is on. ValidateQuery adds a DDL read-only check for
 * pass-through queries after the base checks.
 */
namespace QueryRewriting
{
    using System;
    using System.Runtime.CompilerServices;
    
    internal sealed class CreateSchemaCommand : QueryExecutor2
    {
        public override IItemCollection CreatePlan()
        {
            IQuerySource executor = this.GetStatementFactory();
            
            ConnectionSource request = new ConnectionSource(query, timeout, (string)null, (string)null);
            
            this.preparedStatement = CreatePreparedStatement(executor, request);
            IItemCollection statement = this.GetStatementFactory().GetItemOptions(this.preparedStatement, boundParameters, executionFlags);
            
            // The reset runs after the statement result has been obtained. A reset failure is
            // logged at level 3 and the statement result is still returned.
            if (dataSource.GetBoolOptionOr((OptionKey)132, false))
            {
                try
                {
                    ResetSchemaCache();
                }
                catch (System.Exception ex)
                {
                    dataSource.LogMessage(3, LogCategory.MetaCache, "Resetting cache in CREATE SCHEMA statement is failed. Error: " + StringUtil2.xq(ex), new Object[0]);
                }
            }

            return statement;
        }
        
        public override void ValidateQuery()
        {
            base.ValidateQuery();

            if (isPassThrough)
            {
                CheckReadOnly(TraceFlags.Ddl, "CREATE SCHEMA");
            }
        }
    }
}
