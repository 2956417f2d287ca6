namespace GmailConnector
{
	/// <Summary>
	/// Holds data of a private key used to sign JWT data.
	/// </Summary>
	internal class OAuthToken
	{
		private string token;
		private string secret;
		private bool flag;

		/// <Summary>
		/// Creates an empty JWT key holder. key must be set later.
		/// </Summary>
		public OAuthToken() : this("", "")
		{
		}
		
		/// <Summary>
		/// Creates a JWT key holder using certificate format.
		/// </Summary>
		/// <Param name="certName">Certificate name</Param>
		/// <Param name="pvk">Private key as a PEM-formatted string</Param>
		public OAuthToken(string certName, string pvk) : this(certName, pvk, true)
		{
		}

		/// <Summary>
		/// Creates a JWT key holder using explicit format.
		/// </Summary>
		/// <Param name="certName">Certificate name</Param>
		/// <Param name="pvk">Private key</Param>
		/// <Param name="strFormatCert">Boolean flag indicating whether the key is in a PEM-formatted string</Param>
		public OAuthToken(string certName, string pvk, bool strFormatCert)
		{
			token = certName;
			secret = pvk;
			flag = strFormatCert;
		}
		
		/// <Summary>
		/// Returns the certificate name.
		/// </Summary>
		/// <Returns>string</Returns>
		public string GetToken()
		{
			return token;
		}
		
		/// <Summary>
		/// Returns the private key.
		/// </Summary>
		/// <Returns>string</Returns>
		public string GetSecret()
		{
			return secret;
		}
		
		/// <Summary>
		/// Returns whether the key is in a PEM-formatted string.
		/// </Summary>
		/// <Returns>boolean</Returns>
		public bool GetFlag()
		{
			return flag;
		}
		
		/// <Summary>
		/// Sets the private key.
		/// </Summary>
		/// <Param name="value">Private key</Param>
		public void SetSecret(string value)
		{
			secret = value;
		}
	}
}
