/*
 * Splits a connection string into key/value pairs, one pair per ReadPair call. The constructor
 * stores the text and a position. Each call resumes at that position, runs a character state
 * machine that fills a SettingEntry, and leaves position just past the separator that ended the
 * pair. Keys are checked by IsValidKeyName and trimmed by TrimKey, and values are cut out by
 * ExtractValue, all through one shared SqlBuilder. The setters apply to pairs read after they are
 * called.
 */
namespace DataProvider {

    internal class ConnectionStringParser {

        //- ooooooooM Nested Classes oooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Fields oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        private string text;
        /// <summary>
        /// Index of the next character to read; it only moves forward and carries over between
        /// ReadPair calls.
        /// </summary>
        private int position;
        private SqlBuilder buffer;
        /// <summary>
        /// When true, a key with no '=' is accepted if it ends at the separator or at the end of
        /// text, and its Label is null.
        /// </summary>
        private bool allowQuotedKeys = false;
        private char separator = ';';
        /// <summary>
        /// When true, a '{' or '}' at the start of a value begins a braced value in which a doubled
        /// '}' stands for one '}'.
        /// </summary>
        private bool allowBraces = false;

        //- ooooooooM Properties oooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Constructors ooooooooooooooooooooooooooooooooooooooooooooooooo

        public ConnectionStringParser(string connect) {
            if (connect == null)
                throw ErrorFactory5.d("ConnectionStringException", "The connection string is invalid.");
            text = connect;
            position = 0;
            buffer = new SqlBuilder();
        }

        //- ooooooooM Object overrides oooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Delegates ooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Events oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Event Handlers ooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Methods oooooooooooooooooooooooooooooooooooooooooooooooooooooo

        public void SetAllowBraces(bool usesQuotes) {
            allowBraces = usesQuotes;
        }

        public void SetAllowQuotedKeys(bool useDuplicate) {
            allowQuotedKeys = useDuplicate;
        }

        public void SetSeparator(char semicolon) {
            separator = semicolon;
        }

        /// <summary>
        /// Returns the next pair, or null once position has reached the end of text. A break inside
        /// the switch only leaves the switch, so the branches after it act on the same character; a
        /// break in those branches ends the loop with position still on the separator. For example,
        /// in "a=b;c=d": 'a' moves from state 1 to 2, '=' to 3, 'b' closes key "a" and becomes the
        /// first value character, ';' ends the loop, Label becomes "b", and position steps on to
        /// 'c'.
        /// </summary>
        public SettingEntry ReadPair() {
            SettingEntry rc;
            if (position < text.Length) {
                rc = new SettingEntry();
                buffer.W(0);
                int state = 1;
                int stop = text.Length;
                char ch = '\0';
                for (; position < stop; ++position) {
                    ch = text[position];
                    switch (state) {
                    case 1: // NOTHING_PARSED
                        // Leading separators and whitespace are skipped, so ";;a=b" reads the same
                        // as "a=b".
                        if (separator != ch && !char.IsWhiteSpace(ch)) {
                            // Once a '\0' is seen, only further '\0' or whitespace may follow
                            // (state 11).
                            if (ch == '\0') {
                                state = 11;
                            } else if ('=' == ch) {
                                state = 3;
                            }
                            else {
                                state = 2;
                                buffer.NM(ch);
                            }
                        }
                        continue;
                    case 2: // PARSE_FIRST_LIABLE
                        if ('=' == ch) {
                            state = 3;
                        }
                        else if (allowQuotedKeys && separator == ch) {
                            state = 12;
                            rc.Name = TrimKey(buffer);
                            rc.Value = StringUtil.vS(rc.Name);
                            break; // Go to parse loop, stopping here
                        }
                        else {
                            buffer.NM(ch);
                        }
                        continue;
                    case 3: // PARSE_KEY_NAME
                        // A second '=' right after the first is an escaped '=' inside the key:
                        // "a==b=c" gives key "a=b" and value "c".
                        if ('=' == ch) {
                            state = 2;
                            buffer.NM('=');
                        }
                        else {
                            // Any other character closes the key, whose StringUtil.vS form must be
                            // non-empty and pass IsValidKeyName. The break then hands that
                            // character to the state 4 branch below as the first value character.
                            rc.Name = TrimKey(buffer);
                            rc.Value = StringUtil.vS(rc.Name);
                            if (rc.Value == null || rc.Value.Length == 0)
                                throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                            if (!IsValidKeyName(rc.Value, separator))
                                throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string key name [{0}]", rc.Value);
                            buffer.W(0);
                            state = 4;
                        }
                        break;
                    case 4: // BEFORE_VALUE
                        break; // Nothing to do here
                    case 5: // UNQUOTED_VALUE
                        break;  // Nothing to do here
                    case 6: // QUOTED_STRING
                        if ('"' == ch) {
                            state = 7;
                        }
                        else {
                            if ('\0' == ch)
                                throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);  // We need to screen out file-less strings before we get here
                            buffer.NM(ch);
                        }
                        continue;
                    case 7: // QUOTE_RECEIVED
                        // A doubled quote keeps one quote, so k="a""b" gives a"b. Any other
                        // character closes the value untrimmed and is then checked by the state 10
                        // branch below.
                        if ('"' == ch) {
                            state = 6;
                            buffer.NM(ch);
                        }
                        else {
                            rc.Label = ExtractValue(buffer, false);
                            state = 10;
                        }
                        break;
                    case 8: // APOST_STRING
                        if ('\'' == ch) {
                            state = 9;
                        }
                        else {
                            if ('\0' == ch)
                                throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);  // We need to screen out file-less strings before we get here
                            buffer.NM(ch);
                        }
                        continue;
                    case 9: // APOST_RECEIVED
                        if ('\'' == ch) {
                            state = 8;
                            buffer.NM(ch);
                        }
                        else {
                            rc.Label = ExtractValue(buffer, false);
                            state = 10;
                        }
                        break;
                    case 13: // APOST_QUOTED_STRING
                        if ('}' == ch) {
                            state = 14;
                        }
                        else {
                            if ('\0' == ch)
                                throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);  // We need to screen out file-less strings before we get here
                            buffer.NM(ch);
                        }
                        continue;
                    case 15: // APOST_QUOTE
                        // Reached from a '}' at the start of a value. A second '}' opens a braced
                        // value; anything else keeps the single '}' as the first character of an
                        // unquoted value and passes the current character to the state 5 branch
                        // below.
                        if ('}' == ch) {
                            state = 13;
                        }
                        else {
                            buffer.NM('}');
                            state = 5;
                        }
                        break;
                    case 14: // APOST_QUOTE_RECEIVED
                        // A doubled '}' keeps one '}', so k={a}}b} gives a}b.
                        if ('}' == ch) {
                            state = 13;
                            buffer.NM(ch);
                        }
                        else {
                            rc.Label = ExtractValue(buffer, false);
                            state = 10;
                        }
                        break;
                    case 10: // AFTER_VALUE
                        break;
                    case 11: // OPTIONALLY_TERM
                        if (ch != '\0' && !char.IsWhiteSpace(ch)) {
                            throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                        }
                        continue;
                    default:
                        throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                    }
                    // switch closed

                    if (state == 5) {
                        if (separator == ch) {
                            break;
                        }
                        buffer.NM(ch);
                    }
                    else if (state == 4) {
                        // The first non-blank character after '=' picks the kind of value; a
                        // separator or '\0' here leaves the value empty.
                        if ('\'' == ch) {
                            state = 8;
                        }
                        else if ('"' == ch) {
                            state = 6;
                        }
                        else if (allowBraces && '{' == ch) {
                            state = 13;
                        }
                        else if (allowBraces && '}' == ch) {
                            state = 15;
                        }
                        else if (separator == ch || ch == '\0') {
                            break;
                        }
                        else if (char.IsWhiteSpace(ch)) {
                            rc.Label = ""; // a blank value gives ""; a value that follows replaces it
                        }
                        else {
                            state = 5;
                            buffer.NM(ch);
                        }
                    }
                    else if (state == 10 || state == 12) { // AFTER_VALUE
                        // After a closing quote or brace, only whitespace may come before the
                        // separator: k="a" ;x=1 passes, but k="a"b throws.
                        if (char.IsWhiteSpace(ch)) {
                            // consume
                        }
                        else if (separator == ch) {
                            break;
                        }
                        else if (ch == '\0') {
                            state = 11;
                        }
                        else
                            throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                    }
                }
                // while closed
                switch (state) {
                // The final state decides what the pair holds. States 1 and 11 return an entry
                // with nothing set; state 4 returns one with a key but no value read.
                case 1: // NOTHING_PARSED
                case 4: // BEFORE_VALUE
                case 11: // OPTIONALLY_TERM
                    break;  // No token parsed!!!
                case 2: // PARSE_FIRST_LIABLE
                    if (allowQuotedKeys) {
                        rc.Name = TrimKey(buffer);
                        rc.Value = StringUtil.vS(rc.Name);
                        rc.Label = null; // signal no token
                    }
                    else {
                        throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                    }
                    break;
                case 6: // QUOTED_STRING    // screened out earlier
                case 8: // APOST_STRING     // screened out earlier
                case 13: // APOST_QUOTED_STRING
                    throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                case 3: // PARSE_KEY_NAME
                    rc.Name = TrimKey(buffer);
                    rc.Value = StringUtil.vS(rc.Name);
                    if (rc.Value == null || rc.Value.Length <= 0)
                        throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                    break;
                case 5: // UNQUOTED_VALUE
                    // Unquoted values are trimmed at both ends, and one ending in a quote, such as
                    // k=abc", is rejected.
                    rc.Label = ExtractValue(buffer, true);
                    char last = rc.Label.Length > 0 ? rc.Label[rc.Label.Length - 1] : '\0';
                    if ('\'' == last || '"' == last)
                        throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                    break;
                case 7: // QUOTE_RECEIVED
                case 9: // APOST_RECEIVED
                case 10: // AFTER_VALUE
                case 14: // APOST_QUOTE_RECEIVED
                    // Taking the Label here also covers a closing quote or brace that is the last
                    // character of the text.
                    rc.Label = ExtractValue(buffer, false);
                    break;
                case 12:
                    rc.Label = null; // signal no token
                    break;
                default:
                    throw ErrorFactory5.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", position);
                }

                // When the loop stopped on a separator, position steps past it so the next call
                // starts at the next pair. At the end of text, position already equals the length.
                if (separator == ch && position < text.Length)
                    ++position;
            } else
                rc = null;
            return rc;
        }

        /// <summary>
        /// Moves iEnd back from sb.I() past each whitespace character read through sb.A, then
        /// passes 0 and iEnd to StringSlicer.j, so trailing whitespace is dropped from the key.
        /// Leading whitespace never gets in, because state 1 skips it.
        /// </summary>
        private static string TrimKey(SqlBuilder sb) {
            int iEnd = sb.I();
            while (0 < iEnd && char.IsWhiteSpace(sb.A(iEnd - 1))) {
                --iEnd;
            }
            return StringSlicer.j(sb, 0, iEnd);
        }

        /// <summary>
        /// With exorcise true, iBegin moves past leading whitespace and iEnd back past trailing
        /// whitespace, so " abc " gives "abc". iBegin never passes iEnd, so an all-blank value
        /// gives an empty range. With false, the range is taken as is, which keeps spaces inside
        /// quotes.
        /// </summary>
        private static string ExtractValue(SqlBuilder sb, bool exorcise) {
            int iEnd = sb.I();
            int iBegin = 0;
            if (exorcise) {
                while (iBegin < iEnd) {
                    if (!char.IsWhiteSpace(sb.A(iBegin))) {
                        break;
                    }
                    ++iBegin;
                }
                while (iBegin < iEnd && char.IsWhiteSpace(sb.A(iEnd - 1))) {
                    --iEnd;
                }
            }
            return StringSlicer.j(sb, iBegin, iEnd);
        }

        /// <summary>
        /// The key must be non-empty, must not start with the separator or with whitespace, and
        /// must not contain '\0'.
        /// </summary>
        private static bool IsValidKeyName(string name, char v) {
            return name != null && 0 < name.Length && v != name[0] && !char.IsWhiteSpace(name[0]) && -1 == name.IndexOf('\0');
        }
    }
}
