/*
 * Reads status rows from the nine-column layout, which stores Source, Destination and Query but no
 * _id or ReplicateId. It exposes them under the latest layout's field names. SD finds the row by
 * the formatted query text together with the source and destination values. RG maps each field to
 * its stored column, deriving only _id and ReplicateId from the row's source query.
 */
namespace dds230x {
    using System;
    
    
    internal sealed class Unf : dds230x.Uni {
        
        private dds230x.En pInfo;
        
        private dds230x.Qn conn;

        private dds230x.UTE creds;
        
        private kEf tabInfo;

        /// <summary>
        /// SD selects these names in this order, so dcp index i in RG is entry i here.
        /// </summary>
        private static kZa[] schema = new kZa[] {
                new kZa(1, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(2, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(3, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(4, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(5, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(6, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(7, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
                new kZa(8, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
                new kZa(9, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)};
        
        public override bool PG() {
            return (dds230x.UnW.E() is Unf);
        }
        
        public override bool Vc(kZa[] schema) {
            return dds230x.Uni.F(Unf.schema, schema);
        }
        
        public override dds230x.Uni hS(dds230x.En pInfo, dds230x.Qn conn, kEf tabName, dds230x.UTE crds) {
            Unf n = new Unf();
            n.pInfo = pInfo;
            n.conn = conn;
            n.tabInfo = tabName;
            n.creds = crds;
            return n;
        }
        
        /// <summary>
        /// Used by UnW on a recognised backup table before a new backup is made.
        /// </summary>
        public override void Pa() {
            UTo.u(this.conn, this.tabInfo, false);
        }
        
        /// <summary>
        /// Builds the WHERE clause from which of repId and destStr are given. With both, the row
        /// must match Query and Source, and either match Destination or have it null. With only
        /// repId, Destination must be null. With neither, Source and Destination must both be null.
        /// A destStr given without repId falls into the last case, so it is ignored.
        /// </summary>
        public override dds230x.UnY SD(kET srcStr, string repId, string destStr) {
            string query = "SELECT {0} FROM {1}";
            query = @if.Am(query, new string[] {
                        dds230x.Uni.m(Unf.schema),
                        this.tabInfo.Q()});
            ULD parms = new ULD();
            // Query is compared with the text BuildQuery produces, so a stored Query only matches
            // if it has that same form.
            string nSrcStr = Unf.BuildQuery(srcStr);
            string nRepId = repId;
            string nDestStr = destStr;
            if (((nRepId != null) 
                        && (nDestStr != null))) {
                query = (query + " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)");
                parms.Add(new ULh("p1", 16, nSrcStr));
                parms.Add(new ULh("p2", 16, nRepId));
                parms.Add(new ULh("p3", 16, nDestStr));
            }
            else {
                if ((nRepId != null)) {
                    query = (query + " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL");
                    parms.Add(new ULh("p1", 16, nSrcStr));
                    parms.Add(new ULh("p2", 16, nRepId));
                }
                else {
                    query = (query + " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL");
                    parms.Add(new ULh("p1", 16, nSrcStr));
                }
            }
            // Returns the single matching row or null; Uni.E throws if more than one matches.
            object[] fields = dds230x.Uni.E(this.conn, query, parms);
            if ((fields != null)) {
                dds230x.UnY rOp = new dds230x.UnY(Unf.schema, fields);
                rOp.F(this);
                rOp.u(srcStr);
                return rOp;
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// Every name in Unm's column list is handled, because Unm.VN reads each of them through
        /// UnY.A when this row is written to the latest table.
        /// </summary>
        public override object RG(string field, dds230x.UnY recs) {
            if (field.Equals("_id")) {
                string host = kfk.y((sa)this.pInfo);
                string port = kfk.H((sa)this.pInfo);
                return kfk.F(kfk.o(recs.g()), host, port);
            }
            else {
                // Not stored here; kfk.o of the source query is also what Unm.SD binds when its
                // key column is ReplicateId.
                if (field.Equals("ReplicateId")) {
                    return kfk.o(recs.g());
                }
                else {
                    if (field.Equals("Source")) {
                        return recs.dcp[(0)];
                    }
                    else {
                        if (field.Equals("Destination")) {
                            // A null stored Destination, which SD accepts in two of its cases, is
                            // replaced by kfk.H of the connection info, the value UnQ and Unj
                            // return for this field.
                            if ((recs.dcp[(1)] == null)) {
                                return kfk.H((sa)this.pInfo);
                            }
                            else {
                                return recs.dcp[(1)];
                            }
                        }
                        else {
                            if (field.Equals("Query")) {
                                return recs.dcp[(2)];
                            }
                            else {
                                if (field.Equals("LastModTime")) {
                                    return recs.dcp[(3)];
                                }
                                else {
                                    if (field.Equals("LastRunTime")) {
                                        return recs.dcp[(4)];
                                    }
                                    else {
                                        if (field.Equals("Status")) {
                                            return recs.dcp[(5)];
                                        }
                                        else {
                                            if (field.Equals("Info")) {
                                                return recs.dcp[(6)];
                                            }
                                            else {
                                                if (field.Equals("AffectedRows")) {
                                                    return recs.dcp[(7)];
                                                }
                                                else {
                                                    if (field.Equals("Other")) {
                                                        return recs.dcp[(8)];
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
        /// Same construction as UnQ.BuildQuery; its text is the Query parameter in SD.
        /// </summary>
        private static string BuildQuery(kET srcStr) {
            kET q = ((kET)(srcStr.fY()));
            q.F(new krP<krY>());
            return kfk.Q(kfk.A(q));
        }
    }
}
