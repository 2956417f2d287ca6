/*
 * Runs a listening server on top of ServerBase and holds server-wide configuration: databases,
 * accounts, feature switches and session variables. Configuration arrives through the public
 * setters, SetOption and the GetSetting override. For each accepted socket, CreateConnection
 * builds a ClientSession and hands it a SessionSnapshot holding new lists with Clone() of every
 * database and account. Databases or accounts added later therefore do not appear in sessions that
 * already exist. The connection callbacks each write one level-2 line when a logger is set.
 */
using System;
using System.Net.Sockets;

namespace App.Keyed
{
    internal sealed class DaemonServer : ServerBase, IRemoteServerHost
    {
        /// <summary>
        /// Discards every entry; it gives the server-wide session variables a log writer that
        /// produces no output.
        /// </summary>
        private sealed class NullLogSink : ILogWriter
        {
            public void WriteEntry(string category, string message)
            {
            }
        }

        private const string ServerTypeName = "MYSQL";
        /// <summary>
        /// Static, so every DaemonServer instance hands the same lock object to ServerBase.
        /// </summary>
        private static object SharedLock = new object();

        private Log log;

        private DataSourceManager dataSources;

        private ItemList<DatabaseDefinition> databases;

        private ItemList<Account> accounts;

        private bool internalDataTrace;
        private SessionVariables sessionVariables;

        private bool enableTransactions;

        private bool enableGrant;

        private bool started;

        /// <summary>
        /// Maps a connection id to the ClientSession built for it in CreateConnection.
        /// </summary>
        private ConnectionDictionary sessions = new ConnectionDictionary();

        public DaemonServer(object owner) : base((object) owner, (object) SharedLock)
        {
            sessionVariables = new SessionVariables(new DaemonServer.NullLogSink());
            this.databases = new ItemList<DatabaseDefinition>();
            dataSources = new DataSourceManager();
        }

        public void Attach(IRemoteHandler handler)
        {
        }

        public string GetServerName()
        {
            string name = ServerTypeName;
            return name;
        }

        public void Start()
        {
            ((IService) this).Run();
        }

        /// <summary>
        /// The started flag makes repeated calls run Start(true) once, until Shutdown clears the
        /// flag.
        /// </summary>
        public void StartServer()
        {
            bool isStarted = started;
            if (!isStarted)
            {
                Start(true);
                started = true;
            }
        }

        /// <summary>
        /// An ExceptionFormatter raised by CloseConnections is rethrown as ConnectorException
        /// unless ignoreErrors is true. The finally block clears started whether closing succeeded
        /// or not, so StartServer can start the server again.
        /// </summary>
        public void Shutdown(bool ignoreErrors)
        {
            try
            {
                CloseConnections();
            }
            catch (ExceptionFormatter ex)
            {
                bool ignore = ignoreErrors;
                if (!ignore)
                {
                    throw new ConnectorException("MySqlDaemon", ExceptionFormatter.GetMessage(ex));
                }
            }
            finally
            {
                started = false;
            }
        }

        public void RegisterHandler(string name, ConnectionFactory factory)
        {
            dataSources.RegisterDriver(name, factory);
        }

        public void SetKeepAliveTime(int time)
        {
            ApplyKeepAliveTime(time);
        }

        public void SetKeepAliveInterval(int interval)
        {
            ApplyKeepAliveInterval(interval);
        }

        public void SetKeepAlive(bool enabled)
        {
            ApplyKeepAlive(enabled);
        }

        /// <summary>
        /// Stores the logger used by the connection callbacks and forwards it to the data source
        /// manager; with a null logger the callbacks in this class skip logging.
        /// </summary>
        public void SetLogger(Log logger)
        {
            log = logger;
            dataSources.SetLogger(logger);
        }

        /// <summary>
        /// Looks the name up among the current connections rather than in the account list, and
        /// returns true only for a found session that reports itself authenticated.
        /// </summary>
        public bool HasAccount(string name)
        {
            ConnectionSession session = (ConnectionSession) GetConnections().Find(name);
            bool result = session != null && session.IsAuthenticated();
            return result;
        }

        public void SendMessage(string name)
        {
            DisableConnection((object) name);
        }

        /// <summary>
        /// The account list is created lazily on first use. Each account is built from "%", the
        /// user and the encoded password, and no duplicate check is made, so adding the same user
        /// twice stores two entries.
        /// </summary>
        public void AddAccount(string user, string password)
        {
            Account account;
            if (accounts == null)
            {
                accounts = new ItemList<Account>();
            }
            account = new Account("%", user, Account.EncodePassword(password));
            accounts.Add((object) account);
        }

        /// <summary>
        /// Rejects a null or empty name, and a name matching an existing database
        /// case-insensitively ("Sales" collides with "sales"), both with ExceptionFormatter. The
        /// constructor takes charset before collation, the reverse of this method's parameter
        /// order.
        /// </summary>
        public void CreateDatabase(string name, string collation, string charset)
        {
            DatabaseDefinition database;
            if (name == null || name == "")
            {
                throw new ExceptionFormatter(ErrorMessages2.FormatMessage("The database name cannot be empty.", new object[0]));
            }
            if (FindDatabase(name) != null)
            {
                string message = "The database '{0}' already exists.";
                object[] args = new object[1];
                args[0] = name;
                throw new ExceptionFormatter(ErrorMessages2.FormatMessage(message, args));
            }
            database = new DatabaseDefinition(name, charset, collation);
            this.databases.Add((object) database);
        }

        /// <summary>
        /// An unknown database name is ignored silently.
        /// </summary>
        public void GrantPrivilege(string databaseName, string user, int level)
        {
            DatabaseDefinition database = FindDatabase(databaseName);
            bool missing = database == null;
            if (!missing)
            {
                database.AddPrivilege(user, 15);
            }
        }

        public void SetSslCertificate(object certificate)
        {
            this.SetCertificate((CertificateItem) certificate);
        }

        public void SetPort(int port)
        {
            SetLocalPort(port);
        }

        /// <summary>
        /// Matches seven fixed option names case-insensitively and casts value to the type each
        /// setter needs, so a value of the wrong type raises InvalidCastException. Names known to
        /// the session variables are set as strings. Anything else becomes a "name=value" setting
        /// passed to GetSetting, whose result is discarded. Example: ("MaxConnections", 10) calls
        /// SetMaxConnections(10).
        /// </summary>
        public void SetOption(string name, object value)
        {
            bool other = !StringSplitter.EqualsIgnoreCase("ListeningPort", name);
            if (!other)
            {
                SetLocalPort((int) value);
            }
            else
            {
                other = !StringSplitter.EqualsIgnoreCase("SSLCert", name);
                if (!other)
                {
                    this.SetCertificate((CertificateItem) value);
                }
                else
                {
                    other = !StringSplitter.EqualsIgnoreCase("SSLAuthenticateClients", name);
                    if (!other)
                    {
                        this.SetAccepting((bool) value);
                    }
                    else
                    {
                        other = !StringSplitter.EqualsIgnoreCase("KeepAlive", name);
                        if (!other)
                        {
                            this.SetKeepAlive((bool) value);
                        }
                        else
                        {
                            other = !StringSplitter.EqualsIgnoreCase("KeepAliveTime", name);
                            if (!other)
                            {
                                SetKeepAliveTime((int) value);
                            }
                            else
                            {
                                other = !StringSplitter.EqualsIgnoreCase("KeepAliveInterval", name);
                                if (!other)
                                {
                                    this.SetKeepAliveInterval((int) value);
                                }
                                else
                                {
                                    other = !StringSplitter.EqualsIgnoreCase("MaxConnections", name);
                                    if (!other)
                                    {
                                        this.SetMaxConnections((int) value);
                                    }
                                    else
                                    {
                                        other = !sessionVariables.Contains(name);
                                        if (!other)
                                        {
                                            sessionVariables.SetValue(name, (string) value);
                                        }
                                        else
                                        {
                                            // string.Concat with object arguments calls ToString
                                            // on value, and a null value contributes an empty
                                            // string, giving "name=".
                                            this.GetSetting(new ConnectionSettings3(string.Concat((object) name, (object) "=", value)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts exactly four edition codes, compared case-sensitively; any other value,
        /// including null, throws ConnectorException.
        /// </summary>
        public void CheckLicense(string edition, string product)
        {
            bool unsupported = !"PRO".Equals(edition) && (!"ENT".Equals(edition) && (!"SRRF".Equals(edition) && !"1SRV".Equals(edition)));
            if (unsupported)
            {
                throw new ConnectorException("checkLicense", ErrorMessages2.FormatMessage("The MySQL Remoting feature is only available with the Professional or Enterprise server license of the {0}.", new object[0]), product);
            }
        }

        /// <summary>
        /// Handles four server-level switches. A query returns the current value as "True" or
        /// "False"; otherwise the setting's boolean is stored and "" is returned. RequireSSL
        /// reports whether a certificate is set; setting it false removes the certificate, and
        /// setting it true changes nothing. Names held by the session variables are updated, and
        /// all others go to the base implementation.
        /// </summary>
        protected internal override string GetSetting(ConnectionSettings3 setting)
        {
            if (setting.NameEquals("InternalDataTrace"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat((object) internalDataTrace);
                }
                internalDataTrace = setting.GetBoolean();
            }
            else if (setting.NameEquals("EnableTransactions"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat((object) enableTransactions);
                }
                enableTransactions = setting.GetBoolean();
            }
            else if (setting.NameEquals("RequireSSL"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat((object) !(GetSslCertificate() == null));
                }
                if (!setting.GetBoolean())
                {
                    this.SetCertificate((CertificateItem) null);
                }
            }
            else if (setting.NameEquals("EnableGrant"))
            {
                if (setting.IsQuery())
                {
                    return string.Concat((object) enableGrant);
                }
                enableGrant = setting.GetBoolean();
            }
            else if (sessionVariables.Contains(setting.GetName()))
            {
                sessionVariables.SetValue(setting.GetName(), setting.GetValue());
            }
            else
            {
                return base.GetSetting(setting);
            }
            return "";
        }

        /// <summary>
        /// Linear, case-insensitive scan by name that skips null entries and returns the first
        /// match, or null when none matches.
        /// </summary>
        private DatabaseDefinition FindDatabase(string name)
        {
            if (this.databases != null)
            {
                for (int i = 0; i < this.databases.Size(); i++)
                {
                    DatabaseDefinition database = this.databases.GetItem(i);
                    if (database != null && TextComparer.EqualsIgnoreCase(name, database.Name))
                    {
                        return database;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null at once when no account was ever added or IsNullOrEmpty holds for the user.
        /// Otherwise it scans under SyncRoot, comparing user names case-insensitively, and returns
        /// the first match.
        /// </summary>
        public Account FindAccount(string user)
        {
            if (accounts != null && (!StringSplitter.IsNullOrEmpty(user)))
            {
                lock (SyncRoot)
                {
                    foreach (Account account in accounts)
                    {
                        if (TextComparer.EqualsIgnoreCase(user, account.UserName))
                        {
                            return account;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks a data source by the database's charset and collation only; the database name
        /// plays no part.
        /// </summary>
        internal DataSource CreateDatabaseHandler(DatabaseDefinition database)
        {
            DataSource source = dataSources.GetDataSource(database.Charset, database.Collation);
            return source;
        }

        /// <summary>
        /// The snapshot captures the current switches, whether a certificate is set, the result of
        /// sessionVariables.Copy(), and new lists holding Clone() of each database and account.
        /// Accounts stays null when no account was ever added, while Databases is always created
        /// because the constructor sets up the database list. The session is registered under its
        /// id before being returned to ServerBase.
        /// </summary>
        protected internal override ConnectionBase CreateConnection(Socket socket, string id)
        {
            ClientSession session = new ClientSession(this, socket, id, log);
            SessionSnapshot snapshot = new SessionSnapshot();
            snapshot.HasCertificate = !(GetSslCertificate() == null);
            snapshot.InternalDataTrace = internalDataTrace;
            snapshot.EnableTransactions = enableTransactions;
            snapshot.EnableGrant = enableGrant;
            snapshot.GlobalSettings = sessionVariables.Copy();
            ConnectionBase result;
            if (this.databases != null)
            {
                snapshot.Databases = new ParameterList<DatabaseDefinition>();
                foreach (DatabaseDefinition database in this.databases)
                {
                    snapshot.Databases.Add(database.Clone());
                }
            }
            if (accounts != null)
            {
                snapshot.Accounts = new ParameterList<Account>();
                foreach (Account account in accounts)
                {
                    snapshot.Accounts.Add(account.Clone());
                }
            }
            session.Attach(snapshot);
            sessions.Put(id, session);
            result = session;
            return result;
        }

        /// <summary>
        /// Writes one level-2 entry categorised by the connection id, in the form
        /// "Code:&lt;code&gt;;Description:&lt;text&gt;;".
        /// </summary>
        protected internal override void OnConnectionOpened(string id, int code, string description)
        {
            bool noLog = log == null;
            if (!noLog)
            {
                Log logger = log;
                int level = 2;
                string category = id;
                object[] parts = new object[5];
                parts[0] = "Code:";
                parts[1] = code;
                parts[2] = ";Description:";
                parts[3] = description;
                parts[4] = ";";
                logger.Write(level, category, string.Concat(parts));
            }
        }

        /// <summary>
        /// Logs the address, port and accept array under an empty category; it never assigns to
        /// accept, so whatever the caller put there stands.
        /// </summary>
        protected internal override void OnAuthorize(string address, int port, bool[] accept)
        {
            bool noLog = log == null;
            if (!noLog)
            {
                Log logger = log;
                int level = 2;
                string category = "";
                object[] parts = new object[7];
                parts[0] = "Address:";
                parts[1] = address;
                parts[2] = ";Port:";
                parts[3] = port;
                parts[4] = ";Accept:";
                parts[5] = accept;
                parts[6] = ";";
                logger.Write(level, category, string.Concat(parts));
            }
        }

        /// <summary>
        /// Same format, level and category as OnConnectionOpened.
        /// </summary>
        protected internal override void OnConnectionClosed(string id, int code, string description)
        {
            bool noLog = log == null;
            if (!noLog)
            {
                Log logger = log;
                int level = 2;
                string category = id;
                object[] parts = new object[5];
                parts[0] = "Code:";
                parts[1] = code;
                parts[2] = ";Description:";
                parts[3] = description;
                parts[4] = ";";
                logger.Write(level, category, string.Concat(parts));
            }
        }

        /// <summary>
        /// Same layout as OnConnectionOpened, but prefixed "ErrorCode:".
        /// </summary>
        protected internal override void OnError(string id, int code, string description)
        {
            bool noLog = log == null;
            if (!noLog)
            {
                Log logger = log;
                int level = 2;
                string category = id;
                object[] parts = new object[5];
                parts[0] = "ErrorCode:";
                parts[1] = code;
                parts[2] = ";Description:";
                parts[3] = description;
                parts[4] = ";";
                logger.Write(level, category, string.Concat(parts));
            }
        }
    }
}
