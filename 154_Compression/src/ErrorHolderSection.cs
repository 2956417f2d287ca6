/*
 * Wraps a value fixed to number 23. Its only reader returns the ErrorCondition at index 0, or null
 * when ParseErrorCondition finds none.
 */
namespace Compression
{
	internal sealed class ErrorHolderSection : AmqpValue
	{
		public ErrorCondition GetErrorInfo()
		{
			ErrorCondition result = ErrorCondition.ParseErrorCondition(this.e(0));
			return result;
		}

		public ErrorHolderSection()
		{
			this.m(AmqpValue.l(23L));
			this.T(192);
		}
	}
}
