/*
 * Builds a delete request through the WMO option builder, adding the Recursive and user name
 * values to the URL, and sends it through yM with this object as callback. Rf then reads the
 * result's boolean field, which defaults to false, clears the row and reports that value as
 * Success.
 */
namespace rxo200P {
internal class WBN : qL, XU {
    private iVj requestContext;
    public void DD(iVj context) {
        options.g(context, (WMW.dh)35);
        options.I(new string[] { "Recursive", "user.name" }, new string[] { options.h(), options.n() });
        iBq input = context.KR();
        LF.XC(context.Ky(), input, true);
        // Stored so that Rf, when it is called later, writes to the same context.
        requestContext = context;
        WMk request = new WMk(context, true);
        input.PN("url", options.J());
        input.PN("requesttype", "delete");
        requestContext.yM(request, input, this);
    }
    public string Dx() {
        return "";
    }
    public void Rf(iBq result) {
        bool deleted = LF.Cf(result.bP("boolean"), false);
        requestContext.Ka().bL(new iPF());
        requestContext.Rv("Success", deleted.ToString());
        requestContext.KP();
    }
    private WMO options = new WMO();
}
}
