/*
 * Provides the shared pieces for addressing and signing S3 requests. ResolveRegion turns friendly
 * region names into region codes, GetHost builds a virtual-hosted or path-style host, and
 * GetTimestamps yields the two time formats a request carries. Sign assembles the canonical
 * request, the string to sign and the derived key in the AWS Signature Version 4 layout, using
 * LowerCaseHeaders, CanonicalQuery and Sha256Hex, and returns the Authorization value. ParseError
 * maps an S3 XML error body to an exception.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
namespace frp230P {
	internal sealed class S3Helper {
		/// <summary>
		/// Built lazily on the first ResolveRegion call and reused after that. Keys are upper-case
		/// names without spaces, so input must be written the same way apart from case.
		/// </summary>
		public static Idc<string, string> regions;
		/// <summary>
		/// Upper-cases region and looks it up; when NW.CL holds for the lookup result, region is
		/// returned as given. For example, Oregon becomes OREGON, the key stored for us-west-2.
		/// region must not be null, because ToUpper is called on it.
		/// </summary>
		public static string ResolveRegion(string region) {
			String upper;
			string mapped;
			string result;
			bool flag;
			upper = region.ToUpper();
			flag = !(regions == null);
			if (!flag) {
				regions = new Idc<string, string>();
				regions.Kq("OHIO", "us-east-2");
				regions.Kq("NORTHERNVIRGINIA", "us-east-1");
				regions.Kq("NORTHERNCALIFORNIA", "us-west-1");
				regions.Kq("OREGON", "us-west-2");
				regions.Kq("CAPETOWN", "af-south-1");
				regions.Kq("HONGKONG", "ap-east-1");
				regions.Kq("MUMBAI", "ap-south-1");
				regions.Kq("OSAKA", "ap-northeast-3");
				regions.Kq("SEOUL", "ap-northeast-2");
				regions.Kq("SINGAPORE", "ap-southeast-1");
				regions.Kq("SYDNEY", "ap-southeast-2");
				regions.Kq("TOKYO", "ap-northeast-1");
				regions.Kq("CENTRAL", "ca-central-1");
				regions.Kq("BEIJING", "cn-north-1");
				regions.Kq("NINGXIA", "cn-northwest-1");
				regions.Kq("FRANKFURT", "eu-central-1");
				regions.Kq("IRELAND", "eu-west-1");
				regions.Kq("LONDON", "eu-west-2");
				regions.Kq("MILAN", "eu-south-1");
				regions.Kq("PARIS", "eu-west-3");
				regions.Kq("STOCKHOLM", "eu-north-1");
				regions.Kq("BAHRAIN", "me-south-1");
				regions.Kq("SAOPAULO", "sa-east-1");
				regions.Kq("GOVCLOUDEAST", "us-gov-east-1");
				regions.Kq("GOVCLOUDWEST", "us-gov-west-1");
			}
			mapped = regions.l(upper);
			flag = NW.CL(mapped);
			if (!flag) {
				result = mapped;
			} else {
				result = region;
			}
			return result;
		}
		/// <summary>
		/// For a bucket named logs, virtual style gives logs.s3.amazonaws.com and path style gives
		/// s3.amazonaws.com/logs.
		/// </summary>
		public static string GetHost(bool virtualHostStyle, string bucket) {
			TTK builder;
			String result;
			bool flag;
			builder = new TTK();
			flag = !virtualHostStyle;
			if (!flag) {
				builder.tA(bucket).tA(".").tA(S3Host);
			} else {
				builder.tA(S3Host).tA("/").tA(bucket);
			}
			result = builder.ToString();
			return result;
		}
		/// <summary>
		/// [0] is the compact UTC form yyyyMMddTHHmmssZ, used for x-amz-date and for the signing
		/// scope, whose first eight characters are the date. [1] is the RFC 1123 form used for
		/// Date.
		/// </summary>
		public static string[] GetTimestamps() {
			DateTime now;
			String[] stamps = new String[2];
			now = DateTime.UtcNow;
			stamps[0] = now.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
			stamps[1] = now.ToString("R");
			String[] result;
			result = stamps;
			return result;
		}
		/// <summary>
		/// path must not start with '/', since a slash is written before it in the URI line. The
		/// signed-header list and the canonical header lines are both built from one names array,
		/// so their order always matches. Any header added to the request after this call is left
		/// out of the signature.
		/// </summary>
		public static string Sign(string method, string path, string region, string secretKey, string accessKey, string payloadHash, string[] timestamps, Te request) {
			int index;
			TTK signedHeaders;
			TIJ headers;
			String host;
			String[] names;
			String[] values;
			TTK canonical;
			int queryStart;
			String query;
			TTK stringToSign;
			TTK scope;
			String canonicalHash;
			String keySeed;
			byte[] key;
			String signature;
			TTK authorization;
			String result;
			bool flag;
			signedHeaders = new TTK();
			host = request.yb();
			headers = LowerCaseHeaders(request.mX());
			headers.o("host", NW.MY(host));
			names = NW.ML(headers);
			// Names are joined by ';', with none before the first.
			for (index = 0; index < names.Length; index++) {
				flag = index <= 0;
				if (!flag) {
					signedHeaders.tA(";");
				}
				signedHeaders.tA(NW.ME(names[index]));
			}
			values = new String[names.Length];
			for (index = 0; index < values.Length; index++) {
				values[index] = (String)headers.S(names[index]);
			}
			canonical = new TTK();
			canonical.tA(method).tA("\n/");
			// When '?' is past the first character, only the part before it goes into the URI
			// line. A path without '?' goes in whole, and a path starting with '?' leaves just the
			// slash.
			queryStart = path.IndexOf('?');
			flag = queryStart <= 0;
			if (!flag) {
				canonical.tA(TTa.N(path, 0, queryStart));
			} else {
				flag = queryStart >= 0 || !(path.Length > 0);
				if (!flag) {
					canonical.tA(path);
				}
			}
			canonical.tA("\n");
			query = CanonicalQuery(path);
			flag = NW.CL(query);
			if (!flag) {
				canonical.tA(query);
			}
			canonical.tA("\n");
			for (index = 0; index < names.Length; index++) {
				canonical.tA(names[index]);
				canonical.tA(":");
				canonical.tA(values[index]);
				canonical.tA("\n");
			}
			canonical.tA("\n");
			canonical.tA(signedHeaders.ToString());
			canonical.tA("\n");
			canonical.tA(payloadHash);
			stringToSign = new TTK();
			// The string to sign is the algorithm, the timestamp, the scope and the hash of the
			// canonical request, each on its own line.
			stringToSign.tA("AWS4-HMAC-SHA256\n").tA(timestamps[0]).tA("\n");
			scope = new TTK();
			// The scope is date/region/s3/aws4_request, where the date is the first eight
			// characters of timestamps[0].
			scope.tA(timestamps[0].Substring(0, 8)).tA("/").tA(region).tA("/").tA("s3/aws4_request");
			stringToSign.tA(scope.ToString()).tA("\n");
			canonicalHash = Sha256Hex(canonical.ToString());
			stringToSign.tA(canonicalHash);
			// The key is chained through Nf.h from "AWS4" plus the secret key, then over date,
			// region, service and terminator. The last step, over the string to sign, gives the
			// signature bytes, and any change to this order or these inputs breaks the signature.
			keySeed = "AWS4" + secretKey;
			key = Nf.h(NW.LE(keySeed), NW.LE(timestamps[0].Substring(0, 8)), "SHA256");
			key = Nf.h(key, NW.LE(region), "SHA256");
			key = Nf.h(key, NW.LE("s3"), "SHA256");
			key = Nf.h(key, NW.LE("aws4_request"), "SHA256");
			key = Nf.h(key, NW.LE(stringToSign.ToString()), "SHA256");
			signature = NW.LT(NW.VA(key, false));
			authorization = new TTK();
			authorization.tA("AWS4-HMAC-SHA256 Credential=").tA(accessKey).tA("/").tA(scope.ToString()).tA(",SignedHeaders=").tA(signedHeaders.ToString()).tA(",Signature=").tA(signature);
			result = authorization.ToString();
			return result;
		}
		/// <summary>
		/// Builds a new collection with every header of the input, each stored under the name NW.ME
		/// returns for it.
		/// </summary>
		public static TIJ LowerCaseHeaders(TIJ headers) {
			TIJ lowered;
			String name;
			TIS names;
			lowered = new TIJ();
			names = headers.a();
			while (names.LM()) {
				name = (String)names.LU();
				lowered.o(NW.ME(name), headers.S(name));
			}
			TIJ result;
			result = lowered;
			return result;
		}
		public static string Sha256Hex(string text) {
			byte[] hash;
			byte[] hex;
			String result;
			hash = ed.r("sha256", NW.Li(text));
			hex = NW.VA(hash, false);
			result = NW.xd(hex, "US-ASCII");
			return result;
		}
		/// <summary>
		/// Returns null when path has no '?'. Otherwise each &amp;-separated piece is written as
		/// its first part and '=', then its value only when it has exactly two parts and NW.CL does
		/// not hold for the value. Pieces are joined by '&amp;' in their original order.
		/// </summary>
		public static string CanonicalQuery(string path) {
			int queryStart;
			TTK builder;
			String query;
			String[] pairs;
			int index;
			String[] parts;
			String result;
			bool flag;
			queryStart = path.IndexOf('?');
			flag = queryStart < 0;
			if (!flag) {
				builder = new TTK();
				query = TTa.F(path, queryStart + 1);
				pairs = NW.LO(query, true, '&');
				for (index = 0; index < pairs.Length; index++) {
					flag = index <= 0;
					if (!flag) {
						builder.tA('&');
					}
					parts = NW.LO(pairs[index], true, '=');
					builder.tA(parts[0]).tA("=");
					flag = parts.Length != 2 || NW.CL(parts[1]);
					if (!flag) {
						builder.tA(parts[1]);
					}
				}
				result = builder.ToString();
			} else {
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Returns error unchanged when response is empty, holds no /Error/Code, or cannot be read;
		/// failures while reading are swallowed, so the original error survives. A code matched by
		/// NW.ub against RequestTimeout gives a KL, and any other code gives a uN built from code,
		/// message and error.
		/// </summary>
		public static Exception ParseError(string response, Exception error) {
			RSW reader;
			String code, message;
			Exception result;
			bool flag;
			result = error;
			flag = response.Length == 0;
			if (!flag) {
				try {
					reader = new RSW();
					reader.m(true);
					reader.Gw(response);
					flag = !reader.Gt("/Error/Code");
					if (!flag) {
						reader.Gm("/Error/Code");
						code = reader.B();
						reader.Gm("/Error/Message");
						message = reader.B();
						flag = !NW.ub(code, "RequestTimeout");
						if (!flag) {
							result = new KL(code, message);
						} else {
							result = new uN(code, message, error);
						}
					}
				} catch (Exception) {
				}
			}
			return result;
		}
		static string S3Host = "s3.amazonaws.com";
	}
}
