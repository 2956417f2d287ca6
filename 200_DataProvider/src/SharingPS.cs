/*
 * ShareFolder and UnshareFolder build the JSON for the Dropbox share_folder and unshare_folder
 * calls from their inputs. Each passes it to SharingJobBase.PostAndWaitForJob, which posts it,
 * waits on any async job and reports Status. ShareFolder lowercases each policy and omits policies
 * whose input is null. Both always send their boolean flag as lowercase text.
 */
using System;

namespace DataProvider {
	class ShareFolder : SharingJobBase, IIdentified
    {
		public void Accept(RequestContext ctx)
        {
        	string path = ctx.La("Path");
            string aclUpdatePolicy = ctx.La("AclUpdatePolicy");
            string memberPolicy = ctx.La("MemberPolicy");
            string sharedLinkPolicy = ctx.La("SharedLinkPolicy");
            string viewerInfoPolicy = ctx.La("ViewerInfoPolicy");
            bool forceAsync = StringUtil.tX(ctx.La("ForceAsync"), false);

            JsonBody json = new JsonBody();           
            json.U("/json/path", path, JsonFieldNames<JsonNode>.ags);
            // Only null leaves a policy out; an empty value is still sent. Values are lowercased,
            // so Editors becomes editors.
            if (aclUpdatePolicy != null)
            {
                json.U("/json/acl_update_policy", aclUpdatePolicy.ToLower(), JsonFieldNames<JsonNode>.ags);
            }

            if (memberPolicy != null)
            {
                json.U("/json/member_policy", memberPolicy.ToLower(), JsonFieldNames<JsonNode>.ags);
            }

            if (sharedLinkPolicy != null)
            {
                json.U("/json/shared_link_policy", sharedLinkPolicy.ToLower(), JsonFieldNames<JsonNode>.ags);
            }

            if (viewerInfoPolicy != null)
            {
                json.U("/json/viewer_info_policy", viewerInfoPolicy.ToLower(), JsonFieldNames<JsonNode>.ags);
            }

            // force_async is always present, as true or false.
            json.U("/json/force_async", StringUtil.vI(forceAsync).ToLower(), JsonFieldNames<JsonNode>.u);
            PostAndWaitForJob(ctx, "https://api.dropboxapi.com/2/sharing/share_folder", json);
        }

        public string GetIdentifier()
        {
            string target = null;
            return target;
        }
    }
    class UnshareFolder : SharingJobBase, IIdentified
    {
		public void Accept(RequestContext ctx)
        {
        	string folderId = ctx.La("FolderId");
            bool leaveCopy = StringUtil.tX(ctx.La("LeaveCopy"), false);

            JsonBody json = new JsonBody();           
            // FolderId is sent as shared_folder_id, and leave_a_copy is always included, false
            // unless LeaveCopy is set.
            json.U("/json/shared_folder_id", folderId, JsonFieldNames<JsonNode>.ags);	
			json.U("/json/leave_a_copy", StringUtil.vI(leaveCopy).ToLower(), JsonFieldNames<JsonNode>.u);
            PostAndWaitForJob(ctx, "https://api.dropboxapi.com/2/sharing/unshare_folder", json);	
		}

        public string GetIdentifier()
        {
            string target = null;
            return target;
        }
    }
}
