/*
 * Uploads a stream to Dropbox through a single concurrent upload session. It starts the session,
 * cuts the input into fixed-size chunks and queues each chunk as an Sth append job on a JQO pool.
 * It then waits until the Stn monitor has counted every job, and commits the file at the total
 * byte offset. A job error recorded by the monitor aborts the upload before the commit.
 */
using System.IO;
namespace rxo220u
{
	internal sealed class StX
	{

		public StX(Seh config)
		{
			this.config = config;
		}

		public void d(string path, cIZ source)
		{
			int chunkSize = pO.Qw(this.config.K("ChunkSize"), pO.Qw(this.config.U("ChunkSize"), 4));
			if (chunkSize == 0 || chunkSize % 4 != 0)
			{
				throw new Af("DropboxConcurrentUploadManager", "The specified chunk size is not a multiple of 4. The data uploaded with concurrent sessions must be multiple of 4194304bytes.");
			}
			// chunkSize counts megabytes, so 4 gives 4 * 1024 * 1024 = 4194304 bytes per chunk.
			int chunkBytes = chunkSize * 1024 * 1024;
			SB request = StI.G(this.config, false);
			string sessionId = StX.StartSession(request);
			long offset = 0L;
			int jobCount = 0;
			Stn monitor = new Stn();
			JQO pool = new JQO(monitor, pO.Qw(this.config.U("MaxThreads"), 5));
			for (;;)
			{
				byte[] array = new byte[chunkBytes];
				int num = 0;
				try
				{
					// A read of zero or fewer bytes means the input is exhausted.
					num = source.R(array, 0, chunkBytes);
					if (num <= 0)
					{
						// When the input ended on a chunk boundary, no job has set close yet, so an
						// empty final append closes the session.
						if (offset % (long)chunkBytes == 0L)
						{
							pool.q(new Sth(++jobCount, sessionId, new byte[0], offset, true, this.config));
						}
						// Polls under syncRoot, passing 20 to pO.rv on each pass, until the
						// monitor's completed count, which includes failed jobs, reaches jobCount.
						do
						{
							lock (StX.syncRoot)
							{
								pO.rv(StX.syncRoot, 20);
							}
						}
						while (monitor.U() < jobCount);
						if (monitor.h() != null)
						{
							throw new Af("DropboxConcurrentUploadManager", pO.Fh(monitor.h()));
						}
						StX.Finish(path, request, sessionId, offset);
						return;
					}
					// A short read is the final chunk, so it is copied into an exactly sized array
					// and queued with close set. For example, 10 MB at 4 MB chunks gives jobs at
					// offsets 0, 4194304 and 8388608; the last job is 2 MB and closes the session,
					// and the final offset 10485760 is not a multiple of the chunk size, so no
					// empty job follows.
					if (num != chunkBytes)
					{
						Bk trimmed = new Bk();
						trimmed.S(array, 0, num);
						array = trimmed.w();
					}
					pool.q(new Sth(++jobCount, sessionId, array, offset, num != chunkBytes, this.config));
					// offset is each job's start position and, at the end, the total size passed
					// to Finish.
					offset += (long)num;
				}
				catch (IOException e)
				{
					Sen.E(this.config.R(), e);
					throw new Af("DropboxConcurrentUploadManager", pO.Fh(e));
				}
			}
		}

		private static void Finish(string path, SB request, string sessionId, long offset)
		{
			// Commits the session to path in overwrite mode; offset gives the total number of
			// bytes uploaded.
			request.lx("https://content.dropboxapi.com/2/files/upload_session/finish");
			Wd body = new Wd();
			body.n(false);
			body.f("/json/cursor/session_id", sessionId, Sk<WY>.B);
			body.f("/json/cursor/offset", pO.YI(offset), Sk<WY>.aji);
			body.f("/json/commit/path", path, Sk<WY>.B);
			body.f("/json/commit/mode", "overwrite", Sk<WY>.B);
			request.q("Dropbox-API-Arg", body.ToString());
			new Sc().X(new ct(request));
		}

		private static string StartSession(SB request)
		{
			// Opens a concurrent session and returns the session_id read from the JSON response.
			request.lx("https://content.dropboxapi.com/2/files/upload_session/start");
			request.dW("application/octet-stream");
			Wd body = new Wd();
			body.n(false);
			request.q("Dropbox-API-Arg", "{\"session_type\":\"concurrent\"}");
			string input = new Sc().X(new ct(request));
			cB reader = new cB();
			reader.b(true);
			reader.A(input);
			reader.V();
			reader.n("/json/session_id");
			string result = pO.bw(reader.g(), true);
			return result;
		}

		private readonly Seh config;

		private static object syncRoot = new object();
	}
}
