/*
 * Locks a Box file by sending a JSON lock object to files/{id}. Exec checks FileId, then writes
 * the lock type, an optional expiry and the download-prevention flag into the body. UpdateFile
 * sends the body with the bearer token, clears the output item and pushes Success.
 */
using MelmeTro;
using System;
using System.Web;
using System.Net.Security;

namespace dwo230R
{
	internal class LockFileOperation : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string info = null;
			return info;
		}
		public void Exec(MelmeTro.RSBContext context)
		{
			string fileId = context.GetInput("FileId");

			if (KK.aG(fileId))
			{
				throw new MelmeTro.RSBException("", "FileId is required.");
			}
			string expiresAt = context.GetInput("ExpiresAt");
			bool preventDownload = KK.Rk(context.GetInput("PreventDownload"), false);
			Gs body = new Gs();
			body.I("/json/lock/type", "lock", GT<Gy>.X);
			
			if (!KK.aG(expiresAt))
			{
				// ExpiresAt is optional; when given, it is parsed and rewritten in the
				// yyyy-MM-dd'T'HH:mm:ssZ pattern before it enters the body.
				string formatted = dK.H(expiresAt).jK().yn("yyyy-MM-dd'T'HH:mm:ssZ");
				body.I("/json/lock/expires_at", formatted, GT<Gy>.X);
			}
			// The flag is always written, as lower-case text such as false, and with GT<Gy>.O
			// rather than the GT<Gy>.X used for the string fields.
			body.I("/json/lock/is_download_prevented", KK.at(preventDownload).ToLower(), GT<Gy>.O);
			UpdateFile(body.ToString(), context, fileId);
		}

		/// <summary>
		/// Every output attribute is cleared before Success is set, so the pushed item carries
		/// Success alone. If the call throws, client.J still runs and nothing is pushed.
		/// </summary>
		public static void UpdateFile(string body, MelmeTro.RSBContext context, string fileId)
		{
			string url = "https://api.box.com/2.0/files/" + fileId;
			jO request = new jO(context.GetInputItem(), Wa.Qb(context));
			request.L("application/json");
			request.X("Bearer " + context.GetInput("accesstoken"));
			string asUserId = context.GetInput("AsUserId");
			if (!KK.aG(asUserId))
			{
				request.C("As-User", asUserId);
			}
			request.FW(url);
			jQ client = new jQ(request);
			try
			{
				client.Q(body);
				client.W();
			}
			finally
			{
				client.J();
			}
			context.GetOutputItem().ClearAttrs("*");
			context.GetOutputItem().SetAttr("Success", "true");
			context.PushItem();
		}
	}
}
