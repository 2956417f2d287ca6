/*
 * Tracks flow-control limits in both directions for a connection or a stream. On the send side it
 * compares bytes sent with the peer's limit and records once the limit at which sending blocked.
 * On the receive side it counts bytes read and decides when a new limit should be advertised. It
 * also grows the window size when the window is used up quickly relative to the smoothed
 * round-trip time. Subclasses override the read, send and window methods to report to the
 * connection.
 */
using System;
namespace QueryRewriting {
    internal class FlowController {
        protected internal long BytesSent2 = 0L;
        protected internal long SendWindow2 = 0L;
        protected internal long BlockedOffset2 = 0L;
        protected internal long BytesRead2 = 0L;
        protected internal long ReceiveLimit = 0L;
        protected internal long ReceiveWindow2 = 0L;
        protected internal long ReceiveWindowSize2 = 0L;
        protected internal long MaxReceiveWindowSize = 0L;
        /// <summary>
        /// LastUpdateTime and BytesReadAtLastUpdate mark the start of the interval that
        /// AdjustReceiveWindow measures, and SetLastUpdate always sets both together.
        /// </summary>
        protected internal long LastUpdateTime = 0L;
        protected internal long BytesReadAtLastUpdate = 0L;
        protected internal QuicConnection Connection = null;
        protected internal RttEstimator Congestion = null;
        public FlowController(QuicConnection connection) {
            Connection = connection;
            // The RTT estimator is fetched once here, so the connection must already have one.
            Congestion = Connection.GetRttEstimator();
        }
        public long GetBlockedOffset() {
            return BlockedOffset2;
        }
        /// <summary>
        /// Returns true only the first time the allowance reaches zero at a given send window, so
        /// blocking is reported once per limit. For example, a window of 1000 that is fully sent
        /// sets BlockedOffset2 to 1000 and returns true. Later calls return false until a larger
        /// window is also used up.
        /// </summary>
        public bool TryUpdateBlockedOffset() {
            if (GetSendAllowance() == 0L && SendWindow2 != BlockedOffset2) {
                BlockedOffset2 = SendWindow2;
                return true;
            }
            return false;
        }
        public virtual long GetSendAllowance() {
            // Sent bytes above the window give 0 rather than a negative allowance.
            if (BytesSent2 <= SendWindow2) {
                return SendWindow2 - BytesSent2;
            }
            return 0L;
        }
        public void UpdateSendWindow(long offset) {
            // Smaller or equal offsets are ignored, so the send limit never shrinks.
            if (offset > SendWindow2) {
                SendWindow2 = offset;
                LogFlowControl("On update send window");
            }
        }
        public virtual void AddBytesSent(long count) {
            BytesSent2 += count;
        }
        public virtual void AddBytesRead(long count) {
            // The first read starts the first measurement interval.
            if (BytesRead2 == 0L) {
                SetLastUpdate(ArrayUtil.t());
            }
            BytesRead2 += count;
        }
        public virtual long GetReceiveWindowUpdate() {
            if (!ShouldSendWindowUpdate()) {
                return 0L;
            }
            // The order matters: the window size may double first, and the new limit is then bytes
            // read plus that size. For example, 800 bytes read with a size of 1000 advertises
            // 1800.
            AdjustReceiveWindow();
            ReceiveWindow2 = BytesRead2 + ReceiveWindowSize2;
            return ReceiveWindow2;
        }
        public virtual bool ShouldSendWindowUpdate() {
            long remaining = ReceiveWindow2 - BytesRead2;
            // Fires when a quarter or less of the window remains. For example, with a limit of
            // 1000, a size of 1000 and 800 bytes read, 200 remain, which is under 250.
            return remaining <= ReceiveWindowSize2 * 0.25;
        }
        protected internal void AdjustReceiveWindow() {
            long bytesSinceUpdate = BytesRead2 - BytesReadAtLastUpdate;
            // The size is only judged once more than half the window has been read since the last
            // mark. A zero smoothed RTT leaves both the size and the mark untouched. Otherwise the
            // size doubles, capped at MaxReceiveWindowSize, when that data arrived within 4 ×
            // fraction × RTT. For example, 600 of 1000 bytes gives a fraction of 0.6, and with an
            // RTT of 50 the limit is 120, so 100 elapsed doubles the size to 2000. ArrayUtil.t and
            // GetSmoothedRtt are compared directly, so they must share a unit.
            if (bytesSinceUpdate > ReceiveWindowSize2 / 2L) {
                int smoothedRtt = Congestion.GetSmoothedRtt();
                if (smoothedRtt == 0) {
                    return;
                }
                float fraction = (float)bytesSinceUpdate / (float)ReceiveWindowSize2;
                long now = ArrayUtil.t();
                if (now - LastUpdateTime < 4f * fraction * smoothedRtt) {
                    ReceiveWindowSize2 = Math.Min(2L * ReceiveWindowSize2, MaxReceiveWindowSize);
                }
                SetLastUpdate(now);
            }
        }
        protected internal void SetLastUpdate(long time) {
            LastUpdateTime = time;
            BytesReadAtLastUpdate = BytesRead2;
        }
        public void LogFlowControl(string message) {
            if (Connection.IsLoggingFlowControl()) {
                Connection.LogDebug("[FLOW CONTROL] " + message + ", " + ToString());
            }
        }
        public override string ToString() {
            object[] parts = new object[13];
            parts[0] = "BytesSent(";
            parts[1] = BytesSent2;
            parts[2] = "), SendWindow(";
            parts[3] = SendWindow2;
            parts[4] = "), BlockedOffset(";
            parts[5] = BlockedOffset2;
            parts[6] = "), BytesRead(";
            parts[7] = BytesRead2;
            parts[8] = "), ReceiveWindow(";
            parts[9] = ReceiveWindow2;
            parts[10] = "), ReceiveWindowSize(";
            parts[11] = ReceiveWindowSize2;
            parts[12] = ")";
            return string.Concat(parts);
        }
    }
}
