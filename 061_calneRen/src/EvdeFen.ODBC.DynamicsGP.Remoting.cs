/*
 * Posts the update_record template value, wrapped in a root element named after the lowercased
 * gpobject, through TBB with companykeyid set to -1. Returned rows are collected through kV.
 */
using System;

namespace calneRen {
    /* Record update */
    internal class GPRecordUpdate : TBL, UF, Wm {
        public void kY(TdN r) {
            this.m(r);
            String record = B.HN("update_record");
            String gpobject = r.Ck("gpobject").ToLower();
            rows.Clear();
            cia.FL("companykeyid", "-1");
            cia.FL("record", String.Format(xml, gpobject, record));
            ((TdO)r).GH(new TBB(), cia, this);
        }

        public String FL() {
            String sql = "";
            return sql;
        }

        public void kV(TyG r) {
            TdB row = ((TyH)r).x();
            rows.Add(row);
        }

        private TcS rows = new TcS();

        /// <summary>
        /// {0} is the root element name and {1} the record body.
        /// </summary>
        private static string xml = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
    }
}
