/*
 * Holds one client connection to a server. It configures a SecureClient from ConnectionSettings
 * (SSL, SSH, firewall, proxy), opens it, sends a fixed handshake and then routes incoming data to
 * a MessageAssembler. Commands call RentBuffer and ReturnBuffer to reuse buffers of MaxPacketSize
 * bytes, GetChannel to send requests through the ReplyDispatcher, and GetWarnings for the session
 * string list they attach. Connect must run before GetChannel or GetValueType, because the
 * dispatcher and the assembler are created there. Callers also store per-session values here: the
 * server key, last-used ticks and the reusable flag.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime;
using System.Resources;
using EvdeFen.NetUtilities;
using EvdeFen.NetUtilities.RegExp;
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.NetWireSql240.Parser;
using EvdeFen.ODBCDrivers.Common;
using EvdeFen.ODBCDrivers.Common.Registry;
using EvdeFen.ODBCDrivers.Common.Settings;
using EvdeFen.ODBCDrivers.Common.Types;
using EvdeFen.ODBCm.Common;
using EvdeFen.ODBCm.Common.Exceptions;
using EvdeFen.ODBCm.Database.SAP;
using System.Net.Sockets;

namespace SapHanaConnector
{
	internal sealed class HanaConnection2 : ISessionState
	{
		private SecureClient client;
		private int port;
		private string host;
		private string database;
		private readonly ConnectionSettings settings;
		private Logger logger;
		private ReplyDispatcher dispatcher;
		private string sessionName;
		private byte[] serverKey;
		private MessageAssembler assembler;
		private int nextId = 0;
		private readonly Object idLock = new Object();
		/// <summary>
		/// Stays -1 until SetLastUsedTicks stores a value, which FollowRedirects and the
		/// authentication reply both do.
		/// </summary>
		private long lastUsedTicks = -1L;
		private readonly kVL<PacketBuffer> bufferPool = new kVL<PacketBuffer>();
		private int bufferCount = 0;
		private ConnectionInfo proxySettings;
		private bool reusable = false;
		
		public HanaConnection2(string hostName, int portNumber, ConnectionSettings connectionSettings)
		{
			settings = connectionSettings;
			host = hostName;
			port = portNumber;
			// This overload takes the database name from the settings; the other takes it from its
			// argument.
			SetHost(connectionSettings.Database);
		}
		
		public HanaConnection2(string hostName, int portNumber, string databaseName, ConnectionSettings connectionSettings)
		{
			settings = connectionSettings;
			host = hostName;
			port = portNumber;
			SetHost(databaseName);
		}
		
		public void SetSessionName(string name)
		{
			sessionName = name;
		}
		
		public void SetLogger(Logger value)
		{
			logger = value;
		}
		
		/// <summary>
		/// Writes the database field that GetHostName returns, upper-cased: "hdb" becomes "HDB",
		/// and null stays null.
		/// </summary>
		public void SetHost(string value)
		{
			database = value == null ? null : value.ToUpper();
		}
		
		public int NextId()
		{
			// The lock gives concurrent callers distinct ids; the first call returns 0 and leaves
			// the counter at 1.
			lock (idLock) {
				return nextId++;
			}
		}
		
		public void Connect()
		{
			// A new SecureClient is built on every call, replacing any client object the field
			// held before.
			CreateClient();
			if (!client.IsConnected())
			{
				client.SetLogger(logger);
				if (logger != null)
				{
					logger.P(5, LogCategories.T, SettingMatcher.yz("Connecting to {0}:{1}", host, port + ""));
				}
				client.Connect(true);
				// With SSH enabled, Release is called on the client right after Connect and before
				// the connection check.
				if (settings.UseSsh)
				{
					client.Release();
				}
				if (client.IsConnected())
				{
					if (logger != null)
					{
						logger.P(5, LogCategories.T, SettingMatcher.yz("Connected with {0}:{1}", host, port + ""));
					}
				}
				else
				{
					throw ResourceLocalizer.CreateException("HanaSession", "Unable to connect with {0}:{1}.", new object[]{host, port + ""});
				}
			}
			// The dispatcher must exist before PerformHandshake sends through it, and the
			// assembler replaces the handshake's temporary data sink only after the handshake
			// reply has been read.
			dispatcher = new ReplyDispatcher(client, this);
			PerformHandshake();
			assembler = new MessageAssembler(settings.MaxPacketSize);
			client.SetDataSink(assembler);
		}
		
		public ReplyDispatcher GetChannel()
		{
			return dispatcher;
		}
		
		/// <summary>
		/// Closes the client only if it exists and still reports being connected; pooled buffers
		/// and session values are left as they are.
		/// </summary>
		public void Close()
		{
			if (client != null && client.IsConnected())
			{
				client.Close();
			}
		}
		
		public string GetHostName()
		{
			return database;
		}
		
		public void SetLastUsedTicks(long ticks)
		{
			lastUsedTicks = ticks;
		}
		
		public bool IsReusable()
		{
			return reusable;
		}
		
		public void SetReusable(bool value)
		{
			reusable = value;
		}
		
		public void SetServerKey(byte[] key)
		{
			serverKey = key;
		}
		
		public byte[] GetServerKey()
		{
			return serverKey;
		}
		
		public long GetLastUsedTicks()
		{
			return lastUsedTicks;
		}
		
		public string GetSessionName()
		{
			return sessionName;
		}
		
		public ResultList<string> GetWarnings()
		{
			return settings.SessionVariables;
		}
		
		public ConnectionSettings GetOptions()
		{
			return settings;
		}
		
		public Logger GetLogger()
		{
			return logger;
		}
		
		/// <summary>
		/// Hands out a pooled buffer when the pool has any; otherwise it allocates a new one of
		/// MaxPacketSize bytes owned by this connection.
		/// </summary>
		public PacketBuffer RentBuffer()
		{
			lock (this) {
				if (bufferPool.BH() > 0)
				{
					return bufferPool.I(bufferPool.BH() - 1);
				}
			}
			// Counts the buffers created; ReturnBuffer lowers it when it does not keep a returned
			// buffer.
			bufferCount++;
			PacketBuffer buffer = new PacketBuffer(new byte[settings.MaxPacketSize]);
			buffer.SetOwner(this);
			return buffer;
		}
		
		public void ReturnBuffer(PacketBuffer buffer)
		{
			lock (this) {
				// An IOException from Reset is ignored, so the buffer can still be pooled or
				// dropped.
				try {
					buffer.Reset();
				}
				catch (IOException)
				{
				}
				// The pool is added to only while it holds fewer than two entries; otherwise the
				// buffer is not kept and bufferCount drops by one.
				if (bufferPool.BH() < 2)
				{
					bufferPool.Add(buffer);
				}
				else
				{
					bufferCount--;
				}
			}
		}
		
		public void SetProxySettings(ConnectionInfo info)
		{
			proxySettings = info;
		}
		
		/// <summary>
		/// Configures the client before Connect opens it: proxy info, non-blocking mode, an idle
		/// timeout only when Timeout is positive, then SSL, SSH and firewall options, and the
		/// session name last.
		/// </summary>
		private void CreateClient()
		{
			client = new SecureClient(host, port);
			if (proxySettings != null)
			{
				client.ApplyConnectionSettings(proxySettings);
			}
			client.SetBlocking(false);
			if (settings.Timeout > 0)
			{
				client.SetIdleTimeout(settings.Timeout);
			}
			client.GetSetting("ReduceMemoryAllocation=true");
			if (settings.UseSsl)
			{
				if (!SettingMatcher.yr(settings.SslClientCert))
				{
					client.SetProxy(settings.SslClientCertType, settings.SslClientCert, settings.SslClientCertPassword, settings.SslClientCertSubject);
				}
				client.SetServerCertificate(settings.SslServerCert);
				client.SetBindAddress("IMPLICIT");
			}
			else
			{
				client.SetBindAddress("NONE");
			}
			if (settings.UseSsh)
			{
				client.EnableTls(true);
				client.SetTlsOption(settings.SshServer);
				client.SetTlsIntOption(settings.SshPort);
				client.SetTlsStringOption(settings.SshUser);
				if (SettingMatcher.yr(settings.SshAuthMode) || SettingMatcher.Af("Password", settings.SshAuthMode))
				{
					client.SetTlsValue(settings.SshPassword);
				}
				client.SetTlsName(settings.SshServerFingerPrint);
				if (settings.Verbosity >= 5)
				{
					client.GetSetting("LogSSHPackets=true");
				}
				// The negation reads as: the SSH client certificate is applied only when yr
				// returns false for SshClientCert and Af matches SshAuthMode with "PUBLIC_KEY".
				if (!(SettingMatcher.yr(settings.SshClientCert) || !SettingMatcher.Af("PUBLIC_KEY", settings.SshAuthMode)))
				{
					client.SetTlsProxy(settings.SshClientCertType, settings.SshClientCert, settings.SshClientCertPassword, settings.SshClientCertSubject);
				}
				if (!SettingMatcher.yr(settings.SshAuthMode))
				{
					client.SetTlsServerName(settings.SshAuthMode);
				}
			}
			if (!SettingMatcher.yr(settings.FirewallServer))
			{
				client.SetRemoteAddress(settings.FirewallServer);
				client.SetRemotePort(settings.FirewallPort);
				if (!SettingMatcher.yr(settings.FirewallUser))
				{
					client.SetLogin(settings.FirewallUser);
					client.SetPassword(settings.FirewallPassword);
				}
				// The firewall type selects the mode: none 0, tunnel 1, socks4 2, socks5 3. Any
				// other type leaves SetMode uncalled.
				string firewallType = settings.FirewallType;
				if (StringUtil.J(firewallType, "none"))
				{
					client.SetMode(0);
				}
				else if (StringUtil.J(firewallType, "tunnel"))
				{
					client.SetMode(1);
				}
				else if (StringUtil.J(firewallType, "socks4"))
				{
					client.SetMode(2);
				}
				else if (StringUtil.J(firewallType, "socks5"))
				{
					client.SetMode(3);
				}
			}
			client.SetConnectionName(sessionName);
		}
		
		/// <summary>
		/// Points the client's data at a temporary SynchronizedStream, sends a fixed byte sequence
		/// through the dispatcher, then calls ReadSynchronized with 8 and the configured Timeout on
		/// that stream.
		/// </summary>
		private void PerformHandshake()
		{
			BufferedStream stream = new BufferedStream();
			stream.yD(new byte[]{255,255,255,255,4,0,20,4,0,1,0,1,1,1});
			SynchronizedStream reply = new SynchronizedStream();
			client.SetDataSink(reply);
			dispatcher.Release(stream.BS());
			byte[] response = reply.ReadSynchronized(8, settings.Timeout);
		}
		
		public bool IsConnected()
		{
			return client != null && client.IsConnected();
		}
		
		/// <summary>
		/// Requires a completed Connect, which creates the assembler; kind is passed straight to
		/// CreateMessage.
		/// </summary>
		public ResponseStream GetValueType(int kind)
		{
			ResponseStream stream = assembler.CreateMessage(kind);
			return stream;
		}
	}
}
