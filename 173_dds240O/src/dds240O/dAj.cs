using System.Runtime.CompilerServices;
using System.Text;

namespace dds240O {
	using dds230O;
	internal sealed class dAj {
		internal dAW v = new dAW();
		internal long F = 0L;
		internal int p = 3;
		internal long a = 0L;
		internal long gij = 0L;
		internal long I = 0L;
		internal bool gik = false;
		internal bool W = false;
		internal int g = 0;
		internal long e = 0L;
		internal dAU j = null;
		private dAH receiveManager = null;
		public dAj(dAH manager)
		{
			receiveManager = manager;
		}
		public void T(dyC packet)
		{
			long packetNumber = packet.C();
			if (packetNumber < I)
			{
				return;
			}
			// missing is judged against the previous ACK j, before v is updated.
			bool missing = IsMissing(packetNumber);
			if (packetNumber >= a)
			{
				a = packetNumber;
				gij = IIX.v();
			}
			bool isNew = v.R(packetNumber);
			bool ackEliciting = packet.h();
			if (isNew && ackEliciting)
			{
				gik = true;
			}
			if (ackEliciting)
			{
				QueueAck(gij, missing);
			}
		}
		public void m(long[] ranges)
		{
			dRs removed = v.x(ranges);
			if (receiveManager.v.Z())
			{
				StringBuilder text = new StringBuilder();
				text.Append("Acked Packets: ");
				for (int index = 0; index < removed.Count; index += 2)
				{
					text.Append(string.Concat(new object[] { "[", removed[index], ", ", removed[index + 1], "]" }));
				}
				Log(text.ToString());
			}
		}
		private void QueueAck(long receiveTime, bool missing)
		{
			if (j == null)
			{
				// Until the first ACK is built, any h() packet makes an ACK due immediately.
				if (!W)
				{
					receiveManager.Q("Queueing ACK because the first packet should be acknowledged.");
				}
				W = true;
				return;
			}
			if (W)
			{
				return;
			}
			g++;
			if (missing)
			{
				W = true;
			}
			// A second packet since the last ACK forces an immediate ACK; otherwise the first one
			// arms the alarm at gij + F.
			if (g >= 2)
			{
				receiveManager.Q("Queueing ACK because we have " + g + " received after the last ACK");
				W = true;
			}
			else if (e == 0L)
			{
				e = receiveTime + F;
				receiveManager.Q("Set ACK Alarm to " + e);
			}
			if (HasNewGap())
			{
				W = true;
			}
			// An immediate ACK makes the alarm pointless, so it is cleared.
			if (W)
			{
				e = 0L;
			}
		}
		public dAU w(bool onTimer)
		{
			if (!gik)
			{
				return null;
			}
			long now = IIX.v();
			if (onTimer)
			{
				// A timer-driven call builds nothing unless an ACK is due or the alarm has
				// expired.
				if (!(W || (e != 0L && e <= now)))
				{
					return null;
				}
				if (!W && e != 0L)
				{
					receiveManager.Q("Sending ACK because the ACK timer expired");
				}
			}
			dAU ack = new dAU();
			// The delay since the largest packet arrived is encoded through dAU.w with exponent p,
			// which defaults to 3.
			ack.G = (int)dAU.w(now - gij, p);
			ack.U = BuildAckRanges(ack.G);
			j = ack;
			e = 0L;
			W = false;
			gik = false;
			g = 0;
			return ack;
		}
		private bool IsMissing(long packetNumber)
		{
			if (j == null || packetNumber < I)
			{
				return false;
			}
			// A packet is missing if it is below the last ACK's largest number and that ACK did
			// not cover it.
			return packetNumber < j.w() && !j.m(packetNumber);
		}
		private bool HasNewGap()
		{
			if (j == null)
			{
				return false;
			}
			PacketRange highest = v.a();
			// A new gap means the highest range starts more than one above j's largest number and
			// its T() equals 1.
			return highest != null && highest.Q > j.w() + 1L && highest.T() == 1L;
		}
		private long[] BuildAckRanges(long ackDelay)
		{
			if (v.F())
			{
				return new long[0];
			}
			dRs ranges = v.n();
			long[] all = new long[ranges.Count * 2];
			int position = 0;
			// Ranges are emitted highest first as [Q, x] pairs, the order that dAF.B walks
			// backwards.
			for (int index = ranges.Count - 1; index >= 0; index--)
			{
				PacketRange range = (PacketRange)ranges[index];
				all[position++] = range.Q;
				all[position++] = range.x;
			}
			// When dAU.F allows fewer ranges, the lowest ones are also erased from v; e.g. {10,12,
			// 5,7, 1,2} with count 2 keeps {10,12, 5,7} and drops {1,2}, passed to v.x in
			// ascending order.
			int count = dAU.F(all, ackDelay);
			if (count * 2 == all.Length)
			{
				return all;
			}
			long[] kept = new long[count * 2];
			long[] dropped = new long[all.Length - 2 * count];
			IIX.F(all, 0, kept, 0, count * 2);
			for (int i = 0; i < dropped.Length; i += 2)
			{
				dropped[i] = all[all.Length - 2 - i];
				dropped[i + 1] = all[all.Length - 1 - i];
			}
			v.x(dropped);
			receiveManager.Q("The number of Ack ranges are too large, drop the Ack ranges below " + dropped[dropped.Length - 1]);
			return kept;
		}
		private void Log(string prefix)
		{
			if (!receiveManager.v.Z())
			{
				return;
			}
			StringBuilder text = new StringBuilder();
			if (prefix.Length > 0)
			{
				text.Append(string.Concat(prefix, ", "));
			}
			text.Append("LargestPacketNum: " + a + ", ");
			text.Append("LargestPacketRecvTime: " + gij + ", ");
			text.Append("Packet Num Ranges: ");
			dRs ranges = v.n();
			for (int index = 0; index < ranges.Count; index++)
			{
				PacketRange range = (PacketRange)ranges[index];
				text.Append("[" + range.Q + ", " + range.x + "]");
			}
			text.Append(",");
			receiveManager.Q(text.ToString());
		}
	}
}
