/*
 * Wraps a value with number 22 holding a long code at index 0 (0 when absent) and a flag written
 * at index 1. GetErrorCondition parses an ErrorCondition from index 2 and yields null when it is
 * absent.
 */
namespace Compression
{
	internal sealed class RejectSection : AmqpValue
	{
		public long GetRejectCode()
		{
			long num = this.s(this.e(0), 0L);
			return num;
		}

		public ErrorCondition GetErrorCondition()
		{
			ErrorCondition result = ErrorCondition.ParseErrorCondition(this.e(2));
			return result;
		}

		public void SetRejectCode(long value)
		{
			this.w(AmqpValue.r(value), 0);
		}

		public void SetIsRejected(bool value)
		{
			this.w(AmqpValue.h(value), 1);
		}

		public RejectSection()
		{
			this.m(AmqpValue.l(22L));
			this.T(192);
		}
	}
}
