/*
 * Joins a socket (NgW) to a receive buffer (Njg) and hands out readers (Njx) for replies. Incoming
 * bytes arrive through K or Ut and go to the receiver, which cuts them into packets. h then waits
 * until at least one packet is queued and moves all queued packets into a new reader. j(packet,
 * wait) clears the receiver, sends, and can then wait in the same way. An error held by the socket
 * (P) is thrown before any wait, and most other methods pass one setting straight to the socket.
 */
namespace dmp230t
{
	internal sealed class NjH : Njm
	{
		private Njg receiver;

		private Njx reader;

		private NgW socket;

		/// <summary>
		/// Read only by bx, where it decides whether switching the socket's he setting also calls K
		/// or E on the socket.
		/// </summary>
		private bool autoConnect;

		public NjH(string host, int port)
		{
			this.socket = new NgW(host, port);
			this.socket.C("ReduceMemoryAllocation=true");
			this.socket.hh(this);
			this.receiver = new Njg();
			this.reader = null;
		}

		public void v(Ec value)
		{
			bool flag = value != null;
			if (flag)
			{
				this.socket.j(value);
			}
		}

		public Njg x()
		{
			return this.receiver;
		}

		public void O(byte[] packet)
		{
			this.receiver.L(packet);
		}

		public void h(bool value)
		{
			this.autoConnect = value;
			this.socket.h(value);
			this.socket.hh(this);
		}

		public void A(NE value)
		{
			this.socket.hU(value);
		}

		public void j(string value)
		{
			this.socket.y(value);
		}

		public void T(int value)
		{
			this.socket.v(value);
		}

		public void L(string value)
		{
			this.socket.x(value);
		}

		public void x(string value)
		{
			this.socket.O(value);
		}

		public void F(string value)
		{
			this.socket.s(value);
		}

		public void T(int type, string host, string user, string password)
		{
			this.socket.C(type, host, user, password);
		}

		public void y(string value)
		{
			this.socket.A(value);
		}

		public void E(string value)
		{
			this.socket.F(value);
		}

		public void bd(int value)
		{
			this.socket.P(value);
		}

		public void bb(AL value)
		{
			this.socket.L(value);
		}

		/// <summary>
		/// The complete flag is not read: every chunk, whole or partial, is appended, and the
		/// receiver finds packet borders itself.
		/// </summary>
		public void K(byte[] data, bool complete, int offset, int count)
		{
			this.receiver.E(data, offset, count);
		}

		public Njx h()
		{
			bool flag = this.P() != null;
			if (flag)
			{
				throw this.P();
			}
			// socket.v() is multiplied by 1000 into the units of NNs.q; for example, v() = 30 puts
			// the deadline 30000 after now.
			long deadline = NNs.q() + 1000L * (long)this.socket.v();
			while (!this.receiver.B())
			{
				long now = NNs.q();
				// The deadline only counts while v() is positive; with zero the loop waits for as
				// long as the socket stays open.
				flag = (now > deadline && this.socket.v() > 0);
				if (flag)
				{
					flag = this.socket.q();
					if (flag)
					{
						this.socket.E();
					}
					throw Ngd.j("Receiving", "The operation timed out.", new object[0]);
				}
				flag = !this.socket.q();
				if (flag)
				{
					throw Ngd.j("Receiving", "The connection has been closed.", new object[0]);
				}
				// Waits briefly on the receiver's lock and clears its paused flag, then the loop
				// checks again for packets, the deadline and the connection.
				this.receiver.L();
			}
			// This status is checked only after a packet has arrived; a listener left at TimedOut
			// turns the reply into a query timeout error.
			flag = (this.receiver.I() != null && this.receiver.I().ip() == NjK.TimedOut);
			if (flag)
			{
				throw Ngd.j(null, "The query timed out. Please specify a larger value for QueryTimeout and try again.", new object[0]);
			}
			// Each call makes a fresh reader and moves every queued packet into it, emptying the
			// queue, so a reader holds only what arrived since the last hand-over.
			this.reader = new Njx(this);
			this.receiver.I(this.reader);
			return this.reader;
		}

		public Njx j(byte[] packet, bool waitForResponse)
		{
			// Dropping leftover packets and any partial buffer before sending keeps old bytes out
			// of this reply.
			this.receiver.g();
			this.bR(packet);
			bool flag = waitForResponse;
			Njx result;
			if (flag)
			{
				result = this.h();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public Njx F()
		{
			return this.reader;
		}

		public string bv(string value)
		{
			string result = this.socket.C(value);
			return result;
		}

		public void bm(string value)
		{
			this.socket.hj(value);
		}

		public void bQ(string value)
		{
			this.socket.hi(value);
		}

		public void bO(int value)
		{
			this.socket.hs(value);
		}

		public void bh(int value)
		{
			this.socket.r(value);
			this.receiver.B(value);
		}

		public void bA(string value)
		{
			this.socket.hN(value);
		}

		public void bj(string value)
		{
			this.socket.hW(value);
		}

		public void bT(int value)
		{
			this.socket.hv(value);
		}

		public void bc(string value)
		{
			this.socket.hx(value);
		}

		public void bN(string value)
		{
			this.socket.hd(value);
		}

		public void bL(int value)
		{
			this.socket.hO(value);
		}

		public void g(int type, string host, string user, string password)
		{
			this.socket.h(type, host, user, password);
		}

		public void bx(bool enabled)
		{
			// The order depends on the direction: on enable, he is set before K; on disable, E
			// runs while he is still on. K and E run only when autoConnect is set.
			bool flag = enabled;
			if (flag)
			{
				this.socket.he(enabled);
				flag = this.autoConnect;
				if (flag)
				{
					this.socket.K();
				}
			}
			else
			{
				flag = this.autoConnect;
				if (flag)
				{
					this.socket.E();
				}
				this.socket.he(enabled);
			}
		}

		public bool g()
		{
			bool result = this.socket.q();
			return result;
		}

		public void j()
		{
			this.socket.D();
		}

		public AN P()
		{
			AN result = this.socket.r();
			return result;
		}

		public void bR(byte[] packet)
		{
			this.socket.hy(packet);
		}

		public bool Ut(byte[] data, int offset, int count)
		{
			// Returns true once K returns; a packet over the size limit throws from the receiver
			// instead.
			this.K(data, true, offset, count);
			return true;
		}
	}
}
