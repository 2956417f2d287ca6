/*
 * Builds the daemon's option definitions, parses arguments against them, and turns a parsed
 * CommandLine plus an optional INI file into a sequence of calls on an Isd server. Start applies
 * settings in a fixed order: built-in defaults, then the config file section chosen by protocol,
 * then command-line values. As a result, most command-line options override the file, while the
 * file's common protocol key overrides -t. Users, databases and access pairs come from the config
 * file, or are narrowed by -u and -d. Any failure prints help, calls s on the server and throws a
 * new exception.
 */
namespace dvo160b {
	using System;

	using System.Data.Common;
	using System.IO;
	using System.Reflection;

	internal class DaemonCommandLine
	{
		/// <summary>
		/// Registers an option that takes no value; both the short and the long name will match it.
		/// </summary>
		internal static void AddFlag(OptionSet options, string longName, string shortName, string description)
		{
			AddOptionCore(options, longName, shortName, description, false, false, null);
		}

		/// <summary>
		/// When hasArg is true the value is required, and the parser throws a CommandLineException
		/// if no value follows the option.
		/// </summary>
		internal static void AddOption(OptionSet options, string longName, string shortName, string description, bool hasArg)
		{
			AddOptionCore(options, longName, shortName, description, hasArg, false, null);
		}

		/// <summary>
		/// The short name passed in is dropped, because AddOptionCore builds this shape with
		/// Create(), which sets no short name and requires a long name.
		/// </summary>
		internal static void AddOptionalValueOption(OptionSet options, string longName, string shortName, string description, string argName)
		{
			AddOptionCore(options, longName, shortName, description, true, true, argName);
		}

		internal static void AddOptionCore(OptionSet options, string longName, string shortName, string description, bool hasArg, bool optionalArg, string argName)
		{
			// There are three shapes: an optional value (long name only, display name argName), a
			// required value (display name is the long name, short name kept), or no value
			// (argCount stays -1 after the builder reset, so HasArg is false).
			bool noArg = !hasArg;
			if (!noArg)
			{
				bool requiredArg = !optionalArg;
				if (!requiredArg)
				{
					options.AddOption(new OptionBuilder().WithLongName(longName).HasArg().WithArgName(argName).HasOptionalArg().WithDescription(description).Create());
				} else
				{
					options.AddOption(new OptionBuilder().WithLongName(longName).HasArg().WithArgName(longName).WithDescription(description).Create(shortName));
				}
			} else
			{
				options.AddOption(new OptionBuilder().WithLongName(longName).WithDescription(description).Create(shortName));
			}
		}

		/// <summary>
		/// Reads the parsed options in order and configures server; options is rebuilt here only so
		/// help can be printed. When -h is present it prints help and returns before any call on
		/// server.
		/// </summary>
		public static void Start(Isd server, CommandLine commandLine, string serverName)
		{
			OptionSet options = CreateOptions();
			HelpPrinter helpPrinter = new HelpPrinter();
			try
			{
				if (commandLine.HasOption("h"))
				{
					helpPrinter.PrintHelp(serverName, options);
					return;
				}

				// These defaults apply when neither the config file nor the command line supplies
				// a value; logTarget stays 1 and is passed unchanged to f.
				string database = "";
				string user = "";
				string password = "";
				int port = 3306;
				int maxConnections = 25;
				int sessionTimeout = 20;
				// The starting protocol comes from ODBCRemotingConfig.PROTOCOL_TYPE: 1 gives
				// MYSQL, and any other value gives TDS.
				string protocol = EvdeFen.ODBC.Remoting.ODBCRemotingConfig.PROTOCOL_TYPE == 1 ? ProtocolMySql : ProtocolTds;
				string connectionString = null;
				int verbosity = 1;
				int logTarget = 1;
				string logFile = null;
				string configFile = DefaultConfigFileName;
				IniFile config = null;
				TypedDictionary<string, string> databaseConnections = new TypedDictionary<string, string>();
				TypedList<string> databases = null;
				TypedList<string> users = null;
				TypedList<string> aclEntries = null;
				string sslCertificate = "";
				string sslSubject = "";
				string sslPassword = "";

				// M receives 2 when KXY.g(protocol, ProtocolTds) holds and 1 otherwise; it is
				// called again below if the config file names a protocol.
				if (commandLine.HasOption(ProtocolShort))
				{
					protocol = commandLine.GetOptionValue(ProtocolShort);
					if (protocol != null)
					{
						server.M(KXY.g(protocol, ProtocolTds) ? 2 : 1);
					}
				} else
				{
					server.M(KXY.g(protocol, ProtocolTds) ? 2 : 1);
				}

				// A -f path is used as given; otherwise the default file name is joined to the
				// directory of the executing assembly. A missing file is skipped silently, and
				// every later step then runs with config null.
				if (commandLine.HasOption(ConfigFileShort))
				{
					configFile = commandLine.GetOptionValue(ConfigFileShort);
				} else
				{
					configFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + configFile;
				}

				if (!KlH.IsNullOrEmpty(configFile) && KlH.FileExists(configFile))
				{
					config = IniFile.Load(configFile);
					if (config != null)
					{
						// A non-empty protocol key in the common section replaces the -t value, so
						// the file wins over the command line for the protocol.
						if (config.HasSection(CommonSection) && !KlH.IsNullOrEmpty(config.GetValue(CommonSection, ProtocolLong)))
						{
							protocol = config.GetValue(CommonSection, ProtocolLong);
							if (protocol != null)
							{
								server.M(KXY.g(protocol, ProtocolTds) ? 2 : 1);
							}
						}

						// Per-protocol settings come from mysqld, or from tdsd when the protocol
						// is TDS. Their keys are the long option names, such as port and
						// max-connections.
						string section = MySqlSection;
						if (protocol != null && KXY.g(protocol, ProtocolTds))
						{
							section = TdsSection;
						}
						if (config.HasSection(section))
						{
							// int.Parse throws on a non-numeric value, and that lands in the outer
							// catch, which aborts startup.
							if (!KlH.IsNullOrEmpty(config.GetValue(section, PortLong)))
							{
								port = int.Parse(config.GetValue(section, PortLong));
							}
							if (!KlH.IsNullOrEmpty(config.GetValue(section, MaxConnectionsLong)))
							{
								maxConnections = int.Parse(config.GetValue(section, MaxConnectionsLong));
							}
							if (!KlH.IsNullOrEmpty(config.GetValue(section, SessionTimeoutLong)))
							{
								sessionTimeout = int.Parse(config.GetValue(section, SessionTimeoutLong));
							}
							if (!KlH.IsNullOrEmpty(config.GetValue(section, VerbosityLong)))
							{
								verbosity = int.Parse(config.GetValue(section, VerbosityLong));
							}
							// logFile is taken even when the key is empty or absent; -g can
							// override it later.
							logFile = config.GetValue(section, LogFileLong);
							if (!KlH.IsNullOrEmpty(config.GetValue(section, SslCert)))
							{
								sslCertificate = config.GetValue(section, SslCert);
							}
							if (!KlH.IsNullOrEmpty(config.GetValue(section, SslSubject)))
							{
								sslSubject = config.GetValue(section, SslSubject);
							}
							if (!KlH.IsNullOrEmpty(config.GetValue(section, SslPassword)))
							{
								sslPassword = config.GetValue(section, SslPassword);
							}
						}

						if (config.HasSection(UsersSection))
						{
							users = config.GetKeys(UsersSection);
						}
						if (config.HasSection(DatabasesSection))
						{
							databases = config.GetKeys(DatabasesSection);
						}
						// An acl section takes precedence when present: each key is a database,
						// and its value is a comma-separated user list, with each trimmed pair
						// passed to q. Without it, every database is paired with every user, so
						// two databases and three users give six calls.
						if (config.HasSection(AclSection))
						{
							aclEntries = config.GetKeys(AclSection);
							if (aclEntries != null)
							{
								foreach (string aclDatabase in aclEntries)
								{
									string[] allowedUsers = KlH.Split(config.GetValue(AclSection, aclDatabase), ",");
									if (allowedUsers != null)
									{
										foreach (string allowedUser in allowedUsers)
										{
											server.q(aclDatabase.Trim(), allowedUser.Trim());
										}
									}
								}
							}
						} else if (databases != null && users != null)
						{
							foreach (string databaseName in databases)
							{
								foreach (string userName in users)
								{
									server.q(databaseName.Trim(), userName.Trim());
								}
							}
						}

						// Each trimmed mysql_vars entry goes to s as a separate name and value,
						// whatever the protocol.
						if (config.HasSection(MySqlVarsSection))
						{
							TypedList<string> variables = config.GetKeys(MySqlVarsSection);
							if (variables != null)
							{
								foreach (string name in variables)
								{
									string value = config.GetValue(MySqlVarsSection, name);
									server.s(name.Trim(), value.Trim());
								}
							}
						}

						// The config section is applied only for TDS, and each entry is passed as
						// one name=value string.
						if (KXY.g(protocol, ProtocolTds) && config.HasSection(ConfigSection))
						{
							TypedList<string> settings = config.GetKeys(ConfigSection);
							if (settings != null)
							{
								foreach (string name in settings)
								{
									string value = config.GetValue(ConfigSection, name);
									server.C(name.Trim() + "=" + value.Trim());
								}
							}
						}
					}
				}

				// Command-line values are read after the file, so -P, -m, --session-timeout, -v
				// and -g override it; --session-timeout has no short name and is looked up by its
				// long name.
				if (commandLine.HasOption(ConnectionShort))
				{
					connectionString = commandLine.GetOptionValue(ConnectionShort);
				}
				if (commandLine.HasOption(DatabaseShort))
				{
					database = commandLine.GetOptionValue(DatabaseShort);
				}
				if (commandLine.HasOption(UserShort))
				{
					user = commandLine.GetOptionValue(UserShort);
				}
				if (commandLine.HasOption(PasswordShort))
				{
					password = commandLine.GetOptionValue(PasswordShort);
				}
				if (commandLine.HasOption(PortShort))
				{
					port = int.Parse(commandLine.GetOptionValue(PortShort));
				}
				if (commandLine.HasOption(MaxConnectionsShort))
				{
					maxConnections = int.Parse(commandLine.GetOptionValue(MaxConnectionsShort));
				}
				if (commandLine.HasOption(SessionTimeoutLong))
				{
					sessionTimeout = int.Parse(commandLine.GetOptionValue(SessionTimeoutLong));
				}
				if (commandLine.HasOption(VerbosityShort))
				{
					verbosity = int.Parse(commandLine.GetOptionValue(VerbosityShort));
				}
				if (commandLine.HasOption(LogFileShort))
				{
					logFile = commandLine.GetOptionValue(LogFileShort);
				}
				// f receives the logging settings before the SSL, user and database steps run.
				server.f(verbosity, logFile, logTarget);

				// A certificate named in the config file is used only if the file exists; x then
				// receives 2 for a .pfx extension and 6 for any other.
				if (!KlH.IsNullOrEmpty(sslCertificate) && KlH.FileExists(sslCertificate))
				{
					int storeType = 6;
					if (KlH.EqualsIgnoreCase(".pfx", KlH.GetExtension(sslCertificate)))
					{
						storeType = 2;
					}
					server.x(storeType, sslCertificate, sslPassword, sslSubject);
				}

				// With no -u, every config user is registered with its config value. With -u and
				// -p, only that pair is registered. With -u alone, only the config users whose
				// name matches by KlH.EqualsIgnoreCase are registered, each with its config value.
				if (KlH.IsNullOrEmpty(user))
				{
					if (config != null && users != null)
					{
						foreach (string userName in users)
						{
							server.e(userName.Trim(), config.GetValue(UsersSection, userName));
						}
					}
				} else if (!KlH.IsNullOrEmpty(password))
				{
					server.e(user.Trim(), password);
				} else if (config != null && users != null)
				{
					foreach (string userName in users)
					{
						if (KlH.EqualsIgnoreCase(userName.Trim(), user.Trim()))
						{
							server.e(userName.Trim(), config.GetValue(UsersSection, userName));
						}
					}
				}

				// With no -d, every config database is registered. Each uses the -c string when
				// one was given, or else its own entry, with defaults added by
				// ConnectionStringDefaults.AddDefaults.
				if (KlH.IsNullOrEmpty(database))
				{
					if (config != null && databases != null)
					{
						string commandLineConnection = connectionString;
						foreach (string databaseName in databases)
						{
							string databaseConnection = KlH.IsNullOrEmpty(commandLineConnection) ? config.GetValue(DatabasesSection, databaseName) : commandLineConnection;
							databaseConnection = ConnectionStringDefaults.AddDefaults(databaseConnection);
							server.V(databaseName.Trim(), databaseConnection.Trim());
							databaseConnections.Put(databaseName.Trim().ToUpper(), databaseConnection.Trim());
							// With -c, connectionString keeps the defaulted form. Without it, only
							// the first database in GetKeys order sets connectionString, because
							// the value is non-empty afterwards; for databases sales then hr, the
							// default is the sales string.
							if (KlH.IsNullOrEmpty(connectionString) || !KlH.IsNullOrEmpty(commandLineConnection))
							{
								connectionString = databaseConnection;
							}
						}
					}
				} else
				{
					// With -d, a -c string is registered under that database name; otherwise the
					// config entries are scanned until one matches by KlH.EqualsIgnoreCase.
					if (!KlH.IsNullOrEmpty(connectionString))
					{
						connectionString = ConnectionStringDefaults.AddDefaults(connectionString);
						server.V(database.Trim(), connectionString.Trim());
					} else if (config != null && databases != null)
					{
						foreach (string databaseName in databases)
						{
							connectionString = config.GetValue(DatabasesSection, databaseName);
							connectionString = ConnectionStringDefaults.AddDefaults(connectionString);
							if (KlH.EqualsIgnoreCase(databaseName.Trim(), database.Trim()))
							{
								server.V(databaseName.Trim(), connectionString.Trim());
								break;
							}
						}
					}
					// The -d name is stored uppercased so that a --test lookup, which is also
					// uppercased, finds it regardless of case.
					databaseConnections.Put(database.Trim().ToUpper(), connectionString.Trim());
				}

				// Without an acl section, q receives the command-line database and user, which are
				// empty strings unless -d and -u were given.
				if (null == aclEntries)
				{
					server.q(database.Trim(), user.Trim());
				}

				// Only a CommandLineException from writing the start line to the log path returned
				// by w is reported and ignored; other errors reach the outer catch.
				try
				{
					KlH.AppendToLog(DaemonMessages.Format("{0} remoting server is starting.", new object[] { serverName }), server.w());
				} catch (CommandLineException logError)
				{
					server.Py(DaemonMessages.Format("The remoting server can't write to the log file at '{0}'. Error: {1}.", new object[] { server.w(), logError.g() }));
				}
				// An empty connection string at this point aborts startup through the outer catch.
				if (KlH.IsNullOrEmpty(connectionString))
				{
					throw DaemonMessages.CreateException("", "The connection string cannot be empty.", new object[0]);
				}
				// The string is logged through MaskConnectionString, so password-like values
				// appear as asterisks.
				server.q(DaemonMessages.Format("The connection string is {0}.", new object[] { MaskConnectionString(connectionString) }));
				// --test takes an optional database name. If the name is a key in
				// databaseConnections, x is tried with that string; otherwise x is tried with
				// connectionString.
				if (commandLine.HasOption(TestLong))
				{
					string testDatabase = commandLine.GetOptionValue(TestLong);
					if (!KlH.IsNullOrEmpty(testDatabase) && databaseConnections.ContainsKey(testDatabase.ToUpper()))
					{
						server.x(databaseConnections.Get(testDatabase.ToUpper()));
					} else
					{
						server.x(connectionString);
					}
				} else
				{
					server.x(connectionString);
				}
				// These calls run only after x returns without throwing.
				server.q(DaemonMessages.Format("Test connection successful.", new object[0]));
				server.T(port);
				server.a(maxConnections);
				server.w(sessionTimeout);
				server.H(serverName);
				server.q(DaemonMessages.Format("{0} remoting server starts.", new object[] { serverName }));
				server.q(DaemonMessages.Format("Local port: {0}.", new object[] { Convert.ToString((object)port) }));
			} catch (System.Exception error)
			{
				server.Py(DaemonMessages.Format("Error: {0}", new object[] { KlH.GetMessage(error) }));
				helpPrinter.PrintHelp(serverName, options);
				if (server != null)
				{
					try
					{
						server.s();
					} catch (System.Exception)
					{
						//do nothing
					}
				}
				throw DaemonMessages.CreateException("RemotingException", "The remoting daemon can not be started.", new object[0]);
			}
		}

		/// <summary>
		/// Replaces with asterisks the values of keys that contain password, secret or token, or
		/// that equal pwd, in any letter case; for Server=db1;Pwd=abc only the Pwd value changes. A
		/// string that DbConnectionStringBuilder cannot parse is replaced as a whole.
		/// </summary>
		private static string MaskConnectionString(string connectionString)
		{
			try
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = connectionString;
				// Keys are copied to an array first, so assigning through the indexer does not
				// change the collection being enumerated.
				string[] keys = new string[builder.Keys.Count];
				builder.Keys.CopyTo(keys, 0);
				foreach (string key in keys)
				{
					string lowerKey = key.ToLowerInvariant();
					if (lowerKey.Contains("password") || lowerKey == "pwd" || lowerKey.Contains("secret") || lowerKey.Contains("token"))
					{
						builder[key] = "********";
					}
				}
				return builder.ConnectionString;
			} catch (ArgumentException)
			{
				return "********";
			}
		}

		/// <summary>
		/// Builds a fresh definition set on each call; Parse uses it for matching and Start uses it
		/// for help output.
		/// </summary>
		internal static OptionSet CreateOptions()
		{
			OptionSet options = new OptionSet();
			AddFlag(options, HelpLong, HelpShort, DaemonMessages.Format("Display this help and exit.", new object[0]));
			AddOption(options, DatabaseLong, DatabaseShort, DaemonMessages.Format("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", new object[0]), true);
			AddOption(options, UserLong, UserShort, DaemonMessages.Format("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", new object[0]), true);
			AddOption(options, PasswordLong, PasswordShort, DaemonMessages.Format("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", new object[0]), true);
			AddOption(options, ConnectionLong, ConnectionShort, DaemonMessages.Format("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", new object[0]), true);
			AddOption(options, PortLong, PortShort, DaemonMessages.Format("The port number to use to listen for TCP/IP connections. The default is 3306.", new object[0]), true);
			AddOption(options, MaxConnectionsLong, MaxConnectionsShort, DaemonMessages.Format("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", new object[0]), true);
			AddOption(options, SessionTimeoutLong, null, DaemonMessages.Format("The session timeout time in seconds. The default is 20.", new object[0]), true);
			AddOption(options, ConfigFileLong, ConfigFileShort, DaemonMessages.Format("The path of configuration file for the daemon.", new object[0]), true);
			AddOption(options, ProtocolLong, ProtocolShort, DaemonMessages.Format("The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.", new object[0]), true);
			AddOption(options, LogFileLong, LogFileShort, DaemonMessages.Format("The path of the logfile.", new object[0]), true);
			AddOption(options, VerbosityLong, VerbosityShort, DaemonMessages.Format("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.", new object[0]), true);
			// --test is built with Create(), so the empty short name is not used and only --test
			// matches.
			AddOptionalValueOption(options, TestLong, "", DaemonMessages.Format("The database to test the connection with. If this property is not specified, the default database is used.", new object[0]), "Database");
			AddOption(options, InstallServiceLong, null, DaemonMessages.Format("Install remoting service.", new object[0]), false);
			AddOption(options, UninstallServiceLong, null, DaemonMessages.Format("Uninstall remoting service.", new object[0]), false);
			AddFlag(options, VersionLong, null, DaemonMessages.Format("Displays the version of the driver.", new object[0]));
			return options;
		}

		/// <summary>
		/// Matching strips leading hyphens. An unknown hyphenated argument or a missing required
		/// value throws CommandLineException, and plain arguments that are not consumed as values
		/// are ignored.
		/// </summary>
		public static CommandLine Parse(string[] args)
		{
			CommandLineParser parser = new CommandLineParser();
			return parser.Parse(CreateOptions(), args);
		}

		/// <summary>
		/// These are short and long option names plus the INI section names read by Start; several
		/// long names double as keys inside the mysqld and tdsd sections.
		/// </summary>
		public static string ConnectionShort = "c";
		public static string ConnectionLong = "connection";
		public static string DatabaseShort = "d";
		public static string DatabaseLong = "database";
		public static string ConfigFileShort = "f";
		public static string ConfigFileLong = "config-file";
		public static string LogFileShort = "g";
		public static string LogFileLong = "logfile";
		public static string LogFormatLong = "logformat";
		public static string LogFormatShort = "F";
		public static string HelpShort = "h";
		public static string HelpLong = "help";
		public static string LicenseShort = "l";
		public static string LicenseLong = "license";
		public static string MaxConnectionsShort = "m";
		public static string MaxConnectionsLong = "max-connections";
		public static string NodeIdShort = "n";
		public static string NodeIdLong = "nodeid";
		public static string PortShort = "P";
		public static string PortLong = "port";
		public static string PasswordShort = "p";
		public static string PasswordLong = "password";
		public static string SessionTimeoutLong = "session-timeout";
		public static string ProtocolShort = "t";
		public static string ProtocolLong = "protocol";
		public static string TestLong = "test";
		public static string UserShort = "u";
		public static string UserLong = "user";
		public static string VerbosityShort = "v";
		public static string VerbosityLong = "verbosity";
		public static string VersionLong = "version";
		public static string ProtocolTds = "TDS";
		public static string ProtocolMySql = "MYSQL";
		public static string SslCert = "ssl-cert";
		public static string SslSubject = "ssl-subject";
		public static string SslPassword = "ssl-password";
		public static string InstallServiceLong = "install-service";
		public static string UninstallServiceLong = "uninstall-service";
		public static string RunAsService = "runAsAService";
		public static string MySqlSection = "mysqld";
		public static string TdsSection = "tdsd";
		public static string UsersSection = "users";
		public static string CommonSection = "common";
		public static string DatabasesSection = "databases";
		public static string AclSection = "acl";
		public static string MySqlVarsSection = "mysql_vars";
		public static string ConfigSection = "config";
		public static string DefaultConfigFileName = "EvdeFen.ODBC.XML.Remoting.ini";
	}

}
