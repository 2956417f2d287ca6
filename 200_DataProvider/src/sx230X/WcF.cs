/*
 * Creates HTTP requests for the storage service and adds authentication chosen by the connection's
 * auth scheme. The three token schemes get a bearer token, AccessKey gets a SharedKey signature,
 * and AzureStorageSAS appends a shared access signature to the URL. For SharedKey, m first fills
 * in date and version headers. The helpers then build a canonical string from the method, content
 * length, headers, account, path and sorted query parameters, and sign it with an HMAC keyed by
 * the access key.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using sz282X;

namespace sx230X {
internal class WcF
	{
	public static TQ m(Ja connection, Txg settings, string url, string account, string method, TTd headers, int contentLength) {
		TQ request = new TQ(settings, connection.NG());
		request.xg(url);
		request.YI(null);
		request.xn(10000000);
		string authScheme = connection.Nx(""); 
		string token = settings.MA("token");
		string accessKey = settings.MA("AccessKey");
		string sharedAccessSignature = settings.MA("AzureSharedAccessSignature");
		// The checks run in the order token, AccessKey, SAS. When none matches, no authorization
		// is added and only the headers are copied.
		bool knownScheme = Ba.Cr(new string[] { "AzureAD", "AzureServicePrincipal", "AzureServicePrincipalCert", "AzureStorageSAS", "AccessKey" }, authScheme, true);
		bool notMatched = !TRY.i(knownScheme, new string[] { "AzureAD", "AzureServicePrincipal", "AzureServicePrincipalCert" }, authScheme, token);
		if (!notMatched) {
			TRY.v(token, "OAuthAccessToken");
			request.Yq("Bearer " + token);
		} else {
			notMatched = !TRY.r(knownScheme, "AccessKey", authScheme, accessKey);
			if (!notMatched) {
				TRY.v(accessKey, "AzureAccessKey");
				if (headers == null) {
					headers = new TTd();
				}
				// Date and version headers are added only when absent, and before signing, because
				// every header in the map is both signed and copied onto the request below.
				if (!headers.ContainsKey("x-ms-date")) {
					headers.P("x-ms-date", la.k().qT("ddd, dd MMM yyyy HH:mm:ss") + " GMT");
				}
				if (!headers.ContainsKey("x-ms-version")) {
					headers.P("x-ms-version", "2018-03-28");
				}
				// A contentLength of -1 signs an empty length line; any other value is formatted
				// with Ba.nZ. The content type is always signed as empty.
				request.Yq(CreateSharedKeyAuthorization(accessKey, account, url, method, contentLength == -1 ? "" : Ba.nZ(contentLength), "", headers));
			} else {
				notMatched = !TRY.r(knownScheme, "AzureStorageSAS", authScheme, sharedAccessSignature);
				if (!notMatched) {
					TRY.v(sharedAccessSignature, "AzureSharedAccessSignature");
					// The leading '?' is removed so that exactly one separator is added: a URL
					// without a query gets '?', and one that already has a query gets '&'.
					if (sharedAccessSignature.StartsWith("?")) {
						sharedAccessSignature = TTh.i(sharedAccessSignature, 1);
					}
					if (Ba.CY(url, "?", true)) {
						url += "&";
					} else {
						url += "?";
					}
					url += sharedAccessSignature;
					request.xg(url);
				}
			}
		}
		// This step runs for every scheme, so the caller's headers reach the request even without
		// SharedKey.
		if (headers != null) {
			TdK names = Ba.jQ(headers);
			while (names.Fw()) {
				string name = (string)names.FN();
				request.i(name, (string)headers.g(name));
			}
		}
		return request;
	}

	private static string CreateSharedKeyAuthorization(string key, string account, string url, string method, string contentLength, string contentType, TTd headers) {
		string signature, stringToSign;
		YgJ hmac;
		try {
			// The key is converted with Ba.ko and the string to sign with Ba.ku before hashing.
			// Any failure is rethrown as lU wrapping the original exception.
			stringToSign = BuildStringToSign(account, url, method, contentLength, contentType, headers);
			hmac = new YgJ();
			hmac.h(13);
			hmac.P(false);
			hmac.d(Ba.ko(key));
			hmac.t(Ba.ku(stringToSign));
			hmac.u();
			signature = Ba.ki(hmac.n());
		} catch (System.Exception ex) {
			throw new lU("", Ba.ji(ex), ex);
		}
		// Example: account "acct" with signature "S" gives "SharedKey acct:S".
		string authorization = "SharedKey " + account + ":" + signature;
		return authorization;
	}

	private static string BuildStringToSign(string account, string url, string method, string contentLength, string contentType, TTd headers) {
		string result = BuildCanonicalString(account, url, method, "", "", contentLength, "", contentType, "", "", "", "", "", "", headers);
		return result;
	}

	private static string BuildCanonicalString(string account, string url, string method, string contentEncoding, string contentLanguage, string contentLength, string contentMd5, string contentType, string date, string ifModifiedSince, string ifMatch, string ifNoneMatch, string ifUnmodifiedSince, string range, TTd headers) {
		TTJ builder = new TTJ();
		// Twelve fixed lines, each ending in a newline and left empty when not supplied, keep
		// their positions. Here only method, content length and content type can be non-empty, so
		// a GET with no length starts "GET\n\n\n\n".
		AppendLine(builder, method);
		AppendLine(builder, contentEncoding);
		AppendLine(builder, contentLanguage);
		AppendLine(builder, contentLength);
		AppendLine(builder, contentMd5);
		AppendLine(builder, contentType);
		AppendLine(builder, date);
		AppendLine(builder, ifModifiedSince);
		AppendLine(builder, ifMatch);
		AppendLine(builder, ifNoneMatch);
		AppendLine(builder, ifUnmodifiedSince);
		AppendLine(builder, range);
		if (headers != null) {
			string[] names = Ba.nn(headers);
			foreach (string name in names) {
				AppendHeader(builder, name, (string)headers.g(name));
			}
		}
		// The path loses one leading slash. The resource line is then /account/ followed by the
		// path run through Ba.io, or just /account/ when the path is empty.
		string path = new BB(url).s();
		if (!Ba.ik(path) && path.StartsWith("/")) {
			path = TTh.i(path, 1);
		}
		builder.MG("/").MG(account);
		if (!Ba.ik(path)) {
			builder.MG("/").MG(Ba.io(path));
		} else {
			builder.MG("/");
		}
		EoZ<BU> parameters = ParseQueryParameters(url);
		TTW<BU> enumerator = parameters.m();
		try {
			// Each sorted parameter is appended as a newline, the name, a colon and the value,
			// with no trailing newline.
			while (enumerator.MoveNext()) {
				BU parameter = enumerator.Current;
				builder.MG('\n').MG(parameter.G).MG(':').MG(parameter.J);
			}
		} finally {
			if (enumerator != null) {
				((System.IDisposable)enumerator).Dispose();
			}
		}
		string result = builder.ToString();
		return result;
	}

	private static EoZ<BU> ParseQueryParameters(string url) {
		EoZ<BU> parameters = new EoZ<BU>();
		EoZ<BU> result;
		// An empty URL returns the empty list. Otherwise only the text after the first '?' is read
		// and pairs without '=' are skipped. Names are lowercased, both sides go through Ba.iY,
		// and the list is sorted by name with ParameterComparer.
		if (Ba.ik(url)) {
			result = parameters;
		} else {
			int start = url.IndexOf('?');
			if (start > -1) {
				url = TTh.i(url, start + 1);
				string[] pairs = Ba.CW(url, true, '&');
				foreach (string pair in pairs) {
					int separator = pair.IndexOf('=');
					if (separator > -1) {
						string[] parts = Ba.CW(pair, true, '=');
						parameters.Add(new BU(Ba.iY(parts[0].ToLower()), Ba.iY(parts[1])));
					}
				}
			}
			Ba.JZ<BU>(parameters, new WcF.ParameterComparer());
			result = parameters;
		}
		return result;
	}

	private sealed class ParameterComparer : System.Collections.Generic.IComparer<BU> {
		public int Compare(BU first, BU second) {
			int result = Ba.Jp(first.G, second.G);
			return result;
		}
	}

	private static void AppendLine(TTJ builder, string value) {
		builder.MG(value).MG('\n');
	}

	private static void AppendHeader(TTJ builder, string name, string value) {
		builder.MG(name).MG(':').MG(value).MG('\n');
	}
}
}
