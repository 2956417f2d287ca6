/*
 * Lists objects in a bucket, optionally narrowed by folder, prefix, file mask and a maximum count.
 * It writes one row per matching object to the request context. Accept configures the client,
 * normalizes the folder and calls Abort in a loop, and object details come back through
 * OnRequestDetails, which filters them. When no limit is set, the loop repeats as long as
 * StringUtil.vO(GetContent()) is false, and it reloads credentials before each further pass.
 */
using System;

using EvdeFen.ODBCm;

#pragma warning disable

namespace DataProvider {
	class ListObjectsOperation : S3ConnectionBase, IIdentified, IHeaderSink, IJournalWriter {
		public ListObjectsOperation() {
		}

		public string GetIdentifier() {
			var identifier = "";
			return identifier;
		}

		string bucket;
		string folder;
		string fileMask;
		RequestContext context;

		public void Accept(RequestContext connection) {

			context = connection;
			AttributeCollection2 properties = connection.OQ();
			// Makes the Nb merge of connection properties happen once, on the first repeat,
			// however many passes follow.
			bool propertiesLoaded = false;

			LegacyStorageClient client = new LegacyStorageClient(this);

			if (StringUtil.g()) {
				StringUtil.rA(connection, null);
				client.SendCommand("UsePlatformHTTPClient=true");
			}

			try {
				this.ConfigureConnection(connection, client);
			}
			catch (Exception ex) {
				throw new DetailedException("S3ListObjects", StringUtil.xB(ex));
			}

			client.SetCallbacks(this);

			bucket = (string)connection.La("Bucket");

			// handle folder
			folder = (string)connection.La("Folder");

			if (!StringUtil.vO(folder)) {
				// remove leading '/'
				if (folder.StartsWith("/")) {
					folder = StringSlicer.j(folder, 1);
				}
				// append trailing '/'
				if (!folder.EndsWith("/")) {
					// The trailing slash turns 'logs' into 'logs/'. Without it, the StartsWith
					// test in OnRequestDetails would also accept 'logs2/a.csv'.
					folder = folder + "/";
				}
			}

			// handle filter by prefix
			var prefix = (string)connection.La("ObjectPrefix");
			if (!StringUtil.vO(prefix)) {
				client.SetContent(prefix);
			}
			else if (!StringUtil.tX(connection.La("PushPrefix"), false)) {
				// Reached only when ObjectPrefix is not given and StringUtil.tX of PushPrefix,
				// with false as its second argument, does not hold.
				client.SetContent("");
			}

			// return all results
			var fetchAll = false;

			// find max number of objects to return
			int maxObjects;

			if (StringUtil.vO(connection.La("MaxObject"))) {
				maxObjects = -1;
			}
			else {
				maxObjects = IntParser.T(connection.La("MaxObject"));
			}
			// A missing MaxObject becomes -1, and any negative value means fetch all. For example,
			// MaxObject=50 sends MaxObjects=50 and runs the loop body once, while -1 sends
			// MaxObjects=-1 and repeats.
			if (maxObjects < 0) {
				fetchAll = true;
			}


			client.SendCommand("MaxObjects=" + maxObjects);

			fileMask = (string)connection.La("FileMask");

			// do request
			client.SetSecretKey(bucket);
			ClientOptionsBuilder.ApplyConnectionOptions(connection, client);

			do {
				// Each pass calls Abort once, and GetContent afterwards decides whether another
				// pass runs.
				client.Abort();

				if (fetchAll && !StringUtil.vO(client.GetContent())) {
					if (!propertiesLoaded) {
						properties.Nb(connection.OR());
						propertiesLoaded = true;
					}
					// Credentials are resolved again before the next pass, using the connection
					// stored under 'connection'.
					AwsCredentialResolver.ConfigureCredentials(properties, (ConnectionContext)connection.Lk("connection"));
				}

			} while (fetchAll && !StringUtil.vO(client.GetContent()));
		}

		public void OnHeader(string bucketName, string created, string ownerId, string ownerName) {
		}

		public void OnStep(int step) {
		}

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

		/// <summary>
		/// Objects of size zero are skipped whatever their name. The hS calls run for every other
		/// object, but hZ runs only when the folder and mask filters pass.
		/// </summary>
		public void OnRequestDetails(string bucketName, string objectName, string lastModified, long size, string etag, string ownerId, string ownerName, string uploadId, string versionId, bool isLatest, bool isDeleted) {

			// only add if size > 0

			if (size > 0) {
				// A DetailedException from the context is swallowed, so one bad row does not end
				// the listing.
				try {
					context.hS("ownerid", ownerId);
					context.hS("ownername", ownerName);
					context.hS("object", objectName);
					context.hS("bucket", bucketName);
					context.hS("lastmod", lastModified);
					context.hS("isDeleted", StringUtil.vI(isDeleted));
					context.hS("isLatest", StringUtil.vI(isLatest));
					context.hS("etag", etag);
					context.hS("size", StringUtil.vk(size));
					context.hS("uploadId", uploadId);
					context.hS("versionId", versionId);

					// With folder 'logs/', 'data/a.csv' fails the StartsWith test. Whenever a mask
					// is set, any name ending in '/' is rejected even if the mask matches it.
					if (StringUtil.vO(folder)) {
						if (StringUtil.vO(fileMask)) {
							context.hZ(objectName, "Object " + objectName + " in bucket " + bucket);
						}
						else {
							if (WildcardMatcher.MatchCore(objectName, fileMask) && (!objectName.EndsWith("/"))) {
								context.hZ(objectName, "Object " + objectName + " in bucket " + bucket);
							}
						}
					}
					else {
						if (objectName.StartsWith(folder)) {
							if (StringUtil.vO(fileMask)) {
								context.hZ(objectName, "Object " + objectName + " in bucket " + bucket);
							}
							else {
								if (WildcardMatcher.MatchCore(objectName, fileMask) && (!objectName.EndsWith("/"))) {
									context.hZ(objectName, "Object " + objectName + " in bucket " + bucket);
								}
							}
						}
					}
				}
				catch (DetailedException) { }
			}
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
			ClientOptionsBuilder.LogMessage(context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing objects.");
		}

		public void OnData(int direction, long offset, int length, byte[] data) {
			ClientOptionsBuilder.LogData(context, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
		}
	}
}
