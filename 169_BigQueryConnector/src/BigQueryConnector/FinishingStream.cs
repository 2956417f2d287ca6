/*
 * Forwards stream writes to a PayloadEncoder with a false flag; Close makes one last call with a
 * true flag and wraps any exception from it in ArchiveException.
 */
using System;

namespace BigQueryConnector
{
	internal sealed class FinishingStream : IArchiveStream
	{
		private PayloadEncoder encoder;

		private bool ownsEncoder = false;

		public FinishingStream(PayloadEncoder encoder, bool ownsEncoder)
		{
			this.encoder = encoder;
			this.ownsEncoder = ownsEncoder;
		}

		public override void WriteByte(int value)
		{
			FinishingStream stream = this;
			byte[] array = new byte[1];
			array[0] = (byte)value;
			stream.Write(array, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			encoder.Q(buffer, offset, count, false);
		}

		public override void Close()
		{
			try
			{
				encoder.Q(Buffers.F, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new ArchiveException(ex);
			}
			finally
			{
				// Runs even when the last call throws, but calls the encoder only if the
				// constructor was told this stream owns it.
				if (ownsEncoder)
				{
					encoder.tR();
				}
			}
		}
	}
}
