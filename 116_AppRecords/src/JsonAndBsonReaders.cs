/*
 * Reads two encodings of record data: a character-by-character state machine turns relaxed JSON
 * text into a MarkupNode tree, and a byte-level state machine reads BSON documents that arrive in
 * arbitrary chunks. The relaxed JSON can contain unquoted keys, single quotes, regex literals and
 * function-style values such as ObjectId(...) or ISODate(...). The BSON reader reports each
 * element as start, value and end calls on a BsonEventHandler. The JSON parser handles a nested
 * object or array by running a fresh parser over the same text from the current position, then
 * jumping past what that child consumed. The BSON reader keeps the bytes it could not yet use in a
 * pending buffer, so the next Read call with the following chunk continues where the last one
 * stopped. Shared helpers turn date strings and timestamps into numbers, format millisecond counts
 * as dates, and map error keys to message text.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Globalization;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;


namespace App.Records
{
    /// <summary>
    /// Parses the outermost bracketed object or array it meets. ParseAt feeds characters one at a
    /// time to ProcessChar, and the parseState field decides what each character means. Key and
    /// value text builds up in buffer and is only classified into nodes by CreateNode once a ',' or
    /// closing bracket ends it. Each nested value gets its own instance, so fields such as
    /// quoteChar, parenDepth, escaped and regexState always describe only the innermost open
    /// bracket.
    /// </summary>
    internal sealed class JsonMarkupParser
    {
        private string text;
        /// <summary>
        /// Option bits given to the constructor; they are handed unchanged to every child parser
        /// and to CreateNode.
        /// </summary>
        private int flags;
        /// <summary>
        /// Current state of the character machine. 101 waits for the opening bracket, 201 to 302
        /// read an object key and its colon, 401 and 402 read a property value, and 501 and 502
        /// read an array item. 102 means a closing bracket was seen, and it stops ParseAt.
        /// </summary>
        private int parseState;
        /// <summary>
        /// The quote character that opened the current string, or '\0' outside quotes. Only the
        /// same character closes the string, so a ' inside a "..." value is plain text.
        /// </summary>
        private char quoteChar;
        /// <summary>
        /// Number of '(' minus number of ')' seen outside quotes in the current value. A ',' or
        /// closing bracket only ends the value while this is 0.
        /// </summary>
        private int parenDepth;
        /// <summary>
        /// 0 when no regex literal is open, 1 for the '/' that begins a property value, and 2 while
        /// inside the literal until the next unescaped '/'.
        /// </summary>
        private int regexState;
        /// <summary>
        /// True when the previous character was a backslash that was not itself escaped, inside a
        /// quoted value or a regex literal. It stops the next quote or '/' from closing.
        /// </summary>
        private bool escaped;
        /// <summary>
        /// Set by BeginObject or BeginArray when the first bracket is read, and stays null if the
        /// text contains neither '{' nor '['. Items and properties are attached under it.
        /// </summary>
        private MarkupNode root;
        /// <summary>
        /// Index of the character being consumed. ParseNestedValue moves it forward over the text a
        /// child parser already read.
        /// </summary>
        private int position;
        /// <summary>
        /// Collects the characters of the key or value being read. It is null until the first
        /// TakeBuffer, and every state that starts a key or value calls TakeBuffer before anything
        /// is appended.
        /// </summary>
        private TextAccumulator buffer;
        /// <summary>
        /// Key text taken when the key ends, kept until the value after the colon ends.
        /// </summary>
        private string currentKey;
        /// <summary>
        /// Node from a nested object or array, held until the ',' or closing bracket that ends the
        /// value. While it is set, it is used instead of the buffered text, so whitespace after the
        /// nested value is ignored.
        /// </summary>
        private object pendingValue;

        public JsonMarkupParser(int options)
        {
            flags = options;
        }

        /// <summary>
        /// Returns the tree built so far. After a full parse this is the node for the outermost
        /// bracket found, or null if there was none.
        /// </summary>
        public MarkupNode GetRoot()
        {
            MarkupNode result = root;
            return result;
        }

        /// <summary>
        /// After ParseAt this is the index just past the closing bracket, because the loop still
        /// increments after the character that set state 102. It is the text length when the text
        /// ended first. ParseNestedValue relies on this value.
        /// </summary>
        public int GetPosition()
        {
            int result = position;
            return result;
        }

        public void Parse(string json)
        {
            ParseAt(json, 0);
        }

        /// <summary>
        /// Starts at start and stops at the closing bracket of the first opening one, leaving the
        /// rest of json unread. Text before the first '{' or '[' is skipped. Nested brackets do not
        /// end this loop, because child parsers consume their characters and move position past
        /// them.
        /// </summary>
        public void ParseAt(string json, int start)
        {
            parseState = 101;
            this.text = json;
            int length = json.Length;
            position = start;
            while (parseState != 102 && position < length)
            {
                ConsumeChar(json[position]);
                position++;
            }
        }

        /// <summary>
        /// Runs one character through the state machine without moving position; ParseAt is the
        /// caller that advances it.
        /// </summary>
        protected internal void ConsumeChar(char ch)
        {
            ProcessChar(ch);
        }

        /// <summary>
        /// Handles one character for the current state. States that only decide where a key or
        /// value begins set fallThrough, so the next state processes the same character again
        /// within the same call. In {a:1}, for example, 201 sees 'a', switches to 202, and 202 then
        /// appends the 'a' as the first key character.
        /// </summary>
        private void ProcessChar(char ch)
        {
            bool[] nested;
            object value;
            bool fallThrough;
            do
            {
                fallThrough = false;
                switch (parseState)
                {
                    // Any character other than whitespace, '{' or '[' is ignored here, so a prefix
                    // such as x = before the bracket has no effect.
                    case 101:
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        if (ch == '{')
                        {
                            parseState = 201;
                            this.BeginObject();
                        }
                        else if (ch == '[')
                        {
                            parseState = 501;
                            this.BeginArray();
                        }
                        break;

                    // Start of an array item, reached first and again after each ','. Whitespace
                    // before the item is dropped, and the buffer is cleared before the first real
                    // character is reprocessed in 502.
                    case 501:
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        parseState = 502;
                        this.TakeBuffer();
                        fallThrough = true;
                        break;

                    case 502:
                        // nested is an out flag from ParseNestedValue. When a '{' or '[' appears
                        // outside quotes, the child parser has already read the whole nested
                        // value, so this character needs no further handling.
                        nested = new bool[] { false };
                        bool inQuoteItem = this.quoteChar != '\0';
                        value = null;
                        if (!inQuoteItem)
                        {
                            value = this.ParseNestedValue(ch, nested);
                        }
                        if (nested[0])
                        {
                            this.pendingValue = value;
                            break;
                        }
                        // Parentheses are counted so that a comma inside a call such as BinData(0,
                        // "...") does not end the item. Inside a quoted string, brackets, commas
                        // and parentheses are plain text.
                        if (IsQuote(ch) && !this.escaped)
                        {
                            if (this.quoteChar == '\0')
                            {
                                this.quoteChar = ch;
                            }
                            else if (this.quoteChar == ch)
                            {
                                this.quoteChar = '\0';
                            }
                        }
                        else if (ch == '(' && !inQuoteItem)
                        {
                            this.parenDepth++;
                        }
                        else if (ch == ')' && !inQuoteItem)
                        {
                            this.parenDepth--;
                        }
                        // Computed from the quote state at the start of this character, so the
                        // opening quote never counts as escaped. Trace for the value "a\"b": the
                        // backslash sets escaped, the following quote neither closes the string
                        // nor stays escaped, and only the last quote closes it.
                        this.escaped = inQuoteItem && !this.escaped && ch == '\\';
                        if (ch == ',' && this.parenDepth == 0 && !inQuoteItem)
                        {
                            parseState = 501;
                            // A ',' ends the item. A nested node in pendingValue is used instead
                            // of the buffered text, which in [{...} , 2] is only the space after
                            // the child.
                            this.AddArrayItem((this.pendingValue == null) ? this.TakeBuffer() : this.pendingValue);
                            this.pendingValue = null;
                        }
                        else if (ch == ']' && this.parenDepth == 0 && !inQuoteItem)
                        {
                            // A ']' ends this parser even if the root was opened with '{', because
                            // no check is made against the opening bracket. An empty buffer adds no
                            // item, so "[]" stays empty.
                            parseState = 102;
                            object item = (this.pendingValue == null) ? this.TakeBuffer() : this.pendingValue;
                            if (this.pendingValue != null || ((string)item).Trim().Length > 0)
                            {
                                this.AddArrayItem(item);
                            }
                            this.pendingValue = null;
                        }
                        else
                        {
                            // Every other character, including quotes and parentheses, stays in
                            // the item text; CreateNode removes the outer quotes later.
                            this.Append(ch);
                        }
                        break;

                    // Start of an object key or the end of the object. A quote opens a quoted key.
                    // A '}' here ends an empty object or one with a trailing comma, as in
                    // {"a":1,}. Any other character starts an unquoted key and is reprocessed by
                    // 202.
                    case 201:
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        if (IsQuote(ch))
                        {
                            parseState = 202;
                            this.quoteChar = ch;
                            this.TakeBuffer();
                            break;
                        }
                        if (ch == '}')
                        {
                            parseState = 102;
                            break;
                        }
                        parseState = 202;
                        this.quoteChar = '\0';
                        this.TakeBuffer();
                        fallThrough = true;
                        break;

                    // Inside a quoted key only the same quote closes it, and a colon is kept as
                    // text. In an unquoted key the colon ends the key and is passed on to 302.
                    // Spaces in an unquoted key, as in { name : 1}, are trimmed later by
                    // AddProperty.
                    case 202:
                        if (IsQuote(ch) && ch == this.quoteChar)
                        {
                            this.currentKey = this.TakeBuffer();
                            parseState = 302;
                            this.quoteChar = '\0';
                        }
                        else if (IsColon(ch) && this.quoteChar == '\0')
                        {
                            this.currentKey = this.TakeBuffer();
                            parseState = 302;
                            fallThrough = true;
                        }
                        else
                        {
                            this.Append(ch);
                        }
                        break;

                    // Whitespace may sit between the key and the colon. Anything else throws
                    // through Fail, for example the 1 in {"a" 1}.
                    case 302:
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        if (IsColon(ch))
                        {
                            parseState = 401;
                        }
                        else
                        {
                            this.Fail("Expects a colon.");
                        }
                        break;

                    // Start of a property value. A leading '/' marks a regex literal, whose
                    // characters 402 copies verbatim so that commas, quotes and braces inside it
                    // do not end the value.
                    case 401:
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        if (ch == '/')
                        {
                            this.regexState = 1;
                        }
                        parseState = 402;
                        this.TakeBuffer();
                        fallThrough = true;
                        break;

                    // Outside a regex this follows the same rules as array items in 502, but a ','
                    // returns to key reading in 201 and a '}' finishes the object. A ']' does not
                    // end anything here and is kept as text.
                    case 402:
                        if (this.regexState == 0)
                        {
                            nested = new bool[] { false };
                            bool inQuote = this.quoteChar != '\0';
                            value = null;
                            if (!inQuote)
                            {
                                value = this.ParseNestedValue(ch, nested);
                            }
                            if (nested[0])
                            {
                                this.pendingValue = value;
                                break;
                            }
                            if (IsQuote(ch) && !this.escaped)
                            {
                                if (this.quoteChar == '\0')
                                {
                                    this.quoteChar = ch;
                                }
                                else if (this.quoteChar == ch)
                                {
                                    this.quoteChar = '\0';
                                }
                            }
                            else if (ch == '(' && !inQuote)
                            {
                                this.parenDepth++;
                            }
                            else if (ch == ')' && !inQuote)
                            {
                                this.parenDepth--;
                            }
                            this.escaped = inQuote && !this.escaped && ch == '\\';
                            if (ch == ',' && this.parenDepth == 0 && !inQuote)
                            {
                                parseState = 201;
                                this.AddProperty(this.currentKey, (this.pendingValue == null) ? this.TakeBuffer() : this.pendingValue);
                                this.pendingValue = null;
                            }
                            else if (ch == '}' && this.parenDepth == 0 && !inQuote)
                            {
                                parseState = 102;
                                this.AddProperty(this.currentKey, (this.pendingValue == null) ? this.TakeBuffer() : this.pendingValue);
                                this.pendingValue = null;
                            }
                            else
                            {
                                this.Append(ch);
                            }
                            break;
                        }
                        // Regex branch. Trace for /a\/b/i: the first '/' moves regexState from 1
                        // to 2, and the backslash sets escaped so the next '/' stays in the
                        // literal. The last '/' sets regexState to 0, and 'i' and the following
                        // ',' go through the normal branch above. CreateNode then receives
                        // /a\/b/i, which matches none of its earlier checks and reaches its final
                        // branch.
                        this.Append(ch);
                        if (this.regexState == 2)
                        {
                            if (!this.escaped && ch == '/')
                            {
                                this.regexState = 0;
                            }
                            if (ch == '\\')
                            {
                                this.escaped = !this.escaped;
                            }
                            else
                            {
                                this.escaped = false;
                            }
                        }
                        if (this.regexState == 1)
                        {
                            this.regexState = 2;
                        }
                        break;
                }
            }
            while (fallThrough);
        }

        /// <summary>
        /// When ch opens an object or array, a child parser reads it from the same text starting at
        /// this character. position is then set to one before the child's end, so the caller's loop
        /// increment lands just after the closing bracket. For {"a":{"b":1},"c":2} the child starts
        /// at index 5 and stops with position 12; the parent is set to 11 and resumes at the ',' at
        /// index 12. Text already buffered for the value is discarded.
        /// </summary>
        protected internal object ParseNestedValue(char ch, bool[] nested)
        {
            JsonMarkupParser child;
            MarkupNode node;
            object result;
            if ((ch == '{') || (ch == '['))
            {
                this.TakeBuffer();
                child = new JsonMarkupParser(this.flags);
                child.ParseAt(this.text, this.position);
                this.position = child.GetPosition() - 1;
                nested[0] = true;
                node = child.GetRoot();
                if (ch == '{')
                {
                    node.I = 3;
                }
                else
                {
                    node.I = 4;
                }
                result = node;
            }
            else
            {
                nested[0] = false;
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Throws, so the parse stops at the first structural error. The message is the given text
        /// after a fixed prefix.
        /// </summary>
        private void Fail(string message)
        {
            throw new ParseException("Invalid JSON markup. " + message);
        }

        private void BeginObject()
        {
            // Replaces root; this is reached only from state 101, which it leaves at once, so it
            // runs at most once per parser.
            this.root = new MarkupNode();
            this.root.I = 3;
        }

        private void BeginArray()
        {
            this.root = new MarkupNode();
            this.root.I = 4;
        }

        /// <summary>
        /// Names the item from root.r.C() converted to text. It then sets the node's e to root and
        /// adds the node to root.r, the same two steps AddProperty uses.
        /// </summary>
        private void AddArrayItem(object value)
        {
            string key = string.Concat(new object[] { this.root.r.C() });
            MarkupNode node = CreateNode(key, value, this.flags);
            node.e = this.root;
            this.root.r.Add(node);
        }

        /// <summary>
        /// Classifies raw value text in a fixed order: quoted, function call, null, boolean, int,
        /// long, double, then anything else. Examples: 'x' loses its quotes; NumberLong(5) takes
        /// the function branch; 42 fits int; 3000000000 overflows int but fits long; 1e3 fails both
        /// integer parses and is taken by double; abc falls to the last branch. A MarkupNode from a
        /// nested parse is only renamed.
        /// </summary>
        private static MarkupNode CreateNode(string name, object value, int options)
        {
            MarkupNode node;
            if (value is MarkupNode)
            {
                node = (MarkupNode)value;
                node.B = name;
                return node;
            }

            node = new MarkupNode();
            node.B = name;
            string trimmed = ((string)value).Trim();
            if (ParserHelpers.IsQuoted(trimmed))
            {
                node.I = 2;
                node.A = ParserHelpers.Unquote(trimmed);
                return node;
            }

            // An unknown function name throws instead of falling back to plain text, so abc(1) is
            // rejected. a(1) is never treated as a function, because TrySplitFunction needs the
            // '(' at index 2 or later.
            string[] parts = new string[2];
            if (ParserHelpers.TrySplitFunction(trimmed, parts))
            {
                string function = parts[0];
                string argument = parts[1];
                if (function.Equals(ObjectIdMarker))
                {
                    node.I = 7;
                    node.A = argument;
                }
                else if (function.Equals(IsoDateMarker))
                {
                    // The ISODate argument becomes a millisecond count from the Unix epoch, stored
                    // as decimal text.
                    node.I = 9;
                    node.A = string.Concat(new object[] { BsonDateTimeHelper.ToUnixMilliseconds(argument) });
                }
                else if (function.Equals(TimestampMarker))
                {
                    // Timestamp(seconds, increment) packs both numbers into one long; see
                    // ParseTimestamp for the layout.
                    node.I = 17;
                    node.A = string.Concat(new object[] { BsonDateTimeHelper.ParseTimestamp(argument) });
                }
                else if (function.Equals(NumberIntMarker))
                {
                    node.I = 16;
                    node.A = argument;
                }
                else if (function.Equals(NumberLongMarker))
                {
                    node.I = 18;
                    node.A = argument;
                }
                else if (function.Equals(BinDataMarker))
                {
                    node.I = 5;
                    // The argument is split on ','. The first part must parse as an int, or
                    // int.Parse throws. The second part is trimmed, one pair of outer quotes is
                    // removed, and the result is stored.
                    string[] binParts = StringHelper.p(argument, ",");
                    int.Parse(binParts[0]);
                    string data = binParts[1].Trim();
                    node.A = ParserHelpers.Unquote(data);
                }
                else
                {
                    throw new ParseException("The function is not defined.'" + function + "'");
                }
                return node;
            }

            // These literal checks use the trimmed value, so " null " with surrounding spaces
            // still becomes a null node.
            if (trimmed.Equals(NullLiteral))
            {
                node.I = 10;
                node.A = NullLiteral;
                return node;
            }

            // Matching is exact, so True or FALSE pass through to the number parses and end in the
            // last branch.
            if (trimmed.Equals(TrueLiteral) || trimmed.Equals(FalseLiteral))
            {
                node.I = 8;
                node.A = trimmed;
                return node;
            }

            // Each numeric parse runs on the untrimmed text. int.Parse, long.Parse and
            // double.Parse accept leading and trailing whitespace by default, so " 7 " still
            // counts as an int and is stored with its spaces.
            bool parsed = false;
            try
            {
                int.Parse((string)value);
                node.A = (string)value;
                node.I = 16;
                parsed = true;
            }
            catch (Exception)
            {
            }
            try
            {
                if (!parsed)
                {
                    long.Parse((string)value);
                    node.A = (string)value;
                    node.I = 18;
                    parsed = true;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (!parsed)
                {
                    // Invariant culture makes '.' the decimal separator regardless of the current
                    // culture, so 1.5 parses the same on every machine.
                    double.Parse((string)value, CultureInfo.InvariantCulture.NumberFormat);
                    node.I = 1;
                    node.A = (string)value;
                    parsed = true;
                }
            }
            catch (Exception)
            {
            }
            if (!parsed)
            {
                node.I = 2;
                node.A = (string)value;
            }
            return node;
        }

        /// <summary>
        /// Keys are trimmed. A key that is null or empty after trimming drops the whole property
        /// without an error, so {"":1} yields an object with no children.
        /// </summary>
        private void AddProperty(string key, object value)
        {
            MarkupNode node;
            key = (key == null) ? "" : key.Trim();
            if (key.Length > 0)
            {
                node = CreateNode(key, value, this.flags);
                node.e = this.root;
                this.root.r.Add(node);
            }
        }

        private void Append(char ch)
        {
            this.buffer.uq(ch);
        }

        /// <summary>
        /// Returns the collected text and starts a fresh buffer. The very first call returns null
        /// because no buffer exists yet.
        /// </summary>
        private string TakeBuffer()
        {
            string result = null;
            if (this.buffer != null)
            {
                result = this.buffer.ToString();
            }
            this.buffer = new TextAccumulator();
            return result;
        }

        private static bool IsColon(char ch)
        {
            return (ch == ':');
        }

        private static bool IsWhitespace(char ch)
        {
            return ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r' || ch == '\f';
        }

        private static bool IsSingleQuote(char ch)
        {
            return (ch == '\'');
        }

        private static bool IsDoubleQuote(char ch)
        {
            return (ch == '"');
        }

        private static bool IsQuote(char ch)
        {
            return (IsSingleQuote(ch) || IsDoubleQuote(ch));
        }

        /// <summary>
        /// CreateNode compares these with Equals, so function names and literals must match
        /// exactly, including case.
        /// </summary>
        public static string ObjectIdMarker = "ObjectId";
        public static string IsoDateMarker = "ISODate";
        public static string TimestampMarker = "Timestamp";
        public static string NumberLongMarker = "NumberLong";
        public static string NumberIntMarker = "NumberInt";
        public static string BinDataMarker = "BinData";
        public static string NullLiteral = "null";
        public static string UndefinedLiteral = "UNDEFINED";
        public static string TrueLiteral = "true";
        public static string FalseLiteral = "false";

        internal static class ParserHelpers
        {
            /// <summary>
            /// True only for text of at least two characters that starts and ends with the same
            /// quote character. Two quotes alone count; a single quote does not.
            /// </summary>
            public static bool IsQuoted(string value)
            {
                char first, last;
                bool result;
                if (value != null && value.Length >= 2)
                {
                    first = value[0];
                    last = value[value.Length - 1];
                    result = ((first == '\'' || first == '"') && first == last);
                }
                else
                {
                    result = false;
                }
                return result;
            }

            public static string Unquote(string value)
            {
                string result;
                if (IsQuoted(value))
                {
                    result = StringHelper.e(value, 1, value.Length - 1);
                }
                else
                {
                    result = value;
                }
                return result;
            }

            /// <summary>
            /// Needs the first '(' at index 2 or later and a ')' after it. The last ')' is used, so
            /// nested parentheses stay in the argument. A matching pair of ' or " at both ends of
            /// the trimmed argument is removed once. parts must have room for two entries.
            /// </summary>
            public static bool TrySplitFunction(string value, string[] parts)
            {
                int open, close;
                string argument;
                char first, last;
                if (value != null)
                {
                    open = value.IndexOf("(");
                    close = value.LastIndexOf(")");
                    if (open > 1 && open < close)
                    {
                        parts[0] = StringHelper.e(value, 0, open).Trim();
                        argument = StringHelper.e(value, open + 1, close).Trim();
                        first = argument[0];
                        last = argument[argument.Length - 1];
                        if (first == last && (first == '\'' || last == '"'))
                        {
                            argument = StringHelper.e(argument, 1, argument.Length - 1);
                        }
                        parts[1] = argument;
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Holds the message text for each error key, all registered in the constructor.
    /// </summary>
    internal class ErrorMessages : ResourceBase
    {
        private KeyedMap<string, string> messages = null;

        /// <summary>
        /// Each entry pairs a key with identical text, so for the matching culture Localize returns
        /// the same words as the key.
        /// </summary>
        protected internal ErrorMessages()
        {
            this.messages = new KeyedMap<string, string>();
            this.messages.r("Invalid JSON markup.", "Invalid JSON markup.");
            this.messages.r("Expects a colon.", "Expects a colon.");
            this.messages.r("Expects a quote.", "Expects a quote.");
            this.messages.r("The function is not defined.", "The function is not defined.");
            this.messages.r("The BSON message is invalid.", "The BSON message is invalid.");
            this.messages.r("The element name can't be empty.", "The element name can't be empty.");
            this.messages.r("The element is not supported.", "The element is not supported.");
            this.messages.r("The element is Deprecated.", "The element is Deprecated.");
            this.messages.r("'{0}' is invalid value for type '{1}'.", "'{0}' is invalid value for type '{1}'.");
            this.messages.r("The key can't be empty.", "The key can't be empty.");
            this.messages.r("The type is not supported. ({0})", "The type is not supported. ({0})");
            this.messages.r("The types do not match. ", "The types do not match. ");
            this.messages.r("The element doesn't exist. ", "The element doesn't exist. ");
            this.messages.r("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            this.messages.r("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            this.messages.r("The index is out of range.", "The index is out of range.");
            this.messages.r("The object type is not supported.", "The object type is not supported.");
        }

        /// <summary>
        /// Looks the key up only when culture equals ErrorFactory.ahv. For any other culture, or a
        /// key with no entry, the key itself is returned. culture must not be null, since Equals is
        /// called on it.
        /// </summary>
        public string Localize(string culture, string key)
        {
            string result = key;
            string localized;
            if (culture.Equals(ErrorFactory.ahv))
            {
                localized = this.messages.N(key);
                if (localized != null)
                {
                    result = localized;
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the shared Instance together with culture, key and args to ErrorFactory.u and
        /// returns the LocalizedError it gives back.
        /// </summary>
        public static LocalizedError CreateException(string culture, string key, params object[] args)
        {
            LocalizedError error = ErrorFactory.u(Instance, culture, key, args);
            return error;
        }

        /// <summary>
        /// Created once when the type is initialized and shared by every CreateException call.
        /// </summary>
        public static ErrorMessages Instance = new ErrorMessages();
    }

    /// <summary>
    /// Reads a stream of BSON documents incrementally. Read hands each chunk to ReadNext, which
    /// advances one step per call and fires the On... callbacks. Value states are numbered 0x1000
    /// plus the BSON type byte, alongside a few control states. Reads drain pendingBuffer, the
    /// bytes left from earlier chunks, before moving on to input. When a step lacks bytes it
    /// returns false without consuming anything, and SaveRemainder keeps the unread bytes for the
    /// next call.
    /// </summary>
    internal class BsonStreamReader
    {
        protected internal byte[] input;
        protected internal int inputStart;
        /// <summary>
        /// Inclusive end of the current chunk. count bytes at offset end at offset + count - 1, and
        /// a count of 0 leaves no bytes available.
        /// </summary>
        protected internal int inputEnd;
        protected internal int inputPosition;
        /// <summary>
        /// Unread bytes carried over from earlier Read calls, consumed from pendingPosition before
        /// any byte of input.
        /// </summary>
        protected internal byte[] pendingBuffer;
        protected internal int pendingPosition;
        /// <summary>
        /// Step to run next: 1 begins a top-level document, 3 reads the next type byte, 4 reads an
        /// element name, and 2 closes a top-level document. 0x1000 plus a type byte reads that
        /// type's value; for example 0x1000 + 16 = 4112 reads a 32-bit integer.
        /// </summary>
        protected internal int state;
        private BsonEventHandler handler;
        /// <summary>
        /// Open documents and arrays. Root stands for the top-level document and sits at the
        /// bottom.
        /// </summary>
        private ElementStack stack;
        private ElementState current;
        /// <summary>
        /// Holds the first zero-terminated string of a regex element until the second one has been
        /// read.
        /// </summary>
        private string[] regexParts = new string[2];

        public BsonStreamReader(BsonEventHandler eventHandler)
        {
            handler = eventHandler;
            pendingBuffer = new byte[0];
            pendingPosition = 0;
            state = 1;
            stack = new ElementStack();
            current = new ElementState();
        }

        /// <summary>
        /// data may end in the middle of an element; the unread tail is saved and joined with the
        /// next call's bytes. If a 4-byte length arrives as 2 bytes in one chunk and 2 in the next,
        /// the first call stops at HasBytes(4) and saves 2 bytes. The second call reads those 2
        /// from pendingBuffer followed by 2 from input.
        /// </summary>
        public void Read(byte[] data, int offset, int count)
        {
            this.input = data;
            this.inputStart = offset;
            this.inputEnd = (offset + count) - 1;
            this.inputPosition = offset;
            bool more;
            do
            {
                more = this.ReadNext();
            }
            while (more);
            this.SaveRemainder();
        }

        /// <summary>
        /// Subtype is written only by the binary value step. -1 is returned only when current is
        /// null.
        /// </summary>
        public int GetSubtype()
        {
            int result;
            if (current != null)
            {
                result = current.Subtype;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Type byte of the element being read. 3 is returned when current is null, the same value
        /// given to a top-level document.
        /// </summary>
        public int GetCurrentType()
        {
            int result;
            if (current != null)
            {
                result = current.Type;
            }
            else
            {
                result = 3;
            }
            return result;
        }

        /// <summary>
        /// Forwards the value text to handler.tJ when a handler was given; null is passed for types
        /// that carry no value. The method is virtual, so a subclass can take values without a
        /// handler.
        /// </summary>
        protected internal virtual void OnValue(string value)
        {
            if (handler != null)
            {
                handler.tJ(value);
            }
        }

        /// <summary>
        /// Called with null when a top-level document closes, and with the element name otherwise.
        /// </summary>
        protected internal virtual void OnElementEnd(string name)
        {
            if (handler != null)
            {
                handler.tu(name);
            }
        }

        protected internal virtual void OnSpecialElement(int type, string value)
        {
            if (handler != null)
            {
                handler.WI(type, value);
            }
        }

        /// <summary>
        /// Called with a null name and type 3 when a top-level document begins, and with the name
        /// and type byte of each element.
        /// </summary>
        protected internal virtual void OnElementStart(string name, int type)
        {
            if (handler != null)
            {
                handler.WO(name, type);
            }
        }

        /// <summary>
        /// Runs states until one either completes a step and returns true, or lacks bytes and
        /// returns false. Only states 1 and 3 pass straight on through continue. Steps that read a
        /// length before checking the body restore inputPosition and pendingPosition, so the length
        /// is read again once more bytes arrive.
        /// </summary>
        private bool ReadNext()
        {
            int savedPosition;
            int savedPending;
            int length;
            string value;
            while (true)
            {
                switch (state)
                {
                    case 1:
                        // Only one byte is needed here. Because state moves to 4099 before the
                        // 4-byte length is checked, a document start is reported once even if its
                        // length arrives in a later chunk.
                        if (!HasBytes(1))
                        {
                            return false;
                        }
                        current.Type = 3;
                        OnElementStart(null, 3);
                        state = 4099;
                        continue;
                    // Reads the int32 length that opens a document or array; for a nested one it
                    // follows the element name read in state 4.
                    case 4099:
                    case 4100:
                        if (!HasBytes(4))
                        {
                            return false;
                        }
                        current.Length = ReadInt32();
                        state = 3;
                        return true;
                    case 3:
                        {
                            if (!HasBytes(1))
                            {
                                return false;
                            }
                            // A nonzero type byte starts an element whose name follows. The byte
                            // is unsigned, so 0xFF also counts and leads to state 4351. A zero
                            // byte ends the innermost open document or array.
                            byte type = ReadByte();
                            if (type > 0)
                            {
                                current.Name = null;
                                current.Length = -1;
                                current.Type = type;
                                state = 4;
                                return true;
                            }
                            // Popping Root means the top-level document just ended. State 2
                            // reports that and pushes Root back, so the next document in the
                            // stream starts from the same stack.
                            current = stack.Pop();
                            if ((object)current == (object)stack.Root)
                            {
                                state = 2;
                                continue;
                            }
                            OnElementEnd(current.Name);
                            state = 3;
                            return true;
                        }
                    case 2:
                        OnElementEnd(null);
                        current = new ElementState();
                        stack.Push(stack.Root);
                        state = 1;
                        return true;
                    case 4:
                        // The name is a zero-terminated string, and its full length including the
                        // terminator is found before anything is read. If the terminator has not
                        // arrived, nothing is consumed and the step waits for more data.
                        savedPosition = this.inputPosition;
                        savedPending = pendingPosition;
                        length = FindCStringLength();
                        if (length == -1 || !HasBytes(length))
                        {
                            this.inputPosition = savedPosition;
                            pendingPosition = savedPending;
                            return false;
                        }
                        current.Name = ReadString(length);
                        OnElementStart(current.Name, current.Type);
                        // Value states are 0x1000 plus the type byte, so type 2 becomes 4098.
                        // Documents and arrays push a child with the same name, so the matching
                        // zero byte later reports this name as the end.
                        state = 0x1000 + current.Type;
                        if (state == 4099 || state == 4100)
                        {
                            ElementState child = new ElementState();
                            child.Name = current.Name;
                            child.Type = current.Type;
                            stack.Push(child);
                        }
                        return true;
                    // Twelve bytes are handed to ReadObjectId and its text is reported.
                    case 4103:
                        if (!HasBytes(12))
                        {
                            return false;
                        }
                        value = ReadObjectId();
                        OnValue(value);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    // Types 2, 13 and 14 share one layout: an int32 length that counts the
                    // terminating zero byte, then that many bytes. A length below 1 cannot hold
                    // the terminator and is rejected.
                    case 4098:
                    case 4109:
                    case 4110:
                        if (!HasBytes(4))
                        {
                            return false;
                        }
                        savedPosition = this.inputPosition;
                        savedPending = pendingPosition;
                        length = this.ReadInt32();
                        if (length < 1)
                        {
                            throw new ParseException("The BSON message is invalid.");
                        }
                        if (!HasBytes(length))
                        {
                            this.inputPosition = savedPosition;
                            pendingPosition = savedPending;
                            return false;
                        }
                        value = ReadString(length);
                        OnValue(value);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    case 69631:
                        length = FindCStringLength();
                        if (length == -1 || !HasBytes(length))
                        {
                            return false;
                        }
                        value = ReadString(length);
                        OnValue(value);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    // Layout is an int32 length, a subtype byte, then length bytes. The length
                    // does not count the subtype, so the 5 header bytes are checked first and the
                    // body after them. Subtype 4 is converted with ByteConverter.kB; every other
                    // subtype goes to kg with the ISO-8859-1 name.
                    case 4101:
                        {
                            if (!HasBytes(5))
                            {
                                return false;
                            }
                            savedPosition = this.inputPosition;
                            savedPending = pendingPosition;
                            length = this.ReadInt32();
                            byte subtype = ReadByte();
                            if (length < 0)
                            {
                                throw new ParseException("The BSON message is invalid.");
                            }
                            if (!HasBytes(length))
                            {
                                this.inputPosition = savedPosition;
                                pendingPosition = savedPending;
                                return false;
                            }
                            if (subtype == 4)
                            {
                                value = ByteConverter.kB(ReadBytes(length));
                            }
                            else
                            {
                                value = ByteConverter.kg(ReadBytes(length), "ISO-8859-1");
                            }
                            current.Subtype = subtype;
                            OnValue(value);
                            OnElementEnd(current.Name);
                            state = 3;
                            return true;
                        }
                    // Any nonzero byte reports true; only 0 reports false.
                    case 4104:
                        {
                            if (!HasBytes(1))
                            {
                                return false;
                            }
                            byte boolValue = ReadByte();
                            if (boolValue == 0)
                            {
                                value = "false";
                            }
                            else
                            {
                                value = "true";
                            }
                            OnValue(value);
                            OnElementEnd(current.Name);
                            state = 3;
                            return true;
                        }
                    // Types with no payload bytes, here and in 4106, 4223 and 4351, only run the
                    // callbacks with a null value.
                    case 4102:
                        OnValue(null);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    case 4112:
                        if (!HasBytes(4))
                        {
                            return false;
                        }
                        value = string.Concat(new object[] { this.ReadInt32() });
                        OnValue(value);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    case 4114:
                        if (!HasBytes(8))
                        {
                            return false;
                        }
                        value = string.Concat(new object[] { ReadInt64() });
                        OnValue(value);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    // The 16 bytes are read as two longs at offsets 0 and 8, which
                    // BinaryReaderHelper.m combines; the text of its result is reported.
                    case 4115:
                        {
                            if (!HasBytes(16))
                            {
                                return false;
                            }
                            byte[] bytes = ReadBytes(16);
                            long low = BinaryReaderHelper.H(bytes, 0);
                            long high = BinaryReaderHelper.H(bytes, 8);
                            object decimalValue = BinaryReaderHelper.m(low, high);
                            OnValue(decimalValue.ToString());
                            OnElementEnd(current.Name);
                            state = 3;
                            return true;
                        }
                    // ReadDouble always copies the 8 bytes first. The reported text comes from the
                    // double's ToString under the current culture, so the decimal separator can
                    // differ between machines.
                    case 4097:
                        if (!HasBytes(8))
                        {
                            return false;
                        }
                        value = string.Concat(new object[] { this.ReadDouble() });
                        OnValue(value);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    case 4113:
                        {
                            if (!HasBytes(8))
                            {
                                return false;
                            }
                            // The first 32-bit half is the increment and the second the seconds;
                            // only the seconds are scaled by 1000. Halves 10 and 1 report 1000.
                            long first = this.ReadInt32();
                            long second = this.ReadInt32();
                            OnValue(string.Concat(new object[] { (second * 1000L) }));
                            OnElementEnd(current.Name);
                            state = 3;
                            return true;
                        }
                    // An int64 millisecond count, reported unchanged as decimal text.
                    case 4105:
                        {
                            if (!HasBytes(8))
                            {
                                return false;
                            }
                            long milliseconds = ReadInt64();
                            OnValue(string.Concat(new object[] { milliseconds }));
                            OnElementEnd(current.Name);
                            state = 3;
                            return true;
                        }
                    case 4106:
                        OnValue(null);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    case 4223:
                    case 4351:
                        OnValue(null);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    // Layout is an int32 string length that counts its terminator, then the
                    // string, then a 12-byte id, so length + 12 bytes must be present after the
                    // length.
                    case 4108:
                        if (!HasBytes(4))
                        {
                            return false;
                        }
                        savedPosition = this.inputPosition;
                        savedPending = pendingPosition;
                        length = this.ReadInt32();
                        if (length < 0 || !HasBytes(length + 12))
                        {
                            this.inputPosition = savedPosition;
                            pendingPosition = savedPending;
                            return false;
                        }
                        // The length-prefixed string and the 12-byte id are read only to skip
                        // them; the element is reported with a null value.
                        ReadBytes(length + 12);
                        OnValue(null);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    // The int32 total length counts its own 4 bytes, so length - 4 bytes remain; a
                    // value under 4 cannot be valid and throws. The rest is skipped, and the
                    // element is reported with a null value.
                    case 4111:
                        if (!HasBytes(4))
                        {
                            return false;
                        }
                        savedPosition = this.inputPosition;
                        savedPending = pendingPosition;
                        length = this.ReadInt32();
                        if (length < 4)
                        {
                            throw new ParseException("The BSON message is invalid.");
                        }
                        if (!HasBytes(length - 4))
                        {
                            this.inputPosition = savedPosition;
                            pendingPosition = savedPending;
                            return false;
                        }
                        ReadBytes(length - 4);
                        OnValue(null);
                        OnElementEnd(current.Name);
                        state = 3;
                        return true;
                    // A regex element holds two zero-terminated strings. The first call stores one
                    // and returns true with state unchanged, so the next call reads the second.
                    // Both are then reported joined by ',', and regexParts is cleared for the next
                    // regex; strings ab and i give ab,i.
                    case 4107:
                        length = FindCStringLength();
                        if (length == -1 || !HasBytes(length))
                        {
                            return false;
                        }
                        value = ReadString(length);
                        if (regexParts[0] == null)
                        {
                            regexParts[0] = value;
                        }
                        else
                        {
                            regexParts[1] = value;
                        }
                        if (regexParts[0] != null && regexParts[1] != null)
                        {
                            OnValue(regexParts[0] + "," + regexParts[1]);
                            OnElementEnd(current.Name);
                            regexParts[0] = null;
                            regexParts[1] = null;
                            state = 3;
                        }
                        return true;
                    default:
                        // An unknown type byte cannot be skipped, since its length is unknown.
                        throw new Exception("BSONp: Unexpected BSON type " + current.Type);
                }
            }
        }

        /// <summary>
        /// Counts unread bytes in both places. pendingBuffer of length 10 with pendingPosition 7
        /// leaves 3, and inputEnd 19 with inputPosition 15 leaves 5. HasBytes(8) is therefore true
        /// and HasBytes(9) false.
        /// </summary>
        private bool HasBytes(int count)
        {
            int pending = (pendingBuffer.Length - pendingPosition);
            int available = (inputEnd - inputPosition + 1);
            bool result = count <= pending + available;
            return result;
        }

        /// <summary>
        /// Called after ReadNext stops. Builds a new buffer of the still-unread pending bytes
        /// followed by the unread rest of input, then resets pendingPosition to 0. With 3 pending
        /// and 5 available the new buffer has 8 bytes.
        /// </summary>
        private void SaveRemainder()
        {
            int available = this.inputEnd - this.inputPosition + 1;
            int pending = this.pendingBuffer.Length - this.pendingPosition;
            byte[] combined = new byte[available + pending];
            int offset = 0;
            int start;
            if (pending > 0)
            {
                start = this.pendingBuffer.Length - pending;
                ByteArrayUtility.u(this.pendingBuffer, start, combined, 0, pending);
                offset += pending;
            }
            ByteArrayUtility.u(this.input, this.inputPosition, combined, offset, available);
            this.pendingBuffer = combined;
            this.pendingPosition = 0;
        }

        /// <summary>
        /// Takes from pendingBuffer while it has unread bytes, otherwise from input. Callers check
        /// HasBytes first.
        /// </summary>
        private byte ReadByte()
        {
            int pending = this.pendingBuffer.Length - this.pendingPosition;
            byte result;
            if (pending > 0)
            {
                result = this.pendingBuffer[this.pendingPosition];
                this.pendingPosition++;
            }
            else
            {
                result = this.input[this.inputPosition];
                this.inputPosition++;
            }
            return result;
        }

        /// <summary>
        /// With pending bytes the four bytes go through ReadBytes, which can join the end of
        /// pendingBuffer with the start of input. Otherwise they are read in place at
        /// inputPosition. ReadInt64 follows the same pattern with 8 bytes.
        /// </summary>
        private int ReadInt32()
        {
            int pending = this.pendingBuffer.Length - this.pendingPosition;
            int result;
            if (pending > 0)
            {
                byte[] bytes = this.ReadBytes(4);
                result = BinaryReaderHelper.j(bytes, 0);
            }
            else
            {
                result = BinaryReaderHelper.j(this.input, this.inputPosition);
                this.inputPosition += 4;
            }
            return result;
        }

        private long ReadInt64()
        {
            int pending = this.pendingBuffer.Length - this.pendingPosition;
            long result;
            if (pending > 0)
            {
                byte[] bytes = this.ReadBytes(8);
                result = BinaryReaderHelper.o(bytes, 0);
            }
            else
            {
                result = BinaryReaderHelper.o(this.input, this.inputPosition);
                this.inputPosition += 8;
            }
            return result;
        }

        private double ReadDouble()
        {
            byte[] bytes = this.ReadBytes(8);
            double result = BinaryReaderHelper.Q(bytes);
            return result;
        }

        /// <summary>
        /// Copies up to count bytes from pendingBuffer and the rest from input. With count 4 and 1
        /// pending byte, 1 comes from pendingBuffer and 3 from input, and both positions advance.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            int pending = this.pendingBuffer.Length - this.pendingPosition;
            byte[] result = new byte[count];
            int taken;
            int copied;
            if (pending > 0)
            {
                taken = count;
                if (taken > pending)
                {
                    taken = pending;
                }
                ByteArrayUtility.u(this.pendingBuffer, this.pendingPosition, result, 0, taken);
                this.pendingPosition += taken;
                copied = taken;
                taken = count - taken;
                if (taken > 0)
                {
                    ByteArrayUtility.u(this.input, this.inputPosition, result, copied, taken);
                    this.inputPosition += taken;
                }
            }
            else
            {
                ByteArrayUtility.u(this.input, this.inputPosition, result, 0, count);
                this.inputPosition += count;
            }
            return result;
        }

        /// <summary>
        /// length counts the terminating zero byte, as FindCStringLength and BSON string prefixes
        /// do. length - 1 is passed to BinaryReaderHelper.D with UTF-8, and the positions move past
        /// all length bytes.
        /// </summary>
        private string ReadString(int length)
        {
            string result;
            if (pendingBuffer.Length - pendingPosition > 0)
            {
                byte[] bytes = this.ReadBytes(length);
                result = BinaryReaderHelper.D(bytes, 0, length - 1, BsonDateTimeHelper.Utf8Encoding);
            }
            else
            {
                result = BinaryReaderHelper.D(this.input, this.inputPosition, length - 1, BsonDateTimeHelper.Utf8Encoding);
                this.inputPosition += length;
            }
            return result;
        }

        /// <summary>
        /// Counts bytes up to and including the first zero, scanning pending bytes and then input,
        /// without consuming any. The bytes 'a', 'b', 0 give 3; -1 means no zero has arrived yet.
        /// </summary>
        private int FindCStringLength()
        {
            int length = 1;
            int index = pendingPosition;
            while (index < pendingBuffer.Length)
            {
                if (pendingBuffer[index] == 0x00)
                {
                    return length;
                }
                index++;
                length++;
            }
            index = this.inputPosition;
            while (index <= inputEnd)
            {
                if (0x00 == input[index])
                {
                    return length;
                }
                index++;
                length++;
            }
            return -1;
        }

        /// <summary>
        /// Both branches hand 12 bytes to ByteConverter.Q and decode its result as ASCII. The
        /// pending branch copies the bytes first, so an id split across chunks is read correctly.
        /// </summary>
        private string ReadObjectId()
        {
            string result;
            byte[] bytes;
            if (pendingBuffer.Length - pendingPosition > 0)
            {
                bytes = ReadBytes(12);
                bytes = ByteConverter.Q(bytes, 0, bytes.Length, false);
            }
            else
            {
                bytes = ByteConverter.Q(input, inputPosition, 12, false);
                inputPosition += 12;
            }
            result = System.Text.Encoding.ASCII.GetString(bytes);
            return result;
        }

        /// <summary>
        /// Stack built on a LinkedList whose last node is the top. Root is added at construction
        /// and pushed again after each top-level document.
        /// </summary>
        private sealed class ElementStack
        {
            public ElementState Root;
            private LinkedList<ElementState> items = null;

            public ElementStack()
            {
                this.Root = new ElementState();
                this.Root.Type = 3;
                this.items = new LinkedList<ElementState>();
                this.items.AddLast(this.Root);
            }

            /// <summary>
            /// Removes and returns the most recently pushed state. On an empty list items.Last is
            /// null, so this throws.
            /// </summary>
            public ElementState Pop()
            {
                ElementState last = this.items.Last.Value;
                this.items.RemoveLast();
                ElementState result = last;
                return result;
            }

            public void Push(ElementState element)
            {
                this.items.AddLast(element);
            }
        }

        /// <summary>
        /// Mutable record of one element. The reader updates the current instance in place as each
        /// element of a document starts.
        /// </summary>
        private sealed class ElementState
        {
            public string Name;
            public int Type;
            public int Subtype;
            public int Length;
            public ElementState()
            {
            }
        }
    }

    internal class ReaderDefaults
    {
        public ReaderDefaults()
        {
        }
    }

    /// <summary>
    /// Converts between BSON millisecond and timestamp numbers and text or DateTime values, all
    /// measured from 1970-01-01 UTC.
    /// </summary>
    internal class BsonDateTimeHelper
    {
        /// <summary>
        /// Parses with the invariant culture, adjusts to UTC, and divides the tick difference from
        /// the epoch by 10,000 ticks per millisecond. 1970-01-01T00:00:01Z gives 10,000,000 ticks
        /// and so 1000, and dates before 1970 give negative values. Text DateTime.Parse cannot read
        /// throws FormatException.
        /// </summary>
        public static long ToUnixMilliseconds(string value)
        {
            return (((DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks)) / 10000L);
        }

        /// <summary>
        /// Expects exactly two comma-separated parts, seconds then increment, and puts the seconds
        /// in the high 32 bits. Seconds 1 and increment 2 give (1 &lt;&lt; 32) + 2 = 4294967298.
        /// Any other number of parts throws ParseException.
        /// </summary>
        public static long ParseTimestamp(string value)
        {
            string[] parts = StringHelper.p(value, ",");
            long seconds, increment, result;
            if (parts.Length != 2)
            {
                throw new ParseException("The parameter of timestamp is not valid");
            }
            else
            {
                seconds = ByteConverter.dA(parts[0]);
                increment = ByteConverter.dA(parts[1]);
                result = (seconds << 32) + increment;
                return result;
            }
        }

        /// <summary>
        /// Formats the UTC value with year-month-day, a literal T, the time with milliseconds and a
        /// literal Z. Under a culture whose time separator is ':', 1000 gives
        /// 1970-01-01T00:00:01.000Z.
        /// </summary>
        public static string FormatDate(object value)
        {
            DateTime date = ToUtcDateTime(value);
            string result = date.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            return result;
        }

        /// <summary>
        /// A boxed long is used directly; anything else is cast to string and converted through
        /// NumericConverter.ans.s. Any exception on that path, including the cast of a non-string
        /// such as a boxed int, leaves 0, so such input yields the epoch itself.
        /// </summary>
        private static DateTime ToUtcDateTime(object value)
        {
            long milliseconds = 0L;
            DateTime epoch, result;
            try
            {
                if (!(value is long))
                {
                    milliseconds = (long)NumericConverter.ans.s((string)value, 12, 255);
                }
                else
                {
                    milliseconds = (long)value;
                }
            }
            catch (Exception)
            {
            }
            epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            result = epoch.AddMilliseconds((double)milliseconds);
            return result;
        }

        /// <summary>
        /// Uses the same millisecond conversion and fallback to 0 as ToUtcDateTime, then converts
        /// to the machine's local time zone before wrapping the result in LocalTimeValue.
        /// </summary>
        public static LocalTimeValue ToLocalDateTime(object value)
        {
            long milliseconds = 0L;
            DateTime epoch, utc, local;
            LocalTimeValue result;
            try
            {
                if (!(value is long))
                {
                    milliseconds = (long)NumericConverter.ans.s((string)value, 12, 255);
                }
                else
                {
                    milliseconds = (long)value;
                }
            }
            catch (Exception)
            {
            }
            epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            utc = epoch.AddMilliseconds((double)milliseconds);
            local = utc.ToLocalTime();
            result = new LocalTimeValue(local);
            return result;
        }

        /// <summary>
        /// Encoding that BsonStreamReader.ReadString passes for element names and string values.
        /// </summary>
        public static Encoding Utf8Encoding = Encoding.UTF8;
    }
}
