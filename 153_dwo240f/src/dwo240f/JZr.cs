/*
 * Unshares a Dropbox folder by sending shared_folder_id and leave_a_copy, which defaults to false,
 * through JZA's n. That method handles the async job polling and the Status output.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JZr : JZA, RSBOperation
{
		public void Exec(RSBContext context)
		{
			System.String folderId = context.GetInput("FolderId");
			bool leaveCopy = LA.LS(context.GetInput("LeaveCopy"), false);
			
			OD json = new OD();
			json.v("/json/shared_folder_id", folderId, Wr<WP>.c);
			json.v("/json/leave_a_copy", LA.Gi(leaveCopy).ToLower(), Wr<WP>.V);

			n(context, "https://api.dropboxapi.com/2/sharing/unshare_folder", json);
		}
		
		
		public System.String Info()
		{
            System.String info = null;

            return info;
		}

}

}
