/*
 * Helpers for Amazon S3 requests: mapping region names to codes, building the host, making
 * timestamps, computing the Signature Version 4 Authorization header and turning an S3 error
 * response into an exception. The signing method relies on d to normalize header names, on q to
 * hash the canonical request and on I(string) to rebuild the query. It expects the dates from X,
 * so that the signed timestamp equals the x-amz-date header.
 */
using System;
using System.Globalization;

namespace lko230y
{
    internal sealed class JTZ
    {
        /// <summary>
        /// Region table, filled on the first call to t and kept for later calls.
        /// </summary>
        public static BUh<string, string> esz;

        /// <summary>
        /// Looks up the upper-cased name, so "Tokyo" becomes "TOKYO" and maps to "ap-northeast-1".
        /// A name not in the table, such as a code already in "eu-west-1" form, comes back
        /// unchanged.
        /// </summary>
        public static string t(string b)
        {
            string name = b.ToUpper();

            if (esz == null)
            {
                esz = new BUh<string, string>();
                esz.S("OHIO", "us-east-2");
                esz.S("NORTHERNVIRGINIA", "us-east-1");
                esz.S("NORTHERNCALIFORNIA", "us-west-1");
                esz.S("OREGON", "us-west-2");
                esz.S("CAPETOWN", "af-south-1");
                esz.S("HONGKONG", "ap-east-1");
                esz.S("MUMBAI", "ap-south-1");
                esz.S("OSAKA", "ap-northeast-3");
                esz.S("SEOUL", "ap-northeast-2");
                esz.S("SINGAPORE", "ap-southeast-1");
                esz.S("SYDNEY", "ap-southeast-2");
                esz.S("TOKYO", "ap-northeast-1");
                esz.S("CENTRAL", "ca-central-1");
                esz.S("BEIJING", "cn-north-1");
                esz.S("NINGXIA", "cn-northwest-1");
                esz.S("FRANKFURT", "eu-central-1");
                esz.S("IRELAND", "eu-west-1");
                esz.S("LONDON", "eu-west-2");
                esz.S("MILAN", "eu-south-1");
                esz.S("PARIS", "eu-west-3");
                esz.S("STOCKHOLM", "eu-north-1");
                esz.S("BAHRAIN", "me-south-1");
                esz.S("SAOPAULO", "sa-east-1");
                esz.S("GOVCLOUDEAST", "us-gov-east-1");
                esz.S("GOVCLOUDWEST", "us-gov-west-1");
            }

            string region = esz.h(name);

            if (aE.BF(region)) {
                string original = b;
                return original;
            }

            string result = region;
            return result;
        }

        /// <summary>
        /// With b true the bucket becomes a subdomain, "mybucket.s3.amazonaws.com". With b false it
        /// becomes a path, "s3.amazonaws.com/mybucket".
        /// </summary>
        public static string R(bool b, string e)
        {
            JJE builder = new JJE();

            if (b) {
                builder.CM(e).CM(".").CM(s3Host);
            } else {
                builder.CM(s3Host).CM("/").CM(e);
            }

            string host = builder.ToString();
            return host;
        }

        /// <summary>
        /// Both strings come from one instant, so they agree. Index 0 is the compact
        /// "yyyyMMddTHHmmssZ" form used for x-amz-date and the signing scope. Index 1 is the RFC
        /// 1123 form for the Date header.
        /// </summary>
        public static string[] X()
        {
            string[] dates = new string[2];
            DateTime now = DateTime.UtcNow;
            dates[0] = now.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
            dates[1] = now.ToString("R");
            string[] result = dates;
            return result;
        }

        /// <summary>
        /// Parameters: b is the method, e the path with an optional query, f the region code, g the
        /// secret key, j the access key id, l the payload hash, n the dates from X and o the
        /// request whose headers are already set. Every header must be on o before this call, since
        /// only those headers are signed.
        /// </summary>
        public static string R(string b, string e, string f, string g, 
            string j, string l, string[] n, JD o)
        {
            JJE signedHeaders = new JJE();
            string url = o.JU();
            // Header names go through d, and the host taken from the URL is added. The names from
            // aE.FB are then used in the same order for both the header block and the
            // SignedHeaders list, which must agree.
            JBm headers = JTZ.d(o.FO());
            headers.w("host", aE.Fx(url));
            string[] names = aE.FB(headers);

            for (int i = 0; i < names.Length; i++)
            {
                if (i > 0)
                {
                    signedHeaders.CM(";");
                }

                signedHeaders.CM(aE.FD(names[i]));
            }

            string[] values = new string[names.Length];

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (string)headers.h(names[i]);
            }

            JJE canonicalRequest = new JJE();
            // The canonical path always starts with "/". For "folder/file.csv" it is
            // "/folder/file.csv". For "?delete" the '?' is at index 0, nothing is added and the
            // path is just "/".
            canonicalRequest.CM(b).CM("\n/");
            int queryStart = e.IndexOf('?');

            if (queryStart > 0)
            {
                canonicalRequest.CM(JJs.R(e, 0, queryStart));
            }
            else if (queryStart < 0 && e.Length > 0)
            {
                canonicalRequest.CM(e);
            }

            canonicalRequest.CM("\n");
            string query = JTZ.I(e);

            if (!aE.BF(query))
            {
                canonicalRequest.CM(query);
            }

            canonicalRequest.CM("\n");

            for (int i = 0; i < names.Length; i++)
            {
                canonicalRequest.CM(names[i]);
                canonicalRequest.CM(":");
                canonicalRequest.CM(values[i]);
                canonicalRequest.CM("\n");
            }

            canonicalRequest.CM("\n");
            canonicalRequest.CM(signedHeaders.ToString());
            canonicalRequest.CM("\n");
            canonicalRequest.CM(l);
            JJE stringToSign = new JJE();
            // String to sign: the algorithm, the timestamp, the scope
            // "date/region/s3/aws4_request" (whose date is the first eight characters of the
            // timestamp), then the hex hash of the canonical request.
            stringToSign.CM("AWS4-HMAC-SHA256\n").CM(n[0]).CM("\n");
            JJE scope = new JJE();
            scope.CM(n[0].Substring(0, 8)).CM("/").CM(f).CM("/")
                .CM("s3/aws4_request");
            stringToSign.CM(scope.ToString()).CM("\n");
            string requestHash = JTZ.q(canonicalRequest.ToString());
            stringToSign.CM(requestHash);
            // Key derivation chain: HMAC-SHA256 keyed with "AWS4" plus the secret is taken over
            // the date, then each result over the region, "s3" and "aws4_request" in turn. The
            // final key over the string to sign gives the signature bytes, which are turned into
            // hex text.
            string secret = "AWS4" + g;
            byte[] key = am.t(aE.Jc(secret), aE.Jc(n[0].Substring(0, 8)), "SHA256");
            key = am.t(key, aE.Jc(f), "SHA256");
            key = am.t(key, aE.Jc("s3"), "SHA256");
            key = am.t(key, aE.Jc("aws4_request"), "SHA256");
            key = am.t(key, aE.Jc(stringToSign.ToString()), "SHA256");
            string signature = aE.JV(aE.Bh(key, false));
            JJE authorization = new JJE();
            authorization.CM("AWS4-HMAC-SHA256 Credential=")
                .CM(j).CM("/")
                .CM(scope.ToString())
                .CM(",SignedHeaders=")
                .CM(signedHeaders.ToString())
                .CM(",Signature=")
                .CM(signature);
            string result = authorization.ToString();
            return result;
        }

        /// <summary>
        /// Returns a new map and leaves the input as is. Each name goes through aE.FD while its
        /// value is kept.
        /// </summary>
        public static JBm d(JBm b)
        {
            JBm lowered = new JBm();
            JBV names = b.F();

            while (names.HL())
            {
                string name = (string)names.HT();
                lowered.w(aE.FD(name), b.h(name));
            }

            JBm result = lowered;
            return result;
        }

        /// <summary>
        /// SHA-256 of the text's bytes, hex-encoded and returned as ASCII text. It is used for the
        /// canonical request hash.
        /// </summary>
        public static string q(string b)
        {
            byte[] hash = iG.CC("sha256", aE.JQ(b));
            byte[] hex = aE.Bh(hash, false);
            string result = aE.JB(hex, "US-ASCII");
            return result;
        }

        /// <summary>
        /// Rebuilds the query after the first '?' pair by pair, as name=value joined by '&amp;'. A
        /// name with no value or an empty one still gets "=", so "?delete" gives "delete=". Returns
        /// null when there is no '?'.
        /// </summary>
        public static string I(string b)
        {
            int queryStart = b.IndexOf('?');

            if (queryStart >= 0)
            {
                JJE builder = new JJE();
                string query = JJs.I(b, queryStart + 1);
                string[] pairs = aE.FG(query, true, '&');

                for (int i = 0; i < pairs.Length; i++)
                {
                    if (i > 0)
                    {
                        builder.CM('&');
                    }

                    string[] parts = aE.FG(pairs[i], true, '=');
                    builder.CM(parts[0]).CM("=");

                    if (parts.Length == 2 && !aE.BF(parts[1]))
                    {
                        builder.CM(parts[1]);
                    }
                }

                return builder.ToString();
            }

            return null;
        }

        /// <summary>
        /// Reads an S3 XML error body. RequestTimeout becomes an Om, which JTl jobs retry; any
        /// other code becomes a YO wrapping e. An empty body, a body without /Error/Code or one
        /// that fails to parse returns e unchanged.
        /// </summary>
        public static Exception I(string b, Exception e)
        {
            if (b.Length != 0)
            {
                try
                {
                    sVV parser = new sVV();
                    parser.R(true);
                    parser.Fx(b);

                    if (parser.FJ("/Error/Code"))
                    {
                        parser.FR("/Error/Code");
                        string code = parser.A();
                        parser.FR("/Error/Message");
                        string message = parser.A();

                        if (aE.Fh(code, "RequestTimeout"))
                        {
                            Exception timeout = new Om(code, message);
                            return timeout;
                        }

                        Exception error = new YO(code, message, e);
                        return error;
                    }
                }
                catch (Exception)
                {
                }
            }

            return e;
        }

        public JTZ()
        {
        }

        private static string s3Host = "s3.amazonaws.com";
    }
}
