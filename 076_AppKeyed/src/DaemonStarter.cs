/*
 * Configures and launches a remoting daemon from command-line options and an optional ini file.
 * Run sets the protocol and finds the config file. It reads the protocol-specific section and the
 * users, databases, acl and variable sections, then lets command-line values replace most of those
 * settings. Next it registers users, connection strings and grants on the daemon, opens its log,
 * runs a connection test, and starts with the merged port, limits and timeouts. BuildOptions
 * defines the option table that ParseArguments and Run both use. An exception inside Run's main
 * try block stops the daemon and ends in one generic start-up exception.
 */
using System;
using System.IO;
using System.Reflection;

namespace App.Keyed
{
	internal class DaemonStarter
	{
		/// <summary>
		/// Registers an option with no argument. All three helpers funnel into AddOptionCore and
		/// differ only in the booleans and argument name they pass.
		/// </summary>
		private static void AddFlag(OptionSet optionSet, string longName, string shortName, string description)
		{
			DaemonStarter.AddOptionCore(optionSet, longName, shortName, description, false, false, null);
		}

		private static void AddOption(OptionSet optionSet, string longName, string shortName, string description, bool hasArgument)
		{
			DaemonStarter.AddOptionCore(optionSet, longName, shortName, description, hasArgument, false, null);
		}

		private static void AddNamedArgumentOption(OptionSet optionSet, string longName, string shortName, string description, string argumentName)
		{
			DaemonStarter.AddOptionCore(optionSet, longName, shortName, description, true, true, argumentName);
		}

		/// <summary>
		/// Chooses one of three builder chains. A named-argument option passes argumentName to k
		/// and never uses shortName. An ordinary argument option passes longName in that same place
		/// and does attach shortName. A flag passes neither. AddOption called with hasArgument
		/// false, as for the install and uninstall options, therefore takes the flag branch.
		/// </summary>
		private static void AddOptionCore(OptionSet optionSet, string longName, string shortName, string description, bool hasArgument, bool namedArgument, string argumentName)
		{
			if (hasArgument)
			{
				if (namedArgument)
				{
					optionSet.R(new OptionBuilder().p(longName).D().k(argumentName).q().C(description).C());
				}
				else
				{
					optionSet.R(new OptionBuilder().p(longName).D().k(longName).C(description).F(shortName));
				}
			}
			else
			{
				optionSet.R(new OptionBuilder().p(longName).C(description).F(shortName));
			}
		}

		/// <summary>
		/// Settings are merged from the hard-coded defaults, then the ini file, then the command
		/// line, and a later assignment to the same local wins. The protocol is the exception: a
		/// protocol in the ini common section replaces the one given on the command line.
		/// </summary>
		public static void Run(RemotingDaemonBase daemon, ParsedOptions options, string serviceName)
		{
			daemon.SetServiceName(serviceName);
			OptionSet optionSet = BuildOptions();
			ServiceManager serviceManager = new ServiceManager();
			try
			{
				// The help check uses the short name HelpShort; when it matches, none of the
				// configuration below runs and the daemon is never connected or started here.
				if (options.b(DaemonStarter.HelpShort))
				{
					serviceManager.b(serviceName, optionSet);
				}
				else
				{
					string database = "";
					string user = "";
					string password = "";
					// These defaults apply when neither the ini file nor the command line sets a
					// value. They match the numbers quoted in the BuildOptions help text: port
					// 3306, 25 connections, 20 and 7200 seconds, verbosity 1.
					int port = 3306;
					int maxConnections = 25;
					int sessionTimeout = 20;
					int clientTimeout = 7200;
					string protocol = EvdeFen.ODBC.Remoting.RemotingConfig.PROTOCOL_TYPE;
					string connectionString = null;
					string rawConnectionString = "";
					int verbosity = 1;
					// logFormat is later passed as the scheme to FileLogger.GetLogFileName, where
					// 2 selects the weekly name and 3 the monthly one; every other value gives the
					// daily name. NormalizeLogFormat maps unrecognised values to 1, not to this
					// default of 2.
					int logFormat = 2;
					string logFile = null;
					string configFile = DaemonStarter.DefaultConfigFile;
					IniFile ini = null;
					// Maps trimmed, upper-cased database names to connection strings; the test
					// option lookup and the per-database log lines read from it.
					KeyedStore<string, string> connections = new KeyedStore<string, string>();
					ItemList<string> databases = null;
					ItemList<string> users = null;
					ItemList<string> aclEntries = null;
					// Holds, for each acl key, its value split on commas.
					KeyedStore<string, string[]> acl = new KeyedStore<string, string[]>();
					string sslCert = "";
					string sslSubject = "";
					string sslPassword = "";
					if (options.b(DaemonStarter.ProtocolShort))
					{
						protocol = options.I(DaemonStarter.ProtocolShort);
					}
					// The protocol is applied and the daemon connected before the ini file is
					// read. A protocol in the common section applies a new protocol and calls
					// Connect a second time.
					daemon.SetProtocolType(protocol);
					if (options.b(DaemonStarter.ConfigFileShort))
					{
						configFile = options.I(DaemonStarter.ConfigFileShort);
					}
					else
					{
						// Without the config-file option, the default file name is joined to the
						// directory of the executing assembly.
						configFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + PathUtils.X() + configFile;
					}
					daemon.Connect();
					// The ini file is loaded only when both StringSplitter checks pass. Otherwise
					// ini stays null, which later disables every ini-based user, database and
					// grant path.
					if (!StringSplitter.lt(configFile) && StringSplitter.z(configFile))
					{
						ini = IniFile.W(configFile);
						if (ini != null)
						{
							if (ini.X(DaemonStarter.CommonSection) && !StringSplitter.lt(ini.I(DaemonStarter.CommonSection, DaemonStarter.ProtocolOption)))
							{
								protocol = ini.I(DaemonStarter.CommonSection, DaemonStarter.ProtocolOption);
								daemon.SetProtocolType(protocol);
								daemon.Connect();
							}
							// The TDS protocol reads its settings from TdsdSection; any other
							// protocol, including a null one, uses MysqldSection.
							string section = DaemonStarter.MysqldSection;
							if (protocol != null && TextComparer.T(protocol, DaemonStarter.TdsProtocolValue))
							{
								section = DaemonStarter.TdsdSection;
							}
							if (ini.X(section))
							{
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.PortOption)))
								{
									// int.Parse throws on non-numeric text; the exception reaches
									// the outer catch and aborts start-up.
									port = int.Parse(ini.I(section, DaemonStarter.PortOption));
								}
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.MaxConnectionsOption)))
								{
									maxConnections = int.Parse(ini.I(section, DaemonStarter.MaxConnectionsOption));
								}
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.SessionTimeoutOption)))
								{
									sessionTimeout = int.Parse(ini.I(section, DaemonStarter.SessionTimeoutOption));
								}
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.ClientTimeoutOption)))
								{
									clientTimeout = int.Parse(ini.I(section, DaemonStarter.ClientTimeoutOption));
								}
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.VerbosityOption)))
								{
									verbosity = int.Parse(ini.I(section, DaemonStarter.VerbosityOption));
								}
								// logFile is taken from the section without the emptiness guard
								// used by the other entries, so whatever the section returns
								// replaces the null default.
								logFile = ini.I(section, DaemonStarter.LogfileOption);
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.SslCertOption)))
								{
									sslCert = ini.I(section, DaemonStarter.SslCertOption);
								}
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.SslSubjectOption)))
								{
									sslSubject = ini.I(section, DaemonStarter.SslSubjectOption);
								}
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.SslPasswordOption)))
								{
									sslPassword = ini.I(section, DaemonStarter.SslPasswordOption);
								}
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.LogFormatOption)))
								{
									logFormat = DaemonStarter.NormalizeLogFormat(int.Parse(ini.I(section, DaemonStarter.LogFormatOption)));
								}
								// LogRotationOption is read after LogFormatOption, so when both
								// are present the rotation value decides logFormat.
								if (!StringSplitter.lt(ini.I(section, DaemonStarter.LogRotationOption)))
								{
									logFormat = DaemonStarter.NormalizeLogFormat(int.Parse(ini.I(section, DaemonStarter.LogRotationOption)));
								}
							}
							if (ini.X(DaemonStarter.UsersSection))
							{
								users = ini.n(DaemonStarter.UsersSection);
							}
							if (ini.X(DaemonStarter.DatabasesSection))
							{
								databases = ini.n(DatabasesSection);
							}
							if (ini.X(DaemonStarter.AclSection))
							{
								aclEntries = ini.n(DaemonStarter.AclSection);
								foreach (string aclKey in aclEntries)
								{
									// Each acl value is split on commas; for example, "a,b" stores
									// two values under that key.
									string[] aclValue = StringSplitter.Wk(ini.I(DaemonStarter.AclSection, aclKey), ",");
									acl.A(aclKey, aclValue);
								}
							}
							if (ini.X(DaemonStarter.MysqlVarsSection))
							{
								ItemList<string> mysqlVars = ini.n(DaemonStarter.MysqlVarsSection);
								if (mysqlVars != null)
								{
									foreach (string varName in mysqlVars)
									{
										string varValue = ini.I(DaemonStarter.MysqlVarsSection, varName);
										daemon.SetSetting(varName.Trim(), varValue.Trim());
									}
								}
							}
							// The config section applies only under the TDS protocol and after the
							// variables section. A name present in both sections is therefore
							// passed to SetSetting twice, with the config value last.
							if (TextComparer.T(protocol, DaemonStarter.TdsProtocolValue) && ini.X(DaemonStarter.ConfigSection))
							{
								ItemList<string> configEntries = ini.n(DaemonStarter.ConfigSection);
								if (configEntries != null)
								{
									foreach (string configName in configEntries)
									{
										string configValue = ini.I(DaemonStarter.ConfigSection, configName);
										daemon.SetSetting(configName.Trim(), configValue.Trim());
									}
								}
							}
						}
					}
					// From here on, command-line values overwrite the same locals the ini file
					// filled.
					if (options.b(DaemonStarter.ConnectionShort))
					{
						rawConnectionString = (connectionString = options.I(DaemonStarter.ConnectionShort));
					}
					if (options.b(DaemonStarter.DatabaseShort))
					{
						database = options.I(DaemonStarter.DatabaseShort);
					}
					if (options.b(DaemonStarter.UserShort))
					{
						user = options.I(DaemonStarter.UserShort);
					}
					if (options.b(DaemonStarter.PasswordShort))
					{
						password = options.I(DaemonStarter.PasswordShort);
					}
					if (options.b(DaemonStarter.PortShort))
					{
						port = int.Parse(options.I(DaemonStarter.PortShort));
					}
					if (options.b(DaemonStarter.MaxConnectionsShort))
					{
						maxConnections = int.Parse(options.I(DaemonStarter.MaxConnectionsShort));
					}
					// Session and client timeouts are looked up by their long names because
					// BuildOptions registers them with no short name.
					if (options.b(DaemonStarter.SessionTimeoutOption))
					{
						sessionTimeout = int.Parse(options.I(DaemonStarter.SessionTimeoutOption));
					}
					if (options.b(DaemonStarter.ClientTimeoutOption))
					{
						clientTimeout = int.Parse(options.I(DaemonStarter.ClientTimeoutOption));
					}
					if (options.b(DaemonStarter.VerbosityShort))
					{
						verbosity = int.Parse(options.I(DaemonStarter.VerbosityShort));
					}
					if (options.b(DaemonStarter.LogfileShort))
					{
						logFile = options.I(DaemonStarter.LogfileShort);
					}
					if (options.b(DaemonStarter.LogFormatShort))
					{
						logFormat = DaemonStarter.NormalizeLogFormat(int.Parse(options.I(DaemonStarter.LogFormatShort)));
					}
					// All three log settings are set from the merged values before OpenLog is
					// called.
					daemon.SetSetting(RemotingDaemonBase.VerbosityKey, verbosity);
					daemon.SetSetting(RemotingDaemonBase.LogFileKey, logFile);
					daemon.SetSetting(RemotingDaemonBase.LogFormatKey, logFormat);
					daemon.OpenLog();
					if (!StringSplitter.lt(sslCert) && StringSplitter.z(sslCert))
					{
						// The type value sent with the certificate is 6, or 2 when the .pfx
						// comparison succeeds.
						int sslType = 6;
						if (StringSplitter.WS(".pfx", StringSplitter.O(sslCert)))
						{
							sslType = 2;
						}
						daemon.SendEvent(sslType, sslCert, sslPassword, sslSubject);
					}
					// There are three user paths, chosen by StringSplitter.lt applied first to
					// user and then to password. The first registers every entry of the ini users
					// section with its stored value. The second registers only the given user with
					// the given password. The third registers only the ini users whose trimmed
					// name matches the given user through StringSplitter.WS.
					if (StringSplitter.lt(user))
					{
						if (ini != null && users != null)
						{
							foreach (string userName in users)
							{
								daemon.SetConnectionOption(userName.Trim(), ini.I(DaemonStarter.UsersSection, userName));
							}
						}
					}
					else if (!StringSplitter.lt(password))
					{
						daemon.SetConnectionOption(user.Trim(), password);
					}
					else if (ini != null && users != null)
					{
						foreach (string matchedUser in users)
						{
							if (StringSplitter.WS(matchedUser.Trim(), user.Trim()))
							{
								daemon.SetConnectionOption(matchedUser.Trim(), ini.I(DaemonStarter.UsersSection, matchedUser));
							}
						}
					}
					// When no single database is chosen, every ini database is registered. Each
					// one gets the command-line connection string if that passed the check,
					// otherwise its own ini string. Every string passes through PasswordDecoder.I
					// and is trimmed before it is applied and stored.
					if (StringSplitter.lt(database))
					{
						if (ini != null && databases != null)
						{
							bool useCommandLineConnection = !StringSplitter.lt(connectionString);
							foreach (string dbName in databases)
							{
								if (useCommandLineConnection)
								{
									rawConnectionString = connectionString;
								}
								else
								{
									rawConnectionString = ini.I(DaemonStarter.DatabasesSection, dbName);
								}
								string decoded = PasswordDecoder.I(rawConnectionString);
								daemon.ApplyProperty(dbName.Trim(), decoded.Trim());
								// Keys are trimmed and upper-cased so the test option can match
								// them by upper case; for example, " Sales " is stored as SALES.
								connections.A(dbName.Trim().ToUpper(), decoded.Trim());
							}
							// When the strings came from the ini file, connectionString is set to
							// the stored string of the upper-cased databases.m(0) entry. The
							// empty-string check, the log lines and the default connection test
							// all use that value.
							if (!useCommandLineConnection && databases != null && databases.dy() > 0)
							{
								string firstDatabase = databases.m(0);
								connectionString = connections.s(firstDatabase.Trim().ToUpper());
							}
						}
					}
					else
					{
						// For a named database, a command-line connection string is decoded and
						// applied to it. Otherwise every ini entry is decoded, but only the entry
						// whose name matches database is applied.
						if (!StringSplitter.lt(connectionString))
						{
							connectionString = PasswordDecoder.I(connectionString);
							daemon.ApplyProperty(database.Trim(), connectionString.Trim());
						}
						else if (ini != null && databases != null)
						{
							foreach (string dbEntry in databases)
							{
								rawConnectionString = (connectionString = ini.I(DaemonStarter.DatabasesSection, dbEntry));
								connectionString = PasswordDecoder.I(connectionString);
								if (StringSplitter.WS(dbEntry.Trim(), database.Trim()))
								{
									daemon.ApplyProperty(dbEntry.Trim(), connectionString.Trim());
								}
							}
						}
						connections.A(database.Trim().ToUpper(), connectionString.Trim());
					}
					// With an acl section, grants are enabled and each key is sent once per
					// comma-split value. Without one, every database is paired with every user
					// when both lists exist; for example, 2 databases and 3 users give six
					// SendCommand calls. Failing both, the single database and user pair is sent.
					if (null != aclEntries)
					{
						daemon.SetSetting("EnableGrant", "TRUE");
						foreach (string grantEntry in aclEntries)
						{
							string[] grants = acl.s(grantEntry);
							if (grants != null)
							{
								foreach (string grant in grants)
								{
									daemon.SendCommand(grantEntry.Trim(), grant.Trim());
								}
							}
						}
					}
					else if (databases != null && users != null)
					{
						foreach (string allowedDb in databases)
						{
							foreach (string allowedUser in users)
							{
								daemon.SendCommand(allowedDb.Trim(), allowedUser.Trim());
							}
						}
					}
					else
					{
						daemon.SendCommand(database.Trim(), user.Trim());
					}
					// Only ConnectorException is handled here, and start-up continues after
					// reporting it; any other exception reaches the outer catch.
					try
					{
						StringSplitter.Y(RemotingMessages.FormatMessage("{0} remoting server is starting.", new object[]
						{
							serviceName
						}), FileLogger.GetLogFileName(logFile, logFormat));
					}
					catch (ConnectorException logError)
					{
						daemon.ReportInfo(RemotingMessages.FormatMessage("The remoting server can't write to the log file at '{0}'. Error: {1}.", new object[]
						{
							FileLogger.GetLogFileName(logFile, logFormat),
							logError.l()
						}));
					}
					// This exception goes to the outer catch, which replaces it with the generic
					// start-up failure.
					if (StringSplitter.lt(connectionString))
					{
						throw RemotingMessages.CreateException("", "The connection string cannot be empty.", new object[0]);
					}
					if (!StringSplitter.lt(database))
					{
						daemon.ReportError(RemotingMessages.FormatMessage("The database [{0}] connection string is {1}.", new object[]
						{
							database,
							StringSplitter.vO(connectionString)
						}));
					}
					else if (databases != null)
					{
						foreach (string listedDb in databases)
						{
							string listedKey = listedDb.Trim().ToUpper();
							string listedConnection = connections.s(listedKey);
							daemon.ReportError(RemotingMessages.FormatMessage("The database [{0}] connection string is {1}.", new object[]
							{
								listedDb,
								StringSplitter.vO(listedConnection)
							}));
						}
					}
					// The test option picks the stored string that RunCommands receives. A name
					// not found in connections falls back to connectionString. The lookup
					// upper-cases the name, so "sales" finds SALES.
					if (options.b(DaemonStarter.TestOption))
					{
						string testDatabase = options.I(DaemonStarter.TestOption);
						if (StringSplitter.lt(testDatabase) || !connections.ContainsKey(testDatabase.ToUpper()))
						{
							daemon.RunCommands(connectionString);
						}
						else
						{
							daemon.RunCommands(connections.s(testDatabase.ToUpper()));
						}
					}
					else
					{
						daemon.RunCommands(connectionString);
					}
					// The success line is reached only if RunCommands returns; a throw there goes
					// to the outer catch.
					daemon.ReportError(RemotingMessages.FormatMessage("Connection test successful.", new object[0]));
					// The merged port goes to SetLevel, the connection limit to SetRetryCount and
					// the session timeout to SetCacheExpiry.
					daemon.SetLevel(port);
					daemon.SetRetryCount(maxConnections);
					daemon.SetCacheExpiry(sessionTimeout);
					// With a client timeout of zero or less, SetTimeoutSeconds is not called.
					if (clientTimeout > 0)
					{
						daemon.SetTimeoutSeconds(clientTimeout);
					}
					daemon.Start();
					daemon.ReportError(RemotingMessages.FormatMessage("{0} running on port {1}.", new object[]
					{
						daemon.GetDisplayName(),
						port
					}));
				}
			}
			catch (Exception ex)
			{
				// Reports the error text, passes the option table to the same ServiceManager call
				// used for help, and tries Stop while ignoring any error from it. It then throws
				// one generic exception, so the original cause reaches callers only through
				// ReportInfo.
				daemon.ReportInfo(RemotingMessages.FormatMessage("Error: {0}", new object[]
				{
					StringSplitter.vP(ex)
				}));
				serviceManager.b(serviceName, optionSet);
				if (daemon != null)
				{
					try
					{
						daemon.Stop();
					}
					catch (Exception)
					{
					}
				}
				throw RemotingMessages.CreateException("RemotingException", "The remoting daemon cannot be started.", new object[0]);
			}
		}

		/// <summary>
		/// Builds a new option table on every call. The test option passes "" as its short name,
		/// which AddNamedArgumentOption never uses, and labels its argument Database. Session and
		/// client timeouts, install, uninstall and version get null short names.
		/// </summary>
		public static OptionSet BuildOptions()
		{
			OptionSet optionSet = new OptionSet();
			DaemonStarter.AddFlag(optionSet, DaemonStarter.HelpOption, DaemonStarter.HelpShort, RemotingMessages.FormatMessage("Display this help and exit.", new object[0]));
			DaemonStarter.AddOption(optionSet, DaemonStarter.DatabaseOption, DaemonStarter.DatabaseShort, RemotingMessages.FormatMessage("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.UserOption, DaemonStarter.UserShort, RemotingMessages.FormatMessage("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.PasswordOption, DaemonStarter.PasswordShort, RemotingMessages.FormatMessage("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.ConnectionOption, DaemonStarter.ConnectionShort, RemotingMessages.FormatMessage("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.PortOption, DaemonStarter.PortShort, RemotingMessages.FormatMessage("The port number to use to listen for TCP/IP connections. The default is 3306.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.MaxConnectionsOption, DaemonStarter.MaxConnectionsShort, RemotingMessages.FormatMessage("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.SessionTimeoutOption, null, RemotingMessages.FormatMessage("The session timeout time in seconds. The default is 20.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.ClientTimeoutOption, null, RemotingMessages.FormatMessage("The client inactivity timeout time in seconds. The default is 7200.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.ConfigFileOption, DaemonStarter.ConfigFileShort, RemotingMessages.FormatMessage("The path of the configuration file for the daemon.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.ProtocolOption, DaemonStarter.ProtocolShort, RemotingMessages.FormatMessage("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.LogfileOption, DaemonStarter.LogfileShort, RemotingMessages.FormatMessage("The path of the logfile.", new object[0]), true);
			DaemonStarter.AddOption(optionSet, DaemonStarter.VerbosityOption, DaemonStarter.VerbosityShort, RemotingMessages.FormatMessage("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", new object[0]), true);
			DaemonStarter.AddNamedArgumentOption(optionSet, DaemonStarter.TestOption, "", RemotingMessages.FormatMessage("The database to test the connection with. If this property is not specified, the default database is used.", new object[0]), "Database");
			DaemonStarter.AddOption(optionSet, DaemonStarter.InstallServiceOption, null, RemotingMessages.FormatMessage("Install remoting service.", new object[0]), false);
			DaemonStarter.AddOption(optionSet, DaemonStarter.UninstallServiceOption, null, RemotingMessages.FormatMessage("Uninstall remoting service.", new object[0]), false);
			DaemonStarter.AddFlag(optionSet, DaemonStarter.VersionOption, null, RemotingMessages.FormatMessage("Displays the version of the driver.", new object[0]));
			OptionSet result = optionSet;
			return result;
		}

		/// <summary>
		/// Parses args against a freshly built BuildOptions table.
		/// </summary>
		public static ParsedOptions ParseArguments(string[] args)
		{
			OptionParser parser = new OptionParser();
			ParsedOptions result = parser.g(DaemonStarter.BuildOptions(), args);
			return result;
		}

		/// <summary>
		/// Keeps 0 through 3 unchanged and maps any other value to 1; for example, 7 becomes 1,
		/// which GetLogFileName treats as the daily scheme.
		/// </summary>
		private static int NormalizeLogFormat(int format)
		{
			int result;
			switch (format)
			{
			case 0:
				result = 0;
				break;
			case 1:
				result = 1;
				break;
			case 2:
				result = 2;
				break;
			case 3:
				result = 3;
				break;
			default:
				result = 1;
				break;
			}
			return result;
		}

		/// <summary>
		/// Long and short option names. Two short names differ only by case: P for port and p for
		/// password.
		/// </summary>
		public static string ConnectionShort = "c";
		public static string ConnectionOption = "connection";
		public static string DatabaseShort = "d";
		public static string DatabaseOption = "database";
		public static string ConfigFileShort = "f";
		public static string ConfigFileOption = "config-file";
		public static string LogfileShort = "g";
		public static string LogfileOption = "logfile";
		public static string LogFormatOption = "logformat";
		public static string LogFormatShort = "F";
		public static string LogRotationOption = "logrotationscheme";
		public static string HelpShort = "h";
		public static string HelpOption = "help";
		public static string LicenseShort = "l";
		public static string LicenseOption = "license";
		public static string MaxConnectionsShort = "m";
		public static string MaxConnectionsOption = "max-connections";
		public static string NodeIdShort = "n";
		public static string NodeIdOption = "nodeid";
		public static string BuildShort = "b";
		public static string BuildOption = "build";
		public static string PortShort = "P";
		public static string PortOption = "port";
		public static string PasswordShort = "p";
		public static string PasswordOption = "password";
		public static string SessionTimeoutOption = "session-timeout";
		public static string ClientTimeoutOption = "client-timeout";
		public static string ProtocolShort = "t";
		public static string ProtocolOption = "protocol";
		public static string TestOption = "test";
		public static string UserShort = "u";
		public static string UserOption = "user";
		public static string VerbosityShort = "v";
		public static string VerbosityOption = "verbosity";
		public static string VersionOption = "version";
		public static string TdsProtocolValue = "TDS";
		public static string MysqlProtocolValue = "MYSQL";
		public static string SslCertOption = "ssl-cert";
		public static string SslSubjectOption = "ssl-subject";
		public static string SslPasswordOption = "ssl-password";
		public static string InstallServiceOption = "install-service";
		public static string UninstallServiceOption = "uninstall-service";
		public static string RunAsServiceKey = "runAsAService";
		/// <summary>
		/// Ini section names; the protocol-specific settings come from MysqldSection or
		/// TdsdSection.
		/// </summary>
		public static string MysqldSection = "mysqld";
		public static string TdsdSection = "tdsd";
		public static string UsersSection = "users";
		public static string CommonSection = "common";
		public static string DatabasesSection = "databases";
		public static string AclSection = "acl";
		public static string MysqlVarsSection = "mysql_vars";
		public static string ConfigSection = "config";
		/// <summary>
		/// Default file name, combined with the executing assembly's directory when no config-file
		/// option is given.
		/// </summary>
		public static string DefaultConfigFile = "EvdeFen.ODBC.OracleSalesCloud.Remoting.ini";
	}
}
