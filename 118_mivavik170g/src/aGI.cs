/*
 * Turns JSON-like text into a tree of aGJ nodes, each tagged with a BSON type code. Besides plain
 * JSON, the text may use single quotes, bare keys, regex literals and shell-style calls such as
 * ObjectId(...) or Timestamp(...). L feeds the characters one at a time to ProcessChar until the
 * state reaches FSM_RETURN. Characters of the current key or value collect in a CJC token, and
 * CreateNode later classifies each finished text. A nested object or array is handed by n to a
 * child parser started at the current position, and this parser then resumes after what the child
 * consumed.
 */
using System;
using System.Globalization;

namespace mivavik170g
{
    /// <summary>
    /// The class parses JSON into a tree of nodes.
    /// </summary>
	sealed class aGI
	{
        /// <summary>
        /// The function name of ObjectId.
        /// </summary>
		public static string X = "ObjectId";

        /// <summary>
        /// The function name of ISODate.
        /// </summary>
		public static string O = "ISODate";

        /// <summary>
        /// The function name of Timestamp.
        /// </summary>
		public static string Q = "Timestamp";

        /// <summary>
        /// The function name of NumberLong.
        /// </summary>
		public static string Y = "NumberLong";

        /// <summary>
        /// The function name of NumberInt.
        /// </summary>
		public static string bxa = "NumberInt";

        /// <summary>
        /// The function name of BinData.
        /// </summary>
		public static string j = "BinData";

        /// <summary>
        /// The function name of null.
        /// </summary>
		public static string bxb = "null";

        /// <summary>
        /// The function name of undefined.
        /// </summary>
		public static string bxc = "UNDEFINED";

        /// <summary>
        /// The function name of true.
        /// </summary>
		public static string G = "true";

        /// <summary>
        /// The function name of false.
        /// </summary>
		public static string B = "false";

        /// <summary>
        /// State codes for the machine in ProcessChar. The hundreds digit groups them: 1xx start
        /// and end, 2xx key reading, 3xx the colon, 4xx object values, 5xx array elements.
        /// </summary>
        private const int FSM_START = 101;
        private const int FSM_RETURN = 102;
        private const int FSM_LOOKON_KEY_QUOTA = 201;
        private const int FSM_LOOKON_QUOTA_ENDQUOTA = 202;
        private const int FSM_LOOKON_COLON = 302;
        private const int FSM_LOOKON_VALUE = 401;
        private const int FSM_LOOKON_SPLIT_COMMA = 402;
        private const int FSM_LOOKON_ELEMENT_SPLIT = 501;
        private const int FSM_LOOKON_SPLIT = 502;

        private const char OBJECT_START = '{';
        private const char OBJECT_END = '}';
        private const char ARRAY_START = '[';
        private const char ARRAY_END = ']';
        private const char BRACKET_START = '(';
        private const char BRACKET_END = ')';
        private const char VALUE_SPLIT = ',';
        private const char KEY_SPLIT = ':';

        /// <summary>
        /// Type codes written into aGJ.bwz. They are the BSON element type numbers: double 1,
        /// string 2, document 3, array 4, binary 5, ObjectId 7, boolean 8, UTC datetime 9, null 10,
        /// int32 16, timestamp 17, int64 18.
        /// </summary>
        private const int BSON_DOUBLE = 1;
        private const int BSON_STRING = 2;
        private const int BSON_DOCUMENT = 3;
        private const int BSON_ARRAY = 4;
        private const int BSON_BINARY = 5;
        private const int BSON_OBJECTID = 7;
        private const int BSON_BOOLEAN = 8;
        private const int BSON_UTCDATETIME = 9;
        private const int BSON_NULL = 10;
        private const int BSON_INT = 16;
        private const int BSON_TIMESTAMP = 17;
        private const int BSON_LONG = 18;

        /// <summary>
        /// Passed on to every child parser made in n and to CreateNode.
        /// </summary>
        private readonly int maxDepth;
        private String json;
		private int state = 0;
		/// <summary>
		/// Holds '\0' outside a quoted span and the opening quote character inside one. Only the
		/// same character closes the span, so in "it's" the apostrophe stays text.
		/// </summary>
		private char quoteChar = '\0';
        /// <summary>
        /// Counts open parentheses outside quotes, so that the comma in Timestamp(1, 2) does not
        /// end the value.
        /// </summary>
        private int bracketDepth = 0; //current number of ( or )
        /// <summary>
        /// 0 is normal mode, 1 means the value just started with '/', and 2 means the parser is
        /// inside a regex literal until an unescaped closing '/'.
        /// </summary>
        private int regexState = 0;
        /// <summary>
        /// True right after an unpaired backslash inside a quoted value, so that the next quote
        /// does not end the string.
        /// </summary>
        private bool escaped = false;

		/// <summary>
		/// The document or array made when the first '{' or '[' is seen. It stays null if the text
		/// contains neither.
		/// </summary>
		private aGJ currentNode = null;
        /// <summary>
        /// Index of the character being handled. n may move it forward past a nested value.
        /// </summary>
        private int position = 0;
        /// <summary>
        /// Collects the characters of the current key or value. TakeToken replaces it with a fresh
        /// buffer.
        /// </summary>
        private CJC token = null;
        /// <summary>
        /// The last key read. AddField uses it once the value ends.
        /// </summary>
        private string key = null;
        /// <summary>
        /// A nested node returned by n. When the value or element ends, it is used in place of the
        /// token text.
        /// </summary>
        private Object childNode = null;

        public aGI (int nMaxDepth)
        {
            this.maxDepth = nMaxDepth;
        }

        /// <summary>
        /// Gets the node which user is setting value.
        /// </summary>
        /// <returns>the node which is current.</returns>
		public aGJ e()
		{
			// Null if parsing never met an opening '{' or '['.
			aGJ p = this.currentNode;
			return p;
		}

        /// <summary>
        /// Gets the position which had parsered.
        /// </summary>
        /// <returns>The position.</returns>
		public int h()
		{
			// After L this is one past the character that set FSM_RETURN, or the text length if
			// that never happened.
			int p = this.position;
			return p;
		}

        /// <summary>
        /// Parses the json string to a node.
        /// </summary>
        /// <param name="p_szJson">The json string.</param>
		public void g(System.String p_szJson)
		{
			this.L(p_szJson, 0);
		}

        /// <summary>
        /// Parses the json string from the specific position.
        /// </summary>
        /// <param name="p_szJson">The json string.</param>
        /// <param name="nStart">The start position.</param>
		public void L(System.String p_szJson, int nStart)
		{
            // Only '{' or '[' leaves FSM_START, so any other leading characters are skipped; for
            // "x{a:1}" the object is still parsed.
            this.state = FSM_START;

            this.json = p_szJson;
			int cblength = p_szJson.Length;

			this.position = nStart;

			// The loop stops at FSM_RETURN, so any text after the closing bracket is not read. If
			// the text ends before a closing ',' or '}', the value being collected is never added.
			while (this.position < cblength && this.state != FSM_RETURN)
			{
				this.h(p_szJson[this.position]);
				this.position++;
			}
		}

        /// <summary>
        /// Handles one charactor in finite state machine.
        /// </summary>
        /// <param name="cTok">the charactor</param>
		protected internal void h(char cTok)
		{
			this.ProcessChar(cTok);
		}

        /// <summary>
        /// Handles one character in finite sate machine.
        /// </summary>
        /// <param name="cTok">The character</param>
        private void ProcessChar(char cTok)
		{

			switch (this.state)
			{
                case FSM_START:
					// In FSM_START, white space and any characters other than '{' or '[' are
					// ignored.
					if (!IsWhitespace(cTok))
					{
						if (cTok == OBJECT_START)
						{
							this.state = FSM_LOOKON_KEY_QUOTA;
							this.CreateDocument();
						}
						else if (cTok == ARRAY_START)
						{
							this.state = FSM_LOOKON_ELEMENT_SPLIT;
							this.CreateArray();
						}
					}
					break;

                case FSM_LOOKON_ELEMENT_SPLIT:
					if (!IsWhitespace(cTok))
					{
						// The first non-white-space character of an element starts a fresh token.
						// The goto then handles that same character in FSM_LOOKON_SPLIT, so it is
						// not lost.
						this.state = FSM_LOOKON_SPLIT;
						this.TakeToken();
						goto case FSM_LOOKON_SPLIT;
					}
					break;

                case FSM_LOOKON_SPLIT:
					// A one-element array serves as an out flag for n.
					bool[] l = new bool[1];
					bool inQuoteItem = quoteChar != '\0';
					Object o = null;
					// A '{' or '[' starts a child parse only outside quotes, so in ["{x}"] the
					// element stays the text {x}.
					if (!inQuoteItem)
					{
						o = this.n(cTok, l);
					}
					// After a child parse, position sits on the child's closing bracket, so the
					// next character handled is the ',' or ']' that follows it.
					if (l[0])
					{
						//found a root of node;
						this.childNode = o;
					}
					else
					{
						// A quote that is not escaped opens a span, or closes it if it matches. A
						// quote of the other kind inside a span is plain text.
						if (IsQuote(cTok) && !this.escaped)
						{
							if (quoteChar == '\0')
							{
								quoteChar = cTok;
							}
							else if (quoteChar == cTok)
							{
								quoteChar = '\0';
							}
						}
						else if (cTok == BRACKET_START && !inQuoteItem)
						{
							this.bracketDepth++; //look as if it is a function
						}
						else if (cTok == BRACKET_END && !inQuoteItem)
						{
							this.bracketDepth--;
						}
						// This uses inQuoteItem, the quote state before this character. For a\\"
						// the first backslash sets escaped, the second clears it, and the quote
						// then closes the string. For a\" the quote is skipped as escaped.
						this.escaped = inQuoteItem && !this.escaped && cTok == '\\';

						// Quote characters fall through to Append, so the token keeps them and
						// CreateNode strips them later. A comma at depth 0 outside quotes ends the
						// element.
						if (cTok == VALUE_SPLIT && this.bracketDepth == 0 && !inQuoteItem)
						{
							this.state = FSM_LOOKON_ELEMENT_SPLIT;
							this.AddArrayElement(null != this.childNode ? this.childNode : this.TakeToken());
							this.childNode = null;
						}
						else if (cTok == ARRAY_END && this.bracketDepth == 0 && !inQuoteItem)
						{
							// An empty token at the closing bracket adds no element, so "[]"
							// stays empty.
							this.state = FSM_RETURN;
							Object item = null != this.childNode ? this.childNode : this.TakeToken();
							// For "[1, ]" the comma adds "1". At ']', TakeToken returns empty
							// text, which is dropped, so only one element is added.
							if (null != this.childNode || ((String)item).Trim().Length > 0)
							{
								this.AddArrayElement(item);
							}
							this.childNode = null;
						}
						else
						{
							this.Append(cTok);
						}
					}
					break;

                case FSM_LOOKON_KEY_QUOTA:
					if (!IsWhitespace(cTok))
					{
						// Keys may be quoted or bare. A '}' here ends an empty object or one with
						// a trailing comma.
						if (IsQuote(cTok))
						{
							//found an quotas charactor
							this.state = FSM_LOOKON_QUOTA_ENDQUOTA;
							quoteChar = cTok;
							this.TakeToken();
						}
						else if (cTok == OBJECT_END)
						{
							this.state = FSM_RETURN;
						}
						else
						{
							// A bare key has no quote to wait for. The goto appends this first
							// character, and the key later ends at the colon.
							this.state = FSM_LOOKON_QUOTA_ENDQUOTA;
							quoteChar = '\0';
							this.TakeToken();
							goto case FSM_LOOKON_QUOTA_ENDQUOTA;
						}
					}
					break;

                case FSM_LOOKON_QUOTA_ENDQUOTA:
					// Escapes are not tracked while a key is read, so a backslash does not keep
					// the matching quote from ending the key.
					if (IsQuote(cTok) && cTok == quoteChar)
					{
						this.key = this.TakeToken(); //will be a element after it
						this.state = FSM_LOOKON_COLON;
						quoteChar = '\0';
					}
					else if (IsColon(cTok) && (quoteChar == '\0'))
					{
						this.key = this.TakeToken();//will be a element after it
						this.state = FSM_LOOKON_COLON;
						goto case FSM_LOOKON_COLON;
					}
					else
					{
						// The opening quote was not appended, so a quoted key excludes its quotes.
						// White space in a bare key is kept here, and AddField trims it.
						this.Append(cTok);
					}

					break;
                case FSM_LOOKON_COLON:
					if (!IsWhitespace(cTok))
					{
						if (IsColon(cTok))
						{
							this.state = FSM_LOOKON_VALUE;
						}
						else
						{
							// After a quoted key, anything but white space or ':' throws HP.
							this.ThrowSyntaxError("Expects a colon.");
						}
					}
					break;

                case FSM_LOOKON_VALUE:
					if (!IsWhitespace(cTok))
					{
						// A value starting with '/' switches on regex mode. Its characters are
						// then copied as they stand until the closing '/'.
						if (cTok == '/')
						{
							this.regexState = 1;
						}
						this.state = FSM_LOOKON_SPLIT_COMMA;
						this.TakeToken();
						goto case FSM_LOOKON_SPLIT_COMMA;
					}
					break;

                case FSM_LOOKON_SPLIT_COMMA:
					if (this.regexState == 0)
					{
						bool[] b = new bool[1];
						Object s_node_temp = null;
						if (quoteChar == '\0')
						{
							s_node_temp = this.n(cTok, b);
						}
						if (b[0])
						{
							this.childNode = s_node_temp;

						}
						else
						{
							if (IsQuote(cTok) && !this.escaped)
							{

								if (quoteChar == '\0')
								{
									quoteChar = cTok;
								}
								else if (quoteChar == cTok)
								{
									quoteChar = '\0';
								}
							}
                            else if (cTok == BRACKET_START && quoteChar == '\0')
							{
								bracketDepth++; //look as if it is a function
							}
                            else if (cTok == BRACKET_END && quoteChar == '\0')
							{
								bracketDepth--;
							}
							this.escaped = quoteChar != '\0' && !this.escaped && cTok == '\\';

							// A comma at depth 0 outside quotes stores the field and returns to
							// reading the next key. A closing '}' stores it and ends the object.
							if ((cTok == VALUE_SPLIT && bracketDepth == 0) && (quoteChar == '\0'))
							{
								this.state = FSM_LOOKON_KEY_QUOTA;
								this.AddField(this.key, null!= this.childNode ? this.childNode : this.TakeToken());
                                this.childNode = null;
							}
                            else if ((cTok == OBJECT_END && bracketDepth == 0) && (quoteChar == '\0'))
							{
								this.state = FSM_RETURN;
								this.AddField(this.key, null != this.childNode ? this.childNode : this.TakeToken());
                                this.childNode = null;
							}
							else
							{
								this.Append(cTok);
							}
						}
					}
					else
					{
						this.Append(cTok);
                        // On the opening '/', regexState is 1, so the check below only raises it
                        // to 2 and that slash is not taken as the closing one. For /a\/b/ the
                        // backslash sets escaped, the next '/' is passed over, and the last '/'
                        // resets the state to 0. A following ',' or '}' then ends the value as
                        // usual.
                        if (2 == this.regexState)
						{
                            if (!this.escaped && '/' == cTok)
                            {
                                this.regexState = 0;
                            }

                            if ('\\' == cTok)
                            {
                                this.escaped = !this.escaped;
                            }
                            else
                            {
                                this.escaped = false;
                            }
                        }
					
						
                        if (1 == this.regexState)
                        {
                            this.regexState = 2;
                        }
					}
					break;
			}


		}

		/// <summary>
		/// Handles one character in finite sate machine
		/// </summary>
		/// <param name="cTok">The character</param>
		/// <param name="isRoot">Is root node?</param>
		/// <returns>The node</returns>
		protected internal Object n(char cTok, bool[] isRoot)
		{
			Object r;
			// For '{' or '[', the nested value is parsed by a child parser and the flag is set.
			// Any other character gives null and a false flag.
			if (cTok == OBJECT_START || cTok == ARRAY_START)
			{
				this.TakeToken();
				aGI childParser = new aGI(this.maxDepth);
                childParser.L(this.json, this.position);
                // The child starts on the bracket itself and ends one past its closing bracket.
                // Stepping back one lets the caller's loop increment land just after it. For
                // {a:{b:1}} the child starts at 3, h() returns 8, and position becomes 7, so the
                // outer '}' at 8 is read next.
                this.position = childParser.h() - 1;
				isRoot[0] = true;
				aGJ np = childParser.e();
                if (cTok == OBJECT_START)
				{
					np.bwz = BSON_DOCUMENT;
				}
				else
				{
					np.bwz = BSON_ARRAY;
				}
				r = np;
			}
			else
			{
				isRoot[0] = false;
				r = null;
			}

			return r;
		}

		private void ThrowSyntaxError(System.String message)
		{
			// The message gets a prefix, so "Expects a colon." becomes "Invalid JSON markup.
			// Expects a colon."
			throw new HP("Invalid JSON markup. " + message);
		}

		private void CreateDocument()
		{

			this.currentNode = new aGJ();
            this.currentNode.bwz = BSON_DOCUMENT;

		}

		private void CreateArray()
		{

			this.currentNode = new aGJ();
            this.currentNode.bwz = BSON_ARRAY;
		}

		private void AddArrayElement(Object value) //value can be Node or string
		{
			// The element's name is the text of this.currentNode.j.W(), read before the Add below.
			System.String k = "" + this.currentNode.j.W();
			aGJ p = CreateNode(k, value, this.maxDepth);
			p.m = this.currentNode;
			this.currentNode.j.Add(p);
		}


        /// <summary>
        /// The checks run in order: quoted string, function call, null, boolean, Int32, Int64,
        /// double, and otherwise plain string. For example, "12" in quotes is BSON_STRING, 12 is
        /// BSON_INT, 3000000000 overflows Int32 and becomes BSON_LONG, 1.5 or 1e3 is BSON_DOUBLE,
        /// and abc is BSON_STRING.
        /// </summary>
        static private aGJ CreateNode(System.String name, Object value, int nMaxDepth) //value can be Node or string
        {
            System.String text;
            aGJ node;
            // A nested node from n keeps its type and only takes the name.
            if (value is aGJ)
            {
                node = (aGJ)value;
                node.t = name;
                return node;
            }

            node = new aGJ();
            node.t = name;
            // The trimmed text is used only for classifying. The numeric branches parse and store
            // the untrimmed value, which Int32.Parse and Int64.Parse accept with surrounding white
            // space.
            text = ((string)value).Trim();


            // Only the outer quotes are removed. Backslash escapes inside are kept as written.
            if (aGI.Gq.g(text))
            {
                node.bwz = BSON_STRING;
                node.P = aGI.Gq.e(text);
                return node;
            }

            System.String[] h = new System.String[2];
            // Matches the Name(argument) form. h receives the name and the argument with its
            // quotes removed.
            if (aGI.Gq.L(text, h))
            {
                System.String y = h[0];
                System.String z = h[1];

                if (y.Equals(aGI.X))
                {
                    node.bwz = BSON_OBJECTID;
                    node.P = z;
                }
                else if (y.Equals(aGI.O))
                {
                    node.bwz = BSON_UTCDATETIME;
                    // The date text becomes milliseconds since 1970-01-01 UTC through aGL.K,
                    // stored as decimal text.
                    node.P = "" + aGL.K(z);
                }
                else if (y.Equals(aGI.Q))
                {
                    node.bwz = BSON_TIMESTAMP;
                    // The "time, increment" argument is packed into one 64-bit number by aGL.p.
                    node.P = "" + aGL.p(z);
                }
                else if (y.Equals(aGI.bxa))
                {
                    node.bwz = BSON_INT;
                    node.P = z;
                }
                else if (y.Equals(aGI.Y))
                {
                    node.bwz = BSON_LONG;
                    node.P = z;
                }
                else if (y.Equals(aGI.j))
                {
                    node.bwz = BSON_BINARY;
                    // The first part is parsed as an int, so a non-numeric subtype throws
                    // FormatException. Only the second part, trimmed and unquoted, is stored as
                    // the value.
                    System.String[] dz = CSP.e(z, ",");
                    long ey = int.Parse(dz[0]);
                    System.String fy = dz[1].Trim();
                    node.P = aGI.Gq.e(fy);
                }
                else
                {
                    // Any other call name, such as Foo(1), throws HP.
                    throw new HP("The function is not defined.'" + y + "'");
                }

                return node;
            }

            // Only lowercase null and lowercase true or false are recognised. NULL or True fall
            // through to the later checks.
            if ( text.Equals( bxb ) )
            {
                node.bwz = BSON_NULL;
                node.P = bxb;
                return node;
            }

            if (text.Equals(aGI.G) || text.Equals(aGI.B))
            {
                node.bwz = BSON_BOOLEAN;
                node.P = text;
                return node;
            }

            // The found flag makes the numeric attempts exclusive. A failing parse throws, the
            // exception is swallowed, and the next, wider type is tried.
            Boolean found = false;
            try
            {
                if (false == found)
                {

                    int iy = Int32.Parse((System.String) value);
                    node.P = (String) value;
                    node.bwz = BSON_INT;
                    found = true;
                }

            }
            catch (System.Exception)
            {
            }

            try
            {
                if (false == found)
                {
                    System.Int64 iy = Int64.Parse((System.String) value);
                    node.P = (String) value;
                    node.bwz = BSON_LONG;
                    found = true;
                }

            }
            catch (System.Exception)
            {
            }

            try
            {
                if (false == found)
                {
                    // The invariant culture makes '.' the decimal separator whatever the thread
                    // culture is.
                    System.Double iy = Double.Parse((System.String) value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    node.bwz = BSON_DOUBLE;
                    node.P = (String) value;
                    found = true;
                }

            }
            catch (System.Exception)
            {
            }

            // Whatever is left, such as a regex literal /a/i, is stored as a string.
            if (false == found)
            {
                node.bwz = BSON_STRING;
                node.P = (String) value;
            }

            return node;
        }

		//name is the key of element; value can be a Node or a string
		private void AddField(System.String name, Object value)
		{
			// A null, empty or blank key drops the field, so in {"": 1} nothing is added.
			name = (null == name) ? "" : name.Trim();

            if ( 0 < name.Length )
            {
				aGJ cy = CreateNode(name, value, this.maxDepth);
                cy.m = this.currentNode;
				this.currentNode.j.Add(cy);
			}
		}

		private void Append(char c)
		{
			// token is null until the first TakeToken. Each state that appends is entered only
			// after a TakeToken.
			token.jG(c);
		}

		private System.String TakeToken()
		{
            // Returns the collected text and starts an empty buffer. The very first call returns
            // null.
            String tok_old = null;
            if (null != token)
            {
                tok_old = token.ToString();
            }
            token = new CJC();
			return tok_old;
		}

		private static Boolean IsColon(char c)
		{
            Boolean r = (c == KEY_SPLIT);
			return r;
		}
		
		private static Boolean IsWhitespace(char c)
		{
            // Only space, tab, line feed, carriage return and form feed count.
            Boolean r = (c == '\x0020' || c == '\x0009' || c == '\x000A' || c == '\x000D' || c == '\x0C');
			return r;

		}


		private static Boolean IsSingleQuote(char c)
		{
            Boolean r = (c == '\'');
			return r;
		}

		private static Boolean IsDoubleQuote(char c)
		{
            Boolean r = (c == '\"');
			return r;

		}

		private static Boolean IsQuote(char c)
		{
            Boolean r = (IsSingleQuote(c) || IsDoubleQuote(c));
			return r;
		}

        /// <summary>
        /// The helper class for deserialize.
        /// </summary>
		internal static class Gq
		{
            /// <summary>
            /// Is the string quoted?
            /// </summary>
            /// <param name="s">The string.</param>
            /// <returns></returns>
			public static Boolean g(System.String s)
			{
				Boolean r;
                // The text needs at least two characters and the same quote at both ends. A lone
                // quote is not quoted, and neither is 'abc".
                if (null != s && s.Length >= 2)
				{
					Char first = s[0];
					Char end = s[s.Length - 1];
					r = ((first == '\'' || first == '\"') && first == end);
				}
				else
				{
					r = false;
				}

				return r;
			}
            /// <summary>
            /// Removes the quotes.
            /// </summary>
            /// <param name="s">The string.</param>
            /// <returns>new string</returns>
			public static System.String e(System.String s)
			{
				System.String r;

                if (g(s))
				{
					r = CSP.W(s, 1, s.Length - 1);
				}
				else
				{
					r = s;
				}

				return r;
			}

            /// <summary>
            /// Spilt function into its name and value.
            /// </summary>
            /// <param name="s"></param>
            /// <param name="sz">the array of function's name and value</param>
			public static Boolean L(System.String s, System.String[] sz)
			{
				if (null != s)
				{
					CJC t = new CJC();
					// The name must have at least two characters before '(' and a later ')'. The
					// last ')' is used, so nested parentheses stay in the argument. Timestamp(1,
					// 2) gives the name Timestamp and the argument 1, 2, while F(1) does not count
					// as a call.
					int posStart = s.IndexOf(BRACKET_START);
					int posEnd = s.LastIndexOf(BRACKET_END);
                    if (1 < posStart && posStart < posEnd)
                    {
                        sz[0] = s.Substring(0, posStart).Trim();
                        System.String param = CSP.W(s, posStart + 1, posEnd).Trim();
                        Char firstParamChar = param[0];
                        Char lastParamChar = param[param.Length - 1];
                        // Because the first and last characters must match, this strips a pair of
                        // single quotes or a pair of double quotes, as in 'abc' or "abc".
                        if (firstParamChar == lastParamChar && (firstParamChar == '\'' || lastParamChar == '\"'))
						{
							param = CSP.W(param, 1, param.Length - 1);
						}
                        sz[1] = param;
                        return true;
                    }
				}
                return false;
			}
		}
    }
}
