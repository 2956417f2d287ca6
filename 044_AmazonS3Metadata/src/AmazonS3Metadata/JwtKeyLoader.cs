/*
 * Reads a service-account JSON key for Google JWT authentication and moves its key material onto
 * an OAuth request. keyStore is used as the JSON text itself when isBlob is set; otherwise the
 * text comes from ResponseDecoder.B applied to it. Load then passes PEMKEY_BLOB to ej, the private
 * key to ea and the client email to aQ.
 */
namespace AmazonS3Metadata
{
	internal class JwtKeyLoader
	{
		private OAuthRequest request;
		private string keyStore;
		private bool isBlob;

		public JwtKeyLoader(OAuthRequest oauthRequest, string keyStorePath, bool keyIsBlob)
		{
			request = oauthRequest;
			keyStore = keyStorePath;
			isBlob = keyIsBlob;
		}

		public void Load()
		{
			string text;
			if (isBlob)
			{
				text = keyStore;
			}
			else
			{
				text = ResponseDecoder.B(keyStore);
			}
			JsonReader reader = new JsonReader();
			reader.G(true);
			reader.e(text);
			reader.o();
			// type, private_key and client_email must each pass T and then not be JJ, and type
			// must match service_account under ks; each failure throws
			// GetOAuthAccessTokenException.
			if (!reader.T("/json/type") || !reader.T("/json/private_key") || !reader.T("/json/client_email"))
			{
				throw GoogleErrorMessages.CreateException("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
			}
			reader.c("/json/type");
			string text2 = ResponseDecoder.Ra(reader.y(), true);
			reader.c("/json/private_key");
			string text3 = ResponseDecoder.Ra(reader.y(), true);
			reader.c("/json/client_email");
			string text4 = ResponseDecoder.Ra(reader.y(), true);
			if (ResponseDecoder.JJ(text2) || ResponseDecoder.JJ(text3) || ResponseDecoder.JJ(text4))
			{
				throw GoogleErrorMessages.CreateException("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
			}
			if (!ResponseDecoder.ks(text2, "service_account"))
			{
				throw GoogleErrorMessages.CreateException("GetOAuthAccessTokenException", "Expected JWT key to be for a service account. Got a {0} key instead.", text2);
			}
			request.ej("PEMKEY_BLOB");
			request.ea(text3);
			request.aQ(text4);
		}
	}
}
