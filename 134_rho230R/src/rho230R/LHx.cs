/*
 * LBL node wrapping a fixed text returned by g. It reports Wn true and Wz from LUD.s(); Wl builds
 * a new LHX with the same text, and XF copies nothing.
 */
namespace rho230R {
internal class LHx : LBL {
    private readonly string text;
    public LHx(string text){
        this.text = text;
    }
    public override bool Wn() {
        bool result = true;
        return result;
    }
    public override LUD Wz() {
        LUD result = LUD.s();
        return result;
    }
    public override object Wl() {
        object copy = new LHx(this.text);
        return copy;
    }
    protected override void XF(LBL source) {
    }
    public string g() {
        string result = this.text;
        return result;
    }
}
}
