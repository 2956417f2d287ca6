/*
 * Sends a DELETE to the options URL built with the snapshot name and user name, then clears the
 * row and reports Success as True.
 */
namespace rxo200P {
internal class WBZ : qL {
    public void DD(iVj context) {
        options.g(context, (WMW.dh)36);
        options.I(new string[] { "SnapshotName", "user.name" }, new string[] { options.r(), options.n() });
        WMk request = new WMk(context);
        request.F("", options.J());
        request.X("delete");
        context.Ka().bq("*");
        context.Rv("Success", "True");
        context.KP();
    }
    public string Dx() {
        return "";
    }
    private WMO options = new WMO();
}
}
