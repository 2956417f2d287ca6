/*
 * Classifies and unescapes LIKE-style patterns in which % matches a run, _ and [ make a pattern
 * complex, and a backslash escapes the next character. Both public methods first strip leading and
 * trailing % runs with the same two helpers. Classify's kind and Unescape's text therefore
 * describe the same core between start and end.
 */
namespace DataProvider {
    internal partial class WildcardPattern {
        public static PatternKind Classify(string pattern) {
            int start;
            bool hasLeading;
            int end;
            bool hasTrailing;
            int index;
            char ch;
            PatternKind kind;
            if (StringUtil.vO(pattern)) {
                kind = PatternKind.Exact;
            } else {
                start = SkipLeadingPercents(pattern);
                hasLeading = (start > 0);
                end = TrimTrailingPercents(pattern, start);
                hasTrailing = (end < pattern.Length);
                // The pattern holds only % characters: "%%" gives start 2 and end 2, hence Any.
                if (start == end) {
                    kind = PatternKind.Any;
                } else {
                    for (index = start; index < end;) {
                        ch = pattern[index];
                        // An unescaped _, % or [ inside the core rules out every simple kind.
                        if (ch == '_' || ch == '%' || ch == '[') {
                            return PatternKind.Complex;
                        }
                        if (ch == '\\') {
                            // A backslash skips itself and the character after it, so "a\_c" stays
                            // Exact.
                            index = index + 2;
                        } else {
                            index++;
                        }
                    }
                    // Examples: "%ab%" gives Contains, "%ab" EndsWith, "ab%" StartsWith and "ab"
                    // Exact.
                    if (hasLeading && hasTrailing) {
                        kind = PatternKind.Contains;
                    } else if (hasLeading) {
                        kind = PatternKind.EndsWith;
                    } else if (hasTrailing) {
                        kind = PatternKind.StartsWith;
                    } else {
                        kind = PatternKind.Exact;
                    }
                }
            }
            return kind;
        }
        public static string Unescape(string pattern) {
            int start, end;
            SqlBuilder builder;
            int index;
            char ch;
            string result;
            if (StringUtil.vO(pattern)) {
                result = "";
            } else {
                start = SkipLeadingPercents(pattern);
                end = TrimTrailingPercents(pattern, start);
                if (start == end) {
                    result = "";
                } else {
                    builder = new SqlBuilder();
                    for (index = start; index < end;) {
                        ch = pattern[index];
                        if (ch == '\\') {
                            // The backslash is dropped and the next character goes to NM. For
                            // "%a\_b%", a, _ and b reach NM in turn. A backslash at end-1 has
                            // nothing after it inside the core and is dropped alone.
                            index++;
                            if (index < end) {
                                builder.NM(pattern[index]);
                                index++;
                            }
                            continue;
                        }
                        builder.NM(pattern[index]);
                        index++;
                    }
                    result = builder.ToString();
                }
            }
            return result;
        }
        private static int SkipLeadingPercents(string pattern) {
            int start = 0;
            while (start < pattern.Length && pattern[start] == '%') {
                start++;
            }
            return start;
        }
        private static int TrimTrailingPercents(string pattern, int start) {
            int end = pattern.Length;
            while (end > start && pattern[end - 1] == '%') {
                end--;
                // A % preceded by a backslash is literal. For "ab\%", end goes from 4 to 3, finds
                // the backslash, returns to 4 and stops.
                if (end > start && pattern[(end) - 1] == '\\') {
                    end++;
                    break;
                }
            }
            return end;
        }
    }
}
