/*
 * Implements the latest, eleven-column status table layout, the only version that can create its
 * table and write rows. UnW creates the table with PJ, looks a row up with SD, then updates it
 * with VG or inserts it with VN. Both writers pull each column's value through UnY.A, so the row
 * they write may come from any version's RG. The key column, ReplicateId or _id, is chosen from
 * creds.dbo in SD and VG.
 */
namespace dds230x {
    using System;
    
    
    internal sealed class Unm : dds230x.Uni {
        
        private dds230x.En pInfo;
        
        private dds230x.Qn conn;

        private dds230x.UTE creds;
        
        private kEf tabInfo;
        
        /* status table description */
        protected internal static kZa[] u = new kZa[] {
                new kZa(1, "", "", "", "", "_id", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(2, "", "", "", "", "ReplicateId", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(3, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(4, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(5, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(6, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(7, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(8, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(9, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(10, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
                new kZa(11, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)};
        
        public override bool PG() {
            return (dds230x.UnW.E() is Unm);
        }
        
        public override bool Vc(kZa[] schema) {
            return dds230x.Uni.F(Unm.u, schema);
        }
        
        public override dds230x.Uni hS(dds230x.En pInfo, dds230x.Qn conn, kEf tabName, dds230x.UTE crds) {
            Unm n = new Unm();
            n.pInfo = pInfo;
            n.conn = conn;
            n.tabInfo = tabName;
            n.creds = crds;
            return n;
        }
        
        /// <summary>
        /// Builds a create-table statement from one UTo.u definition per column and binds it to
        /// this instance's table. It renders the statement with the generator krf.u returns for
        /// "Sqlite" and executes it. The reader and statement are released afterwards as in Uni.E.
        /// </summary>
        public override void PJ() {
            krP<krG> defs = new krP<krG>();
            foreach (kZa p in Unm.u) {
                defs.Add(UTo.u(p));
            }
            kvf createTable = new kvf(null);
            createTable.A(defs);
            createTable.VR(this.tabInfo);
            string sqlStr = krf.u("Sqlite").og(createTable);
            sP stmt = null;
            jG rdr = null;
            try {
                stmt = this.conn.hG(new ULQ(kPZ.VB(sqlStr), 1));
                rdr = this.conn.KP(stmt, null, 0);
            }
            finally {
                if ((rdr != null)) {
                    try {
                        rdr.XV();
                    }
                    catch (System.Exception ex) {
                    }
                }
                if ((stmt != null)) {
                    try {
                        stmt.RN();
                    }
                    catch (System.Exception ex) {
                    }
                }
            }
        }
        
        /// <summary>
        /// Lets UnW call Pa on a backup table recognised as this layout.
        /// </summary>
        public override void Pa() {
            UTo.u(this.conn, this.tabInfo, false);
        }
        
        public override dds230x.UnY SD(kET srcStr, string repId, string destStr) {
            string query = "SELECT {0} FROM {1} WHERE {2} = @p1";
            query = @if.Am(query, new string[] {
                        dds230x.Uni.m(Unm.u),
                        this.tabInfo.Q(),
                        this.creds.dbo});
            string nSrcStr = kfk.o(srcStr);
            string nDestStr = kfk.F(nSrcStr, repId, destStr);
            ULD parms = new ULD();
            if ((@if.Fy(this.creds.dbo, "ReplicateId") == true)) {
                parms.Add(new ULh("@p1", 16, nSrcStr));
            }
            else {
                parms.Add(new ULh("@p1", 16, nDestStr));
            }
            object[] fields = dds230x.Uni.E(this.conn, query, parms);
            if ((fields != null)) {
                dds230x.UnY rOp = new dds230x.UnY(Unm.u, fields);
                rOp.F(this);
                rOp.u(srcStr);
                return rOp;
            }
            else {
                return null;
            }
        }
        
        public override void VN(dds230x.UnY op) {
            krP<krX> cd = new krP<krX>();
            ULD parms = new ULD();
            for (int i = 0; (i < Unm.u.Length); i = (i + 1)) {
                kZa p = Unm.u[i];
                cd.Add(new kvc(p.Q(), new koL(("@p" 
                                + (i + 1)))));
                parms.Add(new ULh(("p" 
                                + (i + 1)), p.j(), op.A(p.Q())));
            }
            krf sB = krf.x();
            sB.om(krU.x);
            kvZ insert = new kvZ(null);
            insert.VR(this.tabInfo);
            insert.VK(cd);
            sP stmt = null;
            jG rdr = null;
            try {
                ULQ command = new ULQ(kPZ.VB(sB.og(insert)), 1);
                stmt = this.conn.hG(command);
                rdr = this.conn.KP(stmt, parms, 0);
            }
            finally {
                if ((rdr != null)) {
                    try {
                        rdr.XV();
                    }
                    catch (System.Exception ex) {
                    }
                }
                if ((stmt != null)) {
                    try {
                        stmt.RN();
                    }
                    catch (System.Exception ex) {
                    }
                }
            }
        }
        
        public override void VG(dds230x.UnY op) {
            krP<krX> cd = new krP<krX>();
            ULD parms = new ULD();
            for (int i = 0; (i < Unm.u.Length); i = (i + 1)) {
                kZa p = Unm.u[i];
                cd.Add(new kvc(p.Q(), new koL(("@p" 
                                + (i + 1)))));
                parms.Add(new ULh(("p" 
                                + (i + 1)), p.j(), op.A(p.Q())));
            }
            kva whereClause = null;
            kZa col1 = Unm.u[(0)];
            kZa col2 = Unm.u[(1)];
            if ((@if.Fy(this.creds.dbo, "ReplicateId") == true)) {
                // parms.Q() is read twice before Add runs, so the WHERE placeholder and the new
                // parameter's name share one number.
                whereClause = new kva(new kvc(col2.Q()), ksj.x, new koL(("@p" 
                                + (parms.Q() + 1))));
                parms.Add(new ULh(("p" 
                                + (parms.Q() + 1)), col2.j(), op.A(col2.Q())));
            }
            else {
                whereClause = new kva(new kvc(col1.Q()), ksj.x, new koL(("@p" 
                                + (parms.Q() + 1))));
                parms.Add(new ULh(("p" 
                                + (parms.Q() + 1)), col1.j(), op.A(col1.Q())));
            }
            krf sB = krf.x();
            sB.om(krU.x);
            kEP update = new kEP(null);
            update.VR(this.tabInfo);
            update.VK(cd);
            update.VS(whereClause);
            sP stmt = null;
            jG rdr = null;
            try {
                ULQ command = new ULQ(kPZ.VB(sB.og(update)), 1);
                stmt = this.conn.hG(command);
                rdr = this.conn.KP(stmt, parms, 0);
            }
            finally {
                if ((rdr != null)) {
                    try {
                        rdr.XV();
                    }
                    catch (System.Exception ex) {
                    }
                }
                if ((stmt != null)) {
                    try {
                        stmt.RN();
                    }
                    catch (System.Exception ex) {
                    }
                }
            }
        }
        
        /// <summary>
        /// Every column is stored in this layout, so each field maps straight to dcp in schema
        /// order, from _id at index 0 to Other at index 10; an unknown name throws.
        /// </summary>
        public override object RG(string field, dds230x.UnY recs) {
            if (field.Equals("_id")) {
                return recs.dcp[(0)];
            }
            else {
                if (field.Equals("ReplicateId")) {
                    return recs.dcp[(1)];
                }
                else {
                    if (field.Equals("Source")) {
                        return recs.dcp[(2)];
                    }
                    else {
                        if (field.Equals("Destination")) {
                            return recs.dcp[(3)];
                        }
                        else {
                            if (field.Equals("Query")) {
                                return recs.dcp[(4)];
                            }
                            else {
                                if (field.Equals("LastModTime")) {
                                    return recs.dcp[(5)];
                                }
                                else {
                                    if (field.Equals("LastRunTime")) {
                                        return recs.dcp[(6)];
                                    }
                                    else {
                                        if (field.Equals("Status")) {
                                            return recs.dcp[(7)];
                                        }
                                        else {
                                            if (field.Equals("Info")) {
                                                return recs.dcp[(8)];
                                            }
                                            else {
                                                if (field.Equals("AffectedRows")) {
                                                    return recs.dcp[(9)];
                                                }
                                                else {
                                                    if (field.Equals("Other")) {
                                                        return recs.dcp[(10)];
                                                    }
                                                    else {
                                                        throw new System.Exception("Unknown status table field.");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
