/*
 * Writes a stream to Data Lake Gen1 in two steps. It first creates or overwrites the file with a
 * bodiless PUT, then appends the data chunk by chunk, one request at a time in stream order.
 */
using System.IO;

namespace AmazonS3Metadata
{
	internal sealed class DataLakeGen1Uploader
	{
		private readonly ConnectionSettings settings;

		internal DataLakeGen1Uploader(ConnectionSettings settings)
		{
			this.settings = settings;
		}
		public void UploadInChunks(string path, IContentStream stream)
		{
			int chunkSizeMb = StringUtils.ParseInt(this.settings.GetProperty("ChunkSize"), StringUtils.ParseInt(this.settings.GetConnectionProperty("ChunkSize"), 10));
			// ChunkSize is in megabytes, taken from the property, then the connection property,
			// then 10. A value of 10 gives 10485760-byte chunks, so a 25 MB stream goes out as 10,
			// 10 and 5 MB appends.
			int chunkSize = chunkSizeMb * 1024 * 1024;
			string url = StringUtils.Format("https://{0}.azuredatalakestore.net/webhdfs/v1", this.settings.GetProperty("Account")) + "/" + StringUtils.UrlEncodePath(path);
			new RestClient().Send(this.settings.GetProperties(), url + "?op=CREATE&overwrite=true", this.settings.GetProperty("Account"), "PUT", null);

			while (true)
			{
				byte[] buffer = new byte[chunkSize];
				int read;
				try
				{
					read = stream.Read(buffer, 0, chunkSize);
					bool flag = read <= 0;
					if (flag)
					{
						break;
					}
					// A short read is copied into an exact-length array so the append body holds
					// only the bytes read.
					flag = (read != chunkSize);
					if (flag)
					{
						ByteBuffer byteBuffer = new ByteBuffer();
						byteBuffer.Write(buffer, 0, read);
						buffer = byteBuffer.ToArray();
					}
					new RestClient().SendWithBody(this.settings.GetProperties(), url + "?op=APPEND", this.settings.GetProperty("Account"), "POST", null, buffer);
				}
				catch (IOException ex)
				{
					ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
					throw new AppException("AzureDataLakeGen1MultiChunkUploadManager", StringUtils.GetMessage(ex));
				}
			}
		}
	}
}
