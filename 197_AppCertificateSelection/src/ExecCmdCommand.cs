/*
 * Runs an arbitrary command document. The command text is parsed and sent as a query on "$cmd" of
 * the resolved database. Each reply document is reported as success when its OK value is 1.0, and
 * is handed to CheckResponse otherwise.
 */
namespace App.CertificateSelection
{
  internal class ExecCmdCommand : ConnectionBase, ServiceOperation
  {
    public string Describe()
    {
      string text = "<rsb:info desc='Executes a query against the database.'><input name='server' desc='The server address' required='true' default='127.0.0.1' /><input name='port' desc='The server port' default='27017' /><input name='timeout' desc='TBD.' default='30' /><input name='user' desc='The username for authentication' /><input name='password' desc='The password for authentication' /><input name='database' desc='The database name' required='true' /><input name='command' desc='The command document.' required='true' /><output name='*' desc='Output varies based upon the query.' /></rsb:info>";
      return text;
    }

    public void Execute(ExecutionContext context)
    {
      InitializeLogging(context);
      string database = context.Of("database");
      string authDatabase = context.Of("authdatabase");
      string catalog = context.Of("mongodbcatalog");
      string commandText = context.Of("command");
      bool slaveOk = MongoHelper.s(context.Of("slaveok"), false);
      Log("operation: ExecCmd");
      Log("database: " + database);
      Log("command: " + commandText);
      FlushLog();
      ServerSession session = GetOrCreateConnection(context);
      CommandRunner runner = new CommandRunner(session);
      // A parse failure here is not turned into a ThrowError message, as it is in the insert and
      // delete commands; it propagates as thrown.
      BsonDocument command = BsonDocument.Parse(commandText);
      // Limit -1 keeps CommandRunner from forming a cursor tag, so only the documents of this one
      // reply are examined.
      QueryResult result = runner.Execute(database, authDatabase, catalog, "$cmd", command, null, 0, -1, null, slaveOk);
      this.WriteResults(context, result.Documents);
    }

    private void WriteResults(ExecutionContext context, ResultList<BsonDocument> documents)
    {
      int index = 0;
      while (index < documents.X())
      {
        BsonDocument response = documents.F(index);
        // The OK value is cast straight to double, so a reply without it, or holding another
        // numeric type, fails the cast rather than reaching CheckResponse.
        double ok = (double)response.GetValue("OK");
        if (ok == 1.0)
        {
          context.PL("success", "true");
          context.ON();
        }
        else
        {
          this.CheckResponse(response, true);
        }
        index++;
      }
    }
  }
}
