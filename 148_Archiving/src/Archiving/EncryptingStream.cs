/*
 * Collects written bytes in a fixed buffer and sends them through an ICryptoTransform in large
 * pieces before they reach the inner NativeStream. A full buffer goes through TransformBlock,
 * while Flush and Close push whatever is left through TransformFinalBlock; Close then closes the
 * inner stream.
 */
using System;

using System.Security.Cryptography;
// EncryptingStream encrypts data before writing to an underlying stream.

namespace Archiving
{
	internal sealed class EncryptingStream : NativeStream
	{
		private NativeStream inner = null;
		private System.Security.Cryptography.ICryptoTransform transform = null;
		private byte[] buffer = null;
		private int position = 0;

		public EncryptingStream(NativeStream stream, System.Security.Cryptography.ICryptoTransform cryptoTransform) : base()
		{
			inner = stream;
			transform = cryptoTransform;
			buffer = new byte[10000 * CipherSizes.e(cryptoTransform)];
		}

		public override void Flush()
		{
			FlushBuffer(true);
			inner.Flush();
		}

		public override void WriteByte(int value)
		{
			if (position >= buffer.Length)
			{
				FlushBuffer(false);
			}

			buffer[position++] = (byte) value;
		}

		public override void Write(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		public override void Write(byte[] data, int index, int count)
		{
			int written = 0;
			while (written < count)
			{
				if (position >= buffer.Length)
				{
					FlushBuffer(false);
				}

				// chunk is the smaller of the bytes still to copy and the free space left; e.g.
				// with 3 free slots and 10 bytes to write, 3 are taken now, the next pass flushes
				// the full buffer, and the other 7 follow.
				int chunk = System.Math.Min(count - written, buffer.Length - position);
				Tab.H(data, index + written, buffer, position, chunk);
				written += chunk;
				position += chunk;
			}
		}

		public void FlushBuffer(bool final)
		{
			// With nothing buffered, a flush writes nothing at all, final or not.
			if (position == 0)
			{
				return;
			}

			try
			{
				// Only a full buffer on a non-final flush uses TransformBlock; a partial buffer,
				// or any final flush, ends with TransformFinalBlock.
				if (position == buffer.Length && !final)
				{
					byte[] buffer2 = new byte[10000 * CipherSizes.f(transform)];
					int i = transform.TransformBlock(buffer, 0, position, buffer2, 0);
					inner.Write(buffer2, 0, i);
				}
				else
				{
					inner.Write(transform.TransformFinalBlock(buffer, 0, position));
				}
			}
			catch (System.Exception e)
			{
				// Any failure is rethrown as EdiException 2801, and because position is reset only
				// after success, the buffered bytes stay in place.
				throw new EdiException(2801,
					"Error Encrypting data: " + EdiException.j(e));
			}

			position = 0;
		}
		public override void Close()
		{
			Flush();
			inner.Close();
		}
	}
}
