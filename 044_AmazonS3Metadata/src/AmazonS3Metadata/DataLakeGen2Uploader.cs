/*
 * Uploads a stream to Data Lake Gen2 in parallel. It creates the file, then queues one append job
 * per chunk along with the chunk's byte offset. It waits until every job has finished or failed,
 * and then commits the data with a flush at the total length.
 */
using System.Collections.Concurrent;
using System.IO;

namespace AmazonS3Metadata
{
	internal sealed class DataLakeGen2Uploader
	{
		/// <summary>
		/// Static, so all instances wait on the same monitor.
		/// </summary>
		private static object syncRoot = new object();

		private readonly ConnectionSettings settings;
		public DataLakeGen2Uploader(ConnectionSettings settings)
		{
			this.settings = settings;
		}
		public void UploadInChunks(string path, IContentStream stream)
		{
			int chunkSizeMb = StringUtils.ParseInt(this.settings.GetProperty("ChunkSize"), StringUtils.ParseInt(this.settings.GetConnectionProperty("ChunkSize"), 10));
			// ChunkSize is in megabytes with a default of 10, which gives 10485760-byte chunks.
			int chunkSize = chunkSizeMb * 1024 * 1024;
			string filePath = AzureUrlHelper.BuildPath(this.settings.GetRemoteValue("ADLGen2FileSystem"), path, false);
			string url = this.settings.GetRemoteValue("ADLGen2Domain") + filePath;
			RestClient client = new RestClient();
			client.Send(this.settings.GetProperties(), url + "?resource=file&timeout=901", this.settings.GetRemoteValue("ADLGen2Account"), "PUT", null);

			long position = 0L;
			int jobCount = 0;
			UploadStatus status = new UploadStatus();
			JobQueue queue = new JobQueue(status, this.settings.GetMaxThreads());

			while (true)
			{
				byte[] buffer = new byte[chunkSize];
				int read = 0;
				try
				{
					read = stream.Read(buffer, 0, chunkSize);
					bool flag = read <= 0;
					if (flag)
					{
						// Polls until the completed count, which includes both finished and failed
						// jobs, reaches the number queued. Only then is the recorded error
						// checked.
						do
						{
							lock (DataLakeGen2Uploader.syncRoot)
							{
								StringUtils.Wait(DataLakeGen2Uploader.syncRoot, 20);
							}
						}
						while (status.GetCompletedCount() < jobCount);
						flag = status.GetError() != null;
						if (flag)
						{
							throw new AppException("AzureDataLakeGen2ConcurrentUploadManager", StringUtils.GetMessage(status.GetError()));
						}
						// The flush position is the total byte count: 25 MB in 10 MB chunks gives
						// appends at 0, 10485760 and 20971520, then a flush at 26214400.
						client.Send(this.settings.GetProperties(), url + "?action=flush&position=" + position + "&retainUncommittedData=false&timeout=901", this.settings.GetRemoteValue("ADLGen2Account"), "PATCH", null);
						return;
					}
					flag = (read != chunkSize);
					if (flag)
					{
						ByteBuffer byteBuffer = new ByteBuffer();
						byteBuffer.Write(buffer, 0, read);
						buffer = byteBuffer.ToArray();
					}
					queue.Enqueue(new AppendSessionJob(++jobCount, url, buffer, position, this.settings));
					position += (long)read;
				}
				catch (IOException ex)
				{
					ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
					throw new AppException("AzureDataLakeGen2ConcurrentUploadManager", StringUtils.GetMessage(ex));
				}
			}
		}
	}
}
