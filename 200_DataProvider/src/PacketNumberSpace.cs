/*
 * Tracks packets sent in one packet number space, kept in SentPackets ordered by packet number.
 * RecordSentPacket stores each packet. OnAckReceived collects the newly acknowledged ones, samples
 * RTT, runs DetectLostPackets and hands both groups to the connection held in sendManager.u.
 * SendManager reads LossTime2 and LastAckElicitingSent to arm its timer. ackedPackets and
 * lostPackets are reused: each call clears and returns the same list, so a result must be used
 * before the next call.
 */
namespace DataProvider
{
	using System;
	using System.Data.Common;
	using System.Data.Odbc;

	/// <summary>
	/// Manager follows the ACKs of the related Packet Number Space.
	/// Maintains the sent packets and received acks of that Packet Number Space (3 Packet Number Spaces in total).
	/// </summary>
	internal sealed class PacketNumberSpace
	{
		/// 
		/// Sent packets ordered by packet number
		/// 
		internal SortedNodeList SentPackets = new SortedNodeList();
		/// 
		/// Acked largest packet number
		/// 
		internal long LargestAcked = -1L;
		/// 
		/// The largest packet number sent
		/// 
		internal long LargestSent = -1L;
		/// 
		/// Time at which the next packet will be declared lost (LossTime)
		/// 
		internal long LossTime2 = 0L;
		/// 
		/// Send time of the last ack-eliciting packet sent (TimeOfLastAckElicitingPacketSent)
		/// 
		internal long LastAckElicitingSent = 0L;
		/// <summary>
		/// Send manager
		/// </summary>
		private SendManager sendManager = null;
		/// 
		/// Temporarily save packets acked this time
		/// 
		private ItemList ackedPackets = new ItemList();
		/// 
		/// Temporarily save lost packets detected this time
		/// 
		private ItemList lostPackets = new ItemList();

		public PacketNumberSpace(SendManager manager)
		{
			this.sendManager = manager;
		}
		/// <summary>
		/// Only in-flight packets update LastAckElicitingSent and are reported to the connection's
		/// TrackSentPacket.
		/// </summary>
		public void RecordSentPacket(QuicPacket x)
		{
			long u = x.GetPacketNumber();
			SentPacketInfo d = new SentPacketInfo(x, IoUtil.UtcNowMillis());
			this.SentPackets.InsertSorted(u, d);
			if (u > this.LargestSent)
			{
				this.LargestSent = u;
			}
			if (d.IsInFlight)
			{
				if (d.IsAckEliciting)
				{
					this.LastAckElicitingSent = d.SendTime;
				}
				this.sendManager.u.TrackSentPacket(d);
			}
		}
		/// <summary>
		/// s is the time the ACK arrived. An RTT sample is taken only when the highest newly
		/// acknowledged packet is the frame's largest and some newly acknowledged packet was
		/// ack-eliciting. The peer's ack delay counts only for OneRttPacket packets and is capped
		/// by MaxAckDelay, e.g. 40 becomes 26. Returns false, skipping loss detection, when nothing
		/// new was acknowledged.
		/// </summary>
		public bool OnAckReceived(AckFrame U, long s)
		{
			long r = U.LargestAcknowledged();
			if (r > this.LargestAcked)
			{
				this.LargestAcked = r;
			}
			ItemList u = this.CollectAckedPackets(U);
			if (u.Count == 0)
			{
				return false;
			}
			// The last entry has the highest number, as collection runs in ascending order.
			SentPacketInfo c = (SentPacketInfo) u[u.Count - 1];
			if (c.PacketNumber == U.LargestAcknowledged() && this.ContainsAckEliciting(u))
			{
				int d = 0;
				if (c.IsControlFrame())
				{
					long t = AckFrame.EncodeAckDelay(U.AckDelay, this.sendManager.u.GetStreamLimit());
					d = (int) Math.Min(t, (long) this.sendManager.u.GetPeerSettings().MaxAckDelay);
				}

				this.sendManager.Rtt.UpdateRtt((int) (s - c.SendTime), d);

				if (this.sendManager.u.IsRttLogEnabled())
				{
					this.sendManager.u.LogDebug(this.sendManager.Rtt.ToString());
				}
			}
			ItemList S = this.DetectLostPackets();
			if (S.Count > 0)
			{
				this.sendManager.u.HandleLostPackets(S);
			}
			this.sendManager.u.HandleAckedPackets(u);
			this.LogPackets("On receive ACK", u, S);
			return u.Count > 0;
		}
		public SentPacketInfo FindFirstAckEliciting()
		{
			LinkedChain.Node u = this.SentPackets.GetFirstNode();
			for (; u != null; u = u.next)
			{
				SentPacketInfo b = (SentPacketInfo) u.M;
				if (!b.IsAckEliciting)
				{
					continue;
				}
				this.SentPackets.RemoveNode(u);
				return b;
			}
			return null;
		}
		/// <summary>
		/// AckRanges are highest first, so walking pairs from the end visits ranges in ascending
		/// order, matching SentPackets in a single merge pass. Example: sent 3,4,5,8 with ranges
		/// {7,9,3,4}: [3,4] takes 3 and 4 and stops at 5; [7,9] skips 5 and takes 8; the result is
		/// 3,4,8.
		/// </summary>
		public ItemList CollectAckedPackets(AckFrame a)
		{
			this.ackedPackets.Clear();
			LinkedChain.Node u = this.SentPackets.GetFirstNode();
			if (u == null)
			{
				return this.ackedPackets;
			}
			SentPacketInfo f = (SentPacketInfo) u.M;
			for (int s = a.AckRanges.Length - 2; u != null && s >= 0; )
			{
				long C = a.AckRanges[s];
				long r = a.AckRanges[s + 1];
				if (f.PacketNumber <= r && f.PacketNumber >= C)
				{
					LinkedChain.Node first = u;
					LinkedChain.Node d = u;
					while (u != null && f.PacketNumber <= r)
					{
						this.ackedPackets.Add(f);
						d = u;
						u = u.next;
						if (u != null)
						{
							f = (SentPacketInfo) u.M;
						}
					}
					// Each consecutive acknowledged run, from first to d, is handed to
					// SentPackets.ReplaceNode.
					this.SentPackets.ReplaceNode(first, d);
					s -= 2;
				}
				else if (f.PacketNumber > r)
				{
					s -= 2;
				}
				else
				{
					while (u != null && f.PacketNumber < C)
					{
						u = u.next;
						if (u != null)
						{
							f = (SentPacketInfo) u.M;
						}
					}
				}
			}
			return this.ackedPackets;
		}
		/// <summary>
		/// Only packets numbered up to LargestAcked are examined. A packet is lost if it was sent
		/// at or before now minus U, or if LargestAcked is at least 3 above it; LargestAcked 10
		/// marks 7 lost whatever its time, but not 8. U is TimeThreshold times the larger RTT and
		/// at least 1, so RTT 40 gives 45. LossTime2 becomes the earliest SendTime + U among kept
		/// packets, or stays 0 if none.
		/// </summary>
		public ItemList DetectLostPackets()
		{
			this.lostPackets.Clear();
			this.LossTime2 = 0L;
			long U = (long) (TimeThreshold * Math.Max(this.sendManager.Rtt.GetLatestRtt(), this.sendManager.Rtt.GetSmoothedRtt()));
			U = Math.Max(U, 1L);
			long s = IoUtil.UtcNowMillis() - U;
			LinkedChain.Node u = this.SentPackets.GetFirstNode();
			while (u != null)
			{
				LinkedChain.Node r = u;
				SentPacketInfo p = (SentPacketInfo) r.M;
				u = u.next;
				if (p.PacketNumber > this.LargestAcked)
				{
					break;
				}
				bool x = p.SendTime > s && this.LargestAcked < p.PacketNumber + 3L;
				if (!x)
				{
					this.SentPackets.RemoveNode(r);
					this.lostPackets.Add(p);
					if (p.SendTime <= s)
					{
						if (this.sendManager.u.IsLossLogEnabled())
						{
							this.sendManager.LogMessage("Packet lost detected: PktNum(" + p.PacketNumber + "), Reason: Time threshold exceed. SendTime(" + p.SendTime + "), LossTime(" + s + ")");
						}
					}
					else if (this.sendManager.u.IsLossLogEnabled())
					{
						this.sendManager.LogMessage("Packet lost detected: PktNum(" + p.PacketNumber + "), Reason: Packet threshold exceed. CurrentAckedPacketNum(" + this.LargestAcked + ")");
					}
				}
				else if (this.LossTime2 == 0L)
				{
					this.LossTime2 = p.SendTime + U;
				}
				else
				{
					this.LossTime2 = Math.Min(this.LossTime2, p.SendTime + U);
				}
			}
			return this.lostPackets;
		}
		public bool HasInFlight()
		{
			return this.SentPackets.GetFirstNode() != null;
		}
		/// <summary>
		/// Removes and returns every packet carrying a StreamFrame for stream u; the break keeps a
		/// packet with several such frames from being added twice.
		/// </summary>
		public ItemList TakeStreamPackets(long u)
		{
			ItemList d = new ItemList();
			LinkedChain.Node s = this.SentPackets.GetFirstNode();
			while (s != null)
			{
				LinkedChain.Node r = s;
				s = s.next;
				SentPacketInfo C = (SentPacketInfo) r.M;
				ItemList p = C.GetPacket().GetFrames();
				for (int x = 0; x < p.Count; x++)
				{
					Frame c = (Frame) p[x];
					if (c is StreamFrame)
					{
						StreamFrame g = (StreamFrame) c;
						if (g.StreamId == u)
						{
							d.Add(C);
							this.SentPackets.RemoveNode(r);
							break;
						}
					}
				}
			}
			return d;
		}
		private bool ContainsAckEliciting(ItemList x)
		{
			for (int u = 0; u < x.Count; u++)
			{
				SentPacketInfo r = (SentPacketInfo) x[u];
				if (r.IsAckEliciting)
				{
					return true;
				}
			}
			return false;
		}
		private void LogPackets(string p, ItemList f, ItemList a)
		{
			if (!this.sendManager.u.IsLossLogEnabled())
			{
				return;
			}
			string U = p;
			U = U + ", Acked Packets: [" + this.JoinPacketNumbers(f) + "]";
			U = U + ", Loss Packets: [" + this.JoinPacketNumbers(a) + "]";
			U = U + ", UnAcked Packets: [" + this.JoinPacketNumbers(this.SentPackets.ToList()) + "]";
			this.sendManager.LogMessage(U);
		}
		/// <summary>
		/// Null or empty gives EMPTY.
		/// </summary>
		private string JoinPacketNumbers(ItemList a)
		{
			if (a == null || a.Count == 0)
			{
				return "EMPTY";
			}
			string u = "";
			for (int c = 0; c < a.Count; c++)
			{
				SentPacketInfo g = (SentPacketInfo) a[c];
				if (c > 0)
				{
					u += ",";
				}
				u += g.PacketNumber;
			}
			return u;
		}

		public static double TimeThreshold = 1.125;
	}
}
