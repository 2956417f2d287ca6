/*
 * Column node built on LBt from a name and alias, plus an optional LGB table, an optional LBL
 * value and a flag for an explicitly given alias. The short constructors chain to the six-argument
 * one: without an alias they pass the name as alias and false, and with one they pass true. None
 * of the chained constructors passes a source. aC returns the value, at asks LQp.L about it, and
 * ap checks whether the value's type is LUV.Null.
 */
using System;
namespace rho230R {
internal class LHL : LBt,
LiN {
    protected readonly LGB W;
    private readonly LBL value;
    private readonly bool aliased;
    /// <summary>
    /// Only the six-argument constructor can set this.
    /// </summary>
    private readonly string source;
    public LHL(string name):this((LGB)null,name,name,null,false){
    }
    public LHL(string name, string alias):this((LGB)null,name,alias,null,true){
    }
    public LHL(string name, LBL value):this((LGB)null,name,name,value,false){
    }
    public LHL(string name, string alias, LBL value):this((LGB)null,name,alias,value,true){
    }
    public LHL(LGB table, string name):this(table,name,name,null,false){
    }
    public LHL(LGB table, string name, string alias):this(table,name,alias,null,true){
    }
    public LHL(LGB table, string name, string alias, LBL value):this(table,name,alias,value,true){
    }
    public LHL(LGB table, string name, LBL value):this(table,name,name,value,false){
    }
    public LHL(LGB table, string name, string alias, LBL value, bool aliased):this(table,name,alias,value,aliased,null){
    }
    public LHL(LGB table, string name, string alias, LBL value, bool aliased, string source):base(name,alias){
        W = table;
        this.value = value;
        this.aliased = aliased;
        this.source = source;
    }
    public override LBL aC() {
        LBL result = value;
        return result;
    }
    public override bool at() {
        bool result = LQp.L(value);
        return result;
    }
    /// <summary>
    /// A null value gives false, and so does any exception thrown by aC or Wz, since it is caught
    /// here.
    /// </summary>
    public override bool ap() {
        try{
            LBL current = aC();
            if(current!=null){
                return current.Wz().P()==LUV.Null;
            }
        }
        catch(Exception){
        }
        return false;
    }
    public override object Wl() {
        // The copy keeps the table, name, current alias, value and aliased flag, and shares the
        // same value object.
        LHL copy = new LHL(this.W, this.N(),K(), value, aliased);
        copy.XF(this);
        return copy;
    }
    public override bool Equals(string other) {
        if(!KO.jj(other)){
            return WWx.o(other,this.N());
        }
        else{
            return false;
        }
    }
    public override bool Wn() {
        bool result = false;
        return result;
    }
    public override LUD Wz() {
        LUD result = LUD.s();
        return result;
    }
    public override LGB aF() {
        LGB result = this.W;
        return result;
    }
    public override bool aG() {
        bool result = aliased;
        return result;
    }
}
}
