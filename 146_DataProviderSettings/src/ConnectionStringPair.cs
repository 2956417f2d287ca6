namespace DataProviderSettings
{
	/// <summary>
	/// One keyword and its value, as read from a connection string.
	/// </summary>
	internal sealed class ConnectionStringPair
	{
		public readonly string Key;
		public readonly string Value;

		public ConnectionStringPair(string key, string value)
		{
			Key = key;
			Value = value;
		}
	}
}
