namespace ruo200u {
    // Summary:
    //     This class is used as the implementation of the connection to a SQLServer
    //     database.
    internal sealed class WYt : WWv, WWH, WYj {
        protected internal WXv djt;

        private lO logger;

        // Summary:
        //     The Object defining how TDS packets are created and understood.
        protected internal WEn djv;

        protected internal readonly WYY djw;

        protected internal short djx;

        protected internal long djy;

        internal WEl djz;

        protected internal readonly string dka;

        private WWR settingsFactory;

        private long uniqueId;

        protected internal Fud<int, string> dkc;

        private WWM authenticationFactory;

        private Rn userConnection;

        protected internal bool K = true;

        protected internal int v = -1;

        private bool reusable = true;

        // Summary:
        //     Creates a new instance of the TDSConnection class.
        public WYt(lO log, WYY settings, string name) {
            this.djw = settings;
            this.djx = (short)0;
            this.djy = settings.K;
            dka = name;
            this.logger = log;
        }

        // Summary:
        //     Associates the given IDbConnection with this connection.
        public void a(Rn connection) {
            userConnection = connection;
        }

        public void Xl(WEl stream) {
            this.djz = stream;
        }

        public void L(WWM factory) {
            this.authenticationFactory = factory;
        }

        // Summary:
        //     Establishes the connection and sets initial settings.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while setting the settings of the
        //     PreparedStatement.
        //
        //   ruo200u.En:
        //     Thrown if a SecurityException or any other exception is encountered while
        //     establishing the connection.
        public void oU() {
            T();
            bool skip = this.djt.T();
            if (!skip) {
                this.djt.Z(logger);
                this.djv = new WEn(this.djw.djg, this.djw.q, this.djw.a, this);
                this.djt.cc(this.djv);
                this.djt.cM(true);
                skip = !this.djw.l;
                if (!skip) {
                    this.djt.e();
                }

                skip = this.djt.T();
                if (!skip) {
                    throw WRn.x("TDSConnection", "The connection fails.");
                }
            }

            try {
                O();
            } catch (WWl ex) {
                throw ex;
            } catch (System.Exception ex) {
                throw new En("Login", ex);
            }
        }

        // Summary:
        //     Creates the TDS objects.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while setting the settings of the
        //     PreparedStatement.
        protected internal void O() {
            this.djz = new WEM(this.djt, this.djv, this.djx, this.djw.djg);
            this.authenticationFactory.S(this.djz);
            this.authenticationFactory.p(this.djv);
            WWn authentication = authenticationFactory.ot();
            authentication.oo();
            bool skip = userConnection.hU() == null;
            if (!skip) {
                userConnection.hU().hA();
            }

            authentication.oX();
            this.djy = this.djw.K;
            this.djv.S(this.djz, this.djy);
        }

        // Summary:
        //     Determines whether or not the connection is already established.
        public bool ok() {
            bool isOpen = om();
            return isOpen;
        }

        // Summary:
        //     Changes the active database.
        //
        // Parameters:
        //   database:
        //     The new active database.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while switching the database.
        public void H(string database) {
            string format = "USE [{0}]";
            WEl stream = this.djz;
            WWR factory = oy();
            string text = format;
            WYW command;
            WFO statement;
            string[] args = new string[]{database == null ? null : database.Replace("]", "]]")};
            command= new WYW(stream, factory, Xz.qm(text, args));
            statement = command.oJ();
            statement.XJ();
            statement.p();
        }

        public void os() {
            bool skip = this.djt == null;
            if (!skip) {
                skip = !this.djt.T();
                if (!skip) {
                    this.djt.Y();
                }

                this.djt = null;
            }
        }

        // Summary:
        //     Returns the current settings of the connection.
        // Returns:
        //     The current settings.
        public WYY oP() {
            WYY settings = this.djw;
            return settings;
        }

        // Summary:
        //     Retrieves the connection's session settings.
        // Returns:
        //     The save session settings.
        public WWR oy() {
            bool lockTaken;
            WWR result;
            bool skip = !(this.settingsFactory == null);
            if (!skip) {
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref lockTaken);
                    skip = !(this.settingsFactory == null);
                    if (!skip) {
                        this.settingsFactory = new WYp(this);
                    }
                } finally {
                    skip = !lockTaken;
                    if (!skip) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }

            result = this.settingsFactory;
            return result;
        }

        // Summary:
        //     Gets the unique id associated with this connection.
        public long S() {
            long id = this.uniqueId;
            return id;
        }

        // Summary:
        //     Sets the unique id associated with this connection.
        public void F(long id) {
            this.uniqueId = id;
        }

        public WEl od() {
            WEl stream = djz;
            return stream;
        }

        // Summary:
        //     Configures the connection with the correct settings.
        protected internal void T() {
            djt = new WXv(djw.L, djw.I);
            this.djt.u(false);
            this.djt.H(this.djw.q);
            this.djt.T("ReduceMemoryAllocation=true");
            string option, proxyType;
            bool skip = !(this.djw.B == null);
            if (!skip) {
            } else {
                FCd<string> options = this.djw.B.L();
                try {
                    while (options.MoveNext()) {
                        option = options.Current;
                        this.djt.T(option);
                    }
                } finally {
                    skip = options == null;
                    if (!skip) {
                        ((global::System.IDisposable)options).Dispose();
                    }
                }
            }

            skip = !this.djw.S;
            if (!skip) {
                skip = Xz.Ho(this.djw.d);
                if (!skip) {
                    this.djt.M(this.djw.dja, this.djw.d, this.djw.djb, this.djw.x);
                }

                this.djt.L(this.djw.G);
            } else {
                this.djt.cq("NONE");
            }

            skip = !this.djw.l;
            if (!skip) {
                this.djt.N(true);
                this.djt.c(this.djw.djc);
                this.djt.q(this.djw.V);
                this.djt.D(this.djw.A);
                skip = !Xz.Ho(this.djw.e) && !Xz.vf("Password", this.djw.e);
                if (!skip) {
                    this.djt.R(this.djw.O);
                }

                this.djt.M(this.djw.z);
                skip = this.djw.h < 5;
                if (!skip) {
                    this.djt.T("LogSSHPackets=true");
                }

                skip = Xz.Ho(this.djw.bs) || !Xz.vf("Public_Key", this.djw.e);
                if (!skip) {
                    this.djt.L(this.djw.djd, this.djw.bs, this.djw.bb, this.djw.bL);

                }

                skip = Xz.Ho(this.djw.e);
                if (!skip) {
                    this.djt.K(this.djw.e);
                }
            }

            skip = Xz.Ho(this.djw.y);
            if (!skip) {
                this.djt.cf(this.djw.y);
                this.djt.cP(this.djw.diz);
                skip = Xz.Ho(this.djw.v);
                if (!skip) {
                    this.djt.cD(this.djw.v);
                    this.djt.cR(this.djw.J);
                }

                proxyType = this.djw.H;
                skip = !FCQ.L(proxyType, "none");
                if (!skip) {
                    this.djt.cy(0);
                } else {
                    skip = !FCQ.L(proxyType, "tunnel");
                    if (!skip) {
                        this.djt.cy(1);
                    } else {
                        skip = !FCQ.L(proxyType, "socks4");
                        if (!skip) {
                            this.djt.cy(2);
                        } else {
                            skip = !FCQ.L(proxyType, "socks5");
                            if (!skip) {
                                this.djt.cy(3);
                            }
                        }
                    }
                }
            }

            this.djt.cN(dka);
        }

        // Summary:
        //     Writes the given string to the appropriate logFile if logging is turned on.
        public void PC(string message, int level) {
            string prefix = "[Connection: " + dka + "]";
            bool skip = logger == null;
            if (!skip) {
                logger.VC(level, prefix, message);
            }
        }

        // Summary:
        //     Sets the "autocommit" mode of the connection.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered setting autocommit.
        public void Xn(bool autoCommit) {
            string sql;
            WYW command;
            WFO statement;
            bool flag = !(autoCommit == this.K);
            if (!flag) {
            } else {
                sql = autoCommit ? "set implicit_transactions off IF @@TRANCOUNT > 0 COMMIT TRAN" : "set implicit_transactions on";
                command = new WYW(this.djz, oy(), sql);
                statement = null;
                try {
                    statement = command.oJ();
                    do {
                        flag = statement.XJ();
                    } while (flag);
                } finally {
                    flag = statement == null;
                    if (!flag) {
                        statement.p();
                    }
                }

                this.K = autoCommit;
            }
        }

        // Summary:
        //     Returns a boolean indicating whether the connection is in "autocommit" mode
        //     or not.
        public bool oA() {
            bool autoCommit = this.K;
            return autoCommit;
        }

        // Summary:
        //     Sets the transaction isolation mode of the connection to the given mode.
        //
        // Parameters:
        //   txnIsolation:
        //     The type of isolation mode.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while setting the isolation mode.
        public void XB(int txnIsolation) {
            bool lockTaken;
            WYW command;
            WFO statement;
            bool flag = !(this.v == txnIsolation);
            if (!flag) {
            } else {
                flag = !(this.dkc == null);
                if (!flag) {
                    lockTaken = false;
                    try {
                        System.Threading.Monitor.Enter(this, ref lockTaken);
                        flag = !(this.dkc == null);
                        if (!flag) {
                            this.dkc = new Fud<int, string>();
                            this.dkc.c(256, "set transaction isolation level read uncommitted");
                            this.dkc.c(4096, "set transaction isolation level read committed");
                            this.dkc.c(65536, "set transaction isolation level repeatable read");
                            this.dkc.c(1048576, "set transaction isolation level serializable");
                        }
                    } finally {
                        flag = !lockTaken;
                        if (!flag) {
                            System.Threading.Monitor.Exit(this);
                        }
                    }
                }

                flag = !this.dkc.ContainsKey(txnIsolation);
                if (!flag) {
                    command = new WYW(djz, oy(), this.dkc.M(txnIsolation));
                    statement = null;
                    try {
                        statement = command.oJ();
                        do {
                            flag = statement.XJ();
                        } while (flag);
                    } finally {
                        flag = statement == null;
                        if (!flag) {
                            statement.p();
                        }
                    }

                    this.v = txnIsolation;
                }
            }
        }

        // Summary:
        //     Retrieves the current transaction isolation level.
        //
        // Returns:
        //     The current transaction isolation level.
        public int on() {
            int level = this.v;
            return level;
        }

        // Summary:
        //     Commits this connection's transactions.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while committing.
        public void oB() {
            WYW command;
            WFO statement;
            bool flag = this.K;
            if (!flag) {
                command = new WYW(this.djz, oy(), "IF @@TRANCOUNT > 0 COMMIT TRAN");
                statement = null;
                try {
                    statement = command.oJ();
                    do {
                        flag = statement.XJ();
                    } while (flag);
                } finally {
                    flag = statement == null;
                    if (!flag) {
                        statement.p();
                    }
                }
            }
        }

        // Summary:
        //     Rollback's this connection's transactions.
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while rolling back.
        public void of() {
            WYW command;
            WFO statement;
            bool flag = this.K;
            if (!flag) {
                command = new WYW(this.djz, oy(), "IF @@TRANCOUNT > 0 ROLLBACK TRAN");
                statement = null;
                try {
                    statement = command.oJ();
                    do {
                        flag = statement.XJ();
                    } while (flag);
                } finally {
                    flag = statement == null;
                    if (!flag) {
                        statement.p();
                    }
                }
            }
        }

        // Summary:
        //     Retrieves the name of this connection.
        //
        // Returns:
        //     The name of this connection.
        public string j() {
            string name = dka;
            return name;
        }

        public bool ol() {
            bool value = this.reusable;
            return value;
        }

        public void Xf(bool value) {
            this.reusable = value;
        }

        // Summary:
        //     Determines whether the database connection is already open.
        //
        // Returns:
        //     true if the database connection is already open; false otherwise.
        public bool om() {
            bool isOpen = djt != null && djt.T();
            return isOpen;
        }
    }
}
