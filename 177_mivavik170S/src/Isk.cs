/*
 * Parses JSON-like text one character at a time through a numbered state machine into an IsF tree
 * whose root is an object (type 3) or an array (type 4). Y feeds characters to ParseChar from a
 * start index until a closing brace or bracket sets state 102. A '{' or '[' inside a value starts
 * a child parser on the same text at the same index, and the parent then moves past what the child
 * consumed. Values are gathered as raw text, with quotes and parentheses tracked so inner commas
 * don't split them. CreateElement then turns each finished text into a typed node.
 */
using System;
using System.Globalization;

namespace mivavik170S
{
    /**
	 *  Parses JSON text, including shell functions such as ObjectId(...), ISODate(...) or BinData(...),
	 *  into an IsF tree.
	 */
    internal sealed class Isk
    {
        /// <summary>
        /// Function names and literal words that CreateElement compares against trimmed value text,
        /// with case-sensitive matching.
        /// </summary>
        public static string bnk = "ObjectId";
        public static string d = "ISODate";
        public static string m = "Timestamp";
        public static string s = "NumberLong";
        public static string K = "NumberInt";
        public static string P = "BinData";
        public static string N = "null";
        public static string bnl = "UNDEFINED";
        public static string j = "true";
        public static string q = "false";

        private string text;
        private int position;

        /// <summary>
        /// 101 before the opening bracket; 201 to 302 while reading a field name and its colon; 401
        /// and 402 while reading a field value; 501 and 502 while reading an array item; 102 once
        /// the closing character is seen.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// The quote character that opened the quoted text being read, or '\0' outside quotes.
        /// </summary>
        private char quote = '\0';

        /// <summary>
        /// Parenthesis nesting outside quotes. A comma or closing character ends a value only at
        /// depth 0, so BinData(0, "QQ==") stays one value.
        /// </summary>
        private int depth = 0;
        /// <summary>
        /// 0 outside a regular expression literal, 1 just after its opening slash, 2 inside it
        /// until an unescaped closing slash.
        /// </summary>
        private int regexState = 0;
        private bool escaped = false;

        private IsF root = null;
        /// <summary>
        /// Index in text of the character being parsed. After a nested parse it is moved so the
        /// loop continues after the child's closing character.
        /// </summary>
        private int index = 0;
        private AEV buffer = null;

        private string name = null;
        /// <summary>
        /// A nested IsF tree for the current field or item, or null when the value is the buffered
        /// text.
        /// </summary>
        private object value = null;

        public Isk(int iStartIndex)
        {
            position = iStartIndex;
        }

        public IsF L()
        {
            IsF r = this.root;
            return r;
        }

        public int f()
        {
            int r = this.index;
            return r;
        }

        public void t(string iParsedJsonString)
        {
            Y(iParsedJsonString, 0);
        }

        /// <summary>
        /// Stops at state 102 or at the end of the text, leaving index one past the last character
        /// parsed. For example, parsing "{}" from 0 ends with index 2.
        /// </summary>
        public void Y(string iParsedJsonString, int mStartIndex)
        {
            state = 101;
            text = iParsedJsonString;
            int mLength = iParsedJsonString.Length;
            index = mStartIndex;
            while (state != 102 && index < mLength)
            {
                o(iParsedJsonString[index]);
                index++;
            }
        }

        protected internal void o(char iChar)
        {
            ParseChar(iChar);
        }

        private void ParseChar(char iChar)
        {
            /****************************************************************
             * Start  
             *  if ({} ) begin with a Json object.
             *  if ([] ) begin with a Json array.
             ****************************************************************/

            if (state == 101)
            {
                // Any other character before the opening brace or bracket is skipped without
                // error, and the state stays 101.
                if (!IsWhitespace(iChar))
                {
                    if (iChar == '{')
                    {
                        state = 201;
                        StartObject();
                    }
                    else if (iChar == '[')
                    {
                        state = 501;
                        StartArray();
                    }
                }
                return;
            }

            // *****************************************************************
            // Start (Array) 
            // *****************************************************************

            if (state == 501)
            {
                if (IsWhitespace(iChar))
                {
                    return;
                }
                // The item's first non-whitespace character falls through to state 502 after the
                // buffer is emptied, so it is handled there.
                state = 502;
                this.TakeBuffer();
            }

            if (state == 502)
            {
                bool vInQuote = quote != '\0';
                bool[] vJsonObjectFlag = new bool[1];
                object vJsonObject = null;
                if (!vInQuote)
                {
                    // A '{' or '[' outside quotes is parsed by a child parser. The returned tree
                    // becomes the item's value and the character is not buffered.
                    vJsonObject = b(iChar, vJsonObjectFlag);
                }
                if (vJsonObjectFlag[0])
                {
                    value = vJsonObject;
                }
                else
                {
                    // An escaped quote neither opens nor closes, and only the quote character that
                    // opened the text closes it, so 'a"b' keeps the double quote as text. Quote
                    // characters still reach Append, so CreateElement later sees them.
                    if (IsQuote(iChar) && !this.escaped)
                    {
                        if (quote == '\0')
                        {
                            quote = iChar;
                        }
                        else if (quote == iChar)
                        {
                            quote = '\0';
                        }
                    }
                    else if (iChar == '(' && !vInQuote)
                    {
                        depth++;
                    }
                    else if (iChar == ')' && !vInQuote)
                    {
                        depth--;
                    }
                    // escaped is set only by a backslash inside quotes that is not itself escaped.
                    // In "a\"b", the backslash makes the next quote plain text.
                    this.escaped = vInQuote && !this.escaped && iChar == '\\';
                    if (iChar == ',' && depth == 0 && !vInQuote)
                    {
                        state = 501;
                        // A nested tree takes precedence over the buffered text, and value is
                        // cleared so the next item starts without one.
                        this.AppendArrayItem(value == null ? this.TakeBuffer() : value);
                        value = null;
                    }
                    else if (iChar == ']' && depth == 0 && !vInQuote)
                    {
                        // An empty buffer at the closing bracket appends no item, so "[]" stays empty.
                        state = 102;
                        object vItem = value == null ? this.TakeBuffer() : value;
                        if (value != null || ((string)vItem).Trim().Length > 0)
                        {
                            this.AppendArrayItem(vItem);
                        }
                        value = null;
                    }
                    else
                    {
                        Append(iChar);
                    }
                }
                return;
            }

            // *****************************************************************
            // Start Field
            // *****************************************************************

            if (state == 201)
            {
                if (IsWhitespace(iChar))
                {
                    return;
                }
                // A quoted name enters state 202 with its quote. An unquoted name falls through to
                // 202 below, so its first character is buffered there.
                if (IsQuote(iChar))
                {
                    state = 202;
                    quote = iChar;
                    this.TakeBuffer();
                    return;
                }
                // A '}' where a name is expected ends the object. This covers "{}" and a comma
                // just before the closing brace.
                if (iChar == '}')
                {
                    state = 102;
                    return;
                }
                state = 202;
                quote = '\0';
                this.TakeBuffer();
            }

            if (state == 202)
            {
                if (IsQuote(iChar) && iChar == quote)
                {
                    name = this.TakeBuffer();
                    state = 302;
                    quote = '\0';
                    return;
                }
                // An unquoted name ends at a colon and falls through to state 302, which consumes
                // the same colon and moves to 401. Whitespace kept in such a name is trimmed later
                // in AppendField.
                if (IsColon(iChar) && quote == '\0')
                {
                    name = this.TakeBuffer();
                    state = 302;
                }
                else
                {
                    Append(iChar);
                    return;
                }
            }

            if (state == 302)
            {
                if (!IsWhitespace(iChar))
                {
                    if (IsColon(iChar))
                    {
                        state = 401;
                    }
                    else
                    {
                        // Anything but whitespace between a quoted name and its colon throws RP.
                        Fail("Expects a colon.");
                    }
                }
                return;
            }

            // *****************************************************************
            // Start value
            // *****************************************************************            
            if (state == 401)
            {
                if (IsWhitespace(iChar))
                {
                    return;
                }
                // A value that starts with '/' is read as a regular expression literal, in which
                // commas and braces stay text until the closing slash.
                if (iChar == '/')
                {
                    regexState = 1;
                }
                state = 402;
                this.TakeBuffer();
            }

            if (state == 402)
            {
                if (regexState == 0)
                {
                    bool vInQuote = quote != '\0';
                    bool[] vJsonObjectFlag = new bool[1];
                    object vJsonObject = null;
                    if (!vInQuote)
                    {
                        vJsonObject = this.b(iChar, vJsonObjectFlag);
                    }
                    if (vJsonObjectFlag[0])
                    {
                        value = vJsonObject;
                    }
                    else
                    {
                        if (IsQuote(iChar) && !this.escaped)
                        {
                            if (quote == '\0')
                            {
                                quote = iChar;
                            }
                            else if (quote == iChar)
                            {
                                quote = '\0';
                            }
                        }
                        else if (iChar == '(' && !vInQuote)
                        {
                            depth++;
                        }
                        else if (iChar == ')' && !vInQuote)
                        {
                            depth--;
                        }
                        this.escaped = vInQuote && !this.escaped && iChar == '\\';

                        // A field is added at a comma, after which the next name is expected, or
                        // at the closing brace, which ends this parser.
                        if (iChar == ',' && depth == 0 && !vInQuote)
                        {
                            state = 201;
                            AppendField(name, value == null ? this.TakeBuffer() : value);
                            value = null;
                        }
                        else if (iChar == '}' && depth == 0 && !vInQuote)
                        {
                            state = 102;
                            AppendField(name, value == null ? this.TakeBuffer() : value);
                            value = null;
                        }
                        else
                        {
                            Append(iChar);
                        }
                    }
                }
                else
                {
                    // regexState moves from 1 to 2 only after the opening slash is buffered, so
                    // that slash is not taken as the closing one. For example, /a,b/i keeps its
                    // comma, and the trailing i is read in normal mode.
                    Append(iChar);
                    if (regexState == 2)
                    {
                        if (this.escaped == false && iChar == '/')
                        {
                            regexState = 0;
                        }
                        if (iChar == '\\')
                        {
                            this.escaped = !this.escaped;
                        }
                        else
                        {
                            this.escaped = false;
                        }
                    }
                    if (regexState == 1)
                    {
                        regexState = 2;
                    }
                }
            }
        }

        /// <summary>
        /// On '{' or '[' it clears the buffer, runs a child parser from the current index and moves
        /// index to the child's closing character. It returns the child's tree typed 3 or 4, and
        /// iFlag[0] tells the caller whether a tree came back.
        /// </summary>
        protected internal object b(char iChar, bool[] iFlag)
        {
            object vJsonObject = null;
            if (iChar == '{' || iChar == '[')
            {
                this.TakeBuffer();
                Isk mSubParser = new Isk(position);
                mSubParser.Y(text, index);
                // The child stops one past its closing character, so subtracting one leaves index
                // on that character and the parent's index++ steps past it. In {"a":{"b":1},"c":2}
                // the child closes at 11, f() gives 12, and the parent resumes at 12.
                index = mSubParser.f() - 1; //减去一个}
                iFlag[0] = true;
                IsF vSubJson = mSubParser.L();
                if (iChar == '{')
                {
                    vSubJson.I = 3;
                }
                else
                {
                    vSubJson.I = 4;
                }
                vJsonObject = vSubJson;
            }
            else
            {
                iFlag[0] = false;
            }
            return vJsonObject;
        }

        private void Fail(string message)
        {
            throw new RP("Invalid JSON markup. " + message);
        }

        private void StartObject()
        {
            root = new IsF();
            root.I = 3;
        }

        private void StartArray()
        {
            root = new IsF();
            root.I = 4;
        }

        private void AppendArrayItem(object jvalue)
        {
            string tName = string.Concat(root.A.L());
            IsF vSubJson = Isk.CreateElement(tName, jvalue, position);
            vSubJson.X = root;
            root.A.Add(vSubJson);
        }

        private static IsF CreateElement(string jname, object jvalue, int aPosition)
        {
            IsF vSubJson;
            if (jvalue is IsF)
            {
                vSubJson = (IsF)jvalue;
                vSubJson.d = jname;
                return vSubJson;
            }
            vSubJson = new IsF();
            vSubJson.d = jname;
            string allValue = ((string)jvalue).Trim();

            if (Isk.Mx.u(allValue))
            {
                vSubJson.I = 2;
                vSubJson.W = Isk.Mx.S(allValue);
            }
            else
            {
                String[] function = new String[2];
                if (Isk.Mx.X(allValue, function))
                {
                    String fName = function[0];
                    String fValue = function[1];
                    if (fName.Equals(bnk))
                    {
                        vSubJson.I = 7;
                        vSubJson.W = fValue;
                    }
                    else if (fName.Equals(d))
                    {
                        // The ISODate argument becomes milliseconds since 1970 UTC, stored as
                        // text.
                        vSubJson.I = 9;
                        vSubJson.W = "" + Ism.i(fValue);

                    }
                    else if (fName.Equals(m))
                    {
                        vSubJson.I = 17;
                        // The Timestamp argument, such as 1,2, is combined by Ism.u into one
                        // 64-bit value stored as text.
                        vSubJson.W = "" + Ism.u(fValue);
                    }
                    else if (fName.Equals(K))
                    {
                        vSubJson.I = 16;
                        vSubJson.W = fValue;
                    }
                    else if (fName.Equals(s))
                    {
                        vSubJson.I = 18;
                        vSubJson.W = fValue;
                    }
                    else if (fName.Equals(P))
                    {
                        vSubJson.I = 5;
                        // The argument is split on its comma by AEl.c, and only the trimmed second
                        // part is kept with its quotes removed. Mx.X leaves those quotes in place
                        // because the argument starts with the subtype, so BinData(0,"QQ==")
                        // stores QQ==.
                        string[] fValues = AEl.c(fValue, ",");
                        int typeFlag = int.Parse(fValues[0]);
                        string fBinValue = fValues[1].Trim();
                        vSubJson.W = Isk.Mx.S(fBinValue);
                    }
                    else
                    {
                        // Any other function name throws RP.
                        throw new RP("The function is not defined." + "'" + fName + "'");
                    }
                }
                else if (allValue.Equals(N))
                {
                    vSubJson.I = 10;
                    vSubJson.W = N;
                }
                else if (allValue.Equals(j) || allValue.Equals(q))
                {
                    vSubJson.I = 8;
                    vSubJson.W = allValue;
                }
                else
                {
                    // Tries int, then long, then double, so the first type that parses wins. For
                    // example, 12 gives 16, 3000000000 gives 18, 1.5 gives 1, and unquoted abc
                    // stays a string (2).
                    bool vCheckFlag = false;
                    try
                    {
                        if (!vCheckFlag)
                        {
                            int.Parse((String)jvalue); //测试一下，
                            vSubJson.W = (string)jvalue;
                            vSubJson.I = 16;
                            vCheckFlag = true;
                        }
                    }
                    catch (Exception e)
                    {
                    }

                    try
                    {
                        if (!vCheckFlag)
                        {
                            long.Parse((String)jvalue);  //测试一下，64位
                            vSubJson.W = (string)jvalue;
                            vSubJson.I = 18;
                            vCheckFlag = true;
                        }
                    }
                    catch (Exception e)
                    {
                    }

                    try
                    {
                        if (!vCheckFlag)
                        {
                            // Parsed with the invariant culture, so a period is the decimal
                            // separator.
                            double.Parse((String)jvalue, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            vSubJson.I = 1;
                            vSubJson.W = (string)jvalue;
                            vCheckFlag = true;
                        }
                    }
                    catch (Exception e)
                    {
                    }

                    if (!vCheckFlag)
                    {
                        vSubJson.I = 2;
                        vSubJson.W = (string)jvalue;
                    }
                }
            }
            return vSubJson;
        }

        private void AppendField(string jname, object jvalue)
        {
            // Names are trimmed, and a field whose name is empty or blank is dropped; for example,
            // "  ":1 adds nothing.
            jname = jname == null ? "" : jname.Trim();
            if (jname.Length > 0)//jName not empty
            {
                IsF vSubJson = Isk.CreateElement(jname, jvalue, position);
                vSubJson.X = root;
                root.A.Add(vSubJson);
            }
        }

        // 按字符加入到缓存
        private void Append(char iChar)
        {
            buffer.OJ(iChar);
        }

        // 返回缓存，并清空缓存
        private string TakeBuffer()
        {
            // Returns null before any buffer exists. Each state that starts collecting text calls
            // this first, so Append always finds a buffer.
            string tResult = null;
            if (buffer != null)
            {
                tResult = this.buffer.ToString();
            }
            buffer = new AEV();
            return tResult;
        }

        private static bool IsColon(char iChar)
        {
            bool rResult = iChar == ':';
            return rResult;
        }

        private static bool IsWhitespace(char iChar)
        {
            bool rResult = iChar == ' ' || iChar == '\t' || iChar == '\n' || iChar == '\r' || iChar == '\f';
            return rResult;
        }

        private static bool IsSingleQuote(char iChar)
        {
            bool rResult = iChar == '\'';
            return rResult;
        }

        private static bool IsDoubleQuote(char iChar)
        {
            bool rResult = iChar == '\"';
            return rResult;
        }

        private static bool IsQuote(char iChar)
        {
            bool rResult = IsSingleQuote(iChar) || IsDoubleQuote(iChar);
            return rResult;
        }

        internal static class Mx
        {
            /// <summary>
            /// True for text of at least two characters that starts and ends with the same quote
            /// character: 'x' and "x" pass, but 'x" does not.
            /// </summary>
            public static bool u(string str)
            {
                if (str != null && str.Length >= 2)
                {
                    char a = str[0];
                    char b = str[str.Length - 1];
                    return ((a == '\'' || a == '\"') && a == b);
                }
                return false;
            }

            public static string S(string str)
            {
                if (u(str))
                {
                    return AEl.D(str, 1, str.Length - 1);
                }
                return str;
            }

            /**
			 * the value like BinData(0, "QmluYXJ5IFJlYWwgRGF0YQ==")<br>
			 * ObjectID("5019959876bd171da412ef29");<br>
			 * and NumberLong("12")
			 */
            public static bool X(string svalue, string[] results)
            {
                // Needs a '(' after at least two characters and a later ')'. The name is the
                // trimmed text before '(', and the argument is the trimmed text up to the last ')'
                // with one pair of matching enclosing quotes removed, so NumberInt('7') gives
                // NumberInt and 7.
                if (svalue != null)
                {
                    int iStart = svalue.IndexOf("(");
                    int iEnd = svalue.LastIndexOf(")");
                    if (1 < iStart && iStart < iEnd)
                    {
                        results[0] = AEl.D(svalue, 0, iStart).Trim();
                        String f = AEl.D(svalue, iStart + 1, iEnd).Trim();
                        char fs = f[0];
                        char fe = f[f.Length - 1];
                        if (fs == fe && (fs == '\'' || fe == '\"'))
                        {
                            f = AEl.D(f, 1, f.Length - 1);
                        }
                        results[1] = f;

                        return true;
                    }
                }

                return false;
            }
        }
    }
}
