/*
 * Passes written bytes to a decoder's payload processing and, on close, makes one final empty
 * call, then optionally flushes the decoder's output.
 */
using System;
using System.Data.Common;

namespace DataProvider
{
	internal sealed class WrapperStream : StreamWrapper
	{
		public WrapperStream(SecureMimeDecoder decoder, bool flushOnClose)
		{
			this.decoder = decoder;
			this.flushOnClose = flushOnClose;
		}

		/// <summary>
		/// Wraps the byte in a one-element array so it follows the WriteRange path.
		/// </summary>
		public override void Write(int value)
		{
			WrapperStream writer = this;
			byte[] array = new byte[1];
			array[0] = (byte)value;
			writer.WriteRange(array, 0, 1);
		}

		public override void WriteRange(byte[] buffer, int offset, int count)
		{
			this.decoder.ProcessPayload(buffer, offset, count, false);
		}

		public override void CloseStream()
		{
			try
			{
				// Zero count with the final flag true ends processing; any failure surfaces as
				// ArchiveException.
				this.decoder.ProcessPayload(ByteConstants.DefaultKey, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new ArchiveException(ex);
			}
			finally
			{
				// This sits in finally, so flushing still happens when finishing throws.
				bool flag = !this.flushOnClose;
				if (!flag)
				{
					this.decoder.FlushOutput();
				}
			}
		}

		private SecureMimeDecoder decoder;

		private bool flushOnClose = false;
	}
}
