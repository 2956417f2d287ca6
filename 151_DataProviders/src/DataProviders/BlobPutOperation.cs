/*
 * Uploads one buffered payload as a single signed S3-style PUT, retried by the RetryingAction
 * loop. The constructor takes the bytes out of the ContentSource once. Execute hashes the bytes
 * with SHA-256, sets the x-amz headers, signs with S3Signer.BuildAuthorization and sends through
 * RequestExecutor. Before sending, EnsureNotExists walks the bucket listing and throws if a key
 * matching the target path already exists. Setting options.EnableLogging skips that check.
 */
namespace DataProviders {
    using System;

    internal sealed class BlobPutOperation : RetryingAction {

        private ConnectionOptions2 options;

        private byte[] data;

        public BlobPutOperation(ContentSource a, ConnectionOptions2 b, ConnectionProperties c) : 
                base(c) {
            this.options = b;
            // The payload is read once here, so every retry of Execute sends the same bytes and
            // the same hash.
            this.data = a.K();
        }

        private void EnsureNotExists(string a, string b) {
            string c;
            // With EnableLogging set, the existence check is skipped and the upload proceeds
            // directly.
            if (this.options.EnableLogging) {
                return;
            }
            if (KeywordValidator.uh(b)) {
                c = "";
            } else {
                c = ("prefix=" + b.Replace("/", "%2F"));
            }
            Certificate e = new HttpClientFactory().N();
            S3Client.ListPageResult f = new S3Client.ListPageResult();
            string g = null;
            for (
            ; true; 
            ) {
                S3Client.ListPage(a, c, g, e, f, context, this.options);
                // Paging uses the same marker scheme as the prefix delete: the last key, replaced
                // by NextMarker when given, until the listing is no longer truncated.
                TextEnumerator<string> m = f.GetKeys().GetItemEnumerator();
                try {
                    for (
                    ; m.MoveNext(); 
                    ) {
                        string k = m.Current;
                        g = k;
                        // A key for which KeywordValidator.QO(k, b) holds stops the upload before
                        // any data is sent. The thrown exception is not a NotSupportedException2,
                        // so RunWithRetry does not retry it.
                        if (KeywordValidator.QO(k, b)) {
                            throw new System.Exception(("An object with name " 
                                            + (b + " is existing already.")));
                        }
                    }
                } finally {
                    if ((m != null)) {
                        ((IDisposable)(m)).Dispose();
                    }
                }
                if ((f.GetNextMarker() != null)) {
                    g = f.GetNextMarker();
                }
                bool h = f.IsTruncated();
                if (!h) {
                    break;
                }
            }
        }

        protected internal override void Execute() {
            HttpRequestTemplate a = RequestFactory.W();
            RequestPopulator.of(a, context);
            string b = S3Signer.BuildHost(this.options.EnableRetry, this.options.AccountName, this.options.AccountKey);
            string c = RequestHelper.CombinePath(this.options.Path, this.options.Host);
            this.EnsureNotExists(b, c);
            SqlStringBuilder e = new SqlStringBuilder();
            e.SL("").SL(b).SL("/").SL(c);
            // f is both sent as x-amz-content-sha256 and passed as the payload hash inside the
            // signature, so the two always match.
            string f = KeywordValidator.hB(KeywordValidator.YO(RequestPopulator.yd("SHA256", this.data), false));
            string[] g = S3Signer.GetDateHeaders();
            HttpRequestWrapper h = new HttpRequestWrapper(a, context.Ly());
            h.fc(e.ToString());
            h.e("x-amz-s3-version", "2009-02-01");
            // The token header is added, and its name passed to h.tf(), only when
            // KeywordValidator.uh(SasToken) is false.
            if (!KeywordValidator.uh(this.options.SasToken)) {
                h.tf().Add("x-amz-security-token");
                h.e("x-amz-security-token", this.options.SasToken);
            }
            // Extra headers from options.RetryPolicy are set before the hash and date headers.
            RequestHelper.CopyHeaders(h, this.options.RetryPolicy);
            h.e("x-amz-content-sha256", f);
            h.e("x-amz-date", g[0]);
            h.e("Date", g[1]);
            string k = KeywordValidator.QF(UrlEncoder.F(this.options.AccountKey, false), this.options.AccountKey);
            // Signing comes after all headers are set, because BuildAuthorization reads the
            // request's headers to build the signed header list.
            string l = S3Signer.BuildAuthorization("PUT", c, k, this.options.BlobName, this.options.ContainerName, f, g, h);
            h.WR(l);
            h.WQ("application/octet-stream");
            h.fh(true);
            h.fj(new int[] {
                    500});
            PendingRequest m = new PendingRequest(h, true);
            m.B(this.data);
            RequestExecutor n = new RequestExecutor();
            try {
                n.r(m, "PUT");
            } catch (StorageException) {
                throw;
            } catch (System.Exception r) {
                // A StorageException is rethrown unchanged so that RunWithRetry can retry it. Any
                // other failure is replaced by the error parsed from n.Y(), which is a
                // StorageException only for a RequestTimeout code.
                throw S3Signer.ParseS3Error(n.Y(), r);
            } finally {
                // m.v() runs whether the send succeeded or failed.
                m.v();
            }
        }
    }
}
