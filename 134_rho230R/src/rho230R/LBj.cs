/*
 * Holds a parsed procedure call: a target name and an optional argument list of LHL columns, each
 * pairing an optional parameter name with a value. The parsing constructor steps past the leading
 * token, reads the name in e, then reads the arguments in P; the other constructors take a given
 * table and list, or leave the node empty for copying. Wq returns the argument list when one
 * exists, else the base result, and Wl copies through Uz, which clones that list. LBE, in the same
 * file, wraps an LBL array and reports Wn false and Wz from LUD.s().
 */
using System;
namespace rho230R {
public class LBj : LOA {
    /// <summary>
    /// Null until P builds it or the table constructor sets it; while null, Wq falls back to
    /// base.Wq().
    /// </summary>
    private LOj<LBt> columns;
    public LBj(LGN parser,OV options):base(options){
        // Steps past the token that opened the call; LHW builds this node while the EXEC token is
        // still current.
        parser.T();
        e(parser);
        P(parser);
    }
    public LBj(LGB table,LOj<LBt> columns,OV options):base(options){
        this.columns = columns;
        byv = table;
        byu = table.r();
    }
    public LBj(OV options):base(options){
    }
    public override void Uq(Lij visitor) {
        byv.Uq(visitor);
    }
    public override LOj<LBt> Wq() {
        LOj<LBt> result;
        if(this.columns!=null){
            result = this.columns;
        }
        else{
            result = base.Wq();
        }
        return result;
    }
    public override object Wl() {
        LBj copy = new LBj((OV)null);
        copy.Uz(this);
        return copy;
    }
    protected override void Uz(LOA source) {
        base.Uz(source);
        LBj other = ((LBj)source);
        // Calls Wl on the argument list rather than sharing the reference; a null list stays null.
        this.columns = other.columns==null ? null : (LOj<LBt>)other.columns.Wl();
    }
    protected void e(LGN parser) {
        LGB table = LQp.H(parser, bys);
        // When KO.jj holds for the name part, the statement stopped before a name, so parsing
        // throws.
        if(KO.jj(table.r())){
            throw parser.y(LEV.H("Expected stored procedure name but statement ended prematurely."));
        }
        byu = table.r();
        // Keeps the first two parts of the parsed table and repeats byu as both of its last two
        // parts.
        byv = new LGB(table.N(),table.K(),byu,byu);
    }
    /// <summary>
    /// Three cases: if parser.B() holds, columns stays null; if the next token's u() holds, that
    /// token is stepped past and columns stays null; otherwise each comma-separated argument
    /// becomes an LHL in a new list.
    /// </summary>
    protected void P(LGN parser) {
        LGU token;
        LBL name,value;
        LHL column;
        if(parser.B()){
        }
        else if(parser.f().u()){
            parser.T();
        }
        else{
            this.columns = new LOj<LBt>();
            while(true){
                if(parser.B()){
                    break;
                }
                name = null;
                value = null;
                token = parser.f();
                // A '?' parameter token is read through LQp.V; any other parameter or identifier
                // token becomes the name as an LUS and is stepped past.
                if(token.Y==LUA.Parameter && token.K("?")){
                    name = LQp.V(parser, this);
                }
                else if(token.Y==LUA.Parameter || token.Y==LUA.Identifier){
                    name = new LUS(token.y);
                    parser.T();
                }
                token = parser.f();
                // After '=', the value's type follows its token: f() true goes through LQp.V, LV
                // becomes Number, LK gives LUD.s(), OF becomes Boolean and anything else becomes
                // String.
                if(token.K("=")){
                    parser.T();
                    token = parser.f();
                    if(token.f()){
                        value = LQp.V(parser, this);
                    }
                    else if(token.Y==LUA.LV){
                        value = new LUS(LUV.Number,token.y);
                        parser.T();
                    }
                    else if(token.Y==LUA.LK){
                        value = new LUS(LUD.s());
                        parser.T();
                    }
                    else if(token.Y==LUA.OF){
                        value = new LUS(LUV.Boolean,token.y);
                        parser.T();
                    }
                    else{
                        value = new LUS(LUV.String,token.y);
                        parser.T();
                    }
                }
                else{
                    // Without '=', a token with no name before it is a positional value, typed by
                    // the same rules and also added to byw. A name already read turns into the
                    // value instead, and the name is cleared.
                    if(name==null){
                        if(token.Y==LUA.LV){
                            value = new LUS(LUV.Number,token.y);
                        }
                        else if(token.Y==LUA.OF){
                            value = new LUS(LUV.Boolean,token.y);
                        }
                        else if(token.Y==LUA.LK){
                            value = new LUS(LUD.s());
                        }
                        else{
                            value = new LUS(LUV.String,token.y);
                        }
                        byw.Add((LUS)value);
                        parser.T();
                    }
                    else{
                        // The name is added to byw unless parser.I() is '?'.
                        if(!parser.I().K("?")){
                            byw.Add((LUS)name);
                        }
                        value=name;
                        name=null;
                    }
                }
                // For name = value, the LHL takes the name's D() text; for a lone value, it is
                // built with a null name.
                column = new LHL(name!=null ? ((LUS)name).D() : null, value);
                this.columns.Add(column);
                token = parser.f();
                // A comma leads to the next argument; any other token ends the list.
                if(token.K(",")){
                    parser.T();
                    continue;
                }
                else{
                    break;
                }
            }
        }
    }
}
/// <summary>
/// Wl hands the same items array to the copy instead of cloning its entries, and XF copies nothing.
/// </summary>
internal sealed class LBE : LBL {
    private readonly LBL[] items;
    public LBE(LBL[] items){
        this.items = items;
    }
    public LBL[] I() {
        LBL[] result = items;
        return result;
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
        LBE copy = new LBE(items);
        copy.XF(this);
        return copy;
    }
    protected override void XF(LBL source) {
    }
}
}
