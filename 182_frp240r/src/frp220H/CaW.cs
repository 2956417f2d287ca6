/*
 * Builds and signs Amazon S3 requests with AWS Signature Version 4 and turns S3 error replies into
 * exceptions. Callers pick the host with E and the timestamps with a, then set every header, and
 * only after that call m, which reads those headers back to sign them. The static region table V
 * is filled on the first call to k(string).
 */
using frp220H;
using frp220H;
using frp220H;
using System;
using System.Net.Security;
using System.Globalization;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Media;
using System.Management;

namespace frp220H
{
	internal sealed class Caw
	{
		private static string s3Host = "s3.amazonaws.com";
		public static GMw<string, string> V;
		/// <summary>
		/// Maps a region name to its code: Oregon upper-cases to OREGON and yields us-west-2. The
		/// keys hold no spaces, so "Northern Virginia" misses the table. On a miss the argument is
		/// returned exactly as given, not upper-cased.
		/// </summary>
		public static string k(string region)
		{
			string upperRegion = region.ToUpper();
			string code, result;
			bool check = !(Caw.V == null);
			if (!check)
			{
				Caw.V = new GMw<string, string>();
				Caw.V.wh("OHIO", "us-east-2");
				Caw.V.wh("NORTHERNVIRGINIA", "us-east-1");
				Caw.V.wh("NORTHERNCALIFORNIA", "us-west-1");
				Caw.V.wh("OREGON", "us-west-2");
				Caw.V.wh("CAPETOWN", "af-south-1");
				Caw.V.wh("HONGKONG", "ap-east-1");
				Caw.V.wh("MUMBAI", "ap-south-1");
				Caw.V.wh("OSAKA", "ap-northeast-3");
				Caw.V.wh("SEOUL", "ap-northeast-2");
				Caw.V.wh("SINGAPORE", "ap-southeast-1");
				Caw.V.wh("SYDNEY", "ap-southeast-2");
				Caw.V.wh("TOKYO", "ap-northeast-1");
				Caw.V.wh("CENTRAL", "ca-central-1");
				Caw.V.wh("BEIJING", "cn-north-1");
				Caw.V.wh("NINGXIA", "cn-northwest-1");
				Caw.V.wh("FRANKFURT", "eu-central-1");
				Caw.V.wh("IRELAND", "eu-west-1");
				Caw.V.wh("LONDON", "eu-west-2");
				Caw.V.wh("MILAN", "eu-south-1");
				Caw.V.wh("PARIS", "eu-west-3");
				Caw.V.wh("STOCKHOLM", "eu-north-1");
				Caw.V.wh("BAHRAIN", "me-south-1");
				Caw.V.wh("SAOPAULO", "sa-east-1");
				Caw.V.wh("GOVCLOUDEAST", "us-gov-east-1");
				Caw.V.wh("GOVCLOUDWEST", "us-gov-west-1");
			}
			code = Caw.V.d(upperRegion);
			check = kN.YB(code);
			if (!check)
			{
				result = code;
			}
			else
			{
				result = region;
			}
			return result;
		}
		/// <summary>
		/// With virtualHosted true, a bucket named logs gives logs.s3.amazonaws.com. With false it
		/// gives s3.amazonaws.com/logs, so the object key then follows the bucket in the path.
		/// </summary>
		public static string E(bool virtualHosted, string bucket)
		{
			string result;
			bool pathStyle = !virtualHosted;
			GiQ builder = new GiQ();
			if (!pathStyle)
			{
				builder.Yu(bucket).Yu(".").Yu(Caw.s3Host);
			}
			else
			{
				builder.Yu(Caw.s3Host).Yu("/").Yu(bucket);
			}
			result = builder.ToString();
			return result;
		}
		/// <summary>
		/// One UtcNow reading feeds both strings, so they agree. Element 0, in yyyyMMddTHHmmssZ
		/// form, goes to x-amz-date, to the string to sign and, by its first eight characters, to
		/// the scope. Element 1 is the RFC 1123 form sent as the Date header.
		/// </summary>
		public static string[] a()
		{
			string[] stamps = new string[2];
			DateTime now = DateTime.UtcNow;
			stamps[0] = now.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
			stamps[1] = now.ToString("R");
			return stamps;
		}
		/// <summary>
		/// Every header already on the request, plus host taken from kN.N on the URL, is signed and
		/// listed in SignedHeaders, so a header added after this call stays unsigned. The region
		/// argument must already be a code because it enters the scope verbatim.
		/// </summary>
		public static string m(string method, string resource, string region, string secretKey, string accessKey, string payloadHash, string[] timestamps, CN request)
		{
			GiQ signedHeaders = new GiQ();
			string url = request.Sq();
			Gll headers = Caw.j(request.yR());
			headers.a("host", kN.N(url));
			string[] headerNames = kN.B(headers);
			for (int i = 0; i < headerNames.Length; )
			{
				bool notFirst = i > 0;
				if (notFirst)
				{
					signedHeaders.Yu(";");
				}
				signedHeaders.Yu(kN.Ya(headerNames[i]));
				i++;
			}
			string[] headerValues = new string[headerNames.Length];
			for (int i = 0; i < headerValues.Length; )
			{
				headerValues[i] = (string)headers.g(headerNames[i]);
				i++;
			}
			GiQ canonicalRequest = new GiQ();
			// The canonical request is, separated by newlines: the method, the path with a leading
			// slash, the canonical query or nothing, one name:value line per header, a blank line,
			// the signed header list and the payload hash.
			canonicalRequest.Yu(method).Yu("\n/");
			// A '?' at index 0 does not count as a query start, so the whole resource then serves
			// as the path.
			bool hasQuery = resource.IndexOf('?') > 0;
			if (hasQuery)
			{
				canonicalRequest.Yu(Gif.p(resource, 0, resource.IndexOf('?')));
			}
			else
			{
				canonicalRequest.Yu(resource);
			}
			canonicalRequest.Yu("\n");
			string query = Caw.d(resource);
			bool noQuery = kN.YB(query);
			if (!noQuery)
			{
				canonicalRequest.Yu(query);
			}
			canonicalRequest.Yu("\n");
			for (int i = 0; i < headerNames.Length; )
			{
				canonicalRequest.Yu(headerNames[i]);
				canonicalRequest.Yu(":");
				canonicalRequest.Yu(headerValues[i]);
				canonicalRequest.Yu("\n");
				i++;
			}
			canonicalRequest.Yu("\n");
			canonicalRequest.Yu(signedHeaders.ToString());
			canonicalRequest.Yu("\n");
			canonicalRequest.Yu(payloadHash);
			GiQ stringToSign = new GiQ();
			stringToSign.Yu("AWS4-HMAC-SHA256\n").Yu(timestamps[0]).Yu("\n");
			GiQ scope = new GiQ();
			scope.Yu(timestamps[0].Substring(0, 8)).Yu("/").Yu(region).Yu("/").Yu("s3/aws4_request");
			stringToSign.Yu(scope.ToString()).Yu("\n");
			string requestHash = Caw.p(canonicalRequest.ToString());
			stringToSign.Yu(requestHash);
			// The key starts as AWS4 plus the secret and goes through kO.Q with SHA256 for the
			// date, the region, s3 and aws4_request, in that order. A fifth pass over the string
			// to sign gives the signature.
			string keySeed = "AWS4" + secretKey;
			byte[] signingKey = kO.Q(kN.xU(keySeed), kN.xU(timestamps[0].Substring(0, 8)), "SHA256");
			signingKey = kO.Q(signingKey, kN.xU(region), "SHA256");
			signingKey = kO.Q(signingKey, kN.xU("s3"), "SHA256");
			signingKey = kO.Q(signingKey, kN.xU("aws4_request"), "SHA256");
			signingKey = kO.Q(signingKey, kN.xU(stringToSign.ToString()), "SHA256");
			string signature = kN.xr(kN.XF(signingKey, false));
			GiQ authorization = new GiQ();
			authorization.Yu("AWS4-HMAC-SHA256 Credential=").Yu(accessKey).Yu("/").Yu(scope.ToString()).Yu(",SignedHeaders=").Yu(signedHeaders.ToString()).Yu(",Signature=").Yu(signature);
			return authorization.ToString();
		}
		/// <summary>
		/// Copies every entry into a new collection under its name as passed through kN.Ya, leaving
		/// the request's own headers unchanged.
		/// </summary>
		public static Gll j(Gll source)
		{
			Gll lowered = new Gll();
			GlH enumerator = source.N();
			while (enumerator.TK())
			{
				string name = (string)enumerator.TD();
				lowered.a(kN.Ya(name), source.g(name));
			}
			return lowered;
		}
		public static string p(string text)
		{
			byte[] bytes = kN.xg(text);
			byte[] digest = SE.uk("sha256", bytes);
			byte[] hex = kN.XF(digest, false);
			string result = kN.XY(hex, "US-ASCII");
			return result;
		}
		/// <summary>
		/// Rebuilds the query after the first '?' as name=value pairs joined by '&amp;': pieces x=1
		/// and y give x=1&amp;y=. Returns null when there is no '?' past index 0.
		/// </summary>
		public static string d(string resource)
		{
			int index = resource.IndexOf('?');
			string result;
			bool hasQuery = index > 0;
			if (hasQuery)
			{
				GiQ builder = new GiQ();
				string query = Gif.m(resource, index + 1);
				string[] pairs = kN.pE(query, true, '&');
				for (int i = 0; i < pairs.Length; )
				{
					bool notFirst = i > 0;
					if (notFirst)
					{
						builder.Yu('&');
					}
					string[] parts = kN.pE(pairs[i], true, '=');
					builder.Yu(parts[0]).Yu("=");
					// A piece that splits into anything other than two parts keeps only its name
					// and '='.
					bool noValue = parts.Length != 2 || kN.YB(parts[1]);
					if (!noValue)
					{
						builder.Yu(parts[1]);
					}
					i++;
				}
				result = builder.ToString();
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// A non-empty response holding /Error/Code becomes a dO when the code is RequestTimeout,
		/// which callers rethrow untouched. Any other code becomes a jH carrying the code, the
		/// message and the original error. An empty response, a missing code or any failure while
		/// reading returns error itself.
		/// </summary>
		public static Exception k(string response, Exception error)
		{
			bool hasResponse = response.Length > 0;
			Exception result;
			if (hasResponse)
			{
				try
				{
					NlO reader = new NlO();
					reader.H(true);
					reader.Ho(response);
					bool hasCode = reader.HM("/Error/Code");
					if (hasCode)
					{
						reader.Hq("/Error/Code");
						string code = reader.N();
						reader.Hq("/Error/Message");
						string message = reader.N();
						bool isTimeout = kN.lF(code, "RequestTimeout");
						if (isTimeout)
						{
							result = new dO(code, message);
							return result;
						}
						result = new jH(code, message, error);
						return result;
					}
				}
				catch (Exception)
				{
				}
			}
			result = error;
			return result;
		}
	}
}
