/*
 * LHS is an LBL holding a flag, an expression, a primary LHV and an optional secondary LHV, each
 * returned by a getter; it reports Wn false and Wz from LUD.s(). LHV pairs an LHp key with an
 * array of LUD values. LHS.Wl clones the expression, the primary and any secondary, and LHV.Wl
 * clones each value while sharing the key.
 */
namespace rho230R {
internal sealed class LHS : LBL {
    private readonly bool flag;
    private readonly LHV primary;
    private readonly LHV secondary;
    private readonly LBL expression;
    public LHS(bool flag, LBL expression, LHV primary, LHV secondary){
        this.flag = flag;
        this.expression = expression;
        this.primary = primary;
        this.secondary = secondary;
    }
    public override bool Wn() {
        bool result = false;
        return result;
    }
    public override LUD Wz() {
        LUD result = LUD.s();
        return result;
    }
    public override object Wl() {
        // Expression and primary are cloned without a null check, so both must be set; only
        // secondary may be null.
        LHS copy = new LHS(flag, (LBL)expression.Wl(), (LHV)primary.Wl(), secondary!=null ? (LHV)secondary.Wl() : null);
        return copy;
    }
    protected override void XF(LBL source) {
    }
    public bool r() {
        bool result = flag;
        return result;
    }
    public LHV w() {
        LHV result = secondary;
        return result;
    }
    public LHV D() {
        LHV result = primary;
        return result;
    }
    public LBL M() {
        LBL result = expression;
        return result;
    }
}
internal sealed class LHV : LiU {
    private LHp key;
    private LUD[] values;
    public LHV(LHp key,LUD[] values){
        this.key = key;
        this.values = values;
    }
    public LHp N() {
        LHp result = key;
        return result;
    }
    public LUD[] g() {
        LUD[] result = values;
        return result;
    }
    public object Wl() {
        // An empty values array gives an empty copy; the array itself must not be null.
        LUD[] copies = new LUD[this.values.Length];
        for(int index = 0; index < copies.Length; index++){
        copies[index] = (LUD)this.values[index].Wl();
        }
        LHV copy = new LHV(key,copies);
        object result = copy;
        return result;
    }
}
}
