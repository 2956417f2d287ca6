namespace sno200J {
    /// <summary>
    /// The communication channel object for a hdb session.
    /// </summary>
    internal sealed class VeV : VeR {
        
        /// <summary>
        /// The channel object for socket.
        /// </summary>
        private Vet channel;
        
        /// <summary>
        /// The IP address of the server.
        /// </summary>
        private string host;
        
        /// <summary>
        /// The port number of the server.
        /// </summary>
        private int port;
        
        /// <summary>
        /// The connection property object.
        /// </summary>
        private readonly global::sno200J.VRH properties;
        
        /// <summary>
        /// The current packet session id.
        /// </summary>
        private int packetSessionId = 0;
        
        /// <summary>
        /// The mutex for packet session id.
        /// </summary>
        private readonly object packetSessionIdLock = new object();
        
        /// <summary>
        /// The initial statement id in the current session.
        /// </summary>
        private long initialStatementId = -1;
        
        /// <summary>
        /// The packet object for communication using a hdb.
        /// </summary>
        private VVW packet;
        
        /// <summary>
        /// The log for communication using a hdb.
        /// </summary>
        private global::sno200J.Wp log;
        
        /// <summary>
        /// The pool of raw packet objects used by execute SQL.
        /// </summary>
        private readonly global::sno200J.RGa<global::sno200J.VVH> packetPool = new global::sno200J.RGa<global::sno200J.VVH>();
        
        /// <summary>
        /// The number of raw packet objects created by this session.
        /// </summary>
        private int createdPackets = 0;
        
        /// <summary>
        /// The session ID of connecting database.
        /// </summary>
        private string sessionId;
        
        /// <summary>
        /// The data buffer for execute SQL.
        /// </summary>
        private byte[] executeBuffer;
        
        /// <summary>
        /// Whether the replay connect packet is using current connection.
        /// </summary>
        private bool replayOnCurrentConnection = false;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeV"/> class.
        /// </summary>
        /// <param name="host">The IP address of the server.</param>
        /// <param name="port">The port number of the server.</param>
        /// <param name="properties">The connection property object.</param>
        public VeV(string host, int port, global::sno200J.VRH properties) {
            // The properties object is fixed for the session's lifetime. Host and port are read
            // only when CreateChannel builds a new channel.
            this.properties = properties;
            this.host = host;
            this.port = port;
        }
        
        /// <summary>
        /// Sets the session ID of connecting database.
        /// </summary>
        /// <param name="sessionId">The session ID of connecting database.</param>
        public void D(string sessionId) {
            this.sessionId = sessionId;
        }
        
        /// <summary>
        /// Sets the log for communication using a hdb.
        /// </summary>
        /// <param name="log">The log for communication using a hdb.</param>
        public void u(global::sno200J.Wp log) {
            this.log = log;
        }
        
        /// <summary>
        /// Generate packet session id.
        /// </summary>
        /// <returns>The packet session id.</returns>
        public int A() {
            // The lock makes concurrent callers each receive a distinct id. Post-increment means
            // the first id handed out is 0, then 1, 2 and so on.
            int id;
            lock (this.packetSessionIdLock) {
                id = this.packetSessionId++;
            }
            return id;
        }
        
        /// <summary>
        /// Connect to SAP HANA server.
        /// </summary>
        public void y() {
            // A fresh channel is built on every call, so the settings applied in CreateChannel
            // always reach the socket object that is about to connect.
            this.CreateChannel();
            if (!this.channel.h()) {
                this.channel.Z(this.log);
                if (this.log != null) {
                    this.log.H(5, "", "Connecting to {0}:{1}", new string[] { this.properties.M, this.properties.d + "" });
                }
                // The plain connect runs first. The follow-up call under properties.j (the same
                // flag that enables the secure-shell settings in CreateChannel) runs on top of it.
                this.channel.xk(true);
                if (this.properties.j) {
                    this.channel.S();
                }
                // The connection state is checked again after both steps. A failed connect raises
                // here instead of building a packet object on a closed channel.
                if (this.channel.h()) {
                    if (this.log != null) {
                        this.log.H(5, "", "Connected with{0}:{1}", new string[] { this.properties.M, this.properties.d + "" });
                    }
                }
                else {
                    throw VVe.R("HanaSession", "Unable to connect with {0}:{1}.", new object[] { this.properties.M, this.properties.d + "" });
                }
            }
            // The packet object must exist before NegotiateProtocol, because negotiation sends
            // through it. Both steps run on every call, even when the channel was already
            // connected.
            this.packet = new VVW(this.channel, this.properties.t);
            this.NegotiateProtocol();
        }
        
        /// <summary>
        /// Gets the packet object for communication using a hdb.
        /// </summary>
        /// <returns>The packet object for communication using a hdb.</returns>
        public VVW o() {
            return this.packet;
        }
        
        /// <summary>
        /// Close communication.
        /// </summary>
        public void S() {
            // Closing happens only when a channel exists and is connected, so calling this twice,
            // or before y, does nothing.
            if ((this.channel != null) 
                        && this.channel.h()) {
                this.channel.G();
            }
        }
        
        /// <summary>
        /// Sets the initial statement id in the current session.
        /// </summary>
        /// <param name="statementId">The initial statement id in the current session.</param>
        public void R(long statementId) {
            this.initialStatementId = statementId;
        }
        
        /// <summary>
        /// Gets whether the replay connect packet is using current connection.
        /// </summary>
        /// <returns>
        /// Whether the replay connect packet is using current connection.
        /// </returns>
        public bool f() {
            return this.replayOnCurrentConnection;
        }
        
        /// <summary>
        /// Sets whether the replay connect packet is using current connection.
        /// </summary>
        /// <param name="value">Whether the replay connect packet is using current connection.</param>
        public void P(bool value) {
            this.replayOnCurrentConnection = value;
        }
        
        /// <summary>
        /// Sets the data buffer for execute SQL.
        /// </summary>
        /// <param name="buffer">The data buffer for execute SQL.</param>
        public void b(byte[] buffer) {
            this.executeBuffer = buffer;
        }
        
        /// <summary>
        /// Gets the data buffer for execute SQL.
        /// </summary>
        /// <returns>The data buffer for execute SQL.</returns>
        public byte[] h() {
            return this.executeBuffer;
        }
        
        /// <summary>
        /// Gets the initial statement id in the current session.
        /// </summary>
        /// <returns>The initial statement id in the current session.</returns>
        public long v() {
            return this.initialStatementId;
        }
        
        /// <summary>
        /// Gets the session ID of connecting database.
        /// </summary>
        /// <returns>The session ID of connecting database.</returns>
        public string X() {
            return this.sessionId;
        }
        
        /// <summary>
        /// Gets the Node name of reduce interoperability.
        /// </summary>
        /// <returns>The Node name of reduce interoperability.</returns>
        public uFR<string> u() {
            return this.properties.dem;
        }
        
        /// <summary>
        /// Gets the hdb's connection property object.
        /// </summary>
        /// <returns>The hdb's connection property object.</returns>
        public VRH D() {
            return this.properties;
        }
        
        /// <summary>
        /// Gets the log for communication using a hdb.
        /// </summary>
        /// <returns>The log for communication using a hdb.</returns>
        public Wp Q() {
            return this.log;
        }
        
        /// <summary>
        /// Gets the raw packet object used by execute SQL.
        /// </summary>
        /// <returns>The raw packet object used by execute SQL.</returns>
        public VVH m() {
            // Pooled packets are taken from the end of the pool, so the most recently returned one
            // is reused first.
            lock (this) {
                if (this.packetPool.W() > 0) {
                    return this.packetPool.i((this.packetPool.W() - 1));
                }
            }
            // At most two fresh packets, each sized by properties.y, are created per session.
            // After that a caller waits for K to return one.
            if (this.createdPackets < 2) {
                this.createdPackets++;
                return new VVH(new byte[this.properties.y]);
            }
            // This loop polls the pool once per second and has no time limit. A caller that needs
            // a third packet while two are still held blocks until one is returned through K.
            for (
            ; true;
            ) {
                System.Threading.Thread.Sleep(1000);
                lock (this) {
                    if (this.packetPool.W() > 0) {
                        return this.packetPool.i((this.packetPool.W() - 1));
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects the raw packet object used by executing SQL.
        /// </summary>
        /// <param name="rawPacket">The raw packet object used by executing SQL.</param>
        public void K(VVH rawPacket) {
            // K locks on the same object as m, so a packet added here is seen by the next pool
            // check in m.
            lock (this) {
                try {
                    // An IOException from la is swallowed so the packet still goes back into the
                    // pool. Otherwise callers waiting in m would never receive it.
                    rawPacket.la();
                }
                catch (System.IO.IOException) {
                }
                this.packetPool.Add(rawPacket);
            }
        }
        
        /// <summary>
        /// Generates channel object for connection.
        /// </summary>
        private void CreateChannel() {
            // Steps run in a fixed order: base options, encryption, secure-shell, proxy, and
            // finally the session id.
            this.channel = new Vet(this.host, this.port);
            this.channel.f(false);
            this.channel.R(this.properties.t);
            this.channel.m("ReduceMemoryAllocation=true");
            // When dej is set, encryption runs in AUTOMATIC mode. The extra Q settings are applied
            // only when f is non-empty. Otherwise the mode is NONE.
            if (this.properties.dej) {
                if (Nm.CR(this.properties.f) == false) {
                    this.channel.Q(this.properties.dek, this.properties.f, this.properties.T, this.properties.del);
                }
                this.channel.n(this.properties.s);
                this.channel.xi("AUTOMATIC");
            }
            else {
                this.channel.xi("NONE");
            }
            if (this.properties.j) {
                this.channel.i(true);
                this.channel.A(this.properties.I);
                this.channel.h(this.properties.X);
                this.channel.P(this.properties.e);
                // The deo value is applied when o is empty or matches "Password".
                if (Nm.CR(this.properties.o) 
                            || Nm.Du("Password", this.properties.o)) {
                    this.channel.j(this.properties.deo);
                }
                this.channel.b(this.properties.w);
                // Secure-shell packet logging is enabled only at log level 5 or above.
                if (5 <= this.properties.B) {
                    this.channel.m("LogSSHPackets=true");
                }
                // The public-key settings are applied only when dep is non-empty and o matches
                // "PUBLIC_KEY".
                if ((Nm.CR(this.properties.dep) == false) 
                            && Nm.Du("PUBLIC_KEY", this.properties.o)) {
                    this.channel.u(this.properties.N, this.properties.dep, this.properties.Y, this.properties.q);
                }
                if (Nm.CR(this.properties.o) == false) {
                    this.channel.Q(this.properties.o);
                }
            }
            // Proxy settings apply only when u is non-empty. The user and password pair is set
            // only when J is non-empty.
            if (Nm.CR(this.properties.u) == false) {
                this.channel.xA(this.properties.u);
                this.channel.xw(this.properties.R);
                if (Nm.CR(this.properties.J) == false) {
                    this.channel.xh(this.properties.J);
                    this.channel.xs(this.properties.k);
                }
                string proxyType = this.properties.G;
                // Proxy types map to 0 for none, 1 for tunnel, 2 for socks4 and 3 for socks5. Any
                // other text leaves xP uncalled.
                if (RJp.Q(proxyType, "none")) {
                    this.channel.xP(0);
                }
                else {
                    if (RJp.Q(proxyType, "tunnel")) {
                        this.channel.xP(1);
                    }
                    else {
                        if (RJp.Q(proxyType, "socks4")) {
                            this.channel.xP(2);
                        }
                        else {
                            if (RJp.Q(proxyType, "socks5")) {
                                this.channel.xP(3);
                            }
                        }
                    }
                }
            }
            // The session id is set last and may still be null if D was not called before y.
            this.channel.xV(this.sessionId);
        }
        
        /// <summary>
        /// Sends a packet to negotiates protocol of the DB.
        /// </summary>
        private void NegotiateProtocol() {
            // The negotiation request is a fixed 14-byte block sent through the packet object.
            VeH request = new VeH();
            request.dg(new byte[] {
                        ((byte)(0xff)), 
                        ((byte)(0xff)), 
                        ((byte)(0xff)), 
                        ((byte)(0xff)), 
                        ((byte)(0x04)), 
                        ((byte)(0x00)), 
                        ((byte)(0x14)), 
                        ((byte)(0x04)), 
                        ((byte)(0x00)), 
                        ((byte)(0x01)), 
                        ((byte)(0x00)), 
                        ((byte)(0x01)), 
                        ((byte)(0x01)), 
                        ((byte)(0x01))});
            global::sno200J.VVk reply = new global::sno200J.VVk();
            // The reply object is registered on the channel before the request is written, so the
            // reply has a place to land.
            this.channel.xx(reply);
            this.packet.R(request.lH());
            byte[] replyData = reply.b(8, this.properties.t);
        }
        
        /// <summary>
        /// Gets whether connecting a communication channel.
        /// </summary>
        /// <returns>Whether connecting a communication channel.</returns>
        public bool lN() {
            // Returns false both before the first y and after the channel has been closed.
            return ((this.channel != null) 
                        && this.channel.h());
        }
    }
}
