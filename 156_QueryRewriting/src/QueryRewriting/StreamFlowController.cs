/*
 * Applies flow control to one stream, linked to the connection's controller, and every byte read
 * or sent is counted on both. The send allowance is the smaller of the two. When the stream's
 * receive window size grows, the connection window is asked to grow to 1.5 times that size. A
 * finished stream stops asking for window updates.
 */
using System;
namespace QueryRewriting {
    internal sealed class StreamFlowController : FlowController {
        private ConnectionFlowController connectionFlowController = null;
        private long streamId = 0L;
        private bool finished = false;
        public StreamFlowController(QuicConnection connection, long id, long initialWindow, long maxWindow, long sendWindow) : base(connection) {
            // The connection's controller must exist before any stream controller is built.
            connectionFlowController = connection.GetFlowController();
            streamId = id;
            finished = false;
            ReceiveWindow2 = initialWindow;
            ReceiveWindowSize2 = initialWindow;
            MaxReceiveWindowSize = maxWindow;
            SendWindow2 = sendWindow;
        }
        public override void AddBytesRead(long count) {
            base.AddBytesRead(count);
            if (ShouldSendWindowUpdate()) {
                LogFlowControl("On should update receive window");
                Connection.SendDataBlocked(true, streamId);
            }
            // The connection counter is updated after the stream check, and it then runs its own
            // update check.
            connectionFlowController.AddBytesRead(count);
        }
        public override void AddBytesSent(long count) {
            base.AddBytesSent(count);
            connectionFlowController.AddBytesSent(count);
        }
        public override long GetSendAllowance() {
            // For example, if the stream allows 500 and the connection 200, only 200 may be sent.
            return Math.Min(base.GetSendAllowance(), connectionFlowController.GetSendAllowance());
        }
        public override bool ShouldSendWindowUpdate() {
            return !finished && base.ShouldSendWindowUpdate();
        }
        public override long GetReceiveWindowUpdate() {
            if (finished) {
                return 0L;
            }
            long previousSize = ReceiveWindowSize2;
            long update = base.GetReceiveWindowUpdate();
            // For example, a size of 1000 doubling to 2000 asks the connection for 3000, which
            // UpdateReceiveWindow ignores if the connection window is already larger.
            if (ReceiveWindowSize2 > previousSize) {
                connectionFlowController.UpdateReceiveWindow((long)(1.5 * ReceiveWindowSize2));
            }
            return update;
        }
        public override string ToString() {
            object[] parts = new object[4];
            parts[0] = "StreamID(";
            parts[1] = streamId;
            parts[2] = "), ";
            parts[3] = base.ToString();
            return string.Concat(parts);
        }
    }
}
