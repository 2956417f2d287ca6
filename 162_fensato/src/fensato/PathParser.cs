/*
 * Splits a column name into path steps according to the configured PathSeparator, as
 * FlattenedResultSet needs.
 */
using fensato;

namespace fensato {
    internal class PathParser {
        private readonly PathSeparator separator;
        public PathParser(PathSeparator separator) {
            this.separator = separator;
        }
        public PathSeparator GetPathSeparator() {
            return separator;
        }
        /// <summary>
        /// Bracket mode hands the whole string to PP.MA; otherwise PP.Mg splits it, and a first
        /// step equal to "$" is removed, so steps $, a, b become a, b.
        /// </summary>
        public object[] Split(string path) {
            if (GetPathSeparator().UsesBrackets()) {
                return PP.MA(path, GetPathSeparator().GetSeparator());
            }
            object[] parts = PP.Mg(path, GetPathSeparator().GetSeparator());
            if (parts.Length > 0 && parts[0].Equals("$")) {
                object[] result = new object[parts.Length - 1];
                for (int index = 1; index < parts.Length; index++) {
                    result[index - 1] = parts[index];
                }
                return result;
            }
            return parts;
        }
    }
}
