/*
 * Shares a Dropbox folder. It builds a JSON body from Path, the optional policy inputs and
 * ForceAsync, then posts it through the WBL helper, which polls when the reply names an async job.
 */
namespace rxo200P {
internal class WBj : WBL, qL {
    public void DD(iVj context) {
        string path = context.Lu("Path");
        string aclUpdatePolicy = context.Lu("AclUpdatePolicy");
        string memberPolicy = context.Lu("MemberPolicy");
        string sharedLinkPolicy = context.Lu("SharedLinkPolicy");
        string viewerInfoPolicy = context.Lu("ViewerInfoPolicy");
        bool forceAsync = LF.Cf(context.Lu("ForceAsync"), false);
        iPT body = new iPT();
        if (path == null) {
            throw new HB("Execute Request", "To query this table you have to specify a file Id.");
        }
        // Backslashes are escaped before quotes. For example, a"b becomes a\"b, whereas escaping
        // quotes first would turn it into a\\"b.
        body.bz("{\"path\":\"").bz(path.Replace("\\", "\\\\").Replace("\"", "\\\"")).bz("\",");
        // Each policy that is present adds a lower-cased field ending in a comma. force_async
        // always closes the object, so the trailing commas stay valid.
        if (aclUpdatePolicy != null) {
            body.bz("\"acl_update_policy\":\"").bz(LF.oZ(aclUpdatePolicy).ToLower()).bz("\",");
        }
        if (memberPolicy != null) {
            body.bz("\"member_policy\":\"").bz(LF.oZ(memberPolicy).ToLower()).bz("\",");
        }
        if (sharedLinkPolicy != null) {
            body.bz("\"shared_link_policy\":\"").bz(LF.oZ(sharedLinkPolicy).ToLower()).bz("\",");
        }
        if (viewerInfoPolicy != null) {
            body.bz("\"viewer_info_policy\":\"").bz(LF.oZ(viewerInfoPolicy).ToLower()).bz("\",");
        }
        body.bz("\"force_async\":").bz(LF.oC(forceAsync).ToLower()).bz("}");
        d(context, "https://api.dropboxapi.com/2/sharing/share_folder", body);
    }
    public string Dx() {
        return null;
    }
}
}
