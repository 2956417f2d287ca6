/*
 * Holds one AckTracker per packet number space, indexed by the packet's type code 0 to 2, with the
 * connection kept in Q. Received packets go to their tracker, ACK frames are built per space, and
 * sent ACK ranges are pruned from the tracker of their space.
 */
namespace DataProvider
{
	using System.Data.Common;
	using System.Data.Odbc;

	/// <summary>
	/// Quic receive manager
	/// </summary>
	internal sealed partial class ReceiveManager
	{
		private AckTracker[] trackers = null;

		public ReceiveManager(QuicConnection2 connection)
		{
			this.trackers = new AckTracker[3];
			this.Q = null;
			this.Q = connection;
			this.trackers[0] = new AckTracker(this);
			this.trackers[1] = new AckTracker(this);
			this.trackers[2] = new AckTracker(this);
		}
		public void OnPacketReceived(QuicPacket kod)
		{
			// Negative type codes are ignored.
			if (kod.GetTypeCode() < 0)
			{
				return;
			}
			this.trackers[kod.GetTypeCode()].OnPacketReceived(kod);
			this.Q.GetTlsSession().d(kod.GetTypeCode(), false, this.trackers[kod.GetTypeCode()].LargestReceived);
		}
		public AckFrame BuildAckFrame(int a, bool b)
		{
			AckFrame T = this.trackers[a].BuildAckFrame(b);
			return T;
		}
		/// <summary>
		/// Returns the smallest nonzero alarm, or 0 if none: alarms 0, 1500 and 1200 give 1200.
		/// </summary>
		public long GetNextAckTime()
		{
			long p = this.trackers[0].AckAlarm;
			long t = this.trackers[1].AckAlarm;
			long T = this.trackers[2].AckAlarm;
			long o = long.MaxValue;
			if (p > 0L && p < o)
			{
				o = p;
			}
			if (t > 0L && t < o)
			{
				o = t;
			}
			if (T > 0L && T < o)
			{
				o = T;
			}
			return (o == long.MaxValue) ? 0L : o;
		}
		public void ApplySentAck(int a, AckFrame b)
		{
			this.trackers[a].LogAckedRanges(b.AckRanges);
		}
		public void LogMessage(string a)
		{
			this.Q.LogDebug("[Receive Manager] " + a);
		}
	}
}
