/*
 * Runs a delete on one collection. Describe returns the XML metadata that lists its inputs.
 * Execute reads those inputs, logs them, parses the selector, and sends the delete through a
 * CommandRunner on the context's connection, then reports success.
 */
namespace App.CertificateSelection
{
  internal class DeleteCommand : ConnectionBase, ServiceOperation
  {
    public string Describe()
    {
      object[] array = new object[5];
      array[0] = "<rsb:info desc='Executes a delete against the database.'><input name='server' desc='The server address' required='true' default='127.0.0.1' /><input name='port' desc='The server port' default='27017' /><input name='timeout' desc='TBD.' default='30' /><input name='user' desc='The username for authentication' /><input name='password' desc='The password for authentication' /><input name='database' desc='The database name' required='true' /><input name='collection' desc='The collection name.' required='true' />";
      array[1] = ConnectionBase.BuildSelectorXml("Delete", "");
      array[2] = "<input name='singleremove' desc='If set \"true\", the database will remove only the first matching document in the collection. Otherwise all matching documents will be removed' default='false' />";
      array[3] = ConnectionBase.BuildSuccessXml("Delete");
      array[4] = "</rsb:info>";
      return string.Concat(array);
    }

    public void Execute(ExecutionContext context)
    {
      InitializeLogging(context);
      string database = context.Of("database");
      string authDatabase = context.Of("authdatabase");
      string catalog = context.Of("mongodbcatalog");
      string collection = context.Of("collection");
      // singleremove defaults to false and reaches the request as the runner option SINGLEREMOVE.
      bool singleRemove = ConnectionBase.GetBoolOption(context, "singleremove", false);
      string selectorText = context.Of("selector");
      Log("operation: deleterecord");
      Log("database: " + database);
      Log("collection: " + collection);
      Log("singleremove: " + singleRemove);
      Log("selector: " + selectorText);
      FlushLog();
      BsonDocument selector = null;
      try
      {
        // A missing or empty selector becomes BsonDocument.Empty; selector text that fails to
        // parse goes to ThrowError with InvalidSelector.
        selector = (ConnectionBase.IsNullOrEmpty(selectorText) ? BsonDocument.Empty : BsonDocument.Parse(selectorText));
      }
      catch (OperationException ex)
      {
        ThrowError(ex, ErrorMessages.InvalidSelector);
      }
      // The connection is requested only after the selector has parsed.
      ServerSession session = GetOrCreateConnection(context);
      CommandRunner runner = new CommandRunner(session);
      runner.SetOption("singleremove", singleRemove);
      runner.SendDelete(database, authDatabase, catalog, collection, selector);
      // Success is set as soon as SendDelete returns; no reply from the server is read on this
      // path.
      SetResult(context, true);
    }
  }
}
