/*
 * Per-stream flow window tied to the session's connection-level ConnectionFlowControl. Received
 * and acknowledged byte counts are applied to both windows, the usable window is the smaller of
 * the two, and growth of the stream window pulls the connection window up.
 */
using System;

namespace ConnectionProperties {
    internal sealed class StreamFlowControl : StreamFlowBase {
        private ConnectionFlowControl connectionFlow;
        private long streamId;
        private bool closed;

        public StreamFlowControl(SessionBase session, long id, long initialSize, long maxSize, long threshold) : base(session) {
            connectionFlow = session.GetConnectionFlowControl();
            streamId = id;
            initialWindow = initialSize;
            receiveWindow = initialSize;
            maxWindow = maxSize;
            autoTuneThreshold = threshold;
        }

        public override void UpdateReceiveWindow(long size) {
            base.UpdateReceiveWindow(size);
            if (IsWindowOpen()) {
                this.Log("On should update receive window");
                session.SendWindowUpdate(true, streamId);
            }

            // This runs whether or not a stream update was sent, so the connection window counts
            // every stream's bytes.
            connectionFlow.UpdateReceiveWindow(size);
        }

        public override void OnAcknowledged(long size) {
            base.OnAcknowledged(size);
            connectionFlow.OnAcknowledged(size);
        }

        public override long GetAvailableWindow() {
            return System.Math.Min(base.GetAvailableWindow(), connectionFlow.GetAvailableWindow());
        }

        public bool IsWindowOpen() {
            return !closed && base.ShouldUpdateWindow();
        }

        public override long GetSendWindow() {
            // A closed stream offers no send window.
            if (closed) {
                return 0L;
            }

            long previousWindow = receiveWindow;
            long result = base.GetSendWindow();
            if (receiveWindow > previousWindow) {
                // Keeps the connection window ahead of the stream: a stream window that grows to
                // 1000 asks for 1500. RaiseReceiveWindow caps that at its maxWindow and ignores it
                // if it is not larger than the current window.
                connectionFlow.RaiseReceiveWindow((long) (1.5 * receiveWindow));
            }

            return result;
        }

        public override string ToString() {
            return "StreamID(" + streamId + "), " + base.ToString();
        }
    }
}
