/*
 * Represents a named call with an argument list and an optional LGW, built on LBt from a name and
 * an alias. When no alias is given, BuildAlias derives one: it starts from KO.Jt applied to the
 * name, then appends an '_' and a part for each included argument. ArgumentAlias produces those
 * parts by recursing through nested calls, LBt columns, LHz pairs, LBF and LBK nodes, and literal
 * LUS values. x returns WWx.x over the name up to its last '.', and u tests for an "fn " prefix.
 */
using System;
namespace rho230R {
public sealed class LBz : LBt,
LiN {
    private readonly LOj<LBL> arguments;
    /// <summary>
    /// True only when the caller supplied the alias; the constructors that call BuildAlias pass
    /// false.
    /// </summary>
    private readonly bool aliased;
    private readonly LGW spec;
    public LBz(string name, LOj<LBL> args):this(name,BuildAlias(name,args),args,false,null){
    }
    public LBz(string name, LOj<LBL> args, LGW spec):this(name,BuildAlias(name,args),args,false,spec){
    }
    public LBz(string name, string alias, LOj<LBL> args):this(name,alias,args,true,null){
    }
    public LBz(string name, string alias, LOj<LBL> args, LGW spec):this(name,alias,args,true,spec){
    }
    /// <summary>
    /// Every other constructor chains here.
    /// </summary>
    public LBz(string name, string alias, LOj<LBL> args, bool aliased, LGW spec):base(name,alias){
        this.arguments = args;
        this.aliased = aliased;
        this.spec = spec;
    }
    public override bool Equals(string other) {
        bool result;
        if(KO.jj(other)){
            result = false;
        }
        else{
            result = WWx.o(other, this.N());
        }
        return result;
    }
    public LOj<LBL> Q() {
        LOj<LBL> result = this.arguments;
        return result;
    }
    public LGW K() {
        LGW result = spec;
        return result;
    }
    public override bool Wn() {
        bool result = false;
        return result;
    }
    public override LUD Wz() {
        LUD result = null;
        return result;
    }
    public override object Wl() {
        // The copy keeps the current alias from LBt.K() and the aliased flag, and shares the same
        // argument list object.
        LBz copy = new LBz(this.N(), ((LBt)this).K(), Q(), aG(), spec);
        copy.XF(this);
        return copy;
    }
    public override bool aG() {
        bool result = aliased;
        return result;
    }
    public string x() {
        string name = this.N();
        string prefix;
        int index;
        // Returns null when KO.jj holds for the name or when the name has no '.'.
        if(!KO.jj(name)){
            index = name.LastIndexOf(".");
            if(index > -1){
                prefix = WWx.x(name,0,index);
            }
            else{
                prefix = null;
            }
        }
        else{
            prefix = null;
        }
        return prefix;
    }
    public bool u() {
        string name = this.N();
        bool result = name.StartsWith("fn ");
        return result;
    }
    /// <summary>
    /// A literal LUS argument adds a part only when KO.RE matches the call name against an entry of
    /// LiteralArgumentFunctions; arguments of every other kind are always considered. A null name
    /// skips both the name and all arguments.
    /// </summary>
    private static string BuildAlias(string name, LOj<LBL> args) {
        WWM builder = new WWM();
        if(name!=null){
            builder.kW(KO.Jt(name,".","_"));
            foreach(LBL arg in args){
                bool include = false;
                if((arg is LUS)){
                    foreach(string function in LiteralArgumentFunctions){
                        if(KO.RE(function,name)){
                            include = true;
                            break;
                        }
                    }
                }
                else{
                    include = true;
                }
                if(!include){
                    continue;
                }
                string part = ArgumentAlias(arg);
                // Empty parts, such as those for unhandled argument kinds, add nothing, so no lone
                // '_' is left behind.
                if(part!=null && (part.Length > 0)){
                    builder.kW("_").kW(part);
                }
            }
        }
        string alias = builder.ToString();
        return alias;
    }
    /// <summary>
    /// A nested call contributes its existing alias. A column contributes FormatName of its name,
    /// prefixed with its table's alias when aF() is set. Pairs, binary nodes and conditions join
    /// both sides' parts with '_' around the operator text. A literal contributes text only when
    /// Wn() holds.
    /// </summary>
    private static string ArgumentAlias(LBL arg) {
        string alias;
        LBz function;
        string prefix;
        // Checked before LBt because LBz derives from LBt; in the other order, nested calls would
        // take the column branch and lose their alias.
        if((arg is LBz)){
            function = ((LBz)arg);
            alias = ((LBt)function).K();
        }
        else if((arg is LBt)){
            prefix = null;
            if(((LBt)arg).aF()!=null){
                // The table's J() text goes through BuildAlias with an empty argument list, so
                // only the name treatment applies.
                prefix = BuildAlias(((LBt)arg).aF().J(), new LOj<LBL>());
            }
            if(prefix!=null && (prefix.Length > 0)){
                alias = prefix + "_" + FormatName(((LBt)arg).N());
            }
            else{
                alias = FormatName(((LBt)arg).N());
            }
        }
        else if((arg is LHz)){
            LHz pair = (LHz)arg;
            LBL left = pair.y();
            LBL right = pair.r();
            WWM builder = new WWM();
            builder.kW(ArgumentAlias(left)).kW("_").kW(ArgumentAlias(right));
            alias = builder.ToString();
        }
        else if((arg is LBF)){
            LBF binary = (LBF)arg;
            LBL left = binary.H();
            LBL right = binary.I();
            WWM builder = new WWM();
            builder.kW(ArgumentAlias(left)).kW("_").kW(binary.r()).kW("_").kW(ArgumentAlias(right));
            alias = builder.ToString();
        }
        else if((arg is LBK)){
            LBK condition = (LBK)arg;
            LBL left = condition.g();
            LBL right = condition.J();
            WWM builder = new WWM();
            builder.kW(ArgumentAlias(left)).kW("_").kW(condition.y()).kW("_").kW(ArgumentAlias(right));
            alias = builder.ToString();
        }
        else if((arg is LUS)){
            if(arg.Wn()){
                alias = arg.Wz().s((string)LUD.s().V());
            }
            else{
                alias = "";
            }
        }
        else{
            alias = "";
        }
        return alias;
    }
    /// <summary>
    /// Walks the name one character at a time. A character is passed through KO.AZ unless KO.Ak
    /// holds for it or KO.Ey holds for the text built so far; in those cases it is kept as is.
    /// </summary>
    private static string FormatName(string name) {
        string result = "";
        for(int index = 0; index < name.Length; index++){
        if(!(KO.Ak(name[index]) || KO.Ey(result))){
            result = result + KO.AZ(name[index]);
        }
        else{
            result = result + name[index];
        }
        }
        string formatted = result;
        return formatted;
    }
    /// <summary>
    /// Function names whose literal arguments take part in the generated alias, matched against the
    /// call name with KO.RE.
    /// </summary>
    private static string[] LiteralArgumentFunctions = new string[] {
"EXPR",
"FORMAT"
};
}
}
