/*
 * Parses a statement made of a leading token, an optional INTO with a table, and an optional WITH
 * list of name = value options. ParseOptions requires OnModified to be APPEND or UPSERT and
 * rejects the OnSuccess and OnError option names. For Projection, it parses the option's text with
 * ParseProjection and passes the columns to x, which replaces the stored Projection option with
 * one rendered from that list. f returns the fixed text "LOADFOLDER", Uq visits nothing, and Wl
 * copies through Uz.
 */
using System;
using System.Collections.Generic;
namespace rho230R {
internal class LHF : LOA {
    private LOj<LOH> options = new LOj<LOH>();
    private LOj<LBt> projection = new LOj<LBt>();
    private LOj<LBW> items = new LOj<LBW>();
    public LHF(OV settings):base(settings){
    }
    public LHF(LGN parser, OV settings):base(settings){
        parser.T();
        LGU token = null;
        // The INTO check and then the WITH check each consume a token whether or not it matches.
        token = parser.T();
        if(token.K("INTO")){
            byv = LQp.f(parser,settings);
            byu = byv.r();
        }
        token = parser.T();
        if(token.K("WITH")){
            parser.T();
            ParseOptions(options, parser);
        }
    }
    private void ParseOptions(LOj<LOH> target, LGN parser) {
        string mode = null;
        while(true){
            LGU name = parser.T();
            parser.f("=");
            LBL value = LQp.V(parser,this);
            // The value must equal APPEND or UPSERT exactly, with case counting; any other value
            // throws with the allowed values in the message.
            if(name.y.Equals("OnModified")){
                mode = (string)value.Wz().V();
                if(!mode.Equals("APPEND") && !mode.Equals("UPSERT")){
                    throw parser.y("Wrong value for OnModified: '" + mode + "'. Allowed values are UPSERT and APPEND");
                }
            }
            // The option is stored before the Projection and unsupported-name checks run.
            LOH option = new LOH(name.y, value);
            target.Add(option);
            if(name.y.Equals("Projection")){
                x(ParseProjection((string)value.Wz().V()));
            }
            if(name.y.Equals("OnSuccess") || name.y.Equals("OnError") || name.y.Equals("OnSuccessFolder") || name.y.Equals("OnErrorFolder")){
                throw LEV.H("","Option "+name.y+" not supported yet.","");
            }
            LGU separator = parser.f();
            if(separator.K(",")){
                parser.T();
                continue;
            }
            else{
                break;
            }
        }
    }
    /// <summary>
    /// Sets the projection, then removes the first option for which KO.RE(option.V(), "Projection")
    /// holds. If the list is non-empty, it adds a new Projection option holding LOO.H().ww(list) as
    /// a String literal; a null or empty list adds none.
    /// </summary>
    public void x(LOj<LBt> list) {
        projection = list;
        for(int index = 0; index < options.x(); index++){
            LOH option = options.L(index);
            if(KO.RE(option.V(),"Projection")){
                options.Remove(option);
                break;
            }
        }
        if((list!=null) && (list.x() > 0)){
            LUS value;
            LOH option;
            value = new LUS(LUV.String,LOO.H().ww(list));
            option = new LOH("Projection",value);
            options.Add(option);
        }
    }
    /// <summary>
    /// Reads the text as triples of name, a skipped token and alias, separated by commas. For
    /// example, "a AS b, c AS d" yields two LHL columns: a aliased b, and c aliased d.
    /// </summary>
    private LOj<LBt> ParseProjection(string text) {
        LGN parser = new LGN(text);
        LOj<LBt> columns = new LOj<LBt>();
        LGU alias = null;
        while(true){
            LGU name = parser.T();
            parser.T();
            alias = parser.T();
            columns.Add(new LHL(name.y,alias.y));
            LGU separator = parser.f();
            if(separator.K(",")){
                parser.T();
                continue;
            }
            else{
                break;
            }
        }
        LOj<LBt> result = columns;
        return result;
    }
    public LOj<LOH> B() {
        LOj<LOH> result = options;
        return result;
    }
    public string f() {
        string result = "LOADFOLDER";
        return result;
    }
    public override void Uq(Lij visitor) {
    }
    public override object Wl() {
        LHF copy = new LHF((OV)null);
        copy.Uz(this);
        return copy;
    }
    /// <summary>
    /// Clones each list with Wl; a null list stays null.
    /// </summary>
    protected override void Uz(LOA source) {
        base.Uz(source);
        LHF other = ((LHF)source);
        items = other.items==null ? null : (LOj<LBW>)other.items.Wl();
        projection = other.projection==null ? null : (LOj<LBt>)other.projection.Wl();
        options = other.options==null ? null : (LOj<LOH>)other.options.Wl();
    }
}
}
