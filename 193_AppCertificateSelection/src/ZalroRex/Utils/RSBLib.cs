namespace ZalroRex.Utils
{
	/// <summary>
	/// Registry locations the server shares with its admin console.
	/// </summary>
	internal static class RSBLib
	{
		/// <summary>Key under HKEY_LOCAL_MACHINE holding the admin console's token.</summary>
		public const string REGISTRY_ADMIN_TOKEN = "SOFTWARE\\EVDEFEN\\ZALROREX";
	}
}
