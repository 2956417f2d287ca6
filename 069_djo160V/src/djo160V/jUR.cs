/*
 * Abstract TCP listener. y(true) resolves the local address, creates and configures a server
 * socket, binds it (optionally walking a port range) and starts a thread running K, which accepts
 * connections and hands each one to the subclass through Xn. y(false) or R stops listening by
 * closing the socket, and K clears the thread field when it exits. The lock object ((jPO)this).r
 * guards the listening flag, the socket and the host and port settings, which cannot be changed
 * while listening.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using djo160a;

namespace djo160V
{
	// This is an abstract class
	internal abstract class jUR : jUw
	{
		internal jUR(object owner, object context) : base(owner, context) { }

		// @Override
		protected internal override string TT(jPZ ci)
		{
			// The BindExclusively setting is handled here. ci.G() picks the read path, which
			// returns V() as text; otherwise the value from ci.N() is stored and an empty string
			// is returned. Any other setting goes to the base class.
			string returnValue;

			if (ci.H("BindExclusively"))
			{
				if (ci.G())
				{
					returnValue = this.V() + "";
				}
				else
				{
					R(ci.N());
					returnValue = "";
				}
			}
			else
			{
				returnValue = base.TT(ci);
			}

			return returnValue;
		}

		override public void XU(int value)
		{
			lock(((jPO)this).r)
			{
 				if (m_listening)
				{
					throw new jOQ(106, "Cannot change LocalPort when Listening is true.");
				}

				base.XU(value);
			}
		}

		override public int XQ()
		{
			Int32 returnValue;

			lock(((jPO)this).r)
			{
				// While listening, this reports the port the server socket is actually bound to,
				// which can differ from the configured one when a port range was used.
				returnValue = (m_listening) ? jOd.F(m_serverSocket) : base.XQ();
			}

			return returnValue;
		}

		// @Override
		override public void XC(string value)
		{
			lock(((jPO)this).r)
			{
				if (m_listening)
				{
					throw new jOQ(107, "Cannot change LocalHost when Listening is true.");
				}

				S = value;
				cin.F(jOT.F(value));
			}
		}

			// @Override
		override public string Xg()
		{
			string returnValue;

			lock(((jPO)this).r)
			{
				if (m_listening)
				{
					returnValue = jOd.u(m_serverSocket);
				}
				else if (S != null && S.Length > 0)
				{
					returnValue = S;
				}
				else if (m_guessAddress)
				{
					returnValue = u();
				}
				else
				{
					returnValue = "";
				}
			}

			return returnValue;
		}

		protected internal virtual string u()
		{
			string returnValue = jOd.m();

			return returnValue;
		}

		public void R(bool enabled)
		{
			m_bindExclusively = enabled;
		}

		public bool V()
		{
			bool returnValue = m_bindExclusively;
			return returnValue;
		}

		//@Virtual
		virtual public void y(bool value)
		{
			if (value)
			{
				if (m_listening)
				{
					// Turning on while already listening first stops the current listener, so a
					// fresh socket is made.
					R();
				}

				s();

				if (cjs && base.V() == 1 && XJ() == null)
				{
					string s = String.Format("A valid certificate is required before the server can be activated.");
					throw new jOQ(282, s);
				}

				IPAddress ipAddr = null;
				string host = Xg();
				int port = XQ();

				Exception x = null;

				try
				{
					// Starts from the any-address of the chosen family. "localhost" (in any case)
					// and an empty host keep it, so those bind on all interfaces.
					ipAddr = (w()) ? IPAddress.IPv6Any : IPAddress.Any;

					if (host.Length > 0)
					{
						if (string.Compare(host, "localhost", true) != 0)
						{
							IPHostEntry entry = Dns.GetHostByName(host);
							if (entry.AddressList.Length > 0)
							{
								// Takes the first resolved address of the wanted family; if none
								// matches, ipAddr is left at the last address in the list.
								for (int i = 0; i < entry.AddressList.Length; i++ )
								{
									ipAddr = entry.AddressList[i];
									if (entry.AddressList[i].AddressFamily == ((w()) ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
									{
										break;
									}
								}
							}
						}
					}
					m_serverSocket = new System.Net.Sockets.Socket(ipAddr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				}
				catch (Exception q)
				{
					m_serverSocket = null;
					x = q;
				}

				try
				{
					// Fallback used only when the first attempt failed, no host was configured and
					// m_addLoopback is set.
					if (m_serverSocket == null && (host == null || host.Length == 0) && m_addLoopback)
					{
						ipAddr = jXP.y();

						m_serverSocket = new System.Net.Sockets.Socket(ipAddr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					}
				}
				catch (Exception q)
				{
					m_serverSocket = null;
					x = q;
				}

				if (m_serverSocket == null)
				{
					string hint = "Could not create server socket";
					if (x != null)
					{
						hint += ": " + jOQ.u(x);
					}
					else
					{
						hint += ".";
					}

					throw new jOQ((x is SocketException) ? ((SocketException) x).ErrorCode : 0, hint);
				}

				try
				{
					// ExclusiveAddressUse is skipped under the Mono runtime; ReuseAddress is
					// always set to the opposite of m_bindExclusively.
					if (Type.GetType("Mono.Runtime", false) == null)
					{
						m_serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, (m_bindExclusively) ? 1 : 0);
					}
					m_serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (m_bindExclusively) ? 0 : 1);
				}
				catch (Exception q)
				{
					m_serverSocket = null;

					string hint = "Could not configure server socket: " + jOQ.u(q);

					throw new jOQ((q is SocketException) ? ((SocketException) q).ErrorCode : 0, hint);
				}

				// With a port range, the first start takes the lowest entry. m_portFromRange then
				// keeps the port last bound, so a later start tries that port again.
				if (m_bindPortRange != null && m_bindPortRange.Length > 0)
				{
					if (m_portFromRange == -1)
					{
						m_portFromRange = NextPortInRange(m_bindPortRange, m_portFromRange);
					}
					port = m_portFromRange;
				}

				while (true)
				{
					try
					{
						m_serverSocket.Bind(new IPEndPoint(ipAddr, port));

						// A backlog of 0 means the default of 50 pending connections.
						m_serverSocket.Listen((m_backLog == 0) ? 50 : m_backLog);

						m_portFromRange = port;
						break;
					}
					catch (Exception q)
					{
						int errCode = jOQ.e(q);
						string hint = "Could not bind server socket: " + jOQ.u(q);

						// A bind failure is final unless a range exists and still has a next port.
						// In that case the failure is reported through CT and the loop retries on
						// that port.
						if (m_bindPortRange == null || m_bindPortRange.Length == 0 || (m_portFromRange = NextPortInRange(m_bindPortRange, m_portFromRange)) == -1)
						{
							m_serverSocket = null;

							throw new jOQ(errCode, hint);
						}
						port = m_portFromRange;

						CT(errCode, hint);
					}
				}

				try
				{
					this.r = new Thread(new ThreadStart(K));

					this.r.Start();

					// K sets m_listening as its first step, so this loop waits until the accept
					// thread is running. A jOQ from here stops the listener before being rethrown.
					while (!m_listening)
					{
						Im();
					}
				}
				catch (jOQ q)
				{
					this.R();

					throw q;
				}
			}
			else
			{
				if (m_listening)
				{
					R();
				}
			}

		}

		private static int NextPortInRange(string bindPortRange, int portFromRange)
		{
			// Scans comma-separated entries, each a single port or "low-high", for the next port
			// after portFromRange. Example with "5000-5002": -1 gives 5000, 5000 gives 5001, and
			// 5002 gives -1 because nothing follows. Entries that fail to parse are skipped.
			char[] delimiter = {','};

			string[] ranges = jOT.d(bindPortRange, new string(delimiter), true);

			Int32 i;
			for (i = 0; i < ranges.Length; i++)
			{
				if (ranges[i].Length == 0)
				{
					continue;
				}

				char[] delim = {'-'};
				string[] parts = jOT.d(ranges[i], new string(delim), true);

				int l = 0; int u = 0;

				try
				{
					if (parts.Length > 0)
					{
						l = Int32.Parse(parts[0]);
						if (l > portFromRange)
						{
							return l;
						}
					}

					if (parts.Length > 1)
					{
						u = Int32.Parse(parts[1]);
						if (portFromRange < u)
						{
							return portFromRange+1;
						}
					}
					else if (l == portFromRange)
					{
						continue;
					}
				}
				catch (Exception)
				{

				}

			}

			return -1;
		}

		protected internal void R()
		{
			c(true);
		}

		protected internal virtual void c(bool waitForThread)
		{
			lock(((jPO)this).r)
			{
				if (!m_listening)
				{
					return;
				}
				// Clearing the flag first makes K leave its loop; closing the socket ends any
				// pending Accept.
				m_listening = false;

				if (m_serverSocket != null)
				{
					try
					{
						m_serverSocket.Shutdown(SocketShutdown.Receive);
					}
					catch (Exception)
					{
					}

					try
					{
						m_serverSocket.Close();
					}
					catch (IOException)
					{
					}
				}

				jOd.N(((jPO)this).r);

				// With waitForThread, the call spins on Im() until K sets the thread field to null
				// at its exit.
				if (waitForThread)
				{
					while (this.r != null)
					{
						Im();
					}
				}
			}
		}

		protected internal virtual void K()
		{
			m_listening = true;

			while (m_listening)
			{
				lock (((jPO)this).r)
				{
					// Holds the accept loop while XY() returns false, calling jOd.a on the lock
					// object each round. It leaves as soon as listening is turned off.
					while (!XY() && m_listening)
					{
						jOd.a(((jPO)this).r, 0);
					}

					if (!m_listening)
					{
						break;
					}
				}

				try
				{
					System.Net.Sockets.Socket tmp = m_serverSocket.Accept();
					lock (((jPO)this).r)
					{
						try
						{
							// @Abstract
							if (!Xn(tmp))
							{
								try
								{
									tmp.Shutdown(SocketShutdown.Both);
								}
								catch (Exception e)
								{

								}

								try
								{
									tmp.Close();
								}
								catch (Exception e)
								{

								}
							}
						}
						catch (Exception x)
						{
							try
							{
								tmp.Shutdown(SocketShutdown.Both);
							}
							catch (Exception e)
							{

							}

							try
							{
								tmp.Close();
							}
							catch (Exception e)
							{

							}

							string msg = "Listening error: " + jOQ.u(x);

							CT(0, msg);

							l(x);
						}
					}
				}
				catch (SocketException)
				{
				}
				catch (IOException)
				{
				}
				catch (Exception x)
				{
					CT(0, jOQ.u(x));
				}
			}

			lock(((jPO)this).r)
			{
				// On exit the socket is dropped and the thread field is cleared, which ends the
				// wait in c(true).
				m_serverSocket = null;

				jOd.N(((jPO)this).r);
			}

			this.r = null;
		}

		// @Abstract
		protected internal abstract bool XY();

		// @Abstract
		protected internal abstract bool Xn(System.Net.Sockets.Socket h1);

		public Thread r = null;

		private System.Net.Sockets.Socket m_serverSocket = null;
		protected internal bool m_bindExclusively = true;
		protected internal Int32 m_backLog = 0;
		protected internal bool m_listening = false;
		protected internal bool m_guessAddress = false;
		protected internal bool m_addLoopback = false;
		string m_bindPortRange = "";
		/// <summary>
		/// -1 means no port from the range has been picked yet; NextPortInRange treats it as lower
		/// than any port.
		/// </summary>
		int m_portFromRange = -1;
	}
}
