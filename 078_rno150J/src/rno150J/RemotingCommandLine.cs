/*
 * Defines the daemon's switch names and config-file section names, builds the option list, parses
 * the arguments and configures the controller before the server starts. runAsAService prints help
 * for -h. Otherwise it starts from built-in defaults, reads the config file, and then applies
 * command-line values, which override port, connection limit, timeout, verbosity and log file. It
 * then registers users, databases and access pairs, writes a start message to the log, and
 * requires a connection string, which it passes to controller.u. Finally it hands port, limits and
 * driver name to the controller. Any exception prints the help, calls controller.N() and is
 * replaced by a generic remoting exception.
 */
using System;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using System.IO;

namespace rno150J {
	/// <summary>
	/// Every member shown is static, so the class serves as a holder for names and the startup
	/// routines.
	/// </summary>
	class RemotingCommandLine {
		
		/*
		 * option value: command-line options (long and short)
		 */
		public static string OPTION_cfile_VALUE = "c";
		/// <summary>
		/// Long name paired with short name "c" (OPTION_cfile_VALUE) for the connection string;
		/// config-file uses OPTION_cfile_VALUE2, "f".
		/// </summary>
		public static string OPTION_connection_VALUE = "connection";
		public static string OPTION_database_VALUE = "d";
		public static string OPTION_database_VALUE2 = "database";
		public static string OPTION_cfile_VALUE2 = "f";
		public static string OPTION_confDesc_VALUE = "config-file";
		public static string OPTION_logFile_VALUE = "g";
		public static string OPTION_logFile_VALUE2 = "logfile";
		public static string OPTION_logFormat_VALUE = "logformat";
		public static string OPTION_force_VALUE = "F";
		public static string OPTION_help_VALUE = "h";
		public static string OPTION_help_VALUE2 = "help";
		public static string OPTION_licfile_VALUE = "l";
		public static string OPTION_licfile_VALUE2 = "license";
		public static string OPTION_mConn_VALUE = "m";
		public static string OPTION_maxconn_VALUE = "max-connections"; // Max no. of Allowed TCP/IP Connections
		public static string OPTION_node_VALUE = "n";
		public static string OPTION_nodeId_VALUE = "nodeid";
		public static string OPTION_port_VALUE = "P";
		public static string OPTION_port_VALUE2 = "port";
		public static string OPTION_pwd_VALUE = "p";
		public static string OPTION_pwd_VALUE2 = "password";
		public static string OPTION_timeout_VALUE = "session-timeout";
		public static string OPTION_ptype_VALUE = "t";
		public static string OPTION_ptype_VALUE2 = "protocol";
		public static string OPTION_test_VALUE = "test"; // Test Database Connection
		public static string OPTION_user_VALUE = "u";
		public static string OPTION_user_VALUE2 = "user";
		public static string OPTION_verbosity_VALUE = "v"; // verbosity of log
		public static string OPTION_verbosity_VALUE2 = "verbosity";
		public static string OPTION_version_VALUE = "version";
		
		/// <summary>
		/// Protocol values tested with XFY.i against the --protocol argument and the protocol entry
		/// of the common section.
		/// </summary>
		public static string PROTOCOL_TDS = "TDS";
		public static string PROTOCOL_MYSQL = "MYSQL";
		
		public static string OPTION_sslcert_VALUE = "ssl-cert";
		public static string OPTION_sslsubject_VALUE = "ssl-subject";
		public static string OPTION_sslpassword_VALUE = "ssl-password";
		
		public static string OPTION_inst_VALUE = "install-service";
		public static string OPTION_uninst_VALUE = "uninstall-service";
		
		public static string SVR_CFG_runAsAService = "runAsAService";
		public static string SVR_CFG_MYSQLD = "mysqld";
		public static string SVR_CFG_TDSD = "tdsd";
		
		/// <summary>
		/// Section names read from the config file: users and databases list names with values, acl
		/// entries are passed through XUG.Cr with a comma, and mysql_vars and config are forwarded
		/// to the controller.
		/// </summary>
		public static string SVR_CFG_USERS = "users";
		public static string SVR_CFG_COMMON = "common";
		public static string SVR_CFG_DATABASES = "databases";
		public static string SVR_CFG_ACL = "acl";
		public static string SVR_CFG_MYSQL_VARS = "mysql_vars";
		public static string SVR_CFG_CONFIG = "config";
		
		/// <summary>
		/// Default config file name; when -f is absent it is joined to the directory of the
		/// executing assembly.
		/// </summary>
		public static string SVR_APP_NAME = "EvdeFen.ODBC.QuickBooksOnline.Remoting.ini";

		/// <summary>
		/// Builds an operation description independent of a text format (HTML, PDF, etc..)
		/// </summary>
		/// <returns>A configured list of options to present of the command line</returns>
		internal static CommandLineOptions buildOptions() {
			// The AddOption overload decides the argument rule: no flag gives a switch without
			// value, true requires exactly one value, and a string gives an optional value with
			// that display name.
			CommandLineOptions options = new CommandLineOptions();
			AddOption(options, OPTION_help_VALUE2, OPTION_help_VALUE, XSY.p("Display this help and exit.", new object[0]));

			AddOption(options, OPTION_database_VALUE2, OPTION_database_VALUE,
				XSY.p("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", new object[0]), true);

			AddOption(options, OPTION_user_VALUE2, OPTION_user_VALUE,
				XSY.p("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", new object[0]), true);
				
			AddOption(options, OPTION_pwd_VALUE2, OPTION_pwd_VALUE,
				XSY.p("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", new object[0]), true);
				
			AddOption(options, OPTION_connection_VALUE, OPTION_cfile_VALUE,
				XSY.p("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", new object[0]), true);
				
			AddOption(options, OPTION_port_VALUE2, OPTION_port_VALUE, XSY.p("The port number to use to listen for TCP/IP connections. The default is 3306.", new object[0]), true);
			
			AddOption(options, OPTION_maxconn_VALUE, OPTION_mConn_VALUE, XSY.p("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", new object[0]), true);
			
			AddOption(options, OPTION_timeout_VALUE, null, XSY.p("The session timeout time in seconds. The default is 20.", new object[0]), true);

			AddOption(options, OPTION_confDesc_VALUE, OPTION_cfile_VALUE2, XSY.p("The path of configuration file for the daemon.", new object[0]), true);
			
			AddOption(options, OPTION_ptype_VALUE2, OPTION_ptype_VALUE, XSY.p("The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.", new object[0]), true);
			
			AddOption(options, OPTION_logFile_VALUE2, OPTION_logFile_VALUE, XSY.p("The path of the logfile.", new object[0]), true);
			
			AddOption(options, OPTION_verbosity_VALUE2, OPTION_verbosity_VALUE, XSY.p("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.", new object[0]), true);
			
			// This is the only option built with the optional-argument overload; that path calls
			// Create() without a short name, so the "" passed here is not used.
			AddOption(options, OPTION_test_VALUE, "", XSY.p("The database to test the connection with. If this property is not specified, the default database is used.", new object[0]), "Database");
			
			AddOption(options, OPTION_inst_VALUE, null, XSY.p("Install remoting service.", new object[0]), false);
			AddOption(options, OPTION_uninst_VALUE, null, XSY.p("Uninstall remoting service.", new object[0]), false);
			
			// Options with a null short name go through Create(null), which throws only when the
			// long name is empty as well.
			AddOption(options, OPTION_version_VALUE, null, XSY.p("Displays the version of the driver.", new object[0]));
			return options;
		}
		/// <summary>
		/// Parses a command-line
		/// </summary>
		/// <param name="args">the command-line</param>
		/// <returns>the operation</returns>
		public static CommandLine parseCommandLine(string[] args) {
			// Parsing clears values left from an earlier parse and throws XeW for any dash
			// argument not in the list. Arguments without a dash that no option consumes are
			// ignored.
			CommandLineParser parser=new CommandLineParser();
			CommandLine cmd = parser.Parse(buildOptions(), args);
			return cmd;
		}
		
		/// <summary>
		/// Configures the remoting server from the command line and the config file, or shows the help.
		/// </summary>
		/// <param name="controller">execution controller</param>
		/// <param name="cmd">parsed command-line</param>
		/// <param name="driverName">name of the driver</param>
		public static void runAsAService(pbp controller, CommandLine cmd, string driverName) {
			// A fresh option list is built so the help printer can describe every switch, both for
			// -h and in the error path.
			CommandLineOptions options = buildOptions();
			pUq help = new pUq();
			try {
				if (cmd.HasOption("h")) {
					help.v(driverName, options);
				} else {
					String database = "";
					String user = "";
					String password = "";

					// Defaults used when neither the config file nor the command line gives a
					// value.
					int localPort = 3306;  // default
					int maxConnections = 25; //no of max. allowed connections
					int sessionTimeout = 20;

					// The starting protocol comes from the PROTOCOL_TYPE setting: 1 selects
					// PROTOCOL_MYSQL and any other value selects PROTOCOL_TDS.
					String protocol = EvdeFen.ODBC.Remoting.ODBCRemotingConfig.PROTOCOL_TYPE == 1 ? PROTOCOL_MYSQL : PROTOCOL_TDS;

					String connectionStr = null;
					int verbosity = 1;
					int logMode = 1;
					String logFile = null;

					String confFile = SVR_APP_NAME;
					pUA iniSettings = null;
					
					// Maps the upper-cased database name to its processed connection string so
					// that --test can choose one by name.
					XFF<string, string> ht = new XFF<string, string>();
					
					// ini file options
					XFW<string> databases = null;
					XFW<string> users = null;
					XFW<string> acl = null;

					String sslCert = "";
					String sslSubject = "";
					String sslPassword = "";

					// Whether the protocol comes from -t or from the default, the same choice
					// between controller.E(2) and controller.E(1) follows.
					if (cmd.HasOption(OPTION_ptype_VALUE)) {
						protocol = cmd.GetOptionValue(OPTION_ptype_VALUE);
						if (protocol != null) {
							if (XFY.i(protocol, PROTOCOL_TDS)) {
								controller.E(2);
							} else {
								controller.E(1);
							}
						}
					}
					else {
						if (XFY.i(protocol, PROTOCOL_TDS)) {
							controller.E(2);
						} else {
							controller.E(1);
						}
					}

					// -f gives the config path exactly as typed. Otherwise the default name is
					// joined to the assembly directory with a backslash.
					if (cmd.HasOption(OPTION_cfile_VALUE2)) {
						confFile = cmd.GetOptionValue(OPTION_cfile_VALUE2);
					} else {
						confFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + confFile;
					}

					// The ini file is loaded only when both XUG.DB and XUG.DP allow it; without
					// it, every later ini branch is skipped and only command-line values remain.
					if (!XUG.DB(confFile) && XUG.DP(confFile)) {
						iniSettings = pUA.D(confFile);
						if (iniSettings != null) {
							if (iniSettings.K(SVR_CFG_COMMON)) {
								// A non-empty protocol in the common section replaces the one
								// chosen so far and repeats the E(2)/E(1) choice.
								if (!XUG.DB(iniSettings.l(SVR_CFG_COMMON, OPTION_ptype_VALUE2))) {
									protocol = iniSettings.l(SVR_CFG_COMMON, OPTION_ptype_VALUE2);
									if (protocol != null) {
										if (XFY.i(protocol, PROTOCOL_TDS)) {
											controller.E(2);
										} else {
											controller.E(1);
										}
									}
								}
							}

							// Server settings come from the tdsd section when the protocol matches
							// PROTOCOL_TDS, and from the mysqld section otherwise.
							String sectionName = SVR_CFG_MYSQLD;
							if (protocol != null && XFY.i(protocol, PROTOCOL_TDS)) {
								sectionName = SVR_CFG_TDSD;
							}
							if (iniSettings.K(sectionName)) {
								
								// Int32.Parse throws on a non-numeric value, and the outer catch
								// then prints help and aborts startup.
								if (!XUG.DB(iniSettings.l(sectionName, OPTION_port_VALUE2))) {
									localPort = Int32.Parse(iniSettings.l(sectionName, OPTION_port_VALUE2));
								}

								if (!XUG.DB(iniSettings.l(sectionName, OPTION_maxconn_VALUE))) {
									maxConnections = Int32.Parse(iniSettings.l(sectionName, OPTION_maxconn_VALUE));
								}

								if (!XUG.DB(iniSettings.l(sectionName, OPTION_timeout_VALUE))) {
									sessionTimeout = Int32.Parse(iniSettings.l(sectionName, OPTION_timeout_VALUE));
								}

								if (!XUG.DB(iniSettings.l(sectionName, OPTION_verbosity_VALUE2))) {
									verbosity = Int32.Parse(iniSettings.l(sectionName, OPTION_verbosity_VALUE2));
								}

								// Unlike the neighbouring keys, logfile is assigned without the
								// emptiness test, so an empty or missing entry also replaces the
								// earlier null.
								logFile = iniSettings.l(sectionName, OPTION_logFile_VALUE2);
								if(!XUG.DB(iniSettings.l(sectionName, OPTION_sslcert_VALUE))) {
									sslCert = iniSettings.l(sectionName, OPTION_sslcert_VALUE);
								}
								if(!XUG.DB(iniSettings.l(sectionName, OPTION_sslsubject_VALUE))) {
									sslSubject = iniSettings.l(sectionName, OPTION_sslsubject_VALUE);
								}
								if(!XUG.DB(iniSettings.l(sectionName, OPTION_sslpassword_VALUE))) {
									sslPassword = iniSettings.l(sectionName, OPTION_sslpassword_VALUE);
								}
							}

							if (iniSettings.K(SVR_CFG_USERS)) {
								users = iniSettings.o(SVR_CFG_USERS);
							}
							if (iniSettings.K(SVR_CFG_DATABASES)) {
								databases = iniSettings.o(SVR_CFG_DATABASES);
							}

							if (iniSettings.K(SVR_CFG_ACL)) {
								acl = iniSettings.o(SVR_CFG_ACL);
								if (acl != null) {
									// Each acl key is paired through controller.D with every
									// trimmed entry of its value; for example, key "sales" with
									// two entries makes two calls.
									foreach(string ext in acl) {
										string[] ips = XUG.Cr(iniSettings.l(SVR_CFG_ACL, ext), ",");
										if (ips != null) {
											foreach(string ip in ips) {
												controller.D(ext.Trim(), ip.Trim());
											}
										}
									}
								}
							} else {
								// Without an acl section every database is paired with every user;
								// 2 databases and 3 users give 6 controller.D calls.
								if (databases != null && users != null) {
									foreach(string dbName in databases) {
										foreach(string userName in users) {
											controller.D(dbName.Trim(), userName.Trim());
										}
									}
								}
							}

							if (iniSettings.K(SVR_CFG_MYSQL_VARS)) {
								XFW<string> mysqlvars = iniSettings.o(SVR_CFG_MYSQL_VARS);
								if (mysqlvars != null) {
									foreach(string name in mysqlvars) {
										string val = iniSettings.l(SVR_CFG_MYSQL_VARS, name);
										controller.u(name.Trim(), val.Trim());
									}
								}
							}

							// The config section is forwarded as "name=value" strings, and only
							// for the TDS protocol.
							if (XFY.i(protocol, PROTOCOL_TDS) && iniSettings.K(SVR_CFG_CONFIG)) {
								XFW<string> config = iniSettings.o(SVR_CFG_CONFIG);
								if (config != null) {
									foreach(string name in config) {
										string val = iniSettings.l(SVR_CFG_CONFIG, name);
										controller.D(name.Trim() + "=" + val.Trim());
									}
								}
							}
						}
					}

					// Command-line values are read after the ini file, so any switch given here
					// overrides the file.
					if (cmd.HasOption(OPTION_cfile_VALUE)) {
						connectionStr = cmd.GetOptionValue(OPTION_cfile_VALUE);
					}

					if (cmd.HasOption(OPTION_database_VALUE)) {
						database = cmd.GetOptionValue(OPTION_database_VALUE);
					}

					if (cmd.HasOption(OPTION_user_VALUE)) {
						user = cmd.GetOptionValue(OPTION_user_VALUE);
					}

					if (cmd.HasOption(OPTION_pwd_VALUE)) {
						password = cmd.GetOptionValue(OPTION_pwd_VALUE);
					}

					if (cmd.HasOption(OPTION_port_VALUE)) {
						localPort = Int32.Parse(cmd.GetOptionValue(OPTION_port_VALUE));
					}

					if (cmd.HasOption(OPTION_mConn_VALUE)) {
						maxConnections = Int32.Parse(cmd.GetOptionValue(OPTION_mConn_VALUE));
					}

					if (cmd.HasOption(OPTION_timeout_VALUE)) {
						sessionTimeout = Int32.Parse(cmd.GetOptionValue(OPTION_timeout_VALUE));
					}

					if (cmd.HasOption(OPTION_verbosity_VALUE)) {
						verbosity = Int32.Parse(cmd.GetOptionValue(OPTION_verbosity_VALUE));
					}

					if (cmd.HasOption(OPTION_logFile_VALUE)) {
						logFile = cmd.GetOptionValue(OPTION_logFile_VALUE);
					}

					// Logging is configured before SSL, user and database registration, so later
					// messages use the chosen verbosity and file.
					controller.y(verbosity, logFile, logMode);
					
					if(!XUG.DB(sslCert)) {
						if(XUG.DP(sslCert)) {
							// The type starts at 6 and becomes 2 only when XUG.CX matches ".pfx"
							// against XUG.DW(sslCert); the certificate is used only when XUG.DP
							// accepts its path.
							int sslType = 6;
							if(XUG.CX(".pfx", XUG.DW(sslCert))) {
								sslType = 2;
							}
							controller.X(sslType, sslCert, sslPassword, sslSubject);
						}
					}

					// Without -u every ini user is registered with its ini value. With -u and -p
					// only that pair is registered. With -u alone, the ini users that match the
					// name are registered.
					if (XUG.DB(user)) {
						if (iniSettings != null && users != null) {
							foreach(string userName in users) {
								controller.v(userName.Trim(), iniSettings.l(SVR_CFG_USERS, userName));
							}
						}
					} else {
						if (!XUG.DB(password)) {
							controller.v(user.Trim(), password);
						} else {
							if (iniSettings != null && users != null) {
								foreach(string userName in users) {
									if (XUG.CX(userName.Trim(), user.Trim())) {
										controller.v(userName.Trim(), iniSettings.l(SVR_CFG_USERS, userName));
									}
								}
							}
						}
					}

					// With no -d, every configured database is registered. A -c connection string
					// is reused for all of them; otherwise each database gets its own ini value.
					if (XUG.DB(database)) {
						if (iniSettings != null && databases != null) {
							// The -c value is kept here because connectionStr is overwritten on
							// each pass. After the loop it holds the last database's string; with
							// databases A and B and no -c, it ends as B's processed string.
							String cmdConnectionStr = connectionStr;
							foreach(string dbName in databases) {
								connectionStr = XUG.DB(cmdConnectionStr) ? iniSettings.l(SVR_CFG_DATABASES, dbName) : cmdConnectionStr;

								// The string is passed through pbb.y before it is trimmed and
								// registered, in each of the three registration branches.
								connectionStr = pbb.y(connectionStr);
								controller.T(dbName.Trim(), connectionStr.Trim());
								ht.c(dbName.Trim().ToUpper(), connectionStr.Trim());
							}
						}
					} else {
						if (!XUG.DB(connectionStr)) {
							connectionStr = pbb.y(connectionStr);
							controller.T(database.Trim(), connectionStr.Trim());
						} else {
							if (iniSettings != null && databases != null) {
								foreach(string dbName in databases) {
									// Only the matched database's string is kept in connectionStr.
									if (XUG.CX(dbName.Trim(), database.Trim())) {
										connectionStr = iniSettings.l(SVR_CFG_DATABASES, dbName);
										connectionStr = pbb.y(connectionStr);
										controller.T(dbName.Trim(), connectionStr.Trim());
									}
								}
							}
						}
						// If -d names no database in the ini file and no -c is given,
						// connectionStr stays null, nothing is stored, and the check below throws.
						if (!XUG.DB(connectionStr)) {
							ht.c(database.Trim().ToUpper(), connectionStr.Trim());
						}
					}

					// Without an acl section the command-line database and user are also paired,
					// even when either is still the empty default.
					if (null == acl) {
						controller.D(database.Trim(), user.Trim());
					}
					// End of external database settings

					// Writing out logs to file
					try {
						// Only XeW from the log write is caught here, so an unwritable log file is
						// reported through controller.pu and startup continues.
						XUG.r(XSY.p("{0} remoting server is starting.", new object[] { driverName }), controller.Q());
					} catch (XeW ioe) {
						controller.pu(XSY.p("The remoting server can't write to the log file at '{0}'. Error: {1}.", new object[] { controller.Q(), ioe.u() }));
					}
					
					// Reached with a value in the normal cases: the -c string, the matched
					// database, or the last database in the ini loop.
					if(XUG.DB(connectionStr)) {
						throw XSY.K("", "The connection string cannot be empty.", new object[0]);
					}

					controller.ps(XSY.p("The connection string is set.", new object[0]));

					// test connection
					if (cmd.HasOption(OPTION_test_VALUE)) {
						String testStr = cmd.GetOptionValue(OPTION_test_VALUE);
						// Lookup is by upper-cased name, so "--test sales" finds the entry stored
						// for database "Sales". An unknown or empty name falls back to
						// connectionStr.
						if (!XUG.DB(testStr) && ht.ContainsKey(testStr.ToUpper())) {
							controller.u(ht.c(testStr.ToUpper()));
						} else {
							controller.u(connectionStr);
						}
					} else {
						controller.u(connectionStr);
					}
					controller.ps(XSY.p("Test connection successful.", new object[0]));
					
					// Port, connection limit and timeout are handed over only after the connection
					// string has been passed to controller.u.
					controller.l(localPort);
					controller.o(maxConnections);
					controller.y(sessionTimeout);
					
					controller.p(driverName);
					controller.ps(XSY.p("{0} remoting server starts.", new object[] { driverName }));
					controller.ps(XSY.p("Local port: {0}.", new object[] { ""+localPort }));
				}
			} catch (Exception e) {
				// Every failure ends here: the error is logged, help is printed, controller.N() is
				// attempted with its own exceptions suppressed, and a generic exception replaces
				// the original.
				controller.pu(XSY.p("Error: {0}", new object[] { XUG.Wx(e) }));
				help.v(driverName, options);
				
				if(controller != null) {
					try {
						controller.N();
					} catch (Exception) {
					}
				}
				throw XSY.K("RemotingException", "The remoting daemon can not be started.", new object[0]);
			}
		}

		internal static void AddOption(CommandLineOptions options, String name, String shortname, String desc) {
			AddOption(options, name, shortname, desc, false, false, null);
		}
		internal static void AddOption(CommandLineOptions options, String name, String shortname, String desc, Boolean has_arg) {
			AddOption(options, name, shortname, desc, has_arg, false, null);
		}
		internal static void AddOption(CommandLineOptions options, String name, String shortname, String desc, String has_arg) {
			AddOption(options, name, shortname, desc, true, true, has_arg);
		}

		/// <summary>
		/// AddOption adds an option with its names, description and argument settings
		/// </summary>
		/// <param name="options">Option list to add to</param>
		/// <param name="name">long name</param>
		/// <param name="shortname">short name</param>
		/// <param name="desc">description of the option</param>
		/// <param name="has_arg">whether the option takes an argument</param>
		/// <param name="hasArgname">whether the argument is optional and has its own display name</param>
		/// <param name="argname">display name of the argument</param>
		internal static void AddOption(CommandLineOptions options, String name, String shortname, String desc, Boolean has_arg, Boolean hasArgname, String argname) {
			if (!has_arg) {
				options.AddOption(new OptionBuilder().WithLongName(name).WithDescription(desc).Create(shortname));
			} else {
				if (hasArgname) {
					options.AddOption(new OptionBuilder().WithLongName(name).HasArg().WithArgName(argname).HasOptionalArg().WithDescription(desc).Create());
				} else {
					options.AddOption(new OptionBuilder().WithLongName(name).HasArg().WithArgName(name).WithDescription(desc).Create(shortname));
				}
			}
		}
	}
}
