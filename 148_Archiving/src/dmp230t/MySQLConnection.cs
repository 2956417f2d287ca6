/*
 * Implements a MySQL client connection at the wire-protocol level. The constructors take
 * properties and a client setting from the wrapping Ec connection. DoInit fills default fields and
 * builds the NjH client, and SetValue overrides those fields by option name before Open runs. Open
 * pushes the fields into the client and sets capability bits on the Njj options group, then
 * connects, handshakes, runs session statements, loads server variables, derives the packet limit
 * and time zone, and switches database, in that order. DoHandshake reads the greeting, may switch
 * to SSL, sends the response and follows auth-switch or more-data replies into per-plugin methods
 * that each send a package and return the server's next reply; parsed stored-procedure parameter
 * lists are kept in a list that is never cleared.
 */
using System;


namespace dmp230t
{
    //
    // This file contains the MySQL connection implementations on protocol layer
    //

    internal class MySQLConnection : NjL
    {
        /// <summary>
        /// Outer connection; mf(name) on it supplies Verbosity, AllowUserVariables,
        /// RewriteBatchedStatements, SSLEnabledProtocols, ConnectionAttributes and ServerTimeZone,
        /// plus the value for the empty name that DoHandshake compares against the Azure scheme
        /// names.
        /// </summary>
        private Ec m_connection;
        /// <summary>
        /// Session state shared by Open, the handshake and every SQL statement: capability bits,
        /// the client, server version, variables and time zone. Close sets it to null, so later
        /// calls that use it throw NullReferenceException until DoInit creates a new group.
        /// </summary>
        private Njj m_optionsGroup;
        private NjH m_mysqlClient;
        private int m_port;
        private bool m_useSSL;
        private bool m_useSSH;
        private bool m_ConvertZeroDatetime;
        private bool m_ReplaceInvalidDatetime;
        private bool m_convertDatetimeToGmt;
        /// <summary>
        /// Starts at NjA.T and is sent in the SSL request and the handshake response; after login
        /// InitContext replaces it with the server's max_allowed_packet, capped at NjA.T.
        /// </summary>
        private int m_maxAllowedPackage;
        private String m_sslClientCert;
        private String m_sslClientCertPassword;
        private String m_sslClientCertSubject;
        private int m_sslClientCertType;
        private String m_sslServerCert;
        private String m_sshClientCert;
        private String m_sshClientCertPassword;
        private String m_sshClientCertSubject;
        private String m_sshAuthMode;
        private int m_sshClientCertType;
        private int m_firewallPort;
        private int m_firewallType;
        private int m_connectionTimeout;
        /// <summary>
        /// Parameter lists per procedure name, searched linearly by GetCallableLocals; entries are
        /// only ever appended.
        /// </summary>
        private NNp<Njs> m_storeProcCachedItem;
        /// <summary>
        /// Charset number from the server greeting; InitSessionSettings maps it to a name only when
        /// no characterset option was given.
        /// </summary>
        private int m_serverCharsetNumber;
        /// <summary>
        /// Created in DoInit; GetLogClientConnection and GetLogValue hand it out only while its E()
        /// returns true.
        /// </summary>
        private NjN m_ILog;
        private LUd m_primaryProperties;
        private LUd m_secondaryProperties;
        private int m_ntlmVersion;
        private int m_serverMajorVersion;
        private int m_serverMinorVersion;
        private int m_serverPatchVersion;
        /// <summary>
        /// Set from the greeting in DoHandshake and stays 0 until a handshake has run.
        /// </summary>
        private int m_serverThreadId;
        private Nsp m_serverName = new Nsp();
        private Nsp m_database = new Nsp();
        private Nsp m_username = new Nsp();
        private Nsp m_password = new Nsp();
        private Nsp m_characterSet = new Nsp();
        private Nsp m_firewallServer = new Nsp();
        private Nsp m_firewallUser = new Nsp();
        private Nsp m_firewallPassword = new Nsp();
        /// <summary>
        /// Stored by SetValue in bytes from a megabyte value, or -1 for a negative value; Open
        /// hands it to the client as its last step.
        /// </summary>
        private int m_maxBytesInFlight = Njg.D;
        /// <summary>
        /// -1 means unset: InitSessionSettings emits the SET statement only for a positive value,
        /// and the same holds for m_wait_timeout.
        /// </summary>
        private int m_net_write_timeout = -1;
        private int m_wait_timeout = -1;
        private Nsp m_integratedUser = new Nsp();
        private Nsp m_domain = new Nsp();
        private bool m_VERSION57 = false;
        private bool m_useSharedMemory = false;
        /// <summary>
        /// Cache for LoadServerVersion; null means the version has not been parsed yet.
        /// </summary>
        private String m_serverVersion = null;

        // Create a new MySQL connection by low-level protocol implementation
        // @param conn
        //            The connection instance.
        // @param host
        //            The server host.
        // @param port
        //            The server port.
        // @param database
        //            The database name.
        // @param user
        //            The user name.
        // @param password
        //            The password.
        // @param useSSH
        //            Use an SSH tunnel or not.
        public MySQLConnection(Ec conn, String host, int port, String database, String user, String password, bool useSSH, String sshHost, int sshPort, String sshUser, String sshPassword, String sshServerFingerprint)
        {
            // Fallback client setting, kept when no xd instance is found behind the connection.
            String clientSetting = "0";
            m_connection = conn;
            Ec unwrapped;

            // Properties come from the connection itself when it is an xd, or from the connection
            // that cW.u() returns when that one is an xd; a cW wrapping anything else leaves both
            // properties null and clientSetting at "0".
            if (m_connection is xd)
            {
                m_primaryProperties = ((xd)m_connection).UN();
                m_secondaryProperties = ((xd)m_connection).mZ();
                clientSetting = ((xd)m_connection).Gx();
            }
            else if (m_connection is cW)
            {
                unwrapped = ((cW)m_connection).u();
                if (unwrapped is xd)
                {
                    m_primaryProperties = ((xd)unwrapped).UN();
                    m_secondaryProperties = ((xd)unwrapped).mZ();
                    clientSetting = ((xd)unwrapped).Gx();
                }
            }
            else
            {
                m_primaryProperties = LUd.bnf.h();
                m_primaryProperties.df(((xd)m_connection).GR().x());
            }

            // DoInit sets every default, so SetValue calls must come after construction and before
            // Open to take effect.
            DoInit(host, port, database, user, password, useSSH, sshHost, sshPort, sshUser, sshPassword, sshServerFingerprint, clientSetting);
        }

        // Create a new MySQL connection by low-level protocol implementation
        // @param useSharedMemory
        //            Use shared memory or not.
        public MySQLConnection(Ec conn, String host, int port, String database, String user, String password, bool useSSH, String sshHost, int sshPort, String sshUser, String sshPassword, String sshServerFingerprint, bool useSharedMemory)
            : this(conn, host, port, database, user, password, useSSH, sshHost, sshPort, sshUser, sshPassword, sshServerFingerprint)
        {
            // Assigned after the chained constructor has already run DoInit; nothing in DoInit
            // reads this flag, only IsSet_UseSharedMemory returns it.
            m_useSharedMemory = useSharedMemory;
        }

        /// <summary>
        /// Resets most options to defaults and creates a new NjH client and options group. Calling
        /// it again therefore discards earlier SetValue changes to those fields and the previous
        /// client. Fields such as m_maxBytesInFlight, the two session timeouts, m_integratedUser,
        /// m_domain and m_ntlmVersion are not reset here.
        /// </summary>
        public void DoInit(String host, int port, String database, String user, String password, bool useSSH, String sshHost, int sshPort, String sshUser, String sshPassword, String sshServerFingerprint, String clientSetting)
        {
            m_serverName.q(host);
            m_port = port;
            m_database.q(database);
            m_username.q(user);
            m_password.q(password);
            m_characterSet.v();

            m_convertDatetimeToGmt = false;
            m_ConvertZeroDatetime = false;
            m_ReplaceInvalidDatetime = false;
            // Starting packet limit used during the handshake; InitContext replaces it once the
            // server variables are known.
            m_maxAllowedPackage = (int)NjA.T;

            m_sslClientCert = null;
            m_sslClientCertPassword = null;
            // '*' is the default for the client subject and the server certificate;
            // FindX509CertType(null) yields 0.
            m_sslClientCertSubject = "*";
            m_sslClientCertType = FindX509CertType(null);
            m_sslServerCert = "*";
            m_useSSL = false;
            m_useSSH = false;
            m_sshClientCert = null;
            m_sshAuthMode = null;
            m_sshClientCertPassword = null;
            m_sshClientCertSubject = "*";
            m_sshClientCertType = FindX509CertType(null);
            m_firewallServer.v();
            m_firewallUser.v();
            m_firewallPassword.v();
            m_firewallPort = 0;
            m_firewallType = 0;
            // 30 is also the fallback SetValue uses for an unparsable 'timeout' value, and the
            // value UnSetConnectionTimeout restores.
            m_connectionTimeout = 30;
            // Each DoInit starts a fresh options group with a fixed starting capability value;
            // Open later ORs further bits into it.
            m_optionsGroup = new Njj();
            m_optionsGroup.P(763527);
            m_optionsGroup.M(0);
            m_serverCharsetNumber = 0;
            m_ILog = new NjN(m_connection.ma());

            // The client gets the host and port known now; Open sets both again from the fields,
            // so later SetValue changes to 'server' or 'port' still apply.
            m_mysqlClient = new NjH(m_serverName.q(), m_port);
            m_mysqlClient.bm(clientSetting);

            // Only an NE connection is handed to the client through A().
            if (m_connection is NE)
            {
                m_mysqlClient.A((NE)m_connection);
            }

            // The SSH tunnel here is configured from the constructor arguments and does not change
            // m_useSSH, which only SetValue can turn on.
            if (useSSH)
            {
                m_mysqlClient.h(true);
                m_mysqlClient.j(sshHost);
                m_mysqlClient.T(sshPort);
                m_mysqlClient.L(sshUser);
                if (fi.hz(m_sshAuthMode) || fi.RO("Password", m_sshAuthMode))
                {
                    m_mysqlClient.x(sshPassword);
                }
                m_mysqlClient.F(sshServerFingerprint);
                // A Verbosity of 5 or more turns on SSH packet logging; an unparsable value counts
                // as 1.
                if (parseInt(m_connection.mf("Verbosity"), 1) >= 5)
                {
                    m_mysqlClient.bv("LogSSHPackets=true");
                }
            }
            m_mysqlClient.v(m_connection);
            // Each DoInit starts with an empty procedure cache.
            m_storeProcCachedItem = new NNp<Njs>();
        }

        internal Njj GetOptionsGroup()
        {
            return m_optionsGroup;
        }

        public LUd GetPrimaryProperties()
        {
            return m_primaryProperties;
        }

        public LUd GetSecondaryProperties()
        {
            return m_secondaryProperties;
        }

        public String GetDatabase()
        {
            return m_database.q();
        }

        /// <summary>
        /// Applies one option by name; the first matching name in the chain wins, and a name that
        /// matches none is silently ignored. Numeric values that do not parse fall back to the
        /// default passed to parseInt, which differs per option.
        /// </summary>
        public void SetValue(String name, String value)
        {
            Nsp optName = new Nsp();
            optName.q(name);

            if (optName.T("characterset"))
            {
                m_characterSet.q(value);
            }
            else if (optName.T("ZeroDatesToNull"))
            {
                m_ConvertZeroDatetime = fi.Rw(value, false);
            }
            else if (optName.T("ReplaceInvalidDatesWithNull"))
            {
                m_ReplaceInvalidDatetime = fi.Rw(value, false);
            }
            else if (optName.T("SSLClientCert"))
            {
                m_sslClientCert = value;
            }
            else if (optName.T("SSLClientCertPassword"))
            {
                m_sslClientCertPassword = value;
            }
            else if (optName.T("SSLClientCertSubject"))
            {
                m_sslClientCertSubject = value;
            }
            else if (optName.T("SSLClientCertType"))
            {
                m_sslClientCertType = FindX509CertType(value);
            }
            else if (optName.T("SSLServerCert"))
            {
                m_sslServerCert = value;
            }
            else if (optName.T("SSHAuthMode"))
            {
                m_sshAuthMode = value;
            }
            else if (optName.T("SSHClientCert"))
            {
                m_sshClientCert = value;
            }
            else if (optName.T("SSHClientCertPassword"))
            {
                m_sshClientCertPassword = value;
            }
            else if (optName.T("SSHClientCertSubject"))
            {
                m_sshClientCertSubject = value;
            }
            else if (optName.T("SSHClientCertType"))
            {
                m_sshClientCertType = FindX509CertType(value);
            }
            else if (optName.T("firewallserver"))
            {
                m_firewallServer.q(value);
            }
            else if (optName.T("firewalluser"))
            {
                m_firewallUser.q(value);
            }
            else if (optName.T("firewallpassword"))
            {
                m_firewallPassword.q(value);
            }
            else if (optName.T("firewallport"))
            {
                m_firewallPort = parseInt(value, 0);
            }
            else if (optName.T("firewalltype"))
            {
                // Firewall type maps 'none' to 0, 'tunnel' to 1, 'socks4' to 2 and 'socks5' to 3;
                // any other text also gives 0.
                Nsp nValue = new Nsp();
                nValue.q(value);
                if (nValue.T("none"))
                    m_firewallType = 0;
                else if (nValue.T("tunnel"))
                    m_firewallType = 1;
                else if (nValue.T("socks4"))
                    m_firewallType = 2;
                else if (nValue.T("socks5"))
                    m_firewallType = 3;
                else m_firewallType = 0;
            }
            else if (optName.T("timeout"))
            {
                m_connectionTimeout = parseInt(value, 30);
            }
            else if (optName.T("max_bytes_in_flight"))
            {
                // The value is in megabytes: 64, also the fallback for unparsable text, becomes 64
                // * 1024 * 1024 = 67108864 bytes, while any negative number becomes -1.
                int x = parseInt(value, 64);
                if (x < 0)
                    m_maxBytesInFlight = -1;
                else
                    m_maxBytesInFlight = x * 1024 * 1024;
            }
            else if (optName.T("net_write_timeout"))
            {
                // An unparsable value falls back to 60 here, unlike the field default of -1 that
                // skips the SET statement.
                m_net_write_timeout = parseInt(value, 60);
            }
            else if (optName.T("wait_timeout"))
            {
                // Fallback is 28800 for an unparsable value; 0 or a negative value keeps
                // InitSessionSettings from sending the SET.
                m_wait_timeout = parseInt(value, 28800);
            }
            else if (optName.T("logfile"))
            {
                m_ILog.s(value);
            }
            else if (optName.T("verbosity"))
            {
                m_ILog.F(parseInt(value, 0));
            }
            else if (optName.T("maxlogfilesize"))
            {
                m_ILog.L(value);
            }
            else if (optName.T("user"))
            {
                m_username.q(value);
            }
            else if (optName.T("password"))
            {
                m_password.q(value);
            }
            else if (optName.T("database"))
            {
                m_database.q(value);
            }
            else if (optName.T("port"))
            {
                // Falls back to port 3306 when the value does not parse.
                m_port = parseInt(value, 3306);
            }
            else if (optName.T("useSSL"))
            {
                m_useSSL = fi.Rw(value, false);
            }
            else if (optName.T("useSSH"))
            {
                m_useSSH = fi.Rw(value, false);
            }
            else if (optName.T("server"))
            {
                m_serverName.q(value);
            }
            else if (optName.T("IntegratedSecurity"))
            {
                // Only a true value is rejected with an error; false is accepted and changes
                // nothing.
                if (fi.Rw(value, false))
                {
                    throw Ngd.j("", "The option '{0}' is not supported.", new object[] { "IntegratedSecurity" });
                }
            }
            else if (optName.T("IntegratedUser"))
            {
                m_integratedUser.q(value);
            }
            else if (optName.T("Domain"))
            {
                m_domain.q(value);
            }
            else if (optName.T("NTLMVersion"))
            {
                m_ntlmVersion = fi.RL(value, 1);
            }
            else if (optName.T("convertdatetimetogmt"))
            {
                m_convertDatetimeToGmt = fi.Rw(value, false);
            }
        }

        // Establish MySQL connection.
        public void Open()
        {
            // Order matters in Open: client settings and capability bits must be in place before
            // Connect, and DoHandshake must succeed before any SQL runs, because
            // InitSessionSettings, LoadServerVariables and SetCatalog all send statements through
            // m_optionsGroup.
            m_optionsGroup.L(fi.Rw(m_connection.mf("AllowUserVariables"), false));
            m_optionsGroup.s(fi.Rw(m_connection.mf("RewriteBatchedStatements"), true));
            // A local copy keeps the SSL mode, the capability bit and the handshake's SSL branch
            // on the same decision.
            bool isSSL = m_useSSL;

            // Attach the client to the options group if it has none yet.
            NjH currentClient = m_optionsGroup.C();
            // A client already attached to the options group is kept, and the new one is not
            // attached.
            if (currentClient == null)
            {
                m_optionsGroup.y(m_mysqlClient);
            }

            String host = m_serverName.q();
            // Check for ipv6 addresses.
            if (host != null && host.IndexOf(":") > -1)
            {
                // Any colon in the host text enables this, for example '::1'.
                m_mysqlClient.bv("UseIPv6=true");
            }

            m_mysqlClient.bQ(m_serverName.q());
            m_mysqlClient.bO(m_port);

            // The connection's ma() value reaches the client only while m_ILog.E() is true;
            // otherwise null is passed.
            if (m_ILog.E())
            {
                m_mysqlClient.bb(m_connection.ma());
            }
            else
            {
                m_mysqlClient.bb(null);
            }

            m_mysqlClient.bh(m_connectionTimeout);

            if (isSSL)
            {
                m_mysqlClient.bA("EXPLICIT");

                if (!fi.hz(m_sslClientCert))
                {
                    m_mysqlClient.g(m_sslClientCertType, m_sslClientCert, m_sslClientCertPassword, m_sslClientCertSubject);
                }

                m_mysqlClient.E(m_sslServerCert);

                // SSLEnabledProtocols is passed on only when the result is positive; 0 or less
                // leaves the client untouched.
                int sslEnabledProtocols = fi.RL(m_connection.mf("SSLEnabledProtocols"), 0);

                if (sslEnabledProtocols > 0)
                {
                    m_mysqlClient.bd(sslEnabledProtocols);
                }
            }
            else
            {
                m_mysqlClient.bA("NONE");
            }

            // Firewall settings apply only when a firewall server was given, and credentials are
            // sent only when a firewall user was given too.
            if (m_firewallServer.D() > 0)
            {
                m_mysqlClient.bj(m_firewallServer.q());
                m_mysqlClient.bT(m_firewallPort);
                m_mysqlClient.bL(m_firewallType);
                if (m_firewallUser.D() > 0)
                {
                    m_mysqlClient.bc(m_firewallUser.q());
                    m_mysqlClient.bN(m_firewallPassword.q());
                }
            }

            // Request the SSL capability from the server
            if (isSSL)
            {
                // Bit 2048 goes into the capability value that both the SSL request and the
                // handshake response carry.
                int clientParam = m_optionsGroup.s();
                m_optionsGroup.P(clientParam | 2048);
            }

            // Add database name to connect to as a client parameter
            if (m_database.D() > 0)
            {
                // Bit 8 is set only when a database is given; SetCatalog still issues USE after
                // login.
                int clientParam = m_optionsGroup.s();
                m_optionsGroup.P(clientParam | 8);
            }

            if (m_useSSH)
            {
                // The SSH client certificate is used only in PUBLIC_KEY mode, and this whole block
                // runs only if SetValue turned m_useSSH on.
                if (!fi.hz(m_sshClientCert) && fi.RO("PUBLIC_KEY", m_sshAuthMode))
                {
                    m_mysqlClient.T(m_sshClientCertType, m_sshClientCert, m_sshClientCertPassword, m_sshClientCertSubject);
                }
                if (!fi.hz(m_sshAuthMode))
                    m_mysqlClient.y(m_sshAuthMode);
            }

            Connect();
            // Perform the handshake with server
            DoHandshake(isSSL);
            // Any failure in Connect or DoHandshake throws, so the session statements below never
            // run on a connection that did not log in.
            InitSessionSettings();
            LoadServerVariables();
            InitContext();

            // The database switch runs after the variables and context are loaded, and USE also
            // records the name on the options group.
            if (m_database.D() > 0)
            {
                SetCatalog(m_database.q());
            }

            // The in-flight limit is applied last, once the connection is live.
            m_mysqlClient.x().P(m_maxBytesInFlight);
        }

        /// <summary>
        /// Sends a quit package when mysqlClient.g() is true, the same check IsConnected uses, then
        /// tears down the options group. A second call returns early because m_optionsGroup is
        /// already null.
        /// </summary>
        public void Close()
        {
            m_ILog.F(2, "MySqlClientConnection", "Close");
            if (m_optionsGroup == null)
                return;

            NjH mysqlClient = m_optionsGroup.C();

            if (mysqlClient != null && mysqlClient.g())
            {
                try
                {
                    Ngo result = new Ngo();
                    Njp.D(result);
                    // Package ID 0 starts a new command sequence; a send error is only logged and
                    // does not stop the shutdown.
                    SendPackage(mysqlClient, result, 0, false);
                }
                catch (System.Exception se)
                {
                    m_ILog.F(0, "Error", Nyz.D(se));
                }
                // Connect passes true to bx before connecting; false is passed here after the quit
                // attempt.
                mysqlClient.bx(false);
            }

            // Until DoInit runs again, any method that uses m_optionsGroup, such as Open or
            // GetServerVersion, now throws NullReferenceException.
            m_optionsGroup.z();
            m_optionsGroup = null;

            m_ILog.r();
        }

        /// <summary>
        /// Serializes the package with the given sequence ID and writes the bytes; isClientPackage
        /// is passed to the client unchanged.
        /// </summary>
        private static void SendPackage(NjH mysqlClient, Ngo package, byte packageID, bool isClientPackage)
        {
            byte[] packageData = package.s(packageID);
            mysqlClient.j(packageData, isClientPackage);
        }

        /// <summary>
        /// Builds 'SHOW CREATE ', the object type, a space and the name as spName.O('`') renders
        /// it, runs the query, and parses the definition text from column index 2 of the first row
        /// into locals. No row or an empty definition both throw the same unknown-procedure error.
        /// </summary>
        private void CallSP(LxV spName, String objectType, NNp<NjQ> locals)
        {
            Nsp spTypeQuery = new Nsp();

            spTypeQuery.q("SHOW CREATE ");
            spTypeQuery.s(objectType);
            spTypeQuery.s(" ");
            spTypeQuery.s(spName.O('`'));

            // locals is emptied first, so it holds only this procedure's parameters.
            locals.Clear();
            Nji jyOpt = new Nji();
            jyOpt.w(m_optionsGroup, spTypeQuery.q(), GetLogValue());

            Ntc resultSet = new Ntc(null, this);
            try
            {
                // The zero-date and invalid-date options are set on the result set before it is
                // filled, so date columns follow the connection's settings.
                resultSet.q(m_ConvertZeroDatetime);
                resultSet.C(m_ReplaceInvalidDatetime);
                jyOpt.v(resultSet);

                if (resultSet.mR())
                {
                    String sql = (String)resultSet.Qa(2, 16);
                    if (fi.hz(sql))
                    {
                        throw Ngd.j("CallSP", "Unknown store procedure '{0}'.", new object[] { spName.h() });
                    }
                    m_meta_PrepareParam(sql, locals);
                }
                else
                {
                    throw Ngd.j("CallSP", "Unknown store procedure '{0}'.", new object[] { spName.h() });
                }
            }
            finally
            {
                // mV runs in finally, after success and after each throw above.
                resultSet.mV();
            }
        }

        /// <summary>
        /// Returns the cached list when an entry matches spName; otherwise it parses through
        /// CallSP, appends a new entry and returns that entry's list. objectType is not part of the
        /// match, so a later call for the same name gets the first result whatever its type. A
        /// throwing CallSP leaves the cache unchanged.
        /// </summary>
        public NNp<NjQ> GetCallableLocals(LxV spName, String objectType)
        {
            for (int i = 0; i < m_storeProcCachedItem.F(); i++)
            {
                Njs cachedSP = m_storeProcCachedItem.E(i);
                if (cachedSP.j(spName))
                {
                    return cachedSP.y();
                }
            }
            NNp<NjQ> locals = new NNp<NjQ>();
            Njs cacheItem = new Njs();
            CallSP(spName, objectType, locals);
            cacheItem.h(spName, locals);
            m_storeProcCachedItem.Add(cacheItem);
            // Reads back the entry just appended, at index F() - 1.
            return m_storeProcCachedItem.E(m_storeProcCachedItem.F() - 1).y();
        }

        public bool GetConvertZeroDatetime()
        {
            return m_ConvertZeroDatetime;
        }

        public bool GetReplaceInvalidDatetime()
        {
            return m_ReplaceInvalidDatetime;
        }

        public bool GetConvertDatetimeToGmt()
        {
            return m_convertDatetimeToGmt;
        }

        public void SetVERSION57(bool version)
        {
            m_VERSION57 = version;
        }

        public bool GetVERSION57()
        {
            return m_VERSION57;
        }

        public bool IsSet_UseSharedMemory()
        {
            return m_useSharedMemory;
        }

        /// <summary>
        /// Returns the version string stored during the handshake; after Close this throws because
        /// m_optionsGroup is null.
        /// </summary>
        public String GetServerVersion()
        {
            return m_optionsGroup.M();
        }

        /// <summary>
        /// Compares field by field and is true only when the server is strictly newer. With server
        /// 8.0.32, (8,0,32) gives false, (8,0,31) gives true, and (5,7,99) gives true because the
        /// majors already differ.
        /// </summary>
        public bool IsServerVersionAbove(int nMajor, int nMinor, int nPatch)
        {
            LoadServerVersion();
            if (nMajor != m_serverMajorVersion)
            {
                return m_serverMajorVersion > nMajor;
            }
            if (nMinor != m_serverMinorVersion)
            {
                return m_serverMinorVersion > nMinor;
            }
            return m_serverPatchVersion > nPatch;
        }

        public AN GetError()
        {
            return m_mysqlClient.P();
        }

        internal Ec GetEc()
        {
            return m_connection;
        }

        /// <summary>
        /// Exposes the log only while m_ILog.E() is true, else null; GetLogValue does the same for
        /// CallSP.
        /// </summary>
        internal NjN GetLogClientConnection()
        {
            if (m_ILog.E())
            {
                return m_ILog;
            }
            return null;
        }

        /// <summary>
        /// Any tokenizer exception is rethrown as AN tagged 'CallSP', so it surfaces as a procedure
        /// lookup error.
        /// </summary>
        protected internal Lxf CreateSQLTokenizer(Lxb lex)
        {
            try
            {
                return lex.M();
            }
            catch (System.Exception se)
            {
                throw new AN("CallSP", Nyz.D(se));
            }
        }

        /// <summary>
        /// Parses a CREATE PROCEDURE or FUNCTION text into parameter items. It skips to the
        /// PROCEDURE or FUNCTION keyword and throws if there is none, then skips to the first '('
        /// and returns no items if there is none. After that, each pass reads an optional
        /// direction, a name, a type, an optional length and scale in parentheses, and an optional
        /// SIGNED or UNSIGNED. For 'p(IN a DECIMAL(10,2), b INT)' this yields a, IN, DECIMAL,
        /// precision 10, scale 2, then b, IN, INT.
        /// </summary>
        protected internal void m_meta_PrepareParam(String callSpQuery, NNp<NjQ> outParamList)
        {
            Lxb lex = new Lxb(callSpQuery);

            Lxf token;
            bool flagFind = false;
            while (!lex.K())
            {
                token = CreateSQLTokenizer(lex);
                if (token.r("PROCEDURE") || token.r("FUNCTION"))
                {
                    flagFind = true;
                    break;
                }
            }
            if (!flagFind)
            {
                throw Ngd.j("CallSP", "No 'PROCEDURE' or 'FUNCTION' defines.", new object[0]);
            }
            flagFind = false;
            while (!lex.K())
            {
                token = CreateSQLTokenizer(lex);
                if (token.r("("))
                {
                    flagFind = true;
                    break;
                }
            }
            if (!flagFind)
            {
                return;
            }
            // Each pass reads one parameter, and the separator or closing ')' left in token
            // decides whether another pass follows.
            while (!lex.K())
            {
                Nsp direction = new Nsp();
                Nsp name = new Nsp();
                Nsp type = new Nsp();
                token = CreateSQLTokenizer(lex);
                // in|out|inout
                if (token.r("IN") || token.r("OUT") || token.r("INOUT"))
                {
                    direction.q(token.W);
                    token = CreateSQLTokenizer(lex);
                }
                else
                {
                    // A ')' where a parameter should start ends an empty list such as 'p()', which
                    // yields no items.
                    if (token.r(")"))
                    {
                        break;
                    }
                    // Direction defaults to IN when no keyword is written, and the current token
                    // is then already the name.
                    direction.q("IN");
                }
                // name
                name.q(token.W);
                token = CreateSQLTokenizer(lex);
                type.q(token.W);
                // The token after the type is '(' for a length, SIGNED or UNSIGNED, ',' before the
                // next parameter, or ')' at the end.
                token = CreateSQLTokenizer(lex);

                String numPrecision = null;
                String strPrecision = null;
                String scalePrecision = null;
                // Type (
                if (token.r("("))
                {
                    //length1,length2
                    int count = -1;
                    // count 0 is the first length; only VARCHAR and DECIMAL record it, as both
                    // numeric and string precision, so VARCHAR(255) gives 255 for both and
                    // CHAR(10) records nothing.
                    while (!lex.K())
                    {
                        count++;
                        token = CreateSQLTokenizer(lex);
                        if (count == 0)
                        {
                            if (type.T("VARCHAR") || type.T("DECIMAL"))
                            {
                                numPrecision = token.W;
                                strPrecision = numPrecision;
                            }
                        }
                        else if (count == 1)
                        {
                            // The ',' between length and scale is skipped, and the token after it
                            // is DECIMAL's scale: DECIMAL(10,2) gives 2.
                            if (token.r(","))
                            {
                                token = CreateSQLTokenizer(lex);
                            }
                            if (type.T("DECIMAL"))
                            {
                                scalePrecision = token.W;
                            }
                        }
                        if (token.r(")"))
                        {
                            break;
                        }
                    }
                    // Moves past the closing ')' of the length part.
                    token = CreateSQLTokenizer(lex);
                }
                bool isUnsigned = false;
                if (token.r("UNSIGNED"))
                {
                    isUnsigned = true;
                    token = CreateSQLTokenizer(lex);
                }
                else if (token.r("SIGNED"))
                {
                    isUnsigned = false;
                    token = CreateSQLTokenizer(lex);
                }

                // The item is added before the end check, so the last parameter before ')' is
                // kept.
                NjQ paramItem = new NjQ(name.q(), NjQ.n(direction.q()), type.q(), isUnsigned, numPrecision, strPrecision, scalePrecision);
                outParamList.Add(paramItem);

                // Any token other than ')', normally ',', leads to the next parameter.
                if (token.r(")"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Parses m_optionsGroup.M() only once per instance and caches it in m_serverVersion, after
        /// which later calls reuse the fields. Major, minor and patch come from the first three
        /// parts fi.Jw produces with '.', so a version with fewer parts leaves the rest at their
        /// earlier values, 0 on a fresh instance. An AN thrown during parsing is swallowed and
        /// keeps whatever was already set.
        /// </summary>
        private void LoadServerVersion()
        {
            if (m_serverVersion == null)
            {
                String version = m_optionsGroup.M();
                m_serverVersion = version;
                try
                {
                    String[] arrSrvVer = fi.Jw(version, ".");
                    if (arrSrvVer.Length >= 1)
                    {
                        m_serverMajorVersion = fi.RL(arrSrvVer[0], -1);
                    }
                    if (arrSrvVer.Length >= 2)
                    {
                        m_serverMinorVersion = fi.RL(arrSrvVer[1], -1);
                    }
                    if (arrSrvVer.Length >= 3)
                    {
                        m_serverPatchVersion = fi.RL(arrSrvVer[2], -1);
                    }
                }
                catch (AN)
                {
                }
            }
        }

        /// <summary>
        /// bx(true) is passed before h() runs; Close later passes false.
        /// </summary>
        private void Connect()
        {
            m_mysqlClient.bx(true);
            m_mysqlClient.h();
        }

        /// <summary>
        /// Runs the login exchange. It reads the greeting, stores the thread ID, version and
        /// capabilities, may send the SSL request and switch the stream, then picks the password or
        /// token and sends the handshake response. A reply of type 254 leads to an auth switch and
        /// type 1 continues caching_sha2_password; the last reply must be type 0. The catch at the
        /// end wraps every exception, including the LWE ones thrown inside, as AN, so callers only
        /// see AN.
        /// </summary>
        private void DoHandshake(bool isSSL)
        {
            m_ILog.F(2, "Connection", "Handshake");
            m_ILog.F(3, "Handshake", "Start");
            try
            {
                // The client's first package after the greeting uses ID 1; after each server reply
                // the next ID is that reply's sequence value plus one.
                byte packageID = 1;
                Njx reader = m_mysqlClient.F();
                byte[] greetingData = reader.g(false);
                int greetingLength = greetingData.Length;
                m_ILog.F(3, "Handshake", "Initial handshake packet is received.");

                // A greeting longer than 5 bytes whose byte 4, the first after the 4-byte header,
                // is 255 is an error packet; code 1053 is thrown as LWE, any other code through
                // Ngd.j.
                if (greetingData.Length > 5)
                {
                    byte status = greetingData[4];
                    if (status == 255)
                    {
                        NgL error = NjA.w(new NWg(greetingData), m_optionsGroup.y(), Nyy.q);
                        if (error.h() == 1053)
                        {
                            throw new LWE("Handshake", error.w());
                        }
                        m_ILog.F(3, "Handshake", error.w());
                        throw Ngd.j("Handshake", error.w(), new object[0]);
                    }
                }

                Ngs greeting = new Ngs();
                Njp.x(greetingData, greetingLength, greeting);
                m_serverThreadId = greeting.y();
                m_optionsGroup.M(greeting.q());
                m_optionsGroup.E(greeting.C());
                m_ILog.F(3, "Handshake", "Server version is " + greeting.C() + ".");
                m_serverCharsetNumber = greeting.r();

                // With SSL the short request goes out as ID 1 and the stream switches before the
                // full response, which then uses ID 2 because of the post-increment.
                if (isSSL)
                {
                    Ngo sslRequest = new Ngo();
                    Njp.F(m_optionsGroup.s(), m_maxAllowedPackage, sslRequest);
                    m_ILog.F(3, "Handshake", "SSL request packet is sending.");
                    SendPackage(m_mysqlClient, sslRequest, packageID++, false);
                    m_ILog.F(3, "Handshake", "Switching SSL mode.");
                    m_mysqlClient.j();
                    m_ILog.F(3, "Handshake", "SSL Mode ready.");
                }

                String authPlugin = greeting.v();
                byte[] authData = greeting.E();
                int serverCapabilities = m_optionsGroup.y();
                int clientCapabilities = m_optionsGroup.s();
                Ngo response = new Ngo();

                // For the three Azure schemes the token replaces the password and '@' plus the
                // part NNz.L cuts from index 0 to '.mysql' is appended to the user.
                // 'srv.mysql.example' gives index 3, while a host where '.mysql' sits at index 0
                // or 1, or is absent, throws. The user field stays changed afterwards.
                String authScheme = m_connection.mf("");
                if (fi.RO(authScheme, "AzureAD") || fi.RO(authScheme, "AzurePassword") || fi.RO(authScheme, "AzureMSI"))
                {
                    m_password.q(m_connection.mf("oauthaccesstoken"));
                    String server = m_serverName.ToString();
                    int index = server.IndexOf(".mysql");
                    if (index > 1)
                    {
                        String serverShortName = NNz.L(server, 0, index);
                        String user = m_username.ToString();
                        m_username.q(user + "@" + serverShortName);
                    }
                    else
                    {
                        throw Ngd.j("Error", "The Azure MySQL server name invalid.", new object[0]);
                    }
                }
                else if (Nto.a != null)
                {
                    Ntt tokenProvider = Nto.a.aS(m_connection);
                    if (tokenProvider != null)
                    {
                        tokenProvider.iW();
                        m_password.q(tokenProvider.@if());
                    }
                }

                String connectionAttributes = m_connection.mf("ConnectionAttributes");
                Njp.R(authPlugin, authData, authData.Length, serverCapabilities, clientCapabilities, m_maxAllowedPackage, m_username.q(), m_password.q(), m_database.q(), 255, m_optionsGroup.v(255), connectionAttributes, response);
                m_ILog.F(3, "Handshake", "Handshake response packet is sending.");
                SendPackage(m_mysqlClient, response, packageID, true);

                // This reply's sequence value plus one becomes the ID for any further package the
                // plugin methods send.
                byte[] reply = m_mysqlClient.F().g(true);
                packageID = (byte)(NjA.g(reply) + 1);
                int replyType = NjA.j(reply);

                // Type 254 asks for another auth step: without the 524288 bit on both capability
                // sets the old-password answer with a terminator is sent, otherwise the reply
                // names the plugin to switch to.
                if (replyType == 254)
                {
                    if ((serverCapabilities & clientCapabilities & 524288) == 0)
                    {
                        reply = OldPasswordAuthenticationWithTerminator(m_password.q(), authData, packageID);
                    }
                    else
                    {
                        NWg switchReader = new NWg(reply);
                        // Reading starts after 5 bytes, the 4-byte header and the type byte, where
                        // the plugin name begins.
                        switchReader.ad(5);
                        authPlugin = NjA.F(switchReader, Nyy.q, 1);
                        // mysql_clear_password and dialog keep the greeting's authData; every
                        // other plugin takes fresh data from the switch request.
                        if (!fi.RO("mysql_clear_password", authPlugin) && !fi.RO("dialog", authPlugin))
                        {
                            authData = switchReader.aR(switchReader.oc() - 1);
                        }

                        if (fi.RO("mysql_old_password", authPlugin))
                        {
                            reply = OldPasswordAuthentication(m_password.q(), authData, packageID);
                        }
                        else if (fi.RO("mysql_native_password", authPlugin))
                        {
                            reply = NativePasswordAuthentication(m_password.q(), authData, packageID);
                        }
                        else if (fi.RO("caching_sha2_password", authPlugin))
                        {
                            reply = CachingSha2PasswordAuthentication(m_password.q(), authData, packageID, 101, isSSL);
                        }
                        else if (fi.RO("sha256_password", authPlugin))
                        {
                            reply = Sha256PasswordAuthentication(m_password.q(), authData, packageID, isSSL);
                        }
                        else if (fi.RO("mysql_clear_password", authPlugin))
                        {
                            reply = ClearPasswordAuthentication(m_password.q(), packageID);
                        }
                        else if (fi.RO("authentication_windows_client", authPlugin))
                        {
                            // Windows auth uses IntegratedUser when set, else the login user,
                            // prefixed with the domain and a backslash: domain 'DOM' and user
                            // 'bob' give 'DOM\bob', and an empty domain gives '\bob'.
                            String integratedUser = m_integratedUser.q();
                            String user = !fi.hz(integratedUser) ? integratedUser : m_username.q();
                            reply = WindowsAuthentication(m_ntlmVersion, m_domain.q() + "\\" + user, m_password.q(), packageID);
                        }
                        else if (fi.RO("dialog", authPlugin))
                        {
                            // The dialog plugin gets the same answer as mysql_clear_password.
                            reply = ClearPasswordAuthentication(m_password.q(), packageID);
                        }
                        else
                        {
                            m_ILog.h(0, "Error", "The authentication plugin '{0}' is not supported.", new String[] { authPlugin });
                            throw Ngd.j("Handshake", "The authentication plugin '{0}' is not supported.", new object[] { authPlugin });
                        }
                    }
                }
                else if (replyType == 1)
                {
                    // A type-1 reply at this point is handled only for caching_sha2_password; the
                    // byte read after the 5-byte prefix becomes the starting state.
                    if (fi.RO("caching_sha2_password", authPlugin))
                    {
                        NWg moreDataReader = new NWg(reply);
                        moreDataReader.ad(5);
                        int state = moreDataReader.oR();
                        reply = CachingSha2PasswordAuthentication(m_password.q(), authData, packageID, state, isSSL);
                    }
                    else
                    {
                        m_ILog.h(0, "Error", "The authentication plugin '{0}' is not supported.", new String[] { authPlugin });
                        throw Ngd.j("Handshake", "The authentication plugin '{0}' is not supported.", new object[] { authPlugin });
                    }
                }

                // Whichever branch ran, reply now holds the last packet: only type 0 counts as
                // success, 255 becomes an error carrying its code, and any other type is rejected.
                replyType = NjA.j(reply);
                if (replyType == 0)
                {
                    m_ILog.F(3, "Handshake", "Handshake OK.");
                }
                else
                {
                    if (replyType == 255)
                    {
                        NgL error = NjA.w(new NWg(reply), m_optionsGroup.y(), Nyy.q);
                        String message = error.w();
                        m_ILog.F(0, "Error", message);
                        if (error.h() == 1053)
                        {
                            throw new LWE("Handshake", message);
                        }
                        // The message is prefixed with the error's L() value in square brackets.
                        throw new AN("Handshake", "[" + error.L() + "] " + message);
                    }
                    String unexpected = "Response: Unexpected packet from server.";
                    m_ILog.F(0, "Error", unexpected);
                    throw Ngd.j("Handshake", "Invalid response packet from server.", new object[0]);
                }
            }
            catch (System.Exception se)
            {
                // All exceptions, including the LWE thrown above, leave here as AN with the text
                // from Nyz.D.
                throw new AN("Handshake", Nyz.D(se));
            }
        }

        /// <summary>
        /// Runs up to two rounds with the ntlm object. It sends the wrapped negotiate token, and on
        /// a type-1 reply it extracts the challenge and sends the authenticate token. On a second
        /// type-1 reply it checks the server token before reading and returning one more reply. Any
        /// reply that is not type 1 is returned as it is, for DoHandshake to judge.
        /// </summary>
        private byte[] WindowsAuthentication(int ntlmVersion, String user, String password, byte packageID)
        {
            ipd ntlm = new ipd();
            ntlm.M(user);
            ntlm.r(password);
            ntlm.E(ntlmVersion);
            ntlm.C();
            byte[] negotiateToken = fi.wL(ntlm.g());
            Ngo package = new Ngo();
            byte[] result;

            byte[] wrappedNegotiate = new NyL(new byte[][] { NyU.G }, negotiateToken).io();
            package.A(wrappedNegotiate);
            SendPackage(m_mysqlClient, package, packageID, true);
            byte[] challengeReply = m_mysqlClient.F().g(true);

            if (NjA.j(challengeReply) != 1)
            {
                result = challengeReply;
            }
            else
            {
                Ngp replyReader = new Ngp(challengeReply);
                replyReader.C();
                // The first g() gives the reply's sequence value for the next ID, and the second
                // g() result is discarded before the payload is read.
                packageID = (byte)(replyReader.g() + 1);
                replyReader.g();
                byte[] replyData = replyReader.B();
                Nyd spnego = new Nyd();
                spnego.ao(replyData);
                byte[] challenge = spnego.x();
                ntlm.u(fi.LY(challenge));
                ntlm.q();
                byte[] authToken = fi.wL(ntlm.s());
                byte[] wrappedAuth = new Nyd(1, authToken).io();
                package = new Ngo();
                package.A(wrappedAuth);
                SendPackage(m_mysqlClient, package, packageID, true);
                byte[] authReply = m_mysqlClient.F().g(true);

                if (NjA.j(authReply) != 1)
                {
                    result = authReply;
                }
                else
                {
                    replyReader = new Ngp(authReply);
                    replyReader.C();
                    packageID = (byte)(replyReader.g() + 1);
                    replyReader.g();
                    replyData = replyReader.B();
                    spnego = new Nyd();
                    spnego.ao(replyData);
                    // A nonzero D() on the server's last token is rejected; otherwise the
                    // following reply is the result.
                    if (spnego.D() != 0)
                    {
                        throw Ngd.j("authentication_windows_client", "Invalid response packet from server.", new object[0]);
                    }
                    result = m_mysqlClient.F().g(true);
                }
            }
            return result;
        }

        /// <summary>
        /// Requires exactly 20 bytes of auth data, sends Njp.L(authData, password) as the answer,
        /// and returns the server's reply.
        /// </summary>
        private byte[] NativePasswordAuthentication(String password, byte[] authData, byte packageID)
        {
            if (authData.Length != 20)
            {
                m_ILog.L(0, "Error", "The authPluginData length should be 20, but found: ", authData.Length);
                throw Ngd.j("native_password_authentication", "Invalid authentication switch request packet", new object[0]);
            }
            Ngo package = new Ngo();
            package.A(Njp.L(authData, password));
            SendPackage(m_mysqlClient, package, packageID, true);
            return m_mysqlClient.F().g(true);
        }

        /// <summary>
        /// Accepts 8 or 20 bytes of auth data; 20 bytes are cut to the first 8 (bytes 0 to 7)
        /// through NNs.j before Njp.D computes the answer, and any other length throws.
        /// </summary>
        private byte[] OldPasswordAuthentication(String password, byte[] authData, byte packageID)
        {
            if (authData.Length != 8 && authData.Length != 20)
            {
                m_ILog.L(0, "Error", "The authPluginData length should be 8 or 20, but found: ", authData.Length);
                throw Ngd.j("old_password_authentication", "Invalid authentication switch request packet", new object[0]);
            }
            if (authData.Length == 20)
            {
                byte[] shortData = new byte[8];
                NNs.j(authData, 0, shortData, 0, 8);
                authData = shortData;
            }
            Ngo package = new Ngo();
            package.A(Njp.D(authData, password));
            SendPackage(m_mysqlClient, package, packageID, true);
            return m_mysqlClient.F().g(true);
        }

        /// <summary>
        /// Same checks and answer as OldPasswordAuthentication, but x(0) is also called on the
        /// package; DoHandshake uses this form when the shared 524288 bit is absent.
        /// </summary>
        private byte[] OldPasswordAuthenticationWithTerminator(String password, byte[] authData, byte packageID)
        {
            if (authData.Length != 8 && authData.Length != 20)
            {
                m_ILog.L(0, "Error", "The authPluginData length should be 8 or 20, but found: ", authData.Length);
                throw Ngd.j("old_password_authentication", "Invalid authentication switch request packet", new object[0]);
            }
            if (authData.Length == 20)
            {
                byte[] shortData = new byte[8];
                NNs.j(authData, 0, shortData, 0, 8);
                authData = shortData;
            }
            Ngo package = new Ngo();
            package.A(Njp.D(authData, password));
            package.x(0);
            SendPackage(m_mysqlClient, package, packageID, true);
            return m_mysqlClient.F().g(true);
        }

        /// <summary>
        /// Handles three cases. An empty password sends a package with only x(0), and over SSL the
        /// ASCII password bytes are sent with x(0). Otherwise a package with x(1) goes out, the
        /// public key is taken from the reply, and the password encrypted by Njp.P with authData
        /// and that key is sent with the key reply's ID plus one.
        /// </summary>
        private byte[] Sha256PasswordAuthentication(String password, byte[] authData, byte packageID, bool isSSL)
        {
            byte[] publicKey = null;
            Ngo package = new Ngo();
            byte[] result;

            if (fi.hz(password))
            {
                package.x(0);
                SendPackage(m_mysqlClient, package, packageID, true);
                result = m_mysqlClient.F().g(true);
            }
            else if (isSSL)
            {
                package.A(fi.VR(password, "ASCII"));
                package.x(0);
                SendPackage(m_mysqlClient, package, packageID, true);
                result = m_mysqlClient.F().g(true);
            }
            else
            {
                Ngo keyRequest = new Ngo();
                keyRequest.x(1);
                SendPackage(m_mysqlClient, keyRequest, packageID, true);
                byte[] keyReply = m_mysqlClient.F().g(true);
                // The key is everything after the 4-byte header: a 455-byte reply yields a
                // 451-byte key.
                publicKey = new byte[keyReply.Length - 4];
                NNs.j(keyReply, 4, publicKey, 0, publicKey.Length);
                packageID = (byte)(NjA.g(keyReply) + 1);
                byte[] encrypted = Njp.P(fi.VR(password, "ASCII"), authData, publicKey);
                package.A(encrypted);
                SendPackage(m_mysqlClient, package, packageID, true);
                result = m_mysqlClient.F().g(true);
            }
            return result;
        }

        /// <summary>
        /// A state machine over the server's replies: 101 sends the scramble and reads the server's
        /// status byte, 4 sends the password, 103 requests the server key with x(2), and 3 or 102
        /// read the final reply and stop. DoHandshake enters with 101 after an auth switch, or with
        /// the status byte from a type-1 reply.
        /// </summary>
        private byte[] CachingSha2PasswordAuthentication(String password, byte[] authData, byte packageID, int state, bool isSSL)
        {
            byte[] publicKey = null;
            byte[] reply = null;
            bool done = false;
            // The guard compares the value before decrementing, so 101 passes run and the 102nd
            // throws.
            int attempts = 100;

            while (!done)
            {
                if (attempts-- < 0)
                {
                    m_ILog.F(0, "Error", "Too many authentication plugin negotiations.");
                    throw Ngd.j("caching_sha2_password_authentication", "Too many authentication plugin negotiations.", new object[0]);
                }

                if (state == 101)
                {
                    if (authData.Length != 20)
                    {
                        m_ILog.L(0, "Error", "The authPluginData length should be 20, but found: ", authData.Length);
                        throw Ngd.j("caching_sha2_password_authentication", "Invalid authentication switch request packet", new object[0]);
                    }
                    Ngo package = new Ngo();
                    package.A(Njp.q(authData, password));
                    SendPackage(m_mysqlClient, package, packageID, true);
                    reply = m_mysqlClient.F().g(true);
                    packageID = (byte)(NjA.g(reply) + 1);
                    int replyType = NjA.j(reply);
                    // An error reply ends the exchange: code 1053 is thrown as LWE, any other code
                    // as AN with error.M().
                    if (replyType == 255)
                    {
                        NgL error = NjA.w(new NWg(reply), m_optionsGroup.y(), m_optionsGroup.r());
                        if (error.h() == 1053)
                        {
                            throw new LWE("Error", error.w());
                        }
                        throw new AN("Error", error.M());
                    }

                    // Picks where the status byte sits from the server version. For '8.0.32-log',
                    // firstDot is 1, secondDot is 3 and the digit run moves patchEnd from 4 to 6,
                    // so 8, 0 and 32 are read. Versions from 5.5.16 on use reply[5], older ones
                    // reply[4].
                    String version = m_optionsGroup.M();
                    int firstDot = version.IndexOf('.');
                    int secondDot = version.IndexOf('.', firstDot + 1);
                    int patchEnd = secondDot + 1;
                    for (int i = patchEnd; i < version.Length; i++)
                    {
                        char ch = version[i];
                        if (ch < '0' || ch > '9')
                        {
                            break;
                        }
                        patchEnd++;
                    }
                    int major = fi.RL(NNz.L(version, 0, firstDot), 0);
                    int minor = fi.RL(NNz.L(version, firstDot + 1, secondDot), 0);
                    int patch = fi.RL(NNz.L(version, secondDot + 1, patchEnd), 0);
                    state = major > 5 || major == 5 && minor > 5 || major == 5 && minor == 5 && patch >= 16 ? reply[5] : reply[4];
                }
                else if (state == 4)
                {
                    byte[] passwordBytes = fi.VR(password, "ASCII");
                    Ngo package = new Ngo();
                    // Over SSL the ASCII password is sent as it is, with x(0) after it.
                    if (isSSL)
                    {
                        package.A(passwordBytes);
                        package.x(0);
                    }
                    else
                    {
                        // Without SSL and without a key yet, the state changes to 103 to fetch the
                        // key, then returns to 4.
                        if (publicKey == null)
                        {
                            state = 103;
                            continue;
                        }
                        byte[] encrypted = Njp.P(passwordBytes, authData, publicKey);
                        package.A(encrypted);
                    }
                    // After sending, state 102 reads the server's final answer on the next pass;
                    // the incremented ID is not used again.
                    SendPackage(m_mysqlClient, package, packageID++, true);
                    state = 102;
                }
                else if (state == 103)
                {
                    Ngo keyRequest = new Ngo();
                    keyRequest.x(2);
                    SendPackage(m_mysqlClient, keyRequest, packageID, true);
                    reply = m_mysqlClient.F().g(true);
                    NWg keyReader = new NWg(reply);
                    // The key reply's 4 header bytes are skipped and the rest is read into
                    // publicKey.
                    keyReader.ad(4);
                    publicKey = new byte[reply.Length - 4];
                    keyReader.mb(publicKey, 0, publicKey.Length);
                    packageID = (byte)(NjA.g(reply) + 1);
                    state = 4;
                }
                else if (state == 3 || state == 102)
                {
                    // 3 and 102 both read one more reply and end the loop with it as the result,
                    // which DoHandshake then checks for type 0.
                    reply = m_mysqlClient.F().g(true);
                    done = true;
                }
                else
                {
                    // Any other state, including an unexpected status byte from the server,
                    // throws.
                    m_ILog.F(0, "Error", "Invalid response packet from server.");
                    throw Ngd.j("caching_sha2_password_authentication", "Invalid response packet from server.", new object[0]);
                }
            }
            return reply;
        }

        /// <summary>
        /// Sends the ASCII password, or nothing for an empty one, followed by x(0), and returns the
        /// reply; both mysql_clear_password and dialog use it.
        /// </summary>
        private byte[] ClearPasswordAuthentication(String password, byte packageID)
        {
            Ngo package = new Ngo();
            if (!fi.hz(password))
            {
                package.A(fi.VR(password, "ASCII"));
            }
            package.x(0);
            SendPackage(m_mysqlClient, package, packageID, true);
            return m_mysqlClient.F().g(true);
        }

        /// <summary>
        /// Chooses the session character set, runs the SET statements, then stores the character
        /// set on the options group. A 'characterset' option wins; otherwise m_optionsGroup.B maps
        /// the charset number from the greeting to a name.
        /// </summary>
        private void InitSessionSettings()
        {
            Nsp characterSet = new Nsp();
            characterSet.q(m_characterSet.q());
            if (characterSet.D() == 0)
            {
                characterSet.q(m_optionsGroup.B(m_serverCharsetNumber));
            }

            NQN sql = new NQN();
            // The statements are joined into one text: with wait_timeout 600 and no
            // net_write_timeout it reads 'SET character_set_results=NULL;set wait_timeout=600;'.
            sql.YX("SET character_set_results=NULL;");
            if (m_net_write_timeout > 0)
            {
                sql.YX("set net_write_timeout=").YX((object)m_net_write_timeout).YX(";");
            }
            if (m_wait_timeout > 0)
            {
                sql.YX("set wait_timeout=").YX((object)m_wait_timeout).YX(";");
            }
            // A failure of these statements is swallowed, so Open continues with the server's own
            // values for them.
            try
            {
                Nji statement = new Nji();
                statement.w(m_optionsGroup, sql.ToString(), m_ILog);
                statement.VN(null, false);
            }
            catch (System.Exception)
            {
            }
            // Stored whether or not the statements above succeeded.
            m_optionsGroup.j(characterSet.q());
        }

        /// <summary>
        /// Reads five server variables in one SELECT and stores each non-null value on the options
        /// group under its column alias. InitContext and GetServerTimeZone later read those names.
        /// </summary>
        private void LoadServerVariables()
        {
            m_ILog.F(2, "Connection", "Loading variables.");
            String sql = "SELECT @@character_set_system AS character_set_system, @@max_allowed_packet AS max_allowed_packet, @@sql_mode AS sql_mode, @@system_time_zone AS system_time_zone, @@time_zone AS time_zone;";
            Ntc resultSet = new Ntc(null, this);
            try
            {
                Nji statement = new Nji();
                statement.w(m_optionsGroup, sql, m_ILog);
                statement.v(resultSet);
                dUL[] columns = resultSet.md();
                while (resultSet.mR())
                {
                    for (int i = 0; i < columns.Length; i++)
                    {
                        String name = columns[i].q();
                        String value = (String)resultSet.Qa(i, 16);
                        if (name != null && value != null)
                        {
                            m_optionsGroup.j(name, value);
                        }
                    }
                }
            }
            finally
            {
                // mV runs in finally; unlike InitSessionSettings, a query failure here propagates
                // and stops Open.
                resultSet.mV();
            }
            m_optionsGroup.u(m_optionsGroup.z("character_set_system"));
        }

        /// <summary>
        /// Replaces the packet limit with the server's max_allowed_packet, never above NjA.T. Text
        /// that int.Parse rejects, such as '4294967296', which overflows int, falls back to NjA.T.
        /// The server time zone is set afterwards.
        /// </summary>
        protected internal void InitContext()
        {
            m_ILog.F(2, "Connection", "Initializing context.");
            m_maxAllowedPackage = parseInt(m_optionsGroup.z("max_allowed_packet"), (int)NjA.T);
            m_maxAllowedPackage = System.Math.Min((int)NjA.T, m_maxAllowedPackage);
            m_optionsGroup.Ny(GetServerTimeZone());
        }

        /// <summary>
        /// Chooses the time zone ID in priority order. A ServerTimeZone setting of LOCAL gives the
        /// local ID, and another setting that passes the fi.hz and fi.Jb checks is used as given.
        /// Otherwise the server's time_zone decides, and SYSTEM defers to system_time_zone when
        /// that is non-empty. Each path that finds nothing keeps the local ID, so time_zone
        /// '+00:00' with no setting gives '+00:00'. Njj.y turns the chosen ID into the result.
        /// </summary>
        private System.TimeZoneInfo GetServerTimeZone()
        {
            String configuredTimeZone = m_connection.mf("ServerTimeZone");
            String localTimeZone = System.TimeZoneInfo.Local.Id;
            String serverTimeZone = localTimeZone;

            if (fi.RO(configuredTimeZone, "LOCAL"))
            {
                serverTimeZone = localTimeZone;
            }
            else if (!fi.hz(configuredTimeZone) && fi.Jb(configuredTimeZone, " ").Length > 0)
            {
                serverTimeZone = configuredTimeZone;
            }
            else
            {
                String timeZone = m_optionsGroup.z("time_zone");
                if (fi.RO("SYSTEM", timeZone))
                {
                    String systemTimeZone = m_optionsGroup.z("system_time_zone");
                    m_ILog.F(2, "Connection", "The system_time_zone is " + systemTimeZone);
                    if (systemTimeZone != null && systemTimeZone.Length > 0)
                    {
                        serverTimeZone = systemTimeZone;
                    }
                }
                else if (!fi.hz(timeZone))
                {
                    serverTimeZone = timeZone;
                }
            }
            m_ILog.F(2, "Connection", "The local timezone is " + localTimeZone + ", the server timezone is " + serverTimeZone);
            return Njj.y(serverTimeZone, this);
        }

        /// <summary>
        /// Only when database.D() is positive, Njp.r is applied to the name, 'USE ' plus the name
        /// is executed, and the name is recorded on the options group.
        /// </summary>
        private void SetCatalog(String catalog)
        {
            Nji statement = new Nji();
            Nsp sql = new Nsp();
            Nsp database = new Nsp();
            database.q(catalog);
            if (database.D() > 0)
            {
                Njp.r(database);
                sql.q("USE ");
                sql.s(database.q());
                statement.w(m_optionsGroup, sql.q(), m_ILog);
                statement.VN(null, false);
                m_optionsGroup.D(database.q());
            }
        }

        /// <summary>
        /// Any exception from int.Parse returns defaultValue, whether the text is null, not numeric
        /// or outside int range: '3307' gives 3307 and 'abc' gives the default.
        /// </summary>
        private int parseInt(String value, int defaultValue)
        {
            try
            {
                return int.Parse(value);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        private NjN GetLogValue()
        {
            if (m_ILog.E())
            {
                return m_ILog;
            }
            return null;
        }

        /// <summary>
        /// Maps a certificate type name to its code through NNz.r. Null and any unlisted name give
        /// 0, the same code as USER. The codes are not sequential: SSHPUBLIC_KEY_FILE is 13,
        /// SSHPUBLIC_KEY_BLOB is 10, and 12 and 15 are never returned.
        /// </summary>
        private static int FindX509CertType(String certType)
        {
            if (certType != null)
            {
                if (NNz.r(certType, "USER"))
                    return 0;
                if (NNz.r(certType, "MACHINE"))
                    return 1;
                if (NNz.r(certType, "PFXFILE"))
                    return 2;
                if (NNz.r(certType, "PFXBLOB"))
                    return 3;
                if (NNz.r(certType, "JKSFILE"))
                    return 4;
                if (NNz.r(certType, "JKSBLOB"))
                    return 5;
                if (NNz.r(certType, "PEMKEY_FILE"))
                    return 6;
                if (NNz.r(certType, "PEMKEY_BLOB"))
                    return 7;
                if (NNz.r(certType, "PUBLIC_KEY_FILE"))
                    return 8;
                if (NNz.r(certType, "PUBLIC_KEY_BLOB"))
                    return 9;
                if (NNz.r(certType, "SSHPUBLIC_KEY_FILE"))
                    return 13;
                if (NNz.r(certType, "SSHPUBLIC_KEY_BLOB"))
                    return 10;
                if (NNz.r(certType, "P7BFILE"))
                    return 11;
                if (NNz.r(certType, "PPKFILE"))
                    return 14;
                if (NNz.r(certType, "XMLFILE"))
                    return 16;
                if (NNz.r(certType, "XMLBLOB"))
                    return 17;
            }
            return 0;
        }

        /// <summary>
        /// False only when no client exists; otherwise whatever m_mysqlClient.g() reports, the same
        /// check Close uses before its quit package.
        /// </summary>
        public bool IsConnected()
        {
            if (m_mysqlClient == null)
                return false;
            return m_mysqlClient.g();
        }

        public int Get_MaxAllowedPackage()
        {
            return m_maxAllowedPackage;
        }

        public int Get_ServerThreadId()
        {
            return m_serverThreadId;
        }

        /// <summary>
        /// Overrides the client timeout only for positive values; UnSetConnectionTimeout restores
        /// m_connectionTimeout, which SetValue's 'timeout' option controls.
        /// </summary>
        public void SetConnectionTimeout(int connectTimeout)
        {
            if (connectTimeout > 0)
            {
                m_mysqlClient.bh(connectTimeout);
            }
        }

        public void UnSetConnectionTimeout()
        {
            m_mysqlClient.bh(m_connectionTimeout);
        }
    }
}
