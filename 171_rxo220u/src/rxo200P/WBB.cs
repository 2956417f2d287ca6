/*
 * Builds a JSON body from FolderId and LeaveCopy and posts it to the Dropbox unshare-folder
 * endpoint through the WBL helper, which handles job polling and output.
 */
namespace rxo200P {
internal class WBB : WBL, qL {
    public void DD(iVj context) {
        string folderId = context.Lu("FolderId");
        bool leaveCopy = LF.Cf(context.Lu("LeaveCopy"), false);
        iPT body = new iPT();
        // A missing FolderId fails before anything is sent, and LeaveCopy defaults to false.
        if (folderId == null) {
            throw new HB("Execute Request", "To query this table you have to specify a file Id.");
        }
        body.bz("{\"shared_folder_id\":\"").bz(folderId).bz("\",");
        body.bz("\"leave_a_copy\":").bz(LF.oC(leaveCopy).ToLower()).bz("}");
        d(context, "https://api.dropboxapi.com/2/sharing/unshare_folder", body);
    }
    public string Dx() {
        return null;
    }
}
}
