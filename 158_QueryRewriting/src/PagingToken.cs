namespace QueryRewriting {
	/// <summary>
	/// Helper class to pass around iterator data.
	/// </summary>
	internal class PagingToken {

		/// <summary>
		/// The cursor.
		/// </summary>
		public string cursor = null;

		/// <summary>
		/// The current token.
		/// </summary>
		public string token = null;

		/// <summary>
		/// The next token.
		/// </summary>
		public string nextToken = null;

		/// <summary>
		/// Convenience method gets the next token.
		/// </summary>
		/// <returns>the next token or an empty string.</returns>
		public string GetNextTokenOrEmpty() {
			// A null next token becomes an empty string.
			string value = StringUtil.Coalesce(this.nextToken, "");
			return value;
		}
	}
}
