/*
 * Builds AWS Signature Version 4 Authorization headers and keeps a table of regions for mapping
 * codes, system names and endpoints. ApplySigV4Headers is the entry point: it sets x-amz-date,
 * takes the region and service from the URL, then calls BuildAuthorizationHeader. That method
 * hashes the canonical request, wraps the hash with the credential scope in the string to sign,
 * and signs it with the chained HMAC key from ComputeSignature. The SignedHeaders list and the
 * hashed header lines both come from WithSigningHeaders, so they name the same headers. Every
 * region lookup scans Regions in insertion order and returns the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DataProvider
{
	internal class SigV4Signer
	{
		public static DottedName DefaultRegion;

		/// <summary>
		/// Each entry is (code, system name, domain). Order matters because lookups stop at the
		/// first hit: NORTHERNVIRGINIA maps to us-east-1 rather than external-1, and code
		/// ap-northeast-3 maps to OSAKA-LOCAL.
		/// </summary>
		public static RecordList2<DottedName> Regions;

		static SigV4Signer()
		{
			DefaultRegion = new DottedName("us-east-1", "NORTHERNVIRGINIA", "amazonaws.com");
			Regions = new RecordList2<DottedName>();
			Regions.Add(new DottedName("us-east-2", "OHIO", "amazonaws.com"));
			Regions.Add(DefaultRegion);
			Regions.Add(new DottedName("external-1", "NORTHERNVIRGINIA", "amazonaws.com"));
			Regions.Add(new DottedName("us-west-1", "NORTHERNCALIFORNIA", "amazonaws.com"));
			Regions.Add(new DottedName("us-west-2", "OREGON", "amazonaws.com"));
			Regions.Add(new DottedName("af-south-1", "CAPETOWN", "amazonaws.com"));
			Regions.Add(new DottedName("ap-east-1", "HONGKONG", "amazonaws.com"));
			Regions.Add(new DottedName("ap-south-2", "HYDERABAD", "amazonaws.com"));
			Regions.Add(new DottedName("ap-southeast-3", "JAKARTA", "amazonaws.com"));
			Regions.Add(new DottedName("ap-southeast-5", "MALAYSIA", "amazonaws.com"));
			Regions.Add(new DottedName("ap-southeast-4", "MELBOURNE", "amazonaws.com"));
			Regions.Add(new DottedName("ap-south-1", "MUMBAI", "amazonaws.com"));
			Regions.Add(new DottedName("ap-northeast-3", "OSAKA-LOCAL", "amazonaws.com"));
			Regions.Add(new DottedName("ap-northeast-3", "OSAKA", "amazonaws.com"));
			Regions.Add(new DottedName("ap-northeast-2", "SEOUL", "amazonaws.com"));
			Regions.Add(new DottedName("ap-southeast-1", "SINGAPORE", "amazonaws.com"));
			Regions.Add(new DottedName("ap-southeast-2", "SYDNEY", "amazonaws.com"));
			Regions.Add(new DottedName("ap-northeast-1", "TOKYO", "amazonaws.com"));
			Regions.Add(new DottedName("ca-central-1", "CENTRAL", "amazonaws.com"));
			Regions.Add(new DottedName("ca-west-1", "CALGARY", "amazonaws.com"));
			Regions.Add(new DottedName("eu-central-1", "FRANKFURT", "amazonaws.com"));
			Regions.Add(new DottedName("eu-west-1", "IRELAND", "amazonaws.com"));
			Regions.Add(new DottedName("eu-west-2", "LONDON", "amazonaws.com"));
			Regions.Add(new DottedName("eu-south-1", "MILAN", "amazonaws.com"));
			Regions.Add(new DottedName("eu-west-3", "PARIS", "amazonaws.com"));
			Regions.Add(new DottedName("eu-south-2", "SPAIN", "amazonaws.com"));
			Regions.Add(new DottedName("eu-north-1", "STOCKHOLM", "amazonaws.com"));
			Regions.Add(new DottedName("eu-central-2", "ZURICH", "amazonaws.com"));
			Regions.Add(new DottedName("il-central-1", "TELAVIV", "amazonaws.com"));
			Regions.Add(new DottedName("me-south-1", "BAHRAIN", "amazonaws.com"));
			Regions.Add(new DottedName("me-central-1", "UAE", "amazonaws.com"));
			Regions.Add(new DottedName("sa-east-1", "SAOPAULO", "amazonaws.com"));
			Regions.Add(new DottedName("us-gov-east-1", "GOVCLOUDEAST", "amazonaws.com"));
			Regions.Add(new DottedName("us-gov-west-1", "GOVCLOUDWEST", "amazonaws.com"));
			Regions.Add(new DottedName("cn-north-1", "BEIJING", "amazonaws.com.cn"));
			Regions.Add(new DottedName("cn-northwest-1", "NINGXIA", "amazonaws.com.cn"));
			Regions.Add(new DottedName("us-iso-east-1", "ISOLATEDUSEAST", "c2s.ic.gov"));
			Regions.Add(new DottedName("us-isob-east-1", "ISOLATEDUSEASTB", "sc2s.sgov.gov"));
			Regions.Add(new DottedName("us-iso-west-1", "ISOLATEDUSWEST", "c2s.ic.gov"));
			Regions.Add(new DottedName("eu-isoe-west-1", "ISOLATEDEUWEST", "cloud.adc-e.uk"));
		}

		private SigV4Signer()
		{
		}

		/// <summary>
		/// The result has the form "AWS4-HMAC-SHA256 Credential=&lt;accessKey&gt;/&lt;scope&gt;,
		/// SignedHeaders=&lt;names&gt;, Signature=&lt;sig&gt;". date feeds both the scope and the
		/// string to sign, so it must be the same instant sent as x-amz-date.
		/// </summary>
		public static string BuildAuthorizationHeader(string service, string accessKey, string secretKey, DateTimeParser date, string region, string method, string url, string payload, CookieJar headers)
		{
			SqlBuilder header = new SqlBuilder();
			header.Append("AWS4-HMAC-SHA256");
			header.Append(" Credential=");
			header.Append(accessKey).Append("/");
			header.Append(BuildCredentialScope(service, date, region)).Append(",");
			// Uses the same header set that CreateCanonicalRequestHash builds: host is added and
			// the payload hash is the content hash. This keeps this list equal to the one inside
			// the hashed request.
			header.Append(" SignedHeaders=").Append(BuildSignedHeaders(WithSigningHeaders(headers, url, Sha256Hex(payload))));
			
			string requestHash = CreateRequestDigest(method, url, payload, headers);
			string stringToSign = BuildStringToSign(service, date, region, requestHash);
			string signature = ComputeSignature(service, secretKey, date, region, stringToSign);
			header.Append(", Signature=").Append(signature);
			
			string result = header.ToString();

			return result;
		}

		public static string CreateRequestDigest(string method, string url, string payload, CookieJar headers)
		{
			// A null payloadHash makes the canonical request hash the payload itself.
			string digest = CreateCanonicalRequestHash(method, url, payload, null, headers);

			return digest;
		}

		/// <summary>
		/// The canonical request has six newline-separated parts: the upper-cased method, the path
		/// with one leading slash, the canonical query, the header lines followed by an empty line,
		/// the signed header list, and the content hash. The method returns the SHA-256 of that
		/// text. A non-empty payloadHash is used as the content hash instead of hashing payload.
		/// </summary>
		public static string CreateCanonicalRequestHash(string method, string url, string payload, string payloadHash, CookieJar headers)
		{
			SqlBuilder canonical = new SqlBuilder();
			canonical.Append(method.ToUpper()).Append("\n");
			SslStreamHandler parser = new SslStreamHandler();
			parser.Parse(url);
			string path = parser.GetPathAndQuery();
			string query = "";
			int queryStart = path.IndexOf('?');
			
			// The query is split off only when a '?' exists and has at least one character after
			// it; for "/a?" the '?' stays in the path and the query is empty.
			bool condition = queryStart == -1 || !(queryStart + 1 < path.Length);
			if (!condition)
			{
				query = BuildCanonicalQuery(StringSlicer.Substring(path, queryStart + 1));
				path = StringSlicer.Substring(path, 0, queryStart);
			}
			// Removes one leading slash so the Append below adds exactly one; an empty path
			// becomes "/".
			condition = !(path.IndexOf('/') == 0);
			if (!condition)
			{
				path = StringSlicer.Substring(path, 1);
			}
			canonical.Append("/").Append(path).Append("\n");

			canonical.Append(query).Append("\n");
			
			SqlBuilder canonicalHeaders = new SqlBuilder();
			condition = !StringUtil.IsNullOrEmpty(payloadHash);
			string contentHash;
			if (!condition)
			{
				contentHash = Sha256Hex(payload);
			}
			else
			{
				contentHash = payloadHash;
			}
			CookieJar signingHeaders = WithSigningHeaders(headers, url, contentHash);
			// BuildSignedHeaders reads signingHeaders through the same StringUtil.GetKeys call, so
			// the header lines and the signed list come out in one order.
			string[] keys = StringUtil.GetKeys(signingHeaders);
			for (int index = 0; index < keys.Length; index++)
			{
				string key = keys[index];
				string name = UriEncode(key, true);
				string value = (string)signingHeaders.Get(name);
				// Values are trimmed here, and names are lower-cased when written.
				value = value.Trim();
				canonicalHeaders.Append(name.ToLower()).Append(":").Append(value).Append("\n");
			}
			canonical.Append(canonicalHeaders).Append("\n");
			canonical.Append(BuildSignedHeaders(signingHeaders)).Append("\n");
			canonical.Append(contentHash);
			
			string hash = Sha256Hex(canonical.ToString());

			return hash;
		}

		/// <summary>
		/// Derives the signing key by chaining HMAC-SHA256. The seed "AWS4"+secret keys the date
		/// (yyyyMMdd), that result keys the region, then the service, then "aws4_request", and the
		/// last key signs stringToSign. The date, region and service must be the ones in the
		/// credential scope sent in the header.
		/// </summary>
		public static string ComputeSignature(string service, string secretKey, DateTimeParser date, string region, string stringToSign)
		{
			string key = "AWS4" + secretKey;
			key = Cipher.Hmac(key, date.Format("yyyyMMdd"), "SHA256");
			key = Cipher.Hmac(key, region, "SHA256");
			key = Cipher.Hmac(key, service, "SHA256");
			key = Cipher.Hmac(key, "aws4_request", "SHA256");
			key = Cipher.Hmac(key, stringToSign, "SHA256");
			string signature = StringUtil.GetRawString(UuEncoder.Encode(StringUtil.GetRawBytes(key), 8));

			return signature;
		}

		/// <summary>
		/// Example: service sts and region eu-west-1 give
		/// "&lt;yyyyMMdd&gt;/eu-west-1/sts/aws4_request".
		/// </summary>
		public static string BuildCredentialScope(string service, DateTimeParser date, string region)
		{
			string scope;
			string[] parts = new string[6];
			parts[0] = date.Format("yyyyMMdd");
			parts[1] = "/";
			parts[2] = region;
			parts[3] = "/";
			parts[4] = service;
			parts[5] = "/aws4_request";
			scope = string.Concat(parts);

			return scope;
		}

		/// <summary>
		/// Four lines: the algorithm name, the timestamp from date.Format(""), the credential
		/// scope, and the canonical request hash.
		/// </summary>
		public static string BuildStringToSign(string service, DateTimeParser date, string region, string requestHash)
		{
			string stringToSign;
			string[] parts = new string[6];
			parts[0] = "AWS4-HMAC-SHA256\n";
			parts[1] = date.Format("");
			parts[2] = "\n";
			parts[3] = BuildCredentialScope(service, date, region);
			parts[4] = "\n";
			parts[5] = requestHash;
			stringToSign = string.Concat(parts);

			return stringToSign;
		}

		/// <summary>
		/// Joins lower-cased header names with ';' in GetKeys order; for example host and
		/// x-amz-date give "host;x-amz-date".
		/// </summary>
		public static string BuildSignedHeaders(CookieJar headers)
		{
			SqlBuilder result = new SqlBuilder();
			string[] keys = StringUtil.GetKeys(headers);
			for (int index = 0; index < keys.Length; index++)
			{
				string key = keys[index];
				bool isFirst = result.Length() <= 0;
				if (!isFirst)
				{
					result.Append(";");
				}
				result.Append(key.ToLower());
			}
			string signedHeaders = result.ToString();

			return signedHeaders;
		}

		/// <summary>
		/// Keeps A-Z, a-z, 0-9, '_', '-', '~' and '.' unchanged. '/' becomes %2F only when
		/// encodeSlash is true, and every other character goes through StringUtil.ToPercentEncoded.
		/// For "a/b c" with encodeSlash false the result is "a/b", the encoded space, then "c".
		/// </summary>
		public static string UriEncode(string value, bool encodeSlash)
		{
			SqlBuilder result = new SqlBuilder();
			for (int index = 0; index < value.Length; index++)
			{
				char ch = value[index];
				bool reserved = (ch < 'A' || ch > 'Z') && (ch < 'a' || ch > 'z') && (ch < '0' || ch > '9') && (ch != '_' && ch != '-' && ch != '~') && !(ch == '.');
				if (!reserved)
				{
					result.Append(ch);
				}
				else
				{
					reserved = !(ch == '/');
					if (!reserved)
					{
						result.Append(encodeSlash ? "%2F" : ch.ToString());
					}
					else
					{
						result.Append(StringUtil.ToPercentEncoded((long)ch, 1, false));
					}
				}
			}
			string encoded = result.ToString();

			return encoded;
		}

		/// <summary>
		/// Any exception while hashing is swallowed and "" is returned, so callers never see an
		/// error from here.
		/// </summary>
		public static string Sha256Hex(string text)
		{
			try
			{
				byte[] bytes = StringUtil.GetBytes(text);
				string hash = StringUtil.GetString(UuEncoder.Encode(Cipher.Sha256(bytes), 8));

				return hash;
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// Each pair is split at its first '='; a pair with no '=' gets an empty value. Names and
		/// values are decoded and then re-encoded, so differently escaped input ends in one form.
		/// Values are grouped by name and names are sorted ordinally. A name with several values
		/// emits one pair per value, in ordinal order. Example: "b=2&amp;a=3&amp;b=1" gives
		/// "a=3&amp;b=1&amp;b=2".
		/// </summary>
		public static string BuildCanonicalQuery(string query)
		{
			SqlBuilder result = new SqlBuilder();
			string[] pairs = StringUtil.Split(query, true, '&');
			RecordList2<string> names = new RecordList2<string>();
			ConnectionProperties<string, RecordList2<string>> valuesByName = new ConnectionProperties<string, RecordList2<string>>();

			foreach (string pair in pairs)
			{
				int separator = pair.IndexOf('=');
				bool hasValue = !(separator == -1);
				string rawName;
				string rawValue;
				if (!hasValue)
				{
					rawName = pair;
					rawValue = "";
				}
				else
				{
					rawName = StringSlicer.Substring(pair, 0, pair.IndexOf('='));
					rawValue = StringSlicer.Substring(pair, pair.IndexOf('=') + 1);
				}

				string name = StringUtil.UrlEncode(StringUtil.UrlDecode(rawName), true);
				string value = StringUtil.UrlEncode(StringUtil.UrlDecode(rawValue), true);
				// names holds each distinct name once; a repeated name only adds another value to
				// its list.
				hasValue = !valuesByName.ContainsKey(name);
				if (!hasValue)
				{
					valuesByName.Get(name).Add(value);
				}
				else
				{
					names.Add(name);
					RecordList2<string> values = new RecordList2<string>();
					values.Add(value);
					valuesByName.Put(name, values);
				}
			}
			// Ordinal order compares char codes, so upper-case names sort before lower-case ones
			// ("Z" before "a").
			StringUtil.Sort<string>(names, new SigV4Signer.OrdinalStringComparer());
			bool appended = false;
			for (int index = 0; index < names.Length(); index++)
			{
				string name = names.GetAt(index);
				RecordList2<string> values = valuesByName.Get(name);
				bool several = values.Length() > 1;
				if (several)
				{
					StringUtil.Sort<string>(values, new SigV4Signer.OrdinalStringComparer());
				}
				ItemEnumerator<string> enumerator = values.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						string value = enumerator.Current;
						result.Append(appended ? "&" : "").Append(name).Append("=").Append(value);
						appended = true;
					}
				}
				finally
				{
					bool isNull = enumerator == null;
					if (!isNull)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
			string canonicalQuery = result.ToString();

			return canonicalQuery;
		}

		/// <summary>
		/// Sets host from the URL on a clone of headers. x-amz-content-sha256 is overwritten with
		/// payloadHash only when the caller's headers already have that key; otherwise no
		/// content-hash header is added.
		/// </summary>
		private static CookieJar WithSigningHeaders(CookieJar headers, string url, string payloadHash)
		{
			CookieJar copy = (CookieJar)headers.Clone();
			copy.Set("host", GetHostHeader(url));
			bool missing = !headers.ContainsKey("x-amz-content-sha256");
			if (!missing)
			{
				copy.Set("x-amz-content-sha256", payloadHash);
			}
			CookieJar result = copy;

			return result;
		}

		public static string GetHostHeader(string url)
		{
			try
			{
				UrlParts parts = new UrlParts(url);
				string host = parts.GetHost();
				bool condition = StringUtil.IsNullOrEmpty(host);
				if (!condition)
				{
					condition = parts.IsDefaultPort();
					if (!condition)
					{
						host = host + ":" + parts.GetPort();
					}
				}
				else
				{
					host = parts.GetAuthority();
					condition = !parts.IsDefaultPort();
					if (!condition)
					{
						host = StringUtil.Replace(host, ":" + parts.GetPort(), "");
					}
				}
				string result = host;

				return result;
			}
			catch (Exception ex)
			{
				throw new ParseException(ex);
			}
		}

		public static void ApplySigV4Headers(HttpRequest2 request, string accessKey, string secretKey, string url, string method, string payload)
		{
			bool missing = StringUtil.IsNullOrEmpty(accessKey) || StringUtil.IsNullOrEmpty(secretKey);
			if (!missing)
			{
				DateTimeParser now = DateTimeParser.UtcNow();
				CookieJar headers = new CookieJar();
				headers.Set("x-amz-date", now.Format(""));
				int schemeLength = 0;
				missing = !url.StartsWith("https://");
				if (!missing)
				{
					schemeLength = 8;
				}
				else
				{
					missing = !url.StartsWith("http://");
					if (!missing)
					{
						schemeLength = 7;
					}
					else
					{
						throw new DetailedException("AmazonUtils", "If access key and secret key are set, you must set URI to a valid AWS Service Endpoint. http(s)://<service name>.<region name>.amazonaws.com(/<endpoint>)");
					}
				}
				
				string[] hostParts = StringUtil.SplitOn(StringSlicer.Substring(url, schemeLength), ".");
				missing = hostParts.Length >= 4;
				if (!missing)
				{
					throw new DetailedException("AmazonUtils", "If access key and secret key are set, you must set URI to a valid AWS Service Endpoint. http(s)://<service name>.<region name>.amazonaws.com(/<endpoint>)");
				}
				// The whole URL is searched, not just hostParts, and the first Regions entry whose
				// code and domain both occur in it wins; the example above gives eu-west-1.
				string region = ResolveRegionFromHost(url);
				missing = !(region == null);
				if (!missing)
				{
					throw new DetailedException("AmazonUtils", "Could not discover AWS region from the URL domain. Must end in either amazonaws.com or amazonaws.com.cn.");
				}
				
				// The service is the dotted part just before the region part: sts in the example.
				string service = hostParts[StringUtil.IndexOf(hostParts, region) - 1];
				request.SetAuthorization(BuildAuthorizationHeader(service, accessKey, secretKey, now, region, method, url, payload, headers));
				// After signing, every entry in headers, including x-amz-date, is copied onto the
				// request.
				ConnectionStringEnumerator keys = headers.GetKeyEnumerator();
				while (keys.MoveNext())
				{
					string key = (string)keys.GetCurrent();
					request.SetHeader(key, (string)headers.Get(key));
				}
			}
		}

		public static string GetRegionDomain(string name)
		{
			string code = FindRegionName(name, true);

			return code;
		}

		/// <summary>
		/// Compares name with each system name, ignoring case, and returns that entry's code; for
		/// example ireland gives eu-west-1. With throwIfMissing false, an unknown name returns
		/// null. Otherwise it throws with the list of every system name.
		/// </summary>
		public static string FindRegionName(string name, bool throwIfMissing)
		{
			ItemEnumerator<DottedName> enumerator = Regions.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DottedName region = enumerator.Current;
					bool differs = !StringUtil.EqualsIgnoreCase(region.GetMiddle(), name);
					if (!differs)
					{
						return region.GetFirst();
					}
				}
			}
			finally
			{
				bool isNull = enumerator == null;
				if (!isNull)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			bool noThrow = !throwIfMissing;
			if (!noThrow)
			{
				string code = "";
				string message = "Unknown region [{0}], please select one of the following: [{1}].";
				object[] arguments = new object[2];
				arguments[0] = StringUtil.Coalesce(name, "");
				arguments[1] = ListRegionNames();
				throw LocalizedErrors.CreateError(code, LocalizedErrors.FormatMessage(message, arguments), new object[0]);
			}
			
			return null;
		}

		/// <summary>
		/// The reverse of FindRegionName: a code goes in, a system name comes out. A null or empty
		/// code gives the default region's name, NORTHERNVIRGINIA. An unknown code gives "", which
		/// StsCredentialsBase.ResolveRegion uses to tell codes apart from names.
		/// </summary>
		public static string GetRegionSystemName(string code)
		{
			bool hasCode = !StringUtil.IsNullOrEmpty(code);
			string name;
			if (!hasCode)
			{
				name = DefaultRegion.GetMiddle();
			}
			else
			{
				ItemEnumerator<DottedName> enumerator = Regions.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						DottedName region = enumerator.Current;
						bool differs = !StringUtil.EqualsIgnoreCase(region.GetFirst(), code);
						if (!differs)
						{
							return region.GetMiddle();
						}
					}
				}
				finally
				{
					bool isNull = enumerator == null;
					if (!isNull)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
				name = "";
			}
			
			return name;
		}

		/// <summary>
		/// Returns the code of the first entry whose code and domain both appear in host. Returns
		/// null for an empty host or when nothing matches.
		/// </summary>
		public static string ResolveRegionFromHost(string host)
		{
			bool empty = StringUtil.IsNullOrEmpty(host);
			if (!empty)
			{
				ItemEnumerator<DottedName> enumerator = Regions.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						DottedName region = enumerator.Current;
						bool differs = !StringUtil.Contains(host, region.GetFirst(), true) || !StringUtil.Contains(host, region.GetLast(), true);
						if (!differs)
						{
							return region.GetFirst();
						}
					}
				}
				finally
				{
					bool isNull = enumerator == null;
					if (!isNull)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Accepts either a code or a system name, ignoring case, and returns that entry's combined
		/// value. Null or empty input gives the default region's value, and unknown input throws
		/// with the list of names.
		/// </summary>
		public static string GetRegionEndpoint(string regionName)
		{
			bool hasName = !StringUtil.IsNullOrEmpty(regionName);
			string endpoint;
			if (!hasName)
			{
				endpoint = DefaultRegion.GetCombined();
			}
			else
			{
				ItemEnumerator<DottedName> enumerator = Regions.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						DottedName region = enumerator.Current;
						bool differs = !StringUtil.EqualsIgnoreCase(region.GetFirst(), regionName) && !StringUtil.EqualsIgnoreCase(region.GetMiddle(), regionName);
						if (!differs)
						{
							return region.GetCombined();
						}
					}
				}
				finally
				{
					bool isNull = enumerator == null;
					if (!isNull)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
				string code = "";
				string message = "Unknown region [{0}], please select one of the following: [{1}].";
				object[] arguments = new object[2];
				arguments[0] = regionName;
				arguments[1] = ListRegionNames();
				throw LocalizedErrors.CreateError(code, LocalizedErrors.FormatMessage(message, arguments), new object[0]);
			}
			
			return endpoint;
		}

		/// <summary>
		/// Joins every system name with ", " for error messages; NORTHERNVIRGINIA appears twice.
		/// </summary>
		private static string ListRegionNames()
		{
			SqlBuilder result = new SqlBuilder();
			ItemEnumerator<DottedName> enumerator = Regions.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DottedName region = enumerator.Current;
					bool isFirst = result.Length() <= 0;
					if (!isFirst)
					{
						result.Append(", ");
					}
					result.Append(region.GetMiddle());
				}
			}
			finally
			{
				bool isNull = enumerator == null;
				if (!isNull)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			string names = result.ToString();

			return names;
		}

		/// <summary>
		/// Sorting uses only char codes, so the culture setting has no effect.
		/// </summary>
		private sealed class OrdinalStringComparer : System.Collections.Generic.IComparer<string>
		{
			public int Compare(string left, string right)
			{
				int result = string.CompareOrdinal(left, right);

				return result;
			}
		}
	}
}
