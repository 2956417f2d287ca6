/*
 * Sets bzw to "INSERT" in both constructors, and Wl returns an LHD copy filled by the inherited
 * Uz.
 */
namespace rho230R {
public class LHD : LHW {
    public LHD(OV options):base(options){
        bzw = "INSERT";
    }
    public LHD(LGN parser, OV options):base(parser,options){
        bzw = "INSERT";
    }
    public override object Wl() {
        LHD copy = new LHD((OV)null);
        copy.Uz(this);
        return copy;
    }
}
}
