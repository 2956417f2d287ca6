using System;
using System.Globalization;
using System.Resources;
using System.Text;

namespace DataProvider
{
	/// <summary>
	/// NoSQL Parser Class
	/// </summary>
	internal sealed class JsonParser2
	{
		/// <summary>
		/// json text
		/// </summary>
		private string text = null;
		private int level = 0;
		private int state = 0;
		private char quoteChar = '\0';
		private int parenDepth = 0;
		private int regexState = 0;
		private bool escaped = false;
		private QueryNode root = null;
		private int position = 0;
		private TextBuilder buffer = null;

		// previous key.
		private string previousKey = null;
		private object pendingValue = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public JsonParser2(int level)
		{
			this.level = level;
		}

		/// <summary>
		/// Returns a document data.
		/// </summary>
		/// <returns></returns>
		public QueryNode GetRoot()
		{
			return this.root;
		}

		/// <summary>
		/// Returns the parsing text of the current position.
		/// </summary>
		/// <returns></returns>
		public int GetPosition()
		{
			return this.position;
		}

		/// <summary>
		/// The NoSQL json sentence of an input is analyzed.
		/// </summary>
		/// <param name="text">NoSQL json sentence</param>
		public void Parse(string text)
		{
			this.ParseFrom(text, 0);
		}

		/// <summary>
		/// The NoSQL json sentence of an input is analyzed.
		/// </summary>
		/// <param name="text">NoSQL json sentence</param>
		/// <param name="start">Start position</param>
		public void ParseFrom(string text, int start)
		{
			// State 101 skips whitespace until the first '{' or '['; any other character is
			// ignored and no root is created, so GetRoot can return null.
			this.state = 101;
			this.text = text;
			int length = text.Length;
			this.position = start;
			// Runs until the top-level object or array closes (state 102) or the text ends;
			// position is then left at the closing character, or at the length when the text ran
			// out first.
			for ( ; this.state != 102 && this.position < length; this.position++)
			{
				this.ProcessChar(text[this.position]);
			}
		}

		/// <summary>
		/// A one-character string is analyzed.
		/// </summary>
		/// <param name="c">A character string</param>
		protected internal void ProcessChar(char c)
		{
			this.HandleChar(c);
		}

		/// <summary>
		/// A one-character string is analyzed.
		/// </summary>
		/// <param name="c">A character string</param>
		private void HandleChar(char c)
		{

			switch (this.state)
			{
				// The beginning after Npte of {.
				case 101:
				{
					if (!IsWhitespace(c))
					{
						if (c == '{')
						{
							// Creation of a row end.
							this.state = 201;
							this.BeginObject();
						}
						else if (c == '[')
						{
							// Creation of an array end.
							this.state = 501;
							this.BeginArray();
						}
					}
					break;
				}
				// Acquisition and the judgment of an element key.
				case 201:
				{
					if (!IsWhitespace(c))
					{
						if (IsSingleQuote(c) || IsDoubleQuote(c))
						{
							this.state = 202;
							this.quoteChar = c;

							this.TakeBuffer();
						}
						else if (c == '}')
						{
							this.state = 102;
						}
						else
						{
							this.state = 202;
							this.quoteChar = '\0';

							this.TakeBuffer();
							// An unquoted key starts with this character, so it is passed on to
							// state 202 and is not lost.
							goto case 202;
						}
					}
					break;
				}
				// The acquisition completion of an element key.
				case 202:
				{
					if (IsQuote(c) && c == this.quoteChar)
					{
						this.previousKey = this.TakeBuffer();
						this.state = 302;
						this.quoteChar = '\0';
					}
					else if (IsColon(c) && this.quoteChar == '\0')
					{
						this.previousKey = this.TakeBuffer();
						this.state = 302;
						goto case 302;
					}
					else
					{
						this.Append(c);
					}
					break;
				}
				// The boundary of a key and a value is searched for.
				case 302:
				{
					if (!IsWhitespace(c))
					{
						if (IsColon(c))
						{
							this.state = 401;
						}
						else
						{
							this.ThrowError("Expects a colon.");
						}
					}
					break;
				}
				// It judges whether an element value element value is string object. 
				case 401:
				{
					if (!IsWhitespace(c))
					{
						if (c == '/')
						{
							// A value starting with '/' is read as a regex literal; from here on
							// every character goes into the buffer until an unescaped closing '/'.
							this.regexState = 1;
						}

						this.state = 402;
						this.TakeBuffer();
						goto case 402;
					}
					break;
				}
				case 402:
				{
					// After a regex closes, state drops back to 0 and the following comma or brace
					// ends the value as usual.
					if (this.regexState == 0)
					{
						bool[] real = new bool[1];
						object keyword = null;
						if (this.quoteChar == '\0')
						{
							keyword = this.TryParseNested(c, real);
						}
						if (!real[0])
						{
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
							this.escaped = this.quoteChar != '\0' && !this.escaped && c == '\\';

							// A comma or closing brace ends the value only outside quotes and
							// parentheses, so "ISODate('a,b')" or "f(1,2)" stays a single value.
							if (c == ',' && this.parenDepth == 0 && this.quoteChar == '\0')
							{
								// The element is added.
								this.state = 201;
								// A pending nested node takes priority over the buffered text; any
								// text typed between the nested value and the comma is dropped.
								this.AddElement(this.previousKey, (this.pendingValue != null) ? this.pendingValue : this.TakeBuffer());
								this.pendingValue = null;
							}
							else if (c == '}' && this.parenDepth == 0 && this.quoteChar == '\0')
							{
								// The acquisition of an element is completed.
								this.state = 102;
								this.AddElement(this.previousKey, (this.pendingValue != null) ? this.pendingValue : this.TakeBuffer());
								this.pendingValue = null;
							}
							else
							{
								this.Append(c);
							}
						}
						else
						{
							// The nested node is held until the next ',' or '}' at depth zero,
							// because the separator still has to be seen before the element is
							// added.
							this.pendingValue = keyword;
						}
					}
					else
					{
						this.Append(c);

						if (this.regexState == 2)
						{
							// "/" Without "\", since the string value is
							// complete, it returns to the usual status. 
							if (!this.escaped && c == '/')
							{
								this.regexState = 0;
							}

							// The treatment of the backslash character 
							if (c == '\\')
							{
								// A run of backslashes toggles, so "\\/" ends the regex while "\/"
								// does not.
								this.escaped = !this.escaped;
							}
							else
							{
								this.escaped = false;
							}
						}

						// State 1 only marks the opening '/', which must not count as the closing
						// one; state 2 starts looking for the end from the next character.
						if (this.regexState == 1)
						{
							this.regexState = 2;
						}
					}
					break;
				}
				// Creation at the time of array starting
				case 501:
				{
					if (!IsWhitespace(c))
					{
						if (c == ']')
						{
							this.state = 102;
							break;
						}
						this.state = 502;
						this.TakeBuffer();
						goto case 502;
					}
					break;
				}
				// Beginning of array
				case 502:
				{
					// A comma or ']' inside a quoted string does not split or end the element.
					bool[] real = new bool[1];
					object keyword = null;
					if (this.quoteChar == '\0')
					{
						keyword = this.TryParseNested(c, real);
					}
					if (real[0])
					{
						this.pendingValue = keyword;
					}
					else
					{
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
						this.escaped = this.quoteChar != '\0' && !this.escaped && c == '\\';
						if (c == ',' && this.parenDepth == 0 && this.quoteChar == '\0')
						{
							// The element is added.
							this.state = 501;
							this.AddArrayElement((this.pendingValue != null) ? this.pendingValue : this.TakeBuffer());
							this.pendingValue = null;
						}
						else if (c == ']' && this.parenDepth == 0 && this.quoteChar == '\0')
						{
							// The acquisition of an element is completed.
							this.state = 102;
							this.AddArrayElement((this.pendingValue != null) ? this.pendingValue : this.TakeBuffer());
							this.pendingValue = null;
						}
						else
						{
							this.Append(c);
						}
					}
					break;
				}
			}
		}

		protected internal object TryParseNested(char c, bool[] found)
		{

			if (c == '{' || c == '[')
			{
				this.TakeBuffer();

				// A nested object or array is parsed by a fresh parser over the same text from the
				// current position, and its root is returned as the pending value.
				JsonParser2 nested = new JsonParser2(this.level);
				nested.ParseFrom(this.text, this.position);
				// The nested parser stops one past its closing brace; stepping back one lets the
				// outer loop's increment land just after that brace, so the closing character is
				// never processed twice.
				this.position = nested.GetPosition() - 1;

				found[0] = true;
				QueryNode node = nested.GetRoot();
				if (c == '{')
				{
					node.Offset = 3;
				}
				else
				{
					node.Offset = 4;
				}
				return node;
			}

			found[0] = false;
			return null;
		}

		private void ThrowError(string message)
		{
			throw new ParseException("Invalid JSON markup. " + message);
		}

		private void BeginObject()
		{
			this.root = new QueryNode();
			this.root.Offset = 3;
		}

		private void BeginArray()
		{
			this.root = new QueryNode();
			this.root.Offset = 4;
		}

		private void AddArrayElement(object value)
		{
			// An array element is named after the current child count, so elements are called "0",
			// "1", "2" in order.
			string name = Convert.ToString(this.root.Children.G());

			// An element is added to an array end.
			QueryNode node = JsonParser2.CreateNode(name, value, this.level);
			node.Parent = this.root;
			this.root.Children.Add(node);
		}

		private static QueryNode CreateNode(string name, object value, int level)
		{
			if (value is QueryNode)
			{
				QueryNode node = (QueryNode)value;
				node.Name = name;
				return node;
			}
			else
			{
				QueryNode node = new QueryNode();
				node.Name = name;

				// Value text is trimmed before the quote, null and boolean checks.
				string trimmed = ((string)value).Trim();

				if (JsonParser2.JsonValueText.IsQuoted(trimmed))
				{
					node.Offset = 2;
					node.Text = JsonParser2.JsonValueText.Unquote(trimmed);
					return node;
				}

				string[] real = new string[2];
				if (JsonParser2.JsonValueText.TrySplitCall(trimmed, real))
				{
					string function = real[0];
					string argument = real[1];
					// Extended-JSON calls are matched by exact, case-sensitive function name; an
					// unknown name throws instead of falling back to a string.
					if (function.Equals(JsonParser2.ObjectIdType))
					{
						// objectid
						node.Offset = 7;

						// needs not remove single or double quotations.
						node.Text = argument;
					}
					else if (function.Equals(JsonParser2.IsoDateType))
					{
						// isodate
						node.Offset = 9;
						// isodate of mongodb regards specifications of js. 
						node.Text = Convert.ToString(BsonTimeConverter.ToUnixMilliseconds(argument));
					}
					else if (function.Equals(JsonParser2.TimestampType))
					{
						// timestamp
						node.Offset = 17;
						// parameter specifications of timestamp of an original. 
						node.Text = Convert.ToString(BsonTimeConverter.EncodeTimestamp(argument));
					}
					else if (function.Equals(JsonParser2.NumberIntType))
					{
						// new number
						node.Offset = 16;
						// needs not remove single or double quotations.
						node.Text = argument;
					}
					else if (function.Equals(JsonParser2.NumberLongType))
					{
						// new number long
						node.Offset = 18;
						// needs not remove single or double quotations.
						node.Text = argument;
					}
					else if (function.Equals(JsonParser2.BinDataType))
					{
						// bin data
						node.Offset = 5;
						// Object Type (Special Integer) and binary data
						// needs not remove single or double quotations.

						string[] binParts = StringHelper.s(argument, ",");
						// BinData takes "subtype, data"; a missing comma or a non-numeric subtype
						// throws here. The subtype is parsed but not stored on the node.
						int subtype = Int32.Parse(binParts[0]);
						string data = binParts[1].Trim();
						node.Text = JsonParser2.JsonValueText.Unquote(data);
					}
					else
					{
						throw new ParseException("The function is not defined.'" + function + "'");
					}

					return node;
				}

				if (trimmed.Equals(JsonParser2.NullLiteral))
				{
					// null
					node.Offset = 10;

					node.Text = JsonParser2.NullLiteral;
					return node;
				}

				if (trimmed.Equals(JsonParser2.TrueLiteral) || trimmed.Equals(JsonParser2.FalseLiteral))
				{
					// boolean
					node.Offset = 8;

					node.Text = trimmed;
					return node;
				}

				// Numbers are tried from narrowest to widest: "5" becomes int (16), "5000000000"
				// long (18), "1.5" double (1); anything else stays a string (2).
				bool parsed = false;

				// int, long, double..
				// Those which can be changed into int
				try
				{
					if (parsed == false)
					{
						// The result is thrown away.
						int.Parse(((string)value));

						node.Text = (string)value;
						node.Offset = 16;
						parsed = true;
					}
				}
				catch (Exception)
				{
				}
				// Those which can be changed into long
				try
				{
					if (parsed == false)
					{
						// The result is thrown away. 		
						long.Parse(((string)value));

						node.Text = (string)value;
						node.Offset = 18;
						parsed = true;
					}
				}
				catch (Exception)
				{
				}
				// Those which can be changed into double
				try
				{
					if (parsed == false)
					{
						// The result is thrown away.
						double.Parse(((string)value), CultureInfo.InvariantCulture.NumberFormat);

						node.Offset = 1;
						node.Text = (string)value;
						parsed = true;
					}
				}
				catch (Exception)
				{
				}

				if (parsed == false)
				{
					node.Offset = 2;
					node.Text = (string)value;
				}
				return node;
			}
		}

		/// <summary>
		/// An element is added to an element end.
		/// </summary>
		/// <param name="name">Element name</param>
		/// <param name="value">Element value</param>
		private void AddElement(string name, object value)
		{

			if (name == null)
			{
				name = "";
			}
			else
			{
				name = name.Trim();
			}

			// Elements whose key is empty after trimming are silently dropped.
			if (name.Length > 0)
			{
				QueryNode node = JsonParser2.CreateNode(name, value, this.level);
				node.Parent = this.root;
				this.root.Children.Add(node);
			}
		}

		private void Append(char c)
		{
			this.buffer.tx(c);
		}

		private string TakeBuffer()
		{
			string result = null;
			if (this.buffer != null)
			{
				result = this.buffer.ToString();
			}
			this.buffer = new TextBuilder();

			return result;
		}

		private static bool IsColon(char c)
		{
			return c == ':';
		}

		private static bool IsWhitespace(char c)
		{

			return (c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f');
		}

		private static bool IsSingleQuote(char c)
		{

			return (c == '\'');
		}

		private static bool IsDoubleQuote(char c)
		{

			return (c == '"');
		}

		private static bool IsQuote(char c)
		{

			return (IsSingleQuote(c) || IsDoubleQuote(c));
		}

		public static string ObjectIdType = "ObjectId";
		public static string IsoDateType = "ISODate";
		public static string TimestampType = "Timestamp";
		public static string NumberLongType = "NumberLong";
		/// <summary>
		/// New number
		/// </summary>
		public static string NumberIntType = "NumberInt";
		public static string BinDataType = "BinData";

		/// <summary>
		/// NullLiteral
		/// </summary>
		public static string NullLiteral = "null";
		public static string UndefinedLiteral = "UNDEFINED";

		/// <summary>
		/// True value
		/// </summary>
		public static string TrueLiteral = "true";

		/// <summary>
		/// False value
		/// </summary>
		public static string FalseLiteral = "false";

		internal static class JsonValueText
		{
			/// <summary>
			/// The input argument is judged whether it is a string object.
			/// </summary>
			/// <param name="value">Input argument </param>
			/// <returns>It becomes true if it is a string object. Otherwise, it becomes false</returns>
			public static bool IsQuoted(string value)
			{

				if (value != null && value.Length >= 2)
				{
					char first = value[0];
					char last = value[(value.Length - 1)];
					return ((first == '\'' || first == '"') && (first == last));
				}

				return false;
			}

			/// <summary>
			/// It reforms into quotation-less character strings from a character string with single ' or double quotations ". 
			/// </summary>
			/// <param name="value">A character string</param>
			/// <returns>Character string of the new</returns>
			public static string Unquote(string value)
			{

				if (JsonParser2.JsonValueText.IsQuoted(value))
				{
					return StringHelper.W(value, 1, (value.Length - 1));
				}
				return value;
			}

			/// <summary>
			/// The value is taken out of the character string that can be analyzed in json format. 
			/// </summary>
			/// <param name="value">A character string</param>
			/// <param name="parts">[0] receives the function name, [1] receives its argument. </param>
			/// <returns> True if it is an extended format.  Otherwise it is false.</returns>
			public static bool TrySplitCall(string value, string[] parts)
			{

				if (value != null)
				{
					int open = value.IndexOf("(");
					int close = value.LastIndexOf(")");
					// open must be past index 1, so a call needs a name of at least two
					// characters; "f(x)" is not treated as a call.
					if (open > 1 && open < close)
					{
						parts[0] = StringHelper.W(value, 0, open).Trim();

						string argument = StringHelper.W(value, open + 1, close).Trim();
						// An empty argument such as "ObjectId()" has no first or last character.
						char first = (argument.Length > 0) ? argument[0] : '\0';
						char last = (argument.Length > 0) ? argument[argument.Length - 1] : '\0';
						// Only a single-quoted argument, or one whose first and last characters
						// are both double quotes, is unquoted here.
						if (first == last && (first == '\'' || last == '"'))
						{
							argument = StringHelper.W(argument, 1, (argument.Length - 1));
						}
						parts[1] = argument;

						return true;

					}
				}

				return false;
			}
		}
	}
}
namespace DataProvider
{
	/// <summary>
	/// Decodes a BSON byte stream that may arrive in chunks; bytes that cannot yet form a whole
	/// value are kept in pendingBytes and read first on the next call.
	/// </summary>
	internal class BsonReader
	{
		protected internal byte[] sourceBytes = null;
		protected internal int startIndex = 0;
		protected internal int endIndex = 0;
		protected internal int position = 0;
		protected internal byte[] pendingBytes = new byte[0];
		protected internal int pendingPosition = 0;
		protected internal int state = 1;
		private BsonCallbacks callbacks;
		private sealed class ElementStack
		{
			public BsonReader.ElementInfo rootElement = new BsonReader.ElementInfo();
			private System.Collections.Generic.LinkedList<BsonReader.ElementInfo> items;

			public ElementStack()
			{
				this.rootElement.type = 3;

				this.items = new System.Collections.Generic.LinkedList<BsonReader.ElementInfo>();
				this.items.AddLast(this.rootElement);
			}

			public BsonReader.ElementInfo Pop()
			{
				BsonReader.ElementInfo element = this.items.Last.Value;
				this.items.RemoveLast();
				return element;
			}

			public void Push(BsonReader.ElementInfo element)
			{
				this.items.AddLast(element);
			}
		}

		private sealed class ElementInfo
		{
			public string name;
			public int type;
			public int subtype;
			public int size;

			public ElementInfo()
			{
			}
		}

		private BsonReader.ElementStack stack = new BsonReader.ElementStack();
		private BsonReader.ElementInfo current = new BsonReader.ElementInfo();

		private string[] pairValues = new string[2];

		public BsonReader(BsonCallbacks callbacks)
		{
			this.callbacks = callbacks;
		}

		public void Read(byte[] bytes, int offset, int count)
		{
			this.sourceBytes = bytes;
			this.startIndex = offset;
			// endIndex is inclusive: offset 10 with count 5 gives endIndex 14.
			this.endIndex = offset + count - 1;
			this.position = offset;


			bool more;
			do
			{
				more = this.Step();
			}
			while (more);
			// Whatever is left unread, pending or new, is copied into one buffer so the next Read
			// can carry on mid-element.
			this.SavePending();
		}

		public int GetSubtype()
		{
			if (this.current != null)
			{
				return this.current.subtype;
			}

			return -1;
		}

		public int GetElementType()
		{
			if (this.current != null)
			{
				return this.current.type;
			}

			return 3;
		}

		protected internal virtual void OnValue(string value)
		{
			if (this.callbacks != null)
			{
				this.callbacks.OnToken(value);
			}
		}

		protected internal virtual void OnName(string name)
		{
			if (this.callbacks != null)
			{
				this.callbacks.PopNode(name);
			}
		}

		protected internal virtual void OnBinaryValue(int subtype, string value)
		{
			if (this.callbacks != null)
			{
				this.callbacks.OnMarker(subtype, value);
			}
		}

		protected internal virtual void OnElement(string name, int type)
		{
			if (this.callbacks != null)
			{
				this.callbacks.PushNode(name, type);
			}
		}

		private bool Step()
		{

			switch (this.state)
			{
				case 1:
				{
					// Element Start (Only the constitution)
					if (!this.HasBytes(1))
					{
						return false;
					}

					// Each top-level document is read as an embedded-document element; the state
					// becomes 4096 | 3 = 4099, which reads its int32 size.
					this.current.type = 3;

					this.OnElement(this.current.name, this.current.type);

					// Preparation of structure at array start
					this.state = (4096 | this.current.type);
					goto case 4099;
				}
				// At array start: arrayStartElement (Only the constitution)
				// At array start: array root flag readInt (Only the constitution)
				case 4099:
				case 4100:
				{
					if (!this.HasBytes(4))
					{
						return false;
					}
					int size = this.ReadInt32();
					this.current.size = size;

					// Element end
					this.state = 3;
					return true;
				}
				// Closed root element
				case 3:
				{
					if (!this.HasBytes(1))
					{
						return false;
					}
					byte type = this.ReadByte();
					// A zero type byte closes the innermost open document or array; popping the
					// root means the whole top-level document is finished.
					if (type <= 0)
					{
						this.current = this.stack.Pop();

						// end of the document
						if (this.current == this.stack.rootElement)
						{
							// A structure rune processing: Document end and array end
							this.state = 2;
							goto case 2;
						}
						else
						{
							// Return processing of array end
							this.OnName(this.current.name);

							// Element end
							this.state = 3;
						}
					}
					else
					{
						// Initialization of key name
						this.current.name = null;

						// Type
						this.current.size = -1;

						this.current.type = type;

						// start of an element
						this.state = 4;
					}
					return true;
				}
				// Closed root element: Document end
				case 2:
				{
					// A structure rune processing: Document end and array end
					this.OnName(null);

					// Preparation of the new
					this.current = new BsonReader.ElementInfo();

					// The root is pushed back so the next document has something to pop when its
					// terminator arrives.
					this.stack.Push(this.stack.rootElement);

					// end of the document
					this.state = 1;
					return true;
				}
				case 4:
				{
					// The beginning of an element 
					int savedPosition = this.position;
					int savedPendingPosition = this.pendingPosition;
					int length = this.FindStringLength();
					if (length == -1 || !this.HasBytes(length))
					{
						this.position = savedPosition;
						this.pendingPosition = savedPendingPosition;
						return false;
					}

					// Element key name
					this.current.name = this.ReadString(length);

					this.OnElement(this.current.name, this.current.type);

					this.state = (4096 | this.current.type);

					// Only embedded documents and arrays are pushed; scalar elements finish in
					// their value state without touching the stack.
					if (this.state == 4099 || this.state == 4100)
					{
						BsonReader.ElementInfo element = new BsonReader.ElementInfo();
						element.name = this.current.name;
						element.type = this.current.type;

						this.stack.Push(element);
					}

					return true;
				}
				// The acquisition at the time of ObjectId type.
				case 4103:
				{
					if (!this.HasBytes(12))
					{
						return false;
					}
					string objectId = this.ReadObjectId();
					this.OnValue(objectId);

					// end of an element
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of string type.
				case 4098:
				case 4109:
				case 4110:
				{
					if (!this.HasBytes(4))
					{
						return false;
					}
					int savedPosition = this.position;
					int savedPendingPosition = this.pendingPosition;

					int length = this.ReadInt32();
					// The length includes the trailing zero, so ReadString decodes length - 1
					// bytes; a length below 1 is treated as not yet readable.
					if (length < 1 || !this.HasBytes(length))
					{
						this.position = savedPosition;
						this.pendingPosition = savedPendingPosition;
						return false;
					}
					string codeWScope = this.ReadString(length);

					this.OnValue(codeWScope);
					// end of an element
					this.OnName(this.current.name);
					// Element end
					this.state = 3;
					return true;
				}

				case 69631:
				{
					//String length
					int length = this.FindStringLength();
					if (length == -1 || !this.HasBytes(length))
					{
						return false;
					}
					string str = this.ReadString(length);
					this.OnValue(str);
					// end of an element
					this.OnName(this.current.name);
					// Element end
					this.state = 3;
					return true;
				}


				//binary data
				case 4101:
				{
					if (!this.HasBytes(5))
					{
						return false;
					}
						
					//Empty storage 
					int savedPosition = this.position;
					int savedPendingPosition = this.pendingPosition;

					//binary length
					int length = this.ReadInt32();
					//sign
					byte realType = this.ReadByte();
					if (length < 0 || !this.HasBytes(length))
					{
						this.position = savedPosition;
						this.pendingPosition = savedPendingPosition;
						return false;
					}
							
					string codeWScope;
					//subtype
					if (realType == 0x04)
					{
						//unified for UUID
						codeWScope = StringUtil.AW(ReadBytes(length));

					}
					else
					{
						codeWScope = StringUtil.ak(ReadBytes(length), "ISO-8859-1");						
					}
					this.current.subtype = realType;

					this.OnValue(codeWScope);
					// end of an element of the end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}

				// The acquisition at the time of boolean. 
				case 4104:
				{
					if (!this.HasBytes(1))
					{
						return false;
					}

					byte flag = this.ReadByte();
						
					string boolValue;
					if (flag == 0)
					{
						boolValue = "false";
					}
					else
					{
						boolValue = "true";
					}
					this.OnValue(boolValue);
						

					// element the end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}

				// The acquisition at the time of undefined type 
				case 4102:
				{
					this.OnValue(null);

					// element the end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of int type.
				case 4112:
				{
					if (!this.HasBytes(4))
					{
						return false;
					}

					string intValue = (this.ReadInt32()) + "";
					this.OnValue(intValue);

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of long type.
				case 4114:
				{
					if (!this.HasBytes(8))
					{
						return false;
					}

					string objectId =(ReadInt64()) + "";
					this.OnValue(objectId);

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of the decimal type.
				case 4115:
				{
					if (!this.HasBytes(16))
					{
						return false;
					}
					byte[] bytes = this.ReadBytes(16);
					long left = BinaryReaderBase.ToInt64At(bytes, 0);
					long right = BinaryReaderBase.ToInt64At(bytes, 8);
					object s = BinaryReaderBase.ToDecimal(left, right);
						
					this.OnValue(s.ToString());

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of double type.
				case 4097:
				{
					if (!this.HasBytes(8))
					{
						return false;
					}
					string oresult = (this.ReadDouble()) + "";
					this.OnValue(oresult);

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of timestamp type.
				case 4113:
				{
					if (!this.HasBytes(8))
					{
						return false;
					}

					// The first int32 is the increment and the second the seconds; only the seconds
					// are scaled to milliseconds, e.g. increment 1 and seconds 1000 give 1000000.
					long l = this.ReadInt32();
					long sec = this.ReadInt32();

					this.OnValue((sec * (long)1000) + "");

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of datetime type
				case 4105:
				{
					if (!this.HasBytes(8))
					{
						return false;
					}
					long value = this.ReadInt64();
					this.OnValue(value + "");

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of null type.
				case 4106:
				{
					this.OnValue(null);

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				case 4223:  //MaxKey
				case 4351: //MinKey
				{
					this.OnValue((string)null);

					// Element end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// A length-prefixed string and a 12-byte id are skipped.
				case 4108:
				{
					if (!this.HasBytes(4))
					{
						return false;
					}
					int savedPosition = this.position;
					int savedPendingPosition = this.pendingPosition;

					int length = this.ReadInt32();
					if (length < 0 || !this.HasBytes(length + 12))
					{
						this.position = savedPosition;
						this.pendingPosition = savedPendingPosition;
						return false;
					}
						
					this.ReadBytes(length + 12);
					this.OnValue((string)null);
					// Element end of the key name.
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of TYPE_CODE_W_SCOPE type
				case 4111:
				{
					if (!this.HasBytes(4))
					{
						return false;
					}
					int savedPosition = this.position;
					int savedPendingPosition = this.pendingPosition;

					int length = this.ReadInt32();
					// The declared length counts its own 4 bytes, so only length - 4 bytes remain
					// to be skipped.
					if (length < 4 || !this.HasBytes(length - 4))
					{
						this.position = savedPosition;
						this.pendingPosition = savedPendingPosition;
						return false;
					}
						
					this.ReadBytes(length -4);

					this.OnValue((string)null);

					// element the end
					this.OnName(this.current.name);

					// Element end
					this.state = 3;
					return true;
				}
				// The acquisition at the time of the regular expression type
				case 4107:
				{
					int savedPosition = this.position;
					int savedPendingPosition = this.pendingPosition;
					int length = this.FindStringLength();
					if (length == -1 || !this.HasBytes(length))
					{
						this.position = savedPosition;
						this.pendingPosition = savedPendingPosition;
						return false;
					}
					string str = this.ReadString(length);
					// Acquired key, value
					if (this.pairValues[0] == null)
					{
						this.pairValues[0] = str;
					}
					else
					{
						this.pairValues[1] = str;
					}

					// Key and pair value are done
					if (this.pairValues[0] != null && this.pairValues[1] != null)
					{
						// pair element output
						this.OnValue(this.pairValues[0] + "," + this.pairValues[1]);

						// end of an element
						this.OnName(this.current.name);

						this.pairValues[0] = null;
						this.pairValues[1] = null;

						// Element end
						this.state = 3;
					}

					return true;
				}
			}
			throw new Exception("BSONp: Unexpected BSON type " + this.current.type);
		}

		/// <summary>
		/// Is more than a stream determined by the end suitable size?
		/// </summary>
		/// <param name="size">Byte size judge </param>
		/// <returns>It becomes true with the appropriate size. Otherwise, it is false.</returns>
		private bool HasBytes(int size)
		{
			// Bytes available are the unread pending bytes plus the unread part of the current
			// chunk.
			int available = (this.pendingBytes.Length - this.pendingPosition) + (this.endIndex - this.position + 1);
			return (size <= available);
		}

		private void SavePending()
		{
			// It is the size of the new stream. 
			int total = 0;

			// Add to the surplus stream. 
			int remaining = this.pendingBytes.Length - this.pendingPosition;
			int unread = this.endIndex - this.position + 1;
			total = remaining + unread;

			// Regeneration of a stream
			byte[] buffer = new byte[total];

			// Extra copies of a stream.
			int offset = 0;
			if (remaining > 0)
			{
				int start = this.pendingBytes.Length - remaining;
				ArrayHelper.n(this.pendingBytes, start, buffer, 0, remaining);
				offset += remaining;
			}

			// The copy of acquisition data
			ArrayHelper.n(this.sourceBytes, this.position, buffer, offset, unread);

			this.pendingBytes = buffer;
			this.pendingPosition = 0;
		}

		private byte ReadByte()
		{
			// Judge whether there is a remaining stream.
			int remaining = this.pendingBytes.Length - this.pendingPosition;
			if (remaining > 0)
			{
				byte value = this.pendingBytes[this.pendingPosition];
				this.pendingPosition++;

				return value;
			}
			else
			{
				byte result = this.sourceBytes[this.position];
				this.position++;

				return result;
			}
		}

		private int ReadInt32()
		{
			// Judge whether there is a remaining stream.
			int remaining = this.pendingBytes.Length - this.pendingPosition;
			// A multi-byte value may straddle the pending bytes and the new chunk, so it is copied
			// together first; otherwise it is read in place.
			if (remaining > 0)
			{
				// Is there a remaining stream?
				byte[] bytes = this.ReadBytes(4);

				// Return it over the remaining stream.
				// Pump processing
				int value = BinaryReaderBase.ToInt32At(bytes, 0);
				return value;
			}
			else
			{
				int result = BinaryReaderBase.ToInt32At(this.sourceBytes, this.position);
				this.position += 4;

				return result;
			}
		}

		private long ReadInt64()
		{
			// Judge whether there is a remaining stream.
			int remaining = this.pendingBytes.Length - this.pendingPosition;
			if (remaining > 0)
			{
				// Return it over the remaining stream.
				// Pump processing
				byte[] bytes = this.ReadBytes(8);
				long value = BinaryReaderBase.ToInt64Offset(bytes, 0);
				return value;
			}
			else
			{
				// Pump processing
				long result = BinaryReaderBase.ToInt64Offset(this.sourceBytes, this.position);
				this.position += 8;

				return result;
			}
		}

		private double ReadDouble()
		{
			// Pump processing
			byte[] bytes = this.ReadBytes(8);
			double value = BinaryReaderBase.ToDouble(bytes);
			return value;
		}

		private byte[] ReadBytes(int count)
		{
			// Judge whether there is a remaining stream.
			int remaining = this.pendingBytes.Length - this.pendingPosition;

			// Generate the return bytes
			byte[] result = new byte[count];

			// Return it over the remaining stream.
			if (remaining > 0)
			{
				// Find the size of the copy.
				int copied = count;
				if (copied > remaining)
				{
					copied = remaining;
				}

				// The copy from a remaining stream.
				ArrayHelper.n(this.pendingBytes, this.pendingPosition, result, 0, copied);
				this.pendingPosition += copied;

				// Find the size of supplement. 
				int offset = copied;
				copied = count - copied;
				if (copied > 0)
				{
					// It is a copy
					ArrayHelper.n(this.sourceBytes, this.position, result, offset, copied);
					this.position += copied;
				}
			}
			else
			{
				// It is a copy
				ArrayHelper.n(this.sourceBytes, this.position, result, 0, count);
				this.position += count;
			}

			return result;
		}

		private string ReadString(int length)
		{
			// Judge whether there is a remaining stream.
			int remaining = this.pendingBytes.Length - this.pendingPosition;
			if (remaining > 0)
			{
				// Is there a remaining stream? 
				byte[] bytes = this.ReadBytes(length);

				// Return it over the remaining stream.

				// Change to a character string.
				string result = BinaryReaderBase.DecodeString(bytes, 0, (length-1), BsonTimeConverter.Utf8Encoding);
				return result;
			}
			else
			{
				// The change to a character string
				string value = BinaryReaderBase.DecodeString(this.sourceBytes, this.position, (length-1), BsonTimeConverter.Utf8Encoding);
				this.position += length;
				return value;
			}
		}

		private int FindStringLength()
		{
			// The size of the extra stream

			// Byte size 0
			int length = 1;

			int index = this.pendingPosition;
			for (; index < this.pendingBytes.Length; index++, length++)
			{
				// zero char determination
				if (this.pendingBytes[index] == 0x00)
				{
					// Byte size 0
					int result = length;
					return result;
				}
			}

			index = this.position;
			for (; index <= this.endIndex; index++, length++)
			{
				// zero char determination
				if (this.sourceBytes[index] == 0x00)
				{
					// Byte size of 0
					int result = length;
					return result;
				}
			}

			return -1;
		}

		private string ReadObjectId()
		{
			// Judge whether there is a remaining stream.
			int remaining = this.pendingBytes.Length - this.pendingPosition;
			if (remaining > 0)
			{
				// Is there a remaining stream?
				byte[] bytes = this.ReadBytes(12);

				// Return it over the remaining stream.
				// Processing to become from the little.
				bytes = StringUtil.e(bytes, 0, (bytes.Length), false);

				// Change to a character string.
				// NoSQL ObjectId is ASCII
				string text = System.Text.Encoding.ASCII.GetString(bytes);
				string result = text;
				return result;
			}
			else
			{
				// Processing to become from the little.
				byte[] bytes = StringUtil.e(this.sourceBytes, this.position, 12, false);
				this.position += 12;

				// Change to a character string.
				// NoSQL ObjectId is ASCII
				string text = System.Text.Encoding.ASCII.GetString(bytes);
				string result = text;
				return result;
			}
		}
	}
}
namespace DataProvider
{
	internal class ErrorMessages3 : ErrorBase
	{
		/// <summary>
		/// English message
		/// </summary>
		public static ErrorMessages3 Instance = new ErrorMessages3();

		private TypedHashtable<string, string> messages = null;

		protected internal ErrorMessages3()
		{
			// Format information of a message

			// English message
			this.messages = new TypedHashtable<string, string>();
			this.messages.Replace("Invalid JSON markup.", "Invalid JSON markup.");
			this.messages.Replace("Expects a colon.", "Expects a colon.");
			this.messages.Replace("Expects a quote.", "Expects a quote.");
			this.messages.Replace("The function is not defined.", "The function is not defined.");
			this.messages.Replace("The BSON message is invalid.", "The BSON message is invalid.");
			this.messages.Replace("The element name can't be empty.", "The element name can't be empty.");
			this.messages.Replace("The element is not supported.", "The element is not supported.");
			this.messages.Replace("The element is Deprecated.", "The element is Deprecated.");
			this.messages.Replace("'{0}' is invalid value for type '{1}'.", "'{0}' is invalid value for type '{1}'.");
			this.messages.Replace("The key can't be empty.", "The key can't be empty.");
			this.messages.Replace("The type is not supported. ({0})", "The type is not supported. ({0})");
			this.messages.Replace("The types do not match. ", "The types do not match. ");
			this.messages.Replace("The element doesn't exist. ", "The element doesn't exist. ");
			this.messages.Replace("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
			this.messages.Replace("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
			this.messages.Replace("The index is out of range.", "The index is out of range.");
			this.messages.Replace("The object type is not supported.", "The object type is not supported.");
		}

		/// <summary>
		/// Returns the message in the given language. 
		/// </summary>
		/// <param name="language">Country code </param>
		/// <param name="message">Message before change </param>
		/// <returns>The localized message, or the message itself. </returns>
		public string Localize(string language, string message)
		{
			string result = message;
			// Messages are only looked up for the one language code in ErrorCatalog.N; for any
			// other language, or a message not in the table, the text is returned unchanged.
			if (language.Equals(ErrorCatalog.N))
			{
				string localized = this.messages.Lookup(message);
				if (localized != null)
				{
					result = localized;
				}
			}

			return result;
		}

		/// <summary>
		/// The message of the appointed code is taken out.
		/// </summary>
		/// <param name="source">Identifier </param>
		/// <param name="code">Message code </param>
		/// <param name="args">Message replacement arguments </param>
		/// <returns>Message class of NoSQL specialized use. </returns>
		public static DataAccessException CreateException(string source, string code, params object[] args)
		{
			DataAccessException exception = ErrorCatalog.T(ErrorMessages3.Instance, source, code, args);

			return exception;
		}
	}
}
namespace DataProvider
{
	internal class ParserBase
	{
		public ParserBase()
		{
		}
	}
}
namespace DataProvider
{
	internal class BsonTimeConverter
	{
		public static Encoding Utf8Encoding = Encoding.UTF8;

		public static long ToUnixMilliseconds(string text)
		{
			var parsed = DateTime.Parse(text, 
			                       System.Globalization.CultureInfo.InvariantCulture,
			                       System.Globalization.DateTimeStyles.AdjustToUniversal);
			// The parsed time is adjusted to UTC and measured from the Unix epoch in whole
			// milliseconds; any remainder below a millisecond is cut off.
			var diff = parsed.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
			long milliseconds = diff / TimeSpan.TicksPerMillisecond;
			return milliseconds;
		}

		public static long EncodeTimestamp(string text)
		{
			string[] parts = StringHelper.s(text, ",");
			if (parts.Length != 2)
			{
				// In this case, throw it away here. 
				throw new ParseException("The parameter of timestamp is not valid");
			}
			long seconds = StringUtil.qe(parts[0]);
			long increment = StringUtil.qe(parts[1]);

			// The seconds go in the high 32 bits and the increment in the low 32: seconds 1 and
			// increment 2 give 4294967298.
			long result = (seconds << 32) + (increment);
			return result;
		}

		public static string FormatIsoDate(object value)
		{
			DateTime date = ToDateTime(value);

			var result = date.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
			return result;
		}

		private static DateTime ToDateTime(object value)
		{
			long milliseconds = 0L;
			try
			{
				if (value is long)
				{
					milliseconds = (long)value;
				}
				else
				{
					// If conversion throws, the millisecond value stays 0 and the epoch itself is
					// returned.
					milliseconds = (long)ValueConverter.avf.C((string)value, 12, Byte.MaxValue);
				}
			}
			catch (Exception)
			{
				// ignored
			}

			var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime date = epoch.AddMilliseconds(milliseconds);
			return date;
		}

		public static DateTimeValue ToLocalDateTime(object value)
		{
			long milliseconds = 0L;
			try
			{
				if (value is long)
				{
					milliseconds = (long)value;
				}
				else
				{
					milliseconds = (long)ValueConverter.avf.C((string)value, 12, Byte.MaxValue);
				}
			}
			catch (Exception)
			{
				// ignored
			}

			var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime date = epoch.AddMilliseconds(milliseconds);
			DateTime local = date.ToLocalTime();
			return new DateTimeValue(local);
		}
	}
}
