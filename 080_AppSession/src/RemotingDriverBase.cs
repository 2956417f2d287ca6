/*
 * Puts one of two remoting engines behind a single driver API and handles the engine-facing
 * callbacks for logging, access checks and idle-session expiry. SelectEngine decides which engine
 * exists. The forwarding methods send each call to mySqlEngine if it is set, otherwise to
 * tdsEngine, and do nothing when neither is set. Handler methods such as LogConnected, OnReceive
 * and OnSend refresh per-session entries in lastActivity. A timer started by ConfigureExpiry calls
 * ExpireEntries, which disposes sessions idle longer than expiryMinutes. The log methods rebuild
 * the log path from logFile and logRollMode on every call.
 */
namespace App.Session
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    internal abstract class RemotingDriverBase : RemotingBase, IRemotingHandler
    {
        /// <summary>
        /// Set only by ConfigureExpiry, which replaces it on each call.
        /// </summary>
        private Timer expiryTimer;
        /// <summary>
        /// Per-session timestamps used for idle expiry. UpdateActivity and ExpireEntries lock on
        /// this table because the timer callback runs on a thread-pool thread.
        /// </summary>
        private MessageTable<string, DateTime> lastActivity;
        /// <summary>
        /// Idle limit in minutes. It is -1 until ConfigureExpiry sets it, and a value of zero or
        /// below starts no timer.
        /// </summary>
        private int expiryMinutes = -1;
        private CertificateItem serverCertificate = null;
        private int logVerbosity = 1;
        private string logFile = null;
        /// <summary>
        /// Selects the file-name pattern in BuildLogPath. The default of -1, and any other unlisted
        /// value, uses the same pattern as 0.
        /// </summary>
        private int logRollMode = -1;
        /// <summary>
        /// Set by Sage50Driver.Initialize when its license step reports a positive count.
        /// </summary>
        protected internal bool isRestricted = false;
        private IRemotingEngine mySqlEngine = null;
        private TdsRemotingEngine tdsEngine = null;

        protected internal RemotingDriverBase()
        {
            this.lastActivity = new MessageTable<string, DateTime>();
        }

        /// <summary>
        /// Kind 1 keeps or creates mySqlEngine and drops tdsEngine; kind 2 does the reverse. Any
        /// other value changes nothing, so at most one engine is ever set. Selecting the same kind
        /// again keeps the existing engine instance.
        /// </summary>
        public void SelectEngine(int engine)
        {
            if (engine == 1)
            {
                this.tdsEngine = null;
                if (this.mySqlEngine == null)
                {
                    this.mySqlEngine = new MySqlRemotingEngine(this, this);
                }
            }
            else if (engine == 2)
            {
                this.mySqlEngine = null;
                if (this.tdsEngine == null)
                {
                    this.tdsEngine = new TdsRemotingEngine(this, this);
                }
            }
        }

        public virtual void CloseWithReason(string reason)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.j();
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.i();
            }
        }


        /// <summary>
        /// Forwards to CloseWithReason, which calls j() on mySqlEngine or i() on tdsEngine.
        /// Sage50Driver overrides this method to run its license step first.
        /// </summary>
        public virtual void Initialize()
        {
            this.CloseWithReason("the driver");
        }

        /// <summary>
        /// Calls E() on the selected engine, then disposes any expiry timer so that no further
        /// ExpireEntries callbacks are scheduled.
        /// </summary>
        public virtual void Close()
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.E();
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.E();
            }

            if (this.expiryTimer != null)
            {
                this.expiryTimer.Dispose();
            }
        }

        /// <summary>
        /// Pulls entries from the parser with R() until it returns null and passes each entry's B
        /// and G to the writer. It then calls ud, uu and uG in that order. The writer label depends
        /// on which engine is set and falls back to TDS when neither is.
        /// </summary>
        public void ExecuteScript(string script)
        {
            StatementParser iMySQLdConnectionStringParser = new StatementParser(script);
            TraceWriter iStringBuilder = new TraceWriter((this.mySqlEngine != null ? "MySQL" : "TDS") + " Remoting ODBC");
            for (; ; )
            {
                ResultEntry iMySQLdKeyValuePair = iMySQLdConnectionStringParser.R();
                if (iMySQLdKeyValuePair != null)
                {
                    iStringBuilder.d(iMySQLdKeyValuePair.B, iMySQLdKeyValuePair.G);
                }
                else
                {
                    break;
                }
            }

            iStringBuilder.ud();
            iStringBuilder.uu();
            iStringBuilder.uG();
        }

        public void SetOption(string name, string value)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.R(name, value);
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.d(name, value);
            }
        }

        public void AddParameter(string name, string value)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.A(name, value);
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.Q(name, value);
            }
        }

        /// <summary>
        /// Only mySqlEngine accepts this call; with tdsEngine selected it does nothing.
        /// </summary>
        public void ApplyOption(string name, string value)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.v(name, value);
            }
        }

        /// <summary>
        /// Null or empty names are ignored, and only mySqlEngine receives mappings.
        /// </summary>
        public void RegisterMapping(string name, string value)
        {
            if (name != null && name.Length > 0)
            {
                if (this.mySqlEngine != null)
                {
                    this.mySqlEngine.c().N(name, value);
                }
            }
        }

        public void AddRemoteServer(int kind, string commonName, string email, string thumbprint)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.ws(new CertificateItem(kind, commonName, email, thumbprint));
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.ws(new CertificateItem(kind, commonName, email, thumbprint));
            }
        }

        /// <summary>
        /// Replacing an existing timer also clears all tracked sessions, so each session is tracked
        /// again only from its next activity. A positive value starts a timer that fires at once
        /// and then every 5000 ms. For example, ConfigureExpiry(20) disposes sessions idle for over
        /// 20 minutes within about five seconds of crossing the limit, while 0 or -1 only stops
        /// expiry.
        /// </summary>
        public void ConfigureExpiry(int minutes)
        {
            this.expiryMinutes = minutes;
            if (this.expiryTimer != null)
            {
                this.expiryTimer.Dispose();
                this.expiryTimer = null;
                this.lastActivity.Clear();
            }
            if (minutes > 0)
            {
                this.expiryTimer = new Timer(new TimerCallback(this.ExpireEntries), null, 0, 5000);
            }
        }

        public void SetTimeout(int value)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.VD(value);
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.VD(value);
            }
        }

        public void SetBufferSize(int value)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.j(value);
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.j(value);
            }
        }

        /// <summary>
        /// The settings are kept for BuildLogPath and CertStore. Only tdsEngine is told the
        /// verbosity, as a Verbosity= string.
        /// </summary>
        public void ConfigureLog(int verbosity, string file, int rollMode)
        {
            this.logVerbosity = verbosity;
            this.logFile = file;
            this.logRollMode = rollMode;
            if (this.tdsEngine != null)
            {
                this.tdsEngine.Y("Verbosity=" + verbosity);
            }
        }

        public string GetParameter(string name)
        {
            if (this.mySqlEngine != null)
            {
                return this.mySqlEngine.Y(name);
            }
            else if (this.tdsEngine != null)
            {
                return this.tdsEngine.Y(name);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the selected engine's lookup N().F(key) yields an object whose Ab() is
        /// true. No engine or no match gives false.
        /// </summary>
        public bool IsPresent(object key)
        {
            IRemoteObject iMySQLdRemotingConnection;
            if (this.mySqlEngine != null)
            {
                iMySQLdRemotingConnection = (IRemoteObject)this.mySqlEngine.N().F(key);
            }
            else if (this.tdsEngine != null)
            {
                iMySQLdRemotingConnection = (IRemoteObject)this.tdsEngine.N().F(key);
            }
            else
            {
                iMySQLdRemotingConnection = null;
            }
            return iMySQLdRemotingConnection != null && iMySQLdRemotingConnection.Ab();
        }

        /// <summary>
        /// Refreshes the session's activity entry before logging, so idle time counts from the
        /// connect.
        /// </summary>
        public void LogConnected(string session, int code, string detail)
        {
            this.UpdateActivity(session, false);
            this.LogMessage(session, code, "[{0}] Connected ({1})", new string[] { session, detail });
        }

        public void LogDisconnected(string session, int code, string detail)
        {
            this.UpdateActivity(session, true);
            this.LogMessage(session, code, "[{0}] Disconnected ({1})", new string[] { session, detail });
        }

        public void LogErrorEvent(string session, int code, string detail)
        {
            this.LogError(session, code, "[{0}] Error ({1})", new string[] { session, detail });
        }

        /// <summary>
        /// Locks the driver so concurrent LogPacket calls run one at a time. A null argument array
        /// is replaced by an empty one before formatting.
        /// </summary>
        public void LogPacket(int kind, string session, int length, string message, string[] iStorageArray, byte[] w_data_payload)
        {
            lock (this)
            {
                string tx = "[" + session + "] " + message;
                if (w_data_payload != null)
                {
                    tx += " " + FormatBytes(w_data_payload);
                }

                this.LogMessage(session, 0, tx, (iStorageArray == null ? new string[0] : iStorageArray));
            }
        }

        /// <summary>
        /// bHandled is a one-element flag array shared with the caller. It is set only when it is
        /// not already set and the stored serverCertificate matches, either by thumbprint from L()
        /// or by common name from k(), each compared with StringUtil.U. With no stored certificate
        /// nothing changes.
        /// </summary>
        public void CheckAccess(string session, byte[] w_data_payload, string thumbprint, string commonName, string email, bool[] bHandled)
        {
            if (!bHandled[0])
            {
                if (this.serverCertificate != null)
                {
                    string certThumbprint = this.serverCertificate.L();
                    string certName = this.serverCertificate.k();
                    if ((certThumbprint != null && global::StringUtil.U(certThumbprint, thumbprint)) || (certName != null && global::StringUtil.U(certName, commonName)))
                    {
                        bHandled[0] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Incoming and outgoing data both count as activity for expiry.
        /// </summary>
        public void OnReceive(string session, byte[] bufferData)
        {
            this.UpdateActivity(session, false);
        }

        public void OnSend(string session, byte[] bufferData)
        {
            this.UpdateActivity(session, false);
        }

        public void OnIdle(string session, string detail, string state)
        {
        }

        /// <summary>
        /// The port is turned into a string with port + "" before being passed as a message
        /// argument.
        /// </summary>
        public void LogIncomingConnection(string host, int port, bool[] bHandled)
        {
            this.LogInfo(Messages.Y("Incoming connection request from: {0}:{1}.", new object[] { host, port + "" }));
        }

        /// <summary>
        /// With mySqlEngine, the editions PRO, ENT, SRRF and 1SRV pass. With tdsEngine, PRO is
        /// rejected and only ENT, SRRF and 1SRV pass. Any other edition, including null, throws the
        /// exception built by Messages.m; for example, PRO with tdsEngine throws. With no engine
        /// selected, nothing is checked.
        /// </summary>
        protected internal void CheckLicense(string edition, string productName)
        {
            if (this.mySqlEngine != null)
            {
                if ((!"PRO".Equals(edition)) &&
                    (!"ENT".Equals(edition)) &&
                    (!"SRRF".Equals(edition)) &&
                    (!"1SRV".Equals(edition)))
                {
                    throw Messages.m("checkLicense", Messages.Y("The MySQL Remoting feature is only available with the Professional or Enterprise server license of the {0}.", new object[0]), new object[] { productName });
                }
            }
            else if (this.tdsEngine != null)
            {
                if ((!"ENT".Equals(edition)) &&
                    (!"SRRF".Equals(edition)) &&
                    (!"1SRV".Equals(edition)))
                {
                    throw Messages.m("checkLicense", Messages.Y("The TDS Remoting feature is only available with an Enterprise server license of the {0}.", new object[0]), new object[] { productName });
                }
            }
        }

        /// <summary>
        /// A closed session, or one that IsPresent no longer reports, is passed to G if it is
        /// tracked. A live session has DateTime.Now passed to t. IsPresent is called while the
        /// table lock is held.
        /// </summary>
        private void UpdateActivity(string session, bool closed)
        {
            lock (this.lastActivity)
            {
                if (closed)
                {
                    if (this.lastActivity.ContainsKey(session))
                    {
                        this.lastActivity.G(session);
                    }
                }
                else if (!this.IsPresent(session))
                {
                    if (this.lastActivity.ContainsKey(session))
                    {
                        this.lastActivity.G(session);
                    }
                }
                else
                {
                    this.lastActivity.t(session, DateTime.Now);
                }
            }
        }

        internal void DisposeSession(string session)
        {
            if (this.mySqlEngine != null)
            {
                this.mySqlEngine.m(session);
            }
            else if (this.tdsEngine != null)
            {
                this.tdsEngine.m(session);
            }
        }

        /// <summary>
        /// Copies the keys under the lock, then handles each session separately. DisposeSession
        /// runs outside the lock, so engine work does not hold up activity updates. The entry is
        /// passed to G afterwards even if disposal throws. Exceptions for one session are swallowed
        /// so the remaining sessions are still processed.
        /// </summary>
        internal void ExpireEntries(object state)
        {
            string[] array;
            lock (this.lastActivity)
            {
                // The array is sized from L() and filled from the enumerator under the same lock,
                // so the count and the keys agree.
                array = new string[this.lastActivity.L()];
                KeyEnumerator iMySQLdEnumeration = this.lastActivity.F();
                int num = 0;
                while (iMySQLdEnumeration.Mn())
                {
                    array[num++] = (string)iMySQLdEnumeration.Ml();
                }
            }
            for (int i = 0; i < array.Length; i++)
            {
                try
                {
                    string session = array[i];
                    bool flag = false;
                    lock (this.lastActivity)
                    {
                        // The key is checked again because the session may have been dropped since
                        // the snapshot. With expiryMinutes 20, an entry 21 minutes old is
                        // disposed, but one exactly 20 minutes old is not, since the test is
                        // strictly greater.
                        if (this.lastActivity.ContainsKey(session))
                        {
                            DateTime dateTime = this.lastActivity.v(session);
                            TimeSpan timeSpan = DateTime.Now - dateTime;
                            if (timeSpan.TotalMinutes > this.expiryMinutes)
                            {
                                flag = true;
                            }
                        }
                    }
                    if (flag)
                    {
                        try
                        {
                            this.DisposeSession(session);
                        }
                        finally
                        {
                            try
                            {
                                lock (this.lastActivity)
                                {
                                    if (this.lastActivity.ContainsKey(session))
                                    {
                                        this.lastActivity.G(session);
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// The name is rebuilt from the current values on every call, so it changes as time passes.
        /// Mode 0 and unlisted modes give the prefix directly followed by the year, then the month,
        /// day and suffix, each after an underscore. Mode 1 puts the hour where the day goes, and
        /// mode 2 leaves the day out. Only mode 0 and unlisted modes replace a null prefix with an
        /// empty string.
        /// </summary>
        private string BuildLogPath(string path)
        {
            string result = "";
            if (!StringUtil.hM(path))
            {
                DateValue iMySQLdUtils = DateValue.L();
                int year = iMySQLdUtils.U();
                int month = iMySQLdUtils.x();
                int day = iMySQLdUtils.G();
                int hour = iMySQLdUtils.j();
                HostIdentity iMySQLdURLParser = new HostIdentity(path);
                string prefix = StringUtil.x(iMySQLdURLParser.m()) + HostIdentity.x();
                string suffix = iMySQLdURLParser.S();
                if (this.logRollMode == 0)
                {
                    result = StringUtil.RX("{0}{1}_{2}_{3}_{4}", new string[] { prefix ?? "", year + "", month + "", day + "", suffix });
                }
                else if (this.logRollMode == 1)
                {
                    result = StringUtil.RX("{0}{1}_{2}_{3}_{4}", new string[] { prefix, year + "", month + "", hour + "", suffix });
                }
                else if (this.logRollMode == 2)
                {
                    result = StringUtil.RX("{0}{1}_{2}_{3}", new string[] { prefix, year + "", month + "", suffix });
                }
                else
                {
                    result = StringUtil.RX("{0}{1}_{2}_{3}_{4}", new string[] { prefix ?? "", year + "", month + "", day + "", suffix });
                }
            }
            return result;
        }

        public string GetLogPath()
        {
            return this.BuildLogPath(this.logFile);
        }

        /// <summary>
        /// LogInfo and LogTrace print to the console whether or not there is a log path. LogMessage
        /// and LogError print to the console only when there is none.
        /// </summary>
        public void LogInfo(string message)
        {
            string logPath = this.BuildLogPath(this.logFile);
            if (!StringUtil.hM(logPath))
            {
                CertStore iMySQLdLogWriter = CertStore.F(logPath, this.logVerbosity, null);
                iMySQLdLogWriter.v(2, message);
                System.Console.Out.WriteLine(message);
            }
            else
            {
                System.Console.Out.WriteLine(message);
            }

            EventLogger.t(message);
        }

        /// <summary>
        /// Fills the placeholders with StringUtil.RX first, then writes the code and text with 2 as
        /// the first argument to S and sends them to EventLogger.t. LogError does the same with 0
        /// and EventLogger.Q.
        /// </summary>
        public void LogMessage(string session, int code, string message, string[] iStorageArray)
        {
            message = StringUtil.RX(message, iStorageArray);
            string logPath = this.BuildLogPath(this.logFile);
            if (!StringUtil.hM(logPath))
            {
                CertStore iMySQLdLogWriter = CertStore.F(logPath, this.logVerbosity, null);
                iMySQLdLogWriter.S(2, "{0}: {1}", new string[] { code + "", message });
            }
            else
            {
                System.Console.Out.WriteLine(code + ": " + message);
            }

            EventLogger.t(code + ": " + message);
        }

        /// <summary>
        /// Same as LogInfo, but passes 0 as the first argument to v and reports through
        /// EventLogger.Q.
        /// </summary>
        public void LogTrace(string message)
        {
            string logPath = this.BuildLogPath(this.logFile);
            if (!StringUtil.hM(logPath))
            {
                CertStore iMySQLdLogWriter = CertStore.F(logPath, this.logVerbosity, null);
                iMySQLdLogWriter.v(0, message);
                System.Console.Out.WriteLine(message);
            }
            else
            {
                System.Console.Out.WriteLine(message);
            }

            EventLogger.Q(message);
        }

        public void LogError(string session, int code, string message, string[] iStorageArray)
        {
            message = StringUtil.RX(message, iStorageArray);
            string logPath = this.BuildLogPath(this.logFile);
            if (!StringUtil.hM(logPath))
            {
                CertStore iMySQLdLogWriter = CertStore.F(logPath, this.logVerbosity, null);
                iMySQLdLogWriter.S(0, "{0}: {1}", new string[] { code + "", message });
            }
            else
            {
                System.Console.Out.WriteLine(code + ": " + message);
            }

            EventLogger.Q(code + ": " + message);
        }

        /// <summary>
        /// The hex pieces come from string.Format with 0x{0:X2}, so 10 becomes 0x0A and 255 becomes
        /// 0xFF. ", " is passed to uy before every byte after the first, and " " is passed before
        /// the joined list.
        /// </summary>
        private static string FormatBytes(byte[] aw)
        {
            TextBuilder iMySQLdMessageBuffer = new TextBuilder();
            if (aw == null)
            {
                iMySQLdMessageBuffer.uy("");
            }
            else
            {
                TextBuilder iMySQLdMessageBuffer2 = new TextBuilder();
                int i = 0;
                while (i < aw.Length)
                {
                    byte b = aw[i];
                    if (i > 0)
                    {
                        iMySQLdMessageBuffer2.uy(", ");
                    }

                    iMySQLdMessageBuffer2.uy(string.Format("0x{0:X2}", b));
                    i++;
                }
                iMySQLdMessageBuffer.uy(" ").uy(iMySQLdMessageBuffer2.ToString());
            }
            return iMySQLdMessageBuffer.ToString();
        }
    }
}
