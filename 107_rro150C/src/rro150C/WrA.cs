/*
 * Runs one client or server TCP connection over the transport object `e`, optionally through an
 * HTTP, NTLM/Negotiate, SOCKS4, SOCKS4a or SOCKS5 proxy, and optionally with SSL on top. The
 * public connect call `lJ` goes through `d`, which opens the socket. The transport then calls back
 * into `lc` when the socket is up, `h` for incoming data, `lv` when it closes, and `lm` or `T`
 * when SSL finishes. Those callbacks step a small state machine. It runs from proxy negotiation to
 * `OnTunnelReady`, then to `CompleteConnection`, then through optional SSL to `lG`, which marks
 * the connection connected and fires events. Shared state (`connState`, `proxyStep`, `cks`) is
 * guarded by the lock object `base.e`. Event methods hand work to the `dispatcher` when `base.G`
 * names a thread other than the current one, and then wait in `FT` for it to finish.
 */
using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Net.NetworkInformation;
using nsoftware.Sys.Internal.Public;
namespace rro150C
{
    /// <summary>
    /// Holds connection, proxy and SSL settings and drives the connect sequence. Events go to the
    /// owner when the owner implements `WYK` or `Wxd`.
    /// </summary>
    internal class WrA : WSu, WrN, Wxd
    {
        /// <summary>
        /// Values of `connState`. `lG` moves it to connected or disconnected, `lU` to disconnected,
        /// and `d` to connecting or disconnecting.
        /// </summary>
        private const int StateDisconnected = 0;
        private const int StateConnecting = 1;
        private const int StateConnected = 2;
        private const int StateDisconnecting = 3;

        /// <summary>
        /// Indexed directly by the SOCKS5 reply code, so entry 0 is a blank placeholder and codes
        /// above 8 fall outside the table.
        /// </summary>
        private static string[] socks5Errors;
        /// <summary>
        /// Indexed by the SOCKS4 reply code minus 90, so codes 91 to 93 map to entries 1 to 3.
        /// </summary>
        private static string[] socks4Errors;
        private bool singleLineMode;
        /// <summary>
        /// Trusted-certificate data equal to these bytes makes `G` accept any server certificate.
        /// </summary>
        private static byte[] anyCertificateMarker;
        private int connState = StateDisconnected;
        /// <summary>
        /// Progress through the multi-message proxy handshakes. `ReadAuthProxyReply` uses values 1
        /// to 5 and `ReadSocks5Reply` uses 1 to 4. `d` resets it to 0 on each connect.
        /// </summary>
        private int proxyStep = 0;
        /// <summary>
        /// 1 when `d` was called blocking, 2 otherwise. In mode 1, the error paths in `lc` and `h`
        /// force `connState` to disconnected so that the waiting loop in `d` can exit.
        /// </summary>
        private int connectMode = 0;
        private bool acceptData = true;
        private byte[] eolBytes = WSt.K;
        private int maxLineLength = 2048;
        private int remotePort = 0;
        private string remoteHost = "";
        /// <summary>
        /// Local port reported by `RX` while connected. The SOCKS5 bind path fills it with the port
        /// the proxy bound.
        /// </summary>
        protected internal int x = 0;
        /// <summary>
        /// Local host given through `lr`, or the address the SOCKS5 bind path reports. `Rj` returns
        /// it only while connected and non-empty.
        /// </summary>
        protected internal string cjt = "";
        private string boundAddress = "";
        /// <summary>
        /// Transport that owns the socket. Nearly every socket, line-mode and SSL setting is
        /// forwarded to it.
        /// </summary>
        protected internal Wrr e = null;
        protected internal string cju = "";
        private WrK authenticator = null;
        protected internal bool H = false;
        private string kerberosSpn = "";
        /// <summary>
        /// Proxy settings. `U(null)` can set it to null, which is why the firewall branches of `LX`
        /// recreate it before use.
        /// </summary>
        protected internal Wru cjx = new Wru();
        private byte[] firewallData = WSt.K;
        /// <summary>
        /// Collects partial lines for `RF` and for the NTLM/Negotiate proxy replies.
        /// </summary>
        private WuB lineBuffer = new WuB();
        /// <summary>
        /// Holds the HTTP proxy status line while it is still partial, and the proxy's
        /// authentication challenge.
        /// </summary>
        private WuB proxyBuffer = new WuB();
        private int proxyContentLength = 0;
        private int proxyContentRead = 0;
        /// <summary>
        /// Null while the HTTP proxy status line is still being read. After that it holds that line
        /// without its trailing carriage return.
        /// </summary>
        private byte[] proxyStatusLine = WSt.K;
        private bool firewallListener = false;
        private WrH dispatcher = null;
        private bool fireStatusFromMainThread = false;
        private WdA dataSink = null;
        protected internal bool ckf = true;
        private bool pauseOnSingleLine = true;
        private nsoftware.Sys.Internal.Public.SecHandle credentialsHandle = null;
        private WlP serverCertificate = null;
        internal string ckj = "*";
        internal int ckk = 255;
        internal int ckl = 40;
        internal int ckm = 0;
        internal int ckn = 0;
        private object sessionState = null;
        private WYo sslCallback = null;
        public string u = "*";
        private WlP trustedServerCert = null;
        protected internal WlP ckr = null;
        /// <summary>
        /// SSL progress. `RU`, `lJ` and `lU` clear it to 0, and `lm` and `T` set it to 3 once the
        /// handshake has finished. `StartSsl` waits for 3, and `CompleteConnection` treats 1 and 2
        /// as the two phases of start mode 2.
        /// </summary>
        protected internal int cks = 0;
        private int sslStartMode = 3;
        /// <summary>
        /// Effective SSL start mode for the current connect, computed by `LO` from `sslStartMode`.
        /// </summary>
        protected internal int cku = 3;
        private bool sslClientMode = true;
        private bool useDefaultCredentials = false;
        private bool reuseSslSession = false;
        private bool acceptAnyServerCert = false;
        private Wxd certificateHandler = null;
        /// <summary>
        /// Set to null by `RF` to request one line. `h` fills it with the next complete line.
        /// </summary>
        protected internal string cla = "";
        private WYK eventSink = null;
        protected internal bool clc = false;

        /// <summary>
        /// Calls `r` first because `r` sets `clc`, and `clc` decides whether SSL start mode begins
        /// at 0 rather than 3. A non-null socket is an existing connection, so the remote host and
        /// port are read from it.
        /// </summary>
        public WrA(object owner, System.Net.Sockets.Socket socket, object context) : base(context)
        {
            this.r(owner);
            if (clc)
            {
                sslStartMode = 0;
            }

            dispatcher = new WrH(this);
            e = new WrY(this, socket, context);
            if (socket != null)
            {
                remoteHost = WSK.a(socket);
                remotePort = WSK.k(socket);
            }
        }

        /// <summary>
        /// Keeps the owner as event sink and as certificate handler when it implements the matching
        /// interface. An owner that implements neither leaves both null, and the event methods then
        /// do nothing.
        /// </summary>
        public virtual void r(object owner)
        {
            if (owner is WYK)
            {
                eventSink = (WYK)owner;
            }

            if (owner is Wxd)
            {
                certificateHandler = (Wxd)owner;
            }

            clc = owner is Wxd;
        }

        /// <summary>
        /// Frees the SSL credential handle and then closes the connection before the base class
        /// disposes. Close errors are swallowed so that disposal always reaches the base call. The
        /// `base.o` check skips this work when it is already set.
        /// </summary>
        public override void LR(bool disposing)
        {
            if (disposing && !base.o)
            {
                this.RM();
                try
                {
                    this.d(false, false);
                }
                catch (System.Exception)
                {
                }
            }

            base.LR(disposing);
        }

        /// <summary>
        /// Reads or writes one named setting. When `setting.b()` is true the call is a query and
        /// returns the current value as text. Otherwise it applies the value and returns an empty
        /// string. Names not matched here go to the base class.
        /// </summary>
        protected internal override string LX(WSl setting)
        {
            if (setting.b("Domain"))
            {
                if (setting.b())
                {
                    return cju;
                }

                cju = setting.U();
            }
            else if (setting.b("LocalHost"))
            {
                if (setting.b())
                {
                    return this.Rj();
                }

                this.lr(setting.x());
            }
            else if (setting.b("LocalPort"))
            {
                if (setting.b())
                {
                    return string.Concat(this.RX());
                }

                this.ll(setting.g());
            }
            else if (setting.b("FirewallData"))
            {
                if (setting.b())
                {
                    return WSr.U(this.RC());
                }

                this.s(WSr.ll(setting.U()));
            }
            else if (setting.b("FirewallListener"))
            {
                if (setting.b())
                {
                    return string.Concat(this.Y());
                }

                this.d(setting.d());
            }
            else if (setting.b("SingleLineMode"))
            {
                if (setting.b())
                {
                    return string.Concat(this.b());
                }

                this.J(setting.d());
            }
            else if (setting.b("TcpNoDelay"))
            {
                if (setting.b())
                {
                    return string.Concat(this.RY());
                }

                this.lt(setting.d());
            }
            else if (setting.b("InBufferSize"))
            {
                if (setting.b())
                {
                    return string.Concat(this.Ra());
                }

                this.lW(setting.g());
            }
            else if (setting.b("OutBufferSize"))
            {
                if (setting.b())
                {
                    return string.Concat(this.RW());
                }

                this.la(setting.g());
            }
            else if (setting.b("MaxLineLength"))
            {
                if (setting.b())
                {
                    return string.Concat(this.RD());
                }

                this.lF(setting.g());
            }
            else if (setting.b("UseHTTPPolicyFileMethod"))
            {
                if (setting.b())
                {
                    return string.Concat(this.Rq());
                }

                this.ld(setting.d());
            }
            else if (setting.b("hf13FireConnectionStatusFromMainThread"))
            {
                if (setting.b())
                {
                    return string.Concat(fireStatusFromMainThread);
                }

                fireStatusFromMainThread = setting.d();
            }
            else if (setting.b("HF12FireFromMasterThread"))
            {
                if (setting.b())
                {
                    return string.Concat(base.U());
                }

                base.h(setting.d());
            }
            else if (setting.b("UseIPv6"))
            {
                if (setting.b())
                {
                    return string.Concat(this.T());
                }

                this.p(setting.d());
            }
            else if (setting.b("IgnoreResetErrors"))
            {
                if (setting.b())
                {
                    return string.Concat(e.b());
                }

                e.J(setting.d());
            }
            else if (setting.b("MustUseThreadPool"))
            {
                if (setting.b())
                {
                    return string.Concat(e.cop);
                }

                e.cop = setting.d();
            }
            else if (setting.b("Blocking"))
            {
                if (setting.b())
                {
                    return string.Concat(e.z());
                }

                e.GG(setting.d());
            }
            else if (setting.b("ForceDisconnectOnSSLExpiredContext"))
            {
                if (setting.b())
                {
                    return string.Concat(this.M());
                }

                this.l(setting.d());
            }
            else if (setting.b("CertChainFlags"))
            {
                if (setting.b())
                {
                    return string.Concat(this.ckn);
                }

                this.ckn = setting.g();
            }
            else if (setting.b("GracefullyShutDownSSL"))
            {
                if (setting.b())
                {
                    return string.Concat(e.Rj());
                }

                e.Gl(setting.d());
            }
            else if (setting.b("SSLEnabledCipherSuites"))
            {
                if (setting.b())
                {
                    return this.z();
                }

                this.Y(setting.U());
            }
            else if (setting.b("ReuseSSLSession"))
            {
                if (setting.b())
                {
                    return string.Concat(this.W());
                }

                this.W(setting.d());
            }
            else if (setting.b("SSLProvider"))
            {
                if (setting.b())
                {
                    return this.mI() ?? "";
                }

                this.qS(setting.x());
            }
            else if (setting.b("SSLCipherStrength"))
            {
                if (setting.b())
                {
                    return string.Concat(this.mA());
                }

                this.qK(setting.g());
            }
            else if (setting.b("SSLEnabledProtocols"))
            {
                if (setting.b())
                {
                    return string.Concat(this.mP());
                }

                this.qO(setting.g());
            }
            else if (setting.b("SSLSecurityFlags"))
            {
                if (setting.b())
                {
                    return string.Concat(this.mF());
                }

                this.qH(setting.g());
            }
            else if (setting.b("SSLClientMode"))
            {
                if (setting.b())
                {
                    return string.Concat(this.mZ());
                }

                this.h(setting.d());
            }
            else if (setting.b("UseDefaultCredentials"))
            {
                if (setting.b())
                {
                    return string.Concat(this.LS());
                }

                this.c(setting.d());
            }
            else if (setting.b("AcceptAnyServerCert"))
            {
                if (setting.b())
                {
                    return string.Concat(this.i());
                }

                this.v(setting.d());
            }
            else if (setting.b("FirewallAutoDetect"))
            {
                // The same lazy creation is repeated in each firewall branch, so reading or
                // writing a single field after `U(null)` brings back a default proxy
                // configuration.
                if (cjx == null)
                {
                    cjx = new Wru();
                }

                if (setting.b())
                {
                    return string.Concat(cjx.T());
                }

                cjx.M(setting.d());
            }
            else if (setting.b("FirewallType"))
            {
                if (cjx == null)
                {
                    cjx = new Wru();
                }

                if (setting.b())
                {
                    return string.Concat(cjx.x());
                }

                cjx.k(setting.g());
            }
            else if (setting.b("FirewallHost"))
            {
                if (cjx == null)
                {
                    cjx = new Wru();
                }

                if (setting.b())
                {
                    return cjx.c();
                }

                cjx.T(setting.x());
            }
            else if (setting.b("FirewallPort"))
            {
                if (cjx == null)
                {
                    cjx = new Wru();
                }

                if (setting.b())
                {
                    return string.Concat(cjx.W());
                }

                cjx.l(setting.g());
            }
            else if (setting.b("FirewallUser"))
            {
                if (cjx == null)
                {
                    cjx = new Wru();
                }

                if (setting.b())
                {
                    return cjx.Y();
                }

                cjx.f(setting.x());
            }
            else if (setting.b("FirewallPassword"))
            {
                if (cjx == null)
                {
                    cjx = new Wru();
                }

                if (setting.b())
                {
                    return cjx.k();
                }

                cjx.d(setting.x());
            }
            else if (setting.b("FirewallAuthorization"))
            {
                if (cjx == null)
                {
                    cjx = new Wru();
                }

                if (setting.b())
                {
                    return cjx.Q();
                }

                cjx.W(setting.x());
            }
            else if (setting.b("CloseStreamAfterTransfer"))
            {
                if (setting.b())
                {
                    return string.Concat(this.ckf);
                }

                this.ckf = setting.d();
            }
            else if (setting.b("UseSystemSSPI"))
            {
                if (setting.b())
                {
                    return string.Concat(this.H);
                }

                this.H = setting.d();
            }
            else if (setting.b("KerberosSPN"))
            {
                if (setting.b())
                {
                    return kerberosSpn;
                }

                kerberosSpn = setting.x();
            }
            else
            {
                return base.LX(setting);
            }

            return "";
        }

        internal bool M()
        {
            return e.RC();
        }

        internal void l(bool value)
        {
            e.GW(value);
        }

        public void p(bool value)
        {
            e.U(value);
        }

        public bool T()
        {
            return e.v();
        }

        /// <summary>
        /// Calls `base.b()`, then runs `dispatcher.b()` only when no owner thread `base.G` is set.
        /// </summary>
        internal void U()
        {
            base.b();
            if (base.G == null)
            {
                dispatcher.b();
            }
        }

        /// <summary>
        /// Waits through the base class. Afterwards, if the calling thread is the owner thread
        /// `base.G`, it lets the transport (`e.RF`) and the dispatcher run work queued for this
        /// thread, even when the wait throws.
        /// </summary>
        internal override void Lw(int timeout)
        {
            try
            {
                base.Lw(timeout);
            }
            finally
            {
                if (WSK.Q() == base.G)
                {
                    lock (base.e)
                    {
                        e.RF();
                    }

                    dispatcher.b();
                    Q();
                }
            }
        }

        public bool v()
        {
            return ckf;
        }

        public bool b()
        {
            return singleLineMode;
        }

        /// <summary>
        /// Turning single-line mode on also stops accepting data, because `pauseOnSingleLine`
        /// starts true. The value reaches the transport only while connected. Before that,
        /// `RestoreLineSettings` applies it when the connection completes.
        /// </summary>
        public void J(bool value)
        {
            lock (base.e)
            {
                singleLineMode = value;
                if (value && pauseOnSingleLine)
                {
                    this.le(false);
                }

                if (connState == StateConnected)
                {
                    e.r(value);
                }
            }
        }

        /// <summary>
        /// Listener mode chooses a SOCKS5 BIND instead of CONNECT, so it can only change while no
        /// connection is active or being set up.
        /// </summary>
        public void d(bool value)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected && connState != StateDisconnecting)
                {
                    throw new WSH(211, "Action impossible in control's present state.");
                }

                firewallListener = value;
            }
        }

        public bool Y()
        {
            return firewallListener;
        }

        public string a()
        {
            return kerberosSpn;
        }

        public bool W()
        {
            return reuseSslSession;
        }

        public void W(bool value)
        {
            reuseSslSession = value;
        }

        /// <summary>
        /// Changes are refused while connecting or connected, because `LO` reads this value once at
        /// the start of each connect.
        /// </summary>
        public void a(int mode)
        {
            lock (base.e)
            {
                if (connState == StateConnecting || connState == StateConnected)
                {
                    throw new WSH(212, "Action impossible while connected.");
                }

                sslStartMode = mode;
            }
        }

        public int o()
        {
            return sslStartMode;
        }

        /// <summary>
        /// Mode 0 is treated as mode 1, so SSL still starts at once after the tunnel is ready.
        /// </summary>
        internal virtual void LO()
        {
            cku = sslStartMode == 0 ? 1 : sslStartMode;
        }

        public bool mZ()
        {
            return sslClientMode;
        }

        public void h(bool value)
        {
            sslClientMode = value;
        }

        public bool LS()
        {
            return useDefaultCredentials;
        }

        public void c(bool value)
        {
            useDefaultCredentials = value;
        }

        /// <summary>
        /// True when `WSt.cce` is false. `StartSsl` then builds the SSL engine as `Bdl` instead of
        /// `WYI`.
        /// </summary>
        public bool h()
        {
            return !WSt.cce;
        }

        public WlP n()
        {
            return trustedServerCert;
        }

        public WlP LK()
        {
            return ckr;
        }

        /// <summary>
        /// Null clears the certificate. A non-null certificate must have a private key, and when
        /// `WSt.cce` is set it must also have a non-zero native handle. Otherwise it is rejected
        /// with 223 or 281 before being stored.
        /// </summary>
        public void qj(WlP certificate)
        {
            if (certificate != null)
            {
                if (!certificate.b())
                {
                    throw new WSH(223, "SSLCert must have a private key.");
                }

                if (WSt.cce && certificate.eD() == System.IntPtr.Zero)
                {
                    throw new WSH(281, "SSLCert must have an X509 certificate.");
                }
            }

            ckr = certificate;
        }

        public void qS(string provider)
        {
            lock (base.e)
            {
                u = WSr.r(provider);
            }
        }

        /// <summary>
        /// The default value `"*"` is reported as a fixed provider name. Any other value is
        /// returned as stored.
        /// </summary>
        public string mI()
        {
            if (u.Equals("*"))
            {
                return "Microsoft Unified Security Protocol Provider";
            }

            return u;
        }

        public void v(bool value)
        {
            acceptAnyServerCert = value;
        }

        public bool i()
        {
            return acceptAnyServerCert;
        }

        public virtual void qu(bool value)
        {
        }

        public virtual bool mV()
        {
            return false;
        }

        public void qK(int value)
        {
            ckl = value;
        }

        public int mA()
        {
            return ckl;
        }

        public string z()
        {
            return ckj;
        }

        public void Y(string value)
        {
            ckj = value;
        }

        public void qO(int value)
        {
            ckk = value;
        }

        public int mP()
        {
            return ckk;
        }

        public void qH(int value)
        {
            ckm = value;
        }

        public int mF()
        {
            return ckm;
        }

        /// <summary>
        /// Releases the native credential handle at most once, nulling the field so a second call
        /// does nothing.
        /// </summary>
        internal void RM()
        {
            if (credentialsHandle != null)
            {
                nsoftware.Sys.Internal.Public.SecurityBase.FreeCredentialsHandle(credentialsHandle);
                credentialsHandle = null;
            }
        }

        public virtual void Q(System.Net.Sockets.Socket socket)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected)
                {
                    throw new WSH(211, "Action impossible in control's present state.");
                }

                e.v(socket);
            }
        }

        public void RR()
        {
            lJ(false);
        }

        /// <summary>
        /// Synchronous line read. Setting `cla` to null asks `h` to collect the next complete line.
        /// Receiving is enabled and `GO` is pumped until `cla` is set. If the connection drops
        /// first, it throws the stored error `base.v`, or 32000 when none is stored.
        /// </summary>
        internal string RF()
        {
            if (connState != StateConnected)
            {
                throw new WSH(1117, "Action impossible while not connected.");
            }

            cla = null;
            lineBuffer.o();
            lineBuffer.f(cch.f());
            le(true);
            while (cla == null)
            {
                if (!RP())
                {
                    throw base.v == null ? new WSH(32000, "Connection closed.") : base.v;
                }

                GO();
            }

            return cla;
        }

        public virtual Wru RG()
        {
            return cjx;
        }

        /// <summary>
        /// Stores a clone so the caller's object cannot change settings afterwards. If cloning
        /// throws, the caller's object is used directly. `E(false)` marks the copy as not
        /// connected.
        /// </summary>
        public virtual void U(Wru firewall)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected && connState != StateDisconnecting)
                {
                    throw new WSH(211, "Action impossible in control's present state.");
                }

                if (firewall != null)
                {
                    try
                    {
                        cjx = (Wru)firewall.Clone();
                    }
                    catch (System.Exception)
                    {
                        cjx = firewall;
                    }

                    cjx.E(false);
                }
                else
                {
                    cjx = null;
                }
            }
        }

        public byte[] RC()
        {
            return firewallData;
        }

        /// <summary>
        /// Copies the given range so later changes to the caller's array have no effect. Null
        /// resets the data to `WSt.K`.
        /// </summary>
        public void p(byte[] data, int offset, int length)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected && connState != StateDisconnecting)
                {
                    throw new WSH(211, "Action impossible in control's present state.");
                }

                if (data == null)
                {
                    firewallData = WSt.K;
                }
                else
                {
                    firewallData = new byte[length];
                    Wgd.R(data, offset, firewallData, 0, length);
                }
            }
        }

        public void s(byte[] data)
        {
            p(data, 0, data == null ? 0 : data.Length);
        }

        public virtual void lr(string host)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected && connState != StateDisconnecting)
                {
                    throw new WSH(107, "Cannot change the LocalHost at this time. A connection is in progress.");
                }

                this.cjt = host;
                e.M(WSr.r(host));
            }
        }

        /// <summary>
        /// While connected, a non-empty `cjt` wins over the transport's own value. A SOCKS5 bind
        /// stores the proxy's bound address there.
        /// </summary>
        public virtual string Rj()
        {
            lock (base.e)
            {
                return connState == StateConnected && cjt.Length > 0 ? cjt : e.U();
            }
        }

        public virtual void ll(int port)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected && connState != StateDisconnecting)
                {
                    throw new WSH(106, "Cannot change the LocalPort at this time. A connection is in progress.");
                }

                e.i(port);
            }
        }

        public virtual int RX()
        {
            lock (base.e)
            {
                return connState == StateConnected && this.x != 0 ? this.x : e.a();
            }
        }

        public void lp(string host)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected && connState != StateDisconnecting)
                {
                    throw new WSH(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }

                remoteHost = WSr.r(host);
            }
        }

        public string Re()
        {
            return remoteHost;
        }

        public void lX(int port)
        {
            lock (base.e)
            {
                if (connState != StateDisconnected && connState != StateDisconnecting)
                {
                    throw new WSH(100, "Cannot change the RemotePort at this time. A connection is in progress.");
                }

                remotePort = port;
            }
        }

        public int RT()
        {
            return remotePort;
        }

        internal void RU()
        {
            base.Y();
            cks = 0;
        }

        /// <summary>
        /// A timeout applies when `cci` is positive and no deadline is already running (`base.x` is
        /// 0). In that case `RU` starts one and the `finally` clears it again. When a deadline is
        /// already running, only the SSL counter is reset. The transport connects blocking whenever
        /// `cci` is non-zero.
        /// </summary>
        public void lJ(bool connect)
        {
            lock (base.e)
            {
                bool timed = cci > 0 && base.x == 0L;
                if (connect)
                {
                    if (connState == StateConnecting)
                    {
                        throw new WSH(1105, "Already connecting. If you want to reconnect, close the current connection first.");
                    }

                    if (connState == StateConnected)
                    {
                        throw new WSH(104, "Already connected. If you want to reconnect, close the current connection first.");
                    }

                    if (timed)
                    {
                        RU();
                    }
                    else
                    {
                        cks = 0;
                    }
                }

                try
                {
                    d(connect, cci != 0);
                }
                finally
                {
                    if (timed)
                    {
                        base.x = 0L;
                        if (C)
                        {
                            U();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On connect, it resolves the proxy, points the transport at the proxy or at the remote
        /// host, resets negotiation state, and starts the socket. On disconnect from the
        /// disconnected state, it only tells the transport to close. In blocking mode it pumps `GO`
        /// until a callback moves `connState` away from the value it had when the transport call
        /// returned.
        /// </summary>
        internal void d(bool connect, bool blocking)
        {
            if (connect)
            {
                LO();
                // Auto-detection runs only when not yet connected and only when the proxy
                // configuration asks for it.
                if (!RP() && cjx != null && cjx.T())
                {
                    DetectProxySettings();
                }

                // Any non-zero firewall type means the socket goes to the proxy. The real target,
                // `remoteHost` and `remotePort`, is then named inside the proxy handshake.
                if (cjx != null && cjx.x() != 0)
                {
                    e.W(cjx.c());
                    e.T(cjx.W());
                }
                else
                {
                    e.W(remoteHost);
                    e.T(remotePort);
                }

                connState = StateConnecting;
                proxyStep = 0;
                lineBuffer.o();
                // Clears any stored error from a previous attempt, because many callbacks return
                // early while `base.v` is set.
                this.E(null);
                e.Gq(true);
            }
            else
            {
                if (connState == StateDisconnected)
                {
                    e.b(false, false);
                    return;
                }

                connState = StateDisconnecting;
            }

            connectMode = blocking ? 1 : 2;
            int startState = connState;
            try
            {
                e.b(connect, blocking);
            }
            catch (WSH)
            {
                connState = StateDisconnected;
                throw;
            }

            if (connectMode == 1)
            {
                // For example, a connect enters here in the connecting state and leaves once `lG`
                // sets connected or disconnected. An error while pumping closes the socket and is
                // rethrown.
                while (startState == connState)
                {
                    try
                    {
                        GO();
                    }
                    catch (WSH)
                    {
                        connState = StateDisconnected;
                        e.b(false, false);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Reads proxy entries separated by ';' and keeps the host and port of the last one that
        /// starts with "socks=" and contains a colon. For example, "socks=proxyhost:1080" gives
        /// host "proxyhost" and port 1080, and selects firewall type 3. A non-numeric port makes
        /// `int.Parse` throw out of the connect call.
        /// </summary>
        private void DetectProxySettings()
        {
            if (!WrZ.b())
            {
                return;
            }

            Wgu entries = new Wgu(WrZ.z(), ";");
            string host = "";
            int port = -1;
            while (entries.M())
            {
                string entry = entries.a();
                int equalsIndex = entry.IndexOf("=");
                int colonIndex = entry.IndexOf(":");
                if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("socks="))
                {
                    host = WSr.l(entry, equalsIndex + 1, colonIndex);
                    port = int.Parse(WSr.AP(entry, colonIndex + 1));
                }
            }

            if (host.Length > 0 && port > -1)
            {
                cjx.T(host);
                cjx.l(port);
                cjx.k(3);
            }
        }

        public bool RP()
        {
            return connState == StateConnected;
        }

        /// <summary>
        /// Only pushed to the transport while connected. During negotiation this class turns
        /// receiving on and off itself, and `CompleteConnection` reapplies the stored flag at the
        /// end.
        /// </summary>
        public void le(bool accept)
        {
            lock (base.e)
            {
                acceptData = accept;
                if (connState == StateConnected)
                {
                    e.Gq(accept);
                }
            }
        }

        public bool RK()
        {
            return acceptData;
        }

        public byte[] Rb()
        {
            return eolBytes;
        }

        /// <summary>
        /// Disconnect helper for overriding classes. It ignores `WSH` failures.
        /// </summary>
        protected internal virtual void RL()
        {
            try
            {
                d(false, false);
            }
            catch (WSH)
            {
            }
        }

        /// <summary>
        /// Null or zero-length data returns at once without checking the state. Otherwise the send
        /// is bounded by the same one-shot deadline logic as `lJ`.
        /// </summary>
        public virtual void o(byte[] data, int offset, int length)
        {
            if (data == null || length == 0)
            {
                return;
            }

            lock (base.e)
            {
                if (connState != StateConnected)
                {
                    throw new WSH(1117, "Action impossible while not connected.");
                }

                bool timed = cci > 0 && base.x == 0L;
                if (timed)
                {
                    this.RU();
                }

                try
                {
                    e.i(data, offset, length);
                }
                finally
                {
                    if (timed)
                    {
                        base.x = 0L;
                        if (C)
                        {
                            U();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the data into chunks of at most `chunkSize` and checks the connection before each
        /// one. For example, 150000 bytes at 65536 go out as 65536, 65536 and 18928.
        /// </summary>
        internal void h(byte[] data, int offset, int length, int mode, int chunkSize)
        {
            lock (base.e)
            {
                while (length > 0)
                {
                    if (connState != StateConnected)
                    {
                        throw new WSH(1117, "Action impossible while not connected.");
                    }

                    int chunk = length > chunkSize ? chunkSize : length;
                    e.V(data, offset, chunk, mode);
                    offset += chunk;
                    length -= chunk;
                }
            }
        }

        internal void n(byte[] data, int mode)
        {
            h(data, 0, data.Length, mode, 65536);
        }

        internal void a(byte[] data, int offset, int length, int mode)
        {
            h(data, offset, length, mode, 65536);
        }

        public void lF(int length)
        {
            lock (base.e)
            {
                maxLineLength = length;
                e.k(length);
            }
        }

        public int RD()
        {
            return maxLineLength;
        }

        public bool Rq()
        {
            return e.Y();
        }

        public void ld(bool value)
        {
            lock (base.e)
            {
                e.b(value);
            }
        }

        public void lt(bool value)
        {
            lock (base.e)
            {
                e.z(value);
            }
        }

        public bool RY()
        {
            return e.h();
        }

        public virtual void lW(int size)
        {
            lock (base.e)
            {
                e.Y(size);
            }
        }

        public int Ra()
        {
            return e.W();
        }

        public virtual void la(int size)
        {
            lock (base.e)
            {
                e.s(size);
            }
        }

        public int RW()
        {
            return e.o();
        }

        /// <summary>
        /// After the base class takes the timeout, any positive value switches the transport to
        /// blocking, and zero switches it off.
        /// </summary>
        public override void LC(int timeout)
        {
            base.LC(timeout);
            e.GG((timeout > 0));
        }

        /// <summary>
        /// Builds an HTTP CONNECT request line, with a Basic proxy-authorization header when
        /// `FirewallAuthorization` is non-empty. `firewallData` goes after these and before
        /// `WSt.w`, so it lands inside the request's header block.
        /// </summary>
        private void SendHttpConnect()
        {
            string request = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n";
            string authorization = cjx.Q();
            if (authorization.Length > 0)
            {
                request = request + "Proxy-Authorization: Basic " + authorization + "\r\n";
            }

            e.Ge(WSr.ll(request));
            if (firewallData.Length > 0)
            {
                e.Ge(firewallData);
            }

            e.Ge(WSt.w);
        }

        /// <summary>
        /// Until the status line is complete, pieces are buffered in `proxyBuffer`. The first full
        /// line becomes `proxyStatusLine`, with a trailing carriage return (13) dropped. Later
        /// header lines are ignored until an empty line, or one starting with a carriage return,
        /// ends the reply. The status is then checked.
        /// </summary>
        private void ReadHttpProxyReply(byte[] data, bool lineEnd)
        {
            if (proxyStatusLine == null)
            {
                if (lineEnd)
                {
                    proxyBuffer.h(data, 0, data.Length);
                    int length = proxyBuffer.f();
                    if (proxyBuffer.o(length - 1) == 13)
                    {
                        length--;
                    }

                    proxyStatusLine = proxyBuffer.l(0, length);
                }
                else
                {
                    proxyBuffer.Y(data);
                }
            }
            else if (lineEnd && (data.Length == 0 || data[0] == 13))
            {
                try
                {
                    // Index 9 is the first digit of the status code in a reply like "HTTP/1.0 200
                    // Connection established"; 50 is '2'. A status line shorter than ten bytes
                    // throws here, and the catch turns that into the same firewall error.
                    if (proxyStatusLine[9] == 50)
                    {
                        OnTunnelReady();
                    }
                    else
                    {
                        throw new WSH(118, "Firewall error. " + WSr.U(proxyStatusLine) + ".");
                    }
                }
                catch (System.Exception)
                {
                    throw new WSH(118, "Firewall error. " + WSr.U(proxyStatusLine) + ".");
                }
            }
        }

        /// <summary>
        /// Firewall type 4 selects NTLM. Type 5, the only other type routed to
        /// `ReadAuthProxyReply`, selects Negotiate.
        /// </summary>
        private string GetAuthScheme()
        {
            return cjx.x() == 4 ? "NTLM" : "Negotiate";
        }

        /// <summary>
        /// Creates the authenticator on first use and honours `UseSystemSSPI` (`H`). The challenge
        /// text is converted through `WSr.lp` and `WSr.J`, and the response through `WSr.d` and
        /// `WSr.s`. CR/LF pairs are then removed so the token fits on one header line. A null
        /// response gives an empty string, and any failure is rethrown as `WSH` code 0.
        /// </summary>
        internal string A(string scheme, string user, string password, string host, string challenge)
        {
            if (authenticator == null)
            {
                authenticator = new WrK(false, H);
            }

            try
            {
                byte[] challengeBytes = WSr.J(WSr.lp(challenge));
                byte[] response = authenticator.b(scheme, user, cju, password, host, challengeBytes);
                if (response == null)
                {
                    return "";
                }

                string encoded = WSr.s(WSr.d(response));
                return encoded.Replace("\r\n", "");
            }
            catch (System.Exception ex)
            {
                throw new WSH(0, WSH.r(ex));
            }
        }

        /// <summary>
        /// First leg of the NTLM/Negotiate exchange: a token made with an empty challenge, sent in
        /// a CONNECT that ends its headers with a blank line. Here `firewallData` follows that
        /// blank line rather than sitting among the headers.
        /// </summary>
        private void SendAuthenticatedConnect()
        {
            string token = A(GetAuthScheme(), cjx.Y(), cjx.k(), Re(), "");
            string request = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + token + "\r\nProxy-Connection: Keep-Alive\r\n\r\n";
            e.Ge(WSr.ll(request));
            if (firewallData.Length > 0)
            {
                e.Ge(firewallData);
            }

            proxyStep = 1;
        }

        /// <summary>
        /// Walks the proxy's replies line by line. Step 1 expects a 401 or 407 challenge status.
        /// Step 2 reads headers. Step 3 counts body bytes and then sends the second CONNECT with
        /// the answered challenge. Step 4 expects a 2xx status. Step 5 skips headers until the
        /// blank line that opens the tunnel.
        /// </summary>
        private void ReadAuthProxyReply(byte[] data, bool lineEnd)
        {
            lineBuffer.Y(data);
            if (!lineEnd)
            {
                return;
            }

            string line;
            int firstSpace, secondSpace;
            string code, reason;
            switch (proxyStep)
            {
                case 1:
                    line = lineBuffer.U();
                    firstSpace = line.IndexOf(' ');
                    secondSpace = line.IndexOf(' ', firstSpace + 1);
                    // The status code is the text between the first and second spaces, and the
                    // reason is what follows the second space.
                    code = WgZ.o(line, firstSpace + 1, secondSpace);
                    reason = WgZ.a(line, secondSpace + 1);
                    int status = int.Parse(code);
                    // Any status other than a challenge closes the socket, fires the error event
                    // with the raw line, and throws.
                    if (status != 401 && status != 407)
                    {
                        this.d(false, false);
                        this.uL(118, line);
                        throw new WSH(118, "Firewall error: " + status + " " + reason);
                    }

                    lineBuffer.o();
                    proxyStep = 2;
                    break;

                case 2:
                    line = lineBuffer.U();
                    string headerName = WYM.W(line);
                    string headerValue = WYM.l(line);
                    if (WgZ.b(headerName, "Content-Length"))
                    {
                        proxyContentLength = int.Parse(headerValue);
                        proxyContentRead = 0;
                    }
                    else if (WgZ.b(headerName, "Proxy-Authenticate"))
                    {
                        string scheme = GetAuthScheme();
                        if (headerValue.Length > scheme.Length + 1)
                        {
                            // Keeps only the part after "<scheme> ", which is the challenge passed
                            // to `A` in step 3.
                            proxyBuffer.d(WgZ.a(headerValue, scheme.Length + 1));
                        }
                    }

                    if (data.Length == 0)
                    {
                        proxyStep = 3;
                    }

                    lineBuffer.o();
                    // With no body at all, the token is sent at once instead of waiting for data.
                    if (proxyStep == 3 && proxyContentLength == 0)
                    {
                        goto case 3;
                    }

                    break;

                case 3:
                    // Each body line is counted as its length plus 2, for the line ending. When
                    // jumped to from step 2 with no body, the data is empty and this adds 2, which
                    // already reaches a Content-Length of 0.
                    proxyContentRead += data.Length + 2;
                    lineBuffer.o();
                    if (proxyContentRead >= proxyContentLength)
                    {
                        string token = this.A(GetAuthScheme(), cjx.Y(), cjx.k(), Re(), proxyBuffer.U());
                        string request = "CONNECT " + Re() + ":" + RT() + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + token + "\r\nProxy-Connection: Keep-Alive\r\n\r\n";
                        e.Ge(WSr.ll(request));
                        proxyContentRead = proxyContentLength = 0;
                        proxyStep = 4;
                    }

                    break;

                case 4:
                    line = lineBuffer.U();
                    firstSpace = line.IndexOf(' ');
                    secondSpace = line.IndexOf(" ", firstSpace + 1);
                    code = WgZ.o(line, firstSpace + 1, secondSpace);
                    reason = WgZ.a(line, secondSpace + 1);
                    if (code[0] != '2')
                    {
                        this.d(false, false);
                        this.uL(118, proxyBuffer.U());
                        throw new WSH(118, "Firewall error: " + code + " " + reason);
                    }

                    lineBuffer.o();
                    proxyStep = 5;
                    break;

                case 5:
                    lineBuffer.o();
                    if (data.Length == 0)
                    {
                        this.OnTunnelReady();
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds a SOCKS4 CONNECT: version 4, command 1, port high byte then low byte, four IPv4
        /// bytes, the user name, then a terminating zero byte. A host that is not a dotted IPv4
        /// address is first resolved, honouring `UseIPv6`, and `remoteHost` is replaced with the
        /// result. A lookup failure becomes error 118.
        /// </summary>
        private void SendSocks4Connect()
        {
            byte[] address = EncodeSocksAddress(remoteHost);
            if (address[0] != 1)
            {
                try
                {
                    remoteHost = WSK.d(remoteHost, T());
                    address = EncodeSocksAddress(remoteHost);
                }
                catch (System.Exception)
                {
                    throw new WSH(118, "Firewall error. Only resolved ip addresses are accepted.");
                }
            }

            byte[] user = WSr.ll(cjx.Y());
            // Nine fixed bytes: 2 header bytes, 2 port bytes, 4 address bytes and the trailing
            // zero after the user name.
            byte[] request = new byte[user.Length + 9];
            request[0] = 4;
            request[1] = 1;
            request[2] = (byte)(remotePort >> 8);
            request[3] = (byte)(remotePort & 255);
            Wgd.R(address, 1, request, 4, 4);
            Wgd.R(user, 0, request, 8, user.Length);
            request[request.Length - 1] = 0;
            e.Ge(request);
        }

        /// <summary>
        /// Reply byte 1 equal to 90 means the proxy granted the request. Codes 91 to 93 are looked
        /// up in `socks4Errors`. Any other code hits the catch and is reported as "&lt;not
        /// known&gt;".
        /// </summary>
        private void ReadSocks4Reply(byte[] data, bool lineEnd)
        {
            if (data[1] == 90)
            {
                OnTunnelReady();
                return;
            }

            string message;
            try
            {
                message = data[1] + ": " + socks4Errors[data[1] - 90];
            }
            catch (System.Exception)
            {
                message = data[1] + ": <not known>";
            }

            throw new WSH(118, "Firewall error. " + message + ".");
        }

        private void SendSocks4aConnect()
        {
            try
            {
                SendSocks4Connect();
            }
            catch (WSH ex)
            {
                if (ex.a() != 118)
                {
                    throw;
                }

                byte[] user = WSr.ll(cjx.Y());
                byte[] host = EncodeSocksAddress(remoteHost);
                int hostLength = host.Length;
                byte[] request = new byte[8 + user.Length + 1 + (hostLength - 2) + 1];
                request[0] = 4;
                request[1] = 1;
                request[2] = (byte)(remotePort >> 8);
                request[3] = (byte)(remotePort & 255);
                request[4] = 0;
                request[5] = 0;
                request[6] = 0;
                request[7] = 1;
                Wgd.R(user, 0, request, 8, user.Length);
                request[8 + user.Length] = 0;
                Wgd.R(host, 2, request, 9 + user.Length, hostLength - 2);
                request[request.Length - 1] = 0;
                e.Ge(request);
            }
        }

        /// <summary>
        /// Offers two SOCKS5 methods: 0 (no authentication) and 2 (user name and password).
        /// </summary>
        private void SendSocks5Greeting()
        {
            byte[] greeting = new byte[4];
            greeting[0] = 5;
            greeting[1] = 2;
            greeting[2] = 0;
            greeting[3] = 2;
            e.Ge(greeting);
        }

        /// <summary>
        /// User name and password sub-negotiation, version 1. Each field is preceded by its length
        /// in one byte, so each field is limited to what a byte can count.
        /// </summary>
        private void SendSocks5Credentials()
        {
            byte[] user = WSr.ll(cjx.Y());
            byte[] password = WSr.ll(cjx.k());
            byte[] request = new byte[3 + user.Length + password.Length];
            request[0] = 1;
            request[1] = (byte)user.Length;
            Wgd.R(user, 0, request, 2, user.Length);
            request[2 + user.Length] = (byte)password.Length;
            Wgd.R(password, 0, request, 3 + user.Length, password.Length);
            e.Ge(request);
        }

        /// <summary>
        /// A dotted string of up to four numeric parts becomes address type 1 followed by those
        /// bytes. An empty host, a non-numeric part or more than four parts sets the index to 1 or
        /// 6 and falls back to type 3: a length byte followed by the host text. Both SOCKS4 and
        /// SOCKS5 check or copy the leading type byte.
        /// </summary>
        private byte[] EncodeSocksAddress(string host)
        {
            Wgu parts = new Wgu(host, ".");
            byte[] address = new byte[5];
            address[0] = 1;
            int index = 1;
            while (parts.M())
            {
                if (index > 4)
                {
                    index = 6;
                    break;
                }

                try
                {
                    address[index++] = (byte)int.Parse(parts.a());
                }
                catch (System.FormatException)
                {
                    index = 6;
                }
            }

            if (index == 1 || index == 6)
            {
                byte length = (byte)host.Length;
                address = new byte[length + 2];
                address[0] = 3;
                address[1] = length;
                Wgd.R(WSr.ll(host), 0, address, 2, length);
            }

            return address;
        }
        
        /// <summary>
        /// Sets the transport to deliver 5 bytes, which is enough to reach the reply's address type
        /// and the first address byte. Listener mode clears the local and remote endpoints so
        /// `ReadSocks5Address` can fill them from the bind replies.
        /// </summary>
        private void SendSocks5Request()
        {
            boundAddress = null;
            e.k(5);
            if (firewallListener)
            {
                cjt = "";
                this.x = 0;
                remoteHost = "";
                remotePort = 0;
                SendSocks5Bind();
            }
            else
            {
                SendSocks5Connect();
            }
        }
        
        private void SendSocks5Connect()
        {
            byte[] address = EncodeSocksAddress(remoteHost);
            int length = address.Length;
            byte[] request = new byte[length + 5];
            request[0] = 5;
            request[1] = 1;
            request[2] = 0;
            Wgd.R(address, 0, request, 3, length);
            request[3 + length] = (byte)(remotePort >> 8);
            request[4 + length] = (byte)(remotePort & 255);
            e.Ge(request);
        }

        /// <summary>
        /// SOCKS5 command 2 (BIND), with an empty domain-type address and port 0, so the proxy
        /// chooses the endpoint.
        /// </summary>
        private void SendSocks5Bind()
        {
            byte[] address = EncodeSocksAddress("");
            int length = address.Length;
            byte[] request = new byte[length + 5];
            request[0] = 5;
            request[1] = 2;
            request[2] = 0;
            Wgd.R(address, 0, request, 3, length);
            request[3 + length] = 0;
            request[4 + length] = 0;
            e.Ge(request);
        }

        /// <summary>
        /// Uses the address type and the first address byte already read to find how many bytes
        /// remain. IPv4 needs 3 address bytes plus 2 port bytes, making 5. A domain needs its
        /// length byte's value plus 2. IPv6 needs 15 plus 2, making 17. In listener mode the
        /// partial text starts `boundAddress`, and step 4 then reads the rest.
        /// </summary>
        private void ReadSocks5AddressHeader(byte addressType, byte firstByte)
        {
            int remaining;
            string prefix;
            switch (addressType)
            {
                case 1:
                    prefix = (firstByte & 255) + ".";
                    remaining = 5;
                    break;

                case 3:
                    prefix = "";
                    remaining = (byte)(firstByte + 2);
                    break;

                case 4:
                    prefix = WSr.a((int)firstByte) + ":";
                    remaining = 17;
                    break;

                default:
                    throw new WSH(118, "Firewall error. " + WSr.h(proxyStatusLine) + ".");
            }

            if (firewallListener)
            {
                boundAddress = prefix;
            }

            proxyStep = 4;
            e.k(remaining);
        }

        /// <summary>
        /// A null `boundAddress` means a plain CONNECT, so the reply completes the tunnel. For a
        /// bind, the first reply gives the proxy's listening endpoint, stored as `cjt` and `x`, and
        /// waits at step 3 for the second. The second reply gives the peer that connected, stored
        /// as the remote host and port, and opens the tunnel.
        /// </summary>
        private void ReadSocks5Address(byte[] data)
        {
            if (boundAddress == null)
            {
                OnTunnelReady();
                return;
            }

            int port;
            try
            {
                int index;
                if (boundAddress.EndsWith("."))
                {
                    index = 3;
                    boundAddress = boundAddress + (data[0] & 255) + "." + (data[1] & 255) + "." + (data[2] & 255);
                }
                else if (boundAddress.Length == 0)
                {
                    index = data.Length - 2;
                    boundAddress = WSr.o(data, 0, index);
                }
                else
                {
                    for (index = 0; index < 15; index++)
                    {
                        boundAddress += WSr.a((int)data[index]);
                        if (index < 14)
                        {
                            boundAddress += ":";
                        }
                    }
                }

                // The port is big-endian. For example, bytes 0x1F and 0x90 give 8080.
                port = (data[index] & 255) << 8 | data[index + 1] & 255;
            }
            catch (System.Exception)
            {
                throw new WSH(118, "Firewall error. " + WSr.h(proxyStatusLine) + ".");
            }

            if (cjt.Length == 0)
            {
                cjt = boundAddress;
                this.x = port;
                proxyStep = 3;
            }
            else
            {
                remoteHost = boundAddress;
                remotePort = port;
                OnTunnelReady();
            }

            boundAddress = null;
        }

        /// <summary>
        /// Step 1 handles the method choice. 2 sends credentials, 0 goes straight to the request,
        /// and 255 (no acceptable method) or any other value fails. Step 2 checks the credential
        /// status. Step 3 checks the reply code. Step 4 reads the rest of the address.
        /// </summary>
        private void ReadSocks5Reply(byte[] data, bool lineEnd)
        {
            switch (proxyStep)
            {
                case 1:
                    if (data[1] == 2)
                    {
                        proxyStep = 2;
                        SendSocks5Credentials();
                    }
                    else if (data[1] == 0)
                    {
                        proxyStep = 3;
                        SendSocks5Request();
                    }
                    else
                    {
                        if (data[1] == 255)
                        {
                            proxyStep = 0;
                        }

                        throw new WSH(118, "Firewall error. Authentication method not accepted by server.");
                    }

                    break;

                case 2:
                    if (data[1] != 0)
                    {
                        throw new WSH(118, "Firewall error. User " + cjx.Y() + " not accepted.");
                    }

                    proxyStep = 3;
                    SendSocks5Request();
                    break;

                case 3:
                    if (data[1] == 0)
                    {
                        ReadSocks5AddressHeader(data[3], data[4]);
                    }
                    else
                    {
                        string message;
                        try
                        {
                            message = data[1] + ": " + socks5Errors[(int)data[1]];
                        }
                        catch (System.Exception)
                        {
                            message = data[1] + ": Unassigned";
                        }

                        throw new WSH(118, "Firewall error." + message + ".");
                    }

                    break;

                case 4:
                    ReadSocks5Address(data);
                    break;
            }
        }

        /// <summary>
        /// Proxy negotiation overrides the transport's terminator, line length and line mode. This
        /// puts the user's values back before data is handed to the application.
        /// </summary>
        private void RestoreLineSettings()
        {
            e.x(eolBytes);
            e.k(maxLineLength);
            e.r(singleLineMode);
        }

        /// <summary>
        /// Called when the socket connect finishes. An error is reported as a failed connection.
        /// Otherwise, with no proxy the tunnel is ready at once. With a proxy, the transport is set
        /// to the framing that proxy's first reply needs, and the first request is sent.
        /// </summary>
        internal void lc(WSH error)
        {
            if (error != null)
            {
                M("Remote host disconnected.", error);
                this.E(error);
                lG(error);
                return;
            }

            Gh();
            try
            {
                if (cjx == null || cjx.x() == 0)
                {
                    OnTunnelReady();
                }
                else
                {
                    e.r(false);
                    switch (cjx.x())
                    {
                        case 1:
                            e.x(WSt.H);
                            proxyBuffer.o();
                            proxyStatusLine = null;
                            SendHttpConnect();
                            break;

                        case 4:
                        case 5:
                            e.r(true);
                            proxyBuffer.o();
                            proxyStatusLine = null;
                            SendAuthenticatedConnect();
                            break;

                        case 2:
                            e.x(WSt.K);
                            e.k(8);
                            SendSocks4Connect();
                            break;

                        case 6:
                            e.x(WSt.K);
                            e.k(8);
                            SendSocks4aConnect();
                            break;

                        case 3:
                            proxyStep = 1;
                            e.x(WSt.K);
                            e.k(2);
                            SendSocks5Greeting();
                            break;
                    }
                }
            }
            catch (WSH ex)
            {
                // Failures in the proxy setup are stored rather than thrown, because this runs as
                // a transport callback. The later close then reports the stored error.
                this.E(ex);
                if (connectMode == 1)
                {
                    connState = StateDisconnected;
                }

                try
                {
                    e.b(false, false);
                }
                catch (WSH)
                {
                }
            }
        }

        /// <summary>
        /// Data callback. While an error is stored, all data is dropped. Once connected, data feeds
        /// a pending `RF` line or else the data sink, and always the data event. Before that, it
        /// either drives the active proxy handshake or, with no proxy, waits for the connected
        /// state.
        /// </summary>
        internal void h(byte[] data, bool lineEnd)
        {
            if (base.v != null)
            {
                return;
            }

            if (connState == StateConnected)
            {
                if (cla == null)
                {
                    lineBuffer.Y(data);
                    if (lineEnd)
                    {
                        cla = lineBuffer.J();
                        lineBuffer.o();
                        le(false);
                    }
                }
                else
                {
                    try
                    {
                        if (dataSink != null)
                        {
                            dataSink.mt(data);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        this.E(ex);
                    }
                }

                this.ue(data, lineEnd);
                return;
            }

            try
            {
                if (cjx == null || cjx.x() == 0)
                {
                    object connection = e.M();
                    // Data can arrive before `lG` marks the connection connected. It polls with
                    // `WSK.a(base.e, 100)` while the transport's `M()` object is unchanged and no
                    // disconnect has started, then handles the data again once connected.
                    while (object.ReferenceEquals(connection, e.M()) && connState != StateDisconnecting)
                    {
                        WSK.a(base.e, 100);
                        if (connState == StateConnected)
                        {
                            this.h(data, lineEnd);
                            break;
                        }
                    }
                }
                else
                {
                    switch (cjx.x())
                    {
                        case 1:
                            this.ReadHttpProxyReply(data, lineEnd);
                            break;

                        case 4:
                        case 5:
                            this.ReadAuthProxyReply(data, lineEnd);
                            break;

                        case 2:
                        case 6:
                            this.ReadSocks4Reply(data, lineEnd);
                            break;

                        case 3:
                            this.ReadSocks5Reply(data, lineEnd);
                            break;
                    }
                }
            }
            catch (WSH ex)
            {
                this.E(ex);
                if (connectMode == 1)
                {
                    connState = StateDisconnected;
                }

                try
                {
                    e.b(false, false);
                }
                catch (WSH)
                {
                }
            }
        }

        /// <summary>
        /// Called when the socket closes. A close while still connecting is reported as a failed
        /// connect, with 32000 when no error is stored. A close after connecting is reported as a
        /// disconnect. Nothing is fired when already disconnected.
        /// </summary>
        internal void lv(WSH error)
        {
            if (error != null)
            {
                this.E(error);
            }

            GP();
            cks = 0;
            if (connState == StateConnecting)
            {
                this.lG(base.v == null ? new WSH(32000, "Could not establish connection.") : base.v);
            }
            else if (connState != StateDisconnected)
            {
                lU(base.v);
            }

            if (cjx != null)
            {
                cjx.E(false);
            }
        }

        internal void lB(WSH error)
        {
            if (connState == StateConnected)
            {
                Q(error);
            }
        }

        /// <summary>
        /// Fires `FU`'s event once sending is possible. In SSL start mode 1 that requires `cks` to
        /// be 3, which means the handshake has finished.
        /// </summary>
        internal void Fj()
        {
            bool ready = connState == StateConnected;
            if (sslStartMode == 1)
            {
                ready = cks == 3;
            }

            if (ready)
            {
                FU();
            }
        }

        /// <summary>
        /// Builds the SSL layer, copies the certificate, session, cipher, protocol and reuse
        /// settings into it, and installs it on the transport. The peer name is the remote host in
        /// client mode and the local host in server mode. With a positive timeout, it waits until
        /// the handshake sets `cks` to 3 or the connection state changes. For example, 20 seconds
        /// gives a deadline 20000 ms ahead.
        /// </summary>
        private bool StartSsl(int timeout)
        {
            lock (base.e)
            {
                WYu ssl;
                if (!this.h())
                {
                    ssl = new Bdl(sslClientMode, useDefaultCredentials, this.mA(), this.mI(), this.mF(), reuseSslSession, ckn);
                }
                else
                {
                    ssl = new WYI(sslClientMode);
                }

                ssl.qZ(this);
                ssl.qI(ckr);
                ssl.qy(this.mV());
                ssl.qA(sessionState);
                ssl.qF(sslCallback);
                ssl.qP(ckk);
                ssl.qw(sslClientMode ? Re() : Rj());
                ssl.qV(reuseSslSession);
                ssl.qC(ckj);
                e.GT(ssl);
                try
                {
                    // Starts the transport only if `e.n()` reports it is not already running.
                    if (!e.n())
                    {
                        e.b(true, true);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new WSH(ex);
                }

                if (timeout > 0)
                {
                    long deadline = Wgd.a() + timeout * 1000;
                    int startState = connState;
                    while (cks != 3 && connState == startState)
                    {
                        Lw((int)(deadline - Wgd.a()));
                    }

                    // Only disconnection is treated as failure. Running out of time leaves the
                    // loop to `Lw`, and the method still returns true.
                    if (connState == StateDisconnected)
                    {
                        throw new WSH(32000, "Remote host disconnected during SSL negotiation.");
                    }
                }

                return true;
            }
        }

        private void OnTunnelReady()
        {
            if (cjx != null && cjx.x() != 0)
            {
                M("Firewall connection complete.", null);
            }

            M("Remote host connection complete.", null);
            CompleteConnection();
        }

        /// <summary>
        /// Applies `cku`. Mode 1 starts SSL now. Mode 2 first moves `cks` from 1 to 2 and keeps
        /// receiving, then starts SSL on a later call when `cks` is 2. Any other mode needs no SSL.
        /// When ready, line settings are restored, the connected event fires, and receiving returns
        /// to the user's choice.
        /// </summary>
        private void CompleteConnection()
        {
            try
            {
                e.Gq(false);
                bool ready = true;
                switch (cku)
                {
                    case 1:
                        // Uses `cci` when a deadline is running, and otherwise waits up to 20
                        // seconds.
                        ready = this.StartSsl(base.x != 0L ? cci : 20);
                        break;

                    case 2:
                        if (cks == 1)
                        {
                            cks = 2;
                            e.x(WSt.w);
                            e.Gq(true);
                            return;
                        }

                        if (cks == 2)
                        {
                            ready = this.StartSsl(base.x != 0L ? cci : 20);
                        }

                        break;
                }

                if (ready)
                {
                    RestoreLineSettings();
                    lG(null);
                    e.Gq(acceptData);
                    WSK.J(base.e);
                }
            }
            catch (WSH ex)
            {
                this.E(ex);
                lG(ex);
                try
                {
                    e.b(false, false);
                }
                catch (WSH)
                {
                }
            }
        }

        /// <summary>
        /// Waits after handing work to the dispatcher. It pumps `Lw(20)` until `dispatcher.v()` is
        /// true or an error is stored.
        /// </summary>
        internal void FT()
        {
            WSK.J(base.e);
            while (base.v == null && !dispatcher.v())
            {
                Lw(20);
            }
        }

        public override void mX()
        {
            lock (base.e)
            {
                base.W();
                try
                {
                    this.d(false, false);
                }
                catch (WSH)
                {
                }
            }
        }

        internal void lQ(string message)
        {
            LG(message);
        }

        /// <summary>
        /// Off the owner thread, the message is passed to the dispatcher and this call waits for
        /// it. On the owner thread, it goes straight to the certificate handler.
        /// </summary>
        public virtual void LG(string message)
        {
            if (base.G != null && WSK.Q() != base.G)
            {
                dispatcher.b(message);
                FT();
            }
            else if (certificateHandler != null)
            {
                certificateHandler.LG(message);
            }
        }

        internal void D(byte[] certificate, string subject, string issuer, string details, bool[] accept)
        {
            G(certificate, subject, issuer, details, accept);
        }

        /// <summary>
        /// `accept` is a one-element result array. `AcceptAnyServerCert` forces it true. Otherwise
        /// a trusted certificate decides only when the value is still false: the "*" marker accepts
        /// any, and other data must match the certificate bytes. The owner's handler runs last and
        /// sees, and may change, that decision.
        /// </summary>
        public virtual void G(byte[] certificate, string subject, string issuer, string details, bool[] accept)
        {
            if (base.G != null && WSK.Q() != base.G)
            {
                dispatcher.n(certificate, subject, issuer, details, accept);
                FT();
                return;
            }

            WlP trusted = this.n();
            if (acceptAnyServerCert)
            {
                accept[0] = true;
            }
            else if (trusted != null)
            {
                byte[] trustedData = trusted.x();
                if (!accept[0] && trustedData.Length > 0)
                {
                    if (WSr.AD(trustedData, anyCertificateMarker))
                    {
                        accept[0] = true;
                    }
                    else
                    {
                        accept[0] = WSr.AA(trustedData, certificate);
                    }
                }
            }

            serverCertificate = new WlP(certificate);
            if (certificateHandler != null)
            {
                certificateHandler.G(certificate, subject, issuer, details, accept);
            }
        }

        /// <summary>
        /// SSL handshake result. Success saves the transport's session state so a later handshake
        /// can reuse it. Failure stores the error and disconnects. Setting `cks` to 3 last releases
        /// the wait loop in `StartSsl`.
        /// </summary>
        internal void lm(WSH error)
        {
            if (base.G != null && WSK.Q() != base.G)
            {
                dispatcher.o(error);
                FT();
                return;
            }

            if (error == null)
            {
                M("SSL handshake complete.", base.v);
                sessionState = e.T().LB();
            }
            else
            {
                this.E(error);
                M("SSL connection broken.", base.v);
                try
                {
                    this.d(false, false);
                }
                catch (WSH)
                {
                }
            }

            if (connState == StateConnected || error != null)
            {
                lG(error);
            }

            cks = 3;
        }

        internal void d(WSH error, object ab, object ac)
        {
            if (error != null)
            {
                this.E(error);
                M("SSL connection broken.", base.v);
            }
            else
            {
                M("SSL handshake complete.", base.v);
            }

            T(error, ab, ac, true);
        }

        /// <summary>
        /// Same completion as `lm`, but driven by whether an error is stored. Without one, the
        /// transport is marked ready through `e.Q` and `e.RX`. With one, the connection is closed.
        /// </summary>
        internal void T(WSH error, object ab, object ac, bool ad)
        {
            // Either it marks the stream ready when no error is stored, or it disconnects.
            if (base.v == null)
            {
                e.Q = true;
                e.RX();
            }
            else
            {
                try
                {
                    this.d(false, false);
                }
                catch (WSH)
                {
                }
            }

            if (connState == StateConnected || error != null)
            {
                lG(error);
            }

            cks = 3;
        }

        /// <summary>
        /// Marshals to the owner thread only when `hf13FireConnectionStatusFromMainThread` is on. A
        /// null error is reported as code 0 with "OK".
        /// </summary>
        public void M(string message, WSH error)
        {
            if (fireStatusFromMainThread && base.G != null && WSK.Q() != base.G)
            {
                dispatcher.b(message, error);
                FT();
            }
            else if (error == null)
            {
                I(message, 0, "OK", "");
            }
            else
            {
                I(message, error.a(), error.c(), "");
            }
        }

        /// <summary>
        /// A null error means connected, and anything else means disconnected. The proxy
        /// configuration is told the result. On success through a proxy, `FU`'s event also fires.
        /// </summary>
        public void lG(WSH error)
        {
            if (base.G != null && WSK.Q() != base.G)
            {
                dispatcher.d(error);
                FT();
                return;
            }

            connState = error == null ? StateConnected : StateDisconnected;
            if (cjx != null)
            {
                cjx.E(connState == StateConnected);
            }

            if (error != null)
            {
                this.uB(error.a(), error.c());
            }
            else
            {
                this.uB(0, "OK");
                if (cjx != null && cjx.x() != 0)
                {
                    FU();
                }
            }
        }

        /// <summary>
        /// Resets SSL progress and state before firing the status and disconnected events. Unless
        /// session reuse is on, the credential handle is freed so the next connect acquires a new
        /// one.
        /// </summary>
        public void lU(WSH error)
        {
            if (base.G != null && WSK.Q() != base.G)
            {
                dispatcher.Q(error);
                FT();
                return;
            }

            cks = 0;
            connState = StateDisconnected;
            if (cjx != null)
            {
                cjx.E(false);
            }

            M("Remote host disconnected.", error);
            if (error != null)
            {
                ut(error.a(), error.c());
            }
            else
            {
                ut(0, "OK");
            }

            if (!reuseSslSession)
            {
                RM();
            }
        }

        public virtual void uB(int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.l(code, description);
            }
        }

        public virtual void I(string message, int code, string description, string extra)
        {
            if (eventSink != null)
            {
                eventSink.u(message, code, description);
            }
        }

        public virtual void ue(byte[] data, bool lineEnd)
        {
            if (eventSink != null)
            {
                eventSink.W(data, lineEnd);
            }
        }

        public virtual void uG(int code, byte[] data)
        {
        }

        public override void uL(int code, string message)
        {
            if (eventSink != null)
            {
                eventSink.m(code, message);
            }
        }

        public virtual void FU()
        {
            if (eventSink != null)
            {
                eventSink.M();
            }
        }

        public virtual void ut(int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.r(code, description);
            }
        }

        /// <summary>
        /// Fills the SOCKS reply text tables and the "*" marker used by `G`.
        /// </summary>
        static WrA()
        {
            socks5Errors = new string[]
            {
                "",
                "General SOCKS server failure.",
                "Connection not allowed by ruleset.",
                "Network unreachable.",
                "Host unreachable.",
                "Connection refused.",
                "TTL expired.",
                "Command not supported.",
                "Address type not supported."
            };
            socks4Errors = new string[]
            {
                "",
                "Request rejected or failed.",
                "Request rejected because SOCKS server cannot connect to identd on the client.",
                "Request rejected because the client program and identd report different user-ids."
            };
            anyCertificateMarker = WSr.ll("*");
        }
    }
}
