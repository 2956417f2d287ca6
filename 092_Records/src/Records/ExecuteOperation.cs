/*
 * Runs one of two named DynamoDB operations and writes its results. Execute picks
 * ListTablesCommand or CreateTableCommand from the operationname input and runs it with this
 * object as result sink. AddRow stores a RowValues taken from each incoming row in rows, and
 * WriteRows copies each stored value set, in arrival order, into a new RowValues from
 * context.SW().
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml.Xsl;
using System.Security;
namespace Records {
  class ExecuteOperation :BatchOperationBase,IQueryHandler,IResultSink {
    internal static char[] Delimiters;
    public void Execute (ExecutionContext context) {
      O(context);
      IQueryHandler command = null;
      String operationName = context.ST("operationname");
      if (operationName.Equals("amazonDynamoDbListTables")) {
        command = (IQueryHandler)new ListTablesCommand();
      } else if (operationName.Equals("amazonDynamoDbCreateTable")) {
        command = (IQueryHandler)new CreateTableCommand();
      }
      // Any other operation name does nothing and writes no rows.
      if (command != null) {
        // rows is cleared so that only this command's results are written.
        rows.Clear();
        dx((IQueryHandler)command,S,(IResultSink)this);
        WriteRows(context);
      }
    }
    private void WriteRows (ExecutionContext context) {
      Int32 index = 0;
      while (index < rows.M()) {
        RowValues source = (RowValues)rows.J(index);
        RowValues target = ((RowFactory)(object)context.SW()).A();
        target.c(source.s ());
        context.Si();
        index++;
      }
    }
    public String GetInfo () {
      SqlTextBuilder info = new SqlTextBuilder ();
      info.NQ ("<rsb:info \u0009\u0009\u0009desc='Executes a stored procedure.'>");
      info.NQ ("<input name='*'              \u0009desc='Inputs may vary for various operations.' />");
      info.NQ ("<output name='tablename'          \u0009desc='Displayed table name.' />");
      info.NQ ("<output name='internaltablename'  \u0009desc='Internal table name.' />");
      info.NQ ("<output name='basetemplate'       \u0009desc='Base template for the table.' />");
      info.NQ ("</rsb:info>");
      return info.ToString();
    }
    public void AddRow (ColumnMetadata row) {
      RowValues values = ((RowFactory)(object)row).A();
      rows.Add((Object)values);
    }
    private ValueCollection rows;
    public ExecuteOperation () {
      rows = new ValueCollection();
    }
  }
}
