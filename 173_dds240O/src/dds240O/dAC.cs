/*
 * Tracks sent packets in three packet-number spaces (indexes 0, 1 and 2, which the code calls
 * initial, handshake and application) and drives one loss-detection timer, G. Sent packets come in
 * through zH and ACKs through g. Both then rearm the timer through C. C prefers the earliest
 * time-threshold deadline W of any space and otherwise uses a probe timeout. When the timer fires,
 * d either declares time-threshold losses or asks connection R to send probes, and gii counts the
 * timeouts that back off the next probe. zt empties a non-application space and returns its
 * unacked packets.
 */
namespace dds240O {
	using dds230O;
	internal sealed partial class dAC {
		private dAF[] spaces = new dAF[3];
		public long M = 0L;
		public long b = 0L;
		public long A = 0L;
		internal dys q = null;
		internal int gii = 0;
		internal long G = 0L;
		public dAC(dAL connection)
		{
			R = connection;
			q = R.Lg();
			spaces[0] = new dAF(this);
			spaces[1] = new dAF(this);
			spaces[2] = new dAF(this);
		}
		public void zH(dyC packet)
		{
			// Only packets whose h() holds and that carry a non-negative space index are recorded,
			// and the timer is rearmed only when E() also holds.
			if (packet.h() && packet.pHf() >= 0)
			{
				spaces[packet.pHf()].F(packet);
				if (packet.E())
				{
					C();
				}
			}
		}
		public void g(int space, dAU ack, long receiveTime)
		{
			// m returns true only when the ACK removed at least one packet from the space, so
			// duplicate ACKs neither report the largest acked number nor reset the backoff.
			if (spaces[space].m(ack, receiveTime))
			{
				R.yZ().B(space, true, spaces[space].gig);
				if (R.yi())
				{
					gii = 0;
				}
				C();
			}
		}
		public dAk zp(int space)
		{
			return spaces[space].T();
		}
		public void C()
		{
			// EarliestLossTime returns a pair {time, space}, and a time of 0 means no space has a
			// pending time-threshold deadline.
			long[] loss = EarliestLossTime();
			long lossTime = loss[0];
			if (lossTime != 0L)
			{
				G = lossTime;
				if (R.E())
				{
					zO("Update the LossDetectionTimer to " + G + "(Time Threshold Loss Detection)");
				}
			}
			else if (!g() && R.yi())
			{
				// With nothing unacked in any space and R.yi() true, the timer is disarmed.
				G = 0L;
			}
			else
			{
				long[] pto = PtoTime();
				G = pto[0];
				if (R.E())
				{
					zO("Update the LossDetectionTimer to " + G + "(PTO count(" + gii + "))");
				}
			}
		}
		public void d()
		{
			long[] loss = EarliestLossTime();
			long lossTime = loss[0];
			int space = (int)loss[1];
			if (lossTime != 0L)
			{
				// A non-zero deadline was chosen, so an empty loss list from k is reported as an
				// internal BUG exception.
				dRs lost = spaces[space].k();
				if (lost.Count == 0)
				{
					throw new WIk("BUG: lossPackets.size() == 0");
				}
				R.an(lost);
				if (R.E())
				{
					zO("Packets lost detected, Reason: Time threshold exceed.");
				}
				C();
			}
			else
			{
				if (!g())
				{
					if (R.yi())
					{
						throw new WIk("BUG: peerCompletedAddressValidation");
					}
					// Nothing is in flight, so the probe goes to space 1 when handshake keys exist
					// and to space 0 otherwise, with false as the second argument.
					if (HasHandshakeKeys())
					{
						R.x(1, false);
					}
					else
					{
						R.x(0, false);
					}
				}
				else
				{
					if (R.E())
					{
						zO("PTO timeout, Try to send one/two more packets");
					}
					long[] pto = PtoTime();
					R.x((int)pto[1], true);
				}
				// Every timeout that is not a time-threshold loss raises gii, and PtoTime
				// multiplies by 1 << gii, so gii = 3 gives eight times the base duration.
				gii++;
				C();
			}
		}
		public dRs zt(int space)
		{
			// Space 2 can never be discarded.
			if (space == 2)
			{
				throw new WIk("BUG: discard APP Packet Number Space");
			}
			dAF discarded = spaces[space];
			dRs pending = discarded.v.n();
			// A fresh list and zeroed K and W keep this space out of both the loss and the probe
			// computations from now on.
			discarded.v = new dPW();
			discarded.K = 0L;
			discarded.W = 0L;
			gii = 0;
			C();
			return pending;
		}
		private long[] EarliestLossTime()
		{
			// Later spaces win only with a strictly smaller non-zero W or when the time so far is
			// 0; e.g. W = {0, 50, 40} yields {40, 2}, and all zeros yield {0, 2}.
			int space = 0;
			long time = spaces[0].W;
			dAF handshake = spaces[1];
			if (time == 0L || (handshake.W != 0L && handshake.W < time))
			{
				space = 1;
				time = handshake.W;
			}
			dAF application = spaces[2];
			if (time == 0L || (application.W != 0L && application.W < time))
			{
				space = 2;
				time = application.W;
			}
			return new long[] { time, space };
		}
		private long[] PtoTime()
		{
			dAF initial = spaces[0];
			dAF handshake = spaces[1];
			dAF application = spaces[2];
			// Base probe duration from q.P(0L), doubled once per counted timeout.
			long duration = q.P(0L) * (1 << gii);
			if (!g())
			{
				if (R.yi())
				{
					throw new WIk("BUG: peerCompletedAddressValidation");
				}
				if (HasHandshakeKeys())
				{
					return new long[] { IIX.v() + duration, 1L };
				}
				return new long[] { IIX.v() + duration, 0L };
			}
			// Each space that still has unacked packets proposes its K plus the duration, and the
			// smallest positive candidate wins.
			long earliest = 0L;
			int space = 0;
			if (initial.C())
			{
				long time = initial.K + duration;
				if (earliest == 0L || (time > 0L && time < earliest))
				{
					earliest = time;
					space = 0;
				}
			}
			if (handshake.C())
			{
				long time = handshake.K + duration;
				if (earliest == 0L || (time > 0L && time < earliest))
				{
					earliest = time;
					space = 1;
				}
			}
			if (R.yn() && application.C())
			{
				// The application space is considered only when R.yn() holds, and it also adds
				// R.Lm().gib under the same backoff factor.
				long time = application.K + duration + R.Lm().gib * (1 << gii);
				if (earliest == 0L || (time > 0L && time < earliest))
				{
					earliest = time;
					space = 2;
				}
			}
			return new long[] { earliest, space };
		}
		private bool HasHandshakeKeys()
		{
			return R.yZ().d() != null || R.yZ().w() != null;
		}
		public bool g()
		{
			return spaces[0].C() || spaces[1].C() || spaces[2].C();
		}
		public dRs zX(long id)
		{
			return spaces[2].Y(id);
		}
		public void zO(string message)
		{
			R.k(string.Concat("[Send Manager] ", message));
		}
	}
}
