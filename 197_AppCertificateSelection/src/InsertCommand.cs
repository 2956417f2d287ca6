/*
 * Inserts one or more documents. Execute reads how many indexed "documents" inputs there are and
 * parses each into a BsonDocument. It then sends them all in a single insert through a
 * CommandRunner, with continueonerror passed as a runner option.
 */
namespace App.CertificateSelection
{
  internal class InsertCommand : ConnectionBase, ServiceOperation
  {
    public string Describe()
    {
      string text = "<rsb:info desc='Executes an insert against the database.'><input name='server' desc='The server address' required='true' default='127.0.0.1' /><input name='port' desc='The server port' default='27017' /><input name='timeout' desc='TBD.' default='30' /><input name='user' desc='The username for authentication' /><input name='password' desc='The password for authentication' /><input name='database' desc='The database name' required='true' /><input name='collection' desc='The collection name.' required='true' /><input name='documents#' desc='One or more documents to insert into the collection.' required='true' /><input name='continueonerror' desc='If set &quot;true&quot;, the database will not stop processing a bulk insert if one fails' default='false' />" + ConnectionBase.BuildSuccessXml("Insert") + "</rsb:info>";
      return text;
    }

    public void Execute(ExecutionContext context)
    {
      InitializeLogging(context);
      string database = context.Of("database");
      string authDatabase = context.Of("authdatabase");
      string catalog = context.Of("mongodbcatalog");
      string collection = context.Of("collection");
      bool continueOnError = ConnectionBase.GetBoolOption(context, "continueonerror", false);
      // documentCount sizes the array below; with 0 the loop is skipped and SendInsert receives an
      // empty array.
      int documentCount = context.OS("documents");
      this.Log("operation: insertrecord");
      this.Log("database: " + database);
      this.Log("collection: " + collection);
      this.Log("continueonerror: " + continueOnError);
      this.Log("documentcount: " + documentCount);
      this.FlushLog();
      BsonDocument[] documents = new BsonDocument[documentCount];
      int index = 0;
      while (index < documentCount)
      {
        string documentText = context.Pb("documents", index);
        // Each entry is logged before it is parsed, so the log holds the text of a document that
        // fails; a parse failure goes to ThrowError with InvalidDocument.
        this.Log("document " + index + ": " + documentText);
        try
        {
          documents[index] = BsonDocument.Parse(documentText);
        }
        catch (OperationException ex)
        {
          this.ThrowError(ex, ErrorMessages.InvalidDocument);
        }
        index++;
      }
      this.FlushLog();
      // The connection is requested only after every document has parsed.
      ServerSession session = this.GetOrCreateConnection(context);
      CommandRunner runner = new CommandRunner(session);
      runner.SetOption("continueonerror", continueOnError);
      runner.SendInsert(database, authDatabase, catalog, collection, documents);
      // Success is set once the insert is sent; no server reply is inspected here.
      this.SetResult(context, true);
    }
  }
}
