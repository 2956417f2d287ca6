/*
 * Deletes one S3 object named by the Bucket and Object inputs and reports the outcome through the
 * editor. WriteReport configures an S3RequestBuilder, applies the connection settings and issues
 * the delete. The listener callbacks store errors in errorCode and errorMessage and log warnings,
 * request starts and payloads through ConnectionHelper. After the delete, a stored error becomes a
 * WrappedException; otherwise the bucket, object and success flag are written as one record.
 */
using System;
using System.Security.Policy;

using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    /// <summary>
    /// Helper class for the DeleteObject operation.
    /// </summary>
    class DeleteObjectAction : IReportWriter, IRequestListener, IStreamListener
    {
        public String GetReport()
        {
            String report = "";
            return report;
        }

        public void WriteReport(IDocumentEditor editor)
        {
            // Stored first because the listener callbacks log through this editor.
            this.editor = editor;

            String bucket = editor.GetInput("Bucket");
            String objectName = editor.GetInput("Object");

            S3RequestBuilder request = new S3RequestBuilder();

            // When the platform HTTP client is in use, it is initialized and the builder is told
            // to use it before any request is made.
            if (StringUtil.UsePlatformHttpClient())
            {
                StringUtil.InitPlatformHttpClient(editor, null);
                request.Config("UsePlatformHTTPClient=true");
            }

            request.SetBucket(bucket);
            ConnectionHelper.ApplyConnectionSettings(editor, request);

            request.DeleteObject(objectName);

            // An error is thrown only when both a code other than -1 and a message were recorded.
            // For example, code 404 with message "Not Found" throws "404: Not Found".
            if ((errorCode != -1) && (errorMessage != null))
            {
                throw new WrappedException(errorCode + ": " + errorMessage);
            }

            editor.SetOutput("Bucket", bucket);
            editor.SetOutput("Object", objectName);
            editor.SetOutput("success", "true");
            editor.WriteRecord("Object Deleted", "Object " + objectName + " in bucket " + bucket + " deleted.");
        }

        public void OnBucketListed(String bucketName, String created, String ownerId, String ownerName) { }

        public void OnStatus(int status) { }

		/// <summary>
		/// Keeps only the latest error; a later call overwrites the earlier code and message.
		/// </summary>
		public void OnError(int code, String message) 
        {
            this.errorCode = code;
            this.errorMessage = message;

            ConnectionHelper.LogMessage(editor, -1, 1, "Error: " + code, message);
        }

        public void OnFlags(int first, int second, bool[] flags) { }

        public void OnPair(String name, String value) { }

        public void OnWarning(int code, String message, String title)
        {
            ConnectionHelper.LogMessage(editor, -1, 2, title, message);
        }

        public void OnRedirect(String location, String method) { }

        public void OnObjectListed(String bucketName, String key, String lastModified, Int64 size, String tag, String ownerId, String ownerName, String uploadId, String versionId, Boolean isLatest, Boolean isDeleted) { }

        public void OnPrefixListed(int index, String bucketName, String prefix, Int64 size, String tag, String ownerId, String ownerName) { }

        public void OnHeader(string name, string value) { }

        public void OnProgress(int direction, long transferred, long total, int percent) { }

        public void OnData(byte[] data, String bucketName, String key, String path, bool[] cancel) { }

        public void OnMessage(string message) { }

        public void OnRequestStarted(int direction)
        {
            // Direction 0 is labelled as a request and any other value as a response.
            ConnectionHelper.LogMessage(editor, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Deleting object.");
        }

        public void OnPayload(int direction, long length, int flags, byte[] data)
        {
            ConnectionHelper.LogBytes(editor, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
        }

        private IDocumentEditor editor;

        /// <summary>
        /// A code of -1 and a null message together mean no error; WriteReport checks both.
        /// </summary>
        private int errorCode = -1;
        private String errorMessage = null;
    }
}
