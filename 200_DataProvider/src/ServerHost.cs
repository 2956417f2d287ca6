/*
 * Accepts incoming sockets, checks each remote address against allow and block lists, and builds a
 * per-connection handler that takes its settings from this server. Each handler is stored in the
 * connections table under a generated id and run on a thread-pool thread. Callers use that id to
 * send data, close a connection, or read and write per-connection settings through GetSetting.
 * Lifecycle events come back through RemoveConnection and DisconnectClient and the On* hooks,
 * which forward to the owner when it implements IDocumentSink or IBufferWriter2. The connections
 * table, pendingRemovals and several settings are guarded by the shared lock object P.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
namespace DataProvider
{
	internal class ServerHost : PassiveDataConnection
	{
		protected internal int maxConnections = 100000;
		/// <summary>
		/// Re-entry guard for DisconnectAll: set under P and cleared in a finally block, so a
		/// second caller that arrives while a disconnect is running returns at once.
		/// </summary>
		private bool disconnecting = false;
		protected internal bool active = false;
		protected internal IBufferWriter2 listener = null;
		protected internal SessionCache connectionDefaults = new SessionCache();
		private int preferredDhGroupBits = 2048;
		/// <summary>
		/// Maps each connection id string to its ChannelInfo handler. AcceptSocket adds entries;
		/// RemoveConnection (nonzero code) and DisconnectClient remove them.
		/// </summary>
		public Hashtable connections = new Hashtable();
		/// <summary>
		/// Ids that reported a code-0 removal but are still in connections; DisconnectAll waits for
		/// this count to catch up with the table size.
		/// </summary>
		public ItemList pendingRemovals = new ItemList();
		private byte[] keyData = ByteConstants.DefaultKey;
		private bool enabled = false;
		private int mode = 0;
		private int lingerTime = 0;
		private int maxLineLength = 2048;
		private int idleTimeout = 0;
		/// <summary>
		/// Comma-separated patterns; "*", a blank string or null lets every address through.
		/// </summary>
		private string allowedClients = "*";
		/// <summary>
		/// Comma-separated patterns; empty blocks nobody. Read and written only under P.
		/// </summary>
		private string blockedClients = "";
		private IDocumentSink documentSink = null;
		/// <summary>
		/// The owner is checked for two optional interfaces. Either match makes it the target for
		/// the event hooks.
		/// </summary>
		public ServerHost(object owner, object context) : base(owner, context)
		{
			if (owner is IDocumentSink)
			{
				documentSink = (IDocumentSink)owner;
			}
			Initialize();
			if (owner is IBufferWriter2)
			{
				listener = (IBufferWriter2)owner;
				this.Sc(false);
				// An ArchiveException from this call is swallowed so construction still completes.
				try
				{
					this.SA(3);
				}
				catch (ArchiveException)
				{
				}
			}
		}
		public override void Reinitialize()
		{
			Initialize();
		}
		/// <summary>
		/// Restores most fields to the same defaults as their initializers. idleTimeout,
		/// allowedClients, blockedClients, documentSink and listener keep their values across a
		/// Reinitialize.
		/// </summary>
		private void Initialize()
		{
			maxConnections = 100000;
			disconnecting = false;
			this.active = false;
			connectionDefaults = new SessionCache();
			preferredDhGroupBits = 2048;
			this.connections = new Hashtable();
			pendingRemovals = new ItemList();
			keyData = ByteConstants.DefaultKey;
			enabled = false;
			mode = 0;
			lingerTime = 0;
			maxLineLength = 2048;
			cL(0);
			if (EnvironmentInfo.GetIsDirectory() >= 6)
			{
				this.fa(kqChainVerificationFlags.CERT_CHAIN_ENABLE_WEAK_LOGO_OCSP_RESPONSE_FLAG);
				this.fy(kqCertificateVerificationFlags.calA);
			}
			fzn = false;
			base.r = true;
		}
		public override void SetRunning(bool running)
		{
			// Switching to running while ekn is false drops every existing connection before the
			// base state changes.
			if (running && !ekn)
			{
				DisconnectAll();
			}
			base.SetRunning(running);
		}
		/// <summary>
		/// Like every Send* method below, this resolves the id through GetConnection, which throws
		/// ArchiveException 126 for an unknown id.
		/// </summary>
		public virtual void SendString(object connectionId, string text)
		{
			GetConnection(connectionId).fw(text);
		}
		public void SendBytes(object connectionId, byte[] data)
		{
			GetConnection(connectionId).vw(data);
		}
		public void SendRaw(object connectionId, byte[] data)
		{
			GetConnection(connectionId).cZ(data);
		}
		public virtual void SendEncoded(object connectionId, string text)
		{
			this.SendRaw(connectionId, StringHelper.sk(text, this.fD()));
		}
		public void SendLine(object connectionId, string text)
		{
			// CRLF is appended before encoding, so "abc" goes out as "abc\r\n".
			GetConnection(connectionId).vw(this.J.v(text + '\r' + '\n'));
		}
		public virtual void CloseConnection(object connectionId)
		{
			GetConnection(connectionId).fR(false);
		}
		public void Stop()
		{
			DisconnectAll();
		}
		public virtual void DisconnectAll()
		{
			// First phase, under P: reject re-entry and take the listener down so no new sockets
			// are accepted while connections are being closed.
			object syncRoot = default;
			bool lockTaken = false;
			try
			{
				syncRoot = ((ByteConstants)this).P;
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				if (disconnecting)
				{
					// This early return skips the later finally, so a concurrent caller does not
					// clear the flag still owned by the running disconnect.
					return;
				}
				disconnecting = true;
				try
				{
					// A failure to deactivate is ignored so the connections are still closed.
					this.ActivateListener(false);
				}
				catch (ArchiveException)
				{
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			try
			{
				// The loop walks a clone because entries can leave the live table
				// (RemoveConnection, DisconnectClient) while it runs.
				Hashtable snapshot = (Hashtable)(this.connections.Clone());
				IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(snapshot);
				while (keys.MoveNext())
				{
					object key = keys.Current;
					object connection = null;
					bool entryLockTaken = false;
					try
					{
						// Each id is re-read from the live table under P; an id already removed
						// comes back null and is skipped.
						syncRoot = ((ByteConstants)this).P;
						System.Threading.Monitor.Enter(syncRoot, ref entryLockTaken);
						connection = SystemUtils.SyncGet(this.connections, key);
					}
					finally
					{
						if (entryLockTaken)
						{
							System.Threading.Monitor.Exit(syncRoot);
						}
					}
					if (connection != null && connection is ChannelInfo)
					{
						((ChannelInfo)connection).yZ(false, false);
					}
				}
				// Wait until every closed connection is queued for removal or already gone.
				while (pendingRemovals.Count < SystemUtils.GetCount(this.connections))
				{
					this.fy();
				}
				// Entries leave the table only through RemoveConnection with a nonzero code or
				// through DisconnectClient. Neither wait loop has a timeout, so DisconnectAll
				// returns only once every entry is gone.
				while (SystemUtils.GetCount(this.connections) > 0)
				{
					this.fy();
				}
				// Cleared so the next disconnect starts counting from zero.
				pendingRemovals.Clear();
			}
			finally
			{
				// Reset even if the waits throw, so DisconnectAll can run again.
				disconnecting = false;
			}
		}
		public override void SetActive(bool value)
		{
			this.active = value;
		}
		public override bool IsActive()
		{
			bool result = this.active;
			return result;
		}
		/// <summary>
		/// Handles one config entry. A bare key returns the current value as text; an entry
		/// carrying a value stores it and returns "". For example, a bare "MaxConnections" after
		/// Initialize returns "100000". Keys not listed here go to the base class.
		/// </summary>
		protected internal override string GetSetting(ConfigEntry entry)
		{
			if (entry.KeyIs("MaxConnections"))
			{
				if (entry.IsBareKey())
				{
					return this.GetMaxConnections().ToString();
				}
				this.SetMaxConnections(entry.GetInt());
			}
			else if (entry.KeyIs("MaxLineLength") || entry.KeyIs("DefaultMaxLineLength"))
			{
				if (entry.IsBareKey())
				{
					return this.GetMaxLineLength().ToString();
				}
				this.SetMaxLineLength(entry.GetInt());
			}
			else if (entry.KeyIs("PreferredDHGroupBits"))
			{
				if (entry.IsBareKey())
				{
					return preferredDhGroupBits.ToString();
				}
				preferredDhGroupBits = entry.GetInt();
			}
			else if (entry.KeyIs("SSLProvider"))
			{
				if (entry.IsBareKey())
				{
					return Nm() ?? "";
				}
				vv(entry.GetValue());
			}
			else if (entry.KeyIs("SSLCipherStrength"))
			{
				if (entry.IsBareKey())
				{
					return this.Nr().ToString();
				}
				vx(entry.GetInt());
			}
			else if (entry.KeyIs("SSLEnabledProtocols"))
			{
				if (entry.IsBareKey())
				{
					return this.NU().ToString();
				}
				vG(entry.GetInt());
			}
			else if (entry.KeyIs("SSLEnabledCipherSuites") || entry.KeyIs("DefaultSSLEnabledCipherSuites"))
			{
				// Index text selects one connection by id, and an unknown id throws 126. Without
				// index text, the server-wide default is read or written.
				if (!StringHelper.yC(entry.GetIndexText()))
				{
					ConnectionHandler handler = (ConnectionHandler)GetConnection(entry.GetIndexText());
					if (entry.IsBareKey())
					{
						return handler.GetRemoteUser();
					}
					handler.ForwardMessage(entry.GetValue());
				}
				else
				{
					if (entry.IsBareKey())
					{
						return Nd();
					}
					vk(entry.GetRawValue());
				}
			}
			else if (entry.KeyIs("SSLSecurityFlags"))
			{
				if (entry.IsBareKey())
				{
					return this.NI().ToString();
				}
				vO(entry.GetInt());
			}
			else if (entry.KeyIs("SSLClientMode"))
			{
				if (entry.IsBareKey())
				{
					return this.mG().ToString();
				}
				this.Sc(entry.GetBoolean());
			}
			else if (entry.KeyIs("KeepAlive"))
			{
				if (entry.IsBareKey())
				{
					return this.SR().ToString();
				}
				this.fh(entry.GetBoolean());
			}
			else if (entry.KeyIs("Linger"))
			{
				if (entry.IsBareKey())
				{
					return this.tA().ToString();
				}
				this.vd(entry.GetBoolean());
			}
			else if (entry.KeyIs("DefaultConnectionTimeout"))
			{
				if (entry.IsBareKey())
				{
					return this.GetLingerTime().ToString();
				}
				this.SetLingerTime(entry.GetInt());
			}
			else if (entry.KeyIs("AllowedClients"))
			{
				if (entry.IsBareKey())
				{
					return this.GetAllowedClients();
				}
				this.SetAllowedClients(entry.GetValue());
			}
			else if (entry.KeyIs("BlockedClients"))
			{
				if (entry.IsBareKey())
				{
					return this.GetBlockedClients();
				}
				this.SetBlockedClients(entry.GetValue());
			}
			else if (entry.KeyIs("DefaultIdleTimeout"))
			{
				if (entry.IsBareKey())
				{
					return this.GetIdleTimeout().ToString();
				}
				this.SetIdleTimeout(entry.GetInt());
			}
			else if (entry.KeyIs("IdleTimeout"))
			{
				// Without index text this key neither reads nor writes and returns "".
				if (!StringHelper.yC(entry.GetIndexText()))
				{
					ChannelInfo connection = GetConnection(entry.GetIndexText());
					if (entry.IsBareKey())
					{
						return connection.C().ToString();
					}
					connection.o(entry.GetInt());
				}
			}
			else if ((entry.KeyIs("SSLNegotiatedVersion") || entry.KeyIs("SSLNegotiatedCipherEncAlg") || entry.KeyIs("SSLNegotiatedCipher") || entry.KeyIs("SSLNegotiatedCipherSuite") || entry.KeyIs("SSLNegotiatedKeySize") || entry.KeyIs("SSLNegotiatedKeyExchange") || entry.KeyIs("SSLNegotiatedKeyExchangeSize")) && entry.IsBareKey())
			{
				if (!StringHelper.yC(entry.GetIndexText()))
				{
					ChannelInfo connection = GetConnection(entry.GetIndexText());
					return connection.cJ(entry.GetKey());
				}
			}
			else
			{
				return base.GetSetting(entry);
			}
			return "";
		}
		public byte[] GetKeyData()
		{
			byte[] result = keyData;
			return result;
		}
		public void SetKeyData(byte[] value)
		{
			keyData = value;
		}
		public bool IsEnabled()
		{
			bool result = enabled;
			return result;
		}
		public void SetEnabled(bool value)
		{
			enabled = value;
		}
		public string GetAllowedClients()
		{
			string result = allowedClients;
			return result;
		}
		public void SetAllowedClients(string value)
		{
			allowedClients = value;
		}
		/// <summary>
		/// Locked because IsClientBlocked reads this value on the accept path while setters may run
		/// on other threads.
		/// </summary>
		public string GetBlockedClients()
		{
			bool lockTaken = false;
			string result;
			object syncRoot = default;
			try
			{
				syncRoot = ((ByteConstants)this).P;
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				result = blockedClients;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return result;
		}
		public void SetBlockedClients(string value)
		{
			bool lockTaken = false;
			object syncRoot = default;
			try
			{
				syncRoot = ((ByteConstants)this).P;
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				blockedClients = value;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
		public int GetMode()
		{
			int result = mode;
			return result;
		}
		/// <summary>
		/// Any positive mode also passes true to Diagnostics2.bDN; zero or negative passes false.
		/// </summary>
		public virtual void SetMode(int value)
		{
			mode = value;
			Diagnostics2.bDN((value > 0));
		}
		public int GetLingerTime()
		{
			int result = lingerTime;
			return result;
		}
		public void SetLingerTime(int value)
		{
			lingerTime = value;
		}
		public virtual int GetIdleTimeout()
		{
			int result = idleTimeout;
			return result;
		}
		public virtual void SetIdleTimeout(int value)
		{
			idleTimeout = value;
		}
		public int GetMaxLineLength()
		{
			int result = maxLineLength;
			return result;
		}
		public void SetMaxLineLength(int value)
		{
			maxLineLength = value;
		}
		/// <summary>
		/// True while the table holds fewer entries than the limit, for example 99999 entries
		/// against the default 100000.
		/// </summary>
		protected internal override bool HasCapacity()
		{
			bool result = this.connections.Count < maxConnections;
			return result;
		}
		/// <summary>
		/// When activating and mK() is true, two preconditions are checked first. A null mE()
		/// throws 282. Throws 202 when eni is 1, NU() has both the calM and calN bits, and WB() is
		/// false. Both checks run before base.ActivateListener, so a failure leaves the listener
		/// unchanged.
		/// </summary>
		public override void ActivateListener(bool activate)
		{
			if (activate && mK())
			{
				if (this.mE() == null)
				{
					throw new ArchiveException(282, "A valid certificate is required before the server can be activated.");
				}
				if (eni == 1 && (this.NU() & (kqProtocols.calM | kqProtocols.calN)) == (kqProtocols.calM | kqProtocols.calN) && !WB())
				{
					throw new ArchiveException(202, "TLS1.3 is not supported on the current version of Windows.");
				}
				ChannelInfo.Gt(((ByteConstants)this).o(), Nd());
			}
			base.ActivateListener(activate);
		}
		protected internal override bool AcceptSocket(System.Net.Sockets.Socket socket)
		{
			bool[] accept;
			String connectionId;
			ChannelInfo connection;
			bool result;
			bool[] initial = new bool[1] {this.connections.Count < maxConnections};
			accept = initial;
			// The address check: accepted when no block pattern matches and an allow pattern does.
			// OnAccepting can still change the result through accept[0].
			accept[0] = !this.IsClientBlocked(SystemUtils.GetRemoteAddressText(socket)) && IsClientAllowed(SystemUtils.GetRemoteAddressText(socket));
			OnAccepting(SystemUtils.GetRemoteAddressText(socket), SystemUtils.GetRemotePort(socket), accept);
			if (accept[0])
			{
				// The id is the socket hash code's digits followed by the current UTC milliseconds
				// with no separator. For example, hash 4321 at 987 ms gives "4321987".
				connectionId = socket.GetHashCode().ToString() + IoUtil.UtcNowMillis();
				// Values are read from the server at this moment and copied into the new handler.
				connection = CreateConnection(socket, connectionId);
				connection.v(false);
				connection.cL(this.GetMode());
				connection.cP(this.GetLingerTime());
				connection.vt(this.GetKeyData());
				connection.SH(this.IsEnabled());
				connection.vp(this.GetMaxLineLength());
				connection.vd(this.tA());
				connection.IM(this.tz());
				connection.IS(this.fp());
				connection.fh(this.SR());
				connection.fy(this.fW());
				connection.fa(this.fm());
				connection.SB(this.fL());
				connection.Iv(this.fB());
				connection.cG(((ByteConstants)this).B());
				((ByteConstants)connection).n(this.fD());
				((ComponentBase)connection).p(base.o());
				((ComponentBase)connection).E(base.v());
				connection.fX(this.SV());
				connection.B(r());
				connection.g(a);
				connection.vS(Np());
				connection.vx(this.Nr());
				connection.vk(Nd());
				connection.vG(this.NU());
				connection.q(base.K());
				connection.p(((ChannelInfo)this).A());
				connection.A(base.s());
				connection.n(base.j());
				connection.vO(this.NI());
				connection.Sf(this.mI());
				connection.SA(this.mO());
				connection.vS(Np());
				connection.Sc(false);
				connection.vM(this.mE());
				connection.Y(this.E());
				connection.cf(this.IsActive());
				connection.Sn(this);
				connection.SL(this.mj());
				connection.emo = preferredDhGroupBits;
				connection.o(this.GetIdleTimeout());
				connection.Sp(ms());
				connection.x(((ChannelInfo)(this)).W());
				connection.SM(mp());
				connection.SG(mQ());
				connection.SO(mh());
				connection.SZ(mz());
				// Stored before the handler is queued, so when the running handler reports back,
				// the ContainsKey checks in RemoveConnection and DisconnectClient find it.
				SystemUtils.SyncSet(this.connections, connectionId, connection);
				// AcceptSocket returns without waiting for the connection to run.
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RunConnection), connection);
			}
			result = accept[0];
			return result;
		}
		/// <summary>
		/// Runs on a thread-pool thread. It applies the configured UI and formatting culture names
		/// to that thread and then calls yZ(true, false) while holding the handler's own lock from
		/// F(). An invalid culture name throws; the error is swallowed, so the connection still
		/// runs on the pool thread's existing culture.
		/// </summary>
		protected internal virtual void RunConnection(object state)
		{
			ConnectionHandler handler;
			object handlerLock;
			bool lockTaken, isEmpty;
			try
			{
				isEmpty = StringHelper.yC(base.v());
				if (!isEmpty)
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(base.v());
				}
				isEmpty = StringHelper.yC(base.o());
				if (!isEmpty)
				{
					Thread.CurrentThread.CurrentCulture = new CultureInfo(base.o());
				}
			}
			catch
			{
			}
			handler = (ConnectionHandler)state;
			handlerLock = ((ByteConstants)(handler)).F();
			lockTaken = false;
			object syncRoot = default;
			try
			{
				syncRoot = handlerLock;
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				handler.yZ(true, false);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
		/// <summary>
		/// Factory that subclasses can override. The handler receives the server's lock P and its
		/// connection id, and is given connectionDefaults through vB.
		/// </summary>
		protected internal virtual ChannelInfo CreateConnection(Socket socket, string connectionId)
		{
			ConnectionHandler handler = new ConnectionHandler(this, socket, ((ByteConstants)this).P, connectionId);
			handler.vB(connectionDefaults);
			ChannelInfo result = handler;
			return result;
		}
		public void SetMaxConnections(int value)
		{
			bool lockTaken = false;
			object syncRoot = default;
			try
			{
				syncRoot = ((ByteConstants)this).P;
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				maxConnections = value;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
		public int GetMaxConnections()
		{
			bool lockTaken = false;
			int result;
			object syncRoot = default;
			try
			{
				syncRoot = ((ByteConstants)this).P;
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				result = maxConnections;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return result;
		}
		public Hashtable GetConnections()
		{
			Hashtable result = this.connections;
			return result;
		}
		/// <summary>
		/// The lookup runs under P, but the unknown-id exception (126) is thrown after the lock is
		/// released.
		/// </summary>
		protected internal ChannelInfo GetConnection(object connectionId)
		{
			object found = null;
			bool lockTaken = false;
			ChannelInfo result;
			object syncRoot = default;
			try
			{
				syncRoot = ((ByteConstants)this).P;
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				found = SystemUtils.SyncGet(this.connections, connectionId);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			if (found == null)
			{
				throw new ArchiveException(126, "Invalid connectionID.");
			}
			result = (ChannelInfo)found;
			return result;
		}
		/// <summary>
		/// Decides whether a pattern needs DNS resolution. Anything containing ':' returns false,
		/// for example "::1". Otherwise any ASCII letter or '-' returns true: "host-1" is true,
		/// while "192.168.1.*" and "*" are false.
		/// </summary>
		public bool IsHostnamePattern(string pattern)
		{
			if (pattern.Contains(":"))
			{
				return false;
			}
			for (int index = 0; index < pattern.Length; index++)
			{
				if ((pattern[index] >= 'a' && pattern[index] <= 'z') || (pattern[index] >= 'A' && pattern[index] <= 'Z') || pattern[index] == '-')
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Each trimmed pattern is first tested with WildcardMatcher2 against the textual address.
		/// If it looks like a hostname, it is also resolved, and each resolved address is compared
		/// exactly. This means a single accept can trigger several DNS lookups.
		/// </summary>
		public bool IsClientAllowed(string address)
		{
			if (allowedClients == null || allowedClients.Equals("*") || allowedClients.Trim().Equals(""))
			{
				return true;
			}
			string[] patterns = StringHelper.OF(allowedClients, ",");
			for (int index = 0; index < patterns.Length; index++)
			{
				string pattern = patterns[index].Trim();
				if (WildcardMatcher2.Matches(address, pattern))
				{
					return true;
				}
				if (IsHostnamePattern(pattern))
				{
					string[] resolved = SystemUtils.ResolveAllAddresses(pattern);
					for (int resolvedIndex = 0; resolvedIndex < resolved.Length; resolvedIndex++)
					{
						if (resolved[resolvedIndex].ToString().Equals(address))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Same matching as IsClientAllowed, but an empty list returns false. The list is read
		/// through the locked getter.
		/// </summary>
		public bool IsClientBlocked(string address)
		{
			string blocked = this.GetBlockedClients();
			if (StringHelper.yC(blocked))
			{
				return false;
			}
			string[] patterns = StringHelper.OF(blocked, ",");
			for (int index = 0; index < patterns.Length; index++)
			{
				string pattern = patterns[index].Trim();
				if (WildcardMatcher2.Matches(address, pattern))
				{
					return true;
				}
				if (IsHostnamePattern(pattern))
				{
					string[] resolved = SystemUtils.ResolveAllAddresses(pattern);
					for (int resolvedIndex = 0; resolvedIndex < resolved.Length; resolvedIndex++)
					{
						if (resolved[resolvedIndex].ToString().Equals(address))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// The one-element array lets the sink change the accept decision in place.
		/// </summary>
		protected internal virtual void OnAccepting(string address, int port, bool[] accept)
		{
			if (documentSink != null)
			{
				documentSink.WriteFlags(address, port, accept);
			}
		}
		/// <summary>
		/// Code 0 only queues the id in pendingRemovals and leaves the entry in the table; a
		/// nonzero code removes the entry after the hook fires. The hook runs outside P, and an
		/// unknown id is ignored.
		/// </summary>
		public void RemoveConnection(object connectionId, int code, string description)
		{
			bool lockTaken;
			if (this.connections.ContainsKey(connectionId))
			{
				if (code == 0)
				{
					lockTaken = false;
					try
					{
						Monitor.Enter(((ByteConstants)this).P, ref lockTaken);
						pendingRemovals.Add(connectionId);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(((ByteConstants)this).P);
						}
					}
				}
				OnDisconnecting((string)(connectionId), code, description);
				lockTaken = false;
				try
				{
					Monitor.Enter(((ByteConstants)this).P, ref lockTaken);
					// Re-checked under P because the first ContainsKey ran without the lock.
					if (code != 0 && this.connections.ContainsKey(connectionId))
					{
						this.connections.Remove(connectionId);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(((ByteConstants)this).P);
					}
				}
			}
		}
		protected internal virtual void OnDisconnecting(string connectionId, int code, string description)
		{
			if (documentSink != null)
			{
				documentSink.WriteRowText(connectionId, code, description);
			}
		}
		public void SendData(object connectionId, byte[] data, bool endOfLine)
		{
			OnSendData((string)(connectionId), data, endOfLine);
		}
		protected internal virtual void OnSendData(string connectionId, byte[] data, bool endOfLine)
		{
			if (documentSink != null)
			{
				documentSink.WriteBytesRow(connectionId, data, endOfLine);
			}
		}
		/// <summary>
		/// Fires the hook, then drops the id from both pendingRemovals and the table under P. This
		/// is how code-0 entries finally drain, ending DisconnectAll's second wait.
		/// </summary>
		public void DisconnectClient(object connectionId, int code, string description)
		{
			bool lockTaken;
			if (this.connections.ContainsKey(connectionId))
			{
				OnDisconnected((string)(connectionId), code, description);
				lockTaken = false;
				try
				{
					Monitor.Enter(((ByteConstants)this).P, ref lockTaken);
					if (pendingRemovals.Contains(connectionId))
					{
						pendingRemovals.RemoveItem(connectionId);
					}
					this.connections.Remove(connectionId);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(((ByteConstants)this).P);
					}
				}
			}
		}
		protected internal virtual void OnDisconnected(string connectionId, int code, string description)
		{
			if (documentSink != null)
			{
				documentSink.Q(connectionId, code, description);
			}
		}
		public void CloseById(object connectionId)
		{
			OnClosed((string)(connectionId));
		}
		public virtual void OnClosed(string connectionId)
		{
			if (documentSink != null)
			{
				documentSink.EmitSection(connectionId);
			}
		}
		public void LogMessage(object connectionId, int level, string message)
		{
			OnLog((string)(connectionId), level, message);
		}
		/// <summary>
		/// The message is prefixed with the id, so id "42" with "closed" becomes "42: closed".
		/// </summary>
		protected internal virtual void OnLog(string connectionId, int level, string message)
		{
			if (documentSink != null)
			{
				documentSink.h(connectionId, level, connectionId + ": " + message);
			}
		}
		/// <summary>
		/// Server-level errors use id "0" and pass the error code as the log level.
		/// </summary>
		public override void ReportError(int code, string message)
		{
			OnLog("0", code, message);
		}
		/// <summary>
		/// These three notifications do nothing unless the owner implemented IBufferWriter2.
		/// </summary>
		public virtual void NotifyStatus(object connectionId, string status)
		{
			if (listener != null)
			{
				listener.WriteAttribute((string)(connectionId), status);
			}
		}
		public virtual void NotifyData(object connectionId, byte[] data, string first, string second, string third, bool[] flags)
		{
			if (listener != null)
			{
				listener.WriteBinaryRow((string)(connectionId), data, first, second, third, flags);
			}
		}
		public virtual void NotifyEvent(object connectionId, string name, string text, int[] codes, string[] keys, string[] values, string[] extras)
		{
			if (listener != null)
			{
				listener.WriteTableRow((string)(connectionId), name, text, codes, keys, values, extras);
			}
		}
		/// <summary>
		/// Walks a snapshot, so a connection removed during the walk may still receive this tick.
		/// Only connections whose C() is positive get cO(ticks); C() is also what the IdleTimeout
		/// setting reads.
		/// </summary>
		internal override void PropagateTick(int ticks)
		{
			base.PropagateTick(ticks);
			Hashtable snapshot = (Hashtable)(this.connections.Clone());
			IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(snapshot);
			while (keys.MoveNext())
			{
				object key = keys.Current;
				ChannelInfo connection = (ChannelInfo)SystemUtils.SyncGet(snapshot, key);
				if (connection != null && connection.C() > 0)
				{
					connection.cO(ticks);
				}
			}
		}
	}
}
