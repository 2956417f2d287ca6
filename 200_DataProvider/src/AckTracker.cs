/*
 * Records which packet numbers arrived in one packet number space and decides when to acknowledge
 * them. OnPacketReceived adds each number to receivedRanges and, for ack-eliciting packets,
 * QueueAckIfNeeded either queues an ACK at once or arms AckAlarm. BuildAckFrame then turns the
 * ranges into an AckFrame and resets that state. LastAckFrame stays null until the first frame is
 * built, and after that it drives the missing-packet checks.
 */
namespace DataProvider
{
	using System.Text;
	using System.Data.Common;
	using System.Data.Odbc;

	/// <summary>
	/// Manage ACKs that need to be sent.
	/// It maintains the received ACK frame of the corresponding packet number space (3 packet number spaces in total)
	/// </summary>
	internal sealed class AckTracker
	{
		/// 
		/// Received packet number list
		/// 
		internal PacketNumberRangeSet receivedRanges = new PacketNumberRangeSet();
		/// 
		/// The wait-time for ack alarm
		/// 
		internal long AckDelay = 0L;
		/// 
		/// Ack delay exponent
		/// 
		internal int AckEveryNPackets = 3;
		/// 
		/// Maximum received packet number
		/// 
		internal long LargestReceived = 0L;
		/// 
		/// Time for received largest pack number
		/// 
		internal long LargestReceivedTime = 0L;
		/// <summary>
		/// Lower packet numbers are ignored on receipt and excluded from the missing check; this
		/// class only reads this value.
		/// </summary>
		internal long LowestAcceptable = 0L;
		internal bool AckNeeded = false;
		internal bool AckQueued = false;
		internal int PacketsSinceAck = 0;
		/// <summary>
		/// Absolute due time of a delayed ACK on the IoUtil.UtcNowMillis clock; 0 means no alarm is
		/// set.
		/// </summary>
		internal long AckAlarm = 0L;
		internal AckFrame LastAckFrame = null;
		private ReceiveManager receiveManager = null;

		public AckTracker(ReceiveManager manager)
		{
			this.receiveManager = manager;
		}
		public void OnPacketReceived(QuicPacket x)
		{
			long d = x.GetPacketNumber();
			if (d < this.LowestAcceptable)
			{
				return;
			}
			bool missingBefore = this.WasReportedMissing(d);
			if (d >= this.LargestReceived)
			{
				this.LargestReceived = d;
				this.LargestReceivedTime = IoUtil.UtcNowMillis();
			}
			// AddPacket returns false for a number already held, so duplicates never set
			// AckNeeded, yet an ack-eliciting duplicate still reaches QueueAckIfNeeded and is
			// counted there.
			bool Q = this.receivedRanges.AddPacket(d);
			bool P = x.HasAckElicitingFrame();
			if (Q && P)
			{
				this.AckNeeded = true;
			}
			if (!P)
			{
				return;
			}
			this.QueueAckIfNeeded(this.LargestReceivedTime, missingBefore);
		}
		public void LogAckedRanges(long[] r)
		{
			// Removal comes before the logging check so the ranges shrink even with logging off; u
			// holds the removed start/end pairs flattened, hence the step of 2.
			ItemList u = this.receivedRanges.RemoveRanges(r);
			if (!this.receiveManager.Q.IsReceivedLogEnabled())
			{
				return;
			}
			StringBuilder s = new StringBuilder();
			s.Append("Acked Packets: ");
			for (int d = 0; d < u.Count; d += 2)
			{
				s.Append("[" + u[d] + ", " + u[d + 1] + "]");
			}
			this.LogState(s.ToString());
		}
		/// <summary>
		/// d is the receipt time the alarm is based on. Example once a frame exists: the first
		/// ack-eliciting packet makes PacketsSinceAck 1 and sets AckAlarm to d + AckDelay; the
		/// second makes it 2, queues the ACK and clears the alarm. The threshold is the literal 2,
		/// not AckEveryNPackets.
		/// </summary>
		private void QueueAckIfNeeded(long d, bool missingBefore)
		{
			if (this.LastAckFrame == null)
			{
				if (!this.AckQueued)
				{
					this.receiveManager.LogMessage("Queueing ACK because the first packet should be acknowledged.");
				}
				this.AckQueued = true;
			}
			else
			{
				if (this.AckQueued)
				{
					return;
				}
				this.PacketsSinceAck++;
				if (missingBefore)
				{
					this.AckQueued = true;
				}
				if (this.PacketsSinceAck >= 2)
				{
					this.receiveManager.LogMessage("Queueing ACK because we have " + this.PacketsSinceAck + " received after the last ACK");
					this.AckQueued = true;
				}
				else if (this.AckAlarm == 0L)
				{
					this.AckAlarm = d + this.AckDelay;
					this.receiveManager.LogMessage("Set ACK Alarm to " + this.AckAlarm);
				}
				if (this.HasNewMissingPackets())
				{
					this.AckQueued = true;
				}
				if (this.AckQueued)
				{
					this.AckAlarm = 0L;
				}
			}
		}
		/// <summary>
		/// No frame is built unless a new ack-eliciting packet arrived since the last one. With u
		/// true it also waits, returning null until an ACK is queued or AckAlarm is reached; with u
		/// false it builds whenever AckNeeded is set.
		/// </summary>
		public AckFrame BuildAckFrame(bool u)
		{
			if (!this.AckNeeded)
			{
				return null;
			}
			long c = IoUtil.UtcNowMillis();
			if (u)
			{
				if (!this.AckQueued && (this.AckAlarm == 0L || c < this.AckAlarm))
				{
					return null;
				}
				if (!this.AckQueued && this.AckAlarm != 0L)
				{
					this.receiveManager.LogMessage("Sending ACK because the ACK timer expired");
				}
			}
			AckFrame r = new AckFrame();
			r.AckDelay = (int) AckFrame.DecodeAckDelay(c - this.LargestReceivedTime, this.AckEveryNPackets);
			r.AckRanges = this.BuildAckRanges(r.AckDelay);
			this.LastAckFrame = r;
			this.AckAlarm = 0L;
			this.AckQueued = false;
			this.AckNeeded = false;
			this.PacketsSinceAck = 0;
			return r;
		}
		/// <summary>
		/// Example: the last frame acknowledged [1,2] and [5,7]; packet 4 is below 7 and not
		/// contained, so true; packet 9 is above 7, so false.
		/// </summary>
		private bool WasReportedMissing(long u)
		{
			return this.LastAckFrame != null && u >= this.LowestAcceptable && u < this.LastAckFrame.LargestAcknowledged() && !this.LastAckFrame.ContainsPacket(u);
		}
		/// <summary>
		/// Example: largest acknowledged 10 and packet 13 arrives alone, so the tail [13,13] starts
		/// past 11 with length 1 and the result is true, because 11 and 12 are absent.
		/// </summary>
		private bool HasNewMissingPackets()
		{
			if (this.LastAckFrame == null)
			{
				return false;
			}
			PacketNumberRange P = this.receivedRanges.Tail();
			if (P == null)
			{
				return false;
			}
			if (P.Start <= this.LastAckFrame.LargestAcknowledged() + 1L)
			{
				return false;
			}
			return P.GetLength() == 1L;
		}
		/// <summary>
		/// Pairs come from the tail, highest first: [1,3],[5,9] give {5,9,1,3}. If
		/// CountRangesWithinLimit keeps P=1 of d={20,22,10,15,1,3}, then u={20,22} is returned and
		/// s={1,3,10,15} is removed, ascending as RemoveRanges walks.
		/// </summary>
		private long[] BuildAckRanges(long ackDelay)
		{
			if (!this.receivedRanges.IsEmpty())
			{
				ItemList c = this.receivedRanges.ToList();
				long[] d = new long[c.Count * 2];
				int r = 0;
				for (int C = c.Count - 1; C >= 0; C--)
				{
					PacketNumberRange f = (PacketNumberRange) c[C];
					d[r++] = f.Start;
					d[r++] = f.End;
				}
				int P = AckFrame.CountRangesWithinLimit(d, ackDelay);
				if (P * 2 == d.Length)
				{
					return d;
				}
				long[] u = new long[P * 2];
				long[] s = new long[d.Length - 2 * P];
				IoUtil.CopyRange(d, 0, u, 0, P * 2);
				// Ranges beyond the limit are dropped for good, and the last element of s is the
				// highest of the dropped numbers.
				for (int i = 0; i < s.Length; i += 2)
				{
					s[i] = d[d.Length - 2 - i];
					s[i + 1] = d[d.Length - 1 - i];
				}
				this.receivedRanges.RemoveRanges(s);
				this.receiveManager.LogMessage("The number of Ack ranges are too large, drop the Ack ranges below " + s[s.Length - 1]);
				return u;
			}
			return new long[0];
		}
		private void LogState(string d)
		{
			if (!this.receiveManager.Q.IsReceivedLogEnabled())
			{
				return;
			}
			StringBuilder u = new StringBuilder();
			if (d.Length > 0)
			{
				u.Append(d + ", ");
			}
			u.Append("LargestPacketNum: " + this.LargestReceived + ", ");
			u.Append("LargestPacketRecvTime: " + this.LargestReceivedTime + ", ");
			u.Append("Packet Num Ranges: ");
			ItemList r = this.receivedRanges.ToList();
			for (int a = 0; a < r.Count; a++)
			{
				PacketNumberRange c = (PacketNumberRange) r[a];
				u.Append("[" + c.Start + ", " + c.End + "]");
			}
			u.Append(",");
			this.receiveManager.LogMessage(u.ToString());
		}
	}
}
