/*
 * Two client transports are defined here, and both expose the EdA methods. ECW drives an OQ socket
 * directly and configures it with "key=value" command strings. ECO sends its traffic over an hLr
 * channel and can run TLS on top of that channel through its nested MP class. Callers set host,
 * port, certificates and tracing, then connect, send through ku, and receive through socket
 * callbacks that pass bytes to whichever ECQ or EUT receiver was registered. Receiver failures are
 * never thrown back into a socket event: ECW keeps them for xx, ECO only traces them, and every
 * trace call is skipped when no ry tracer is set.
 */
namespace fensato {
    using System;
    using System.Data.Common;
    using System.IO;
    using System.Threading;
    using System.Security.Cryptography;
    using Microsoft.Win32;

/// <summary>
/// Wraps an OQ socket and is also that socket's event sink, because the OQ is built with this
/// instance. Socket events become trace lines, certificate decisions and calls to the registered
/// receiver.
/// </summary>
internal sealed class ECW : Of, EdA
    {
        // ---- private SSL fields ----
        private string m_serverCert;
        private int m_ConnectionTimeout;
        private int m_ConnectionIndex;
        private ECQ m_OnDataReceived;
        private EUT m_OnEncDataReceived;
        private string m_clientInfo;

        /// <summary>
        /// Used as the trace context and for the certificate check in k. It is set by qE, not by
        /// the constructor, so until qE is called the traces carry a null host.
        /// </summary>
        private string m_remoteHost;
        private string m_authority;

        // ---- private fields ----
        private Of m_consumer;
        private readonly OQ socket = null;
        /// <summary>
        /// Holds the last exception raised by a receiver inside tM. Each new failure replaces the
        /// previous one, and nothing in this class clears it.
        /// </summary>
        private rr connectionException = null;
        private ry m_Trace = null;
        /// <summary>
        /// Stays QW.i until qO supplies another accepter; k calls this accepter on every
        /// server-certificate check.
        /// </summary>
        private Ez m_CertAccepter = QW.i;

        // ---- constructors ---- 

        public ECW(String remoteHost, int remotePort) {
            // The socket gets its raw configuration commands first, then the host and port, and
            // the "NONE" encoding last.
            socket = new OQ(this);

            socket.y("MaxLineLength=65536");
            
            // 0x40000 is 262144 bytes.
            socket.y("InBufferSize=0x40000");
            
            // A colon anywhere in the host selects IPv6. "fe80::1" gives true, while "example.org"
            // and a null host give false.
            bool isIpv6 = remoteHost == null || remoteHost.IndexOf(":") <= -1 ? false : true;
            if(isIpv6) {
                socket.y("UseIPv6=true");
            }
            else {
                socket.y("UseIPv6=false");
            }

            socket.y("SSLIncludeCertChain=1");

            // qW can later change the flag that is set to false here.
            socket.C(false);

            socket.G(remoteHost);
            socket.L(remotePort);

            socket.f("NONE");
            
            this.m_ConnectionTimeout = 40960;
            this.m_ConnectionIndex = 0;
            this.m_clientInfo = "ClientPort";
        }
    
    // ---- SSL functions ----

    public string qt(string command) {
        // Passes a raw configuration command to the socket and returns the socket's answer
        // unchanged.
        string str = socket.y(command);
        return str;
    }

    public void qW(bool b) {
        socket.C(b);
    }

    public void qN(int s) {

        // A value of zero is the same as an "infinite" timeout
        if (s == 0) 
        {
            return;
        }

        socket.x(s);
    }

    public void Ws(int encodingType, String certEncoded, String password, String wildChar) {
        socket.U(encodingType, certEncoded, password, wildChar);
    }

    /// <summary>
    /// A value that PP.h accepts goes to socket.e. Every value is also converted by PP.Q and
    /// checked for a PEM trailer; if socket.e was not used, the converted text is loaded through
    /// socket.n. If either load fails, the failure is traced and rethrown as a plain Exception
    /// whose message includes the original exception's text.
    /// </summary>
    public void qJ(String serverCert) {

        this.m_serverCert = serverCert;
        bool setCert = false;
        String CertEncoded = null;

        if (PP.h(serverCert)) {
            try {
                socket.e(serverCert);
                setCert = true;
            }
            catch (Exception e) {
                if (this.m_Trace != null) {
                    this.m_Trace.B(4, LO.CP.w(this.m_remoteHost).S("SSLServerCert File"),
                        PP.BV(e), new System.Object[0]);
                }
                throw new Exception("Set SSL server certificate failed: " + e);
            }
        }

        CertEncoded = PP.Q(serverCert, false);

        // check if certificate is invalid
        if(!PP.sz(CertEncoded)) {
            int begCert = CertEncoded.IndexOf("-----BEGIN");
            if(begCert != -1) {
                int endCert = CertEncoded.IndexOf("-----END", begCert + 5);
                if(endCert == -1) {
                    throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
                }
            }
        }

        // The converted text is loaded only when socket.e has not already taken the value and the
        // text is non-empty.
        if (!setCert && CertEncoded != null && CertEncoded.Length > 0) {
            try {
                socket.n(9, CertEncoded, "", "*");
            }
            catch (Exception e) {
                if (this.m_Trace != null) {
                    this.m_Trace.B(4, LO.CP.w(this.m_remoteHost).S("SSLServerCert Encoded"),
                        PP.BV(e), new System.Object[0]);
                }
                throw new Exception("Set SSL server certificate failed: " + e);
            }
        }
        // The same text is also offered as the CA list. A failure at this step is only traced and
        // does not abort qJ.
        try {
            if(CertEncoded != null && CertEncoded.Length > 0) {
                socket.y("SSLServerCACerts=" + CertEncoded);
            }
        }
        catch (Exception e2) {
            if (this.m_Trace != null) {
                this.m_Trace.B(4, LO.CP.w(this.m_remoteHost).S("SSLServerCACert"),
                    PP.BV(e2), new System.Object[0]);
            }
        }
    }

    public void qk(ry trace) {
        this.m_Trace = trace;
    }
    
    public void qO(Ez certAccepter) {
        this.m_CertAccepter = certAccepter;
    }

    public void qM(String authority) {
        this.m_authority = authority;
    }

    /// <summary>
    /// A null address is ignored, which keeps the previous host and client info.
    /// </summary>
    public void qE(String remoteAddress) {
        if (remoteAddress != null) {
            this.m_remoteHost = remoteAddress;
            m_clientInfo = "[Connection: " + remoteAddress + "]";
        }
    }

    public void qA(ECQ receiver) {
        m_OnDataReceived = receiver;
    }

    public void qA(EUT encDataReceiver) {
        m_OnEncDataReceived = encDataReceiver;
    }

    /// <summary>
    /// Sends the whole array through ku. A null array throws NullReferenceException when
    /// data.Length is read.
    /// </summary>
    public void qB(byte[] data) {
        this.ku(data, 0, data.Length);
    }

    public void qd(String encoding) {
        socket.f(encoding);
    }

    public void qH(int t) {
        socket.v(t);
    }

    public void qR(String h) {
        socket.p(h);
    }

    public void ql(int p) {
        socket.n(p);
    }

    public void qi(String iface) {
        socket.a(iface);
    }

    public void qs(String h) {
        socket.I(h);
    }

    public void qG(int p) {
        socket.q(p);
    }

    public bool xB() {
        bool connected = socket.j();
        return connected;
    }

    public void qy(bool on) {
        socket.h(on);
    }

    public void xd() {
        socket.v();
    }

    public int xH() {
        int bytesAvailable = socket.F();
        return bytesAvailable;
    }

    public void xR() {
        // Clears the input buffer.
        socket.S();
    }

    /// <summary>
    /// Monitor.PulseAll must be called while holding the object's monitor, so the lock is taken
    /// first. The call wakes every thread waiting on the socket object.
    /// </summary>
    public void xl() {
        lock (socket) {
            System.Threading.Monitor.PulseAll(socket);
        }
    }

    public void qq(String iface) {
        socket.G(iface);
    }

    public void qx(int p) {
        socket.L(p);
    }

    public void xi() {
        socket.x();
    }

    public void xs() {
    }

    public int xG() {
        int received = socket.c();
        return received;
    }

    public void xy() {
        socket.Dispose();
    }

    public String xq() {
        String s = socket.y();
        return s;
    }

    public rr xx() {
        rr e = this.connectionException;
        return e;
    }

    /// <summary>
    /// Empty or null sends are dropped completely and leave no trace lines. Otherwise the byte
    /// range is dumped to the tracer, and the socket write is framed by "Send Begin" and "Send
    /// End." lines.
    /// </summary>
    public void ku(byte[] data, int ofs, int len) {

        // do not send any empty messages
        if (data == null || len == 0) return;

        if (this.m_Trace != null) {
            this.m_Trace.B(3, LO.CM.w(this.m_remoteHost), "Send Begin - Length: " + len, new System.Object[0]);
            this.m_Trace.E(5, LO.CM.w(this.m_remoteHost), data, ofs, len);
        }

        socket.V(data, ofs, len); 

        if (this.m_Trace != null) {
            this.m_Trace.B(3, LO.CM.w(this.m_remoteHost), "Send End.", new System.Object[0]);
        }
    }

    // ---- socket events ----

    public void tk(int sErr, String mess) {
        if (this.m_Trace != null)
            this.m_Trace.B(2, LO.Cd.w(this.m_remoteHost), "Connected (" + sErr + " - " + mess + ")", new System.Object[0]);
    }

    /// <summary>
    /// accept is a one-element array that works as an in/out flag. QV.A re-checks the certificate
    /// against the stored server certificate only when the accepter's F() is false and accept[0] is
    /// not already true. If QV.A fails, the failure is traced and accept[0] keeps its value. The
    /// accepter's k always runs last, after tracing, so the traced "Accept" value may differ from
    /// the final one.
    /// </summary>
    public void k(byte[] clientCert, String subject, String issuer, String status, bool[] accept) {
        bool certAccepterOk = this.m_CertAccepter.F() || accept[0];
        if(!certAccepterOk) {
            try {
                accept[0] = QV.A(this.m_remoteHost, PP.su(m_serverCert), this.m_Trace,
                        clientCert, accept[0]);
            }
            catch (Exception e) {
                if (this.m_Trace != null) {
                    this.m_Trace.B(0, LO.CP.w(this.m_remoteHost), EQK.X(e), new System.Object[0]);
                }
            }
        }

        if (this.m_Trace != null) {
            this.m_Trace.B(2, LO.CP.w(this.m_remoteHost), "SSLServerAuthentication", new System.Object[0]);
            this.m_Trace.B(3, LO.CP.w(this.m_remoteHost), "CertEncoded: ", new System.Object[0]);
            this.m_Trace.E(3, LO.CP.w(this.m_remoteHost), clientCert, 0, clientCert.Length);
            this.m_Trace.B(3, LO.CP.w(this.m_remoteHost), "Subject: " + subject, new System.Object[0]);
            this.m_Trace.B(3, LO.CP.w(this.m_remoteHost), "Issuer: " + issuer, new System.Object[0]);
            this.m_Trace.B(3, LO.CP.w(this.m_remoteHost), "Status: " + status, new System.Object[0]);
            this.m_Trace.B(3, LO.CP.w(this.m_remoteHost), "Accept: " + (accept[0] ? "true" : "false"), new System.Object[0]);
        }

        this.m_CertAccepter.k(this.m_Trace, clientCert, socket, accept);
    }

    /// <summary>
    /// With an EUT receiver registered, the length that is traced comes from socket.Q() instead of
    /// the array length. The ECQ receiver has priority and gets the whole array; the EUT receiver
    /// is used only when no ECQ receiver is set, and it gets the first socket.Q() bytes.
    /// </summary>
    public void tM(byte[] data, bool urgent) {
        if(data == null) return;

        int len = data.Length;
        if(this.m_OnEncDataReceived != null) {
            len = socket.Q();
        }

        if (this.m_Trace != null) {
            this.m_Trace.B(3, LO.Cd.w(this.m_remoteHost), "DataIn, Length: " + len, new System.Object[0]);
            this.m_Trace.E(5, LO.Cd.w(this.m_remoteHost), data, 0, len);
        }
        if (this.m_OnDataReceived != null) {
            try {
                this.m_OnDataReceived.V(data);
            }
            catch (Exception e) {
                if (this.m_Trace != null) {
                    this.m_Trace.B(0, LO.Cd.w(this.m_remoteHost), EJy.V(e), new System.Object[0]);
                }

                // Non-rr exceptions are wrapped in a new rr carrying PP.BV's text, so xx always
                // returns an rr or null.
                if (e is rr) 
                    this.connectionException = (rr) e;
                else 
                    this.connectionException = new rr(null, PP.BV(e), e); 
            }
        }
        else if (this.m_OnEncDataReceived != null) {
            try {
                this.m_OnEncDataReceived.JC(data, 0, socket.Q());
            }
            catch (Exception e) {
                if (this.m_Trace != null) {
                    this.m_Trace.B(0, LO.Cd.w(this.m_remoteHost), EJy.V(e), new System.Object[0]);
                }

                if (e is rr) 
                    this.connectionException = (rr) e;
                else 
                    this.connectionException = new rr(null, PP.BV(e), e); 
	        }
        }
    }

    public void y(String strStatusCode, int nStatusCode, String strStatusDescription) {
        if (this.m_Trace != null)
            this.m_Trace.B(2, LO.CP.w(this.m_remoteHost), "ConnectionStatus: " + strStatusCode + " (" + nStatusCode + " - " + strStatusDescription + ")", new System.Object[0]);
    }

    /// <summary>
    /// The consumer is told about the disconnect before it is traced. An exception from the
    /// consumer is traced and swallowed, so the disconnect line is still written.
    /// </summary>
    public void tO(int sErr, String mess) {
        try {
            if (m_consumer != null) {
                m_consumer.tO(sErr, mess);
            }
        }
        catch (Exception e) {
            if (this.m_Trace != null)
                this.m_Trace.B(0, LO.CP.w(this.m_remoteHost), EJy.V(e), new System.Object[0]);
        }

        if (this.m_Trace != null)
            this.m_Trace.B(2, LO.CP.w(this.m_remoteHost), "Disconnected (" + sErr + " - " + mess + ")", new System.Object[0]);
    }

    public void tE(int sErr, String mess) {
        if (this.m_Trace != null)
            this.m_Trace.B(0, LO.CP.w(this.m_remoteHost), "Socket Error (" + sErr + " - " + mess + ")", new System.Object[0]);
    }

    public void q() { }

    public void tt(String strStatus) {
        if (this.m_Trace != null) this.m_Trace.B(3, LO.CP.w(this.m_remoteHost), "SSLStatus: " + strStatus, new System.Object[0]);
    }
}

/// <summary>
/// Transport over an hLr channel whose ID is m_connID, with this object as the hLr's event sink.
/// After xi has run, traffic in both directions goes through the nested MP TLS layer instead of
/// reaching the channel or the receivers directly.
/// </summary>
internal sealed class ECO : ECV, EdA
    {
        private readonly hLr socket;
        private ECQ m_OnDataReceived;
        private EUT m_OnEncDataReceived;
        private ry m_Trace = null;
        /// <summary>
        /// Null until xs opens the channel. xs uses it as a guard so the channel is opened at most
        /// once, and xd closes the channel only when it is set.
        /// </summary>
        private String m_connID = null;
        private String m_clientInfo;
        private String m_remoteHost;
        private int m_remotePort;
        private String m_fingerPrint;
        private rr connectionException = null;
        private int m_certStoreType;
        private String m_certStore;
        private String m_certStorePassword;
        private String m_certSubject;
        private String m_certServerFile;
        /// <summary>
        /// Set by qt when a command mentions LogSSLPackets; it is read only when MP is constructed.
        /// </summary>
        private bool m_bLogSSLPackets = false;
        /// <summary>
        /// Created on the first call to xi. While it is non-null, ku and Bk route all data through
        /// it.
        /// </summary>
        private MP m_sslImpl = null;
        private Ez m_CertAccepter = QW.i;
        /// <summary>
        /// Protocol setting for the TLS layer. qt can replace it, and MP reads it in its
        /// constructor.
        /// </summary>
        private int m_SecurityProtocol = 4032;

        public ECO() {
            socket = new hLr(this);
        }

        public void I(String authority) {
            this.socket.Q(authority);
        }

        public void Q(int nSessionTimeout) {
            this.socket.I(nSessionTimeout);
        }

        public void S(String group) {
            this.socket.Ge(group);
        }

        public void V(String key) {
            this.socket.w(key);
        }

        /// <summary>
        /// Stores the expected host-key fingerprint that k compares against.
        /// </summary>
        public void r(String j2) {
            m_fingerPrint = j2;
        }

        public void qB(byte[] data) {
            this.ku(data, 0, data.Length);
        }

        public void qd(String encoding) { }

        public void qH(int t) { }

        public void qR(String h) {
            this.socket.o(h);
        }

        public void ql(int p) {
            this.socket.U(p);
        }

        public void qi(String iface) {
            this.socket.P(iface);
        }

        public void qs(String h) {
            this.socket.b(h);
        }

        public void qG(int p) {
            this.socket.c(p);
        }

        public bool xB() {
            bool connected = this.socket.Q();
            return connected;
        }

        public void qy(bool on) {
            this.socket.e(on);
        }

        public void qA(ECQ receiver) {
            this.m_OnDataReceived = receiver;
        }

        public void qA(EUT encDataReceiver) {
            this.m_OnEncDataReceived = encDataReceiver;
        }

        /// <summary>
        /// Closes the opened channel first, if there is one, then shuts down the hLr socket.
        /// </summary>
        public void xd() {
            if (this.m_connID != null)
                this.socket.Go(this.m_connID);
            this.socket.L();
        }

        public int xH() {
            int bytesAvailable = this.socket.r();
            return bytesAvailable;
        }

        public void xR() {
            this.socket.w();
        }

        public void xl() {
            lock (this.socket) {
                System.Threading.Monitor.PulseAll(this.socket);
            }
        }

        /// <summary>
        /// qq and qx only record the host and port. Nothing reaches the socket until xs opens the
        /// channel with them.
        /// </summary>
        public void qq(String iface) {
            m_remoteHost = iface;
        }

        public void qx(int p) {
            m_remotePort = p;
        }

        /// <summary>
        /// MP copies the protocol, host name, logging flag and certificate settings in its
        /// constructor. So qt, qq, Ws and qJ must be called before the first xi, because later
        /// changes do not reach an existing MP. Repeated calls reuse the same MP and call its S
        /// again.
        /// </summary>
        public void xi() {
            if (this.m_sslImpl == null) {
                this.m_sslImpl = new MP(this);
            }
            this.m_sslImpl.S();
        }

        public void xs() {
            if (m_connID == null) {
                m_connID = this.socket.c(m_remoteHost, m_remotePort, "127.0.0.1", 0);
            }
        }

        public int xG() {
            int received = 0;
            return received;
        }

        public void xy() {
            this.socket.Dispose();
        }

        public String xq() {
            String s = null;
            return s;
        }

        public rr xx() {
            rr e = this.connectionException;
            return e;
        }

        /// <summary>
        /// Unlike ECW.ku, this method does not filter empty or null data. With TLS active the bytes
        /// go to MP, which encrypts them and sends the result back out through kk. Without TLS they
        /// are written straight to the channel.
        /// </summary>
        public void ku(byte[] data, int ofs, int len) {
            if (this.m_Trace != null) {
                this.m_Trace.B(3, LO.CM.w(this.m_clientInfo), "Send Begin.", new System.Object[0]);
                this.m_Trace.B(3, LO.CM.w(this.m_clientInfo), "Send Data Length: " + len, new System.Object[0]);
                this.m_Trace.E(5, LO.CM.w(this.m_clientInfo), data, ofs, len);
            }

            if (this.m_sslImpl != null) {
                this.m_sslImpl.S(data, ofs, len);
                return;
            }
            socket.m(m_connID, data, ofs, len);
        }

        /// <summary>
        /// A command that contains "SSLEnabledProtocols=" is handled here and never forwarded to
        /// the socket. Its value is read from the offset equal to the key's length, so the key must
        /// begin the command. If parsing raises rr, the previous setting is kept, and "" is
        /// returned either way. A command that mentions LogSSLPackets sets the flag and is still
        /// forwarded.
        /// </summary>
        public String qt(String strCommand) {
            if (strCommand != null && strCommand.IndexOf("LogSSLPackets") != -1) {
                this.m_bLogSSLPackets = true;
            }
            if (strCommand != null && strCommand.IndexOf("SSLEnabledProtocols=") != -1) {
		        try {
			        m_SecurityProtocol = PP.xM(EEK.r(strCommand, "SSLEnabledProtocols=".Length),
                        m_SecurityProtocol);
		        }
		        catch (rr) { }

		        return "";
	        }
	        return this.socket.Gb(strCommand);
        }

        public void qW(bool on) { }

        /// <summary>
        /// Zero leaves the socket's session timeout unchanged.
        /// </summary>
        public void qN(int nSessionTimeout) {
            if (nSessionTimeout != 0) {
                this.socket.Gc(nSessionTimeout);
            }
        }

        /// <summary>
        /// Only stores the client-certificate settings for MP. By contrast, m hands the same four
        /// values to the hLr socket at once.
        /// </summary>
        public void Ws(int certStoreType, String certStore, String certStorePassword, String certSubject) {
            this.m_certStoreType = certStoreType;
            this.m_certStore = certStore;
            this.m_certStorePassword = certStorePassword;
            this.m_certSubject = certSubject;
        }

        /// <summary>
        /// Stores the CA file name. MP loads the file through PP.su when it is constructed, and tJ
        /// uses the name to choose how the server certificate is checked.
        /// </summary>
        public void qJ(String szFile) {
            m_certServerFile = szFile;
        }

        public void m(int certStoreType, String certStore, String certStorePassword, String certSubject) {
            this.socket.U(certStoreType, certStore, certStorePassword, certSubject);
        }

        public void n(String s) {
            this.socket.m(s);
        }

        public void qk(ry trace) {
            this.m_Trace = trace;
        }

        public void qM(String authority) { }

        public void qO(Ez certAccepter) {
            this.m_CertAccepter = certAccepter;
        }

        /// <summary>
        /// A null value is ignored and the previous client info is kept for traces.
        /// </summary>
        public void qE(String clientInfo) {
            if (clientInfo != null) {
                this.m_clientInfo = clientInfo;
            }
        }

        public void BW(int a, String b) {
            if (m_Trace != null) {
                m_Trace.B(2, LO.CP.w(this.m_clientInfo), "Connected (" + a + " - " + b + ")", new System.Object[0]);
            }
        }

        public void kt(String a, int b, String c) {
            if (m_Trace != null) {
                m_Trace.B(2, LO.CP.w(this.m_clientInfo), "ConnectionStatus: " + a + " (" + b + " - " + c + ")", new System.Object[0]);
            }
        }

        public void BN(int a, String b) {
            if(this.m_Trace != null) {
                this.m_Trace.B(2, LO.CP.w(this.m_clientInfo), "Disconnected (" + a + " - " + b + ")", new System.Object[0]);
            }
        }

        public void BJ(int a, String b) {
            if(this.m_Trace != null) {
                this.m_Trace.B(0, LO.CP.w(this.m_clientInfo), "Socket Error (" + a + " - " + b + ")", new System.Object[0]);
            }
        }

        public void kW(int severity, String context, String s) {
            if (this.m_Trace != null) {
                this.m_Trace.B(4, LO.CP.w(this.m_clientInfo), s, new System.Object[0]);
            }
        }

        public void qv(String connID) {
            if (this.m_Trace != null)
                this.m_Trace.B(3, LO.CP.w(this.m_clientInfo), "SSHChannelClosed: " + connID, new System.Object[0]);
        }

        /// <summary>
        /// Raw channel data is traced only when TLS is off, because MP's kJ traces the decrypted
        /// form. With TLS on, the bytes go to MP and the receivers are not called here. Receiver
        /// exceptions are only traced, never stored for xx.
        /// </summary>
        public void Bk(String connID, byte[] data) {
            if (this.m_Trace != null && this.m_sslImpl == null) {
                this.m_Trace.B(4, LO.Cd.w(this.m_clientInfo), "SSHChannelData:[" + connID + "]", new System.Object[0]);
                this.m_Trace.B(4, LO.Cd.w(this.m_clientInfo), "Length: " + (data == null ? 0 : data.Length), new System.Object[0]);
                this.m_Trace.E(5, LO.Cd.w(this.m_clientInfo), data, 0, data.Length);
            }

            if (this.m_sslImpl != null) {
                this.m_sslImpl.U(data, 0, data.Length);
                return;
            }

            if (this.m_OnDataReceived != null) {
                try {
                    this.m_OnDataReceived.V(data);
                }
                catch (Exception e) {
                    if (this.m_Trace != null)
                        this.m_Trace.B(4, LO.Cd.w(this.m_clientInfo), "SSHChannelData," + PP.BV(e), new System.Object[0]);
                }
            }
            else if (this.m_OnEncDataReceived != null) {
                try {
                    this.m_OnEncDataReceived.JC(data, 0, data.Length);
                }
                catch(Exception e) {
                    if (this.m_Trace != null)
                        this.m_Trace.B(4, LO.Cd.w(this.m_clientInfo), "SSHChannelData," + PP.BV(e), new System.Object[0]);
                }
            }
        }

        public void qC(String connID) {
            if (this.m_Trace != null)
                this.m_Trace.B(3, LO.CP.w(this.m_clientInfo), "SSHChannelEOF:" + connID, new System.Object[0]);
        }

        public void qF(String connID) {
            if (this.m_Trace != null)
                this.m_Trace.B(3, LO.CP.w(this.m_clientInfo), "SSHChannelOpened:" + connID, new System.Object[0]);
        }

        public void WG(String connID, String subject, byte[] hostKeyBlob, bool[] accept) {
        }

        public void qp(String connID) {
        }

        public void Wy(String connID, String strFrom, byte[] pdata, bool[] accept) {
        }

        public void kN(String connID, String strFrom, byte[] pdata) {
        }

        public void qz(String[] accepted) {
        }

        public void tW(String strFrom, String strSubject, String service, String[] pId, bool canDisplay) {
        }

        /// <summary>
        /// Host-key check. A null or empty configured fingerprint accepts any key, and so does one
        /// that PP.xc matches against "*". Otherwise, when the fingerprints do not match, an OSL is
        /// stored for xx and the key is rejected.
        /// </summary>
        public void k(byte[] hostKey, String fingerPrint, String keyAlgorithm, String certSubject, String certIssuer, String status, bool[] accept) {
            if (this.m_fingerPrint != null && this.m_fingerPrint.Length > 0) {
                if (PP.xc("*", this.m_fingerPrint)) {
                    accept[0] = true;
                }
                else if (!PP.xc(this.m_fingerPrint, fingerPrint)) {
                    this.connectionException = new OSL("SSHFingerprintCert", 
                        PP.ME("The sever’s host key does not match the RSA2 key fingerprint configured in the connection. The fingerprint of the key from the server is: <{0}>. Please set the fingerprint connection property appropriately to connect.", fingerPrint));
                    accept[0] = false;
                }
                else {
                    accept[0] = true;
                }
            }
            else {
                accept[0] = true;
            }
        }

        public void xu(String s) {
            if (this.m_Trace != null) {
                this.m_Trace.B(3, LO.CP.w(this.m_clientInfo), "SSHStatus: " + s, new System.Object[0]);
            }
        }
    
        // ---------------------------------------------------------------------
        // nested private class for SSL over SSH
        // ---------------------------------------------------------------------

        private sealed class MP : ECE {

            private readonly hLb socket;
            private ECO m_holder;
        
            /// <summary>
            /// Builds an hLb with this object as both arguments, then applies the holder's settings
            /// in a fixed order. An rr raised while the CA file is read is rethrown wrapped in a
            /// System.Exception with a null message.
            /// </summary>
            public MP(ECO holder) {

                this.m_holder = holder;
                socket = new hLb(this, this);

                socket.D(true);
                socket.X(m_holder.m_SecurityProtocol);
                socket.Q("*");
                socket.g("HostName=" + m_holder.m_remoteHost);
                socket.g("SSLIncludeCertChain=True");
                socket.g("ReuseSSLSession=False");
                if (m_holder.m_bLogSSLPackets) {
                    socket.g("LogSSLPackets=True");
                }

                if (!PP.sz(m_holder.m_certStore)) {
                    socket.c(m_holder.m_certStoreType,
                        m_holder.m_certStore,
                        m_holder.m_certStorePassword, m_holder.m_certSubject);
                }
                
                if (!PP.sz(m_holder.m_certServerFile)) {
                    try{
                        socket.g("SSLServerCACerts=" + PP.su(m_holder.m_certServerFile));
                    } catch (rr e) {
                        throw new System.Exception((String)null, e);
                    }
                }
            }

            public void S() {
                socket.Y();
            }

            /// <summary>
            /// Outbound plaintext enters the TLS layer here, and the encrypted bytes come back
            /// through kk.
            /// </summary>
            public void S(byte[] data, int ofs, int len) {
                socket.V(data, ofs, len, 1);
            }

            /// <summary>
            /// Encrypted bytes received on the channel are fed in here, and the decrypted data
            /// arrives through kJ.
            /// </summary>
            public void U(byte[] data, int ofs, int len) {
                socket.e(data, ofs, len);
            }

            /// <summary>
            /// Delivers decrypted data only to the holder's EUT receiver. Receiver exceptions are
            /// traced and swallowed.
            /// </summary>
            public void kJ(byte[] data, int ofs, int len) {
                if (m_holder.m_Trace != null) {
                    m_holder.m_Trace.B(4, LO.Cd.w(m_holder.m_clientInfo), "Length: " + len, new System.Object[0]);
                    m_holder.m_Trace.B(4, LO.Cd.w(m_holder.m_clientInfo), "SSHChannelData:[" + m_holder.m_connID + "]", new System.Object[0]);
                    m_holder.m_Trace.E(5, LO.Cd.w(m_holder.m_clientInfo), data, ofs, len);
                }

                try {
                    m_holder.m_OnEncDataReceived.JC(data, ofs, len);
                }
                catch (Exception e) {
                    if (m_holder.m_Trace != null) {
                        m_holder.m_Trace.B(4, LO.Cd.w(m_holder.m_clientInfo), "SSHChannelData," + PP.BV(e), new System.Object[0]);
                    }
                }
            }

            public void BM(int sErr, String mess) {
                if (m_holder.m_Trace != null) {
                    m_holder.m_Trace.B(0, LO.Cd.w(m_holder.m_clientInfo), "SSL|Tls error with code " + sErr + ", " + mess, new System.Object[0]);
                }
            }

            public void tN(byte[] clientCert, String subject, String issuer, String status, bool[] accept) {
            }

            public void xv() {
            }

            /// <summary>
            /// Copies the j bytes that start at index i into a new array, because the channel write
            /// takes a whole array. For example, i = 5 and j = 3 sends b[5], b[6] and b[7].
            /// </summary>
            public void kk(byte[] b, int i, int j) {

                byte[] v = new byte[j];
                EOT.L(b, i, v, 0, j);
                m_holder.socket.j(m_holder.m_connID, v);
            }

            public void xC() {
            }

            /// <summary>
            /// QV.r runs only when the accepter's F() is false and accept[0] is not already true.
            /// Its last argument is the handshake's own accept[0] when PP.sz is true for the CA
            /// file name, and true otherwise. Only rr is caught. The accepter's k always runs
            /// before tracing, so the traced "Accept" value is the final one.
            /// </summary>
            public void tJ(byte[] clientCert, String subject, String issuer, String status, bool[] accept) {

                try {
				    bool serverCertAccepter = m_holder.m_CertAccepter.F() || accept[0];
				    if (!serverCertAccepter) {
					    bool validateSslCert = PP.sz(m_holder.m_certServerFile);
					    accept[0] = QV.r(PP.su(m_holder.m_certServerFile), null, clientCert, validateSslCert ? accept[0] : true);
				    }
                }
                catch (rr e) {
                    if (this.m_holder.m_Trace != null) {
                        this.m_holder.m_Trace.B(0, LO.Cd.w(this.m_holder.m_clientInfo), EQK.X(e), new System.Object[0]);
                    }
                }

                this.m_holder.m_CertAccepter.k(this.m_holder.m_Trace, clientCert, socket, accept);
                if (this.m_holder.m_Trace != null) {
                    this.m_holder.m_Trace.B(2, LO.Cd.w(this.m_holder.m_clientInfo), "SSLServerAuthentication", new System.Object[0]);
                    if (!PP.sz(m_holder.m_certServerFile)) {
                        this.m_holder.m_Trace.B(3, LO.Cd.w(this.m_holder.m_clientInfo), "User Authorized SSL Cert: [" + m_holder.m_certServerFile + "]", new System.Object[0]);
                    }
                    // The received certificate is logged in the form produced by PP.Bx.
                    this.m_holder.m_Trace.B(3, LO.Cd.w(this.m_holder.m_clientInfo), "Server Cert: [" + PP.Bx(clientCert) + "]", new System.Object[0]);
                    this.m_holder.m_Trace.B(3, LO.Cd.w(this.m_holder.m_clientInfo), "Subject: " + subject, new System.Object[0]);
                    this.m_holder.m_Trace.B(3, LO.Cd.w(this.m_holder.m_clientInfo), "Issuer: " + issuer, new System.Object[0]);
                    this.m_holder.m_Trace.B(3, LO.Cd.w(this.m_holder.m_clientInfo), "Status: " + status, new System.Object[0]);
                    this.m_holder.m_Trace.B(3, LO.Cd.w(this.m_holder.m_clientInfo), "Accept: " + (accept[0] ? "true" : "false"), new System.Object[0]);
                }
            }

            public void xt(String s) {
                if (m_holder.m_Trace != null)
                    m_holder.m_Trace.B(3, LO.CP.w(m_holder.m_clientInfo), "fireSSLStatus:" + s, new System.Object[0]);
            }
        }
    }
}
