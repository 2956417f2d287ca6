/*
 * Converts between separated field paths, marker strings built from '{' and '[' characters, and
 * flat arrays of kind/name pairs in which 'o' or 'a' precedes each path part. It then renders
 * those pair arrays as N1QL text: UNNEST chains, bracket-indexed paths and paths re-rooted at an
 * alias. Every pair-consuming method reads the array two entries at a time, so even length with
 * kinds at even indexes is assumed. The two marker producers differ: BuildMarkerPath writes a
 * single '[' in place of '{' for an array part, while BuildPathMarkers and SplitNestedPath expect
 * '[' to come before its '{'.
 */
using System;
using System.Data.Common;
using System.Transactions;
using System.Runtime.Remoting.Contexts;

namespace App.Counters {
    internal class NestedPathHelper {
        public static string TrimTrailingBracket(string markers) {
            string result;
            if (markers.EndsWith("[")) {
                result = NameMatcher.hO(markers, 0, markers.Length - 1);
            } else {
                result = markers;
            }
            return result;
        }

        public static string[] BuildPathMarkers(string path, string markers, string separator) {
            markers = TrimTrailingBracket(markers);
            string[] parts = KeywordValidator.xD(path, separator);
            int partIndex = 0;
            string[] result = new string[parts.Length * 2];
            int resultIndex = 0;
            bool isArray = false;
            // Starting at -1 injects a virtual '{', so the first part is always an 'o' pair. Each
            // '{' consumes one part, and a '[' only flags the next pair as 'a'. Example: parts x,y
            // with markers "[{" give o,x,a,y. The markers need exactly one '{' per part after the
            // first; more overrun the arrays, and fewer leave nulls at the end.
            for (int index = -1; index < markers.Length; index++) {
                char marker;
                if (index == -1) {
                    marker = '{';
                } else {
                    marker = markers[index];
                }
                if (marker == '[') {
                    isArray = true;
                } else if (marker == '{') {
                    result[resultIndex] = isArray ? "a" : "o";
                    resultIndex++;
                    result[resultIndex] = parts[partIndex];
                    resultIndex++;
                    partIndex++;
                    isArray = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Inverse of BuildPathMarkers. Pairs o,x,a,y give path x, separator, y and shape "[{",
        /// because an 'a' writes '[' before the '{' that every pair after the first adds. An 'a' on
        /// the first pair writes only '['.
        /// </summary>
        public static string[] SplitNestedPath(string[] markers, string separator) {
            QueryBuilder path = new QueryBuilder();
            QueryBuilder shape = new QueryBuilder();
            for (int index = 0; index < markers.Length; index += 2) {
                string kind = markers[index];
                string name = markers[index + 1];
                if (kind.Equals("a")) {
                    shape.Ti("[");
                }
                if (index > 0) {
                    shape.Ti("{");
                    path.Ti(separator);
                }
                path.Ti(name);
            }
            string[] result = new string[2];
            result[0] = path.ToString();
            result[1] = shape.ToString();
            return result;
        }

        public static string[] SliceMarkers(string[] markers, int start, int end, bool prependObject) {
            // An end of -1 means the end of the array. With prependObject, slot 0 holds "o", so a
            // slice starting at a name index becomes aligned pairs again.
            if (end == -1) {
                end = markers.Length;
            }
            int offset = prependObject ? 1 : 0;
            int length = end - start + offset;
            string[] result = new string[length];
            if (prependObject) {
                result[0] = "o";
            }
            Clock.C((System.Array)markers, start, (System.Array)result, offset, end - start);
            return result;
        }

        public static int FindLastArrayMarker(string[] markers) {
            // Scans kinds from the last pair backwards and returns the index just before the last
            // 'a', which is the previous pair's name. An 'a' first pair and no 'a' at all both
            // give -1.
            for (int index = markers.Length - 2; index >= 0; index -= 2) {
                if (markers[index].Equals("a")) {
                    return index - 1;
                }
            }
            return -1;
        }

        public static string BuildUnnestClause(string[] markers, string root) {
            int unnestIndex = 0;
            QueryBuilder clause = new QueryBuilder();
            clause.Ti(" UNNEST ").Ti(root);
            for (int index = 0; index < markers.Length; index += 2) {
                string kind = markers[index];
                string name = markers[index + 1];
                if (kind.Equals("a")) {
                    // Aliases are numbered in order of appearance. Root d with pairs o,x,a,y
                    // yields " UNNEST d.`x` AS `unnest$0` UNNEST `unnest$0`.`y`".
                    string alias = "`unnest$" + unnestIndex + "`";
                    unnestIndex++;
                    clause.Ti(" AS ").Ti(alias).Ti(" UNNEST ").Ti(alias);
                }
                clause.Ti(".`").Ti(name).Ti("`");
            }
            return clause.ToString();
        }

        public static string BuildIndexedPath(string[] markers, string[] indexes, string root, bool appendLast) {
            QueryBuilder path = new QueryBuilder();
            path.Ti(root);
            // indexes[0] is never read. Each 'a' pair takes the next index, and appendLast adds
            // the last element, so indexes must be longer than the count of 'a' pairs.
            int indexPosition = 1;
            for (int index = 0; index < markers.Length; index += 2) {
                string kind = markers[index];
                string name = markers[index + 1];
                if (kind.Equals("a")) {
                    path.Ti("[").Ti(indexes[indexPosition]).Ti("]");
                    indexPosition++;
                }
                path.Ti(".`").Ti(name).Ti("`");
            }
            if (appendLast) {
                path.Ti("[").Ti(indexes[indexes.Length - 1]).Ti("]");
            }
            return path.ToString();
        }

        public static string BuildPathFromMarker(string[] markers, string alias) {
            // Everything before the last array pair is replaced by alias. Pairs o,x,a,y,o,z with
            // alias u start at 2 and give u.`y`.`z`.
            int start = FindLastArrayMarker(markers) + 1;
            QueryBuilder path = new QueryBuilder();
            path.Ti(alias);
            for (int index = start; index < markers.Length; index += 2) {
                string name = markers[index + 1];
                path.Ti(".`").Ti(name).Ti("`");
            }
            return path.ToString();
        }

        public static string BuildMarkerPath(string path, string separator, bool detectArrays) {
            QueryBuilder markers = new QueryBuilder();
            string[] parts = KeywordValidator.xD(path, separator);
            bool first = true;
            int index = 0;
            while (index < parts.Length) {
                string part = parts[index];
                // The first part gets no marker, so n parts give n-1 markers. '[' is written only
                // when detectArrays is set and ie accepts the part.
                if (first) {
                    first = false;
                } else if (!detectArrays || !KeywordValidator.ie(part)) {
                    markers.Ti("{");
                } else {
                    markers.Ti("[");
                }
                index++;
            }
            return markers.ToString();
        }

        public static string BuildFieldPath(string path, string markers, string separator) {
            string[] parts = KeywordValidator.xD(path, separator);
            QueryBuilder result = new QueryBuilder();
            if (KeywordValidator.ji(markers)) {
                markers = BuildMarkerPath(path, separator, true);
            }
            // markerIndex trails the part index by one, so the first part is quoted without a
            // marker. The loop stops once every marker is used, which drops any parts beyond
            // markers.Length+1. Array parts go inside brackets unquoted.
            int markerIndex = -1;
            int index = 0;
            while (index < parts.Length) {
                string part = parts[index];
                if (result.y() == 0) {
                    result.Ti(CouchbaseContext.QuoteIdentifier(part));
                } else {
                    char marker = markers[markerIndex];
                    bool isArray = marker == '[';
                    if (isArray) {
                        result.Ti("[").Ti(part).Ti("]");
                    } else {
                        result.Ti(".").Ti(CouchbaseContext.QuoteIdentifier(part));
                    }
                }
                markerIndex++;
                if (markerIndex == markers.Length) {
                    break;
                }
                index++;
            }
            return result.ToString();
        }
    }
}
