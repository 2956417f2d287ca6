/*
 * Receive-side counterpart that holds one dAj per packet-number space, using the same indexes as
 * dAC. s records a received packet and reports that space's largest received number to v.yZ().B. a
 * builds an ACK for a space, P removes the given ack ranges from the space's received set, and T
 * gives the earliest pending ACK alarm.
 */
namespace dds240O {
	internal sealed partial class dAH {
		private dAj[] spaces = new dAj[3];
		public dAH(dAL connection)
		{
			v = connection;
			spaces[0] = new dAj(this);
			spaces[1] = new dAj(this);
			spaces[2] = new dAj(this);
		}
		public void s(dyC packet)
		{
			if (packet.pHf() >= 0)
			{
				spaces[packet.pHf()].T(packet);
				v.yZ().B(packet.pHf(), false, spaces[packet.pHf()].a);
			}
		}
		public dAU a(int space, bool onTimer)
		{
			return spaces[space].w(onTimer);
		}
		public long T()
		{
			long initial = spaces[0].e;
			long handshake = spaces[1].e;
			long application = spaces[2].e;
			// Only positive alarms count, and 0 is returned when no space has one armed.
			long earliest = long.MaxValue;
			if (initial > 0L && initial < earliest)
			{
				earliest = initial;
			}
			if (handshake > 0L && handshake < earliest)
			{
				earliest = handshake;
			}
			if (application > 0L && application < earliest)
			{
				earliest = application;
			}
			return earliest == long.MaxValue ? 0L : earliest;
		}
		public void P(int space, dAU ack)
		{
			spaces[space].m(ack.U);
		}
		public void Q(string message)
		{
			v.k(string.Concat("[Receive Manager] ", message));
		}
	}
}
