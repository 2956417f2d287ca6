/*
 * Renders query parts as CQL-style text on top of VfT, deferring to the base for each case it does
 * not handle. Kind-5 literals are reparsed through rP. Kind-1 literals become ? placeholders when
 * the constructor flag is set. Quote characters are read lazily from V.P() the first time a column
 * is rendered.
 */
using System;
using fensato;


namespace fensato {
internal sealed class EIT:VfT {
        private bool useParameters;
        private String[]quoteChars;

        protected internal EIT(EII dialect,bool parameterized):base(dialect) {
            this.useParameters=parameterized;
        }

        /// <summary>
        /// Logical nodes join their sides with AND for operator 1, OR for 2, and nothing otherwise.
        /// A comparison is handled here only when its left side is a column. Any other left side,
        /// another literal kind or an rP parse failure sends the whole condition to base.Bl.
        /// </summary>
        public override String Bl(VdW condition) {
            String result;
            if(condition is VdV) {
                VdV logical=(VdV)condition;
                EEU builder=new EEU();
                builder.GC(Ry(logical.n()));
                if((VCy)1==logical.V()) { builder.GC(" AND "); } else if((VCy)2==logical.V()) { builder.GC(" OR "); }
                builder.GC(Ry(logical.U()));
                result=builder.ToString();
            } else if(condition is VdE) {
                VdE comparison=(VdE)condition;
                VTM left=comparison.b(),right=comparison.D();
                if(!(left is VTf)) { return base.Bl(condition); }
                String values="";
                if(right is VMX) {
                    if(((VMX)right).dz().U()!=(VMA)5) { return base.Bl(condition); }
                    String text=((VMX)right).dz().r(null);
                    rP parsed;
                    try { parsed=rP.e(text,false,true); } catch(Exception) { return base.Bl(condition); }
                    // The literal is rebuilt from the value rP.D returns rather than from the
                    // original text.
                    values=Ry(new VMX(new VMN((VMA)5,parsed.D("",true))));
                } else if(right is VdT) {
                    EEU list=new EEU();
                    VTM[]items=((VdT)right).w();
                    for(int i=0;i<items.Length;i++) {
                        VTM item=items[i];
                        if(!(item is VMX)) { return base.Bl(condition); }
                        if(((VMX)item).dz().U()!=(VMA)5) { return base.Bl(condition); }
                        String text=((VMX)item).dz().r(null);
                        rP parsed;
                        try { parsed=rP.e(text,false,true); } catch(Exception) { return base.Bl(condition); }
                        // List items are joined with " ," and wrapped in parentheses, giving (a
                        // ,b).
                        if(list.K()>0) { list.GC(" ,"); }
                        list.GC(Ry(new VMX(new VMN((VMA)5,parsed.D("",true)))));
                    }
                    values=new EEU().GC("(").GC(list.ToString()).GC(")").ToString();
                }
                result=new EEU().GC(Ry(left)).GC(" ").GC(comparison.bl()).GC(" ").GC(values).ToString();
            } else {
                result=base.Bl(condition);
            }
            return result;
        }

        public override String Bd(VTf column) {
            EEU builder;
            String alias,result;
            // quoteChars[0] opens an identifier and quoteChars[1] closes it. Vdd columns render
            // through RH with an alias from VfT.o. VdM columns that are not VMz are quoted
            // directly with an alias from VfT.lA. Everything else goes to base.Bd.
            if(quoteChars==null) { quoteChars=this.V.P(); } if(!(column is VdM)||column is VMz) { if(!(column is Vdd)) { result=base.Bd(column); } else { builder=new EEU();builder.GC(RH((Vdd)column));if(column.Hk()) { builder.GC(" AS ");alias=VfT.o(column.U(),this.h());builder.GC(quoteChars[0]).GC(alias).GC(quoteChars[1]); } result=builder.ToString(); } } else { builder=new EEU();builder.GC(quoteChars[0]).GC(column.S()).GC(quoteChars[1]);if(column.Hk()) { builder.GC(" AS ");alias=VfT.lA(column.U());builder.GC(quoteChars[0]).GC(alias).GC(quoteChars[1]); } result=builder.ToString(); }
            return result;
        }

        public override String BH(VCd expression) {
            EEU builder=new EEU();
            // Both operands are rendered recursively, giving left op right with single spaces.
            builder.GC(Ry(expression.r())).GC(" ").GC(expression.X()).GC(" ").GC(Ry(expression.V()));
            String result=builder.ToString();
            return result;
        }
        
        public override String BR(VMX literal) {
            VMN value=literal.dz();
            rP parsed;
            String result;
            // Kind-5 values that hold an rP are wrapped in single quotes around their ToString.
            if(value.U()==(VMA)5) { if(value.V() is rP) { parsed=(rP)value.V();result="'"+parsed.ToString()+"'"; } else { result=base.BR(literal); } } else if(value.U()==(VMA)1) { if(!this.useParameters) { result=base.BR(literal); } else { result="?"; } } else { result=base.BR(literal); }
            return result;
        }

        public override String BB(VTI<VTg> columns) {
            EEU definition=new EEU(),primaryKey=new EEU();
            VTg column;
            if(columns!=null) {
                // Yields definitions such as "a text, b int, PRIMARY KEY(a)", with names quoted by
                // Bd and key columns listed in iteration order. The type is left out when PP.sz
                // holds for it, and null columns give an empty string.
                VTd<VTg>enumerator = columns.a();try { while(enumerator.MoveNext()) {{ column=enumerator.Current;if(definition.K()>0) { definition.GC(", "); }VTf name=new VdM(column.e);definition.GC(Bd(name));if(!PP.sz(column.d)) { definition.GC(" ").GC(ToCqlType(column.d)); }if(column.V) { if(primaryKey.K()>0) { primaryKey.GC(", "); }primaryKey.GC(Bd(name)); } } } } finally { if(enumerator!=null) { ((IDisposable)enumerator).Dispose(); } }if(primaryKey.K()>0) { definition.GC(", PRIMARY KEY(").GC(primaryKey.ToString()).GC(")"); } }
            String result=definition.ToString();
            return result;
        }

        private static String ToCqlType(String sqlType) {
            String result;
            // The first matching name wins, so VARCHAR gives text, and a name that matches nothing
            // is returned unchanged.
            if(PP.xc(sqlType,"VARCHAR")) { result="text"; } else if(PP.xc(sqlType,"BIT")) { result="boolean"; } else if(PP.xc(sqlType,"BINARY")) { result="blob"; } else if(PP.xc(sqlType,"BIGINT")) { result="bigint"; } else if(PP.xc(sqlType,"INTEGER")) { result="int"; } else if(PP.xc(sqlType,"SMALLINT")) { result="smallint"; } else if(PP.xc(sqlType,"FLOAT")) { result="float"; } else if(PP.xc(sqlType,"DOUBLE")) { result="double"; } else if(PP.xc(sqlType,"DECIMAL")) { result="decimal"; } else if(PP.xc(sqlType,"DATE")) { result="date"; } else if(PP.xc(sqlType,"TIME")) { result="time"; } else if(PP.xc(sqlType,"TIMESTAMP")) { result="timestamp"; } else { result=sqlType; }
            return result;
        }
    }
}
