/*
 * Presents an encoder as a writable stream: writes pass bytes to J with false, and Dispose makes a
 * final zero-length J call with true.
 */
using System;
namespace ProviderSettings
{
	internal sealed class OutputStreamWrapper : CompressionStreamBase
	{
		private DeflateEncoder encoder;
		private bool ownsEncoder = false;
		public OutputStreamWrapper(DeflateEncoder deflateEncoder, bool releaseOnDispose)
		{
			encoder = deflateEncoder;
			ownsEncoder = releaseOnDispose;
		}
		public override void WriteByte(int value)
		{
			this.Write(new byte[]{(byte)value}, 0, 1);
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			encoder.J(buffer, offset, count, false);
		}
		public override void Dispose()
		{
			try
			{
				encoder.J(ItemCounter.o, 0, 0, true);
			}
			catch (System.Exception ex)
			{
				throw new NativeException(ex);
			}
			finally
			{
				// The finally block releases an owned encoder even when the final call throws.
				if (ownsEncoder)
				{
					encoder.OR();
				}
			}
		}
	}
}
