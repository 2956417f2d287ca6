/*
 * Buffers response bytes. Os appends at T under lock q and signals waiters; Wx waits on q until
 * unread bytes exist and copies them from P + 1, where P marks the last byte read.
 */
using System;

namespace dgp220H
{
	/// <summary>Buffers received response data until it is read.</summary>
	internal sealed class lhZ : lmi
	{
		private byte[] data;

		public lhZ(lmP source) : base(source)
		{
			data = EmptyData;
		}

		public override int Os(byte[] buffer, int offset, int count)
		{
			// The backing array of size dja is created on the first write.
			if (0 == data.Length)
			{
				data = new byte[dja];
			}
			lock (q)
			{
				aPy.V(buffer, offset, data, T, count);
				T += count;
				lmi.w(q);
			}
			int written = count;
			return written;
		}

		public override int Wx(byte[] buffer)
		{
			// Returns -1 once the reader has reached the end of the array after data has arrived.
			if (P + 1 >= data.Length && T > 0)
			{
				return -1;
			}
			int available;
			lock (q)
			{
				long now = aPy.D();
				long deadline = now + lmi.diz;
				// Waits in steps of 100 until data is available, the deadline passes (there is
				// none when diz is 0), or t.Hs() turns false.
				while (((T - P) - 1) <= 0 && (lmi.diz == 0 || now <= deadline) && t.Hs())
				{
					lmi.K(q, 100);
					now = aPy.D();
				}
				available = (T - P) - 1;
			}
			// If nothing can be read, a t.Hs() that is still true means the wait timed out and
			// throws; otherwise -1 ends the stream.
			if (0 == available)
			{
				if (t.Hs())
				{
					throw new Exception(lNg.I("Receiving response packet has timed out."));
				}
				return -1;
			}
			int count;
			// Example: T 10, P 3 and an 8-byte buffer copy data[4..9] and move P to 9.
			if (available <= buffer.Length)
			{
				count = available;
			}
			else
			{
				count = buffer.Length;
			}
			aPy.V(data, P + 1, buffer, 0, count);
			P += count;
			return count;
		}

		private static byte[] EmptyData = new byte[0];
	}

}
