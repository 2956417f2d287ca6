/*
 * Builds the value of an HTTP Digest Authorization header. Callers give credentials to
 * SetCredentials and the request to SetRequest, then pass the server's challenge to
 * ParseChallenge. ParseChallenge clears the per-challenge state, reads qop, algorithm, realm,
 * nonce and opaque with GetParameter, and derives a new cnonce. BuildHeader then raises the nonce
 * count and calls ComputeResponse, so each header carries a fresh nc that matches the one hashed
 * into the response. ResetAll also drops the credentials and request, which Reset keeps.
 */
namespace ConnectionProperties
{
	internal sealed class DigestAuthenticator
	{
		/// <summary>
		/// Clears only what a challenge supplies; algorithm falls back to "MD5" rather than empty.
		/// </summary>
		public void Reset()
		{
			this.realm = "";
			this.qop = "";
			this.nonce = "";
			this.opaque = "";
			this.algorithm = "MD5";
			this.cnonce = "";
			this.nonceCount = 0;
		}

		public void ResetAll()
		{
			this.Reset();
			this.user = "";
			this.password = "";
			this.uri = "";
			this.method = "";
			this.entityBody = new byte[0];
		}

		public DigestAuthenticator()
		{
			this.ResetAll();
		}

		public void SetCredentials(string userName, string userPassword)
		{
			this.user = userName;
			this.password = userPassword;
		}

		public void SetRequest(string requestMethod, string requestUri, byte[] body)
		{
			this.method = requestMethod;
			this.uri = requestUri;
			this.entityBody = body;
			// A null body becomes an empty array, so the auth-int branch of ComputeResponse always
			// has bytes to hash.
			bool flag = this.entityBody == null;
			if (flag)
			{
				this.entityBody = new byte[0];
			}
		}

		public void ParseChallenge(string challenge)
		{
			this.Reset();
			this.qop = DigestAuthenticator.GetParameter(challenge, "qop");
			this.algorithm = DigestAuthenticator.GetParameter(challenge, "algorithm");
			bool flag = this.algorithm.Length == 0;
			if (flag)
			{
				this.algorithm = "MD5";
			}
			this.realm = DigestAuthenticator.GetParameter(challenge, "realm");
			this.nonce = DigestAuthenticator.GetParameter(challenge, "nonce");
			this.opaque = DigestAuthenticator.GetParameter(challenge, "opaque");
			flag = this.qop.Length > 0;
			if (flag)
			{
				// Only the first option that is exactly "auth" or "auth-int" is kept. For example,
				// "auth-int,auth" keeps "auth-int", and a list with neither leaves qop empty,
				// which drops nc, cnonce and qop from the response hash.
				string[] array = StringUtil.g(this.qop, ",", true);
				this.qop = "";
				for (int i = 0; i < array.Length; i++)
				{
					flag = (array[i].Equals("auth") || array[i].Equals("auth-int"));
					if (flag)
					{
						this.qop = array[i];
						break;
					}
				}
			}
			// The cnonce comes from the challenge fields plus the current Unix milliseconds, run
			// through HashHex. The count restarts at zero, so the next header sends count 1.
			flag = (this.qop.Length > 0 && !this.cnonce.StartsWith("*", System.StringComparison.Ordinal));
			if (flag)
			{
				DigestAuthenticator authenticator = this;
				authenticator.cnonce = string.Concat(new object[]
				{
					this.qop,
					this.algorithm,
					this.realm,
					this.nonce,
					this.opaque,
					IoUtil.GetUnixMillis()
				});
				this.cnonce = DigestAuthenticator.HashHex(6, this.cnonce);
				this.nonceCount = 0;
			}
		}

		/// <summary>
		/// text2 is user:realm:password; for MD5-sess it becomes its HashHex joined with nonce and
		/// cnonce. text3 is method:uri, plus the hashed body for auth-int. The result is HashHex of
		/// HashHex(text2), nonce, the nc, cnonce and qop when qop is set, and HashHex(text3), all
		/// joined by colons. It reads nonceCount without changing it.
		/// </summary>
		public string ComputeResponse()
		{
			int e = -1;
			string text = this.cnonce;
			// A leading "*" on the cnonce is stripped before use, as in BuildHeader.
			bool flag = text.StartsWith("*", System.StringComparison.Ordinal);
			string result;
			if (flag)
			{
				text = StringUtil.DB(text, 1);
			}
			string text2 = "";
			flag = this.algorithm.StartsWith("MD5", System.StringComparison.Ordinal);
			if (flag)
			{
				e = 6;
				text2 = this.user + ":" + this.realm + ":" + this.password;
				flag = this.algorithm.Equals("MD5-sess");
				if (flag)
				{
					text2 = DigestAuthenticator.HashHex(e, text2) + ":" + this.nonce + ":" + text;
				}
			}
			string text3 = this.method + ":" + this.uri;
			flag = StringUtil.DP(this.qop, "auth-int");
			if (flag)
			{
				text3 = text3 + ":" + DigestAuthenticator.HashHex(e, StringUtil.nR(this.entityBody));
			}
			string text4 = this.nonce + ":";
			flag = this.qop.Length > 0;
			if (flag)
			{
				string text5 = StringUtil.nR(StringUtil.E(8, StringUtil.U(this.nonceCount, 4)));
				text4 = text4 + text5 + ":" + text + ":" + this.qop + ":";
			}
			text4 += DigestAuthenticator.HashHex(e, text3);
			text4 = DigestAuthenticator.HashPair(e, DigestAuthenticator.HashHex(e, text2), text4);
			result = text4;
			return result;
		}

		public string BuildHeader()
		{
			// Without a user name or a nonce from a challenge no header can be formed, so an empty
			// string is returned.
			bool flag = this.user.Length == 0 || this.nonce.Length == 0;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				TextBuilder builder = new TextBuilder("Digest username=\"" + this.user + "\"");
				builder.YIA(", realm=\"" + this.realm + "\"");
				flag = (this.qop.Length > 0);
				if (flag)
				{
					builder.YIA(", qop=\"" + this.qop + "\"");
				}
				builder.YIA(", algorithm=\"" + this.algorithm + "\"");
				builder.YIA(", uri=\"" + this.uri + "\"");
				builder.YIA(", nonce=\"" + this.nonce + "\"");
				// The count is raised before ComputeResponse runs, so the nc sent here and the one
				// hashed into the response are equal.
				byte[] b = StringUtil.E(8, StringUtil.U(++this.nonceCount, 4));
				builder.YIA(", nc=" + StringUtil.nR(b));
				string text = this.cnonce;
				flag = text.StartsWith("*", System.StringComparison.Ordinal);
				if (flag)
				{
					text = StringUtil.DB(text, 1);
				}
				builder.YIA(", cnonce=\"" + text + "\"");
				builder.YIA(", response=\"" + this.ComputeResponse() + "\"");
				flag = (this.opaque.Length > 0);
				if (flag)
				{
					builder.YIA(", opaque=\"" + this.opaque + "\"");
				}
				result = builder.g();
			}
			return result;
		}

		/// <summary>
		/// Returns the value after the first ordinal match of name + "=", or empty when absent. For
		/// a quoted value, num3 counts the opening quote, and the scan ends at the first comma
		/// after the closing quote, stepping back over that quote. In realm="a,b", nonce="n" the
		/// inner comma is passed over and realm gives a,b. With no ending comma the value runs to
		/// the header's end, less the closing quote when quoted.
		/// </summary>
		private static string GetParameter(string header, string name)
		{
			int num = 0;
			int num2 = -1;
			int num3 = 0;
			num = header.IndexOf(name + "=", System.StringComparison.Ordinal);
			bool flag = num == -1;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				num += name.Length + 1;
				flag = (header[num] == '"');
				if (flag)
				{
					num3++;
					num += num3;
				}
				for (int num4 = num; num2 == -1 && num4 < header.Length; num4++)
				{
					char c = header[num4];
					if (c == ',')
					{
						bool flag2 = num3 == 0;
						if (flag2)
						{
							num2 = num4;
						}
						flag2 = (num2 > 0 && header[num2 - 1] == '"');
						if (flag2)
						{
							num2--;
						}
					}
					else
                    {
						if (c == '"')
						{
							num3--;
						}
					}
				}
				flag = (num2 == -1);
				if (flag)
				{
					num2 = (header[num - 1] == '"') ? header.Length - 1 : header.Length;
				}
				result = StringUtil.wt(header, num, num2);
			}
			return result;
		}

		private static string HashHex(int hashType, string value)
		{
			byte[] array = StringUtil.nx(value);
			array = StringUtil.E(hashType, array);
			array = StringUtil.E(8, array);
			return StringUtil.nR(array);
		}

		private static string HashPair(int hashType, string first, string second)
		{
			string text = DigestAuthenticator.HashHex(hashType, first + ":" + second);
			return text;
		}

		private string realm = "";

		private string qop = "";

		private string nonce = "";

		private string opaque = "";

		private string algorithm = "";

		private string cnonce = "";

		/// <summary>
		/// Zeroed by Reset and raised by one on each BuildHeader call.
		/// </summary>
		private int nonceCount = 0;

		private string user = "";

		private string password = "";

		private string uri = "";

		private string method = "";

		private byte[] entityBody = new byte[0];
	}
}
