/*
 * Posts to the Dropbox space-usage endpoint with this object as reply handler. Hw writes Used and,
 * only for an individual allocation, Allocated.
 */
namespace rxo200P {
internal class WBV : qL, WV {
    public void DD(iVj context) {
        WBO request = new WBO(context);
        // The body is the literal text null, which is valid JSON.
        request.F("null", "https://api.dropboxapi.com/2/users/get_space_usage");
        request.P.Nx(this);
        request.X("post");
    }
    public string Dx() {
        return null;
    }
    public void Hw(iVj context) {
        string used = context.Ka().bP("used");
        context.Rv("Used", used);
        string allocationType = context.Ka().bP("allocation_.tag");
        if (iPV.n(allocationType, "individual")) {
            string allocated = context.Ka().bP("allocation_allocated");
            context.Rv("Allocated", allocated);
        }
        context.KP();
    }
    public void Hy(ked<iBq> items) {
    }
}
}
