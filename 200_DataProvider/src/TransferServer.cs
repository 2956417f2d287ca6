/*
 * Runs a TCP server host whose connections are each served by an MllpSocketReceiver, and holds the
 * framing bytes (start block, end block, end of line, ACK, NAK) together with a receive timeout
 * and a log level. Each setting can be read or written through GetSetting, and Reinitialize
 * restores the defaults. On each tick, connections whose partial transfer has passed its deadline
 * are reported and reset. Connection, data, error and log events are forwarded to the containing
 * component only when it implements ServerEventSink. Without a sink, every notification is
 * silently dropped.
 */
#pragma warning disable 1591

namespace DataProvider
{
    /// <summary>
    /// Used for building servers that interface over TCP network socket.
    /// </summary>
    internal sealed class TransferServer : ServerHost
    {/// <summary>
     /// Creates an instance of the named component for internal use.
     /// </summary>
     /// <param name="container">the containing component</param>
     /// <param name="name">the name of the component</param>
        public TransferServer(object container, object name) : base(container, name)
        {
            // The sink is captured only here. A container that does not implement ServerEventSink
            // leaves eventSink null, so all Notify, Dispatch and On* forwards become no-ops.
            if (container is ServerEventSink container2)
            {
                eventSink = container2;
            }
        }

        /// <summary>
        /// GetAllowedClients reports true only while this holds 2. Reinitialize sets it back to 2.
        /// </summary>
        private int mode = 2;

        public bool GetAllowedClients()
        {
            bool result = mode == 2;
            return result;
        }

        private byte startBlockChar = 11;

        /// <summary>
        /// This is the highest level LogAtLevel lets through. The default of 1 passes INFO (level
        /// 1) but drops VERBOSE (level 2).
        /// </summary>
        private int logLevel = 1;

        /// <summary>
        /// A value of 0 turns off the deadline scan in PropagateTick. Any positive value enables
        /// it.
        /// </summary>
        private int receiveTimeout = 0;

        /// <summary>
        /// The time duration before client transfers in progress are assumed to have timed out.
        /// </summary>
        public int GetReceiveTimeout()
        {
            int result = receiveTimeout;
            return result;
        }

        private byte endBlockChar = 28;

        private byte endOfLineChar = 13;

        private byte ackChar = 6;

        private byte nakChar = 21;

        /// <summary>
        /// These text forms are what a bare-key query returns. GetSetting overwrites each one with
        /// the raw configured text whenever it sets the matching byte, so a query echoes the value
        /// as it was written.
        /// </summary>
        private string startBlockCharText = "0x0B";

        private string endBlockCharText = "0x1C";

        private string endOfLineCharText = "0x0D";

        private string ackCharText = "0x06";

        private string nakCharText = "0x15";

        /// <summary>
        /// This stays null unless the constructor found a ServerEventSink container.
        /// </summary>
        private ServerEventSink eventSink = null;

        /// <summary>
        /// The character used to indicate the start of block.
        /// </summary>
        public byte GetMaxLineLength()
        {
            byte result = startBlockChar;
            return result;
        }

        /// <summary>
        /// The character used to indicate the end of block.
        /// </summary>
        public byte Stop()
        {
            byte result = endBlockChar;
            return result;
        }

        /// <summary>
        /// The character used to indicate the end of line.
        /// </summary>
        public byte GetIdleTimeout()
        {
            byte result = endOfLineChar;
            return result;
        }

        /// <summary>
        /// The character used to acknowledge a received block.
        /// </summary>
        public byte GetConnections()
        {
            byte result = ackChar;
            return result;
        }

        /// <summary>
        /// The character returned if the received block was checked and incorrect.
        /// </summary>
        public byte GetNakCode()
        {
            byte result = nakChar;
            return result;
        }

        protected internal override string GetSetting(ConfigEntry entry)
        {
            // A bare key reads the current value as a string. A key carrying a value stores it and
            // falls through to return an empty string. Keys not matched here go to the base host.
            if (entry.KeyIs("StartBlockChar"))
            {
                if (entry.IsBareKey())
                {
                    return startBlockCharText;
                }
                else
                {
                    // Only the low byte of the parsed integer is kept. For example, 0x10B masks to
                    // 0x0B (11), while the raw text "0x10B" is still stored and echoed on a later
                    // query.
                    startBlockChar = (byte)(entry.GetInt() & 0xff);
                    startBlockCharText = entry.GetRawValue();
                }
            }
            else if (entry.KeyIs("EndBlockChar"))
            {
                if (entry.IsBareKey())
                {
                    return endBlockCharText;
                }
                else
                {
                    endBlockChar = (byte)(entry.GetInt() & 0xff);
                    endBlockCharText = entry.GetRawValue();
                }
            }
            else if (entry.KeyIs("EOLChar"))
            {
                if (entry.IsBareKey())
                {
                    return endOfLineCharText;
                }
                else
                {
                    endOfLineChar = (byte)(entry.GetInt() & 0xff);
                    endOfLineCharText = entry.GetRawValue();
                }
            }
            else if (entry.KeyIs("ACKChar"))
            {
                if (entry.IsBareKey())
                {
                    return ackCharText;
                }
                else
                {
                    ackChar = (byte)(entry.GetInt() & 0xff);
                    ackCharText = entry.GetRawValue();
                }
            }
            else if (entry.KeyIs("NAKChar"))
            {
                if (entry.IsBareKey())
                {
                    return nakCharText;
                }
                else
                {
                    nakChar = (byte)(entry.GetInt() & 0xff);
                    nakCharText = entry.GetRawValue();
                }
            }
            else if (entry.KeyIs("ReceiveTimeout"))
            {
                if (entry.IsBareKey())
                {
                    // The integer is returned in decimal through string concatenation. For
                    // example, a timeout of 30 returns "30".
                    return receiveTimeout + "";
                }
                else
                {
                    // The value is stored unmasked. Zero or a negative value disables the timeout
                    // check in PropagateTick.
                    receiveTimeout = entry.GetInt();
                }
            }
            else if (entry.KeyIs("LogLevel"))
            {
                if (entry.IsBareKey())
                {
                    return logLevel + "";
                }
                else
                {
                    logLevel = entry.GetInt();
                }
            }
            else
            {
                // Keys not handled here are passed to the base host, and its reply is returned.
                return base.GetSetting(entry);
            }
            // Any successful set ends here, so callers get an empty string rather than the new
            // value.
            return "";
        }

        public override void Reinitialize()
        {
            // The base host is reset first, then every field goes back to the same values as its
            // initializer. The two lists must be kept in step when either one changes.
            base.Reinitialize();
            mode = 2;
            startBlockChar = 11;
            endBlockChar = 28;
            endOfLineChar = 13;
            ackChar = 6;
            nakChar = 21;
            receiveTimeout = 0;
            startBlockCharText = "0x0B";
            endBlockCharText = "0x1C";
            endOfLineCharText = "0x0D";
            ackCharText = "0x06";
            nakCharText = "0x15";
            logLevel = 1;
        }

        protected internal override ChannelInfo CreateConnection(System.Net.Sockets.Socket socket, string name)
        {
            // The cast needs this instance to be a ByteConstants at run time. Otherwise the
            // language throws InvalidCastException before the receiver is built.
            ChannelInfo result = new MllpSocketReceiver(this, socket, ((ByteConstants)this).P, name);
            return result;
        }

        internal override void PropagateTick(int tick)
        {
            base.PropagateTick(tick);
            // The base tick always runs. The per-connection scan runs only when a positive receive
            // timeout is configured.
            if (GetReceiveTimeout() > 0)
            {
                System.Collections.IEnumerator enumerator = SystemUtils.GetSafeKeyEnumerator(base.GetConnections());
                while (enumerator.MoveNext())
                {
                    string connectionId = (string)enumerator.Current;
                    // Each connection is looked up again by key. Entries that come back null are
                    // skipped, so a connection that disappears during the scan is ignored.
                    MllpSocketReceiver connection = (MllpSocketReceiver)SystemUtils.SyncGet(base.GetConnections(), connectionId);
                    if (connection == null)
                    {
                        continue;
                    }
                    // The connection's timeout is treated as an absolute UTC millisecond deadline,
                    // and 0 means no deadline is armed. For example, a deadline of 1000 with a
                    // current time of 1001 triggers the error, while 1000 does not.
                    if (connection.GetTimeout() > 0 && IoUtil.UtcNowMillis() > connection.GetTimeout())
                    {
                        NotifyError(connection.GetName(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
                        // The error is raised before ResetState, so the sink sees the connection
                        // while its partial transfer is still in place. The reset then discards
                        // it.
                        connection.ResetState();
                    }
                }
            }
        }

        protected internal override void OnDisconnecting(string connectionId, int code, string description)
        {
            // Logged at INFO, so it is emitted whenever logLevel is 1 or more.
            LogInfo(connectionId, "Remote host connected.");
            if (eventSink != null)
            {
                eventSink.XX(connectionId, code, description);
            }
        }

        protected internal override void OnAccepting(string connectionId, int code, bool[] flags)
        {
            if (eventSink != null)
            {
                eventSink.Xa(connectionId, code, flags);
            }
        }

        protected internal override void OnDisconnected(string connectionId, int code, string description)
        {
            LogInfo(connectionId, "Remote host disconnected.");
            if (eventSink != null)
            {
                eventSink.Xy(connectionId, code, description);
            }
        }

        /// <summary>
        /// This and the following notifiers forward their arguments unchanged to the sink when one
        /// exists. If there is no sink, they do nothing.
        /// </summary>
        public void NotifyPeerReady(string connectionId)
        {
            if (eventSink != null)
            {
                eventSink.bQy(connectionId);
            }
        }

        public void NotifyPeerGone(string connectionId)
        {
            if (eventSink != null)
            {
                eventSink.bQG(connectionId);
            }
        }

        public void NotifyDataReceived(string connectionId, long length, byte[] data)
        {
            if (eventSink != null)
            {
                eventSink.Xt(connectionId, length, data);
            }
        }

        public void DispatchLogEntry(string connectionId, int level, string message, string levelName)
        {
            if (eventSink != null)
            {
                eventSink.wR(connectionId, level, message, levelName);
            }
        }

        public void NotifyError(string connectionId, int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.XG(connectionId, code, description);
            }
        }

        public void NotifyFlagChanged(string connectionId, bool flag)
        {
            if (eventSink != null)
            {
                eventSink.ki(connectionId, flag);
            }
        }

        public void NotifyFlagArrayChanged(string connectionId, bool[] flags)
        {
            if (eventSink != null)
            {
                eventSink.kP(connectionId, flags);
            }
        }

        public void LogInfo(string connectionId, string message)
        {
            // INFO is level 1, so these messages are suppressed only when logLevel is set below 1.
            LogAtLevel(connectionId, 1, message, "INFO");
        }

        public void LogVerbose(string connectionId, string message)
        {
            // VERBOSE is level 2, so these messages appear only after LogLevel is configured as 2
            // or higher.
            LogAtLevel(connectionId, 2, message, "VERBOSE");
        }

        public void LogAtLevel(string connectionId, int level, string message, string levelName)
        {
            // A message is dropped when its level is above the configured threshold. For example,
            // with logLevel 1, level 2 is discarded and level 1 goes to DispatchLogEntry; a
            // logLevel of 0 silences both.
            if (level > logLevel)
            {
                return;
            }
            DispatchLogEntry(connectionId, level, message, levelName);
        }
    }
}
