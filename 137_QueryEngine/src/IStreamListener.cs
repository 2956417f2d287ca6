/*
 * Listener for storage listings and transfer events: buckets, objects with size, tag, owner, class
 * and version details, prefixes, plus status, errors, warnings, redirects, headers, progress, data
 * with certificate fields, messages, request start and payload bytes.
 */
namespace QueryEngine {
	internal interface IStreamListener {
		void OnBucketListed(string name, string creationDate, string ownerId, string ownerName);
		void OnStatus(int code);
		void OnError(int code, string message);
		void OnFlags(int index, int count, bool[] flags);
		void OnPair(string name, string value);
		void OnWarning(int code, string message, string detail);
		void OnRedirect(string location, string method);
		/// <summary>
		/// The bool arrays in OnFlags and OnData are shared with the caller, so a listener can
		/// write replies into them; plain bools such as latest and deleteMarker cannot carry a
		/// reply.
		/// </summary>
		void OnObjectListed(string bucket, string key, string lastModified, long size, string etag, string ownerId, string ownerName, string storageClass, string versionId, bool latest, bool deleteMarker);
		void OnPrefixListed(int index, string bucket, string prefix, long size, string lastModified, string etag, string storageClass);
		void OnHeader(string field, string value);
		void OnProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
		void OnData(byte[] data, string subject, string issuer, string status, bool[] accept);
		void OnMessage(string message);
		void OnRequestStarted(int direction);
		void OnPayload(int direction, long bytesTransferred, int percentDone, byte[] data);
	}

}
