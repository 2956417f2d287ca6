/*
 * Applies staged change rows from a temporary table to the destination table. It reuses the
 * staging flow of TempTableBulkWriter and replaces only its merge step. When an operation column
 * is configured, rows are merged using that column's values; otherwise sync-style statements are
 * used. Either way the merge can run inside one transaction, which is rolled back on failure.
 */
using System;
using System.Data.Common;
namespace QueryEngine
{
    internal sealed class CdcBulkWriter:TempTableBulkWriter
    {
        public CdcBulkWriter(RealDbConnectionBase connection,ILogSink log,int mode):base(connection,log,mode)
        {
        }
        protected internal override void MergeRows(QueryField tempTable,QueryField table,AlterOptions options)
        {
            bool useTransaction=options.UseTransaction;
            if (useTransaction)Context.BeginTransaction();
            try {
                if (options.UseOperationColumn)
                {
                    // Columns come from the staging table, so the operation column must exist
                    // there or the lookup below throws.
                    ColumnMetadata []columns=Context.GetColumns(tempTable.GetSchemaName(),tempTable.GetTableName(),tempTable.GetColumnName());
                    string columnName=null;
                    foreach (ColumnMetadata column in columns)
                    {
                        // A column matches when its display name equals OperationColumnName
                        // ignoring case and it is either hidden or the parser options include
                        // hidden columns; the first match wins.
                        if ((column.IsHidden()||Context.parserOptions.IncludeHiddenColumns)&&StringUtil.EqualsIgnoreCase(column.GetDisplayName(),options.OperationColumnName))
                        {
                            columnName=column.GetDisplayName();
                            break;
                        }
                    }
                    if (columnName==null)
                    throw new SinkException("[CDC Destination]","Cannot find the column: "+options.OperationColumnName);
                    // MergeOnly applies only updates; otherwise inserts and updates run before
                    // deletes, and all of them take the operation column name.
                    if (options.MergeOnly)
                    Context.MergeUpdateRows(tempTable,columns,columnName,table,options);
                    else {
                    Context.MergeInsertUpdateRows(tempTable,columns,columnName,table,options);
                    Context.MergeDeleteRows(tempTable,columns,columnName,table,options);
                    }
                }
                else {
                    if (options.MergeOnly)
                    Context.ExecuteMerge(tempTable,table,options);
                    else {
                    Context.MergeInsertUpdateRowsBySync(tempTable,table,options);
                    Context.MergeDeleteRowsBySync(tempTable,table,options);
                    }
                }
                if (useTransaction)Context.CommitTransaction();
            } catch (Exception) {
                if (useTransaction) {
                try {
                    Context.RollbackTransaction();
                } catch (Exception ex) {
                    if (Log!=null)Log.LogDetail(RealDbConnectionBase.DefaultLogLevel,"["+Context.GetUserConnectionId()+"|Q-Id]\t[SQL |Bulk  ] ","Unable to rollback transaction. Error: "+StringUtil.GetMessage(ex),"SQL ","Bulk  ");
                }
                }
                // A rollback failure is only logged, so the original merge exception is the one
                // rethrown.
                throw;
            }
        }
    }
}
