/*
 * Uploads a stream to Cloud Storage through a resumable session. w opens the session with
 * CreateUploadSession. It then sends the data through UploadChunk, either whole or in pieces of
 * the size GetChunkSize chooses. Each piece carries a Content-Range header giving its byte
 * offsets.
 */
using System;
using System.IO;

namespace rxo220u
{
	internal sealed class Stk
	{
		private readonly Seh connection;

		public Stk(Seh conn)
		{
			connection = conn;
		}

		/**
		 * Uploads a file using Upload APIs.
		 * Refer https://cloud.google.com/storage/docs/uploading-objects.
		 */
		public void w(string bucketName, string path, cIZ reader)
		{
			int chunkSize = GetChunkSize();
			string sessionUrl = CreateUploadSession(bucketName, path);
			if (chunkSize == -1)
			{
				byte[] data = pO.q(reader);
				UploadChunk(sessionUrl, data, "bytes 0-" + (data.Length - 1) + "/" + data.Length);
			}
			else
			{
				try
				{
					long offset = 0;
					byte[] chunk = new byte[chunkSize];
					int read = reader.R(chunk, 0, chunkSize);
					if (read <= 0)
					{
						UploadChunk(sessionUrl, new byte[0], "bytes */0");
					}
					while (read > 0)
					{
						// After a short read the array still holds old bytes past read, so the
						// piece is rebuilt from only its first read bytes to match the range.
						if (read != chunkSize)
						{
							Bk buffer = new Bk();
							buffer.S(chunk, 0, read);
							chunk = buffer.w();
						}

						string first = pO.YI(offset);
						offset += read;
						string last = pO.YI(offset - 1);

						byte[] next = new byte[chunkSize];
						read = reader.R(next, 0, chunkSize);
						string total = (read <= 0 ? pO.YI(offset) : "*");

						string range = "bytes " + first + "-" + last + "/" + total;

						UploadChunk(sessionUrl, chunk, range);
						chunk = next;
					}
				}
				catch (System.IO.IOException e)
				{
					Sen.E(connection.R(), e);
					throw new Af("GCloudMultiChunkUploadManager", pO.Fh(e));
				}
			}
		}

		/**
		 * Reference https://cloud.google.com/storage/docs/json_api/v1/objects/insert.
		 */
		private int GetChunkSize()
		{
			// ChunkSize is in MiB with a default of 8, so 8 becomes 8388608 bytes. -1 selects a
			// single request, and a ChunkSizeB setting overrides both with an exact byte count.
			int chunkSizeMB = pO.Qw(connection.K("ChunkSize"), pO.Qw(connection.U("ChunkSize"), 8));
			int local;
			if (chunkSizeMB == -1)
			{
				local = -1;
			}
			else
			{
				local = chunkSizeMB * 1024 * 1024;
			}

			if (!pO.YF(connection.K("ChunkSizeB")))
			{
				local = int.Parse(connection.K("ChunkSizeB"));
			}

			return local;
		}

		private void UploadChunk(string url, byte[] data, string range)
		{
			SB req = new SB(connection.j());
			req.lx(url);
			req.dI("Bearer " + connection.K("token"));
			req.q("Content-Range", range);
			req.dW("application/octet-stream");

			ct conn = new ct(req);
			conn.w(data);
			try
			{
				conn.R();
			}
			catch (Exception e)
			{
				// The service answers intermediate pieces with 308 Resume Incomplete. That reply
				// surfaces here as an exception and counts as success; any other failure becomes
				// pS.
				if (!pO.fY(pO.Fh(e), "308 Resume Incomplete", true))
					throw new pS(e);
			}
			finally
			{
				conn.j();
			}
		}

		/**
		 * Reference https://cloud.google.com/storage/docs/json_api/v1/how-tos/resumable-upload#create_a_resumable_upload_session.
		 */
		private string CreateUploadSession(string bucketName, string path)
		{
			SB req = new SB(connection.j());
			req.dI("Bearer " + connection.K("token"));
			req.lx("https://storage.googleapis.com/upload/storage/v1/b/" + pO.YC(bucketName) + "/o?uploadType=resumable&name=" + pO.YC(path));
			req.dW("application/json");

			ct conn = new ct(req);
			try
			{
				Wd body = new Wd();
				body.n(false);
				body.f("/json/temporaryHold", "false", Sk<WY>.u);
				body.f("/json/eventBasedHold", "false", Sk<WY>.u);
				conn.f(body.ToString());
				conn.f();

				// The session URL is read from the location header of the response, and every
				// UploadChunk call posts to it.
				string r = conn.P().U("location").ToString();
				return r;
			}
			finally
			{
				conn.j();
			}
		}
	}
}
