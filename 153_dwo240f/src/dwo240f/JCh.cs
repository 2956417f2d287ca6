/*
 * Reports buckets as items. With no Buckets input it registers itself via req.K and calls req.m. A
 * comma-separated Buckets value is instead checked name by name with req.e and req.Q, and Exec
 * calls gA itself for each bucket found. gA sets the owner, name and creation outputs and pushes
 * one item per bucket. The error, log and traffic callbacks log through JCC using the context
 * saved at the start of Exec.
 */
using System;
using MelmeTro;
namespace dwo240f {
    internal class JCh : JCT, RSBOperation, fY, fI {
        RSBContext context;
        public JCh() {}
        public string Info() {
            string info = "";
            return info;
        }
        public void Exec(RSBContext context) {
            this.context = context;
            // The request is constructed with this cast to fY, as in JCZ.
            JCJ req = new JCJ((fY)this);
            if (LA.R()) {
                LA.TL(context, null);
                req.Cf("UsePlatformHTTPClient=true");
            }
            try {
                c(context, req);
            }
            catch(Exception e) {
                throw new RSBException("S3ListBuckets", LA.hx(e));
            }
            // JCC.m runs before the Buckets input is read, so both paths share it.
            JCC.m(context, req);
            string buckets = context.GetInput("Buckets");
            if (LA.Gh(buckets)) {
                // Only this path registers this via req.K; the named-bucket path below does not.
                req.K(this);
                req.m();
            }
            else {
                // LA.NS splits on commas, and names are processed in order. For "a,b", if "b"
                // fails, "a" has already been pushed and the exception stops the operation.
                String[] bucketArray = LA.NS(buckets, ",");
                foreach (String aBucket in bucketArray) {
                    req.e(aBucket);
                    bool exists;
                    try {
                        // Any exception from req.Q is rewrapped with the bucket name and the LA.hx
                        // reason.
                        exists = req.Q();
                    }
                    catch (Exception e) {
                        throw new RSBException("S3ListBuckets", "Could not retrieve bucket '" + aBucket + "'. Reason: " + LA.hx(e) + ".");
                    }
                    if (exists) {
                        // Only the name is known here, so the owner and creation outputs are set
                        // to null.
                        gA(aBucket, null, null, null);
                    }
                    else {
                        // A false result from req.Q is also fatal, with the reason "Bucket does
                        // not exist".
                        throw new RSBException("S3ListBuckets", "Could not retrieve bucket '" + aBucket + "'. Reason: " + "Bucket does not exist" + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Sets the four outputs and then pushes an item labelled "Bucket " plus the name.
        /// </summary>
        public void gA(String bucket, String date, String ownerID, String ownerDisplayName) {
            try {
                context.SetOutput("ownerid", ownerID);
                context.SetOutput("ownername", ownerDisplayName);
                context.SetOutput("bucket", bucket);
                context.SetOutput("created", date);

                context.PushItem("Bucket " + bucket, null);
            }
            catch (RSBException) {}
        }

        public void gs(int value) {}

        public void gD(int errorCode, String description) {
            JCC.l(context, -1, 1, "Error: " + errorCode, description);
        }

        public void DP(int first, int second, bool[] flags) {}

        public void gJ(String name, String value) {}

        public void k(int level, String message, String logType) {
            JCC.l(context, -1, 2, logType, message);
        }

        public void JB(String name, String value) {}

        public void s(String bucket, String objectName, String lastModified, long size, String etag, String ownerId, String ownerName, String uploadId, String versionId, bool isLatest, bool isDeleted) {}

        public void J(int number, String name, String value, long size, String etag, String ownerId, String ownerName) {}

        public void JN(String name, String value) {}

        public void gq(int direction, long bytesTransferred, long totalBytes, int percentDone) {}

        public void gg(String message) {}

        /// <summary>
        /// Logged at level 1, labelled "S3 Request" for direction 0 and "S3 Response" otherwise.
        /// </summary>
        public void gD(int direction) {
            JCC.l(context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing buckets.");
        }

        public void V(int direction, long bytesTransferred, int percentDone, byte[] data) {
            JCC.t(context, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
        }

    }

}
