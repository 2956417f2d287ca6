/*
 * Tracks how many bytes the connection may have unacknowledged on the wire, growing the window on
 * acknowledgements and shrinking it on loss. OnPacketSent adds to bytesInFlight, and the ack, loss
 * and discard handlers subtract from it, so each sent in-flight packet has to reach one of those
 * paths for the count to stay accurate. The window starts at ten datagrams. It grows by each acked
 * packet's size below slowStartThreshold and by one datagram per full window of acked bytes above
 * it. A loss halves it once per recovery period, and persistent congestion resets it to two
 * datagrams, judged against a duration derived from the connection's RttStats.
 */
namespace QueryEngine {
internal sealed partial class CongestionController {
    private int maxDatagramSize;
    private long bytesInFlight;
    private long congestionWindow;
    private long recoveryStartTime;
    private long slowStartThreshold;
    private long ackedBytes;
    private RttStats rttStats;
    private string state;

    public CongestionController(QuicConnection connection) {
        maxDatagramSize = 1200;
        bytesInFlight = 0L;
        congestionWindow = 0L;
        recoveryStartTime = 0L;
        // Starting the threshold at long.MaxValue keeps OnPacketAcked in slow start until the
        // first congestion event sets it.
        this.slowStartThreshold = long.MaxValue;
        ackedBytes = 0L;
        bmy = null;
        rttStats = null;
        state = "Slow Start";
        bmy = connection;
        rttStats = bmy.GetRttCalculator();
        congestionWindow = InitialWindow();
    }

    public long GetAvailableCongestionWindow() {
        // Not clamped: after OnCongestionEvent shrinks the window below bytesInFlight this goes
        // negative, e.g. a 12000 window halved to 6000 with 9000 in flight gives -3000.
        long response = congestionWindow - bytesInFlight;
        return response;
    }

    public void OnPacketSent(int size) {
        if (bytesInFlight == 0L) {
            LogCongestion("on congestion controller initialized");
        }

        bytesInFlight += size;
    }

    public void OnPacketsAcked(ObjectList packets) {
        for (int i = 0; i < packets.Count; i++) {
            OnPacketAcked((SentPacket) packets[i]);
        }
    }

    public void OnPacketAcked(SentPacket packet) {
        // Packets not counted in flight never added to bytesInFlight, so they neither reduce it
        // nor grow the window.
        if (!packet.IsInFlight)
            return;

        bytesInFlight -= packet.PacketSize;

        if (bmy.IsClosing()) {
            return;
        }

        // Packets sent at or before the start of the current recovery period were sent under the
        // old, larger window and must not grow the reduced one.
        if (InRecovery(packet.SendTime)) {
            return;
        }

        if (congestionWindow < this.slowStartThreshold) {
            state = "Slow Start";
            congestionWindow += packet.PacketSize;
        }
        else {
            state = "Congestion Avoidance";
            ackedBytes += packet.PacketSize;

            // Congestion avoidance adds one datagram per full window acknowledged: with a
            // 24000-byte window and 1200-byte packets, the 20th ack brings ackedBytes to 24000,
            // the window becomes 25200 and ackedBytes drops back to 0.
            if (ackedBytes >= congestionWindow) {
                ackedBytes -= congestionWindow;
                congestionWindow += maxDatagramSize;
            }
        }

        LogCongestion("On packet acked");
    }

    public void OnCongestionEvent(long sentTime) {
        // Losses of packets sent before the current recovery began belong to the same event, so
        // the window is cut only once per period.
        if (InRecovery(sentTime)) {
            return;
        }

        state = "Recovery";
        recoveryStartTime = Clock.F();
        this.slowStartThreshold = congestionWindow / 2L;
        // Halving never goes below MinimumWindow: a 12000 window gives threshold and window 6000,
        // while 3000 gives threshold 1500 but window 2400.
        congestionWindow = System.Math.Max(this.slowStartThreshold, (long) MinimumWindow());
        bmy.OnIdle();
        LogCongestion("on congestion event");
    }

    public void OnPacketsLost(ObjectList packets) {
        long latestSentTime = 0L;

        for (int i = 0; i < packets.Count; i++) {
            SentPacket packet = (SentPacket) packets[i];

            if (packet.IsInFlight) {
                bytesInFlight -= packet.PacketSize;
                latestSentTime = System.Math.Max(latestSentTime, packet.SendTime);
            }
        }

        // latestSentTime stays 0 when none of the lost packets were in flight, so no congestion
        // event is raised.
        if (latestSentTime != 0L) {
            OnCongestionEvent(latestSentTime);
        }

        // Zero means UpdateRtt has not run yet; persistent congestion is judged only after the
        // first sample, and only over packets sent after it.
        if (rttStats.GetMinRttAt() == 0L)
            return;

        ObjectList response = new ObjectList();

        for (int i = 0; i < packets.Count; i++) {
            SentPacket packet = (SentPacket) packets[i];

            if (packet.SendTime > rttStats.GetMinRttAt()) {
                response.Add(packet);
            }
        }

        if (!IsPersistentCongestion(response))
            return;

        // Persistent congestion drops the window to two datagrams and clears recoveryStartTime, so
        // the next loss starts a fresh recovery; slowStartThreshold keeps the value the congestion
        // event set, so slow start grows back toward it.
        congestionWindow = MinimumWindow();
        recoveryStartTime = 0L;
        state = "Slow Start";
        LogCongestion("on packet lost (Persistent congestion is detected)");
    }

    /// <summary>
    /// Discarded packets leave the in-flight count without counting as loss or ack, so the window
    /// and state are unchanged.
    /// </summary>
    public void OnPacketsDiscarded(ObjectList packets) {
        for (int i = 0; i < packets.Count; i++) {
            SentPacket packet = (SentPacket) packets[i];

            if (packet.IsInFlight) {
                bytesInFlight -= packet.PacketSize;
            }
        }
    }

    private bool InRecovery(long sentTime) {
        bool response = sentTime <= recoveryStartTime;
        return response;
    }

    private bool IsPersistentCongestion(ObjectList packets) {
        if (rttStats.GetMinRttAt() == 0L) {
            return false;
        }

        if (packets.Count < 2) {
            return false;
        }

        long duration = PersistentCongestionDuration();
        long elapsed = 0L;
        SentPacket later = (SentPacket) packets[packets.Count - 1];

        // Walks from the last packet backwards, expecting ascending consecutive packet numbers;
        // any gap returns false. Summed send-time gaps must exceed the duration: packets 5, 6, 7
        // sent at 0, 400 and 1100 against a duration of 1000 give 700 after the first pair and
        // 1100 after the second, so true.
        for (int i = packets.Count - 2; i >= 0; i--) {
            SentPacket earlier = (SentPacket) packets[i];

            if (later.PacketNumber != earlier.PacketNumber + 1L) {
                return false;
            }

            elapsed += later.SendTime - earlier.SendTime;

            if (elapsed > duration) {
                return true;
            }

            later = earlier;
        }

        return false;
    }

    private int InitialWindow() {
        int response = 10 * maxDatagramSize;
        return response;
    }

    private int MinimumWindow() {
        int response = 2 * maxDatagramSize;
        return response;
    }

    private long PersistentCongestionDuration() {
        // Three probe timeouts, computed with the peer's MaxAckDelay.
        long response = rttStats.GetProbeTimeout(bmy.GetPeerParams().MaxAckDelay) * 3L;
        return response;
    }

    public void LogCongestion(string message) {
        if (bmy.ShouldLogCongestion()) {
            bmy.LogDebug("[CONGESTION CONTROL] " + message + ", " + ToString());
        }
    }

    public override string ToString() {
        string response = "State(" + state + "), BytesInFlight(" + bytesInFlight + "), CongestionWindow(" + congestionWindow + "), SlowStartThresh(" + this.slowStartThreshold + "), CongestionRecoveryStartTime(" + recoveryStartTime + ")";
        return response;
    }
}
}
