/*
 * Supplies packet-parsing error texts, including the size-mismatch message that ReadBody raises.
 */
namespace App.Keyed
{
	internal class PacketMessages
	{
		public static string BuildInvalidSizeMessage(int expected, int actual)
		{
			return "Invalid packet size, expects '" + expected + "' but it's '" + actual + "'.";
		}

		public static string ExpectsSynMessage = "Expects SYN packet.";
	}
}
