/*
 * Accepts and manages server-side client connections. The listen loop inherited from ListenerBase
 * calls IsConnectionAllowed, which checks the client against AllowedClients and the optional
 * ServerCallbacks. It then builds a ClientConnection that copies the server's settings, stores it
 * under a string id and queues it on the thread pool. Callers then address a connection by that id
 * through SendLine, ApplySetting, CloseConnection and DisposeConnection, and events go back out
 * through the callbacks and the optional ConnectionLogger. Removals from Connections and additions
 * to ClosingConnections take the B lock, and Shutdown waits until Connections is empty.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;

namespace DataProviderSettings
{
    sealed class ConnectionServer : ListenerBase
    {
        /// <summary>
        /// uemn is inspected twice. As ServerCallbacks it becomes the event sink; as
        /// ConnectionLogger it becomes Logger, after which mW(false) and mJ(3) are applied and a
        /// ServerException from mJ is ignored. Both references are assigned outside
        /// InitializeDefaults, so Reset keeps them.
        /// </summary>
        public ConnectionServer(object uemn, object eixml) : base(uemn, eixml)
        {
            if (uemn is ServerCallbacks) { callbacks = (ServerCallbacks)uemn; }
            InitializeDefaults();
            if (uemn is ConnectionLogger) { Logger = (ConnectionLogger)uemn; mW(false); try { mJ(3); } catch (ServerException) { } }
        }

        /// <summary>
        /// Restores only the fields InitializeDefaults assigns; allowedClients, idleTimeout,
        /// callbacks and Logger keep their current values.
        /// </summary>
        public override void Reset() { InitializeDefaults(); }

        /// <summary>
        /// Connections, ClosingConnections and SharedState are replaced with new objects, so a
        /// Reset leaves existing connection entries out of the server's tables.
        /// </summary>
        void InitializeDefaults()
        {
            MaxConnections = 100000;
            isShuttingDown = false;
            Enabled = false;
            SharedState = new ConnectionFilter();
            preferredDhGroupBits = 1024;
            Connections = new Hashtable();
            ClosingConnections = new ConnectionIdSet();
            secretKey = SyncBase.p;
            requireAuthentication = false;
            priority = 0;
            connectionTimeout = 0;
            maxLineLength = 2048;
            DK(0);
            if (EnvironmentInfo.k() >= 6) { aF(65536); aL(16384); }
            this.UseDefaultAddress = false;
            this.PreferAnyAddress = true;
        }

        public override void ApplyActiveState(bool isexex)
        {
            // Activating while ((SyncBase)this).Y is false runs a full Shutdown before the base
            // class applies the state.
            if (isexex && !((SyncBase)this).Y) this.Shutdown();
            base.ApplyActiveState(isexex);
        }

        /// <summary>
        /// Bound checked by HasConnectionSlot; the public accessors read and write it under the B
        /// lock.
        /// </summary>
        protected internal int MaxConnections = 100000;
        /// <summary>
        /// Set by the first Shutdown caller so that a concurrent second call returns at once;
        /// cleared when that Shutdown finishes.
        /// </summary>
        bool isShuttingDown = false;
        protected internal bool Enabled = false;
        protected internal ConnectionFilter SharedState = new ConnectionFilter();
        int preferredDhGroupBits = 1024;
        /// <summary>
        /// Keys are connection ids, which are the accepted socket's hash code as text, and values
        /// are ConnectionBase objects.
        /// </summary>
        public Hashtable Connections = new Hashtable();
        /// <summary>
        /// Holds ids closed through CloseConnection with code 0; Shutdown compares its size against
        /// Connections while waiting.
        /// </summary>
        public ConnectionIdSet ClosingConnections = new ConnectionIdSet();
        byte[] secretKey = SyncBase.p;
        bool requireAuthentication = false;
        int priority = 0;
        int connectionTimeout = 0;
        int maxLineLength = 2048;
        int idleTimeout = 0;
        /// <summary>
        /// Comma-separated list read by IsClientAllowed; null, blank or "*" admits every client.
        /// </summary>
        string allowedClients = "*";

        /// <summary>
        /// Appends CRLF to m, passes the text through x.h and hands the result to the connection's
        /// sX. An unknown id makes GetConnection throw ServerException 126.
        /// </summary>
        public void SendLine(object uvkj, string m) { GetConnection(uvkj).sX(((SyncBase)this).x.h(m + "\r\n")); }

        public void Stop() { this.Shutdown(); }
        public void Shutdown()
        {
            // The check and set of isShuttingDown happen under B, so only one caller proceeds. A
            // second caller returns here, before the outer try, and leaves the flag for the first
            // caller's finally to clear. SetActive(false) stops the listener before any connection
            // is closed.
            bool sf = false; object bxah = null; try { Monitor.Enter(bxah = this.B, ref sf); if (isShuttingDown) return; isShuttingDown = true; try { SetActive(false); } catch (ServerException) { } } finally { if (sf) Monitor.Exit(bxah); }
            try
            {
                // Iterates over a clone because closing can remove entries from Connections; the
                // ContainsKey check skips ids already removed during the loop.
                Hashtable dpzm = (Hashtable)Connections.Clone();
                IEnumerator cmt = SocketHelper.L(dpzm);
                while (cmt.MoveNext())
                {
                    object qodr = cmt.Current;
                    if (Connections.ContainsKey(qodr)) GetConnection(qodr).f(false, false);
                }
                // Waits until every closed connection is listed in ClosingConnections or gone.
                while (ClosingConnections.M() < SocketHelper.y(Connections)) { this.GG(); }
                // Entries leave Connections only through CloseConnection with a nonzero code or
                // through DisposeConnection, so this loop spins on GG until those calls have
                // emptied the table.
                while (SocketHelper.y(Connections) > 0) { this.GG(); }
                // Clears leftover ids so that a later activation starts with an empty set.
                ClosingConnections.Clear();
            }
            finally { isShuttingDown = false; }
        }

        public override void SetEnabled(bool tzwd) { Enabled = tzwd; }
        public override bool IsEnabled() { return Enabled; }

        /// <summary>
        /// For each recognised name, a true attribute.R() returns the current value as text.
        /// Otherwise the attribute's value is stored and "" is returned. MaxLineLength and
        /// DefaultMaxLineLength share one field, and unmatched names go to
        /// ListenerBase.ApplySetting.
        /// </summary>
        protected internal override string ApplySetting(ServerOptions attribute)
        {
            if (attribute.n("MaxConnections"))
            {
                if (attribute.R()) return "" + GetMaxConnections();
                else this.SetMaxConnections(attribute.W());
            }
            else if (attribute.n("MaxLineLength") || attribute.n("DefaultMaxLineLength"))
            {
                if (attribute.R()) return "" + GetMaxLineLength();
                else this.SetMaxLineLength(attribute.W());
            }
            else if (attribute.n("PreferredDHGroupBits"))
            {
                if (attribute.R()) return "" + preferredDhGroupBits;
                else preferredDhGroupBits = attribute.W();
            }
            else if (attribute.n("SSLProvider"))
            {
                if (attribute.R()) return Kg() + "";
                else this.DQ(attribute.f());
            }
            else if (attribute.n("SSLCipherStrength"))
            {
                if (attribute.R()) return "" + KN();
                else DF(attribute.W());
            }
            else if (attribute.n("SSLEnabledProtocols"))
            {
                if (attribute.R()) return "" + Ks();
                else Dm(attribute.W());
            }
            else if (attribute.n("SSLEnabledCipherSuites") || attribute.n("DefaultSSLEnabledCipherSuites"))
            {
                // When StringHelper.Ko(attribute.k()) is false, k() is used as a connection id and
                // only that connection's cipher suites are read or written; an unknown id throws
                // ServerException 126. Otherwise the server-wide value is used, which
                // IsConnectionAllowed passes to each new connection through mY.
                if (!StringHelper.Ko(attribute.k()))
                {
                    ClientConnection kn = (ClientConnection)GetConnection(attribute.k());
                    if (attribute.R()) return "" + kn.M();
                    else kn.n(attribute.f());
                }
                else
                {
                    if (attribute.R()) return "" + SP();
                    else mY(attribute.n());
                }
            }
            else if (attribute.n("SSLSecurityFlags"))
            {
                if (attribute.R()) return "" + KH();
                else this.Do(attribute.W());
            }
            else if (attribute.n("SSLClientMode"))
            {
                if (attribute.R()) return "" + Kl();
                else mW(attribute.q());
            }
            else if (attribute.n("KeepAlive"))
            {
                if (attribute.R()) return "" + KK();
                else aI(attribute.q());
            }
            else if (attribute.n("Linger"))
            {
                if (attribute.R()) return "" + KR();
                else aE(attribute.q());
            }
            else if (attribute.n("DefaultConnectionTimeout"))
            {
                if (attribute.R()) return "" + GetConnectionTimeout();
                else SetConnectionTimeout(attribute.W());
            }
            else if (attribute.n("AllowedClients"))
            {
                if (attribute.R()) return "" + GetAllowedClients();
                else this.SetAllowedClients(attribute.f());
            }
            else if (attribute.n("DefaultIdleTimeout"))
            {
                if (attribute.R()) return "" + GetIdleTimeout();
                else SetIdleTimeout(attribute.W());
            }
            else if (attribute.n("IdleTimeout"))
            {
                // This branch has only a per-connection form. When Ko(k()) is true, nothing is
                // read or set and "" is returned; the server-wide value is DefaultIdleTimeout.
                if (!StringHelper.Ko(attribute.k()))
                {
                    ClientConnection kn = (ClientConnection)GetConnection(attribute.k());
                    if (attribute.R()) return "" + ((CounterBase)kn).S();
                    else kn.k(attribute.W());
                }
            }
            else return base.ApplySetting(attribute);
            return "";
        }

        public byte[] GetSecretKey() { return secretKey; }
        public void SetSecretKey(byte[] isexex) { secretKey = isexex; }
        public bool IsRequireAuthentication() { return requireAuthentication; }
        public void SetRequireAuthentication(bool value) { requireAuthentication = value; }
        public string GetAllowedClients() { return allowedClients; }
        public void SetAllowedClients(string ji) { allowedClients = ji; }
        public int GetPriority() { return priority; }
        public void SetPriority(int m2) { priority = m2; dla.eP(m2 > 0); }

        public int GetConnectionTimeout() { return connectionTimeout; }
        public void SetConnectionTimeout(int m2) { connectionTimeout = m2; }
        public int GetIdleTimeout() { return idleTimeout; }
        public void SetIdleTimeout(int m2) { idleTimeout = m2; }
        public int GetMaxLineLength() { return maxLineLength; }
        public void SetMaxLineLength(int m2) { maxLineLength = m2; }

        /// <summary>
        /// Takes no lock itself; RunListenLoop calls it while holding B. With the default of
        /// 100000, 99999 entries still leave a slot, while 100000 do not.
        /// </summary>
        protected internal override bool HasConnectionSlot() { return Connections.Count < MaxConnections; }

        /// <summary>
        /// When activating with SE() true, a null Kt() stops activation with ServerException 282
        /// before the base class creates a socket.
        /// </summary>
        public override void SetActive(bool dzbh)
        {
            if (dzbh && this.SE())
            {
                if (Kt() == null)
                {
                    string msg = "A valid certificate is required before the server can be activated.";
                    throw new ServerException(282, msg);
                }
                ConnectionBase.y(((SyncBase)this).f(), SP());
            }
            base.SetActive(dzbh);
        }

        protected internal override bool IsConnectionAllowed(Socket tovc)
        {
            // The verdict sits in a one-element array so that ValidateConnection's callback can
            // overwrite the IsClientAllowed result; the callback therefore decides last.
            bool[] mek = new bool[] { Connections.Count < MaxConnections }; mek[0] = IsClientAllowed(SocketHelper.R(tovc)); ValidateConnection(SocketHelper.R(tovc), SocketHelper.p(tovc), mek);
            if (mek[0])
            {
                // The socket's hash code as text becomes the id used by Connections, GetConnection
                // and every callback.
                string connectionId = "" + tovc.GetHashCode();
                // Each setting below is copied from the server when the connection is accepted. A
                // new server-wide setting that connections should inherit has to be passed on
                // here.
                ConnectionBase clord = CreateConnection(tovc, connectionId);
                clord.v(false);
                clord.DK(this.GetPriority());
                clord.J(this.GetConnectionTimeout());
                clord.sO(this.GetSecretKey());
                clord.mL(this.IsRequireAuthentication());
                clord.sd(GetMaxLineLength());
                clord.aE(KR());
                clord.@as(Kc());
                clord.av(KE());
                clord.aa(Kv());
                clord.aI(KK());
                clord.aL(Kf());
                clord.aF(KO());
                clord.mF(this.Sn());
                clord.ai(Kz());
                clord.A(((SyncBase)this).E());
                ((SyncBase)clord).W(((SyncBase)this).M());
                ((CounterBase)clord).E(((CounterBase)this).n());
                clord.p(base.W());
                clord.c(X());
                ((SyncBase)clord).E(base.a);
                clord.mr(this.SD());
                clord.DF(KN());
                clord.mY(SP());
                clord.Dm(Ks());
                clord.W(E());
                clord.d(SI());
                clord.X(((ConnectionBase)this).f());
                clord.n(base.O());
                clord.Do(KH());
                clord.mO(this.Sc());
                clord.mJ(this.Sv());
                clord.mr(this.SD());
                clord.mW(false);
                clord.aj(Kt());
                clord.Z(this.SS());
                clord.SetEnabled(IsEnabled());
                clord.mK(this);
                clord.mQ(Sg());
                clord.dmb = preferredDhGroupBits;
                clord.k(GetIdleTimeout());
                clord.mn(SO());
                clord.i(base.n());
                clord.mE(Sl());
                SocketHelper.L(this.Connections, connectionId, clord);
                // The connection's work runs on a thread-pool thread through HandleConnection, so
                // the listen loop goes back to Accept without waiting.
                ThreadPool.QueueUserWorkItem(new WaitCallback(HandleConnection), clord);
            }
            // On false, RunListenLoop shuts down and closes the accepted socket.
            return mek[0];
        }

        protected internal void HandleConnection(object pcto)
        {
            try
            {
                // A culture name that CultureInfo rejects is swallowed by the empty catch, and the
                // thread keeps its current culture.
                if (!StringHelper.Ko(base.W())) System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(base.W());
                if (!StringHelper.Ko(((CounterBase)this).n())) System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(((CounterBase)this).n());
            }
            catch { }
            ClientConnection ehfn = (ClientConnection)pcto;
            object connectionLock = ((SyncBase)ehfn).A();
            // f(true, false) runs under the connection's own lock object from A(), not under the
            // server's B lock.
            bool sf = false; object bxah = null; try { Monitor.Enter(bxah = connectionLock, ref sf); ehfn.f(true, false); } finally { if (sf) Monitor.Exit(bxah); }
        }

        /// <summary>
        /// Every connection receives the server's B object and the one shared SharedState instance.
        /// </summary>
        protected internal ConnectionBase CreateConnection(Socket cfbj, string cp) { ClientConnection rm = new ClientConnection(this, cfbj, ((SyncBase)this).B, cp); rm.mg(SharedState); return rm; }

        public void SetMaxConnections(int m)
        {
            bool sf = false; object bxah = null; try { Monitor.Enter(bxah = this.B, ref sf); MaxConnections = m; } finally { if (sf) Monitor.Exit(bxah); }
        }
        public int GetMaxConnections()
        {
            bool sf = false; object bxah = null; try { Monitor.Enter(bxah = this.B, ref sf); return MaxConnections; } finally { if (sf) Monitor.Exit(bxah); }
        }

        protected internal ConnectionBase GetConnection(object ey)
        {
            // Only the lookup holds B; the null check, which throws ServerException 126, and the
            // cast run after release.
            object fh = null; bool sf = false; object bxah = null; try { Monitor.Enter(bxah = this.B, ref sf); fh = SocketHelper.J(Connections, ey); } finally { if (sf) Monitor.Exit(bxah); }
            if (fh == null) throw new ServerException(126, "Invalid connectionID.");
            ConnectionBase rm = (ConnectionBase)fh;
            return rm;
        }

        public bool HasHostnameCharacters(string nqn)
        {
            if (nqn.Contains(":")) return false;
            for (int i = 0; i < nqn.Length; i++)
            {
                if ((nqn[i] >= 'a' && nqn[i] <= 'z') || (nqn[i] >= 'A' && nqn[i] <= 'Z') || nqn[i] == '-') return true;
            }
            return false;
        }

        public bool IsClientAllowed(string ji)
        {
            if (allowedClients == null || allowedClients.Equals("*") || allowedClients.Trim().Equals("")) return true;

            // Each trimmed entry is tried with HostMatcher.R first. An entry that looks like a
            // host name is then passed to SocketHelper.T, and each string it returns is compared
            // for exact equality with ji.
            string[] entries = StringHelper.Iv(allowedClients, ",");
            for (int i = 0; i < entries.Length; i++)
            {
                string xts = entries[i].Trim();
                if (HostMatcher.R(ji, xts)) return true;
                else if (this.HasHostnameCharacters(xts))
                {
                    string[] addresses = SocketHelper.T(xts);
                    for (int j = 0; j < addresses.Length; j++)
                    {
                        if (addresses[j].ToString().Equals(ji)) return true;
                    }
                }
            }
            return false;
        }

        ServerCallbacks callbacks = null;

        /// <summary>
        /// accept travels as an array so that the callback can change accept[0]; with no callbacks
        /// the value stays as given.
        /// </summary>
        protected internal void ValidateConnection(string ctqfj, int p, bool[] accept) { if (callbacks != null) callbacks.x(ctqfj, p, accept); }

        public void CloseConnection(object sz, int sf, string m)
        {
            if (Connections.ContainsKey(sz))
            {
                bool lk = false; object lo = null;
                // Code 0 records the id in ClosingConnections and leaves it in Connections for
                // DisposeConnection to remove. Any other code removes the entry right after the
                // callback, which runs outside the lock.
                if (sf == 0) try { Monitor.Enter(lo = this.B, ref lk); ClosingConnections.Add(sz); } finally { if (lk) Monitor.Exit(lo); }
                NotifyConnectionClosed((string)sz, sf, m);
                lk = false; try { Monitor.Enter(lo = this.B, ref lk); if (sf != 0 && Connections.ContainsKey(sz)) Connections.Remove(sz); } finally { if (lk) Monitor.Exit(lo); }
            }
        }

        protected internal ConnectionLogger Logger = null;

        protected internal void NotifyConnectionClosed(string schwodcsif, int jd, string wyjc) { if (callbacks != null) callbacks.Y(schwodcsif, jd, wyjc); }

        public void SendData(object arymdj, byte[] syms, bool kmy) { this.NotifyData((string)arymdj, syms, kmy); }

        protected internal void NotifyData(string amd, byte[] wdj, bool wxajk) { if (callbacks != null) callbacks.U(amd, wdj, wxajk); }

        public void DisposeConnection(object connectionId, int code, string description)
        {
            if (Connections.ContainsKey(connectionId))
            {
                // The callback fires first. Then, under B, the id leaves ClosingConnections if
                // present and leaves Connections, which lets Shutdown's wait loops end.
                this.NotifyConnected((string)connectionId, code, description);
                bool sf = false; object bxah = null; try { Monitor.Enter(bxah = this.B, ref sf); if (ClosingConnections.Contains(connectionId)) ClosingConnections.u(connectionId); Connections.Remove(connectionId); } finally { if (sf) Monitor.Exit(bxah); }
            }
        }

        protected internal void NotifyConnected(string dpzm, int code, string description) { if (callbacks != null) callbacks.g(dpzm, code, description); }

        public void NotifyClosed(object connectionId) { NotifyClosedById((string)connectionId); }
        public void NotifyClosedById(string wwno) { if (callbacks != null) callbacks.N(wwno); }
        public void ReportErrorFor(object rpdkd, int m6, string xir) { ReportErrorText((string)rpdkd, m6, xir); }

        /// <summary>
        /// The id prefixes the text: id "7" with "timeout" reaches callbacks as "7: timeout".
        /// </summary>
        protected internal void ReportErrorText(string cpw, int igjsui, string snjwkad) { if (callbacks != null) callbacks.N(cpw, igjsui, cpw + ": " + snjwkad); }

        /// <summary>
        /// Server-level errors use id "0"; for example, the listener's slot error arrives as "0:
        /// Out of connection slots.".
        /// </summary>
        public override void OnError(int errorCode, string wkdlw) { ReportErrorText("0", errorCode, wkdlw); }

        /// <summary>
        /// The logging methods do nothing unless the constructor received a ConnectionLogger.
        /// </summary>
        public void LogMessage(object lerte, string di) { if (Logger != null) Logger.g((string)lerte, di); }

        public void LogData(object mdyszs, byte[] woimd, string snzxiw, string dwass, string pdkd, bool[] dhwgjkd) { if (Logger != null) Logger.C((string)mdyszs, woimd, snzxiw, dwass, pdkd, dhwgjkd); }

        public void LogDetails(object mxdmjdfs, string dtovcn, string xksw, int[] ksjs, string[] lxks, string[] mkeaw, string[] ndmwo) { if (Logger != null) Logger.j((string)mxdmjdfs, dtovcn, xksw, ksjs, lxks, mkeaw, ndmwo); }

        /// <summary>
        /// Ticks a cloned snapshot so that concurrent additions and removals do not disturb
        /// iteration. Only connections whose ((CounterBase)connection).S() is positive are ticked.
        /// </summary>
        internal override void Tick(int mq) { base.Tick(mq); Hashtable snapshot = (Hashtable)Connections.Clone(); IEnumerator keys = SocketHelper.L(snapshot); while (keys.MoveNext()) { object key = keys.Current; ConnectionBase connection = (ConnectionBase)SocketHelper.J(snapshot, key); if (connection != null && ((CounterBase)connection).S() > 0) { connection.Tick(mq); } } }
    }
}
