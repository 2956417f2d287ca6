/*
 * Builds a time-limited URL for one object. It uses the same request setup as the other
 * operations, then copies any response-header override inputs into the request configuration.
 * Finally it hands the object name and the integer value of Expires to req.R, whose string becomes
 * the url output and a pushed item.
 */
using System;
using MelmeTro;
namespace dwo240f {
    internal class JCX : JCT, RSBOperation {
        public string Info() {
            string info = "";
            return info;
        }
        public void Exec(RSBContext context) {
            string bucket = context.GetInput("Bucket");
            string obj = context.GetInput("Object");
            string expires = context.GetInput("Expires");
            JCJ req = new JCJ();
            if (LA.R()) {
                LA.TL(context, null);
                req.Cf("UsePlatformHTTPClient=true");
            }
            try {
                c(context, req);
            }
            catch (Exception e) {
                throw new RSBException("S3GetObjectUrl", LA.hx(e));
            }
            req.K(this);
            req.e(bucket);
            JCC.m(context, req);
            String[] headers = new String[]{"ResponseContentType", "ResponseContentLanguage", "ResponseExpires", "ResponseCacheControl", "ResponseContentDisposition", "ResponseContentEncoding"};


            foreach (String header in headers) {
                // Each input is read under the lower-cased header name, while the setting keeps
                // the original casing; for example, ResponseContentType is read from the
                // responsecontenttype input.
                String value = context.GetInput(header.ToLower());

                if (!LA.Gh(value)) {
                    req.Cf(header + "=" + value);
                }
            }

            // responsecontentdisposition is also covered by the loop above, so when it is set
            // req.Cf gets the same ResponseContentDisposition setting a second time.
            string responseContentDisposition = context.GetInput("responsecontentdisposition");
            if (!LA.Gh(responseContentDisposition)) {
                req.Cf("ResponseContentDisposition=" + responseContentDisposition);
            }

            // RSBUtils.GetAsInt turns the Expires input into the integer passed alongside the
            // object name.
            string url = req.R(obj, RSBUtils.GetAsInt(expires));

            context.SetOutput("url", url);
            context.PushItem(url, null);
        }
    }
}
