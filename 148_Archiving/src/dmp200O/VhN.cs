/*
 * Couples a VNO connection with a VhV packet queue. Bytes given to E or Vp are appended to the
 * queue, and X waits until whole packets are queued before moving them into a new Vhh reader.
 * Readers hand consumed packets back through F, so the queue lowers its byte count and can resume
 * taking input. Most other methods forward a value straight to the connection.
 */
using System;

namespace dmp200O
{
	// MySqlStream
	internal sealed class VhN : VhC
	{
		private VhV packetBuffer;
		private Vhh currentReader;
		private VNO connection;
		private bool toggleConnection;

		public VhN(string a, int b)
		{
			connection = new VNO(a, b);
			this.connection.A("ReduceMemoryAllocation=true");
			this.connection.tv(this);
			packetBuffer = new VhV();
			this.currentReader = null;
		}

		public void B(wP a)
		{
			Ohs<string> options;

			// A null argument, or a null list from Yw.CP, leaves the connection unchanged;
			// otherwise each string is applied in order through connection.A.
			if (a != null)
			{
				options = Yw.CP(a);
				if (options != null)
				{
					string str;
					IAZ<string> enumerator = options.M();
					try
					{
						while (enumerator.MoveNext())
						{
							str = (enumerator.get_Current());
							connection.A(str);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((System.IDisposable) enumerator).Dispose();
						}
					}
				}
			}
		}

		public VhV j()
		{
			VhV buffer = this.packetBuffer;
			return buffer;
		}
		public void F(byte[] a)
		{
			packetBuffer.r(a);
		}
		/// <summary>
		/// Stores the flag that FO consults, then registers this stream with the connection again
		/// after connection.s.
		/// </summary>
		public void r(bool a)
		{
			this.toggleConnection = a;
			connection.s(a);
			connection.tv(this);
		}
		public void I(Iw a)
		{
			connection.uL(a);
		}
		public void M(string a)
		{
			connection.D(a);
		}
		public void W(int a)
		{
			connection.K(a);
		}
		public void H(string a)
		{
			connection.r(a);
		}
		public void O(string a)
		{
			connection.N(a);
		}
		public void A(string a)
		{
			connection.v(a);
		}
		public void K(int a, string b, string c, string d)
		{
			connection.U(a, b, c, d);
		}
		public void y(string a)
		{
			connection.ts(a);
		}
		public void X(string a)
		{
			connection.tD(a);
		}
		public void P(int a)
		{
			connection.tK(a);
		}
		public void v(VVx a)
		{
			connection.tr(a);
		}
		public void E(byte[] a, bool b, int c, int d)
		{
			// Hands d bytes from offset c to the queue, which blocks the caller while the queue is
			// paused.
			packetBuffer.D(a, c, d);
		}
		public Vhh X()
		{
			Vhh result;
			// A stored connection error is rethrown before any waiting starts.
			if (K() != null)
			{
				throw K();
			}
			// The deadline is IAg.N() plus 1000 times connection.N(); with N() of 30 it lies 30000
			// units ahead, and when N() is zero or less the timeout branch never fires.
			long now = IAg.N() + 1000 * connection.N();
			while (!packetBuffer.s())
			{
				long ct= IAg.N();
				if (ct > now && connection.N() > 0)
				{
					if (connection.l())
						connection.r(); // close connection.
					// throw timeout exception.
					throw VCN.y("Receiving", "The operation timed out.");
				}

				// Checked on every pass, so a closed connection ends the wait even without a
				// timeout.
				if (!connection.l())
				{
					// throw connection closed exception.
					throw VCN.y("Receiving", "The connection has been closed.");
				}

				// The queue's D also clears its paused flag, so a producer blocked in E can resume
				// while the reader waits.
				packetBuffer.D();
			}
			// Every packet queued so far moves into the new reader, which is also what Q returns
			// afterwards.
			currentReader = new Vhh(this);
			packetBuffer.H(currentReader);
			result = currentReader;
			return result;
		}
		public Vhh X(byte[] a, bool b)
		{
			// Queued packets and parse state are cleared before sending, so anything left from
			// earlier is dropped; with b false the caller reads later through X.
			packetBuffer.r();
			FA(a);
			Vhh result;
			if (b)
			{
				result = X();
			}
			else
			{
				result = null;
			}
			return result;
		}
		public Vhh Q()
		{
			Vhh reader = this.currentReader;
			return reader;
		}
		public string G(string a)
		{
			string value = this.connection.A(a);
			return value;
		}
		public void Q(string a)
		{
			connection.tN(a);
		}
		public void Z(string a)
		{
			connection.CA(a);
		}
		public void FB(int a)
		{
			connection.CO(a);
		}
		/// <summary>
		/// The same value goes to the connection and to the queue's setting.
		/// </summary>
		public void FF(int a)
		{
			connection.O(a);
			packetBuffer.j(a);
		}
		public void Fk(string a)
		{
			connection.tO(a);
		}
		public void Fr(string a)
		{
			connection.Cs(a);
		}
		public void FI(int a)
		{
			connection.CD(a);
		}
		public void FM(string a)
		{
			connection.CK(a);
		}
		public void FW(string a)
		{
			connection.Cr(a);
		}
		public void FH(int a)
		{
			connection.CN(a);
		}
		public void M(int a, string b, string c, string d)
		{
			connection.D(a, b, c, d);
		}
		/// <summary>
		/// With toggleConnection set, enabling calls connection.I() after Cv, while disabling calls
		/// connection.r(), which X uses to close the connection, before Cv.
		/// </summary>
		public void FO(bool a)
		{
			if (a)
			{
				connection.Cv(a);
				if (this.toggleConnection)
				{
					connection.I();
				}
				return;
			}
			if (this.toggleConnection)
			{
				connection.r();
			}
			connection.Cv(a);
		}
		public bool v()
		{
			bool result = connection.l();
			return result;
		}
		public void O()
		{
			connection.H();
		}
		public Cg K()
		{
			Cg result = connection.D();
			return result;
		}
		public void FA(byte[] a)
		{
			connection.tA(a);
		}
		/// <summary>
		/// Reports success once the bytes have been queued through E.
		/// </summary>
		public bool Vp(byte[] a, int b, int c)
		{
			E(a, true, b, c);
			return true;
		}
	}
}
