/*
 * Reads status rows from the six-column layout keyed by TableName and exposes them under the
 * latest layout's field names so UnW can copy them forward. Only the times, Status, Info and
 * AffectedRows are stored. _id, ReplicateId, Source, Destination and Query come from the
 * connection info and the row's source query.
 */
namespace dds230x {
    using System;
    
    
    internal sealed class Unj : dds230x.Uni {
        
        private dds230x.En pInfo;
        
        private dds230x.Qn conn;
        
        private kEf tabInfo;

        private dds230x.UTE creds;

        /// <summary>
        /// SD selects these names in this order, so TableName is dcp index 0 and AffectedRows index
        /// 5.
        /// </summary>
        private static kZa[] schema = new kZa[] {
                new kZa(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(6, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null)};
        
        public override bool PG() {
            return (dds230x.UnW.E() is Unj);
        }
        
        public override bool Vc(kZa[] schema) {
            return dds230x.Uni.F(Unj.schema, schema);
        }
        
        /// <summary>
        /// Creates a new instance bound to the given table; the shared list entry keeps null
        /// fields.
        /// </summary>
        public override dds230x.Uni hS(dds230x.En pInfo, dds230x.Qn conn, kEf tabName, dds230x.UTE crds) {
            Unj n = new Unj();
            n.pInfo = pInfo;
            n.conn = conn;
            n.tabInfo = tabName;
            n.creds = crds;
            return n;
        }
        
        public override void Pa() {
            UTo.u(this.conn, this.tabInfo, false);
        }
        
        /// <summary>
        /// The lookup uses only TableName = srcStr.fT().b(), and repId and destStr do not affect
        /// it. Returns null with no match; Uni.E throws on two or more.
        /// </summary>
        public override dds230x.UnY SD(kET srcStr, string repId, string destStr) {
            string query = "SELECT {0} FROM {1} WHERE TableName = @p1";
            query = @if.Am(query, new string[] {
                        dds230x.Uni.m(Unj.schema),
                        this.tabInfo.Q()});
            ULD parms = new ULD();
            parms.Add(new ULh("@p1", 16, srcStr.fT().b()));
            object[] fields = dds230x.Uni.E(this.conn, query, parms);
            if ((fields != null)) {
                dds230x.UnY rOp = new dds230x.UnY(Unj.schema, fields);
                rOp.F(this);
                rOp.u(srcStr);
                return rOp;
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// Must answer every field Unm.VN asks for. _id and ReplicateId derive from the row's
        /// source query, and Source and Destination from kfk.y and kfk.H of the connection info.
        /// </summary>
        public override object RG(string field, dds230x.UnY recs) {
            if (field.Equals("_id")) {
                string host = kfk.y((sa)this.pInfo);
                string port = kfk.H((sa)this.pInfo);
                return kfk.F(kfk.o(recs.g()), host, port);
            }
            else {
                if (field.Equals("ReplicateId")) {
                    return kfk.o(recs.g());
                }
                else {
                    if (field.Equals("Source")) {
                        return kfk.y((sa)this.pInfo);
                    }
                    else {
                        if (field.Equals("Destination")) {
                            return kfk.H((sa)this.pInfo);
                        }
                        else {
                            if (field.Equals("Query")) {
                                // Rebuilt from the source query, since this layout stores only
                                // TableName.
                                return Unj.BuildQuery(recs.g());
                            }
                            else {
                                if (field.Equals("LastModTime")) {
                                    return recs.dcp[(1)];
                                }
                                else {
                                    if (field.Equals("LastRunTime")) {
                                        return recs.dcp[(2)];
                                    }
                                    else {
                                        if (field.Equals("Status")) {
                                            return recs.dcp[(3)];
                                        }
                                        else {
                                            if (field.Equals("Info")) {
                                                return recs.dcp[(4)];
                                            }
                                            else {
                                                if (field.Equals("AffectedRows")) {
                                                    return recs.dcp[(5)];
                                                }
                                                else {
                                                    if (field.Equals("Other")) {
                                                        // This layout has no Other column, so null is
                                                        // returned.
                                                        return null;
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
        
        /// <summary>
        /// Identical to UnQ.BuildQuery and Unf.BuildQuery.
        /// </summary>
        private static string BuildQuery(kET srcStr) {
            kET q = ((kET)(srcStr.fY()));
            q.F(new krP<krY>());
            return kfk.Q(kfk.A(q));
        }
    }
}
