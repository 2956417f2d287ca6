/*
 * Reads the int at index 0 and returns it only when it lies between 0 and 4. Any other value,
 * including a negative one, throws PgpException 600.
 */
namespace Compression
{
	internal sealed class SaslCodeSection : AmqpValue
	{
		public int GetSaslCode()
		{
			int num = nm(this.e(0));
			int result;
			bool flag = num >= 0 && num <= 4;
			if (flag)
			{
				result = num;
			}
			else
			{
				throw new PgpException(600, "Invalid SASL Code.");
			}
			return result;
		}
	}
}
