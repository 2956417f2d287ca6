using System;
namespace SapHanaConnector {
   ///  <summary>
   /// This class represents a set of values sent to calls in batch.
   ///  </summary>
internal class ParameterBatch : IBatch {
   ///  <summary>
   /// The connection where the query runs.
   ///  </summary>
private HanaConnection2 connection;
   ///  <summary>
   /// The connection settings.
   ///  </summary>
private ConnectionSettings2 settings;
   ///  <summary>
   /// The command that executes the batch insert/update/delete.
   ///  </summary>
private ParameterBatchCommand command;
   ///  <summary>
   /// The affected rows of the batch execution. 
   ///  </summary>
private int[] counts;
   ///  <summary>
   /// The count of lines that are executed.
   ///  </summary>
private int executedCount;
   ///  <summary>
   /// The SQL of the parameterized batch.
   ///  </summary>
private string batchSql = null;
   ///  <summary>
   /// The statements sent in batch.
   ///  </summary>
private ResultList<string> statements = new ResultList<string>();
   ///  <param name="connection">
   /// The connection that is used for batch calls.
   ///  </param>
   ///  <param name="settings">
   /// The connection settings.
   ///  </param>
   ///  <summary>
   /// Constructor of ParameterBatch.
   ///  </summary>
public ParameterBatch(HanaConnection2 connection, ConnectionSettings2 settings) {
      this.connection = connection;
      this.settings = settings;
   }
   ///  <param name="engine">
   /// The query engine.
   ///  </param>
   ///  <param name="text">
   /// The statement to add.
   ///  </param>
   ///  <summary>
   /// Add a statement to batch.
   ///  </summary>
public void AddStatement(QueryEngine engine, SqlText text) {
      statements.Add(text.U());
      executedCount++;
   }
   ///  <summary>
   /// Add a row of parameters to batch.
   ///  </summary>
public void Execute(QueryEngine engine, SqlText text, SqlParameterCollection parameters) {
      bool prepared = !(batchSql == null);
      if (!prepared) {
         batchSql = text.U();
         
         SqlFormatter formatter = SqlFormatter.Tk();
         formatter.yw(IdentifierDialect.QuotedFormat);
         var sql = formatter.ya(new CommandRequest(text, 1).t().d());

         command = new ParameterBatchCommand(connection, sql);
         command.Prepare();
      }

      command.ExecuteRows(parameters, null);
      executedCount++;
   }
   ///  <summary>
   /// Clear the batch.
   ///  </summary>
public void Reset() {
      this.batchSql = null;
      this.executedCount = 0;
   }
   ///  <returns>
   /// The affected rows of the batch execution.
   ///  </returns>
   ///  <summary>
   /// Get the affected rows.
   ///  </summary>
public int[] GetCounts() {
      int[] result;
      bool hasStatements = this.statements.PA() > 0;
      if (hasStatements) {
         result = ExecuteStatements();
      } else {
         result = ExecutePrepared();
      }

      return result;
   }
   ///  <returns>
   /// The affected rows of the batch execution.
   ///  </returns>
   ///  <summary>
   /// Execute the batched statements and get the affected rows.
   ///  </summary>
private int[] ExecuteStatements() {
      var batchCommand = new BatchCommand(connection);
      
      StringEnumerator<string> enumerator = statements.p();
      try {
         while (enumerator.MoveNext()) {
            string statement = enumerator.Current;
            batchCommand.AddStatement(statement);
         }
      } finally {
         bool hasEnumerator = enumerator != null;
         if (hasEnumerator) {
            ((System.IDisposable)enumerator).Dispose();
         }
      }
      statements.Clear();
      var result = (UpdateCountResult)batchCommand.Execute();
      this.counts = result.GetUpdateCounts();
      int[] affected = this.counts;
      return affected;
   }
   ///  <returns>
   /// The affected rows of the batch execution.
   ///  </returns>
   ///  <summary>
   /// Execute the prepared parameter batch and get the affected rows.
   ///  </summary>
private int[] ExecutePrepared() {
      var result = (UpdateCountResult)command.Execute();
      this.counts = result.GetUpdateCounts();
      int[] affected = this.counts;
      return affected;
   }
   ///  <param name="index">
   /// The index of the row.
   ///  </param>
   ///  <returns>
   /// The affected rows of this row.
   ///  </returns>
   ///  <summary>
   /// Get the affected row with the specified row index.
   ///  </summary>
public int GetRowCount(int index) {
      int count = this.counts[index];
      return count;
   }
   ///  <summary>
   /// Get the error of the specified row; null means executed successfully.
   ///  </summary>
public System.Exception GetError(int index) {
      System.Exception error = null;

      return error;
   }
   ///  <returns>
   /// Return the count of the rows that will be executed.
   ///  </returns>
   ///  <summary>
   /// Return the count of the rows of the data batch input.
   ///  </summary>
public int GetExecutedCount() {
      int count = this.executedCount;
      return count;
   }
public void SetClientInfo(string commandName,string tableName) {

   }
   

}
}
