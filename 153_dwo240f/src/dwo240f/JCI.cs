/*
 * Runs a bucket deletion for the Bucket input. It prepares a JCJ request through the inherited c
 * setup, registers itself with req.K, passes the request to JCC.m and calls req.l. It then reports
 * the bucket name and success as outputs and pushes one item.
 */
using System;
using MelmeTro;
namespace dwo240f {
    internal class JCI : JCT, RSBOperation {
        public string Info() {
            string info = "";
            return info;
        }
        public void Exec(RSBContext context) {
            string bucket = context.GetInput("Bucket");
            JCJ req = new JCJ();
            if (LA.R()) {
                LA.TL(context, null);
                req.Cf("UsePlatformHTTPClient=true");
            }
            try {
                c(context, req);
            }
            catch (Exception e) {
                // A failure in c is rethrown under the S3DeleteBucket label, so none of the
                // outputs below are set.
                throw new RSBException("S3DeleteBucket", LA.hx(e));
            }
            req.K(this);
            req.e(bucket);
            JCC.m(context, req);
            req.l();
            context.SetOutput("Bucket", bucket);
            context.SetOutput("success", "true");
            context.PushItem("Bucket Deleted", "Bucket " + bucket + " deleted.");
        }
    }
}
