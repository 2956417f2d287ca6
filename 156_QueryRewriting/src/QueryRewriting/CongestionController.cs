/*
 * Tracks how many bytes a connection may have in flight. The window grows as sent packets are
 * acknowledged and shrinks on loss. The connection reports each send through OnPacketSent and each
 * outcome through OnPacketsAcked, OnPacketsLost or OnPacketsDiscarded, and all of them adjust the
 * shared m_bytesInFlight that AvailableWindow subtracts from the window. Below
 * m_slowStartThreshold the window grows by every acknowledged byte; above it, by one datagram per
 * full window of acknowledged bytes. A loss stamps a recovery start time, and packets whose f is
 * at or before that stamp neither grow the window nor trigger another reduction. Round-trip
 * figures come from the connection's RttEstimator, which also decides when a run of losses counts
 * as persistent congestion.
 */
namespace QueryRewriting
{
    using System;
    using global::System.Collections;

    internal sealed class CongestionController
    {
        public CongestionController(QuicConnection cacheConnection)
        {
            m_cacheConnection = cacheConnection;
            // The estimator is fetched once and kept; the persistent-congestion checks read its
            // first sample time and probe timeout.
            m_rttStats = m_cacheConnection.GetRttEstimator();
            // Field initializers run before the constructor body, so m_maximumDatagramSize is
            // already 1200 here and the window starts at 12000 bytes.
            m_congestionWindow = InitialWindow();
        }

        public long AvailableWindow()
        {
            // Can be negative: after a congestion event shrinks the window, bytes already in
            // flight may exceed it, e.g. 20000 in flight against a 12000 window gives -8000.
            long availableBytes = m_congestionWindow - m_bytesInFlight;
            return availableBytes;
        }

        public void OnPacketSent(int bytesSent)
        {
            if (m_bytesInFlight == 0)
            {
                Log("on congestion controller initialized");
            }

            m_bytesInFlight += bytesSent;
        }

        public void OnPacketsAcked(ObjectList2 ackedPackets)
        {
            for (int i = 0; i < ackedPackets.Count; i++)
            {
                OnPacketAcked((SentPacket)ackedPackets[i]);
            }
        }

        public void OnPacketAcked(SentPacket ackedPacket)
        {
            // Packets whose T flag is false never change m_bytesInFlight or the window.
            if (!ackedPacket.T)
            {
                return;
            }
                
            m_bytesInFlight -= ackedPacket.g;

            // While the connection reports CanResumeSending as true, acknowledgements free bytes
            // in flight but do not grow the window.
            if (m_cacheConnection.CanResumeSending() == true)
            {
                return;
            }

            // Acks for packets whose f is at or before the recovery start time free their bytes
            // but do not grow the window.
            if (IsInRecovery(ackedPacket.f) == true)
            {
                return;
            }

            // m_slowStartThreshold starts at Int64.MaxValue, so slow start lasts until the first
            // congestion event halves the window.
            if (m_congestionWindow < m_slowStartThreshold)
            {
                m_congestionState = "Slow Start";

                // Slow start
                m_congestionWindow += ackedPacket.g;
            }
            else
            {
                m_congestionState = "Congestion Avoidance";

                // Congestion Avoidance.
                m_congestionAvoidanceBytes += ackedPacket.g;

                // Adds one datagram per full window of acknowledged bytes: with a 12000 window,
                // 12000 acked bytes raise it to 13200, and any excess carries over to the next
                // round.
                if (m_congestionAvoidanceBytes >= m_congestionWindow)
                {
                    m_congestionAvoidanceBytes -= m_congestionWindow;
                    m_congestionWindow += m_maximumDatagramSize;
                }
            }

            Log("On packet acked");
        }

        public void OnCongestionEvent(long sentTime)
        {
            if (IsInRecovery(sentTime) == true)
            {
                return;
            }

            m_congestionState = "Recovery";
            // The stamp makes IsInRecovery reject every later loss or ack of a packet sent before
            // now, so one burst of losses reduces the window only once.
            m_congestionRecoveryStartTime = ArrayUtil.t();
            m_slowStartThreshold = m_congestionWindow / 2;
            // Example: a 24000 window gives a threshold and window of 12000; a 3000 window gives
            // threshold 1500, but the window is held at the 2400 minimum.
            m_congestionWindow = Math.Max(m_slowStartThreshold, MinimumWindow());
            m_cacheConnection.OnTick();

            Log("on congestion event");
        }

        public void OnPacketsLost(ObjectList2 packetsLost)
        {
            // Stays 0 when no lost packet has the T flag, and then no congestion event is raised.
            long largestLostPacketNumber = 0;

            for (int i = 0; i < packetsLost.Count; i++)
            {
                SentPacket lostPacket = (SentPacket)packetsLost[i];

                if (lostPacket.T)
                {
                    m_bytesInFlight -= lostPacket.g;
                    largestLostPacketNumber = Math.Max(largestLostPacketNumber, lostPacket.f);
                }
            }

            if (largestLostPacketNumber != 0)
            {
                // Passes the largest f among the counted packets, which OnCongestionEvent compares
                // against the recovery start time.
                OnCongestionEvent(largestLostPacketNumber);
            }

            // Persistent congestion is only judged after the RTT estimator has taken a sample.
            if (m_rttStats.GetFirstSampleTime() == 0) {
                return;
            }

            ObjectList2 lostPackets = new ObjectList2();
            for (int i = 0; i < packetsLost.Count; i++)
            {
                SentPacket lostPacket = (SentPacket)packetsLost[i];

                // Only losses whose f is later than the first RTT sample time are considered.
                if (lostPacket.f > m_rttStats.GetFirstSampleTime())
                {
                    lostPackets.Add(lostPacket);
                }
            }

            if (IsPersistentCongestion(lostPackets) == true)
            {
                // Drops to two datagrams (2400 bytes) and clears the recovery stamp so that later
                // acks can grow the window again; m_slowStartThreshold keeps the value the
                // congestion event gave it.
                m_congestionWindow = MinimumWindow();
                m_congestionRecoveryStartTime = 0;
                m_congestionState = "Slow Start";
                Log("on packet lost (Persistent congestion is detected)");
            }
        }

        /// <summary>
        /// Discarded packets only release their bytes in flight; the window and the recovery state
        /// stay as they are.
        /// </summary>
        public void OnPacketsDiscarded(ObjectList2 packetsDiscarded)
        {
            for (int i = 0; i < packetsDiscarded.Count; i++)
            {
                SentPacket discardedPacket = (SentPacket)packetsDiscarded[i];

                if (discardedPacket.T)
                {
                    m_bytesInFlight -= discardedPacket.g;
                }
            }
        }

        private bool IsInRecovery(long sentTime)
        {
            return (sentTime <= m_congestionRecoveryStartTime);
        }

        private bool IsPersistentCongestion(ObjectList2 packets)
        {
            if (m_rttStats.GetFirstSampleTime() == 0)
            {
                return false;
            }

            if (packets.Count < 2)
            {
                return false;
            }

            long persistentCongestionThreshold = PersistentCongestionThreshold();
            long totalDuration = 0;

            // Walks from the last packet backwards, so the list must be ordered by ascending G;
            // any neighbour whose G is not exactly one less ends the check with false.
            SentPacket oldestPacket = (SentPacket)packets[packets.Count - 1];
            for (int i = packets.Count - 2; i >= 0; i--)
            {
                SentPacket newOldestPacket = (SentPacket)packets[i];

                if (oldestPacket.G != newOldestPacket.G + 1)
                {
                    return false;
                }

                // The sum telescopes to the f span from the last packet back to the current one.
                // Example: threshold 3066 and f values 0, 1500, 3100 give 1600 and then 3100,
                // which exceeds it and returns true.
                totalDuration += oldestPacket.f - newOldestPacket.f;

                if (totalDuration > persistentCongestionThreshold)
                {
                    return true;
                }

                oldestPacket = newOldestPacket;
            }

            return false;
        }

        private int InitialWindow()
        {
            // 10 * kMaxDatagramSize
            return (10 * m_maximumDatagramSize);
        }
        private int MinimumWindow()
        {
            // 2 * kMaxDatagramSize
            return (2 * m_maximumDatagramSize);
        }

        private long PersistentCongestionThreshold()
        {
            // Three probe timeouts, with the peer transport parameter x as the ack delay; before
            // any RTT sample the estimator's defaults give (333 + 4 * 166 + x) * 3, so 3066 when x
            // is 25.
            return (m_rttStats.GetProbeTimeout(m_cacheConnection.GetPeerTransportParameters().x) * 3);
        }

        public void Log(string desc)
        {
            // Returning here skips building the ToString snapshot while congestion logging is off.
            if (!m_cacheConnection.IsLoggingCongestionControl())
            {
                return;
            }

            m_cacheConnection.LogDebug("[CONGESTION CONTROL] " + desc + ", " + ToString());
        }

        public override string ToString()
        {
            return "State(" + m_congestionState + "), BytesInFlight(" + m_bytesInFlight + "), CongestionWindow(" + m_congestionWindow + "), SlowStartThresh(" + m_slowStartThreshold + "), CongestionRecoveryStartTime(" + m_congestionRecoveryStartTime + ")";
        }

        private int m_maximumDatagramSize = 1200; // https://datatracker.ietf.org/doc/html/draft-ietf-quic-recovery-34#section-7.2
        private long m_bytesInFlight = 0;
        private long m_congestionWindow = 0;
        private long m_congestionAvoidanceBytes = 0;
        private long m_slowStartThreshold = Int64.MaxValue;
        private long m_congestionRecoveryStartTime = 0;
        private QuicConnection m_cacheConnection = null;
        private RttEstimator m_rttStats = null;
        /// <summary>
        /// Only a label for log output; no decision reads it.
        /// </summary>
        private string m_congestionState = "Slow Start";
    }
}
