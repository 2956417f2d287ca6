/*
 * Supplies documents from one collection for sampling. It runs a single query on the first
 * HasNextDocument call and then walks the result with ResultCursor2. Servers at version 5.1 or
 * later are read through BatchCursor. Older servers get a find request sent as a query message
 * that skips ahead so only the last RowScanDepth documents come back, and that reply is checked
 * with ThrowIfError.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class FindCommandCursor : ISampleSource
	{
		protected internal readonly byte[] buffer = new byte[4096];

		protected internal readonly MongoConnection connection;

		protected internal readonly string database;

		protected internal readonly string collection;

		protected internal readonly ConnectionSettings config;

		protected internal readonly ReplyReassembler session;

		protected internal readonly DocumentList<Document> options;

		private ResultCursor2 cursor;

		public FindCommandCursor(MongoConnection connection, string database, string collection) : this(connection, database, collection, new DocumentList<Document>())
		{
		}

		public FindCommandCursor(MongoConnection connection, string database, string collection, DocumentList<Document> options)
		{
			this.connection = connection;
			this.database = database;
			this.options = options;
			this.collection = collection;
			this.config = connection.GetSettings();
			this.session = connection.GetSessionState();
		}

		/// <summary>
		/// A null or empty reply counts as success. The message comes from $err, or else from a
		/// child with an empty name. Only a non-empty message throws, and code may then be empty.
		/// </summary>
		protected internal static void ThrowIfError(BsonDocumentWriter writer)
		{
			if (writer.GetDocument() == null || 0 == writer.GetDocument().Count())
			{
				return;
			}
			BsonNode codeNode = writer.GetDocument().Get(0).FindChildByName("code");
			string code = "";
			if (null != codeNode)
			{
				code = string.Concat(codeNode.Value);
			}
			BsonNode errorNode = writer.GetDocument().Get(0).FindChildByName("$err");
			string message = "";
			if (null != errorNode)
			{
				message = string.Concat(errorNode.Value);
			}
			else
			{
				BsonNode fallbackNode = writer.GetDocument().Get(0).FindChildByName("");
				if (null != fallbackNode)
				{
					message = string.Concat(fallbackNode.Value);
				}
			}
			if (!StringHelper.IsNullOrEmpty(message))
			{
				throw ErrorMessages.CreateException("SampleResultSet", "Error code: [{0}] - \"{1}\".", new object[]
				{
					code,
					message
				});
			}
		}

		protected internal ChunkList<BsonNode> ExecuteQuery()
		{
			// The options shape only the older request; the BatchCursor path takes just the
			// database and collection.
			if (this.config.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
			{
				BatchCursor batchCursor = new BatchCursor(this.connection, this.database, this.collection);
				return batchCursor.FetchNodes();
			}
			int skip = FindCommandCursor.CountSkip(this.connection, this.config, this.database, this.collection);
			QueryState state = new QueryState(null);
			state.SetFields(this.options);
			state.SetTable(QueryShape.FromName(this.collection).ToTable());
			FindCommandBase command = new FindCommandBase(null, this.config, new PathBuilder());
			command.ApplyContext(state);
			BsonDocumentWriter reply = new CommandClient(this.connection).SendQueryMessage(this.database, this.collection, command.GetRequestBytes(), command.GetResponseBytes(), skip, -this.config.RowScanDepth);
			FindCommandCursor.ThrowIfError(reply);
			return reply.GetDocument();
		}

		/// <summary>
		/// Returns 0 when type detection is off, so the scan starts at the beginning. Otherwise it
		/// runs the count command and rethrows any failure as ServerVersionException. Example:
		/// n=1500 with RowScanDepth 1000 gives skip 500, and n=800 gives 0.
		/// </summary>
		protected internal static int CountSkip(MongoConnection connection, ConnectionSettings config, string database, string collection)
		{
			if (!config.TypeDetector.IsEnabled())
			{
				return 0;
			}
			int skip = 0;
			BsonDocumentWriter reply = null;
			try
			{
				reply = new CommandClient(connection).SendCommand("count", new object[] { database, collection });
			}
			catch (Exception e)
			{
				throw new ServerVersionException(null, StringHelper.GetMessage(e), e);
			}
			BsonNode document = reply.GetDocument().Get(0);
			int total = (int)SharedHelpers.RequireNotNull(DocumentValueReader.FindNode(document, FieldPathNode.ParsePaths(new string[] { "n" }, new string[] { "n" })), "n").Value;
			if (total > config.RowScanDepth)
			{
				skip = total - config.RowScanDepth;
			}
			return skip;
		}

		/// <summary>
		/// The query runs only once. GetNextDocument needs this method called first, since cursor
		/// is null until then.
		/// </summary>
		public bool HasNextDocument()
		{
			if (null == this.cursor)
			{
				this.cursor = new ResultCursor2(this.ExecuteQuery());
			}
			return this.cursor.HasNext();
		}

		public BsonNode GetNextDocument()
		{
			return this.cursor.Next();
		}
	}
}
