/*
 * Wraps a value with number 17 holding a small int at index 0 and four longs at indices 1–4.
 * Absent entries read as 0, except index 4, which reads as 4294967295. Each setter writes the
 * index its matching getter reads; for example, SetOffset and GetEnd both use index 2.
 */
namespace Compression
{
	internal sealed class MessageAnnotationsSection : AmqpValue
	{
		public int GetState()
		{
			int num = this.P(this.e(0), 0);
			return num;
		}

		public long GetStart()
		{
			long num = this.s(this.e(1), 0L);
			return num;
		}

		public long GetEnd()
		{
			long num = this.s(this.e(2), 0L);
			return num;
		}

		public long GetLength()
		{
			long num = this.s(this.e(3), 0L);
			return num;
		}

		public long GetLimitValue()
		{
			long num = this.s(this.e(4), 4294967295L);
			return num;
		}

		public void SetCapacity(long value)
		{
			this.w(AmqpValue.r(value), 1);
		}

		public void SetOffset(long value)
		{
			this.w(AmqpValue.r(value), 2);
		}

		public void SetCount(long value)
		{
			this.w(AmqpValue.r(value), 3);
		}

		public void SetLimit(long value)
		{
			this.w(AmqpValue.r(value), 4);
		}

		public MessageAnnotationsSection()
		{
			this.m(AmqpValue.l(17L));
			this.T(192);
		}
	}
}
