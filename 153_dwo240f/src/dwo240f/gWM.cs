/*
 * Produces sys_querystats rows, one per gAP that gAk.i returns for the Id and ConnectionId values
 * taken from the query through e. Each row holds J, x, the start time f formatted as yyyy-MM-dd
 * HH:mm:ss, A as true or false, and brf as text.
 */
namespace dwo240f {
    using MelmeTro;

    internal sealed class gWM : gVI {
        public static readonly int k = 0;
        public static readonly int v = 1;
        public static readonly int i = 2;
        public static readonly int F = 3;
        public static readonly int U = 4;
		
        public gWM()
		:base("sys_querystats")
        {
        }

        public override void Lg() {
            this.O = new DDW[5];
            this.O[k] = G(k, "Id", 255);
            this.O[v] = G(v, "Sql", 255);
            this.O[i] = R(i, "StartTime");
            this.O[F] = e(F, "IsRunning");
            this.O[U] = S(U, "AffectedRows");
            base.Lg();
        }

        public override gEA<MelmeTro.RSBItem> JE(MD d, gZf f, DJu g) {
            string queryId = this.e(f, "Id", g);
            string connectionId = this.e(f, "ConnectionId", g);
            return this.CreateRows(connectionId, queryId);
        }

        private gEA<MelmeTro.RSBItem> CreateRows(string connectionId, string queryId) {
            var rows = new gEA<MelmeTro.RSBItem>();
            gAP[] queries = gAk.i(connectionId, queryId);
            foreach (gAP query in queries) {
                rows.Add(this.CreateRow(query));
            }
            return rows;
        }

        private MelmeTro.RSBItem CreateRow(gAP query) {
            // The column array and table are rebuilt for each row, not shared across the list.
            DDW[] columns = U(this.O, null);
            JAC table = b(columns);
            var values = new JAL(columns.Length);
            values.y(columns.Length);
            values.o(k, query.J);
            values.o(v, query.x);
            // A null f leaves StartTime null instead of calling DI.
            values.o(i, (query.f == null ? null : query.f.DI("yyyy-MM-dd HH:mm:ss")));
            values.o(F, (query.A ? "true" : "false"));
            // string.Concat turns brf into text, for example 42 into "42".
            values.o(U, string.Concat(query.brf));

            MelmeTro.RSBItem row = new JWL(new JJY("", new JWq(false, table, values, null)), true);
            return row;
        }
    }
}
