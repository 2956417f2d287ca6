/*
 * Wraps a message header value with number 16: a tag and a label at indices 0 and 1, and
 * time-to-live, priority and delivery count at indices 2–4. Absent fields read back as defaults:
 * 4294967295 for time-to-live, 65535 for priority and 0 for delivery count.
 */
namespace Compression
{
	internal sealed class HeaderSection : AmqpValue
	{
		public long GetTimeToLive()
		{
			long num = this.s(this.e(2), 4294967295L);
			return num;
		}

		public int GetPriority()
		{
			int num = this.P(this.e(3), 65535);
			return num;
		}

		public long GetDeliveryCount()
		{
			long num = this.s(this.e(4), 0L);
			return num;
		}

		public System.Collections.Hashtable GetAnnotations()
		{
			// Annotations at index 9 are read with the static AmqpValue.nT, and nothing here
			// writes them.
			System.Collections.Hashtable hashtable = AmqpValue.nT(this.e(9));
			return hashtable;
		}

		public void SetTag(string value)
		{
			this.w(AmqpValue.i(value), 0);
		}

		public void SetLabel(string value)
		{
			this.w(AmqpValue.i(value), 1);
		}

		public void SetTimeToLive(long value)
		{
			this.w(AmqpValue.r(value), 2);
		}

		public void SetPriority(int value)
		{
			this.w(AmqpValue.P(value), 3);
		}

		public void SetDeliveryCount(long value)
		{
			this.w(AmqpValue.r(value), 4);
		}

		public HeaderSection()
		{
			this.m(AmqpValue.l(16L));
			this.T(192);
		}
	}
}
