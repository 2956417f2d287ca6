/*
 * Writes rows into the destination table through an upsert command that the context prepares,
 * rather than a generated insert. It reuses the base BulkCopy batching. It overrides
 * CreateInsertCommand to obtain the upsert command and AddRow to load each row's values into that
 * command's parameters.
 */
using System.Data.Common;
using System.Data;
namespace QueryEngine
{
    internal sealed class UpsertBulkWriter:BulkOperationBase
    {
        public UpsertBulkWriter(RealDbConnectionBase connection,ILogSink log,int mode):base(connection,log,mode)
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
                    // A negative batch size is clamped to 0.
                    if (batchOptions.BatchSize<0)
                    batchOptions.BatchSize=0;
                    try
                    {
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
            return result==null?new AlterResult():result;
        }
        protected internal override string BuildCommandText(QueryField table,ColumnMetadata[] columns,int[] columnMap,AlterOptions options)
        {
            // Returns null; the CreateInsertCommand override below gets its command from
            // PrepareUpsertCommand without calling this method.
            string commandText=null;
            return commandText;
        }
        protected internal override DbCommand CreateInsertCommand(QueryField table,ColumnMetadata[] columns,int[] columnMap,out DataTable dataTable,AlterOptions options)
        {
            if (Log!=null)Log.LogDetail(4,"["+Context.GetUserConnectionId()+"|Q-Id]\t[SQL |Transc] ","Preparing upsert statement.","SQL ","Transc");
            return Context.PrepareUpsertCommand(table,columns,columnMap,out dataTable);
        }
        protected internal override void AddRow(DataTable dataTable,object[] values)
        {
            // Row values go to the upsert parameters through the context instead of being added as
            // DataTable rows.
            Context.SetUpsertParameters(dataTable,values);
        }
    }
}
