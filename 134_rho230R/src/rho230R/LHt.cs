/*
 * Parses a keyword, FROM and a table, then a condition read by LQp.u. Further clauses are read by
 * LQp.Ki and LQp.KH into an LGy, which supplies the LGL list and the two LBL values kept here. Uq
 * visits the table and the condition when present; Uj replaces the condition and Ui combines a new
 * one with it under And. Wl copies through Uz, which clones every field that is set.
 */
namespace rho230R {
public class LHt : LOA {
    private LBr where;
    protected LBL h;
    protected LBL P;
    protected LOj<LGL> bzv = new LOj<LGL>();
    public LHt(LGN parser,OV options):base(options){
        parser.T();
        parser.f("FROM");
        ParseTable(parser);
        where = LQp.u(parser,this);
        // The clause reader gets base.e(), the same value ParseTable passes to LQp.H.
        LGy clauses = new LGy(base.e());
        LQp.Ki(clauses, parser);
        LQp.KH(clauses, parser);
        bzv = clauses.aY();
        h = clauses.y();
        P = clauses.J();
    }
    public LHt(OV options):base(options){
    }
    public override object Wl() {
        LHt copy = new LHt((OV)null);
        copy.Uz(this);
        return copy;
    }
    protected override void Uz(LOA source) {
        base.Uz(source);
        LHt other = ((LHt)source);
        where = other.where==null ? null : (LBr)other.where.Wl();
        bzv = other.bzv==null ? null : (LOj<LGL>)other.bzv.Wl();
        h = other.h==null ? null : (LBL)other.h.Wl();
        P = other.P==null ? null : (LBL)other.P.Wl();
    }
    public override void Uq(Lij visitor) {
        if(byv!=null){
            byv.Uq(visitor);
        }
        if(where!=null){
            where.Uq(visitor);
        }
    }
    public override LBr WR() {
        LBr result = where;
        return result;
    }
    public override void Uj(LBr condition) {
        where = condition;
    }
    public override void Ui(LBr condition) {
        if(where==null){
            where = condition;
        }
        else{
            where = new LBK(where, LHA.And, condition);
        }
    }
    public LOj<LGL> H() {
        LOj<LGL> result = bzv;
        return result;
    }
    public LBL I() {
        LBL result = h;
        return result;
    }
    public LBL e() {
        LBL result = P;
        return result;
    }
    private void ParseTable(LGN parser) {
        // Before reading the table, throws when the next token's u() holds or when the next token
        // is WHERE. The stored table repeats byu as its last two parts.
        LGU token = parser.f();
        if(token.u()){
            throw parser.y(LEV.H("Expected table name but statement ended prematurely."));
        }
        if(token.K("WHERE")){
            throw parser.y(LEV.H("Expected table name before WHERE keyword."));
        }
        LGB table = LQp.H(parser,base.e());
        byu = table.r();
        byv = new LGB(table.N(),table.K(),byu,byu);
    }
}
}
