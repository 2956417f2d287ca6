/*
 * Shares a Dropbox folder by Path. Exec builds the share_folder JSON body by hand with jNx and
 * passes it to the inherited J method; a null Path throws before anything is sent.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jWQ : jsp, RSBOperation
	{
		public void Exec(RSBContext context)
		{
			string p = context.GetInput("Path");
			string AclUpdatePolicy = context.GetInput("AclUpdatePolicy");
			string MemberPolicy = context.GetInput("MemberPolicy");
			string SharedLinkPolicy = context.GetInput("SharedLinkPolicy");
			string ViewerInfoPolicy = context.GetInput("ViewerInfoPolicy");
			var ForceAsync = KK.Rk(context.GetInput("ForceAsync"), false);
			
			jNx h = new jNx();
			
			if (p != null)
			{
				// Each optional policy that is given adds a key ending in a comma. The body stays
				// valid only because force_async is always appended last and closes the object.
				h.Kw("{\"path\":\"").Kw(p).Kw("\",");
				// Policy values pass through KK.ah and are lower-cased; a null input leaves its
				// key out rather than sending null.
				if (AclUpdatePolicy != null)
				{
					h.Kw("\"acl_update_policy\":\"").Kw(KK.ah(AclUpdatePolicy).ToLower()).Kw("\",");
				}
				if (MemberPolicy != null)
				{
					h.Kw("\"member_policy\":\"").Kw(KK.ah(MemberPolicy).ToLower()).Kw("\",");
				}
				if (SharedLinkPolicy != null)
				{
					h.Kw("\"shared_link_policy\":\"").Kw(KK.ah(SharedLinkPolicy).ToLower()).Kw("\",");
				}
				if (ViewerInfoPolicy != null)
				{
					h.Kw("\"viewer_info_policy\":\"").Kw(KK.ah(ViewerInfoPolicy).ToLower()).Kw("\",");
				}
				h.Kw("\"force_async\":").Kw(KK.at(ForceAsync).ToLower()).Kw("}");
			}else{
				throw new RSBException("Execute Request", "To query this table you must specify a file Id.");
			}
			
			J(context, "https://api.dropboxapi.com/2/sharing/share_folder", h);
		}
		public string Info() {
			string s = null;
			return s;
		}
	}
}
