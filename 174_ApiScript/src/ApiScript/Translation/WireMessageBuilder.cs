/*
 * Serializes one MongoDB wire protocol message into a byte buffer: a legacy OP_QUERY or
 * OP_GET_MORE header, or an OP_MSG header, followed by command or query documents. Callers write a
 * header, then body documents, then call FinalizeMessage. That call patches the total length into
 * the first four bytes and, when compression was chosen, replaces the body with an OP_COMPRESSED
 * payload. The Begin methods decide compression before writing the header, because WriteHeader
 * picks the compressed layout from that flag. The Build methods append complete BSON command
 * documents whose fields depend on the server version and read preference in settings.
 */
namespace ApiScript.Translation {

	using System;

	internal sealed class WireMessageBuilder : MessageWriterBase {

		private ConnectionSettings settings;

		/// <summary>
		/// Total byte count of the finished message, set by FinalizeMessage.
		/// </summary>
		private int messageLength;

		private byte[] buffer;

		/// <summary>
		/// Opcode of the last header written; BuildGetMoreCommand checks it to see whether an
		/// OP_QUERY namespace already names the database.
		/// </summary>
		private int opCode;

		private CompressionCodec codec;

		private bool compress;

		private Utf8StringWriter writer = new Utf8StringWriter();

		/// <summary>
		/// Offset where compressed content starts, set by WriteHeader in compressed mode;
		/// FinalizeMessage treats -1 as nothing to compress.
		/// </summary>
		private int compressStart = -1;

		public WireMessageBuilder(ConnectionSettings settings) {
			this.settings = settings;
		}

		public byte[] GetBuffer() {
			byte[] data = SharedHelpers.RequireNotNull<byte[]>(this.buffer, "buffer");
			return data;
		}

		public int GetMessageLength() {
			return this.messageLength;
		}

		public int GetPaddingSize() {
			return 0;
		}

		/// <summary>
		/// OP_QUERY (opcode 2004) header: flags add 4 for SlaveOk and 16 for NoCursorTimeout, then
		/// come the namespace database.collection, skip and limit. Example: both settings on give
		/// flags 20.
		/// </summary>
		public void WriteCollectionHeader(string database, string collection, int skip, int limit) {
			this.WriteHeader(2004);
			int flags = 0;
			if (this.settings.SlaveOk) {
				flags |= 4;
			}

			if (this.settings.NoCursorTimeout) {
				flags |= 16;
			}

			this.writer.WriteInt32(flags);
			this.writer.WriteString(database + "." + collection);
			this.writer.WriteInt32(skip);
			this.writer.WriteInt32(limit);
		}

		/// <summary>
		/// Query, then field selector, both already serialized BSON and both required non-null.
		/// </summary>
		public void WriteQueryDocuments(byte[] query, byte[] fieldsSelector) {
			SharedHelpers.RequireNotNull<byte[]>(query, "query");
			SharedHelpers.RequireNotNull<byte[]>(fieldsSelector, "fieldsSelector");
			this.writer.WriteBytes(query);
			this.writer.WriteBytes(fieldsSelector);
		}

		public void WriteFieldSelector(BsonWriter bsonWriter) {
			SharedHelpers.RequireNotNull<BsonWriter>(bsonWriter, "bsonWriter");
			bsonWriter.CopyTo(this.writer);
		}

		public void WriteQueryBody(byte[] query) {
			SharedHelpers.RequireNotNull<byte[]>(query, "query");
			this.writer.WriteBytes(query);
		}

		public void WriteBsonFields(BsonWriter bsonWriter) {
			SharedHelpers.RequireNotNull<BsonWriter>(bsonWriter, "bsonWriter");
			bsonWriter.CopyTo(this.writer);
		}

		/// <summary>
		/// In compressed mode everything after compressStart is compressed and the header bytes
		/// before it are kept. Example: a 25-byte header (16-byte standard header, original opcode,
		/// uncompressed size, compressor id) and a 125-byte draft give 100 compressed bytes. The
		/// new total length is written at offset 0 and 100 at offset 20, the uncompressed-size
		/// field.
		/// </summary>
		public void FinalizeMessage() {
			if (this.compress && this.compressStart != -1) {
				byte[] message = this.writer.ToArray();
				byte[] compressed = this.codec.Compress(message, this.compressStart, message.Length - this.compressStart);
				this.writer.Reset();
				this.writer.Write(message, 0, this.compressStart);
				this.writer.WriteBytes(compressed);
				this.buffer = this.writer.ToArray();
				this.messageLength = this.writer.GetLength();
				LittleEndianWriter.PutInt32(this.buffer, 0, this.messageLength);
				LittleEndianWriter.PutInt32(this.buffer, 20, message.Length - this.compressStart);
				// Clearing the compressed state means a later finalize on this builder takes the
				// plain path.
				this.compressStart = -1;
				this.compress = false;
			} else {
				this.buffer = this.writer.ToArray();
				this.messageLength = this.writer.GetLength();
				LittleEndianWriter.PutInt32(this.buffer, 0, this.messageLength);
			}
		}

		/// <summary>
		/// $db is written as the admin database constant, and only for 5.1+ servers; read
		/// preference is appended only when set.
		/// </summary>
		public void BuildListDatabases() {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("listDatabases", 16);
			command.SetValue("1");
			command.EndElement();
			if (this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
				command.BeginSimpleElement("$db", 2);
				command.SetValue(ProtocolConstants.AdminDatabase);
				command.EndElement();
			}

			if (!StringHelper.IsNullOrEmpty(this.settings.ReadPreference)) {
				OperationBase.AppendReadPreference(command, this.settings.ReadPreference, this.settings.ReadPreferenceTags);
			}

			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		public void BuildBuildInfo() {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("buildinfo", 1);
			command.SetValue("1");
			command.EndElement();
			this.AppendDatabase(command, null);
			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		/// <summary>
		/// nameOnly and authorizedCollections are added only for server major version 4 or later,
		/// with nameOnly true from 4.0 on.
		/// </summary>
		public void BuildListCollections(string database) {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("listCollections", 1);
			command.SetValue("1");
			command.EndElement();
			if (this.settings.MinServerVersion.Major >= 4) {
				command.BeginSimpleElement("nameOnly", 8);
				if (this.settings.MinServerVersion.CompareTo(ServerVersion.Version4_0) < 0) {
					command.SetValue(false);
				} else {
					command.SetValue(true);
				}

				command.EndElement();
				command.BeginSimpleElement("authorizedCollections", 8);
				command.SetValue(true);
				command.EndElement();
			}

			this.AppendDatabase(command, database);
			if (!StringHelper.IsNullOrEmpty(this.settings.ReadPreference)) {
				OperationBase.AppendReadPreference(command, this.settings.ReadPreference, this.settings.ReadPreferenceTags);
			}

			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		/// <summary>
		/// Builds create with a $jsonSchema validator. Every column name goes into the required
		/// array under keys 0, 1, ..., and each column gets a properties entry with its mapped
		/// bsonType, plus maxLength when ColumnSize is non-empty. Example: columns id and name,
		/// with ColumnSize "50" on name only, give required [id, name] and a maxLength only under
		/// name.
		/// </summary>
		public void BuildCreateCollection(string database, string collection, DocumentList<ColumnDefinition> columns) {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("create", 2);
			command.SetValue(collection);
			command.EndElement();
			command.BeginSimpleElement("validator", 3);
			command.BeginSimpleElement("$jsonSchema", 3);
			command.BeginSimpleElement("bsonType", 2);
			command.SetValue("object");
			command.EndElement();
			command.BeginSimpleElement("required", 4);
			for (int i = 0; i < columns.Count(); i++) {
				ColumnDefinition column = columns.Get(i);
				command.BeginSimpleElement(i + "", 2);
				command.SetValue(column.Name);
				command.EndElement();
			}

			command.EndElement();
			command.BeginSimpleElement("properties", 3);
			ElementEnumerator<ColumnDefinition> enumerator = columns.Enumerate();
			try {
				while (enumerator.MoveNext()) {
					ColumnDefinition column = enumerator.Current;
					command.BeginSimpleElement(column.Name, 3);
					command.BeginSimpleElement("bsonType", 2);
					command.SetValue(SharedHelpers.MapSqlTypeToBsonType(column.DataType));
					command.EndElement();
					if (!StringHelper.IsNullOrEmpty(column.ColumnSize)) {
						command.BeginSimpleElement("maxLength", 16);
						command.SetValue(column.ColumnSize);
						command.EndElement();
					}

					command.EndElement();
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			// Closes properties, $jsonSchema and validator, in that order.
			command.EndElement();
			command.EndElement();
			command.EndElement();
			this.AppendDatabase(command, database);
			if (!StringHelper.IsNullOrEmpty(this.settings.ReadPreference)) {
				OperationBase.AppendReadPreference(command, this.settings.ReadPreference, this.settings.ReadPreferenceTags);
			}

			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		/// <summary>
		/// $db is written whatever the server version, unlike the commands that go through
		/// AppendDatabase.
		/// </summary>
		public void BuildSqlGetSchema(string database, string collection) {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("sqlGetSchema", 2);
			command.SetValue(collection);
			command.EndElement();
			command.BeginSimpleElement("$db", 2);
			command.SetValue(database);
			command.EndElement();
			if (!StringHelper.IsNullOrEmpty(this.settings.ReadPreference)) {
				OperationBase.AppendReadPreference(command, this.settings.ReadPreference, this.settings.ReadPreferenceTags);
			}

			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		public void BuildSqlGetResultSchema(string database, string query) {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("sqlGetResultSchema", 16);
			command.SetValue(1);
			command.EndElement();
			command.BeginSimpleElement("query", 2);
			command.SetValue(query);
			command.EndElement();
			command.BeginSimpleElement("schemaVersion", 16);
			command.SetValue(1);
			command.EndElement();
			command.BeginSimpleElement("$db", 2);
			command.SetValue(database);
			command.EndElement();
			if (!StringHelper.IsNullOrEmpty(this.settings.ReadPreference)) {
				OperationBase.AppendReadPreference(command, this.settings.ReadPreference, this.settings.ReadPreferenceTags);
			}

			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		public void BuildHello() {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("hello", 16);
			command.SetValue("1");
			command.EndElement();
			this.AppendDatabase(command, null);
			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		public void BuildCount(string database, string collection) {
			BsonWriter command = new BsonWriter(null);

			command.BeginDocument();
			command.BeginSimpleElement("count", 2);
			command.SetValue(collection);
			command.EndElement();
			this.AppendDatabase(command, database);
			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		/// <summary>
		/// OP_GET_MORE (opcode 2005): a zero reserved int, the namespace, the number of documents
		/// to return and the 64-bit cursor id.
		/// </summary>
		public void WriteGetMoreHeader(string database, string collection, int batchSize, long cursorId) {
			this.WriteHeader(2005);
			this.writer.WriteInt32(0);
			this.writer.WriteString(database + "." + collection);
			this.writer.WriteInt32(batchSize);
			this.writer.WriteInt64(cursorId);
		}

		/// <summary>
		/// batchSize is sent only for a positive PageSize, and $db is left out after an OP_QUERY
		/// header (2004), whose namespace already names the database.
		/// </summary>
		public void BuildGetMoreCommand(string database, string collection, long cursorId) {
			BsonWriter command = new BsonWriter(null);

			command.BeginDocument();
			command.BeginSimpleElement("getMore", 18);
			command.SetValue(cursorId);
			command.EndElement();
			command.BeginSimpleElement("collection", 2);
			command.SetValue(collection);
			command.EndElement();
			if (this.settings.PageSize > 0) {
				command.BeginSimpleElement("batchSize", 16);
				command.SetValue(this.settings.PageSize);
				command.EndElement();
			}

			if (this.opCode != 2004) {
				command.BeginSimpleElement("$db", 2);
				command.SetValue(database);
				command.EndElement();
			}

			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		/// <summary>
		/// compression is a BSON array of the offered compressor names keyed 0, 1, ...; an empty
		/// compressors array sends an empty array.
		/// </summary>
		public void BuildIsMaster(string[] compressors) {
			BsonWriter command = new BsonWriter(null);
			command.BeginDocument();
			command.BeginSimpleElement("isMaster", 1);
			command.SetValue("1");
			command.EndElement();
			command.BeginSimpleElement("compression", 4);
			for (int i = 0; i < compressors.Length; i++) {
				command.BeginSimpleElement(i + "", 2);
				command.SetValue(compressors[i]);
				command.EndElement();
			}

			command.EndElement();
			command.EndDocument();
			this.writer.Write(command.ToByteArray(), 0, command.GetTotalLength());
		}

		/// <summary>
		/// Legacy command form: an OP_QUERY on the command collection of database with skip 0 and
		/// limit -1.
		/// </summary>
		public void BuildQueryHeader(string database) {
			this.WriteCollectionHeader(database, ProtocolConstants.CommandCollection, 0, -1);
		}

		/// <summary>
		/// OP_MSG (opcode 2013) header followed by zero flag bits and section kind 0, so the next
		/// document written is the body section.
		/// </summary>
		public void WriteMsgHeader() {
			this.WriteHeader(2013);
			this.writer.WriteInt32(0);
			this.writer.WriteByte(0);
		}

		/// <summary>
		/// When compression is configured, it is enabled unless the command name is in
		/// UncompressibleCommands, matched ignoring case. This must precede WriteMsgHeader so the
		/// header layout follows the decision.
		/// </summary>
		public void BeginCommand(string command) {
			if (this.settings.Compression != CompressionKind.None) {
				this.compress = !StringHelper.ContainsIgnoreCase(UncompressibleCommands, command);
			}

			this.WriteMsgHeader();
		}

		/// <summary>
		/// Same as BeginCommand, with the name read from the first element of the serialized
		/// document.
		/// </summary>
		public void BeginRawCommand(byte[] document) {
			if (this.settings.Compression != CompressionKind.None) {
				this.compress = !StringHelper.ContainsIgnoreCase(UncompressibleCommands, WireMessageBuilder.ReadCommandName(document));
			}

			this.WriteMsgHeader();
		}

		public void BeginWriterCommand(BsonWriter bsonWriter) {
			if (this.settings.Compression != CompressionKind.None) {
				this.compress = !StringHelper.ContainsIgnoreCase(UncompressibleCommands, WireMessageBuilder.ReadCommandName(bsonWriter.ToByteArray()));
			}

			this.WriteMsgHeader();
		}

		/// <summary>
		/// On 5.1+ servers writes $db. A null or empty database falls back to AuthDatabase, then
		/// Database, then the admin database constant. Below 5.1 nothing is written.
		/// </summary>
		private void AppendDatabase(BsonWriter command, string database) {
			if (this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
				if (StringHelper.IsNullOrEmpty(database)) {
					if (StringHelper.IsNullOrEmpty(this.settings.AuthDatabase)) {
						database = this.settings.Database;
					} else {
						database = this.settings.AuthDatabase;
					}

					if (StringHelper.IsNullOrEmpty(database)) {
						database = ProtocolConstants.AdminDatabase;
					}
				}

				command.BeginSimpleElement("$db", 2);
				command.SetValue(database);
				command.EndElement();
			}
		}

		/// <summary>
		/// Writes the 16-byte standard header with a zero length placeholder that FinalizeMessage
		/// patches. Compressed mode writes opcode 2012 instead, then the real opcode, a zero
		/// uncompressed-size placeholder and the compressor id byte, and records where compressed
		/// content starts. The codec is created once per builder.
		/// </summary>
		private void WriteHeader(int operation) {
			if (!this.compress) {
				this.writer.WriteInt32(0);
				this.writer.WriteInt32(-1);
				this.writer.WriteInt32(0);
				this.writer.WriteInt32(operation);
			} else {
				this.writer.WriteInt32(0);
				this.writer.WriteInt32(-1);
				this.writer.WriteInt32(0);
				this.writer.WriteInt32(2012);
				this.writer.WriteInt32(operation);
				this.writer.WriteInt32(0);
				int compressor = (int)this.settings.Compression;
				this.writer.WriteByte(compressor);
				this.compressStart = this.writer.GetLength();
				if (this.codec == null) {
					this.codec = new CompressionCodec(compressor);
				}
			}

			this.opCode = operation;
		}

		/// <summary>
		/// Reads the first element name of a BSON document by skipping the 4-byte length and 1-byte
		/// type, then reading up to the terminating zero. Returns null for documents of 5 bytes or
		/// fewer and an empty string when no terminator follows.
		/// </summary>
		private static string ReadCommandName(byte[] document) {
			int start = 5;
			int end = start;
			if (document.Length <= start) {
				return null;
			}

			for (int i = start; i < document.Length; i++) {
				if (document[i] == 0) {
					end = i;
					break;
				}
			}

			return StringHelper.DecodeUtf8(document, start, end - start);
		}

		/// <summary>
		/// Commands listed here are never compressed; the match ignores case.
		/// </summary>
		private static string[] UncompressibleCommands = new string[] {
			"hello",
			"isMaster",
			"authenticate",
			"saslStart",
			"saslContinue",
			"getnonce",
			"createUser",
			"updateUser",
			"copydbgetnonce",
			"copydbsaslstart",
			"copydb"
		};
	}
}
