/*
 * Keeps flow-control limits in both directions. For sending, it compares bytes sent with the limit
 * the peer has granted; UpdateSendWindow only ever raises that limit, and TryUnblock reports each
 * used-up limit once. For receiving, OnBytesRead feeds GetNextWindowUpdate, which grants a new
 * limit once a quarter of the window or less is left. The window size doubles when data is read
 * fast relative to the smoothed RTT.
 */
using System;

namespace DataProvider {
    internal partial class FlowController {
        protected internal long BytesSent2 = 0L;
        protected internal long SendWindow2 = 0L;
        protected internal long BlockedOffset2 = 0L;
        protected internal long BytesRead2 = 0L;
        protected internal long ReceiveOffset = 0L;
        protected internal long ReceiveWindow2 = 0L;
        protected internal long ReceiveWindowSize2 = 0L;
        protected internal long MaxReceiveWindowSize = 0L;
        protected internal long LastUpdateTime = 0L;
        protected internal long BytesReadAtLastUpdate = 0L;
        protected internal RttEstimator Rtt = null;

        public FlowController(QuicConnection2 connection) {
            v = connection;
            Rtt = v.GetCongestionState();
        }

        public long GetBlockedOffset() {
            return BlockedOffset2;
        }

        public bool TryUnblock() {
            // Returns true once per distinct limit: storing the limit in BlockedOffset2 makes
            // later calls false until UpdateSendWindow raises it.
            if (GetSendWindowAvailable() == 0L && SendWindow2 != BlockedOffset2) {
                BlockedOffset2 = SendWindow2;
                return true;
            }

            return false;
        }

        public virtual long GetSendWindowAvailable() {
            if (BytesSent2 <= SendWindow2) {
                return SendWindow2 - BytesSent2;
            }

            return 0L;
        }

        public void UpdateSendWindow(long offset) {
            if (offset > SendWindow2) {
                SendWindow2 = offset;
                Log("On update send window");
            }
        }

        public virtual void OnBytesSent(long count) {
            BytesSent2 += count;
        }

        public virtual void OnBytesRead(long count) {
            // The first read starts the timing interval that MaybeAdjustReceiveWindow measures.
            if (BytesRead2 == 0L) {
                MarkWindowUpdate(IoUtil.UtcNowMillis());
            }

            BytesRead2 += count;
        }

        public virtual long GetNextWindowUpdate() {
            if (!ShouldSendWindowUpdate()) {
                return 0L;
            }

            MaybeAdjustReceiveWindow();
            // The new limit counts from bytes read, not from the old limit. Example: size 1000,
            // limit 1000 and 800 read leave 200, which is at most 250, so the new limit is 1800.
            ReceiveWindow2 = BytesRead2 + ReceiveWindowSize2;
            return ReceiveWindow2;
        }

        protected internal virtual bool ShouldSendWindowUpdate() {
            long remaining = ReceiveWindow2 - BytesRead2;
            return remaining <= ReceiveWindowSize2 * 0.25;
        }

        protected internal void MaybeAdjustReceiveWindow() {
            long readSinceUpdate = BytesRead2 - BytesReadAtLastUpdate;
            // Adjusts only after more than half a window has been read since the last mark.
            if (readSinceUpdate <= ReceiveWindowSize2 / 2L) {
                return;
            }

            int smoothedRtt = Rtt.GetSmoothedRtt();
            if (smoothedRtt == 0) {
                return;
            }

            float fraction = (float) readSinceUpdate / (float) ReceiveWindowSize2;
            long now = IoUtil.UtcNowMillis();
            // Doubles the size, capped at MaxReceiveWindowSize, when less than four smoothed RTTs,
            // scaled by the fraction read, have passed since the last mark. Example: 600 of 1000
            // bytes with a 50 ms RTT gives a 120 ms limit, so 100 ms elapsed makes the size 2000.
            if (now - LastUpdateTime < 4f * fraction * smoothedRtt) {
                ReceiveWindowSize2 = Math.Min(2L * ReceiveWindowSize2, MaxReceiveWindowSize);
            }

            // The mark is reset whether or not the window grew, so each decision covers a fresh
            // interval.
            MarkWindowUpdate(now);
        }

        protected internal void MarkWindowUpdate(long time) {
            LastUpdateTime = time;
            BytesReadAtLastUpdate = BytesRead2;
        }

        public void Log(string message) {
            if (v.IsFlowControlLogEnabled()) {
                v.LogDebug("[FLOW CONTROL] " + message + ", " + ToString());
            }
        }

        public override string ToString() {
            return "BytesSent(" + BytesSent2
                + "), SendWindow(" + SendWindow2
                + "), BlockedOffset(" + BlockedOffset2
                + "), BytesRead(" + BytesRead2
                + "), ReceiveWindow(" + ReceiveWindow2
                + "), ReceiveWindowSize(" + ReceiveWindowSize2
                + ")";
        }
    }
}
