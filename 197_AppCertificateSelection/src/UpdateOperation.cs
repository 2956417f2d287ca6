/*
 * Updates documents in one collection. Execute parses the update document and the selector,
 * applies the upsert and multiupdate options to a CommandRunner on the shared connection, and
 * sends the update. It then reports success through SetResult.
 */
namespace App.CertificateSelection
{
	internal class UpdateOperation : ConnectionBase, ServiceOperation
	{
		/// <summary>
		/// Declares the selector as required, and the upsert and multiupdate options as false by
		/// default.
		/// </summary>
		public string Describe()
		{
			string info = "<rsb:info desc='Executes an update against the database.'>"
			+ "<input name='server' desc='The server address' required='true' default='127.0.0.1' />"
			+ "<input name='port' desc='The server port' default='27017' />"
			+ "<input name='timeout' desc='TBD.' default='30' />"
			+ "<input name='user' desc='The username for authentication' />"
			+ "<input name='password' desc='The password for authentication' />"
			+ "<input name='database' desc='The database name' required='true' />"
			+ "<input name='collection' desc='The collection name.' required='true' />"
			+ "<input name='document' desc='The update document.' required='true' />"
			+ ConnectionBase.BuildSelectorXml("Update", "required='true'")
			+ "<input name='upsert' desc='If set \"true\", the data will insert the supplied document into the collection if no matching document is found.' default='false' />"
			+ "<input name='multiupdate' desc='If set \"true\" the data will update all matching documents in the collection, otherwise only updates the first matching document.' default='false' />"
			+ ConnectionBase.BuildSuccessXml("Update") + "</rsb:info>";
			return info;
		}
		public void Execute(ExecutionContext context)
		{
			this.InitializeLogging(context);
			string database = context.GetInput("database");
			string authDatabase = context.GetInput("authdatabase");
			string catalog = context.GetInput("mongodbcatalog");
			string collection = context.GetInput("collection");
			string documentText = context.GetInput("document");
			string selector = context.GetInput("selector");
			bool upsert = QueryOperation.GetBoolOption(context, "upsert", false);
			bool multiUpdate = QueryOperation.GetBoolOption(context, "multiupdate", false);
			this.Log("operation: aggregate");
			this.Log("database: " + database);
			this.Log("collection: " + collection);
			this.Log("document: " + documentText);
			this.Log("selector: " + selector);
			this.Log("upsert: " + upsert);
			this.Log("multiupdate: " + multiUpdate);
			this.FlushLog();
			BsonDocument update = null;
			BsonDocument query = null;
			// Unlike a query, an empty selector is not replaced by an empty document; the text
			// goes straight to Parse. Each parse failure is reported through ThrowError with its
			// own message.
			try
			{
				update = BsonDocument.Parse(documentText);
			}
			catch (OperationException ex)
			{
				this.ThrowError(ex, ErrorMessages.InvalidDocument);
			}
			try
			{
				query = BsonDocument.Parse(selector);
			}
			catch (OperationException ex)
			{
				this.ThrowError(ex, ErrorMessages.InvalidSelector);
			}
			ServerSession session = this.GetOrCreateConnection(context);
			CommandRunner runner = new CommandRunner(session);
			// The options must be set on the runner before SendUpdate, since the update is sent in
			// that call.
			runner.SetOption("upsert", upsert);
			runner.SetOption("multiupdate", multiUpdate);
			runner.SendUpdate(database, authDatabase, catalog, collection, update, query);
			// Reached only if SendUpdate returns; an exception from it propagates and no success
			// result is set.
			this.SetResult(context, true);
		}
	}
}
