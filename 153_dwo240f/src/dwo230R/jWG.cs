/*
 * Unshares a Dropbox shared folder: Exec writes FolderId and the LeaveCopy flag into a JSON body
 * built by hand with jNx, and passes it with the unshare_folder endpoint to the inherited J
 * method.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jWG : jsp, RSBOperation
	{
		public void Exec(RSBContext context)
		{
			string folderId = context.GetInput("FolderId");
			var leaveCopy = KK.Rk(context.GetInput("LeaveCopy"), false);
			jNx j = new jNx();
			
			if (folderId != null)
			{
				j.Kw("{\"shared_folder_id\":\"").Kw(folderId).Kw("\",");
				j.Kw("\"leave_a_copy\":").Kw(KK.at(leaveCopy).ToLower()).Kw("}");
			}else{
				throw new RSBException("Execute Request", "To query this table you must specify a file Id.");
			}
			
			J(context, "https://api.dropboxapi.com/2/sharing/unshare_folder", j);
		}
		public string Info() {
			string s = null;
			return s;
		}
	}
}
