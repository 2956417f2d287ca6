/*
 * Builds a vRw request from settings, choosing the first of the token, AccessKey and
 * AzureSharedAccessSignature settings for which ResponseDecoder.JJ returns false. A token becomes
 * a Bearer header. An access key makes the code fill default x-ms-date and x-ms-version headers,
 * build a newline-separated canonical string, sign it with vfw, and send "SharedKey
 * account:signature". A signature setting is appended to the request address. Any headers
 * dictionary present at the end is copied onto the request.
 */
namespace AmazonS3Metadata
{
	using System;
	using System.Collections.Generic;

	internal class RequestSigner
	{
		/// <summary>
		/// Compares vHm entries by their C member through ResponseDecoder.RU. Q plays no part, so
		/// two entries with the same C compare as equal.
		/// </summary>
		private sealed class HeaderComparer : IComparer<vHm>
		{
			public int Compare(vHm first, vHm second)
			{

				int num = ResponseDecoder.RU(first.C, second.C);

				return num;
			}
		}

		public static vRw CreateRequest(IPropertyBag settings, string resource, string account, string httpMethod,
			KeyDictionary headers, int contentLength)
		{
			vRw httpRequest = new vRw(settings);

			httpRequest.eB(resource);

			httpRequest.IP(null);

			httpRequest.eY(10000000);

			string text = settings.pz("token");

			string text2 = settings.pz("AccessKey");

			string sas = settings.pz("AzureSharedAccessSignature");

			bool test1 = ResponseDecoder.JJ(text);

			if (!test1)
			{
				httpRequest.IV("Bearer " + text);
			}
			else
			{
				test1 = ResponseDecoder.JJ(text2);

				if (!test1)
				{
					// A null headers argument is replaced here, so the default headers added below
					// also reach the request through the final copy loop.
					test1 = (headers == null);

					if (test1)
					{
						headers = new KeyDictionary();
					}

					// Values the caller already supplied for these two headers are kept; only
					// missing ones are filled.
					test1 = headers.ContainsKey("x-ms-date");

					if (!test1)
					{
						headers.B("x-ms-date", DateParser.q().Ln("ddd, dd MMM yyyy HH:mm:ss") + " GMT");
					}

					test1 = headers.ContainsKey("x-ms-version");

					if (!test1)
					{
						headers.B("x-ms-version", "2018-03-28");
					}

					// A contentLength of -1 signs an empty length line, and any other value,
					// including 0, is converted by ResponseDecoder.Vi. The content type is signed
					// as empty.
					httpRequest.IV(CreateSharedKey(text2, account, resource, httpMethod,
						(contentLength == -1) ? "" : ResponseDecoder.Vi(contentLength), "", headers));
				}
				else
				{
					test1 = ResponseDecoder.JJ(sas);

					if (!test1)
					{
						// A leading "?" is dropped with PathMatch.f(sas, 1). The joining character
						// is "&" when ResponseDecoder.VV(resource, "?", true) returns true and "?"
						// otherwise, and the request address is then reset to the extended
						// resource.
						test1 = sas.StartsWith("?");

						if (test1)
						{
							sas = PathMatch.f(sas, 1);
						}

						test1 = ResponseDecoder.VV(resource, "?", true);

						if (test1)
						{
							resource += "&";
						}
						else
						{
							resource += "?";
						}

						resource += sas;

						httpRequest.eB(resource);
					}
				}
			}

			// On the bearer and signature paths no dictionary is created, so headers are copied
			// only when the caller passed one.
			test1 = (headers != null);

			if (test1)
			{
				KeyEnumerator keys = ResponseDecoder.tt(headers);

				while (keys.zC())
				{
					string text3 = (string) keys.Oz();

					httpRequest.N(text3, (string) headers.B(text3));
				}
			}

			return httpRequest;
		}

		/// <summary>
		/// Returns "SharedKey " + account + ":" + signature; for example, account acct gives
		/// SharedKey acct: followed by the signature. Any failure while signing is rethrown as a
		/// FlattenException with an empty code, the text from ResponseDecoder.yp, and the original
		/// as the inner exception.
		/// </summary>
		private static string CreateSharedKey(string accessKey, string account, string resource, string httpMethod,
			string contentLength, string contentType, KeyDictionary headers)
		{
			string signature;

			try
			{
				string stringToSign = BuildStringToSign(account, resource, httpMethod, contentLength, contentType,
					headers);

				vfw hmac = new vfw();

				hmac.P(13);

				hmac.S(false);

				hmac.M(ResponseDecoder.yX(accessKey));

				hmac.l(ResponseDecoder.ya(stringToSign));

				hmac.y();

				signature = ResponseDecoder.yV(hmac.u());
			}
			catch (Exception ex)
			{
				throw new FlattenException("", ResponseDecoder.yp(ex), ex);
			}

			string result = "SharedKey " + account + ":" + signature;

			return result;
		}

		/// <summary>
		/// Every standard slot except method, content length and content type is passed as "", so
		/// only those three standard lines can carry text.
		/// </summary>
		private static string BuildStringToSign(string account, string resource, string httpMethod,
			string contentLength, string contentType, KeyDictionary headers)
		{
			string result = BuildCanonicalString(account, resource, httpMethod, "", "", contentLength, "",
				contentType, "", "", "", "", "", "", headers);

			return result;
		}

		/// <summary>
		/// Writes twelve standard values in fixed order, each followed by a newline, then each
		/// header as name:value plus a newline. After those comes "/" + account + "/" + the path
		/// run through JX, and then each query pair as a newline followed by name:value. For
		/// account acct with no path, the resource part is "/acct/".
		/// </summary>
		private static string BuildCanonicalString(string account, string resource, string httpMethod,
			string contentEncoding, string contentLanguage, string contentLength, string contentMd5,
			string contentType, string date, string ifModifiedSince, string ifMatch, string ifNoneMatch,
			string ifUnmodifiedSince, string range, KeyDictionary headers)
		{
			IntStack builder = new IntStack();

			AppendValue(builder, httpMethod);

			AppendValue(builder, contentEncoding);

			AppendValue(builder, contentLanguage);

			AppendValue(builder, contentLength);

			AppendValue(builder, contentMd5);

			AppendValue(builder, contentType);

			AppendValue(builder, date);

			AppendValue(builder, ifModifiedSince);

			AppendValue(builder, ifMatch);

			AppendValue(builder, ifNoneMatch);

			AppendValue(builder, ifUnmodifiedSince);

			AppendValue(builder, range);

			if (headers != null)
			{
				string[] keys = ResponseDecoder.VV(headers);

				foreach (string key in keys)
				{
					AppendHeader(builder, key, (string) headers.B(key));
				}
			}

			string path = new vHH(resource).P();

			// One leading "/" is removed so it is not doubled after the account. For example, /c/b
			// becomes c/b before JX and the "/acct/" prefix.
			bool test1 = !ResponseDecoder.JJ(path) && path.StartsWith("/");

			if (test1)
			{
				path = PathMatch.f(path, 1);
			}

			builder.Oh("/").Oh(account);

			test1 = ResponseDecoder.JJ(path);

			if (!test1)
			{
				builder.Oh("/").Oh(ResponseDecoder.JX(path));
			}
			else
			{
				builder.Oh("/");
			}

			StringCollection<vHm> parameters = GetQueryParameters(resource);

			ListItemEnumerator<vHm> enumerator = parameters.N();

			try
			{
				// Query pairs begin with a newline instead of ending with one, so the text does
				// not end in a newline.
				while (enumerator.MoveNext())
				{
					vHm parameter = enumerator.Current;

					builder.Oh('\n').Oh(parameter.C).Oh(':').Oh(parameter.Q);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable) enumerator).Dispose();
				}
			}

			var result = builder.ToString();

			return result;
		}

		/// <summary>
		/// Only text after the first "?" is read. A piece from Vo is used only if it contains "=",
		/// and its name is lower-cased before JN. A null or empty URL returns the empty collection
		/// without reaching Rt.
		/// </summary>
		private static StringCollection<vHm> GetQueryParameters(string url)
		{
			StringCollection<vHm> parameters = new StringCollection<vHm>();

			bool test1 = ResponseDecoder.JJ(url);

			if (!test1)
			{
				int index = url.IndexOf('?');

				if (index > -1)
				{
					url = PathMatch.f(url, index + 1);

					string[] pairs = ResponseDecoder.Vo(url, true, '&');

					foreach (string pair in pairs)
					{
						if (pair.IndexOf('=') > -1)
						{
							string[] parts = ResponseDecoder.Vo(pair, true, '=');

							parameters.Add(new vHm(ResponseDecoder.JN(parts[0].ToLower()), ResponseDecoder.JN(parts[1])));
						}
					}
				}

				ResponseDecoder.Rt<vHm>(parameters, new HeaderComparer());
			}

			return parameters;
		}

		private static void AppendValue(IntStack builder, string value)
		{
			builder.Oh(value).Oh('\n');
		}

		private static void AppendHeader(IntStack builder, string name, string value)
		{
			builder.Oh(name).Oh(':').Oh(value).Oh('\n');
		}
	}
}
