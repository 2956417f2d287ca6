/*
 * Applies flow control to the whole connection. Per-stream controllers report their reads and
 * sends to it, and it asks the connection for a window update when the base quarter-remaining rule
 * fires. Streams can enlarge its receive window, but only up to a fixed maximum.
 */
using System;
namespace QueryRewriting {
    internal sealed class ConnectionFlowController : FlowController {
        public ConnectionFlowController(QuicConnection connection, long initialWindow, long maxWindow) : base(connection) {
            ReceiveWindow2 = initialWindow;
            ReceiveWindowSize2 = initialWindow;
            MaxReceiveWindowSize = maxWindow;
        }
        public override void AddBytesRead(long count) {
            base.AddBytesRead(count);
            if (ShouldSendWindowUpdate()) {
                LogFlowControl("On should update receive window");
                // Passes false and -1, where the stream controller passes true and its stream id.
                Connection.SendDataBlocked(false, -1L);
            }
        }
        public override long GetReceiveWindowUpdate() {
            long update = base.GetReceiveWindowUpdate();
            return update;
        }
        /// <summary>
        /// The window only grows: smaller or equal sizes are ignored and larger ones are capped at
        /// MaxReceiveWindowSize. For example, with a current size of 4000 and a maximum of 6000, a
        /// request for 9000 gives 6000. Restarting the measurement interval stops earlier bytes
        /// from counting toward another doubling in AdjustReceiveWindow.
        /// </summary>
        public void UpdateReceiveWindow(long size) {
            if (size > ReceiveWindowSize2) {
                ReceiveWindowSize2 = Math.Min(size, MaxReceiveWindowSize);
                SetLastUpdate(ArrayUtil.t());
            }
        }
        public override string ToString() {
            return "Connection " + base.ToString();
        }
    }
}
