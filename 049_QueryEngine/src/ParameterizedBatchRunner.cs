/*
 * Copies rows from a source cursor into a table by running one prepared, parameterized INSERT per
 * row. ExecuteBatch can first create the table and its columns. It then builds the INSERT with
 * BuildInsertSql, prepares it once, and binds and runs it for each row.
 */
using System;
using System.Data;
namespace QueryEngine {
internal class ParameterizedBatchRunner : BulkOperationBase2 {

   internal ConnectionOptions2 executor;
   public ParameterizedBatchRunner(ConnectionOptions2 connection) {
      this.executor = connection;
   }

   public AlterResult ExecuteBatch(DbConnection2 cdbParameterSetCollection, QueryField table, AlterOptions options) {
      AlterResult result = new AlterResult();
      // Option 1 must be both specified and enabled for the table and its columns to be created
      // before inserting.
      if( options.IsSpecified(1) && options.IsEnabled(1) ) {
         SqlStatements.ExecuteCreateTable((BaseProvider)this.executor, table);
         SqlStatements.CreateTableWithColumns(this.executor, table, cdbParameterSetCollection.GetColumns(), null, null, options);
      }
      ConnectionHandle handle = this.executor.CreateQueryExecutor(new SessionContext(SqlText.Parse(this.BuildInsertSql(table, cdbParameterSetCollection.GetColumns())), 1));
      this.executor.GetExecutionPlan(handle);
      int num = 0;
      DataValueCollection values = new DataValueCollection();
      while( cdbParameterSetCollection.MoveNext() ) {
         for( int i = 0; i < cdbParameterSetCollection.GetColumns().Length; i++ ) {
            // Parameters are named @p1 to @pn by column position, matching the placeholders made
            // in BuildInsertSql.
            values.Add(new DataValue("@p" + (i + 1), cdbParameterSetCollection.GetValue(i)));
         }
         try {
            this.executor.ExecuteQuery(handle, values, 0);
         }
         catch( Exception ex ) {
            // A failing row does not stop the batch; only the most recent error is kept.
            result.Error = ex;
         }
         // Failed rows are counted too, so RowCount is the number of rows read, not inserted.
         num++;
         values.Clear();
      }
      result.RowCount = num;
      return result;
   }
   private String BuildInsertSql(QueryField table, ColumnMetadata[] array) {
      ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
      for( int i = 0; i < array.Length; i++ ) {
         // Three columns give the values @p1, @p2 and @p3, each bound to its column's display
         // name.
         columns.Add(new ResultColumn(array[i].GetDisplayName(), new ColumnRef("@p" + (i + 1))));
      }
      InsertStatement insert = new InsertStatement((SqlDialect2)null);
      insert.SetPrimaryField(table);
      insert.SetTableSources(columns);
      FormulaPrinter printer = FormulaPrinter.CreateDefault();
      return printer.Print(insert);
   }
}
}
