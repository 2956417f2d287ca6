/*
 * Serves the server side of a client/server wire protocol over one IConnection: it builds the
 * greeting packet, reads the client's handshake reply to authenticate and select a database, and
 * turns each later request into response packets. ExecuteRequest hands the request to
 * DispatchCommand, which switches on the command code and returns one result object or an array of
 * them; ExecuteRequest then maps each object to OK, EOF, error, result-set, field-list or prepare
 * packets and gathers them in a PacketSink. Per-connection state lives in fields: the current
 * database and catalog, the client's capability bits, the auth plugin name, the prepared
 * statements and a cancel flag that Cancel sets under a lock. Charset ids for encoding come from
 * the connection's server variables, which ReadHandshakeResponse fills from the client's reply.
 */
using System;
using System.IO;
using NetSuiteConnector;

namespace NetSuiteConnector
{
	internal sealed class ProtocolHandler : ProtocolBase
	{
		/// <summary>
		/// Required; the constructor throws when it is null, and every permission check, lookup and
		/// notification goes through it.
		/// </summary>
		private IConnection connection;
		/// <summary>
		/// Prepared statements owned by this handler, searched by id in FindPreparedStatement;
		/// added only when preparing succeeds and removed by the close command.
		/// </summary>
		private ObjectList preparedStatements;
		/// <summary>
		/// Capability bits the client sent in its handshake reply; zero until ReadHandshakeResponse
		/// runs.
		/// </summary>
		private int clientCapabilities;
		private string userName;
		/// <summary>
		/// Starts as ProtocolBase.P, the same name BuildHandshakePacket announces, and is replaced
		/// only when the client names a plugin IsSupportedAuthPlugin accepts.
		/// </summary>
		private string authPluginName;
		/// <summary>
		/// Set only by ChangeDatabase; used as the default database for parsing, permission checks
		/// and column-definition schema names.
		/// </summary>
		private string currentDatabase;
		private string currentCatalog;
		internal ByteReader currentRequest;
		/// <summary>
		/// Set by Cancel, cleared at the start of each ExecuteRequest and by the streaming row loop
		/// once it has acted on it.
		/// </summary>
		private bool cancelled;
		private bool sslEnabled;
		/// <summary>
		/// Prebuilt packet that BuildStatusPacket returns when writing fails; the same static array
		/// is handed out each time.
		/// </summary>
		private static byte[] FallbackOkPacket = new byte[]
		{
			7,
			0,
			0,
			2,
			0,
			0,
			0,
			2,
			0,
			0,
			0
		};
		/// <summary>
		/// Prebuilt packet that BuildErrorPacket returns when writing fails.
		/// </summary>
		private static byte[] FallbackErrorPacket = new byte[]
		{
			10,
			0,
			0,
			1,
			(byte)'ÿ',
			(byte)'\x0017',
			4,
			(byte)'#',
			(byte)'0',
			(byte)'8',
			(byte)'S',
			(byte)'0',
			(byte)'1',
			0
		};
		public static string WildcardSingle = "_";
		public static string WildcardMany = "%";
		/// <summary>
		/// Operation names passed to connection.I for permission checks; GetOperationName picks one
		/// per statement.
		/// </summary>
		private static string OperationSelect = "SELECT";
		private static string OperationInsert = "INSERT";
		private static string OperationUpdate = "UPDATE";
		private static string OperationDelete = "DELETE";
		private static string OperationMetadata = "METADATA";
		/// <summary>
		/// Charsets used when a name lookup fails (Latin1) and for the handshake's server string
		/// and announced charset.
		/// </summary>
		private static Charset Utf8Charset = Charset.P("utf8");
		private static Charset Latin1Charset = Charset.P("latin1");
		public ProtocolHandler(bool enableSsl, IConnection connection)
		{
			// A null connection is rejected with code 3 before any field is set.
			bool missing = connection == null;
			if (missing)
			{
				throw new ProtocolException(3, MessageFormatter.K("The connection cannot be null.", new object[0]));
			}
			this.connection = connection;
			this.preparedStatements = new ObjectList();
			this.currentCatalog = null;
			this.clientCapabilities = 0;
			this.userName = null;
			this.authPluginName = ProtocolBase.P;
			this.currentDatabase = null;
			this.currentRequest = null;
			this.cancelled = false;
			this.sslEnabled = enableSsl;
		}
		public int GetCapabilities()
		{
			int capabilities = this.clientCapabilities;
			return capabilities;
		}
		public void Cancel()
		{
			ProtocolHandler target;
			// Locks on this, the same monitor ExecuteRequest and the streaming row loop use when
			// they clear the flag.
			System.Threading.Monitor.Enter(target = this);
			try
			{
				this.cancelled = true;
			}
			finally
			{
				System.Threading.Monitor.Exit(target);
			}
		}
		public ByteReader CreateReader(byte[] data)
		{
			// Readers are built with the result charset, so text in the request is decoded with
			// the charset chosen from the server variables.
			int charset = this.GetResultCharsetId();
			ByteReader reader = ByteReader.q(data, charset);
			return reader;
		}
		public byte[] ExecuteRequest(byte sequence, ByteReader request)
		{
			// Clearing the flag first means a Cancel that arrived between requests does not stop
			// this one.
			this.currentRequest = request;
			lock (this)
			{
				this.cancelled = false;
			}
			Response error = null;
			int charset = this.GetResultCharsetId();
			object result = null;
			try
			{
				// A Response returned by dispatch is treated as the error to send; an exception
				// here (for example while reading the command code, which happens outside
				// DispatchCommand's own try) becomes a Response.d error.
				result = this.DispatchCommand(this.currentRequest, charset);
				bool isError = result is Response;
				if (isError)
				{
					error = (Response)result;
				}
			}
			catch (Exception ex)
			{
				error = Response.d.U(ErrorFormatter.O(ex));
			}
			bool succeeded = error == null;
			if (succeeded)
			{
				try
				{
					object[] results;
					// A multi-statement query yields an array; every other result is wrapped so a
					// single loop writes both cases.
					bool isArray = result is object[];
					if (isArray)
					{
						results = (object[])result;
					}
					else
					{
						results = new object[]
						{
							result
						};
					}
					PacketSink sink = new PacketSink(this.connection);
					// Held in a one-element array so WriteResultSetPackets can advance it across
					// all its packets; the loop then adds one per item. Example: a result set with
					// 2 columns and 3 rows starting at 1 uses 1 to 8 (header, two columns, EOF,
					// three rows, EOF) and the next item starts at 9.
					byte[] sequenceHolder = new byte[]
					{
						sequence
					};
					for (int index = 0; index < results.Length; index++)
					{
						// Every item except the last is sent with the more-results flag so the
						// client keeps reading.
						bool moreResults = index + 1 < results.Length;
						object item = results[index];
						// Each item is reported through NotifyResponse before its packets are
						// built.
						this.NotifyResponse(item);
						if (item is OkResponse)
						{
							sink.Ao(this.BuildResponsePacket(sequenceHolder[0], (OkResponse)item, moreResults));
						}
						else if (item is OkPacket)
						{
							OkPacket eof = (OkPacket)item;
							sink.Ao(this.BuildEofPacket(sequenceHolder[0], eof.Y(), eof.B(), moreResults));
						}
						else if (item is ResultSet)
						{
							ResultSet resultSet = (ResultSet)item;
							this.WriteResultSetPackets(sink, sequenceHolder, resultSet, moreResults);
						}
						else if (item is FieldList)
						{
							FieldList fields = (FieldList)item;
							this.WriteFieldList(sink, sequenceHolder[0], fields, moreResults);
						}
						else if (item is Response)
						{
							sink.Ao(this.BuildErrorPacket(sequenceHolder[0], (Response)item));
						}
						else if (item is PrepareResult)
						{
							this.WriteResultSet(sink, sequenceHolder[0], (PrepareResult)item, moreResults);
						}
						// An item that matches none of the branches writes nothing but still uses
						// up a sequence number.
						sequenceHolder[0]++;
					}
					byte[] output = sink.g();
					// When no item produced a packet, null is returned rather than an empty array.
					return (output.Length == 0) ? null : output;
				}
				catch (ProtocolException ex)
				{
					// A failure while building packets discards everything written so far and
					// falls through to a single error packet.
					error = Response.c.U(ErrorFormatter.O(ex));
				}
				catch (IOException ex)
				{
					error = Response.c.U(ErrorFormatter.O(ex));
				}
			}
			bool isResultSet = result is ResultSet;
			if (isResultSet)
			{
				((ResultSet)result).a();
			}
			bool noError = error == null;
			if (noError)
			{
				error = Response.d;
			}
			// The final error is reported the same way as successful items before being encoded
			// with the request's own sequence number.
			this.NotifyResponse(error);
			return this.BuildErrorPacket(sequence, error);
		}
		public void ReadPacketHeader(byte[] data, int[] header)
		{
			PacketReader reader = new PacketReader(data);
			ServerVariables variables = this.GetVariables();
			try
			{
				// The value read first is treated as the packet length and checked against the
				// limit stored under ServerVariables.cox, the variable ReadHandshakeResponse fills
				// with the client's maximum packet size.
				int length = reader.h();
				long maxLength = variables.P(ServerVariables.cox, 0);
				bool invalid = length < 0 || (long)length > maxLength;
				if (invalid)
				{
					throw new ProtocolException(1, MessageFormatter.K("Invalid packet size.", new object[0]));
				}
				int packetSequence = reader.q();
				header[0] = length;
				header[1] = packetSequence;
			}
			catch (Exception ex)
			{
				// Catches its own size error as well, so every failure leaves as a
				// ProtocolException with code 1 and a formatted message.
				throw new ProtocolException(1, ErrorFormatter.O(ex));
			}
		}
		public bool ReadHandshakeResponse(byte[] data)
		{
			PacketReader reader = new PacketReader(data);
			ServerVariables variables = this.GetVariables();
			bool result;
			try
			{
				reader.h();
				reader.q();
				this.clientCapabilities = reader.v();
				long maxPacketSize = reader.e();
				// A zero or negative size from the client is replaced by ProtocolBase.k before it
				// is stored as the packet limit.
				bool unset = maxPacketSize <= 0L;
				if (unset)
				{
					maxPacketSize = ProtocolBase.k;
				}
				variables.X(ServerVariables.cox, maxPacketSize + "");
				int charsetId = reader.q();
				string charsetName = Charset.C(charsetId);
				bool known = charsetName != null;
				// An unknown charset id leaves both charset variables unchanged, so the charset
				// lookups keep their previous values or fall back to Latin1.
				if (known)
				{
					variables.X(ServerVariables.I, charsetName);
					variables.X(ServerVariables.B, charsetName);
				}
				reader.a(23);
				bool hasPayload = reader.O();
				// A reply that ends here while the client has set bit 2048 (the bit
				// BuildHandshakePacket adds when SSL is enabled) returns false instead of
				// authenticating.
				if (!hasPayload && (this.clientCapabilities & 2048) == 2048)
				{
					return false;
				}
				this.userName = reader.s(charsetId);
				int authLength = (int)reader.Y();
				byte[] authResponse = reader.a(authLength);
				byte[] scramble = this.connection.C();
				string nextField = null;
				bool more = reader.O();
				if (more)
				{
					nextField = reader.s(charsetId);
				}
				// The string after the auth data counts as a plugin name only if it matches one of
				// the supported names; otherwise it stays in nextField and is used as the
				// database. Example: a client sending "sales" there gets "sales" as its database
				// and keeps the default plugin.
				bool isPlugin = this.IsSupportedAuthPlugin(nextField);
				if (isPlugin)
				{
					this.authPluginName = nextField;
					nextField = null;
				}
				string password = null;
				bool hasAuth = authResponse != null && this.authPluginName != null;
				if (hasAuth)
				{
					// Only when the plugin matches ProtocolBase.Y are the auth bytes decoded as a
					// password string with the client's charset; otherwise password stays null and
					// only the raw bytes are passed on.
					bool clearText = StringHelper.X(ProtocolBase.Y, this.authPluginName);
					if (clearText)
					{
						password = new PacketReader(authResponse).s(charsetId);
					}
				}
				this.connection.B(this.authPluginName, this.userName, password, authResponse, scramble);
				bool hasDatabase = nextField != null || reader.O();
				if (hasDatabase)
				{
					string database = null;
					bool fromField = nextField != null;
					if (fromField)
					{
						database = nextField;
						nextField = null;
					}
					else
					{
						database = reader.s(charsetId);
					}
					bool notEmpty = database != null && database.Length > 0;
					if (notEmpty)
					{
						// Selecting a database at login needs the same METADATA permission as the
						// database-change command; denial or an unknown name aborts the handshake
						// with code 4.
						bool denied = !this.connection.I(ProtocolHandler.OperationMetadata, database, null);
						if (denied)
						{
							throw new ProtocolException(4, MessageFormatter.K("The operation '{0}' is denied by server.", new object[]
							{
								ProtocolHandler.OperationMetadata
							}));
						}
						string changeError = this.ChangeDatabase(database);
						bool failed = changeError != null;
						if (failed)
						{
							throw new ProtocolException(4, changeError);
						}
					}
				}
				// This capability check runs only after authentication and the database change, so
				// an older client is rejected after those steps have run.
				bool oldProtocol = (this.clientCapabilities & 512) == 0;
				if (oldProtocol)
				{
					throw new ProtocolException(4, MessageFormatter.K("The protocol version must greater than 4.1.", new object[0]));
				}
				result = true;
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Invalid handshake authentication packet.", new object[0]));
			}
			return result;
		}
		public byte[] BuildHandshakePacket(byte sequence, int connectionId)
		{
			PacketWriter writer = new PacketWriter();
			byte[] result;
			try
			{
				writer.C(10);
				writer.e(ProtocolConstants.s, ProtocolHandler.Latin1Charset.L());
				writer.T(connectionId);
				// The 8-byte and 12-byte random parts are joined and handed to the connection
				// before the packet is written; the 8 bytes go out now and the 12 near the end.
				byte[] seedStart = this.CreateSeedStart();
				byte[] seedEnd = this.CreateSeedEnd();
				AuthBuffer seed = new AuthBuffer();
				seed.op(seedStart);
				seed.op(seedEnd);
				this.connection.a(seed.h());
				writer.Ao(seedStart);
				writer.C(0);
				// Capability bits are sent as two 16-bit halves; the optional bits 8192 and 2048
				// both fall in the lower half written first.
				int capabilities = 565760;
				bool transactions = this.connection.P();
				if (transactions)
				{
					capabilities |= 8192;
				}
				if (this.sslEnabled)
				{
					capabilities |= 2048;
				}
				writer.P(capabilities & 65535);
				writer.C(ProtocolHandler.Utf8Charset.L());
				writer.P(2);
				writer.P(capabilities >> 16 & 65535);
				writer.C(21);
				writer.Ao(new byte[10]);
				writer.Ao(seedEnd);
				writer.C(0);
				// Ends with the default plugin name, which matches the initial authPluginName.
				writer.e(ProtocolBase.P, ProtocolHandler.Latin1Charset.L());
				result = writer.An(sequence);
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Error creating handshake initialization packet.", new object[0]));
			}
			return result;
		}
		public byte[] BuildResponsePacket(byte sequence, OkResponse response, bool moreResults)
		{
			return this.BuildStatusPacket(sequence, response.I(), response.N(), response.v(), response.U(), moreResults);
		}
		public byte[] BuildEmptyOkPacket(byte sequence, bool moreResults)
		{
			// An empty message is kept as is; only a null message gets the generated text in
			// BuildStatusPacket.
			return this.BuildStatusPacket(sequence, 0, 0, 0, "", moreResults);
		}
		public byte[] BuildStatusPacket(byte sequence, int affectedRows, int insertId, int warnings, string message, bool moreResults)
		{
			PacketWriter writer = new PacketWriter();
			int charset = this.GetResultCharsetId();
			byte[] result;
			try
			{
				writer.N(0L);
				writer.N(affectedRows);
				writer.N(insertId);
				// Status starts at 2 and gains 8 when more results follow, giving 10 for all but
				// the last item of a batch.
				int status = 2;
				if (moreResults)
				{
					status |= 8;
				}
				writer.P(status);
				writer.P(warnings);
				bool noMessage = message == null;
				if (noMessage)
				{
					// Example: 3 affected rows and 0 warnings give "Records: 3 Warnings: 0".
					string format = "Records: {0} Warnings: {1}";
					message = string.Format(format, affectedRows, warnings);
				}
				writer.O(message, charset);
				result = writer.An(sequence);
			}
			catch (IOException)
			{
				// Write failures produce the shared fallback packet instead of an exception, so
				// the caller always gets bytes.
				result = ProtocolHandler.FallbackOkPacket;
			}
			return result;
		}
		public byte[] BuildErrorPacket(byte sequence, Response response)
		{
			PacketWriter writer = new PacketWriter();
			int charset = this.GetResultCharsetId();
			try
			{
				writer.C(255);
				writer.P(response.D());
				writer.C(35);
				writer.O(response.L(), charset);
				writer.e(response.h(), charset);
				return writer.An(sequence);
			}
			catch (IOException)
			{
			}
			// Reached only after an IOException; the fallback is returned instead of an exception.
			return ProtocolHandler.FallbackErrorPacket;
		}
		/// <summary>
		/// Writes a prepare reply: a header carrying the counts that the two loops below use, then
		/// the parameter definitions and their EOF, then the column definitions and their EOF, each
		/// block only when its count is above zero. The sequence is a local copy, so the caller's
		/// counter is not advanced.
		/// </summary>
		public void WriteResultSet(PacketSink sink, byte sequence, PrepareResult prepared, bool moreResults)
		{
			PacketWriter writer = new PacketWriter();
			int charset = this.GetResultCharsetId();
			try
			{
				writer.C(0);
				writer.T(prepared.s());
				writer.P(prepared.B());
				writer.P(prepared.L());
				writer.C(0);
				writer.P(0);
				sink.Ao(writer.An(sequence++));
			}
			catch (IOException ex)
			{
				throw new ProtocolException(3, ErrorFormatter.O(ex));
			}
			try
			{
				bool hasParameters = prepared.L() > 0;
				if (hasParameters)
				{
					for (int index = 0; index < prepared.L(); index++)
					{
						ColumnDefinition column = prepared.K(index);
						// An empty schema string is passed, so these definitions carry no schema
						// name rather than the current database.
						sink.Ao(this.BuildColumnDefinitionPacket(sequence++, column, "", false));
					}
					sink.Ao(this.BuildEofPacket(sequence++, 0, 0, moreResults));
				}
				bool hasColumns = prepared.B() > 0;
				if (hasColumns)
				{
					for (int index = 0; index < prepared.B(); index++)
					{
						ColumnDefinition column = prepared.N(index);
						sink.Ao(this.BuildColumnDefinitionPacket(sequence++, column, "", false));
					}
					sink.Ao(this.BuildEofPacket(sequence++, 0, 0, moreResults));
				}
			}
			catch (IOException ex)
			{
				throw new ProtocolException(3, ErrorFormatter.O(ex));
			}
		}
		private void WriteResultSetPackets(PacketSink sink, byte[] sequence, ResultSet resultSet, bool moreResults)
		{
			// Null is rejected with code 3 before any packet is written.
			bool missing = resultSet == null;
			if (missing)
			{
				throw new ProtocolException(3, MessageFormatter.K("The data packet cannot be null.", new object[0]));
			}
			try
			{
				// The header carries only the column count; with a null extra array nothing else
				// is written.
				sink.Ao(this.BuildResultSetHeaderPacket(sequence[0]++, resultSet.U(), null));
				for (int index = 0; index < resultSet.U(); index++)
				{
					ColumnDefinition column = resultSet.r(index);
					sink.Ao(this.BuildColumnDefinitionPacket(sequence[0]++, column, resultSet.X(), false));
				}
				sink.Ao(this.BuildEofPacket(sequence[0]++, 0, 0, moreResults));
				bool streaming = resultSet.h();
				if (streaming)
				{
					// In streaming mode rows are pulled one at a time, and cancellation is checked
					// before each row. A cancel clears the flag and still sends the closing EOF.
					while (resultSet.m())
					{
						if (this.cancelled)
						{
							lock (this)
							{
								this.cancelled = false;
							}
							break;
						}
						sink.Ao(this.BuildRowPacket(sequence[0]++, resultSet, -1));
					}
				}
				else
				{
					// Buffered mode addresses rows by index, from 0 up to the row count f().
					for (int index = 0; index < resultSet.f(); index++)
					{
						sink.Ao(this.BuildRowPacket(sequence[0]++, resultSet, index));
					}
				}
				// The closing EOF does not advance the counter; ExecuteRequest adds one after the
				// item.
				sink.Ao(this.BuildEofPacket(sequence[0], 0, 0, moreResults));
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Error creating EOF packet.", new object[0]));
			}
		}
		/// <summary>
		/// Definitions are sent with a null schema, so BuildColumnDefinitionPacket falls back to
		/// the current database, and with withDefault true so each gets the two extra trailing
		/// bytes.
		/// </summary>
		private void WriteFieldList(PacketSink sink, byte sequence, FieldList fields, bool moreResults)
		{
			try
			{
				for (int index = 0; index < fields.K(); index++)
				{
					ColumnDefinition column = fields.h(index);
					sink.Ao(this.BuildColumnDefinitionPacket(sequence++, column, null, true));
				}
				sink.Ao(this.BuildEofPacket(sequence++, 0, 0, moreResults));
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Error creating field packet.", new object[0]));
			}
		}
		private byte[] BuildResultSetHeaderPacket(byte sequence, int columnCount, int[] extra)
		{
			PacketWriter writer = new PacketWriter();
			byte[] result;
			try
			{
				writer.N((long)columnCount);
				bool hasExtra = extra != null && extra.Length == 1;
				if (hasExtra)
				{
					writer.N((long)extra[0]);
				}
				result = writer.An(sequence);
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Error creating result set header packet.", new object[0]));
			}
			return result;
		}
		private byte[] BuildColumnDefinitionPacket(byte sequence, ColumnDefinition column, string schema, bool withDefault)
		{
			PacketWriter writer = new PacketWriter();
			int charset = this.GetResultCharsetId();
			// A null schema means the current database; an empty string is kept and sent empty.
			string schemaName = (schema == null) ? this.currentDatabase : schema;
			byte[] result;
			try
			{
				writer.m("def", charset);
				writer.m(schemaName, charset);
				writer.m(column.f(), charset);
				writer.m(column.K(), charset);
				writer.m(column.D(), charset);
				writer.m(column.B(), charset);
				writer.C(12);
				writer.P(column.m());
				writer.T(column.T());
				int type = column.e();
				// Column type 16 is sent as type 3; every other type is sent as is.
				bool isBit = type == 16;
				if (isBit)
				{
					type = 3;
				}
				writer.C(type);
				writer.P(column.U());
				writer.C(column.v());
				writer.P(0);
				// Only field-list replies ask for the two extra trailing bytes.
				if (withDefault)
				{
					writer.C(1);
					writer.C(48);
				}
				result = writer.An(sequence);
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Error creating field packet.", new object[0]));
			}
			return result;
		}
		private byte[] BuildEofPacket(byte sequence, int warnings, int status, bool moreResults)
		{
			PacketWriter writer = new PacketWriter();
			byte[] result;
			try
			{
				// Status bit 8 is added here in the same way as in BuildStatusPacket, so
				// intermediate EOFs of a batch tell the client that more results follow.
				writer.C(254);
				writer.P(warnings);
				if (moreResults)
				{
					status |= 8;
				}
				writer.P(status);
				result = writer.An(sequence);
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Error creating EOF packet.", new object[0]));
			}
			return result;
		}
		private byte[] BuildRowPacket(byte sequence, ResultSet resultSet, int rowIndex)
		{
			PacketWriter writer = new PacketWriter();
			int charset = this.GetResultCharsetId();
			// Binary rows read the current row with index -1; text rows use rowIndex, which is
			// also -1 when called from the streaming loop.
			bool binary = resultSet.N();
			byte[] result;
			try
			{
				if (binary)
				{
					writer.C(0);
					// The binary-row null bitmap has a 2-bit offset, so its length is (columns + 7
					// + 2) / 8. For example, 10 columns give 19 / 8 = 2 bytes. A set bit marks a
					// null column.
					int bitmapLength = (resultSet.U() + 7 + 2) / 8;
					byte[] nullBitmap = new byte[bitmapLength];
					for (int column = 0; column < resultSet.U(); column++)
					{
						if (resultSet.Y(-1, column) == null)
						{
							// Offset by 2 bits: column 0 sets bit 2 of byte 0, and column 6 sets
							// bit 0 of byte 1. Null columns then write no value below.
							nullBitmap[(column + 2) / 8] |= (byte)(1 << ((column + 2) % 8));
						}
					}
					writer.Ao(nullBitmap);
				}
				for (int index = 0; index < resultSet.U(); index++)
				{
					ColumnDefinition column = resultSet.r(index);
					string value;
					if (binary)
					{
						value = resultSet.Y(-1, index);
						if (value != null)
						{
							ValueWriter.O(column.e(), writer, charset, value);
						}
					}
					else
					{
						value = resultSet.Y(rowIndex, index);
						bool isNull = value == null;
						if (isNull)
						{
							// Text rows mark a null with a separate writer call instead of a
							// string, keeping the null distinct from an empty value.
							writer.h();
						}
						else
						{
							writer.m(value, charset);
						}
					}
				}
				result = writer.An(sequence);
			}
			catch (IOException)
			{
				throw new ProtocolException(3, MessageFormatter.K("Error creating data packet.", new object[0]));
			}
			return result;
		}
		private byte[] CreateSeedStart()
		{
			// Eight random bytes, followed by twelve in CreateSeedEnd, give the 20-byte seed built
			// in BuildHandshakePacket.
			byte[] result = RandomSource.Y(8);
			return result;
		}
		private byte[] CreateSeedEnd()
		{
			byte[] result = RandomSource.Y(12);
			return result;
		}
		private int GetConnectionCharsetId()
		{
			// Used to decode incoming prepared-statement parameters; falls back to Latin1 when the
			// stored name is unknown.
			ServerVariables variables = this.GetVariables();
			string name = variables.f(ServerVariables.I);
			Charset charset = Charset.P(name);
			bool missing = charset == null;
			if (missing)
			{
				charset = ProtocolHandler.Latin1Charset;
			}
			int result = charset.L();
			return result;
		}
		private int GetResultCharsetId()
		{
			ServerVariables variables = this.GetVariables();
			// Results use variable B, or variable c when B is unset or empty, and Latin1 when
			// neither names a known charset.
			string name = variables.f(ServerVariables.B);
			bool missing = name == null || name.Length <= 0;
			if (missing)
			{
				name = variables.f(ServerVariables.c);
			}
			Charset charset = Charset.P(name);
			missing = (charset == null);
			if (missing)
			{
				charset = ProtocolHandler.Latin1Charset;
			}
			int result = charset.L();
			return result;
		}
		private ServerVariables GetVariables()
		{
			ServerVariables result = this.connection.r();
			return result;
		}
		private object DispatchCommand(ByteReader request, int charset)
		{
			// Read outside the try, so a failure reading the command code propagates to
			// ExecuteRequest instead of becoming an error result here.
			int command = request.v();
			object result;
			try
			{
				switch (command)
				{
				case 1:
					this.connection.m();
					result = new OkResponse();
					return result;
				case 2:
				{
					string databaseName = request.T();
					result = this.UseDatabase(databaseName);
					return result;
				}
				case 3:
				{
					// The text may hold several statements; each gets its own executor and
					// context, and results are collected in order.
					ParsedQuery[] queries = ParsedQuery.I(request.T(), this.connection.j(), this.currentDatabase);
					object[] results = new object[queries.Length];
					for (int index = 0; index < queries.Length; index++)
					{
						CommandExecutor executor = this.connection.Au();
						SqlStatement statement = queries[index].d;
						string operation = this.GetOperationName(statement);
						string tableName = statement.F;
						string database = this.currentDatabase;
						DatabaseInfo schemaInfo = null;
						bool isCommand = statement is IDatabaseCommand;
						if (isCommand)
						{
							// A database named in the statement overrides the current one for this
							// statement only.
							string commandDatabase = ((IDatabaseCommand)statement).AV();
							bool hasDatabase = commandDatabase != null && commandDatabase.Length > 0;
							if (hasDatabase)
							{
								database = commandDatabase;
							}
							bool noDatabase = NameChecker.m(database) && ((IDatabaseCommand)statement).Ao();
							if (noDatabase)
							{
								// Returning here or on a denied operation sends a single error for
								// the batch; results of statements already executed are dropped.
								result = Response.r.U(MessageFormatter.K("No database selected.", new object[0]));
								return result;
							}
							// For INFORMATION_SCHEMA queries the table_schema value from the
							// statement picks the database whose catalog and name go into the
							// context.
							bool isInformationSchema = commandDatabase != null && StringHelper.X(commandDatabase, "INFORMATION_SCHEMA") && queries[index].d != null;
							if (isInformationSchema)
							{
								string schemaName = RowLookup.O(queries[index].d.bfj, "table_schema", null);
								bool hasSchema = schemaName != null;
								if (hasSchema)
								{
									schemaInfo = this.connection.m(schemaName);
								}
							}
						}
						bool flush = statement is IFlushStatement && ((IFlushStatement)statement).B() == 10;
						if (flush)
						{
							this.connection.U();
						}
						QueryContext context = this.CreateQueryContext(database);
						bool hasSchemaInfo = schemaInfo != null;
						if (hasSchemaInfo)
						{
							bool noCatalog = context.I() == null;
							if (noCatalog)
							{
								context.B(schemaInfo.P());
							}
							context.L(schemaInfo.m());
						}
						executor.I(this.connection, context);
						bool isUse = statement is IUseDatabase;
						if (isUse)
						{
							results[index] = this.UseDatabase(((IUseDatabase)statement).I());
						}
						else
						{
							bool hasParams = statement is IStatementParams;
							if (hasParams)
							{
								results[index] = executor.g(queries[index].D(), (IStatementParams)statement);
							}
						}
						// A statement not handled as a database change or by executor.g falls to
						// the general path, which needs permission unless the database is
						// INFORMATION_SCHEMA.
						bool pending = results[index] == null;
						if (pending)
						{
							bool allowed = false;
							bool isInformationSchema = database != null && StringHelper.X(database, "INFORMATION_SCHEMA");
							if (isInformationSchema)
							{
								allowed = true;
							}
							allowed = (allowed || this.connection.I(operation, database, tableName));
							if (allowed)
							{
								results[index] = executor.r(queries[index], charset);
							}
							else
							{
								result = Response.cnu.U(MessageFormatter.K("The operation '{0}' is denied by server.", new object[]
								{
									operation
								}));
								return result;
							}
						}
					}
					// A single statement returns its result directly; several return the array,
					// which ExecuteRequest sends with more-results flags.
					bool single = results.Length == 1;
					if (single)
					{
						result = results[0];
						return result;
					}
					result = results;
					return result;
				}
				case 4:
				{
					string tableName = request.T();
					// Field lists need METADATA permission on the current database for the named
					// table.
					bool allowed = this.connection.I(ProtocolHandler.OperationMetadata, this.currentDatabase, tableName);
					if (allowed)
					{
						CommandExecutor executor = this.connection.Au();
						executor.I(this.connection, this.CreateQueryContext(this.currentDatabase));
						result = executor.uE(tableName, request.r(), charset);
					}
					else
					{
						result = Response.cnu.U(MessageFormatter.K("The operation '{0}' is denied by server.", new object[]
						{
							ProtocolHandler.OperationMetadata
						}));
					}
					return result;
				}
				case 14:
					result = new OkResponse();
					return result;
				case 22:
					result = this.PrepareStatement(request.T(), charset);
					return result;
				case 23:
					result = this.ExecutePreparedStatement(request, charset);
					return result;
				case 25:
					result = this.ClosePreparedStatement(request.C(), charset);
					return result;
				case 24:
					result = this.AppendLongData(request.C(), (int)request.X(), request.B(), charset);
					return result;
				case 26:
					result = this.ResetPreparedStatement(request.C());
					return result;
				// These commands, like 14, are answered with a plain OK and no other action.
				case 0:
				case 11:
				case 15:
				case 16:
				case 20:
					result = new OkResponse();
					return result;
				case 27:
					result = this.SetOption(request.K());
					return result;
				}
				// Reached for any command code without a case; the code is put into the message.
				result = Response.r.U(MessageFormatter.K("The command '{0}' is not supported.", new object[]
				{
					command
				}));
			}
			catch (Exception ex)
			{
				// Any exception in a handler, including a missing prepared statement, becomes a
				// Response.r error instead of propagating.
				result = Response.r.U(ErrorFormatter.O(ex));
			}
			return result;
		}
		private QueryContext CreateQueryContext(string database)
		{
			// Catalog rules: a known database supplies its own catalog; INFORMATION_SCHEMA keeps
			// the current catalog; any other unknown name gets null. A null database is looked up
			// as null and only afterwards replaced by the current database.
			string catalog = this.currentCatalog;
			DatabaseInfo info = this.connection.m(database);
			bool found = info != null;
			if (found)
			{
				catalog = info.P();
			}
			else
			{
				bool isInformationSchema = (database != null && StringHelper.X(database, "INFORMATION_SCHEMA"));
				if (isInformationSchema)
				{
					catalog = this.currentCatalog;
				}
				else
				{
					catalog = null;
				}
			}
			bool noDatabase = (database == null);
			if (noDatabase)
			{
				database = this.currentDatabase;
			}
			QueryContext result = new QueryContext(this.connection.xP(), this.connection.j(), database, catalog, this.connection.Y(), this.connection.r(), this.connection.T(), this.connection.h());
			return result;
		}
		private string GetOperationName(SqlStatement statement)
		{
			string result;
			// A null statement matches none of the type checks and maps to METADATA.
			bool matches = (statement is SelectStatement) || statement is QueryStatement;
			if (matches)
			{
				result = ProtocolHandler.OperationSelect;
			}
			else
			{
				matches = (statement is DeleteStatement);
				if (matches)
				{
					result = ProtocolHandler.OperationDelete;
				}
				else
				{
					matches = (statement is InsertStatement);
					if (matches)
					{
						result = ProtocolHandler.OperationInsert;
					}
					else
					{
						matches = (statement is UpdateStatement);
						if (matches)
						{
							result = ProtocolHandler.OperationUpdate;
						}
						else
						{
							result = ProtocolHandler.OperationMetadata;
						}
					}
				}
			}
			return result;
		}
		private object PrepareStatement(string sql, int charset)
		{
			ParsedQuery query = null;
			try
			{
				query = ParsedQuery.X(sql, this.connection.j(), this.currentDatabase);
			}
			catch (Exception)
			{
				// Any parse exception is answered with a syntax-error response naming the SQL
				// text, not rethrown.
				object syntaxError = Response.cnt.U(MessageFormatter.K("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", new object[]
				{
					ProtocolConstants.b,
					sql
				}));
				return syntaxError;
			}
			SqlStatement statement = (query == null) ? null : query.d;
			string operation = this.GetOperationName(statement);
			string tableName = (statement == null) ? null : statement.F;
			bool isInformationSchema = false;
			string queryDatabase = query.B();
			// A statement aimed at INFORMATION_SCHEMA skips the permission check below.
			bool notInformationSchema = queryDatabase == null || !StringHelper.X(queryDatabase, "INFORMATION_SCHEMA");
			if (!notInformationSchema)
			{
				isInformationSchema = true;
			}
			string database = this.currentDatabase;
			bool hasDatabase = (queryDatabase != null && queryDatabase.Length > 0);
			if (hasDatabase)
			{
				database = queryDatabase;
			}
			bool isCommand = (statement is IDatabaseCommand);
			if (isCommand)
			{
				bool noDatabase = (NameChecker.m(database) && ((IDatabaseCommand)statement).Ao());
				if (noDatabase)
				{
					object noDatabaseError = Response.r.U(MessageFormatter.K("No database selected.", new object[0]));
					return noDatabaseError;
				}
			}
			PreparedStatement prepared = this.connection.At();
			QueryContext context = this.CreateQueryContext(database);
			prepared.B(this.connection, context);
			bool allowed = isInformationSchema || this.connection.I(operation, database, tableName);
			object result;
			if (allowed)
			{
				// The statement is kept for later execute, close, reset and long-data calls only
				// when preparing yields a PrepareResult; otherwise it is discarded and an
				// unsupported error is returned.
				object prepareResult = prepared.D(query, charset);
				bool supported = (prepareResult is PrepareResult);
				if (supported)
				{
					this.preparedStatements.Add(prepared);
					result = prepareResult;
				}
				else
				{
					result = Response.B.U(MessageFormatter.K("The SQL statement '{0}' is not supported.", new object[]
					{
						sql
					}));
				}
			}
			else
			{
				result = Response.cnu.U(MessageFormatter.K("The operation '{0}' is denied by server.", new object[]
				{
					operation
				}));
			}
			return result;
		}
		private object ExecutePreparedStatement(ByteReader request, int charset)
		{
			long statementId = request.C();
			PreparedStatement prepared = this.FindPreparedStatement(statementId);
			bool missing = prepared == null;
			if (missing)
			{
				throw new CommandException(3, MessageFormatter.K("No prepared SQL statement.", new object[0]));
			}
			PacketReader reader = new PacketReader(request.B());
			int parameterCount = prepared.s();
			int connectionCharset = this.GetConnectionCharsetId();
			object result;
			try
			{
				int flags = reader.q();
				int iterations = reader.v();
				int[] types = null;
				object[] values = null;
				bool hasParameters = (parameterCount > 0);
				if (hasParameters)
				{
					// The null bitmap takes (count + 7) / 8 bytes; 10 parameters read 2 bytes. Bit
					// 0 belongs to the first parameter and the mask shifts right once per
					// parameter.
					int nullBitmap = reader.O((parameterCount + 7) / 8);
					int newParamsBound = reader.q();
					types = prepared.m();
					// When the flag is 1 the types are read from the packet with the top bit of
					// each masked off; otherwise the types stored by the prepared statement are
					// reused.
					bool typesSent = (newParamsBound == 1);
					if (typesSent)
					{
						types = new int[parameterCount];
						for (int index = 0; index < parameterCount; index++)
						{
							types[index] = (reader.g() & 32767);
						}
					}
					values = new object[parameterCount];
					for (int index = 0; index < parameterCount; index++)
					{
						bool isNull = (nullBitmap & 1) > 0;
						// Parameters for which prepared.Y returns true are left null and no value
						// is read for them from the packet.
						bool skip = prepared.Y(index);
						if (!skip)
						{
							values[index] = (isNull ? null : ValueWriter.I(types[index], reader, connectionCharset));
						}
						nullBitmap >>= 1;
					}
				}
				result = prepared.s(types, values, this.GetConnectionCharsetId(), charset);
			}
			catch (IOException ex)
			{
				// Read failures become code -1, which DispatchCommand turns into an error
				// response.
				throw new CommandException(-1, ErrorFormatter.O(ex));
			}
			return result;
		}
		private object ClosePreparedStatement(long statementId, int charset)
		{
			PreparedStatement prepared = this.FindPreparedStatement(statementId);
			bool missing = prepared == null;
			if (missing)
			{
				throw new CommandException(3, MessageFormatter.K("No prepared SQL statement.", new object[0]));
			}
			this.preparedStatements.Remove(prepared);
			// NoResponse matches none of the branches in ExecuteRequest, so no packet is built for
			// it there.
			return new NoResponse();
		}
		private object AppendLongData(long statementId, int parameterIndex, byte[] data, int charset)
		{
			PreparedStatement prepared = this.FindPreparedStatement(statementId);
			bool missing = prepared == null;
			if (missing)
			{
				throw new CommandException(3, MessageFormatter.K("No prepared SQL statement.", new object[0]));
			}
			prepared.q(parameterIndex, data);
			return new NoResponse();
		}
		private object ResetPreparedStatement(long statementId)
		{
			PreparedStatement prepared = this.FindPreparedStatement(statementId);
			bool missing = prepared == null;
			if (missing)
			{
				throw new CommandException(3, MessageFormatter.K("No prepared SQL statement.", new object[0]));
			}
			prepared.L();
			return new OkResponse();
		}
		private PreparedStatement FindPreparedStatement(long statementId)
		{
			// Linear search; the first statement with a matching id is returned and null when none
			// matches, which callers turn into a "No prepared SQL statement" error.
			for (int index = 0; index < this.preparedStatements.I(); index++)
			{
				PreparedStatement prepared = (PreparedStatement)this.preparedStatements.j(index);
				bool matches = prepared.a() == statementId;
				if (matches)
				{
					return prepared;
				}
			}
			return null;
		}
		private object SetOption(short option)
		{
			// The option is not examined; the OkPacket is written by ExecuteRequest through its
			// EOF branch.
			return new OkPacket(0, 0);
		}
		private object UseDatabase(string database)
		{
			// Changing database needs METADATA permission; an unknown name is reported as a
			// Response.S error and the current database is kept.
			bool allowed = this.connection.I(ProtocolHandler.OperationMetadata, database, null);
			object result;
			if (allowed)
			{
				string error = this.ChangeDatabase(database);
				bool changed = (error == null);
				if (changed)
				{
					result = new OkResponse(0, 0, 0, MessageFormatter.K("Database Changed.", new object[0]));
				}
				else
				{
					result = Response.S.U(error);
				}
			}
			else
			{
				result = Response.cnu.U(MessageFormatter.K("The operation '{0}' is denied by server.", new object[]
				{
					ProtocolHandler.OperationMetadata
				}));
			}
			return result;
		}
		private string ChangeDatabase(string database)
		{
			// The connection is called before the lookup, so this runs even when the name turns
			// out to be unknown.
			this.connection.q();
			DatabaseInfo info = this.connection.m(database);
			bool found = info != null;
			string result;
			if (found)
			{
				// The stored name and catalog come from the lookup result, not from the argument
				// as typed.
				this.currentDatabase = info.m();
				this.currentCatalog = info.P();
				result = null;
			}
			else
			{
				result = MessageFormatter.K("Unknown database '{0}'.", new object[]
				{
					database
				});
			}
			return result;
		}
		private void NotifyResponse(object response)
		{
			this.connection.j(response);
		}
		private bool IsSupportedAuthPlugin(string name)
		{
			bool result;
			bool present = name != null;
			if (present)
			{
				// Accepts exactly the five plugin names from ProtocolBase; null is never a plugin,
				// so it stays a database candidate in ReadHandshakeResponse.
				result = (StringHelper.X(name, ProtocolBase.P) || StringHelper.X(name, ProtocolBase.Y) || StringHelper.X(name, ProtocolBase.S) || StringHelper.X(name, ProtocolBase.X) || StringHelper.X(name, ProtocolBase.M));
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
