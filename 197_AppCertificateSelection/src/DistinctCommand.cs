/*
 * Counts the distinct values of one key. Execute builds a distinct command document, optionally
 * wraps it with a read preference, and sends it as a query on the "$cmd" collection. WriteResults
 * then reports the size of the returned values array under the column "count". Replies whose OK
 * value is not 1.0 are passed to CheckResponse.
 */
using System;

namespace App.CertificateSelection
{
  internal class DistinctCommand : ConnectionBase, ServiceOperation
  {
    public string Describe()
    {
      string text = "<rsb:info desc='Executes an distinct command against the database.'><input name='server' desc='The server address' required='true' default='127.0.0.1' /><input name='port' desc='The server port' default='27017' /><input name='timeout' desc='TBD.' default='30' /><input name='user' desc='The username for authentication' /><input name='password' desc='The password for authentication' /><input name='database' desc='The database name' required='true' /><input name='collection' desc='The collection name.' required='true' /><input name='distinctkey' desc='The distinct column name.' required='true' />" + ConnectionBase.BuildSelectorXml("Distinct", "") + "<output name='*' desc='Output varies based upon the query.' /></rsb:info>";
      return text;
    }

    public void Execute(ExecutionContext context)
    {
      InitializeLogging(context);
      string database = context.Of("database");
      string authDatabase = context.Of("authdatabase");
      string catalog = context.Of("mongodbcatalog");
      string collection = context.Of("collection");
      string distinctKey = context.Of("distinctkey");
      string selector = context.Of("selector");
      string readPreference = context.Of("readpreference");
      bool slaveOk = MongoHelper.s(context.Of("slaveok"), false);
      Log("operation: distinct");
      Log("database: " + database);
      Log("collection: " + collection);
      Log("distinctKey: " + distinctKey);
      Log("selector: " + selector);
      FlushLog();
      ServerSession session = GetOrCreateConnection(context);
      CommandRunner runner = new CommandRunner(session);
      // The command has the shape {distinct: collection, key: distinctkey, query: selector}, with
      // the query part added only when a selector is given; a parse failure in the selector is not
      // caught here.
      BsonDocument command = new BsonDocument();
      command.AppendString("distinct", collection);
      command.AppendString("key", distinctKey);
      if (!MongoHelper.PX(selector))
      {
        command.AppendDocument("query", BsonDocument.Parse(selector));
      }
      // With a read preference, the command is sent as {$query: command, $readPreference: {mode:
      // value}} after ValidateReadPreference; without one it is sent bare, and wrapper stays
      // empty.
      BsonDocument wrapper = new BsonDocument();
      BsonDocument request;
      if (MongoHelper.PX(readPreference))
      {
        request = command;
      }
      else
      {
        ConnectionBase.ValidateReadPreference(readPreference);
        wrapper.AppendDocument("$query", command);
        BsonDocument mode = new BsonDocument();
        mode.AppendString("mode", readPreference);
        wrapper.AppendDocument("$readPreference", mode);
        request = wrapper;
      }
      // With limit -1, CommandRunner never forms a cursor tag, so only this one reply is read.
      QueryResult result = runner.Execute(database, authDatabase, catalog, "$cmd", request, null, 0, -1, null, slaveOk);
      this.WriteResults(context, result.Documents);
    }

    private void WriteResults(ExecutionContext context, ResultList<BsonDocument> documents)
    {
      OperationParams parameters = context.OT();
      parameters.gQ(true);
      ElementDictionary columns = new ElementDictionary();
      columns.C("count", 0);
      if (documents != null && documents.X() > 0)
      {
        BsonDocument response = documents.F(0);
        object ok = response.GetValue("OK");
        // A missing OK value counts as 0.0 and goes to CheckResponse; a present value must be a
        // boxed double for the cast to succeed.
        double okValue = (ok == null) ? 0.0 : (double)ok;
        if (okValue == 1.0)
        {
          BsonArray values = (BsonArray)response.GetValue("values");
          ResultList row = new ResultList();
          // Only the number of distinct values is reported, e.g. values [a, b, c] gives "3"; the
          // values themselves are not written. With no reply documents, nothing is written after
          // gQ.
          row.Add(values.Count().ToString());
          parameters.gm(columns);
          parameters.gE(row);
          context.ON();
        }
        else
        {
          CheckResponse(response, true);
        }
      }
    }
  }
}
