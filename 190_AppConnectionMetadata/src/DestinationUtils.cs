/*
 * Shared helpers for the destination flow: trimming URLs, reading required properties, reading
 * JSON values and forwarding stored auth headers. ApplyHeaderForwarding uses
 * ParseSourceAuthHeaders, which reads the connection's SourceAuthenticationHeaders JSON through
 * ReadJsonValue. It appends each pair to the settings as an extra header and switches authscheme
 * to none.
 */
using System;

namespace App.ConnectionMetadata {
	sealed class DestinationUtils {
		private DestinationUtils() {
		}
		public static string TrimTrailingSlash(string url) {
			string result;
			// Only one slash is removed: a// becomes a/.
			if(KeywordValidator.EndsWith(url, "/", true)) {
				result = StringUtil.Substring(url, 0, url.Length - 1);
			} else {
				result = url;
			}
			return result;
		}
		public static string GetRequiredProperty(ChangeResponse settings, CatalogMetadataProvider provider, string name) {
			// The settings value is taken first, with the connection property as fallback.
			string value = KeywordValidator.Coalesce(settings.GetString(name), provider.GetProperty(name));
			if(KeywordValidator.IsNullOrEmpty(value)) {
				throw new ODataOperationException("500", KeywordValidator.FormatMessage("The '{0}' connection property is required for the SAP BTP authentication scheme.", name));
			}
			return value;
		}
		public static HeaderList<string[]> ParseSourceAuthHeaders(IRequestContext a) {
			HeaderList<string[]> b = new HeaderList<string[]>();
			IMetadataProvider f = (IMetadataProvider)a.GetAttribute("connection");
			string h = KeywordValidator.Trim(f.GetProperty("SourceAuthenticationHeaders"));
			if(KeywordValidator.IsNullOrEmpty(h)) {
				return b;
			}
			JsonPathReader i = new JsonPathReader();
			i.SetLenient(true);
			i.Load(h);
			i.Parse();
			// Indices are 1-based; the do-while reads entry 1 without checking it, and reads later
			// entries only while their key path exists.
			int k = 1;
			string l = KeywordValidator.Format("/json/[{0}]/key", true, new object[] { k });
			string m = KeywordValidator.Format("/json/[{0}]/value", true, new object[] { k });
			do {
				string n = ReadJsonValue(i, l);
				string o = ReadJsonValue(i, m);
				// Pairs missing a key or value are skipped rather than ending the loop, unlike in
				// ParseTokenResponse.
				if(!KeywordValidator.IsNullOrEmpty(n) && !KeywordValidator.IsNullOrEmpty(o)) {
					b.Add(new string[] {n, o});
				}
				k++;
				l = KeywordValidator.Format("/json/[{0}]/key", true, new object[] { k });
				m = KeywordValidator.Format("/json/[{0}]/value", true, new object[] { k });
			} while (i.Exists(l));
			return b;
		}

		public static void ApplyHeaderForwarding(IRequestContext a, ChangeResponse b) {
			// New headers are written after the existing header:name entries; with two already
			// present, forwarded ones go to indices 2 and 3.
			int f = b.Count("header:name");
			UrlBuilder h = new UrlBuilder();
			h.Append(b.GetString("sensitiveurlparams"));
			ParameterEnumerator<string[]> headers = ParseSourceAuthHeaders(a).Iterator();
			try {
				while(headers.MoveNext()) {
					string[] header = headers.Current;
					b.SetValue("header:name", header[0], f);
					b.SetValue("header:value", header[1], f);
					// Header names are appended to sensitiveurlparams comma-separated, e.g. a then
					// X gives a,X.
					h.Append(h.Length() > 0 ? "," : "").Append(header[0]);
					f++;
				}
			} finally {
				if(headers != null) {
					((IDisposable)headers).Dispose();
				}
			}
			b.Set("sensitiveurlparams", h.ToString());
			// The stored access token is removed and authscheme set to none, so the forwarded
			// headers take the place of the token-based scheme.
			b.Remove("OAuthAccessToken");
			b.Set("authscheme", "none");
		}
		public static string ReadJsonValue(JsonPathReader a, string b) {
			if(a.Exists(b)) {
				a.Select(b);
				// Returns the value unquoted; a missing path yields null, which callers treat like
				// an empty value.
				return KeywordValidator.Unquote(a.GetValue(), true);
			}
			return null;
		}
	}
}
