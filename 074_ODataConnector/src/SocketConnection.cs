/*
 * Wraps a connected socket and forwards every notification (errors, OKs, warnings, notices,
 * messages, auth-switch data and received bytes) to a ProtocolHandler, keyed by the connection's
 * server name. ConnectionBase adds a packet protocol on top. Incoming bytes build up in a
 * PacketBuffer. NextResponse cuts one packet off the front. BuildResponse passes it through a
 * handshake phase and then a command phase to produce a reply, and HandleBuffered or FlushResponse
 * sends that reply over the socket or through the session. A caller constructs the object, calls
 * TryInitialize to create the reader and writer, and then feeds data through ReceivePacket.
 * Authenticate checks a scrambled password and loads the account's entries. Buffer access is
 * serialised by locking cef, and the sequence byte and sslState carry state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ODataConnector
{
    /// <summary>
    /// This class provides an encapsulated view of an mysqld connection.
    /// </summary>
    internal class SocketConnection : SocketBase, System.ICloneable
    {
        /// <summary>
        /// Receives every notification this connection raises, each tagged with serverName as the
        /// first argument.
        /// </summary>
        private ProtocolHandler handler = null;
        /// <summary>
        /// Non-zero only until the first packet arrives; while it is non-zero, a packet whose first
        /// four bytes match the fixed pattern below is swallowed instead of forwarded.
        /// </summary>
        private int handshakeProbe = 0;

        protected internal bool isReady = false;
        protected internal string serverName = null;


        protected internal  SocketConnection(ProtocolHandler h, Socket s, object o, string id) :
            base(null, s, o)
        {
            handler = h;
            // The probe is armed (16) only when ctu is set; ReceivePacket clears it on the very
            // first packet, so at most one packet is ever checked.
            handshakeProbe = ctu ? 16 : 0;
            serverName = id;
        }

        public override void SetReady(bool ack)
        {
            isReady = ack;
        }

        public override bool IsReady()
        {
            bool ret = isReady;
            return ret;
        }

        public string GetServerName()
        {
            string ret = serverName;
            return ret;
        }

        public override void SendError(int err, string desc)
        {
            handler.V((object) serverName, err, desc);
        }

        public override void SendOk()
        {
            handler.V((object) serverName);
        }

        public override void ReceivePacket(byte[] data, bool last)
        {

            // The check reads data[0] to data[3] only while the probe is armed, so the first
            // packet must then carry at least four bytes.
            bool handshakePacketCheck = handshakeProbe > 0 && data[0] == 0x14 && data[1] == 0x00 && data[2] == 0x00 &&
                                        data[3] == 0x0C;

            if (!handshakePacketCheck)
            {
                // Reset on both branches, so from the second packet on every packet goes to the
                // handler unchanged.
                handshakeProbe = 0;
                handler.r((object) serverName, data, last);
            }
            else
            {
                handshakeProbe = 0;
            }
        }

		public override void SendWarning(int err, string desc)
		{
			handler.E((object) serverName, err, desc);
		}

        public override void SendNotice(int err, string desc)
        {
            handler.N((object) serverName, err, desc);
        }

        public override void SendAuthSwitch(byte[] data, string errorCode, string errorMessage, string cursorCode, bool[] isTable)
        {
            handler.g(serverName, data, errorCode, errorMessage, cursorCode, isTable);
        }

        public override void SendMessage(string id)
        {
            handler.w(serverName, id);
        }

        /// <summary>
        /// The class implements ICloneable, but cloning is always refused with code 702.
        /// </summary>
        public object Clone()
        {
            throw new ExceptionFormatter(702, "Clone is not supported by Connection.");
        }
    }

    /// <summary>
    /// This class provides an encapsulated view of a mysqld connection.
    /// </summary>
    internal abstract class ConnectionBase : SocketConnection
    {
        /// <summary>
        /// Shared by all instances, so ids handed out by KK are unique across concurrent
        /// constructors until the counter wraps.
        /// </summary>
        private static object idLock = new object();
        private static int lastId = 0;

        protected internal ServerSession session = null;

        private int connectionId;
        /// <summary>
        /// 0 means no SSL switch yet, 1 means HandleBuffered has started it, and 2 means the next
        /// SendError has reported it as done; while it is 1, ReceivePacket stops draining the
        /// buffer.
        /// </summary>
        private int sslState;

        private PacketReader reader;
        private PacketWriter writer;

        /// <summary>
        /// Set from each incoming packet by NextResponse and advanced by BuildResponse; it wraps as
        /// a byte (255 plus 1 gives 0).
        /// </summary>
        private byte sequence;
        private PacketBuffer buffer;
        /// <summary>
        /// A reply that has been built but not yet sent; while it is non-null, HandleBuffered does
        /// not build another one.
        /// </summary>
        private byte[] pendingResponse;

        private TimeStamp createdStamp;
        private TimeStamp lastActivity;

        private bool handshakeDone;
        private bool isClient;
        private bool sslRequested;

        private byte[] authSeed;

        protected internal UserAccount matchedAccount;
        protected internal EntryCollection entryList;

        protected internal bool isResultsPending;
        private bool isClosed;
        private bool hasSocket;

        internal abstract ResponseParser CreateResponseParser();
        internal abstract RowParser CreateRowReader();

        /// <summary>
        /// The id is passed both as the server name and as the base object; session stays null when
        /// h is not a ServerSession, and the Report methods skip their call in that case.
        /// </summary>
        public ConnectionBase(ProtocolHandler h, Socket s, string id) :
            base(h, s, id, id)
        {
            bool test = h is ServerSession;

            if (test)
            {
                session = (ServerSession) h;
            }
            connectionId = KK();
            reader = null;
            writer = null;
            sequence = 0;
            buffer = null;
            pendingResponse = null;
            createdStamp = lastActivity = null;
            handshakeDone = false;
            isClient = false;
            sslRequested = false;
            sslState = 0;
            authSeed = null;
            matchedAccount = null;
            entryList = null;
            isResultsPending = false;
            isClosed = false;
            // Decides later whether replies go out on this socket or are handed to session.N.
            hasSocket = s != null;
        }

        /// <summary>
        /// Initialize this connection object. This function must be called immediately after object construction before
        /// the socket has been connected.
        /// </summary>
        /// <param name="pc">true if this connection is originating from the client</param>
        public virtual bool TryInitialize(bool pc)
        {
            // Both stamps start at the same moment; lastActivity is then moved forward by
            // AppendData on each incoming chunk.
            isClient = pc;
            createdStamp = lastActivity = TimeStamp.m();

            bool retval;

            try
            {
                reader = new PacketReader(pc, this);
                // This must succeed before any packet is handled, because NextResponse and
                // BuildResponse use reader without checking it.
                writer = new PacketWriter(session.S(), this);

                retval = true;
            }
            catch (PacketException)
            {
                retval = false;
            }

            return retval;
        }

        public bool IsAuthenticated()
        {
            bool test = session.d();
            return test;
        }

        /// <summary>
        /// Returns whatever session.S() yields on this call, which may differ from the writer
        /// stored by TryInitialize; GetWriter returns the stored one.
        /// </summary>
        public PacketWriter CreateWriter()
        {
            PacketWriter ret = session.S();
            return ret;
        }

        public PacketWriter GetWriter()
        {
            PacketWriter ret = writer;
            return ret;
        }

        /// <summary>
        /// Retrieve the seed used by this connection.
        /// </summary>
        public byte[] GetAuthSeed()
        {
            byte[] ret = authSeed;
            return ret;
        }

        /// <summary>
        /// Set the seed used by this connection.
        /// </summary>
        public void SetAuthSeed(byte[] seed)
        {
            authSeed = seed;
        }

        /// <summary>
        /// An empty array is returned when there is no session or no entry list; a null entry
        /// becomes an empty string so the array length still matches the list count.
        /// </summary>
        public string[] GetEntryNames()
        {
            string[] ret;
            int i;

	        if (session != null)
	        {
                this.SortEntries();

				ret = new string[this.entryList == null ? 0 : this.entryList.Y()];
				for (i = 0; i < ret.Length; i++)
				{
					ServerEntry field = (ServerEntry) this.entryList.m(i);
					ret[i] = (field == null ? "" : field.G());
				}
			}
			else
			{
				ret = new string[0];
			}

			return ret;
        }

		/// <summary>
		/// A linear, ordered search that returns the first entry whose G() value StringUtil.F
		/// accepts against fieldName; a null name or a missing list gives null.
		/// </summary>
		public ServerEntry FindEntry(string fieldName)
		{
			this.SortEntries();
			for (int i = 0; fieldName != null && this.entryList != null && i < this.entryList.Y(); i++)
			{
				ServerEntry field = (ServerEntry) this.entryList.m(i);
                if (field != null && StringUtil.F(fieldName, field.G()))
				{
					return field;
				}
			}
			return null;
		}

        /// <summary>
        /// Does work only when the list is null; a list that is already loaded, for example by
        /// Authenticate, keeps the order in which it was added and is neither re-sorted nor
        /// re-reported.
        /// </summary>
        private void SortEntries()
        {
            if (this.entryList == null)
            {
                this.LoadEntries();
                if (this.entryList == null)
                {
                    return;
                }
                this.entryList.Sort(new EntryComparer());

                // The names are joined in sorted order without separators, so entries "b" and "a"
                // become "ab", and that string's hash is passed to session.m.
                string allFields = "";
                for (int loop = 0; loop < this.entryList.Y(); loop++)
                {
                    allFields += ((ServerEntry) this.entryList.m(loop)).G();
                }
                session.m(serverName, allFields.GetHashCode());
            }
        }

        /// <summary>
        /// The first error after an SSL switch has started (sslState 1) is turned into the "SSL
        /// Handshake OK" message and moves the state to 2; later errors pass through unchanged.
        /// </summary>
        public override void SendError(int err, string desc)
        {
            if (this.sslState == 1)
            {
                this.sslState = 2;
                desc = "SSL Handshake OK";
            }
            session.V((object) GetServerName(), err, desc);
        }

        /// <summary>
        /// Instead of notifying the handler, this builds and sends any reply that is waiting in the
        /// buffer.
        /// </summary>
        public override void SendOk()
        {
            FlushResponse();
        }

		/// <summary>
		/// The session sees the raw data first, then it is buffered and processed. The loop keeps
		/// handling further packets left in the buffer, and it stops when a reply is still unsent,
		/// when the buffer is gone, or when buffer.q() did not change, so a partial packet cannot
		/// spin forever.
		/// </summary>
		public override void ReceivePacket(byte[] data, bool last)
		{
            lock (cef)
            {
                session.r(GetServerName(), data);
                AppendData(data, false);
				HandleBuffered();
				while (HasBufferedData() && sslState != 1)
				{
					var before = buffer.q();
					HandleBuffered();	// Finish this buffer reading
					if (pendingResponse != null || buffer == null || buffer.q() == before)
					{
						break;
					}
				}
			}
		}

        /// <summary>
        /// Ignored after Close or for null data; any failure to write is reported with code 2001
        /// rather than thrown.
        /// </summary>
        internal void ProcessPacket(byte[] data)
        {
            bool test = isClosed || data == null;
            if (!test)
            {
                try
                {
                    G(data, 1);
                }
                catch (Exception e)
                {
                    ReportError(2001, ExceptionFormatter.V(e));
                }
            }
        }

        /// <summary>
        /// There are three steps in order: build a reply if none is pending, start the SSL switch
        /// once if the client asked for it, then send the pending reply unless the connection is
        /// closed.
        /// </summary>
        private void HandleBuffered()
        {
            Exception E;


            bool test = this.pendingResponse == null;

            if (test)
            {
                try
                {
                    this.pendingResponse = NextResponse();
                }
                catch (Exception e)
                {
                    E = e;
                    ReportError(2001, ExceptionFormatter.V(E));
                }
            }

			// N() runs at most once per connection, because sslState leaves 0 here and never
			// returns to 0.
			test = isClient && sslRequested && sslState == 0;
			if (test)
			{
				this.sslState = 1;
				try
				{
					this.N();
				}
				catch (Exception e)
				{
					E = e;
					ReportError(2001, ExceptionFormatter.V(E));
				}
			}

			test = this.isClosed || this.pendingResponse == null;
			if (!test)
			{
                try
                {
                    // Without a socket, the reply goes to the session under this connection's
                    // server name.
                    test = this.hasSocket;
                    if (test)
                    {
                        G(this.pendingResponse, 1);
                    }
					else
                    {
                        session.N(GetServerName(), this.pendingResponse);
                    }
                    // Cleared only after a successful send; if sending throws, the reply stays
                    // pending and ReceivePacket's loop stops on it.
                    pendingResponse = null;
                }
                catch (Exception e)
                {
                    E = e;
                    ReportError(2001, ExceptionFormatter.V(E));
                }
			}
        }

        private bool HasBufferedData()
        {
            bool retval = buffer != null && buffer.q() > 0;
            return retval;
        }

        /// <summary>
        /// The connection is closed before the session is told, so no more replies are sent after a
        /// warning.
        /// </summary>
        public override void SendWarning(int err, string desc)
        {
            Close();
            session.E((object) GetServerName(), err, desc);
        }

        /// <summary>
        /// Set connection credentials.
        /// </summary>
        public virtual void Authenticate(string login, string ses, string hostname, byte[] sendPassword, byte[] receivedPassword)
        {
            // Cleared first, so a failed attempt leaves no account matched from an earlier call.
            matchedAccount = null;

            bool retVal = false;
            string strEx = null;
            // The account is looked up by ses, and that same value is named in the denial message.
            UserAccount ses1 = session.E(ses);

            bool test = ses1 != null;
            if (test)
            {
                try
                {
                    test = VerifyScramble(ses1.E(), sendPassword, receivedPassword);

                    if (test)
                    {
                        matchedAccount = ses1;
                        LoadEntries();
                        retVal = true;
                    }
                }
                catch (Exception e)
                {
                    strEx = ExceptionFormatter.V(e);
                }
            }

            test = retVal;
            if (!test)
            {
                // Thrown for an unknown account, a wrong password and an exception during checking
                // alike; in the last case the exception text is appended to the message.
                throw new AccessDeniedException(ErrorInfo.U.u(MessageFormatter.m("Access denied for user '{0}'@'{1}'.{2}", new object[] { ses, uf(), strEx })));
            }
        }

        /// <summary>
        /// Verify the client given password against the given hash password.
        /// </summary>
        internal bool VerifyScramble(string password, byte[] sendPassword, byte[] receivedPassword)
        {
            // test holds the byte form of the stored password that UserAccount.G produces, and
            // everything below compares against it.
            byte[] test = UserAccount.G(password);

            // Check for empty password
            bool test2 = sendPassword.Length == 0;

            // An empty client answer succeeds only when the stored form is null or empty, so a
            // blank password matches only an account without one.
            if (test2)
            {
                test2 = !(test != null && test.Length > 0);
                return test2;
            }

            test2 = test != null;

            if (test2)
            {
                try
                {
                    HashAlgorithm hash = HashAlgorithm.Create();

                    // The digest input is receivedPassword followed by the stored form; its digest
                    // is XORed byte by byte with the first bytes of sendPassword.
                    PacketBuffer chunkAssembler = new PacketBuffer();
                    chunkAssembler.TR(receivedPassword);
                    chunkAssembler.TR(test);

                    // Compute the XOR of the password hash and the challenge
                    byte[] a0 = hash.ComputeHash(chunkAssembler.r());
                    // sendPassword must be at least as long as the digest; with a 20-byte digest,
                    // for example, 19 bytes fail here and any bytes past the 20th are ignored.
                    if (sendPassword.Length < a0.Length)
                    {
                        return false;
                    }
                    for (int i = 0; i < a0.Length; i++)
                    {
                        a0[i] = (byte)(sendPassword[i] ^ a0[i]);
                    }

                    // The XOR result is hashed again and must equal the stored form byte for byte;
                    // a length mismatch falls through to false.
                    a0 = hash.ComputeHash(a0);

                    test2 = test.Length == a0.Length;

                    if (test2)
                    {
                        for (int i = 0; i < test.Length; i++)
                        {
                            if (test[i] != a0[i])
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are reported with code -1, and the method then returns false
                    // instead of throwing.
                    ReportError(-1, ExceptionFormatter.V(e));
                }
            }

            return false;
        }

		/// <summary>
		/// Creates the buffer on first use; lastActivity is updated even when the write fails.
		/// </summary>
		private void AppendData(byte[] data, bool r)
		{
			lastActivity = TimeStamp.m();
			bool test = buffer == null;

			if (test)
			{
				buffer = new PacketBuffer();
			}

			// NextResponse passes true when it puts back the bytes that follow the packet it cut
			// off, so buffer.Y() is called before those bytes are written.
			test = r;
            if (test)
            {
            	buffer.Y();
            }

            // An IOException while writing is ignored, so those bytes are lost without any report.
            try
            {
                buffer.TR(data);
            }
            catch (IOException)
            {
            }
		}

		/// <summary>
		/// Like HandleBuffered's first and third steps, but it always writes to the socket and
		/// clears the pending reply even when the connection is closed.
		/// </summary>
		private void FlushResponse()
		{
			try
			{
				bool test = pendingResponse == null;
				if (test)
				{
					pendingResponse = NextResponse();
				}

				test = !(isClosed || pendingResponse == null);
				if (test)
				{
                    G(pendingResponse, 1);
				}
				pendingResponse = null;
			}
			catch (Exception e1)
			{
				ReportError(2001, ExceptionFormatter.V(e1));
			}
		}

		/// <summary>
		/// Runs under the same cef lock that ReceivePacket already holds, which works because C#
		/// locks are re-entrant.
		/// </summary>
		private byte[] NextResponse()
		{
			lock (cef)
			{
				bool test = buffer == null;

				// The very first call finds no buffer and builds the reply for a null packet,
				// which BuildResponse treats as the server-side start of the handshake.
				if (test)
				{
					buffer = new PacketBuffer();
                    return BuildResponse(null);
				}

				test = buffer.q() > 0;

				if (test)
				{
					byte[] data = buffer.r();

                    int[] cf = new int[2];
					try
					{
						reader.V(data, cf);
					}
					catch (PacketException e)
					{
						ReportError(ErrorInfo.w.X(), ExceptionFormatter.V(e));
                        // A packet the reader rejects gets an error reply numbered one past the
                        // current sequence, and the buffer is left as it was.
                        return reader.o((byte) (sequence + 1), ErrorInfo.w.u(ExceptionFormatter.V(e)));
                    }
                    // Worked example: with cf[0] = 10 and 30 bytes buffered, the packet ends at
                    // byte 14; those 14 bytes are answered and the other 16 are put back into the
                    // buffer.
                    int nextPacketPosition = cf[0] + 4;
                    sequence = (byte) cf[1];

					// If the packet is not complete yet, nothing is taken and null is returned
					// until more bytes arrive.
					test = nextPacketPosition <= data.Length;
					if (test)
					{
						byte[] current = new byte[nextPacketPosition];
						byte[] next = new byte[data.Length - nextPacketPosition];

						ArrayHelper.a(data, 0, current, 0, nextPacketPosition);
						ArrayHelper.a(data, nextPacketPosition, next, 0, data.Length - nextPacketPosition);

						AppendData(next, true);
						return BuildResponse(current);
                    }
                }
            }

            return null;        // No data to return
        }
        /// <summary>
        /// Disconnect this connection from the client/server.
        /// </summary>
        public void Close()
        {
            // After this, HandleBuffered and ProcessPacket send nothing and ReceivePacket has no
            // reader or buffer left; an IOException from buffer.Tb() is ignored.
            lock (cef)
            {
                isClosed = true;

                bool test = reader != null;

                if (test)
                {
                    reader.G();
                }
                reader = null;
                pendingResponse = null;

                test = buffer != null;
                if (test)
                {
                    try
                    {
                        buffer.Tb();
                    }
                    catch (IOException)
                    {
                    }
                    buffer = null;
                }
            }
        }

        internal TimeStamp GetStamp()
        {
            TimeStamp ret = createdStamp;
            return ret;
        }

        /// <summary>
        /// By default every host, database and user is allowed; subclasses can override this to
        /// restrict access.
        /// </summary>
        public virtual bool CheckAccess(string hd, string db, string userName)
        {
            bool retVal = true;
            return retVal;
        }

        /// <summary>
        /// sequence is advanced once before the reply when a packet came in and once more in
        /// finally. For example, an incoming packet numbered 0 gets a reply numbered 1, and
        /// sequence ends at 2; the initial greeting uses the current value and then advances it by
        /// one.
        /// </summary>
        private byte[] BuildResponse(byte[] DataIn)
        {
            byte[] retval;

            // Increment current sequence
            bool test =	DataIn != null;
            if (test)
            {
                sequence++;
            }

            try
            {
                ErrorInfo strError = null;

                test = handshakeDone;
                if (!test)
                {
                    // Connection
                    test = DataIn == null;
                    // A null packet before the handshake means this side opens the exchange, and
                    // the reply carries connectionId.
                    if (test)
                    {
                        // Server side -> Initialize connection
                        try
                        {
                            return reader.G(sequence, connectionId);
                        }
                        catch (PacketException e)
                        {
                            strError = ErrorInfo.f.u(ExceptionFormatter.V(e));
                        }
                    }
                    else
                    {
                        // Client side -> Validate connection
                        bool block0Sent = false;
                        try
                        {
                            // reader.m(DataIn) reports whether the handshake data is complete; bit
                            // 2048 of reader.m() decides whether HandleBuffered will start the SSL
                            // switch.
                            block0Sent = reader.m(DataIn);
                            sslRequested = ((reader.m() & 2048) == 2048);
                        }
                        catch (PacketException e)
                        {
                            strError = ErrorInfo.f.u(ExceptionFormatter.V(e));
                        }
                        catch (AccessDeniedException e)
                        {
                            strError = e.C();
                        }

                        test = strError == null;
                        if (test)
                        {
                            handshakeDone = block0Sent;

                            test = handshakeDone;
                            // An incomplete handshake produces no reply, and the next packet is
                            // treated as handshake data again.
                            if (!test)
                            {
                                return null;
                            }

                            return reader.m(sequence, false);
                        }
                    }
                }
                else
                {
                    // Commands
                    try
                    {
                        // Once the handshake is done, every packet is parsed as a command, and its
                        // ordinal picks what is reported before the reply is built.
                        PacketStatus imd = reader.o(DataIn);

                        test = imd != null;
                        if (test)
                        {
                            int commandOrdinal = imd.F();

                            test = (commandOrdinal == 3);
                            if (test)
                            {
                                this.ReportInfo(0, imd.t());
                            }
                            else
                            {
                                test = (commandOrdinal == 22);
                                if (test)
                                {
                                    this.ReportInfo(0, PacketStatus.S(commandOrdinal) + ":" + imd.t());
                                }
                                else
                                {
                                    // Ordinal 1 is the only one that calls uL() and sends no
                                    // reply.
                                    test = (commandOrdinal == 1);
                                    if (test)
                                    {
                                        this.ReportInfo(0, PacketStatus.S(commandOrdinal));
                                        this.uL();
                                        return null;
                                    }

                                    this.ReportInfo(0, PacketStatus.S(commandOrdinal));
                                }
                            }
                        }

                        // This reply is returned even when imd is null.
                        return reader.l(sequence, imd);
                    }
                    catch (PacketException e)
                    {
                        strError = ErrorInfo.w.u(ExceptionFormatter.V(e));
                    }
                }
                // The error reply uses strError when one was captured; otherwise it uses
                // ErrorInfo.w together with an "Unknown command." report.
                test = strError == null;

                byte[] btr;
                if (test)
                {
                    btr = reader.o(sequence, ErrorInfo.w);
                    ReportError(2002, MessageFormatter.m("Unknown command.", new object[0]));
                }
                else
                {
                    btr = reader.o(sequence, strError);
                    ReportError(2002, strError.a());
                }
                retval = btr;
            }
            finally
            {
                sequence++;
            }

            return retval;
        }
        /// <summary>
        /// These three forwarders all tag the call with the server name and do nothing when there
        /// is no session.
        /// </summary>
        internal void ReportInfo(int tid, string msg)
        {
            bool test = session != null;
            if (test)
            {
                session.C(GetServerName(), tid, msg);
            }
        }

        internal void ReportError(int err, string desc)
        {
            bool test = session != null;
            if (test)
            {
                session.r(GetServerName(), err, desc);
            }
        }

        internal void ReportResult(object o)
        {
            bool test = session != null;
            if (test)
            {
                session.F(GetServerName(), o);
            }
        }

        /// <summary>
        /// The list is rebuilt from scratch on each call and stays null when no account has been
        /// matched; entries are added in the order session.j returns them.
        /// </summary>
        protected internal virtual void LoadEntries()
        {
            entryList = null;
            bool cd = matchedAccount == null;
            if (!cd)
            {
                this.entryList = new EntryCollection();
                EntryEnumerable<ServerEntry> fields = this.session.j(this.matchedAccount.w());

                foreach (ServerEntry field in fields)
                {
                    this.entryList.Add(field);
                }
            }
        }

        /// <summary>
        /// The next GetEntryNames or FindEntry call then reloads, re-sorts and re-reports the list.
        /// </summary>
        internal void ResetEntries()
        {
            isResultsPending = false;
            this.entryList = null;
        }

        internal UserAccount GetMatchedAccount()
        {
            UserAccount ret = matchedAccount;
            return ret;
        }

        /// <summary>
        /// Ids run from 1 to 16777215; once lastId reaches 16777215 it is reset, so the next id is
        /// 1 again.
        /// </summary>
        private static int KK()
        {
            int ret;

            lock (idLock)
            {
                if (lastId >= 16777215)
                {
                    lastId = 0;
                }
                ret = ++lastId;
            }
            return ret;
        }

        /// <summary>
        /// Null or non-ServerEntry values sort first; otherwise entries are ordered by their G()
        /// strings using culture-sensitive String.CompareTo.
        /// </summary>
        private sealed class EntryComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                int ret;
                bool test = x == null || !(x is ServerEntry);
                if (test)
                {
                    ret = -1;
                }
                else
                {
                    test = y == null || !(x is ServerEntry);
                    if (test)
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = ((ServerEntry) x).G().CompareTo(((ServerEntry) y).G());
                    }
                }
                return ret;
            }
        }
    }
}
