/*
 * Serves one client connection of a server that speaks a packet-framed database wire protocol.
 * Incoming bytes are buffered, cut into length-prefixed packets and answered one packet at a time.
 * The first exchange sends a greeting with a random seed and checks the client's handshake reply
 * by SHA-1 challenge hashing; after that, each packet is parsed as a command and sent to a query,
 * prepared-statement, metadata or SHOW handler. Handlers return loose result objects, which
 * BuildResponse turns into numbered packets, flushed in 4096-byte chunks. Attach must run before
 * any traffic, and the input buffer, pending reply and sequence counter are shared state guarded
 * by SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
namespace App.Keyed
{
	/// <summary>
	/// Holds the per-connection state: the sequence counter, unconsumed input, at most one unsent
	/// reply, the login result, session variables and prepared statements. The ProcessPacket
	/// overloads, Flush and Close are the entry points that move data through it.
	/// </summary>
	internal sealed class ClientSession : ConnectionSession
	{
		/// <summary>
		/// Guards lastConnectionId, which every session in the process shares, so two sessions
		/// built at the same time never get the same id.
		/// </summary>
		private static Object idLock = new Object();

        /// <summary>
        /// Used as the packet limit when the client sends zero or a negative size: 1,073,741,824
        /// bytes, which is 2^30. The field is public and mutable, so a change affects every later
        /// handshake.
        /// </summary>
        public static long MaxPacketSize = 1073741824L;
		/// <summary>
		/// The last connection id handed out. It stays within 0..16777215, the largest 24-bit
		/// value; see NextConnectionId.
		/// </summary>
		private static int lastConnectionId = 0;
		private DaemonServer server;
		private Log log;
		/// <summary>
		/// Server-wide databases and settings, plus this session's own variable copy. It is null
		/// until Attach runs.
		/// </summary>
		private SessionSnapshot snapshot;
		private ClientSession.HandshakeInfo handshake;
		private ClientSession.SessionState state;
		/// <summary>
		/// Prepared statements of this session, keyed by the ids sent to the client.
		/// </summary>
		private ClientSession.StatementRegistry statements;
		/// <summary>
		/// Combined source for INFORMATION_SCHEMA queries. It is built on first use by
		/// GetSchemaDataSource and then reused.
		/// </summary>
		private DataSource schemaSource;
		private int connectionId;
		/// <summary>
		/// Sequence number of the exchange in progress. As a byte it wraps from 255 to 0.
		/// ReadNextResponse overwrites it from each incoming header, and HandlePacket advances it.
		/// </summary>
		private byte sequence;
		/// <summary>
		/// Unconsumed client bytes. Null means nothing has arrived yet, which ReadNextResponse
		/// takes as the cue to send the greeting. Later it may hold a partial packet that waits for
		/// more data.
		/// </summary>
		private ByteBuffer inputBuffer;
		/// <summary>
		/// A reply that has been built but not yet written. Only one is held, and ProcessInput
		/// reads no further packet while it is set.
		/// </summary>
		private byte[] pendingOutput;
		private MySqlDateTime connectedAt;
		private MySqlDateTime lastActivity;
		/// <summary>
		/// Moves HandlePacket from handshake mode to command mode. It is set only after a handshake
		/// reply produces no error.
		/// </summary>
		private bool authenticated;
		private bool tlsEnabled;
		/// <summary>
		/// Taken from the 2048 bit of the client's capability flags.
		/// </summary>
		private bool clientSupportsTls;
		/// <summary>
		/// The scramble sent in the greeting, with both seed parts joined. Authenticate needs these
		/// exact bytes to check the client's reply, so they must survive from the greeting to the
		/// handshake.
		/// </summary>
		private byte[] seed;
		/// <summary>
		/// The value is 0 before TLS and 1 once StartTls has been called. SendMessage sets it to 2
		/// when it sees 1. While the value is 1, the ProcessPacket loop stops consuming input.
		/// </summary>
		private int tlsState;
		/// <summary>
		/// Once set, every write path skips output, and WriteResultSet stops streaming rows.
		/// </summary>
		private bool closed;
		private bool hasSocket;
		/// <summary>
		/// Packet size limit for incoming headers. Attach reads it once from the session copy of
		/// SessionVariables.MaxAllowedPacket, so later changes to that variable don't reach it.
		/// </summary>
		private long maxPacketSize;
		/// <summary>
		/// The constructor only sets up empty state. Attach must supply a snapshot before any
		/// packet is handled, because the greeting, the charset lookups and the handshake parsing
		/// all read it.
		/// </summary>
		public ClientSession(DaemonServer server, Socket socket, string name, Log log) : base(server, socket, name, name) {
			this.server = server;
			this.log = log;
			// Draws a process-wide unique id in 1..16777215, which goes into the greeting packet.
			this.connectionId = ClientSession.NextConnectionId();
			this.sequence = 0;
			this.inputBuffer = null;
			this.pendingOutput = null;
			this.connectedAt = (this.lastActivity = null);
			this.authenticated = false;
			this.tlsEnabled = false;
			this.clientSupportsTls = false;
			this.tlsState = 0;
			this.seed = null;
			this.state = new ClientSession.SessionState();
			this.handshake = new ClientSession.HandshakeInfo();
			this.statements = new ClientSession.StatementRegistry();
			this.closed = false;
			this.hasSocket = (socket != null);
			this.schemaSource = null;
		}
		/// <summary>
		/// What the client's handshake reply carried. AuthResponse holds the user name read from
		/// the packet, not an authentication token.
		/// </summary>
		private sealed class HandshakeInfo {
			/// <summary>
			/// Client capability bits. The 2048 bit marks TLS support, and without the 512 bit the
			/// handshake fails with the protocol-version error.
			/// </summary>
			public int CapabilityFlags;
			public string AuthResponse;
			public string AuthPluginName;
		}
		private sealed class SessionState {
			public DatabaseDefinition CurrentDatabase;
			public Account Account;
		}
		/// <summary>
		/// Per-session map of prepared statements keyed by a numeric id. Map access is locked, so a
		/// lookup never sees a half-added entry.
		/// </summary>
		private sealed class StatementRegistry {
			private KeyedStore<long, ClientSession.PreparedStatement> statements;
			private int lastId = 0;
			public StatementRegistry() {
				this.statements = new KeyedStore<long, ClientSession.PreparedStatement>();
			}
			/// <summary>
			/// Builds the description returned for a prepare. ColumnDefs gets one placeholder
			/// definition named "?" per statement parameter, and ParameterDefs gets one definition
			/// per selected column, only for a CursorSelectStatement. BoundValues starts with one
			/// empty slot per parameter for long-data chunks. Example: a select of two columns with
			/// three parameters gives three ColumnDefs, two ParameterDefs and three null slots.
			/// </summary>
			public ClientSession.PreparedStatement Register(BatchRequest request, int charsetId) {
				ClientSession.PreparedStatement prepared = new ClientSession.PreparedStatement();
				prepared.Id = this.NextId();
				prepared.Statement = request;
				int parameterCount = request.GetStatement().GetParameters().GetCount();
				prepared.ColumnDefs = new ColumnDefinition[parameterCount];
				for (int i = 0; i < parameterCount; i++) {
					// Every placeholder gets the same fixed type codes, because the actual
					// parameter types arrive only with the execute payload.
					prepared.ColumnDefs[i] = new ColumnDefinition("", "", "", "?", "", charsetId, 0, 253, 128, 0);
				}
				prepared.BoundValues = new object[parameterCount];
				Statement statement = request.GetStatement();
				ExpressionList<Expression> columns = statement.GetColumns();
				int columnCount = (statement is CursorSelectStatement) ? columns.GetCount() : 0;
				prepared.ParameterDefs = new ColumnDefinition[columnCount];
				for (int i = 0; i < columnCount; i++) {
					Expression column = columns.GetItem(i);
					prepared.ParameterDefs[i] = new ColumnDefinition("", column.GetTableName(), column.GetTableName(), column.GetAlias(), column.GetColumnName(), charsetId, 0, 253, 0, 0);
				}
				lock (this.statements) {
					this.statements.Add(prepared.Id, prepared);
				}
				return prepared;
			}
			/// <summary>
			/// Removing an unknown id does nothing.
			/// </summary>
			public void Remove(long id) {
				lock (this.statements) {
					if (this.statements.ContainsKey(id)) {
						this.statements.Remove(id);
					}
				}
			}
			/// <summary>
			/// Returns null for an unknown id, and callers turn that into a "No prepared SQL
			/// statement" error.
			/// </summary>
			public ClientSession.PreparedStatement Find(long id) {
				lock (this.statements) {
					if (this.statements.ContainsKey(id)) {
						return this.statements.Get(id);
					}
				}
				return null;
			}
			/// <summary>
			/// Counts 1, 2, ... up to 999999. On the next call it resets and returns 0, then goes
			/// on from 1.
			/// </summary>
			private long NextId() {
				if (this.lastId >= 999999) {
					this.lastId = 0;
				} else {
					this.lastId++;
				}
				return (long)this.lastId;
			}
		}
		/// <summary>
		/// One prepared statement. ColumnDefs.Length is the parameter count that execute, reset and
		/// long-data calls use. BoundValues holds the accumulated long-data bytes per parameter, or
		/// null where none were sent.
		/// </summary>
		private sealed class PreparedStatement {
			public long Id;
			public BatchRequest Statement;
			public ColumnDefinition[] ParameterDefs;
			public ColumnDefinition[] ColumnDefs;
			public object[] BoundValues;
		}
		/// <summary>
		/// Ignores change notifications, so variable changes made in this session stay local to it.
		/// </summary>
		private sealed class NullVariableListener : IVariableListener {
            public void OnVariableChanged(String name, String value) { }
        }
		/// <summary>
		/// Buffers serialized reply packets and sends them to the client whenever 4096 or more
		/// bytes have built up. A large result set is therefore written in chunks, and
		/// BuildResponse takes whatever is left at the end.
		/// </summary>
		private sealed class PacketSender : MemoryWriter {
			private ClientSession session;
			public PacketSender(ClientSession session) {
				this.session = session;
			}
			public override void WriteRaw(byte[] buffer, int offset, int count) {
				base.WriteRaw(buffer, offset, count);
				if (this.GetLength() >= 4096) {
					// Goes through the public ProcessPacket(byte[]), which writes nothing once the
					// session is closed.
					this.session.ProcessPacket(this.ToArray());
					this.Reset();
				}
			}
		}
        /// <summary>
        /// Stamps the connect time and gives the session its own variables, copied from the global
        /// settings, so a SET here doesn't touch other sessions. Attach must come before any packet
        /// handling.
        /// </summary>
        public void Attach(SessionSnapshot snapshot) {
			this.connectedAt=(this.lastActivity=MySqlDateTime.Now());
			this.snapshot = snapshot;
            this.snapshot.SessionSettings = new SessionVariables(new NullVariableListener());
			this.snapshot.SessionSettings.CopyFrom(this.snapshot.GlobalSettings);
			// Read only here. A default of 0 is used when the variable is missing.
			this.maxPacketSize = this.snapshot.SessionSettings.GetLong(SessionVariables.MaxAllowedPacket, 0);
		}
		/// <summary>
		/// Lists the databases the logged-in account may see: those where its privilege level is
		/// above zero. Each one is cloned, so callers can't change the shared definitions, and the
		/// list is sorted by name. Before login the account is null and the list is empty.
		/// FindDatabase, GetDataSource and the schema source all rely on this list, so a database
		/// outside it is reported as unknown.
		/// </summary>
		public DatabaseDefinition[] GetDatabases() {
			ParameterList<DatabaseDefinition> databases = new ParameterList<DatabaseDefinition>();
			if (this.state.Account != null) {
				ItemEnumerator<DatabaseDefinition> enumerator = this.snapshot.Databases.GetItems();
				try {
					while (enumerator.MoveNext()) {
						DatabaseDefinition current = enumerator.Current;
						if (current.GetPrivilegeLevel(this.state.Account.UserName) > 0) {
							databases.Add(current.Clone());
						}
					}
				}
				finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			databases.Sort(new Comparison<DatabaseDefinition>(CompareDatabases));
			return databases.ToArray();
		}
		/// <summary>
		/// Writes raw bytes straight to the socket and is used by PacketSender for mid-reply
		/// chunks. Nothing is written when the session is closed or the array is null, and write
		/// failures are only logged.
		/// </summary>
		public void ProcessPacket(byte[] packet)
        {
            if (!this.closed && packet != null)
            {
                try
                {
                    this.WriteBuffer(packet);
                }
                catch (Exception ex)
                {
                    if (this.log != null)
                    {
                        this.log.Write(0, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                    }
                }
            }
        }
		/// <summary>
		/// Marks the session closed and drops buffered input and the pending reply while holding
		/// SyncRoot, so the ProcessPacket path never sees half-cleared state. IOException from
		/// closing the buffer is ignored.
		/// </summary>
		public void Close() {
			lock (this.SyncRoot) {
				this.closed = true;
				this.pendingOutput = null;
				if (this.inputBuffer != null) {
					try {
						this.inputBuffer.Close();
					}
					catch (IOException) {
					}
					this.inputBuffer = null;
				}
			}
		}
		/// <summary>
		/// Receives the connect status. If a TLS upgrade is in progress, the first such call marks
		/// it finished and replaces the message. The connection is then registered with the server
		/// under the session key.
		/// </summary>
		public override void SendMessage(int code, string message)
        {
            if (this.tlsState == 1)
            {
                this.tlsState = 2;
                message = "SSL Handshake OK";
            }
            if (this.log != null)
            {
                this.log.Write(2, base.GetSessionKey(), "Connected: " + message);
            }
            this.server.AddConnection(base.GetSessionKey(), code, message);
        }
		/// <summary>
		/// Closes the session before unregistering it, so no output is written while the server
		/// removes it.
		/// </summary>
		public override void SendWarning(int code, string message)
        {
            this.Close();
            if (this.log != null)
            {
                this.log.Write(2, base.GetSessionKey(), "Disconnected: " + message);
            }
            this.server.RemoveConnection(base.GetSessionKey(), code, message);
        }
		/// <summary>
		/// Writes one reply if one is ready. Before any input has arrived, that reply is the
		/// greeting.
		/// </summary>
		public override void Flush() {
			this.FlushPending();
		}
		/// <summary>
		/// Entry point for received bytes, holding SyncRoot throughout. The bytes are appended,
		/// then one packet is answered per ProcessInput call. The loop stops when input runs out,
		/// when a call consumes nothing, or when a TLS upgrade starts. Example: 20 bytes that hold
		/// a 9-byte packet plus 11 bytes of a longer one get the first answered, then the loop
		/// stops because the remaining 11 bytes don't change.
		/// </summary>
		public override void ProcessPacket(byte[] data, bool last) {
			lock (this.SyncRoot) {
				if (this.log != null) {
					// Logs the raw incoming bytes at level 3 before any parsing.
					this.log.WriteData(3, base.GetSessionKey(), "", data);
				}
				this.AppendInput(data, false);
				this.ProcessInput();
				while (this.HasInput() && this.tlsState != 1) {
					long before = this.inputBuffer.GetLength();
					this.ProcessInput();
					if (!this.HasInput() || this.inputBuffer.GetLength() == before) {
						break;
					}
				}
			}
		}
		/// <summary>
		/// Looks up the account, checks the scrambled reply against its stored hash and, on
		/// success, keeps a copy as the session account. Every failure ends in one access-denied
		/// ConnectorException naming the user and remote address: an unknown user, a wrong password
		/// or an error while hashing. When hashing failed, its error text is appended. The account
		/// is cleared first, so a failed attempt leaves no earlier login in place.
		/// </summary>
		public void Authenticate(string user, string password, byte[] response, byte[] scramble)
		{
			this.state.Account = null;
			bool success = false;
			string error = null;
			Account account = this.server.FindAccount(user);
			if (account != null) {
				try {
					if (ClientSession.VerifyPassword(account.PasswordHash, response, scramble)) {
						// A copy is kept, so later changes to the server's account object don't
						// affect this session.
						this.state.Account = account.Copy();
						success = true;
						if (this.log != null) {
							this.log.Write(2, base.GetSessionKey(), ErrorMessages2.FormatMessage("User {0} connected from {1}:{2}.", new object[] { user, GetRemoteAddress(), GetRemotePort().ToString() }));
						}
					}
				}
				catch (Exception ex) {
					error = ExceptionFormatter.GetMessage(ex);
				}
			}
			if (!success) {
				throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("Access denied for user '{0}'@'{1}'.{2}", new object[] { user, GetRemoteAddress(), error }));
			}
		}
		/// <summary>
		/// Permission hook called before metadata, USE and prepare operations. A non-null result is
		/// sent to the client as the error. It returns null here, which callers treat as allowed.
		/// </summary>
		public MySqlError ExecuteCommand(string operation, string database, string table)
        {
            return null;
        }
		/// <summary>
		/// Hands out ids under idLock. Once 16777215 has been issued the counter resets, so the
		/// next id is 1 again.
		/// </summary>
		private static int NextConnectionId() {
			lock (ClientSession.idLock) {
				if (ClientSession.lastConnectionId >= 16777215) {
					ClientSession.lastConnectionId = 0;
				}
				return ++ClientSession.lastConnectionId;
			}
		}
		/// <summary>
		/// Checks a challenge reply without ever seeing the password. With hash as the stored
		/// digest, it computes SHA1(scramble + hash), XORs that into the reply to get a candidate,
		/// hashes the candidate and compares the result byte by byte with hash. An empty reply
		/// passes only when no hash is stored. A null hash or a length mismatch fails. A reply
		/// shorter than the digest makes the XOR index go out of range, and that exception is
		/// rethrown as a ConnectorException, like any other hashing error.
		/// </summary>
		private static bool VerifyPassword(string storedHash, byte[] response, byte[] scramble) {
			byte[] hash = Account.DecodeHash(storedHash);
			bool result;
			if (response.Length == 0) {
				result = (hash == null || hash.Length <= 0);
				return result;
			}
			if (hash != null) {
				try {
					System.Security.Cryptography.HashAlgorithm hashAlgorithm = System.Security.Cryptography.SHA1.Create();
					ByteBuffer buffer = new ByteBuffer();
					buffer.Write(scramble);
					buffer.Write(hash);
					byte[] computed = hashAlgorithm.ComputeHash(buffer.ToArray());
					// The XOR runs over the digest length, so only the first 20 bytes of the reply
					// are used.
					for (int i = 0; i < computed.Length; i++) {
						computed[i] = (byte)((int)response[i] ^ (int)computed[i]);
					}
					computed = hashAlgorithm.ComputeHash(computed);
					if (hash.Length == computed.Length) {
						for (int i = 0; i < hash.Length; i++) {
							if (hash[i] != computed[i]) {
								result = false;
								return result;
							}
						}
						result = true;
						return result;
					}
				}
				catch (Exception ex) {
					throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
				}
			}
			result = false;
			return result;
		}
		/// <summary>
		/// Maps a statement class to the operation name passed to ExecuteCommand. A DmlBuilder
		/// counts as an insert, and anything unmatched counts as metadata.
		/// </summary>
		private static string GetOperationName(Statement statement) {
			string result;
			if (statement is CursorSelectStatement) {
				result = "OPERATION_SELECT";
			} else if (statement is DeleteStatement) {
				result = "OPERATION_DELETE";
			} else if (statement is DmlBuilder) {
				result = "OPERATION_INSERT";
			} else if (statement is UpdateStatement) {
				result = "OPERATION_UPDATE";
			} else {
				result = "OPERATION_METADATA";
			}
			return result;
		}
		/// <summary>
		/// Works out which database a statement targets, in this order: a SHOW statement's object
		/// name, the context schema, the context catalog, then the session's current database.
		/// Passing null goes straight to the current database. The result is null when no database
		/// is selected.
		/// </summary>
		private string GetDatabaseName(Statement statement) {
			string name = null;
			if (statement is ShowStatement) {
				name = ((ShowStatement)statement).GetObjectName();
			}
			else if (statement != null) {
				ConnectionContext context = statement.GetContext();
				if (context != null) {
					string catalog = context.GetCatalog();
					string schema = context.GetSchema();
					if (!StringSplitter.IsEmpty(schema)) {
						name = schema;
					}
					else if (!StringSplitter.IsEmpty(catalog)) {
						name = catalog;
					}
				}
			}
			if (StringSplitter.IsEmpty(name) && this.state.CurrentDatabase != null) {
				name = this.state.CurrentDatabase.Name;
			}
			return name;
		}
		/// <summary>
		/// Runs one command and turns its outcome into packets numbered from packetNumber. A
		/// handler returns either one object or an array from a multi-statement batch. Each element
		/// is written as the matching packet type, with the more-results flag set on all but the
		/// last. sequenceHolder is a one-element array, so WriteResultSet can advance the number in
		/// place. Returns null when nothing was written, and then no reply is sent.
		/// </summary>
		private byte[] BuildResponse(byte packetNumber, CommandPacket command, Encoding encoding) {
			MySqlError error = null;
			object outcome = null;
			long elapsed = 0L;
			try {
				long start = ArrayCopier.CurrentMillis();
				outcome = this.DispatchCommand(command, encoding);
				elapsed = ArrayCopier.CurrentMillis() - start;
				if (outcome is MySqlError) {
					error = (MySqlError)outcome;
				}
			}
			catch (Exception ex) {
				// Exceptions thrown by DispatchCommand itself, such as reading the type of a null
				// command, become an UnknownCommand error.
				error = MySqlError.UnknownCommand.WithMessage(ExceptionFormatter.GetMessage(ex));
			}
			if (error == null) {
				try {
					// A single result is wrapped in an array, so both shapes go through the same
					// loop.
					object[] results = (object[])((outcome is object[]) ? outcome : new object[] {
						outcome
					});
					ClientSession.PacketSender sender = new ClientSession.PacketSender(this);
					byte[] sequenceHolder = new byte[] {
						packetNumber
					};
					for (int i = 0; i < results.Length; i++) {
						bool more = i + 1 < results.Length;
						object item = results[i];
						if (item is VersionInfo) {
							VersionInfo info = (VersionInfo)item;
							sender.WriteBytes(PacketFactory.CreateOkPacket(sequenceHolder[0], info.GetMajor(), info.GetMinor(), info.GetBuild(), info.GetLabel(), more, encoding));
							if (this.log != null) {
								this.log.Write(2, base.GetSessionKey(), ErrorMessages2.FormatMessage("The {0} successful: {1} results ({2} ms).", new object[] { "OK Packet", 0, elapsed }));
							}
						}
						else if (item is IntRange) {
							IntRange range = (IntRange)item;
							sender.WriteBytes(PacketFactory.CreateEofPacket(sequenceHolder[0], range.GetStart(), range.GetEnd(), more));
							if (this.log != null) {
								this.log.Write(2, base.GetSessionKey(), ErrorMessages2.FormatMessage("The {0} successful: {1} results ({2} ms).", new object[] { "EOF Packet", 0, elapsed }));
							}
						}
						else if (item is ResultSet) {
							ResultSet resultSet = (ResultSet)item;
							// Result sets are labelled with the current database, whatever
							// database the query named.
							string database = this.GetDatabaseName(null);
							try {
								int rowCount = this.WriteResultSet(sender, sequenceHolder, database, resultSet, more, encoding);
								if (this.log != null) {
									this.log.Write(2, base.GetSessionKey(), ErrorMessages2.FormatMessage("The {0} successful: {1} results ({2} ms).", new object[] { "Data Result Packet", rowCount, elapsed }));
								}
							}
							finally {
								// Closed even when writing fails, since the result set may hold an
								// open execution handle.
								resultSet.Close();
							}
						}
						else if (item is ColumnList) {
							ColumnList columnList = (ColumnList)item;
							sender.WriteBytes(PacketFactory.CreateFieldPackets(sequenceHolder[0], columnList, more, encoding));
							if (this.log != null) {
								this.log.Write(2, base.GetSessionKey(), ErrorMessages2.FormatMessage("The {0} successful: {1} results ({2} ms).", new object[] { "Field Result Packet", 0, elapsed }));
							}
						}
						else if (item is MySqlError) {
							sender.WriteBytes(PacketFactory.CreateErrorPacket(sequenceHolder[0], (MySqlError)item, encoding));
							if (this.log != null) {
								this.log.Write(0, base.GetSessionKey(), ErrorMessages2.FormatMessage("The {0} successful: {1} results ({2} ms).", new object[] { "Error Packet", 0, elapsed }));
							}
						}
						else if (item is ParameterSet) {
							sender.WriteBytes(PacketFactory.CreateResultSetPackets(sequenceHolder[0], (ParameterSet)item, more, encoding));
							if (this.log != null) {
								this.log.Write(2, base.GetSessionKey(), ErrorMessages2.FormatMessage("The {0} successful: {1} results ({2} ms).", new object[] { "Prepared OK Packet", 0, elapsed }));
							}
						}
						// Moves the number on after every element, including one that wrote
						// nothing. Example: two OK results starting at 3 are numbered 3 and 4. A
						// result set's own packets use up numbers inside WriteResultSet before
						// this step.
						sequenceHolder[0]++;
					}
					// Bytes already sent by PacketSender are not in this array, so output that
					// ends exactly on a flush returns null with everything already sent.
					byte[] result = (sender.GetLength() == 0) ? null : sender.ToArray();
					return result;
				}
				catch (Exception ex) {
					// A failure during serialization is reported as an OutOfMemory error built
					// from the exception text. Chunks already flushed stay sent.
					error = MySqlError.OutOfMemory.WithMessage(ExceptionFormatter.GetMessage(ex));
				}
			}
			// Makes sure a single result-set outcome is closed on the error path.
			if (outcome is ResultSet) {
				((ResultSet)outcome).Close();
			}
			if (error == null) {
				error = MySqlError.UnknownCommand;
			}
			if (this.log != null) {
				this.log.Write(0, base.GetSessionKey(), error.GetMessage());
			}
			// The error packet reuses packetNumber, not the advanced counter.
			return PacketFactory.CreateErrorPacket(packetNumber, error, encoding);
		}
        /// <summary>
        /// Maps the command type to its handler. Types 0, 11, 14, 15, 16 and 20 simply answer OK,
        /// and any other unlisted type gets an error naming it. Handler exceptions are logged and
        /// returned as an error value rather than thrown, so BuildResponse sends them as an error
        /// packet. The type is read before the try, so a null command throws to the caller.
        /// </summary>
        private object DispatchCommand(CommandPacket command, Encoding encoding)
        {
            int type = command.GetCommandType();
            try
            {
                switch (type)
                {
                    case 1:
                        return this.HandleQuit();
                    case 2:
                        return this.UseDatabase(command.GetCommandText());
                    case 3:
                        return this.ExecuteQuery(command.GetCommandText(), null);
                    case 4:
                        return this.ListFields(command.GetCommandText());
                    case 14:
                        return new VersionInfo();
                    case 22:
                        return this.PrepareStatement(command.GetCommandText());
                    case 23:
                        return this.ExecuteStatement(command.GetStatementId(), command.GetPayload());
                    case 25:
                        return this.CloseStatement(command.GetStatementId());
                    case 24:
                        // The parameter index arrives through GetParamCount and is narrowed to
                        // int.
                        return this.AppendLongData(command.GetStatementId(), (int)command.GetParamCount(), command.GetPayload());
                    case 26:
                        return this.ResetStatement(command.GetStatementId());
                    case 0:
                    case 11:
                    case 15:
                    case 16:
                    case 20:
                        return new VersionInfo();
                    case 27:
                        return this.SetOption();
                    default:
                        return MySqlError.SocketCreateError.WithMessage(ErrorMessages2.FormatMessage("The command '{0}' is not supported.", new object[] { type }));
                }
            }
            catch (Exception ex)
            {
                if (this.log != null)
                {
                    this.log.Write(0, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                }
                return MySqlError.SocketCreateError.WithMessage(ExceptionFormatter.GetMessage(ex));
            }
        }
		/// <summary>
		/// Parses the client's reply to the greeting, in this order: the 3-byte length and sequence
		/// header (skipped), capability flags, max packet size, charset byte, 23 skipped bytes,
		/// user name, a length-encoded auth reply, and an optional trailing string. The max-packet
		/// and client/result charset variables are written before authentication. Returns an
		/// AccessDenied error for a failed login and null on success. Throws ConnectorException for
		/// an unknown charset, a malformed packet, a rejected initial database or a missing 512
		/// bit.
		/// </summary>
		private MySqlError ReadHandshakeResponse(byte[] packet) {
			MemoryByteReader reader = new MemoryByteReader(packet);
			SessionVariables settings = this.snapshot.SessionSettings;
			try {
				reader.ReadInt24LE();
				reader.ReadByte();
				this.handshake.CapabilityFlags = reader.ReadInt32LE();
				long maxPacket = reader.ReadInt32LE();
				// A size of zero or less is replaced by MaxPacketSize.
				if (maxPacket <= 0L) {
					maxPacket = ClientSession.MaxPacketSize;
				}
				settings.SetValue(SessionVariables.MaxAllowedPacket, maxPacket.ToString());
				int charsetId = reader.ReadByte();
				CharsetInfo charset = CharsetInfo.FindById(charsetId);
				// An unknown charset id rejects the handshake with the protocol-version message.
				if (charset == null) {
					throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("The protocol version must greater than 4.1.", new object[0]));
				}
				settings.SetValue(SessionVariables.CharacterSetClient, charset.GetCharsetName());
				settings.SetValue(SessionVariables.CharacterSetResults, charset.GetCharsetName());
				reader.ReadRawBytes(23);
				// A packet that ends here is rejected only when the client also set the 2048 bit.
				if (!reader.HasMore() && (this.handshake.CapabilityFlags & 2048) > 0) {
					throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("Invalid handshake authentication packet.", new object[0]));
				}
				this.handshake.AuthResponse = PacketFactory.ReadLimitedString(reader, charset.GetEncoding(), charset.GetBufferLength());
				int responseLength = (int)PacketFactory.ReadLengthEncodedInteger(reader);
				byte[] response = reader.ReadRawBytes(responseLength);
				string database = null;
				if (reader.HasMore()) {
					database = PacketFactory.ReadLimitedString(reader, charset.GetEncoding(), charset.GetBufferLength());
				}
				// The string after the auth reply may be a plugin name instead of a database. If
				// it names a supported plugin, it is recorded as the plugin and no database comes
				// from it.
				if (PacketFactory.IsSupportedAuthPlugin(database)) {
					this.handshake.AuthPluginName = database;
					database = null;
				}
				string password = null;
				if (response != null && this.handshake.AuthPluginName != null) {
					// Only with the clear-password plugin is one more string read, as the plain
					// password, and it is passed on to Authenticate.
					if (StringSplitter.EqualsIgnoreCase(PacketFactory.ClearPasswordPlugin, this.handshake.AuthPluginName)) {
						password = PacketFactory.ReadLimitedString(reader, charset.GetEncoding(), charset.GetBufferLength());
					}
				}
				try {
					// AuthResponse carries the user name here.
					this.Authenticate(this.handshake.AuthResponse, password, response, this.seed);
				}
				catch (ConnectorException ex) {
					MySqlError result = MySqlError.AccessDenied.WithMessage(ExceptionFormatter.GetMessage(ex));
					return result;
				}
				// A database name can come from the trailing string or, after a plugin name, from
				// one more string. It is read only after login succeeds and is checked through
				// ExecuteCommand.
				if (database != null || reader.HasMore()) {
					string name = null;
					if (database != null) {
						name = database;
						database = null;
					}
					else {
						name = PacketFactory.ReadLimitedString(reader, charset.GetEncoding(), charset.GetBufferLength());
					}
					if (name != null && name.Length > 0) {
						MySqlError error = this.ExecuteCommand("OPERATION_METADATA", name, null);
						if (error != null) {
							throw new ConnectorException("Connection", error.GetMessage());
						}
					}
				}
				// This bit is checked only after login and database selection. The throw still
				// leaves the session unauthenticated, because HandlePacket turns it into a
				// BadHandshake error.
				if ((this.handshake.CapabilityFlags & 512) == 0) {
					throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("The protocol version must greater than 4.1.", new object[0]));
				}
			}
			catch (IOException) {
				throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("Invalid handshake authentication packet.", new object[0]));
			}
			return null;
		}
		/// <summary>
		/// Encoding for incoming parameter text, taken from the client charset variable. Latin-1 is
		/// used when the name is unknown.
		/// </summary>
		private Encoding GetClientEncoding() {
			SessionVariables settings = this.snapshot.SessionSettings;
			string name = settings.GetValue(SessionVariables.CharacterSetClient);
			CharsetInfo charset = CharsetInfo.FindByCharsetName(name);
			if (charset == null) {
				return CharsetInfo.Latin1Encoding;
			}
			return charset.GetEncoding();
		}
		/// <summary>
		/// Charset id that matches GetClientEncoding, falling back to id 8.
		/// </summary>
		private int GetClientCharsetId() {
			SessionVariables settings = this.snapshot.SessionSettings;
			string name = settings.GetValue(SessionVariables.CharacterSetClient);
			CharsetInfo charset = CharsetInfo.FindByCharsetName(name);
			if (charset == null) {
				return 8;
			}
			return charset.GetCharsetId();
		}
		/// <summary>
		/// Encoding for outgoing text: the results charset, or the connection charset when that is
		/// empty, and Latin-1 when neither is known. GetResultCharsetId and GetResultMaxLength use
		/// the same lookup, so all three agree.
		/// </summary>
		private Encoding GetResultEncoding() {
			string name = this.snapshot.SessionSettings.GetValue(SessionVariables.CharacterSetResults);
			if (StringSplitter.IsEmpty(name)) {
				name = this.snapshot.SessionSettings.GetValue(SessionVariables.CharacterSetConnection);
			}
			CharsetInfo charset = CharsetInfo.FindByCharsetName(name);
			if (charset != null) {
				return charset.GetEncoding();
			}
			return CharsetInfo.Latin1Encoding;
		}
		private int GetResultCharsetId() {
			string name = this.snapshot.SessionSettings.GetValue(SessionVariables.CharacterSetResults);
			if (StringSplitter.IsEmpty(name)) {
				name = this.snapshot.SessionSettings.GetValue(SessionVariables.CharacterSetConnection);
			}
			CharsetInfo charset = CharsetInfo.FindByCharsetName(name);
			if (charset != null) {
				return charset.GetCharsetId();
			}
			return 8;
		}
		/// <summary>
		/// Falls back to 8 when the charset is unknown.
		/// </summary>
		private int GetResultMaxLength() {
			string name = this.snapshot.SessionSettings.GetValue(SessionVariables.CharacterSetResults);
			if (StringSplitter.IsEmpty(name)) {
				name = this.snapshot.SessionSettings.GetValue(SessionVariables.CharacterSetConnection);
			}
			CharsetInfo charset = CharsetInfo.FindByCharsetName(name);
			if (charset != null) {
				return charset.GetMaxLength();
			}
			return 8;
		}
		/// <summary>
		/// Answers one packet, or produces the greeting when packet is null. Before login, null
		/// builds the greeting and stores the seed, and a packet is read as the handshake reply,
		/// which completes login with an OK when accepted. After login every packet is a command.
		/// Sequence example: a client packet numbered 1 moves the counter to 2, the reply is
		/// numbered 2, and the finally leaves 3 until the next header overwrites it. The greeting
		/// goes out as 0 and leaves 1.
		/// </summary>
		private byte[] HandlePacket(byte[] packet) {
			if (packet != null) {
				this.sequence++;
			}
			byte[] result = null;
			try {
				// Read from the session settings, so Attach must already have run.
				Encoding encoding = this.GetResultEncoding();
				MySqlError error = null;
				if (!this.authenticated) {
					if (packet == null) {
						try {
							byte[] seedPart1 = PacketFactory.CreateSeedPart1();
							byte[] seedPart2 = PacketFactory.CreateSeedPart2();
							ByteBuffer buffer = new ByteBuffer();
							buffer.Write(seedPart1);
							buffer.Write(seedPart2);
							this.seed = buffer.ToArray();
							return PacketFactory.CreateHandshakeResponse(this.sequence, this.connectionId, seedPart1, seedPart2, this.snapshot.EnableTransactions, this.snapshot.HasCertificate);
						}
						catch (Exception ex) {
							error = MySqlError.BadHandshake.WithMessage(ExceptionFormatter.GetMessage(ex));
						}
					}
					else {
						try {
							error = this.ReadHandshakeResponse(packet);
							// TLS support is recorded even when the handshake failed.
							this.clientSupportsTls = ((this.handshake.CapabilityFlags & 2048) == 2048);
						}
						catch (ConnectorException ex) {
							error = MySqlError.BadHandshake.WithMessage(ExceptionFormatter.GetMessage(ex));
						}
						if (error == null) {
							// Only a handshake with no error makes the session authenticated, and
							// every later packet then goes to the command branch.
							this.authenticated = true;
							return PacketFactory.CreateOkPacket(this.sequence, 0, 0, 0, "", false, encoding);
						}
					}
				}
				else {
					try {
						// Each command type is logged at level 2. Quit is handled here and never
						// reaches DispatchCommand.
						CommandPacket command = CommandPacket.ParseCommand(packet, encoding);
						if (command != null) {
							int type = command.GetCommandType();
							if (type == 3) {
								if (this.log != null) {
									this.log.Write(2, base.GetSessionKey(), command.GetCommandText());
								}
							}
							else if (type == 22) {
								if (this.log != null) {
									this.log.Write(2, base.GetSessionKey(), CommandPacket.GetCommandName(type) + ":" + command.GetCommandText());
								}
							}
							else if (type == 1) {
								if (this.log != null) {
									this.log.Write(2, base.GetSessionKey(), CommandPacket.GetCommandName(type));
								}
								// Disconnect runs and no reply is built, so nothing is written.
								this.Disconnect();
								return null;
							}
							else if (this.log != null) {
								this.log.Write(2, base.GetSessionKey(), CommandPacket.GetCommandName(type));
							}
						}
						// A null command is still passed on, and BuildResponse answers it with an
						// error packet.
						result = this.BuildResponse(this.sequence, command, encoding);
						return result;
					}
					catch (RemotingException ex) {
						if (this.log != null) {
							this.log.Write(0, base.GetSessionKey(), ErrorMessages2.FormatMessage("The query failed: '{0}'.", new object[] { ExceptionFormatter.GetMessage(ex) }));
						}
						error = MySqlError.UnknownCommand.WithMessage(ExceptionFormatter.GetMessage(ex));
					}
				}
				if (error == null) {
					result = PacketFactory.CreateErrorPacket(this.sequence, MySqlError.UnknownCommand, encoding);
					if (this.log != null) {
						this.log.Write(0, base.GetSessionKey(), ErrorMessages2.FormatMessage("Unknown command.", new object[0]));
					}
				}
				else {
					result = PacketFactory.CreateErrorPacket(this.sequence, error, encoding);
					if (this.log != null) {
						this.log.Write(0, base.GetSessionKey(), error.GetMessage());
					}
				}
				return result;
			}
			finally {
				// Runs on every exit, including the early greeting and OK returns.
				this.sequence += 1;
			}
		}
		/// <summary>
		/// Records activity and creates the buffer on first use. With reset, it replaces the
		/// contents instead of appending; ReadNextResponse uses that to keep only the bytes after a
		/// consumed packet. Write failures are ignored.
		/// </summary>
		private void AppendInput(byte[] data, bool reset) {
			this.lastActivity = MySqlDateTime.Now();
			if (this.inputBuffer == null) {
				this.inputBuffer = new ByteBuffer();
			}
			if (reset) {
				this.inputBuffer.Clear();
			}
			try {
				this.inputBuffer.Write(data);
			}
			catch (IOException) {
			}
		}
		/// <summary>
		/// Sends the held reply, or first builds one from buffered input. pendingOutput is cleared
		/// even when the session is closed, and errors are only logged, so a failed reply is
		/// dropped, not retried.
		/// </summary>
		private void FlushPending() {
			try {
				if (this.pendingOutput == null) {
					this.pendingOutput = this.ReadNextResponse();
				}
				if (!this.closed && this.pendingOutput != null) {
					this.WriteBuffer(this.pendingOutput);
				}
				this.pendingOutput = null;
			}
            catch (Exception ex)
            {
                if (this.log != null)
                {
                    this.log.Write(0, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                }
            }
		}
		/// <summary>
		/// Takes one complete packet from the input and returns its reply, all under SyncRoot. If
		/// no buffer exists yet, it creates one and returns the greeting. Otherwise the header
		/// gives the payload length and sequence, and the packet size is the payload plus 4 header
		/// bytes. Example: a 5-byte payload with 12 bytes buffered takes 9 bytes, keeps the other 3
		/// and answers. With too few bytes it returns null and leaves the buffer alone. A header
		/// rejected against maxPacketSize gets an error reply numbered one past the current
		/// sequence.
		/// </summary>
		private byte[] ReadNextResponse() {
			lock (this.SyncRoot) {
				if (this.inputBuffer == null) {
					this.inputBuffer = new ByteBuffer();
					byte[] result = this.HandlePacket(null);
					return result;
				}
				if (this.inputBuffer.GetLength() > 0L) {
					byte[] data = this.inputBuffer.ToArray();
					int[] header = new int[2];
					try {
						PacketFactory.ReadPacketHeader(data, header, this.maxPacketSize);
					}
					catch (ConnectorException ex) {
						if (this.log != null) {
							this.log.Write(0, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
						}
						byte[] result = PacketFactory.CreateErrorPacket((byte)(this.sequence + 1), MySqlError.UnknownCommand.WithMessage(ExceptionFormatter.GetMessage(ex)), this.GetResultEncoding());
						return result;
					}
					int length = header[0] + 3 + 1;
					// The reply follows the numbering of the client's header, so the counter is
					// reset before HandlePacket runs.
					this.sequence = (byte)header[1];
					if (length <= data.Length) {
						byte[] packet = new byte[length];
						byte[] rest = new byte[data.Length - length];
						ArrayCopier.Copy(data, 0, packet, 0, length);
						ArrayCopier.Copy(data, length, rest, 0, data.Length - length);
						this.AppendInput(rest, true);
						byte[] result = this.HandlePacket(packet);
						return result;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// One step of the input loop. It builds a reply if none is held, starts TLS when enabled,
		/// supported by the client and not yet begun, then writes the reply. The reply is built
		/// before StartTls, so the reply to the handshake is written after the upgrade has begun.
		/// Without a socket the reply is only logged. Each stage logs and swallows its own errors.
		/// </summary>
		private void ProcessInput() {
			if (this.pendingOutput == null) {
				try {
					this.pendingOutput = this.ReadNextResponse();
				}
                catch (Exception ex)
                {
                    if (this.log != null)
                    {
                        this.log.Write(0, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                    }
                }
			}
			if (this.tlsEnabled && this.clientSupportsTls && this.tlsState == 0) {
				this.tlsState = 1;
				try {
					this.StartTls();
				}
                catch (Exception ex)
                {
                    if (this.log != null)
                    {
                        this.log.Write(0, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                    }
                }
			}
			if (!this.closed && this.pendingOutput != null) {
				try {
					// hasSocket was fixed at construction by whether a socket was given.
					if (this.hasSocket) {
						this.WriteBuffer(this.pendingOutput);
					}
					else {
						if (this.log != null) {
							this.log.WriteData(3, base.GetSessionKey(), "", this.pendingOutput);
						}
						if (this.log != null) {
							this.log.WriteData(3, base.GetSessionKey(), "", this.pendingOutput);
						}
					}
					this.pendingOutput = null;
				}
                catch (Exception ex)
                {
                    if (this.log != null)
                    {
                        this.log.Write(0, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                    }
                }
			}
		}
		/// <summary>
		/// True while any buffered bytes remain, whether or not they form a complete packet.
		/// </summary>
		private bool HasInput() {
			bool result = this.inputBuffer != null && this.inputBuffer.GetLength() > 0L;
			return result;
		}
        /// <summary>
        /// Writes a full result set: a header with the column count, one field packet per column,
        /// an EOF, the rows and a closing EOF, each numbered from sequenceHolder[0] and advancing
        /// it. The closing EOF uses the current number without advancing it; the caller does that.
        /// Example from 1 with 2 columns and 3 rows: header 1, fields 2–3, EOF 4, rows 5–7, closing
        /// EOF 8. Streamed sets are read with MoveNext and return the rows sent so far if the
        /// session closes; other sets are written by index. Any failure is rethrown as a generic
        /// protocol error.
        /// </summary>
        private int WriteResultSet(BinaryWriterBase writer, byte[] sequenceHolder, string database, ResultSet resultSet, bool more, Encoding encoding)
        {
            int count = 0;
            if (resultSet == null)
            {
                throw new ConnectorException("Protocol", ErrorMessages2.FormatMessage("The data packet cannot be null.", new object[0]));
            }
            int result;
            try
            {
                writer.WriteBytes(PacketFactory.CreateResultSetHeader(sequenceHolder[0]++, resultSet.GetColumnCount(), null));
                for (int i = 0; i < resultSet.GetColumnCount(); i++)
                {
                    ColumnDefinition column = resultSet.GetColumn(i);
                    writer.WriteBytes(PacketFactory.CreateFieldPacket(sequenceHolder[0]++, column, database, false, encoding));
                }
                writer.WriteBytes(PacketFactory.CreateEofPacket(sequenceHolder[0]++, 0, 0, more));
                if (resultSet.IsStreamMode())
                {
                    while (resultSet.MoveNext())
                    {
                        if (this.closed)
                        {
                            result = count;
                            return result;
                        }
                        writer.WriteBytes(PacketFactory.CreateRowDataPackets(sequenceHolder[0]++, resultSet, -1, encoding));
                        count++;
                    }
                }
                else
                {
                    for (int i = 0; i < resultSet.GetRowCount(); i++)
                    {
                        writer.WriteBytes(PacketFactory.CreateRowDataPackets(sequenceHolder[0]++, resultSet, i, encoding));
                    }
                    count = resultSet.GetRowCount();
                }
                writer.WriteBytes(PacketFactory.CreateEofPacket(sequenceHolder[0], 0, 0, more));
                result = count;
            }
            catch (Exception)
            {
                throw new ConnectorException("Protocol", ErrorMessages2.FormatMessage("Error creating EOF packet.", new object[0]));
            }
            return result;
        }
		/// <summary>
		/// Maps a visible database name to a handler from the server. An unknown or unprivileged
		/// name throws through FindDatabase.
		/// </summary>
		private DataSource GetDataSource(string name) {
			DatabaseDefinition database = this.FindDatabase(name);
            DataSource source = this.server.CreateDatabaseHandler(database);
            return source;
        }
		/// <summary>
		/// Built once per session and then cached. It combines the handlers of every database
		/// visible at first use and skips those without a handler.
		/// </summary>
		private DataSource GetSchemaDataSource() {
			if (this.schemaSource == null) {
				this.schemaSource = new SchemaDataSource();
				DatabaseDefinition[] databases = this.GetDatabases();
				for (int i = 0; i < databases.Length; i++) {
					DatabaseDefinition database = databases[i];
					DataSource source = this.GetDataSource(database.Name);
					if (source != null) {
						((SchemaDataSource)this.schemaSource).AddSource(database, source);
					}
				}
			}
			return this.schemaSource;
		}
		/// <summary>
		/// Case-insensitive match against the session's visible databases. Throws "Unknown
		/// database" when there is no match, which is always the case before login.
		/// </summary>
		private DatabaseDefinition FindDatabase(string name) {
			DatabaseDefinition[] databases = this.GetDatabases();
			for (int i = 0; i < databases.Length; i++) {
				DatabaseDefinition result = databases[i];
				if (StringSplitter.EqualsIgnoreCase(result.Name, name)) {
					return result;
				}
			}
			throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("Unknown database '{0}'.", new object[] { name }));
		}
		/// <summary>
		/// Shuts the session down and answers OK.
		/// </summary>
		private VersionInfo HandleQuit() {
			this.Shutdown();
			return new VersionInfo();
		}
		/// <summary>
		/// Runs the permission hook, then sets the current database. FindDatabase throws for an
		/// unknown name, and the caller turns that into an error reply.
		/// </summary>
		private object UseDatabase(string name) {
			MySqlError error = this.ExecuteCommand("OPERATION_METADATA", name, null);
			if (error != null) {
				return error;
			}
			this.state.CurrentDatabase = this.FindDatabase(name);
			return new VersionInfo(0, 0, 0, ErrorMessages2.FormatMessage("Database Changed.", new object[0]));
		}
		/// <summary>
		/// Splits the SQL text into statements and runs them in order, keeping one result per
		/// statement. Inserts, updates and deletes give OK info carrying the affected-row count. If
		/// any statement throws a ConnectorException, all results are discarded and only an error
		/// is returned; statements already run keep their effects. A single statement returns its
		/// result alone, and several return the array, which BuildResponse sends as a chain of
		/// results.
		/// </summary>
		private object ExecuteQuery(string sql, ParameterList<Parameter> parameters) {
			BatchRequest[] requests;
			try {
				requests = BatchRequest.ParseAll(sql, CommandFactory.GetInstance());
			}
            catch (Exception e)
            {
                // A parse failure becomes a ConnectorException, which DispatchCommand turns into
                // an error reply.
                throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(e));
            }
			object[] results = new object[requests.Length];
			for (int i = 0; i < requests.Length; i++) {
				BatchRequest request = requests[i];
				Statement statement = request.GetStatement();
				try {
					if (statement is CursorSelectStatement) {
						results[i] = this.ExecuteSelect(request, parameters);
					}
					else if (statement is DmlBuilder) {
						int affected = this.ExecuteUpdate(request, parameters);
						results[i] = new VersionInfo(affected, 0, 0, "");
					}
					else if (statement is UpdateStatement) {
						int affected = this.ExecuteUpdate(request, parameters);
						results[i] = new VersionInfo(affected, 0, 0, "");
					}
					else if (statement is DeleteStatement) {
						int affected = this.ExecuteUpdate(request, parameters);
						results[i] = new VersionInfo(affected, 0, 0, "");
					}
					else if (statement is TransactionCommand) {
						results[i] = this.HandleTransaction((TransactionCommand)statement);
					}
					else if (statement is ExecStatement) {
						results[i] = this.ExecuteCall(request);
					}
					else if (statement is DescribeCommand) {
						results[i] = this.Describe((DescribeCommand)statement);
					}
					else if (statement is ShowStatement) {
						results[i] = this.Show(request);
					}
					else if (statement is SetCommand) {
						results[i] = this.SetVariables((SetCommand)statement);
					}
					else if (statement is VariableLimitClause) {
						VariableLimitClause variable = (VariableLimitClause)statement;
						results[i] = this.SelectVariable(variable.GetScope(), variable.GetVariableName());
					}
					else if (statement is HelpCommand) {
						results[i] = this.Help((HelpCommand)statement);
					}
					else if (statement is UseDatabaseCommand) {
						string databaseName = ((UseDatabaseCommand)statement).GetDatabaseName();
						results[i] = this.UseDatabase(databaseName);
					}
					else {
						// Statement kinds that aren't recognized get a plain OK without running
						// anything.
						results[i] = new VersionInfo();
					}
				}
				catch (ConnectorException ex) {
					if (this.log != null) {
						TextBuilder builder = new TextBuilder();
						builder.Append(ErrorMessages2.FormatMessage("Failure executing the SQL statement '{0}'.", new object[] { request.GetText() })).Append("\r\n");
						builder.Append(ExceptionFormatter.GetMessage(ex));
						this.log.Write(2, base.GetSessionKey(), builder.ToString());
					}
					return MySqlError.SocketCreateError.WithMessage(ExceptionFormatter.GetMessage(ex));
				}
			}
			if (results.Length == 1) {
				return results[0];
			}
			return results;
		}
		/// <summary>
		/// Runs the permission hook for the current database, then returns that database's columns
		/// of the table as field definitions.
		/// </summary>
		private object ListFields(string table) {
			string database = this.GetDatabaseName(null);
			MySqlError error = this.ExecuteCommand("OPERATION_METADATA", database, null);
			if (error != null) {
				return error;
			}
			return this.GetFieldList(table);
		}
		/// <summary>
		/// Parses one statement, checks permission for its operation, database and table, then
		/// registers it. A parse failure returns a syntax error naming ServerConstants.ProductName
		/// and the SQL text. The reply pairs the new id with both definition arrays for
		/// BuildResponse to send as the prepare answer.
		/// </summary>
		private object PrepareStatement(string sql) {
			BatchRequest request;
			try {
				request = BatchRequest.Parse(sql);
			}
            catch (Exception)
            {
                return MySqlError.ParseError.WithMessage(ErrorMessages2.FormatMessage("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", new object[]
                {
                    ServerConstants.ProductName,
                    sql
                }));
            }
			Statement statement = request.GetStatement();
			string operation = ClientSession.GetOperationName(statement);
			string database = this.GetDatabaseName(request.GetStatement());
			string table = statement.GetTableName();
			MySqlError error = this.ExecuteCommand(operation, database, table);
			if (error != null) {
				return error;
			}
			int charsetId = this.GetResultCharsetId();
			ClientSession.PreparedStatement prepared = this.statements.Register(request, charsetId);
			return new ParameterSet((int)prepared.Id, prepared.ParameterDefs, prepared.ColumnDefs);
		}
		/// <summary>
		/// An unknown id is ignored. The NullMarker reply matches no packet type in BuildResponse,
		/// so nothing is sent back.
		/// </summary>
		private object CloseStatement(long id) {
			this.statements.Remove(id);
			return new NullMarker();
		}
		/// <summary>
		/// Decodes an execute payload for a stored statement. It reads a flags byte and an
		/// iteration count, which are read past. When there are parameters, it then reads a null
		/// bitmap of (count + 7) / 8 bytes and a new-params-bound byte; when that byte is 1, one
		/// 16-bit type per parameter follows, with the top bit masked off. Example: 10 parameters
		/// give a 2-byte bitmap, and bit i, counted from the least significant, marks parameter i
		/// as null. Without a types block every type stays 0.
		/// </summary>
		private object ExecuteStatement(long id, byte[] payload) {
			ClientSession.PreparedStatement prepared = this.statements.Find(id);
			if (prepared == null) {
				throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("No prepared SQL statement.", new object[0]));
			}
			MemoryByteReader reader = new MemoryByteReader(payload);
			int count = prepared.ColumnDefs.Length;
			Encoding encoding = this.GetClientEncoding();
			int charsetId = this.GetClientCharsetId();
			int[] types = new int[count];
			object[] values = new object[count];
			try {
				int flags = reader.ReadByte();
				long iterations = reader.ReadInt32LE();
				if (count > 0) {
					int nullBitmap = reader.ReadIntOfSize((count + 7) / 8);
					int newParamsBound = reader.ReadByte();
					if (newParamsBound == 1) {
						for (int i = 0; i < count; i++) {
							types[i] = (reader.ReadInt16LE() & 32767);
						}
					}
					for (int i = 0; i < count; i++) {
						bool isNull = (nullBitmap & 1) > 0;
						// A parameter with long data bound takes no value from the payload; its
						// bytes are filled in by the next loop.
						if (prepared.BoundValues[i] == null) {
							values[i] = (isNull ? null : SqlTypeConverter.ReadValue(types[i], reader, encoding));
						}
						nullBitmap >>= 1;
					}
				}
				// Long data is applied only for type codes 15, 253 and 254. It is decoded in the
				// client charset and added after any text value already present.
				for (int i = 0; i < count; i++) {
					byte[] longData = (byte[])prepared.BoundValues[i];
					if (longData != null) {
						int type = types[i];
						if (type == 15 || type == 253 || type == 254) {
							if (values[i] is string) {
								string text = (string)values[i];
								TextBuilder builder = new TextBuilder();
								if (text != null) {
									builder.Append(text);
								}
								builder.Append(CharsetInfo.DecodeString(longData, charsetId));
								values[i] = builder.ToString();
							}
							else {
								values[i] = CharsetInfo.DecodeString(longData, charsetId);
							}
						}
					}
				}
			}
            catch (IOException ex)
            {
                throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
            }
			// Parameters are named by their 1-based position: "1", "2" and so on.
			ParameterList<Parameter> parameters = new ParameterList<Parameter>();
			for (int i = 0; i < count; i++) {
				parameters.Add(new Parameter(string.Concat(i + 1), values[i]));
			}
            Statement statement = prepared.Statement.GetStatement();
            // Data-changing statements return OK with the affected-row count. Everything else runs
            // as a select, whose result set is marked for fetching.
            if (statement is DmlBuilder || statement is UpdateStatement || statement is DeleteStatement)
            {
                int affected = this.ExecuteUpdate(prepared.Statement, parameters);
                return new VersionInfo(affected, 0, 0, "");
            }
            ResultSet result = this.ExecuteSelect(prepared.Statement, parameters);
            if (result != null)
            {
                result.SetFetching(true);
            }
            return result;
        }
		/// <summary>
		/// Adds one chunk of long data to a parameter, concatenated onto earlier chunks, so a value
		/// can arrive in pieces. An out-of-range index or null data is ignored, and the NullMarker
		/// reply sends nothing.
		/// </summary>
		private object AppendLongData(long id, int index, byte[] data) {
			ClientSession.PreparedStatement prepared = this.statements.Find(id);
			if (prepared == null) {
				throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("No prepared SQL statement.", new object[0]));
			}
			if (index > -1 && index < prepared.ColumnDefs.Length && data != null) {
				ByteBuffer buffer = new ByteBuffer();
				try {
					byte[] existing = (byte[])prepared.BoundValues[index];
					try {
						if (existing != null) {
							buffer.Write(existing);
						}
						buffer.Write(data);
					}
					catch (IOException ex) {
						throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
					}
					prepared.BoundValues[index] = buffer.ToArray();
				}
				finally {
					try {
						buffer.Close();
					}
					catch (IOException) {
					}
				}
			}
			return new NullMarker();
		}
		/// <summary>
		/// Drops all accumulated long data, so the next execute reads every value from its payload.
		/// </summary>
		private object ResetStatement(long id) {
			ClientSession.PreparedStatement prepared = this.statements.Find(id);
			if (prepared == null) {
				throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("No prepared SQL statement.", new object[0]));
			}
			prepared.BoundValues = new object[prepared.ColumnDefs.Length];
			return new VersionInfo();
		}
		/// <summary>
		/// Answered with an EOF-style packet built from the 0..0 range.
		/// </summary>
		private object SetOption() {
			return new IntRange(0, 0);
		}
		/// <summary>
		/// Transaction statements are answered with OK and nothing else is done.
		/// </summary>
		private object HandleTransaction(TransactionCommand command) {
			return new VersionInfo();
		}
		/// <summary>
		/// DESCRIBE uses the non-full SHOW COLUMNS layout, filled from GetColumnRows, whose
		/// upper-case keys provide those fields.
		/// </summary>
		private object Describe(DescribeCommand command) {
			ColumnDefinition[] columns = ResultColumns.ForColumns(false);
			string database = this.GetDatabaseName(command);
			string table = command.GetTableName();
			ValueList rows = this.GetColumnRows(database, table);
			return new ResultSet(database, columns, rows);
		}
		/// <summary>
		/// Routes a SHOW statement by its kind code. Kind 31 is answered only with the SESSION
		/// modifier. Any other modifier, and any kind not listed, falls through to a "not
		/// supported" error naming the SQL.
		/// </summary>
		private ResultSet Show(BatchRequest request) {
			ShowStatement show = (ShowStatement)request.GetStatement();
			string database = this.GetDatabaseName(show);
			switch (show.GetKind()) {
			case 2: return this.ShowCharsets(show.GetFilter());
			case 3: return this.ShowCollations(show.GetFilter());
			case 4: return this.ShowColumns(database, show.GetModifier(), show.GetTableName());
			case 8: return this.ShowCreateTable(show.GetTableName());
			case 10: return this.ShowDatabases();
			case 15: return this.ShowProcessList(show.GetFilter());
			case 17: return this.ShowIndexes(database, show.GetTableName());
			case 25: return this.ShowProcedureStatus(database, show.GetFilter());
			case 31:
                if (StringSplitter.EqualsIgnoreCase("SESSION", show.GetModifier()))
                {
                    return this.ShowSessionStatus(show.GetFilter());
                }
                break;
			case 32: return this.ShowTableStatus(database, show.GetModifier(), show.GetFilter());
			case 33: return this.ShowTables(database, show.GetModifier(), show.GetPattern());
			case 34: return this.ShowKeys(show.GetTableName(), show.GetFilter());
			case 35: return this.ShowVariables(show.GetModifier(), show.GetFilter());
			case 36: return this.ShowWarnings();
			}
			throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("The SQL statement '{0}' is not supported.", new object[] { request.GetText() }));
		}
		/// <summary>
		/// Matches every known charset name against the filter, then builds one row per match from
		/// the charset table.
		/// </summary>
		private ResultSet ShowCharsets(ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.Charsets;
			string[] names = new string[CharsetInfo.Charsets.Length];
			for (int i = 0; i < CharsetInfo.Charsets.Length; i++) {
				CharsetInfo charset = CharsetInfo.Charsets[i];
				names[i] = charset.GetCharsetName();
			}
			ValueList matches = new ValueList();
			FilterEvaluator.AddMatchingNames(names, filter, matches);
			ValueList rows = new ValueList();
			for (int i = 0; i < matches.GetCount(); i++) {
				string name = (string)matches.GetItem(i);
				CharsetInfo charset = CharsetInfo.FindByCharsetName(name);
				if (charset != null) {
					FilterItem row = new DataItemStore();
					try {
						row.AddValue("CHARSET", charset.GetCharsetName());
						row.AddValue("DESCRIPTION", charset.GetDescription());
						row.AddValue("DEFAULT_COLLATION", charset.GetCollationName() ?? "");
						row.AddValue("MAXLEN", string.Concat(charset.GetMaxLength()));
						rows.Add(row);
					}
                    catch (ConnectorException ex)
                    {
                        throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                    }
				}
			}
			return new ResultSet("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// Same flow as ShowCharsets but keyed on collation names. ID carries the charset id and
		/// SORTLEN the minimum length.
		/// </summary>
		private ResultSet ShowCollations(ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.Collations;
			string[] names = new string[CharsetInfo.Charsets.Length];
			for (int i = 0; i < CharsetInfo.Charsets.Length; i++) {
				CharsetInfo charset = CharsetInfo.Charsets[i];
				names[i] = charset.GetCollationName();
			}
			ValueList matches = new ValueList();
			FilterEvaluator.AddMatchingNames(names, filter, matches);
			ValueList rows = new ValueList();
			for (int i = 0; i < matches.GetCount(); i++) {
				string name = (string)matches.GetItem(i);
				CharsetInfo charset = CharsetInfo.FindByCollationName(name);
				if (charset != null) {
					FilterItem row = new DataItemStore();
					try {
						row.AddValue("COLLATION", charset.GetCollationName());
						row.AddValue("CHARSET", charset.GetCharsetName());
						row.AddValue("ID", string.Concat(charset.GetCharsetId()));
						row.AddValue("DEFAULT", charset.IsDefault() ? "Yes" : "No");
						row.AddValue("COMPILED", charset.IsCompiled() ? "Yes" : "No");
						row.AddValue("SORTLEN", string.Concat(charset.GetMinLength()));
						rows.Add(row);
					}
                    catch (ConnectorException ex)
                    {
                        throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                    }
				}
			}
			return new ResultSet("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// FULL, compared case-insensitively, chooses the wider layout. Rows always carry every
		/// field: DEFAULT is null, and KEY is PRI only for key columns.
		/// </summary>
		private ResultSet ShowColumns(string database, string modifier, string table) {
			bool full = modifier != null && TextComparer.EqualsIgnoreCase(modifier, "FULL");
			ColumnDefinition[] columns = ResultColumns.ForColumns(full);
			DataSource source = this.GetDataSource(database);
			ColumnInfo[] infos;
			// Every call into a data source holds a lock on that source for its duration, here and
			// in the other methods that query one.
			lock (source) {
				try {
					infos = source.GetColumns(database, null, table);
				}
				catch (Exception ex) {
					throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
				}
			}
			ValueList rows = new ValueList();
			for (int i = 0; i < infos.Length; i++) {
				ColumnInfo info = infos[i];
				DataItemStore row = new DataItemStore();
				row.AddValue("FIELD", info.GetName());
				row.AddValue("TYPE", info.GetTypeName());
				row.AddValue("NULL", info.IsNullable() ? "YES" : "NO");
				row.AddValue("KEY", info.IsKey() ? "PRI" : "");
				row.AddValue("DEFAULT", null);
				string extra = "";
				if (info.IsAutoIncrement()) {
					extra += "auto_increment";
				}
				row.AddValue("EXTRA", extra);
				row.AddValue("PRIVILEGES", "select,insert,update,references");
				row.AddValue("COMMENT", "");
				rows.Add(row);
			}
			return new ResultSet(database, columns, rows);
		}
		/// <summary>
		/// Rebuilds a CREATE TABLE statement from the current database's column metadata. It writes
		/// one indented line per column with its SQL type, plus NOT NULL when the column isn't
		/// nullable, then a PRIMARY KEY clause listing the key columns, and ends with a utf8
		/// charset suffix. Example: key column id and column name give `id` … NOT NULL, `name` …,
		/// then PRIMARY KEY(`id`).
		/// </summary>
		private ResultSet ShowCreateTable(string table) {
			ColumnDefinition[] columns = ResultColumns.CreateTable;
			string database = this.GetDatabaseName(null);
			DataSource source = this.GetDataSource(database);
			ColumnInfo[] infos;
			lock (source) {
				try {
					infos = source.GetColumns(database, null, table);
				}
                catch (Exception ex)
                {
                    throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                }
			}
			TextBuilder builder = new TextBuilder();
			builder.Append("CREATE TABLE `").Append(table).Append("` (");
			TextBuilder keys = new TextBuilder();
			string newLine = "\n";
			string indent = "  ";
			for (int i = 0; i < infos.Length; i++) {
				ColumnInfo info = infos[i];
				string name = info.GetName();
				int dataType = info.GetDataType();
				int size = info.GetSize();
				bool isKey = info.IsKey();
				// The size passed for the type of a key column is capped at 255.
				if (isKey && size > 255) {
					size = 255;
				}
				string typeName = SqlTypeConverter.ToSqlTypeName(dataType, size, true);
				string nullable = info.IsNullable() ? "" : "NOT NULL";
				string extra = "";
				if (i > 0) {
					builder.Append(",");
				}
				builder.Append(newLine).Append(indent).Append("`").Append(name).Append("`");
				builder.Append(" ").Append(typeName);
				if (nullable != "") {
					builder.Append(" ").Append(nullable);
				}
				if (extra != "") {
					builder.Append(" ").Append(extra);
				}
				if (isKey) {
					if (keys.GetLength() > 0) {
						keys.Append(", ");
					}
					keys.Append("`").Append(name).Append("`");
				}
			}
			if (keys.GetLength() > 0) {
				builder.Append(", ").Append(newLine).Append(indent).Append("PRIMARY KEY(").Append(keys.ToString()).Append(")");
			}
			builder.Append(newLine).Append(")  DEFAULT CHARSET=utf8");
			DataItemStore row = new DataItemStore();
			row.AddValue("CREATE_TABLE", builder.ToString());
			ValueList rows = new ValueList();
			rows.Add(row);
			return new ResultSet(database, columns, rows);
		}
		/// <summary>
		/// One row per database visible to the account.
		/// </summary>
		private ResultSet ShowDatabases() {
			ColumnDefinition[] columns = ResultColumns.ForSingleColumn("Database", "Database", "Database");
			ValueList rows = new ValueList();
			DatabaseDefinition[] databases = this.GetDatabases();
			for (int i = 0; i < databases.Length; i++) {
				DatabaseDefinition database = databases[i];
				DataItemStore row = new DataItemStore();
				row.AddValue("Database", database.Name);
				rows.Add(row);
			}
			return new ResultSet("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// Lists each key column as its own unique index named after the column. SEQ_IN_INDEX is
		/// numbered 1, 2, … across key columns only.
		/// </summary>
		private ResultSet ShowIndexes(string database, string table) {
			ColumnDefinition[] columns = ResultColumns.Indexes;
			DataSource source = this.GetDataSource(database);
			ColumnInfo[] infos;
			lock (source) {
				try {
					infos = source.GetColumns(database, null, table);
				}
                catch (Exception ex)
                {
                    throw new ConnectorException("Connection", base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                }
			}
			int position = 0;
			ValueList rows = new ValueList();
			for (int i = 0; i < infos.Length; i++) {
				ColumnInfo info = infos[i];
				if (info.IsKey()) {
					DataItemStore row = new DataItemStore();
					row.AddValue("TABLE", info.GetTableName());
					row.AddValue("NON_UNIQUE", "0");
					row.AddValue("KEY_NAME", info.GetName() + "_UNIQUE");
					row.AddValue("SEQ_IN_INDEX", string.Concat(++position));
					row.AddValue("COLUMN_NAME", info.GetName());
					row.AddValue("NULL", "");
					row.AddValue("INDEX_TYPE", "BTREE");
					row.AddValue("COMMENT", "");
					row.AddValue("INDEX_COMMENT", "");
					rows.Add(row);
				}
			}
			return new ResultSet(database, columns, rows);
		}
		/// <summary>
		/// Answers with the procedure-status layout and no rows.
		/// </summary>
		private ResultSet ShowProcedureStatus(string database, ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.ProcedureStatus;
			ValueList rows = new ValueList();
			return new ResultSet(database, columns, rows);
		}
		/// <summary>
		/// Answers with the session-status layout and no rows.
		/// </summary>
		private ResultSet ShowSessionStatus(ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.SessionStatus;
			ValueList rows = new ValueList();
			return new ResultSet("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// Answers with the process-list layout and no rows, labelled with the current database.
		/// </summary>
		private ResultSet ShowProcessList(ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.ProcessList;
			ValueList rows = new ValueList();
			string database = this.GetDatabaseName(null);
			return new ResultSet(database, columns, rows);
		}
		/// <summary>
		/// Lists tables and then procedures of the database, or of the current one when the name is
		/// empty, keeping rows whose NAME passes the filter. Every row reports InnoDB and an empty
		/// comment. Source errors become a ConnectorException carrying the session key.
		/// </summary>
		private ResultSet ShowTableStatus(string database, string modifier, ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.TableStatus;
			ValueList rows = new ValueList();
			if (StringSplitter.IsEmpty(database)) {
				database = this.GetDatabaseName(null);
			}
			DataSource source = this.GetDataSource(database);
			try {
				ColumnInfo2[] tables;
				ColumnInfo2[] procedures;
				lock (source) {
					tables = source.GetTables(database, null);
					procedures = source.GetProcedures(database, null);
				}
				if (tables != null) {
					for (int i = 0; i < tables.Length; i++) {
						ColumnInfo2 table = tables[i];
						FilterItem row = new DataItemStore();
						row.AddValue("NAME", table.GetName());
						row.AddValue("ENGINE", "InnoDB");
						row.AddValue("COMMENT", "");
						if (FilterEvaluator.MatchesItem(filter, row, "NAME")) {
							rows.Add(row);
						}
					}
				}
				if (procedures != null) {
					for (int i = 0; i < procedures.Length; i++) {
						ColumnInfo2 procedure = procedures[i];
						FilterItem row = new DataItemStore();
						row.AddValue("NAME", procedure.GetName());
						row.AddValue("ENGINE", "InnoDB");
						row.AddValue("COMMENT", "");
						if (FilterEvaluator.MatchesItem(filter, row, "NAME")) {
							rows.Add(row);
						}
					}
				}
			}
            catch (Exception ex)
            {
                throw new ConnectorException("Connection", base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
            }
			return new ResultSet("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// The name column is titled Tables_in_ followed by the database name, and the rows come
		/// from GetTableRows.
		/// </summary>
		private ResultSet ShowTables(string database, string modifier, string pattern) {
			string columnName = "Tables_in_" + database;
			bool full = modifier != null && TextComparer.EqualsIgnoreCase(modifier, "FULL");
			ColumnDefinition[] columns = ResultColumns.ForTables(full, "TableName", columnName, columnName);
			ValueList rows = this.GetTableRows(database);
			return new ResultSet("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// Answers with the index layout and no rows.
		/// </summary>
		private ResultSet ShowKeys(string table, ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.Indexes;
			ValueList rows = new ValueList();
			string database = this.GetDatabaseName(null);
			return new ResultSet(database, columns, rows);
		}
		/// <summary>
		/// Lists the variables of the scope named by the modifier, filtered by name. Names whose
		/// value is null are left out.
		/// </summary>
		private ResultSet ShowVariables(string scope, ColumnSet2 filter) {
			ColumnDefinition[] columns = ResultColumns.Variables;
			SessionVariables variables = this.snapshot.GetScope(scope);
			string[] names = variables.GetNames();
			ValueList matches = new ValueList();
			FilterEvaluator.AddMatchingNames(names, filter, matches);
			ValueList rows = new ValueList();
			for (int i = 0; i < matches.GetCount(); i++) {
				string name = (string)matches.GetItem(i);
				string value = variables.GetValue(name);
				if (value != null) {
					FilterItem row = new DataItemStore();
					try {
						row.AddValue("VARIABLE_NAME", name);
						row.AddValue("VALUE", value);
						rows.Add(row);
					}
                    catch (ConnectorException ex)
                    {
                        throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                    }
				}
			}
			return new ResultSet("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// Answers with the warnings layout and no rows.
		/// </summary>
		private ResultSet ShowWarnings() {
			ColumnDefinition[] columns = ResultColumns.Warnings;
			ValueList rows = new ValueList();
			return new ResultSet("", columns, rows);
		}
		/// <summary>
		/// Applies each assignment of a SET statement in order. User variables, with scope "@", are
		/// always set. NAMES sets the client, results and connection charsets to the part before
		/// the dot of "charset.collation"; with more than one dot, the charset becomes empty.
		/// CHARACTER SET sets the client and results charsets, with the connection charset fixed to
		/// utf8. TRANSACTION is accepted and ignored. Any other name must already exist in the
		/// scope or the statement fails, and the assignments before it stay applied.
		/// </summary>
		private object SetVariables(SetCommand command) {
			for (int i = 0; i < command.GetCount(); i++) {
				string scope = command.GetScope(i);
				string name = command.GetVariableName(i);
				string value = command.GetValue(i);
				SessionVariables variables = this.snapshot.GetScope(scope);
				if (scope == "@") {
					variables.SetValue(name, value);
				}
				else if (TextComparer.EqualsIgnoreCase(name, "NAMES")) {
					string[] parts = TextComparer.Split(value, ".");
					string charset = "";
					string collation = "";
					if (parts.Length == 1) {
						charset = parts[0];
					}
					else if (parts.Length == 2) {
						charset = parts[0];
						collation = parts[1];
					}
					variables.SetValue(SessionVariables.CharacterSetClient, charset);
					variables.SetValue(SessionVariables.CharacterSetResults, charset);
					variables.SetValue(SessionVariables.CharacterSetConnection, charset);
				}
				else if (TextComparer.EqualsIgnoreCase(name, "CHARACTER SET")) {
					string charset = value;
					variables.SetValue(SessionVariables.CharacterSetClient, charset);
					variables.SetValue(SessionVariables.CharacterSetResults, charset);
					variables.SetValue(SessionVariables.CharacterSetConnection, "utf8");
				}
				else if (!TextComparer.EqualsIgnoreCase(name, "TRANSACTION")) {
					if (variables.Contains(name)) {
						variables.SetValue(name, value);
					}
					else {
						throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("The variable '{0}' cannot be found.", new object[] { name }));
					}
				}
			}
			return new VersionInfo();
		}
		/// <summary>
		/// Answers a SELECT of a built-in session function from local state rather than a data
		/// source: the connection id (the session key), the current user (empty before login), the
		/// current database (the text NULL when none is set), the UTC offset, the server version
		/// from the global settings, or the last insert id. An unrecognized name gives the columns
		/// with no row.
		/// </summary>
		private ResultSet SelectSessionFunction(string name) {
			if (name == null) {
				throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("The function name cannot be null.", new object[0]));
			}
			ColumnDefinition[] columns;
			if (StringSplitter.EqualsIgnoreCase(SessionFunctions.ConnectionIdName, name)) {
				columns = ResultColumns.ConnectionId;
			}
			else {
				columns = ResultColumns.ForFunction(name);
			}
			string value = null;
			if (TextComparer.EqualsIgnoreCase(name, SessionFunctions.ConnectionIdName)) {
				value = base.GetSessionKey();
			}
			else if (TextComparer.EqualsIgnoreCase(name, SessionFunctions.CurrentUserName)) {
				value = ((this.state.Account == null) ? "" : this.state.Account.UserName);
			}
			else if (TextComparer.EqualsIgnoreCase(name, SessionFunctions.DatabaseName)) {
				value = ((this.state.CurrentDatabase == null) ? "NULL" : this.state.CurrentDatabase.Name);
			}
			else if (TextComparer.EqualsIgnoreCase(name, SessionFunctions.TimeDiffName)) {
				// A custom TimeSpan format drops the sign, so it is added by hand. An offset of
				// minus five hours prints -05:00:00.
				TimeSpan timeSpan = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
				value = (timeSpan < TimeSpan.Zero ? "-" : "") + string.Format("{0:hh\\:mm\\:ss}", timeSpan);
			}
			else if (TextComparer.EqualsIgnoreCase(name, SessionFunctions.VersionName)) {
				value = this.snapshot.GlobalSettings.GetValue(SessionVariables.Version);
			}
			else if (TextComparer.EqualsIgnoreCase(name, SessionFunctions.ScopeIdentityName) || TextComparer.EqualsIgnoreCase(name, SessionFunctions.LastInsertIdName)) {
				value = this.snapshot.SessionSettings.GetValue("last_insert_id");
			}
			if (value != null) {
				FilterItem row = new DataItemStore();
                try
                {
                    row.AddValue(name, value);
                }
                catch (ConnectorException ex)
                {
                    throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                }
                return new ResultSet("", columns, row);
            }
            else
            {
                return new ResultSet("", columns);
            }
        }
		/// <summary>
		/// Reads one variable from the given scope. A missing value gives a result with the columns
		/// and no row.
		/// </summary>
		private ResultSet SelectVariable(string scope, string name) {
			ColumnDefinition[] columns = ResultColumns.ForVariable(name);
			SessionVariables variables = this.snapshot.GetScope(scope);
			string value = variables.GetValue(name);
			if (value != null) {
				FilterItem row = new DataItemStore();
				row.AddValue(name, value);
				return new ResultSet("", columns, row);
			}
			return new ResultSet("", columns);
		}
		/// <summary>
		/// Answers with the help layout and no rows.
		/// </summary>
		private ResultSet Help(HelpCommand command) {
			return new ResultSet("", ResultColumns.Help);
		}
		/// <summary>
		/// Builds field definitions for the table's columns in the current database, using the
		/// result charset id and its maximum character length.
		/// </summary>
		public ColumnList GetFieldList(string table) {
			string database = this.GetDatabaseName(null);
			ValueList rows = this.GetColumnRows(database, table);
			FilterItem[] items = new FilterItem[rows.GetCount()];
			for (int i = 0; i < rows.GetCount(); i++) {
				items[i] = (FilterItem)rows.GetItem(i);
			}
			int charsetId = this.GetResultCharsetId();
			int maxLength = this.GetResultMaxLength();
			ValueList matches = new ValueList();
			FilterEvaluator.AddMatchingItems(items, "ColumnName", null, matches);
			ColumnDefinition[] columns = new ColumnDefinition[matches.GetCount()];
			for (int i = 0; i < matches.GetCount(); i++) {
				FilterItem row = (FilterItem)matches.GetItem(i);
				columns[i] = ResultColumns.FromRow(row, charsetId, maxLength);
			}
			return new ColumnList(columns);
		}
		/// <summary>
		/// Lists tables as BASE TABLE rows and procedures as VIEW rows. An empty database name
		/// returns no rows without asking any data source.
		/// </summary>
		private ValueList GetTableRows(string database) {
			ValueList rows = new ValueList();
			if (!StringSplitter.IsEmpty(database)) {
				DataSource source = this.GetDataSource(database);
				try {
					ColumnInfo2[] tables;
					ColumnInfo2[] procedures;
					lock (source) {
						tables = source.GetTables(database, null);
						procedures = source.GetProcedures(database, null);
					}
					if (tables != null) {
						for (int i = 0; i < tables.Length; i++) {
							ColumnInfo2 table = tables[i];
							FilterItem row = new DataItemStore();
							row.AddValue("SchemaName", table.GetSchemaName());
							row.AddValue("TableName", table.GetName());
							row.AddValue("TABLE_TYPE", "BASE TABLE");
							rows.Add(row);
						}
					}
					if (procedures != null) {
						for (int i = 0; i < procedures.Length; i++) {
							ColumnInfo2 procedure = procedures[i];
							FilterItem row = new DataItemStore();
							row.AddValue("SchemaName", procedure.GetSchemaName());
							row.AddValue("TableName", procedure.GetName());
							row.AddValue("TABLE_TYPE", "VIEW");
							rows.Add(row);
						}
					}
				}
                catch (Exception ex)
                {
                    throw new ConnectorException("Connection", base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                }
			}
			return rows;
		}
		/// <summary>
		/// Produces one row per column with two sets of keys: the mixed-case ones read by
		/// GetFieldList and the upper-case ones used by DESCRIBE. An empty database name means the
		/// current database.
		/// </summary>
		private ValueList GetColumnRows(string database, string table) {
			if (StringSplitter.IsEmpty(database)) {
				database = this.GetDatabaseName(null);
			}
			DataSource source = this.GetDataSource(database);
			ColumnInfo[] infos;
			lock (source) {
				try {
					infos = source.GetColumns(database, null, table);
				}
                catch (Exception ex)
                {
                    throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                }
			}
			ValueList rows = new ValueList();
			for (int i = 0; i < infos.Length; i++) {
				ColumnInfo info = infos[i];
				FilterItem row = new DataItemStore();
				row.AddValue("TableName", info.GetTableName());
				row.AddValue("ColumnName", info.GetName());
				row.AddValue("IsNullable", string.Concat(info.IsNullable()));
				row.AddValue("DataType", string.Concat(info.GetDataType()));
				row.AddValue("ColumnSize", string.Concat(info.GetSize()));
				row.AddValue("IsKey", string.Concat(info.IsKey()));
				row.AddValue("MySqlDataType", SqlTypeConverter.ToSqlTypeName(info.GetDataType(), info.GetSize(), true));
				row.AddValue("FIELD", info.GetName());
				row.AddValue("TYPE", SqlTypeConverter.ToSqlTypeName(info.GetDataType(), info.GetSize(), true));
				row.AddValue("NULL", info.IsNullable() ? "YES" : "NO");
				row.AddValue("KEY", info.IsKey() ? "PRI" : "NO");
				row.AddValue("DEFAULT", "NULL");
				row.AddValue("EXTRA", "");
				row.AddValue("PRIVILEGES",  "select,insert,update,references");
				row.AddValue("COMMENT", "");
				row.AddValue("COLUMNSIZE", string.Concat(info.GetSize()));
				rows.Add(row);
			}
			return rows;
		}
		/// <summary>
		/// Runs an insert, update or delete against the database the statement resolves to and
		/// returns the affected-row count. Failures are logged and rethrown as a
		/// ConnectorException.
		/// </summary>
		private int ExecuteUpdate(BatchRequest request, ParameterList<Parameter> parameters) {
			if (request.GetStatement() == null) {
				throw new ConnectorException("Connection", ErrorMessages2.FormatMessage("The SQL text cannot be null.", new object[0]));
			}
			Statement statement = request.GetStatement();
			string database = this.GetDatabaseName(statement);
			DataSource source = this.GetDataSource(database);
			int result;
			lock (source) {
				try {
					result = source.ExecuteUpdate(request, parameters);
				}
                catch (Exception ex)
                {
                    if (this.log != null)
                    {
                        this.log.Write(2, base.GetSessionKey(), ExceptionFormatter.GetMessage(ex));
                    }
                    throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                }
			}
			return result;
		}
		/// <summary>
		/// Session functions are answered locally first. INFORMATION_SCHEMA queries go to the
		/// cached combined schema source, and all others go to the named database's handler. The
		/// returned result set wraps the live execution handle, which BuildResponse closes after
		/// writing it.
		/// </summary>
		private ResultSet ExecuteSelect(BatchRequest request, ParameterList<Parameter> parameters) {
			string function = SessionFunctions.FindSessionFunctionName(request.GetStatement());
			if (function != null) {
				return this.SelectSessionFunction(function);
			}
			string database = this.GetDatabaseName(request.GetStatement());
			DataSource source;
			if (StringSplitter.EqualsIgnoreCase(database, "INFORMATION_SCHEMA")) {
				source = this.GetSchemaDataSource();
			}
			else {
				source = this.GetDataSource(database);
			}
			int charsetId = this.GetResultCharsetId();
			IExecutionHandle handle;
			lock (source) {
				try {
					handle = source.ExecuteQuery(request, parameters, 0);
				}
                catch (Exception ex)
                {
                    throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                }
			}
			ColumnDefinition[] columns = ResultColumns.FromHandle(handle, charsetId);
			return new ResultSet(database, columns, handle);
		}
		/// <summary>
		/// Runs a procedure call with no parameters. When the handle reports no columns, the call
		/// is answered with a plain OK.
		/// </summary>
		private object ExecuteCall(BatchRequest request) {
			string database = this.GetDatabaseName(request.GetStatement());
			DataSource source = this.GetDataSource(database);
			int charsetId = this.GetResultCharsetId();
			IExecutionHandle handle;
			lock (source) {
				try {
					handle = source.ExecuteReader(request, null);
				}
                catch (Exception ex)
                {
                    throw new ConnectorException("Connection", ExceptionFormatter.GetMessage(ex));
                }
			}
			ColumnDefinition[] columns = ResultColumns.FromHandle(handle, charsetId);
			if (columns.Length == 0) {
				return new VersionInfo();
			}
			return new ResultSet(database, columns, handle);
		}
		/// <summary>
		/// Comparison used to sort GetDatabases. A left value that is null or not a definition
		/// sorts first; otherwise the names are compared with string.CompareTo, which is
		/// culture-sensitive.
		/// </summary>
		public int CompareDatabases(Object left, Object right) {
			if (left == null || !(left is DatabaseDefinition)) {
				return -1;
			}
			if (right == null || !(left is DatabaseDefinition)) {
				return 1;
			}
			return ((DatabaseDefinition)left).Name.CompareTo(((DatabaseDefinition)right).Name);
		}
	}
}
