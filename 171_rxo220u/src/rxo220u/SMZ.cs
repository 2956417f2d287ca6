/*
 * Uploads a stream to an Azure Data Lake Gen2 file in parallel. It first creates the file with a
 * PUT, then reads ChunkSize-megabyte chunks (default 10) and queues each as an StY append job at
 * its byte offset. Once the StJ listener has counted every job as finished, it flushes at the
 * total length.
 */
using System.IO;
using System.Threading;

namespace rxo220u
{
	internal sealed class SMZ
	{
		private readonly Seh connection;

		private static object WaitLock = new object();

		public SMZ(Seh settings)
		{
			this.connection = settings;
		}

		public void h(string path, cIZ input)
		{
			int chunkSize = pO.Qw(this.connection.K("ChunkSize"), pO.Qw(this.connection.U("ChunkSize"), 10));
			// The size is in megabytes: ChunkSize 10 gives 10,485,760 bytes.
			int chunkBytes = chunkSize * 1024 * 1024;
			string filePath = StW.n(this.connection.w("ADLGen2FileSystem"), path, false);
			string url = this.connection.w("ADLGen2Domain") + filePath;
			SMG requester = new SMG();
			requester.R(this.connection.j(), url + "?resource=file&timeout=901", this.connection.w("ADLGen2Account"), "PUT", null);
			long position = 0L;
			int jobCount = 0;
			StJ listener = new StJ();
			JQO queue = new JQO(listener, this.connection.b());
			for (;;)
			{
				// A new buffer is made for each chunk because the queued job keeps the array until
				// it runs.
				byte[] buffer = new byte[chunkBytes];
				try
				{
					int read = input.R(buffer, 0, chunkBytes);
					if (read <= 0)
					{
						// Polls until the number of finished jobs reaches the number queued. Any
						// recorded job error is thrown before the flush, so a failed append is
						// never committed.
						do
						{
							bool lockTaken = false;
							try
							{
								Monitor.Enter(SMZ.WaitLock, ref lockTaken);
								pO.rv(SMZ.WaitLock, 20);
							}
							finally
							{
								if (lockTaken)
								{
									Monitor.Exit(SMZ.WaitLock);
								}
							}
						}
						while (listener.w() < jobCount);
						if (listener.p() != null)
						{
							throw new Af("AzureDataLakeGen2ConcurrentUploadManager", pO.Fh(listener.p()));
						}
						// At this point position equals the total number of bytes read, which the
						// flush needs.
						requester.R(this.connection.j(), string.Concat(new object[]
						{
							url,
							"?action=flush&position=",
							position,
							"&retainUncommittedData=false&timeout=901"
						}), this.connection.w("ADLGen2Account"), "PATCH", null);
						return;
					}
					// A short final read is copied into an exact-length array, so the append sends
					// only the bytes that were read.
					if (read != chunkBytes)
					{
						Bk trimmed = new Bk();
						trimmed.S(buffer, 0, read);
						buffer = trimmed.w();
					}
					// jobCount is incremented first, so jobs are numbered from 1 and jobCount
					// equals the number queued.
					queue.q(new StY(jobCount = jobCount + 1, url, buffer, position, this.connection));
					position += (long)read;
				}
				catch (IOException ex)
				{
					Sen.E(this.connection.R(), ex);
					throw new Af("AzureDataLakeGen2ConcurrentUploadManager", pO.Fh(ex));
				}
			}
		}
	}
}
