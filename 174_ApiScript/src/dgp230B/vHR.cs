/*
 * Drives a vQM transport, handles per-database authentication and logs trace lines tagged with the
 * connection id. R calls preOpen to copy settings onto a fresh vQM, opens it when it is not
 * already open, then runs "buildinfo" to store the server version in settings.k. S(database)
 * authenticates at most once per recorded database name, keeping successes in
 * authenticatedDatabases. TH is the single logging path: the trace methods, the version message
 * and authentication failures all go through it.
 */
using System;

namespace dgp230B {
    internal sealed class vHR : vHc, vHN {
        public vHR(MH connectionSettings, yc logger, vTL settings, string connId) {
            this.settings = settings;
            this.authenticatedDatabases = new Psk<string>();
            this.requestId = 0;
            resultSetImpl = new vNN();
            connID = connId;
            this.logger = logger;
            this.connectionSettings = connectionSettings;
        }

        #region Connection

        /// <summary>
        /// Builds a fresh vQM on every call from settings.L and dsp. The dtk and r flags each add a
        /// group of settings, and dtc values of 5 or more add one extra call in each group. The
        /// connection id and logger are attached last.
        /// </summary>
        private void preOpen() {
            this.openImpl = new vQM(this.settings.L, this.settings.dsp);

            if (this.settings.dtk) {
                this.openImpl.X(true);
                this.openImpl.o(this.settings.AL);
                this.openImpl.S(this.settings.dtl);
                this.openImpl.b(this.settings.AA);

                // Authentication
                if (Ga.UG(this.settings.Z) || Ga.uQ("Password", this.settings.Z)) {
                    this.openImpl.W(this.settings.Av);
                }
                this.openImpl.y(this.settings.AJ);

                if (this.settings.dtc >= 5) {
                    this.openImpl.f();
                }

                if (!Ga.UG(this.settings.Ay) && Ga.uQ("PUBLIC_KEY", this.settings.Z)) {
                    this.openImpl.E(this.settings.dtm, this.settings.Ay, this.settings.AE, this.settings.Ax);
                }

                if (!Ga.UG(this.settings.Z)) {
                    this.openImpl.c(this.settings.Z);
                }
            }

            if (this.connectionSettings != null) {
                this.openImpl.U(this.connectionSettings);
            }

            // The "ReduceMemoryAllocation=true" option is added only when dtk is off.
            if (!this.settings.dtk) {
                this.openImpl.E("ReduceMemoryAllocation=true");
            }

            this.openImpl.f(false);
            this.openImpl.D(this.settings.V);

            if (this.settings.r) {
                if (!Ga.UG(this.settings.A)) {
                    this.openImpl.L(this.settings.s, this.settings.A, this.settings.v, this.settings.J);
                }
                this.openImpl.J(this.settings.y);

                this.openImpl.Xo("EXPLICIT");

                if (this.settings.dtc >= 5) {
                    this.openImpl.G();
                }
            } else {
                this.openImpl.Xo("NONE");
            }

            if (!Ga.UG(this.settings.dsq)) {
                this.openImpl.XS(this.settings.dsq);
                this.openImpl.XV(this.settings.P);

                if (!Ga.UG(this.settings.x)) {
                    this.openImpl.Xb(this.settings.x);
                    this.openImpl.XW(this.settings.m);
                }

                // Proxy types map by vkW.U as none→0, tunnel→1, socks4→2 and socks5→3, so "socks5"
                // calls XP(3). Any other value leaves XP uncalled.
                string proxytype = this.settings.w;
                if (vkW.U(proxytype, "none")) {
                    this.openImpl.XP(0);
                } else if (vkW.U(proxytype, "tunnel")) {
                    this.openImpl.XP(1);
                } else if (vkW.U(proxytype, "socks4")) {
                    this.openImpl.XP(2);
                } else if (vkW.U(proxytype, "socks5")) {
                    this.openImpl.XP(3);
                }
            }
            this.openImpl.z(connID);
            this.openImpl.n(logger);
        }

        /// <summary>
        /// If the transport is not already open, Xg(true) is set and R() and a() run according to
        /// dtk and r. A transport that is still closed afterwards throws. resultSetImpl is attached
        /// before readHeader so that the buildinfo reply has a result set to land in.
        /// </summary>
        public void R() {
            this.preOpen();

            if (!this.openImpl.L()) {
                this.openImpl.Xg(true);
                if (this.settings.dtk) {
                    this.openImpl.R();
                }
                if (this.settings.r) {
                    this.openImpl.a();
                }
                if (!this.openImpl.L()) {
                    throw vTO.G("open", "The connection fails.", new object[0]);
                }
            }

            this.openImpl.XU(this.resultSetImpl);

            try {
                readHeader();
            } catch (yR e) {
                if (Ga.uV("readHeader", e.E())) {
                    throw vTO.G(null, "{0} Please try enabling SSL by setting UseSSL=True.", new object[] { e.U() });
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Does nothing before R has created the transport or when the transport is not open.
        /// </summary>
        public void S() {
            if (this.openImpl != null) {
                if (this.openImpl.L()) {
                    this.openImpl.k();
                }
            }
        }

        /// <summary>
        /// The id prefix looks like "[Connection: c1]" for connID "c1". With a null logger the
        /// message is discarded.
        /// </summary>
        public void TH(string message, int level) {
            string connLog = "[Connection: " + connID + "]";
            if (logger != null) {
                // Output the trace/log info.
                logger.Ke(level, connLog, message);
            }
        }

        /// <summary>
        /// Returns the current id and then advances it, wrapping to 0 on reaching int.MaxValue. For
        /// example, 5 returns 5 and stores 6, while MaxValue-1 returns MaxValue-1 and stores 0.
        /// Returned ids therefore stay in 0..MaxValue-1.
        /// </summary>
        public int i() {
            int tempValue, returnValue;
            this.requestId = (tempValue = this.requestId) + 1;
            returnValue = tempValue;
            if (this.requestId == int.MaxValue) {
                this.requestId = 0;
            }
            return returnValue;
        }

        public void q(byte[] buf) {
            if (this.openImpl.L()) {
                this.openImpl.XX(buf);
            } else {
                throw vTO.G("sendMessage", "The connection is not opened.", new object[0]);
            }
        }

        public vNN D() {
            return this.resultSetImpl;
        }

        #endregion

        #region AUTHENTICATION

        /// <summary>
        /// The database used is h if set, else dsr, else vTM.i. Any failure running buildinfo
        /// becomes a yR tagged "readHeader", which R checks for. The version is read from the first
        /// result, and a null version leaves settings.k unchanged.
        /// </summary>
        private void readHeader() {
            string database;
            if (Ga.UG(this.settings.h)) {
                database = this.settings.dsr;
            } else {
                database = this.settings.h;
            }

            if (Ga.UG(database)) {
                database = vTM.i;
            }

            vsG response = null;
            try {
                vLc executor = new vLc(this);
                response = executor.U("buildinfo", new object[] { database });
            } catch (System.Exception e) {
                throw new yR("readHeader", Ga.Ld(e), e);
            }

            vsD result = response.L().xg(0);
            string version = (string) vNW.o<vsD>(vNP.m(result, vNy.Tj(new string[] { "version" }, new string[] { "version" })), "version").dpn;
            if (version != null) {
                this.settings.k = new vTZ(version);
                this.TH(vTO.o("The MongoDB server version is {0}.", new object[] { version }), 2);
            }
        }

        /// <summary>
        /// Linear scan comparing the recorded names with Ga.uQ; the list holds only names that
        /// authenticated successfully.
        /// </summary>
        private bool isAuthenticated(string database) {
            bool hasAuthenticated = false;
            for (int i = 0; i < this.authenticatedDatabases.Ar(); i++) {
                if (Ga.uQ(this.authenticatedDatabases.xg(i), database)) {
                    hasAuthenticated = true;
                    break;
                }
            }
            return hasAuthenticated;
        }

        /// <summary>
        /// Skips authentication entirely when t passes Ga.UG, unless O is "X509". With h set, the
        /// credentials are checked against h and h is recorded. For example, with h "admin",
        /// S("sales") authenticates and records "admin", and a later S("hr") returns early. A
        /// failure records nothing, so the next call tries again.
        /// </summary>
        public void S(string database) {
            if (Ga.UG(this.settings.t) && !Ga.uQ("X509", this.settings.O)) {
                return;
            }

            if (this.isAuthenticated(database)) {
                return;
            }

            string authDatabase;
            if (Ga.UG(this.settings.h)) {
                authDatabase = database;
            } else {
                authDatabase = this.settings.h;
                if (this.isAuthenticated(authDatabase)) {
                    return;
                }
            }
            
            vsN conn = vsN.G(this, this.settings.O);
            vkk messages = new vkk();
            bool result = conn.xB(authDatabase, messages);
            if (result) {
                this.authenticatedDatabases.Add(authDatabase);
            } else {
                // The collected messages are logged at level 1 before throwing, so the reason
                // reaches the log even if the caller catches the exception.
                this.TH(messages.ToString(), 1);
                throw vTO.G("authDatabase", "Failed to authenticate database '{0}', {1}.", new object[] { database, messages.ToString() });
            }
        }

        #endregion

        #region ACCESSORS

        public vTL U() {
            return this.settings;
        }

        public MH p() {
            return this.connectionSettings;
        }

        #endregion

        #region TRACEMESSAGE

        /// <summary>
        /// The trace methods A, B and uI each format their arguments into one line and log it at
        /// level 3 through TH.
        /// </summary>
        public void A(int RequestID, String database, String collection, bool SlaveOK, int NumberToSkip, int numberToReturn) {
            vkk message = new vkk();
            message
            .PV("Query Request: ")
            .PV("RequestID: " + RequestID + ", ")
            .PV("DataBase: " + database + ", ")
            .PV("Collection: " + collection + ", ")
            .PV("SlaveOK: " + SlaveOK + ", ")
            .PV("NumberToSkip: " + NumberToSkip + ", ")
            .PV("numberToReturn: " + numberToReturn);
            this.TH(message.ToString(), 3);
        }

        public void B(int RequestID, String database, String collection, long CursorID, int NumberToReturn) {
            vkk message = new vkk();
            message
            .PV("Query Request More: ")
            .PV("RequestID: " + RequestID + ", ")
            .PV("DataBase: " + database + ", ")
            .PV("Collection: " + collection + ", ")
            .PV("CursorID: " + CursorID + ", ")
            .PV("NumberToReturn: " + NumberToReturn);
            this.TH(message.ToString(), 3);
        }

        public void uI(int requestID, int responseID, long cursorID, int numberReturned) {
            vkk message = new vkk();
            message
            .PV("Query Response: ")
            .PV("RequestId: " + requestID + ", ")
            .PV("ResponseID: " + responseID + ", ")
            .PV("CursorID: " + cursorID + ", ")
            .PV("NumberReturned: " + numberReturned);
            this.TH(message.ToString(), 3);
        }

        #endregion
        #region isConnected

        public bool YF() {
            return this.openImpl.L();
        }

        #endregion



        #region Private Fields

        private readonly vTL settings;
        /// <summary>
        /// S() does not clear this list, so databases recorded before a close still count as
        /// authenticated after R reopens the transport.
        /// </summary>
        private Psk<string> authenticatedDatabases;
        private vQM openImpl;
        /// <summary>
        /// Advanced only by i, and kept within 0..int.MaxValue-1.
        /// </summary>
        private int requestId;
        private yc logger;
        private readonly vNN resultSetImpl;
        private readonly string connID;
        private MH connectionSettings;

        #endregion
    }
}
