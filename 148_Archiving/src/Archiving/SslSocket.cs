/*
 * Implements the transport and its event callbacks over a ProxyChannel, which the constructor
 * gives this object as its listener. Outgoing calls mostly forward to channel methods, several
 * under different names. Incoming callbacks report to the optional ConnectionLogger and hand
 * received data to a filter or a data sink. Server certificates are checked in
 * OnServerAuthentication: first against the path from SetServerCertificate, when no authenticator
 * is active and the channel has not already accepted, then by the installed AuthenticationHandler.
 * Failures while delivering received data are not thrown to the channel; they are kept for
 * GetLastException.
 */
using System;
using System.Threading;
namespace Archiving {
    internal sealed class SslSocket : IEventListener, ISocketTransport {
        private string serverCertPath;
        private string label;
        private int readBufferSize;
        private int state;
        private IDataFilter dataFilter;
        private IDataStream dataSink;
        private string connectionLabel;
        /// <summary>
        /// Set by SetBindAddress and attached to every log entry this class writes; null until
        /// then.
        /// </summary>
        private string connectionId;
        private IEventListener eventHandler;
        private readonly ProxyChannel channel;
        /// <summary>
        /// Holds the latest delivery failure from ProcessData. It is overwritten by later failures
        /// and never cleared here.
        /// </summary>
        private LogException lastException;
        /// <summary>
        /// Every log call first checks this for null, so nothing is logged until SetLogger supplies
        /// one.
        /// </summary>
        private ConnectionLogger logger = null;
        /// <summary>
        /// Defaults to NullCertificateValidator.Instance, so OnServerAuthentication can call
        /// IsActive and Validate without a null check.
        /// </summary>
        private AuthenticationHandler authenticator = NullCertificateValidator.Instance;
        /// <summary>
        /// Configures the channel before any connection. Line length is 65536 and the input buffer
        /// is 262144 written in hex. IPv6 is used only when the host contains a colon, as an IPv6
        /// literal does. The certificate chain is included, and SslMode stays NONE until
        /// SetConfigValue changes it. The port goes through SetBacklog, which SetPort also uses.
        /// </summary>
        public SslSocket(string host, int port) {
            this.channel = new ProxyChannel(this);
            this.channel.ResolveName("MaxLineLength=" + 65536);
            this.channel.ResolveName("InBufferSize=0x" + 262144.ToString("x"));
            if (host != null && host.IndexOf(":") > -1) {
                this.channel.ResolveName("UseIPv6=true");
            }
            else {
                this.channel.ResolveName("UseIPv6=false");
            }
            this.channel.ResolveName("SSLIncludeCertChain=1");
            this.channel.SetCompressed(false);
            this.channel.SetServerName(host);
            this.channel.SetBacklog(port);
            this.channel.SetSslMode("NONE");
            this.readBufferSize = 40960;
            this.state = 0;
            this.connectionLabel = "ClientPort";
        }
        /// <summary>
        /// This handler receives only OnDisconnected from this class.
        /// </summary>
        public void SetEventHandler(IEventListener handler) {
            this.eventHandler = handler;
        }
        public string ApplySetting(string option) {
            string property = this.channel.ResolveName(option);
            return property;
        }
        public void SetSslEnabled(bool enableSSL) {
            this.channel.SetCompressed(enableSSL);
        }
        /// <summary>
        /// Zero leaves the channel's retry count as it is; other values go to SetRetryCount.
        /// </summary>
        public void SetFlags(int readTimeout) {
            if (readTimeout == 0) {
                return;
            }
            this.channel.SetRetryCount(readTimeout);
        }
        public void AddOption(int sslVersion, string keyStore, string keyStoreType, string password) {
            this.channel.ConnectVia(sslVersion, keyStore, keyStoreType, password);
        }
        /// <summary>
        /// When StringUtil.TW accepts the path, the path goes to ConnectTo and counts as the CA
        /// source; a failure there is logged and rethrown. The text from StringUtil.Nl is then
        /// checked: a -----BEGIN marker needs a later -----END, or an exception is thrown. If no CA
        /// came from the path, non-empty text is loaded through ConnectTo, again throwing on
        /// failure. Finally the text is applied as SSLServerCACerts, where a failure is only
        /// logged.
        /// </summary>
        public void SetServerCertificate(string path) {
            this.serverCertPath = path;
            bool useCA = false;
            string certText = null;
            if (StringUtil.TW(path)) {
                try {
                    this.channel.ConnectTo(path);
                    useCA = true;
                } catch(Exception exc) {
                    if (this.logger != null) {
                        this.logger.dd(4, LogEntry.TcpGeneral.WithNode(this.connectionId).WithDetail("SSLServerCert File"), StringUtil.GetExceptionMessage(exc), new object[0]);
                    }
                    // Concatenating exc uses its ToString, so the message includes the inner
                    // exception's type and stack trace.
                    throw new Exception("Set SSL server certificate failed: " + exc);
                }
            }
            try {
                certText = StringUtil.Nl(path, false);
            }
            catch (Exception) {
                throw;
            }
            if (!StringUtil.IsBlank(certText)) {
                int begin = certText.IndexOf("-----BEGIN");
                if (begin != -1) {
                    // The trailer is looked for only after the BEGIN marker, so an END that comes
                    // before it does not count.
                    int num = certText.IndexOf("-----END", begin + 5);
                    if (num == -1) {
                        throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
                    }
                }
            }
            if (!(useCA) && certText != null && certText.Length > 0) {
                try {
                    this.channel.ConnectTo(9, certText, "", "*");
                } catch(Exception exc) {
                    if (this.logger != null) {
                        this.logger.dd(4, LogEntry.TcpGeneral.WithNode(this.connectionId).WithDetail("SSLServerCert Encoded"), StringUtil.GetExceptionMessage(exc), new object[0]);
                    }
                    throw new Exception("Set SSL server certificate failed: " + exc);
                }
            }
            try {
                if (certText != null && certText.Length > 0) {
                    this.channel.ResolveName("SSLServerCACerts=" + certText);
                }
            } catch (Exception exc) {
                if (this.logger != null) {
                    this.logger.dd(4, LogEntry.TcpGeneral.WithNode(this.connectionId).WithDetail("SSLServerCACert"), StringUtil.GetExceptionMessage(exc), new object[0]);
                }
            }
        }
        public void SetLogger(ConnectionLogger trace) {
            this.logger = trace;
        }
        public void SetAuthenticator(AuthenticationHandler acl) {
            this.authenticator = acl;
        }
        public void SetLabel(string netTimeout) {
            this.label = netTimeout;
        }
        /// <summary>
        /// A null id leaves the current id and label unchanged.
        /// </summary>
        public void SetBindAddress(string id) {
            if (id != null) {
                this.connectionId = id;
                this.connectionLabel = "[Connection: " + id + "]";
            }
        }
        public void SetDataFilter(IDataFilter handle) {
            this.dataFilter = handle;
        }
        public void SetDataSink(IDataStream ph) {
            this.dataSink = ph;
        }
        /// <summary>
        /// A null buf throws here on buf.Length; SendData's own null check applies only to direct
        /// calls.
        /// </summary>
        public void SendBytes(byte[] buf) {
            this.SendData(buf, 0, buf.Length);
        }
        public void SetConfigValue(string addr) {
            this.channel.SetSslMode(addr);
        }
        public void SetPacketSize(int onLen) {
            this.channel.SetProtocolModeCode(onLen);
        }
        public void SetStringOption(string localAddr) {
            this.channel.SetProxyHost(localAddr);
        }
        public void SetIntOption(int localPort) {
            this.channel.SetProxyPort(localPort);
        }
        public void SetLocalHost(string sslHost) {
            this.channel.SetProxyPassword(sslHost);
        }
        public void SetRemoteHost(string family) {
            this.channel.SetProxyUser(family);
        }
        public void SetBufferSize(int buflen) {
            this.channel.SetProxyTypeCode(buflen);
        }
        public bool IsConnected() {
            bool connected = this.channel.IsBlocking();
            return connected;
        }
        public void Connect(bool block) {
            this.channel.SetNoDelay(block);
        }
        public void Reset() {
            this.channel.Abort();
        }
        public int GetStatusCode() {
            int code = this.channel.RetryCount();
            return code;
        }
        public void Interrupt() {
            this.channel.Shutdown();
        }
        /// <summary>
        /// PulseAll must be called while holding the monitor it signals, otherwise it throws
        /// SynchronizationLockException. It wakes every thread waiting on the channel's monitor.
        /// </summary>
        public void NotifyWaiters() {
            lock (this.channel) {
                Monitor.PulseAll(this.channel);
            }
        }
        public void SetHost(string addr) {
            this.channel.SetServerName(addr);
        }
        public void SetPort(int port) {
            this.channel.SetBacklog(port);
        }
        public void Shutdown() {
            this.channel.ResetCounters();
        }
        public void Close() {
        }
        public int GetPendingBytes() {
            int pending = this.channel.GetSendTimeout();
            return pending;
        }
        public void Dispose() {
            this.channel.Dispose();
        }
        public string GetLocalAddress() {
            string address = this.channel.PeerIssuer();
            return address;
        }
        public LogException GetLastException() {
            LogException tmp = this.lastException;
            return tmp;
        }
        /// <summary>
        /// Null buffers and zero lengths are skipped. The Send End entry pairs with the Send Begin
        /// entry that TraceLogger writes when SecureConnection.SendBytes reports the buffer before
        /// forwarding.
        /// </summary>
        public void SendData(byte[] buf, int offset, int length) {
            if (buf == null || length == 0) {
                return;
            }
            this.channel.SendBytesRange(buf, offset, length);
            if (this.logger != null) {
                this.logger.dd(3, LogEntry.TcpSend.WithNode(this.connectionId), "Send End.", new object[0]);
            }
        }
        public void OnConnected(int i, string sessionData) {
            if (this.logger != null) {
                this.logger.dd(2, LogEntry.TcpReceive.WithNode(this.connectionId), "Connected (" + i + " - " + sessionData + ")", new object[0]);
            }
        }
        /// <summary>
        /// accept is a one-element in/out flag shared with the channel. The path-based check runs
        /// only when the authenticator is inactive and the flag is still false. If that check
        /// throws, the error is logged and the flag keeps its value. The handshake details are then
        /// logged, and the authenticator's Validate always gets the final say on the same array.
        /// </summary>
        public void OnServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool[] accept) {
            if (!this.authenticator.IsActive() && !accept[0]) {
                try {
                    accept[0] = CertificateValidation.ValidateCertificateAgainst(this.connectionId, StringUtil.TY(this.serverCertPath), this.logger, certEncoded, accept[0]);
                } catch (Exception ie) {
                    if (this.logger != null) {
                        this.logger.dd(0, LogEntry.TcpGeneral.WithNode(this.connectionId), ExceptionFormatter.A(ie), new object[0]);
                    }
                }
            }
            if (this.logger != null) {
                this.logger.dd(2, LogEntry.TcpGeneral.WithNode(this.connectionId), "SSLServerAuthentication", new object[0]);
                this.logger.dd(3, LogEntry.TcpGeneral.WithNode(this.connectionId), "CertEncoded: ", new object[0]);
                this.logger.z(3, LogEntry.TcpGeneral.WithNode(this.connectionId), certEncoded, 0, certEncoded.Length);
                this.logger.dd(3, LogEntry.TcpGeneral.WithNode(this.connectionId), "Subject: " + subject, new object[0]);
                this.logger.dd(3, LogEntry.TcpGeneral.WithNode(this.connectionId), "Issuer: " + issuer, new object[0]);
                this.logger.dd(3, LogEntry.TcpGeneral.WithNode(this.connectionId), "Status: " + status, new object[0]);
                this.logger.dd(3, LogEntry.TcpGeneral.WithNode(this.connectionId), "Accept: " + (accept[0] ? "true" : "false"), new object[0]);
            }
            this.authenticator.Validate(this.logger, certEncoded, this.channel, accept);
        }
        /// <summary>
        /// A null buffer is ignored. When a filter is set, it alone receives the buffer and the
        /// data sink is skipped. Otherwise the sink gets the buffer with the count from
        /// GetBufferedCount, not buf.Length. Exceptions from either path are logged and stored in
        /// lastException, a LogException as it is and any other wrapped, so none reaches the
        /// channel.
        /// </summary>
        public void ProcessData(byte[] buf, bool errflag) {
            if (buf == null) {
                return;
            }
            int num = buf.Length;
            if (this.dataSink != null) {
                num = this.channel.GetBufferedCount();
            }
            if (this.dataFilter != null) {
                try {
                    this.dataFilter.f(buf);
                } catch (Exception ie) {
                    if (this.logger != null) {
                        this.logger.dd(0, LogEntry.TcpReceive.WithNode(this.connectionId), ErrorFormatter.vJ(ie), new object[0]);
                    }
                    if (ie is LogException) {
                        this.lastException = (LogException)ie;
                    }
                    else {
                        this.lastException = new LogException(null, StringUtil.GetExceptionMessage(ie), ie);
                    }
                }
            }
            else if (this.dataSink != null) {
                try {
                    this.dataSink.Write(buf, 0, this.channel.GetBufferedCount());
                } catch (Exception ie) {
                    if (this.logger != null) {
                        this.logger.dd(0, LogEntry.TcpReceive.WithNode(this.connectionId), ErrorFormatter.vJ(ie), new object[0]);
                    }
                    if (ie is LogException) {
                        this.lastException = (LogException)ie;
                    }
                    else {
                        this.lastException = new LogException(null, StringUtil.GetExceptionMessage(ie), ie);
                    }
                }
            }
        }
        public void OnConnectionStatus(string connectStatus, int code, string desc) {
            if (this.logger != null) {
                this.logger.dd(2, LogEntry.TcpGeneral.WithNode(this.connectionId), "ConnectionStatus: " + connectStatus + " (" + code + " - " + desc + ")", new object[0]);
            }
        }
        /// <summary>
        /// An exception from the external handler is logged and swallowed, so the Disconnected
        /// entry below is still written.
        /// </summary>
        public void OnDisconnected(int readyStatus, string desc) {
            try {
                if (this.eventHandler != null) {
                    this.eventHandler.OnDisconnected(readyStatus, desc);
                }
            }
            catch (Exception ie) {
                if (this.logger != null) {
                    this.logger.dd(0, LogEntry.TcpGeneral.WithNode(this.connectionId), ErrorFormatter.vJ(ie), new object[0]);
                }
            }
            if (this.logger != null) {
                this.logger.dd(2, LogEntry.TcpGeneral.WithNode(this.connectionId), "Disconnected (" + readyStatus + " - " + desc + ")", new object[0]);
            }
        }
        public void OnSocketError(int ecode, string edesc) {
            if (this.logger != null) {
                this.logger.dd(0, LogEntry.TcpGeneral.WithNode(this.connectionId), "Socket Error (" + ecode + " - " + edesc + ")", new object[0]);
            }
        }
        public void OnReady() {
        }
        public void OnSslStatus(string status) {
            if (this.logger != null) {
                this.logger.dd(3, LogEntry.TcpGeneral.WithNode(this.connectionId), "SSLStatus: " + status, new object[0]);
            }
        }
    }
}
