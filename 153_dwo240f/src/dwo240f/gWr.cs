/*
 * Produces the one-row sys_information table. Each of its ten columns is filled from gg.w using
 * the column's own name as the key, so the Version column gets gg.w("Version"). JE never reads its
 * arguments, so any criteria in the query have no effect and exactly one row is returned.
 */
namespace dwo240f {
    using System;
    using MelmeTro;

    internal sealed class gWr : gVI {
        /// <summary>
        /// Positions into O and into the single row's JAL. Lg and JE must pair each one with the
        /// same column name.
        /// </summary>
        public static readonly int E = 0;
        public static readonly int c = 1;
        public static readonly int l = 2;
        public static readonly int W = 3;
        public static readonly int M = 4;
        public static readonly int s = 5;
        public static readonly int J = 6;
        public static readonly int u = 7;
        public static readonly int P = 8;
        public static readonly int b = 9;
		
        public gWr()
		:base("sys_information")
        {
        }

        public override void Lg() {
            this.O = new DDW[10];
            this.O[E] = G(E, "Product", 255);
            this.O[c] = G(c, "Version", 2000);
            this.O[l] = G(l, "Datasource", 255);
            this.O[W] = G(W, "NodeId", 2000);
            this.O[M] = G(M, "HelpURL", 2000);
            this.O[s] = G(s, "License", 255);
            this.O[J] = G(J, "Location", 4096);
            this.O[u] = G(u, "Environment", 255);
            this.O[P] = G(P, "DataSyncVersion", 255);
            this.O[b] = G(b, "DataSyncCategory", 255);
            base.Lg();
        }

        public override gEA<MelmeTro.RSBItem> JE(MD d, gZf f, DJu g) {
            var rows = new gEA<MelmeTro.RSBItem>();
            DDW[] columns = this.U(this.O, null);
            JAC table = this.b(columns);
            var values = new JAL(columns.Length);
            // y receives the column count before the ten o calls write their positions.
            values.y(columns.Length);
            values.o(E, gg.w("Product"));
            values.o(c, gg.w("Version"));
            values.o(l, gg.w("Datasource"));
            values.o(W, gg.w("NodeId"));
            values.o(M, gg.w("HelpURL"));
            values.o(s, gg.w("License"));
            values.o(J, gg.w("Location"));
            values.o(u, gg.w("Environment"));
            values.o(P, gg.w("DataSyncVersion"));
            values.o(b, gg.w("DataSyncCategory"));
            rows.Add(new JWL(new JJY("", new JWq(false, table, values, null)), true));
            return rows;
        }
    }
}
