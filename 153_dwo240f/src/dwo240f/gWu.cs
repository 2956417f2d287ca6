/*
 * Produces sys_syncstatus rows by stepping through a gIE made from the connection and its UY
 * value, optionally restricted by a filter parsed from the Query criteria. Each successful v step
 * yields one row with ReplicateId, Source, Destination, Query, Status, Info, Other, the two times
 * formatted as yyyy-MM-dd'T'HH:mm:ssZ, and AffectedRows as text. Unlike the other tables here,
 * rows come from gqf.Q and are filled with SetAttr by name rather than by JAL position.
 */
namespace dwo240f {
    using MelmeTro;

    internal sealed class gWu : gVI {
        public static readonly int U = 0;
        public static readonly int R = 1;
        public static readonly int a = 2;
        public static readonly int E = 3;
        public static readonly int T = 4;
        public static readonly int H = 5;
        public static readonly int M = 6;
        public static readonly int s = 7;
        public static readonly int p = 8;
        public static readonly int L = 9;
		
        public gWu()
		:base("sys_syncstatus")
        {
        }

        public override void Lg() {
            this.O = new DDW[10];
            this.O[U] = G(U, "ReplicateId", 255);
            this.O[R] = G(R, "Source", 4000);
            this.O[a] = G(a, "Destination", 4000);
            this.O[E] = G(E, "Query", 4000);
            this.O[T] = R(T, "LastModTime");
            this.O[H] = R(H, "LastRunTime");
            this.O[M] = G(M, "Status", 255);
            this.O[s] = G(s, "Info", 255);
            this.O[p] = S(p, "AffectedRows");
            this.O[L] = G(L, "Other", 4000);
            base.Lg();
        }

        public override gEA<MelmeTro.RSBItem> JE(MD f, gZf g, DJu i) {
            // f must be a gVC whose Af is an fk; otherwise the casts throw before any reading
            // starts.
            fk connection = (fk)(((gVC)f).Af());
            string query = this.e(g, "Query", i);
            return this.ReadSyncStatus(query, connection);
        }

        private gEA<MelmeTro.RSBItem> ReadSyncStatus(string query, fk connection) {
            gEA<MelmeTro.RSBItem> rows = new gEA<MelmeTro.RSBItem>();
            gZI filter = null;
            // When LA.Gh holds for query, filter stays null and is passed to t as null.
            if (!LA.Gh(query)) {
                // The Query text is parsed through gZr.U and ow. A parse failure propagates out of
                // JE.
                filter = gZr.U(query).ow();
            }
            gIE status = gIE.H(connection, connection.UY());
            status.t(filter);
            while (status.v()) {
                MelmeTro.RSBItem row = gqf.Q();
                row.SetAttr("ReplicateId", status.l());
                row.SetAttr("Source", status.d());
                row.SetAttr("Destination", status.H());
                row.SetAttr("Query", status.x());
                // A null time becomes a null attribute instead of formatted text. The same applies
                // to LastRunTime below.
                if (status.i() != null) {
                    row.SetAttr("LastModTime", status.i().DI("yyyy-MM-dd'T'HH:mm:ssZ"));
                } else {
                    row.SetAttr("LastModTime", null);
                }
                if (status.F() != null) {
                    row.SetAttr("LastRunTime", status.F().DI("yyyy-MM-dd'T'HH:mm:ssZ"));
                } else {
                    row.SetAttr("LastRunTime", null);
                }
                row.SetAttr("Status", status.U());
                row.SetAttr("Info", status.G());
                // string.Concat renders the count as text, for example 7 becomes "7".
                row.SetAttr("AffectedRows", string.Concat(status.p()));
                row.SetAttr("Other", status.Q());
                rows.Add(row);
            }
            return rows;
        }
    }
}
