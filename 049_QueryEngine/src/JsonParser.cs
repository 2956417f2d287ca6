/*
 * Turns JSON path expressions into slash-separated keys rooted at /json, and carries parser
 * settings and a stored error. ToXPath first passes the path through NormalizePath, which rewrites
 * a "$"-rooted dotted path into slash form. It then walks the result character by character,
 * dropping bracket quotes, keeping index brackets and adding the /json root. BuildLookup runs
 * every key of a HeaderCollection through ToXPath. LastError is kept for ThrowIfError to raise
 * later, and ValidateMarkup checks ExpectedType once and then clears it.
 */
using System;

namespace QueryEngine {
    internal class JsonParser {
        public static string WildcardEscape = "%";
        public static int StartIndex = 0;
        public static int StepIndex = 1;
        /// <summary>
        /// Ascending primes for BuildLookup's table size: it takes the first entry greater than
        /// twice paths.M(), so a result of 10 gives 20 and then 23; once the doubled number reaches
        /// 401 or more, no entry qualifies and the doubled number is used as is.
        /// </summary>
        internal static int[] PrimeCapacities = new int[] {11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};
        protected internal string EncodingName = "utf-8";
        protected internal bool Indent = true;
        protected internal string ExpectedType = null;
        protected internal string RootName = string.Empty;
        /// <summary>
        /// Errors are parked here instead of thrown; ThrowIfError raises them on demand.
        /// </summary>
        public System.Exception LastError = null;

        /// <summary>
        /// A stored SinkException is rethrown as the same object; any other exception is wrapped in
        /// a new SinkException whose detail comes from StringUtil.vb. LastError is not cleared, so
        /// each later call throws again.
        /// </summary>
        public void ThrowIfError() {
            if (LastError != null) {
                if (LastError is SinkException) {
                    throw (SinkException) LastError;
                }
                throw new SinkException("JSON parsing error.", StringUtil.vb(LastError));
            }
        }

        public static bool IsOpenBracketAt(JsonPathReader path, int position) {
            bool result;
            // Position 0 has no token before it, so it returns false; this also keeps the index
            // passed to path.k from going negative.
            if (position < 1) {
                result = false;
            } else if (path.k(position - 1).Equals("[")) {
                result = true;
            } else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Used to identify if the path element in the set is preceded by an
        /// opening bracket two positions back from its current location.
        /// </summary>
        /// <param name="path"> path elements being evaluated. </param>
        /// <param name="position"> integer position to start evaluation at. </param>
        /// <returns> boolean; if the current position - 2 is an opening bracket. </returns>
        public static bool IsOpenBracketBefore(JsonPathReader path, int position) {
            bool result;
            // Positions 0 and 1 cannot have a token two places back, so they return false without
            // reading path.
            if (position < 2) {
                result = false;
            } else if (path.k(position - 2).Equals("[")) {
                result = true;
            } else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// This method will convert a path expression into a slash separated path
        /// rooted at /json; any * wildcards are replaced with %.
        /// </summary>
        /// <param name="path"> containing the path to convert.</param>
        /// <param name="keepEscapes"> value; if true backslashes will be respected (aka *, /, \).</param>
        /// <returns> String containing the converted path. </returns>
        public static string ToXPath(string path, bool keepEscapes) {
            TextBuilder builder;
            int state, bracketStart, index;
            bool hasNext;
            char current;
            char next;
            string result;
            // A null path yields an empty string, not "/json".
            if (path == null) {
                result = "";
            } else {
                try {
                    // keepBrackets is true, so bracket text reaches the loop below intact. Any
                    // exception is ignored and the path is used as given.
                    path = NormalizePath(path, true);
                } catch (System.Exception) {
                }
                // The output always starts with one slash; separators at the start of a segment
                // are skipped in state 1, so ".a" and "a" both give "/a" here.
                builder = new TextBuilder("/");
                // States: 1 starts a segment, 2 is inside a plain name, 4 reads an unquoted
                // bracket at a segment start, 5 reads a quoted ['...'] name, 6 follows a closing
                // bracket, and 3 copies an index bracket that follows a name.
                state = 1;
                bracketStart = -1;
                for (index = 0; index < path.Length; index++) {
                    hasNext = index + 1 < path.Length;
                    current = path[index];
                    next = hasNext ? path[index + 1] : '?';
                    switch (state) {
                        case 1:
                            // A quoted bracket name keeps its dots and slashes as text, so
                            // "['a.b']" ends as "/json/a.b" rather than two segments.
                            if (hasNext && current == '[' && next == '\'') {
                                state = 5;
                                ++index;
                            } else if (current == '[') {
                                state = 4;
                            } else if ('/' == current || '.' == current) {
                                // ignore duplicate separators...
                            } else {
                                state = 2;
                                builder.NV(current);
                            }
                            break;
                        case 2:
                            if (current == '[') {
                                // Stepping back makes state 6 read the same "[" and open a kept
                                // index; tracing "store.book[0].title" gives
                                // "/store/book[0]/title" and then "/json/store/book[0]/title".
                                state = 6;
                                --index;
                            } else if (current == '/' || current == '.') {
                                state = 1;
                                builder.NV('/');
                            } else {
                                builder.NV(current);
                            }
                            break;
                        case 4:
                            // An unquoted bracket at a segment start becomes the bare segment
                            // name, so "[x]" gives "/json/x".
                            if (current == ']') {
                                state = 6;
                            } else if (keepEscapes && (current == '\\' || current == '/' || current == '[')) {
                                // if backslashes should be respected when evaluating the paths, keep them.
                                builder.NV("\\").NV(current);
                            } else {
                                builder.NV(current);
                            }
                            break;
                        case 5:
                            if (hasNext && current == '\'' && next == ']') {
                                state = 6;
                                ++index;
                            } else if (keepEscapes && (current == '\\' || current == '/' || current == '[')) {
                                // if backslashes should be respected when evaluating the paths, keep them.
                                builder.NV("\\").NV(current);
                            } else {
                                builder.NV(current);
                            }
                            break;
                        case 6:
                            if (current == '[') {
                                // bracketStart remembers where this "[" sits in the output, so a
                                // backslash can be inserted before it later.
                                state = 3;
                                bracketStart = builder.k();
                                builder.NV('[');
                            } else if (current == '/' || current == '.' || current == '\\') {
                                state = 1;
                                builder.NV("/");
                            } else {
                                // With keepEscapes, "a[0]b" becomes "/a\[0]b", marking the bracket
                                // as literal text because a name continues after it; without
                                // keepEscapes it stays "/a[0]b".
                                if (keepEscapes && bracketStart != -1) {
                                    // post-insert a backslash before the bracket
                                    // when more text follows it...
                                    builder.KV(bracketStart, "\\");
                                    bracketStart = -1;
                                    state = 2;
                                    builder.NV(current);
                                } else {
                                    state = 2;
                                    builder.NV(current);
                                }
                            }
                            break;
                        case 3:
                            if (current == ']') {
                                state = 6;
                                builder.NV(']');
                            } else {
                                builder.NV(current);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Only an open index bracket is closed at the end, so "a[0" gives "/json/a[0]";
                // unfinished state 4 or 5 text is kept without brackets.
                if (state == 3) {
                    builder.NV("]");
                }
                path = builder.ToString();
                string lowerPath = path.ToLower();
                // The /json root is added unless it is already present, compared
                // case-insensitively, so "/JSON/a" keeps its casing and gains no second root.
                if (!(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json["))) {
                    path = "/json" + path;
                }
                // Reached when the path ended in a separator: "a." builds "/a/" and, after
                // prefixing, "/json/a/".
                if (path.EndsWith("/")) {
                    path = StringUtil2.C(path, 0, path.Length - 1);
                }
                // Wildcards are swapped only after prefixing, so "a.*" ends as "/json/a/%".
                result = path.Replace("*", "%");
            }
            return result;
        }

        /// <summary>
        /// This method will take a PATHElements instance of paths to values 
        /// tagged in a <code>PATH</code> node and build a CMapStringToString for
        /// use in flow style XML parsing.
        /// </summary>
        /// <returns> CMapStringToString for use during flow XML parsing. </returns>
        public HeaderCollection BuildLookup(HeaderCollection paths, bool lowerCase, bool keepEscapes) {
            int capacity, index;
            HeaderCollection lookup;
            AttributeEnumerator keys;
            string key, value, xpath;
            HeaderCollection result;
            // A null input gives a new HeaderCollection(1) rather than null.
            if (paths == null) {
                result = new HeaderCollection(1);
            } else {
                capacity = paths.M() * 2;
                for (index = 0; index < PrimeCapacities.Length; index++) {
                    if (PrimeCapacities[index] > capacity) {
                        capacity = PrimeCapacities[index];
                        break;
                    }
                }
                lookup = new HeaderCollection(capacity);
                for (keys = paths.t(); keys.UK();) {
                    key = (string) keys.UH();
                    value = (string) paths.M(key);
                    // Keys are converted but values are not, apart from optional lower-casing;
                    // because ".a" and "a" both become "/json/a", distinct keys can land on the
                    // same lookup key.
                    xpath = ToXPath(key, keepEscapes);
                    lookup.C(xpath, lowerCase ? value.ToLower() : value);
                }
                result = lookup;
            }
            return result;
        }

        /// <summary>
        /// Only paths whose first character is "$" are rewritten, by a character loop that turns
        /// dots into slashes; any other path comes back unchanged. path must not be null, since
        /// IndexOf is called on it; ToXPath checks for null first.
        /// </summary>
        public static string NormalizePath(string path, bool keepBrackets) {
            TextBuilder builder;
            int state, index;
            bool hasNext;
            char current;
            char next;
            string result;
            if (path.IndexOf('$') == 0) {
                path = StringUtil2.S(path, 1);
                builder = new TextBuilder("/");
                state = 1;
                for (index = 0; index < path.Length; index++) {
                    hasNext = index + 1 < path.Length;
                    current = path[index];
                    next = hasNext ? path[index + 1] : '?';
                    switch (state) {
                        case 1:
                            // With keepBrackets, a dot inside ['...'] or [...] at a segment start
                            // stays text; without it, "[" is an ordinary name character and a
                            // later dot becomes a slash.
                            if (keepBrackets && hasNext && current == '[' && next == '\'') {
                                state = 5;
                                builder.NV("['");
                                ++index;
                            } else if (keepBrackets && current == '[') {
                                state = 4;
                                builder.NV("[");
                            } else if (current == '.') {
                                // swallow it; ignore this value...
                            } else {
                                state = 2;
                                builder.NV(current);
                            }
                            break;
                        case 2:
                            if (current == '[') {
                                state = 6;
                                --index;
                            } else if (current == '.') {
                                state = 1;
                                builder.NV('/');
                            } else {
                                builder.NV(current);
                            }
                            break;
                        case 3:
                        case 4:
                            if (current == ']') {
                                state = 6;
                                builder.NV(']');
                            } else {
                                builder.NV(current);
                            }
                            break;
                        case 5:
                            if (hasNext && current == '\'' && next == ']') {
                                state = 6;
                                ++index;
                                builder.NV("']");
                            } else {
                                builder.NV(current);
                            }
                            break;
                        case 6:
                            if (current == '[') {
                                state = 3;
                                builder.NV('[');
                            } else if (current == '.') {
                                state = 1;
                                builder.NV("/");
                            } else {
                                state = 2;
                                builder.NV(current);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Unfinished brackets are closed: state 5 gets "']" and states 3 and 4 get "]".
                switch (state) {
                    case 3:
                    case 4:
                        builder.NV("]");
                        break;
                    case 5:
                        builder.NV("']");
                        break;
                    default:
                        break;
                }
                result = builder.ToString();
            } else {
                result = path;
            }
            return result;
        }

        /// <summary>
        /// Position 0 returns segment untouched, even when null; elsewhere a null segment is read
        /// from path.k(position).
        /// </summary>
        public static string ResolveSegment(JsonPathReader path, int position, string segment) {
            string result;
            if (position == 0) {
                result = segment;
            } else {
                if (segment == null) {
                    segment = path.k(position);
                }
                // A segment for which StringUtil.yv holds, right after a "{", becomes EmptyMarker;
                // JsonElement.WriteTo omits that marker text when it writes a key.
                if ("{".Equals(path.k(position - 1)) && StringUtil.yv(segment)) {
                    result = JsonNodeItem.EmptyMarker;
                } else {
                    result = segment;
                }
            }
            return result;
        }

        /// <summary>
        /// Throws the code "500" resource error, naming ExpectedType, when ExpectedType is set and
        /// does not contain StringUtil.Qs(RootName, "json"); a failed check leaves ExpectedType
        /// set.
        /// </summary>
        protected internal void ValidateMarkup() {
            if (ExpectedType != null && !ExpectedType.Contains(StringUtil.Qs(RootName, "json"))) {
                string code = "500";
                string message = "Invalid JSON markup. Expected json, but instead found [{0}].";
                object[] args = new object[1];
                args[0] = ExpectedType;
                throw ResourceMessages.CreateException(code, message, args);
            }
            // Clearing after a passed check makes later calls skip validation until ExpectedType
            // is set again.
            if (ExpectedType != null) {
                ExpectedType = null;
            }
        }
    }
}
