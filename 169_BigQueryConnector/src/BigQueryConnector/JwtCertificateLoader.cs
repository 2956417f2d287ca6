using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Provides methods for loading a JWT cert file or JWT file.
	/// </summary>
	internal class JwtCertificateLoader
	{
		private OAuthClient config;        // The config object
		private string certStore;  // The jwt_cert_store value, either the file name or the contents
		private bool isBlob; // The jwt_cert_store_type value, either file or blob

		public JwtCertificateLoader(OAuthClient config, string certStore, bool isBlob)
		{
			this.config = config;
			this.certStore = certStore;
			this.isBlob = isBlob;
		}

		public void LoadCertificate()
		{
			// Check for the cert store.
			if (StringUtils.IsNullOrEmpty(certStore))
			{
				throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "The OAuthJWTCert must be specified.");
			}
			// Grab the string contents, checking for blob or file.
			string contents;
			if (isBlob)
			{
				contents = certStore;
			}
			else
			{
				try
				{
					contents = StringUtils.ReadFile(certStore);
				}
				catch (Exception ex)
				{
					throw ErrorMessages.CreateErrorWithInner(ex, "GetOAuthAccessTokenException", "Could not open JWT certificate file: {0}", StringUtils.GetMessage(ex));
				}
			}

			// Read the JWT file.
			JsonTokenizer tokenizer = new JsonTokenizer();
			tokenizer.SetAddRoot(true); // Add the root
			tokenizer.SetInput(contents);  // Create the String-style file
			try
			{
				tokenizer.Parse(); // Read
			}
			catch (Exception ex2)
			{
				throw ErrorMessages.CreateErrorWithInner(ex2, "GetOAuthAccessTokenException", "Could not read JWT certificate file: {0}", StringUtils.GetMessage(ex2));
			}

			// Grab the JWT file parts.
			if (!tokenizer.HasPath("/json/type") || !tokenizer.HasPath("/json/private_key") || !tokenizer.HasPath("/json/client_email"))
			{
				throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
			}
			tokenizer.Select("/json/type");
			string type = StringUtils.DecodeValue(tokenizer.GetValue(), true);
			tokenizer.Select("/json/private_key");
			string privateKey = StringUtils.DecodeValue(tokenizer.GetValue(), true);
			tokenizer.Select("/json/client_email");
			string clientEmail = StringUtils.DecodeValue(tokenizer.GetValue(), true);
			if (StringUtils.IsNullOrEmpty(type) || StringUtils.IsNullOrEmpty(privateKey) || StringUtils.IsNullOrEmpty(clientEmail))
			{
				throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
			}
			if (!StringUtils.EqualsIgnoreCase(type, "service_account"))
			{
				throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "Expected JWT key to be for a service account. Got a {0} key instead.", type);
			}
			// Add the cert store variables
			config.SetJwtCertStoreType("PEMKEY_BLOB");
			config.SetJwtCertStore(privateKey);
			config.SetJwtIssuer(clientEmail);
		}
	}
}
