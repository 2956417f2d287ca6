namespace QueryEngine
{
	/// <summary>
	/// Represents cached information for a message.
	/// </summary>
	internal sealed class HandlerContext
	{
		internal ImapConnection Request;

		internal SynchronizedTable<string, string> Headers;

		/// <summary>
		/// Initializes the cache with the given connection.
		/// </summary>
		public HandlerContext(ImapConnection request)
		{
			this.Request = request;
			Headers = new SynchronizedTable<string, string>();
		}
	}
}
