/*
 * Buffers bytes written to it, passes them through an ICryptoTransform and writes the output to an
 * inner StreamWrapper. Writes fill a fixed buffer, and when it is full the next write calls
 * FlushBuffer(false), which runs TransformBlock. FlushStream and CloseStream call
 * FlushBuffer(true), which runs TransformFinalBlock on whatever is left, so the final flush must
 * come after all writes.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class EncryptedStream : StreamWrapper
	{
		private StreamWrapper target = null;
		private ICryptoTransform transform = null;
		private byte[] buffer = null;
		private int bufferCount = 0;
		private int position = 0;
		private int blockCount = 0;
		private int lastIndex = -1;
		private bool finished = false;
		public EncryptedStream(StreamWrapper inner, ICryptoTransform cryptoTransform)
		{
			buffer = new byte[ArrayUtil.W(cryptoTransform) * 10000];

			target = inner;
			transform = cryptoTransform;
		}

		public override void FlushStream()
		{
			FlushBuffer(true);
			target.FlushStream();
		}

		public override void Write(int y)
		{
			if (bufferCount >= buffer.Length)
				FlushBuffer(false);

			buffer[bufferCount++] = (byte)y;
		}

		public override void Write(byte[] data)
		{
			WriteRange(data, 0, data.Length);
		}

		/// <summary>
		/// Copies in chunks that fit the space left. With a 20000-byte buffer, 25000 bytes fill it,
		/// the next pass flushes it, and the last 5000 stay buffered.
		/// </summary>
		public override void WriteRange(byte[] data, int offset, int len)
		{
			int s = 0;			// Keep track of what we've done so far

			while (s < len)
			{
				if (bufferCount >= buffer.Length)
					FlushBuffer(false);

				int nBytesToBuffer = Math.Min(len - s, buffer.Length - bufferCount);
				IoUtil.CopyRange(data, offset + s, buffer, bufferCount, nBytesToBuffer);
				s += nBytesToBuffer;
				bufferCount += nBytesToBuffer;
			}
		}

		public void FlushBuffer(bool final)
		{
			// With nothing buffered no transform call is made, not even TransformFinalBlock.
			if (bufferCount == 0)
				return;

			try
			{
				if (bufferCount == buffer.Length && !final)
				{
					byte[] output;
					int len;

					output = new byte[ArrayUtil.U(transform) * 10000];
					len = transform.TransformBlock(buffer, 0, bufferCount, output, 0);
					target.WriteRange(output, 0, len);
				}
				else
				{
					target.Write(transform.TransformFinalBlock(buffer, 0, bufferCount));
				}
			}
			catch (Exception e)
			{
				throw new ArchiveException(2801, "Error Encrypting data: " + ArchiveException.A(e));
			}

			bufferCount = 0;
		}

		public override void CloseStream()
		{
			FlushStream();
			target.CloseStream();
		}
	}
}
