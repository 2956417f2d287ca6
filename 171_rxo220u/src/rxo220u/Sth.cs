/*
 * A pool job that appends one chunk to a Dropbox upload session at a fixed offset through
 * upload_session/append_v2. The session cursor travels in the Dropbox-API-Arg header and the chunk
 * as the request body.
 */
namespace rxo220u
{
	internal sealed class Sth : JJc
	{

		public Sth(int index, string sessionId, byte[] data, long offset, bool isLast, Seh config)
		{
			this.index = index;
			this.sessionId = sessionId;
			this.offset = offset;
			this.data = data;
			this.isLast = isLast;
			this.config = config;
		}

		public void aa(JcY jcY)
		{
			SB request = StI.G(this.config, false);
			request.lx("https://content.dropboxapi.com/2/files/upload_session/append_v2");
			request.dW("application/octet-stream");
			Wd body = new Wd();
			body.n(false);
			body.f("/json/cursor/session_id", this.sessionId, Sk<WY>.B);
			body.f("/json/cursor/offset", pO.YI(this.offset), Sk<WY>.aji);
			// close is sent only with the last chunk; the other jobs leave the field out.
			if (this.isLast)
			{
				body.f("/json/close", pO.Wk(this.isLast).ToLower(), Sk<WY>.u);
			}
			request.q("Dropbox-API-Arg", body.ToString());
			ct call = new ct(request);
			call.w(this.data);
			call.f();
		}

		public string NQ()
		{
			// Job name, e.g. DropboxAppendSessionJob-3 for the third queued chunk.
			string result = "DropboxAppendSessionJob-" + this.index;
			return result;
		}

		private readonly int index;

		private readonly string sessionId;

		private readonly long offset;

		private readonly byte[] data;

		private readonly bool isLast;

		private readonly Seh config;
	}
}
