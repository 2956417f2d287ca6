namespace App.Items
{
	/// <summary>
	/// One key=value pair read from a connection string by ConnectionStringParser.
	/// </summary>
	internal sealed class ConnectionStringPair
	{
		/// <summary>
		/// The key, trimmed.
		/// </summary>
		internal string Q;
		/// <summary>
		/// The value as written, quotes kept, so it can be written back unchanged; null when the
		/// pair has no value.
		/// </summary>
		internal string u;
	}
}
