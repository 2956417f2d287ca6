/*
 * Fronts a socket transport for one host and port. It starts with an SslSocket and switches to a
 * FirewallSession when SetFirewallEnabled(true) is called. Most methods forward straight to the
 * current transport. The firewall setters do nothing until that switch has happened, and
 * SetEventHandler does nothing after it. Outgoing bytes are reported to an ILogSink, by default a
 * TraceLogger, before they are sent. Because the switch replaces the transport, settings applied
 * earlier to the SslSocket do not carry over.
 */
using System;
namespace Archiving {
    internal class SecureConnection {
        /// <summary>
        /// Replaced by SetFirewallEnabled; every forwarding method acts on whichever instance is
        /// current at call time.
        /// </summary>
        private ISocketTransport transport;
        /// <summary>
        /// Kept so a replacement transport gets the same endpoint and so connection errors can name
        /// it.
        /// </summary>
        private string host;
        private int port;
        private ILogSink logSink;
        public SecureConnection(string server, int port) {
            this.host = server;
            this.port = port;
            this.transport = new SslSocket(server, port);
            this.logSink = new TraceLogger();
        }

        /// <summary>
        /// Only ConnectionBase2 connections are handled; others leave the transport untouched. Each
        /// string from ConnectionFactory3.eq is applied as a transport setting, in order.
        /// SSLIncludeCertChain=true is applied after them, so it overrides any value from that
        /// list. Then the authenticator from CertificateEncoder.P is installed.
        /// </summary>
        public void WriteCertificateChain(DbConnection2 conn) {
            if (!(conn is ConnectionBase2)) {
                return;
            }
            ItemList2<string> settings = ConnectionFactory3.eq((ConnectionBase2)conn);
            ItemEnumerator<string> it = settings.GetEnumerator();
            try {
                while (it.MoveNext()) {
                    string arg = it.Current;
                    this.transport.ApplySetting(arg);
                }
            }
            finally {
                if (it != null) {
                    ((IDisposable)it).Dispose();
                }
            }
            this.transport.ApplySetting("SSLIncludeCertChain=true");
            this.transport.SetAuthenticator(CertificateEncoder.P(conn));
        }
        /// <summary>
        /// False leaves the current transport in place. True builds a new FirewallSession on the
        /// constructor's host and port and drops the previous transport with its options, so call
        /// this before the other setters.
        /// </summary>
        public void SetFirewallEnabled(bool enabled) {
            if (!enabled) {
                return;
            }
            this.transport = new FirewallSession();
            this.transport.SetHost(this.host);
            this.transport.SetPort(this.port);
        }
        /// <summary>
        /// Takes effect only after SetFirewallEnabled(true); the same type check guards each
        /// firewall setter below.
        /// </summary>
        public void SetFirewallHost(string value) {
            if (!(this.transport is FirewallSession)) {
                return;
            }
            ((FirewallSession)this.transport).V(value);
        }
        public void SetFirewallPort(int value) {
            if (!(this.transport is FirewallSession)) {
                return;
            }
            ((FirewallSession)this.transport).n(value);
        }
        public void SetFirewallPassword(string value) {
            if (!(this.transport is FirewallSession)) {
                return;
            }
            ((FirewallSession)this.transport).H(value);
        }
        public void SetFirewallUser(string value) {
            if (!(this.transport is FirewallSession)) {
                return;
            }
            ((FirewallSession)this.transport).X(value);
        }
        public void SetFirewallAddress(string value) {
            if (!(this.transport is FirewallSession)) {
                return;
            }
            ((FirewallSession)this.transport).U(value);
        }
        public string ApplySetting(string option) {
            string result = this.transport.ApplySetting(option);
            return result;
        }
        public void SetTimeout(int timeout) {
            this.transport.SetFlags(timeout);
        }
        public void AddSetting(int version, string store, string storeType, string password) {
            this.transport.AddOption(version, store, storeType, password);
        }
        public void SetFirewallAuth(int type, string host, string user, string password) {
            if (!(this.transport is FirewallSession)) {
                return;
            }
            ((FirewallSession)this.transport).f(type, host, user, password);
        }
        public void SetFirewallProxy(string value) {
            if (!(this.transport is FirewallSession)) {
                return;
            }
            ((FirewallSession)this.transport).K(value);
        }
        public void SetServerCertificate(string path) {
            this.transport.SetServerCertificate(path);
        }
        public void SetEnabledProtocols(int version) {
            this.transport.ApplySetting("SSLEnabledProtocols=" + version);
        }
        /// <summary>
        /// The sink is updated only if one is set. If SetDataStream later replaces the sink, the
        /// replacement does not get this logger from here.
        /// </summary>
        public void SetEventListener(ConnectionLogger debug) {
            this.transport.SetLogger(debug);
            if (this.logSink != null) {
                this.logSink.SetLogger(debug);
            }
        }
        public void SetBindAddress(string id) {
            this.transport.SetBindAddress(id);
            if (this.logSink != null) {
                this.logSink.SetConnectionName(id);
            }
        }
        /// <summary>
        /// A stream that is also an ILogSink becomes the new sink and receives data directly. Any
        /// other stream is wrapped, so each incoming write is first reported to the current sink.
        /// </summary>
        public void SetDataStream(IDataStream conn) {
            if (conn is ILogSink) {
                this.logSink = (ILogSink)conn;
                this.transport.SetDataSink(conn);
            }
            else {
                this.transport.SetDataSink(new LoggingStream(conn, this.logSink));
            }
        }
        /// <summary>
        /// The send is reported to the sink before it is forwarded, so the sink's entry comes
        /// before the transport's own send logging.
        /// </summary>
        public void SendBytes(byte[] buf) {
            if (this.logSink != null && buf != null) {
                this.logSink.LogSend(buf, 0, buf.Length);
            }
            this.transport.SendBytes(buf);
        }
        public void SetConfigValue(string value) {
            this.transport.SetConfigValue(value);
        }
        public void SetStringOption(string value) {
            this.transport.SetStringOption(value);
        }
        public void SetIntOption(int value) {
            this.transport.SetIntOption(value);
        }
        public void SetLocalHost(string value) {
            this.transport.SetLocalHost(value);
        }
        public void SetRemoteAddress(string value) {
            this.transport.SetRemoteHost(value);
        }
        public void SetBufferSize(int value) {
            this.transport.SetBufferSize(value);
        }
        public bool IsConnected() {
            bool connected = this.transport.IsConnected();
            return connected;
        }
        /// <summary>
        /// Failures are rethrown with the host and port added, unless the message already contains
        /// them, so nested wrapping does not repeat the prefix. Example: host example and port 5000
        /// give "Unable to connect to example:5000: " followed by the original message.
        /// </summary>
        public void Connect(bool block) {
            try {
                this.transport.Connect(block);
            }
            catch (ClientException ex) {
                string message = StringUtil.GetExceptionMessage(ex);
                if (message.Contains(this.host + ":" + this.port)) {
                    // throw; keeps the original exception and its stack trace.
                    throw;
                }
                message = "Unable to connect to " + this.host + ":" + this.port + ": " + message;
                throw new ClientException(message, ex);
            }
        }
        public void Reset() {
            this.transport.Reset();
        }
        public int GetStatusCode() {
            int code = this.transport.GetStatusCode();
            return code;
        }
        public void SetHost(string value) {
            this.transport.SetHost(value);
        }

        public void SetPort(int value) {
            this.transport.SetPort(value);
        }
        public void Shutdown() {
            this.transport.Shutdown();
        }

        public void Release() {
            this.transport.Close();
        }

        /// <summary>
        /// Ignored once the transport has been switched to a FirewallSession.
        /// </summary>
        public void SetEventHandler(IEventListener sslStatus) {
            if (!(this.transport is SslSocket)) {
                return;
            }
            ((SslSocket)this.transport).SetEventHandler(sslStatus);
        }
        public LogException GetLastException() {
            LogException lastException = this.transport.GetLastException();
            return lastException;
        }

    }
}
