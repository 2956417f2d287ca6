/*
 * Lists a bucket's objects and pushes the matching ones as items, registering itself with req.K as
 * the fY/fI target. Exec saves the context and the Bucket, Folder and FileMask inputs in fields.
 * It then configures prefix and MaxObjects on the JCJ request and loops on req.i(). The s method
 * turns each reported object into outputs and filters it by size, folder prefix and mask. Of the
 * other callbacks, the error, log and traffic ones forward to JCC and the rest are empty.
 */
using System;
using MelmeTro;
namespace dwo240f {
    internal class JCZ : JCT, RSBOperation, fY, fI {
        /// <summary>
        /// bucket, folder and mask are read by s, so Exec sets them before req.i() runs.
        /// </summary>
        String bucket;
        String folder;
        String mask;
        RSBContext context;
        public JCZ() {}
        public string Info() {
            string info = "";
            return info;
        }
        public void Exec(RSBContext context) {
            this.context = context;
            RSBItem item = context.CreateItem();
            bool outputOnce = false;
            // Unlike JCI and JCX, the request is constructed with this cast to fY.
            JCJ req = new JCJ((fY)this);
            if (LA.R()) {
                LA.TL(context, null);
                req.Cf("UsePlatformHTTPClient=true");
            }
            try {
                c(context, req);
            }
            catch(Exception e) {
                throw new RSBException("S3ListObjects", LA.hx(e));
            }
            req.K(this);
            this.bucket = context.GetInput("Bucket");
            this.folder = context.GetInput("Folder");
            // Normalises the folder to end with "/": a leading "/" is handed to JqD.H with 1, and
            // a missing trailing slash is appended, so "logs" becomes "logs/". This value is later
            // matched with StartsWith in s.
            if (!LA.Gh(this.folder)) {
                if (this.folder.StartsWith("/")) {
                    this.folder = JqD.H(this.folder, 1);
                }
                if (!this.folder.EndsWith("/")) {
                    this.folder = this.folder + "/";
                }
            }

            String objectPrefix = context.GetInput("ObjectPrefix");
            // When ObjectPrefix is set it goes to req.i as is. Otherwise req.i gets "" unless
            // LA.LS returns true for PushPrefix (default false), in which case req.i is not called
            // here.
            if (!LA.Gh(objectPrefix)) {
                req.i(objectPrefix);
            }
            else if (!LA.LS(context.GetInput("PushPrefix"), false)) {
                req.i("");
            }

            bool continued = false;

            int maxObjs;

            // A MaxObject input flagged by LA.Gh becomes -1. For example, MaxObject "50" gives 50
            // and "" gives -1.
            if (LA.Gh(context.GetInput("MaxObject"))) {
                maxObjs = -1;
            }
            else {
                maxObjs = RSBUtils.GetAsInt(context.GetInput("MaxObject"));
            }

            // Only a negative limit turns on repeated passes. With 50 the loop below runs req.i()
            // once and exits, because continue jumps to the while test, which is then false.
            if (maxObjs < 0) {
                continued = true;
            }

            // The limit is passed as a string setting even when it is -1.
            req.Cf("MaxObjects=" + maxObjs);

            mask = context.GetInput("FileMask");
            req.e(bucket);
            JCC.m(context, req);
            // Each pass calls req.i(). The loop repeats only while continued holds and req.U() is
            // not flagged by LA.Gh, and the same test guards the body.
            do {
                req.i();
                if (!continued || LA.Gh(req.U())) {
                    continue;
                }
                // The input item is copied into item on the first pass only, and later passes
                // reuse it.
                if (!outputOnce) {
                    item.CopyFrom(context.GetInputItem());
                    outputOnce = true;
                }
                // VWg.b receives the item together with the connection object stored in the
                // context under "connection".
                VWg.b(item, (fk)context.GetObject("connection"));
            } while (continued && !LA.Gh(req.U()));
        }

        public void gA(String bucket, String creationDate, String ownerId, String ownerName) {}
 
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

        public void s(String bucketName, String objectName, String lastModified, long size, String etag, String ownerId, String ownerName, String uploadId, String versionId, bool isLatest, bool isDeleted) {
            // Entries of size 0 or less are skipped entirely: no outputs and no item.
            if (size > 0) {
                try {
                    // The outputs are set before the folder and mask checks, so an entry that is
                    // filtered out still leaves its values as the current outputs.
                    context.SetOutput("ownerid", ownerId);
                    context.SetOutput("ownername", ownerName);
                    context.SetOutput("object", objectName);
                    context.SetOutput("bucket", bucketName);
                    context.SetOutput("lastmod", lastModified);
                    context.SetOutput("isDeleted", LA.Gi(isDeleted));
                    context.SetOutput("isLatest", LA.Gi(isLatest));
                    context.SetOutput("etag", etag);
                    context.SetOutput("size", LA.GG(size));
                    context.SetOutput("uploadId", uploadId);
                    context.SetOutput("versionId", versionId);

                    // With no folder, every entry is pushed when no mask is given. With a mask, an
                    // entry is pushed only if Ls.t matches and the name does not end with "/".
                    if (LA.Gh(this.folder)) {
                        if (LA.Gh(mask)) {
                            context.PushItem(objectName, "Object " + objectName + " in bucket " + this.bucket);
                        }
                        else if (Ls.t(objectName, mask) && !objectName.EndsWith("/")) {
                            context.PushItem(objectName, "Object " + objectName + " in bucket " + this.bucket);
                        }
                    }
                    else if (objectName.StartsWith(this.folder)) {
                        if (LA.Gh(mask)) {
                            context.PushItem(objectName, "Object " + objectName + " in bucket " + this.bucket);
                        }
                        else if (Ls.t(objectName, mask) && !objectName.EndsWith("/")) {
                            context.PushItem(objectName, "Object " + objectName + " in bucket " + this.bucket);
                        }
                    }
                }
                catch(RSBException) {}
            }
        }

        public void J(int number, String name, String value, long size, String etag, String ownerId, String ownerName) {}

        public void JN(String name, String value) {}

        public void gq(int direction, long bytesTransferred, long totalBytes, int percentDone) {}

        public void gg(String message) {}

        /// <summary>
        /// Logged at level 1, labelled "S3 Request" for direction 0 and "S3 Response" otherwise.
        /// </summary>
        public void gD(int direction) {
            JCC.l(context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing objects.");
        }

        public void V(int direction, long bytesTransferred, int percentDone, byte[] data) {
            JCC.t(context, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
        }

    }

}
