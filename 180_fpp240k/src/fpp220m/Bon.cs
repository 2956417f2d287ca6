/*
 * Base class for catalog queries with static helpers that append SQL fragments to an Xrd builder
 * and parse text result values. Each helper returns or changes the builder it is given, so calls
 * can be chained. Literal values pass through EscapeQuotes, and Fw wraps results in a BiX.
 */
using System;

namespace fpp220m {
    internal abstract class Bon : BoX {
        public static string p = (BhC.A ? "EXTERNAL TABLE" : "FOREIGN TABLE");

        protected internal Bon(string b, Bdn g) : base(b, null, 0, g, BCX.Y.ho()) {
        }

        private static string EscapeQuotes(string b) {
            return b == null ? null : b.Replace("'", "''");
        }

        private static bool IsQuoted(string b) {
            return !ve.gF(b) && b.StartsWith("\"") && b.EndsWith("\"") && b.Length > 1;
        }

        /// <summary>
        /// Appends prefix m and column g with an equality test against l as a quoted literal. A
        /// value wrapped in double quotes has them stripped, so "\"Sales\"" compares against Sales,
        /// and single quotes are doubled.
        /// </summary>
        protected internal static Xrd Q(Xrd b, string g, string l, string m) {
            if (IsQuoted(l)) {
                l = Xrg.j(l, 1, l.Length - 1);
            }
            l = EscapeQuotes(l);
            if (BhC.A) { b.Nx(m).Nx(g).Nx("=COALESCE('").Nx(l).Nx("')"); } else { b.Nx(m).Nx(g).Nx("='").Nx(l).Nx("'"); }
            Xrd result = b;
            return result;
        }

        protected internal static Xrd B(Xrd b, string g) {
            // Excludes pg_toast and every temp schema except the session's own, which is taken
            // from the first entry of current_schemas(true).
            b.Nx(g).Nx(" NOT IN ('pg_toast') AND ");
            b.Nx("(").Nx(g).Nx(" !~ '^pg_temp_'  OR ").Nx(g).Nx(" = (pg_catalog.current_schemas(true))[1]) AND ");
            b.Nx("(").Nx(g).Nx(" !~ '^pg_toast_temp_'  OR ").Nx(g).Nx(" = replace((pg_catalog.current_schemas(true))[1], 'pg_temp_', 'pg_toast_temp_')) ");
            Xrd result = b;
            return result;
        }

        protected internal static Xrd Y(Xrd b, string g) {
            Xrd result =  b.Nx(" AND has_schema_privilege(").Nx(g).Nx(",'USAGE')");
            return result;
        }

        protected internal static Xrd H(Xrd b, string g, string[] l) {
            string[] privileges = l;
            for (int i = 0; i < privileges.Length; i++) {
                string privilege = privileges[i];
                b.Nx(" AND has_table_privilege(").Nx(g).Nx(",'").Nx(EscapeQuotes(privilege)).Nx("')");
            }
            Xrd result = b;
            return result;
        }

        /// <summary>
        /// Appends an IN list, or a NOT IN list when m is true; needComma puts commas only between
        /// names, so {a,b} gives ('a','b').
        /// </summary>
        protected internal static void Y(Xrd b, string g, string[] l, bool m) {
            b.Nx(g).Nx(m ? "nspname NOT IN (" : "nspname IN (");
            bool needComma = false;
            string[] names = l;
            for (int i = 0; i < names.Length; i++) {
                string name = names[i];
                if (needComma) {
                    b.Nx(",");
                }
                b.Nx("'").Nx(EscapeQuotes(name)).Nx("'");
                needComma = true;
            }
            b.Nx(")");
        }

        protected internal static int M(string b, int g) {
            // The text "null" returns default g; any other text goes to ve.kU with g.
            return Xrg.v(b, "null") ? g : ve.kU(b, g);
        }

        protected internal static bool j(string b, bool g) {
            // The texts "never" and "null" are false; any other text is decided by ve.kd with
            // default g.
            return !Xrg.v(b, "never") && !Xrg.v(b, "null") && ve.kd(b, g);
        }

        protected internal override Bum Fw(Big b, bool g, bool l) {
            Bum result = new BiX(g, B(), H(), this);

            return result;
        }
    }
}
