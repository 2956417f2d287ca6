/*
 * Handles flow control for one stream on top of the connection's ConnectionWindow. Read and sent
 * byte counts are applied to both the stream and the connection, and the send window available is
 * the smaller of the two. When a stream's receive window grows, the connection window is asked for
 * 1.5 times the new size. A true finished flag stops stream update requests and makes the reported
 * window update 0.
 */
using System;
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using gic;
using dds230s;
using dds230n;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed class StreamFlowControl : FlowController {
		private ConnectionWindow connectionWindow;

		private long streamId;

		private bool finished;

		public StreamFlowControl(QuicConnection connection, long streamId, long receiveWindow, long maxReceiveWindow, long sendWindow) : base(connection) {
			this.connectionWindow = null;
			this.streamId = 0L;
			this.finished = false;
			this.connectionWindow = connection.GetDataFlow();
			this.streamId = streamId;
			this.finished = false;
			this.ReceiveWindow2 = receiveWindow;
			this.ReceiveWindowSize2 = receiveWindow;
			this.MaxReceiveWindowSize = maxReceiveWindow;
			this.SendWindow2 = sendWindow;
		}
		public override void AddBytesRead(long count) {
			base.AddBytesRead(count);
			// Stream updates pass true and the stream id. The connection window then counts the
			// same bytes and may send its own update.
			bool noUpdate = !this.CanSendData();
			if (!noUpdate) {
				this.TraceFlowControl("On should update receive window");
				this.H.SendFlowControlUpdate(true, this.streamId);
			}

			this.connectionWindow.AddBytesRead(count);
		}
		public override void AddBytesSent(long count) {
			base.AddBytesSent(count);
			this.connectionWindow.AddBytesSent(count);
		}
		public override long GetAvailableWindow() {
			// For example, a stream allowing 10000 bytes on a connection allowing 4000 leaves 4000
			// available.
			long available = System.Math.Min(base.GetAvailableWindow(), this.connectionWindow.GetAvailableWindow());
			return available;
		}
		public bool CanSendData() {
			bool result = !this.finished && base.ShouldSendWindowUpdate();
			return result;
		}
		public override long GetReceiveWindowUpdate() {
			long previousSize, update, result;
			bool open = !this.finished;
			if (!open) {
				result = 0L;
			} else {
				// Compares the window size before and after the base update. If it grew, say to
				// 200000, the connection window is asked for 300000, which SetWindowSize still
				// caps at its own maximum.
				previousSize = this.ReceiveWindowSize2;
				update = base.GetReceiveWindowUpdate();
				open = this.ReceiveWindowSize2 <= previousSize;
				if (!open) {
					this.connectionWindow.SetWindowSize((long) (1.5 * this.ReceiveWindowSize2));
				}

				result = update;
			}

			return result;
		}
		public override string ToString() {
			string text = "StreamID(" + this.streamId + "), " + base.ToString();
			return text;
		}
	}
}
