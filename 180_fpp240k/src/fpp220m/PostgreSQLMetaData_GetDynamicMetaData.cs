/*
 * Lists Amazon S3 buckets (Bel) or the objects in one bucket (BeF) and writes each result as a row
 * on the XmB operation. Both classes pass themselves to SrB as its callback target, so the listing
 * returns data through ir or P. Errors, log lines and request or response traffic go to Beq.M and
 * Beq.O. Each class stores the operation in a field before creating SrB, because every callback
 * writes through that field. Callbacks a listing does not use are left empty.
 */
using System;

namespace fpp220m {
    /// <summary>
    /// Lists buckets; each ir callback becomes one output row.
    /// </summary>
    internal class Bel : eT, JTv {

        private XmB operation;

        public String cu() { String result = ""; return result; }

        public void qt(XmB context) {
            // This must be set before SrB is created and run, since every callback dereferences
            // this.operation.
            this.operation = context;
            SrB s3 = new SrB(this);
            if (ve.v()) {
                ve.bL(context, null);
                s3.IA("UsePlatformHTTPClient=true");
            }
            // Beq.f receives the configured SrB before the listing call s3.v() starts.
            Beq.f(context, s3);
            s3.v();
        }
        /// <summary>
        /// For each bucket reported, four named values are set and then a row labelled "Bucket "
        /// plus the name is emitted. An lm exception from any of these calls is swallowed, so that
        /// bucket may be lost in part or in whole while listing goes on.
        /// </summary>
        public void ir(String bucketName, String creationDate, String ownerId, String ownerName) {
            try {
                this.operation.eK("ownerid", ownerId);
                this.operation.eK("ownername", ownerName);
                this.operation.eK("bucket", bucketName);
                this.operation.eK("created", creationDate);
                this.operation.eJ("Bucket " + bucketName, null);
            } catch (lm) {}
        }
        public void gr(int statusCode) { }
        /// <summary>
        /// Direction -1 with code 1, and the error number goes into the label; for example, 404
        /// becomes "Error: 404".
        /// </summary>
        public void Fi(int errorCode, String description) {
            Beq.M(this.operation, -1, 1, "Error: " + errorCode, description);
        }
        public void bZ(int index, int count, bool[] cancel) { }
        public void Fb(String name, String value) { }
        /// <summary>
        /// The level argument is ignored; logType becomes the label and the code is 2.
        /// </summary>
        public void xP(int level, String message, String logType) {
            Beq.M(this.operation, -1, 2, logType, message);
        }
        public void Fx(String name, String value) { }
        public void P(String bucketName, String objectName, String lastModified, long size, String etag, String ownerId, String ownerName, String uploadId, String versionId, bool isLatest, bool isDeleted) { }
        public void x(int number, String name, String modified, long size, String etag, String ownerId, String ownerName) { }
        public void FF(String name, String value) { }
        public void iN(int direction, long bytesTransferred, long totalBytes, int percentDone) { }
        public void y(byte[] data, String key, String uploadId, String etag, bool[] cancel) { }
        public void gN(String message) { }
        /// <summary>
        /// Direction 0 is labelled "S3 Request" and every other value "S3 Response".
        /// </summary>
        public void gl(int direction) {
            Beq.M(this.operation, direction, 1, (direction == 0 ? "S3 Request" : "S3 Response"), "Listing buckets.");
        }
        /// <summary>
        /// Raw traffic bytes are forwarded unchanged with code 3.
        /// </summary>
        public void il(int direction, long bytesTransferred, int percentDone, byte[] text) {
            Beq.O(this.operation, direction, 3, (direction == 0 ? "S3 Request" : "S3 Response"), text);
        }
    }


    /// <summary>
    /// Lists the objects in the Bucket setting, narrowed by Folder and FileMask, and emits one row
    /// for each object that passes.
    /// </summary>
    internal class BeF : eT, JTv {

        public String cu() { String result = ""; return result; }

        public void qt(XmB context) {
            this.operation = context;
            Xyw output = context.lb();
            bool outputStarted = false;
            SrB s3 = new SrB(this);
            if (ve.v()) {
                ve.bL(context, null);
                s3.IA("UsePlatformHTTPClient=true");
            }
            this.bucket = context.yu("Bucket");
            this.folder = context.yu("Folder");
            // Normalizes the folder for the StartsWith test in P: "/logs" becomes "logs/" and
            // "logs/" stays as is. Only one leading slash is removed, so "//logs" becomes
            // "/logs/".
            if (!ve.gF(this.folder)) {
                if (this.folder.StartsWith("/")) {
                    this.folder = this.folder.Substring(1);
                }
                if ( ! this.folder.EndsWith("/")) {
                    this.folder += "/";
                }
            }
            String prefix = context.yu("ObjectPrefix");
            // An explicit ObjectPrefix wins. Otherwise the prefix is cleared to "" unless
            // PushPrefix reads as true, with false as the default.
            if (!ve.gF(prefix)) {
                s3.W(prefix);
            } else {
                if ( ! ve.kd(context.yu("PushPrefix"), false)) {
                    s3.W("");
                }
            }
            bool fetchAll = false;
            int maxObjects;
            // With no MaxObject setting, maxObjects is -1. Any negative result means fetch
            // everything, and that value is still passed on as "MaxObjects=-1".
            if ( ve.gF(context.yu("MaxObject"))) {
                maxObjects = -1;
            } else {
                maxObjects = Byi.v(context.yu("MaxObject"));
            }
            if (maxObjects < 0) {
                fetchAll = true;
            }
            s3.IA("MaxObjects=" + maxObjects);
            this.fileMask = context.yu("FileMask");
            s3.f(this.bucket);
            Beq.f(context, s3);
            // When fetchAll is false, s3.O() runs exactly once. When it is true, the loop repeats
            // for as long as s3.C() fails the ve.gF test after a call.
            do {
                s3.O();
                if (fetchAll && !ve.gF(s3.C())) {
                    // output.rr is called only once, on the first repeated page, and Beo.E then
                    // runs for every such page.
                    if ( ! outputStarted) {
                        output.rr(context.NZ());
                        outputStarted = true;
                    }
                    Beo.E(output, (uF)context.rF("connection"));
                }
            } while(fetchAll && !ve.gF(s3.C()));
        }

        public void ir(String bucketName, String creationDate, String ownerId, String ownerName) { }
        public void gr(int statusCode) { }
        public void Fi(int errorCode, String description) {
            Beq.M(this.operation, -1, 1, "Error: " + errorCode, description);
        }
        public void bZ(int index, int count, bool[] cancel) { }
        public void Fb(String name, String value) { }
        public void xP(int level, String message, String logType) {
            Beq.M(this.operation, -1, 2, logType, message);
        }
        public void Fx(String name, String value) { }
        public void P(String bucketName, String objectName, String lastModified, long size, String etag, String ownerId, String ownerName, String uploadId, String versionId, bool isLatest, bool isDeleted) {
            // Objects of size zero or less produce no values and no row.
            if (size > 0) {
                try {
                    // These values are set before the folder and mask tests, so they are written
                    // even for objects that are then filtered out without a row.
                    this.operation.eK("ownerid", ownerId);
                    this.operation.eK("ownername", ownerName);
                    this.operation.eK("object", objectName);
                    this.operation.eK("bucket", bucketName);
                    this.operation.eK("lastmod", lastModified);
                    this.operation.eK("isDeleted", ve.gT(isDeleted));
                    this.operation.eK("isLatest", ve.gT(isLatest));
                    this.operation.eK("etag", etag);
                    this.operation.eK("size", ve.gP(size));
                    this.operation.eK("uploadId", uploadId);
                    this.operation.eK("versionId", versionId);

                    if (ve.gF(this.folder)) {
                        if (ve.gF(this.fileMask)) {
                            this.operation.eJ(objectName, "Object " + objectName + " in bucket " + this.bucket);
                        } else {
                            // With a mask, the name must pass vw.s and must not end in "/", which
                            // excludes folder-like keys.
                            if (vw.s(objectName, this.fileMask) && ! objectName.EndsWith("/")) {
                                this.operation.eJ(objectName, "Object " + objectName + " in bucket " + this.bucket);
                            }
                        }
                    } else {
                        // With folder "logs/", "logs/a.txt" passes this test while
                        // "archive/logs/a.txt" does not.
                        if (objectName.StartsWith(this.folder)) {
                            if (ve.gF(this.fileMask)) {
                                this.operation.eJ(objectName, "Object " + objectName + " in bucket " + this.bucket);
                            } else {
                                if (vw.s(objectName, this.fileMask) && ! objectName.EndsWith("/")) {
                                    this.operation.eJ(objectName, "Object " + objectName + " in bucket " + this.bucket);
                                }
                            }
                        }
                    }
                } catch (lm) { }
            }
        }
        public void x(int number, String name, String modified, long size, String etag, String ownerId, String ownerName) { }
        public void FF(String name, String value) { }
        public void iN(int direction, long bytesTransferred, long totalBytes, int percentDone) { }
        public void y(byte[] data, String key, String uploadId, String etag, bool[] cancel) { }
        public void gN(String message) { }
        /// <summary>
        /// folder, bucket and fileMask are filled in qt before the listing starts and are read by
        /// every P callback.
        /// </summary>
        private String folder;
        private String bucket;
        private String fileMask;
        private XmB operation;
        public void gl(int direction) {
            Beq.M(this.operation, direction, 1, (direction == 0 ? "S3 Request" : "S3 Response"), "Listing objects.");
        }
        public void il(int direction, long bytesTransferred, int percentDone, byte[] text) {
            Beq.O(this.operation, direction, 3, (direction == 0 ? "S3 Request" : "S3 Response"), text);
        }
    }
}
