/*
 * Sends signed requests to an S3-style endpoint and reads bucket listings. SendRequest builds the
 * path, sets the content hash, date and token headers plus any headers held in
 * options.RetryPolicy, and signs with S3Signer.BuildAuthorization. It returns the response text
 * from RequestExecutor. ListPage builds a marker query, sends a GET through SendRequest and fills
 * a caller-supplied ListPageResult. It resets that result first, so one result object can be
 * reused for every page.
 */
namespace DataProviders {
    using System;

    internal sealed class S3Client {

        public static void ListPage(string a, string b, string c, Certificate e, ListPageResult f, ConnectionProperties g, ConnectionOptions2 h) {
            // With no marker the query is "?" + b; otherwise the marker comes first. For example,
            // c = "a/b" and b = "prefix=x" give "?marker=a%2Fb&prefix=x".
            b = ((c == null) 
                        ? ("?" + b) : ((("?marker=" + c.Replace("/", "%2F")) + "&") + b));
            string i = SendRequest("GET", a, b, new byte[0], true, g, h);
            f.Reset();
            XmlResponseParser k = new XmlResponseParser(e);
            k.i(f);
            // Both the Contents entries and the top-level ListBucketResult are parsed into the
            // same result, so keys, truncation and marker all end up in f.
            k.X(i, "/ListBucketResult/Contents");
            k.X(i, "/ListBucketResult");
            // A Message in the listing response becomes a plain exception.
            if (!KeywordValidator.uh(f.GetMessage())) {
                throw new System.Exception(f.GetMessage());
            }
        }

        public static string SendRequest(string a, string b, string c, byte[] e, bool f, ConnectionProperties g, ConnectionOptions2 h) {
            HttpRequestTemplate i = RequestFactory.W();
            RequestPopulator.of(i, g);
            SqlStringBuilder k = new SqlStringBuilder();
            // The path is the host b, a '/', then the resource c, which may itself begin with '?'
            // as in the delete and listing calls.
            k.SL("").SL(b).SL("/").SL(c);
            // The hash of e is used twice, as the x-amz-content-sha256 header and as the payload
            // hash inside the signature.
            string l = KeywordValidator.hB(KeywordValidator.YO(RequestPopulator.yd("SHA256", e), false));
            string[] m = S3Signer.GetDateHeaders();
            HttpRequestWrapper n = new HttpRequestWrapper(i, g.Ly());
            n.fc(k.ToString());
            n.e("x-amz-s3-version", "2009-02-01");
            if (!KeywordValidator.uh(h.SasToken)) {
                n.tf().Add("x-amz-security-token");
                n.e("x-amz-security-token", h.SasToken);
            }
            RequestHelper.CopyHeaders(n, h.RetryPolicy);
            n.e("x-amz-content-sha256", l);
            n.e("x-amz-date", m[0]);
            n.e("Date", m[1]);
            // o fills the scope segment that BuildAuthorization places between the date stamp and
            // "s3".
            string o = KeywordValidator.QF(UrlEncoder.F(h.AccountKey, false), h.AccountKey);
            string p = S3Signer.BuildAuthorization(a, c, o, h.BlobName, h.ContainerName, l, m, n);
            n.WR(p);
            n.WQ("application/octet-stream");
            // f decides whether the 500 status list is passed to fj. ListPage and the batch delete
            // pass true; the single-object delete passes false.
            if (f) {
                n.fj(new int[] {
                        500});
            }
            PendingRequest r = new PendingRequest(n, true);
            r.B(e);
            RequestExecutor s = new RequestExecutor();
            try {
                string w = s.r(r, a);
                return w;
            } catch (StorageException) {
                throw;
            } catch (System.Exception v) {
                throw S3Signer.ParseS3Error(s.Y(), v);
            } finally {
                // r.v() runs on every path, including a successful return.
                r.v();
            }
        }

        /// <summary>
        /// Holds one listing page: its keys, the truncation flag, an error message and the next
        /// marker. Reset clears all four, and ListPage calls it before each parse.
        /// </summary>
        public sealed class ListPageResult : ListResultBase {

            private ItemList<string> keys = new ItemList<string>();

            private bool truncated = false;

            private string message;

            private string nextMarker;

            public void ParseResponse(Certificate a) {
                HttpRequestTemplate b = a.Su();
                KeywordValidator.ua(a.Sk(), b, false);
                int c = 0;
                for (
                ; (c < b.bt("Key")); 
                ) {
                    string f = b.kH("Key", c);
                    keys.Add(f);
                    c += 1;
                }
                // Each field is set only when its element is present, so a page without NextMarker
                // keeps the null left by Reset.
                if ((b.bt("IsTruncated") > 0)) {
                    this.truncated = KeywordValidator.QG(b.bV("IsTruncated"), false);
                }
                if ((b.bt("Message") > 0)) {
                    this.message = b.bV("Message");
                }
                if ((b.bt("NextMarker") > 0)) {
                    this.nextMarker = b.bV("NextMarker");
                }
            }

            public void OnHeaders(ItemList<HttpRequestTemplate> a) {
            }

            public ItemList<string> GetKeys() {
                ItemList<string> a = keys;
                return a;
            }

            public bool IsTruncated() {
                bool a = this.truncated;
                return a;
            }

            public string GetMessage() {
                string a = this.message;
                return a;
            }

            public string GetNextMarker() {
                string a = this.nextMarker;
                return a;
            }

            public void Reset() {
                this.message = null;
                this.truncated = false;
                keys.Clear();
                this.nextMarker = null;
            }
        }
    }
}
