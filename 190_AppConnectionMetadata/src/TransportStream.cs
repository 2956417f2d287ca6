/*
 * Adapts a Transport as a ByteStream: each write goes to its k with a false flag, and Close makes
 * one empty k call flagged true.
 */
using System;

namespace App.ConnectionMetadata {
	internal sealed class TransportStream : ByteStream {
		private Transport transport;
		private bool closeTransport = false;
		public TransportStream(Transport transport, bool closeTransport) {
			this.transport = transport;
			this.closeTransport = closeTransport;
		}
		public override void WriteByte(int value) {
			TransportStream stream = this;
			byte[] buffer = new byte[1];
			buffer[0] = (byte)value;
			stream.Write(buffer, 0, 1);
		}
		public override void Write(byte[] buffer, int offset, int count) {
			transport.k(buffer, offset, count, false);
		}
		public override void Close() {
			try {
				// Any failure here is rethrown as PgpException, but the finally block still calls
				// Qs when closeTransport was requested.
				transport.k(ElGamalPolicy.dwp, 0, 0, true);
			} catch(System.Exception ex) {
				throw new PgpException(ex);
			} finally {
				if(this.closeTransport) {
					transport.Qs();
				}
			}
		}
	}
}
