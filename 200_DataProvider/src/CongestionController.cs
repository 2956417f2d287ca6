/*
 * Tracks how many bytes the connection may still send. The window grows as packets are
 * acknowledged and shrinks on loss. Callers add bytes with OnPacketSent and read the headroom with
 * GetAvailableWindow, and the acknowledgement, loss and discard handlers take those bytes back
 * out. In slow start the window grows by each acknowledged packet's size, and in congestion
 * avoidance by about one datagram per full window. A loss halves it once per recovery period, and
 * a long enough run of consecutive lost packets drops it to the minimum, timed by the RTT
 * estimator taken from the connection.
 */
using System;

namespace DataProvider {
    internal sealed partial class CongestionController {
        /// <summary>
        /// With this size the window starts at 12000 bytes and is never set below 2400 by a
        /// congestion event.
        /// </summary>
        private int maxDatagramSize = 1200;
        private long bytesInFlight = 0L;
        private long congestionWindow = 0L;
        private long recoveryStartTime = 0L;
        /// <summary>
        /// Starts at long.MaxValue so acknowledgements keep the controller in slow start until the
        /// first congestion event sets a real threshold.
        /// </summary>
        private long slowStartThreshold = long.MaxValue;
        /// <summary>
        /// Acknowledged bytes carried over between one-datagram increments during congestion
        /// avoidance.
        /// </summary>
        private long bytesAcked = 0L;
        private RttEstimator rtt = null;
        private string state = "Slow Start";

        public CongestionController(QuicConnection2 connection) {
            P = connection;
            rtt = P.GetCongestionState();
            congestionWindow = GetInitialWindow();
        }

        public long GetAvailableWindow() {
            // Can be negative when bytes in flight exceed a window that a loss has just reduced.
            return congestionWindow - bytesInFlight;
        }

        public void OnPacketSent(int size) {
            // Logs each time sending resumes from zero bytes in flight, not only the first time.
            if (bytesInFlight == 0L) {
                LogCongestion("on congestion controller initialized");
            }

            bytesInFlight += size;
        }

        public void OnPacketsAcked(ItemList packets) {
            for (int i = 0; i < packets.Count; i++) {
                OnPacketAcked((SentPacketInfo) packets[i]);
            }
        }

        public void OnPacketAcked(SentPacketInfo packet) {
            if (!packet.IsInFlight) {
                return;
            }

            // Bytes leave flight before any early return, so acknowledgements during early data or
            // recovery still free window space.
            bytesInFlight -= packet.Size;
            if (P.IsEarlyDataAccepted()) {
                return;
            }

            // Packets sent at or before the start of the current recovery period do not grow the
            // window.
            if (IsInRecovery(packet.SendTime)) {
                return;
            }

            if (congestionWindow < slowStartThreshold) {
                state = "Slow Start";
                congestionWindow += packet.Size;
            }
            else {
                state = "Congestion Avoidance";
                bytesAcked += packet.Size;
                // Example: with a 12000-byte window and 1200-byte packets, the tenth
                // acknowledgement brings bytesAcked to 12000, leaves 0 carried over and raises the
                // window to 13200.
                if (bytesAcked >= congestionWindow) {
                    bytesAcked -= congestionWindow;
                    congestionWindow += maxDatagramSize;
                }
            }

            LogCongestion("On packet acked");
        }

        public void OnCongestionEvent(long sendTime) {
            // A loss of a packet sent before the current recovery began counts as part of the same
            // event, so the window is cut only once per period.
            if (IsInRecovery(sendTime)) {
                return;
            }

            state = "Recovery";
            recoveryStartTime = IoUtil.UtcNowMillis();
            // Example: a 24000-byte window gives a threshold and window of 12000, while a
            // 3000-byte window gives a threshold of 1500 but a window of 2400, the minimum.
            slowStartThreshold = congestionWindow / 2L;
            congestionWindow = Math.Max(slowStartThreshold, (long) GetMinimumWindow());
            P.OnIdle();
            LogCongestion("on congestion event");
        }

        public void OnPacketsLost(ItemList packets) {
            long latestSendTime = 0L;
            for (int i = 0; i < packets.Count; i++) {
                SentPacketInfo packet = (SentPacketInfo) packets[i];
                if (packet.IsInFlight) {
                    bytesInFlight -= packet.Size;
                    latestSendTime = Math.Max(latestSendTime, packet.SendTime);
                }
            }

            // latestSendTime stays zero when none of the lost packets was in flight, and then no
            // congestion event is raised.
            if (latestSendTime != 0L) {
                OnCongestionEvent(latestSendTime);
            }

            if (rtt.GetFirstSampleTime() == 0L) {
                return;
            }

            // Only packets sent after the first RTT sample can count toward persistent congestion;
            // the list keeps the input order, in-flight or not.
            ItemList sampledPackets = new ItemList();
            for (int i = 0; i < packets.Count; i++) {
                SentPacketInfo packet = (SentPacketInfo) packets[i];
                if (packet.SendTime > rtt.GetFirstSampleTime()) {
                    sampledPackets.Add(packet);
                }
            }

            if (IsPersistentCongestion(sampledPackets)) {
                congestionWindow = GetMinimumWindow();
                // Clearing the recovery start lets later acknowledgements grow the window again
                // from the minimum, while the threshold set by the congestion event stays.
                recoveryStartTime = 0L;
                state = "Slow Start";
                LogCongestion("on packet lost (Persistent congestion is detected)");
            }
        }

        public void OnPacketsDiscarded(ItemList packets) {
            for (int i = 0; i < packets.Count; i++) {
                SentPacketInfo packet = (SentPacketInfo) packets[i];
                if (packet.IsInFlight) {
                    bytesInFlight -= packet.Size;
                }
            }
        }

        private bool IsInRecovery(long sendTime) {
            return sendTime <= recoveryStartTime;
        }

        private bool IsPersistentCongestion(ItemList packets) {
            if (rtt.GetFirstSampleTime() == 0L) {
                return false;
            }

            if (packets.Count < 2) {
                return false;
            }

            long duration = GetPersistentCongestionDuration();
            long span = 0L;
            // Walks backward from the last packet, so the list must be in ascending packet-number
            // order, and any gap in numbering returns false. Example: a 205 ms PTO gives a 615 ms
            // duration, so consecutive packets whose send times span more than 615 ms are
            // persistent congestion.
            SentPacketInfo later = (SentPacketInfo) packets[packets.Count - 1];
            for (int i = packets.Count - 2; i >= 0; i--) {
                SentPacketInfo earlier = (SentPacketInfo) packets[i];
                if (later.PacketNumber != earlier.PacketNumber + 1L) {
                    return false;
                }

                span += later.SendTime - earlier.SendTime;
                if (span > duration) {
                    return true;
                }

                later = earlier;
            }

            return false;
        }

        private int GetInitialWindow() {
            return 10 * maxDatagramSize;
        }

        private int GetMinimumWindow() {
            return 2 * maxDatagramSize;
        }

        private long GetPersistentCongestionDuration() {
            // Three probe timeouts, with the peer settings' E value passed to the estimator as its
            // maxAckDelay argument.
            return rtt.GetPtoDuration((long) P.GetPeerSettings().E) * 3L;
        }

        public void LogCongestion(string message) {
            if (P.IsCongestionLogEnabled()) {
                P.LogDebug("[CONGESTION CONTROL] " + message + ", " + ToString());
            }
        }

        public override string ToString() {
            return "State(" + state
                + "), BytesInFlight(" + bytesInFlight
                + "), CongestionWindow(" + congestionWindow
                + "), SlowStartThresh(" + slowStartThreshold
                + "), CongestionRecoveryStartTime(" + recoveryStartTime
                + ")";
        }
    }
}
