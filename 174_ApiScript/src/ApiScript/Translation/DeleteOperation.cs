/*
 * Accumulates deletes into one server command and sends it when results are requested. The first
 * ExecuteBatch call opens a document that names the target collection under "delete" and opens a
 * "deletes" array. Every call then adds one entry keyed by its batch index, holding the query from
 * WriteIdQuery and a limit. GetBatchResults closes the array and the document, runs the command
 * through a cursor on the command collection, and returns one result per queued delete.
 */
using System;

namespace ApiScript.Translation
{
internal sealed class DeleteOperation : OperationBase2, IUpdateWriter, IBsonWriteSink {
	public DeleteOperation(DatabaseSession session, MongoConnection connection) : base(session, connection) {
	}
	public void Execute(ExecutionRequest request, CacheEntry entry) {
		ExecuteBatch(request, entry, null);
	}
	public void ExecuteBatch(ExecutionRequest request, CacheEntry entry, ParameterList parameters) {
		bool skip = !(writer == null);
		if (!skip) {
			databaseName = SharedHelpers.ResolveName(entry.GetDeleteStatement().GetTable(), settings);
			writer = new BsonWriter(this);
			writer.BeginDocument();
			writer.BeginSimpleElement("delete", 2);
			writer.SetValue(entry.GetDeleteStatement().GetTable().GetName());
			writer.EndElement();
			writer.BeginSimpleElement("deletes", 4);
			entry.GetDeleteStatement().SetResolver(new CollectionResolver(session, settings.Database, entry.GetDeleteStatement().GetTableName()));
		}
		// Entries are keyed "0", "1", and so on by batchCount, which also sizes the result arrays.
		writer.BeginSimpleElement(string.Concat((object)batchCount), 3);
		WriteIdQuery(entry.GetDeleteStatement(), parameters);
		writer.BeginSimpleElement("limit", 1);
		// SingleRemove gives limit 1, removing at most one matching document; otherwise the limit
		// is 0, which removes every match.
		skip = !settings.SingleRemove;
		if (!skip) {
			writer.SetValue("1");
		} else {
			writer.SetValue("0");
		}
		writer.EndElement();
		writer.EndElement();
		batchCount++;
	}
	public int[] GetBatchResults() {
		FindRequest2 request;
		CursorFactory factory;
		CursorFetcher fetcher;
		int[] result;
		try {
			connection.Authenticate(databaseName);
		} catch (ServerVersionException) {
			string operation = "executeQuery";
			string message = "The database '{0}' doesn't exist.";
			object[] args = new object[1];
			args[0] = databaseName;
			throw ErrorMessages.CreateException(operation, message, args);
		}
		writer.EndElement();
		writer.EndDocument();
		request = new FindRequest2(databaseName, ProtocolConstants.CommandCollection, settings.SlaveOk);
		request.LimitValue = -1;
		request.Projection = writer;
		request.Sort = new byte[0];
		factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
		fetcher = new CursorFetcher(connection, request, factory);
		fetcher.MoveNext();
		fetcher.Close();
		results = new int[batchCount];
		errors = new System.Exception[batchCount];
		ResultInfoWriter.WriteBatchErrors(results, errors, null);
		result = results;
		return result;
	}
}
}
