/*
 * Keeps round-trip estimates from the samples passed to UpdateRtt: the minimum, a smoothed average
 * weighted 7:1 toward history, and a variance weighted 3:1. It also stamps the Clock.F() value at
 * the first sample. GetProbeTimeout combines them, falling back to 333 and 166 while the smoothed
 * value or the variance is still zero.
 */
namespace QueryEngine {
internal sealed class RttStats {
    private int rttVariance;
    private int latestRtt;
    private int minRtt = 2147483647;
    private int smoothedRtt = 0;
    private long firstSampleTime = 0L;

    public void UpdateRtt(int rtt, int ackDelay) {
        if (firstSampleTime == 0L) {
            firstSampleTime = Clock.F();
        }

        latestRtt = rtt;

        if (rtt < minRtt) {
            minRtt = rtt;
        }

        // The first sample seeds smoothedRtt and half of it as variance. Later samples subtract
        // ackDelay only when that keeps them above minRtt: from 100 and 50, a sample of 140 with
        // delay 10 becomes 130, giving smoothedRtt 103 and variance (150 + 27) / 4 = 44.
        if (smoothedRtt == 0) {
            smoothedRtt = rtt;
            this.rttVariance = rtt / 2;
        }
        else {
            if (minRtt + ackDelay < latestRtt) {
                rtt = latestRtt - ackDelay;
            }

            smoothedRtt = (7 * smoothedRtt + rtt) / 8;
            int deviation = System.Math.Abs(smoothedRtt - rtt);
            this.rttVariance = (3 * this.rttVariance + deviation) / 4;
        }
    }

    public long GetProbeTimeout(long maxAckDelay) {
        // With no samples and maxAckDelay 25: 333 + 4 × 166 + 25 = 1022. The Max keeps the
        // variance term at least 1.
        long response = GetSmoothedRttOrDefault() + System.Math.Max(4 * GetRttVarianceOrDefault(), 1) + maxAckDelay;
        return response;
    }

    public int GetSmoothedRttOrDefault() {
        int response;

        if (smoothedRtt == 0) {
            response = 333;
        }
        else {
            response = smoothedRtt;
        }

        return response;
    }

    public int GetRttVarianceOrDefault() {
        int response;

        if (this.rttVariance == 0) {
            response = 166;
        }
        else {
            response = this.rttVariance;
        }

        return response;
    }

    public int GetLatestRttValue() {
        int response = latestRtt;
        return response;
    }

    /// <summary>
    /// Returns the Clock.F() value stamped at the first sample, or 0 before any sample.
    /// </summary>
    public long GetMinRttAt() {
        long response = firstSampleTime;
        return response;
    }

    public override string ToString() {
        string response = "[RTT]: min_rtt(" + minRtt + "), smoothed_rtt(" + smoothedRtt + "), rttvar(" + this.rttVariance + "), latest_rtt(" + latestRtt + ")";
        return response;
    }
}
}
