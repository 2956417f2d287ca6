/*
 * Base for the status table versions. Each version says whether it is the latest, recognises its
 * schema, binds to a table and maps field names to row values. The static helpers compare schemas,
 * build column lists and read one row.
 */
namespace dds230x {
    using System;
    
    
    
    internal abstract class Uni {
        
        public abstract bool PG();
        
        public abstract bool Vc(kZa[] schema);
        
        public abstract dds230x.Uni hS(dds230x.En pInfo, dds230x.Qn conn, kEf tabName, dds230x.UTE crds);
        
        public abstract object RG(string field, dds230x.UnY recs);

        /// <summary>
        /// Unless a version overrides them, PJ, Pa, VN and VG do nothing and SD returns null. Only
        /// Unm overrides PJ, VN and VG.
        /// </summary>
        public virtual void PJ() {
        }
        
        public virtual void Pa() {
        }
        
        public virtual dds230x.UnY SD(kET srcStr, string repId, string destStr) {
            dds230x.UnY opInf = null;
            return opInf;
        }
        
        public virtual void VN(dds230x.UnY op) {
        }
        
        public virtual void VG(dds230x.UnY op) {
        }
        
        /// <summary>
        /// Matches when the lengths agree and each r[i].Q() passes GD.o for a GD built from l; l[i]
        /// is never compared with r[i] by position.
        /// </summary>
        protected internal static bool F(kZa[] l, kZa[] r) {
            if ((l.Length != r.Length)) {
                return false;
            }
            GD lColl = new GD(l);
            for (int i = 0; (i < l.Length); i = (i + 1)) {
                if ((lColl.o(r[i].Q()) == false)) {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Entries A, B, C give "A, B, C".
        /// </summary>
        protected internal static string m(kZa[] prop) {
            hhW sb = new hhW();
            foreach (kZa p in prop) {
                if ((sb.F() > 0)) {
                    sb.OT(", ");
                }
                sb.OT(p.Q());
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Returns the first row's values in column order, null with no row, and throws when a
        /// second row exists. XV and RN each have their own try, so a failure neither skips the
        /// other nor replaces an exception in flight.
        /// </summary>
        protected internal static object[] E(Qn conn, string query, ULD parms) {
            sP stmt = null;
            jG rdr = null;
            try {
                stmt = conn.hG(new ULQ(kPZ.VB(query), 1));
                rdr = conn.KP(stmt, parms, 0);
                if (rdr.XU()) {
                    object[] recs = new object[rdr.Xf().Length];
                    for (int i = 0; (i < recs.Length); i = (i + 1)) {
                        recs[i] = rdr.XI(i);
                    }
                    if (rdr.XU()) {
                        throw new System.Exception("More than one record retrieved from Server.");
                    }
                    return recs;
                }
                else {
                    return null;
                }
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
    }
}
