namespace ZalroRex
{
	/// <summary>
	/// The ports the web server listens on when the settings name none.
	/// </summary>
	internal static class DefaultPorts
	{
		public static int GetPlainPort()
		{
			return 8080;
		}

		public static int GetSslPort()
		{
			return 8443;
		}
	}
}
