/*
 * Base for the schema readers. It holds the source h, schema y, settings G and catalog U, which
 * defaults to EvdeFen and is set through V. Subclasses implement preparation in xk, tables in xM,
 * columns in yp and views in xO. The nested MW type describes a table by a path of names, where
 * one segment means a top-level table. MU describes a column by name, type code, type name and
 * kind.
 */
using System;


namespace fensato {
internal abstract class EId {

        protected internal String y;
        protected internal EUN h;
        protected internal EUy G;

        protected internal String U="EvdeFen";

        protected internal EId(EUN source) {
            this.h=source;
        }

        public void g(EUy settings) {
            G=settings;
        }

        public void V(String catalog) {
            this.U=catalog;
        }

        public void L(String schema) {
            this.y=schema;
        }

        public abstract void xk();

        public abstract OWC[] xM();

        public abstract Vzb[] yp(String p0);

        public abstract OWC[] xO();
        
        /// <summary>
        /// Property keys that give a synthesized column's source name and its type code.
        /// </summary>
        public static readonly String dha="__SOURCE_COLUMN_NAME_OF_RELATIONAL_DATAMODEL";
        public static readonly String M="__SOURCE_COLUMN_CQL_TYPE_OF_RELATIONAL_DATAMODEL";

        internal sealed class MW {
                public String[]e;
                public MU[]s;
                public MU[]W;
                public readonly String dhb;

                public MW(String collectionType):this() {
                    dhb=collectionType;
                }
                public MW() {

                }

                /// <summary>
                /// Computes once, or reuses W if it is already set, the columns whose kind is not
                /// partition_key. An empty result is cached as a zero-length array.
                /// </summary>
                public MU[]Y() {
                    MU[]result;
                    if(W!=null) { result=this.W; } else { VJI<MU>list=new VJI<MU>();for(int i=0;i<s.Length;i++) { MU column=s[i];if(!column.c()) { list.Add(column); } }if(list.dH()>0) { this.W=list.j(typeof(MU)); } else { this.W=new MU[0]; }result=this.W; }
                    return result;
                }

                /// <summary>
                /// A one-segment path returns its name as is, and longer paths are joined with
                /// separator.
                /// </summary>
                public String L(String separator) {
                    String result;
                    if(!(e.Length==1)) { result=PP.MV(separator,e); } else { result=e[0]; }
                    return result;
                }
    
                public bool j() {
                    bool result=e.Length==1;
                    return result;
                }
        }

        internal sealed class MU {
                public String l;
                public int G;
                public String b;
                public String D="regular";
                public MU(String name,int typeCode,String typeName,String kind):base() {
                    l=name;
                    G=typeCode;
                    this.b=typeName;
                    D=kind;
                }
    
                public bool c() {
                    bool result="partition_key".Equals(D);
                    return result;
                }
        }
}
}
