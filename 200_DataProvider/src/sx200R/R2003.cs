using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Net.Sockets;
namespace sx200R {
    /// <summary>
    /// Uploads a file to an Amazon S3 Bucket.
    /// </summary>
    internal  class kdG : kdT, Gm {
        /// <summary>
        /// Fires for each event. 
        /// </summary>
        /// <returns>Always blank.</returns>
        public  string Tu() {
            string result = "";
            return result;
        }
        private void PrepareLocalFile(string path) {
            SuF file = new SuF();
            file.k(path);
            file.e();
            file.Y();
        }
        /// <summary>
        /// Uploads a file to an Amazon S3 Bucket.
        /// </summary>
        /// <param name="evt">Representing the current event.</param>
        public  void TT(FJw evt) {
            if(!nS.Qh(evt.xR("LocalFile"))) {
                this.PrepareLocalFile(evt.xR("LocalFile"));
            }
            string folder = evt.xR("Folder");
            string objectName = evt.xR("Object");
            string bucket = evt.xR("Bucket");
            string encryptionPassword = evt.xR("EncryptionPassword"); 
            SJy client = new SJy();
            if(nS.F()) {
                nS.bJ(evt, null);
                client.EU("UsePlatformHTTPClient=true");
            }
            if(!nS.Qh(encryptionPassword)) {
                client.F(encryptionPassword);
            }
            kdI.D(evt, client);
            client.B(bucket);
            kdI.U(evt, client);

            Stream fileStream = null;

            try {
                string localFile = evt.xR("LocalFile");
                fileStream = new FileStream(localFile, FileMode.Open);
                if(nS.Qh(objectName)) {
                    objectName = nS.J(evt, localFile);
                }
                if(!nS.Qh(folder)) {
                    // Replace all backslashes in the folder path with forward slashes in case the user specified backslashes instead.
                    folder = nS.PQ(folder, "\\", "/");
                    if(folder.StartsWith("/")) {
                        folder = folder.Substring(1);
                    }
                    if(!folder.EndsWith("/")) {
                        folder = folder + "/";
                    }
                    objectName = folder + objectName;
                }

                // Added ability to specify content types using an Extension Map. This takes the form .EXTENSION=CONTENT_TYPE[,.EXTENSION=CONTENT_TYPE...].
                // For example, .TXT=plain/text,.JPEG=image/jpeg could be used to set all files with a .TXT extension to have a Content-Type of plain/text
                // and all files with a .JPEG extension to have a Content-Type of image/jpeg.  
                // Use the wildcard (asterisk) in the extension to replace the content type for all files.
                client.D(kdI.r(objectName, evt.xR("ExtensionMap")));
                
                base.C = nS.Kd(evt.xR("LogRequest"), true);
                this.i.Co("Client: Start to upload ").Co(localFile).Co(" ...").Co("\r\n");
                client.EN(fileStream);
                client.EL(objectName);
                this.i.Co("Client: File ").Co(localFile).Co(" uploaded successfully.").Co("\r\n");
                this.g(evt);
                evt.fV("Object", objectName);
                evt.fV("Bucket", bucket);
                evt.fu("Object " + objectName + " was created in the bucket: " + bucket, null);
            }catch(Exception error) {
                throw new lG(error);
            }
            finally {
                try {
                    if(fileStream != null) {
                        fileStream.Close();
                    }
                }catch(Exception) {
                }
            }
        }
    }
    internal  class kdC : Gm, Qpy {
        public  string Tu() {
            string result = "";
            return result;
        }
        public  void TT(FJw evt) {
            this.evt = evt;
            SJy client = new SJy(this);
            if(nS.F()) {
                nS.bJ(evt, null);
                client.EU("UsePlatformHTTPClient=true");
            }
            kdI.U(evt, client);
            client.r();
        }
        private FJw evt;
        public  void lb(string bucket, string created, string ownerId, string ownerName) {
            try {
                this.evt.fV("ownerid", ownerId);
                this.evt.fV("ownername", ownerName);
                this.evt.fV("bucket", bucket);
                this.evt.fV("created", created);
                this.evt.fu("Bucket " + bucket, null);
            }catch(pG) {
            }
        }
        public  void Kn(int code) {
        }
        public  void od(int code, string description) {
            kdI.m(evt, -1, 1, "Error: " + code, description);
        }
        public  void jw(int code, int value, bool[] cancel) {
        }
        public  void oE(string name, string value) {
        }
        public  void jy(int code, string description, string title) {
            kdI.m(evt, -1, 2, title, description);
        }
        public  void oI(string name, string value) {
        }
        public  void s(string key, string versionId, string etag, long size, string lastModified, string ownerId, string ownerName, string storageClass, string contentType, bool isLatest, bool isDeleteMarker) {
        }
        public  void o(int code, string bucket, string key, long size, string etag, string lastModified, string ownerName) {
        }
        public  void oV(string name, string value) {
        }
        public  void lT(int code, long bytesTransferred, long totalBytes, int percentDone) {
        }
        public  void x(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
        }
        public  void KK(string status) {
        }
        public  void KM(int direction) {
            kdI.m(evt, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing buckets.");
        }
        public  void lf(int direction, long length, int maxChunk, byte[] data) {
            kdI.k(evt, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
        }
    }
}
