/*
 * Locks a file with one request to its files endpoint. Exec builds a JSON lock body from the
 * FileId, ExpiresAt and PreventDownload inputs, and the static O sends it with a bearer token. O
 * then replaces the output item with a single Success=true row.
 */
namespace dwo220T
{
	internal class QdH : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string result = null;
			return result;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			string fileId = context.GetInput("FileId");
			if (Wv.gm(fileId))
			{
				throw new MelmeTro.RSBException("", "FileId is required.");
			}
			string expiresAt = context.GetInput("ExpiresAt");
			// PreventDownload defaults to false when absent.
			bool preventDownload = Wv.wv(context.GetInput("PreventDownload"), false);
			rW json = new rW();
			json.D("/json/lock/type", "lock", Qk<Qz>.I);
			if (!Wv.gm(expiresAt))
			{
				// ExpiresAt is parsed by xE.C and rewritten in the yyyy-MM-dd'T'HH:mm:ssZ pattern
				// before it is added.
				string payLoad = xE.C(expiresAt).lv().du("yyyy-MM-dd'T'HH:mm:ssZ");
				json.D("/json/lock/expires_at", payLoad, Qk<Qz>.I);
			}
			// The flag is written as lowercase text, "true" or "false", with kind Qk<Qz>.P rather
			// than Qk<Qz>.I.
			json.D("/json/lock/is_download_prevented", Wv.gf(preventDownload).ToLower(), Qk<Qz>.P);
			O(json.ToString(), context, fileId);
		}

		/// <summary>
		/// A request error propagates after client.N has run, so no Success row is pushed on
		/// failure.
		/// </summary>
		public static void O(string body, MelmeTro.RSBContext context, string fileId)
		{
			string text = "https://api.box.com/2.0/files/" + fileId;
			Qx request = new Qx(context.GetInputItem());
			request.a("application/json");
			request.z("Bearer " + context.GetInput("accesstoken"));
			string asUserId = context.GetInput("AsUserId");
			if (!Wv.gm(asUserId))
			{
				request.r("As-User", asUserId);
			}
			request.Du(text);
			Pf client = new Pf(request);
			try
			{
				client.s(body);
				client.W();
			}
			finally
			{
				client.N();
			}
			context.GetOutputItem().ClearAttrs("*");
			context.GetOutputItem().SetAttr("Success", "true");
			context.PushItem();
		}
	}
}
