/*
 * LHi is an abstract base storing an LHH kind returned by H. LHO fixes the kind to LHH.LqI, and
 * LHB fixes it to LHH.LzR and carries a column list returned by J.
 */
namespace rho230R {
public abstract class LHi {
    private LHH kind;
    public LHi(LHH kind){
        this.kind = kind;
    }
    public LHH H() {
        LHH result = kind;
        return result;
    }
}
internal class LHO : LHi {
    public LHO():base(LHH.LqI){
    }
}
internal class LHB : LHi {
    private LOj<LBt> columns;
    public LHB(LOj<LBt> columns):base(LHH.LzR){
        this.columns = columns;
    }
    public LOj<LBt> J() {
        LOj<LBt> result = columns;
        return result;
    }
}
}
