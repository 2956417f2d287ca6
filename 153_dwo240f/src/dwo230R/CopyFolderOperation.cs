/*
 * Copies a Box folder into a destination folder through folders/{id}/copy, optionally under a new
 * name. Exec copies the input item and builds the authenticated request. It reads FolderID,
 * DestinationFolderId and NewName from the output item, writes the destination and name into a
 * JSON body and sends it. The reply then goes to a parser that has been given this operation
 * through UE, and Success is set and the item pushed afterwards. jt prunes the output item down to
 * attributes matching "id".
 */
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace dwo230R
{
	internal class CopyFolderOperation : MelmeTro.RSBOperation, Qx
	{
		public static string[] ErrorMessagePaths = { "/json/message", "/json/context_info/errors/*/message" };

		public static string[] StatusPaths = { "/json/status" };


		public void Exec(MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			KK.BU(context.GetInputItem(), item, false);
			KK.mK(item, CopyFolderOperation.ErrorMessagePaths, CopyFolderOperation.StatusPaths);
			Gj parser = new Gj(context);
			parser.UE(this);
			jO request = new jO(item, Wa.Qb(context));
			request.X("Bearer " + item.GetAttr("accesstoken"));
			request.L("*/*");
			request.C("Expect", "100-Continue");
			request.C("Proxy-Connection", "Keep-Alive");
			string asUserId = context.GetInput("AsUserId");

			if (!KK.aG(asUserId))
			{
				request.C("As-User", asUserId);
			}
			// The folder ids come from the output item, not from the inputs, so they must already
			// be there when Exec starts.
			string folderId = context.GetOutputItem().GetAttr("FolderID");

			if (KK.aG(folderId))
			{
				throw new MelmeTro.RSBException("500", "folderID input is required.");
			}
			string destinationFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");
			string newName = context.GetOutputItem().GetAttr("NewName");
			GR body = new GR();

			// FolderID is checked first, so a call missing both ids reports FolderID rather than
			// DestinationFolderId.
			if (!KK.aG(destinationFolderId))
			{
				body.S("/json/parent/id", destinationFolderId, GG.ajk);
			}
			else
			{
				throw new MelmeTro.RSBException("500", "DestinationFolderId input is required.");
			}

			// NewName is optional; without it, the body carries only the parent id.
			if (!KK.aG(newName))
			{
				body.S("/json/name", newName, GG.ajk);
			}
			string url = "https://api.box.com/2.0/folders/" + folderId + "/copy";
			request.FW(url);
			je response = new je();
			jQ client = new jQ(request);
			client.Y(response);
			client.Q(body.ToString());
			try
			{
				client.I();
			}
			finally
			{
				client.J();
			}
			// Parsing comes before Success is set, so an exception raised while parsing leaves
			// Success unset and pushes no item.
			parser.C(response.H(), "/json");
			context.SetOutput("Success", "True");
			context.PushItem();
		}//end EXEC

		public string Info()
		{
			string info = null;

			return info;
		}

		/// <summary>
		/// Clears each output attribute for which KK.Rd(name, "id") is false. The attribute list is
		/// read once before the loop, so clearing entries during the loop does not change what is
		/// iterated.
		/// </summary>
		public void jt(MelmeTro.RSBContext context)
		{
			string[] attributes = context.GetOutputItem().ListAttrs();
			int index = 0;

			for (; index < attributes.Length; index++)
			{

				if (!KK.Rd(attributes[index], "id"))
				{
					context.GetOutputItem().ClearAttrs(attributes[index]);
				}
			}//end -for
		}//end
  
		public void jx(BmU<MelmeTro.RSBItem> items)
		{
		}
	}
}
