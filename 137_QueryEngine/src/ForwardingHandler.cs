/*
 * Adapts QuicConnection callbacks to a ConnectionHandler. The constructor keeps the owner only
 * when it is a ConnectionHandler, and each callback override then passes its arguments unchanged
 * to one handler method. With any other owner the field stays null and every callback is silently
 * dropped. No router is passed to the base constructor.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using gic;
using dks0W;
using dkd0Y;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed class ForwardingHandler : QuicConnection {
		/// <summary>
		/// Set only in the constructor. It is null when the owner was not a ConnectionHandler, and
		/// each callback tests it before forwarding.
		/// </summary>
		private ConnectionHandler connection;

		public ForwardingHandler(object owner, object syncRoot) : base(owner, syncRoot, null) {
			this.connection = null;
			// The is test is also false for null, so a null owner leaves connection null without
			// throwing.
			bool notHandler = !(owner is ConnectionHandler);
			if (!notHandler) {
				this.connection = (ConnectionHandler) owner;
			}
		}
		public override void OnConnectionClosed(int code, string message) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.NotifyFault(code, message);
			}
		}
		public override void OnLog(string source, int level, string message) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.LogEvent(source, level, message);
			}
		}
		public override void OnDisconnected(int code, string message) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.CloseWithError(code, message);
			}
		}
		public override void OnError(int code, string message) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.LogError(code, message);
			}
		}
		public override void OnLogMessage(int level, string category, string message) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.LogQuicMessage(level, category, message);
			}
		}
		public override void OnStreamOpened(long streamId) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.OnStreamFinished(streamId);
			}
		}
		public override void OnStreamCreated(long streamId) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.OnStreamReadable(streamId);
			}
		}
		/// <summary>
		/// The caller's buffer, offset and count go to the handler as they are, so the handler
		/// reads the same array region that the callback received.
		/// </summary>
		public override void OnStreamDataReceived(long streamId, byte[] buffer, int offset, int count) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.ReceiveStreamData(streamId, buffer, offset, count);
			}
		}
		public override void OnStreamClosed(long streamId) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.HandleStreamClosed(streamId);
			}
		}
		public override void OnStatusChanged(string status) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.ReportMessage(status);
			}
		}
		/// <summary>
		/// The accept array is passed by reference, so any value the handler writes into it is seen
		/// by the code that raised this callback.
		/// </summary>
		public override void OnDatagramReceived(byte[] data, string address, string target, string extra, bool[] accept) {
			bool noConnection = this.connection == null;
			if (!noConnection) {
				this.connection.ForwardPacket(data, address, target, extra, accept);
			}
		}
	}
}
