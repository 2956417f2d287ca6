/*
 * Sends a PUT with the Destination, CreateParent and user name values folded into the options URL,
 * then clears the row and reports Success as True.
 */
namespace rxo200P {
internal class WBd : qL {
    public void DD(iVj context) {
        options.g(context, (WMW.dh)18);
        options.I(new string[] { "Destination", "CreateParent", "user.name" }, new string[] { options.bn(), options.bJ(), options.n() });
        WMk request = new WMk(context);
        request.F("", options.J());
        request.X("put");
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
