/*
 * Deletes one object from an S3 bucket through LegacyStorageClient and reports the outcome on the
 * request context. Accept configures the client, registers this instance for callbacks, and passes
 * the object name to SetDigest. RecordMessage stores any reported error in errorCode and
 * errorMessage, and Accept turns it into an exception once that call returns. Only errors, log
 * triples, single-argument progress and raw data are logged; the other callbacks do nothing.
 */
using System;

using EvdeFen.ODBCm;

#pragma warning disable

namespace DataProvider {
	class DeleteObjectOperation : S3ConnectionBase, IIdentified, IHeaderSink, IJournalWriter {
		public string GetIdentifier() {
			var identifier = "";
			return identifier;
		}


		private RequestContext context;

		public void Accept(RequestContext connection) {

			// The context is stored before any client call so the callbacks below can log to it.
			context = connection;

			var bucket = (string)connection.La("Bucket");
			var objectName = (string)connection.La("Object");

			LegacyStorageClient client = new LegacyStorageClient();

			if (StringUtil.g()) {
				StringUtil.rA(connection, null);
				client.SendCommand("UsePlatformHTTPClient=true");
			}

			try {
				this.ConfigureConnection(connection, client);
			}
			catch (Exception ex) {
				// Wraps any configuration failure under the operation name S3DeleteObject.
				throw new DetailedException("S3DeleteObject", StringUtil.xB(ex));
			}

			client.SetCallbacks(this);

			client.SetSecretKey(bucket);
			ClientOptionsBuilder.ApplyConnectionOptions(connection, client);

			client.SetDigest(objectName);

			// errorCode starts at -1, so this throws only after RecordMessage ran with another
			// code and a non-null message. For example, code 404 with 'Not Found' gives '404: Not
			// Found'.
			if ((this.errorCode != -1) && (this.errorMessage != null)) {
				throw new ParseException(errorCode + ": " + errorMessage);
			}

			connection.hS("Bucket", bucket);
			connection.hS("Object", objectName);
			connection.hS("success", "true");
			connection.hZ("Object Deleted", "Object " + objectName + " in bucket " + bucket + " deleted.");
		}

		public void OnHeader(string bucket, string created, string ownerId, string ownerName) {
		}

		public void OnStep(int step) {
		}

		public void RecordMessage(int code, string message) {
			errorCode = code;
			errorMessage = message;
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
			ClientOptionsBuilder.LogMessage(context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Deleting object.");
		}

		public void OnData(int direction, long offset, int length, byte[] data) {
			ClientOptionsBuilder.LogData(context, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
		}

		/// <summary>
		/// -1 and null mean no error has been reported. RecordMessage overwrites both, so only the
		/// last error is kept.
		/// </summary>
		private int errorCode = -1;
		private string errorMessage = null;
	}
}
