/*
 * Lists S3 buckets into the request context, either as the client returns them or as the
 * comma-separated names given in Buckets. With no names given, this instance is registered as the
 * callback sink and Close is called, which leaves the rows to the OnHeader callback. With names
 * given, each bucket is checked with IsComplete and passed to OnHeader directly, with null
 * creation and owner fields. The first missing or failing bucket aborts the whole listing.
 */
using System;

using EvdeFen.ODBCm;

#pragma warning disable

namespace DataProvider {
	class ListBucketsOperation : S3ConnectionBase, IIdentified, IHeaderSink, IJournalWriter {
		private RequestContext context;
		public ListBucketsOperation() {
		}

		public string GetIdentifier() {
			var identifier = "";
			return identifier;
		}


		public void Accept(RequestContext connection) {

			context = connection;

			var client = new LegacyStorageClient(this);

			if (StringUtil.g()) {
				StringUtil.rA(connection, null);
				client.SendCommand("UsePlatformHTTPClient=true");
			}

			try {
				this.ConfigureConnection(connection, client);
			}
			catch (Exception ex) {
				throw new DetailedException("S3ListBuckets", StringUtil.xB(ex));
			}
			ClientOptionsBuilder.ApplyConnectionOptions(connection, client);

			var buckets = (string)connection.La("Buckets");
			if (StringUtil.vO(buckets)) {
				client.SetCallbacks(this);
				client.Close();
			}
			else {
				var buckArray = StringUtil.UX(buckets, ",");
				foreach (var bucket in buckArray) {
					// SetSecretKey receives the bucket name, as in the other operations, before
					// IsComplete checks it.
					client.SetSecretKey(bucket);
					bool exists;
					try {
						exists = client.IsComplete();
					}
					catch (Exception ex) {
						// A failed check and a false result raise the same message format and
						// differ only in the reason text.
						throw new DetailedException("S3ListBuckets", StringUtil.rb("Could not retrieve bucket '{0}'. Reason: {1}.", new string[] { bucket, StringUtil.xB(ex) }));
					}
					if (exists) {
						this.OnHeader(bucket, null, null, null);
					}
					else {
						throw new DetailedException("S3ListBuckets", StringUtil.rb("Could not retrieve bucket '{0}'. Reason: {1}.", new string[] { bucket, "Bucket does not exist" }));
					}
				}
			}

		}

		/// <summary>
		/// Writes one row per bucket and passes null fields on as they are. A DetailedException
		/// from the context is swallowed, so one failing row does not stop the listing.
		/// </summary>
		public void OnHeader(string bucket, string created, string ownerId, string ownerName) {
			try {
				context.hS("ownerid", ownerId);
				context.hS("ownername", ownerName);
				context.hS("bucket", bucket);
				context.hS("created", created);
				context.hZ("Bucket " + bucket, null);
			}
			catch (DetailedException) {
			}
		}

		public void OnStep(int step) {
		}

		/// <summary>
		/// Errors are only logged here and never stored, so unlike the delete operation they do not
		/// make Accept throw.
		/// </summary>
		public void RecordMessage(int code, string message) {
			ClientOptionsBuilder.LogMessage(context, -1, 1, "Error: " + code, message);
		}

		public void OnChunkFlags(int first, int second, bool[] flags) {
		}

		public void OnStatusUpdate(string name, string value) {
		}

		public void WriteTriple(int level, string message, string title) {
			ClientOptionsBuilder.LogMessage(context, -1, 2, title, message);
		}

		public void OnInfo(string name, string value) {
		}

		public void OnRequestDetails(string bucket, string objectName, string lastModified, long size, string etag, string ownerId, string ownerName, string uploadId, string versionId, bool isLatest, bool isDeleted) {
		}

		public void OnResponseDetails(int index, string first, string second, long size, string third, string fourth, string fifth) {
		}

		public void OnMessage(string name, string value) {
		}

		public void OnProgress(int direction, long current, long total, int percent) {
		}

		public void LogConnectionMessage(string message) {
		}

		public void OnProgress(int direction) {
			ClientOptionsBuilder.LogMessage(context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing buckets.");
		}

		public void OnData(int direction, long offset, int length, byte[] data) {
			ClientOptionsBuilder.LogData(context, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
		}
	}
}
