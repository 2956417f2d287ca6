/*
 * Deletes one object from a bucket, and registers itself with req.K as the fY/fI target for the
 * request. Exec saves the context first because the callback methods log through it. After req.ao
 * runs, the code and error fields set by gD(int, string) decide whether Exec throws an EM or
 * reports success. All other callback methods are either empty or forward log lines and raw bytes
 * to JCC.
 */
using System;
using MelmeTro;
namespace dwo240f {
    internal class JCY : JCT, RSBOperation, fY, fI {
        /// <summary>
        /// Assigned at the start of Exec; the callback methods that log pass it to JCC, so they
        /// have no context until Exec runs.
        /// </summary>
        RSBContext context;
        public string Info() {
            string info = "";
            return info;
        }
        public void Exec(RSBContext context) {
            this.context = context;
            string bucket = context.GetInput("Bucket");
            string obj = context.GetInput("Object");
            JCJ req = new JCJ();
            if (LA.R()) {
                LA.TL(context, null);
                req.Cf("UsePlatformHTTPClient=true");
            }
            try {
                c(context, req);
            }
            catch (Exception e) {
                throw new RSBException("S3DeleteObject", LA.hx(e));
            }
            req.K(this);
            req.e(bucket);
            JCC.m(context, req);
            req.ao(obj);
            // Both conditions must hold: code stays -1 unless gD(int, string) ran. For example,
            // code 7 with description "denied" throws EM "7: denied", and no outputs are set.
            if (this.code != -1 && error != null) {
                throw new EM(this.code + ": " + error);
            }
            context.SetOutput("Bucket", bucket);
            context.SetOutput("Object", obj);
            context.SetOutput("success", "true");
            context.PushItem("Object Deleted", "Object " + obj + " in bucket " + bucket + " deleted.");
        }
        /// <summary>
        /// The -1 default marks that no error was recorded during this Exec.
        /// </summary>
        private int code = -1;
        private string error = null;
        public void gA(String bucket, String creationDate, String ownerId, String ownerName) {
        }
        public void gs(int value) {
        }
        /// <summary>
        /// Stores the code and description for the check in Exec and logs them with direction -1 at
        /// level 1. A later call overwrites an earlier one.
        /// </summary>
        public void gD(int errorCode, String description) {
            this.code = errorCode;
            error = description;
            JCC.l(context, -1, 1, "Error: " + errorCode, description);
        }
        public void DP(int first, int second, bool[] flags) {
        }
        public void gJ(String name, String value) {
        }
        public void k(int level, String message, String logType) {
            JCC.l(context, -1, 2, logType, message);
        }
        public void JB(String name, String value) {
        }
        public void s(String bucket, String objectName, String lastModified, long size, String etag, String ownerId, String ownerName, String uploadId, String versionId, bool isLatest, bool isDeleted) {
        }
        public void J(int number, String name, String value, long size, String etag, String ownerId, String ownerName) {
        }
        public void JN(String name, String value) {
        }
        public void gq(int direction, long bytesTransferred, long totalBytes, int percentDone) {
        }
        public void gg(String message) {
        }
        /// <summary>
        /// Overload keyed only by direction: 0 labels the entry "S3 Request", and any other value
        /// labels it "S3 Response".
        /// </summary>
        public void gD(int direction) {
            JCC.l(context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Deleting object.");
        }
        /// <summary>
        /// Raw bytes go to JCC.t at level 3, using the same request/response labelling as gD(int).
        /// </summary>
        public void V(int direction, long bytesTransferred, int percentDone, byte[] data) {
            JCC.t(context, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
        }
    }
}
