/*
 * Forwards writes to a KCP transport through B with a false flag, and MJR makes a zero-length send
 * flagged true, then closes the transport if this stream owns it.
 */
using System;
using fi240Q;

namespace fi240Q
{
	internal sealed class FramedOutputStream : CLY
	{
		private KCP transport;

		private bool closeTransport = false;

		public FramedOutputStream(KCP target, bool ownsTransport)
		{
			transport = target;
			closeTransport = ownsTransport;
		}

		public override void MMY(int value)
		{
			FramedOutputStream stream = this;
			byte[] buffer = new byte[1];
			buffer[0] = (byte)value;
			stream.EY(buffer, 0, 1);
		}

		public override void EY(byte[] buffer, int offset, int count)
		{
			transport.B(buffer, offset, count, false);
		}

		public override void MJR()
		{
			try
			{
				try
				{
					transport.B(CtB.W, 0, 0, true);
				}
				catch (Exception error)
				{
					// Errors from the final send are wrapped in IUF, but the finally block still
					// closes an owned transport.
					throw new IUF(error);
				}
			}
			finally
			{
				bool keepOpen = !closeTransport;
				if (!keepOpen)
				{
					transport.Oj();
				}
			}
		}
	}
}
