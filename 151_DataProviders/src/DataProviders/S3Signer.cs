/*
 * Builds the parts of an AWS Signature Version 4 request for an S3-style service: the host, two
 * date header values and the Authorization header. It also turns an XML error body into an
 * exception. BuildAuthorization reads the request's headers and URL, so the caller must set every
 * header before calling it and attach the result afterwards. One GetDateHeaders array must serve
 * as both the header values and the signature date for the same request.
 */
namespace DataProviders {
    using System;
    using System.Globalization;

    internal sealed class S3Signer {

        /// <summary>
        /// a selects virtual-host style, with b before the "s3." host, or path style, with b after
        /// the host and a '/'.
        /// </summary>
        public static string BuildHost(bool a, string b, string c) {
            SqlStringBuilder e = new SqlStringBuilder();
            string f = UrlEncoder.e(c);
            string g = ("s3." + f);
            if (a) {
                e.SL(b).SL(".").SL(g);
            } else {
                e.SL(g).SL("/").SL(b);
            }
            string h = e.ToString();
            return h;
        }

        public static string[] GetDateHeaders() {
            string[] a = new string[2];
            DateTime b = DateTime.UtcNow;
            // Both values come from a single UtcNow reading so that x-amz-date and Date agree. The
            // first eight characters of the compact form are the date stamp used in the scope.
            a[0] = b.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
            a[1] = b.ToString("R");
            string[] c = a;
            return c;
        }

        public static string BuildAuthorization(string a, string b, string c, string e, string f, string g, string[] h, HttpRequestWrapper k) {
            SqlStringBuilder m = new SqlStringBuilder();
            string n = k.tR();
            // Header names are normalized into a fresh policy, and host is added from the request
            // URL, so host is always among the signed headers.
            RetryPolicy o = NormalizeHeaders(k.Dg());
            o.B("host", KeywordValidator.wh(n));
            string[] p = KeywordValidator.ww(o);
            int s = 0;
            for (
            ; (s < p.Length); 
            ) {
                // Signed header names are joined with ';' in the order ww returns, and the
                // canonical header lines below use that same order, as the standard requires.
                if ((s > 0)) {
                    m.SL(";");
                }
                m.SL(KeywordValidator.wB(p[s]));
                s += 1;
            }
            string[] u = new string[p.Length];
            int v;
            for (v = 0; (v < u.Length); v += 1) {
                u[v] = ((string)(o.B(p[v])));
            }
            SqlStringBuilder w = new SqlStringBuilder();
            // The canonical request is laid out as: method; '/' plus the path before any '?'; the
            // canonical query; one name:value line per header; a blank line; the signed header
            // list; and the payload hash g.
            w.SL(a).SL("\n/");
            int y = b.IndexOf('?');
            // With '?' at index 0 no path is written, so "?delete" contributes only "/" before its
            // query.
            if ((y > 0)) {
                w.SL(SqlFormatter.A(b, 0, y));
            } else {
                if (((y < 0) 
                            && (b.Length > 0))) {
                    w.SL(b);
                }
            }
            w.SL("\n");
            string z = GetCanonicalQuery(b);
            if (!KeywordValidator.uh(z)) {
                w.SL(z);
            }
            w.SL("\n");
            for (v = 0; (v < p.Length); v += 1) {
                w.SL(p[v]);
                w.SL(":");
                w.SL(u[v]);
                w.SL("\n");
            }
            w.SL("\n");
            w.SL(m.ToString());
            w.SL("\n");
            w.SL(g);
            SqlStringBuilder aa = new SqlStringBuilder();
            // The string to sign is the algorithm name, the compact date, the scope, and the hex
            // SHA-256 of the canonical request, each on its own line.
            aa.SL("AWS4-HMAC-SHA256\n").SL(h[0]).SL("\n");
            SqlStringBuilder ab = new SqlStringBuilder();
            ab.SL(h[0].Substring(0, 8)).SL("/").SL(c).SL("/").SL("s3/aws4_request");
            aa.SL(ab.ToString()).SL("\n");
            string ac = Sha256Hex(w.ToString());
            aa.SL(ac);
            string ad = ("AWS4" + e);
            // The key chain starts from "AWS4" + e and runs through HashHelper.r with the date
            // stamp, then c, "s3" and "aws4_request". A last call with the string to sign gives
            // the signature bytes.
            byte[] ae = HashHelper.r(KeywordValidator.hk(ad), KeywordValidator.hk(h[0].Substring(0, 8)), "SHA256");
            ae = HashHelper.r(ae, KeywordValidator.hk(c), "SHA256");
            ae = HashHelper.r(ae, KeywordValidator.hk("s3"), "SHA256");
            ae = HashHelper.r(ae, KeywordValidator.hk("aws4_request"), "SHA256");
            ae = HashHelper.r(ae, KeywordValidator.hk(aa.ToString()), "SHA256");
            string af = KeywordValidator.hB(KeywordValidator.YO(ae, false));
            SqlStringBuilder ag = new SqlStringBuilder();
            // The Credential field uses f followed by the same scope that was signed, so the
            // service can rebuild the string to sign.
            ag.SL("AWS4-HMAC-SHA256 Credential=").SL(f).SL("/").SL(ab.ToString()).SL(",SignedHeaders=").SL(m.ToString()).SL(",Signature=").SL(af);
            string ah = ag.ToString();
            return ah;
        }

        public static RetryPolicy NormalizeHeaders(RetryPolicy a) {
            RetryPolicy b = new RetryPolicy();
            KeyEnumerator c = a.Y();
            for (
            ; c.fd(); 
            ) {
                string e = ((string)(c.fL()));
                b.B(KeywordValidator.wB(e), a.B(e));
            }
            RetryPolicy f = b;
            return f;
        }

        public static string Sha256Hex(string a) {
            byte[] b = RequestPopulator.yd("sha256", KeywordValidator.hM(a));
            byte[] c = KeywordValidator.YO(b, false);
            string e = KeywordValidator.EE(c, "US-ASCII");
            return e;
        }

        /// <summary>
        /// Returns null when a has no '?'. Otherwise the text after it is split on '&amp;' and each
        /// part on '='. Each name is written followed by '=', and the value is added only when
        /// there are exactly two parts and uh reports the value as present.
        /// </summary>
        public static string GetCanonicalQuery(string a) {
            int b = a.IndexOf('?');
            string k;
            if ((b >= 0)) {
                SqlStringBuilder c = new SqlStringBuilder();
                string e = SqlFormatter.U(a, (b + 1));
                string[] f = KeywordValidator.Lg(e, true, '&');
                for (int g = 0; (g < f.Length); g += 1) {
                    if ((g > 0)) {
                        c.SL('&');
                    }
                    string[] h = KeywordValidator.Lg(f[g], true, '=');
                    c.SL(h[0]).SL("=");
                    if (((h.Length == 2) 
                                && !KeywordValidator.uh(h[1]))) {
                        c.SL(h[1]);
                    }
                }
                k = c.ToString();
            } else {
                k = null;
            }
            return k;
        }

        public static System.Exception ParseS3Error(string a, System.Exception b) {
            // An empty body or any parse failure returns b unchanged.
            if ((a.Length != 0)) {
                try {
                    XmlDocumentParser c = new XmlDocumentParser();
                    c.i(true);
                    c.xA(a);
                    if (c.xj("/Error/Code")) {
                        c.Z("/Error/Code");
                        string e = c.v();
                        c.Z("/Error/Message");
                        string f = c.v();
                        // Only a code matching RequestTimeout becomes a StorageException, which
                        // the retry loops retry; other codes become a NotSupportedException2
                        // wrapping b.
                        if (KeywordValidator.QO(e, "RequestTimeout")) {
                            return new StorageException(e, f);
                        }
                        return new NotSupportedException2(e, f, b);
                    }
                } catch (System.Exception) {
                }
            }
            return b;
        }
    }
}
