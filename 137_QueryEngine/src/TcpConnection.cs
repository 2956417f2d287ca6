/*
 * Implements a TCP client connection on top of ConnectionBase2. Most accessor pairs take the lg
 * monitor so that stored settings and the socket in byl change together. Host names are resolved
 * on the thread pool while the setter waits, and a token object ties each lookup to its request.
 * BeginConnect picks the addresses (racing through HappyEyeballsRace when the IP version is 3),
 * creates the socket and queues Connect_1, which binds and connects and then hands over to
 * Connect_2 to apply the stored options. SendBytes writes synchronously and falls back to a
 * background writability probe, while Close issues an asynchronous receive that
 * AsyncReceiveDataCompleted completes; each background callback compares its state with byl and
 * drops work for a replaced socket.
 */
namespace QueryEngine
{
	internal sealed class TcpConnection : ConnectionBase2, IFlagBuffer
	{
		/// <summary>
		/// Token for the pending remote lookup: SetText stores a fresh object and passes it to the
		/// worker, and ResolveHostNameRemote acts only while it still matches, so a lookup
		/// abandoned by the caller writes nothing.
		/// </summary>
		private object m_oResolveRemoteHost = null;
		private System.Net.IPAddress m_RemoteAddress = null;
		/// <summary>
		/// Same token scheme for the local lookup run by ResolveHostNameLocal.
		/// </summary>
		private object m_oResolveLocalHost = null;
		private System.Net.IPAddress m_LocalAddress = null;
		/// <summary>
		/// Created by SetSmall only when the IP version is 3 and null otherwise; BeginConnect and
		/// Connect_1 use it only in that mode.
		/// </summary>
		private HappyEyeballsRace m_HappyEyeballsParams = null;
		private string m_RemoteHost = "";
		private int m_RemotePort = 0;
		/// <summary>
		/// Family preferred when a host name resolves to several addresses, and the wildcard family
		/// BeginConnect picks for an unset local address.
		/// </summary>
		private bool m_Ipv6 = false;
		/// <summary>
		/// IP version mode, 0 to 3. SetSmall keeps m_Ipv6 in step (modes 1 and 2 mean IPv6), mode 2
		/// makes the family follow the resolved remote address, and mode 3 turns on the
		/// HappyEyeballsRace path.
		/// </summary>
		private int m_IPVersion = 0;
		private string m_LocalHost = "";
		private int m_LocalPort = 0;
		/// <summary>
		/// Default depends on ByteHelpers.j(): below 6 it is 65536 bytes, otherwise 1048576; the
		/// send buffer below uses the same test with 262144.
		/// </summary>
		private int m_RecvBufferSize = ByteHelpers.j() < 6 ? 65536 : 1048576;
		private int m_SendBufferSize = ByteHelpers.j() < 6 ? 65536 : 262144;
		private bool m_Linger = true;
		private int m_LingerTimeout = 0;
		private bool m_Debug = false;
		private bool m_KeepAlive = false;
		private int m_KeepAliveTime = 0;
		private int m_KeepAliveInterval = 0;
		/// <summary>
		/// Set when Connect_1 starts on a socket and cleared in Connect_2; while it is set and the
		/// socket is not connected, DisconnectSocket skips the Shutdown calls.
		/// </summary>
		private bool m_Connecting = false;
		private System.AsyncCallback m_AsyncReceiveDataCompleted = null;
		private System.Threading.WaitCallback m_ResolveHostNameRemote = null;
		private System.Threading.WaitCallback m_ResolveHostNameLocal = null;
		private System.Threading.WaitCallback m_SelectWritable = null;
		private System.Threading.WaitCallback m_Connect = null;
		/// <summary>
		/// Passed to Socket.Poll, which takes microseconds, while SendBytes waits for the socket to
		/// become writable.
		/// </summary>
		public int PollTimeout = 1000;
		/// <summary>
		/// When positive, SendBytes waits this long through byk.WaitFor between polls; at -1 it
		/// calls byk.WaitRemaining instead.
		/// </summary>
		public int SleepInterval = -1;

		/// <summary>
		/// The delegates are built once here, so every BeginReceive and thread-pool queue reuses
		/// the same instance.
		/// </summary>
		internal TcpConnection(Connection owner, System.Net.Sockets.Socket socket, object oState) : base(owner, socket, oState)
		{
			m_AsyncReceiveDataCompleted = new System.AsyncCallback(AsyncReceiveDataCompleted);
			m_ResolveHostNameLocal = new System.Threading.WaitCallback(ResolveHostNameLocal);
			m_ResolveHostNameRemote = new System.Threading.WaitCallback(ResolveHostNameRemote);
			m_SelectWritable = new System.Threading.WaitCallback(SelectWritable);
			m_Connect = new System.Threading.WaitCallback(Connect_1);
		}

		public override void a(bool value)
		{
			base.a(value);
		}

		//--- Runtime Parameters

		public string GetText()
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				// While a socket with a remote endpoint exists, the address reported is the live
				// one from the socket rather than the configured text; otherwise the stored
				// m_RemoteHost is returned, empty until set. A failing cast is rethrown as
				// CertificateException.
				if (byl != null && byl.RemoteEndPoint != null)
				{
					try
					{
						return ((System.Net.IPEndPoint)byl.RemoteEndPoint).Address.ToString();
					}
					catch (System.Exception e)
					{
						throw new CertificateException(e);
					}
				}
				return m_RemoteHost;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		/// <summary>
		/// Sets the remote host under the lock and is refused with code 101 whenever byl holds a
		/// socket. Null becomes empty, which clears the address and stops there; an IP literal is
		/// parsed directly; anything else is resolved by ResolveHostNameRemote on the thread pool
		/// while this call waits.
		/// </summary>
		public void SetText(string value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				if (byl != null)
					throw new CertificateException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");

				m_RemoteHost = value ?? "";
				m_RemoteAddress = null;

				if (m_RemoteHost.Length == 0)
					return;

				if (System.Net.IPAddress.TryParse(m_RemoteHost, out m_RemoteAddress))
				{
					// In mode 2 the family follows the literal: an IPv6 literal sets m_Ipv6, and a
					// local address of the other family is dropped so that BeginConnect picks a
					// matching wildcard.
					if (m_IPVersion == 2)
					{
						m_Ipv6 = m_RemoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;

						if (m_LocalAddress != null && m_LocalAddress.AddressFamily != m_RemoteAddress.AddressFamily)
							m_LocalAddress = null;
					}

					return;
				}

				m_RemoteAddress = null;
				// A fresh token ties this request to the worker; the finally clears it, so a
				// worker that finishes after this call has returned finds no match and leaves the
				// fields alone.
				m_oResolveRemoteHost = new object();
				try
				{
					byk.ResetSession();
					System.Threading.ThreadPool.QueueUserWorkItem(m_ResolveHostNameRemote, m_oResolveRemoteHost);

					// Like the local lookup, this loop also stops on LastError, so a failed lookup
					// leaves m_RemoteAddress null.
					while (m_RemoteAddress == null && byk.LastError == null)
						byk.WaitRemaining();
				}
				finally
				{
					m_oResolveRemoteHost = null;
				}
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public int GetCount()
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				// Live port from the socket when it has a remote endpoint, else the stored
				// m_RemotePort.
				if (byl != null && byl.RemoteEndPoint != null)
				{
					try
					{
						return ((System.Net.IPEndPoint)byl.RemoteEndPoint).Port;
					}
					catch (System.Exception e)
					{
						throw new CertificateException(e);
					}
				}
				return m_RemotePort;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public void SetCount(int value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				// Refused with code 100 whenever byl is not null, connected or not; the value is
				// not range-checked here.
				if (byl == null)
					m_RemotePort = value;
				else
					throw new CertificateException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public string GetString()
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				if (byl != null && byl.LocalEndPoint != null)
				{
					try
					{
						return ((System.Net.IPEndPoint)byl.LocalEndPoint).Address.ToString();
					}
					catch (System.Exception e)
					{
						throw new CertificateException(e);
					}
				}
				// Before a socket exists, an empty local host is reported as the machine name from
				// Dns.GetHostName, although BeginConnect binds to a wildcard address in that case.
				if (m_LocalHost.Length > 0)
					return m_LocalHost;
				return System.Net.Dns.GetHostName();
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		/// <summary>
		/// Mirrors SetText for the local host with code 1119, but without the mode 2 family
		/// adjustment; the lookup prefers the family given by m_Ipv6.
		/// </summary>
		public void SetString(string value)
		{
			bool mLockTaken = false;
			object oLock = null;

			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				if (byl != null)
						throw new CertificateException(1119, "Cannot change the LocalHost at this time. A connection is in progress.");

				if (value == null)
						value = "";

				m_LocalHost = value;
				m_LocalAddress = null;

				if (m_LocalHost.Length == 0)
					return;

				if (System.Net.IPAddress.TryParse(m_LocalHost, out m_LocalAddress))
					return;

				m_oResolveLocalHost = new object();
				try
				{
					byk.ResetSession();
					System.Threading.ThreadPool.QueueUserWorkItem(m_ResolveHostNameLocal, m_oResolveLocalHost);

					// Waits until ResolveHostNameLocal either sets m_LocalAddress or records
					// LastError.
					while (m_LocalAddress == null && byk.LastError == null)
						byk.WaitRemaining();
				}
				finally
				{
					m_oResolveLocalHost = null;
				}
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public int GetInt()
		{
			bool mLockTaken = false;
			object oLock = null;

			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				// Live local port once the socket has a local endpoint, else the stored value.
				if (byl != null && byl.LocalEndPoint != null)
				{
					try
					{
						return ((System.Net.IPEndPoint)byl.LocalEndPoint).Port;
					}
					catch (System.Exception e)
					{
						throw new CertificateException(e);
					}
				}
				return m_LocalPort;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public void SetInt(int value)
		{
			bool mLockTaken = false;
			object oLock = null;

			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				if (byl != null)
					throw new CertificateException(106, "Cannot change the LocalPort at this time. A connection is in progress.");

				// Used by Connect_1 for Bind; with 0 Connect_1 either searches for a port itself,
				// when GetFlagB() is true, or binds port 0.
				m_LocalPort = value;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public void SetFlagF(bool value)
		{
			// Sets only the family flag and mode: true gives mode 1, false mode 0. Unlike SetSmall
			// it neither takes the lock nor touches m_HappyEyeballsParams.
			m_Ipv6 = value;
			m_IPVersion = value ? 1 : 0;
		}
		public bool GetFlagF()
		{
			bool retVal = m_Ipv6;
			return retVal;
		}
		public void SetSmall(int value)
		{
			// Accepts 0 to 3. m_Ipv6 is true for modes 1 and 2; mode 3 gets a new
			// HappyEyeballsRace, which drops any family learned in an earlier race, and the other
			// modes drop the race object. Example: SetSmall(3) leaves m_Ipv6 false, so lookups
			// prefer IPv4 until the race decides.
			bool valid = value == 0 || value == 1 || value == 2 || value == 2 || value == 3;

			if (!valid)
				throw new System.Exception("Invalid IPVersion value.");

			m_IPVersion = value;
			m_Ipv6 = m_IPVersion == 1 || m_IPVersion == 2;
			m_HappyEyeballsParams = m_IPVersion == 3 ? new HappyEyeballsRace() : null;
		}
		public int GetSmall()
		{
			int retVal = m_IPVersion;
			return retVal;
		}
		public int GetReceiveBufferCapacity()
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// Reports the length of array y, which only ResizeReceiveBuffer replaces; after
				// SetLimit(8192), GetLimit returns 8192 while this still returns the old array
				// length.
				return y.Length;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public void ResizeReceiveBuffer(int value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// Allowed until the socket connects; an existing unconnected socket gets the new
				// ReceiveBuffer value at once. y and bzp are replaced by new empty arrays of that
				// size, so anything they held is discarded.
				if (byl != null && byl.Connected)
					throw new CertificateException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");

				if (byl != null)
					byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, value);
				m_RecvBufferSize = value;
				y = new byte[value];
				bzp = new byte[value];
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public void SetLimit(int value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// A connected socket is updated only for values above 2048 and failures are
				// ignored; the stored size is applied again by ApplySocketOptions on each new
				// connection.
				if (byl != null && byl.Connected)
				{
					try
					{
						if (value > 2048)
							byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, value);
					}
					catch { }
				}
				m_RecvBufferSize = value;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public int GetLimit()
		{
			bool mLockTaken = false;
			object oLock = null;
			int retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				retVal = m_RecvBufferSize;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetPosition(int value)
		{
			bool mLockTaken = false;
			object oLock = null;

			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// Same rule as SetLimit, for the send buffer.
				if (byl != null && byl.Connected)
				{
					try
					{
						if (value > 2048)
							byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, value);
					}
					catch { }
				}

				m_SendBufferSize = value;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public int GetPosition()
		{
			bool mLockTaken = false;
			object oLock = null;
			int retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				retVal = m_SendBufferSize;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetFlagJ(bool value)
		{
			string s;

			bool mLockTaken = false;
			object oLock = null;

			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// OutOfBandInline is applied only when T() returns true and is not stored, so a
				// value set before a connection never reaches a later socket; failures are raised
				// with code 202.
				if (T())
				{
					try
					{
						byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline, value ? 1 : 0);
					}
					catch (System.Exception e)
					{
						s = "Could not set OutOfBand: " + e.Message;
						throw new CertificateException(202, s);
					}
				}
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public bool GetFlagJ()
		{
			bool mLockTaken = false;
			object oLock = null;
			bool retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// Read from the socket itself, and false when T() returns false.
				if (T())
				{
					retVal = !((int)byl.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline) == 0);
				}
				else
				{
					retVal = false;
				}
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetFlagI(bool value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				if (byl != null && byl.Connected)
				{
					try
					{
						System.Net.Sockets.LingerOption ler = null;
						// Mapping: linger on with timeout 0 gives LingerOption(false, 0); on with
						// timeout 30 gives (true, 30); off gives (true, 0), which makes Close
						// reset the connection instead of waiting for unsent data.
						if (value)
						{
							if (m_LingerTimeout == 0)
								ler = new System.Net.Sockets.LingerOption(false, 0);
							else
								ler = new System.Net.Sockets.LingerOption(true, m_LingerTimeout);
						}
						else
							ler = new System.Net.Sockets.LingerOption(true, 0);

						byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, ler);
					}
					catch { }
				}

				// Stored even when no socket is connected or the call failed; ApplySocketOptions
				// uses the same mapping after connecting.
				m_Linger = value;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public bool GetFlagI()
		{
			bool mLockTaken = false;
			object oLock = null;
			bool retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				retVal = m_Linger;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetSlot(int value)
		{
			// Stores the timeout without the lock, then reapplies the current linger flag so a
			// connected socket picks up the new time at once.
			m_LingerTimeout = value;
			SetFlagI(m_Linger);
		}
		public int GetSlot()
		{
			bool mLockTaken = false;
			object oLock = null;
			int retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				retVal = m_LingerTimeout;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetFlagL(bool value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				if (byl != null && byl.Connected)
				{
					try
					{
						// On Windows with a time or interval set, three 4-byte values are packed
						// for IOControl: the enabled flag, idle time and interval, with 7200000
						// and 1000 used for whichever is 0. Example: time 0 and interval 5000 give
						// 1, 7200000, 5000. Elsewhere only the plain KeepAlive flag is set and the
						// times are not applied.
						if (SessionBase.IsWindowsPlatform() && value && (m_KeepAliveTime > 0 || m_KeepAliveInterval > 0))
						{
							byte[] keepAliveValues = new byte[12];
							System.BitConverter.GetBytes((uint)(value ? 1 : 0)).CopyTo(keepAliveValues, 0);
							System.BitConverter.GetBytes((uint)(m_KeepAliveTime > 0 ? m_KeepAliveTime : 7200000)).CopyTo(keepAliveValues, 4);
							System.BitConverter.GetBytes((uint)(m_KeepAliveInterval > 0 ? m_KeepAliveInterval : 1000)).CopyTo(keepAliveValues, 8);
							byl.IOControl(System.Net.Sockets.IOControlCode.KeepAliveValues, keepAliveValues, null);
						}
						else
							byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive, value ? 1 : 0);
					}
					catch { }
				}

				// Stored whatever happened above, since socket errors are swallowed.
				m_KeepAlive = value;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public bool GetFlagL()
		{
			bool mLockTaken = false;
			object oLock = null;
			bool retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				retVal = m_KeepAlive;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetIndex(int value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				m_KeepAliveTime = value;
				// A positive time or interval switches keep-alive on; setting both back to 0 keeps
				// whatever m_KeepAlive already was. Example: with keep-alive off and interval 0,
				// SetIndex(60000) turns it on, while SetIndex(0) passes false. SetFlagL enters lg
				// again, which Monitor allows on the same thread.
				SetFlagL(value > 0 || m_KeepAliveInterval > 0 || m_KeepAlive);
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public int GetIndex()
		{
			bool mLockTaken = false;
			object oLock = null;
			int retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				retVal = m_KeepAliveTime;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetOffset(int value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				m_KeepAliveInterval = value;
				// Same rule as SetIndex, with the interval as the new value.
				SetFlagL(m_KeepAliveTime > 0 || value > 0 || m_KeepAlive);
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public int GetOffset()
		{
			bool mLockTaken = false;
			object oLock = null;
			int retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				retVal = m_KeepAliveInterval;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetFlagK(bool value)
		{
			bool mLockTaken = false;
			object oLock = null;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				if (byl != null && byl.Connected)
				{
					try
					{
						// Set at the Tcp level, as ApplySocketOptions does; failures are ignored
						// and the flag is stored anyway.
						byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, value);
					}
					catch { }
				}

				m_Debug = value;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public bool GetFlagK()
		{
			bool mLockTaken = false;
			object oLock = null;
			bool retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				retVal = m_Debug;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
			return retVal;
		}
		public void SetFlagC(bool value)
		{
			bool mLockTaken = false;
			object oLock = null;

			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// The live socket changes only when T() returns true, but byo always keeps the
				// value for ApplySocketOptions on the next connection.
				if (T())
					byl.Blocking = value;

				byo = value;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		public bool GetFlagC()
		{
			object oLock = null;
			bool mLockTaken = false;
			bool retVal;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				// Any existing socket is asked directly, connected or not; otherwise the stored
				// byo is returned.
				if (byl != null)
					retVal = byl.Blocking;
				else
					retVal = byo;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}

			return retVal;
		}
		public bool GetFlagA()
		{
			bool retVal = L();
			return retVal;
		}

		//--- Methods

		public override void Close()
		{
			// Issues the next asynchronous receive rather than closing anything. It returns at
			// once unless D is true; D is cleared before a read is issued and set again only on
			// the immediate path below.
			if (!D)
				return;

			// d() gives the number of bytes to read; with 0 or less nothing is issued.
			int numBytesToRead = d();
			if (numBytesToRead > 0)
			{
				D = false;
				byte[] buffer = y;
				int offset = byt;

				if (bzo != null)
				{
					// When bzo.yr() holds, bzo.P fills y at offset byt without a socket read: the
					// count is recorded, byt advanced through R, D restored and Reset called
					// synchronously.
					if (bzo.yr())
					{
						int numBytesOut = bzo.P(buffer, offset, numBytesToRead);
						byk.RecordCommand(1, buffer, offset, numBytesOut);
						byt = R(byt, numBytesOut);
						D = true;
						Reset();
						return;
					}
					// Otherwise, with bzo set, the socket read targets the whole bzp array from
					// offset 0 instead of y.
					buffer = bzp;
					offset = 0;
					numBytesToRead = bzp.Length;
				}

				try
				{
					// byl is passed as the async state so that AsyncReceiveDataCompleted can
					// ignore completions from a socket that has since been replaced.
					byl.BeginReceive(buffer, offset, numBytesToRead, System.Net.Sockets.SocketFlags.None, m_AsyncReceiveDataCompleted, byl);
				}
				catch (System.Exception e)
				{
					// If BeginReceive throws, the error goes to Connect; then, when byw and
					// GetFlagA() both hold, byx is set and the state change is skipped, otherwise
					// SetFlags(false, false) runs. Errors raised by this handling are swallowed.
					Connect(new CertificateException(e));
					try
					{
						if (byw && GetFlagA())
						{
							byx = true;
							return;
						}
						SetFlags(false, false);
					}
					catch { }
				}
			}
		}

		//--- Socket Methods & Properties: Public

		public void Fill(byte[] buffer)
		{
			string s;
			// Sends the whole buffer as TCP urgent (out-of-band) data in one call; a null or empty
			// buffer, or T() returning false, sends nothing, and send errors are raised with code
			// 0.
			if (buffer != null && buffer.Length > 0 && T())
			{
				try
				{
					byl.Send(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.OutOfBand);
				}
				catch (System.Exception ex)
				{
					s = "Error sending TCP urgent data: " + ex.Message;
					throw new CertificateException(0, s);
				}
			}
		}

		//--- SocketBase

		public override void SendBytes(byte[] data, int offset, int numBytesToSend, int mode, bool block)
		{
			object oLock = null;

			// byp counts the bytes this call writes, starting from 0. byv marks a send in progress
			// and s records the sending thread so DisconnectSocket does not wait on itself; the
			// finally resets both.
			byp = 0;
			try
			{
				byv = true;
				s = SystemUtils.CurrentThread();
				// The socket is captured once; if a disconnect or reconnect replaces or clears byl
				// mid-send, the check below fails with 1117 instead of writing to another socket.
				System.Net.Sockets.Socket so = byl;

				while (numBytesToSend > 0)
				{
					bool ready = false;
					try
					{
						System.Threading.Monitor.Enter(oLock = lg, ref ready);

						// In blocking mode this waits under the lock until Poll reports the socket
						// writable, u is set, or the socket changes; each failed poll waits
						// PollTimeout microseconds and then sleeps SleepInterval or calls
						// WaitRemaining.
						while (u == null && block && byl != null && so == byl)
						{
							if (byl.Poll(PollTimeout, System.Net.Sockets.SelectMode.SelectWrite))
								break;
							if (SleepInterval > 0)
								byk.WaitFor(SleepInterval);
							else
								byk.WaitRemaining();
						}

						// A stored error in u is thrown before anything is written.
						if (u != null)
							throw u;

						I();
						if (so != byl || byl == null)
							throw new CertificateException(1117, "Action impossible while not connected.");
					}
					finally
					{
						if (ready)
							System.Threading.Monitor.Exit(oLock);
					}

					try
					{
						// Send runs outside the lock, so the accessors are not held up by a slow
						// write.
						int numWritten = byl.Send(data, offset, numBytesToSend, System.Net.Sockets.SocketFlags.None);
						byk.RefreshDeadline(numWritten);

						// Unless mode is 1, the written bytes go to WriteAt; when fewer than
						// data.Length were written, ByteStringHelper.p builds the array from
						// offset and the count written.
						if (mode != 1)
						{
							byte[] newData;
							if (numWritten < data.Length)
								newData = ByteStringHelper.p(data, offset, numWritten);
							else
								newData = data;
							WriteAt(numWritten, newData);
						}

						// Example: sending 10000 bytes where Send takes 6000 moves offset on by
						// 6000 and leaves 4000; a blocking call loops for the rest, while a
						// non-blocking call returns after this first write with byp at 6000.
						byp += numWritten;
						offset += numWritten;
						numBytesToSend -= numWritten;

						bool bTaskMode = false;
						try
						{
							System.Threading.Monitor.Enter(oLock = lg, ref bTaskMode);
							// Updated under the lock: bzj takes ArrayCopy.F() and bzf grows by the
							// bytes just written.
							bzj = ArrayCopy.F();
							bzf += numWritten;
						}
						finally
						{
							if(bTaskMode)
							System.Threading.Monitor.Exit(oLock);
						}

						if (!block)
							break;
					}
					catch (System.Exception ex)
					{
						// Any exception other than a SocketException with code 10035 ends the
						// send: byv is cleared, a still-connected socket is disconnected and the
						// error handed to Unbind, and the wrapped error is thrown.
						if (!(ex is System.Net.Sockets.SocketException && CertificateException.F(ex) == 10035))
						{
							var e = new CertificateException(ex);
							bool isTaskMode = false;
							try
							{
								System.Threading.Monitor.Enter(oLock = lg, ref isTaskMode);
								byv = false;
								if (byl != null && byl.Connected)
								{
									DisconnectSocket();
									Unbind(e);
								}
							}
							finally
							{
								if (isTaskMode)
								System.Threading.Monitor.Exit(oLock);
							}
							throw(e);
						}

						bool isTaskMode6 = false;
						try
						{
							System.Threading.Monitor.Enter(oLock = lg, ref isTaskMode6);
						// Check status of socket even better using Select.
							var irp = new SocketProbe(byl, block);
							// byn is cleared before the probe is queued, so SelectWritable keeps
							// polling until it sees the socket writable.
							byn = false;
							System.Threading.ThreadPool.QueueUserWorkItem(m_SelectWritable, irp);
							// In non-blocking mode the probe is queued with KeepPolling false,
							// oc() is called and the caller gets code 135 instead of waiting.
							if (!block)
							{
								oc();
								throw new CertificateException(135, "Operation would block.");
							}

						// Data should be flushed (physically sent) before we proceed
							while (!byn)
							{
								try
								{
									byk.WaitRemaining();
								}
								catch (System.Exception ex2)
								{
									// Clearing KeepPolling makes SelectWritable call Detach when
									// it finishes, since no sender is waiting for it any more.
									irp.KeepPolling = false;
									throw ex2;
								}
							}
							byn = false;
						}
						finally
						{
							if (isTaskMode6)
							System.Threading.Monitor.Exit(oLock);
						}
					}
				}

				// After the whole buffer has been written, byn is left true.
				byn = true;
			}
			finally
			{
				byv = false;
				s = null;
			}
		}

		protected override void BeginConnect()
		{
			// LastError and the counters byr, bys, byt and byu are reset before anything can fail.
			byk.LastError = null;
			byr = bys = byt = 0;
			byu = 0;

			// With no resolved remote address, the connection fails with code 102; the message
			// names the firewall host when byk.sL() is true.
			if (m_RemoteAddress == null)
			{
				if (byk.sL())
				{
					throw new CertificateException(102, "The FirewallHost address is invalid.");
				}
				throw new CertificateException(102, "The RemoteHost address is invalid.");
			}

			// An unset local address becomes the wildcard of the family m_Ipv6 asks for, and a
			// wildcard of the other family is swapped to follow m_Ipv6, before Connect_1 binds to
			// it.
			if (m_LocalAddress == null)
				m_LocalAddress = m_Ipv6 ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any;
			if (m_LocalAddress == System.Net.IPAddress.IPv6Any && !m_Ipv6)
				m_LocalAddress = System.Net.IPAddress.Any;
			else if (m_LocalAddress == System.Net.IPAddress.Any && m_Ipv6)
				m_LocalAddress = System.Net.IPAddress.IPv6Any;

			// A socket already placed in bym is adopted as it is and bym cleared, so it is used
			// once; the address selection and ReuseAddress below are not applied to it.
			if (bym != null)
			{
				byl = bym;
				bym = null;
			}
			else
			{

				if (GetSmall() == 3)
				{
					byk.a(3, "HappyEyeballs: Local Address: " + m_LocalHost + ", Remote Address: " + m_RemoteHost, "Info");
					
					// Prepare recomputes the plan only when the host strings differ from its
					// previous call. In primary-family mode any addresses the race stored replace
					// the configured ones; otherwise TryConnect makes a blocking attempt, and if
					// it fails both hosts are resolved again through ResolveAddress with false,
					// keeping the earlier addresses if that throws.
					m_HappyEyeballsParams.Prepare(m_LocalHost, m_RemoteHost);
					if (m_HappyEyeballsParams.IsPrimaryFamilyOnly())
					{
						if (m_HappyEyeballsParams.GetRemoteAddress() != null)
						{
							m_RemoteAddress = m_HappyEyeballsParams.GetRemoteAddress();
							m_LocalAddress = m_HappyEyeballsParams.GetLocalAddress();
						}
						byk.a(3, "HappyEyeballs: Connect to remote host with " + (m_HappyEyeballsParams.IsPrimaryIPv6() ? "IPv6" : "IPv4"), "Info");
					}
					else
					{
						byl = m_HappyEyeballsParams.TryConnect(m_LocalPort, m_RemotePort, GetFlagN());
						if (byl == null)
						{
							byk.a(3, "HappyEyeballs: Failed to connected to remote host with IPv6", "Info");
							try
							{
								// Where ByteStringHelper.AN is true for the local host, the IPv4
								// wildcard Any is used instead of a lookup.
								System.Net.IPAddress tmp_szLocalAddress = ByteStringHelper.AN(m_LocalHost) ? System.Net.IPAddress.Any : SystemUtils.ResolveAddress(m_LocalHost, false);
								System.Net.IPAddress tmp_szRemoteAddress = SystemUtils.ResolveAddress(m_RemoteHost, false);
								m_RemoteAddress = tmp_szRemoteAddress;
								m_LocalAddress = tmp_szLocalAddress;
							}
							catch(System.Exception) 
							{ }
						}
						else
						{
							byk.a(3, "HappyEyeballs: Connected to remote host with IPv6 successfully", "Info");
						}
					}
				}
				
				// A socket that TryConnect returned already connected is kept; otherwise a new TCP
				// socket of the remote address's family is made.
				if (byl == null || !byl.Connected)
					byl = new System.Net.Sockets.Socket(m_RemoteAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

				if (GetFlagN())
					byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
			}

			// An already connected socket goes straight to Connect_2; otherwise the blocking Bind
			// and Connect run in Connect_1 on the thread pool, and BeginConnect returns without
			// waiting.
			if (!byl.Connected)
				System.Threading.ThreadPool.QueueUserWorkItem(m_Connect, byl);
			else
				Connect_2(byl);
		}

		//--- Background tasks

		private void Connect_1(object oState)
		{
			object oLock = null;
			int nPort;
			System.Exception ex;

			bool mLockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
				// Queued work for a socket that is no longer byl is dropped.
				if (oState != byl)
					return;

				m_Connecting = true;
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}

			bool connectFailed = true;
			try
			{
				if (!byl.Connected)
				{
				// Determine if Bind needs to be done.
					if (m_LocalPort == 0 && GetFlagB())
					{
						bool bound = false;
						// With no port set and GetFlagB() true, ports are tried upward from 512
						// plus ArrayCopy.F() modulo 300, so the start is 512 to 811, stopping
						// before 1000. Example: a remainder of 250 starts at 762 and allows 238
						// attempts before code 5001 is stored in u.
						nPort = 512 + (int)(ArrayCopy.F() % 300L);
						while (!bound && nPort < 1000)
						{
							try
							{
								byl.Bind(new System.Net.IPEndPoint(m_LocalAddress, nPort));
								bound = true;
							}
							catch (System.Net.Sockets.SocketException)
							{
								byk.RefreshDeadline(0);
							}
							nPort++;
						}

						if (!bound)
							u = new CertificateException(5001, "All addresses are in use at this moment.");
					}
					else
					{
						try
						{
							byl.Bind(new System.Net.IPEndPoint(m_LocalAddress, m_LocalPort));
						}
						catch (System.Exception exc)
						{
							ex = exc;
							// On Mono a failed bind with port 0 is ignored and the connect still
							// goes ahead; in every other case u gets code 5001, with the address,
							// plus the port when one was set.
							if (!SessionBase.IsMonoRuntime() || m_LocalPort != 0)
							{
								if (m_LocalPort == 0)
									u = new CertificateException(ex, 5001, string.Format("Could not bind to LocalAddress ({0}). Error: {1}", m_LocalAddress, ex.Message));
								else
									u = new CertificateException(ex, 5001, string.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", m_LocalAddress, m_LocalPort, ex.Message));
							}
						}
					}

					// Connect is attempted only if binding left u empty; a failure stores code 700
					// in u instead of throwing, and Connect_2 passes it on.
					if (u == null)
					{
						try
						{
							byl.Connect(new System.Net.IPEndPoint(m_RemoteAddress, m_RemotePort));
						}
						catch (System.Exception exc)
						{
							ex = exc;
							u = new CertificateException(ex, 700, "Connection failed: " + ex.Message);
						}
					}
				}
	
				// A is given a new array of y's length when byk.acd is true, and null otherwise.
				A = byk.acd ? new byte[y.Length] : null;
				// connectFailed stays true if anything above throws, because the catch below
				// swallows it; it decides the race bookkeeping that follows.
				connectFailed = u != null;
				Connect_2(byl);
			}
			catch
			{
			}

			// After a successful mode 3 connection the race is pinned to the family actually used,
			// so the next BeginConnect with the same hosts skips TryConnect; after a failure it is
			// reset so the next Prepare recomputes.
			if (GetSmall() == 3)
			{
				if (!connectFailed)
				{
					m_HappyEyeballsParams.SetPrimaryFamilyOnly(true);
					m_HappyEyeballsParams.SetPrimaryIPv6(m_RemoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
					byk.a(3, "HappyEyeballs: Connected to remote host with " + (m_HappyEyeballsParams.IsPrimaryIPv6() ? "IPv6" : "IPv4") + " successfully", "Info");
				}
				else
				{
					byk.a(3, "Failed to connect to the remote host", "Info");
					m_HappyEyeballsParams.Reset();
				}
			}
		}
		private void ApplySocketOptions()
		{
			// Runs from Connect_2 under the lock to push every stored setting onto the new socket.
			// Each option is tried on its own, and when setting one fails the field is read back
			// from the socket where possible, so the getters report what the socket really uses.
			byl.Blocking = byo;

			try
			{
				byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, m_Debug ? 1 : 0);
			}
			catch
			{
				try
				{
					m_Debug = ((int)byl.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug)) == 1;
				}
				catch { }
			}

			try
			{
				SetFlagL(m_KeepAlive);
			}
			catch
			{
				try
				{
					m_KeepAlive = ((int)byl.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive)) == 1;
				}
				catch { }
			}

			try
			{
				// Sizes of 2048 or less stay in the field but are never sent to the socket.
				if (m_RecvBufferSize > 2048)
					byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, m_RecvBufferSize);
			}
			catch
			{
				try
				{
					m_RecvBufferSize = (int)byl.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer);
				}
				catch { }
			}

			try
			{
				if (m_SendBufferSize > 2048)
					byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, m_SendBufferSize);
			}
			catch
			{
				try
				{
					m_SendBufferSize = (int)byl.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer);
				}
				catch { }
			}

			// Same linger mapping as SetFlagI.
			System.Net.Sockets.LingerOption ler = null;
			try
			{
				if (m_Linger)
				{
					if (m_LingerTimeout == 0)
						ler = new System.Net.Sockets.LingerOption(false, 0);
					else
						ler = new System.Net.Sockets.LingerOption(true, m_LingerTimeout);
				}
				else
					ler = new System.Net.Sockets.LingerOption(true, 0);

				byl.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, ler);
			}
			catch { }
		}
		protected override void DisconnectSocket()
		{
			// D and byq are cleared first. A socket still inside Connect_1 and not yet connected
			// gets no Shutdown, only Close.
			D = byq = false;

			if (byl != null)
			{
				if (!m_Connecting || byl.Connected)
				{
					try
					{
						byl.Shutdown(System.Net.Sockets.SocketShutdown.Receive);
					}
					catch (System.Exception ex)
					{
						// Each Shutdown and the Close are wrapped separately, and their errors are
						// passed to Connect rather than thrown here.
						Connect(new CertificateException(ex));
					}

					// After the receive side is shut down, this waits while a send is in progress
					// and byu is neither 0 nor 2, unless this thread is the one inside SendBytes,
					// which would otherwise wait on itself.
					while (byv && byu != 0 && byu != 2)
					{
						if (s == SystemUtils.CurrentThread())
							break;
						byk.WaitRemaining();
					}

					try
					{
						byl.Shutdown(System.Net.Sockets.SocketShutdown.Send);
					}
					catch (System.Exception ex)
					{
						Connect(new CertificateException(ex));
					}
				}
				try
				{
					byl.Close();
				}
				catch (System.Exception ex)
				{
					Connect(new CertificateException(ex));
				}
				// Clearing byl makes stale callbacks and the socket check in SendBytes fail, and
				// the counters return to 0 as in BeginConnect.
				byl = null;
			}

			byr = bys = byt = 0;
			byu = 0;
		}

		private void ResolveHostNameLocal(object oState)
		{
			object oLock = null;
			System.Net.IPHostEntry ipHostEntry;

			bool mLockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// Runs on the thread pool; a token that no longer matches means SetString has
				// stopped waiting for this lookup.
				if (oState != m_oResolveLocalHost)
					return;

				try
				{
					ipHostEntry = System.Net.Dns.GetHostEntry(m_LocalHost);
					// The first address is the fallback, and the loop replaces it with the first
					// one of the family m_Ipv6 asks for. An empty AddressList throws on the index
					// and ends up in LastError.
					m_LocalAddress = ipHostEntry.AddressList[0];

					for (int i = 0; i < ipHostEntry.AddressList.Length; i++)
					{
						if (ipHostEntry.AddressList[i].AddressFamily == (m_Ipv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork))
						{
							m_LocalAddress = ipHostEntry.AddressList[i];
							break;
						}
					}
				}
				catch (System.Exception ex)
				{
					byk.LastError = new CertificateException(ex);
				}
				
				// Clears the token and pulses lg so the waiting SetString loop rechecks
				// m_LocalAddress and LastError.
				m_oResolveLocalHost = null;
				SystemUtils.PulseAll(lg);
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}

		}

		private void ResolveHostNameRemote(object oState)
		{
			object oLock = null;

			bool mLockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				if (oState != m_oResolveRemoteHost)
					return;

				try
				{
					// Same selection as the local lookup; in mode 2 m_Ipv6 then follows the chosen
					// address and a local address of the other family is dropped. The token is
					// cleared by SetText's finally, not here.
					System.Net.IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry(m_RemoteHost);
					m_RemoteAddress = ipHostEntry.AddressList[0];

					for (int i = 0; i < ipHostEntry.AddressList.Length; i++)
					{
						if (ipHostEntry.AddressList[i].AddressFamily == (m_Ipv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork))
						{
							m_RemoteAddress = ipHostEntry.AddressList[i];
							break;
						}
					}

					if (m_IPVersion == 2)
					{
						m_Ipv6 = m_RemoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;

						if (m_LocalAddress != null && m_LocalAddress.AddressFamily != m_RemoteAddress.AddressFamily)
							m_LocalAddress = null;
					}
				}
				catch (System.Exception ex)
				{
					byk.LastError = new CertificateException(ex);
				}

				SystemUtils.PulseAll(lg);
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}
		
		private void AsyncReceiveDataCompleted(System.IAsyncResult ac)
		{
			object oLock = null;

			bool mLockTaken = false;

			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				try
				{
					// Applies the session's UI culture and culture names to the pool thread
					// running this callback; an unknown name is ignored.
					if (!ByteStringHelper.AN(((ThreadedSession)byk).IsMonoRuntime()))
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(((ThreadedSession)byk).IsMonoRuntime());

					if (!ByteStringHelper.AN(byk.GetThreadCulture()))
						System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(byk.GetThreadCulture());
				}
				catch { }

				// BeginReceive passed byl as the state, so a completion for an older socket is
				// ignored.
				if (ac.AsyncState != byl)
					return;

				int numRead = 0;
				try
				{
					numRead = byl.EndReceive(ac);
				}
				catch (System.Exception ex)
				{
					if (GetFlagD())
					{
						if (ex is System.Net.Sockets.SocketException)
						{
						// Do not report an error if this is a graceful disonnect
							int nSocketError = CertificateException.F(ex);
							// The listed codes are dropped only while GetFlagD() is true and no
							// send is in progress; any other error is stored in u.
							if (nSocketError == 995 || nSocketError == 10052 || nSocketError == 10053 || nSocketError == 10054)
								if (!byv)
									ex = null;
						}
					}

					if (ex != null)
						u = new CertificateException(ex);
				}
				// base.M runs with the byte count, which is 0 after a failed EndReceive.
				base.M(numRead);
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}

		}

		private void SelectWritable(object oState)
		{
			object oLock = null;
			SocketProbe iStatus = (SocketProbe)oState;
			object oSocket = iStatus.ProbeSocket;

			bool mLockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);

				// Polls under the lock with 1000-microsecond Poll calls until the socket is
				// writable, returning early if byl is cleared or replaced. Between polls it calls
				// WaitMonitor(lg, 10), and once KeepPolling is false each pass also calls
				// byk.WaitFor(1).
				while (!byn)
				{
					if (byl == null || oSocket != byl)
						return;

					try
					{
						byn = byl.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite);
						SystemUtils.WaitMonitor(lg, 10);
						if (!iStatus.KeepPolling)
							byk.WaitFor(1);
					}
					catch (System.Exception)
					{ }
				}

				if (oSocket != byl)
					return;
				byn = true;

				// With KeepPolling false no sender is waiting, so Detach is called; the pulse
				// wakes a blocked SendBytes.
				if (!iStatus.KeepPolling)
					Detach();

				SystemUtils.PulseAll(lg);
			}
			finally
			{
				if (mLockTaken)
					System.Threading.Monitor.Exit(oLock);
			}
		}

		private void Connect_2(object oState)
		{
			object oLock = null;
			
			try
			{
				bool mLockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(oLock = lg, ref mLockTaken);
					// Final step of both connect paths, run under the lock; clears m_Connecting.
					// On success the options are applied, byu becomes 1, byn and D are set and M()
					// runs.
					m_Connecting = false;

					if (byl != null && byl.Connected)
					{
						ApplySocketOptions();
						byu = 1;
						byn = D = true;
						try
						{
							M();
						}
						catch (CertificateException ex)
						{
							// A CertificateException with code 303, while a record file path is
							// set but no file exists there, is reported through S() and Y(ex); any
							// other one is rethrown and then swallowed by the outer catch, so no
							// connect error escapes to the thread pool.
							if (ex.e() == 303 && ((ThreadedSession)byk).GetRecordFilePath().Length > 0 && !System.IO.File.Exists(((ThreadedSession)byk).GetRecordFilePath()))
							{
								try
								{
									S();
								}
								catch { }
								Y(ex);
								return;
							}
							throw ex;
						}

						// If byl changed while M() ran, this returns without calling Reset for the
						// old socket.
						if (oState != byl)
							return;

						Reset();
					}
					else
					{
						// Failure path: S() runs, the error Connect_1 left in u is passed to Y,
						// and u is cleared so a later SendBytes does not throw it again.
						S();
						Y(u);
						u = null;
					}

					SystemUtils.PulseAll(lg);
				}
				finally
				{
					if (mLockTaken)
						System.Threading.Monitor.Exit(oLock);
				}
			}
			catch { }
		}
		
		/// <summary>
		/// Hands SelectWritable the socket to watch and whether a blocking sender is waiting;
		/// SendBytes clears KeepPolling when its own wait fails.
		/// </summary>
		private sealed class SocketProbe
		{
			public object ProbeSocket = null;
			public bool KeepPolling = false;
			
			public SocketProbe(object oSocket, bool block)
			{
				this.ProbeSocket = oSocket;
				this.KeepPolling = block;
			}
		}
		/// <summary>
		/// Holds the mode 3 connection plan: Prepare decides from the host strings whether a single
		/// family suffices, TryConnect makes one attempt that it records as IPv6, and TcpConnection
		/// reads the outcome through the getters and pins it after a successful connect.
		/// </summary>
		private sealed class HappyEyeballsRace
		{
			public bool IsPrimaryFamilyOnly()
			{
				bool retVal = m_resolved;
				return retVal;
			}

			public void SetPrimaryFamilyOnly(bool value)
			{
				m_resolved = value;
			}

			public bool IsPrimaryIPv6()
			{
				bool retVal = m_connectViaIpv6;
				return retVal;
			}
			public void SetPrimaryIPv6(bool value)
			{
				m_connectViaIpv6 = value;
			}

			public System.Net.IPAddress GetLocalAddress()
			{
				System.Net.IPAddress retVal = LocalAddress;
				return retVal;
			}
			public System.Net.Sockets.Socket TryConnect(int localPort, int remotePort, bool sn)
			{
				// The local address defaults to IPv6Any when no local host is set; both hosts go
				// through ResolveAddress with true, where the fallback in BeginConnect passes
				// false.
				System.Net.IPAddress tmp_localAddress = System.Net.IPAddress.IPv6Any;
				System.Net.IPAddress tmp_remoteAddress = null;
				System.Net.Sockets.Socket retVal;

				try
				{
					if (!ByteStringHelper.AN(m_localHost))
					{
						tmp_localAddress = SystemUtils.ResolveAddress(m_localHost, true);
					}
					tmp_remoteAddress = SystemUtils.ResolveAddress(m_remoteHost, true);
					System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(tmp_remoteAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
					if (sn)
					{
						socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
					}
					socket.Bind(new System.Net.IPEndPoint(tmp_localAddress, localPort));
					socket.Connect(new System.Net.IPEndPoint(tmp_remoteAddress, remotePort));
					// Success pins the race to IPv6 and stores both addresses for later connects
					// with the same hosts; any exception returns null and clears only the IPv6
					// flag.
					m_connectViaIpv6 = true;
					m_resolved = true;
					LocalAddress = tmp_localAddress;
					RemoteAddress = tmp_remoteAddress;
					retVal = socket;
				}
				catch (System.Exception)
				{
					m_connectViaIpv6 = false;
					retVal = null;
				}

				return retVal;
			}

			public System.Net.IPAddress GetRemoteAddress()
			{
				System.Net.IPAddress retVal = RemoteAddress;
				return retVal;
			}
			public void Prepare(string szLocalAddress, string szRemoteAddress)
			{
				// Nothing changes while both strings match the previous call, so the state
				// recorded after a connection carries over to reconnects. The callers pass
				// TcpConnection fields that the setters keep non-null.
				if (!m_localHost.Equals(szLocalAddress) || !m_remoteHost.Equals(szRemoteAddress))
				{
					m_localHost = szLocalAddress;
					m_remoteHost = szRemoteAddress;
					LocalAddress = null;
					RemoteAddress = null;

					bool szLocalAddressNull = szLocalAddress.Length == 0;

					bool szLocalAddressIpv4 = IsIPv4(szLocalAddress);
					bool szLocalAddressIpv6 = IsIPv6(szLocalAddress);
					bool szRemoteAddressIpv4 = IsIPv4(szRemoteAddress);
					bool szRemoteAddressIpv6 = IsIPv6(szRemoteAddress);

					// Example: an empty local host with an IPv4 literal remote gives single-family
					// IPv4; a non-empty local host with a literal on either side also gives
					// single-family, IPv6 only when the remote is an IPv6 literal; other cases
					// stay unresolved with IPv6 preferred, so BeginConnect calls TryConnect.
					if (szLocalAddressNull && (szRemoteAddressIpv4 || szRemoteAddressIpv6))
					{
						m_resolved = true;
						m_connectViaIpv6 = szRemoteAddressIpv6;
					}
					else if (!szLocalAddressNull && (szLocalAddressIpv4 || szLocalAddressIpv6 || szRemoteAddressIpv4 || szRemoteAddressIpv6))
					{
						m_resolved = true;
						m_connectViaIpv6 = szRemoteAddressIpv6;
					}
					else
					{
						m_resolved = false;
						m_connectViaIpv6 = true;
					}
				}
			}
			public void Reset()
			{
				// Clearing the host strings makes the next Prepare with non-empty hosts recompute
				// everything.
				m_resolved = false;
				m_connectViaIpv6 = false;
				m_localHost = "";
				m_remoteHost = "";
			}
			private bool IsIPv6(string szAddress)
			{

				// Empty or non-literal text counts as neither family, so a host name makes both
				// IsIPv4 and IsIPv6 false.
				if (szAddress.Length == 0)
				{
					return false;
				}
				else
				{
					System.Net.IPAddress ip = null;
					if (!System.Net.IPAddress.TryParse(szAddress, out ip))
					{
						return false;
					}
					else
					{
						return ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
					}
				}
			}
			private bool IsIPv4(string szAddress)
			{

				if (szAddress.Length == 0)
				{
					return false;
				}
				else
				{
					System.Net.IPAddress ip = null;
					if (!System.Net.IPAddress.TryParse(szAddress, out ip))
					{
						return false;
					}
					else
					{
						return ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
					}
				}
			}
			
			private string m_localHost = "";
			private string m_remoteHost = "";
			private bool m_resolved = false;
			private bool m_connectViaIpv6 = false;
			public System.Net.IPAddress LocalAddress = null;
			public System.Net.IPAddress RemoteAddress = null;
		}
	}
}
