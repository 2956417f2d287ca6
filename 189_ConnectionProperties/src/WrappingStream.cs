/*
 * Forwards written bytes to a SignedDataDecoder; Close then sends an empty final chunk, wraps any
 * failure in EdiException, and releases the decoder if owned.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class WrappingStream : ByteStream
	{		
		private SignedDataDecoder decoder;
		private bool ownsDecoder = false;
		public WrappingStream(SignedDataDecoder decoder, bool ownsDecoder)
		{
			this.decoder = decoder;			
			this.ownsDecoder = ownsDecoder;
		}
		
		public override void WriteByte(int value)
		{
			// The unchecked cast keeps only the low 8 bits, so 0x1FF is written as 0xFF.
			Write(new byte[]{unchecked((byte) value)}, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			decoder.Process(buffer, offset, count, false);
		}

		public override void Close()
		{
			try
			{
				decoder.Process(EmptyBytes.Empty, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new EdiException(ex);
			}
			finally
			{
				// Runs even when the final Process throws.
				if (this.ownsDecoder)
				{
					decoder.Release();
				}
			}
		}
	}

}
