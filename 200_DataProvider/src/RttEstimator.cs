/*
 * Keeps round-trip time estimates from millisecond samples: the minimum, the latest, a smoothed
 * average and a variance, and from them a probe timeout duration. The first sample seeds the
 * average and variance, and later samples are blended in with weights of one eighth and one
 * quarter. Before any sample, the getters return fixed defaults and firstSampleTime stays zero,
 * which the congestion controller reads as no sample yet.
 */
using System;

namespace DataProvider {
    internal sealed class RttEstimator {
        private int rttVariance;
        private int latestRtt;
        private int minRtt = int.MaxValue;
        private int smoothedRtt = 0;
        private long firstSampleTime = 0L;

        public void UpdateRtt(int sample, int ackDelay) {
            if (firstSampleTime == 0L) {
                firstSampleTime = IoUtil.UtcNowMillis();
            }

            latestRtt = sample;
            if (sample < minRtt) {
                minRtt = sample;
            }

            if (smoothedRtt == 0) {
                smoothedRtt = sample;
                rttVariance = sample / 2;
            }
            else {
                // Ack delay is subtracted only when the result stays above the minimum RTT.
                // Example: minimum 90, latest 140 and delay 10 give 130; a smoothed 100 becomes
                // 103 with integer division, and a variance of 20 with deviation 27 becomes 21.
                if (minRtt + ackDelay < latestRtt) {
                    sample = latestRtt - ackDelay;
                }

                smoothedRtt = (7 * smoothedRtt + sample) / 8;
                int deviation = Math.Abs(smoothedRtt - sample);
                rttVariance = (3 * rttVariance + deviation) / 4;
            }
        }

        public long GetPtoDuration(long maxAckDelay) {
            // The variance term is at least 1 ms, and maxAckDelay is added as given.
            return GetSmoothedRtt() + Math.Max(4 * GetRttVariance(), 1) + maxAckDelay;
        }

        public int GetSmoothedRtt() {
            return smoothedRtt == 0 ? 333 : smoothedRtt;
        }

        public int GetRttVariance() {
            return rttVariance == 0 ? 166 : rttVariance;
        }

        public int GetLatestRtt() {
            return latestRtt;
        }

        public long GetFirstSampleTime() {
            return firstSampleTime;
        }

        public override string ToString() {
            return "[RTT]: min_rtt(" + minRtt
                + "), smoothed_rtt(" + smoothedRtt
                + "), rttvar(" + rttVariance
                + "), latest_rtt(" + latestRtt
                + ")";
        }
    }
}
