/*
 * Reads the daemon's command line and an optional config file, merges them with built-in defaults,
 * and configures a yDD server object from the result. CommandLineOptions holds the option
 * definitions, built through OptionBuilder by the AddOption helpers. CommandLineParser fills those
 * CommandLineOption objects with values and returns them in a ParsedCommandLine, which Start
 * queries by short or long name. Start reads the config first and lets most command-line values
 * replace config ones. It then registers users, databases and access pairs, tests a connection,
 * and only after that sets port, limits and name. QueuedTraceListener separately buffers trace
 * output in memory until DrainMessages takes it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

using rjo150g;
namespace RemotingDaemon {
  /// <summary>
  /// Static helpers that declare the daemon's options and turn a parsed command line, plus an
  /// optional config file, into calls on a yDD server.
  /// </summary>
  internal class RemotingCommandLine {
    /// <summary>
    /// Protocol codes handed to server.R by SetProtocol; PROTOCOL_TYPE is also compared with
    /// MysqlProtocolType to pick the default protocol name.
    /// </summary>
    private const int MysqlProtocolType = 1;
    private const int TdsProtocolType = 2;
    /// <summary>
    /// Certificate store codes passed to server.YW. The PFX value is chosen only for certificate
    /// paths that pass the .pfx test; every other path uses the default value 6.
    /// </summary>
    private const int CertStoreTypeDefault = 6;
    private const int CertStoreTypePfxFile = 2;

    /// <summary>
    /// Declares an option that takes no argument. With a null short name,
    /// OptionBuilder.Create(shortName) still succeeds as long as Xor.Xk does not hold for the long
    /// name.
    /// </summary>
    internal static void AddFlag(CommandLineOptions options, string longName, string shortName, string description) {
      AddOption(options, longName, shortName, description, false, false, null);
    }
    internal static void AddOption(CommandLineOptions options, string longName, string shortName, string description, bool hasArg) {
      AddOption(options, longName, shortName, description, hasArg, false, null);
    }
    internal static void AddOptionalArgOption(CommandLineOptions options, string longName, string shortName, string description, string argName) {
      AddOption(options, longName, shortName, description, true, true, argName);
    }
    /// <summary>
    /// Three shapes are built. Optional-argument options go through Create(), which drops
    /// shortName, needs a long name and uses argName as the argument label. Required-argument
    /// options use the long name as their label and keep the short name. Flags get no argument
    /// count, so HasArg stays false for them.
    /// </summary>
    internal static void AddOption(CommandLineOptions options, string longName, string shortName, string description, bool hasArg, bool optionalArg, string argName) {
      if (hasArg) {
        if (optionalArg) {
          options.AddOption(new OptionBuilder().WithLongName(longName).HasArg().WithArgName(argName).HasOptionalArg().WithDescription(description).Create());
        } else {
          options.AddOption(new OptionBuilder().WithLongName(longName).HasArg().WithArgName(longName).WithDescription(description).Create(shortName));
        }
      } else {
        options.AddOption(new OptionBuilder().WithLongName(longName).WithDescription(description).Create(shortName));
      }
    }
    /// <summary>
    /// Any protocol text for which Xry.K(protocol, TdsProtocol) fails, whether MYSQL or anything
    /// else, selects MysqlProtocolType.
    /// </summary>
    private static void SetProtocol(yDD server, string protocol) {
      if (Xry.K(protocol, TdsProtocol)) {
        server.R(TdsProtocolType);
      } else {
        server.R(MysqlProtocolType);
      }
    }
    /// <summary>
    /// Produces a connection string fit for the log. DbConnectionStringBuilder parses the string
    /// and its key lookups ignore case, so Password, password and PWD values all become ****. A
    /// string it cannot parse raises ArgumentException, and the whole value is then replaced by
    /// ****.
    /// </summary>
    private static string MaskConnectionString(string connectionString) {
      try {
        DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
        builder.ConnectionString = connectionString;
        foreach (string key in new string[] { "Password", "PWD" }) {
          if (builder.ContainsKey(key)) {
            builder[key] = "****";
          }
        }
        return builder.ConnectionString;
      } catch (ArgumentException) {
        return "****";
      }
    }
    /// <summary>
    /// Settings are merged in layers: built-in defaults, then the config section for the chosen
    /// protocol, then command-line options, which win for port, max connections, session timeout,
    /// verbosity and log file. Protocol differs: a protocol in the config's common section is read
    /// after -t and replaces it. Any exception ends in the catch block, including FormatException
    /// from int.Parse on a non-numeric value. That block logs it, prints help, calls server.g() and
    /// throws a new exception carrying only a generic message.
    /// </summary>
    public static void Start(yDD server, ParsedCommandLine commandLine, string serverName) {
      CommandLineOptions definitions = CreateOptions();
      yFo help = new yFo();
      try {
        // With the help option nothing is configured, and the method returns after printing usage.
        if (commandLine.HasOption("h")) {
          help.f(serverName, definitions);
        } else {
          // Defaults apply when neither config nor command line supplies a value: port 3306, 25
          // connections, session timeout 20 and verbosity 1. Database, user and password start as
          // empty strings rather than null, so the later Trim calls on them can run.
          string database = "";
          string user = "";
          string password = "";
          int port = 3306;
          int maxConnections = 25;
          int sessionTimeout = 20;
          // The default protocol name follows PROTOCOL_TYPE: 1 gives MYSQL and any other value
          // gives TDS.
          string protocol = EvdeFen.ODBC.Remoting.ODBCRemotingConfig.PROTOCOL_TYPE == MysqlProtocolType ? MysqlProtocol : TdsProtocol;
          string connectionString = null;
          int verbosity = 1;
          int logFormat = 1;
          string logFile = null;
          string configFile = ConfigFileName;
          yFu config = null;
          XmQ<string, string> connectionStrings = new XmQ<string, string>();
          Xma<string> databases = null;
          Xma<string> users = null;
          Xma<string> accessList = null;
          string sslCert = "";
          string sslSubject = "";
          string sslPassword = "";
          // SetProtocol runs here even without -t, so the server gets a protocol code before any
          // config is read; a null option value skips the call.
          if (commandLine.HasOption(ProtocolShort)) {
            protocol = commandLine.GetOptionValue(ProtocolShort);
            if (protocol != null) {
              SetProtocol(server, protocol);
            }
          } else {
            SetProtocol(server, protocol);
          }
          if (commandLine.HasOption(ConfigFileShort)) {
            configFile = commandLine.GetOptionValue(ConfigFileShort);
          } else {
            // Without -f, the config file is looked for in the folder of the executing assembly,
            // built as that folder plus a backslash plus ConfigFileName.
            configFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + configFile;
          }
          // The config is loaded only when Xor.Xk fails and Xor.y holds for the path. Otherwise
          // config stays null, and every later use of config, users and databases is guarded by a
          // null check.
          if (!Xor.Xk(configFile) && Xor.y(configFile)) {
            config = yFu.l(configFile);
            if (config != null) {
              // A protocol in the common section overrides the command-line value and decides
              // which section the remaining settings come from.
              if (config.R(CommonSection) && !Xor.Xk(config.b(CommonSection, ProtocolLong))) {
                protocol = config.b(CommonSection, ProtocolLong);
                if (protocol != null) {
                  SetProtocol(server, protocol);
                }
              }
              // Port, limits, verbosity, log file and SSL values come from mysqld unless the
              // protocol passes the TDS test, in which case they come from tdsd. For example,
              // protocol TDS with port 1434 in tdsd sets port 1434, and a mysqld port is ignored.
              string section = MysqlSection;
              if (protocol != null && Xry.K(protocol, TdsProtocol)) {
                section = TdsSection;
              }
              if (config.R(section)) {
                if (!Xor.Xk(config.b(section, PortLong))) {
                  port = int.Parse(config.b(section, PortLong));
                }
                if (!Xor.Xk(config.b(section, MaxConnectionsLong))) {
                  maxConnections = int.Parse(config.b(section, MaxConnectionsLong));
                }
                if (!Xor.Xk(config.b(section, SessionTimeoutLong))) {
                  sessionTimeout = int.Parse(config.b(section, SessionTimeoutLong));
                }
                if (!Xor.Xk(config.b(section, VerbosityLong))) {
                  verbosity = int.Parse(config.b(section, VerbosityLong));
                }
                // Unlike the other keys, logFile is assigned even when the config value is
                // missing, so whatever config.b returns replaces the null default.
                logFile = config.b(section, LogFileLong);
                if (!Xor.Xk(config.b(section, SslCertKey))) {
                  sslCert = config.b(section, SslCertKey);
                }
                if (!Xor.Xk(config.b(section, SslSubjectKey))) {
                  sslSubject = config.b(section, SslSubjectKey);
                }
                if (!Xor.Xk(config.b(section, SslPasswordKey))) {
                  sslPassword = config.b(section, SslPasswordKey);
                }
              }
              if (config.R(UsersSection)) {
                users = config.d(UsersSection);
              }
              if (config.R(DatabasesSection)) {
                databases = config.d(DatabasesSection);
              }
              // Each key in the acl section names a database, and its value is passed to Xor.AM
              // with a comma. Each resulting entry is trimmed and paired with that database
              // through server.g. Without an acl section, every configured database is paired with
              // every configured user, so 2 databases and 3 users make 6 server.g calls.
              if (config.R(AclSection)) {
                accessList = config.d(AclSection);
                if (accessList != null) {
                  foreach (string aclDatabase in accessList) {
                    string[] aclUsers = Xor.AM(config.b(AclSection, aclDatabase), ",");
                    if (aclUsers != null) {
                      foreach (string aclUser in aclUsers) {
                        server.g(aclDatabase.Trim(), aclUser.Trim());
                      }
                    }
                  }
                }
              } else if (databases != null && users != null) {
                foreach (string databaseName in databases) {
                  foreach (string userName in users) {
                    server.g(databaseName.Trim(), userName.Trim());
                  }
                }
              }
              // Every mysql_vars entry is handed to server.T as a trimmed name and value,
              // whichever protocol is selected.
              if (config.R(MysqlVarsSection)) {
                Xma<string> variables = config.d(MysqlVarsSection);
                if (variables != null) {
                  foreach (string variableName in variables) {
                    string value = config.b(MysqlVarsSection, variableName);
                    server.T(variableName.Trim(), value.Trim());
                  }
                }
              }
              // TDS settings are passed as one name=value string; for example, key packetsize with
              // value " 4096 " becomes packetsize=4096.
              if (Xry.K(protocol, TdsProtocol) && config.R(TdsConfigSection)) {
                Xma<string> settings = config.d(TdsConfigSection);
                if (settings != null) {
                  foreach (string settingName in settings) {
                    string value = config.b(TdsConfigSection, settingName);
                    server.v(settingName.Trim() + "=" + value.Trim());
                  }
                }
              }
            }
          }
          // Command-line values are read after the config, so they replace the config ones.
          // session-timeout has no short name, so it is looked up by its long name.
          if (commandLine.HasOption(ConnectionShort)) {
            connectionString = commandLine.GetOptionValue(ConnectionShort);
          }
          if (commandLine.HasOption(DatabaseShort)) {
            database = commandLine.GetOptionValue(DatabaseShort);
          }
          if (commandLine.HasOption(UserShort)) {
            user = commandLine.GetOptionValue(UserShort);
          }
          if (commandLine.HasOption(PasswordShort)) {
            password = commandLine.GetOptionValue(PasswordShort);
          }
          if (commandLine.HasOption(PortShort)) {
            port = int.Parse(commandLine.GetOptionValue(PortShort));
          }
          if (commandLine.HasOption(MaxConnectionsShort)) {
            maxConnections = int.Parse(commandLine.GetOptionValue(MaxConnectionsShort));
          }
          if (commandLine.HasOption(SessionTimeoutLong)) {
            sessionTimeout = int.Parse(commandLine.GetOptionValue(SessionTimeoutLong));
          }
          if (commandLine.HasOption(VerbosityShort)) {
            verbosity = int.Parse(commandLine.GetOptionValue(VerbosityShort));
          }
          if (commandLine.HasOption(LogFileShort)) {
            logFile = commandLine.GetOptionValue(LogFileShort);
          }
          // Logging is configured only here, after both sources are merged and before the first
          // log message below is written.
          server.j(verbosity, logFile, logFormat);
          // SSL is set up only from config values; no command-line option feeds sslCert,
          // sslSubject or sslPassword.
          if (!Xor.Xk(sslCert) && Xor.y(sslCert)) {
            int certStoreType = CertStoreTypeDefault;
            if (Xor.AE(".pfx", Xor.v(sslCert))) {
              certStoreType = CertStoreTypePfxFile;
            }
            server.YW(certStoreType, sslCert, sslPassword, sslSubject);
          }
          // Without -u, every configured user is registered with the value stored under its name
          // in the users section. With -u and -p, only that user and password are registered. With
          // -u but no -p, configured users whose trimmed name Xor.AE pairs with the given one are
          // registered with their configured values; if none matches, no user is registered.
          if (Xor.Xk(user)) {
            if (config != null && users != null) {
              foreach (string userName in users) {
                server.C(userName.Trim(), config.b(UsersSection, userName));
              }
            }
          } else if (!Xor.Xk(password)) {
            server.C(user.Trim(), password);
          } else if (config != null && users != null) {
            foreach (string userName in users) {
              if (Xor.AE(userName.Trim(), user.Trim())) {
                server.C(userName.Trim(), config.b(UsersSection, userName));
              }
            }
          }
          // Without -d, each configured database is registered, and its string is stored in
          // connectionStrings under its trimmed upper-case name for the test option. When -c was
          // given, commandLineConnection keeps that string for every database. After the loop,
          // connectionString holds the last database's value, which is masked in the log and
          // tested by default; for databases A then B, B's string is the default.
          if (Xor.Xk(database)) {
            if (config != null && databases != null) {
              string commandLineConnection = connectionString;
              foreach (string databaseName in databases) {
                if (Xor.Xk(commandLineConnection)) {
                  connectionString = config.b(DatabasesSection, databaseName);
                }
                connectionString = yDW.y(connectionString);
                server.f(databaseName.Trim(), connectionString.Trim());
                connectionStrings.d(databaseName.Trim().ToUpper(), connectionString.Trim());
              }
            }
          } else {
            // With -d, a -c string is registered under that database name. Otherwise only the
            // configured entry matching -d is used; with no match, connectionString stays null and
            // the empty check below throws.
            if (!Xor.Xk(connectionString)) {
              connectionString = yDW.y(connectionString);
              server.f(database.Trim(), connectionString.Trim());
            } else if (config != null && databases != null) {
              foreach (string databaseName in databases) {
                string databaseConnection = config.b(DatabasesSection, databaseName);
                // Every configured string is converted, but only the one whose name matches the
                // requested database is registered and kept in connectionString.
                databaseConnection = yDW.y(databaseConnection);
                if (Xor.AE(databaseName.Trim(), database.Trim())) {
                  connectionString = databaseConnection;
                  server.f(databaseName.Trim(), connectionString.Trim());
                }
              }
            }
            if (!Xor.Xk(connectionString)) {
              connectionStrings.d(database.Trim().ToUpper(), connectionString.Trim());
            }
          }
          // Without an acl section, the command-line database and user are also granted as a pair,
          // which means two empty names when neither was given.
          if (accessList == null) {
            server.g(database.Trim(), user.Trim());
          }
          // Only an XHa raised by the Xor.n call is caught here; it is reported through server.I
          // and startup continues.
          try {
            Xor.n(XpH.s("{0} remoting server is starting.", new object[] { serverName }), server.q());
          } catch (XHa ex) {
            server.I(XpH.s("The remoting server can't write to the log file at '{0}'. Error: {1}.", new object[] { server.q(), ex.a() }));
          }
          // The empty check comes after the start message, so that message is written even when
          // startup then fails here.
          if (Xor.Xk(connectionString)) {
            throw XpH.O("", "The connection string cannot be empty.", new object[0]);
          }
          server.H(XpH.s("The connection string is {0}.", new object[] { MaskConnectionString(connectionString) }));
          // --test chooses which string is tested. A name found, upper-cased, in connectionStrings
          // selects its string; an unknown or empty name falls back to the default
          // connectionString. The success message is logged only when server.P returns without
          // throwing; otherwise the catch block takes over.
          if (commandLine.HasOption(TestLong)) {
            string testDatabase = commandLine.GetOptionValue(TestLong);
            if (!Xor.Xk(testDatabase) && connectionStrings.ContainsKey(testDatabase.ToUpper())) {
              server.P(connectionStrings.I(testDatabase.ToUpper()));
            } else {
              server.P(connectionString);
            }
          } else {
            server.P(connectionString);
          }
          server.H(XpH.s("Test connection successful.", new object[0]));
          // Port, connection limit, session timeout and name are passed only after the test
          // connection has gone through.
          server.f(port);
          server.y(maxConnections);
          server.K(sessionTimeout);
          server.O(serverName);
          server.H(XpH.s("{0} remoting server starts.", new object[] { serverName }));
          server.H(XpH.s("Local port: {0}.", new object[] { port.ToString() }));
        }
      } catch (Exception ex) {
        // The original exception reaches only the log, as text; the exception thrown below carries
        // the fixed message.
        server.I(XpH.s("Error: {0}", new object[] { Xor.Ek(ex) }));
        help.f(serverName, definitions);
        if (server != null) {
          // Errors from server.g() are swallowed so that the exception thrown below is the one
          // that reaches the caller.
          try {
            server.g();
          } catch (Exception) {
          }
        }
        throw XpH.O("RemotingException", "The remoting daemon can not be started.", new object[0]);
      }
    }
    /// <summary>
    /// Builds a fresh set of definitions on each call. Start uses its set only for help text, while
    /// Parse fills its own, so parsed values are never shared between the two.
    /// </summary>
    internal static CommandLineOptions CreateOptions() {
      CommandLineOptions options = new CommandLineOptions();
      AddFlag(options, HelpLong, HelpShort, XpH.s("Display this help and exit.", new object[0]));
      AddOption(options, DatabaseLong, DatabaseShort, XpH.s("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", new object[0]), true);
      AddOption(options, UserLong, UserShort, XpH.s("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", new object[0]), true);
      AddOption(options, PasswordLong, PasswordShort, XpH.s("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", new object[0]), true);
      AddOption(options, ConnectionLong, ConnectionShort, XpH.s("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", new object[0]), true);
      AddOption(options, PortLong, PortShort, XpH.s("The port number to use to listen for TCP/IP connections. The default is 3306.", new object[0]), true);
      AddOption(options, MaxConnectionsLong, MaxConnectionsShort, XpH.s("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", new object[0]), true);
      AddOption(options, SessionTimeoutLong, null, XpH.s("The session timeout time in seconds. The default is 20.", new object[0]), true);
      AddOption(options, ConfigFileLong, ConfigFileShort, XpH.s("The path of configuration file for the daemon.", new object[0]), true);
      AddOption(options, ProtocolLong, ProtocolShort, XpH.s("The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.", new object[0]), true);
      AddOption(options, LogFileLong, LogFileShort, XpH.s("The path of the logfile.", new object[0]), true);
      AddOption(options, VerbosityLong, VerbosityShort, XpH.s("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.", new object[0]), true);
      // test is the only option whose argument may be left out. Its empty short name is not used,
      // because the optional-argument path calls Create().
      AddOptionalArgOption(options, TestLong, "", XpH.s("The database to test the connection with. If this property is not specified, the default database is used.", new object[0]), "Database");
      AddOption(options, InstallServiceLong, null, XpH.s("Install remoting service.", new object[0]), false);
      AddOption(options, UninstallServiceLong, null, XpH.s("Uninstall remoting service.", new object[0]), false);
      AddFlag(options, VersionLong, null, XpH.s("Displays the version of the driver.", new object[0]));
      return options;
    }
    /// <summary>
    /// The returned ParsedCommandLine holds the same CommandLineOption objects the parser filled,
    /// so their values stay readable after parsing.
    /// </summary>
    public static ParsedCommandLine Parse(string[] args) {
      CommandLineParser parser = new CommandLineParser();
      ParsedCommandLine result = parser.Parse(CreateOptions(), args);
      return result;
    }
    /// <summary>
    /// Option names are compared with both the short and long name of each definition. The section
    /// and key names below are the ones Start reads from the config through yFu.
    /// </summary>
    public static string ConnectionShort= "c";
    public static string ConnectionLong= "connection";
    public static string DatabaseShort= "d";
    public static string DatabaseLong= "database";
    public static string ConfigFileShort= "f";
    public static string ConfigFileLong= "config-file";
    public static string LogFileShort= "g";
    public static string LogFileLong= "logfile";
    public static string LogFormatLong= "logformat";
    public static string LogFormatShort= "F";
    public static string HelpShort= "h";
    public static string HelpLong= "help";
    public static string LicenseShort= "l";
    public static string LicenseLong= "license";
    public static string MaxConnectionsShort= "m";
    public static string MaxConnectionsLong= "max-connections";
    public static string NodeIdShort= "n";
    public static string NodeIdLong= "nodeid";
    public static string PortShort= "P";
    public static string PortLong= "port";
    public static string PasswordShort= "p";
    public static string PasswordLong= "password";
    public static string SessionTimeoutLong= "session-timeout";
    public static string ProtocolShort= "t";
    public static string ProtocolLong= "protocol";
    public static string TestLong= "test";
    public static string UserShort= "u";
    public static string UserLong= "user";
    public static string VerbosityShort= "v";
    public static string VerbosityLong= "verbosity";
    public static string VersionLong= "version";
    public static string TdsProtocol= "TDS";
    public static string MysqlProtocol= "MYSQL";
    public static string SslCertKey= "ssl-cert";
    public static string SslSubjectKey= "ssl-subject";
    public static string SslPasswordKey= "ssl-password";
    public static string InstallServiceLong= "install-service";
    public static string UninstallServiceLong= "uninstall-service";
    public static string RunAsServiceArgument= "runAsAService";
    public static string MysqlSection= "mysqld";
    public static string TdsSection= "tdsd";
    public static string UsersSection= "users";
    public static string CommonSection= "common";
    public static string DatabasesSection= "databases";
    public static string AclSection= "acl";
    public static string MysqlVarsSection= "mysql_vars";
    public static string TdsConfigSection= "config";
    public static string ConfigFileName= "EvdeFen.ODBC.LDAP.Remoting.ini";
  }
  /// <summary>
  /// Trace listener that keeps each written message in an in-memory queue until DrainMessages
  /// removes it. syncRoot guards the queue between writers and the drainer.
  /// </summary>
  internal sealed class QueuedTraceListener : TraceListener {
    private Queue<string> messages= new Queue<string>();
    private object syncRoot= new object();
    public QueuedTraceListener() {
      TraceOutputOptions= TraceOptions.None;
    }
    /// <summary>
    /// Only the first QueuedTraceListener in Trace.Listeners is emptied, because the loop stops
    /// there; with none registered, an empty list is returned. Messages come out in the order they
    /// were written.
    /// </summary>
    public static IList<string> DrainMessages() {
      IList<string> result= new List<string>();
      foreach (TraceListener listener in Trace.Listeners) {
        QueuedTraceListener queued= listener as QueuedTraceListener;
        if (queued != null) {
          lock (queued.syncRoot) {
            while (queued.messages.Count > 0) {
              result.Add(queued.messages.Dequeue());
            }
          }
          break;
        }
      }
      return result;
    }
    public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data) {
      Write(Convert.ToString(data));
    }
    /// <summary>
    /// Items are joined with ", ", and null items become empty text. The separator is added only
    /// once the builder holds text, so leading empty items add none; for example, {null, 1, 2}
    /// gives "1, 2".
    /// </summary>
    public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data) {
      StringBuilder builder= new StringBuilder();
      foreach (object item in data) {
        if (builder.Length > 0) {
          builder.Append(", ");
        }
        builder.Append(Convert.ToString(item));
      }
      Write(builder.ToString());
    }
    /// <summary>
    /// Events without a message are dropped rather than queued.
    /// </summary>
    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id) {
    }
    /// <summary>
    /// These overrides queue only the message text and skip the header that the base TraceListener
    /// writes for events.
    /// </summary>
    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args) {
      Write(string.Format(format, args));
    }
    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message) {
      Write(message);
    }
    public override void Write(string message) {
      lock (syncRoot) {
        messages.Enqueue(message);
      }
    }
    /// <summary>
    /// WriteLine adds no line ending, so each queued entry is one message whichever method wrote
    /// it.
    /// </summary>
    public override void WriteLine(string message) {
      Write(message);
    }
  }
  /// <summary>
  /// Holds the options found on one command line, in the order the parser met them; these are the
  /// same objects that carry the parsed values.
  /// </summary>
  internal class ParsedCommandLine {
    /// <summary>
    /// Goes through ResolveOption, which applies yFn.X and searches only the found options; a name
    /// that matches none gives null to Contains.
    /// </summary>
    public bool HasOption(string name) {
      bool result= options.Contains(ResolveOption(name));
      return result;
    }
    /// <summary>
    /// Collects the values of every found option whose short or long name equals name, compared
    /// without the yFn.X step used by HasOption. Xma.v decides whether null is returned instead of
    /// an array.
    /// </summary>
    private string[] GetOptionValues(string name) {
      Xma<string> values= new Xma<string>();
      foreach (CommandLineOption option in options) {
        if (name.Equals(option.GetShortName()) || name.Equals(option.GetLongName())) {
          values.y(option.GetValues());
        }
      }
      string[] result= values.v() ? null : (string[])values.ToArray(typeof(string));
      return result;
    }
    /// <summary>
    /// Returns the first collected value, or null when GetOptionValues returned null.
    /// </summary>
    public string GetOptionValue(string name) {
      string[] values= GetOptionValues(name);
      string result= values == null ? null : values[0];
      return result;
    }
    private CommandLineOption ResolveOption(string name) {
      name= yFn.X(name);
      foreach (CommandLineOption option in options) {
        if (name.Equals(option.GetShortName()) || name.Equals(option.GetLongName())) {
          return option;
        }
      }
      return null;
    }
    /// <summary>
    /// Called by CommandLineParser once per occurrence, so an option given twice is added twice.
    /// </summary>
    internal void AddOption(CommandLineOption option) {
      options.Add(option);
    }
    private Xma<CommandLineOption> options= new Xma<CommandLineOption>();
  }
  /// <summary>
  /// Single-pass parser. Tokens starting with a dash must name a defined option, an option with an
  /// argument may take the next token as its value, and all other tokens are skipped. Each parse
  /// overwrites the result and definitions fields.
  /// </summary>
  internal sealed class CommandLineParser {
    private ParsedCommandLine result;
    private CommandLineOptions definitions;
    public ParsedCommandLine Parse(CommandLineOptions definitions, string[] args) {
      // Values live on the definition objects, so they are cleared first; otherwise reusing the
      // same CommandLineOptions would carry values from an earlier parse into this one.
      foreach (CommandLineOption definition in definitions.GetOptions()) {
        definition.ClearValues();
      }
      this.definitions= definitions;
      result= new ParsedCommandLine();
      if (args == null) {
        args= new string[0];
      }
      for (int index= 0; index < args.Length; index++) {
        string arg= args[index];
        // Any dash token, single or double, must name a defined option or XHa is thrown, so an
        // undefined -x stops the parse.
        if (arg.StartsWith("--") || arg.StartsWith("-")) {
          string name= arg;
          if (!definitions.HasOption(name)) {
            throw new XHa("CommandLineParser", Xor.At(yFQ.c, new string[] { name }));
          }
          CommandLineOption option= this.definitions.GetOption(name);
          if (option.HasArg()) {
            // The next token counts as the value when it does not start with a dash, or when it
            // does but names no defined option. So -P 3307 sets 3307, while in --test -v 2 a
            // defined -v is not consumed; test gets no value and no error, since its argument is
            // optional. A required argument with no usable next token throws.
            string next= index < args.Length - 1 ? args[index + 1] : null;
            bool isValue= next != null && (!next.StartsWith("--") && !next.StartsWith("-") || !definitions.HasOption(next));
            if (isValue) {
              // The index is advanced past the consumed value so that it is not examined again as
              // a token.
              option.AddValue(yFn.E(next));
              index++;
            } else if (!option.HasOptionalArg()) {
              throw new XHa("CommandLineParser", Xor.At(yFQ.p, new string[] { name }));
            }
          }
          result.AddOption(option);
        }
      }
      return result;
    }
  }
  /// <summary>
  /// Definition of one option that also collects the values parsed for it.
  /// </summary>
  internal sealed class CommandLineOption {
    /// <summary>
    /// argCount Uninitialized (-1) means no argument and SingleArgument (1) means one; HasArg only
    /// checks for a count above zero.
    /// </summary>
    internal const int Uninitialized= -1;
    internal const int SingleArgument= 1;
    private string shortName;
    private string longName;
    private string description;
    private bool required;
    private bool optionalArg;
    /// <summary>
    /// This short constructor assumes one argument. OptionBuilder replaces argCount afterwards, so
    /// flags end with Uninitialized.
    /// </summary>
    internal CommandLineOption(string shortName, string description) : this(shortName, null, SingleArgument, description) {
    }
    private string argName= "arg";
    private int argCount= Uninitialized;
    private Xma<string> values= new Xma<string>();
    internal CommandLineOption(string shortName, string longName, int argCount, string description) {
      this.shortName= shortName;
      this.longName= longName;
      this.argCount= argCount;
      this.description= description;
    }
    public void AddValue(string value) {
      values.Add(value);
    }
    public void ClearValues() {
      values.Clear();
    }
    /// <summary>
    /// The key is the short name, falling back to the long name only when the short one is null; an
    /// empty short name is still returned.
    /// </summary>
    public string GetKey() {
      string key;
      if (shortName == null) {
        key= longName;
      } else {
        key= shortName;
      }
      return key;
    }
    public string GetArgName() {
      return argName;
    }
    public string GetShortName() {
      return shortName;
    }
    public string GetLongName() {
      return longName;
    }
    public Xma<string> GetValues() {
      return values;
    }
    public string GetDescription() {
      return description;
    }
    public bool HasArg() {
      return argCount > 0;
    }
    public bool HasArgName() {
      return argName != null && argName.Length > 0;
    }
    public bool HasLongName() {
      return longName != null;
    }
    public bool HasOptionalArg() {
      return optionalArg;
    }
    public void SetLongName(string longName) {
      this.longName= longName;
    }
    public void SetRequired(bool required) {
      this.required= required;
    }
    public void SetOptionalArg(bool optionalArg) {
      this.optionalArg= optionalArg;
    }
    public void SetArgCount(int argCount) {
      this.argCount= argCount;
    }
    public void SetArgName(string argName) {
      this.argName= argName;
    }
  }
  /// <summary>
  /// Ordered list of defined options. HasOption and GetOption apply yFn.X to the name and then scan
  /// the list linearly, so when names are duplicated the first defined option wins.
  /// </summary>
  internal sealed class CommandLineOptions {
    public CommandLineOptions AddOption(CommandLineOption option) {
      this.options.Add(option);
      return this;
    }
    public Xma<CommandLineOption> GetOptions() {
      return this.options;
    }
    public bool HasOption(string name) {
      name= yFn.X(name);
      foreach (CommandLineOption option in this.options) {
        if (name.Equals(option.GetShortName()) || name.Equals(option.GetLongName())) {
          return true;
        }
      }
      return false;
    }
    public CommandLineOption GetOption(string name) {
      name= yFn.X(name);
      foreach (CommandLineOption option in this.options) {
        if (name.Equals(option.GetShortName()) || name.Equals(option.GetLongName())) {
          return option;
        }
      }
      return null;
    }
    private Xma<CommandLineOption> options= new Xma<CommandLineOption>();
  }
  /// <summary>
  /// Fluent builder: the With and Has methods record settings, and Create turns them into a
  /// CommandLineOption and then calls Reset. Every option therefore starts from defaults, even when
  /// one builder is reused.
  /// </summary>
  internal sealed class OptionBuilder {
    private string longName;
    private string description;
    private string argName;
    private bool required;
    private bool optionalArg;
    private void Reset() {
      description= null;
      argName= "arg";
      longName= null;
      required= false;
      argCount= CommandLineOption.Uninitialized;
      optionalArg= false;
    }
    public OptionBuilder WithLongName(string longName) {
      this.longName= longName;
      return this;
    }
    public OptionBuilder HasArg() {
      argCount= CommandLineOption.SingleArgument;
      return this;
    }
    public OptionBuilder WithArgName(string argName) {
      this.argName= argName;
      return this;
    }
    /// <summary>
    /// An optional argument still sets an argument count, so HasArg is true and the parser tries to
    /// take a value.
    /// </summary>
    public OptionBuilder HasOptionalArg() {
      argCount= CommandLineOption.SingleArgument;
      optionalArg= true;
      return this;
    }
    public OptionBuilder WithDescription(string description) {
      this.description= description;
      return this;
    }
    /// <summary>
    /// Create() serves options without a short name and needs a long name; it throws XHa when
    /// longName is null.
    /// </summary>
    public CommandLineOption Create() {
      if (longName == null) {
        throw new XHa("OptionBuilder", yFQ.U);
      }
      return Create(null);
    }
    public CommandLineOption Create(string shortName) {
      CommandLineOption option= null;
      // XHa is thrown when Xor.Xk holds for both names, before anything is built.
      if (Xor.Xk(shortName) && Xor.Xk(longName)) {
        throw new XHa("OptionBuilder", yFQ.H);
      }
      try {
        option= new CommandLineOption(shortName, description);
        option.SetLongName(longName);
        option.SetRequired(required);
        option.SetOptionalArg(optionalArg);
        option.SetArgCount(argCount);
        option.SetArgName(argName);
      } finally {
        // Reset runs in finally, so a failed build also leaves the builder at its defaults.
        Reset();
      }
      return option;
    }
    private int argCount= CommandLineOption.Uninitialized;
  }
}
