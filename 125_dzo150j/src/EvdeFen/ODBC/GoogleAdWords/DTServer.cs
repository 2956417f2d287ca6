/*
 * Runs one client connection of a TDS-speaking server. It moves the connection through a fixed
 * state sequence: prelogin, TLS hello, TLS key exchange, TLS application data, login, then ready
 * for requests. OnRead appends received bytes to mInBuffer and GetMessage cuts one SMP and/or TDS
 * packet off the buffer at a time. HandlePacket then dispatches on mMode. Replies go through
 * PktSend, which splits them into packets of the negotiated size, then SendPacket, which adds the
 * TDS header and optionally an SMP header with window flow control, then OnData, which gathers
 * bytes in mOutMultBuffer and writes them when a flush is asked for. InitData (through DTInit)
 * must run before any read or write, because it creates mListenerProps, mContext, mExecParam and
 * mOutMultBuffer, which every later step uses.
 */
using System;
using System.Data;
using System.Text;

using System.Net.Sockets;

namespace EvdeFen.ODBC.GoogleAdWords
{ 
    /// <summary>
    /// The class providing the connection and sessions between the server-agent and the server.
    /// </summary>
    internal sealed class DTServer : DTConn 
    {
        /// <summary>
        /// Connection states in the order HandlePacket moves through them; each handler advances
        /// mMode only when it returns without an exception, so a failed step leaves the mode
        /// unchanged while HandleError stops the connection.
        /// </summary>
        private const int MODE_NONE = 0;
        private const int MODE_PRELOGIN = 1;
        private const int MODE_TLS_HELLO = 2;
        private const int MODE_TLS_KEY_EXCHANGE = 3;
        private const int MODE_TLS_DATA = 4;
        private const int MODE_LOGIN = 5;
        private const int MODE_READY = 6;

        /// <summary>
        /// Results of GetMessage: OnRead keeps looping on SMP and TDS, returns on INCOMPLETE to
        /// wait for more bytes, and treats NONE or any other value as a parse error.
        /// </summary>
        private const int MESSAGE_NONE = 0;
        private const int MESSAGE_SMP = 1;
        private const int MESSAGE_TDS = 2;
        private const int MESSAGE_INCOMPLETE = 4;

        /// <summary>
        /// SendPacket tests mode against SEND_FLUSH with a bitwise AND, so both 2 and 3 flush the
        /// output buffer; only SEND_FINAL also sets the end-of-message status, and a mode of 0 or 1
        /// only buffers.
        /// </summary>
        private const int SEND_FLUSH = 2;
        private const int SEND_FINAL = 3;

        /// <summary>
        /// RPC procedure ids that HandleRPCBatch serves itself; any other id is run by parsing the
        /// request's procedure name.
        /// </summary>
        private const int PROC_CURSOR = 1;
        private const int PROC_CURSOROPEN = 2;
        private const int PROC_CURSORCLOSE = 9;
        private const int PROC_PREPARE = 11;
        private const int PROC_EXECUTE = 12;
        private const int PROC_PREPEXEC = 13;
        private const int PROC_UNPREPARE = 15;

        /// <summary>
        /// Transaction manager request types accepted by HandleTransaction; any other type is
        /// rejected with ERR_UNSUPPORTED_TM_REQUEST.
        /// </summary>
        private const int TM_BEGIN_XACT = 5;
        private const int TM_COMMIT_XACT = 7;
        private const int TM_ROLLBACK_XACT = 8;

        /// <summary>
        /// Static, so every DTServer instance in the process shares this one lock and OnRead work
        /// is serialized across all connections, not just within one.
        /// </summary>
        private static object sReadLock = new object();

        private DTListener mServer;
        /// <summary>
        /// Current state, one of the MODE_ values; it selects how HandlePacket treats the next
        /// packet.
        /// </summary>
        private int mMode;

        /// <summary>
        /// Received bytes not yet consumed; GetMessage replaces it with the unconsumed tail after
        /// each packet, so a partial packet survives until the next read completes it.
        /// </summary>
        private BytesBuffer mInBuffer;

        private SecureSocketProtocol mSecureSocketProtocol;

        private DTConnProps mListenerProps;

        private DTContext mContext;
        private DTExecParam mExecParam;

        /// <summary>
        /// Response bytes not yet cut into packets by PktSend, plus the id the next packet from
        /// that method will carry, kept within 1 to 255.
        /// </summary>
        private BytesBuffer mPacketBuffer;
        private short mPacketId;

        /// <summary>
        /// Only one prepared statement exists per connection; sp_prepare and sp_prepexec replace it
        /// and sp_execute re-runs it.
        /// </summary>
        private DTPreparedStatement mPrepared;

        /// <summary>
        /// mAutoSMP is decided by the client's prelogin; mSMP is created by HandleSMP on SYN or on
        /// a first DATA packet and dropped on FIN, and SendPacket wraps output only while both are
        /// set.
        /// </summary>
        private bool mAutoSMP;
        private DTSmpSession mSMP;

        /// <summary>
        /// Written into the header of every packet SendPacket builds.
        /// </summary>
        private short mSpid;
        private int mTraceLevel;

        private DTTransaction mTransaction;
        private DTPacketHandler mPacketHandler;
        private DTCursorRegistry mCursors;

        /// <summary>
        /// Bytes waiting to be written to the socket; all appends and drains take a lock on this
        /// buffer.
        /// </summary>
        private BytesBuffer mOutMultBuffer;
 
        /// <summary>
        /// Without a socket OnData still gathers and traces output but never writes it.
        /// </summary>
        private bool mHasSocket;

        /// <summary>
        /// The user name is passed to the base for both user arguments. mServer stays null when the
        /// listener is not a DTListener, and the properties, context and output buffer are not
        /// created until InitData runs.
        /// </summary>
        public DTServer(DTListenerBase server, Socket sock, string i_user) : base(server, sock, i_user, i_user) 
        { 
            if (server is DTListener) 
            {
                mServer = (DTListener)server;
            }
            mHasSocket = (sock != null);

            mMode = MODE_NONE;
            mInBuffer = new BytesBuffer();
            mSecureSocketProtocol = null;
            mPacketBuffer = new BytesBuffer();
            mPacketId = 1;
            mPrepared = null;
            mAutoSMP = false;
            mSMP = null;
        }

        /// <summary>
        /// One time initialization called upon start of an accept.
        /// </summary>
        public bool DTInit(int i_debug)
        {
            // Starts a normal accept at MODE_PRELOGIN with SMP off; HandlePreLogin may switch SMP
            // on later.
            return this.InitData(i_debug, MODE_PRELOGIN, false);
        }

        /// <summary>
        /// One time initialization called upon start of an accept.
        /// </summary>
        public bool InitData(int i_debug, int i_mode, bool i_autoSMP)
        {
            // Can also start a session in a later mode with SMP already on, skipping the prelogin
            // and TLS steps for such callers.
            mTraceLevel = i_debug;
            mMode = i_mode;

            mListenerProps = new DTConnProps();
            // Defaults until login: HandleLogin lowers the TDS version when the client asks for an
            // older one and replaces the 4096-byte packet size when the client asks for another.
            mListenerProps.mTdsVersion = TdsProtocol.DEFAULT_TDS_VERSION;
            mListenerProps.mPacketSize = 4096L;

            // Listener values are copied only when the listener is a DTListener; otherwise these
            // fields, including mLoginProps, stay unset.
            if (mServer != null)
            {
                DTListenerProps tProperties = mServer.GetProperties();
                mListenerProps.mProgramName = tProperties.mProgramName;
                mListenerProps.mServerVersion = tProperties.mServerVersion;
                mListenerProps.mInstanceName = tProperties.mInstanceName;
                mListenerProps.mHostName = mServer.GetHostName();
                mListenerProps.mLoginProps = mServer.GetLoginProperties();
            }

            mListenerProps.mRequestTime = DateTime.Now;
            mListenerProps.mConn = new DTConnOptions();
            // The context and every execution below are built from this same mListenerProps, which
            // later steps keep updating (database, collation, packet size).
            mContext = new DTContext(mListenerProps);

            mPacketHandler = new DTPacketHandler();
            // One exec parameter object bound to this connection is shared by all statements,
            // prepared statements, cursors, transactions and the SMP escape logic.
            mExecParam = new DTServerExecParam(this);

            this.mAutoSMP = i_autoSMP;
            mCursors = new DTCursorRegistry();
            mOutMultBuffer = new BytesBuffer();
            return true;
        }

        /// <summary>
        /// Sets the session id reported to the client.
        /// </summary>
        public void SetThreadPacketID(short id)
        {
            // Besides going into each packet header, the id is published to the session as the
            // @@SPID variable.
            mSpid = id;
            mListenerProps.mLoginProps.SetVariable("@@SPID", id);
        }

        /// <summary>
        /// Overwritten base method called to process errors.
        /// </summary>
        /// <param name="i_Level">Debug level of error.</param>
        /// <param name="i_error">Formated error string.</param>
        public override void OnError(int i_Level, string i_error) 
        {
            mServer.TraceError(this.ThreadID(), i_Level, i_error);
        }
        
        /// <summary>
        /// Overwritten base method called to process waiting packets.
        /// </summary>
        public override void OnWrite() 
        {
            // Flushes whatever OnData has gathered by calling it with no new bytes and final set;
            // quiet mode means a socket error other than would-block does not stop the thread
            // here.
            mServer.TraceWrite(this.ThreadID());
            byte[] outsend = mOutMultBuffer.GetBytes();
            OnData(null, 0, 0, true, true);
        }
        
        /// <summary>
        /// Packet processing reads incomming bytes and process the commands from the client.
        /// </summary>
        /// <param name="i_preBytes">Bytes read on socket.</param>
        public override void OnRead(byte[] i_preBytes, bool i_Fail)
        {
            DTReqMessage message;
            lock (sReadLock)
            {
                mServer.TraceReceived(this.ThreadID(), i_preBytes);

                // Appended without reset so that an incomplete packet left over from an earlier
                // read is joined with these bytes.
                SetInput(i_preBytes, false);

                while (HasInput())
                {
                    // During the TLS application-data step the whole read, not the buffered bytes,
                    // becomes one packet payload with no TDS framing, and the input is cleared so
                    // the loop ends after this pass.
                    if (mMode == MODE_TLS_DATA)
                    {
                        DTPacket tPacket = new DTPacket();
                        tPacket.mPayload = i_preBytes;
                        SetInput(null, true);
                        HandlePacket(tPacket);
                    }
                    else
                    {
                        // Each pass consumes one packet from the front of mInBuffer, so several
                        // packets in one read are handled in order.
                        message = GetMessage();
                        switch (message.mStatus)
                        {
                            case MESSAGE_SMP:
                                // An SMP packet without TDS data has already been handled inside
                                // GetMessage, so there is nothing left to dispatch.
                                continue;
                            case MESSAGE_TDS:
                                HandlePacket(message.mTDSPacket);
                                continue;
                            case MESSAGE_INCOMPLETE:
                                // The bytes stay in mInBuffer and are retried when the next read
                                // appends more.
                                return;
                        }
                        // Reached when GetMessage could not classify the bytes, for example after
                        // a parse exception it has already reported; the connection is then
                        // stopped.
                        this.Trace(1, 10000, "Packet parsing error", null, null);
                        HandleError(16, ErrorDefines.ERR_PACKET_PARSE);
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Overwritten base method to indication client diconnection.
        /// Cleanup operations should be placed here.
        /// </summary>
        public override void OnDisconnect(int i_level, string i_msg)
        {
            mServer.TraceDisconnect(this.ThreadID(), i_level, i_msg);
 
            try
            {
                // Errors from closing the TLS channel are swallowed so the disconnect always
                // completes.
                if (mSecureSocketProtocol != null) 
                {
                    mSecureSocketProtocol.Close();
                }
            } 
            catch (Exception)
            {
                // ignore it
            }
        }
        #region Connection Properity Interface to upper layer

        /// <summary>
        /// Returns the live properties object, not a copy, so callers see later changes made by
        /// this connection.
        /// </summary>
        internal DTConnProps GetProperties()
        {
            return mListenerProps;
        }

        #endregion

        #region Low Level Services
        
        #region Socket block read & send
        /// <summary>
        /// Adds bytes to the output buffer and writes the buffer out when i_final is set or the
        /// buffer has grown large; i_quiet keeps socket errors from stopping the thread.
        /// </summary>
        internal void OnData(byte[] i_bytes, int offset, int length, bool i_quiet, bool i_final)
        {
            this.Trace(3, 0, "TDS Response: ", null, i_bytes);
            byte[] tempBuffer;
            if (i_bytes != null && length > 0)
            {
                lock (mOutMultBuffer)
                {
                    mOutMultBuffer.Append(i_bytes, offset, length);
                }
            }

            // Once 5242880 or more bytes are buffered a write is forced even if the caller asked
            // only to buffer, which bounds memory for large results.
            if (mOutMultBuffer.Size() >= 5242880L)
            {
                i_final = true;
            }

            if (i_final)
            {
                // The buffer is copied and emptied under the lock, so appends from other calls
                // during the send go into the emptied buffer.
                lock (mOutMultBuffer)
                {
                    tempBuffer = mOutMultBuffer.GetBytes();
                    mOutMultBuffer.ClearBuffer();
                }
                try
                {
                    if (tempBuffer != null && tempBuffer.Length > 0)
                    {
                        if (mHasSocket)
                        {
                            // The trace below runs after SendBytes, so bytes are recorded as sent
                            // only if SendBytes returned without throwing.
                            SendBytes(tempBuffer);
                        }
                        mServer.TraceSent(this.ThreadID(), tempBuffer);
                    }
                }
                catch (DTSocketException tE)
                {
                    int ea = tE.GetErrNum();
                    // These two error numbers are handled as the would-block case: GetPos gives
                    // how far the send got and the rest goes back into the buffer for the next
                    // flush. Example: a 10000-byte send that stops at position 6000 puts the last
                    // 4000 bytes back.
                    if (ea == 10035 || ea == 135)
                    {
                        /* The socket would block, keep the unsent rest. */
                        int tLOffset = GetPos();
                        lock (mOutMultBuffer)
                        {
                            mOutMultBuffer.Append(tempBuffer, tLOffset, tempBuffer.Length - tLOffset);
                        }
                    }
                    else if (!i_quiet)
                    {
                        // Any other socket error is traced and the thread stopped, unless the
                        // caller asked for quiet mode.
                        this.Trace(1, 10000, DTSocketException.GetErrorMsg(tE), null, null);
                        try
                        {
                            StopThread();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Sends the whole data as one end-of-message packet with the caller's id, bypassing
        /// mPacketBuffer and the mPacketId counter; prelogin, login, error and attention replies
        /// use it with id 1.
        /// </summary>
        internal void PktSend(short packetID, short type, byte[] data)
        {
            SendPacket(packetID, type, data, -1, SEND_FINAL, false);
        }

        /// <summary>
        /// Buffers the bytes and sends them to the client in packets of the negotiated size.
        /// </summary>
        internal bool PktSend(short type, byte[] bytes, int mode, bool i_fin)
        {
            // Payload room per packet is the negotiated packet size minus the TDS header length.
            int usePacketSize = (int)mListenerProps.mPacketSize - TdsProtocol.HEADER_LENGTH;
            try
            {
                if (bytes != null && bytes.Length > 0)
                {
                    // A buffer IOException is only traced; the loop still packs whatever is
                    // buffered.
                    mPacketBuffer.Append(bytes);
                }
            }
            catch (System.IO.IOException ex)
            {
                this.Trace(1, 10000, DTSocketException.GetErrorMsg(ex), null, null);
            }
            // Full packets are cut while at least usePacketSize bytes are buffered; a shorter tail
            // waits for the next call unless mode is SEND_FINAL, which sends it as the last
            // packet. Example: room R and 2.5R bytes under SEND_FINAL give two full packets sent
            // with SEND_FLUSH and no end-of-message status, then a 0.5R packet with SEND_FINAL;
            // under any other mode the 0.5R stays buffered.
            while (true)
            {
                int i_len = (int)mPacketBuffer.Size();

                if (i_len >= usePacketSize)
                {
                    // GetBytes returns the whole buffer, but SendPacket uses only the first
                    // usePacketSize bytes, and the rest is put back into the buffer just below.
                    byte[] outBufferData = mPacketBuffer.GetBytes();

                    // Only the last packet of a final response carries the end-of-message status.
                    bool sendthis = SendPacket(mPacketId++, type, outBufferData, usePacketSize,
                        (mode == SEND_FINAL) ? SEND_FLUSH : mode, i_fin);
                    // The id is a short, so after 255 it reaches 256 and is reset to 1, keeping it
                    // in one byte and never 0.
                    if (mPacketId == 256)
                    {
                        mPacketId = 1; //0 to 1, and make it is 8 bit uint.
                    }
                    mPacketBuffer.ClearBuffer();
                    mPacketBuffer.Append(outBufferData, usePacketSize, outBufferData.Length - usePacketSize);
                    // True means SendPacket parked the final packet because the SMP window was
                    // full, so packing stops here and HandleSMP later sends it.
                    if (sendthis)
                    {
                        return true;
                    }
                }
                else
                {
                    if (mode == SEND_FINAL)
                    {
                        byte[] outBufferData = mPacketBuffer.GetBytes();

                        bool sendthis = SendPacket(mPacketId++, type, outBufferData, outBufferData.Length, SEND_FINAL, i_fin);
                        if (mPacketId == 256)
                        {
                            mPacketId = 1; //0 to 1, and make it is 8 bit uint.
                        }
                        mPacketBuffer.ClearBuffer();
                        if (sendthis)
                        {
                            return true;
                        }
                    }
                    // Returns false when everything that may be sent now has been handed to
                    // OnData, with any shorter tail still buffered for a non-final call.
                    return false;
                }
            }
        }

        /// <summary>
        /// Wraps the data into one packet and writes it out, through the SMP session when one is open.
        /// </summary>
        private bool SendPacket(short packetID, short type, byte[] data, int size, int mode, bool i_fin)
        {
            // Returns true only when the final packet was parked in mPendingFinal instead of being
            // written.
            bool tDeferred = false;
            if (data == null)
            {
                // Null data sends nothing and does not flush the output buffer either.
                return tDeferred;
            }
            short tStatus = TdsProtocol.STATUS_NORMAL;
            if (mode == SEND_FINAL)
            {
                tStatus = TdsProtocol.STATUS_EOM;
            }
            if (size == -1)
            {
                size = data.Length;
            }
            // The TDS header carries the packet type, status, session id and packet id; size
            // limits how much of data becomes the payload.
            byte[] tPacket = TdsProtocol.BuildPacket(type, tStatus, mSpid, packetID, data, size);
            // SMP wrapping applies only when the prelogin enabled it and a session exists;
            // otherwise raw TDS packets are written.
            if (mAutoSMP && mSMP != null)
            {
                // The send window is full and this is not the final packet: it is queued for
                // FlushPendingSMP, the sequence number is not advanced, and an empty array goes on
                // to OnData, which appends nothing but may still flush.
                if (mSMP.mSeqNumber == mSMP.mPeerWindow && !i_fin)
                {
                    /* The window is full, queue it until the client acknowledges. */
                    mSMP.mPending.Add(tPacket);
                    tPacket = new byte[0];
                }
                else if (mSMP.mSeqNumber >= mSMP.mPeerWindow && i_fin)
                {
                    // A final packet at or past the peer window is copied into mPendingFinal. The
                    // mode is switched to flush so the bytes buffered before it still go out, and
                    // returning true makes PktSend stop.
                    tDeferred = true;
                    mode = SEND_FLUSH;
                    mSMP.mPendingFinal = new byte[tPacket.Length];
                    BytesUtil.Copy(tPacket, 0, mSMP.mPendingFinal, 0, tPacket.Length);
                    tPacket = new byte[0];
                }
                else
                {
                    // The packet gets the next sequence number and this side's window. Example:
                    // mSeqNumber 4 and peer window 6: this packet goes out as 5 and the next as 6,
                    // after which the next non-final packet is queued.
                    tPacket = SMPDefines.Wrap((byte)SMPDefines.FLAG_DATA, (short)mSMP.mSID, (int)mSMP.mSeqNumber + 1, (int)mSMP.mWindow, tPacket, tPacket.Length);
                    mSMP.mSeqNumber++;
                }
            }
            // Flushes for SEND_FLUSH and SEND_FINAL, since both have the SEND_FLUSH bit set.
            OnData(tPacket, 0, tPacket.Length, false, (mode & SEND_FLUSH) > 0);
            return tDeferred;
        }
        
        #endregion

        #region High Level Command Handlers

        internal DTCatalog GetCatalog(string i_name)
        {
            return mContext.OpenCatalog(i_name);
        }

        /// <summary>
        /// Resolves the catalog of a statement, falling back to the current database.
        /// </summary>
        internal string GetCatalogName(DTStatement i_statement, bool i_optional)
        {
            // Takes the catalog part of the statement's table name, then falls back to the current
            // database, and throws only when neither exists and the catalog is required.
            string tName = null;
            if (i_statement != null)
            {
                DTStatementBody tBody = i_statement.GetBody();
                if (tBody != null)
                {
                    if (tBody.mTableName != null && tBody.mTableName.Length > 0)
                    {
                        try
                        {
                            DTQualifiedName tQualified = DTStatement.ParseName(tBody.mTableName);
                            tName = tQualified.mCatalog;
                        }
                        catch (Exception p)
                        {
                            // A table name that fails to parse is only traced, and the current
                            // database is used instead.
                            this.Trace(1, 10001, DTSocketException.GetErrorMsg(p), null, null);
                        }
                    }
                    else
                    {
                        // A statement with no table name never needs a catalog, so this path
                        // returns null instead of throwing.
                        i_optional = true;
                    }
                }
            }
            if (tName != null && tName.Length > 0)
            {
                return tName;
            }
            if (mListenerProps.mDatabase != null)
            {
                return mListenerProps.mDatabase;
            }
            if (!i_optional)
            {
                // Example: the statement's table name has no catalog part, no database was chosen
                // at login, and i_optional is false, so the request fails with ERR_NO_DATABASE.
                throw new DTPacketException(16, ErrorDefines.ERR_NO_DATABASE);
            }
            return null;
        }

        /// <summary>
        /// Handle every valid packet.
        /// </summary>
        private void HandlePacket(DTPacket i_msg)
        {
            if (i_msg == null)
            {
                return;
            }
            // A packet without protocol state cannot be dispatched, so it is treated as a parse
            // error and the connection is stopped.
            if (i_msg.mProState == null)
            {
                HandleError(16, ErrorDefines.ERR_PACKET_PARSE);
                return;
            }
            // The 4-argument PktSend numbers its reply packets onward from the id of the request
            // just received.
            mPacketId = i_msg.mProState.mPacketId;
            // Each packet starts with fresh request information in the shared properties.
            mListenerProps.mRequest = new DTRequestInfo();
            switch (mMode)
            {
                case MODE_PRELOGIN:
                    this.Trace(2, 0, "Connection: PreLogin", null, null);
                    try
                    {
                        HandlePreLogin(i_msg);
                        mMode = MODE_TLS_HELLO;
                    }
                    catch (DTPacketException p)
                    {
                        HandleError(p.GetLevel(), DTSocketException.GetErrorMsg(p));
                    }
                    break;
                case MODE_TLS_HELLO:
                    this.Trace(2, 0, "Connection: TLS Negotiation Hello", null, null);
                    // The TLS step needs the listener's primary PEM list; without it the
                    // connection ends with a level 19 error.
                    DTPemList protocol = mServer.GetPrimaryPemList();
                    if (protocol == null)
                    {
                        this.HandleError(19, "The ssl-cert is required.");
                        break;
                    }
                    // The channel is created and initialized with that list before any handshake
                    // bytes are passed to it, and it stays in place for the next two steps.
                    mSecureSocketProtocol = new SecureSocketProtocol(this);
                    mSecureSocketProtocol.Init(protocol);

                    try
                    {
                        /* Receive the Hello from Client and Handshake. */
                        mSecureSocketProtocol.HandshakeData(i_msg.mPayload);
                        // The mode advances only if the hello handshake succeeded; a
                        // DTSocketException's error number is used as the reported level.
                        mMode = MODE_TLS_KEY_EXCHANGE;
                    } 
                    catch (DTSocketException tE)
                    {
                        /* Any Exception caused by the handshake, using error to reply it. */
                        this.HandleError(tE.GetErrNum(), DTSocketException.GetErrorMsg(tE));
                    }                    
                    break;                   
                case MODE_TLS_KEY_EXCHANGE:
                    this.Trace(2, 0, "Connection: TLS Key Exchange", null, null);
                    // A key-exchange packet that arrives without a channel from the hello step is
                    // rejected.
                    if (mSecureSocketProtocol == null)
                    {
                        this.HandleError(16, ErrorDefines.ERR_NO_SECURE_CHANNEL);
                    }
                    else
                    {
                        try
                        {
                            mSecureSocketProtocol.HandshakeData(i_msg.mPayload);
                            mMode = MODE_TLS_DATA;
                        }
                        catch (DTSocketException tE)
                        {
                            this.HandleError(tE.GetErrNum(), DTSocketException.GetErrorMsg(tE));
                        }
                    }
                    break;
                case MODE_TLS_DATA:
                    this.Trace(2, 0, "Connection: Application Data", null, null);
                    if (mSecureSocketProtocol == null)
                    {
                        this.HandleError(16, ErrorDefines.ERR_NO_SECURE_CHANNEL);
                    }
                    else
                    {
                        try
                        {
                            // A handshake exception is reported, which stops the connection, but
                            // the code still goes on to ask for decrypted application data.
                            mSecureSocketProtocol.HandshakeData(i_msg.mPayload);
                        }
                        catch (DTSocketException tE)
                        {
                            this.HandleError(tE.GetErrNum(), DTSocketException.GetErrorMsg(tE));
                        }
                        byte[] outMessage = mSecureSocketProtocol.GetApplicationData();
                        if (outMessage != null)
                        {
                            // The decrypted bytes are fed back through OnRead as a Login7 request;
                            // the lock is re-entered on the same thread, which C# monitors allow,
                            // and the outer loop has already cleared the input.
                            mMode = MODE_LOGIN;
                            this.OnRead(outMessage, true);
                        }
                        else
                        {
                            this.HandleError(16, ErrorDefines.ERR_NO_APPLICATION_DATA);
                        }
                    }
                    break;
                case MODE_LOGIN:
                    this.Trace(2, 0, "Connection: Login", null, null);
                    try
                    {
                        HandleLogin(i_msg);
                        mMode = MODE_READY;
                    }
                    catch (DTPacketException p)
                    {
                        HandleError(p.GetLevel(), DTSocketException.GetErrorMsg(p));
                    }
                    break;
                case MODE_READY:
                    // Packets without the final status are collected and wait for the final one
                    // before anything is dispatched. Example: two non-final packets are stored and
                    // the method breaks out each time; the third, final packet is added and
                    // MergedPacket returns the joined request.
                    if (!i_msg.IsFinal() || mPacketHandler.HasFragments())
                    {
                        mPacketHandler.AddFragment(i_msg);
                        this.Trace(3, 20000, "Fragment: ", null, i_msg.mPayload);
                        bool bmergeSucess = false;
                        if (i_msg.IsFinal())
                        {
                            try
                            {
                                /* Re-asign the packet as merged packet, it is also TCP Reassembling. */
                                i_msg = mPacketHandler.MergedPacket();
                                bmergeSucess = true;
                            }
                            catch (DTPacketException p)
                            {
                                HandleError(p.GetLevel(), ErrorDefines.ERR_FRAGMENT_MERGE + DTSocketException.GetErrorMsg(p));
                            }
                        }
                        // A merge that failed, or a request still waiting for its final packet, is
                        // not dispatched.
                        if (!bmergeSucess)
                        {
                            break;
                        }
                    }
                    try
                    {
                        if (i_msg.mProState.mRequestType == TdsProtocol.PACKET_SQL_BATCH)
                        {
                            HandleSQLBatch(i_msg);
                        }
                        else if (i_msg.mProState.mRequestType == TdsProtocol.PACKET_RPC)
                        {
                            HandleRPCBatch(i_msg);
                        }
                        else if (i_msg.mProState.mRequestType == TdsProtocol.PACKET_TRANSACTION)
                        {
                            HandleTransaction(i_msg);
                        }
                        else if (i_msg.mProState.mRequestType == TdsProtocol.PACKET_ATTENTION)
                        {
                            HandleATTN();
                        }
                        else
                        {
                            HandleError(16, ErrorDefines.ERR_UNSUPPORTED_PACKET(i_msg.mProState.mRequestType.ToString()));
                        }
                    }
                    catch (DTPacketException p)
                    {
                        HandleError(p.GetLevel(), DTSocketException.GetErrorMsg(p));
                    }
                    break;
                default:
                    // Reached in MODE_NONE, the constructor state before DTInit, or in any mode
                    // outside the known set.
                    HandleError(16, ErrorDefines.ERR_INVALID_STATE(i_msg.mProState.mRequestType));
                    break;
            }
        }

        /// <summary>
        /// Accepts only a prelogin packet. It parses the client options, turns SMP on when the
        /// client's mMars value is 1, and replies in one packet with server version, instance name
        /// and that SMP choice.
        /// </summary>
        private void HandlePreLogin(DTPacket i_packet)
        {
            if (i_packet.mProState.mRequestType != TdsProtocol.PACKET_PRE_LOGIN)
            {
                throw new DTPacketException(16, ErrorDefines.EERR_WRONGCMD(TdsProtocol.PACKET_PRE_LOGIN, i_packet.mProState.mRequestType));
            }
            TdsReader tReader = new TdsReader(i_packet.mPayload);
            mListenerProps.mPreLogin = TdsProtocol.ParsePreLogin(tReader);
            // From here GetMessage checks for SMP headers, but only once the connection reaches
            // MODE_READY.
            mAutoSMP = mListenerProps.mPreLogin.mMars == 1;
            TdsWriter tWriter = new TdsWriter();
            TdsProtocol.WritePreLogin(tWriter, mListenerProps.mServerVersion, mListenerProps.mInstanceName, mAutoSMP);
            PktSend((short)1, TdsProtocol.PACKET_RESPONSE, tWriter.ToArray());
        }

        /// <summary>
        /// Accepts only Login7. It records the credentials on the listener, settles the TDS
        /// version, database, collation, language and packet size, and sends all the environment
        /// changes, info, login ack and done tokens in one response.
        /// </summary>
        private void HandleLogin(DTPacket i_packet)
        {
            if (i_packet.mProState.mRequestType != TdsProtocol.PACKET_LOGIN7)
            {
                throw new DTPacketException(16, ErrorDefines.EERR_WRONGCMD(TdsProtocol.PACKET_LOGIN7, i_packet.mProState.mRequestType));
            }
            TdsReader tReader = new TdsReader(i_packet.mPayload);
            /* Get request info from client. */
            DTLoginRequest tLogin = TdsProtocol.ParseLogin(tReader);
            mServer.SetLogin(tLogin.mUser, tLogin.mPassword);
            this.Trace(2, 0, DTMessages.LoginMessage(tLogin.mUser), null, null);
            // The lower of the client's version and the current one wins; a client asking for a
            // newer version keeps the default.
            if (tLogin.mTdsVersion < mListenerProps.mTdsVersion)
            {
                mListenerProps.mTdsVersion = tLogin.mTdsVersion;
            }
            
            /* Generate response to client. */
            TdsWriter tWriter = new TdsWriter();
            // The database change reports old and new names; UseDatabase sets the new name even
            // when opening its catalog fails.
            string tOldDatabase = mListenerProps.mDatabase;
            if (tLogin.mDatabase != null)
            {
                UseDatabase(tLogin.mDatabase);
            }
            TdsProtocol.WriteEnvChange(tWriter, 1, tOldDatabase, mListenerProps.mDatabase);
            string tOldLanguage = mListenerProps.mLanguage;
            // The collation comes from a fixed id; its name is stored in the connection options
            // and its bytes go out in a type 7 binary change with no old value.
            mListenerProps.mCollation = DTCollation.FromId(38735446068L);
            mListenerProps.mConn.Set("COLLATIONNAME", mListenerProps.mCollation.GetName());
            mListenerProps.mLanguage = "us_english";
            TdsProtocol.WriteBinaryEnvChange(tWriter, (byte)7, null, mListenerProps.mCollation.GetBytes());
            TdsProtocol.WriteEnvChange(tWriter, 2, tOldLanguage, mListenerProps.mLanguage);
            TdsProtocol.WriteInfo(tWriter, mListenerProps.mTdsVersion, 5703, 1, 0, "Changed language setting to " + mListenerProps.mLanguage, mListenerProps.mServerName, null, 1);
            TdsProtocol.WriteLoginAck(tWriter, mListenerProps.mTdsVersion, 1, mListenerProps.mProgramName, mListenerProps.mServerVersion);
            // The size is changed only when the client asks for a positive size different from the
            // current one. Example: a request for 8000 against 4096 sends a change from "4096" to
            // "8000", and later PktSend calls cut packets to 8000 minus the header.
            if (tLogin.mPacketSize > 0L)
            {
                long tOldSize = mListenerProps.mPacketSize;
                if (tOldSize != tLogin.mPacketSize)
                {
                    mListenerProps.mPacketSize = tLogin.mPacketSize;
                    TdsProtocol.WriteEnvChange(tWriter, 4, tOldSize.ToString(), mListenerProps.mPacketSize.ToString());
                }
            }
            TdsProtocol.WriteDone(tWriter, mListenerProps.mTdsVersion, (short)0, (short)0, 0L);
            PktSend((short)1, TdsProtocol.PACKET_RESPONSE, tWriter.ToArray());
        }

        /// <summary>
        /// Parses the batch into statements and runs them in order on the shared exec parameter; an
        /// exception from one statement skips the rest and is reported by HandlePacket.
        /// </summary>
        private void HandleSQLBatch(DTPacket tPacket)
        {
            string query = null;
            TdsReader tStream = new TdsReader(tPacket.mPayload);
            DTSqlBatch tSQLBatchHeader = TdsProtocol.ParseSqlBatch(tStream);
            query = tSQLBatchHeader.mQuery;
            this.Trace(2, 0, "SQL Batch: {0}", new string[1] { query }, null);
            DTStatement[] tStatement = null;
            try
            {
                tStatement = DTStatement.ParseBatch(query);
            }
            catch (Exception p)
            {
                this.Trace(1, 10001, DTSocketException.GetErrorMsg(p), null, null);
                // Parse failures are traced and then raised as level 16 errors, so HandlePacket
                // sends them to the client and stops the connection.
                throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
            }
            int tStateCount = 0;
            for (int i = 0; i < tStatement.Length; i++)
                tStateCount += this.ExecStatement(mExecParam, tStatement[i]);
        }

        private void HandleRPCBatch(DTPacket tPacket)
        {
            DTExecution tRequestExe;
            DTRpcRequest i_RPCBatchHeader = null;
            TdsReader tStream = new TdsReader(tPacket.mPayload);
            try
            {
                // Any parse failure becomes a DTPacketException with level 10001.
                i_RPCBatchHeader = TdsProtocol.ParseRpc(tStream, mListenerProps.mTdsVersion);
            }
            catch (Exception p)
            {
                throw new DTPacketException(10001, DTSocketException.GetErrorMsg(p));
            }
            // Procedure and parameter tracing is skipped below trace level 2, so parameter values
            // are not formatted otherwise.
            if (mTraceLevel >= 2)
            {
                if (i_RPCBatchHeader.mProcName != null)
                {
                    this.Trace(2, 6, "RPCBatch: {0}", new string[1] { i_RPCBatchHeader.mProcName }, null);
                }
                else
                {
                    this.Trace(2, 6, "RPCBatch: {0}", new string[1] { i_RPCBatchHeader.mProcId.ToString() }, null);
                }
                if (i_RPCBatchHeader.mParams != null)
                {
                    DTSqlParam[] tParam = i_RPCBatchHeader.mParams;
                    for (int i = 0; i < tParam.Length; i++)
                    {
                        DTSqlParam val = tParam[i];
                        this.Trace(2, 6, "Parameter: {0} - {1}", new string[] { val.mName, (val.mValue == null) ? "<NULL>" : val.mValue.ToString() }, null);
                    }
                }
            }
            string tPrepHandle;
            string tQuery;
            switch (i_RPCBatchHeader.mProcId)
            {
                case PROC_PREPARE:
                    tPrepHandle = null;
                    tQuery = null;
                    try
                    {
                        // The handle and query are read from parameters 1 and 2; too few
                        // parameters or a non-string value throw here and become a level 16 error.
                        tPrepHandle = (string)i_RPCBatchHeader.mParams[1].mValue;
                        tQuery = (string)i_RPCBatchHeader.mParams[2].mValue;
                    }
                    catch (Exception p)
                    {
                        throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                    }
                    SPPrepare(mExecParam, tPrepHandle, tQuery);
                    break;
                case PROC_UNPREPARE:
                    try
                    {
                        SPUnprepare(mExecParam);
                    }
                    catch (Exception p)
                    {
                        throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                    }
                    break;
                case PROC_PREPEXEC:
                    tPrepHandle = null;
                    tQuery = null;
                    try
                    {
                        tPrepHandle = (string)i_RPCBatchHeader.mParams[1].mValue;
                        tQuery = (string)i_RPCBatchHeader.mParams[2].mValue;
                    }
                    catch (Exception p)
                    {
                        throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                    }
                    SPPrepExec(mExecParam, tPrepHandle, tQuery);
                    break;
                case PROC_EXECUTE:
                    // Re-runs the stored prepared statement and tells it whether the request was
                    // marked as a procedure call.
                    bool tIsSP = i_RPCBatchHeader.IsProcedure();
                    SPExecute(mExecParam, tIsSP);
                    break;
                case PROC_CURSOR:
                    SPCursorFetch(mExecParam, i_RPCBatchHeader.mParams);
                    break;
                case PROC_CURSOROPEN:
                    SPCursor(mExecParam, i_RPCBatchHeader.mParams);
                    break;
                case PROC_CURSORCLOSE:
                    SPCursorClose(mExecParam, i_RPCBatchHeader.mParams);
                    break;
                default:
                    DTStatement tStatement = null;
                    try
                    {
                        // Any other procedure id runs by parsing the request's procedure name and
                        // executing it with all request parameters.
                        tStatement = DTStatement.ParseProcedure(i_RPCBatchHeader.mProcName);
                    }
                    catch(Exception p)
                    {
                        throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                    }

                    tRequestExe = new DTRpcExecution(mListenerProps);
                    tRequestExe.Execute(mExecParam, tStatement, i_RPCBatchHeader.mParams);
                    break;
            }
        }

        private void SPPrepare(DTExecParam param, string handle, string query)
        {
            // Any earlier prepared statement is closed first and close errors are ignored; if the
            // parse or prepare below then fails, mPrepared stays null.
            if (mPrepared != null)
            {
                try
                {
                    mPrepared.Close();
                }
                catch (Exception)
                {
                    //ignore it;
                }
                mPrepared = null;
            }

            if (query != null)
            {
                DTStatement statement = null;
                DTCatalog tCatalog = null;
                try
                {
                    statement = DTStatement.Parse(query);
                    // The catalog is required here, so a statement without a catalog on a
                    // connection with no database fails.
                    tCatalog = mContext.OpenCatalog(GetCatalogName(statement, false));
                }
                catch (Exception p)
                {
                    throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                }
                try
                {
                    mPrepared = new DTPreparedStatement(mListenerProps, tCatalog);
                    mPrepared.Prepare(param, statement, null);
                }
                catch (Exception p)
                {
                    throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                }
            }
            else
            {
                throw new DTPacketException(16, ErrorDefines.ERR_CURSORXPG("<NULL>"));
            }
        }

        private void SPUnprepare(DTExecParam param)
        {
            // Unprepares and closes the statement, ignoring errors, and always clears it; calling
            // this with nothing prepared is an error.
            if (mPrepared != null)
            {
                try
                {
                    mPrepared.Unprepare(param);
                    mPrepared.Close();
                }
                catch (Exception)
                {
                    //ignore it;
                }
                mPrepared = null;
            }
            else
            {
                throw new DTPacketException(16, ErrorDefines.XPG_SERVERNOTINIT("sp_unprepare"));
            }
        }

        private void SPPrepExec(DTExecParam param, string handle, string query)
        {
            // Closes the current statement like SPPrepare, then prepares and runs the new query at
            // once and keeps it, so a later sp_execute re-runs it.
            if (mPrepared != null)
            {
                try
                {
                    mPrepared.Close();
                }
                catch (Exception)
                {
                    //ignore it;
                }
            }

            if (query != null)
            {
                DTStatement statement = null;
                DTCatalog tCatalog = null;
                try
                {
                    statement = DTStatement.Parse(query);
                    tCatalog = mContext.OpenCatalog(GetCatalogName(statement, false));
                }
                catch (Exception p)
                {
                    throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                }
                try
                {
                    mPrepared = new DTPreparedStatement(mListenerProps, tCatalog);
                    mPrepared.Execute(param, statement, null);
                }
                catch (Exception p)
                {
                    throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                }
            }
            else
            {
                throw new DTPacketException(16, ErrorDefines.ERR_CURSORXPG("<NULL>"));
            }
        }

        private void SPExecute(DTExecParam param, bool i_IsSP)
        {
            // Requires a statement from an earlier sp_prepare or sp_prepexec.
            if (mPrepared != null)
            {
                try
                {
                    DTStatement statement = mPrepared.GetStatement();
                    mPrepared.SetProcedure(i_IsSP);
                    mPrepared.Execute(param, statement, null);
                }
                catch (Exception p)
                {
                    throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                }
            }
            else
            {
                throw new DTPacketException(16, ErrorDefines.XPG_SERVERNOTINIT("sp_exec"));
            }
        }

        private void SPCursor(DTExecParam param, DTSqlParam[] rpcParams)
        {
            // The cursor is registered only after Open returns, so a cursor that fails to open is
            // never added.
            DTCursor tCursor = new DTCursor(param, rpcParams);
            tCursor.Open();
            mCursors.Add(tCursor);
        }

        private void SPCursorClose(DTExecParam param, DTSqlParam[] rpcParams)
        {
            if (rpcParams.Length > 1 || rpcParams[0].mValue == null)
            {
                throw new DTPacketException(16, "CursorClose invalid");
            }
            // The cursor id is the first parameter unboxed to int; an id with no registered cursor
            // is an error.
            int cursId = (int)rpcParams[0].mValue;
            DTCursor tCursor = mCursors.Get(cursId);
            if (tCursor != null)
            {
                tCursor.Close();
            }
            else
            {
                throw new DTPacketException(16, "Unable to find cursor.");
            }
        }

        private void SPCursorFetch(DTExecParam param, DTSqlParam[] rpcParams)
        {
            // Needs a first parameter holding the cursor id; all parameters are then passed to the
            // cursor's Fetch.
            if (rpcParams.Length == 0 || rpcParams[0].mValue == null)
            {
                throw new DTPacketException(16, "Cursor operation invalid");
            }
            int cursId = (int)rpcParams[0].mValue;
            DTCursor tCursor = mCursors.Get(cursId);
            if (tCursor != null)
            {
                tCursor.Fetch(rpcParams);
            }
            else
            {
                throw new DTPacketException(16, "Unable to find cursor.");
            }
        }

        private void HandleTransaction(DTPacket tPacket)
        {
            TdsReader tStream = new TdsReader(tPacket.mPayload);
            DTTransactionRequest tRequest = TdsProtocol.ParseTransactionRequest(tStream, mListenerProps.mTdsVersion);
            short tType = tRequest.mType;
            // One transaction per connection: begin fails while one is active, and commit or
            // rollback must name the active transaction's id. Example: after a begin, a commit
            // carrying another id raises ERR_UNKNOWN_TRANSACTION and the transaction stays active.
            switch (tType)
            {
                case TM_BEGIN_XACT:
                    if (mTransaction != null)
                    {
                        throw new DTPacketException(16, ErrorDefines.ERR_TRANSACTION_ACTIVE());
                    }
                    mTransaction = new DTTransaction(mExecParam);
                    mTransaction.Begin();
                    break;
                case TM_COMMIT_XACT:
                    if (mTransaction != null && mTransaction.GetId() == tRequest.mDescriptor.mTransactionId)
                    {
                        mTransaction.Commit();
                        mTransaction = null;
                    }
                    else
                    {
                        throw new DTPacketException(16, ErrorDefines.ERR_UNKNOWN_TRANSACTION(tRequest.mDescriptor.mTransactionId));
                    }
                    break;
                case TM_ROLLBACK_XACT:
                    if (mTransaction != null && mTransaction.GetId() == tRequest.mDescriptor.mTransactionId)
                    {
                        mTransaction.Rollback();
                        mTransaction = null;
                    }
                    else
                    {
                        throw new DTPacketException(16, ErrorDefines.ERR_UNKNOWN_TRANSACTION(tRequest.mDescriptor.mTransactionId));
                    }
                    break;
                default:
                    throw new DTPacketException(16, ErrorDefines.ERR_UNSUPPORTED_TM_REQUEST);
            }
        }

        private void HandleATTN()
        {
            // With an SMP session, any pending escape execution is dropped and queued packets are
            // discarded so no more of the cancelled result is sent.
            if (mSMP != null)
            {
                if (mExecParam.GetEscape() != null)
                {
                    mExecParam.SetEscape(null);
                }
                if (mSMP.mPending.Count() != 0)
                {
                    mSMP.mPending = new DTObjectList();
                }
            }
            // Response bytes not yet packed are discarded before the done reply with the attention
            // status is sent as packet 1.
            mPacketBuffer.ClearBuffer();
            TdsWriter tWriter = new TdsWriter();
            TdsProtocol.WriteDone(tWriter, mListenerProps.mTdsVersion, TdsProtocol.DONE_ATTN, DTExecution.DefaultCommand, 0L);
            PktSend((short)1, TdsProtocol.PACKET_RESPONSE, tWriter.ToArray());
            tWriter.Close();
        }
       
        #endregion

        private DTSMPPacket ParseSMP(byte[] i_data)
        {
            // Returns null when the header is not all there or the packet's declared length
            // exceeds the bytes received, which GetMessage reports as incomplete.
            if (i_data.Length < SMPDefines.HEADER_SIZE)
            {
                return null;
            }
            DTSMPPacket tPacket = SMPDefines.ParseHeader(i_data);
            if (tPacket.HasData())
            {
                if (i_data.Length < tPacket.mLength)
                {
                    /* Not all the bytes of the packet have arrived yet. */
                    return null;
                }
                SMPDefines.ReadPayload(tPacket, i_data);
            }
            return tPacket;
        }

        private DTReqMessage GetMessage()
        {
            DTReqMessage oMsg = new DTReqMessage();
            oMsg.mStatus = MESSAGE_NONE;
            byte[] tLastData = null;
            // SMP headers are looked for only after login and only when prelogin enabled SMP, so
            // prelogin and login traffic is always parsed as plain TDS.
            if (mAutoSMP && mMode == MODE_READY)
            {
                tLastData = mInBuffer.GetBytes();
                if (SMPDefines.IsSMPPacket(tLastData))
                {
                    oMsg.mStatus = MESSAGE_SMP;
                    try
                    {
                        oMsg.mSMPPacket = ParseSMP(tLastData);
                        if (oMsg.mSMPPacket != null)
                        {
                            if (mTraceLevel >= 2)
                            {
                                this.Trace(3, 0, "SMP Request Raw: ", null, oMsg.mSMPPacket.mRaw);
                                this.Trace(2, 0, "SMP Request: {0}", new string[1] { oMsg.mSMPPacket.mFlags.ToString() }, null);
                            }
                            HandleSMP(oMsg.mSMPPacket);
                        }
                        else
                        {
                            this.Trace(2, 0, "TDS Request Raw(Fragment): ", null, tLastData);
                            oMsg.mStatus = MESSAGE_INCOMPLETE;
                            return oMsg;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while parsing or handling the SMP packet is reported at level
                        // 1, which also stops the connection.
                        this.HandleError(1, DTSocketException.GetErrorMsg(e));
                    }
                }
            }
            byte[] nLastData = null;
            int useLength = 0;
            // The SMP header always counts as consumed, and a DATA packet's payload is what gets
            // parsed as TDS below.
            if (oMsg.mStatus == MESSAGE_SMP && oMsg.mSMPPacket != null)
            {
                useLength += SMPDefines.HEADER_SIZE;
                if ((oMsg.mSMPPacket.mFlags & SMPDefines.FLAG_DATA) > 0)
                {
                    nLastData = oMsg.mSMPPacket.mPayload;
                }
            }

            if (tLastData == null)
            {
                tLastData = mInBuffer.GetBytes();
            }
            if (oMsg.mStatus == MESSAGE_NONE || (oMsg.mStatus == MESSAGE_SMP && nLastData != null))
            {
                byte[] tPacketData = (nLastData == null) ? tLastData : nLastData;
                // A parse is tried only with more than a TDS header's worth of bytes; ParsePacket
                // returns null while the packet's declared length has not all arrived.
                if (tPacketData.Length > TdsProtocol.HEADER_LENGTH)
                {
                    try
                    {
                        oMsg.mTDSPacket = TdsProtocol.ParsePacket(tPacketData);
                        if (oMsg.mTDSPacket != null)
                        {
                            oMsg.mStatus = MESSAGE_TDS;
                            if (mTraceLevel >= 2)
                            {
                                this.Trace(3, 0, "TDS Request Raw: ", null, tPacketData);
                                this.Trace(2, 0, "TDS Request: {0} ", new string[1] { oMsg.mTDSPacket.mProState.mLength.ToString() }, null);
                            }
                        }
                        else
                        {
                            /* The Packet is not complete yet. */
                            this.Trace(2, 0, "TDS Request Raw(Fragment): ", null, tPacketData);
                            oMsg.mStatus = MESSAGE_INCOMPLETE;
                        }
                    }
                    catch (DTPacketException p)
                    {
                        // After a parse exception the status stays as it was, so a plain TDS read
                        // comes back as NONE and OnRead reports it as a parse error.
                        HandleError(p.GetLevel(), DTSocketException.GetErrorMsg(p));
                    }
                }
                else
                {
                    this.Trace(2, 0, "TDS Request Raw(Fragment): ", null, tPacketData);
                    oMsg.mStatus = MESSAGE_INCOMPLETE;
                }
            }
            if (oMsg.mStatus == MESSAGE_TDS && oMsg.mTDSPacket != null)
            {
                useLength += oMsg.mTDSPacket.mProState.mLength;
            }
            // Example: 100 bytes buffered and a 60-byte TDS packet consumed: the 40-byte tail
            // replaces the buffer and OnRead's next pass parses it. With SMP the header size is
            // added to the TDS length.
            if (useLength > 0)
            {
                /* Cut the bytes used by this packet from the input. */
                byte[] reminder = new byte[tLastData.Length - useLength];
                BytesUtil.Copy(tLastData, useLength, reminder, 0, tLastData.Length - useLength);
                SetInput(reminder, true);
            }
            return oMsg;
        }

        private void HandleSMP(DTSMPPacket i_packet)
        {
            // SYN always starts a new session for the client's session id, replacing any existing
            // one.
            if ((i_packet.mFlags & SMPDefines.FLAG_SYN) > 0)
            {
                mSMP = new DTSmpSession();
                mSMP.Init();
                mSMP.mSID = i_packet.mSID;
            }
            else if ((i_packet.mFlags & SMPDefines.FLAG_DATA) > 0 || (i_packet.mFlags & SMPDefines.FLAG_ACK) > 0)
            {
                if (mSMP == null)
                {
                    // A DATA packet without an earlier SYN starts a session seeded from it: a
                    // packet with sequence 7 sets mSeqNumber to 6 and takes the packet's window.
                    // An ACK without a session is an error.
                    if ((i_packet.mFlags & SMPDefines.FLAG_DATA) > 0)
                    {
                        mSMP = new DTSmpSession();
                        mSMP.Init();
                        mSMP.mSID = i_packet.mSID;
                        mSMP.mSeqNumber = i_packet.mSeqNumber - 1L;
                        mSMP.mWindow = i_packet.mWindow;
                    }
                    else
                    {
                        this.Trace(1, 0, "The SYN SMP packet is missed ", null, null);
                        throw new DTLogicException(2, LogicMessages.SYN_MISSED);
                    }
                }
                if ((i_packet.mFlags & SMPDefines.FLAG_DATA) > 0)
                {
                    // Each DATA packet widens this side's window by one; the received sequence
                    // advances only for the next one in order, so repeated or skipped numbers
                    // leave it unchanged.
                    mSMP.mWindow++;
                    if (i_packet.mSeqNumber == mSMP.mReceivedSeq + 1L)
                    {
                        mSMP.mReceivedSeq = i_packet.mSeqNumber;
                    }
                }
                // The peer window only grows; a smaller value in a later packet is ignored.
                if (i_packet.mWindow > mSMP.mPeerWindow)
                {
                    mSMP.mPeerWindow = i_packet.mWindow;
                }
                if (mExecParam.IsEscapePending())
                {
                    // With an escape pending, the parked final packet goes out first with the next
                    // sequence number, then the escape resumes; both are only buffered here, not
                    // flushed.
                    if (mSMP.mPendingFinal != null)
                    {
                        byte[] tFinal = mSMP.mPendingFinal;
                        mSMP.mSeqNumber++;
                        tFinal = SMPDefines.Wrap((byte)SMPDefines.FLAG_DATA, (short)mSMP.mSID, (int)mSMP.mSeqNumber, (int)mSMP.mWindow, tFinal, tFinal.Length);
                        OnData(tFinal, 0, tFinal.Length, false, false);
                        mSMP.mPendingFinal = null;
                    }
                    DTEscapeExecution tEscape = mExecParam.GetEscape();
                    try
                    {
                        tEscape.Resume(mExecParam);
                    }
                    catch (DTPacketException)
                    {
                        // A failed resume clears the escape so the next ACK does not resume it
                        // again, and the exception is rethrown to GetMessage's handler.
                        mExecParam.SetEscape(null);
                        throw;
                    }
                }
                else
                {
                    // Without an escape pending, each DATA or ACK gives queued packets a chance to
                    // use any room the peer window now has.
                    FlushPendingSMP();
                }
            }
            else if ((i_packet.mFlags & SMPDefines.FLAG_FIN) > 0)
            {
                mSMP = null;
            }
        }

        /// <summary>
        /// Sends the queued packets the client window allows now.
        /// </summary>
        private void FlushPendingSMP()
        {
            // Sends queued packets in order while the sequence number is below the peer window,
            // flushes once, then removes the sent ones from the front. Example: sequence 10, peer
            // window 12 and three queued: two go out as 11 and 12 and one stays queued.
            if (mSMP.mPending.Count() > 0)
            {
                long tCount = mSMP.mPending.Count();
                int tSent = 0;
                for (int i = 0; i < tCount; i++)
                {
                    if (mSMP.mSeqNumber >= mSMP.mPeerWindow)
                    {
                        break;
                    }
                    object tItem = mSMP.mPending.Get(i);
                    mSMP.mSeqNumber++;
                    byte[] tData = (byte[])tItem;
                    tData = SMPDefines.Wrap((byte)SMPDefines.FLAG_DATA, (short)mSMP.mSID, (int)mSMP.mSeqNumber, (int)mSMP.mWindow, tData, tData.Length);
                    OnData(tData, 0, tData.Length, false, false);
                    tSent++;
                }
                OnData(null, 0, 0, false, true);
                for (int i = 0; i < tSent; i++)
                {
                    mSMP.mPending.RemoveAt(0);
                }
            }
        }

        private bool HasInput()
        {
            return (mInBuffer.Size() > 0L);
        }

        private void SetInput(byte[] i_bytes, bool i_reset)
        {
            // With i_reset the bytes replace the buffer; otherwise they are added after what is
            // already there.
            if (i_reset)
            {
                mInBuffer.ClearBuffer();
            }
            try
            {
                if (i_bytes != null)
                {
                    mInBuffer.Append(i_bytes);
                }
            }
            catch (System.IO.IOException p)
            {
                this.HandleError(16, DTSocketException.GetErrorMsg(p));
            }
        }

        /// <summary>
        /// Sends an error to the client and stops the connection.
        /// </summary>
        private void HandleError(int i_level, string i_msg)
        {
            // Only traced when a listener is present, because Trace calls through mServer.
            if (mServer != null)
            {
                this.Trace(1, i_level, i_msg, null, null);
            }
            try
            {
                TdsWriter tWriter = new TdsWriter();
                int tNumber = 0;
                byte tState = 1;
                // The error token has number 0 and state 1; the level is cast to byte, so only its
                // low eight bits reach the client.
                TdsProtocol.WriteError(tWriter, mListenerProps.mTdsVersion, tNumber, tState, (byte)i_level, i_msg, mListenerProps.mServerName, null, 1);
                PktSend((short)1, TdsProtocol.PACKET_RESPONSE, tWriter.ToArray());
            }
            catch (Exception)
            {
            }
            try
            {
                // Every HandleError ends the connection, even when the error reply itself could
                // not be sent.
                StopThread();
            }
            catch (Exception)
            {
            }
        }

        private void Trace(int i_level, int i_code, string i_msg, string[] i_args, byte[] i_data)
        {
            // Messages above the trace level chosen at InitData are dropped before reaching the
            // listener.
            if (mTraceLevel >= i_level)
            {
                mServer.Trace(i_level, this.ThreadID(), i_code, i_msg, i_args, i_data);
            }
        }

        private void UseDatabase(string i_database)
        {
            // Opening the catalog only checks the name; a failure is traced and the database is
            // still set.
            try
            {
                mContext.OpenCatalog(i_database);
            }
            catch (Exception p)
            {
                this.Trace(1, 10000, DTSocketException.GetErrorMsg(p), null, null);
            }
            mListenerProps.mDatabase = i_database;
        }

        private bool IsSystemTable(DTQualifiedName i_name)
        {
            // Compares the name with DTSystemTableExecution.TABLE_NAME, passing null for the first
            // two name parts.
            return i_name != null && i_name.Matches(null, null, DTSystemTableExecution.TABLE_NAME);
        }

        private bool IsNoTable(DTQualifiedName i_name)
        {
            // A missing name and a name matching the empty table name both mean the SELECT reads
            // no table.
            return i_name == null || i_name.Matches(null, null, "");
        }

        private int ExecStatement(DTExecParam i_param, DTStatement i_statement)
        {
            DTExecution tExecution = GetExecution(i_statement);
            tExecution.Execute(i_param, i_statement, null);
            // Always counts one statement; failures leave through exceptions instead of a count.
            return 1;
        }

        private DTExecution GetExecution(DTStatement i_statement)
        {
            // Picks how a statement runs from its body type. A local SELECT, SET and USE run
            // locally. A SELECT from the system table name, from no table, or from any other table
            // each has its own execution, EXEC has its own, and any other body is rejected with
            // the statement text.
            DTStatementBody tBody = i_statement.GetBody();
            DTExecution tExecution;
            DTSelectBody tSelect = tBody as DTSelectBody;
            if (tSelect != null)
            {
                if (tSelect.mIsLocal)
                {
                    tExecution = new DTLocalExecution(mListenerProps);
                }
                else
                {
                    DTQualifiedName tName = null;
                    try
                    {
                        // A table name that cannot be parsed fails the whole statement with a
                        // level 16 error.
                        tName = DTStatement.ParseName(tSelect.mTableName);
                    }
                    catch (Exception p)
                    {
                        throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                    }
                    if (IsSystemTable(tName))
                    {
                        tExecution = new DTSystemTableExecution(mListenerProps);
                    }
                    else if (IsNoTable(tName))
                    {
                        tExecution = new DTNoTableExecution();
                    }
                    else
                    {
                        try
                        {
                            tExecution = new DTTableExecution();
                        }
                        catch (Exception p)
                        {
                            throw new DTPacketException(16, DTSocketException.GetErrorMsg(p));
                        }
                    }
                }
            }
            else if (tBody is DTSetBody)
            {
                tExecution = new DTLocalExecution(mListenerProps);
            }
            else if (tBody is DTUseBody)
            {
                tExecution = new DTLocalExecution(mListenerProps);
            }
            else if (tBody is DTExecBody)
            {
                tExecution = new DTExecExecution(mListenerProps);
            }
            else
            {
                throw new DTPacketException(16, ErrorDefines.ERR_CURSORXPG(i_statement.GetText()));
            }
            return tExecution;
        }
    }
}
