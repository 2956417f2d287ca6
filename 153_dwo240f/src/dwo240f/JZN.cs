/*
 * Shares a Dropbox folder by building the share_folder JSON from Path and the optional policy
 * inputs. It hands that JSON to the JZA base, which posts it, polls any async job and outputs
 * Status. Each policy is sent only when its input is not null, and force_async defaults to false.
 */
using System;
using System.IO;
using MelmeTro;

namespace dwo240f
{
    internal class JZN : JZA, RSBOperation
{
		public void Exec(RSBContext context)
		{
            System.String path = context.GetInput("Path");
            System.String aclUpdatePolicy = context.GetInput("AclUpdatePolicy");
            System.String memberPolicy = context.GetInput("MemberPolicy");
            System.String sharedLinkPolicy = context.GetInput("SharedLinkPolicy");
            System.String viewerInfoPolicy = context.GetInput("ViewerInfoPolicy");
            bool forceAsync = LA.LS(context.GetInput("ForceAsync"), false);			
			
			OD json = new OD();
			json.v("/json/path", path, Wr<WP>.c);

            if (aclUpdatePolicy != null)
			{
                // Policies are lower-cased before sending, so AclUpdatePolicy "Owner" is sent as
                // "owner".
                json.v("/json/acl_update_policy", aclUpdatePolicy.ToLower(), Wr<WP>.c);
			}

            if (memberPolicy != null)
			{
                json.v("/json/member_policy", memberPolicy.ToLower(), Wr<WP>.c);
			}

            if (sharedLinkPolicy != null)
			{
                json.v("/json/shared_link_policy", sharedLinkPolicy.ToLower(), Wr<WP>.c);
			}

            if (viewerInfoPolicy != null)
			{
                json.v("/json/viewer_info_policy", viewerInfoPolicy.ToLower(), Wr<WP>.c);
			}
            // Lower-cased to "true" or "false", so it is sent as a JSON boolean.
            json.v("/json/force_async", LA.Gi(forceAsync).ToLower(), Wr<WP>.V);

            // Status output and the item push happen inside n, after any polling.
            n(context, "https://api.dropboxapi.com/2/sharing/share_folder", json);
		}
		
		
		public System.String Info()
		{
            System.String info = null;

            return info;
		}
}

}
