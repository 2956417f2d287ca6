/*
 * Server-side connection that buffers incoming bytes, cuts them into packets with a
 * length-and-sequence header, and answers each packet through m_context: first a greeting, then
 * the login check, then commands. CM drives the work: AppendReceived adds bytes to m_readData,
 * BuildEvent takes one complete packet, and HandleCommandData builds the reply, which
 * HandleCommands sends over the socket or, with no socket, through m_port. F(bool) has to run
 * first because it creates m_context. After login, II and EnsurePermissions build the sorted jUV
 * list; z closes the connection.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Security.Cryptography;
using djo160a;

namespace djo160V
{
	internal abstract class jUX:jUA
	{
		protected internal jUH m_port;
		private int m_ltag;
		private jZH m_context;
		private jZM m_mgr;
		private byte m_mgrID;
		private jRP m_readData;
		private byte[] m_queuedData;
		private jsi m_asyncCommand;
		private jsi m_nextAsyncCommand;
		private bool m_authenticated;
		private bool m_useMySQL;
		private bool m_sawQuerySecurity;
		private byte[] m_userReHash;
		private int m_sslState;
		protected internal jZE m_AccessGranted;
		protected internal jXC m_AuthorizationManager;
		protected internal bool m_hasChanged;
		private bool m_closed;
		private bool m_hasSocket;

		internal abstract jsH XU();
		internal abstract jsK Xn();

		public jUX(jUP owner, Socket socket, string conTag) : base(owner, socket, conTag, conTag)
		{
			m_port = (owner is jUH) ? ((jUH) owner) : null;

			m_ltag = GetNextLTag();
			m_context = null;
			m_mgr = null;
			m_mgrID = 0;
			m_readData = null;
			m_queuedData = null;
			m_asyncCommand = m_nextAsyncCommand = null;
			m_authenticated = false;
			m_useMySQL = false;
			m_sawQuerySecurity = false;
			m_sslState = 0;

			m_userReHash = null;

			m_AccessGranted = null;
			m_AuthorizationManager = null;
			m_hasChanged = false;
			m_closed = false;

			// Decides the send path in HandleCommands: socket writes when a socket was given,
			// otherwise m_port.m.
			m_hasSocket = (socket != null);
		}

		public virtual bool F(bool flag)
		{
			m_useMySQL = flag;
			m_asyncCommand = m_nextAsyncCommand = jsi.K();

			try
			{
				m_context = new jZH(flag, this);
				m_mgr = new jZM(m_port.V(), this);
			}
			catch (jZR)
			{
				return false;
			}


			return true;
		}


		public bool y()
		{
			bool returnValue = m_port.H();
			return returnValue;
		}

		public jZM I()
		{
			jZM returnValue = m_port.V();
			return returnValue;
		}

		public jZM m()
		{
			jZM returnValue = m_mgr;
			return returnValue;
		}

		public byte[] c()
		{
			byte[] returnValue = m_userReHash;
			return returnValue;
		}

		public void N(byte[] userReHash)
		{
			m_userReHash = userReHash;
		}

		public string[] F()
		{
			string[] list;

			if (m_port != null)
			{
				EnsurePermissions();
				list = new string[m_AuthorizationManager == null ? 0 : m_AuthorizationManager.I()];
				int i = 0;
				while (i < list.Length)
				{
					jUV syn = (jUV)m_AuthorizationManager.u(i);
					list[i] = syn == null ? "" : syn.F();
					i++;
				}
			}
			else
			{
				list = new string[0];
			}

			return list;

		}

		public jUV j(string user)
		{
			EnsurePermissions();
			for (int i = 0; user != null && m_AuthorizationManager != null && i < m_AuthorizationManager.I(); i++)
			{
				jUV syn = (jUV)m_AuthorizationManager.u(i);
				if (syn != null && jRw.P(user, syn.F()))
				{
					return syn;
				}
			}

			return null;
		}

		private sealed class UserNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				int returnValue;

				if (!(x != null && x is jUV))
				{
					returnValue = -1;
				}
				else
				{
					if (!(y != null && x is jUV))
					{
						returnValue = 1;
					}
					else
					{
						returnValue = ((jUV)x).F().CompareTo(((jUV)y).F());
					}
				}

				return returnValue;
			}
		}

		private void EnsurePermissions()
		{
			if (m_AuthorizationManager == null)
			{
				II();
				if (m_AuthorizationManager == null)
				{
					return;
				}
			   // Names are joined in sorted order, so the hash sent to m_port depends on which
			   // names are present, not on their load order.
			   m_AuthorizationManager.Sort(new UserNameComparer());
			   string plist = "";
			   for (int i = 0; i < m_AuthorizationManager.I(); i++ )
			   {
			   		plist = plist + ((jUV)m_AuthorizationManager.u(i)).F();
			   }
			   m_port.F(m_conTag, plist.GetHashCode());
			}
		}

		override public void CD(Int32 msgCode, string msg)
		{
			// The first message after the switch started in HandleCommands is replaced by "SSL
			// Handshake OK", and the state moves from 1 to 2.
			if (m_sslState == 1)
			{
				m_sslState = 2;
				msg = "SSL Handshake OK";
			}

			((jUP)m_port).V((object)XY(), msgCode, msg);
		}

		override public void XC()
		{
			QueueCommBytes();
		}

		override public void CM(byte[] req, bool fromEngine)
		{
			lock (r)
			{
				m_port.w(XY(), req);

				AppendReceived(req, false);

				HandleCommands();

				// Keeps handling buffered packets until the buffer is empty, a reply is still
				// queued, or a round consumed no bytes, which happens when only part of a packet
				// has arrived. State 1 pauses this loop during the switch.
				while (NextAsyncCommand() && m_sslState != 1)
				{
					long pendingBefore = m_readData.F();

					HandleCommands();

					if (m_queuedData != null || m_readData == null || m_readData.F() >= pendingBefore)
					{
						break;
					}
				}
			}
		}

		internal void a(byte[] request)
		{
			if (this.m_closed == false && request != null)
			{
				try
				{
					P(request, 1);
				}
				catch (Exception re)
				{
					H(2001, jOQ.u(re));
				}
			}
		}

		private void HandleCommands()
		{
			if (m_queuedData == null)
			{
				try
				{
					m_queuedData = BuildEvent();
				}
				catch (Exception q)
				{
					H(2001, jOQ.u(q));
				}
			}

			// Once the login packet set bit 2048 in m_context.w() and m_useMySQL is on, base.a()
			// is called a single time. m_sslState 1 then holds further handling in CM until CD
			// moves it to 2.
			if (m_useMySQL && m_sawQuerySecurity && m_sslState == 0)
			{
				m_sslState = 1;

				try
				{
					base.a();
				}
				catch (Exception q)
				{
					H(2001, jOQ.u(q));
				}
			}

			if (!this.m_closed && m_queuedData != null)
			{
				try
				{
					if (m_hasSocket)
					{
						P(m_queuedData, 1);
					}
					else
					{
						m_port.m(XY(), m_queuedData);
					}

					m_queuedData = null;
				}
				catch (Exception q)
				{
					H(2001, jOQ.u(q));
				}
			}
		}

		private bool NextAsyncCommand()
		{
			bool b = (m_readData != null) && (m_readData.F() > 0);
			return b;
		}

		override public void CA(Int32 msgTag, string desc)
		{
			z();
			m_port.w(XY(), msgTag, desc);
		}

		/// <summary>
		/// Looks up the user's record through m_port.q and checks the client's reply against it. On
		/// success, the record is kept and the permission list is rebuilt; otherwise jZP is thrown
		/// with the user, Lw() and any error text.
		/// </summary>
		virtual public void u(string siteName, string user, string schema, byte[] userReHash, byte[] rndBytes)
		{

			m_AccessGranted = null;
			bool granted = false;
			string hint = null;
			jZE record = m_port.q(user);
			if (record != null)
			{
				try
				{
					if (AccessGranted(record.x(), userReHash, rndBytes))
					{
						m_AccessGranted = record;
						II();
						granted = true;
					}
				}
				catch (Exception ex)
				{
					hint = jOQ.u(ex);
				}
			}

			if (!granted)
			{
				string msg = "Access denied for user '{0}'@'{1}'.{2}";
				throw new jZP(jsw.clg.G(jsA.y(msg, new object[] { user, Lw(), hint })));
			}

		}

		/// <summary>
		/// u passes the client's reply as expectedReHash and rndBytes as userReHash. An empty reply
		/// passes only when the stored bytes are empty too. Otherwise the check hashes rndBytes
		/// followed by the stored bytes, XORs the result with the reply, hashes again and compares
		/// the result with the stored bytes; a length mismatch or an error gives false.
		/// </summary>
		internal bool AccessGranted(string seed, byte[] expectedReHash, byte[] userReHash)
		{
			byte[] bts = jZE.F(seed);

			if (expectedReHash.Length == 0)
			{
				return (bts == null || bts.Length <= 0);
			}
			else
			{
				if (bts != null)
				{
					try
					{
						HashAlgorithm sha1 = HashAlgorithm.Create();
						jRP rm = new jRP();
						rm.nr(userReHash);
						rm.nr(bts);

						byte[] md1 = sha1.ComputeHash(rm.P());

						int i = 0;
						while (i < md1.Length)
						{
							// The reply must be at least as long as the hash; a shorter one
							// throws, and the catch reports it through H(-1) before returning
							// false.
							md1[i] = (byte) (expectedReHash[i] ^ md1[i]);
							i++;
						}

						md1 = sha1.ComputeHash(md1);

						if (bts.Length == md1.Length)
						{
							i = 0;
							while (i < bts.Length)
							{
								if (bts[i] != md1[i])
								{
									return false;
								}
								i++;
							}

							return true;
						}
					}
					catch (Exception q)
					{
						H(-1, jOQ.u(q));
					}
				}

				return false;
			}
		}

		private void AppendReceived(byte[] packet, bool isClone)
		{
			m_nextAsyncCommand = jsi.K();

			if (m_readData == null)
			{
				m_readData = new jRP();
			}

			// isClone is true when BuildEvent puts back the bytes after a packet, so the buffer is
			// emptied through K() first and then holds only that remainder.
			if (isClone)
			{
				m_readData.K();
			}

			try
			{
				m_readData.nr(packet);
			}
			catch (IOException)
			{
			}

		}

		private void QueueCommBytes()
		{
			try
			{
				if (m_queuedData == null)
				{
					m_queuedData = BuildEvent();
				}

				// Unlike HandleCommands, this path drops the queued reply even when the connection
				// is already closed.
				if (this.m_closed == false && m_queuedData != null)
				{
					P(m_queuedData, 1);
				}

				m_queuedData = null;
			}
			catch (Exception q)
			{
				H(2001, jOQ.u(q));
			}
		}

		private byte[] BuildEvent()
		{
			byte[] returnValue;

			lock (r)
			{
				// With no buffer yet, a fresh one is made and HandleCommandData(null) builds the
				// first, unprompted reply.
				if (m_readData == null)
				{
					m_readData = new jRP();
					returnValue = HandleCommandData(null);
					return returnValue;
				}
				else
				{
					if (m_readData.F() > 0)
					{
						byte[] data = m_readData.P();
						Int32[] packetPtr = new Int32[2];
						try
						{
							m_context.F(data, packetPtr);
						}
						catch (jZR ex)
						{
							H(jsw.p.s(), jOQ.u(ex));

							returnValue = m_context.G((byte) (m_mgrID + 1), jsw.p.G(jOQ.u(ex)));
							return returnValue;
						}

						// packetLen adds 4 header bytes (3 + 1) to the payload length from
						// packetPtr[0]. A 5-byte payload gives 9, and with 12 bytes buffered, 9 go
						// to HandleCommandData and the last 3 are put back. With fewer than
						// packetLen bytes buffered, null is returned and the data waits for more.
						int packetLen = packetPtr[0] + 3 + 1;
						m_mgrID = (byte) packetPtr[1];

						if (packetLen <= data.Length)
						{
							byte[] moreData = new byte[packetLen];

							byte[] remainingData = new byte[data.Length - packetLen];

							Array.Copy(data, 0, moreData, 0, packetLen);
							Array.Copy(data, packetLen, remainingData, 0, data.Length - packetLen);

							AppendReceived(remainingData, true);

							returnValue = HandleCommandData(moreData);
							return returnValue;
						}
					}
				}

				returnValue = null;
			}

			return returnValue;
		}

		public void z()
		{
			lock (r)
			{
				m_closed = true;
				if (m_context != null)
				{
					m_context.H();
				}

				m_context = null;
				m_queuedData = null;

				if (m_readData != null)
				{
					try
					{
						m_readData.nJ();
					}
					catch (IOException)
					{
					}

					m_readData = null;
				}
			}
		}

		internal jsi Iy()
		{
			jsi returnValue = m_asyncCommand;
			return returnValue;
		}

		virtual public bool a(string siteName, string user, string schema)
		{
			return true;
		}

		private byte[] HandleCommandData(byte[] eventData)
		{
			byte[] returnValue;

			// m_mgrID is raised once before handling a received packet and once in finally. So a
			// packet with sequence 0 is answered with 1, and the counter then stands at 2; the
			// greeting uses the current value and raises it by one.
			if (eventData != null)
			{
				m_mgrID++;
			}

			try
			{
				byte[] returnBytes = null;
				jsw exception = null;

				if (!m_authenticated)
				{
					if (eventData == null)
					{
						try
						{
							returnValue = m_context.u(m_mgrID, m_ltag);
							return returnValue;
						}
						catch (jZR q)
						{
							exception = jsw.J.G(jOQ.u(q));
						}
					}
					else
					{
						bool authentic = false;
						try
						{
							authentic = m_context.B(eventData);

							m_sawQuerySecurity = (m_context.w() & 2048) == 2048;
						}
						catch (jZR q)
						{
							exception = jsw.J.G(jOQ.u(q));
						}
						catch (jZP q)
						{
							exception = q.N();
						}

						if (exception == null)
						{
							m_authenticated = authentic;
							// A false login result leaves the connection unauthenticated and sends
							// no reply.
							if (!m_authenticated)
							{
								return null;
							}

							returnValue = m_context.w(m_mgrID, false);
							return returnValue;
						}
					}
				}
				else
				{
					try
					{
						jsE ltObj = m_context.V(eventData);

						if (ltObj != null)
						{
							Int32 retCode = ltObj.y();

							// Each command result is reported through V. Code 1 also calls LR and
							// ends without a reply; every other code gets its reply from
							// m_context.d.
							if (retCode == 3)
							{
								V(0, ltObj.F());
							}
							else if (retCode == 22)
							{
								V(0, jsE.m(retCode) + ":" + ltObj.F());
							}
							else if (retCode == 1)
							{
								V(0, jsE.m(retCode));
								LR();
								return null;
							}
							else
							{
								V(0, jsE.m(retCode));
							}
						}

						returnValue = m_context.d(m_mgrID, ltObj);
						return returnValue;
					}
					catch (jZR q)
					{
						exception = jsw.p.G(jOQ.u(q));
					}
				}

				if (exception == null)
				{
					returnBytes = m_context.G(m_mgrID, jsw.p);

					H(2002, jsA.y("Unknown command.", new object[0]));
				}
				else
				{
					// Errors become an error reply in place of a normal one and are also reported
					// with code 2002.
					returnBytes = m_context.G(m_mgrID, exception);

					H(2002, exception.t());
				}

				returnValue = returnBytes;
			}
			finally
			{
				m_mgrID++;
			}

			return returnValue;
		}

		internal void V(Int32 msgCode, string msg)
		{
			if (m_port != null)
			{
				m_port.a(XY(), msgCode, msg);
			}
		}

		internal void H(Int32 msgCode, string msg)
		{
			if (m_port != null)
			{
				m_port.V(XY(), msgCode, msg);
			}
		}

		internal void t(object o)
		{
			if (m_port != null)
			{
				m_port.H(XY(), o);
			}
		}

		protected internal virtual void II()
		{
			// Without a granted record the list stays null, so F() returns an empty array and j()
			// returns null.
			m_AuthorizationManager = null;

			if (m_AccessGranted != null)
			{
				m_AuthorizationManager = new jXC();
				jXi<jUV> result = m_port.I(m_AccessGranted.u());

				foreach (jUV vhost in result)
				{
					m_AuthorizationManager.Add(vhost);
				}
			}
		}

		internal void Im()
		{
			m_hasChanged = false;
			m_AuthorizationManager = null;
		}

		internal jZE ID()
		{
			jZE returnValue = m_AccessGranted;
			return returnValue;
		}

		private static Int32 GetNextLTag()
		{
			Int32 returnValue;

			lock (id_synch)
			{
				// Tags run from 1 to 16777215: after 16777215 is handed out, the next call resets
				// the counter and returns 1.
				if (idCount >= 16777215)
				{
					idCount = 0;
				}

				returnValue = ++idCount;
			}

			return returnValue;
		}


		private static object id_synch = new object();
		private static Int32 idCount = 0;
	}
}
