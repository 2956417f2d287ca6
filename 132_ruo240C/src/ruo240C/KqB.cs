using EvdeFen.ODBCm.SQL.Config;
using EvdeFen.Sql.Advanced;

namespace ruo240C {
    /// <summary>
    /// Name utilities.
    /// </summary>
    internal class KqB {
        /// <summary>
        /// Converts a name string into a two or three part <see cref="ruo240r.vzq"/>.
        /// </summary>
        /// <param name="nameString">the input string, e.g. <tt>[catalog]..[table name]</tt></param>
        /// <returns>a sql name</returns>
        public static ruo240r.vzq t (string nameString) {
            // A double dot means an empty middle part, so it becomes ".dbo." before tokenizing;
            // "[cat]..[t]" reads as "[cat].dbo.[t]".
            nameString = UK.cm(nameString, "\\.\\.", ".dbo.");
            // trim off indexId, if present
            string indexIdScope = null;
            // A trailing ";2" or ";3" is cut off before tokenizing so the name parser never sees
            // it, then appended back to the last part.
            if (UK.cq(nameString, ";2", true) || UK.cq(nameString, ";3", true)) {
                indexIdScope = KOR.j(nameString, nameString.Length - 2);
                nameString = KOR.G(nameString, 0, nameString.Length - 2);
            }
            GHv tokens = new GHv (nameString);
            ruo240r.vzq args = GvJ.I(tokens);
            if (indexIdScope != null) {
                // The suffix stays glued to the last part; "a.b.t;2" yields a last part of "t;2".
                return ruo240r.vzq.U (args.H (), args.q (), args.C () + indexIdScope).t();
            } else {
                return ruo240r.vzq.U (args.H (), args.q (), args.C ()).t();
            }
        }

        /// <summary>
        /// Constructs a sql name from an array of name parts.
        /// </summary>
        /// <param name="parts">name parts</param>
        /// <returns>the corresponding sql name</returns>
        public static ruo240r.vzq U (string[] parts) {
            ruo240r.vzq n = null;
            // Null or empty input gives null rather than an empty name.
            if (parts == null || parts.Length == 0) {
                return null;
            } else if (parts.Length == 3) {
                n = ruo240r.vzq.U(parts[0], parts[1], parts[2]).t();
            } else if (parts.Length == 2) {
                n = ruo240r.vzq.G(parts[0]).j(parts[1]).t();
            } else if (parts.Length == 1) {
                n = ruo240r.vzq.G(parts[0]).t();
            }
            // Four or more parts match no branch, so this also returns null.
            return n;
        }

        /// <summary>
        /// Converts a sql name into an array of name parts.
        /// </summary>
        /// <param name="n">a sql name</param>
        /// <returns>name parts</returns>
        public static string[] O (ruo240r.vzq n) {
            // Parts are taken from the most qualified form down; a name with only the first and
            // last parts set falls to the one-part branch and drops the first part.
            if (n.H() != null && n.q() != null && n.C() != null) {
                string[] parts = new string[] {n.H(), n.q(), n.C() };
                return parts;
            } else if (n.q() != null && n.C() != null) {
                string[] parts = new string[] { n.q(), n.C() };
                return parts;
            } else if (n.C() != null) {
                string[] parts = new string[] { n.C() };
                return parts;
            } else {
                // A name with no last part gives an empty array, never null.
                string[] parts = new string[] {};
                return parts;
            }
        }
    }
}
