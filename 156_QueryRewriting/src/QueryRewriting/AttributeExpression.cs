/*
 * Parses one attribute text of the form name, name=value or name="value" into a name, a value and
 * an optional index, and then serves typed readings of it. The constructor does all the parsing up
 * front. It splits at the first '=' and treats a value that starts with a quote as quoted,
 * optionally turning backslash escapes into control characters. It also takes text in square
 * brackets out of the name as index text. GetIndex converts that index text lazily, and GetBool
 * and GetInt interpret the value, throwing DataException code 202 on text they do not accept.
 * ToAssignmentString writes the name and value back with CR, LF and tab escaped.
 */
namespace QueryRewriting
{
#region Using directives

    using System;
    using Object = System.Object;
    using Type   = System.Type;

#endregion

    internal class AttributeExpression
    {

        /// <summary>
        /// Defaults are empty strings, so the getters return "" rather than null when the
        /// constructor returns early on null or empty text.
        /// </summary>
        private string name = "";
        private string value = "";
        private bool isBare = false;
        /// <summary>
        /// -1 means not parsed yet; GetIndex caches a successful parse here.
        /// </summary>
        private int index = -1;
        private string indexText = "";

        public AttributeExpression(string text)
            : this(text, false) {}

        public AttributeExpression(string text, bool unescape)
        {
            // Null or empty text leaves every field at its default, so the result is neither bare
            // nor indexed.
            if(text == null || text.Length == 0)
            {
                return;
            }
            // Only the first '=' separates name from value, so any later '=' characters belong to
            // the value.
            int start = text.IndexOf("=");
            int end;
            if(start == -1)
            {
                isBare = true;
                this.name = text.Trim();
            }
            else
            {
                this.name = StringHelper.Y(text, 0, start).Trim();
                // When '=' is the last character the value stays empty; for example "size=" gives
                // an empty value that is still not bare.
                if(start < text.Length - 1)
                {
                    this.value = StringHelper.N(text, start + 1).Trim();
                }
                if(this.value.StartsWith("\""))
                {
                    // end is the value length, or one less when the value also ends with a quote,
                    // and it bounds the Y call below; a value with an opening quote but no closing
                    // one is therefore still accepted.
                    end = this.value.Length;
                    if(this.value[end - 1] == '"')
                    {
                        end--;
                    }
                    this.value = StringHelper.Y(this.value, 1, end);
                    // Escapes are processed only for quoted values and only when unescape is true;
                    // unquoted values are kept exactly as written.
                    if(unescape)
                    {
                        TextBuilder builder = new TextBuilder();
                        for(int position = 0; position < this.value.Length; position++)
                        {
                            // A backslash followed by r, n or t becomes CR, LF or tab. Before any
                            // other character the backslash is dropped and that character is kept,
                            // so backslash-quote gives a quote and two backslashes give one. A
                            // backslash at the very end fails the bound check and is kept.
                            if(this.value[position] == '\\' && position + 1 < this.value.Length)
                            {
                                position++;
                                if(this.value[position] == 'r')
                                {
                                    builder.Md('\r');
                                }
                                else if(this.value[position] == 'n')
                                {
                                    builder.Md('\n');
                                }
                                else if(this.value[position] == 't')
                                {
                                    builder.Md('\t');
                                }
                                else
                                {
                                    builder.Md(this.value[position]);
                                }
                            }
                            else
                            {
                                builder.Md(this.value[position]);
                            }
                        }
                        this.value = builder.ToString();
                    }
                }
            }
            // Index parsing runs on the name of both bare and valued attributes; with "a[3]" the
            // text between the brackets becomes indexText and the name is rebuilt without the
            // bracketed part.
            start = this.name.IndexOf("[");
            if(start != -1)
            {
                end = this.name.IndexOf("]", start);
                // With no closing ']' the index text runs to the end of the name, and the ternary
                // below rejoins nothing after it.
                if(end < 0)
                {
                    end = this.name.Length;
                }
                if(end != start)
                {
                    this.indexText = StringHelper.Y(this.name, start + 1, end).Trim();
                }
                this.name = StringHelper.Y(this.name, 0, start) +
                        (end == this.name.Length ? "" : StringHelper.N(this.name, end + 1));
            }
        }

        /// <summary>
        /// Parses indexText on first use. An empty or non-numeric index leaves -1, and because -1
        /// is never cached the parse is tried again on every call. A negative number such as "-2"
        /// is stored but also re-parsed each time, since the guard is index &lt; 0.
        /// </summary>
        public int GetIndex()
        {
            if(index < 0)
            {
                try
                {
                    index = int.Parse(this.indexText);
                }
                catch(System.Exception)
                {
                }
            }
            return index;
        }

        public bool IsBare()
        {
            return this.isBare;
        }

        public bool NameEquals(string other)
        {
            return StringUtil2.uQ(this.name, other);
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetValue()
        {
            return this.value;
        }

        /// <summary>
        /// Returns the same field as GetValue; no conversion is applied.
        /// </summary>
        public string GetValueAsText()
        {
            return this.value;
        }

        /// <summary>
        /// The value is lowercased and trimmed first, so " YES " reads as true. Anything outside
        /// the six keywords throws DataException 202, quoting the name and the raw value.
        /// </summary>
        public bool GetBool()
        {
            string text = this.value.ToLower().Trim();
            bool result;
            if(text.Equals("1") || text.Equals("yes") || text.Equals("true"))
            {
                result = true;
            }
            else if(text.Equals("0") || text.Equals("no") || text.Equals("false"))
            {
                result = false;
            }
            else
            {
                int code = 202;
                string[] parts = new string[5];
                parts[0] = "Error parsing boolean value \"";
                parts[1] = this.name;
                parts[2] = "\": [";
                parts[3] = this.value;
                parts[4] = "]";
                throw new DataException(code, string.Concat(parts));
            }
            return result;
        }

        /// <summary>
        /// Keywords map to 1 or 0 before any numeric parsing, so "true" gives 1. Other text with a
        /// 0x prefix (checked after lowercasing, so 0X also matches) has the rest passed to
        /// StringUtil2.vW and cast to int; everything else goes to int.Parse. Any exception from
        /// either path is rethrown as DataException 202.
        /// </summary>
        public int GetInt()
        {
            string text = this.value.ToLower().Trim();
            int result;
            if(text.Equals("1") || text.Equals("yes") || text.Equals("true"))
            {
                result = 1;
            }
            else if(text.Equals("0") || text.Equals("no") || text.Equals("false"))
            {
                result = 0;
            }
            else
            {
                try
                {
                    if(text.StartsWith("0x"))
                    {
                        result = (int)StringUtil2.vW(StringHelper.N(text, 2));
                    }
                    else
                    {
                        result = int.Parse(text);
                    }
                }
                catch(System.Exception)
                {
                    int code = 202;
                    string[] parts = new string[5];
                    parts[0] = "Error parsing integer value \"";
                    parts[1] = this.name;
                    parts[2] = "\": [";
                    parts[3] = this.value;
                    parts[4] = "]";
                    throw new DataException(code, string.Concat(parts));
                }
            }
            return result;
        }

        /// <summary>
        /// A bare attribute is written as its name alone. Otherwise the value is wrapped in double
        /// quotes, with CR, LF and tab written as backslash escapes, which the constructor's
        /// unescape step turns back into those three characters. Index text split off the name is
        /// not written.
        /// </summary>
        public string ToAssignmentString()
        {
            TextBuilder builder = new TextBuilder();
            builder.Md(this.name);
            if(!IsBare())
            {
                builder.Md("=");
                string text = this.GetValue();
                builder.Md("\"");
                int length = text.Length;
                for(int position = 0; position < length; position++)
                {
                    char character = text[position];
                    if(character == '\r')
                    {
                        builder.Md("\\r");
                    }
                    else if(character == '\n')
                    {
                        builder.Md("\\n");
                    }
                    else if(character == '\t')
                    {
                        builder.Md("\\t");
                    }
                    else
                    {
                        builder.Md(character);
                    }
                }
                builder.Md("\"");
            }
            return builder.ToString();
        }

    }
}
