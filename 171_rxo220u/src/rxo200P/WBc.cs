/*
 * Sends a PUT to the options URL built with the snapshot name and user name. It writes no Success
 * value and does not call KP.
 */
namespace rxo200P {
internal class WBc : qL {
    public void DD(iVj context) {
        options.g(context, (WMW.dh)26);
        options.I(new string[] { "SnapshotName", "user.name" }, new string[] { options.r(), options.n() });
        WMk request = new WMk(context);
        request.F("", options.J());
        request.X("put");
    }
    public string Dx() {
        return "";
    }
    private WMO options = new WMO();
}
}
