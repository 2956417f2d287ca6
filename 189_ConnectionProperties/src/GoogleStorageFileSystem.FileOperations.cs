/*
 * Gives the Google Storage provider path-based file-system operations. Each public method splits
 * its path into bucket and key with ParameterizedRequest.SplitPath, selects the bucket on the
 * provider, then calls one object operation. A folder is an object whose key ends in '/'. The
 * bucket, delimiter, prefix, marker and use-prefix settings live on the provider and persist
 * between calls, so CopyTree clears the listing settings when it finishes. Renaming is refused
 * with error 601.
 */
namespace ConnectionProperties {

    internal sealed partial class GoogleStorageFileSystem : GoogleStorageProvider {


        /// <summary>
        /// Any EdiException from GetObjectInfo, not only a missing object, makes the item count as
        /// absent.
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
            // An empty bucket part fails with 604 before any remote call, so every operation that
            // uses this needs a bucket in its path.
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
            // With no bucket the call lists buckets and never reaches the 604 check in
            // SelectBucket.
            var me = bucket.GetLength() == 0;
            if (me) {
                this.ListBuckets();
            } else {
                base.SetBucket(bucket.GetText());
                // A non-recursive listing uses '/' as delimiter so that only one level comes back.
                me = !recursive;
                if (me) {
                    this.SetDelimiter("/");
                }
                me = key.GetLength() <= 0;
                if (!me) {
                    // A trailing '/' is added so that key docs becomes prefix docs/ and does not
                    // also match docs2.
                    me = key.EndsWith("/");
                    if (!me) {
                        key.Append("/");
                    }
                    this.SetPrefix(key.GetText());
                    this.SetUsePrefix(true);
                }
                try {
                    // Pages are fetched until ListNextPage, given the current marker, returns 0 or
                    // less.
                    do {
                        this.ListObjects();
                        me = base.ListNextPage(this.GetMarker()) > 0;
                    } while (me);
                } finally {
                    // These are cleared in finally, even after a failure, so no prefix, delimiter
                    // or marker filters later listings on this provider.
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
            // With no key, the path names only a bucket, which is created; otherwise the folder
            // object key/ is created.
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
        /// With no key, the objects from every listing page are deleted before the bucket.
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
                    // The active list holds the page that ListObjects just loaded; its items are
                    // cast to CopyResponse to get each name.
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
                // Only this marker object is removed; objects under the prefix are neither listed
                // nor deleted.
                this.DeleteObject(key.GetText());
            }
        }

        public void MoveFile(string source, string destination) {
            throw new EdiException(601, "RenameFile is not supported for GoogleStorage.");
        }

        public void CreateFile(string path, bool overwrite) {
            var bucket = new TextBuilder();
            var key = new TextBuilder();
            ParameterizedRequest.SplitPath(path, bucket, key, true);
            this.SelectBucket(bucket);
            // With overwrite false, an existing key raises 608; with overwrite true, no existence
            // probe is made.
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
            // Both buckets are validated, destination first. The source bucket is selected last,
            // so it stays current for CopyObject, which takes the destination bucket by name.
            this.SelectBucket(destinationBucket);
            this.SelectBucket(sourceBucket);
            this.CopyObject(sourceKey.GetText(), destinationBucket.GetText(), destinationKey.GetText());
        }
    }
}
