/*
 * Loads source rows into a temporary staging table and then merges them into the destination
 * table. Execute names the staging table and creates it, either from the source column metadata or
 * from the destination table. It then bulk-copies the rows into it and calls MergeRows, which
 * subclasses such as the CDC writer override. All of this runs while holding a lock on the
 * connection object. The staging table is removed in the finally block whether or not the transfer
 * succeeded, and the command is disposed last. The Interceptor field set during Execute decides
 * how UpdateTable writes each batch.
 */
using System;
using System.Data.Common;
using System.Data;
namespace QueryEngine
{
    internal class TempTableBulkWriter:BulkOperationBase
    {
        public TempTableBulkWriter(RealDbConnectionBase connection,ILogSink log,int mode):base(connection,log,mode)
        {
        }
        public override AlterResult Execute(DbConnection2 source,QueryField table,ColumnMetadata[] columns,int[] columnMap,AlterOptions options)
        {
            AlterResult result = null;
            DbCommand DbCommand = null;
            // Declared outside the try so that the finally block can remove whatever staging table
            // got named, even if creation or copying failed.
            QueryField tempTable = null;
            try
            {
                if (Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","Begin to transfer rows into the table {0}.",new string[]{table.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
                lock (Context.GetDbConnection())
                {
                    // The staging name is built from the target's names plus a suffix, e.g. table
                    // "Orders" with column name "dbo" and no suffix gives
                    // "Orders_dbo_evdefen_d_temp".
                    string suffix=options.TempTableSuffix;
                    if (StringUtil.IsNullOrEmpty(suffix))
                    suffix="evdefen_d_temp";
                    if (StringUtil.IsNullOrEmpty(table.GetTableName()))
                        tempTable=new QueryField(table.GetSchemaName(),table.GetTableName(),table.GetColumnName()+"_"+suffix);
                    else
                        tempTable=new QueryField(table.GetSchemaName(),table.GetTableName(),table.GetTableName()+"_"+table.GetColumnName()+"_"+suffix);
                    // The context may shorten the name; the shortened field is the one created,
                    // copied into and removed.
                    tempTable=Context.ShortenTableName(tempTable,true);
                    // Source-metadata path: the staging table mirrors the source columns one to
                    // one, so an identity map replaces the caller's columnMap.
                    if (options.CreateTempTableFromSource)
                    {
                        tempTable=CreateTempTable(tempTable,source.GetColumns(),options);
                        if (Log!=null)Log.LogListDetail(RealDbConnectionBase.WarningLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","The temporary table {0} was created by source metadata. ",new string[]{tempTable.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
                        DbCommand=CreateInsertCommand(tempTable,source.GetColumns(),GetIdentityMap(source.GetColumns()),out DataTable dataTable,options);
                        AlterOptions batchOptions=options.Clone();
                        // A negative batch size is derived from BatchCount; for example, a
                        // BatchCount of 4 gives 2000 rows per batch.
                        if (batchOptions.BatchSize<0)
                        batchOptions.BatchSize=batchOptions.BatchCount*500;
                        Interceptor=Context.CreateColumnMapper(options);
                        if (Interceptor!=null)
                        {
                            Interceptor.SetDestinationTable(tempTable);
                            Interceptor.SetColumns(source.GetColumns());
                            if(Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","Use the BulkCopy mode to insert data to temporary table {0}",new string[]{Interceptor.GetDescription(),"SQL ","Bulk  "},"SQL ","Bulk  ");
                        }
                        try
                        {
                            Context.FinishTable(tempTable);
                            result=BulkCopy(DbCommand,dataTable,source,source.GetColumns(),GetIdentityMap(source.GetColumns()),batchOptions);
                        }
                        finally
                        {
                            Context.PrepareTable(tempTable);
                        }
                    }
                    else
                    {
                        // Destination-metadata path: the staging table is built from the
                        // destination table, so the caller's columns and columnMap are used as
                        // given.
                        tempTable=Context.CreateTempTableFrom(table,tempTable,true,options);
                        if (Log!=null)Log.LogListDetail(RealDbConnectionBase.WarningLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","The temporary table {0} was created by destination metadata. ",new string[]{tempTable.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
                        DbCommand=CreateInsertCommand(tempTable,columns,columnMap,out DataTable dataTable,options);
                        AlterOptions batchOptions=options.Clone();
                        if (batchOptions.BatchSize<0)
                        batchOptions.BatchSize=batchOptions.BatchCount*500;
                        Interceptor=Context.CreateColumnMapper(options);
                        if (Interceptor!=null)
                        {
                            Interceptor.SetDestinationTable(tempTable);
                            Interceptor.SetColumns(SqlStatements.SelectColumns(columns,columnMap));
                            if(Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","Use the BulkCopy mode to insert data to temporary table {0}",new string[]{Interceptor.GetDescription(),"SQL ","Bulk  "},"SQL ","Bulk  ");
                        }
                        try
                        {
                            Context.FinishTable(tempTable);
                            result=BulkCopy(DbCommand,dataTable,source,columns,columnMap,batchOptions);
                        }
                        finally
                        {
                            Context.PrepareTable(tempTable);
                        }
                    }
                    // result can be null at this point, and is then logged as 0 rows.
                    if (Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ","{0} row(s) is inserted into the temporary table {1}",new string[]{(result==null?"0":result.RowCount+""),tempTable.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
                    // The merge runs inside the same lock and only after BulkCopy has returned for
                    // the whole source.
                    MergeRows(tempTable,table,options);
                    if (Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ","Merge rows from table {0} to {1}",new string[]{tempTable.BuildQualifiedName('[',']'),table.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
                }
                // The count logged here is the staged row count from BulkCopy, not one reported by
                // the merge.
                if (Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ","{0} row(s) is inserted/updated into the table {1}.",new string[]{(result==null?"0":result.RowCount+""),table.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
            }
            catch (Exception ex)
            {
                // The failure is logged and rethrown unchanged; the finally block still cleans up.
                if (Log!=null)Log.LogDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ","Unable to transfer rows. "+StringUtil.GetMessage(ex),"SQL ","Bulk  ");
                throw ;
            }
            finally
            {
                if (tempTable!=null)
                {
                    try
                    {
                        // Cleanup calls ExecuteCreateTable on the staging table and logs the table
                        // as deleted. Errors here are only logged as warnings, so they do not
                        // replace the outcome of the transfer.
                        SqlStatements.ExecuteCreateTable(Context,tempTable);
                        if (Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","The temporary table {0} is deleted.",new string[]{tempTable.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
                    }
                    catch (Exception ex)
                    {
                        if (Log!=null)Log.LogListDetail(RealDbConnectionBase.WarningLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ","Unable to delete the temporary table: {0}. Error: {1}",new string[]{tempTable.BuildQualifiedName('[',']'),StringUtil.GetMessage(ex),"SQL ","Bulk  "},"SQL ","Bulk  ");
                    }
                }
                if (DbCommand!=null)
                {
                    DbCommand.Dispose();
                }
            }
            // An empty AlterResult is returned when BulkCopy produced none.
            return result==null?new AlterResult():result;
        }
        protected internal override string BuildCommandText(QueryField table,ColumnMetadata[] columns,int[] columnMap,AlterOptions options)
        {
            ColumnList<ColumnBase> columnList=new ColumnList<ColumnBase>();
            // The parameter number follows the source position o, so skipped columns leave gaps:
            // map {0,-1,1} pairs columns[0] with @p1 and columns[1] with @p3.
            for(int o=0;o<columns.Length;o++)
            {
                if(columnMap[o]==-1)continue;
                columnList.Add(new ResultColumn(columns[columnMap[o]].GetDisplayName(),new ColumnRef("@p"+(o+1))));
            }
            InsertStatement statement=new InsertStatement(null);
            statement.SetTable(table);
            statement.SetColumns(columnList);
            return Context.GetQueryString(statement);
        }
        protected internal override AlterResult UpdateTable(System.Data.Common.DbDataAdapter adapter,System.Data.Common.DbTransaction transaction,System.Data.DataTable dataTable)
        {
            // When Execute created no mapper, batches go through the base adapter path.
            if (Interceptor==null)
            return base.UpdateTable(adapter,transaction,dataTable);
            try {
                AlterResult result=new AlterResult();
                // The transaction passed in by the base class is handed to the mapper before each
                // write.
                Interceptor.SetTransaction(transaction);
                Interceptor.WriteToServer(dataTable);
                result.RowCount=dataTable.Rows.Count;
                return result;
            }
            finally {
                // Clearing in finally keeps the reused DataTable empty for the next batch, even
                // after a failed write.
                dataTable.Rows.Clear();
            }
        }
        protected internal override void AddRow(System.Data.DataTable dataTable,object[] values)
        {
            dataTable.Rows.Add(values);
        }
        /// <summary>
        /// Overridable merge step that Execute calls after staging. UseUpsert selects
        /// ExecuteUpsert; otherwise ExecuteMerge runs. The optional transaction covers only this
        /// merge, not the staging copy.
        /// </summary>
        protected internal virtual void MergeRows(QueryField tempTable,QueryField table,AlterOptions options)
        {
            bool useTransaction=options.UseTransaction;
            if (useTransaction)Context.BeginTransaction();
            try {
                if (options.UseUpsert)
                Context.ExecuteUpsert(tempTable,table,options);
                else
                Context.ExecuteMerge(tempTable,table,options);
                if (useTransaction)Context.CommitTransaction();
            } catch (Exception) {
                if (useTransaction) {
                try {
                    Context.RollbackTransaction();
                } catch (Exception ex) {
                    if (Log!=null)Log.LogDetail(RealDbConnectionBase.DefaultLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[SQL |Bulk  ] ","Unable to rollback transaction. Error: "+StringUtil.GetMessage(ex),"SQL ","Bulk  ");
                }
                }
                // A rollback error is only logged, and the merge exception is rethrown with its
                // original stack.
                throw;
            }
        }
        private QueryField CreateTempTable(QueryField tempTable,ColumnMetadata[] columns,AlterOptions options)
        {
            try
            {
                // A leftover staging table that has columns is removed first; any error there is
                // logged as a warning and creation still proceeds.
                if(SqlStatements.TableHasColumns(Context,tempTable))
                {
                    SqlStatements.ExecuteCreateTable(Context,tempTable);
                }
                if (Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","The temporary table {0} was dropped.",new string[]{tempTable.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
            }
            catch (System.Exception)
            {
                if (Log!=null)Log.LogListDetail(RealDbConnectionBase.WarningLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","Unable to drop the temporary table {0}.",new string[]{tempTable.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
            }
            // Creation errors are not caught here, so they propagate to Execute.
            SqlStatements.CreateTableWithColumns(Context,tempTable,columns,Context.GetTempKeyword(false),null,options);
            if (Log!=null)Log.LogListDetail(RealDbConnectionBase.InfoLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ","The temporary table {0} was created.",new string[]{tempTable.BuildQualifiedName('[',']'),"SQL ","Bulk  "},"SQL ","Bulk  ");
            return tempTable;
        }
        int []GetIdentityMap(ColumnMetadata[]columns)
        {
            // Maps each position to itself, so three columns give {0,1,2} and every source column
            // lands at the same position.
            int []map=new int[columns.Length];
            for (int o=0;o<columns.Length;o++)
            {
                map[o]=o;
            }
            return map;
        }
    }
}
