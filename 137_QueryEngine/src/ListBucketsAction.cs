/*
 * Lists S3 buckets and writes one output record per bucket. WriteReport passes itself as the
 * listener to S3RequestBuilder, so ListBuckets calls back into OnBucketListed for each bucket.
 * That callback sets the owner, name and creation outputs and writes a record. Errors, warnings,
 * request starts and payloads are only logged through ConnectionHelper.
 */
using System;
using System.Security.Policy;

using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	/// <summary>
    /// Helper class for the ListBuckets operation.
	/// </summary>
	class ListBucketsAction : IReportWriter, IRequestListener, IStreamListener
	{	
        public String GetReport() {
			String report = "";
			return report;
		}

        public void WriteReport(IDocumentEditor editor) {
			// Set before the builder runs, because the callbacks fire during ListBuckets and use
			// this field.
			this.editor = editor;
			S3RequestBuilder request = new S3RequestBuilder(this);

            if (StringUtil.UsePlatformHttpClient())
            {
                StringUtil.InitPlatformHttpClient(editor, null);
                request.Config("UsePlatformHTTPClient=true");
            }

            ConnectionHelper.ApplyConnectionSettings(editor, request);
			request.ListBuckets();
		}

		/// <summary>
		/// Outputs are set before WriteRecord so the record carries this bucket's values. A
		/// CdcException from the editor is swallowed, which skips that bucket while the listing
		/// continues.
		/// </summary>
		public void OnBucketListed(string bucketName, string created, string ownerId, string ownerName) {
			try
			{
				this.editor.SetOutput("ownerid", ownerId);
				this.editor.SetOutput("ownername", ownerName);
				this.editor.SetOutput("bucket", bucketName);
				this.editor.SetOutput("created", created);
				this.editor.WriteRecord("Bucket " + bucketName, null);
			}
			catch (CdcException)
			{
			}
		}

		public void OnStatus(int status) {}

		/// <summary>
		/// Errors are only logged; nothing is thrown, so WriteReport returns normally after a
		/// failed listing.
		/// </summary>
		public void OnError(int code, string message) {
			ConnectionHelper.LogMessage(this.editor, -1, 1, "Error: " + code, message);
		}

		public void OnFlags(int first, int second, bool[] flags) {}

		public void OnPair(string name, string value) {}
		
		public void OnWarning(int code, string message, string title) 
		{
			ConnectionHelper.LogMessage(editor, -1, 2, title, message);
		}

		public void OnRedirect(string location, string method) {}

		public void OnObjectListed(String bucketName, String key, String lastModified, long size, String tag, String ownerId, String ownerName, String uploadId, String versionId, Boolean isLatest, Boolean isDeleted) {}

		public void OnPrefixListed(int index, String bucketName, String prefix, long size, String tag, String ownerId, String ownerName){}

		public void OnHeader(string name, string value) {}

        public void OnProgress(int direction, long transferred, long total, int percent) {}

        public void OnData(byte[] data, String bucketName, String key, String path, bool[] cancel) {}
        
        public void OnMessage(string message) {}
		
		public void OnRequestStarted(int direction)
		{
			// Direction 0 is labelled as a request and any other value as a response.
			ConnectionHelper.LogMessage(this.editor, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing buckets.");
		}

        public void OnPayload(int direction, long length, int flags, byte[] data)
        {
            ConnectionHelper.LogBytes(this.editor, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
        }
        
        private IDocumentEditor editor;
	}
}
