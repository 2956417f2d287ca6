/*
 * Keeps, for one packet-number space, the list v of unacked sent packets in ascending number
 * order, plus gih (largest sent) and gig (largest acknowledged), both -1 until set. F appends each
 * sent packet stamped with the current time. m processes an ACK: B unlinks the acknowledged runs
 * from v, an RTT sample goes to dAC.q, then k declares losses and records in W the next
 * time-threshold deadline that dAC reads to arm its timer. K holds the send time of the latest
 * packet with both A and X set, which dAC uses for probe timeouts.
 */
using System;
using System.Runtime.CompilerServices;

namespace dds240O {
	using dds230O;
	internal sealed class dAF {
		internal dPW v = new dPW();
		internal long gig = -1L;
		internal long gih = -1L;
		internal long W = 0L;
		internal long K = 0L;
		private dAC sendManager = null;
		private dRs ackedPackets = new dRs();
		private dRs lostPackets = new dRs();
		/// <summary>
		/// Time-threshold multiplier applied to the larger of q.T() and q.g().
		/// </summary>
		public static double x = 1.125;
		public dAF(dAC manager)
		{
			sendManager = manager;
		}
		public void F(dyC packet)
		{
			long packetNumber = packet.C();
			dAk sent = new dAk(packet, IIX.v());
			// B and k walk v from the front and stop early, so they depend on entries staying in
			// ascending packet-number order.
			v.a(packetNumber, sent);
			if (packetNumber > gih)
			{
				gih = packetNumber;
			}
			if (sent.A)
			{
				if (sent.X)
				{
					K = sent.g;
				}
				sendManager.R.aF(sent);
			}
		}
		public bool m(dAU ack, long receiveTime)
		{
			long largestAcked = ack.w();
			if (largestAcked > gig)
			{
				gig = largestAcked;
			}
			dRs acked = B(ack);
			if (acked.Count == 0)
			{
				return false;
			}
			dAk newest = (dAk)acked[acked.Count - 1];
			// An RTT sample is taken only when the newest acked packet is the ACK's largest number
			// and some acked packet has X set; the peer's ack delay is used only for dym packets
			// and is capped at R.Lm().gib.
			if (newest.y == ack.w() && HasAckEliciting(acked))
			{
				int ackDelay = 0;
				if (newest.T())
				{
					long delay = dAU.s(ack.G, sendManager.R.m());
					ackDelay = (int)Math.Min(delay, (long)sendManager.R.Lm().gib);
				}
				sendManager.q.P((int)(receiveTime - newest.g), ackDelay);
				if (sendManager.R.n())
				{
					sendManager.R.k(sendManager.q.ToString());
				}
			}
			// Losses are computed after the acked packets are unlinked, so an acknowledged packet
			// is never also reported lost.
			dRs lost = k();
			if (lost.Count > 0)
			{
				sendManager.R.an(lost);
			}
			sendManager.R.aa(acked);
			LogAckState("On receive ACK", acked, lost);
			return acked.Count > 0;
		}
		public dAk T()
		{
			// Removes and returns the oldest unacked packet with X set, or null when there is
			// none.
			for (dPd.eA node = v.T(); node != null; node = node.M)
			{
				dAk sent = (dAk)node.n;
				if (sent.X)
				{
					v.s(node);
					return sent;
				}
			}
			return null;
		}
		public dRs B(dAU ack)
		{
			// ackedPackets is a reused field, so the returned list is only valid until the next
			// call.
			ackedPackets.Clear();
			dPd.eA node = v.T();
			if (node == null)
			{
				return ackedPackets;
			}
			dAk sent = (dAk)node.n;
			// ack.U holds [low, high] pairs walked from the last pair backwards; e.g. U = {8,10,
			// 2,4} over v = 1..10 skips 1, takes 2..4, skips 5..7 and takes 8..10.
			int index = ack.U.Length - 2;
			while (node != null && index >= 0)
			{
				long low = ack.U[index];
				long high = ack.U[index + 1];
				if (sent.y <= high && sent.y >= low)
				{
					dPd.eA first = node;
					dPd.eA last = node;
					while (node != null && sent.y <= high)
					{
						ackedPackets.Add(sent);
						last = node;
						node = node.M;
						if (node != null)
						{
							sent = (dAk)node.n;
						}
					}
					v.P(first, last);
					index -= 2;
				}
				else if (sent.y > high)
				{
					index -= 2;
				}
				else
				{
					while (node != null && sent.y < low)
					{
						node = node.M;
						if (node != null)
						{
							sent = (dAk)node.n;
						}
					}
				}
			}
			return ackedPackets;
		}
		public dRs k()
		{
			lostPackets.Clear();
			W = 0L;
			// E.g. values of 80 and 100 give a delay of 112, and the result is never below 1.
			long lossDelay = (long)(x * Math.Max(sendManager.q.T(), sendManager.q.g()));
			lossDelay = Math.Max(lossDelay, 1L);
			long lossTime = IIX.v() - lossDelay;
			dPd.eA node = v.T();
			while (node != null)
			{
				dPd.eA current = node;
				dAk sent = (dAk)current.n;
				node = node.M;
				// Packets above the largest acknowledged number are never declared lost, and since
				// v is ordered the walk ends there.
				if (sent.y > gig)
				{
					break;
				}
				// A packet is lost if it was sent at least lossDelay ago, or if it is three or
				// more below gig; e.g. gig = 10 loses packet 7.
				if (sent.g <= lossTime || gig >= sent.y + 3L)
				{
					v.s(current);
					lostPackets.Add(sent);
					if (sent.g <= lossTime)
					{
						if (sendManager.R.E())
						{
							sendManager.zO(string.Concat(new object[] {
								"Packet lost detected: PktNum(", sent.y,
								"), Reason: Time threshold exceed. SendTime(", sent.g,
								"), LossTime(", lossTime, ")" }));
						}
					}
					else if (sendManager.R.E())
					{
						sendManager.zO(string.Concat(new object[] {
							"Packet lost detected: PktNum(", sent.y,
							"), Reason: Packet threshold exceed. CurrentAckedPacketNum(", gig, ")" }));
					}
				}
				else if (W == 0L)
				{
					W = sent.g + lossDelay;
				}
				else
				{
					W = Math.Min(W, sent.g + lossDelay);
				}
			}
			return lostPackets;
		}
		public bool C()
		{
			return v.T() != null;
		}
		public dRs Y(long id)
		{
			dRs found = new dRs();
			dPd.eA node = v.T();
			while (node != null)
			{
				dPd.eA current = node;
				node = node.M;
				dAk sent = (dAk)current.n;
				dRs frames = sent.F().s();
				for (int index = 0; index < frames.Count; index++)
				{
					dAB frame = (dAB)frames[index];
					// Every packet carrying a dAA frame whose a equals id is unlinked and
					// returned, matched on its first such frame.
					if (frame is dAA && ((dAA)(object)frame).a == id)
					{
						found.Add(sent);
						v.s(current);
						break;
					}
				}
			}
			return found;
		}
		private bool HasAckEliciting(dRs packets)
		{
			for (int index = 0; index < packets.Count; index++)
			{
				dAk sent = (dAk)packets[index];
				if (sent.X)
				{
					return true;
				}
			}
			return false;
		}
		private void LogAckState(string prefix, dRs acked, dRs lost)
		{
			if (!sendManager.R.E())
			{
				return;
			}
			string message = prefix;
			message = string.Concat(message, ", Acked Packets: [", FormatPacketNumbers(acked), "]");
			message = string.Concat(message, ", Loss Packets: [", FormatPacketNumbers(lost), "]");
			message = string.Concat(message, ", UnAcked Packets: [", FormatPacketNumbers(v.n()), "]");
			sendManager.zO(message);
		}
		private string FormatPacketNumbers(dRs packets)
		{
			if (packets == null || packets.Count == 0)
			{
				return "EMPTY";
			}
			string text = "";
			for (int index = 0; index < packets.Count; index++)
			{
				dAk sent = (dAk)packets[index];
				if (index > 0)
				{
					text += ",";
				}
				text += sent.y;
			}
			return text;
		}
	}
}
