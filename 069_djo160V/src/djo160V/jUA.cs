/*
 * Represents one connection over a socket and forwards each of its callbacks (messages, closing,
 * received data, login details, data-source changes) to the owning jUP, passing the connection's
 * tag so the owner can tell connections apart. When cjs is set, the first received packet gets a
 * one-time check before it is forwarded.
 */
using System;
using System.Net.Sockets;
using djo160a;

namespace djo160V
{
	internal class jUA : jUw, ICloneable
	{
		private jUP m_owner = null;
		private int m_checkProtocol = 0;
		protected internal bool m_listening = false;
		protected internal string m_conTag = null;

		protected internal jUA(jUP owner, Socket socket, object context, string conTag) : base((object)null, socket, context)
		{
			m_owner = owner;
			m_checkProtocol = cjs ? 16 : 0;
			m_conTag = conTag;
		}

		override public void XJ(bool value)
		{
			m_listening = value;
		}

		override public bool fO()
		{
			bool returnValue = m_listening;
			return returnValue;
		}
		public string XY()
		{
			string returnValue = m_conTag;
			return returnValue;
		}

		override public void CD(Int32 msgCode, string msg)
		{
			m_owner.V((object)m_conTag, msgCode, msg);
		}

		override public void XC()
		{
			m_owner.a((object)m_conTag);
		}

		override public void CM(byte[] req, bool fromEngine)
		{
			// Only the first call can drop a packet: when checking is on and the packet starts
			// with bytes 20, 0, 0, 12, it is not forwarded. Both branches clear m_checkProtocol,
			// so every later packet goes to the owner.
			bool flag = (m_checkProtocol > 0);

			flag = (flag &&
				(req[0] == 20) &&
				(req[1] == 0) &&
				(req[2] == 0) &&
				(req[3] == 12));

			if (!flag)
			{
				m_checkProtocol = 0;
				m_owner.H(m_conTag, req, fromEngine);
			}
			else
			{
				m_checkProtocol = 0;
			}
		}

		override public void CA (Int32 msgTag, string desc)
		{
			m_owner.w(m_conTag, msgTag, desc);
		}
		override public void CT(Int32 msgCode, string msg)
		{
			m_owner.I(m_conTag, msgCode, msg);
		}

		override public void L(byte[] request, string dataSource, string catalog, string login, bool[] pane)
		{
			m_owner.Y(m_conTag, request, dataSource, catalog, login, pane);
		}
		
		override public void XQ(string dataSource)
		{
			m_owner.q(m_conTag, dataSource);
		}

		// ICloneable
		public object Clone()
		{
			throw new jOQ(702, "Clone is not supported by Connection.");
		}
	}	
}
