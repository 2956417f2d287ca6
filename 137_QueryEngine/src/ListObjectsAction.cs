/*
 * Lists objects in an S3 bucket, optionally limited by folder, prefix, count and file mask, and
 * writes one record per matching object. WriteReport normalizes the inputs into fields, registers
 * itself as the builder's listener and calls ListObjects. The builder reports each object through
 * OnObjectListed, which applies the folder and mask filters on the client side. When MaxObject is
 * empty or negative, listing repeats while the builder reports a next marker, paging through the
 * whole bucket.
 */
using System;
using System.Security.Policy;

using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	/// <summary>
	/// Helper class for the listObjects operation.
	/// </summary>
	class ListObjectsAction : IReportWriter, IRequestListener, IStreamListener
	{
        public String GetReport()
        {
            String report = "";
            return report;
        }

        public void WriteReport(IDocumentEditor editor)
        {
            // Must be set before any listing because the callbacks write through this editor.
            this.editor = editor;
            // Filled from the editor options only once, and only when a further page is needed.
            IDocumentNode options = editor.CreateNode();
            bool optionsLoaded = false;

            S3RequestBuilder request = new S3RequestBuilder(this);

            if (StringUtil.UsePlatformHttpClient())
            {
                StringUtil.InitPlatformHttpClient(editor, null);
                request.Config("UsePlatformHTTPClient=true");
            }

            bucket = editor.GetInput("Bucket");
            folder = editor.GetInput("Folder");
            // For example, "/logs" becomes "logs/" and "logs/" stays as it is. An empty folder is
            // left unchanged and disables the folder filter.
            if (!StringUtil.IsNullOrEmpty(folder))
            {
                if (folder.StartsWith("/")) { folder = LikeMatcher.Substring(folder, 1); }
                if (!folder.EndsWith("/")) { folder = folder + "/"; }
            }

            string prefix = editor.GetInput("ObjectPrefix");
            // A non-empty ObjectPrefix is sent to the server. Otherwise an empty prefix is set,
            // unless PushPrefix is true, in which case the builder's prefix is left untouched.
            if (!StringUtil.IsNullOrEmpty(prefix))
                request.SetPrefix(prefix);
            else if (!StringUtil.ToBool(editor.GetInput("PushPrefix"), false))
                request.SetPrefix("");


            Boolean fetchAll = false;
            int maxObjects;
            // An empty MaxObject becomes -1, and any negative value turns on fetching all pages. A
            // value of 0 is passed through as 0 and does not page.
            if (StringUtil.IsNullOrEmpty(editor.GetInput("MaxObject")))
                maxObjects = -1;
            else
                maxObjects = ConvertUtil.ToInt(editor.GetInput("MaxObject"));

            if (maxObjects < 0)
            {
                fetchAll = true;
            }

            // The limit is sent even when it is -1.
            request.Config("MaxObjects=" + maxObjects);

            // The file mask and folder are never sent to the server; they are only checked in
            // OnObjectListed.
            this.fileMask = editor.GetInput("FileMask");
            request.SetBucket(bucket);
            ConnectionHelper.ApplyConnectionSettings(editor, request);

            do
            {
                request.ListObjects();

                // Before each further page, the connection's credentials are repopulated into the
                // options node, which is loaded from the editor only once.
                if (fetchAll && !StringUtil.IsNullOrEmpty(request.GetNextMarker()))
                {
                    if (!optionsLoaded)
                    {
                        options.Merge(editor.GetOptions());
                        optionsLoaded = true;
                    }
                    CredentialResolver.PopulateCredentials(options, (DataConnection)editor.GetObject("connection"));
                }
            } while (fetchAll && !StringUtil.IsNullOrEmpty(request.GetNextMarker()));
        }

        public void OnBucketListed(string bucketName, string created, string ownerId, string ownerName) { }

        public void OnStatus(int status) { }

        public void OnError(int code, string message)
        {
            ConnectionHelper.LogMessage(editor, -1, 1, "Error: " + code, message);
        }

        public void OnFlags(int first, int second, bool[] flags) { }

        public void OnPair(String name, String value) { }

        public void OnWarning(int code, String message, String title)
        {
            ConnectionHelper.LogMessage(editor, -1, 2, title, message);
        }

        public void OnRedirect(String location, String method) { }

        public void OnObjectListed(String bucketName, String key, String lastModified, long size, String tag, String ownerId, String ownerName, String uploadId, String versionId, Boolean isLatest, Boolean isDeleted)
        {
            // Objects of size zero never produce a record, including zero-byte keys such as
            // "logs/".
            if (size > 0)
            {
                // Outputs are set for every non-empty object before filtering. A CdcException
                // raised while setting or writing is swallowed so the listing continues.
                try
                {
                    editor.SetOutput("ownerid", ownerId);
                    editor.SetOutput("ownername", ownerName);
                    editor.SetOutput("object", key);
                    editor.SetOutput("bucket", bucketName);
                    editor.SetOutput("lastmod", lastModified);
                    editor.SetOutput("isDeleted", StringUtil.FromBool(isDeleted));
                    editor.SetOutput("isLatest", StringUtil.FromBool(isLatest));
                    editor.SetOutput("etag", tag);
                    editor.SetOutput("size", StringUtil.FromLong(size));
                    editor.SetOutput("uploadId", uploadId);
                    editor.SetOutput("versionId", versionId);

                    // Without a folder, every key is a candidate. With a folder, the key must
                    // start with the normalized folder, so "logs/" matches "logs/a.txt" but not
                    // "logs2/a.txt".
                    if (StringUtil.IsNullOrEmpty(folder))
                    {
                        if (StringUtil.IsNullOrEmpty(fileMask))
                        {
                            editor.WriteRecord(key, "Object " + key + " in bucket " + bucket);
                        }
                        else
                        {
                            // When a mask is set, keys ending in "/" are never written. Other keys
                            // are written when WildcardMatcher2 matches the mask against the full
                            // key, folder part included.
                            if (key.EndsWith("/")) { }
                            else if (WildcardMatcher2.Match(key, fileMask))
                            {
                                editor.WriteRecord(key, "Object " + key + " in bucket " + bucket);
                            }
                        }
                    }
                    else
                    {
                        if (key.StartsWith(folder))
                        {
                            if (StringUtil.IsNullOrEmpty(fileMask))
                            {
                                editor.WriteRecord(key, "Object " + key + " in bucket " + bucket);
                            }
                            else
                            {
                                if (key.EndsWith("/")) { }
                                else if (WildcardMatcher2.Match(key, fileMask))
                                {
                                    editor.WriteRecord(key, "Object " + key + " in bucket " + bucket);
                                }
                            }
                        }
                    }
                }
                catch (CdcException)
                {
                }

            }
        }

        public void OnPrefixListed(int index, String bucketName, String prefix, long size, String tag, String ownerId, String ownerName) { }

        public void OnHeader(string name, string value) { }

        public void OnProgress(int direction, long transferred, long total, int percent) { }

        public void OnData(byte[] data, String bucketName, String key, String path, bool[] cancel) { }

        public void OnMessage(string message) { }

        public void OnRequestStarted(int direction)
        {
            ConnectionHelper.LogMessage(editor, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing objects.");
        }

        public void OnPayload(int direction, long length, int flags, byte[] data)
        {
            ConnectionHelper.LogBytes(editor, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
        }


        /// <summary>
        /// These hold the normalized inputs from WriteReport so the callbacks can filter and
        /// describe each object.
        /// </summary>
        private String bucket;
        private String folder;
        private String fileMask;
        private IDocumentEditor editor;
    }
}
