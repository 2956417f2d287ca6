/*
 * Builds the value of an HTTP Digest Authorization header. Callers pass credentials to
 * SetCredentials and the request to SetRequest, give the server challenge to ParseChallenge, then
 * call BuildAuthorizationHeader. That method bumps the nonce count and gets the response from
 * ComputeResponseHash. ParseChallenge clears earlier challenge state and, when a qop is chosen,
 * makes a fresh client nonce.
 */
using System;

namespace QueryEngine
{
	internal sealed class DigestAuthenticator
	{
		public void ClearValues()
		{
			realm = "";
			qop = "";
			nonce = "";
			opaque = "";
			algorithm = "MD5";
			clientNonce = "";
			nonceCount = 0;
		}

		/// <summary>
		/// ClearValues alone keeps credentials and request data, so a new challenge can reuse them;
		/// Reset clears those too.
		/// </summary>
		public void Reset()
		{
			ClearValues();
			userName = "";
			password = "";
			uri = "";
			method = "";
			body = new byte[0];
		}

		private string realm = "";
		private string qop = "";
		private string nonce = "";
		private string opaque = "";
		private string algorithm = "";
		private string clientNonce = "";
		private int nonceCount = 0;
		private string userName = "";
		private string password = "";
		private string uri = "";
		private string method = "";
		private byte[] body = new byte[0];
		public DigestAuthenticator()
		{
			Reset();
		}

		public void SetCredentials(string user, string pass)
		{
			userName = user;
			password = pass;
		}

		public void SetRequest(string requestMethod, string requestUri, byte[] requestBody)
		{
			method = requestMethod;
			uri = requestUri;
			body = requestBody;
			// A null body becomes an empty array, so auth-int hashing always has bytes to hash.
			if (body == null)
			{
				body = new byte[0];
			}
		}

		public void ParseChallenge(string challenge)
		{
			ClearValues();
			qop = GetParameter(challenge, "qop");
			algorithm = GetParameter(challenge, "algorithm");
			if (algorithm.Length == 0)
			{
				algorithm = "MD5";
			}

			realm = GetParameter(challenge, "realm");
			nonce = GetParameter(challenge, "nonce");
			opaque = GetParameter(challenge, "opaque");
			// Only the first "auth" or "auth-int" among the offered tokens is kept.
			// "auth-int,auth" keeps "auth-int", and an offer with neither leaves qop empty.
			if (qop.Length > 0)
			{
				string[] options = AsciiBytes.k(qop, ",", true);
				qop = "";
				for (int index = 0; index < options.Length; index++)
				{
					if (options[index].Equals("auth") || options[index].Equals("auth-int"))
					{
						qop = options[index];
						break;
					}
				}
			}

			if (qop.Length > 0 && !(clientNonce.StartsWith("*", System.StringComparison.Ordinal)))
			{
				// The challenge fields and the current millisecond time are hashed with code 6,
				// the code that MD5 algorithms select below, and nc restarts at 0.
				clientNonce = qop + algorithm + realm + nonce + opaque + SystemUtil.UnixTimeMillis();
				clientNonce = HashHex(6, clientNonce);
				nonceCount = 0;
			}
		}

		/// <summary>
		/// Computes H(H(A1):nonce:nc:cnonce:qop:H(A2)), or H(H(A1):nonce:H(A2)) with no qop. A1 is
		/// user:realm:password, or H(A1):nonce:cnonce for MD5-sess. A2 is method:uri, plus :H(body)
		/// for auth-int.
		/// </summary>
		public string ComputeResponseHash()
		{
			int hashAlgorithm = -1;
			string cnonce = clientNonce;
			if (cnonce.StartsWith("*", System.StringComparison.Ordinal))
			{
				cnonce = AsciiBytes.eq(cnonce, 1);
			}

			string a1, a2, response, count, result;
			a1 = "";
			if (algorithm.StartsWith("MD5", System.StringComparison.Ordinal))
			{
				hashAlgorithm = 6;
				a1 = userName + ":" + realm + ":" + password;
				if (algorithm.Equals("MD5-sess"))
				{
					a1 = HashHex(hashAlgorithm, a1) + ":" + nonce + ":" + cnonce;
				}
			}

			a2 = method + ":" + uri;
			if (AsciiBytes.ey(qop, "auth-int"))
			{
				a2 = a2 + ":" + HashHex(hashAlgorithm, AsciiBytes.ue(body));
			}

			response = nonce + ":";
			if (qop.Length > 0)
			{
				count = AsciiBytes.ue(AsciiBytes.h(8, AsciiBytes.C(nonceCount, 4)));
				response = response + count + ":" + cnonce + ":" + qop + ":";
			}

			response += HashHex(hashAlgorithm, a2);
			response = KeyedDigest(hashAlgorithm, HashHex(hashAlgorithm, a1), response);
			result = response;
			return result;
		}

		public string BuildAuthorizationHeader()
		{
			if (userName.Length == 0 || nonce.Length == 0)
			{
				return "";
			}

			var header = new StringAccumulator("Digest username=\"" + userName + "\"");
			header.ly(", realm=\"" + realm + "\"");
			if (qop.Length > 0)
			{
				header.ly(", qop=\"" + qop + "\"");
			}

			header.ly(", algorithm=\"" + algorithm + "\"");
			header.ly(", uri=\"" + uri + "\"");
			header.ly(", nonce=\"" + nonce + "\"");
			// Incremented before both the nc field and ComputeResponseHash read it, so they agree;
			// the first header after ParseChallenge encodes 1.
			byte[] countBytes = AsciiBytes.h(8, AsciiBytes.C(nonceCount = nonceCount + 1, 4));
			header.ly(", nc=" + AsciiBytes.ue(countBytes));
			string cnonce = clientNonce;
			if (cnonce.StartsWith("*", System.StringComparison.Ordinal))
			{
				cnonce = AsciiBytes.eq(cnonce, 1);
			}

			header.ly(", cnonce=\"" + cnonce + "\"");
			header.ly(", response=\"" + ComputeResponseHash() + "\"");
			if (opaque.Length > 0)
			{
				header.ly(", opaque=\"" + opaque + "\"");
			}

			string result = header.h();
			return result;
		}

		/// <summary>
		/// Returns the value after the first "name=", skipping an opening quote. A comma ends the
		/// value only once the quote count is back to 0. In realm="a,b", nonce="x" the inner comma
		/// is passed over and the closing quote is trimmed, giving a,b.
		/// </summary>
		private static string GetParameter(string header, string name)
		{
			int start = 0;
			int stop = -1;
			int quotes = 0;
			start = header.IndexOf(name + "=", System.StringComparison.Ordinal);
			if (start == -1)
			{
				return "";
			}

			start += name.Length + 1;
			if (header[start] == '"')
			{
				start += quotes += 1;
			}

			for (int index = start; index < header.Length; index++)
			{
				switch (header[index])
				{
					case ',':
						if (quotes == 0)
						{
							stop = index;
						}

						if (stop > 0 && header[stop - 1] == '"')
						{
							stop--;
						}

						break;
					case '"':
						quotes--;
						break;
				}

				if (stop != -1)
				{
					break;
				}
			}

			if (stop == -1)
			{
				// With no comma the value runs to the end, less a closing quote.
				stop = header[start - 1] == '"' ? header.Length - 1 : header.Length;
			}

			return AsciiBytes.rN(header, start, stop);
		}

		private static string HashHex(int hashAlgorithm, string text)
		{
			byte[] bytes = AsciiBytes.uW(text);
			bytes = AsciiBytes.h(hashAlgorithm, bytes);
			bytes = AsciiBytes.h(8, bytes);
			string result = AsciiBytes.ue(bytes);
			return result;
		}

		/// <summary>
		/// The keyed digest is just the hash of secret + ":" + data.
		/// </summary>
		private static string KeyedDigest(int hashAlgorithm, string secret, string data)
		{
			string result = HashHex(hashAlgorithm, secret + ":" + data);
			return result;
		}
	}
}
