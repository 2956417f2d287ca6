/*
 * Speaks a binary request/response protocol over an sWI socket, using sqX to build and parse
 * packets. The expected order of calls is: V connects and sends the hello request, P
 * authenticates, and i reads the cluster map into sqP entries. K sends one more request and waits
 * in a mode that tolerates a closed connection, and f shuts the socket. Every request first clears
 * the shared recvBuffer and replaces response. Incoming bytes arrive through HQ, and sqJ hands
 * itself to the socket with socket.r. ReadResponse keeps pumping the socket until response reports
 * a complete packet. sendBuffer is reused for every request because sqX.e clears it after each
 * send.
 */
namespace sybeLio {
    using System;
    using System.Net.Sockets;

    using System.Data.SqlTypes;

    sealed class sqJ : sqr {

        private sWI socket;
        private sYX sendBuffer;
        private sYX recvBuffer;
        private sqX response;
        private string clientName;
        private PT log;

        public sqJ(string clientName, PT log) {
            this.clientName = clientName;
            this.log = log;
            this.sendBuffer = new sYX();
            this.recvBuffer = new sYX();
        }

        /// <summary>
        /// The server certificate defaults to an empty string and is passed on only when SSL is
        /// requested and a value was given. Firewall settings are applied only when FirewallServer
        /// is non-empty. An unparsable port becomes -1 through YK.PU. Credentials are set only when
        /// FirewallUser is given. The type names none, tunnel, socks4 and socks5 map to 0 through
        /// 3, and any other name leaves the type unset.
        /// </summary>
        public void V(string host, int port, bool useSSL, Es connProps) {

            string SSLServerCert = YK.Po(connProps.lI("SSLServerCert"), "");

            socket = new sWI(host, port);
            socket.r(this);
            socket.M(10);
            socket.C(this.clientName);
            socket.w(this.log);
            socket.K("EXPLICIT");
            
            if (useSSL && !YK.ng(SSLServerCert)) {
                socket.t(SSLServerCert);
            }
            socket.O("ReduceMemoryAllocation=1");

            string firewallHost = connProps.lI("FirewallServer");

            if (!YK.ng(firewallHost)) {
                string firewallPort = connProps.lI("FirewallPort");
                string firewallUser = connProps.lI("FirewallUser");
                socket.i(firewallHost);
                socket.a(YK.PU(firewallPort, -1));

                if (!YK.ng(firewallUser)) {
                    string firewallPassword = connProps.lI("FirewallPassword");
                    socket.V(firewallUser);
                    socket.e(firewallPassword);
                    
                }

                string firewallType = connProps.lI("FirewallType");

                if (lIl.f(firewallType, "none")) {
                socket.J(0);
                } else if (lIl.f(firewallType, "tunnel")) {
                socket.J(1);
                } else if (lIl.f(firewallType, "socks4")) {
                socket.J(2);
                } else if (lIl.f(firewallType, "socks5")) {
                socket.J(3);
                }
            }

            socket.L(true);

            // socket.G is called for SSL only after every option above has been set and after
            // socket.L(true).
            if (useSSL) {
                socket.G();
            }

            if (this.log != null) {
                this.log.Qu(2, "[Couchbase|Cloud] ", "Sending HELO request to server");
            }

            this.ResetResponse();
            sqX packet = new sqX(this.sendBuffer);
            packet.X(socket);
            this.ReadResponse(false);
            
            // A non-zero status in the hello reply aborts the connection with the status number in
            // the message.
            if (this.response.J() != 0) {
                throw new Na("Couchbase", "Failed to connect to server: status " + this.response.J());
            }
        }

        /// <summary>
        /// The mechanism list in the reply value is split on spaces, and only PLAIN is accepted.
        /// Without it the method throws before sending any credentials. The reused packet still
        /// writes into sendBuffer, which sqX.e cleared after the previous send.
        /// </summary>
        public void P(Es connProps) {
            string user = connProps.lI("User");
            string password = connProps.lI("Password");

            if (this.log != null) {
                this.log.Qu(2, "[Couchbase|Cloud] ", "Sending SASL LISTMECHS request to server");
            }

            this.ResetResponse();
            sqX packet = new sqX(this.sendBuffer);
            packet.d(socket);
            this.ReadResponse(false);

            if (this.response.J() != 0) {
                throw new Na("Couchbase", "Failed to authenticate to server: status " + this.response.J());
            }

            bool plainSupported = false;

            foreach (string mode in YK.Ij(YK.vo(this.response.w()), ' ')) {
                if (mode.Equals("PLAIN")) {
                    plainSupported = true;
                    break;
                }
            }

            sDY cx;
            byte[] authMode;

            if (plainSupported) {
                cx = new sDG(user, password);
                cx.gD(true);
                authMode = sqX.t;
            } else {
                throw new Na("Couchbase", "Failed to authenticate to server: no mutually supported auth mode");
            }

            // sqlCode starts at 33 so that at least one exchange is made. The first exchange is
            // sent with packet.U and later ones with packet.C, and each reply value becomes the
            // next challenge given to cx.gb. The loop ends when the status is anything other than
            // 33, and only 0 counts as success.
            bool mech = true;
            int sqlCode = 33;
            byte[] challenge = sqX.g;
            byte[] step;

            while (sqlCode == 33) {
                cx.gb(challenge);
                step = cx.pW();

                if (mech) {

                  if (this.log != null) {
                    this.log.Qu(2, "[Couchbase|Cloud] ", "Sending SASL AUTH request to server");
                  }

                  this.ResetResponse();
                  packet.U(socket, authMode, step);
                  this.ReadResponse(false);
                  sqlCode = this.response.J();
                  challenge = this.response.w();
                  mech = false;
                } else {   
                  if (this.log != null) {
                    this.log.Qu(2, "[Couchbase|Cloud] ", "Sending SASL STEP request to server");
                  }

                  this.ResetResponse();
                  packet.C(socket, authMode, step);
                  this.ReadResponse(false);
                  sqlCode = this.response.J();
                  challenge = this.response.w();
                }
            }

            if (sqlCode != 0) {
                throw new Na("Couchbase", "Failed to authenticate to server: credentials rejected");
            }
        }

        /// <summary>
        /// The reply value is decoded to text and parsed. The cursor is then placed on
        /// /json/nodesExt, and its G() count drives a loop that is indexed from 1. A node with an
        /// external alternate hostname takes its values from ./ports. Otherwise ./hostname is used
        /// together with ./services. A node with neither hostname is skipped.
        /// </summary>
        public hWa<sqP> i() {

            if (this.log != null) {
                this.log.Qu(2, "[Couchbase|Cloud] ", "Sending CLUSTERCONFIG request to server");
            }

            this.ResetResponse();

            sqX packet = new sqX(this.sendBuffer);
            packet.w(socket);
            this.ReadResponse(false);
            
            if (this.response.J() != 0) {
                throw new Na("Couchbase", "Failed to get cluster info: status " + this.response.J());
            }

            string json = YK.vo(this.response.w());
            ll jsonobj = new ll();
            jsonobj.p(true);
            jsonobj.C(json);
            jsonobj.I();

            jsonobj.V("/json/nodesExt");

            int count = jsonobj.G();
            hWa<sqP> nodes = new hWa<sqP>();            

            for (int i = 1;i <= count;i ++) {

                jsonobj.V("./[" + i + "]");
                string nodepath = null;
                string hostname = null;

                if (jsonobj.o("./alternateAddresses/external/hostname")) {
                    jsonobj.V("./alternateAddresses/external/hostname");
                    hostname = YK.IR(jsonobj.Y(), true);
                    jsonobj.V("..");
                    nodepath = "./ports";
                } else if (jsonobj.o("./hostname")) {
                    jsonobj.V("./hostname");
                    hostname = YK.IR(jsonobj.Y(), true);
                    jsonobj.V("..");
                    nodepath = "./services";
                }

                if (!YK.ng(hostname)) {
                    sqP nodeinfo = new sqP();
                    nodeinfo.m = hostname;
                    jsonobj.V(nodepath);

                    if (jsonobj.o("")) {
                        jsonobj.V("");
                        nodeinfo.w = YK.IR(jsonobj.Y(), true);
                        jsonobj.V("..");
                    }

                    if (jsonobj.o("")) {
                        jsonobj.V("");
                        nodeinfo.D = YK.IR(jsonobj.Y(), true);
                        jsonobj.V("..");
                    }

                    if (jsonobj.o("")) {
                        jsonobj.V("");
                        nodeinfo.R = YK.IR(jsonobj.Y(), true);
                        jsonobj.V("..");
                    }

                    if (jsonobj.o("./n1qlSSL")) {
                        jsonobj.V("./n1qlSSL");
                        nodeinfo.T = YK.IR(jsonobj.Y(), true);
                        jsonobj.V("..");
                    }

                    if (jsonobj.o("./cbas")) {
                        jsonobj.V("./cbas");
                        nodeinfo.j = YK.IR(jsonobj.Y(), true);
                        jsonobj.V("..");
                    }

                    if (jsonobj.o("./cbasSSL")) {
                        jsonobj.V("./cbasSSL");
                        nodeinfo.k = YK.IR(jsonobj.Y(), true);
                        jsonobj.V("..");
                    }

                    nodes.Add(nodeinfo);
                }

                // The cursor is moved back to the array after each node, so the relative path
                // ./[i] resolves from the same place every time.
                jsonobj.V("/json/nodesExt");
            }

            return nodes;
        }

        public void K() {
            this.ResetResponse();

            sqX packet = new sqX(this.sendBuffer);
            packet.V(socket);
            // Passing true lets the wait end quietly if the server closes the connection instead
            // of replying.
            this.ReadResponse(true);
        }

        public void f() {
            if (this.socket != null) {
                this.socket.r();
                this.socket.d();
            }
        }

        /// <summary>
        /// Must run before each request. Without it, leftover bytes would sit in recvBuffer, and
        /// the old response, already complete, would reject new data.
        /// </summary>
        private void ResetResponse() {
            this.recvBuffer.go();
            this.response = new sqX(this.recvBuffer);
        }

        /// <summary>
        /// Keeps calling socket.a while the packet is incomplete and socket.Y() is true. When
        /// onClose is false, a connection that was lost before completion throws. When it is true,
        /// that case simply returns.
        /// </summary>
        private void ReadResponse(bool onClose) {
            while (!this.response.X() && this.socket.Y()) {
                this.socket.a();
            }

            if (!onClose && !this.socket.Y()) {
                throw new Na("Couchbase", "Connection to cloud cluster was lost");
            }
        }

        /// <summary>
        /// Appends every received chunk to the current response and always returns true.
        /// </summary>
        public bool HQ(byte[] buffer, int offset, int length) {
            this.response.i(buffer, offset, length);
            return true;
        }
    }
}
