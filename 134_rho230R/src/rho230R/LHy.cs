/*
 * Parses a keyword followed by a name token, keeps that name for I, and passes the rest of the
 * statement to LQp.Q. Wl copies through Uz, which carries the name over, and Uq visits nothing.
 */
namespace rho230R {
public class LHy : LOA {
    private string name;
    public LHy(LGN parser, OV options):base(options){
        parser.T();
        name = parser.T().y;
        LQp.Q(this, parser);
    }
    private LHy(OV options):base(options){
    }
    public override void Uq(Lij visitor) {
    }
    public string I() {
        string result = name;
        return result;
    }
    public override object Wl() {
        LHy copy = new LHy((OV)null);
        copy.Uz(this);
        return copy;
    }
    protected override void Uz(LOA source) {
        base.Uz(source);
        LHy other = ((LHy)source);
        name = other.name;
    }
}
}
