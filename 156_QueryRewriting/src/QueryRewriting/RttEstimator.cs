/*
 * Keeps a smoothed round-trip time and its variance from the samples passed to UpdateRtt, and
 * turns them into a probe timeout. Before the first sample the getters return 333 and 166, and
 * GetFirstSampleTime stays 0, which CongestionController treats as having no sample.
 */
namespace QueryRewriting
{
    using System;

    internal sealed class RttEstimator
    {
        public void UpdateRtt(int rttSample, int ackDelay)
        {
            if (m_sentTimeOfLastAckedPacket == 0)
            {
                // Set only on the first sample, to the current ArrayUtil.t() value; later calls
                // leave it unchanged.
                m_sentTimeOfLastAckedPacket = ArrayUtil.t();
            }

            m_latestRtt = rttSample;

            if (m_latestRtt < m_minRtt)
            {
                m_minRtt = m_latestRtt;
            }

            // A zero smoothed value marks that no sample has been taken, so after a sample of 0
            // the next sample is also treated as the first.
            if (m_smoothedRTT == 0)
            {
                // First RTT measurement
                m_smoothedRTT = m_latestRtt;
                m_rtTvar = m_latestRtt / 2;
            }
            else
            {
                // The ack delay is only removed when the adjusted sample stays above min RTT.
                if ((m_minRtt + ackDelay) < m_latestRtt)
                {
                    rttSample = m_latestRtt - ackDelay;
                }

                // Integer weighted averages. Example: smoothed 100, variance 50, min 90, sample
                // 140 and delay 20 give sample 120, smoothed 820 / 8 = 102, deviation 18 and
                // variance 168 / 4 = 42. The deviation uses the new smoothed value.
                m_smoothedRTT = (7 * m_smoothedRTT + rttSample) / 8;
                int rttVar = Math.Abs(m_smoothedRTT - rttSample);
                m_rtTvar = (3 * m_rtTvar + rttVar) / 4;
            }
        }

        public long GetProbeTimeout(long maxAckDelay)
        {
            // Before any sample this is 333 + 664 + maxAckDelay.
            long periodicInterval = (GetSmoothedRtt() + Math.Max(4 * GetRttVariance(), 1) + maxAckDelay);
            return periodicInterval;
        }

        public int GetSmoothedRtt()
        {
            if (m_smoothedRTT == 0)
            {
                return 333;
            }
        
            return m_smoothedRTT;
        }

        public int GetRttVariance()
        {
            if (m_rtTvar == 0)
            {
                return 166;
            }
        
            return m_rtTvar;
        }

        public int GetLatestRtt()
        {
            return m_latestRtt;
        }

        public long GetFirstSampleTime()
        {
            return m_sentTimeOfLastAckedPacket;
        }

        public override string ToString()
        {
            return "[RTT]: min_rtt(" + m_minRtt + "), smoothed_rtt(" + m_smoothedRTT + "), rttvar(" + m_rtTvar + "), latest_rtt(" + m_latestRtt + ")";
        }

        private int m_minRtt = Int32.MaxValue;
        private int m_smoothedRTT = 0;
        private int m_rtTvar = 0;
        private int m_latestRtt = 0;
        private long m_sentTimeOfLastAckedPacket = 0;
    }
}
