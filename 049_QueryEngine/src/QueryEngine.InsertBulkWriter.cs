/*
 * Writes rows straight into the destination table in batches, with no staging table. Execute
 * builds the parameterized insert command, optionally creates a column mapper from the context,
 * and hands the rows to the base BulkCopy. UpdateTable then either lets the base class write each
 * batch or writes it through the mapper. The connection object stays locked for the whole copy, so
 * other code that locks the same object waits until the copy ends.
 */
using System.Data.Common;
using System.Data;
namespace QueryEngine
{
    internal sealed class InsertBulkWriter:BulkOperationBase
    {
        public InsertBulkWriter(RealDbConnectionBase connection,ILogSink log,int mode):base(connection,log,mode)
        {
        }
        public override AlterResult Execute(DbConnection2 source,QueryField table,ColumnMetadata[] columns,int[] columnMap,AlterOptions options)
        {
            AlterResult result;
            DbCommand DbCommand = null;
            try
            {
                lock (Context.GetDbConnection())
                {
                    DbCommand=CreateInsertCommand(table,columns,columnMap,out DataTable dataTable,options);
                    AlterOptions batchOptions=options.Clone();
                    // A negative batch size is clamped to 0, unlike the staging writer, which
                    // derives one from BatchCount.
                    if (batchOptions.BatchSize<0)
                    batchOptions.BatchSize=0;
                    Interceptor=Context.CreateColumnMapper(options);
                    if (Interceptor!=null)
                    {
                        Interceptor.SetDestinationTable(table);
                        Interceptor.SetColumns(SqlStatements.SelectColumns(columns,columnMap));
                        if(Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Insert Mode] ","Use the BulkCopy mode to insert data to table {0}",new string[]{Interceptor.GetDescription(),"SQL ","Bulk  "},"SQL ","Bulk  ");
                    }
                    try
                    {
                        // FinishTable runs before the copy and PrepareTable runs in finally, so
                        // PrepareTable is called even when the copy throws.
                        Context.FinishTable(table);
                        result=BulkCopy(DbCommand,dataTable,source,columns,columnMap,batchOptions);
                    }
                    finally
                    {
                        Context.PrepareTable(table);
                    }
                }
            }
            finally
            {
                if (DbCommand!=null)
                {
                    DbCommand.Dispose();
                }
            }
            // Callers never receive null; a missing result becomes an empty AlterResult.
            return result==null?new AlterResult():result;
        }
        protected internal override string BuildCommandText(QueryField table,ColumnMetadata[] columns,int[] columnMap,AlterOptions options)
        {
            var columnList=new ColumnList<ColumnBase>();
            int o;
            // Parameters are numbered by source position, not by output order: with columnMap
            // {2,-1,0}, columns[2]'s name pairs with @p1 and columns[0]'s name with @p3, and @p2
            // is never used.
            for(o=0;o<columns.Length;o++)
            {
                if(columnMap[o]==-1)continue;
                columnList.Add(new ResultColumn(columns[columnMap[o]].GetDisplayName(),new ColumnRef("@p"+(o+1))));
            };
            InsertStatement statement=new InsertStatement(null);
            statement.SetTable(table);
            statement.SetColumns(columnList);
            return this.Context.GetQueryString(statement);
        }
        protected internal override AlterResult UpdateTable(DbDataAdapter adapter,DbTransaction transaction,DataTable dataTable)
        {
            // Without a mapper, the base class writes the batch.
            if (Interceptor==null)
            return base.UpdateTable(adapter,transaction,dataTable);
            try {
                AlterResult result=new AlterResult();
                Interceptor.SetTransaction(transaction);
                Interceptor.WriteToServer(dataTable);
                // The row count is taken before the finally block clears the rows.
                result.RowCount=dataTable.Rows.Count;
                return result;
            }
            finally {
                // Rows are cleared even when the write throws, so the next batch starts with an
                // empty DataTable.
                dataTable.Rows.Clear();
            }
        }
        protected internal override void AddRow(DataTable dataTable,object[] values)
        {
            dataTable.Rows.Add(values);
        }
    }
}
