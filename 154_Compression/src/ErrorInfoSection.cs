/*
 * Wraps a value fixed to number 24. SetErrorInfo stores an ErrorCondition at index 0, and
 * GetCondition reads it back, yielding null when none is stored.
 */
namespace Compression
{
	internal sealed class ErrorInfoSection : AmqpValue
	{
		public void SetErrorInfo(ErrorCondition value)
		{
			this.w(value, 0);
		}

		public ErrorCondition GetCondition()
		{
			ErrorCondition result = ErrorCondition.ParseErrorCondition(this.e(0));
			return result;
		}

		public ErrorInfoSection()
		{
			this.m(AmqpValue.l(24L));
			this.T(192);
		}
	}
}
