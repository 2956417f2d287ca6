/*
 * Prepares an authenticated HTTP client for storage calls. v configures tyN with the URL and then
 * picks one credential from the config in a fixed order: a bearer token, then an access key signed
 * with the Shared Key scheme, then a shared access signature added to the query string. For the
 * access key, getAuthorizationHeader signs a string that buildStringToSign assembles from the
 * verb, content length, request headers, account, path and query parameters. getQueryParameters
 * and ParameterNameComparer supply the query part of that string.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.XPath;

using amazons3ADOOpsApi;

namespace sx220t
{
    internal class EuI
    {

        public static tyN v(utQ config, String url, String account, String verb, uNo headers, int contentLength)
        {
            tyN http = new tyN(config);
            http.Yu(url);
            http.bM(null);
            http.Yd(10000000);
            String token = config.CZ("token");
            String accessKey = config.CZ("AccessKey");
            String sharedAccessSignature = config.CZ("AzureSharedAccessSignature");
            // Only the first credential that passes the tQr.ai check is used. A token wins over an
            // access key, and an access key wins over a shared access signature.
            if (!tQr.ai(token))
            {
                http.f("Bearer " + token);
            }
            else if (!tQr.ai(accessKey))
            {
                // The date and version headers go into the same dictionary that is signed and
                // later copied onto the request, so the signed and sent values match. Headers the
                // caller already set are kept as they are.
                if (headers == null) { headers = new uNo(); }
                if (!headers.ContainsKey("x-ms-date"))
                {
                    headers.R("x-ms-date", thr.S().VX("ddd, dd MMM yyyy HH:mm:ss") + " GMT");
                }
                if (!headers.ContainsKey("x-ms-version"))
                {
                    headers.R("x-ms-version", "2018-03-28");
                }
                // A contentLength of -1 signs an empty length line; any other value, including 0,
                // is converted with tQr.aH.
                http.f(getAuthorizationHeader(accessKey, account, url, verb, contentLength == -1 ? "" : tQr.aH(contentLength), "", headers));
            }
            else if (!tQr.ai(sharedAccessSignature))
            {
                // A signature starting with '?' is passed through uuc.c first. Then & or ? is
                // added, depending on tQr.Ec, before the URL is set on the client again.
                if (sharedAccessSignature.StartsWith("?"))
                {
                    sharedAccessSignature = uuc.c(sharedAccessSignature, 1);
                }
                if (tQr.Ec(url, "?", true))
                {
                    url = url + "&";
                }
                else
                {
                    url = url + "?";
                }
                url = url + sharedAccessSignature;
                http.Yu(url);
            }
            // Every header in the dictionary is copied to the client, including the added date and
            // version. On the bearer and signature paths a null dictionary means no headers are
            // sent.
            if (headers != null)
            {
                uNF keys = tQr.GX(headers);
                while (keys.Zw())
                {
                    String name = (String)keys.JZ();
                    http.A(name, (String)headers.v(name));
                }
            }
            return http;
        }

        /// <summary>
        /// Any failure while building or hashing is wrapped in thD with an empty code. The result
        /// has the form "SharedKey account:hash", where the digest from tcN is encoded by tQr.ET.
        /// </summary>
        private static String getAuthorizationHeader(String accessKey, String account, String url, String verb, String contentLength, String contentType, uNo headers)
        {
            String hash, signature;
            try
            {
                signature = getStringToSign(account, url, verb, contentLength, contentType, headers);
                tcN hmac = new tcN();
                hmac.A(13);
                hmac.i(false);
                hmac.n(tQr.EC(accessKey));
                hmac.G(tQr.EW(signature));
                hmac.M();
                hash = tQr.ET(hmac.W());
            }
            catch (Exception ex)
            {
                throw new thD("", tQr.En(ex), ex);
            }
            String authHeader = "SharedKey " + account + ":" + hash;
            return authHeader;
        }

        private static String getStringToSign(String account, String url, String verb, String contentLength, String contentType, uNo headers)
        {
            String result = buildStringToSign(account, url, verb, "", "", contentLength, "", contentType, "", "", "", "", "", "", headers);
            return result;
        }

        /// <summary>
        /// Each of the twelve fixed lines ends in a newline, so an empty value still adds a blank
        /// line. The date line is empty because x-ms-date travels as a header. Headers follow as
        /// name:value lines in the order tQr.dv returns them, then the resource starting with
        /// /account, then one "\nname:value" per query parameter. An empty path gives "/acct/" for
        /// account acct.
        /// </summary>
        private static String buildStringToSign(String account, String url, String verb, String contentEncoding, String contentLanguage, String contentLength, String contentMd5, String contentType, String date, String ifModifiedSince, String ifMatch, String ifNoneMatch, String ifUnmodifiedSince, String range, uNo headers)
        {
            uuI builder = new uuI();
            appendLine(builder, verb);
            appendLine(builder, contentEncoding);
            appendLine(builder, contentLanguage);
            appendLine(builder, contentLength);
            appendLine(builder, contentMd5);
            appendLine(builder, contentType);
            appendLine(builder, date);
            appendLine(builder, ifModifiedSince);
            appendLine(builder, ifMatch);
            appendLine(builder, ifNoneMatch);
            appendLine(builder, ifUnmodifiedSince);
            appendLine(builder, range);
            if (headers != null)
            {
                String[] names = tQr.dv(headers);
                foreach (String name in names)
                {
                    appendHeader(builder, name, (String)headers.v(name));
                }
            }
            String path = new tQF(url).H();
            if (!tQr.ai(path) && path.StartsWith("/"))
            {
                path = uuc.c(path, 1);
            }
            builder.Jg("/").Jg(account);
            if (!tQr.ai(path))
            {
                builder.Jg("/").Jg(tQr.ar(path));
            }
            else
            {
                builder.Jg("/");
            }
            uNZ<tQD> parameters = getQueryParameters(url).S();
            try
            {
                while (parameters.MoveNext())
                {
                    tQD parameter = parameters.get_Current();
                    builder.Jg('\n').Jg(parameter.n).Jg(':').Jg(parameter.p);
                }
            }
            finally
            {
                if (parameters != null) parameters.Dispose();
            }
            String result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Returns an empty list when tQr.ai rejects the URL or the URL has no '?'. Pairs without
        /// '=' are skipped, names are lowercased, both sides pass through tQr.aF, and the list is
        /// sorted with ParameterNameComparer.
        /// </summary>
        private static aPs<tQD> getQueryParameters(String url)
        {
            aPs<tQD> parameters = new aPs<tQD>();
            if (tQr.ai(url))
            {
                return parameters;
            }

            int queryStart = url.IndexOf('?');
            if (queryStart > -1)
            {
                url = uuc.c(url, queryStart + 1);
                String[] pairs = tQr.Eq(url, true, '&');
                for (int index = 0; index < pairs.Length; index++)
                {
                    String pair = pairs[index];
                    int separator = pair.IndexOf('=');
                    if (separator > -1)
                    {
                        String[] parts = tQr.Eq(pair, true, '=');
                        parameters.Add(new tQD(tQr.aF(parts[0].ToLower()), tQr.aF(parts[1])));
                    }
                }
            }
            tQr.bx<tQD>(parameters, new EuI.ParameterNameComparer());
            return parameters;
        }

        /// <summary>
        /// Orders parameters by name with tQr.bE, which fixes their order in the signed string.
        /// </summary>
        private sealed class ParameterNameComparer : System.Collections.Generic.IComparer<tQD>
        {
            public int Compare(tQD first, tQD second)
            {
                int result = tQr.bE(first.n, second.n);
                return result;
            }
        }

        private static void appendLine(uuI builder, String value)
        {
            builder.Jg(value).Jg('\n');
            return;
        }

        private static void appendHeader(uuI builder, String name, String value)
        {
            builder.Jg(name).Jg(':').Jg(value).Jg('\n');
            return;
        }
    }
}
