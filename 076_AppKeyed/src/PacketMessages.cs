namespace App.Keyed
{
	internal class PacketMessages
	{
		public static string BuildInvalidSizeMessage(int expected, int actual)
		{
			string result = "Invalid packet size, expects '" + expected + "' but it's '" + actual + "'.";
			return result;
		}

		public static string ExpectsSynMessage = "Expects SYN packet.";
	}
}
