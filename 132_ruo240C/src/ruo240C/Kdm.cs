/*
 * Rebuilds whole packets from byte chunks of any size. The first 4 bytes of a packet give its
 * length in bytes 2–3, and until they arrive expected stays -1. Bytes are then gathered up to that
 * length, and each finished packet goes to sink.uQ while a new buffer is taken from pool.
 */
using System;

namespace ruo240C
{
	internal sealed class Kdm : KWY
	{
		public Kdm(KdO target, int size)
		{
			sink = target;
			packetSize = size;
			filled = 0;
			expected = -1;
			pool = new KYs(1024, packetSize, packetSize * 2);
			current = pool.r(packetSize);
		}

		private int ReadLength()
		{
			int result;
			if (filled >= 4)
			{
				var array = current.H();
				result = ((0xFF00 & array[2] << 8) | (255 & array[3]));
			}
			else
			{
				result = -1;
			}
			return result;
		}

		private void Flush()
		{
			sink.uQ(current);
			current = pool.r(packetSize);
			filled = 0;
			expected = -1;
		}

		public void wc(byte[] data, int offset, int count)
		{
			int num = count;
			if (expected == -1)
			{
				var num2 = 4 - filled;
				if (count < num2)
				{
					num2 = count;
				}
				KtU.I(data, offset, current.H(), filled, num2);
				offset += num2;
				num -= num2;
				filled += num2;
				expected = ReadLength();
				current.n(expected);
			}
			if (expected != -1)
			{
				// Bytes left after a packet ends start the next packet through recursion; for
				// example, a header length of 16 with 20 fresh bytes gives 12 more to this packet
				// and 4 to a new one.
				var num3 = expected - filled;
				if (num <= num3)
				{
					KtU.I(data, offset, current.H(), filled, num);
					filled += num;
					if (filled >= expected)
					{
						Flush();
					}
				}
				else
				{
					KtU.I(data, offset, current.H(), filled, num3);
					filled += num3;
					Flush();
					var num4 = num - num3;
					if (num4 > 0)
					{
						wc(data, offset + num3, num4);
					}
				}
			}
		}

		public void m()
		{
			if (traceAllocations)
			{
				Console.Out.WriteLine("TOTAL ALLOCATIONS: " + pool.p());
			}
		}

		private readonly int packetSize;

		private KdO sink;

		private KWH current;

		private int filled;

		private int expected;

		private KYs pool;

		private readonly bool traceAllocations = false;
	}
}
