/*
 * Deletes objects from an S3-style bucket, either one object with a single DELETE or every key
 * under a prefix. The prefix branch lists pages and posts a batched multi-object delete request
 * for each page. Perform takes the host and path from the shared options and picks the branch by
 * options.UseHttps. Both branches send through S3Client.SendRequest, which signs each request. The
 * batch branch puts a Content-MD5 value into options.RetryPolicy, whose entries SendRequest copies
 * onto the request headers.
 */
namespace DataProviders {
    using System;

    internal sealed class BlobDeleteOperation : SingleOperation {

        private ConnectionOptions2 options;

        public BlobDeleteOperation(ConnectionOptions2 a, ConnectionProperties b) : 
                base(b) {
            options = a;
        }

        public void DeleteObject(string a, string b) {
            S3Client.SendRequest("DELETE", a, b, new byte[0], false, context, options);
        }

        public void DeleteByPrefix(string a, string b) {
            string c;
            if (KeywordValidator.uh(b)) {
                c = "";
            } else {
                // Slashes in the prefix are written as %2F, so "dir/sub" becomes
                // "prefix=dir%2Fsub".
                c = ("prefix=" + b.Replace("/", "%2F"));
            }
            Certificate e = new HttpClientFactory().N();
            S3Client.ListPageResult f = new S3Client.ListPageResult();
            // g holds the marker for the next listing page; null makes the first ListPage call
            // start from the beginning of the listing.
            string g = null;
            for (
            ; true; 
            ) {
                S3Client.ListPage(a, c, g, e, f, context, options);
                ItemList<string> i = f.GetKeys();
                // An empty page ends the loop before any delete request is built.
                if ((i.CountItems() == 0)) {
                    break;
                }
                SqlStringBuilder k = new SqlStringBuilder();
                k.SL("<Delete xmlns=\"http://s3.amazonaws.com/doc/2006-03-01" +
                        "/\">");
                TextEnumerator<string> m = i.GetItemEnumerator();
                try {
                    for (
                    ; m.MoveNext(); 
                    ) {
                        string l = m.Current;
                        // The last key seen becomes the marker, unless the listing supplies a
                        // NextMarker below.
                        g = l;
                        // Keys are XML-escaped so that names containing <, & or quotes keep the
                        // request body well formed.
                        k.SL("<Object><Key>").SL(System.Security.SecurityElement.Escape(l)).SL("</Key></Object>");
                    }
                } finally {
                    if ((m != null)) {
                        ((IDisposable)(m)).Dispose();
                    }
                }
                k.SL("<Quiet>false</Quiet></Delete>");
                if ((f.GetNextMarker() != null)) {
                    g = f.GetNextMarker();
                }
                // Truncation is read here because f.Reset() clears it later, before the delete
                // response is parsed into the same object.
                bool n = f.IsTruncated();
                byte[] o = KeywordValidator.hk(k.ToString());
                HmacSigner s = new HmacSigner();
                s.O(7);
                s.i(false);
                s.K(o);
                s.B();
                string p = KeywordValidator.hT(s.v());
                // The policy is created on first use and then kept on the shared options, so later
                // requests with these options carry its entries too.
                if ((options.RetryPolicy == null)) {
                    options.RetryPolicy = new RetryPolicy();
                }
                options.RetryPolicy.B("Content-MD5", p);
                string u = S3Client.SendRequest("POST", a, "?delete", o, true, context, options);
                f.Reset();
                XmlResponseParser r = new XmlResponseParser(e);
                r.i(f);
                r.X(u, "/DeleteResult/Error");
                // A message parsed from any /DeleteResult/Error element aborts the whole prefix
                // delete with a plain exception carrying that message.
                if (!KeywordValidator.uh(f.GetMessage())) {
                    throw new System.Exception(f.GetMessage());
                }
                // Pages continue only while the listing reported itself as truncated.
                if (!n) {
                    break;
                }
            }
        }

        public override void Perform() {
            string a = S3Signer.BuildHost(options.EnableRetry, options.AccountName, options.AccountKey);
            string b = RequestHelper.CombinePath(options.Path, options.Host);
            if (options.UseHttps) {
                // With UseHttps set, everything under the path is deleted; otherwise a single
                // DELETE is sent for that exact path.
                this.DeleteByPrefix(a, b);
            } else {
                this.DeleteObject(a, b);
            }
        }
    }
}
