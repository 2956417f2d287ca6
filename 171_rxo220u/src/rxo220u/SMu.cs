/*
 * Uploads to an Azure Data Lake Gen1 file one chunk at a time. It creates or overwrites the file
 * with PUT op=CREATE, then sends each ChunkSize-megabyte chunk (default 10) as a POST op=APPEND in
 * read order, stopping at the first read of zero or less.
 */
using System.IO;

namespace rxo220u
{
	internal sealed class SMu
	{
		private readonly Seh connection;

		internal SMu(Seh settings)
		{
			this.connection = settings;
		}

		public void Y(string path, cIZ input)
		{
			int chunkSize = pO.Qw(this.connection.K("ChunkSize"), pO.Qw(this.connection.U("ChunkSize"), 10));
			int chunkBytes = chunkSize * 1024 * 1024;
			string url = pO.rG("https://{0}.azuredatalakestore.net/webhdfs/v1", this.connection.K("Account")) + "/" + pO.Yj(path);
			new SMG().R(this.connection.j(), url + "?op=CREATE&overwrite=true", this.connection.K("Account"), "PUT", null);
			for (;;)
			{
				byte[] buffer = new byte[chunkBytes];
				try
				{
					int read = input.R(buffer, 0, chunkBytes);
					if (read <= 0)
					{
						break;
					}
					// The last partial chunk is trimmed to its read length so the append adds no
					// zero padding.
					if (read != chunkBytes)
					{
						Bk trimmed = new Bk();
						trimmed.S(buffer, 0, read);
						buffer = trimmed.w();
					}
					new SMG().E(this.connection.j(), url + "?op=APPEND", this.connection.K("Account"), "POST", null, buffer);
				}
				catch (IOException ex)
				{
					Sen.E(this.connection.R(), ex);
					throw new Af("AzureDataLakeGen1MultiChunkUploadManager", pO.Fh(ex));
				}
			}
		}
	}
}
