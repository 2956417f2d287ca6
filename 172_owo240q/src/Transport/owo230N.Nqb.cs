/*
 * Adapts a SocketChannel as an OutputStream: every write goes straight to Send, and Close sends an
 * empty buffer flagged true before optionally closing the channel.
 */
namespace Transport {
	using System;

	internal sealed class SocketOutputStream : OutputStream {
		private SocketChannel socket;

		private bool closeSocket = false;

		public SocketOutputStream(SocketChannel channel, bool closeChannel) {
			socket = channel;
			closeSocket = closeChannel;
		}

		public override void Write(int value) {
            SocketOutputStream stream = this;
            byte[] buffer = new byte[1];
            // The cast keeps only the low 8 bits, so 0x1FF is sent as 0xFF.
            buffer[0] = (byte) value;
            stream.Write(buffer, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count) {
			socket.Send(buffer, offset, count, false);
		}

		public override void Close() {
            try {
				try {
					socket.Send(ArrayUtil.EmptyBytes, 0, 0, true);
				} catch (System.Exception error) {
					throw new StreamException(error);
				} 
			} finally {
bool keepOpen = !closeSocket;if (!keepOpen) {
                        socket.Close();
}
			} 
		}
	}
}
