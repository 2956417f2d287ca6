namespace dwo240f
{
	/// <summary>
	/// This class holds a pair of OAuth tokens and whether or not they are expired.
	/// </summary>
	internal class OAuthTokenPair
	{
		private string primaryToken;

		private string secondaryToken;

		private bool expired;

		/// <summary>
		/// The default constructor for this class.
		/// </summary>
		public OAuthTokenPair() : this("", "", true)
		{
		}

		/// <summary>
		/// Constructor for this class.
		/// </summary>
		/// <param name="ptoken">The primary token.</param>
		/// <param name="stoken">The secondary token.</param>
		public OAuthTokenPair(string ptoken, string stoken) : this(ptoken, stoken, true)
		{
		}

		/// <summary>
		/// The constructor for this class.
		/// </summary>
		/// <param name="ptoken">The primary OAuth token.</param>
		/// <param name="stoken">The secondary OAuth token.</param>
		/// <param name="expired">Whether or not the tokens are expired.</param>
		public OAuthTokenPair(string ptoken, string stoken, bool expired)
		{
			this.primaryToken = ptoken;
			this.secondaryToken = stoken;
			this.expired = expired;
		}

		/// <summary>
		/// Returns the primary OAuth token.
		/// </summary>
		/// <returns>The primary OAuth token.</returns>
		public string GetPrimaryToken()
		{
			return this.primaryToken;
		}

		/// <summary>
		/// Returns the secondary OAuth token.
		/// </summary>
		/// <returns>The secondary OAuth token.</returns>
		public string GetSecondaryToken()
		{
			return this.secondaryToken;
		}

		/// <summary>
		/// Returns whether or not the OAuth tokens are expired.
		/// </summary>
		/// <returns>Whether or not the OAuth tokens are expired.</returns>
		public bool IsExpired()
		{
			bool expired = this.expired;
			return expired;
		}

		/// <summary>
		/// This method will set the secondary token.
		/// </summary>
		/// <param name="value">The new token of which to set.</param>
		public void SetSecondaryToken(string value)
		{
			this.secondaryToken = value;
		}
	}
}
