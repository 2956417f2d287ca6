/*
 * Tracks the receive window of a whole session rather than of one stream; StreamFlowControl feeds
 * its byte counts into it and may raise it.
 */
using System;

namespace ConnectionProperties {
    internal sealed class ConnectionFlowControl : StreamFlowBase {
        public ConnectionFlowControl(SessionBase session, long initialSize, long maxSize) : base(session) {
            initialWindow = initialSize;
            receiveWindow = initialSize;
            maxWindow = maxSize;
        }

        public override void UpdateReceiveWindow(long size) {
            base.UpdateReceiveWindow(size);
            if (ShouldUpdateWindow()) {
                this.Log("On should update receive window");
                // Connection-level update: it passes false and -1 where StreamFlowControl passes
                // true and its stream id.
                base.session.SendWindowUpdate(false, -1L);
            }
        }

        public override long GetSendWindow() {
            return base.GetSendWindow();
        }

        /// <summary>
        /// The window only grows and is capped at maxWindow: with a window of 100 and a max of 300,
        /// a request of 500 sets 300 and a request of 50 changes nothing.
        /// </summary>
        public void RaiseReceiveWindow(long size) {
            if (size > receiveWindow) {
                receiveWindow = System.Math.Min(size, maxWindow);
                SetLastUpdateTime(IoUtil.GetUnixMillis());
            }
        }

        public override string ToString() {
            return "Connection " + base.ToString();
        }
    }
}
