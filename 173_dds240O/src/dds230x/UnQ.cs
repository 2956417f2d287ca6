/*
 * Reads a status row from the five-column status table layout, keyed by a TableName value, and
 * presents it under the latest layout's field names so it can be copied forward. UnW matches a
 * table's schema against this layout with Vc and binds a working instance to that table with hS.
 * SD then reads one row, and the returned UnY answers field requests through RG. Fields this
 * layout lacks are filled from the connection info and the row's source query.
 */
namespace dds230x {
    using System;
    
    
    
    internal sealed class UnQ : dds230x.Uni {
        
        /// <summary>
        /// These fields are filled only by hS, and the shared instance in UnW's version list leaves
        /// them null, so SD and Pa must run on an instance that hS returned.
        /// </summary>
        private dds230x.En pInfo;
        
        private dds230x.Qn conn;
        
        private kEf tabInfo;

        private dds230x.UTE creds;

        /// <summary>
        /// SD selects these names in this order, so index i of a fetched row holds entry i here;
        /// RG's dcp indices depend on this order.
        /// </summary>
        private static kZa[] schema = new kZa[] {
                new kZa(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)};
        
        public override bool PG() {
            return (dds230x.UnW.E() is UnQ);
        }
        
        public override bool Vc(kZa[] schema) {
            return dds230x.Uni.F(UnQ.schema, schema);
        }
        
        public override dds230x.Uni hS(dds230x.En pInfo, dds230x.Qn conn, kEf tabName, dds230x.UTE crds) {
            UnQ n = new UnQ();
            n.pInfo = pInfo;
            n.conn = conn;
            n.tabInfo = tabName;
            n.creds = crds;
            return n;
        }
        
        /// <summary>
        /// UnW calls this on a recognised backup table before the current status table is backed
        /// up.
        /// </summary>
        public override void Pa() {
            UTo.u(this.conn, this.tabInfo, false);
        }
        
        public override dds230x.UnY SD(kET srcStr, string repId, string destStr) {
            string query = "SELECT {0} FROM {1} WHERE TableName = @p1";
            query = @if.Am(query, new string[] {
                        dds230x.Uni.m(UnQ.schema),
                        this.tabInfo.Q()});
            ULD parms = new ULD();
            parms.Add(new ULh("@p1", 16, srcStr.fT().b()));
            object[] fields = dds230x.Uni.E(this.conn, query, parms);
            if ((fields != null)) {
                dds230x.UnY rOp = new dds230x.UnY(UnQ.schema, fields);
                rOp.F(this);
                rOp.u(srcStr);
                return rOp;
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// Answers every field name of the latest layout, because Unm.VN asks for each of its
        /// eleven columns through UnY.A when this row is copied forward. _id passes kfk.F the same
        /// argument shapes that Unm.SD uses to build its lookup key: kfk.o of the query, then two
        /// further values.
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
                                return UnQ.BuildQuery(recs.g());
                            }
                            else {
                                if (field.Equals("LastModTime")) {
                                    // dcp index 0 holds TableName, which no field name returns
                                    // here.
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
                                                    // This layout has no AffectedRows column, so the
                                                    // count is recovered from the Info text.
                                                    return UnQ.ParseAffectedRows(((string)(recs.dcp[(4)])));
                                                }
                                                else {
                                                    if (field.Equals("Other")) {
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
        /// Returns 0 when v is null or lacks the prefix. For example, if the 18-character prefix
        /// starts at index 4, hhD.A receives index 22, the first position after it.
        /// </summary>
        private static int ParseAffectedRows(string v) {
            int affected = 0;
            if ((v != null)) {
                string prefix = "Records affected: ";
                int i = v.IndexOf(prefix);
                if ((i > -1)) {
                    string tmp = hhD.A(v, (i + prefix.Length));
                    affected = @if.Fc(tmp, 0);
                }
            }
            return affected;
        }
        
        /// <summary>
        /// Applies F with a new, empty krP&lt;krY&gt; to the kET from srcStr.fY(), then turns it
        /// into text with kfk.A and kfk.Q; Unf and Unj use the same construction.
        /// </summary>
        private static string BuildQuery(kET srcStr) {
            kET q = ((kET)(srcStr.fY()));
            q.F(new krP<krY>());
            return kfk.Q(kfk.A(q));
        }
    }
}
