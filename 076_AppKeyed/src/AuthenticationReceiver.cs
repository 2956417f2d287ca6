/*
 * Implements server-side pieces of a remote database session that receives requests over a packet
 * channel and answers them. An authenticator feeds handshake bytes to a security provider and
 * sends tokens out on the RemoteConnection, while a ConnectionContext holds per-connection state
 * that the cache and statement handlers read by reference. SessionAdapter exposes the
 * RemoteConnection as a PacketChannel that statement code writes through. Session settings and
 * variables live in SessionOptionTable and SessionOptionSet, and RpcResponseHandler answers SET,
 * declare and select-variable statements from them. RpcRequestHandler runs requests against a
 * ConnectionInfo and writes metadata, rows and closing tokens with PacketWriter2. ResultMerger
 * joins split dUQ packets, and FunctionCache keeps one ConnectionInfo per configured name.
 */
using System;
using System.IO;

namespace App.Keyed
{
	/// <summary>
	/// Connects a RemoteConnection to a dLd instance it builds in its constructor. Initialize
	/// configures that instance and registers this object with it. ProcessInput passes incoming
	/// bytes to it, and SendToken sends converted byte ranges out over the connection.
	/// </summary>
	sealed class SspiAuthenticator : dHa, dPy
	{
		private RemoteConnection connection;
		private dLd provider;
		/// <summary>
		/// Holds the bytes last stored by SetInputToken. It is null before that, after Initialize,
		/// and after a call with null or empty input.
		/// </summary>
		private byte[] outputToken;

		public SspiAuthenticator(RemoteConnection remoteConnection)
		{
			connection = remoteConnection;
			provider = new dLd(false, false, 40, "Microsoft Unified Security Protocol Provider", 0, false, 0);
		}

		/// <summary>
		/// Call this before ProcessInput so the provider has the certificate and its settings
		/// first. It also drops any token from an earlier exchange, so GetOutputToken returns null
		/// until SetInputToken stores a new one.
		/// </summary>
		public void Initialize(CertificateItem certificate)
		{
			provider.fi(certificate);
			provider.fV(192);
			provider.fd("*");
			provider.fx(false);
			// This instance is passed to the provider by two calls, after the certificate and
			// settings have been applied.
			provider.fr(this);
			provider.fe(this);
			outputToken = null;
		}

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller that changes it changes what
        /// this object holds.
        /// </summary>
        public byte[] GetOutputToken()
        {
            byte[] result = outputToken;
            return result;
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Null or empty input is ignored; otherwise the whole array is passed on, from offset 0
        /// with its full length.
        /// </summary>
        public void ProcessInput(byte[] data)
        {
            if (data != null && data.Length > 0)
            {
                provider.Lt(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Copies count bytes from offset into a fresh array, so later changes to the caller's
        /// buffer don't reach the stored token. A null array or a count of zero or less clears it
        /// instead, and the return value is 0 in every case. Example: data of 10 bytes with offset
        /// 2 and count 5 stores bytes 2 through 6.
        /// </summary>
        public int SetInputToken(byte[] data, int offset, int count)
        {
            int result;
            if (data != null && count > 0)
            {
                outputToken = new byte[count];
                ArrayCopier.n(data, offset, outputToken, 0, count);
            }
            else
            {
                outputToken = null;
            }

            result = 0;
            return result;
        }

        /// <summary>
        /// Converts the range data[offset, offset+count) with CertificateConverter.D and passes the
        /// result to connection.W with the fixed values 0 and 18.
        /// </summary>
        public void SendToken(byte[] data, int offset, int count, int flags, int status)
        {
            connection.W(0, 18, CertificateConverter.D(data, offset, count));
        }

        public void OnTokenReceived(byte[] token)
        {
        }

        public void OnError(ExceptionFormatter error)
        {
        }

        public void OnCompleted()
        {
        }

        public void OnAbortChanged(bool aborted)
        {
        }

        public void OnStarted()
        {
        }

        public void OnTargetName(string targetName)
        {
        }

        public void OnChannelBindings(byte[] bindings, string protocol, string cipher, string hash, bool[] results)
        {
        }
    }

    /// <summary>
    /// Plain holder for a transaction header, a dUQ and a depth counter; the constructor sets
    /// nothing, so they start as null, null and 0.
    /// </summary>
    internal sealed class RequestState
	{
		public PacketHeader2 Transaction;

		public dUQ Batch;

		public int Depth;

		public RequestState()
		{
		}
	}

    /// <summary>
    /// Mutable per-connection state shared by reference: FunctionCache reads parameters, and
    /// RpcResponseHandler reads sessionId, databaseName and the three option tables. The
    /// constructor fills nothing, so every reference field is null until assigned.
    /// </summary>
    internal class ConnectionContext
	{
		/// <summary>
		/// Searched by name in FunctionCache.GetDefinition, where null entries are skipped.
		/// </summary>
		public AccessRule[] parameters;

		public short protocolVersion;

		public int packetSize;

		public string serverName;

		public long sessionId;

		public ExecutionOptions collation;

		public dPX features;

		public string userName;

		public string databaseName;

        public long connectionId;

		public string host;

		/// <summary>
		/// These three tables are picked by RpcResponseHandler.FindVariable. Names starting with @@
		/// use globalOptions, names starting with a single @ use localOptions, and any other name
		/// uses sessionOptions.
		/// </summary>
		public SessionOptionTable sessionOptions;

		public SessionOptionSet globalOptions;

		public DateTime loginTime;

		public SessionOptionSet localOptions;

		public ConnectionContext()
		{
		}
	}

    /// <summary>
    /// Implements PacketChannel over a RemoteConnection. Session id and collation are read from
    /// connection.l(), sends and lookups are forwarded directly, and the handler slot is stored
    /// locally for statement code to set and test.
    /// </summary>
    internal sealed class SessionAdapter : PacketChannel
	{
		private RemoteConnection connection;

		private PacketWriter handler;

		public SessionAdapter(RemoteConnection remoteConnection)
		{
			connection = remoteConnection;
		}

		public long GetSessionId()
		{
            // connection.l() is called on every request, so the value reflects its state at call
            // time rather than at construction.
            long result = connection.l().sessionId;
            return result;
        }
        
        public ExecutionOptions GetCollation()
        {
            ExecutionOptions result = connection.l().collation;
            return result;
        } 

        /// <summary>
        /// Same call as TrySendPacket except for false as the last argument, with the result
        /// discarded.
        /// </summary>
        public void SendPacket(short type, byte[] data, int length)
        {
            connection.m(type, data, length, false);
        }

        public ConnectionInfo GetDatabase(string name)
        {
            ConnectionInfo result = connection.k(name);
            return result;
        }

        public string GetObjectName(BatchRequest request, bool qualified)
        {
            string result = connection.b(request, qualified);
            return result;
        }

        public bool TrySendPacket(short type, byte[] data, int length)
        {
            bool result = connection.m(type, data, length, true);
            return result;
        }

		/// <summary>
		/// RpcRequestHandler.SendStatement clears this slot with null before writing rows.
		/// Afterwards it sends the buffered packet itself only if HasHandler is still false, so a
		/// handler set during WriteRows makes it skip that send.
		/// </summary>
		public void SetHandler(PacketWriter writer)
		{
            handler = writer;
        }

        public PacketWriter GetHandler()
        {
            PacketWriter result = handler;
            return result;
        }

        public bool HasHandler()
        {
            bool result = handler != null;
            return result;
        }
    }

    /// <summary>
    /// Fixed table of three named session settings created in the constructor. SetOption turns a
    /// SET name and argument into a short status code, and FindOption returns an entry by name.
    /// Names are compared with TextComparer.T, and no entries are added or removed after
    /// construction.
    /// </summary>
    internal class SessionOptionTable
	{
		private SessionOption[] options;

		public SessionOptionTable()
		{
			options = new SessionOption[3];
			// Lookups scan from index 0 and stop at the first matching name.
			options[0] = new SessionOption("NO_BROWSETABLE", SqlTypeInfo.y);
			options[1] = new SessionOption("XACT_ABORT", SqlTypeInfo.y);
			options[2] = new SessionOption("COLLATIONNAME", SqlTypeInfo.yM(128, dUP.m(38735446068L)));
		}

        /// <summary>
        /// Finds the first entry with a matching name and branches on its value-type code X. For
        /// 104 it stores whether the argument matches ON and returns 185 for true or 186 for false.
        /// For 231 it returns 249 without storing anything, and any other code throws with
        /// ErrorMessages.yK. An unknown name throws with ErrorMessages.yS. Example: for an entry
        /// whose code is 104, the argument OFF stores false and returns 186.
        /// </summary>
        public short SetOption(string name, string argument)
        {
            short result;
            SessionOption[] array = options;
            int i = 0;
            while (i < array.Length)
            {
                SessionOption option = array[i];
                if (TextComparer.T(name, option.GetName()))
                {
                    switch (option.GetValueType().X)
                    {
                        case 104:
                            {
                                // A null argument, or any text other than ON, including OFF, gives
                                // false.
                                bool flag = MatchesValue(argument, "ON");
                                option.SetValue(flag);
                                result = flag ? (short)185 : (short)186;
                                break;
                            }
                        case 231:
                            result = 249;
                            break;
                        default:
                            throw new DatabaseException(16, ErrorMessages.yK);
                    }

                    return result;
                }

                i++;
            }

            throw new DatabaseException(16, ErrorMessages.yS);
        }

        public SessionOption FindOption(string name)
        {
            SessionOption result;
            SessionOption[] array = options;
            int i = 0;
            while (i < array.Length)
            {
                SessionOption option = array[i];
                if (TextComparer.T(name, option.GetName()))
                {
                    result = option;
                    return result;
                }

                i++;
            }

            result = null;
            return result;
        }

        /// <summary>
        /// A null value gives false without calling TextComparer.T; the int detour yields the same
        /// result as the comparison itself.
        /// </summary>
        private static bool MatchesValue(string value, string expected)
        {
            int num;
            if (value != null && TextComparer.T(value, expected))
            {
                num = 1;
            }
            else
            {
                num = 0;
            }

            bool result = num != 0;
            return result;
        }
	}

    /// <summary>
    /// Name, declared type and current value of one setting or variable. The value stays null until
    /// SetValue and is not checked against the type.
    /// </summary>
    internal class SessionOption
	{
		private string name;

		private SqlTypeInfo valueType;

		private object value;

		public SessionOption(string optionName, SqlTypeInfo type)
		{
			name = optionName;
			valueType = type;
		}

        public string GetName()
        {
            string result = name;
            return result;
        }

        public SqlTypeInfo GetValueType()
        {
            SqlTypeInfo result = valueType;
            return result;
        }

        public object GetValue()
        {
            object result = value;
            return result;
        }

        public void SetValue(object newValue)
        {
            value = newValue;
        }

        public bool MatchesName(string otherName)
        {
            bool result = name.Equals(otherName);
            return result;
        }
	}

    /// <summary>
    /// Growable list of variables matched by exact name. Declare adds an entry and rejects
    /// duplicates, Assign sets the value of an existing entry, and Find scans in insertion order.
    /// </summary>
    internal class SessionOptionSet
	{
		private ParameterList<SessionOption> options;

		public SessionOptionSet()
		{
			options = new ParameterList<SessionOption>();
		}

        /// <summary>
        /// A name already present throws with code 15, leaving the first entry and its value
        /// unchanged.
        /// </summary>
        public void Declare(string name, SqlTypeInfo type)
        {
            SessionOption option = Find(name);
            if (option != null)
            {
                throw new DatabaseException(15, ErrorMessages.aR(name));
            }

            option = new SessionOption(name, type);
            options.Add(option);
        }
        /// <summary>
        /// The variable must be declared first; an undeclared name throws with code 15 built from
        /// ErrorMessages.O.
        /// </summary>
        public void Assign(string name, object value)
        {
            SessionOption option = Find(name);
            if (option == null)
            {
                throw new DatabaseException(15, ErrorMessages.O(name));
            }

            option.SetValue(value);
        }

        public SessionOption Find(string name)
        {
            SessionOption result;
            // The using block disposes the enumerator even on the early return from inside the
            // loop.
            using (ItemEnumerator<SessionOption> enumerator = options.g())
            {
                while (enumerator.MoveNext())
                {
                    SessionOption option = enumerator.Current;
                    if (option.MatchesName(name))
                    {
                        result = option;
                        return result;
                    }
                }
            }

            result = null;
            return result;
        }

        /// <summary>
        /// Returns the live list, not a copy. RpcResponseHandler.ResolveValue enumerates it to pass
        /// every variable to an evaluator.
        /// </summary>
        public ParameterList<SessionOption> GetAll()
        {
            ParameterList<SessionOption> result = options;
            return result;
        }
	}

	internal sealed class ConnectionMessages
	{
		/// <summary>
		/// The port is turned into text first, so all three arguments are strings that fill {0},
		/// {1} and {2} of the fixed pattern.
		/// </summary>
		public static string FormatConnectionMessage(string user, string address, int port)
		{
			string format = "User {0} connected from {1}:{2}.";
            object[] args = new object[3];
            args[0] = user;
            args[1] = address;
            args[2] = port.ToString();
            string result = RemotingMessages.FormatMessage(format, args);
            return result;
        }
	}

	/// <summary>
	/// Buffers dUQ packets that belong to one split message and joins them. Add appends in arrival
	/// order, while Merge sorts a copy by E.W, so IsSuccessful tests the packet added most
	/// recently, not the one with the highest E.W.
	/// </summary>
	internal sealed class ResultMerger
	{
		/// <summary>
		/// Duplicates are not checked: two packets with the same E.W are both kept and both joined
		/// by Merge.
		/// </summary>
		public void Add(dUQ packet)
		{
            packets.Add(packet);
        }

        public bool IsSuccessful()
        {
            dUQ last = GetLast();
            bool result;
            if (last != null)
            {
                // A packet counts as complete when bit 0 of the last packet's status is set; a
                // clear bit means more pieces follow. An empty merger always reports false.
                result = (last.E.x & 1) != 0;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Joins every buffered packet into one, in sequence order: header fields come from the
        /// first packet, the length fields are summed, the status comes from the last packet, and
        /// the buffer is emptied afterwards. With no packets it returns null.
        /// </summary>
        public dUQ Merge()
        {
            dUQ merged = null;
            // One writer accumulates every payload, and merged.R is reassigned from
            // writer.TakeBuffer() after each piece, so the value left after the last iteration is
            // what the caller gets.
            PacketWriter2 writer = new PacketWriter2();
            dUQ lastPacket = null;
            // The loop below walks the sorted copy, so the split pieces are joined in sequence
            // order.
            ItemList<dUQ> sorted = ResultMerger.Sort(packets);
            foreach (dUQ packet in sorted)
            {
                if (merged == null)
                {
                    merged = new dUQ();
                    merged.E.N = packet.E.N;
                    merged.E.t = packet.E.t;
                    // N, t and r come from the first piece in sorted order, and W is set to 1
                    // whatever the pieces carry. Example: pieces with W 2, 1, 3 and b 100, 50, 30
                    // are joined in the order 1, 2, 3, giving W 1, b 180 and x from the piece with
                    // W 3.
                    merged.E.W = 1; merged.E.r = packet.E.r;
                }

                merged.E.b = merged.E.b + packet.E.b;
                try
                {
                    writer.WriteBytes(packet.R);
                }
                catch (IOException ex)
                {
                    // An IOException while appending becomes DatabaseException code 16; the buffer
                    // is then left intact because the Clear below is not reached.
                    throw new DatabaseException(16, ExceptionFormatter.u(ex));
                }

                merged.R = writer.TakeBuffer();
                lastPacket = packet;
            }

            if (lastPacket != null)
            {
                // The last piece in sequence order carries the end-of-message bit, so the merged
                // packet reads as complete.
                merged.E.x = lastPacket.E.x;
            }

            // Each successful Merge consumes the whole buffer, so the next Add starts a new
            // message.
            packets.Clear();
            dUQ result = merged;
            return result;
        }

        /// <summary>
        /// Builds the copy that Merge walks, ordered by ascending E.W; the buffered list itself
        /// keeps arrival order. Example: W values 3, 1, 2 come out as 1, 2, 3.
        /// </summary>
        private static ItemList<dUQ> Sort(ItemList<dUQ> source)
        {
            ItemList<dUQ> list = new ItemList<dUQ>();
            list.Y(source);
            for (int i = 0; i < list.dy(); i++)
            {
                dUQ first = list.m(i);
                for (int j = i + 1; j < list.dy(); j++)
                {
                    dUQ second = list.m(j);
                    if (second.E.W < first.E.W)
                    {
                        list.C(second, i);
                        list.C(first, j);
                        first = second;
                    }
                }
            }

            ItemList<dUQ> result = list;
            return result;
        }

        /// <summary>
        /// Returns the last packet in arrival order, or null when nothing has been buffered.
        /// </summary>
        private dUQ GetLast()
        {
            dUQ result;
            if (packets.dy() > 0)
            {
                result = packets.m(packets.dy() - 1);
            }
            else
            {
                result = null;
            }

            return result;
        }

		private ItemList<dUQ> packets = new ItemList<dUQ>();
	}

    /// <summary>
    /// Caches one ConnectionInfo per upper-cased name, built from a definition string found in the
    /// context's parameters. Every read and write of the store happens under a lock on it, so
    /// concurrent GetFunction calls for the same name create at most one entry.
    /// </summary>
    internal sealed class FunctionCache
	{
		private ConnectionContext context;

		private KeyedStore<string, ConnectionInfo> connections = new KeyedStore<string, ConnectionInfo>();

		public FunctionCache(ConnectionContext connectionContext)
		{
			context = connectionContext;
		}

		/// <summary>
		/// A null name becomes DB_BUILD_IN_FUNCTION. On a miss, the definition is read token by
		/// token into a new RemotingClient, v() is called on it, and it is stored under the key.
		/// When no definition exists, null is returned and nothing is cached, so the next call
		/// searches again.
		/// </summary>
		public ConnectionInfo GetFunction(string name)
		{
            if (name == null)
            {
                name = "DB_BUILD_IN_FUNCTION";
            }

            ConnectionInfo result;
            lock (connections)
            {
                // ToUpper follows the current culture. Example: sales and SALES share the key
                // SALES, while GetDefinition still receives the name as given.
                string key = name.ToUpper();
                if (connections.ContainsKey(key))
                {
                    result = connections.s(key);
                }
                else
                {
                    ConnectionInfo connection = new RemotingClient("TDS Remoting ODBC");
                    string definition = GetDefinition(name);
                    if (definition != null && definition.Length > 0)
                    {
                        ConnectionStringReader reader = new ConnectionStringReader(definition);
                        while (true)
                        {
                            ConnectionStringToken token = reader.A();
                            if (token == null)
                            {
                                break;
                            }

                            // Tokens with a null j are passed over; each other token's j and P are
                            // handed to Nx.
                            if (token.j != null)
                            {
                                connection.Nx(token.j, token.P);
                            }
                        }

                        connection.v();
                        connections.A(key, connection);
                        result = connection;
                        return result;
                    }

                    result = null;
                }
                return result;
            }
        } 

        /// <summary>
        /// Calls Y() on each cached connection and ignores any exception, so one failure doesn't
        /// stop the rest. It then empties the store, holding the same lock as GetFunction
        /// throughout.
        /// </summary>
        public void Clear()
        {
            KeyCursor cursor;
            lock (connections)
            {
                cursor = connections.l();
                while (cursor.dG())
                {
                    string key = (string) cursor.dy();
                    ConnectionInfo connection = connections.s(key);
                    try
                    {
                        connection.Y();
                    }
                    catch (Exception)
                    {
                    }
                }

                connections.Clear();
            }
        }

        /// <summary>
        /// Returns the Target of the first non-null rule whose Name matches under TextComparer.T. A
        /// null name, missing context or parameters, or no match gives an empty string, which
        /// GetFunction treats as not found.
        /// </summary>
        private string GetDefinition(string name)
        {
            string result;
            if (name != null && context != null && context.parameters != null)
            {
                AccessRule[] array = context.parameters;
                for (int i = 0; i < array.Length; i++)
                {
                    AccessRule rule = array[i];
                    if (rule != null && TextComparer.T(name, rule.Name))
                    {
                        result = rule.Target;
                        return result;
                    }
                }
            }

            result = "";
            return result;
        }
	}

	/// <summary>
	/// Keeps cursor commands in insertion order. FindById returns the first command with the id, so
	/// among duplicates the earlier one wins. CloseAll resets each command through a cast to
	/// StatementBase, which throws for a command of any other type.
	/// </summary>
	internal sealed class RequestList
	{
		private ItemList<CursorCommand> commands;

		public RequestList()
		{
			commands = new ItemList<CursorCommand>();
		}

        public void Add(CursorCommand command)
        {
            commands.Add(command);
        }

        public CursorCommand FindById(int id)
        {
            CursorCommand result;
            foreach (CursorCommand command in commands)
            {
                if (command.GetCursorId() == id)
                {
                    result = command;
                    return result;
                }
            }

            result = null;
            return result;
        }

        public void CloseAll()
        {
            foreach (CursorCommand command in commands)
            {
                ((StatementBase)command).Reset();
            }
        }
	}

	/// <summary>
	/// Ties a statement, its rowset and a running row count to its own buffer. Send writes rows
	/// through the owning statement, and Flush writes status 193 with the accumulated count.
	/// Example: created with 0, then Advance(50) twice, Flush reports 100.
	/// </summary>
	internal class PacketWriter
	{
		private StatementBase statement;

		private IRowsetResult rowset;

		private int rowCount;

        private PacketWriter2 writer;

        public PacketWriter(StatementBase owner, IRowsetResult result, int count)
		{
			rowCount = count;
			rowset = result;
			statement = owner;
			writer = new PacketWriter2();
		}

		public void Flush(PacketChannel channel)
		{
			statement.WriteReturnStatus(channel, writer, 193, rowCount);
		}

		public void Advance(int count)
		{
			rowCount += count;
		}

		public void Send(PacketChannel channel)
		{
			statement.WriteRows(channel, rowset, writer, true);
		}
	}

	internal sealed class DatabaseExistenceCheck : StatementBase
	{
		public DatabaseExistenceCheck()
		{
		}

		/// <summary>
		/// Looks up a database from the request's unqualified object name; if none is found it
		/// throws code 20 naming it, otherwise it prepares with 0 and processes the reader. Every
		/// exception, including that not-found one, is caught below and rethrown as code 20 through
		/// ExceptionFormatter.u.
		/// </summary>
		public override void Execute(PacketChannel channel, BatchRequest request, object[] arguments)
		{
			try
			{
				RowSetReader reader = null;
				string text = channel.GetObjectName(request, false);
				ConnectionInfo connection = channel.GetDatabase(text);
				if (connection == null)
				{
                    int num = 20;
                    string format = "The database '{0}' doesn't exist.";
                    object[] args = new object[1];
                    args[0] = text;
                    throw new DatabaseException(num, RemotingMessages.FormatMessage(format, args));
                }

                reader = base.PrepareStatement(channel, request, 0, connection, null);
                base.ProcessRequest(channel, reader, 0, true);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.u(ex));
            }
        }
	}

	/// <summary>
	/// Runs requests against one ConnectionInfo and writes the results to the channel. Execute
	/// builds named parameters, runs the statement, streams rows and closes with done tokens, while
	/// ExecuteRpc sends metadata, name parts and per-column flags without rows.
	/// </summary>
	internal sealed class RpcRequestHandler : StatementBase
	{
		private ConnectionContext context;

		private ConnectionInfo connection;

		private BatchRequest currentRequest;

		/// <summary>
		/// When true, SendStatement is told to skip column metadata; it is set through
		/// SetSuppressResponse.
		/// </summary>
		private bool suppressMetadata = false;

		public RpcRequestHandler(ConnectionContext connectionContext, ConnectionInfo connectionInfo)
		{
			context = connectionContext;
			connection = connectionInfo;
		}

		/// <summary>
		/// rowCounts is a one-element array passed to PrepareExecutable and read afterwards at
		/// index 0.
		/// </summary>
		public override void Execute(PacketChannel channel, BatchRequest batch, object[] arguments)
		{
			currentRequest = batch;
			int[] array = new int[1];
			int[] rowCounts = array;
			ParameterList<Parameter> parameters = null;
			if (arguments != null && arguments.Length > 0)
			{
				parameters = new ParameterList<Parameter>();
				for (int i = 0; i < arguments.Length; i++)
				{
					RestrictionItem item = (RestrictionItem)arguments[i];
					string text = item.V;
					// When StringSplitter.lt accepts the argument's name and the request has a
					// parameter at index i, that parameter's p() replaces the name; otherwise the
					// argument's own name is kept.
					if (StringSplitter.lt(text) && i < currentRequest.b().u().j())
					{
						text = currentRequest.b().u().W(i).p();
					}

					object value = item.x;
					Parameter parameter = new Parameter(text, value);
					parameters.Add(parameter);
				}
			}

			IRowsetResult rowset = PrepareExecutable(channel, batch, 0, connection, rowCounts, parameters);
			PacketWriter2 writer = new PacketWriter2();
			try
			{
				int num = rowCounts[0];
				int columnCount = rowset.GetColumns().Length;
				// Rows are sent only when the result has columns. num then becomes the row count
				// SendStatement returns; otherwise it stays at rowCounts[0].
				if (columnCount > 0)
				{
					num = SendStatement(channel, rowset, writer, true, suppressMetadata);
				}

				// The closing status is written only when no handler was left on the channel, and
				// any kind other than 193 reports the prepared count instead. Example: a
				// DmlBuilder gets 195 and reports rowCounts[0], while a CursorSelectStatement
				// keeps 193 and reports the rows streamed.
				if (!channel.HasHandler())
				{
					short kind = GetStatementKind(batch.b());
					if (kind != 193)
					{
						num = rowCounts[0];
					}

					WriteReturnStatus(channel, writer, kind, num);
				}
			}
			catch (Exception ex)
			{
				throw new DatabaseException(4, ExceptionFormatter.u(ex));
			}
		}

		/// <summary>
		/// Clearing the handler first makes the check after WriteRows reflect only what WriteRows
		/// did; if no handler is set, the buffer is sent with 4 and 0. It returns the WriteRows
		/// count, and failures become code 16.
		/// </summary>
		protected int SendStatement(PacketChannel channel, IRowsetResult rowset, PacketWriter2 writer, bool final, bool skipMetadata)
		{
			int rows = 0;
			try
			{
				channel.SetHandler(null);
				if (!skipMetadata)
				{
					WriteColumnMetadata(channel, rowset.GetMetadata(), rowset.GetColumns(), writer);
				}

				rows = WriteRows(channel, rowset, writer, final);
				if (!channel.HasHandler())
				{
					StatementBase.SendPacket(channel, 4, writer, 0);
				}
			}
			catch (Exception ex)
			{
				throw new DatabaseException(16, ExceptionFormatter.u(ex));
			}

            int result = rows;
            return result;
        }

		/// <summary>
		/// Sends what is already buffered with false, then writes the done tokens and sends them
		/// with true, so the status goes out in a separate send after any earlier row data.
		/// </summary>
		public override void WriteReturnStatus(PacketChannel channel, PacketWriter2 writer, short status, int count)
		{
			long sessionId = channel.GetSessionId();
			StatementBase.SendBatchPacket(channel, 4, writer, false);
			WriteDoneTokens(writer, sessionId, status, count);
			StatementBase.SendBatchPacket(channel, 4, writer, true);
		}

		/// <summary>
		/// Prepares with 2 and sends the column metadata, then the name parts of the statement's
		/// target, then one flag byte per column, then done tokens with 193 and count 0. Which name
		/// parts are sent depends on which of g, F and l are non-null: three, two or one. When the
		/// target or its l is null, names stays a one-element array holding null. Failures reading
		/// the target become code 15, and failures while writing become code 4.
		/// </summary>
		public void ExecuteRpc(PacketChannel channel, BatchRequest batch, object[] arguments)
		{
			currentRequest = batch;
			IRowsetResult rowset = PrepareStatement(channel, batch, 2, connection, null);
			string[] names = new string[1];
            Statement statement;
            global::ConnectionContext target;
            try
            {
                statement = batch.b();
                target = statement.Ud();
                string name;
                if (target != null)
                {
                    if (target.g() != null && target.F() != null && target.l() != null)
                    {
                        names = new string[3]{target.g(),target.F(),target.l()};
                    }
                    else if (target.F() != null && target.l() != null)
                    {
                        names = new string[2]{target.F(),target.l()};
                    }
                    else if (target.l() != null)
                    {
                        name = target.l();
                        names = new string[1] { name };
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseException(15, ExceptionFormatter.u(ex));
            }

            PacketWriter2 writer = new PacketWriter2();

            long sessionId = channel.GetSessionId();
            int columnCount = rowset.GetColumns().Length;
            try
            {
                WriteColumnMetadata(channel, rowset.GetMetadata(), rowset.GetColumns(), writer);
                if (names != null)
                {
                    CommonValues.l(writer, sessionId, names);
                }

                byte[] flags = new byte[columnCount];
                for (int i = 0; i < columnCount; i++)
                {
                    byte[] target2 = flags;
                    int index = i;
                    byte flag;
                    // Each column gets 8 when columnNullable is true for it and 0 otherwise, so
                    // three columns flagged true, false, true give the bytes 8, 0, 8.
                    if (columnNullable[i])
                    {
                        flag = 8;
                    }
                    else
                    {
                        flag = 0;
                    }

                    target2[index] = flag;
                }

                CommonValues.X(writer, flags);
                WriteDoneTokens(writer, sessionId, 193, 0L);
                StatementBase.SendBatchPacket(channel, 4, writer, true);
            }
            catch (Exception ex2)
            {
                throw new DatabaseException(4, ExceptionFormatter.u(ex2));
            }
        }

		/// <summary>
		/// Sends a minimal final batch made of g with 0 and r with 224 for the current session,
		/// with no column data.
		/// </summary>
		public void SendDone(PacketChannel channel)
		{
			long sessionId = channel.GetSessionId();
			PacketWriter2 writer = new PacketWriter2();
			CommonValues.g(writer, 0);
			CommonValues.r(writer, sessionId, 0, 224, 0L);
			StatementBase.SendBatchPacket(channel, 4, writer, true);
		}

		public BatchRequest GetRpcName()
		{
			BatchRequest result = currentRequest;
			return result;
		}

		public void SetSuppressResponse(bool suppress)
		{
			suppressMetadata = suppress;
		}

		/// <summary>
		/// Writes V with 17, the status and the count, then g, then O carrying the value 1 of type
		/// SqlTypeInfo.R(4), then r with 224. Both Execute, through WriteReturnStatus, and
		/// ExecuteRpc end with this sequence.
		/// </summary>
		private void WriteDoneTokens(PacketWriter2 writer, long sessionId, short status, long count)
		{
			CommonValues.V(writer, sessionId, 17, status, count);
			CommonValues.g(writer, 0);
			short num = 0;
			string text = null;
			SqlTypeInfo type = SqlTypeInfo.R(4);
			int value = 1;
			CommonValues.O(writer, sessionId, num, text, 1, 0, 0, type, value);
			CommonValues.r(writer, sessionId, 0, 224, 0L);
		}

        /// <summary>
        /// Checks the types in the order shown. Anything matching none of the four types gets 193,
        /// the same as CursorSelectStatement, which Execute treats as keeping the streamed count.
        /// </summary>
        private static short GetStatementKind(Statement statement)
        {
            short result;
            if (statement is CursorSelectStatement)
            {
                result = 193;
            }
            else if (statement is cno)
            {
                result = 197;
            }
            else if (statement is DmlBuilder)
            {
                result = 195;
            }
            else if (statement is caZ)
            {
                result = 196;
            }
            else
            {
                result = 193;
            }

            return result;
        }
	}

	/// <summary>
	/// Handles statements against the ConnectionContext's option tables. A dUb declares a local
	/// variable, and a SetStatement assigns a variable or changes a session option depending on
	/// IsVariableName. A CursorSelectStatement returns values as a one-row result, and any other
	/// statement throws code 16.
	/// </summary>
	internal sealed class RpcResponseHandler : StatementBase
	{
		private ConnectionContext context;

		public RpcResponseHandler(ConnectionContext connectionContext)
		{
			context = connectionContext;
		}

		public override void Execute(PacketChannel channel, BatchRequest batch, object[] arguments)
		{
			Statement statement = batch.b();
			if (statement is dUb)
			{
                DeclareVariable(channel, (dUb)statement);
            }
            else
            {
                if(statement is SetStatement)
                {
                    SetStatement setStatement = (SetStatement)statement;
                    if(setStatement.IsVariableName())
                    {
                        AssignVariable(channel, setStatement);
                    }
                    else
                    {
                        ApplySessionOption(channel, setStatement);
                    }
                }
                else
                {
                    if (statement is CursorSelectStatement)
                    {
                        SelectVariables(channel, (CursorSelectStatement)statement);
                    }
                    else
                    {
                        throw new DatabaseException(16, ErrorMessages.T(batch.E()));
                    }
                }
            }
        }

        /// <summary>
        /// Declares statement.r with the type SqlTypeInfo.u derives from statement.S; a repeated
        /// name throws from SessionOptionSet.Declare.
        /// </summary>
        private void DeclareVariable(PacketChannel channel, dUb statement)
        {
            SqlTypeInfo type = SqlTypeInfo.u(statement.S);
            context.localOptions.Declare(statement.r, type);
        }

        /// <summary>
        /// An unknown option or unhandled type throws before anything is sent. Otherwise the status
        /// is written into a reply sent with type 4 and the fixed length 3, whatever the buffer
        /// size.
        /// </summary>
        private void ApplySessionOption(PacketChannel channel, SetStatement statement)
        {
            short status = context.sessionOptions.SetOption(statement.OptionName, statement.OptionArgument);
            PacketWriter2 writer = new PacketWriter2();
            CommonValues.i(writer, context.sessionId, 0, status, 0L);
            channel.SendPacket(4, writer.TakeBuffer(), 3);
        }

        /// <summary>
        /// Evaluates the SET value against the session's database and stores it in the local
        /// variable. The cast requires OptionValue to be a FunctionExpression, and any failure,
        /// including an undeclared variable, is rethrown as code 16.
        /// </summary>
        private void AssignVariable(PacketChannel channel, SetStatement statement)
        {
            try
            {
                ConnectionInfo connection = channel.GetDatabase(context.databaseName);
                object value = SystemFunction.Invoke(connection, (FunctionExpression)statement.OptionValue);
                context.localOptions.Assign(statement.OptionKeyword, value);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(16, ExceptionFormatter.u(ex));
            }
        }
        
        /// <summary>
        /// Works only when Ud() is null; otherwise nothing is sent. Each select expression becomes
        /// one column named by R() with the resolved option's type, and its value goes into a
        /// single row. An expression that resolves to nothing throws code 16. Example: two
        /// resolvable expressions give one row of two columns.
        /// </summary>
        private void SelectVariables(PacketChannel channel, CursorSelectStatement statement)
        {
            PacketHeader[] columns;
            if (statement.Ud() == null)
            {
                columns = new PacketHeader[statement.Uf().j()];
                ValueList rows = new ValueList();
                ValueList row = new ValueList();
                int num = 0;
                using (ExpressionEnumerator<Expression> enumerator = statement.Uf().W())
                {
                    while (enumerator.MoveNext())
                    {
                        Expression current = enumerator.Current;
                        SessionOption option = this.ResolveValue(channel, statement, current);
                        if (option != null)
                        {
                            SqlTypeInfo type = option.GetValueType();
                            columns[num++] = RowsetQueries.J(current.R(), type.X, (int)type.o, type.dhf, type.dhg, false, false, false);
                            row.Add(option.GetValue());
                        }
                        else
                        {
                            throw new DatabaseException(16, ErrorMessages.O(current.b()));
                        }
                    }
                }

                rows.Add(row);
                ValueList metadata = RowsetQueries.Y(columns, statement);
                SchemaRowReader reader = new SchemaRowReader(metadata, rows);
                this.ProcessRequest(channel, reader, 193, false);
            }
        }
        
        /// <summary>
        /// A FunctionExpression is first looked up as a variable by its name. If none exists, it is
        /// evaluated with every local variable passed in through StringSplitter.I with an empty
        /// string. The cast there requires each value to be a string or null. The result is wrapped
        /// in a new SessionOption that is not stored, typed SqlTypeInfo.c for int results and
        /// SqlTypeInfo.aa otherwise.
        /// </summary>
        private SessionOption ResolveValue(PacketChannel channel, Statement statement, Expression expression)
        {
            SessionOption result;
            if (expression is FunctionExpression)
            {
                FunctionExpression function = (FunctionExpression)expression;
                SessionOption option = this.FindVariable(expression.b());
                if (option != null)
                {
                    result = option;
                }
                else
                {
                    try
                    {
                        ConnectionInfo connection = channel.GetDatabase(this.context.databaseName);
                        cXL evaluator = cXL.G(connection, connection.A(), statement, function, statement.Y(), null, null);
                        FilterItem values = cgb.Y();
                        ParameterList<SessionOption> variables = this.context.localOptions.GetAll();
                        using (ItemEnumerator<SessionOption> enumerator = variables.g())
                        {
                            while (enumerator.MoveNext())
                            {
                                SessionOption variable = enumerator.Current;
                                values.Pf(variable.GetName(), StringSplitter.I((string)variable.GetValue(), ""));
                            }
                        }

                        object value = evaluator.yf(values);
                        SqlTypeInfo type = ((value is int) ? SqlTypeInfo.c : SqlTypeInfo.aa);
                        SessionOption computed = new SessionOption(function.R(), type);
                        computed.SetValue(value);
                        result = computed;
                    }
                    catch (Exception ex)
                    {
                        // Evaluation errors are rethrown with code 0, unlike the code 16 used
                        // elsewhere in this handler.
                        throw new DatabaseException(0, StringSplitter.vP(ex));
                    }
                }
            }
            else
            {
                result = this.FindVariable(expression.b());
            }

            return result;
        }
        
        private SessionOption FindVariable(string name)
        {
            SessionOption result;
            if (name == null)
            {
                result = null;
            }
            else if (name.StartsWith("@@"))
            {
                result = this.context.globalOptions.Find(name);
            }
            else if (name.StartsWith("@"))
            {
                result = this.context.localOptions.Find(name);
            }
            else
            {
                result = this.context.sessionOptions.FindOption(name);
            }

            return result;
        }
	}
}
