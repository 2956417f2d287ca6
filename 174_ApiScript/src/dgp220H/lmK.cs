/*
 * Manages one server connection. v builds and configures a fresh lsb transport from the lNO
 * settings and opens it if needed. It then installs the shared lhr response handler and runs a
 * version handshake that can overwrite settings.q. Afterwards callers take request ids from m,
 * send bytes through S, authenticate per database with L, and log through Al, which prefixes every
 * line with the connection id. Databases that authenticated successfully are kept in a list, so L
 * skips them later.
 */
namespace dgp220H {
    internal sealed class lmK : lmc, lmP {
        private Xma<string> authenticatedDatabases;
        private lsb transport;
        private FD logger;
        private int requestCounter;
        private readonly lhr responseHandler;
        private readonly lNO settings;
        private readonly string connectionId;
        private ba context;
        public lmK(ba b, FD c, lNO d, string f) {
            settings = d;
            authenticatedDatabases = new Xma<string>();
            requestCounter = 0;
            responseHandler = new lhr();
            connectionId = f;
            logger = c;
            this.context = b;
        }
        /// <summary>
        /// Replaces any earlier transport, then applies settings in a fixed order. First comes the
        /// settings.H block, then the optional context and the ReduceMemoryAllocation flag when H
        /// is false. Next the settings.b block selects EXPLICIT or NONE. Proxy settings come last
        /// and apply only when M is non-empty.
        /// </summary>
        private void ConfigureTransport() {
            this.transport = new lsb(settings.h, settings.f);
            if (settings.H) {
                this.transport.Y(true);
                this.transport.L(settings.Gh);
                this.transport.C(settings.dks);
                this.transport.j(settings.GG);
                // B is called when Z is empty or matches "Password" via yh.oC.
                if (yh.bD(settings.Z) || yh.oC("Password", settings.Z)) {
                    this.transport.B(settings.GE);
                }
                this.transport.n(settings.Gc);
                if (settings.dkk >= 5) {
                    this.transport.j();
                }
                if (!yh.bD(settings.Gn) && yh.oC("PUBLIC_KEY", settings.Z)) {
                    this.transport.Y(settings.dkt, settings.Gn, settings.GM, settings.Gr);
                }
                if (!yh.bD(settings.Z)) {
                    this.transport.w(settings.Z);
                }
            }
            if (this.context != null) {
                this.transport.S(this.context);
            }
            if (!settings.H) {
                this.transport.f("ReduceMemoryAllocation=true");
            }
            this.transport.T(false);
            this.transport.X(settings.S);
            if (settings.b) {
                if (!yh.bD(settings.G)) {
                    this.transport.X(settings.D, settings.G, settings.E, settings.c);
                }
                this.transport.G(settings.n);
                this.transport.HV("EXPLICIT");
                if (settings.dkk >= 5) {
                    this.transport.K();
                }
            } else {
                this.transport.HV("NONE");
            }
            if (!yh.bD(settings.M)) {
                this.transport.HH(settings.M);
                this.transport.HS(settings.dkc);
                if (!yh.bD(settings.r)) {
                    this.transport.Hq(settings.r);
                    this.transport.HM(settings.W);
                }
                string proxyType = settings.T;
                // Recognised proxy types map to HY codes as none=0, tunnel=1, socks4=2 and
                // socks5=3. Any other text leaves HY uncalled.
                if (aKX.n(proxyType, "none")) {
                    this.transport.HY(0);
                } else if (aKX.n(proxyType, "tunnel")) {
                    this.transport.HY(1);
                } else if (aKX.n(proxyType, "socks4")) {
                    this.transport.HY(2);
                } else if (aKX.n(proxyType, "socks5")) {
                    this.transport.HY(3);
                }
            }
            this.transport.K(connectionId);
            this.transport.I(logger);
        }
        /// <summary>
        /// Opens only when R is false. It calls Hd(true), then S if H is set and m if b is set. A
        /// second R check turns a transport that is still closed into an exception. The response
        /// handler is installed before ReadServerVersion runs.
        /// </summary>
        public void v() {
            ConfigureTransport();
            if (!this.transport.R()) {
                this.transport.Hd(true);
                if (settings.H) {
                    this.transport.S();
                }
                if (settings.b) {
                    this.transport.m();
                }
                if (!this.transport.R()) {
                    throw lNg.X("open", "The connection fails.", new object[0]);
                }
            }
            this.transport.o(responseHandler);
            try {
                ReadServerVersion();
            } catch (jq ex) {
                if (yh.oe("readHeader", ex.w())) {
                    string message = "{0} Please try enabling SSL by setting UseSSL=True.";
                    object[] args = new object[1];
                    args[0] = ex.B();
                    throw lNg.X(null, message, args);
                }
                throw;
            }
        }
        public void G() {
            if (this.transport != null && this.transport.R()) {
                this.transport.C();
            }
        }
        public void Al(string b, int c) {
            string prefix = "[Connection: " + connectionId + "]";
            if (logger != null) {
                logger.qF(c, prefix, b);
            }
        }
        /// <summary>
        /// Returns the counter, then increments it. The counter resets to 0 when it reaches
        /// int.MaxValue, so ids cycle through 0..MaxValue-1. Example: at MaxValue-1 it returns
        /// MaxValue-1 and leaves 0.
        /// </summary>
        public int m() {
            int requestId = requestCounter++;
            if (requestCounter == int.MaxValue) {
                requestCounter = 0;
            }
            return requestId;
        }
        /// <summary>
        /// Throws instead of writing when R is false.
        /// </summary>
        public void S(byte[] b) {
            if (this.transport.R()) {
                this.transport.p(b);
            } else {
                throw lNg.X("sendMessage", "The connection is not opened.", new object[0]);
            }
        }
        public lhr U() {
            return responseHandler;
        }
        /// <summary>
        /// Takes the database from settings.A, else settings.O, else lND.djz. It chooses the
        /// command form by comparing settings.q with lbe.M and reads one row of version, ok, code
        /// and errmsg. A non-null version replaces settings.q and is logged at level 2.
        /// </summary>
        private void ReadServerVersion() {
            string database;
            if (yh.bD(settings.A)) {
                database = settings.O;
            } else {
                database = settings.A;
            }
            if (yh.bD(database)) {
                database = lND.djz;
            }
            byte[] command = null;
            if (settings.q.v(lbe.M) >= 0) {
                command = lND.I(database);
            } else {
                command = lND.n();
            }
            lhw query = new lhw(database, lND.E, settings.dkd);
            query.L = -1;
            lqO columns = lqO.I("version,ok,code,errmsg", "version,ok,code,errmsg");
            query.e = command;
            lhj reader = new lhj(this, query, new lhm(settings, columns));
            reader.cH();
            string version = (string)reader.Wb(0);
            object[] args;
            if (version != null) {
                settings.q = new lbe(version);
                string versionMessage = "The MongoDB server version is {0}.";
                args = new object[1];
                args[0] = version;
                Al(lNg.I(versionMessage, args), 2);
            }
            // The ok value is turned into text and passed to yh.h with 1 and the invariant
            // culture. Only a result of 0 logs code and errmsg at level 0, and nothing is thrown.
            if (0 == yh.h(string.Concat(reader.Wb(1)), 1, System.Globalization.CultureInfo.InvariantCulture)) {
                string errorMessage = "Error code: [{0}] - \"{1}\".";
                args = new object[2];
                args[0] = reader.Wb(2);
                args[1] = reader.Wb(3);
                Al(lNg.I(errorMessage, args), 0);
            }
            reader.ct();
        }
        private bool IsAuthenticated(string database) {
            for (int i = 0; i < authenticatedDatabases.bc(); i++) {
                if (yh.oC(authenticatedDatabases.Ay(i), database)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs only when settings.y is non-empty or J is X509. With settings.A set, A is the
        /// database authenticated and recorded, so one success covers every later b. Otherwise b
        /// itself is used. A failure logs the details at level 1 and throws without recording
        /// anything, so the next call tries again.
        /// </summary>
        public void L(string b) {
            if (!yh.bD(settings.y) || yh.oC("X509", settings.J)) {
                if (!IsAuthenticated(b)) {
                    string authDatabase;
                    if (yh.bD(settings.A)) {
                        authDatabase = b;
                    } else {
                        authDatabase = settings.A;
                        if (IsAuthenticated(authDatabase)) {
                            return;
                        }
                    }
                    lrs authenticator = lrs.Y(this, settings.J);
                    aKj details = new aKj();
                    bool success = authenticator.Ac(authDatabase, details);
                    if (success) {
                        authenticatedDatabases.Add(authDatabase);
                    } else {
                        Al(details.ToString(), 1);
                        string parameter = "authDatabase";
                        string message = "Failed to authenticate database '{0}', {1}.";
                        object[] args = new object[2];
                        args[0] = b;
                        args[1] = details.ToString();
                        throw lNg.X(parameter, message, args);
                    }
                }
            }
        }
        public lNO j() {
            return settings;
        }
        public ba B() {
            return this.context;
        }
        /// <summary>
        /// Builds a one-line trace of a query request and logs it at level 3. H and qq below do the
        /// same for follow-up requests and responses.
        /// </summary>
        public void g(int b, string c, string d, bool f, int h, int k) {
            aKj message = new aKj();
            message.ys("Query Request: ").ys("RequestID: " + b + ", ").ys("DataBase: " + c + ", ").ys("Collection: " + d + ", ").ys("SlaveOK: " + f + ", ").ys("NumberToSkip: " + h + ", ").ys("numberToReturn: " + k);
            Al(message.ToString(), 3);
        }
        public void H(int b, string c, string d, long f, int h) {
            aKj message = new aKj();
            message.ys("Query Request More: ").ys("RequestID: " + b + ", ").ys("DataBase: " + c + ", ").ys("Collection: " + d + ", ").ys("CursorID: " + f + ", ").ys("NumberToReturn: " + h);
            Al(message.ToString(), 3);
        }
        public void qq(int b, int c, long d, int f) {
            aKj message = new aKj();
            message.ys("Query Response: ").ys("RequestId: " + b + ", ").ys("ResponseID: " + c + ", ").ys("CursorID: " + d + ", ").ys("NumberReturned: " + f);
            Al(message.ToString(), 3);
        }
        /// <summary>
        /// Needs v to have run, because transport is assigned only in ConfigureTransport.
        /// </summary>
        public bool Hs() {
            return this.transport.R();
        }
    }
}
