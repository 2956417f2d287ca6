/*
 * Splits a text change record into an operation code and column name/value pairs. SetPayload must
 * run first: it stores the result of TextComparer.s in base.u and resets position.
 * ReadOperationType then matches the leading keyword, returns 0, 1 or 2, and moves position past
 * it, so ParseColumns scans only the remainder and hands each completed name and value to the
 * map's D.
 */
using System;

namespace GoogleDrive.Metadata {
    internal class TestDecodingParser : ChangeParserBase {
        private int limit;
        /**
         * Position in the text which has been parsed up to
         */
        private int position;

        internal TestDecodingParser(int c) {
            limit = c;
        }

        internal override void SetPayload(string c) {
            // Position goes back to 0 so a ParseColumns call made without ReadOperationType scans
            // from the start, not from an offset left by an earlier payload.
            base.u = TextComparer.s(c, limit);
            this.position = 0;
        }

        /**
         * Determines the type of the change (INSERT, UPDATE or DELETE).
         */
        internal override int ReadOperationType() {
            /* Look for "INSERT:" */
            string c = "INSERT: ";
            /* Look for "UPDATE:" */
            string e = "UPDATE: ";
            /* Look for "DELETE:" */
            string g = "DELETE: ";

            // Prefixes are matched with their trailing space, so "INSERT:x" matches none and
            // throws; each prefix is 8 characters long, so a match always leaves position at 8.
            int h;
            bool i = !base.u.StartsWith(c);
            if (!i) {
                this.position = c.Length;
                h = 0;
            } else {
                i = !base.u.StartsWith(e);
                if (!i) {
                    this.position = e.Length;
                    h = 1;
                } else {
                    i = !base.u.StartsWith(g);
                    if (!i) {
                        this.position = e.Length;
                        h = 2;
                    } else {
                        throw new System.Exception("Unknown operation type, data: " + base.u);
                    }
                }
            }
            return h;
        }

        /**
         * Reads the column name/value pairs. A name and its value are separated
         * by a colon and each pair is separated by a space.
         */
        internal override void ParseColumns(NameValueMap<string, string> c) {
            bool inSingleQuote = false;
            bool inDoubleQuote = false;
            bool inBrackets = false;
            CharBuffer name = null;
            CharBuffer value = null;
            /* true if reading column name, false if reading value */
            bool readingName = true;

            // Example: "id[integer]:1 name[text]:'a b'" gives id with "1" at the first space and
            // name with "a b" at the end, since bracketed text is dropped while reading a name and
            // the quoted space is kept.
            for (int index = this.position; index < base.u.Length + 1; index++) {
                /* Past the end of the text a space closes the last pair */
                char current = index < base.u.Length ? base.u[index] : ' ';

                /* Inside quotes the control characters are kept as regular
                 * characters until the matching quote is found */
                if (current == '\'') {
                    // A quote opens or closes its own quoted run and is never kept itself; inside
                    // the other kind of quotes it is kept as text unless brackets are open.
                    if (!inDoubleQuote) {
                        inSingleQuote = !inSingleQuote;
                    } else if (!inBrackets) {
                        AppendChar(readingName, current, ref name, ref value);
                    }
                } else if (current == '"') {
                    if (!inSingleQuote) {
                        inDoubleQuote = !inDoubleQuote;
                    } else if (!inBrackets) {
                        AppendChar(readingName, current, ref name, ref value);
                    }
                } else if (current == '[') {
                    if (!(inDoubleQuote || inSingleQuote)) {
                        inBrackets = true;
                    } else {
                        AppendChar(readingName, current, ref name, ref value);
                    }
                } else if (current == ']') {
                    if (!(inDoubleQuote || inSingleQuote)) {
                        inBrackets = false;
                    } else {
                        AppendChar(readingName, current, ref name, ref value);
                    }
                } else if (current == ' ') {
                    // A name with no value is stored with an empty string, a value with no name is
                    // discarded, and an empty remainder stores nothing.
                    if (!(inDoubleQuote || inSingleQuote || inBrackets)) {
                        if (name != null) {
                            c.D(name.ToString(), value != null ? value.ToString() : string.Empty);
                        }
                        name = null;
                        value = null;
                        readingName = true;
                    } else if (!inBrackets) {
                        AppendChar(readingName, current, ref name, ref value);
                    }
                } else if (current == ':') {
                    // Only the first unquoted colon switches to the value; later ones are dropped,
                    // so "a:b:c" gives name "a" and value "bc".
                    if (!(inDoubleQuote || inSingleQuote || inBrackets)) {
                        //Move onto reading the value
                        readingName = false;
                    } else if (!inBrackets) {
                        AppendChar(readingName, current, ref name, ref value);
                    }
                } else if (readingName) {
                    // Plain characters inside brackets are dropped from names but kept in values,
                    // while spaces and colons inside brackets are always dropped.
                    if (!inBrackets) {
                        if (name == null) {
                            name = new CharBuffer();
                        }
                        name.da(current);
                    }
                } else {
                    if (value == null) {
                        value = new CharBuffer();
                    }
                    value.da(current);
                }
            }
        }

        /// <summary>
        /// Buffers are created on first use, so a side that never receives a character stays null;
        /// ref lets the new buffer reach ParseColumns' locals.
        /// </summary>
        private static void AppendChar(bool toName, char character, ref CharBuffer name, ref CharBuffer value) {
            if (toName) {
                if (name == null) {
                    name = new CharBuffer();
                }
                name.da(character);
            } else {
                if (value == null) {
                    value = new CharBuffer();
                }
                value.da(character);
            }
        }
    }
}
