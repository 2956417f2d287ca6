// Stand-in for the remoting server engine (the MySQL/TDS server, which no part holds) that
// 126's DaemonCommandLine configures and starts: it keeps the settings, checks the connection
// string with the driver's builder and listens on loopback at the configured port, closing each
// connection; it speaks no MySQL or TDS protocol.
namespace dvo160b {
	using System;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;

	/// <summary>
	/// The remoting server that DaemonCommandLine configures and starts. Stand-in for the server
	/// engine: it keeps users, databases, grants and settings, checks a connection string with the
	/// driver's connection-string builder, and listens on this machine (loopback) at the configured
	/// port, closing each connection it accepts; it speaks no MySQL or TDS protocol.
	/// </summary>
	internal sealed class Isd
	{
		private int protocol = 1;
		private int verbosity = 1;
		private string logFile;
		private int logTarget;
		private int port;
		private int maxConnections;
		private int sessionTimeout;
		private string serverName;
		private int certificateStoreType;
		private string certificate;
		private string certificatePassword;
		private string certificateSubject;
		private string connectionString;
		private Dictionary<string, string> users = new Dictionary<string, string>();
		private Dictionary<string, string> databases = new Dictionary<string, string>();
		private List<KeyValuePair<string, string>> grants = new List<KeyValuePair<string, string>>();
		private Dictionary<string, string> variables = new Dictionary<string, string>();
		private List<string> settings = new List<string>();
		private TcpListener listener;

		/// <summary>
		/// Sets the protocol served: 2 for TDS, 1 for MySQL.
		/// </summary>
		internal void M(int protocolType)
		{
			protocol = protocolType;
		}

		/// <summary>
		/// Grants a user access to a database.
		/// </summary>
		internal void q(string database, string user)
		{
			grants.Add(new KeyValuePair<string, string>(database, user));
		}

		/// <summary>
		/// Logs an informational message; written only at verbosity 2 and above.
		/// </summary>
		internal void q(string message)
		{
			if (verbosity >= 2)
			{
				Write(message);
			}
		}

		/// <summary>
		/// Logs an error message.
		/// </summary>
		internal void Py(string message)
		{
			Write(message);
		}

		/// <summary>
		/// Sets a MySQL server variable.
		/// </summary>
		internal void s(string name, string value)
		{
			variables[name] = value;
		}

		/// <summary>
		/// Adds a TDS configuration setting given as "name=value".
		/// </summary>
		internal void C(string setting)
		{
			settings.Add(setting);
		}

		/// <summary>
		/// Sets the log's verbosity, file (none: the console) and target.
		/// </summary>
		internal void f(int logVerbosity, string logPath, int target)
		{
			verbosity = logVerbosity;
			logFile = logPath;
			logTarget = target;
		}

		/// <summary>
		/// Returns the log file's path.
		/// </summary>
		internal string w()
		{
			return logFile;
		}

		/// <summary>
		/// Sets the server's TLS certificate: its store type, file, password and subject.
		/// </summary>
		internal void x(int storeType, string store, string password, string subject)
		{
			certificateStoreType = storeType;
			certificate = store;
			certificatePassword = password;
			certificateSubject = subject;
		}

		/// <summary>
		/// Tests a connection string: the driver's connection-string builder must take every
		/// setting, so an unknown key or a bad value fails here.
		/// </summary>
		internal void x(string testConnectionString)
		{
			DbConnectionStringBuilder builder = (DbConnectionStringBuilder)Activator.CreateInstance(EvdeFen.ODBC.Remoting.ODBCRemotingConfig.RSB_ODBC_CONNNECTION_BUILDER);
			builder.ConnectionString = testConnectionString;
			connectionString = testConnectionString;
		}

		/// <summary>
		/// Adds a user who may connect.
		/// </summary>
		internal void e(string user, string password)
		{
			users[user] = password;
		}

		/// <summary>
		/// Adds a database clients may use, with its connection string.
		/// </summary>
		internal void V(string database, string databaseConnectionString)
		{
			databases[database] = databaseConnectionString;
		}

		internal void T(int localPort)
		{
			port = localPort;
		}

		internal void a(int connections)
		{
			maxConnections = connections;
		}

		/// <summary>
		/// Sets the session timeout in seconds.
		/// </summary>
		internal void w(int seconds)
		{
			sessionTimeout = seconds;
		}

		/// <summary>
		/// Starts listening on the loopback address at the configured port.
		/// </summary>
		internal void H(string name)
		{
			serverName = name;
			TcpListener started = new TcpListener(IPAddress.Loopback, port);
			started.Start();
			listener = started;
			Thread acceptor = new Thread(() => Accept(started));
			acceptor.IsBackground = true;
			acceptor.Start();
		}

		/// <summary>
		/// Stops listening.
		/// </summary>
		internal void s()
		{
			TcpListener running = listener;
			listener = null;
			if (running != null)
			{
				running.Stop();
			}
		}

		private void Accept(TcpListener running)
		{
			try
			{
				while (true)
				{
					using (TcpClient client = running.AcceptTcpClient())
					{
						q(DaemonMessages.Format("{0}: connection from {1} closed; no protocol is served.", new object[] { serverName, client.Client.RemoteEndPoint }));
					}
				}
			} catch (SocketException)
			{
				// Stop() ends the wait for the next connection.
			} catch (ObjectDisposedException)
			{
			}
		}

		private void Write(string message)
		{
			if (KlH.IsNullOrEmpty(logFile))
			{
				Console.WriteLine(message);
			} else
			{
				KlH.AppendToLog(message, logFile);
			}
		}
	}

}
