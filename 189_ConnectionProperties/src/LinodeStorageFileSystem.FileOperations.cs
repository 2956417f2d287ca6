/*
 * Gives the Linode object-storage provider path-based file-system operations. Every public method
 * turns its path into bucket and key with ParameterizedRequest.SplitPath, sets the bucket, then
 * issues a single object call. A folder is an object whose key ends in '/'. The delimiter, prefix,
 * marker and use-prefix settings belong to the provider and last beyond one call, which is why
 * CopyTree clears them at the end. Rename requests are rejected with 601.
 */
namespace ConnectionProperties {

    internal sealed partial class LinodeStorageFileSystem : ObjectStorageProvider {


        /// <summary>
        /// Any EdiException from GetObjectInfo counts as absent, not only a missing object.
        /// </summary>
        bool ItemExists(string path) {
            bool result;
            
            try {
                this.GetObjectInfo(path);
                result = true;
            } catch (EdiException) {
                result = false;
            }
            return result;
        }

        void SelectBucket(TextBuilder bucket) {
            // A path without a bucket fails here with 604 before any request, so each operation
            // calling this needs a bucket.
            var me = bucket.GetLength() == 0;
            if (me) {
                throw new EdiException(604, "RemotePath must be specified.");
            }
            base.SetBucket(bucket.GetText());
        }

        public void DeleteFile(string path) {
            var bucket = new TextBuilder();
            var key = new TextBuilder();
            ParameterizedRequest.SplitPath(path, bucket, key, true);
            this.SelectBucket(bucket);
            this.DeleteObject(key.GetText());
        }

        public void RemoveDirectory(string path) {
            var bucket = new TextBuilder();
            var key = new TextBuilder();
            ParameterizedRequest.SplitPath(path, bucket, key, true);
            this.SelectBucket(bucket);
            this.DeleteFolder(key.GetText());
        }

        public void CopyTree(string path, bool recursive) {
            var bucket = new TextBuilder();
            var key = new TextBuilder();
            ParameterizedRequest.SplitPath(path, bucket, key, true);
            // No bucket means a bucket listing, and the 604 check in SelectBucket is never
            // reached.
            var me = bucket.GetLength() == 0;
            if (me) {
                this.ListBuckets();
            } else {
                base.SetBucket(bucket.GetText());
                // A non-recursive call sets the '/' delimiter so only the first level under the
                // prefix is returned.
                me = !recursive;
                if (me) {
                    this.SetDelimiter("/");
                }
                me = key.GetLength() <= 0;
                if (!me) {
                    // A missing trailing '/' is appended, so key img becomes prefix img/ and img2
                    // is not matched.
                    me = key.EndsWith("/");
                    if (!me) {
                        key.Append("/");
                    }
                    this.SetPrefix(key.GetText());
                    this.SetUsePrefix(true);
                }
                try {
                    // ListObjects runs again for as long as ListNextPage, given the current
                    // marker, returns more than 0.
                    do {
                        this.ListObjects();
                        me = base.ListNextPage(this.GetMarker()) > 0;
                    } while (me);
                } finally {
                    // Cleared in finally, so a failed listing leaves no prefix, delimiter or
                    // marker behind for the next call.
                    this.SetDelimiter("");
                    this.SetPrefix("");
                    this.SetMarker("");
                    this.SetUsePrefix(false);
                }
            }
        }

        public void CreateDirectory(string path) {
            var bucket = new TextBuilder();
            var key = new TextBuilder();
            ParameterizedRequest.SplitPath(path, bucket, key, true);
            this.SelectBucket(bucket);
            // An empty key creates the bucket itself; otherwise the object key/ is created to
            // stand for the folder.
            var me = key.GetLength() == 0;
            if (me) {
                this.CreateBucket();
            } else {
                me = key.EndsWith("/");
                if (!me) {
                    key.Append("/");
                }
                this.CreateObject(key.GetText());
            }
        }

        /// <summary>
        /// The bucket is emptied page by page before it is deleted. With a key, only the
        /// "key/" marker is deleted.
        /// </summary>
        public void DeleteAll(string path) {
            var bucket = new TextBuilder();
            var key = new TextBuilder();
            ParameterizedRequest.SplitPath(path, bucket, key, true);
            this.SelectBucket(bucket);
            var me = key.GetLength() == 0;
            if (me) {
                do {
                    this.ListObjects();
                    // The active list holds the page that ListObjects just fetched, and its
                    // entries are cast to CopyResponse for their names.
                    for (int i = 0; i < this.GetActiveList().Count; i++) {
                        this.DeleteObject(((CopyResponse)this.GetActiveList()[i]).GetName());
                    }
                } while (base.ListNextPage(this.GetMarker()) > 0);
                this.DeleteBucket();
            } else {
                me = key.EndsWith("/");
                if (!me) {
                    key.Append("/");
                }
                // Just the key/ object is deleted; objects under it remain.
                this.DeleteObject(key.GetText());
            }
        }

        public void MoveFile(string source, string destination) {
            throw new EdiException(601, "RenameFile is not supported for Linode.");
        }

        public void CreateFile(string path, bool overwrite) {
            var bucket = new TextBuilder();
            var key = new TextBuilder();
            ParameterizedRequest.SplitPath(path, bucket, key, true);
            this.SelectBucket(bucket);
            // The existence check runs only when overwrite is false, and a match raises 608.
            var me = overwrite || !this.ItemExists(key.GetText());
            if (!me) {
                throw new EdiException(608, "Item with the same name already exists.");
            }
            this.CreateObject(key.GetText());
        }

        public void CopyFile(string source, string destination) {
            var sourceBucket = new TextBuilder();
            var sourceKey = new TextBuilder();
            var destinationBucket = new TextBuilder();
            var destinationKey = new TextBuilder();
            ParameterizedRequest.SplitPath(source, sourceBucket, sourceKey, true);
            ParameterizedRequest.SplitPath(destination, destinationBucket, destinationKey, true);
            // Validation order is destination then source. The source bucket ends up selected for
            // CopyObject, while the destination bucket is passed by name.
            this.SelectBucket(destinationBucket);
            this.SelectBucket(sourceBucket);
            this.CopyObject(sourceKey.GetText(), destinationBucket.GetText(), destinationKey.GetText());
        }
    }
}
