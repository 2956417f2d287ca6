/*
 * Parses a keyword, then a name read through parser.M() that also becomes the LGB table, then one
 * more token kept as the value returned by r. The rest of the statement goes to LQp.Q. Wl copies
 * through Uz, which carries the value over.
 */
namespace rho230R {
public class LHM : LOA {
    private string value;
    public LHM(LGN parser, OV options):base(options){
        parser.T();
        byu = parser.M().y;
        byv = new LGB(byu);
        value = parser.T().y;
        LQp.Q(this, parser);
    }
    private LHM(OV options):base(options){
    }
    public string r() {
        string result = value;
        return result;
    }
    public override object Wl() {
        LHM copy = new LHM((OV)null);
        copy.Uz(this);
        return copy;
    }
    protected override void Uz(LOA source) {
        base.Uz(source);
        LHM other = ((LHM)source);
        value = other.value;
    }
    public override void Uq(Lij visitor) {
    }
}
}
