/*
 * Exposes the source's tables, columns and views unchanged, and xk does nothing. The static list n
 * is the property set that EIM also attaches to its single-segment tables.
 */
using System;


namespace fensato {
internal sealed class EIC:EId {

        public static VJI<String>n;

        public EIC(EUN source):base(source) {

        }

        public override void xk() {
        }

        public override OWC[]xM() {
            OWC[]tables=this.h.xt();
            return tables;
        }

        public override Vzb[]yp(String table) {
            Vzb[]columns=this.h.yv(table);
            return columns;
        }
        static EIC() {
            n=new VJI<String>();n.Add("____INTERNAL_TYPE");n.Add("____SOURCE_COLLECTION");
        }

        public override OWC[]xO() {
            OWC[]views=this.h.xW();
            return views;
        }
}
}
