/*
 * Base for a remoting server that wraps one of two protocol daemons and implements the callbacks
 * they raise. t(int) chooses the daemon, and most public methods forward to whichever daemon field
 * is non-null, doing nothing when neither is set. Connection callbacks record each validated
 * host's last-activity time in lastActivity. An optional timer started by u(int) disconnects hosts
 * that stay idle longer than idleTimeout minutes. The log methods expand the configured path by
 * the rollover setting, write through jOM or to the console, and also pass each message to QdV.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace djo160V
{
	internal abstract class QPO : jUK, QQT
	{
		private static object syncRoot = new object();
		
		private jUH mySqlDaemon;
		
		private QjB tdsDaemon;
		
		private Timer idleTimer;
		
		/// <summary>
		/// Maps a host string to the local time it was last seen. It is guarded by locking on the
		/// map itself, because the timer callback runs on a thread-pool thread.
		/// </summary>
		private jXH<string, System.DateTime> lastActivity;
		
		/// <summary>
		/// Idle limit in minutes; it stays -1 until u(int) sets it, and a timer exists only while
		/// it is positive.
		/// </summary>
		private int idleTimeout;
		
		private QiV clientFilter;
		
		private int verbosity;
		
		private string logFile;
		
		/// <summary>
		/// Selects the file-name pattern in ExpandLogPath: 1 adds year, month and hour; 2 adds year
		/// and month; 0 and any other value add year, month and day.
		/// </summary>
		private int logRollover;
		
		protected internal bool cxt;
		
		protected internal QPO()
		{
			this.mySqlDaemon = null;
			this.tdsDaemon = null;
			this.idleTimer = null;
			this.lastActivity = new jXH<string, System.DateTime>();
			this.idleTimeout = -1;
			this.clientFilter = null;
			this.verbosity = 1;
			this.logFile = null;
			this.logRollover = -1;
			this.cxt = false;
		}
		
		/// <summary>
		/// Value 1 selects the first daemon and 2 the second, and choosing one clears the other
		/// field so dispatch never sees both. Repeating the same value keeps the existing instance,
		/// and any other value changes nothing.
		/// </summary>
		public void t(int driverType)
		{
			bool isMySQL = (driverType == 1);
			if (isMySQL)
			{
				this.tdsDaemon = null;
				bool hasMySQLDriver = (this.mySqlDaemon == null);
				if (hasMySQLDriver)
				{
					this.mySqlDaemon = new jsn(this, this);
				}
			}
			else
			{
				bool isTDS = (driverType == 2);
				if (isTDS)
				{
					this.mySqlDaemon = null;
					bool hasTDSDriver = (this.tdsDaemon == null);
					if (hasTDSDriver)
					{
						this.tdsDaemon = new QjB(this, this);
					}
				}
			}
		}
		
		/// <summary>
		/// Starts the selected daemon; the name argument is not passed on.
		/// </summary>
		public virtual void s(string productName)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.R();
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					this.tdsDaemon.H();
				}
			}
		}
		
		public virtual void Sf()
		{
			this.s("the driver");
		}
		
		/// <summary>
		/// Stops the selected daemon, then releases the idle timer if one exists.
		/// </summary>
		public virtual void H()
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.y();
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					this.tdsDaemon.y();
				}
			}
			bool hasTimer = (this.idleTimer != null);
			if (hasTimer)
			{
				this.idleTimer.Dispose();
			}
		}
		
		/// <summary>
		/// Parses the argument string into options and copies each name/value pair into a gB titled
		/// by the active daemon kind. It then calls that object's three finishing methods in order.
		/// </summary>
		public void y(string args)
		{
			gs options = new gs(args);
			gB gui = new gB((this.mySqlDaemon != null ? "MySQL" : "TDS") + " Remoting ODBC");
			for (; ; )
			{
				gU opt = options.V();
				bool isLast = (opt == null);
				if (!isLast)
				{
					gui.w(opt.Q, opt.u);
				}
				else
				{
					break;
				}
			}
			gui.qV();
			gui.Vu();
			gui.qf();
		}
		
		public void G(string host, string port)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.I(host, port);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					this.tdsDaemon.B(host, port);
				}
			}
		}
		
		public void d(string property, string value)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.R(property, value);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					this.tdsDaemon.x(property, value);
				}
			}
		}
		
		/// <summary>
		/// Only the first daemon takes this setting; with the second daemon selected the call does
		/// nothing.
		/// </summary>
		public void t(string userId, string appDescriptor)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.u(userId, appDescriptor);
			}
		}
		
		/// <summary>
		/// A null or empty pw is ignored, and so is the call when the second daemon is selected.
		/// </summary>
		public void K(string pw, string key)
		{
			bool hasPW = (pw != null && pw.Length > 0);
			if (hasPW)
			{
				bool hasJava = (this.mySqlDaemon != null);
				if (hasJava)
				{
					this.mySqlDaemon.V().c(pw, key);
				}
			}
		}
		
		public void w(int policy, string pubCertPath, string serverCert, string caCert)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				QiV clientCert = new QiV(policy, pubCertPath, serverCert, caCert);
				this.mySqlDaemon.Xg(clientCert);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					QiV clientCert = new QiV(policy, pubCertPath, serverCert, caCert);
					this.tdsDaemon.Xg(clientCert);
				}
			}
		}
		
		/// <summary>
		/// Any running timer is replaced and recorded activity is cleared, so a new timeout starts
		/// from an empty map. A positive timeout starts a timer that calls w at once and then every
		/// 5000 ms; zero or a negative value leaves idle disconnection off.
		/// </summary>
		public void u(int timeout)
		{
			this.idleTimeout = timeout;
			bool hasTimer = (this.idleTimer != null);
			if (hasTimer)
			{
				this.idleTimer.Dispose();
				this.idleTimer = null;
				this.lastActivity.Clear();
			}
			bool terminationEnabled = (timeout > 0);
			if (terminationEnabled)
			{
				this.idleTimer = new Timer(this.w, null, 0, 5000);
			}
		}
		
		public void K(int maxConnections)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.XU(maxConnections);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					this.tdsDaemon.XU(maxConnections);
				}
			}
		}
		
		public void B(int stopConfig)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.R(stopConfig);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					this.tdsDaemon.R(stopConfig);
				}
			}
		}
		
		/// <summary>
		/// All three values are stored for later log calls; only the second daemon is also told the
		/// verbosity, as a "Verbosity=n" setting string.
		/// </summary>
		public void V(int verbosityLevel, string log, int logLevel)
		{
			this.verbosity = verbosityLevel;
			this.logFile = log;
			this.logRollover = logLevel;
			bool hasDotNet = (this.tdsDaemon != null);
			if (hasDotNet)
			{
				this.tdsDaemon.R("Verbosity=" + verbosityLevel);
			}
		}
		
		/// <summary>
		/// Returns the active daemon's reply, or null when no daemon is selected.
		/// </summary>
		public string x(string request)
		{
			string response;
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				response = this.mySqlDaemon.R(request);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					response = this.tdsDaemon.R(request);
				}
				else
				{
					response = null;
				}
			}
			return response;
		}
		
		/// <summary>
		/// The active daemon looks up the connection, and it counts as valid only when a jUA comes
		/// back and its LC() is true. With no daemon selected the result is false.
		/// </summary>
		public bool R(object connection)
		{
			jUA nativeConnection;
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				nativeConnection = (jUA)this.mySqlDaemon.d().R(connection);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					nativeConnection = (jUA)this.tdsDaemon.d().R(connection);
				}
				else
				{
					nativeConnection = null;
				}
			}
			bool validated = (nativeConnection != null && nativeConnection.LC());
			return validated;
		}
		
		/// <summary>
		/// A connect refreshes the host's timestamp before the line is logged, while a disconnect
		/// (gg) drops it.
		/// </summary>
		public void gJ(string host, int port, string url)
		{
			this.UpdateClientActivity(host, false);
			this.B(host, port, "[{0}] Connected ({1})", new string[] { host, url });
		}
		
		public void gg(string host, int port, string url)
		{
			this.UpdateClientActivity(host, true);
			this.B(host, port, "[{0}] Disconnected ({1})", new string[] { host, url });
		}
		
		public void gQ(string host, int port, string url)
		{
			this.s(host, port, "[{0}] Error ({1})", new string[] { host, url });
		}
		
		/// <summary>
		/// Locks on this instance so concurrent error reports are written one at a time. With data
		/// {0x0A, 0xFF} the text is "[host] state" plus a space and " 0x0A, 0xFF". A null msgParams
		/// becomes an empty argument array, and the port is logged as 0.
		/// </summary>
		public void f(int port, string host, int code, string sqlState, string[] msgParams, byte[] data)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				string message = "[" + host + "] " + sqlState;
				bool hasData = (data != null);
				if (hasData)
				{
					message = message + " " + QPO.FormatBytes(data);
				}
				this.B(host, 0, message, (msgParams == null ? new string[0] : msgParams));
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		
		/// <summary>
		/// Does nothing when cancel[0] is already set or no client filter exists. Otherwise the
		/// filter's two lists are matched against userName and password through jRw.P, and
		/// cancel[0] becomes true when either one matches.
		/// </summary>
		public void T(string host, byte[] ipAddressInBytes, string userName, string password, string ipAddress, bool[] cancel)
		{
			bool cancelFlag = cancel[0];
			if (!cancelFlag)
			{
				bool hasWhiteList = (this.clientFilter != null);
				if (hasWhiteList)
				{
					string whiteNames = this.clientFilter.jd();
					string whiteAddresses = this.clientFilter.jV();
					bool nameMatch = (whiteNames != null && jRw.P(whiteNames, userName));
					cancelFlag = !nameMatch && !(whiteAddresses != null && jRw.P(whiteAddresses, password));
					if (!cancelFlag)
					{
						cancel[0] = true;
					}
				}
			}
		}
		
		public void Cb(string host, byte[] ipAddressInBytes)
		{
			this.UpdateClientActivity(host, false);
		}
		
		public void Cp(string ipAddress, byte[] ipAddressInBytes)
		{
			this.UpdateClientActivity(ipAddress, false);
		}
		
		public void gC(string name, string userName, string password)
		{
		}
		
		public void gU(string host, int port, bool[] cancel)
		{
			this.P(jsA.y("Incoming connection request from: {0}:{1}.", new object[] { host, port.ToString() }));
		}
		
		/// <summary>
		/// On disconnect the host is removed. On connect or probe the host gets the current time
		/// only if R(host) validates it, and any old entry is otherwise removed, so the timer
		/// tracks only validated hosts.
		/// </summary>
		private void UpdateClientActivity(string host, bool disconnecting)
		{
			System.Threading.Monitor.Enter(this.lastActivity);
			try
			{
				bool disconnect = disconnecting;
				if (disconnect)
				{
					bool found = this.lastActivity.ContainsKey(host);
					if (found)
					{
						this.lastActivity.a(host);
					}
				}
				else
				{
					bool validated = this.R(host);
					if (!validated)
					{
						bool found = this.lastActivity.ContainsKey(host);
						if (found)
						{
							this.lastActivity.a(host);
						}
					}
					else
					{
						this.lastActivity.u(host, System.DateTime.Now);
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this.lastActivity);
			}
		}
		
		internal void G(string clientHost)
		{
			bool hasJava = (this.mySqlDaemon != null);
			if (hasJava)
			{
				this.mySqlDaemon.j(clientHost);
			}
			else
			{
				bool hasDotNet = (this.tdsDaemon != null);
				if (hasDotNet)
				{
					this.tdsDaemon.j(clientHost);
				}
			}
		}
		
		/// <summary>
		/// Timer callback: copies the host keys under the lock, then checks each host again under a
		/// fresh lock, because the map can change in between. Example: with idleTimeout 20, a host
		/// last seen 21 minutes ago has TotalMinutes 21 &gt; 20 and is disconnected through G; one
		/// seen exactly 20 minutes ago stays.
		/// </summary>
		internal void w(object state)
		{
			string[] clients;
			System.Threading.Monitor.Enter(this.lastActivity);
			try
			{
				clients = new string[this.lastActivity.F()];
				jXA accessor = this.lastActivity.N();
				int idx = 0;
				for (; accessor.YW(); )
				{
					clients[idx++] = (string)accessor.Yi();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this.lastActivity);
			}
			for (int i = 0; i < clients.Length; i++)
			{
				// Errors for one host are swallowed so the rest of the snapshot is still
				// processed.
				try
				{
					string clientHost = clients[i];
					bool terminate = false;
					System.Threading.Monitor.Enter(this.lastActivity);
					try
					{
						bool found = this.lastActivity.ContainsKey(clientHost);
						if (found)
						{
							System.DateTime t = this.lastActivity.P(clientHost);
							System.TimeSpan span = System.DateTime.Now - t;
							bool expired = (span.TotalMinutes > this.idleTimeout);
							if (expired)
							{
								terminate = true;
							}
						}
					}
					finally
					{
						System.Threading.Monitor.Exit(this.lastActivity);
					}
					bool hasSorryChild = terminate;
					if (hasSorryChild)
					{
						try
						{
							// The disconnect runs outside the lock, so a slow daemon call does not
							// block connection callbacks.
							this.G(clientHost);
						}
						finally
						{
							// The entry is removed even when the disconnect throws, so that host
							// is not retried on every tick.
							try
							{
								System.Threading.Monitor.Enter(this.lastActivity);
								try
								{
									bool found = this.lastActivity.ContainsKey(clientHost);
									if (found)
									{
										this.lastActivity.a(clientHost);
									}
								}
								finally
								{
									System.Threading.Monitor.Exit(this.lastActivity);
								}
							}
							catch (System.Exception)
							{
							}
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Returns an empty string when jnO.Oa reports the path empty, which callers treat as
		/// console-only logging. Otherwise it keeps the directory part plus separator and puts
		/// underscore-joined date fields before the file name; for example, rollover 2 yields
		/// directory + year_month_file.
		/// </summary>
		private string ExpandLogPath(string logPath)
		{
			string expandedPath = "";
			bool isEmpty = jnO.Oa(logPath);
			if (!isEmpty)
			{
				jnw now = jnw.d();
				int year = now.w();
				int month = now.G();
				int day = now.B();
				int hours = now.m();
				
				jXd logTempFile = new jXd(logPath);
				string path = jnO.OL(logTempFile.w()) + jXd.x();
				string file = logTempFile.u();
				if (this.logRollover == 0)
				{
					expandedPath = jnO.Ou("{0}{1}_{2}_{3}_{4}", new string[] { path == null ? "" : path, year.ToString(), month.ToString(), day.ToString(), file });
				}
				else if (this.logRollover == 1)
				{
					expandedPath = jnO.Ou("{0}{1}_{2}_{3}_{4}", new string[] { path, year.ToString(), month.ToString(), hours.ToString(), file });
				}
				else if (this.logRollover == 2)
				{
					expandedPath = jnO.Ou("{0}{1}_{2}_{3}", new string[] { path, year.ToString(), month.ToString(), file });
				}
				else
				{
					expandedPath = jnO.Ou("{0}{1}_{2}_{3}_{4}", new string[] { path == null ? "" : path, year.ToString(), month.ToString(), day.ToString(), file });
				}
			}
			return expandedPath;
		}
		
		public string c()
		{
			string expandedPath = this.ExpandLogPath(this.logFile);
			return expandedPath;
		}
		
		/// <summary>
		/// Info-level line (writer level 2): written to the expanded file and echoed to the
		/// console, or sent to the console alone when no log path is set. It always goes on to
		/// QdV.a.
		/// </summary>
		public void P(string message)
		{
			string expandedPath = this.ExpandLogPath(this.logFile);
			bool hasLogPath = !jnO.Oa(expandedPath);
			if (hasLogPath)
			{
				jOM writer = jOM.N(expandedPath, this.verbosity, null);
				writer.d(2, message);
				System.Console.Out.WriteLine(message);
			}
			else
			{
				System.Console.Out.WriteLine(message);
			}
			QdV.a(message);
		}
		
		/// <summary>
		/// Formats the message and prefixes it with the port, then writes it to the file or,
		/// without a log path, to the console. Unlike P, it does not echo to the console when a
		/// file is used.
		/// </summary>
		public void B(string host, int port, string format, string[] args)
		{
			string message = jnO.Ou(format, args);
			string expandedPath = this.ExpandLogPath(this.logFile);
			bool hasLogPath = !jnO.Oa(expandedPath);
			if (hasLogPath)
			{
				jOM writer = jOM.N(expandedPath, this.verbosity, null);
				writer.d(2, "{0}: {1}", new string[] { port.ToString(), message });
			}
			else
			{
				System.Console.Out.WriteLine(port.ToString() + ": " + message);
			}
			QdV.a(port.ToString() + ": " + message);
		}
		
		/// <summary>
		/// Same routing as P, but at writer level 0 and sent on to QdV.V.
		/// </summary>
		public void j(string message)
		{
			string expandedPath = this.ExpandLogPath(this.logFile);
			bool hasLogPath = !jnO.Oa(expandedPath);
			if (hasLogPath)
			{
				jOM writer = jOM.N(expandedPath, this.verbosity, null);
				writer.d(0, message);
				System.Console.Out.WriteLine(message);
			}
			else
			{
				System.Console.Out.WriteLine(message);
			}
			QdV.V(message);
		}
		
		/// <summary>
		/// Port-prefixed counterpart of j, at writer level 0.
		/// </summary>
		public void s(string host, int port, string format, string[] args)
		{
			string message = jnO.Ou(format, args);
			string expandedPath = this.ExpandLogPath(this.logFile);
			bool hasLogPath = !jnO.Oa(expandedPath);
			if (hasLogPath)
			{
				jOM writer = jOM.N(expandedPath, this.verbosity, null);
				writer.d(0, "{0}: {1}", new string[] { port.ToString(), message });
			}
			else
			{
				System.Console.Out.WriteLine(port.ToString() + ": " + message);
			}
			QdV.V(port.ToString() + ": " + message);
		}
		
		/// <summary>
		/// Each byte becomes an upper-case two-digit hex token, the tokens are joined by ", ", and
		/// one space goes before the whole list. Null input yields an empty string.
		/// </summary>
		private static string FormatBytes(byte[] data)
		{
			jRR builder = new jRR();
			bool noData = (data == null);
			if (noData)
			{
				builder.Tn("");
			}
			else
			{
				jRR listBuffer = new jRR();
				for (int i = 0; i < data.Length; i++)
				{
					byte b = data[i];
					bool needDelim = (i > 0);
					if (needDelim)
					{
						listBuffer.Tn(", ");
					}
					listBuffer.Tn(string.Format("0x{0:X2}", b));
				}
				builder.Tn(" ").Tn(listBuffer.ToString());
			}
			string result = builder.ToString();
			return result;
		}
	}
}
