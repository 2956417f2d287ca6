/*
 * Keeps flow-control accounting for both directions. On the send side, BytesSent2 is checked
 * against the peer's limit in SendWindow2, and BlockedOffset2 remembers the limit at which
 * blocking was last reported. On the receive side, AddBytesRead counts consumed bytes, and
 * GetReceiveWindowUpdate decides when to raise the advertised limit. It widens ReceiveWindowSize2
 * through AutoTuneReceiveWindow when reads outpace the smoothed RTT from the connection's
 * RttStats.
 */
namespace QueryEngine {
internal partial class FlowController {
    protected internal long BytesSent2;
    protected internal long SendWindow2;
    protected internal long BlockedOffset2;
    protected internal long BytesRead2;
    protected internal long LastOffset;
    protected internal long ReceiveWindow2;
    protected internal long ReceiveWindowSize2;
    protected internal long MaxReceiveWindowSize;
    protected internal long LastUpdateTime;
    protected internal long LastUpdateOffset;
    protected internal RttStats RttStats;

    public FlowController(QuicConnection connection) {
        BytesSent2 = 0L;
        SendWindow2 = 0L;
        BlockedOffset2 = 0L;
        BytesRead2 = 0L;
        LastOffset = 0L;
        this.ReceiveWindow2 = 0L;
        ReceiveWindowSize2 = 0L;
        MaxReceiveWindowSize = 0L;
        LastUpdateTime = 0L;
        LastUpdateOffset = 0L;
        H = null;
        RttStats = null;
        H = connection;
        RttStats = H.GetRttCalculator();
    }

    public long GetBlockedOffset() {
        long response = BlockedOffset2;
        return response;
    }

    public bool TryUnblock() {
        bool response;

        // Reports blocked only once per limit: after returning true BlockedOffset2 equals
        // SendWindow2, so later calls stay false until UpdateSendWindow raises the limit.
        if (GetAvailableWindow() == 0L && !(SendWindow2 == BlockedOffset2)) {
            BlockedOffset2 = SendWindow2;
            response = true;
        }
        else {
            response = false;
        }

        return response;
    }

    public virtual long GetAvailableWindow() {
        long response;

        // BytesSent2 can exceed the limit, so the result is clamped to zero instead of going
        // negative.
        if (BytesSent2 > SendWindow2) {
            response = 0L;
        }
        else {
            response = SendWindow2 - BytesSent2;
        }

        return response;
    }

    public void UpdateSendWindow(long offset) {
        // The send limit only grows; a smaller or equal offset is ignored and nothing is logged.
        if (offset > SendWindow2) {
            SendWindow2 = offset;
            TraceFlowControl("On update send window");
        }
    }

    public virtual void AddBytesSent(long count) {
        BytesSent2 += count;
    }

    public virtual void AddBytesRead(long count) {
        // The first read stamps the baseline time and offset that AutoTuneReceiveWindow measures
        // against.
        if (BytesRead2 == 0L) {
            RecordWindowUpdate(Clock.F());
        }

        BytesRead2 += count;
    }

    public virtual long GetReceiveWindowUpdate() {
        long response;

        // Returns 0 when no update is due; otherwise the new limit is BytesRead2 plus the possibly
        // doubled window size, e.g. 800 read with size 1000 gives 1800.
        if (!ShouldSendWindowUpdate()) {
            response = 0L;
        }
        else {
            AutoTuneReceiveWindow();
            this.ReceiveWindow2 = BytesRead2 + ReceiveWindowSize2;
            response = this.ReceiveWindow2;
        }

        return response;
    }

    protected internal virtual bool ShouldSendWindowUpdate() {
        long remaining = this.ReceiveWindow2 - BytesRead2;
        // An update is due once a quarter or less of the window remains: with size 1000 and limit
        // 1000, reading 800 leaves 200, which is at most 250.
        bool response = remaining <= ReceiveWindowSize2 * 0.25;
        return response;
    }

    protected internal void AutoTuneReceiveWindow() {
        long consumed = BytesRead2 - LastUpdateOffset;

        // With half a window or less consumed since the last update, this returns without moving
        // the baseline, so consumption keeps accumulating.
        if (consumed <= ReceiveWindowSize2 / 2L)
            return;

        int smoothedRtt = RttStats.GetSmoothedRttOrDefault();

        if (smoothedRtt == 0)
            return;

        float fraction = (float) consumed / (float) ReceiveWindowSize2;
        long now = Clock.F();

        // If consuming that fraction of the window took less than four times the fraction of an
        // RTT, the size doubles up to MaxReceiveWindowSize: 800 of 1000 consumed with RTT 100
        // gives a bound of 320, so an update 200 after the last one doubles it.
        if (now - LastUpdateTime < 4f * fraction * smoothedRtt) {
            ReceiveWindowSize2 = System.Math.Min(2L * ReceiveWindowSize2, MaxReceiveWindowSize);
        }

        RecordWindowUpdate(now);
    }

    protected internal void RecordWindowUpdate(long time) {
        LastUpdateTime = time;
        LastUpdateOffset = BytesRead2;
    }

    public void TraceFlowControl(string message) {
        if (H.ShouldLogFlow()) {
            H.LogDebug("[FLOW CONTROL] " + message + ", " + ToString());
        }
    }

    public override string ToString() {
        string response = "BytesSent(" + BytesSent2 + "), SendWindow(" + SendWindow2 + "), BlockedOffset(" + BlockedOffset2 + "), BytesRead(" + BytesRead2 + "), ReceiveWindow(" + this.ReceiveWindow2 + "), ReceiveWindowSize(" + ReceiveWindowSize2 + ")";
        return response;
    }
}
}
