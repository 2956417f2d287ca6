/*
 * Immutable holder of one LUH and two LUO values, returned by J, g and y respectively; it has no
 * behavior beyond these getters.
 */
namespace rho230R {
public sealed class LHC {
    private readonly LUH type;
    private readonly LUO first;
    private readonly LUO second;
    public LHC(LUH type,LUO first,LUO second){
        this.type = type;
        this.first = first;
        this.second = second;
    }
    public LUO g() {
        LUO result = this.first;
        return result;
    }
    public LUO y() {
        LUO result = this.second;
        return result;
    }
    public LUH J() {
        LUH result = this.type;
        return result;
    }
}
}
