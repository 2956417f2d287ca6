/*
 * Builds, parses and decodes BSON documents in memory. BsonDocument keeps its elements in a map
 * keyed by the upper-cased name plus a key list in insertion order, and BsonArray reuses it with
 * element names "0", "1" and so on. JsonParser reads JSON-like text one character at a time
 * through numbered states and hands each raw value to SetElement. There CreateElement turns quoted
 * text, calls such as NumberLong(...), literals, regexes and numbers into typed BsonElements.
 * BsonReader goes the other way: it takes little-endian lengths, type bytes, names and values from
 * a ByteReader and adds them through AppendTyped. Each value class also reports its binary size
 * through GetSize and renders itself as text through ToJsonString.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace App.CertificateSelection
{
    /// <summary>
    /// An ordered set of named elements where lookups ignore case. Each name is upper-cased to form
    /// its key, the key list keeps insertion order, and the element itself keeps the name as given,
    /// so "a" and "A" count as the same element and the first one added wins.
    /// </summary>
    internal class BsonDocument : BsonValue
    {
        /// <summary>
        /// A single static instance shared by every caller, so anything appended to it is visible
        /// wherever Empty is used.
        /// </summary>
        public static BsonDocument Empty = new BsonDocument();

        /// <summary>
        /// Maps each upper-cased name to its BsonElement; it is filled through AddElement and read
        /// through FindElement.
        /// </summary>
        private ElementDictionary elements = new ElementDictionary();

        /// <summary>
        /// Holds the upper-cased keys in insertion order; Count, KeyAt, GetSize and ToJsonString
        /// all walk this list, so output follows the order in which elements were added.
        /// </summary>
        private ElementList keys = new ElementList();

        /// <summary>
        /// Type code 3 is the same code AppendDocument uses for a nested document.
        /// </summary>
        public BsonDocument() : base(3)
        {
        }

        /// <summary>
        /// Lets subclasses such as BsonArray start out empty under their own type code.
        /// </summary>
        protected internal BsonDocument(int type) : base(type)
        {
        }

        /// <summary>
        /// Takes over the key list and element map fields of the source instead of adding elements
        /// one by one, so the new instance has the same elements in the same order under another
        /// type code; ReadArray uses this to turn a decoded document into a BsonArray.
        /// </summary>
        internal BsonDocument(int type, BsonDocument source) : base(type)
        {
            keys = source.keys;
            this.elements = source.elements;
        }

        /// <summary>
        /// Passes options 0, so unquoted values can become numbers, booleans, null or regexes
        /// instead of staying strings.
        /// </summary>
        public static BsonDocument Parse(string json)
        {
            BsonDocument document = Parse(json, 0);
            return document;
        }

        /// <summary>
        /// Returns null when the text has no '{' or '[' before it ends, because the parser creates
        /// its result only on one of those characters; a leading '[' yields a BsonArray. Setting
        /// bit 1 of options keeps plain unquoted values as strings (see CreateElement).
        /// </summary>
        public static BsonDocument Parse(string json, int options)
        {
            JsonParser parser = new JsonParser(options);
            parser.Parse(json);
            BsonDocument document = parser.GetResult();
            return document;
        }

        /// <summary>
        /// Infers the type and converted value from the content of value (CreateElement) before
        /// adding it; if a name equal to this one ignoring case already exists, the existing
        /// element stays unchanged.
        /// </summary>
        public void SetElement(string name, object value, int options)
        {
            AddElement(name, CreateElement(name, value, options));
        }

        /// <summary>
        /// The typed Append methods skip the content checks in CreateElement and store the value
        /// exactly as given under a fixed code: 1 double, 2 string, 3 document, 4 array, 5 binary,
        /// 10 null and 16 int32.
        /// </summary>
        public void AppendDouble(string name, double value)
        {
            AppendTyped(1, name, value);
        }

        public void AppendString(string name, string value)
        {
            AppendTyped(2, name, value);
        }

        public void AppendDocument(string name, BsonDocument value)
        {
            AppendTyped(3, name, value);
        }

        public void AppendArray(string name, BsonArray value)
        {
            AppendTyped(4, name, value);
        }

        public void AppendBinary(string name, BsonBinary value)
        {
            AppendTyped(5, name, value);
        }

        public void AppendNull(string name)
        {
            AppendTyped(10, name, null);
        }

        public void AppendInt32(string name, int value)
        {
            AppendTyped(16, name, value);
        }

        /// <summary>
        /// Returns the stored key, which is the upper-cased form of the name; indexes outside 0 to
        /// Count() - 1 throw IndexOutOfRange.
        /// </summary>
        public string KeyAt(int index)
        {
            string result;
            if (index > -1 && index < Count())
            {
                result = (string)keys.q(index);
            }
            else
            {
                throw new MongoBsonException(ErrorMessages3.IndexOutOfRange);
            }
            return result;
        }

        /// <summary>
        /// Resolves position to key to element, so this returns the name as originally given: a
        /// field added as "Name" gives "NAME" from KeyAt but "Name" here.
        /// </summary>
        public string ElementNameAt(int index)
        {
            BsonElement element = FindElement(KeyAt(index));
            string result;
            if (element != null)
            {
                result = element.GetName();
            }
            else
            {
                throw new MongoBsonException(ErrorMessages3.ElementNotFound);
            }
            return result;
        }

        /// <summary>
        /// Applies the same range check as KeyAt, then the case-insensitive lookup.
        /// </summary>
        public object GetValueAt(int index)
        {
            object result = GetValue(KeyAt(index));
            return result;
        }

        /// <summary>
        /// Returns null both for a missing name and for an element stored with a null value, so
        /// callers cannot tell the two apart; a null or empty name throws EmptyKey from
        /// FindElement.
        /// </summary>
        public object GetValue(string name)
        {
            BsonElement element = FindElement(name);
            object result;
            if (element != null)
            {
                result = element.GetValue();
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// The key count equals the element count because AddElement adds to both collections or to
        /// neither.
        /// </summary>
        public int Count()
        {
            int count = this.keys.U();
            return count;
        }

        /// <summary>
        /// Adds 4 bytes for the length prefix, then for each element one type byte, the
        /// GetStringSize of its name and the GetByteSize of its value, and finally one closing
        /// byte, so an empty document measures 5. An empty key or name throws instead of being
        /// counted.
        /// </summary>
        public override int GetSize()
        {
            int size = 4;
            int index = 0;
            while (index < this.Count())
            {
                string key = (string)this.keys.q(index);
                if (string.IsNullOrEmpty(key))
                {
                    throw new MongoBsonException(ErrorMessages3.EmptyKey);
                }
                BsonElement element = this.FindElement(key);
                if (element != null)
                {
                    int type = element.GetElementType();
                    string name = element.GetName();
                    object value = element.GetValue();
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new MongoBsonException(ErrorMessages3.EmptyElementName);
                    }
                    size++;
                    size += BsonValue.GetStringSize(name, true);
                    size += BsonValue.GetByteSize(type, value);
                }
                index++;
            }
            size++;
            return size;
        }

        public override string ToString()
        {
            string result = this.ToJsonString(false);
            return result;
        }

        /// <summary>
        /// Walks the keys by index and passes each element's original name, not the upper-cased
        /// key, together with FormatValue(json) to the builder; an OperationException raised for
        /// one element is swallowed and the loop moves on.
        /// </summary>
        public override string ToJsonString(bool json)
        {
            PathBuilder builder = new PathBuilder();
            builder.rT("{ ");
            int index = 0;
            while (index < this.Count())
            {
                try
                {
                    string key = this.KeyAt(index);
                    BsonElement element = this.FindElement(key);
                    if (index > 0)
                    {
                        builder.rT(", ");
                    }
                    builder.rT("\"").rT(element.GetName()).rT("\": ").rT(element.FormatValue(json));
                }
                catch (OperationException)
                {
                }
                index++;
            }
            builder.rT(" }");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Looks up through KeyAt, so an index out of range throws rather than returning null.
        /// </summary>
        internal BsonElement GetElementAt(int index)
        {
            BsonElement element = this.FindElement(this.KeyAt(index));
            return element;
        }

        /// <summary>
        /// Upper-cases the name before the lookup, so "id", "Id" and "ID" all find the same
        /// element; returns null when nothing matches and throws EmptyKey for a null or empty name.
        /// </summary>
        internal BsonElement FindElement(string name)
        {
            BsonElement result;
            if (!string.IsNullOrEmpty(name))
            {
                string key = name.ToUpper();
                if (this.elements.ContainsKey(key))
                {
                    result = (BsonElement)this.elements.k(key);
                    return result;
                }
            }
            else
            {
                throw new MongoBsonException(ErrorMessages3.EmptyKey);
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Updates the map and the key list together so that Count, index access and name lookup
        /// stay in step. A name whose upper-cased form is already present is dropped without error,
        /// keeping the first element.
        /// </summary>
        internal void AddElement(string name, BsonElement element)
        {
            if (!string.IsNullOrEmpty(name))
            {
                string key = name.ToUpper();
                if (!this.elements.ContainsKey(key))
                {
                    this.elements.C(key, element);
                    this.keys.Add(key);
                }
            }
            else
            {
                throw new MongoBsonException(ErrorMessages3.EmptyKey);
            }
        }

        /// <summary>
        /// Called by the Append methods and by BsonReader, which supply an already decoded value
        /// together with its type code.
        /// </summary>
        internal void AppendTyped(int type, string name, object value)
        {
            AddElement(name, new BsonElement(type, name, value));
        }

        /// <summary>
        /// Picks the type and value from the runtime type of the input and, for strings, from the
        /// trimmed text, tried in this order: quoted text, a function call, the null, true and
        /// false literals, a regex, the string option, then int, long and double. Any input that is
        /// not a BsonArray, BsonDocument or string throws UnsupportedObjectType.
        /// </summary>
        private static BsonElement CreateElement(string name, object input, int options)
        {
            int type = 2;
            object value = input;
            // BsonArray is tested before BsonDocument because it derives from it; in the other
            // order, arrays would be stored under type 3.
            if (input is BsonArray)
            {
                type = 4;
                value = input;
            }
            else if (input is BsonDocument)
            {
                type = 3;
                value = input;
            }
            else if (input is string)
            {
                // Surrounding whitespace is removed first, so " 42 " is handled the same as "42".
                string text = ((string)input).Trim();
                if (BsonValue.IsQuoted(text))
                {
                    type = 2;
                    value = BsonValue.StripQuotes(text);
                }
                else
                {
                    string[] call = new string[2];
                    // On success, call[0] is compared with the known function names and call[1]
                    // goes to the matching converter.
                    if (BsonValue.TryParseFunctionCall(text, call))
                    {
                        string function = call[0];
                        string argument = call[1];
                        // Each recognised function fixes the type code: ObjectIdType 7,
                        // IsoDateType 9, TimestampType 17, NumberIntType 16, NumberLongType 18 and
                        // BinDataType 5.
                        if (function.Equals(BsonValue.ObjectIdType))
                        {
                            type = 7;
                            // BsonObjectId.Parse accepts exactly 24 characters and throws
                            // otherwise.
                            value = BsonObjectId.Parse(argument);
                        }
                        else if (function.Equals(BsonValue.IsoDateType))
                        {
                            type = 9;
                            value = BsonValue.ToUnixMilliseconds(argument);
                        }
                        else if (function.Equals(BsonValue.TimestampType))
                        {
                            type = 17;
                            value = BsonValue.ParseTimestamp(argument);
                        }
                        else if (function.Equals(BsonValue.NumberIntType))
                        {
                            // A failed parse, such as "abc" or a number outside the int range, is
                            // rethrown as a MongoBsonException wrapping the original error.
                            type = 16;
                            try
                            {
                                value = int.Parse(argument);
                            }
                            catch (Exception ex)
                            {
                                throw new MongoBsonException(ex);
                            }
                        }
                        else if (function.Equals(BsonValue.NumberLongType))
                        {
                            type = 18;
                            try
                            {
                                value = long.Parse(argument);
                            }
                            catch (Exception ex)
                            {
                                throw new MongoBsonException(ex);
                            }
                        }
                        else if (function.Equals(BsonValue.BinDataType))
                        {
                            // parts[0] must parse as the integer subtype, and parts[1] is trimmed
                            // and unquoted before BsonBinary.Create decodes it; a missing part or
                            // a bad number ends as a MongoBsonException.
                            type = 5;
                            string[] parts = StringUtil.I(argument, ",");
                            try
                            {
                                int subtype = int.Parse(parts[0]);
                                string data = parts[1].Trim();
                                value = BsonBinary.Create(subtype, BsonValue.StripQuotes(data));
                            }
                            catch (Exception ex)
                            {
                                throw new MongoBsonException(ex);
                            }
                        }
                        else
                        {
                            // Any other function name is an error, and the message carries the
                            // name in single quotes.
                            throw new MongoBsonException(ErrorMessages3.FunctionNotDefined + "'" + function + "'");
                        }
                    }
                    else if (text.Equals(BsonValue.NullText))
                    {
                        value = null;
                        type = 10;
                    }
                    else if (text.Equals(BsonValue.TrueText) || text.Equals(BsonValue.FalseText))
                    {
                        // Both literals must match exactly, with no case folding, and only
                        // TrueText produces true.
                        value = text.Equals(BsonValue.TrueText);
                        type = 8;
                    }
                    else
                    {
                        // parsed records whether an earlier step has already chosen the type, so
                        // each later attempt is skipped once one succeeds.
                        bool parsed = false;
                        // Text that begins with '/' and has a further '/' in rest becomes a
                        // BsonRegex with type 11, split at lastSlash into pattern and options; a
                        // lone "/" or text with no second slash falls through to the number
                        // attempts.
                        if (text.StartsWith("/") && text.Length > 1)
                        {
                            string rest = StringUtil.e(text, 1);
                            int lastSlash = rest.LastIndexOf("/");
                            if (lastSlash > -1)
                            {
                                string pattern = StringUtil.B(rest, 0, lastSlash);
                                string regexOptions = StringUtil.B(rest, lastSlash + 1, rest.Length);
                                value = new BsonRegex(pattern, regexOptions);
                                type = 11;
                                parsed = true;
                            }
                        }
                        // When bit 1 of options is set, any value that reaches this point is kept
                        // as the trimmed text with type 2, even one already taken as a regex
                        // above.
                        if ((options & 1) > 0)
                        {
                            type = 2;
                            value = text;
                            parsed = true;
                        }
                        // Numbers are tried from narrowest to widest: "42" becomes int32 (16);
                        // "3000000000" overflows int.Parse and becomes int64 (18); "1.5" fails
                        // both and becomes a double (1). Each failure is swallowed, so text that
                        // none of them accept, such as abc, stays a type 2 string holding the
                        // trimmed text.
                        try
                        {
                            if (!parsed)
                            {
                                value = int.Parse(text);
                                type = 16;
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
                                value = long.Parse(text);
                                type = 18;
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
                                // double.Parse uses the invariant culture, so the decimal
                                // separator is always '.'.
                                value = double.Parse(text, CultureInfo.InvariantCulture);
                                type = 1;
                                parsed = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else
            {
                throw new MongoBsonException(ErrorMessages3.UnsupportedObjectType);
            }
            // The element keeps name exactly as given; AddElement derives the upper-cased key from
            // it.
            BsonElement element = new BsonElement(type, name, value);
            return element;
        }
    }

    /// <summary>
    /// A BsonDocument with type code 4 whose elements are named by their decimal positions; lookup
    /// and ordering work as in BsonDocument.
    /// </summary>
    internal class BsonArray : BsonDocument
    {
        public BsonArray() : base(4)
        {
        }

        public BsonArray(BsonDocument source) : base(4, source)
        {
        }

        /// <summary>
        /// Names each new item after the current count, so items are numbered from 0 in order;
        /// upper-casing leaves digits unchanged, so keys and names match.
        /// </summary>
        public void AppendItem(BsonDocument item)
        {
            AppendDocument(this.Count() + "", item);
        }

        public override string ToString()
        {
            string result = this.ToJsonString(false);
            return result;
        }

        /// <summary>
        /// Follows the same walk as BsonDocument.ToJsonString but passes only each element's
        /// FormatValue(json) to the builder, without names.
        /// </summary>
        public override string ToJsonString(bool json)
        {
            PathBuilder builder = new PathBuilder();
            builder.rT("[ ");
            int index = 0;
            while (index < this.Count())
            {
                try
                {
                    string key = this.KeyAt(index);
                    BsonElement element = this.FindElement(key);
                    if (index > 0)
                    {
                        builder.rT(", ");
                    }
                    builder.rT(element.FormatValue(json));
                }
                catch (OperationException)
                {
                }
                index++;
            }
            builder.rT(" ]");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// A binary value with a subtype and raw bytes, type code 5.
    /// </summary>
    internal class BsonBinary : BsonValue
    {
        private static string TypeName = "BinData";

        private int subtype;

        private byte[] data;

        /// <summary>
        /// The subtype defaults to 0.
        /// </summary>
        public BsonBinary(byte[] data) : this(0, data)
        {
        }

        public BsonBinary(int subtype, byte[] data) : base(5)
        {
            this.subtype = subtype;
            this.data = data;
        }

        /// <summary>
        /// The text is decoded by BsonValue.DecodeBase64; the JSON parser reaches this method
        /// through the BinData branch of CreateElement.
        /// </summary>
        public static BsonBinary Create(int subtype, string text)
        {
            byte[] data = BsonValue.DecodeBase64(text);
            BsonBinary result = new BsonBinary(subtype, data);
            return result;
        }

        public int GetSubtype()
        {
            int subtype = this.subtype;
            return subtype;
        }

        public byte[] GetData()
        {
            byte[] data = this.data;
            return data;
        }

        /// <summary>
        /// Returns the data as base64, encoding an empty array when data is null.
        /// </summary>
        public new string CreateMaxKey()
        {
            byte[] bytes = this.data;
            if (bytes == null)
            {
                bytes = new byte[0];
            }
            string text = BsonValue.EncodeBase64(bytes);
            return text;
        }

        public override string ToString()
        {
            string result = this.ToJsonString(false);
            return result;
        }

        /// <summary>
        /// When json is true, fills BsonValue.BinaryFormat with the base64 text and the subtype;
        /// otherwise it passes TypeName and the argument text made of the subtype, a comma and the
        /// quoted base64 to FormatFunctionCall.
        /// </summary>
        public override string ToJsonString(bool json)
        {
            string result;
            if (json)
            {
                result = string.Format(BsonValue.BinaryFormat, this.CreateMaxKey(), this.subtype);
            }
            else
            {
                result = BsonValue.FormatFunctionCall(TypeName, string.Concat(new object[]
					{
						this.subtype,
						", \"",
						this.CreateMaxKey(),
						"\""
					}), false);
            }
            return result;
        }

        /// <summary>
        /// Counts a 4-byte length and a 1-byte subtype, plus a second 4-byte length when the
        /// subtype is 2, matching ReadBinary. For example, 10 bytes of subtype 0 give 4 + 1 + 10 =
        /// 15, and the same bytes with subtype 2 give 19.
        /// </summary>
        public override int GetSize()
        {
            int size = 4;
            size++;
            if (this.GetSubtype() == 2)
            {
                size += 4;
            }
            size += this.data.Length;
            return size;
        }
    }

    /// <summary>
    /// Code text with a scope document, type code 15; the code is kept in the inherited Text
    /// property.
    /// </summary>
    internal class BsonCodeWithScope : BsonValue
    {
        private BsonDocument scope;

        public BsonCodeWithScope(string code, BsonDocument scope) : base(15)
        {
            this.Text = code;
            this.scope = scope;
        }

        public string GetCode()
        {
            string code = this.Text;
            return code;
        }

        public BsonDocument GetScope()
        {
            BsonDocument scope = this.scope;
            return scope;
        }

        /// <summary>
        /// Adds 4 bytes for the total length, the size of the code string and the full size of the
        /// scope document; these are the same parts ReadCodeWithScope checks against its length
        /// prefix.
        /// </summary>
        public override int GetSize()
        {
            int size = 4;
            size += BsonValue.GetStringSize(this.GetCode(), false);
            size += this.GetScope().GetSize();
            return size;
        }
    }

    /// <summary>
    /// Holds a type code, the name as given and a value, all set once in the constructor and only
    /// read afterwards; formatting is passed to BsonValue.FormatValue with the type code.
    /// </summary>
    internal sealed class BsonElement
    {
        private int type;

        private string name;

        private object value;

        internal BsonElement(int type, string name, object value)
        {
            this.type = type;
            this.name = name;
            this.value = value;
        }

        public int GetElementType()
        {
            int type = this.type;
            return type;
        }

        public string GetName()
        {
            string name = this.name;
            return name;
        }

        public object GetValue()
        {
            object value = this.value;
            return value;
        }

        public string GetTypeName()
        {
            string text = BsonValue.GetTypeName(this.type);
            return text;
        }

        public override string ToString()
        {
            string result = BsonValue.FormatValue(this.type, this.value, false);
            return result;
        }

        /// <summary>
        /// ToString always uses the non-JSON style, while this overload lets the caller choose.
        /// </summary>
        public string FormatValue(bool json)
        {
            string result = BsonValue.FormatValue(this.type, this.value, json);
            return result;
        }
    }

    /// <summary>
    /// Parses one JSON-like object or array. The states are: 101 waiting for '{' or '[', 201 before
    /// a key, 202 in a key, 302 expecting a colon, 401 before a value, 402 in a value, 501 before
    /// an array item, 502 in an array item and 102 finished. Raw value text builds up in buffer and
    /// is converted through SetElement only when its field or item ends, while nested objects and
    /// arrays are handled by child parsers over the same text.
    /// </summary>
    internal sealed class JsonParser
    {
        private string text;

        private int options;
        /// <summary>
        /// Holds the current state; ParseFrom stops once it becomes 102.
        /// </summary>
        private int state = 0;

        /// <summary>
        /// Holds the active quote character, or '\0' outside quotes; commas, brackets and
        /// parentheses inside quotes stay part of the value.
        /// </summary>
        private char quoteChar = '\0';
        /// <summary>
        /// Counts the open parentheses in the current value, so a comma inside a call such as
        /// BinData(0, "...") does not end the field.
        /// </summary>
        private int parenDepth = 0;

        /// <summary>
        /// 0 outside a regex literal, 1 just after the opening slash was seen at the start of a
        /// value, 2 inside the pattern until an unescaped closing slash.
        /// </summary>
        private int regexState = 0;
        /// <summary>
        /// True when the previous character was a backslash that escapes the next one, inside
        /// quotes or a regex.
        /// </summary>
        private bool escaped = false;

        private BsonDocument result = null;
        /// <summary>
        /// Index of the current character in text; after a child parser finishes, the parent sets
        /// this from the child's end position so it can resume.
        /// </summary>
        private int position = 0;

        /// <summary>
        /// Null until the first TakeBuffer call; each state that starts a key, value or item calls
        /// TakeBuffer first, so AppendChar has a buffer to add to.
        /// </summary>
        private PathBuilder buffer = null;

        /// <summary>
        /// The key of the field being read, set when state 202 ends.
        /// </summary>
        private string key = null;

        /// <summary>
        /// The document or array a child parser returned for the current value; when set, it takes
        /// the place of the buffered text at the next separator and is then cleared.
        /// </summary>
        private object nestedValue = null;

        public JsonParser(int options)
        {
            this.options = options;
        }

        public BsonDocument GetResult()
        {
            BsonDocument result = this.result;
            return result;
        }

        public int GetPosition()
        {
            int position = this.position;
            return position;
        }

        public void Parse(string text)
        {
            this.ParseFrom(text, 0);
        }

        /// <summary>
        /// Feeds characters from start until the state reaches 102 or the text runs out, moving
        /// position forward after each one, so when a closing bracket ends parsing, GetPosition
        /// points just past it. Text that ends early leaves a partly filled result and raises no
        /// error.
        /// </summary>
        public void ParseFrom(string text, int start)
        {
            this.state = 101;
            this.text = text;
            int length = text.Length;
            this.position = start;
            while (this.state != 102 && this.position < length)
            {
                this.ProcessChar(text[this.position]);
                this.position++;
            }
        }

        protected internal void ProcessChar(char c)
        {
            HandleChar(c);
        }

        private void HandleChar(char c)
        {
            // The blocks below are not exclusive: when a block changes the state and sets current,
            // the same character falls through to the next block, so the first character of an
            // unquoted key moves 201 to 202 and is then kept as part of the key.
            int current = this.state;
            if (current == 101)
            {
                if (IsWhitespace(c))
                {
                    return;
                }
                // Any other non-whitespace character before the opening bracket is ignored.
                if (c == '{')
                {
                    this.state = 201;
                    this.StartDocument();
                }
                else if (c == '[')
                {
                    this.state = 501;
                    this.StartArray();
                }
                return;
            }
            if (current == 501)
            {
                if (IsWhitespace(c))
                {
                    return;
                }
                // The first non-whitespace character of an item starts it and is handled by the
                // 502 block right away.
                this.state = 502;
                this.TakeBuffer();
                current = 502;
            }
            if (current == 502)
            {
                bool[] nested = new bool[1];
                bool inQuoteItem = this.quoteChar != '\0';
                // Inside quotes, '{' and '[' are plain text; outside quotes they hand the rest of
                // the text to a child parser, whose result becomes the item.
                object value = inQuoteItem ? null : this.ParseNestedValue(c, nested);
                if (nested[0])
                {
                    this.nestedValue = value;
                    return;
                }
                if (IsQuote(c) && !this.escaped)
                {
                    if (this.quoteChar == '\0')
                    {
                        this.quoteChar = c;
                    }
                    else if (this.quoteChar == c)
                    {
                        this.quoteChar = '\0';
                    }
                }
                else if (c == '(' && !inQuoteItem)
                {
                    this.parenDepth++;
                }
                else if (c == ')' && !inQuoteItem)
                {
                    this.parenDepth--;
                }
                // A backslash escapes only inside quotes, and a backslash that was itself escaped
                // does not escape the next character, so in "a\\" the final quote still closes the
                // string.
                this.escaped = inQuoteItem && !this.escaped && c == '\\';
                // Commas inside parentheses, as in BinData(0, "..."), or inside quotes belong to
                // the value, so only a comma at depth 0 outside quotes ends an item.
                if (c == ',' && this.parenDepth == 0 && !inQuoteItem)
                {
                    this.state = 501;
                    // A nested result takes priority over buffered text, and an empty buffer
                    // becomes a null item in AddArrayItem: "[1,,2]" stores 1, null and 2 under
                    // "0", "1" and "2".
                    this.AddArrayItem(this.nestedValue != null ? this.nestedValue : this.TakeBuffer());
                    this.nestedValue = null;
                }
                else if (c == ']' && this.parenDepth == 0 && !inQuoteItem)
                {
                    // An empty buffer adds no item, so "[]" stays empty.
                    this.state = 102;
                    object item = this.nestedValue != null ? this.nestedValue : this.TakeBuffer();
                    if (this.nestedValue != null || ((string)item).Trim().Length > 0)
                    {
                        this.AddArrayItem(item);
                    }
                    this.nestedValue = null;
                }
                else
                {
                    this.AppendChar(c);
                }
                return;
            }
            // Whitespace between fields is skipped and a quote starts a quoted key. A '}' here
            // closes the object, so "{}" and a trailing comma before '}' both end cleanly; any
            // other character starts an unquoted key.
            if (current == 201)
            {
                if (IsWhitespace(c))
                {
                    return;
                }
                if (IsQuote(c))
                {
                    this.state = 202;
                    this.quoteChar = c;
                    this.TakeBuffer();
                    return;
                }
                if (c == '}')
                {
                    this.state = 102;
                    return;
                }
                this.state = 202;
                this.quoteChar = '\0';
                this.TakeBuffer();
                current = 202;
            }
            if (current == 202)
            {
                // A quoted key ends only at the same quote character that opened it, so a colon or
                // the other kind of quote inside it stays in the key.
                if (IsQuote(c) && c == this.quoteChar)
                {
                    this.key = this.TakeBuffer();
                    this.state = 302;
                    this.quoteChar = '\0';
                    return;
                }
                // In an unquoted key, every character up to the colon is kept, spaces included;
                // AddField trims them later.
                if (!IsColon(c) || this.quoteChar != '\0')
                {
                    this.AppendChar(c);
                    return;
                }
                // The colon that ended an unquoted key falls through to 302, which accepts it and
                // moves to 401.
                this.key = this.TakeBuffer();
                this.state = 302;
                current = 302;
            }
            if (current == 302)
            {
                if (IsWhitespace(c))
                {
                    return;
                }
                // After a quoted key, only whitespace and then a colon may follow; anything else
                // throws InvalidJsonMarkup together with ExpectsColon.
                if (IsColon(c))
                {
                    this.state = 401;
                }
                else
                {
                    this.ThrowError(ErrorMessages3.ExpectsColon);
                }
                return;
            }
            if (current == 401)
            {
                if (IsWhitespace(c))
                {
                    return;
                }
                // A value that begins with '/' switches to regex mode, where commas and braces are
                // copied as text until the closing slash.
                if (c == '/')
                {
                    this.regexState = 1;
                }
                this.state = 402;
                this.TakeBuffer();
                current = 402;
            }
            if (current == 402)
            {
                if (this.regexState == 0)
                {
                    bool[] nested = new bool[1];
                    object value = this.quoteChar != '\0' ? null : this.ParseNestedValue(c, nested);
                    if (nested[0])
                    {
                        this.nestedValue = value;
                        return;
                    }
                    if (IsQuote(c) && !this.escaped)
                    {
                        if (this.quoteChar == '\0')
                        {
                            this.quoteChar = c;
                        }
                        else if (this.quoteChar == c)
                        {
                            this.quoteChar = '\0';
                        }
                    }
                    else if (c == '(' && this.quoteChar == '\0')
                    {
                        this.parenDepth++;
                    }
                    else if (c == ')' && this.quoteChar == '\0')
                    {
                        this.parenDepth--;
                    }
                    bool inQuote = this.quoteChar != '\0';
                    this.escaped = inQuote && !this.escaped && c == '\\';
                    // At depth 0 and outside quotes, a ',' stores the field and returns to 201 for
                    // the next key, and a '}' stores it and finishes.
                    if (c == ',' && this.parenDepth == 0 && !inQuote)
                    {
                        this.state = 201;
                        this.AddField(this.key, this.nestedValue != null ? this.nestedValue : this.TakeBuffer());
                        this.nestedValue = null;
                    }
                    else if (c == '}' && this.parenDepth == 0 && !inQuote)
                    {
                        this.state = 102;
                        this.AddField(this.key, this.nestedValue != null ? this.nestedValue : this.TakeBuffer());
                        this.nestedValue = null;
                    }
                    else
                    {
                        this.AppendChar(c);
                    }
                }
                else
                {
                    // Every character of the regex, both slashes included, goes into the buffer so
                    // that CreateElement can recognise the slash-delimited form.
                    this.AppendChar(c);
                    if (this.regexState == 2)
                    {
                        if (!this.escaped && c == '/')
                        {
                            this.regexState = 0;
                        }
                        if (c == '\\')
                        {
                            this.escaped = !this.escaped;
                        }
                        else
                        {
                            this.escaped = false;
                        }
                    }
                    // The check for the closing slash runs before regexState moves from 1 to 2, so
                    // the opening slash, the first character handled here, is never taken as the
                    // closing one. Once regexState is back at 0, the option letters and the ',' or
                    // '}' that follows take the normal path.
                    if (this.regexState == 1)
                    {
                        this.regexState = 2;
                    }
                }
            }
        }

        /// <summary>
        /// For '{' or '[', clears the buffered text, runs a child parser over the same text
        /// starting at this character, and sets position to one before the child's end so the
        /// caller's increment lands just after the closing bracket. For {"a":{"b":1},"c":2}, the
        /// child starts at index 5 and stops at position 12, after the '}' at 11; the parent sets
        /// 11 and resumes at the ',' at 12.
        /// </summary>
        protected internal object ParseNestedValue(char c, bool[] nested)
        {
            object result;
            if (c == '{' || c == '[')
            {
                this.TakeBuffer();
                JsonParser parser = new JsonParser(this.options);
                parser.ParseFrom(this.text, this.position);
                this.position = parser.GetPosition() - 1;
                nested[0] = true;
                result = parser.GetResult();
            }
            else
            {
                nested[0] = false;
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Every parse error carries InvalidJsonMarkup followed by the specific message.
        /// </summary>
        private void ThrowError(string message)
        {
            throw new MongoBsonException(ErrorMessages3.InvalidJsonMarkup + " " + message);
        }

        /// <summary>
        /// Each parser instance fills a single result; every nested value gets a parser of its own.
        /// </summary>
        private void StartDocument()
        {
            this.result = new BsonDocument();
        }

        private void StartArray()
        {
            this.result = new BsonArray();
        }

        /// <summary>
        /// Names each item after the current count, so items are numbered from 0 in order; an
        /// empty-string item is stored as null instead of going through SetElement.
        /// </summary>
        private void AddArrayItem(object value)
        {
            string name = this.result.Count() + "";
            if (!"".Equals(value))
            {
                this.result.SetElement(name, value, this.options);
            }
            else
            {
                this.result.AppendNull(name);
            }
        }

        /// <summary>
        /// Keys are trimmed, and a field whose key is empty is dropped without error, so {"":1}
        /// gives an empty document.
        /// </summary>
        private void AddField(string name, object value)
        {
            if (name == null)
            {
                name = "";
            }
            else
            {
                name = name.Trim();
            }
            if (name.Length > 0)
            {
                this.result.SetElement(name, value, this.options);
            }
        }

        private void AppendChar(char c)
        {
            this.buffer.rT(c);
        }

        /// <summary>
        /// Returns the text collected so far, or null before any buffer exists, and always starts a
        /// fresh buffer; states call it both to read text and to discard leftovers.
        /// </summary>
        private string TakeBuffer()
        {
            string result = null;
            if (this.buffer != null)
            {
                result = this.buffer.ToString();
            }
            this.buffer = new PathBuilder();
            return result;
        }

        private static bool IsColon(char c)
        {
            bool result = c == ':';
            return result;
        }

        /// <summary>
        /// Only these five characters are skipped; any other character, such as a non-breaking
        /// space, counts as content in the states that skip whitespace.
        /// </summary>
        private static bool IsWhitespace(char c)
        {
            bool result = c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f';
            return result;
        }

        private static bool IsSingleQuote(char c)
        {
            bool result = c == '\'';
            return result;
        }

        private static bool IsDoubleQuote(char c)
        {
            bool result = c == '"';
            return result;
        }

        /// <summary>
        /// Single and double quotes can both delimit keys and values.
        /// </summary>
        private static bool IsQuote(char c)
        {
            bool result = JsonParser.IsSingleQuote(c) || JsonParser.IsDoubleQuote(c);
            return result;
        }
    }

    /// <summary>
    /// A symbol value, type code 13, kept in the inherited Text property; its size is the size of
    /// that string alone.
    /// </summary>
    internal class BsonSymbol : BsonValue
    {
        public BsonSymbol(string symbol) : base(13)
        {
            this.Text = symbol;
        }

        public string GetSymbol()
        {
            string symbol = this.Text;
            return symbol;
        }

        public override int GetSize()
        {
            int result = BsonValue.GetStringSize(this.GetSymbol(), false);
            return result;
        }
    }

    /// <summary>
    /// Message texts for the exceptions in this code; ThrowError and the FunctionNotDefined error
    /// add more text to them.
    /// </summary>
    internal sealed class ErrorMessages3
    {
        public static string InvalidJsonMarkup = "Invalid JSON markup.";

        public static string ExpectsColon = "Expects a colon.";

        public static string ExpectsQuote = "Expects a quote.";

        public static string FunctionNotDefined = "The function is not defined.";

        public static string InvalidBsonMessage = "The BSON message is invalid.";

        public static string EmptyElementName = "The element name can't be empty.";

        public static string UnsupportedElement = "The element is not supported.";

        public static string DeprecatedElement = "The element is Deprecated.";

        public static string EmptyKey = "The key can't be empty.";

        public static string UnsupportedType = "The type is not supported. ";

        public static string TypeMismatch = "The types are not match. ";

        public static string ElementNotFound = "The element doesn't exist. ";

        public static string CannotReadBytes = "Cannot read bytes from the stream.";

        public static string CannotWriteBytes = "Cannot write bytes to the stream.";

        public static string IndexOutOfRange = "The index is out of range.";

        public static string UnsupportedObjectType = "The object type is not supported.";
    }

    /// <summary>
    /// A twelve-byte identifier with type code 7, created from raw bytes, from 24 hex characters by
    /// Parse, or by Generate.
    /// </summary>
    internal class BsonObjectId : BsonValue
    {
        /// <summary>
        /// Generate subtracts this tick count before dividing by 10,000,000, the number of ticks in
        /// a second.
        /// </summary>
        private static long EpochTicks = 621355968000000000L;

        private static object SyncRoot = new object();

        /// <summary>
        /// Starts at a random value; NextCounter increments it under SyncRoot.
        /// </summary>
        private static int counter = new Random().Next();

        private byte[] bytes;

        public static string TypeName = "ObjectId";

        public static BsonObjectId Empty = new BsonObjectId(new byte[12]);

        public BsonObjectId(byte[] bytes) : base(7)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes it changes this identifier.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] bytes = this.bytes;
            return bytes;
        }

        /// <summary>
        /// Fills twelve bytes, each multi-byte field written low byte first: bytes 0-3 hold the
        /// seconds value, 4-6 the first three bytes of the MD5 hash of the host name, 7-8 the low
        /// 16 bits of the process id and 9-11 the low 24 bits of the counter. For a seconds value
        /// of 0x12345678, bytes 0-3 are 78 56 34 12.
        /// </summary>
        public static BsonObjectId Generate()
        {
            byte[] array = new byte[12];
            DateTimeFormatter now = DateTimeFormatter.G();
            // The difference is turned into whole seconds; only the low 32 bits are kept, and they
            // are then stored as four bytes.
            int time = unchecked((int)(4294967295L & (now.k() - EpochTicks) / 10000000L));
            array[0] = (byte)(time & 255);
            array[1] = (byte)(time >> 8 & 255);
            array[2] = (byte)(time >> 16 & 255);
            array[3] = (byte)(time >> 24 & 255);
            // The host-name hash is computed again on every call.
            byte[] machine = BsonObjectId.HashHostName(BsonObjectId.GetHostName());
            array[4] = machine[0];
            array[5] = machine[1];
            array[6] = machine[2];
            int processId = BsonObjectId.GetProcessId();
            array[7] = (byte)(processId & 255);
            array[8] = (byte)(processId >> 8 & 255);
            int increment = BsonObjectId.NextCounter();
            array[9] = (byte)(increment & 255);
            array[10] = (byte)(increment >> 8 & 255);
            array[11] = (byte)(increment >> 16 & 255);
            BsonObjectId result = new BsonObjectId(array);
            return result;
        }

        /// <summary>
        /// Needs exactly 24 characters, otherwise throws InvalidJsonMarkup, and null throws the
        /// same way. int.Parse with AllowHexSpecifier turns each two-character group into one byte,
        /// so "0a" gives 10; a non-hex character raises a FormatException that is not wrapped here.
        /// </summary>
        public static BsonObjectId Parse(string hex)
        {
            BsonObjectId result;
            if (hex != null && hex.Length == 24)
            {
                byte[] array = new byte[12];
                int index = 0;
                while (index < 12)
                {
                    PathBuilder pair = new PathBuilder();
                    pair.rT(hex[index * 2]);
                    pair.rT(hex[index * 2 + 1]);
                    array[index] = (byte)int.Parse(pair.ToString(), NumberStyles.AllowHexSpecifier);
                    index++;
                }
                result = new BsonObjectId(array);
            }
            else
            {
                throw new MongoBsonException(ErrorMessages3.InvalidJsonMarkup);
            }
            return result;
        }

        public override string ToString()
        {
            string result = this.ToJsonString(false);
            return result;
        }

        /// <summary>
        /// When json is true, fills ObjectIdFormat with the result of GetAsciiText; otherwise it
        /// goes through FormatQuotedFunctionCall with the name ObjectId.
        /// </summary>
        public override string ToJsonString(bool json)
        {
            string result;
            if (json)
            {
                result = string.Format(BsonValue.ObjectIdFormat, this.GetAsciiText());
            }
            else
            {
                result = BsonValue.FormatQuotedFunctionCall(BsonObjectId.TypeName, this.GetAsciiText());
            }
            return result;
        }

        public string GetAsciiText()
        {
            byte[] bytes = MongoHelper.Br(this.bytes, false);
            string text = Encoding.ASCII.GetString(bytes);
            return text;
        }

        /// <summary>
        /// Any failure while hashing is rethrown as an OperationException that keeps only the
        /// original message.
        /// </summary>
        private static byte[] HashHostName(string hostName)
        {
            MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            md5CryptoServiceProvider.Initialize();
            try
            {
                return md5CryptoServiceProvider.ComputeHash(MongoHelper.rG(hostName));
            }
            catch (Exception ex)
            {
                throw new OperationException("", ex.Message);
            }
        }

        private static string GetHostName()
        {
            string hostName = Dns.GetHostName();
            return hostName;
        }

        private static int GetProcessId()
        {
            int id = Process.GetCurrentProcess().Id;
            return id;
        }

        /// <summary>
        /// The lock makes the increment and the read a single step, so two threads never get the
        /// value from the same increment.
        /// </summary>
        private static int NextCounter()
        {
            int value;
            object lockObject;
            Monitor.Enter(lockObject = BsonObjectId.SyncRoot);
            try
            {
                BsonObjectId.counter++;
                value = BsonObjectId.counter;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            return value;
        }
    }

    /// <summary>
    /// Decodes the BSON binary layout from a ByteReader: a document is a little-endian int32
    /// length, then elements made of a type byte, a name and a value, then a zero byte. Read errors
    /// and decoding failures come out as MongoBsonException.
    /// </summary>
    internal class BsonReader
    {
        internal static char[] CharBuffer;

        /// <summary>
        /// Reads the type, name and value in that order, so the value is consumed even when the
        /// name is empty and the element is then dropped. Any failure, including a
        /// MongoBsonException from a deeper level, is wrapped in a new MongoBsonException.
        /// </summary>
        private static void ReadElement(BsonDocument document, ByteReader reader)
        {
            try
            {
                int type = reader.ReadByte();
                string name = reader.ReadCString();
                object value = BsonReader.ReadValue(reader, type);
                if (!string.IsNullOrEmpty(name))
                {
                    document.AppendTyped(type, name, value);
                }
            }
            catch (Exception ex)
            {
                throw new MongoBsonException(ex);
            }
        }

        /// <summary>
        /// Picks the read by type code: 1 double; 2 and 13 length-prefixed strings; 3 and 4
        /// documents; 5 binary; 7 twelve raw bytes; 8 boolean; 9, 17 and 18 int64; 11 two
        /// zero-terminated strings; 15 code with scope; 16 int32. Codes 6 and 10 read nothing and
        /// give null, 12 and 14 throw DeprecatedElement, and 255 and 127 call CreateMinKey and
        /// CreateMaxKey without reading. Any other code returns null and reads nothing.
        /// </summary>
        private static object ReadValue(ByteReader reader, int type)
        {
            object result = null;
            try
            {
                switch (type)
                {
                    case 1:
                        result = reader.ReadDouble();
                        break;
                    case 2:
                        result = reader.ReadString();
                        break;
                    case 65535:
                        result = reader.ReadCString();
                        break;
                    case 3:
                        result = BsonReader.ReadDocument(reader);
                        break;
                    case 4:
                        result = BsonReader.ReadArray(reader);
                        break;
                    case 5:
                        result = BsonReader.ReadBinary(reader);
                        break;
                    case 6:
                        result = null;
                        break;
                    case 7:
                        result = new BsonObjectId(reader.ReadBytes(12));
                        break;
                    case 8:
                        result = reader.ReadBoolean();
                        break;
                    case 9:
                        result = reader.ReadInt64();
                        break;
                    case 10:
                        result = null;
                        break;
                    case 11:
                        result = new BsonRegex(reader.ReadCString(), reader.ReadCString());
                        break;
                    case 12:
                        throw new MongoBsonException(ErrorMessages3.DeprecatedElement);
                    case 13:
                        result = new BsonSymbol(reader.ReadString());
                        break;
                    case 14:
                        throw new MongoBsonException(ErrorMessages3.DeprecatedElement);
                    case 15:
                        result = BsonReader.ReadCodeWithScope(reader);
                        break;
                    case 16:
                        result = reader.ReadInt32();
                        break;
                    case 17:
                        result = reader.ReadInt64();
                        break;
                    case 18:
                        result = reader.ReadInt64();
                        break;
                    case 255:
                        result = BsonValue.CreateMinKey();
                        break;
                    case 127:
                        result = BsonValue.CreateMaxKey();
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new MongoBsonException(ex);
            }
            return result;
        }

        /// <summary>
        /// The int32 length counts its own 4 bytes, so bodyLength covers the elements plus the
        /// closing zero. Elements are read while at least two body bytes remain; then the next byte
        /// must be 0 and the bytes consumed must equal bodyLength. For the smallest document, 05 00
        /// 00 00 00, bodyLength is 1, no element is read and consumed ends at 1.
        /// </summary>
        internal static BsonDocument ReadDocument(ByteReader reader)
        {
            BsonDocument document = new BsonDocument();
            int length = 0;
            try
            {
                length = reader.ReadInt32();
            }
            catch (IOException ex)
            {
                throw new MongoBsonException(ex);
            }
            int bodyLength = length - 4;
            int start = reader.GetPosition();
            int consumed = 0;
            // HasMore also stops the loop at the end of the data, and the ReadByte below then
            // fails with an IOException.
            while (reader.HasMore())
            {
                consumed = reader.GetPosition() - start;
                if (consumed + 1 >= bodyLength)
                {
                    break;
                }
                BsonReader.ReadElement(document, reader);
            }
            try
            {
                if (reader.ReadByte() != 0)
                {
                    throw new MongoBsonException(ErrorMessages3.InvalidBsonMessage);
                }
            }
            catch (IOException ex)
            {
                throw new MongoBsonException(ex);
            }
            consumed = reader.GetPosition() - start;
            if (consumed != bodyLength)
            {
                throw new MongoBsonException(ErrorMessages3.InvalidBsonMessage);
            }
            return document;
        }

        /// <summary>
        /// The outer int32 counts itself, the code string and the scope document, so the bytes
        /// consumed after it must equal length - 4.
        /// </summary>
        private static BsonCodeWithScope ReadCodeWithScope(ByteReader reader)
        {
            BsonCodeWithScope result;
            try
            {
                int length = reader.ReadInt32();
                int bodyLength = length - 4;
                int start = reader.GetPosition();
                string code = reader.ReadString();
                BsonDocument scope = BsonReader.ReadDocument(reader);
                int consumed = reader.GetPosition() - start;
                if (consumed != bodyLength)
                {
                    throw new MongoBsonException(ErrorMessages3.InvalidBsonMessage);
                }
                result = new BsonCodeWithScope(code, scope);
            }
            catch (IOException ex)
            {
                throw new MongoBsonException(ex);
            }
            return result;
        }

        /// <summary>
        /// An array is decoded as a document and then given type code 4 through the sharing
        /// constructor, keeping its stored names "0", "1" and so on.
        /// </summary>
        private static object ReadArray(ByteReader reader)
        {
            BsonDocument document = BsonReader.ReadDocument(reader);
            object result = new BsonArray(document);
            return result;
        }

        /// <summary>
        /// Reads the int32 length and the subtype byte; for subtype 2 a second int32 follows, and
        /// that value, not the first, sets how many data bytes are read. This matches
        /// BsonBinary.GetSize, which adds 4 bytes for that subtype.
        /// </summary>
        private static BsonBinary ReadBinary(ByteReader reader)
        {
            BsonBinary result;
            try
            {
                int length = reader.ReadInt32();
                int subtype = reader.ReadByte();
                if (subtype == 2)
                {
                    length = reader.ReadInt32();
                }
                result = new BsonBinary(subtype, reader.ReadBytes(length));
            }
            catch (IOException ex)
            {
                throw new MongoBsonException(ex);
            }
            return result;
        }
    }

    /// <summary>
    /// Reads forward only over a byte array, with integers in little-endian order; position only
    /// grows, and any read past the end throws an IOException with CannotReadBytes.
    /// </summary>
    internal sealed class ByteReader
    {
        private int position;

        private byte[] data;

        public ByteReader(byte[] data)
        {
            this.position = 0;
            this.data = data;
        }

        /// <summary>
        /// position counts from 0 within the new array of length bytes, not from offset in source.
        /// </summary>
        public ByteReader(byte[] source, int offset, int length)
        {
            this.position = 0;
            this.data = new byte[length];
            ArrayUtil.u(source, offset, this.data, 0, this.data.Length);
        }

        public bool HasMore()
        {
            bool result = this.data.Length > this.position;
            return result;
        }

        /// <summary>
        /// Any byte with the low bit set reads as true, such as 0x01 or 0x03, while 0x02 reads as
        /// false.
        /// </summary>
        public bool ReadBoolean()
        {
            int value = this.ReadByte();
            bool result = (value & 1) > 0;
            return result;
        }

        /// <summary>
        /// BitConverter reads the eight bytes in the byte order of the machine it runs on.
        /// </summary>
        public double ReadDouble()
        {
            double result = BitConverter.ToDouble(this.ReadBytes(8), 0);
            return result;
        }

        /// <summary>
        /// The int32 length includes the terminating byte, so length - 1 bytes are decoded and the
        /// next byte is skipped without checking its value; "hi" is stored as 03 00 00 00 68 69 00.
        /// </summary>
        public string ReadString()
        {
            int length = this.ReadInt32();
            byte[] bytes = this.ReadBytes(length - 1);
            this.ReadByte();
            string result = ByteReader.DecodeUtf8(bytes);
            return result;
        }

        /// <summary>
        /// Scans up to the first zero byte and decodes the bytes before it as UTF-8; a zero in the
        /// first position gives "".
        /// </summary>
        public string ReadCString()
        {
            int start = this.position;
            while (this.HasMore())
            {
                if (this.ReadByte() == 0)
                {
                    break;
                }
            }
            string result;
            if (start == this.position - 1)
            {
                result = "";
            }
            else
            {
                int length = this.position - start - 1;
                byte[] array = new byte[length];
                ArrayUtil.u(this.data, start, array, 0, array.Length);
                result = ByteReader.DecodeUtf8(array);
            }
            return result;
        }

        /// <summary>
        /// Returns a value from 0 to 255 and moves forward one byte; at the end of the data it
        /// throws an IOException instead.
        /// </summary>
        public int ReadByte()
        {
            if (this.data.Length <= this.position)
            {
                this.ThrowEndOfStream();
            }
            int value = 255 & this.data[this.position];
            this.position++;
            return value;
        }

        /// <summary>
        /// b0 is the lowest byte, so 05 00 00 00 reads as 5 and FF FF FF FF as -1.
        /// </summary>
        public int ReadInt32()
        {
            int b0 = this.ReadByte();
            int b1 = this.ReadByte();
            int b2 = this.ReadByte();
            int b3 = this.ReadByte();
            int result = b3 << 24 | b2 << 16 | b1 << 8 | b0;
            return result;
        }

        /// <summary>
        /// Uses the same little-endian order over eight bytes; each byte is widened to long before
        /// shifting, so the high bytes reach bits 32 to 63.
        /// </summary>
        public long ReadInt64()
        {
            long b0 = this.ReadByte();
            long b1 = this.ReadByte();
            long b2 = this.ReadByte();
            long b3 = this.ReadByte();
            long b4 = this.ReadByte();
            long b5 = this.ReadByte();
            long b6 = this.ReadByte();
            long b7 = this.ReadByte();
            long result = b7 << 56 | b6 << 48 | b5 << 40 | b4 << 32 | b3 << 24 | b2 << 16 | b1 << 8 | b0;
            return result;
        }

        /// <summary>
        /// Checks that the whole length is available before copying, so a short read throws without
        /// moving position.
        /// </summary>
        public byte[] ReadBytes(int length)
        {
            if (this.data.Length < this.position + length)
            {
                this.ThrowEndOfStream();
            }
            byte[] array = new byte[length];
            ArrayUtil.u(this.data, this.position, array, 0, length);
            this.position += length;
            return array;
        }

        public int GetPosition()
        {
            int position = this.position;
            return position;
        }

        private void ThrowEndOfStream()
        {
            this.ThrowIOException(null);
        }

        /// <summary>
        /// An inner exception passes on only its message; without one, the message is
        /// CannotReadBytes.
        /// </summary>
        private void ThrowIOException(Exception inner)
        {
            if (inner != null)
            {
                throw new IOException(inner.Message);
            }
            throw new IOException(ErrorMessages3.CannotReadBytes);
        }

        internal static string DecodeUtf8(byte[] bytes)
        {
            string text = Encoding.UTF8.GetString(bytes);
            return text;
        }
    }

    /// <summary>
    /// A regex value with type code 11, made of a pattern and option letters; ignoreCase and
    /// multiline record whether the options contain "i" and "m".
    /// </summary>
    internal class BsonRegex : BsonValue
    {
        private string pattern;

        private string options;

        private bool ignoreCase;

        private bool multiline;

        /// <summary>
        /// options must not be null, because Contains is called on it here.
        /// </summary>
        public BsonRegex(string pattern, string options) : base(11)
        {
            this.pattern = pattern;
            this.options = options;
            this.ignoreCase = options.Contains("i");
            this.multiline = options.Contains("m");
        }

        public string GetPattern()
        {
            string pattern = this.pattern;
            return pattern;
        }

        public string GetOptions()
        {
            string options = this.options;
            return options;
        }

        /// <summary>
        /// Sums the GetStringSize of the pattern and of the options with the true flag; these are
        /// the two strings ReadValue reads for type 11, with no length prefix.
        /// </summary>
        public override int GetSize()
        {
            int size = BsonValue.GetStringSize(this.GetPattern(), true);
            size += BsonValue.GetStringSize(this.GetOptions(), true);
            return size;
        }

        public override string ToString()
        {
            string result = this.ToJsonString(false);
            return result;
        }

        /// <summary>
        /// Produces the slash-delimited pattern and options whatever the json flag, the same form
        /// CreateElement turns into a BsonRegex.
        /// </summary>
        public override string ToJsonString(bool json)
        {
            PathBuilder builder = new PathBuilder();
            builder.rT("/").rT(this.pattern).rT("/").rT(this.options);
            string result = builder.ToString();
            return result;
        }
    }
}
