/*
 * Keeps the connection-wide receive window. It starts at the given size, can grow up to a maximum,
 * and asks the connection to send an update whenever the base controller says one is due.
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
	internal sealed class ConnectionWindow : FlowController {
		public ConnectionWindow(QuicConnection connection, long receiveWindow, long maxReceiveWindow) : base(connection) {
			this.ReceiveWindow2 = receiveWindow;
			this.ReceiveWindowSize2 = receiveWindow;
			this.MaxReceiveWindowSize = maxReceiveWindow;
		}
		/// <summary>
		/// Unlike StreamFlowControl, which passes true and its stream id, this sends the update
		/// with false and -1.
		/// </summary>
		public override void AddBytesRead(long count) {
			base.AddBytesRead(count);
			bool noUpdate = !base.ShouldSendWindowUpdate();
			if (!noUpdate) {
				this.TraceFlowControl("On should update receive window");
				this.H.SendFlowControlUpdate(false, -1L);
			}
		}
		public override long GetReceiveWindowUpdate() {
			long update = base.GetReceiveWindowUpdate();
			long result;
			result = update;
			return result;
		}
		/// <summary>
		/// The window only grows. A size at or below the current one is ignored, and a larger one
		/// is capped at MaxReceiveWindowSize; for example, current 100 and max 300 with a request
		/// of 450 gives 300.
		/// </summary>
		public void SetWindowSize(long size) {
			bool notLarger = size <= this.ReceiveWindowSize2;
			if (!notLarger) {
				this.ReceiveWindowSize2 = System.Math.Min(size, this.MaxReceiveWindowSize);
				this.RecordWindowUpdate(ArrayCopy.F());
			}
		}
		public override string ToString() {
			string text = "Connection " + base.ToString();
			return text;
		}
	}
}
