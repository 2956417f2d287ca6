/*
 * Holds the error texts used by packet parsing; p formats a size mismatch from the expected and
 * actual byte counts.
 */
namespace rno150J
{
	internal sealed class PacketMessages
	{
		public static string u = "Expects SYN packet.";

		public static string p(int expected, int actual)
		{
			string result = string.Concat(new object[]
			{
				"Invalid packet size, expects '",
				expected,
				"' but it's '",
				actual,
				"'."
			});
			return result;
		}
	}
}
