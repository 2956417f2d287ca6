/*
 * Keeps QUIC receive and send windows at two levels: one per connection and one per stream. Each
 * stream window holds the connection window it was created with and passes received data amounts
 * and MAX_STREAM_DATA values up to it, so connection totals include every stream. Sending is
 * limited by the smaller of the two windows. When a stream's receive limit grows, the connection
 * limit is raised to one and a half times the new stream limit, capped at the connection maximum.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties {
	internal sealed class ConnectionFlowWindow : FlowWindowBase {
		public ConnectionFlowWindow(QuicConnectionBase connection, long initialWindow, long maxWindow) : base(connection) {
			// The window and receive limit both start at the initial size; maxWindow caps later
			// raises in UpdateReceiveLimit.
			windowSize = initialWindow;
			receiveLimit = initialWindow;
			this.maxWindow = maxWindow;
		}

		// override
		public override void OnMaxDataReceived(long amount) {
			base.OnMaxDataReceived(amount);
			if (ShouldUpdateWindow()) {
				Log("On should update receive window");
				// False with -1 marks a connection-level update that is not tied to a stream.
				Sender.QueueWindowUpdate(false, -1L);
			}
		}

		// override
		public override long ComputeReceiveLimit() {
			long computed = base.ComputeReceiveLimit();
			long result;
			result = computed;
			return result;
		}

		public void UpdateReceiveLimit(long limit) {
			// Only raises the limit, never lowers it; e.g. current 80000, request 150000, max
			// 100000 gives 100000. A smaller or equal request changes nothing, including the
			// last-update time.
			if (limit > receiveLimit) {
				receiveLimit = Math.Min(limit, this.maxWindow);
				SetLastUpdate(ArrayUtil.Now());
			}
		}

		// override
		public override string ToString() {
			string text = "Connection " + base.ToString();
			return text;
		}
	}

	internal sealed class StreamFlowWindow : FlowWindowBase {
		private ConnectionFlowWindow connectionWindow;
		private long streamId;
		private bool finished;

		public StreamFlowWindow(QuicConnectionBase connection, long id, long initialWindow, long maxWindow, long sendLimit) : base(connection) {
			connectionWindow = null;
			streamId = 0L;
			finished = false;
			// The connection window is fetched once here, so the connection must already have one
			// when a stream is created.
			connectionWindow = connection.GetConnectionFlowWindow();
			streamId = id;
			finished = false;
			windowSize = initialWindow;
			receiveLimit = initialWindow;
			this.maxWindow = maxWindow;
			this.sendLimit = sendLimit;
		}

		// override
		public override void OnMaxDataReceived(long amount) {
			base.OnMaxDataReceived(amount);
			if (IsWindowOpen()) {
				Log("On should update receive window");
				// A finished stream queues no stream update, yet the amount is still passed to the
				// connection window on the next line.
				Sender.QueueWindowUpdate(true, streamId);
			}
			connectionWindow.OnMaxDataReceived(amount);
		}

		// override
		public override void OnMaxStreamData(long value) {
			base.OnMaxStreamData(value);
			connectionWindow.OnMaxStreamData(value);
		}

		// override
		public override long GetSendWindow() {
			// Sending is bounded by both levels; e.g. stream 5000 and connection 2000 allow 2000
			// bytes.
			long window = Math.Min(base.GetSendWindow(), connectionWindow.GetSendWindow());
			return window;
		}

		public bool IsWindowOpen() {
			bool open = !finished && base.ShouldUpdateWindow();
			return open;
		}

		// override
		public override long ComputeReceiveLimit() {
			long previous, computed, result;
			if (finished) {
				result = 0L;
			} else {
				// Keeps the old limit so a raise made by the base computation can be detected and
				// passed to the connection window.
				previous = receiveLimit;
				computed = base.ComputeReceiveLimit();
				if (receiveLimit > previous) {
					// Sets the connection limit to 1.5 times the stream limit, e.g. 100000 gives a
					// request of 150000, which UpdateReceiveLimit caps at its maximum.
					connectionWindow.UpdateReceiveLimit((long)(1.5 * receiveLimit));
				}
				result = computed;
			}
			return result;
		}

		// override
		public override string ToString() {
			string text = "StreamID(" + streamId + "), " + base.ToString();
			return text;
		}
	}
}
