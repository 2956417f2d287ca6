/*
 * Parses a statement whose second token is either QUERY followed by the text to keep, or that text
 * itself, and exposes the string through N. Uq visits nothing, and Wl copies through Uz, which
 * carries the query string over.
 */
namespace rho230R {
public class LHK : LOA {
    private string query;
    public LHK(OV options):base(options){
    }
    public string N() {
        string result = query;
        return result;
    }
    public override void Uq(Lij visitor) {
    }
    public LHK(LGN parser, OV options):base(options){
        parser.T();
        LGU token = parser.T();
        if(token.K("QUERY")){
            query = parser.T().y;
        }
        else{
            query = token.y;
        }
    }
    public override object Wl() {
        LHK copy = new LHK((OV)null);
        copy.Uz(this);
        return copy;
    }
    protected override void Uz(LOA source) {
        base.Uz(source);
        LHK other = ((LHK)source);
        query = other.query;
    }
}
}
