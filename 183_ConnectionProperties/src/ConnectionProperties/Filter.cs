/*
 * Turns filter text held as bytes, such as "(&(a=1)(b=*))", into a tree built from Asn1Stream
 * objects, and defines several small value holders used alongside it. FilterParser works
 * recursively: Parse reads the opening '(' and an optional &, | or ! operator. NextSubFilter then
 * splits each following balanced group off as a child parser over the same byte array, and each
 * child's GetFilter parses its own group. A group with no operator goes to ParseItem, which reads
 * one comparison and hands the ':=' form to AddExtensibleMatch. Errors raised while parsing are
 * reported as PgpException code 335, and AttributeValue can rewrite GUID- and Sid-named binary
 * values as readable text through its connection.
 */
using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Parses one parenthesized filter group that starts at a given offset; a parser for a
	/// composite group creates child parsers for its members.
	/// </summary>
	internal sealed class FilterParser
	{
		/// <summary>
		/// Filter text as bytes; child parsers made by NextSubFilter reference this same array
		/// rather than a copy.
		/// </summary>
		private byte[] data;
		/// <summary>
		/// Cursor that NextSubFilter, SkipToEquals and ParseItem all advance in place, so the order
		/// of calls decides what each one reads.
		/// </summary>
		private int position;
		/// <summary>
		/// Cached result; GetFilter runs Parse only while this is still null.
		/// </summary>
		private Asn1Stream filter = null;
		
		internal FilterParser(byte[] source, int start)
		{
			data = source;
			position = start;
		}
		
		/// <summary>
		/// Returns a parser for the next balanced '(...)' group after optional whitespace and
		/// leaves position just past that group's closing ')'; returns null when the next non-space
		/// byte is not '(', which ends the caller's loop.
		/// </summary>
		private FilterParser NextSubFilter()
		{
			// Scan for filter items
			int depth, start;
			byte current;
			
			// Skips spaces and the control bytes from tab through carriage return (0x09 to 0x0D).
			for( ; data[position] == (byte)' ' || (data[position] >= 0x09 && data[position] <= 0x0D); position++);
			
			depth = 0;
			start = position;
			// Only a '(' starts a child; any other byte, such as the parent's closing ')', returns
			// null and leaves position on that byte.
			if(data[position] == (byte)'(')
			{
				for( ; position < data.Length; )
				{
					switch((char)(current = data[position++]))
					{
						// A backslash skips the byte after it, so an escaped parenthesis does not
						// change depth.
						case '\\':
							position++;
							break;
						case '(':
							depth++;
							break;
						case ')':
							depth--;
							break;
					}
					// Depth returns to zero right after the ')' matching the first '('. For
					// "(a=1)(b=2)" at offset 0, the child starts at 0 and position ends at 5, on
					// the second '('.
					if(depth == 0)
						return new FilterParser(data, start);
				}
				// Running out of data before depth returns to zero means the parentheses are
				// unbalanced.
				throw new PgpException(335, "Error in filter.");
			}
			return null;
		}
		
		// Extensible match condition processing
		private void AddExtensibleMatch(Asn1Stream target, string attribute, string value)
		{
			// Splits the text before ':=' into an attribute type and a matching rule. With ':dn'
			// present, as in "cn:dn:1.2.3", index is 2, the type comes from the range before it
			// and the rule starts at index + 4, just past ":dn:". Otherwise the first ':'
			// separates the two, and with no ':' the whole text is the type.
			int index = attribute.IndexOf(":dn", StringComparison.Ordinal);
			string rule = "";
			string type = "";
			
			// ':dn' is matched ordinally, so ':DN' falls through to the plain ':' split.
			bool dnAttributes = (index >= 0);
			if(dnAttributes)
			{
				type = StringUtil.wt(attribute, 0, index);
				// The length check keeps index + 4 within the string: for "cn:dn" index + 4 is 6,
				// past length 5, so the rule stays empty.
				rule = (index + 4 <= attribute.Length) ? StringUtil.DB(attribute, index + 4) : "";
			}
			else
			{
				index = attribute.IndexOf(":", StringComparison.Ordinal);
				if(index > -1)
				{
					type = StringUtil.wt(attribute, 0, index);
					rule = StringUtil.DB(attribute, index + 1);
				}
				else
					type = attribute;
			}
			
			// Adds attribute nodes
			if(rule.Length > 0)
				target.b(StringUtil.nF(rule), 129);
			if(type.Length > 0)
				target.b(StringUtil.nF(type), 130);
			// Unlike rule (129) and type (130), the value under 131 is written even when empty,
			// and the dnAttributes flag follows under 132 whether true or false.
			target.b(StringUtil.nF(value), 131);
			
			target.O(dnAttributes, 132);
			
			// Adds branch node
			target.Z(169);
		}
		
		/// <summary>
		/// Moves position to the next '=' so ParseItem can look at the byte before it; if no '='
		/// remains, indexing past the end throws and ParseItem's catch reports it.
		/// </summary>
		private void SkipToEquals()
		{
			for( ; data[position] != (byte)'='; position++);
		}
		
		/// <summary>
		/// Parses one comparison such as "cn=abc)", "n&gt;=5)", "cn=*)" or "cn=a*b*c)" from
		/// position through its closing ')'. The tag starts at 0 and changes state as '*' and other
		/// bytes arrive, so one loop handles the equality, presence and substring forms.
		/// </summary>
		private Asn1Stream ParseItem()
		{
			int start = position;
			int tag = 0;
			
			Asn1Stream item = new Asn1Stream();
			Asn1Stream substrings = null;
			
			int end;
			byte[] attribute;
			ByteAccumulator buffer;
			byte current;
			
			try
			{
				SkipToEquals();
				// The byte just before '=' picks the operator: '~' gives 168, '>' 165, '<' 166 and
				// ':' the extensible form; anything else leaves tag 0, so the value bytes decide
				// later.
				switch((char)(data[position-1]))
				{
					case '~':
						tag = 168;
						goto default;
					case '>':
						tag = 165;
						goto default;
					case '<':
						tag = 166;
						goto default;
					case ':':
						{
							// name excludes the trailing ':'; value runs to the end of data and is
							// cut at the first ')' that comes after its first character.
							string name = StringUtil.wM(data, start, position-1-start);
							string value = StringUtil.wM(data, position+1, data.Length - (position+1));
							// It removes ')'
							if(value.IndexOf(")", StringComparison.Ordinal) > 0)
								value = StringUtil.wt(value, 0, value.IndexOf(")", StringComparison.Ordinal));
					
							this.AddExtensibleMatch(item, name, value);
					
							// The extensible item is wrapped in a further Asn1Stream before it is
							// returned.
							substrings = new Asn1Stream();
							substrings.Kr(item);
							return substrings;
						}
					default:
						// Generates key
						end = (tag == 0) ? position : position - 1;
						attribute = new byte[end - start];
						IoUtil.CopyArray(data, start, attribute, 0, end - start);
						item.KY(attribute);
						// Steps over the '=' so the loop begins at the value.
						position++;
						
						// buffer collects the current value segment and is replaced after each
						// '*', so every substring part starts empty.
						for(buffer = new ByteAccumulator(); ; )
						{
							switch((char)(current = data[position++]))
							{
								// A '*' moves the state: tag 0 becomes presence (135), an equality
								// value already read becomes the initial part, and inside a
								// substring each '*' closes a middle part.
								case '*':
									switch(tag)
									{
										case 0:
											// case "=*": presence
											tag = 135;
											break;
										case 135:
											// case "=*..."
											tag = 164;
											break;
										case 163:
											// case "=...*": initial part
											tag = 164;
											substrings = new Asn1Stream();
											substrings.b(buffer.F(), 128);
											break;
										// Empty middle parts, as produced by two adjacent '*', are
										// dropped.
										case 164:
											// case "*...*": middle part
											byte[] part;
											if((part = buffer.F()).Length > 0)
												substrings.b(part, 129);
											break;
										// A '*' after '~=', '>=' or '<=' matches none of these
										// states and is rejected.
										default:
											throw new PgpException(335, "Error in filter.");
									}
									buffer = new ByteAccumulator();
									break;
								// ')' ends the item, and the current state decides what is
								// written.
								case ')':
									switch(tag)
									{
										// "cn=*)" yields a fresh stream holding only the attribute
										// under the presence tag, discarding the item built so
										// far.
										case 135:
											// "=*)"
											item = new Asn1Stream();
											item.b(attribute, tag);
											return item;
										// For "cn=a*b)", the '*' branch already wrote 'a' as the
										// initial part and 'b' is written here as the final part;
										// an empty final part, as in "cn=a*)", is skipped.
										case 164:
											byte[] last;
											if((last = buffer.F()).Length > 0)
												substrings.b(last, 130);
											substrings.cb();
											item.Kr(substrings);
											break;
										case 163: // case: "="
										case 165: // case: ">"
										case 166: // case: "<"
										case 168: // case: "~"
											item.KY(buffer.F()); // Else add a key
											break;
										case 167:
											break;
									}
									// Each form other than presence is closed with its chosen tag,
									// and position is left just past the ')'.
									item.Z(tag);
									return item;
								default:
									// The first ordinary byte after '=' makes this an equality
									// (163); after "=*" it means "=*abc", a substring with no
									// initial part, so the substring stream is created here.
									switch(tag)
									{
										case 0:
											tag = 163; // case "="
											break;
										case 135:
											tag = 164; // case "=*"
											substrings = new Asn1Stream();
											break;
									}
									// After a backslash, a following hex digit (0-9, A-F, a-f)
									// sends the bytes at position to AsnReader.w and consumes two;
									// any other byte is kept as is, so a backslash before '*'
									// stores a literal '*' instead of starting a substring.
									if(current == (byte)'\\')
									{
										if((data[position] >= 0x30 && data[position] <= 0x39) ||
											(data[position] >= 0x41 && data[position] <= 0x46) ||
											(data[position] >= 0x61 && data[position] <= 0x66))
										{
											current = AsnReader.w(data, position);
											position += 2;
										}
										else
											current = data[position++];
									}
									buffer.Vm(current);
									break;
							}
						}
				}
			}
			catch(Exception ex)
			{
				// Any failure in the item, including reading past the end of data, is rethrown as
				// code 335 with the caught exception passed through PgpException.c into the
				// message.
				string message = "Error in filter: " + PgpException.c(ex);
				throw new PgpException(335, message);
			}
		}
		
		/// <summary>
		/// Requires '(' at position, then checks for an &amp;, | or ! operator. Without one, the
		/// group is a single item; with one, each following balanced group becomes a child whose
		/// result is added in order, and the whole is closed with the operator's tag.
		/// </summary>
		private void Parse()
		{
			int tag = 0;
			
			try
			{
				if(data[position++] != (byte)'(')
					throw new PgpException(335, "Error in filter.");
				
				filter = new Asn1Stream();
				// The operator byte is inspected but not consumed, so in the simple case ParseItem
				// starts at the attribute's first byte.
				switch((char)data[position])
				{
					case '&':
						tag = 160;
						break;
					case '|':
						tag = 161;
						break;
					case '!':
						tag = 162;
						break;
					
					default:
					// Processes simple filters
						filter.Kr(this.ParseItem());
						return;
				}
				// Consumes the operator so NextSubFilter starts at the first child.
				position++;
				
				// Adds each filter
				for(FilterParser child; ((child=this.NextSubFilter()) != null); )
					filter.Kr(child.GetFilter());
				
				filter.Z(tag);
			}
			catch(Exception e)
			{
				// Errors from child parsers and from NextSubFilter are wrapped again here under
				// the same code 335.
				string message = "Error in filter: " + PgpException.c(e);
				throw new PgpException(335, message);
			}
		}
		
		/// <summary>
		/// Parses on the first call and returns the cached stream afterwards; a parser made by
		/// NextSubFilter starts on its group's '('.
		/// </summary>
		internal Asn1Stream GetFilter()
		{
			if(filter == null)
				this.Parse();
			return filter;
		}
	}
	
	/// <summary>
	/// Holds one named attribute value as raw bytes plus a kind, with an optional connection that
	/// decides how the bytes are decoded and which text encoding is reported.
	/// </summary>
	internal sealed class AttributeValue : AuthenticationBase2
	{
		private int kind;
		private string name;
		private byte[] rawBytes;
		private LdapConnection connection;
		
		public AttributeValue() : this("", "", 0) {}
		/// <summary>
		/// The text is converted with StringUtil.nx for rawBytes and also kept as given, so
		/// GetStringValue returns the original text until SetRawBytes replaces the bytes.
		/// </summary>
		public AttributeValue(string name, string value, int kind) : this(name, StringUtil.nx(value), kind)
		{
			stringValue = value;
		}
		public AttributeValue(string name, byte[] value, int kind) : this(null, name, value, kind) {}
		
		/// <summary>
		/// Set only by the string constructor; the byte-array constructors leave it null.
		/// </summary>
		private string stringValue = null;
		public AttributeValue(LdapConnection connection, string name, byte[] value, int kind)
		{
			this.connection = connection;
			this.kind = kind;
			this.name = name;
			rawBytes = value;
		}
		
		public int GetValueKind()
		{
			int result = kind;
			return result;
		}
		public string GetAttributeName()
		{
			string result = name;
			return result;
		}
		public byte[] GetRawBytes()
		{
			byte[] result = rawBytes;
			return result;
		}
		/// <summary>
		/// Goes through ConvertValue, so with no connection or no matching name the raw array
		/// itself is returned.
		/// </summary>
		public byte[] GetDecodedBytes()
		{
			byte[] result = this.ConvertValue(GetRawBytes());
			return result;
		}
		
		public string GetStringValue()
		{
			string result = stringValue;
			return result;
		}
		public void SetRawBytes(byte[] value)
		{
			rawBytes = value;
			// Clearing the cached text stops GetStringValue from reporting text that no longer
			// matches the bytes.
			stringValue = null;
		}
		public void SetContext(LdapConnection connection)
		{
			this.connection = connection;
		}
		
		/// <summary>
		/// Rewrites the value as text only when a connection is set, StringUtil.qR(name) is false,
		/// the bytes are non-empty and the connection enables the matching option.
		/// </summary>
		private byte[] ConvertValue(byte[] value)
		{
			byte[] result = value;
			try
			{
				if(this.connection != null && !StringUtil.qR(name) && value != null && value.Length > 0)
				{
					// Name suffixes are matched case-sensitively: "objectGUID" qualifies,
					// "objectGuid" does not.
					if(this.connection.GetFriendlyGuid() && name.EndsWith("GUID", StringComparison.Ordinal))
					{
						// GUID: to a more readable format
						result = this.connection.EncodeString(StringUtil.qM(value));
					}
					else if(this.connection.GetFriendlySid() && name.EndsWith("Sid", StringComparison.Ordinal) && value.Length >= 8)
					{
						// SID: to its "S-..." text form
						int offset = 0;
						// Byte 0 becomes the first number and byte 1 the count of 4-byte parts
						// that follow the 6 bytes at offsets 2 to 7. For a 16-byte value whose
						// byte 1 is 2, offsets 8 to 11 and 12 to 15 give the two trailing numbers.
						string sid = "S";
						sid += "-" + value[offset++];
						int count = value[offset++];
						sid += "-" + StringUtil.wI(value, offset, 6);
						offset += 6;
						for(int i = 0; i < count; i++)
						{
							sid += "-" + StringUtil.wo(value, offset, 4);
							offset += 4;
						}
						result = this.connection.EncodeString(sid);
					}
				}
			}
			catch(Exception)
			{
			}
			// result changes only after a conversion finishes, so an exception anywhere above
			// returns the unchanged input.
			byte[] converted = result;
			return converted;
		}
		
		/// <summary>Clone method.</summary>
		public override Object Clone()
		{
			// MemberwiseClone is shallow: the copy shares rawBytes and connection with the
			// original, though SetRawBytes on either replaces only its own reference.
			Object copy = this.MemberwiseClone();
			return copy;
		}
		public override string GetEncodingName()
		{
			string result;
			// Protocol version 3 or later selects UTF-8; without a connection the base class
			// decides.
			if(this.connection != null && this.connection.GetProtocolVersion() >= 3)
				result = "UTF-8";
			else
				result = base.GetEncodingName();
			return result;
		}
	}
	
	/// <summary>
	/// Wraps a single string, empty by default.
	/// </summary>
	internal sealed class TextValue : AuthenticationBase2
	{
		private string text;
		public TextValue(string value)
		{
			this.text = value;
		}
		public TextValue()
		{
			this.text = "";
		}
		
		public override Object Clone()
		{
			Object copy = this.MemberwiseClone();
			return copy;
		}
	}
	
	/// <summary>
	/// Stores three strings, each empty by default; Clone copies their references.
	/// </summary>
	internal sealed class StringTriple : AuthenticationBase2
	{
		private string third;
		private string first;
		private string second;
		public StringTriple()
		{
			first = "";
			second = "";
			this.third = "";
		}
		public StringTriple(string first, string second, string third)
		{
			this.first = first;
			this.second = second;
			this.third = third;
		}
		
		/// <summary>Clone method.</summary>
		public override Object Clone()
		{
			Object copy = this.MemberwiseClone();
			return copy;
		}
	}
	
	/// <summary>
	/// Record of nine fields, of which only author, summary and note have getters in this class;
	/// the parameterless constructor sets each string to empty and size to 0.
	/// </summary>
	internal sealed class DirectoryRecord : AuthenticationBase2
	{
		private string title;
		private string label;
		private string kind;
		private string identifier;
		private long size;
		private string parent;
		private string author;
		private string summary;
		private string note;
		
		/// <summary>
		/// The parameter order differs from the field declaration order, so arguments are matched
		/// to fields by name, not position.
		/// </summary>
		public DirectoryRecord(string identifier, string parent, string title, string kind, string label,
			long size, string author, string summary, string note)
		{
			this.identifier = identifier;
			this.parent = parent;
			this.title = title;
			this.kind = kind;
			this.label = label;
			this.size = size;
			this.author = author;
			this.summary = summary;
			this.note = note;
		}
		public DirectoryRecord()
		{
			identifier = "";
			parent = "";
			this.title = "";
			kind = "";
			label = "";
			size = 0;
			author = "";
			summary = "";
			note = "";
		}
		public string GetAuthor()
		{
			string result = author;
			return result;
		}
		public string GetSummary()
		{
			string result = summary;
			return result;
		}
		public string GetNote()
		{
			string result = note;
			return result;
		}
		
		/// <summary>Clone method.</summary>
		public override Object Clone()
		{
			Object copy = this.MemberwiseClone();
			return copy;
		}
	}
	
	/// <summary>
	/// Nine fields set together; the constructor takes id and size first, in an order unlike the
	/// field list.
	/// </summary>
	internal sealed class RawRecord : AuthenticationBase2
	{
		private string value;
		private string source;
		private string target;
		private string id;
		private string owner;
		private string type;
		private long size;
		private string status;
		private string extra;
		
		public RawRecord(string id, long size, string source, string target, string value,
			string type, string owner, string status, string extra)
		{
			this.value = value;
			this.source = source;
			this.target = target;
			this.id = id;
			this.owner = owner;
			this.type = type;
			this.size = size;
			this.status = status;
			this.extra = extra;
		}
		public RawRecord()
		{
			value = "";
			source = "";
			target = "";
			id = "";
			owner = "";
			type = "";
			size = 0;
			this.status = "";
			extra = "";
		}
		/// <summary>Clone method.</summary>
		public override Object Clone()
		{
			Object copy = this.MemberwiseClone();
			return copy;
		}
	}
	
	/// <summary>
	/// Pairs a value with a display label, a source and a priority; equality and hashing use only
	/// value and priority.
	/// </summary>
	internal sealed class LabeledValue : AuthenticationBase2
	{
		// default
		public LabeledValue() : this("", "", "", 0) {}
		
		private string label = "";
		private string value = "";
		private string source = "";
		private int priority = 0;

		public LabeledValue(string label, string value, string source, int priority)
		{
			this.label = label;
			this.value = value;
			this.source = source;
			this.priority = priority;
		}
		
		public string GetValue()
		{
			string result = this.value;
			return result;
		}
		public string GetSource()
		{
			string result = source;
			return result;
		}
		public int GetPriority()
		{
			int result = this.priority;
			return result;
		}
		public void SetPriority(int priority)
		{
			this.priority = priority;
		}
		public string Format()
		{
			// A non-empty label wraps the value: label "Main" and value "v1" give "Main" <v1> with
			// the label in quotes; an empty label returns the value alone.
			return label.Length > 0 ? "\"" + label + "\" <" + this.value + ">" : this.value;
		}
		
		public override bool Equals(Object other)
		{
			bool result;
			if(other is LabeledValue)
			{
				LabeledValue item = (LabeledValue)other;
				// Label and source are ignored, so two items with the same value and priority are
				// equal even with different labels; the string comparison is ordinal and
				// case-sensitive.
				result = this.value.Equals(item.GetValue()) && this.priority == item.GetPriority();
			}
			else
				result = false;
			return result;
		}
		public override int GetHashCode()
		{
			// Combines only the fields Equals compares, so equal items produce equal hashes.
			int hash = this.value.GetHashCode() ^ this.priority;
			return hash;
		}
		
		/// <summary>Clone method.</summary>
		public override Object Clone()
		{
			Object copy = this.MemberwiseClone();
			return copy;
		}
	}
}
