/*
 * Builds MongoDB wire messages for queries, getMore and named commands, sends them over a
 * MongoConnection, and returns one of three things: a checked reply document, a raw reply stream
 * or a ResultEnumerator. Each public method creates a fresh WireMessageBuilder from the settings
 * captured at construction, writes a header and body, finalizes it and hands the builder to a new
 * MessageExchange. Where a method checks settings.MinServerVersion, servers below 5.1 get a legacy
 * OP_QUERY against the command collection and newer servers get an OP_MSG command. Methods
 * returning a BsonDocumentWriter from ExecuteWithSettings pass it through CheckReply, which turns
 * a failed ok into an exception.
 */
namespace ApiScript.Translation {

	using System;

	internal sealed class CommandClient {

		/// <summary>
		/// Read once from the connection in the constructor; every builder made here takes protocol
		/// version, compression and read preference from it.
		/// </summary>
		private ConnectionSettings settings;

		private MongoConnection connection;

		public CommandClient(MongoConnection connection) {
			this.settings = connection.GetSettings();
			this.connection = connection;
		}

		/// <summary>
		/// Opens a reply stream for a query document with an empty field selector; on 5.1+ servers
		/// only the query bytes become the OP_MSG body, so skip and limit reach only the legacy
		/// header.
		/// </summary>
		public ByteStreamBase SendQuery(string database, string collection, int skip, int limit, byte[] query) {
			ByteStreamBase stream = this.OpenQuery(database, collection, skip, limit, query, OperationBase.EmptyDocument, null);
			return stream;
		}

		/// <summary>
		/// The query body comes from the writer, so the two empty byte arrays are never read by
		/// WriteQuery when a writer is given.
		/// </summary>
		public ByteStreamBase SendQueryWithWriter(string database, string collection, int skip, int limit, BsonWriter writer) {
			ByteStreamBase stream = this.OpenQuery(database, collection, skip, limit, new byte[0], new byte[0], writer);
			return stream;
		}

		public ByteStreamBase SendQueryBytes(string database, string collection, int skip, int limit, byte[] query, byte[] fieldsSelector) {
			ByteStreamBase stream = this.OpenQuery(database, collection, skip, limit, query, fieldsSelector, null);
			return stream;
		}

		/// <summary>
		/// Issues getMore for an open cursor and returns the checked reply. Below 5.1 the getMore
		/// document travels inside an OP_QUERY to the command collection, and BuildGetMoreCommand
		/// then omits $db because that header already names the database.
		/// </summary>
		public BsonDocumentWriter SendGetMore(string database, string collection, long cursorId) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			bool legacy = this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0;
			if (legacy) {
				builder.BuildQueryHeader(database);
			} else {
				// BeginCommand must come before any header is written, because it decides
				// compression and WriteHeader reads that flag.
				builder.BeginCommand("getmore");
			}

			builder.BuildGetMoreCommand(database, collection, cursorId);
			builder.FinalizeMessage();
			BsonDocumentWriter reply = this.CheckReply(new MessageExchange(this.connection).ExecuteWithSettings(builder));
			return reply;
		}

		/// <summary>
		/// Sends isMaster offering the given compressors, always as an OP_QUERY to the admin
		/// database constant whatever the server version, and returns the checked reply.
		/// </summary>
		public BsonDocumentWriter SendIsMasterCompression(string[] compressors) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			builder.BuildQueryHeader(ProtocolConstants.AdminDatabase);
			builder.BuildIsMaster(compressors);
			builder.FinalizeMessage();
			BsonDocumentWriter reply = this.CheckReply(new MessageExchange(this.connection).ExecuteWithSettings(builder));
			return reply;
		}

		/// <summary>
		/// Same getMore message as SendGetMore, but returns the unparsed reply stream without any
		/// ok check.
		/// </summary>
		public ByteStreamBase QueryGetMore(string database, string collection, long cursorId) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			bool legacy = this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0;
			if (legacy) {
				builder.BuildQueryHeader(database);
			} else {
				builder.BeginCommand("getmore");
			}

			builder.BuildGetMoreCommand(database, collection, cursorId);
			builder.FinalizeMessage();
			ByteStreamBase stream = new MessageExchange(this.connection).OpenRequestStream(builder);
			return stream;
		}

		/// <summary>
		/// Builds a named command through PrepareCommand and returns the reply after CheckReply;
		/// the number and order of args depend on the command name.
		/// </summary>
		public BsonDocumentWriter SendCommand(string command, params object[] args) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			this.PrepareCommand(builder, command, args);
			BsonDocumentWriter reply = this.CheckReply(new MessageExchange(this.connection).ExecuteWithSettings(builder));
			return reply;
		}

		/// <summary>
		/// Like SendCommand, but the reply stream is wrapped in a CursorReplyReader and
		/// ResultEnumerator, so rows are projected onto columns as batches are read and no ok check
		/// happens here.
		/// </summary>
		public ResultEnumerator OpenCursor(string command, FieldPathNode[] columns, params object[] args) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			this.PrepareCommand(builder, command, args);
			ResultEnumerator result = new ResultEnumerator(new CursorReplyReader(this.connection, new MessageExchange(this.connection).OpenRequestStream(builder)), columns);
			return result;
		}

		/// <summary>
		/// Sends an already serialized operation document. On 5.1+ servers the request's first
		/// element name decides compression and the bytes become the OP_MSG body. Below 5.1 the
		/// same bytes are the OP_QUERY query, with an empty field selector, sent to the command
		/// collection of database.
		/// </summary>
		public BsonDocumentWriter SendRawCommand(string database, OperationBase operation) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			bool legacy = this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0;
			if (!legacy) {
				byte[] request = operation.GetRequestBytes();
				builder.BeginRawCommand(request);
				builder.WriteQueryBody(request);
			} else {
				builder.BuildQueryHeader(database);
				builder.WriteQueryDocuments(operation.GetRequestBytes(), OperationBase.EmptyDocument);
			}

			builder.FinalizeMessage();
			BsonDocumentWriter reply = this.CheckReply(new MessageExchange(this.connection).ExecuteWithSettings(builder));
			return reply;
		}

		/// <summary>
		/// Cursor counterpart of SendRawCommand: it builds the identical message, but the reply
		/// stream feeds a ResultEnumerator instead of being checked up front.
		/// </summary>
		public ResultEnumerator OpenRawCursor(string database, OperationBase operation, FieldPathNode[] columns) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			bool legacy = this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0;
			if (!legacy) {
				byte[] request = operation.GetRequestBytes();
				builder.BeginRawCommand(request);
				builder.WriteQueryBody(request);
			} else {
				builder.BuildQueryHeader(database);
				builder.WriteQueryDocuments(operation.GetRequestBytes(), OperationBase.EmptyDocument);
			}

			builder.FinalizeMessage();
			ResultEnumerator result = new ResultEnumerator(new CursorReplyReader(this.connection, new MessageExchange(this.connection).OpenRequestStream(builder)), columns);
			return result;
		}

		/// <summary>
		/// Always a legacy OP_QUERY on database.collection with skip, limit and field selector,
		/// whatever the server version; the reply is checked before return.
		/// </summary>
		public BsonDocumentWriter SendQueryMessage(string database, string collection, byte[] query, byte[] fieldsSelector, int skip, int limit) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			builder.WriteCollectionHeader(database, collection, skip, limit);
			builder.WriteQueryDocuments(query, fieldsSelector);
			builder.FinalizeMessage();
			BsonDocumentWriter reply = this.CheckReply(new MessageExchange(this.connection).ExecuteWithSettings(builder));
			return reply;
		}

		/// <summary>
		/// Same OP_QUERY as SendQueryMessage, returned through ExecuteStreamed as a BsonTreeWriter
		/// without the ok check.
		/// </summary>
		public BsonTreeWriter BuildQueryMessage(string database, string collection, byte[] query, byte[] fieldsSelector, int skip, int limit) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			builder.WriteCollectionHeader(database, collection, skip, limit);
			builder.WriteQueryDocuments(query, fieldsSelector);
			builder.FinalizeMessage();
			BsonTreeWriter reply = new MessageExchange(this.connection).ExecuteStreamed(builder);
			return reply;
		}

		/// <summary>
		/// Legacy OP_GET_MORE asking for batchSize more documents from cursorId; it does not depend
		/// on the server version.
		/// </summary>
		public BsonTreeWriter BuildGetMoreMessage(string database, string collection, int batchSize, long cursorId) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			builder.WriteGetMoreHeader(database, collection, batchSize, cursorId);
			builder.FinalizeMessage();
			BsonTreeWriter reply = new MessageExchange(this.connection).ExecuteStreamed(builder);
			return reply;
		}

		/// <summary>
		/// Same OP_GET_MORE as BuildGetMoreMessage, but it passes the caller's requestId to
		/// OpenRequestStreamWithId and returns the raw stream.
		/// </summary>
		public ByteStreamBase SendQueryBatch(string database, string collection, int batchSize, long cursorId, int requestId) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			builder.WriteGetMoreHeader(database, collection, batchSize, cursorId);
			builder.FinalizeMessage();
			ByteStreamBase stream = new MessageExchange(this.connection).OpenRequestStreamWithId(builder, requestId);
			return stream;
		}

		private ByteStreamBase OpenQuery(string database, string collection, int skip, int limit, byte[] query, byte[] fieldsSelector, BsonWriter writer) {
			WireMessageBuilder builder = new WireMessageBuilder(this.settings);
			this.WriteQuery(database, collection, skip, limit, query, fieldsSelector, writer, builder);
			ByteStreamBase stream = new MessageExchange(this.connection).OpenRequestStream(builder);
			return stream;
		}

		/// <summary>
		/// Writes a complete query message into builder and finalizes it. On 5.1+ servers the body
		/// is the writer's document when one is given, otherwise the raw query bytes. Below 5.1 a
		/// namespace header carrying skip and limit comes first. It is followed either by the
		/// writer's content or by the query and field selector documents.
		/// </summary>
		private void WriteQuery(string database, string collection, int skip, int limit, byte[] query, byte[] fieldsSelector, BsonWriter writer, WireMessageBuilder builder) {
			bool legacy = this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0;
			if (!legacy) {
				if (writer != null) {
					builder.BeginWriterCommand(writer);
					builder.WriteBsonFields(writer);
				} else {
					builder.BeginRawCommand(query);
					builder.WriteQueryBody(query);
				}
			} else {
				builder.WriteCollectionHeader(database, collection, skip, limit);
				if (writer != null) {
					builder.WriteFieldSelector(writer);
				} else {
					builder.WriteQueryDocuments(query, fieldsSelector);
				}
			}

			builder.FinalizeMessage();
		}

		/// <summary>
		/// Fills builder with the header and body for one named command and finalizes it. Below
		/// 5.1, args[0] must exist and serves as the OP_QUERY database, even for commands like
		/// hello that otherwise take no arguments. Names match ignoring case, and any name not
		/// listed throws UnsupportedCommandException.
		/// </summary>
		private void PrepareCommand(WireMessageBuilder builder, string command, params object[] args) {
			bool legacy = this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0;
			if (legacy) {
				SharedHelpers.RequireEqual<bool>(args.Length > 0, true, "args.length>0");
				builder.BuildQueryHeader((string)args[0]);
			} else {
				builder.BeginCommand(command);
			}

			if (StringHelper.EqualsIgnoreCase(command, "hello")) {
				builder.BuildHello();
			} else if (StringHelper.EqualsIgnoreCase(command, "count")) {
				// count expects exactly [database, collection]; any other length fails in
				// RequireEqual before the body is written.
				SharedHelpers.RequireEqual<int>(args.Length, 2, "args.length");
				builder.BuildCount((string)args[0], (string)args[1]);
			} else if (StringHelper.EqualsIgnoreCase(command, "listCollections")) {
				SharedHelpers.RequireEqual<int>(args.Length, 1, "args.length");
				SharedHelpers.RequireNotNull<object>(args[0], "database");
				builder.BuildListCollections((string)args[0]);
			} else if (StringHelper.EqualsIgnoreCase(command, "createCollections")) {
				SharedHelpers.RequireEqual<int>(args.Length, 3, "args.length");
				SharedHelpers.RequireNotNull<object>(args[0], "database");
				SharedHelpers.RequireNotNull<object>(args[1], "tableName");
				SharedHelpers.RequireNotNull<object>(args[2], "columnDefinitions");
				if (args[2] is DocumentList<ColumnDefinition>) {
					builder.BuildCreateCollection((string)args[0], (string)args[1], (DocumentList<ColumnDefinition>)args[2]);
				}
			} else if (StringHelper.EqualsIgnoreCase(command, "buildinfo")) {
				builder.BuildBuildInfo();
			} else if (StringHelper.EqualsIgnoreCase(command, "listDatabases")) {
				builder.BuildListDatabases();
			} else if (StringHelper.EqualsIgnoreCase(command, "sqlgetschema")) {
				SharedHelpers.RequireEqual<int>(args.Length, 2, "sqlgetschema.args.length");
				SharedHelpers.RequireNotNull<object>(args[0], "sqlgetschema.database");
				SharedHelpers.RequireNotNull<object>(args[1], "sqlgetschema.collection");
				builder.BuildSqlGetSchema((string)args[0], (string)args[1]);
			} else if (StringHelper.EqualsIgnoreCase(command, "SqlGetResultSchema")) {
				SharedHelpers.RequireEqual<int>(args.Length, 2, "sqlgetresultschema.args.length");
				SharedHelpers.RequireNotNull<object>(args[0], "sqlgetresultschema.database");
				SharedHelpers.RequireNotNull<object>(args[1], "sqlgetresultschema.query");
				builder.BuildSqlGetResultSchema((string)args[0], (string)args[1]);
			} else {
				throw new UnsupportedCommandException("The command " + command + " is not supported.");
			}

			builder.FinalizeMessage();
		}

		/// <summary>
		/// Validates the first document of a command reply. A reply without an ok field is returned
		/// unchanged. Otherwise ok must equal int 1 or double 1.0; if it does not, the code and
		/// errmsg fields, both required non-null, are formatted into an exception. Example: {ok: 0,
		/// code: 13, errmsg: "denied"} gives the template Error code: [{0}] - "{1}" filled with 13
		/// and denied.
		/// </summary>
		private BsonDocumentWriter CheckReply(BsonDocumentWriter reply) {
			string[] paths = new string[] {
				"ok",
				"code",
				"errmsg"
			};
			string[] names = new string[] {
				"ok",
				"code",
				"errmsg"
			};
			FieldPathNode[] fields = FieldPathNode.ParseNodeArray(paths, names);
			// An empty reply is rejected before ItemAt(0) is read.
			SharedHelpers.RequireEqual<bool>(true, reply.GetDocument().Size() > 0, "document.size");
			BsonNode document = reply.GetDocument().ItemAt(0);
			BsonNode okNode = DocumentValueReader.FindNode(document, fields[0]);
			if (okNode == null) {
				return reply;
			}

			// A mismatch from RequireOneOf surfaces as ArgumentException, which is caught only to
			// switch to the server error path below.
			try {
				SharedHelpers.RequireOneOf<object>(okNode.Value, "ok", new object[] {
					1,
					1d
				});
			} catch (ArgumentException) {
				string message = (string)SharedHelpers.RequireNotNull<object>(DocumentValueReader.FindNode(document, fields[2]).Value, "errmsg");
				object code = SharedHelpers.RequireNotNull<object>(DocumentValueReader.FindNode(document, fields[1]).Value, "code");
				throw new Exception(ErrorMessages.Format("Error code: [{0}] - \"{1}\".", new object[] {
					code,
					message
				}));
			}

			return reply;
		}
	}
}
