/*
 * Exposes a length-limited window of another gQk source: the constructor seeks to start, Jt passes
 * bytes through while the budget lasts, and Pn loops over Jt.
 */
using System.IO;

namespace reo200d
{
	internal sealed class gTu : gQk
	{
		private gQk inner;

		private long remaining;

		private bool closeInner = true;

		private IOException pendingError = null;

		internal gTu(gQk source, long start, long length, bool closeSource)
		{
			inner = source;
			try
			{
				// If bo does not return start, or throws, the error is kept and then thrown by the
				// first Jt call.
				bool flag = source.bo(start) == start;
				if (!flag)
				{
					pendingError = new IOException();
				}
			}
			catch (IOException ex)
			{
				pendingError = ex;
			}
			remaining = length;
			closeInner = closeSource;
		}

		public override int Pn(byte[] buffer, int offset, int count)
		{
			// Clamps count so writes stay inside buffer; for example, offset 8 and count 10 on a
			// 12-byte buffer reads at most 4 bytes.
			bool flag = offset + count > buffer.Length;
			if (flag)
			{
				count = buffer.Length - offset;
			}
			int num = 0;
			while (num < count)
			{
				int num2 = Jt();
				flag = num2 == -1;
				if (flag)
				{
					break;
				}
				buffer[offset++] = (byte)num2;
				num++;
			}
			return num;
		}

		public override int Jt()
		{
			int result;
			bool flag = pendingError != null;
			if (flag)
			{
				throw pendingError;
			}
			// A length of -1 means unbounded, so bytes pass through without being counted.
			flag = remaining == -1;
			if (flag)
			{
				result = inner.Jt();
			}
			else
			{
				flag = remaining > 0;
				if (flag)
				{
					remaining--;
					result = inner.Jt();
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}

		public override void Jf()
		{
			bool flag = closeInner;
			if (flag)
			{
				inner.Jf();
			}
		}
	}
}
