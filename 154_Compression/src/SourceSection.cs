/*
 * Builds a value with number 41 holding an address at index 0 and a timeout at index 1.
 * MessageProperties stores it at index 6.
 */
namespace Compression
{
	internal sealed class SourceSection : AmqpValue
	{
		public SourceSection()
		{
			this.m(AmqpValue.l(41L));
			this.T(192);
		}

		public void SetAddress(string value)
		{
			this.w(AmqpValue.i(value), 0);
		}

		public void SetTimeout(long value)
		{
			this.w(AmqpValue.r(value), 1);
		}
	}
}
