/*
 * Builds AWS Signature Version 4 values and requests temporary credentials from STS.
 * BuildAuthorizationHeader hashes the body, builds and hashes the canonical request, forms the
 * string to sign over the credential scope and runs the HMAC key chain. The Regions table backs
 * region-name lookups and the STS host suffix. In StsCredentialsRequest, InitializeRequest sets
 * request, the region and requestDate; PostAndRead sends the call and can have ParseCredentials
 * fill the credential fields from a JSON or XML reply.
 */
namespace Archiving
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Net.Security;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;

	internal class SigV4Signer
	{
		/// <summary>
		/// The same instance is also added to Regions, second, and is the fallback of GetSystemName
		/// and GetDnsSuffix when StringUtil.lS holds for their input.
		/// </summary>
		public static RegionEndpoint DefaultRegion = new RegionEndpoint("us-east-1", "NORTHERNVIRGINIA", "amazonaws.com");

		/// <summary>
		/// Lookups scan this list in insertion order and return the first match, so order matters
		/// where values repeat: the us-east-1 and external-1 entries both use NORTHERNVIRGINIA, and
		/// two entries use ap-northeast-3.
		/// </summary>
		public static ItemList2<RegionEndpoint> Regions = new ItemList2<RegionEndpoint>();

		static SigV4Signer()
		{
			Regions.Add(new RegionEndpoint("us-east-2", "OHIO", "amazonaws.com"));
			Regions.Add(DefaultRegion);
			Regions.Add(new RegionEndpoint("external-1", "NORTHERNVIRGINIA", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("us-west-1", "NORTHERNCALIFORNIA", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("us-west-2", "OREGON", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("af-south-1", "CAPETOWN", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-east-1", "HONGKONG", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-south-2", "HYDERABAD", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-southeast-3", "JAKARTA", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-southeast-5", "MALAYSIA", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-southeast-4", "MELBOURNE", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-south-1", "MUMBAI", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-northeast-3", "OSAKA-LOCAL", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-northeast-3", "OSAKA", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-northeast-2", "SEOUL", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-southeast-1", "SINGAPORE", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-southeast-2", "SYDNEY", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-southeast-7", "THAILAND", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ap-northeast-1", "TOKYO", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ca-central-1", "CENTRAL", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("ca-west-1", "CALGARY", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-central-1", "FRANKFURT", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-west-1", "IRELAND", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-west-2", "LONDON", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-south-1", "MILAN", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-west-3", "PARIS", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-south-2", "SPAIN", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-north-1", "STOCKHOLM", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("eu-central-2", "ZURICH", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("il-central-1", "TELAVIV", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("mx-central-1", "MEXICOCENTRAL", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("me-south-1", "BAHRAIN", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("me-central-1", "UAE", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("sa-east-1", "SAOPAULO", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("us-gov-east-1", "GOVCLOUDEAST", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("us-gov-west-1", "GOVCLOUDWEST", "amazonaws.com"));
			Regions.Add(new RegionEndpoint("cn-north-1", "BEIJING", "amazonaws.com.cn"));
			Regions.Add(new RegionEndpoint("cn-northwest-1", "NINGXIA", "amazonaws.com.cn"));
			Regions.Add(new RegionEndpoint("us-iso-east-1", "ISOLATEDUSEAST", "c2s.ic.gov"));
			Regions.Add(new RegionEndpoint("us-isob-east-1", "ISOLATEDUSEASTB", "sc2s.sgov.gov"));
			Regions.Add(new RegionEndpoint("us-isof-east-1", "ISOLATEDUSEASTF", "csp.hci.ic.gov"));
			Regions.Add(new RegionEndpoint("us-isof-south-1", "ISOLATEDUSSOUTHF", "csp.hci.ic.gov"));
			Regions.Add(new RegionEndpoint("us-iso-west-1", "ISOLATEDUSWEST", "c2s.ic.gov"));
			Regions.Add(new RegionEndpoint("eu-isoe-west-1", "ISOLATEDEUWEST", "cloud.adc-e.uk"));
		}

		#region Constructor

		private SigV4Signer()
		{
		}
		#endregion

		// https://docs.aws.amazon.com/general/latest/gr/sigv4-calculate-signature.html
		public static string BuildAuthorizationHeader(string a, string c, string d, DateTimeValue f, string g, string h, string j, string m, ConnectionSettings n)
		{
			// Result has the form 'AWS4-HMAC-SHA256 Credential=c/scope, SignedHeaders=...,
			// Signature=...'. Here a and g fill the scope, d is the secret fed to the key chain, h
			// is the method, j the URI, m the body and n the base headers.
			HtmlWriter b = new HtmlWriter();
			// AWS v4-HMAC-SHA256 followed by a space
			b.pF("AWS4-HMAC-SHA256");
			b.pF(" Credential=");
			// Credential 시작
			b.pF(c).pF("/");
			b.pF(BuildCredentialScope(a, f, g)).pF(",");
			// SignedHeaders 시작
			b.pF(" SignedHeaders=").pF(BuildSignedHeaders(AddSigningHeaders(n, j, HashPayload(m))));

			// The 4-argument overload hashes m again and builds the same header set through
			// AddSigningHeaders(n, j, hash), so SignedHeaders above matches the list inside the
			// canonical request.
			string d2 = BuildCanonicalRequest(h, j, m, n);
			string str = BuildStringToSign(a, f, g, d2);
			// d2 is already the hash of the canonical request, and the last HMAC in
			// DeriveSigningKey is taken over str, so str3 is the signature itself.
			string str3 = DeriveSigningKey(a, d, f, g, str);

			// signature 시작
			b.pF(", Signature=").pF(str3);

			string v = b.ToString();

			return v;
		}

		public static string BuildCanonicalRequest(string a, string c, string d, ConnectionSettings f)
		{
			string v = BuildCanonicalRequest(a, c, d, null, f);
			return v;
		}

		public static string BuildCanonicalRequest(string a, string c, string d, string f, ConnectionSettings g)
		{
			// Returns HashPayload of the canonical request, not its text. The text is method,
			// path, query, header lines, a blank line, signed header names and payload hash,
			// separated by newlines.
			HtmlWriter b = new HtmlWriter();

			// Add the method
			b.pF(a.ToUpper()).pF("\n");

			// Add the canonical path
			SessionSettings2 h = new SessionSettings2();
			h.SetServerName(c);
			string vl = h.GetCharsetName();
			string canonicalQueryStr = "";

			// The URI is split at its first '?' only when at least one character follows it. For
			// example, 'bucket/key?acl' gives path 'bucket/key' and query text 'acl' for
			// BuildCanonicalQuery.
			int d2 = vl.IndexOf('?');
			if (d2 != -1 && d2 + 1 < vl.Length)
			{
				// Add the canonical query string, if the URI has one
				canonicalQueryStr = BuildCanonicalQuery(StringHelper.e(vl, d2 + 1));
				vl = StringHelper.b(vl, 0, d2);
			}

			// One leading slash is dropped here and one is put back below, so 'a/b' and '/a/b'
			// both give the path '/a/b'.
			if (vl.IndexOf('/') == 0)
			{
				vl = StringHelper.e(vl, 1);
			}

			b.pF("/").pF(vl).pF("\n"); // canonicalPath
			b.pF(canonicalQueryStr).pF("\n"); // canonicalQueryStr

			// Add the canonical headers
			HtmlWriter c2 = new HtmlWriter();

			string contentSha256 = null;
			// f lets a caller pass a ready payload hash. When StringUtil.lS is true for it, as the
			// 4-argument overload's null f leads here, the body d is hashed instead.
			if (StringUtil.lS(f))
			{
				contentSha256 = HashPayload(d);
			}
			else
			{
				contentSha256 = f;
			}

			ConnectionSettings headers = AddSigningHeaders(g, c, contentSha256);

			// Each header becomes a 'name:value' line, with the name lowercased and the value
			// trimmed. StringUtil.Tk supplies the same order that BuildSignedHeaders uses, which
			// keeps the two lists aligned.
			foreach (string str in StringUtil.Tk(headers))
			{
				string lower = EncodeUriComponent(str, true);
				string str2 = (string)headers.O(lower);
				str2 = str2.Trim();

				c2.pF(lower.ToLower()).pF(":").pF(str2).pF("\n");
			}
			// The extra newline after the header block gives the blank line that ends the
			// canonical headers.
			b.pF(c2).pF("\n"); // header

			// Add the signed headers
			b.pF(BuildSignedHeaders(headers)).pF("\n");

			// Add the payload hash
			b.pF(contentSha256);

			string result = HashPayload(b.ToString());
			return result;
		}

		public static string DeriveSigningKey(string a, string c, DateTimeValue d, string f, string g)
		{
			// HMAC chain seeded with 'AWS4' plus the secret c. The date as yyyyMMdd, region f,
			// service a and 'aws4_request' give the signing key, and the last step signs g with
			// it.
			string value = "AWS4" + c;
			value = CryptoHelper.ComputeHmacString(value, d.Rk("yyyyMMdd"), "SHA256");
			value = CryptoHelper.ComputeHmacString(value, f, "SHA256");
			value = CryptoHelper.ComputeHmacString(value, a, "SHA256");
			value = CryptoHelper.ComputeHmacString(value, "aws4_request", "SHA256");
			value = CryptoHelper.ComputeHmacString(value, g, "SHA256");
			string result = StringUtil.BR(ByteUtil.n(StringUtil.Bk(value), 8));
			return result;
		}

		public static string BuildCredentialScope(string a, DateTimeValue c, string d)
		{
			string result;
			// For example, d 'us-east-1' and a 'sts' give '<yyyyMMdd>/us-east-1/sts/aws4_request'.
			// BuildStringToSign and the Credential field repeat this exact text.
			result = c.Rk("yyyyMMdd") + "/" + d + "/" + a + "/aws4_request";
			return result;
		}

		public static string BuildStringToSign(string a, DateTimeValue c, string d, string f)
		{
			string result;
			// Four newline-separated lines: the algorithm, the timestamp from c.Rk(""), the scope
			// and the canonical-request hash f. InitializeRequest writes x-amz-date with the same
			// Rk("") call, so a signature over requestDate matches that header.
			result = "AWS4-HMAC-SHA256\n" + c.Rk("") + "\n" + BuildCredentialScope(a, c, d) + "\n" + f;
			return result;
		}

		public static string BuildSignedHeaders(ConnectionSettings a)
		{
			HtmlWriter c = new HtmlWriter();
			// Names are lowercased in StringUtil.Tk order, and a ';' goes before each name once
			// c.al() is positive. For example, host and x-amz-date give 'host;x-amz-date'.
			foreach (string str in StringUtil.Tk(a))
			{
				if (c.al() > 0)
				{
					c.pF(";");
				}
				c.pF(str.ToLower());
			}

			string result = c.ToString();
			return result;
		}

		public static string EncodeUriComponent(string a, bool c)
		{
			HtmlWriter c2 = new HtmlWriter();
			for (int i = 0; i < a.Length; i++)
			{
				char c3 = a[i];

				// Unreserved characters A-Z, a-z, 0-9, '_', '-', '~' and '.' pass unchanged. Every
				// other UTF-16 char except '/' goes to StringUtil.WN as its numeric code.
				if (
					((c3 >= 'A') && (c3 <= 'Z'))
					|| ((c3 >= 'a') && (c3 <= 'z'))
					|| ((c3 >= '0') && (c3 <= '9'))
					|| (c3 == '_')
					|| (c3 == '-')
					|| (c3 == '~')
					|| (c3 == '.'))
				{
					c2.pF(c3);
					continue;
				}

				// With c true, 'a/b' gives 'a%2Fb'; with c false it stays 'a/b', which keeps path
				// separators in place.
				if (c3 == '/')
				{
					c2.pF(c ? "%2F" : c3 + "");
					continue;
				}

				c2.pF(StringUtil.WN((long)c3, 1, false));
			}

			string result = c2.ToString();
			return result;
		}

		public static string HashPayload(string a)
		{
			string result;
			// Any exception from the conversion or hashing makes the result the empty string, and
			// the caller gets no error.
			try
			{
				byte[] inputBytes = StringUtil.Bh(a);
				result = StringUtil.Sm(ByteUtil.n(CryptoHelper.Sha256Hash(inputBytes), 8));
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public static string BuildCanonicalQuery(string a)
		{
			HtmlWriter a2 = new HtmlWriter();
			// Each '&'-separated part is split at its first '='. A part with no '=' gets an empty
			// value, so 'acl' is written back as 'acl='.
			string[] array = StringUtil.Wk(a, true, '&');

			// parse the parameters
			ItemList2<string> a3 = new ItemList2<string>();
			KeyedStore<string, ItemList2<string>> a4 = new KeyedStore<string, ItemList2<string>>();

			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string text = array2[i];
				int num = text.IndexOf('=');
				string str;
				string str2;
				if (num == -1)
				{
					str = text;
					str2 = "";
				}
				else
				{
					str = StringHelper.b(text, 0, text.IndexOf('='));
					str2 = StringHelper.e(text, text.IndexOf('=') + 1);
				}

				// Both name and value pass through StringUtil.lN and then StringUtil.Wx(...,
				// true), so grouping and sorting see the re-encoded forms.
				string text2 = StringUtil.Wx(StringUtil.lN(str), true);
				string text3 = StringUtil.Wx(StringUtil.lN(str2), true);
				// A repeated name keeps one entry in a3 and collects all its values in a4. a3
				// keeps first-seen order until the sort.
				if (a4.ContainsKey(text2))
				{
					a4.e(text2).Add(text3);
				}
				else
				{
					a3.Add(text2);
					ItemList2<string> a5 = new ItemList2<string>();
					a5.Add(text3);
					a4.e(text2, a5);
				}
			}

			// sort the parameters
			StringUtil.lD<string>(a3, new OrdinalComparer());

			// reconstruct them in a sorted order
			bool flag = false;

			// Ordinal order puts uppercase before lowercase. If encoding leaves 'b=2&a=1&b=1'
			// unchanged, it becomes 'a=1&b=1&b=2', since a name's values are also sorted when it
			// has more than one.
			for (int i = 0; i < a3.GetLength(); i++)
			{
				string text = a3.GetItem(i);
				ItemList2<string> a5 = a4.e(text);
				if (a5.GetLength() > 1)
				{
					StringUtil.lD<string>(a5, new OrdinalComparer());
				}
				ItemEnumerator<string> e = a5.GetEnumerator();
				try
				{
					while (e.MoveNext())
					{
						string b = e.Current;
						a2.pF(flag ? "&" : "").pF(text).pF("=").pF(b);
						flag = true;
					}
				}
				finally
				{
					if (e != null)
					{
						((IDisposable)e).Dispose();
					}
				}
			}

			string result = a2.ToString();
			return result;
		}

		private static ConnectionSettings AddSigningHeaders(ConnectionSettings a, string c, string d)
		{
			// host is always set from GetHostHeader(c). x-amz-content-sha256 is replaced by d only
			// when a already has that key, so this method never adds it.
			ConnectionSettings b = (ConnectionSettings)a.Clone();

			// set HOST
			b.V("host", GetHostHeader(c));

			// set SHA256
			if (a.ContainsKey("x-amz-content-sha256"))
			{
				b.V("x-amz-content-sha256", d);
			}
			return b;
		}

		// Static method to stringfy the endpoint.
		public static string GetHostHeader(string a)
		{
			string result;
			try
			{
				UriInfo b = new UriInfo(a);
				string text = b.GetHost();
				if (!StringUtil.lS(text))
				{
					if (!b.HasDefaultPort())
					{
						text = text + ":" + b.GetPort();
					}
				}
				else
				{
					text = b.GetAuthority();
					if (b.HasDefaultPort())
					{
						text = StringUtil.WE(text, ":" + b.GetPort(), "");
					}
				}
				result = text;
			}
			catch (Exception ex)
			{
				// Any failure, parsing included, surfaces wrapped with ErrorCode.InvalidUrl.
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.InvalidUrl);
			}

			return result;
		}

		public static string ResolveRegion(string a)
		{
			string v = ResolveRegion(a, true);
			return v;
		}

		public static string ResolveRegion(string a, bool c)
		{
			// Compares a with each entry's j() through StringUtil.Nu and returns that entry's I().
			// An unmatched name gives null when c is false, and throws a message listing
			// GetRegionNames when c is true.
			foreach (RegionEndpoint eag in Regions)
			{
				if (!StringUtil.Nu(eag.j(), a))
				{
					continue;
				}

				return eag.I();
			}

			if (c)
			{
				throw CredentialException.BR("Unknown region [{0}], please select one of the following: [{1}].", StringUtil.No(a, ""), GetRegionNames());
			}

			return null;
		}

		public static string GetSystemName(string a)
		{
			// The reverse lookup of ResolveRegion: it matches a against I() and returns j(). No
			// match gives "", which GetRegion relies on.
			if (StringUtil.lS(a))
			{
				return DefaultRegion.j();
			}
			foreach (RegionEndpoint eag in Regions)
			{
				if (!StringUtil.Nu(eag.I(), a))
				{
					continue;
				}

				return eag.j();
			}
			return "";
		}

		public static string FindRegionByDomain(string a)
		{
			if (!StringUtil.lS(a))
			{
				foreach (RegionEndpoint eag in Regions)
				{
					// Returns the first entry for which StringUtil.@do holds for a against both
					// its I() and its c(). Null comes back when no entry qualifies or when
					// StringUtil.lS holds for a.
					if (!StringUtil.@do(a, eag.I(), true) || !StringUtil.@do(a, eag.c(), true))
					{
						continue;
					}

					return eag.I();
				}
			}
			return null;
		}

		public static string GetDnsSuffix(string a)
		{
			if (StringUtil.lS(a))
			{
				return DefaultRegion.O();
			}
			foreach (RegionEndpoint eag in Regions)
			{
				// Accepts either form, matching a against I() or j(). An unmatched value throws
				// rather than returning null.
				if (!StringUtil.Nu(eag.I(), a) && !StringUtil.Nu(eag.j(), a))
				{
					continue;
				}

				return eag.O();
			}

			throw CredentialException.BR("Unknown region [{0}], please select one of the following: [{1}].", a, GetRegionNames());
		}

		private static string GetRegionNames()
		{
			// The j() values of all entries, comma-separated in list order, used in the
			// unknown-region messages.
			HtmlWriter a = new HtmlWriter();
			foreach (RegionEndpoint eag in Regions)
			{
				if (a.al() > 0)
				{
					a.pF(", ");
				}
				a.pF(eag.j());
			}
			string result = a.ToString();
			return result;
		}

		// Inner String List Comparer
		private sealed class OrdinalComparer : IComparer<string>
		{
			public int Compare(string alo, string alp)
			{
				// string.CompareOrdinal compares UTF-16 code units without culture rules, so the
				// sort order is the same on every machine.
				int result = string.CompareOrdinal(alo, alp);
				return result;
			}
		}
	}

	internal abstract class StsCredentialsRequest
	{
		/// <summary>
		/// Set by SetSessionName. When StringUtil.lS holds for it, ParseCredentials reads JSON;
		/// otherwise it builds the XML element path from it.
		/// </summary>
		private string actionName;
		protected internal string accessKeyId;
		protected internal string secretAccessKey;
		protected internal string sessionToken;
		protected internal string expiration;

		///<param name="p0">Connection</param>
		///<param name="p1">Configuration props</param>
		public abstract void PrepareRequest(EvdeFenConnection p0, IConfigSource p1);

		///<param name="accountProperties">Connection</param>
		///<param name="networkConfigProps">Configuration props</param>
		public void InitializeRequest(EvdeFenConnection accountProperties, IConfigSource networkConfigProps)
		{
			// request is created before ApplyCommonHeaders configures it, and the region is
			// resolved before it selects the endpoint passed to request.aY.
			IConfigSource headers = ConnectionFactory2.CreateConnection();
			StringUtil.WB(headers, RequestHeaders.m, RequestHeaders.R);

			request = new ResponseSettings(networkConfigProps, accountProperties.GetTracer());
			request.V("application/xml");
			request.Pj("application/x-www-form-urlencoded; charset=utf-8");
			request.PN(headers);

			this.ApplyCommonHeaders(request);

			// payloadHash receives the region text from GetRegion, passed through StringUtil.No
			// with "", and that text selects the STS host suffix.
			payloadHash = StringUtil.No(GetRegion(networkConfigProps), "");
			request.aY(GetStsEndpoint(networkConfigProps, payloadHash));

			// requestDate is captured once. Its Rk("") text fills x-amz-date, and SigV4 needs the
			// same instant in the scope and string to sign.
			requestDate = DateTimeValue.j();
			request.r("x-amz-date", requestDate.Rk(""));
		}

		///<param name="requestOptions">Request Options</param>
		public void ApplyCommonHeaders(ResponseSettings requestOptions)
		{
			requestOptions.PL(true);
			requestOptions.PX(true);
			requestOptions.VV().Add("AccessKeyId");
			requestOptions.VV().Add("SecretAccessKey");
			requestOptions.VV().Add("SessionToken");
		}

		///<param name="requestOptions">Request Options</param>
		///<param name="method">Method</param>
		///<param name="body">Request body</param>
		///<param name="query_params_and_value_pairs">Query parameter and value pairs</param>
		///<param name="returnResponseFormat">Parse the credentials from the response</param>
		public string PostAndRead(ResponseSettings requestOptions, string method, string body, ItemList2<string> query_params_and_value_pairs, bool returnResponseFormat)
		{
			HttpRequestHandler wF = null;
			string result;
			try
			{
				wF = new HttpRequestHandler(requestOptions);
				if (!StringUtil.lS(body))
				{
					wF.SetRequestBodyText(body);
				}
				if (query_params_and_value_pairs != null)
				{
					// The list is read as flat name/value pairs at indexes i and i+1. A pair whose
					// value makes StringUtil.lS true is left out of the form.
					for (int i = 0; i < query_params_and_value_pairs.GetLength(); i += 2)
					{
						string bjN = query_params_and_value_pairs.GetItem(i);
						string text = query_params_and_value_pairs.GetItem(i + 1);
						if (!StringUtil.lS(text))
						{
							wF.AddFormField(bjN, text);
						}
					}
				}
				string message = new HttpCaller().f(wF, StringUtil.No(method, "POST"));
				// A parse error propagates, so the response text is returned only when it parsed
				// or when parsing was not requested.
				if (returnResponseFormat)
				{
					ParseCredentials(message);
				}
				result = message;
			}
			finally
			{
				// ResetState runs on the handler even when sending or parsing throws.
				if (wF != null)
				{
					wF.ResetState();
				}
			}
			return result;
		}

		private void ParseCredentials(string response)
		{
			if (StringUtil.lS(actionName))
			{
				JsonParserAdapter fV = new JsonParserAdapter();
				fV.SetEnabled(true);
				fV.SetValue(response);
				fV.ResetState();
				string m = "/json/";
				// A JSON body with both Code and Message is treated as an error reply. It is
				// thrown, with Code as the exception.code detail, before any credential is read.
				if (fV.HasProperty(m + "Code") && fV.HasProperty(m + "Message"))
				{
					string aBp = ReadValue(fV, m + "Code", null);
					string aC = ReadValue(fV, m + "Message", null);
					throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage(aC).AddDetailIfNotNull("exception.code", aBp).Build());
				}
				// Fields are assigned one at a time, so a throw on a later missing value leaves
				// earlier fields already updated from this response.
				accessKeyId = ReadValue(fV, m + "AccessKeyId", "Unable to retrieve the AccessKeyID.");
				secretAccessKey = ReadValue(fV, m + "SecretAccessKey", "Unable to retrieve the SecretAccessKey.");
				expiration = ReadValue(fV, m + "Expiration", "Unable to retrieve the Expiration time.");
				// SessionToken is tried first and Token is the fallback through StringUtil.No.
				// Both reads pass a null message, so the check below raises the error.
				sessionToken = StringUtil.No(ReadValue(fV, m + "SessionToken", null), ReadValue(fV, m + "Token", null));
				if (StringUtil.lS(sessionToken))
				{
					throw CredentialException.Bk("Unable to retrieve the SessionToken.");
				}
				return;
			}
			InterchangeReader tMz = new InterchangeReader();
			tMz.SetTrimEnabled(true);
			tMz.RemoveKey(response);
			// For example, actionName 'AssumeRole' gives
			// '/AssumeRoleResponse/AssumeRoleResult/Credentials/AccessKeyId'. All four values are
			// required on this path, SessionToken included.
			string m2 = "/" + actionName + "Response/" + actionName + "Result/Credentials/";
			accessKeyId = ReadValue(tMz, m2 + "AccessKeyId", "Unable to retrieve the AccessKeyID.");
			secretAccessKey = ReadValue(tMz, m2 + "SecretAccessKey", "Unable to retrieve the SecretAccessKey.");
			sessionToken = ReadValue(tMz, m2 + "SessionToken", "Unable to retrieve the SessionToken.");
			expiration = ReadValue(tMz, m2 + "Expiration", "Unable to retrieve the Expiration time.");
		}

		private static string ReadValue(object value, string path, string message)
		{
			// When the path is present, the reader is positioned on it and the text is returned
			// through StringUtil.WR(..., true). A missing path, or any other object type, throws
			// with message unless StringUtil.lS holds for it; in that case "" is returned.
			if (value is InterchangeReader)
			{
				InterchangeReader tMz = (InterchangeReader)value;
				if (tMz.IsPresent(path))
				{
					tMz.SetDelimiter(path);
					return StringUtil.WR(tMz.GetQuoteChar(), true);
				}
			}
			else if (value is JsonParserAdapter)
			{
				JsonParserAdapter fV = (JsonParserAdapter)value;
				if (fV.HasProperty(path))
				{
					fV.SetCurrentTag(path);
					return StringUtil.WR(fV.GetErrorText(), true);
				}
			}
			if (!StringUtil.lS(message))
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage(message).Build());
			}
			return "";
		}

		public static string GetRegion(IConfigSource a)
		{
			string text = a.pi("Region");
			// A value matching some entry's I() is kept as given. Otherwise it goes to
			// ResolveRegion, which turns a j() match into I() or throws.
			if (StringUtil.lS(SigV4Signer.GetSystemName(text)))
			{
				text = SigV4Signer.ResolveRegion(text);
			}
			return text;
		}

		public static string GetStsEndpoint(IConfigSource a, string d)
		{
			// GetDnsSuffix(d) is evaluated before StringUtil.No chooses between the
			// STSEndpointOverride setting and the built URL. An unknown region therefore throws
			// even when an override is set.
			string result = StringUtil.No(a.pi("STSEndpointOverride"), "https://sts." + SigV4Signer.GetDnsSuffix(d) + "/");
			return result;
		}

		///<param name="p0">Network config properties</param>
		public static string GenerateSessionName(IConfigSource p0)
		{
			string text = StringUtil.No(p0.pi("_role_session_name"), "EvdeFen_" + StringUtil.WE());
			return text;
		}

		public void SetSessionName(string name)
		{
			this.actionName = name;
		}

		public string GetAccessKeyId()
		{
			string result = this.accessKeyId;
			return result;
		}

		public string GetSecretAccessKey()
		{
			string result = this.secretAccessKey;
			return result;
		}

		public string GetSessionToken()
		{
			string result = this.sessionToken;
			return result;
		}

		public string GetExpiration()
		{
			string result = this.expiration;
			return result;
		}

		#region Properties

		/// <summary>
		/// Set by InitializeRequest: payloadHash holds the resolved region text, requestDate the
		/// x-amz-date time and request the configured options.
		/// </summary>
		protected internal string payloadHash;
		protected internal DateTimeValue requestDate;
		protected internal ResponseSettings request;
		#endregion
	}
}
