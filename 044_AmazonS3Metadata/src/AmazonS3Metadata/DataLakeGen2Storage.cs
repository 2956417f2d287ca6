/*
 * Serves Azure Data Lake Gen2 through the common storage interface over REST, resolving every path
 * under the configured file system and domain. Reads stream a GET to the response handler, and
 * listing goes to the lister with this instance's client. Writes go to the concurrent uploader,
 * deletes follow continuations, and copy and move are rejected.
 */
using System;
using System.Collections.Concurrent;

namespace AmazonS3Metadata
{
	internal sealed class DataLakeGen2Storage : RequestExecution, IStorageResource
	{
		private readonly ConnectionSettings settings;

		private readonly HttpResponseHandler responseHandler;

		private readonly RestClient client;

		internal DataLakeGen2Storage(ConnectionSettings settings, HttpResponseHandler responseHandler)
		{
			this.settings = settings;
			bool flag = this.settings != null;
			if (flag)
			{
				// Points the shared properties at the JSON paths of the error message and code in
				// Gen2 error bodies.
				StringUtils.SetErrorPaths(this.settings.GetProperties(), new string[]
				{
					"/json/error/message"
				}, new string[]
				{
					"/json/error/code"
				});
			}
			this.responseHandler = responseHandler;
			this.client = new RestClient();
		}
		public void Upload(ConnectionContext context)
		{
			// With leadingSlash false, "fs" and "dir/a.csv" join as "fs/dir/a.csv", which is
			// appended straight to the domain.
			string filePath = AzureUrlHelper.BuildPath(this.settings.GetRemoteValue("ADLGen2FileSystem"), context.GetPath(), false);
			string url = this.settings.GetRemoteValue("ADLGen2Domain") + filePath;
			this.client.SendStreaming(this.settings.GetProperties(), this.responseHandler, url, this.settings.GetRemoteValue("ADLGen2Account"), "GET", null);
		}
		public EntryList ListEntries(ConnectionContext context)
		{
			// The lister shares this client, so its LastResponseHeaders calls see the lister's own
			// listing requests.
			DataLakeGen2Lister lister = new DataLakeGen2Lister(this.client, this.settings);
			return lister.ListPaths(context.GetPath());
		}
		public void Close()
		{
			bool flag = this.responseHandler != null;
			if (flag)
			{
				this.responseHandler.Abort();
			}
			this.client.Flush();
		}
		public bool TryDelete(ConnectionContext context)
		{
			bool result;
			try
			{
				string path = context.GetPath();
				// A trailing slash is removed so a directory path such as "dir/" deletes "dir"
				// itself, recursively.
				bool flag = !path.EndsWith("/");
				if (!flag)
				{
					path = PathMatch.Substring(path, 0, path.Length - 1);
				}
				string continuation = null;
				do
				{
					string filePath = AzureUrlHelper.BuildPath(this.settings.GetRemoteValue("ADLGen2FileSystem"), path, false);
					string url = this.settings.GetRemoteValue("ADLGen2Domain") + filePath + "?recursive=true";
					// Timeout is added only when set. A continuation from the previous response is
					// appended so a large recursive delete resumes until no continuation comes
					// back.
					flag = StringUtils.IsNullOrEmpty(this.settings.GetProperty("Timeout"));
					if (!flag)
					{
						url = url + "&timeout=" + this.settings.GetProperty("Timeout");
					}
					if (continuation != null)
					{
						url = url + "&continuation=" + continuation;
					}
					this.client.Send(this.settings.GetProperties(), url, this.settings.GetRemoteValue("ADLGen2Account"), "DELETE", null);
					// Headers come from the delete request just sent.
					HeaderCollection headers = this.client.LastResponseHeaders();
					continuation = null;
					flag = (headers == null || !headers.ContainsKey("x-ms-continuation"));
					if (!flag)
					{
						continuation = (string)headers.B("x-ms-continuation");
					}
				}
				while (continuation != null);
				// Success means every DELETE page returned without throwing; any exception is
				// logged and gives false.
				result = true;
			}
			catch (Exception ex)
			{
				ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
				result = false;
			}
			return result;
		}

		public void Copy(ConnectionContext source, ConnectionContext destination)
		{
			throw new TypeDetectionException("The 'COPY' operation is not supported for this storage.");
		}

		public void Move(ConnectionContext source, ConnectionContext destination)
		{
			throw new TypeDetectionException("The 'MOVE' operation is not supported for this storage.");
		}
		public void WriteStream(ConnectionContext context, IContentStream stream)
		{
			new DataLakeGen2Uploader(this.settings).UploadInChunks(context.GetPath(), stream);
		}
		public void Dispose()
		{
			bool flag = this.responseHandler != null;
			if (flag)
			{
				this.responseHandler.Finish();
			}
			this.client.CloseConnection();
		}

		public static ResultKind[] GetCapabilities()
		{
			return new ResultKind[]
			{
				ResultKind.AzureDataLakeGen2,
				ResultKind.AzureDataLakeGen2Secure
			};
		}
	}
}
