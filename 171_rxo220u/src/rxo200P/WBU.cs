/*
 * Builds the operation URL from the options with the Sources and user name values and posts it.
 * When the post returns, it clears the row and reports Success as True.
 */
namespace rxo200P {
internal class WBU : qL {
    public void DD(iVj context) {
        options.g(context, (WMW.dh)32);
        options.I(new string[] { "Sources", "user.name" }, new string[] { options.t(), options.n() });
        WMk request = new WMk(context);
        request.F("", options.J());
        request.X("post");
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
