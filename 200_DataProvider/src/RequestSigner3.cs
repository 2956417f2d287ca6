/*
 * Builds HTTP requests for an Azure storage endpoint and signs them for the shared-key scheme.
 * CreateRequest picks one credential mode from the connection's scheme and settings: a bearer
 * token, a SharedKey header computed through ComputeAuthorizationHeader, BuildCanonicalString and
 * BuildStringToSign, or a shared access signature appended to the query string. Caller headers,
 * plus the x-ms-date and x-ms-version defaults in the access-key case, are copied onto the request
 * last, so the headers that were signed are the ones sent. Query parameters enter the signed
 * string with lowercased names, ordered by QueryParameterComparer.
 */
using System;

namespace DataProvider
{
    internal class RequestSigner3
    {
        /// <summary>
        /// url, accountName, verb and contentLength feed the signature only in the access-key
        /// branch. A contentLength of -1 is signed as an empty Content-Length line. The chosen
        /// credential is passed to OAuthUrlBuilder.RequireNonEmpty together with a setting name
        /// before it is used.
        /// </summary>
        public static HttpRequest2 CreateRequest(IDatabase database, AttributeCollection2 settings, string url, string accountName, string verb, CookieJar headers, int contentLength)
        {
            HttpRequest2 request = new HttpRequest2(settings, database.GetEventLog());
            request.SetUrl(url);
            request.SetContentType(null);
            request.SetTransferDataLimit(10000000);
            string authScheme = database.GetConnectionOption("");
            string token = settings.Lf("token");
            string accessKey = settings.Lf("AccessKey");
            string sharedAccessSignature = settings.Lf("AzureSharedAccessSignature");
            string[] schemes = new string[5];
            schemes[0] = "AzureAD";
            schemes[1] = "AzureServicePrincipal";
            schemes[2] = "AzureServicePrincipalCert";
            schemes[3] = "AzureStorageSAS";
            schemes[4] = "AccessKey";
            bool knownScheme = StringUtil.tg(schemes, authScheme, true);
            schemes = new string[3];
            schemes[0] = "AzureAD";
            schemes[1] = "AzureServicePrincipal";
            schemes[2] = "AzureServicePrincipalCert";
            // The branch order sets the priority: token schemes first, then AccessKey, then
            // AzureStorageSAS. At most one branch runs, and when none does, no authorization is
            // added.
            if (OAuthUrlBuilder.IsConsentRequired(knownScheme, schemes, authScheme, token))
            {
                OAuthUrlBuilder.RequireNonEmpty(token, "OAuthAccessToken");
                request.SetAuthorization("Bearer " + token);
            }
            else if (OAuthUrlBuilder.CheckConsentRequired(knownScheme, "AccessKey", authScheme, accessKey))
            {
                OAuthUrlBuilder.RequireNonEmpty(accessKey, "AzureAccessKey");
                // The defaults are added before signing so that x-ms-date and x-ms-version are
                // part of the canonical string, and the loop below then sends them.
                headers = AddDefaultHeaders(headers);
                request.SetAuthorization(ComputeAuthorizationHeader(accessKey, accountName, url, verb, contentLength == -1 ? "" : StringUtil.vx(contentLength), "", headers));
            }
            else if (OAuthUrlBuilder.CheckConsentRequired(knownScheme, "AzureStorageSAS", authScheme, sharedAccessSignature))
            {
                OAuthUrlBuilder.RequireNonEmpty(sharedAccessSignature, "AzureSharedAccessSignature");
                // A leading "?" is removed so that only the single separator chosen below, "&" or
                // "?", comes before the signature text.
                if (sharedAccessSignature.StartsWith("?"))
                {
                    sharedAccessSignature = sharedAccessSignature.Substring(1);
                }
                if (StringUtil.tC(url, "?", true))
                {
                    url += "&";
                }
                else
                {
                    url += "?";
                }
                url += sharedAccessSignature;
                request.SetUrl(url);
            }
            // Headers are copied after authorization has been set. In the token and signature
            // branches headers may still be null, and then nothing is added.
            if (headers != null)
            {
                ConnectionStringEnumerator names = StringUtil.xt(headers);
                while (names.ie())
                {
                    string name = (string)names.ib();
                    request.SetHeader(name, (string)headers.Y(name));
                }
            }
            return request;
        }

        /// <summary>
        /// Creates the map when it is null and adds x-ms-date and x-ms-version only when they are
        /// absent, so values from the caller win. The date uses the day, month, time layout with a
        /// literal " GMT" suffix.
        /// </summary>
        public static CookieJar AddDefaultHeaders(CookieJar headers)
        {
            if (headers == null)
            {
                headers = new CookieJar();
            }
            if (!headers.ContainsKey("x-ms-date"))
            {
                headers.U("x-ms-date", DateTimeParser.j().eJ("ddd, dd MMM yyyy HH:mm:ss") + " GMT");
            }
            if (!headers.ContainsKey("x-ms-version"))
            {
                headers.U("x-ms-version", "2018-03-28");
            }
            return headers;
        }

        /// <summary>
        /// Returns "SharedKey account:signature". The signature comes from an HmacSigner keyed from
        /// the access key and fed the canonical string. Any exception here is rethrown as a
        /// DetailedException with an empty code and StringUtil.xB text, with the original kept as
        /// the inner exception.
        /// </summary>
        public static string ComputeAuthorizationHeader(string accessKey, string accountName, string url, string verb, string contentLength, string contentType, CookieJar headers)
        {
            string signature, canonical;
            HmacSigner signer;
            try
            {
                canonical = BuildCanonicalString(accountName, url, verb, contentLength, contentType, headers);
                signer = new HmacSigner();
                signer.q(13);
                signer.C(false);
                signer.n(StringUtil.Iq(accessKey));
                signer.U(StringUtil.xI(canonical));
                signer.T();
                signature = StringUtil.IB(signer.q());
            }
            catch (Exception ex)
            {
                throw new DetailedException("", StringUtil.xB(ex), ex);
            }
            string header = "SharedKey " + accountName + ":" + signature;
            return header;
        }

        /// <summary>
        /// Of the standard fields, only Content-Length and Content-Type get values. The rest, Date
        /// included, are signed as empty lines, so the request time must reach the signature
        /// through an x-ms-date entry in headers.
        /// </summary>
        public static string BuildCanonicalString(string accountName, string url, string verb, string contentLength, string contentType, CookieJar headers)
        {
            string canonical = BuildStringToSign(accountName, url, verb, "", "", contentLength, "", contentType, "", "", "", "", "", "", headers);
            return canonical;
        }

        /// <summary>
        /// Layout: the twelve standard values, each ending in a newline in this fixed order, then
        /// each header as name:value plus a newline, then the resource /account/path, then each
        /// query parameter on its own line. For example, a url with query comp=list ends the string
        /// with "\ncomp:list", and no newline follows the last parameter.
        /// </summary>
        public static string BuildStringToSign(string accountName, string url, string verb, string contentEncoding, string contentLanguage, string contentLength, string contentMd5, string contentType, string date, string ifModifiedSince, string ifMatch, string ifNoneMatch, string ifUnmodifiedSince, string range, CookieJar headers)
        {
            SqlBuilder builder = new SqlBuilder();
            AppendLine(builder, verb);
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
            if (headers != null)
            {
                string[] names = StringUtil.Sx(headers);
                for (int index = 0; index < names.Length; index++)
                {
                    string name = names[index];
                    AppendHeader(builder, name, (string)headers.Y(name));
                }
            }
            string path = new UrlParts(url).GetLocalPath();
            // The leading "/" is removed because one is written before the path below. An empty
            // path leaves the resource as "/account/".
            if (!StringUtil.vO(path) && path.StartsWith("/"))
            {
                path = path.Substring(1);
            }
            builder.NM("/").NM(accountName);
            if (!StringUtil.vO(path))
            {
                builder.NM("/").NM(StringUtil.vj(path));
            }
            else
            {
                builder.NM("/");
            }
            // Parameters come back already sorted by name from ParseQueryParameters.
            RecordList2<NameValuePair4> parameters = ParseQueryParameters(url);
            ItemEnumerator<NameValuePair4> entries = parameters.CreateEnumerator();
            try
            {
                while (entries.MoveNext())
                {
                    NameValuePair4 pair = entries.Current;
                    builder.NM('\n').NM(pair.Name).NM(':').NM(pair.Value);
                }
            }
            finally
            {
                if (entries != null)
                {
                    ((IDisposable)entries).Dispose();
                }
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Reads name=value pairs from the text after the first '?'. Pairs without "=" are skipped,
        /// and names are lowercased. When StringUtil.vO holds for url, or there is no '?', the list
        /// is empty. The list is sorted before it is returned.
        /// </summary>
        private static RecordList2<NameValuePair4> ParseQueryParameters(string url)
        {
            RecordList2<NameValuePair4> parameters = new RecordList2<NameValuePair4>();
            if (StringUtil.vO(url))
            {
                return parameters;
            }
            int queryStart = url.IndexOf('?');
            if (queryStart > -1)
            {
                url = url.Substring(queryStart + 1);
                string[] pairs = StringUtil.tQ(url, true, '&');
                for (int index = 0; index < pairs.Length; index++)
                {
                    string pair = pairs[index];
                    int separator = pair.IndexOf('=');
                    if (separator > -1)
                    {
                        string[] parts = StringUtil.tQ(pair, true, '=');
                        parameters.Add(new NameValuePair4(StringUtil.vE(parts[0].ToLower()), StringUtil.vE(parts[1])));
                    }
                }
            }
            StringUtil.rg<NameValuePair4>(parameters, new QueryParameterComparer());
            return parameters;
        }

        /// <summary>
        /// Orders pairs by name alone through StringUtil.UF, and values are not compared.
        /// </summary>
        private sealed class QueryParameterComparer : System.Collections.Generic.IComparer<NameValuePair4>
        {
            public int Compare(NameValuePair4 left, NameValuePair4 right)
            {
                int order = StringUtil.UF(left.Name, right.Name);
                return order;
            }
        }

        private static void AppendLine(SqlBuilder builder, string value)
        {
            builder.NM(value).NM('\n');
        }

        private static void AppendHeader(SqlBuilder builder, string name, string value)
        {
            builder.NM(name).NM(':').NM(value).NM('\n');
        }
    }
}
