/*
 * Maps container/blob paths onto an Azure Blob client for reading, one-level listing, deletion,
 * copy and writes. One client is created per provider and reused, so its prefix and delimiter
 * settings carry over between calls, and operations set the container they need before acting.
 * Writes choose between a single-request upload and a block uploader based on the ChunkSize
 * setting.
 */
using System;
using System.IO;

namespace AmazonS3Metadata
{
	internal class BlobStorageProvider : RequestExecution, IStorageResource
	{
		private readonly BlobClient client;

		private readonly ConnectionSettings settings;

		private readonly HttpResponseHandler responseHandler;

		public BlobStorageProvider(ConnectionSettings settings, HttpResponseHandler responseHandler)
		{
			this.settings = settings;
			this.responseHandler = responseHandler;
			this.client = new BlobClient(settings);
		}

		public void Upload(ConnectionContext context)
		{
			// Splits at the first slash: "photos/raw/a.jpg" gives container "photos" and blob
			// "raw/a.jpg". Both parts must be non-empty.
			string container = BlobStorageProvider.SplitPath(context.GetPath(), true);
			string blobName = BlobStorageProvider.SplitPath(context.GetPath(), false);
			bool flag = !StringUtils.IsNullOrEmpty(container);
			if (!flag)
			{
				throw new TypeDetectionException("Could not find Blob container!");
			}
			flag = !StringUtils.IsNullOrEmpty(blobName);
			if (!flag)
			{
				throw new TypeDetectionException("Could not find Blob path!");
			}
			this.client.SetContainer(container);
			this.client.SetListener(this.responseHandler);
			this.client.DownloadBlob(blobName);
		}

		public EntryList ListEntries(ConnectionContext context)
		{
			string path = context.GetPath();
			// A non-empty path gets a trailing slash, so "photos/raw" lists the prefix "raw/"
			// rather than every blob starting with "raw". An empty path has no slash and fails the
			// container check.
			bool flag = path.Length <= 0 || path.EndsWith("/");
			if (!flag)
			{
				path += "/";
			}
			string container = BlobStorageProvider.SplitPath(path, true);
			string prefix = BlobStorageProvider.SplitPath(path, false);
			flag = !StringUtils.IsNullOrEmpty(container);
			if (!flag)
			{
				throw new TypeDetectionException("Could not find Blob container!");
			}
			this.client.SetContainer(container);
			this.client.SetPrefix(prefix);
			((BlobClientBase)this.client).SetDelimiter("/");
			// With the "/" delimiter set above, a listing returns one level: blobs directly under
			// the prefix plus sub-prefixes. StorePrefixList keeps the sub-prefixes for the
			// Prefix[j] reads, and the finally block turns it off again.
			this.client.Config("StorePrefixList=true");
			EntryList entries = ConnectionStringParser.CreateFilterFromSettings(this.settings);
			try
			{
				do
				{
					this.client.ListBlobs();
					int blobCount = this.client.GetBlobCount();
					int prefixCount = StringUtils.ParseInt(this.client.Config("PrefixCount"), 0);
					// When the only result is the prefix's own marker blob, such as "raw" or
					// "raw/" for prefix "raw/", listing stops and the entries gathered so far are
					// returned.
					bool onlySelf = blobCount == 1 && prefixCount == 0 && prefix != null && (this.client.GetBlobName(0).Equals(prefix) || (this.client.GetBlobName(0) + "/").Equals(prefix));
					flag = !onlySelf;
					if (!flag)
					{
						break;
					}
					for (int i = 0; i < blobCount; i++)
					{
						// Names are cut by the prefix length, so "raw/a.jpg" becomes "a.jpg". A
						// name that trims to empty is skipped, and missing dates become -1.
						string name = (prefix != null) ? this.client.GetBlobName(i).Substring(prefix.Length) : this.client.GetBlobName(i);
						flag = !StringUtils.IsNullOrEmpty(name);
						if (flag)
						{
							long lastModified = (!StringUtils.IsNullOrEmpty(this.client.GetBlobLastModified(i))) ? DateParser.Parse(this.client.GetBlobLastModified(i)).ToEpochMillis() : ((long)(-1));
							long created = (!StringUtils.IsNullOrEmpty(this.client.GetBlobCreated(i))) ? DateParser.Parse(this.client.GetBlobCreated(i)).ToEpochMillis() : ((long)(-1));
							entries.Add(new ConnectionContext(this.settings.GetStorageKind(), container + "/" + this.client.GetBlobName(i), name, true, lastModified, created));
						}
					}
					for (int j = 0; j < prefixCount; j++)
					{
						string folder = this.client.Config("Prefix[" + j + "]");
						// Sub-prefixes become folder entries, such as "raw/sub/" named "sub/",
						// with false as the fourth argument.
						string name = (prefix != null) ? PathMatch.SubstringFrom(folder, prefix.Length) : folder;
						flag = !StringUtils.IsNullOrEmpty(name);
						if (flag)
						{
							entries.Add(new ConnectionContext(this.settings.GetStorageKind(), container + "/" + folder, name, false));
						}
					}
					flag = !StringUtils.IsNullOrEmpty(this.client.GetNextMarker());
				}
				while (flag);
			}
			finally
			{
				this.client.Config("StorePrefixList=false");
			}
			return entries;
		}

		public void Close()
		{
			bool flag = this.responseHandler != null;
			if (flag)
			{
				this.responseHandler.Abort();
			}
			this.client.Interrupt();
		}

		public bool TryDelete(ConnectionContext context)
		{
			string container = BlobStorageProvider.SplitPath(context.GetPath(), true);
			string blobName = BlobStorageProvider.SplitPath(context.GetPath(), false);
			// A trailing slash is dropped so a folder path names its marker blob. The blob is
			// leased before deletion, and any failure is logged and reported as false.
			bool flag = blobName == null || !blobName.EndsWith("/");
			if (!flag)
			{
				blobName = PathMatch.Substring(blobName, 0, blobName.Length - 1);
			}
			bool result;
			try
			{
				this.client.SetContainer(container);
				this.client.LeaseBlob(blobName, 0, "", 15);
				this.client.DeleteBlob(blobName, 0);
			}
			catch (Exception ex)
			{
				ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
				result = false;
				return result;
			}
			result = true;
			return result;
		}

		public void Copy(ConnectionContext source, ConnectionContext destination)
		{
			string sourceContainer = BlobStorageProvider.SplitPath(source.GetPath(), true);
			string sourceBlob = BlobStorageProvider.SplitPath(source.GetPath(), false);
			string destinationContainer = BlobStorageProvider.SplitPath(destination.GetPath(), true);
			string destinationBlob = BlobStorageProvider.SplitPath(destination.GetPath(), false);
			// Only the source container is set on the client; the destination container goes to
			// CopyBlob as an argument.
			this.client.SetContainer(sourceContainer);
			((BlobClientBase)this.client).SetDelimiter("/");
			this.client.CopyBlob(sourceBlob, destinationBlob, destinationContainer);
		}

		public void Move(ConnectionContext source, ConnectionContext destination)
		{
			throw new TypeDetectionException("The 'MOVE' operation is not supported for this storage.");
		}

		public void WriteStream(ConnectionContext context, IContentStream stream)
		{
			string container = BlobStorageProvider.SplitPath(context.GetPath(), true);
			string blobName = BlobStorageProvider.SplitPath(context.GetPath(), false);
			// ChunkSize comes from the property, then the connection property, then 64. Only -1
			// selects the single-request path, which overwrites any existing blob.
			int chunkSize = StringUtils.ParseInt(this.settings.GetProperty("ChunkSize"), StringUtils.ParseInt(this.settings.GetConnectionProperty("ChunkSize"), 64));
			bool flag = chunkSize == -1;
			if (flag)
			{
				BlobClient uploader = new BlobClient(this.settings);
				uploader.SetContainer(container);
				uploader.SetOverwrite(true);
				// The cast throws InvalidCastException unless the content stream is also a Stream.
				uploader.SetUploadStream(new BufferedStream((Stream)stream));
				uploader.UploadBlob(blobName, 0, 0L);
			}
			else
			{
				new BlobBlockUploader(this.settings).Upload(container, blobName, stream);
			}
		}

		public void Dispose()
		{
			bool flag = this.responseHandler != null;
			if (flag)
			{
				this.responseHandler.Finish();
			}
			this.client.Dispose();
		}

		public static ResultKind[] GetCapabilities()
		{
			return new ResultKind[]
			{
				ResultKind.AzureBlob
			};
		}

		private static string SplitPath(string path, bool container)
		{
			string result = null;
			int index = path.IndexOf("/");
			bool flag = index != -1;
			if (flag)
			{
				flag = container;
				if (flag)
				{
					result = PathMatch.Substring(path, 0, index);
				}
				else
				{
					result = PathMatch.SubstringFrom(path, index + 1);
				}
			}
			return result;
		}
	}
}
