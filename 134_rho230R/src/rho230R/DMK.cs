/*
 * Wraps a socket connection and passes its events to a DiO handler, tagging each with the
 * connection id kept in evn. Most overrides forward straight to one handler method. ji arms
 * pendingState when xY() is true, and the next XC call uses it to drop one packet with a specific
 * four-byte header instead of forwarding it.
 */
using System;
using System.Net.Sockets;

namespace rho230R
{
	internal class DMK : WQM, ICloneable, tC
	{
		internal DMK(DiO handler, Socket socket, object state, string connectionId) : base(null, socket, state)
		{
			this.handler = handler;
			this.evn = connectionId;
		}

		public void B(string value)
		{
			// dov.CtX() is read twice; when it returns null the value is ignored.
			if (dov.CtX() != null)
			{
				dov.CtX().nF(value);
			}
		}

		public string V()
		{
			string result;
			if (dov.CtX() != null)
			{
				result = ((DQG)dov.CtX()).V();
			}
			else
			{
				result = "*";
			}
			return result;
		}

		public override void RU(bool enabled)
		{
			this.evm = enabled;
		}

		public override bool jX()
		{
			return this.evm;
		}

		public virtual void iO(DAK packet)
		{
			this.xT(packet);
		}

		public string g()
		{
			return this.evn;
		}

		public override void ji()
		{
			this.pendingState = (this.xY() ? 16 : 0);
		}

		public override void XF(int code, string description)
		{
			this.handler.I(this.evn, code, description);
		}

		public override void jS()
		{
			this.handler.Z(this.evn);
		}

		public override void XC(byte[] data, bool flag)
		{
			// While pendingState is set, data must be at least four bytes long or the indexing
			// throws. Both branches clear pendingState, so at most one packet after ji is
			// suppressed: after ji with xY() true, a first packet starting 20,0,0,12 is not
			// forwarded, but a second one like it is.
			if (this.pendingState > 0 && data[0] == 20 && data[1] == 0 && data[2] == 0 && data[3] == 12)
			{
				this.pendingState = 0;
			}
			else
			{
				this.pendingState = 0;
				this.handler.o(this.evn, data, flag);
			}
		}

		public override void Xp(int code, string description)
		{
			this.handler.B(this.evn, code, description);
		}

		public override void Y(int code, string description)
		{
			this.handler.y(this.evn, code, description);
		}

		public override void F(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			this.handler.q(this.evn, data, subject, issuer, status, accept);
		}

		public override void O(string text)
		{
			this.handler.XR(this.evn, text);
		}

		public void C(string connectionId, byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			this.handler.q(this.evn, data, subject, issuer, status, accept);
		}

		public void W(string connectionId, string text)
		{
			this.handler.XR(this.evn, text);
		}

		public void F(string connectionId, string name, string instructions, int[] flags, string[] prompts, string[] responses, string[] extras)
		{
			this.handler.W(this.evn, name, instructions, flags, prompts, responses, extras);
		}

		public virtual object Clone()
		{
			throw new SWO(702, "Clone is not supported by Connection.");
		}

		private DiO handler = null;

		private int pendingState = 0;

		protected internal bool evm = false;

		protected internal string evn = null;

		private byte[] buffer = WQy.dnq;
	}
}
