/*
 * Serves Azure Data Lake Gen1 through the common storage interface over its WebHDFS REST API. The
 * account name from the settings forms the base URL, and reads stream an OPEN request to the
 * response handler. Listing and chunked writes are handed to helper classes, deletion runs through
 * the connector context, and copy and move are rejected.
 */
using System;

namespace AmazonS3Metadata
{
	internal sealed class DataLakeGen1Storage : RequestExecution, IStorageResource
	{
		private readonly ConnectionSettings settings;

		private readonly HttpResponseHandler responseHandler;

		private readonly RestClient client;

		private readonly string baseUrl;

		internal DataLakeGen1Storage(ConnectionSettings settings, HttpResponseHandler responseHandler)
		{
			this.settings = settings;
			bool flag = this.settings != null;
			if (flag)
			{
				// Points the shared properties at the JSON paths of the error message and
				// exception name in Gen1 error bodies.
				StringUtils.SetErrorPaths(this.settings.GetProperties(), new string[]
				{
					"/json/RemoteException/message"
				}, new string[]
				{
					"/json/RemoteException/exception"
				});
			}
			this.responseHandler = responseHandler;
			this.client = new RestClient();
			this.baseUrl = StringUtils.Format("https://{0}.azuredatalakestore.net/webhdfs/v1", settings.GetProperty("Account"));
		}

		public void Upload(ConnectionContext context)
		{
			string account = this.settings.GetProperty("account");
			// The builder yields the OPEN URL for the context path under baseUrl, with no extra
			// query parameters. The GET response is streamed to the response handler.
			HdfsRequestBuilder builder = new HdfsRequestBuilder();
			builder.Initialize(this.settings.GetContext(), OperationNames.Operation.Open);
			builder.SetBaseUrl(this.baseUrl);
			builder.SetPath(context.GetPath());
			builder.AddQueryParams(new string[0], new string[0]);
			this.client.SendStreaming(this.settings.GetProperties(), this.responseHandler, builder.GetUrl(), account, "GET", null);
		}

		public EntryList ListEntries(ConnectionContext context)
		{
			WebHdfsLister lister = new WebHdfsLister();
			return lister.ListEntries(this.settings, context.GetPath(), this.baseUrl);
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
				IPropertyBag properties = this.settings.GetProperties();
				// Path, base URL and recursive flag are written into the settings' property bag
				// and passed to a DeleteHandler run by the context. The delete counts as done only
				// when the first result's Success value parses as true. A null or empty result
				// array, or any exception, gives false.
				properties.SetValue("Path", context.GetPath());
				properties.SetValue("baseurl", StringUtils.Format("https://{0}.azuredatalakestore.net/webhdfs/v1", this.settings.GetProperty("account")));
				properties.SetValue("Recursive", "true");
				IPropertyBag[] results = this.settings.GetContext().Execute((IConnectorHandler)new DeleteHandler(), properties);
				result = (results != null && results.Length > 0 && StringUtils.ParseBool(results[0].GetValue("Success"), false));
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
			new DataLakeGen1Uploader(this.settings).UploadInChunks(context.GetPath(), stream);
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
				ResultKind.AzureDataLakeGen1
			};
		}
	}
}
