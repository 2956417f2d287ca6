/*
 * Runs CREATE, ALTER or DROP LOCAL VIEW as a statement taken straight from the statement factory's
 * GetItem. Unlike the other DDL commands here, it does no schema cache reset. For pass-through
 * queries, ValidateQuery reports a LocalViewDdl event that names the kind of statement.
 */
namespace QueryRewriting
{
    using System;
    using System.Runtime.CompilerServices;
    
    internal sealed class LocalViewCommand : QueryExecutor2
    {
        public override void ValidateQuery()
        {
            base.ValidateQuery();

            if (isPassThrough)
            {
                // The label stays Unknown when none of the three parts is present, or when a
                // drop's c() does not match LOCAL VIEW under StringUtil2.uQ.
                String metaQuery = "Unknown";
                if (query.G() != null)
                {
                    metaQuery = "CREATE LOCAL VIEW";
                }
                else if (query.SD() != null)
                {
                    metaQuery = "ALTER LOCAL VIEW";
                }
                else if (query.Si() != null)
                {
                    ViewRequest dropStatement = query.Si();
                    if (StringUtil2.uQ(dropStatement.c(), "LOCAL VIEW"))
                    {
                        metaQuery = "DROP LOCAL VIEW";
                    }
                }
                 
                dataSource.ReportEvent(TraceFlags.LocalViewDdl, metaQuery);
            }
        }

        public override IItemCollection CreatePlan()
        {
            ConnectionSource request = new ConnectionSource(query, timeout, (string)null, (string)null);

            IQuerySource wrapped = this.GetStatementFactory();
            this.preparedStatement = wrapped.GetItem(request);

            IItemCollection statement = wrapped.GetItemOptions(this.preparedStatement, boundParameters, executionFlags);
       
            return statement;
        }
    }
}
