/*
 * Code reads field 0 as an unsigned byte and accepts 0 to 4, throwing error 600 otherwise, e.g.
 * for 5.
 */
namespace ConnectionProperties
{
	internal sealed class SaslCode : DescribedValue
	{
		public int Code()
		{
			int num = ReadUByte(base.GetField(0));
			bool flag = num >= 0 && num <= 4;
			int result;
			if (flag)
			{
				result = num;
			}
			else
			{
				throw new EdiException(600, "Invalid SASL Code.");
			}
			return result;
		}
	}
}
