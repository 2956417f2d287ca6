/*
 * Turns schema descriptions into in-memory reader trees in three ways. SchemaBuilder gets start
 * and end element callbacks from MarkupParser while a schema file is parsed. It keeps a state
 * stack and a parent stack, so nested data and composite nodes either attach to their parent or
 * are registered with SchemaRegistry. DocumentBuilder walks an element tree that is already loaded
 * and maps seg, loop, sde, cde and relVal elements to reader nodes. SchemaParser uses
 * EdiTokenizer2 to read Python-style structure and record-definition files into a MessageSchema,
 * and DocumentConverter turns that into an EdiReader, looking up each segment's fields by its tag.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace DataProvider
{
	/*
	* Builds schema nodes from the elements of a schema document.
	*/

	sealed class SchemaBuilder : MarkupParser
	{
		/// <summary>
		/// Receives every finished top-level segment through AddGroup, and every data or composite
		/// node that carries a name attribute through AddSegment.
		/// </summary>
		private SchemaRegistry registry;
		/// <summary>
		/// Stack of parse states stored as ints: 0 outside any segment, 1 inside data, 2 inside
		/// composite, 3 inside segment; the last entry is the current state.
		/// </summary>
		private ItemList stateStack = new ItemList();
		/// <summary>
		/// The node whose attributes and children are being collected; on its end tag it is handed
		/// to the registry or to parentEntity.
		/// </summary>
		private SchemaNode curEntity = null;
		private SchemaNode parentEntity = null;
		/// <summary>
		/// Holds the enclosing parentEntity of each open data or composite element, so it can be
		/// restored when that element closes.
		/// </summary>
		private System.Collections.Generic.Stack<SchemaNode> parentStack =
			new System.Collections.Generic.Stack<SchemaNode>();

		public SchemaBuilder(SchemaRegistry registry) : base(null, new Object())
		{
			this.registry = registry;
			curEntity = null;
			parentEntity = null;
		}


		/// <summary>
		/// Entry point for a parse: it empties the state stack back to the single root state 0 and
		/// drops partial nodes from an earlier run before ParseFile drives the element callbacks
		/// below.
		/// </summary>
		public void Reset(String fileName)
		{
			stateStack.Clear();
			PushState(0);
			curEntity = null;
			parentEntity = null;
			CloseDocument();
			SetBuildDom(false);
			ParseFile(fileName);
		}


		public int CurrentState()
		{
			// An empty stack reads as the root state 0 instead of failing.
			if (stateStack.Count == 0)
			{
				return 0;
			}

			return (Int32) stateStack[stateStack.Count - 1];
		}

		public void PushState(int state)
		{
			stateStack.Add(state);
		}

		public new void GetResolveXPathOnSet()
		{
			// Removes the top state and does nothing on an empty stack; each end tag handled below
			// calls it once to balance one PushState.
			if (stateStack.Count > 0)
			{
				stateStack.Resize(stateStack.Count - 1);
			}
		}

		/*
		* Read node name and type
		*/

		void ReadAttributes()
		{
			// Copies the current element's attributes onto curEntity, so curEntity must already be
			// the new node; unlisted attribute names are ignored, and a repeated attribute
			// overwrites the earlier value.
			for (Int32 i = 0; i < attributes.Count; i++)
			{
				XmlAttribute attribute = (XmlAttribute) attributes[i];

				if (attribute.MatchesName("name"))
				{
					curEntity.SetSegmentId(attribute.GetValue());
				}

				else if (attribute.MatchesName("info"))
				{
					curEntity.SetPath(attribute.GetValue());
				}

				else if (attribute.MatchesName("type"))
				{
					curEntity.SetValue(attribute.GetValue());
				}

				else if (attribute.MatchesName("minLength"))
				{
					// Numeric attributes go through EdiHelpers.ParseInt; minLength, maxLength and
					// mergedEntries feed SetOrdinal, SetUsage and SetRepeats as written.
					curEntity.SetOrdinal(EdiHelpers.ParseInt(attribute.GetValue()));
				}

				else if (attribute.MatchesName("maxLength"))
				{
					curEntity.SetUsage(EdiHelpers.ParseInt(attribute.GetValue()));
				}

				else if (attribute.MatchesName("ref"))
				{
					curEntity.SetReferenceName(attribute.GetValue());
				}

				else if (attribute.MatchesName("nodeName"))
				{
					curEntity.SetLabel(attribute.GetValue());
				}

				else if (attribute.MatchesName("mergedEntries"))
				{
					curEntity.SetRepeats(EdiHelpers.ParseInt(attribute.GetValue()));
				}

				else if (attribute.MatchesName("minOccurs"))
				{
					curEntity.SetMinOccurs(EdiHelpers.ParseInt(attribute.GetValue()));
				}

				else if (attribute.MatchesName("maxOccurs"))
				{
					string value = attribute.GetValue();
					// The literal "unbounded" is stored as -1; any other text is parsed, so "5"
					// becomes 5.
					if (StringHelper.AreEqual(value, "unbounded"))
					{
						curEntity.SetMaxOccurs(-1);
					}
						else
					{
						curEntity.SetMaxOccurs(EdiHelpers.ParseInt(value));
					}
				}
			}
		}

		/*
		* Event Handlers
		*/

		public override void OnStartElement(String prefix, String localName, String qualifiedName, bool empty)
		{
			// The state is read before anything is pushed, so the segment branch sees the state of
			// the enclosing element.
			int state = CurrentState();
			String name = EdiHelpers.ToLowerInvariant(localName);

			if (name.Equals("data"))
			{
				// Saving the old parent before shifting current to parent lets data and composite
				// elements nest to any depth; the matching end tag pops this entry.
				parentStack.Push(parentEntity);
				parentEntity = curEntity;
				curEntity = new SchemaNode();
				PushState(1);
				ReadAttributes();
			}
				else if (name.Equals("composite"))
			{
				parentStack.Push(parentEntity);
				parentEntity = curEntity;
				curEntity = new SchemaNode();
				PushState(2);
				ReadAttributes();
			}
				else if (name.Equals("segment"))
			{
				// A segment is only started in the root state, so a segment inside another
				// segment, data or composite is ignored and its attributes are not read.
				if (state == 0)
				{
					parentEntity = null;
					curEntity = new SchemaNode();
					PushState(3);
					ReadAttributes();
				}
			}
		}

		/// <summary>
		/// When a data or composite element ends, the finished node goes to the registry if it has
		/// a segment id, otherwise it becomes a child of parentEntity; then the previous current
		/// and parent nodes are restored and one state is popped.
		/// </summary>
		public override void OnEndElementTag(String prefix, String localName, String qualifiedName, bool empty)
		{
			String name = EdiHelpers.ToLowerInvariant(localName);

			if (name.Equals("data"))
			{
				if (curEntity != null)
				{
					if (!EdiHelpers.IsEmpty(curEntity.GetSegmentId()))
					{
						registry.AddSegment(curEntity);
					}
						else
					{
						parentEntity.AddChild(curEntity);
					}

					curEntity = parentEntity;
					// This pop balances the push made by the matching start tag.
					parentEntity = parentStack.Pop();
					GetResolveXPathOnSet();
				}
			}
				else if (name.Equals("composite"))
			{
				if (curEntity != null)
				{
					if (!EdiHelpers.IsEmpty(curEntity.GetSegmentId()))
					{
						registry.AddSegment(curEntity);
					}
						else
					{
						parentEntity.AddChild(curEntity);
					}

					curEntity = parentEntity;
					parentEntity = parentStack.Pop();
					GetResolveXPathOnSet();
				}
			}
				else if (name.Equals("segment"))
			{
				// A segment end registers the whole collected tree as a group and clears both node
				// references, so the next segment starts from nothing.
				registry.AddGroup(curEntity);
				GetResolveXPathOnSet();
				curEntity = parentEntity = null;
			}
		}
	}

	/*
	* Builds a reader from an XML schema document.
	*/

	sealed class DocumentBuilder : BaseComponent
	{
		/*
		* Load a schema document.
		*/

		public EdiReader FromString(String fileName)
		{
			MarkupParser parser = new MarkupParser(null, new Object());
			// Loads the named file and builds the reader from the parser's root element.
			parser.LoadFromFile(fileName);
			return this.BuildReader(parser.rootNode);
		}

		public EdiReader FromStream(StreamWrapper stream)
		{
			MarkupParser parser = new MarkupParser(null, new Object());
			parser.LoadFromStream(stream);
			return this.BuildReader(parser.rootNode);
		}

		/*
		* Build the reader from the root element.
		*/

		private EdiReader BuildReader(ElementDefinition element)
		{
			EdiReader reader = new EdiReader();

			((SchemaNode2) reader).SetName(GetAttribute(element, "name"));
			reader.SetTag(GetAttribute(element, "docType"));
			reader.SetSpecName(GetAttribute(element, "specName"));
			reader.SetVersion(GetAttribute(element, "version"));

			// Children are visited in document order; BuildNode returns null for a child that is
			// neither seg nor loop, and that null is still passed to AddChild.
			for (var child = element.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				reader.AddChild(BuildNode(child));
			}

			return reader;
		}

		/*
		* Build segments or loops.
		*/

		SchemaNode2 BuildNode(ElementDefinition element)
		{
			string kind = element.GetName();

			// string.Equals is ordinal, so element names must match exactly, including case.
			if (kind.Equals("seg"))
			{
				return this.BuildSegment(element);
			}
				else if (kind.Equals("loop"))
			{
				return this.BuildLoop(element);
			}

			else
			{
				return null;
			}
		}

		/*
		* Build segments.
		*/

		SchemaNode2 BuildSegment(ElementDefinition element)
		{
			string name = GetAttribute(element, "name");
			string tag = GetAttribute(element, "tag");

			EdiNodeValue segment = new EdiNodeValue();

			segment.SetName(name);
			segment.SetSegmentTag(tag);

			segment.SetMinOccurs(GetIntAttribute(element, "minOccurs"));
			segment.SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));

			// Inside a segment, relVal children become components and every other child goes
			// through BuildElement, which returns null for names other than sde and cde.
			for (var child = element.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if ("relVal".Equals(child.GetName()))
				{
					segment.AddComponent(BuildComponent(child));
				}
					else
				{
					segment.AddElement(BuildElement(child));
				}
			}

			return segment;
		}

		Component BuildComponent(ElementDefinition element)
		{
			Component component = new Component();

			component.SetValueType(GetIntAttribute(element, "valType"));

			String qualifier, subjects;

			qualifier = GetAttribute(element, "qualifier");

			// A non-empty qualifier is added before the comma-separated subjects, so qualifier "A"
			// with subjects "B,C" yields subjects A, B, C in that order.
			if (qualifier != null && qualifier.Length > 0)
			{
				component.AddSubject(qualifier);
			}

			subjects = GetAttribute(element, "subjects");
			Tokenizer tokenizer = new Tokenizer(subjects, ",");

			while (tokenizer.HasMoreTokens())
			{
				component.AddSubject(tokenizer.ReadToken());
			}

			return component;
		}

		/*
		* Build data elements or composites.
		*/

		SchemaNode3 BuildElement(ElementDefinition element)
		{
			String kind = element.GetName();

			if (kind.Equals("sde"))
			{
				return this.BuildSimpleElement(element);
			}
				else if (kind.Equals("cde"))
			{
				return this.BuildComposite(element);
			}

			else
			{
				return null;
			}
		}

		/*
		* Build data elements.
		*/

		SimpleNode BuildSimpleElement(ElementDefinition element)
		{
			SimpleNode node = new SimpleNode();

			node.SetName(GetAttribute(element, "name"));
			node.SetDataType(GetIntAttribute(element, "type"));
			((SchemaNode3) node).SetMinOccurs(GetIntAttribute(element, "minOccurs"));
			((SchemaNode3) node).SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));

			node.SetMinLength(GetIntAttribute(element, "minLen"));
			node.SetMaxOccurs(GetIntAttribute(element, "maxLen"));

			node.SetEnumeration(GetAttribute(element, "enum"));

			return node;
		}

		/*
		* Build composites.
		*/

		CompositeSchemaNode BuildComposite(ElementDefinition element)
		{
			CompositeSchemaNode composite = new CompositeSchemaNode();

			composite.SetName(GetAttribute(element, "name"));
			composite.SetMinOccurs(GetIntAttribute(element, "minOccurs"));
			composite.SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));

			// Inside a composite, relVal children become parts and every other child is built as a
			// simple element whatever its name.
			for (var child = element.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if ("relVal".Equals(child.GetName()))
				{
					composite.AddPart(BuildComponent(child));
				}
					else
				{
					composite.AddChild(BuildSimpleElement(child));
				}
			}

			return composite;
		}

		/*
		* Build loops.
		*/

		SchemaNode2 BuildLoop(ElementDefinition element)
		{
			LoopElement loop = new LoopElement();

			loop.SetName(GetAttribute(element, "name"));
			loop.SetMinOccurs(GetIntAttribute(element, "minOccurs"));
			loop.SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));

			// Loop children go back through BuildNode, so loops may hold segments and further
			// loops to any depth.
			for (var child = element.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				loop.AddChild(this.BuildNode(child));
			}

			return loop;
		}

		/*
		* Simple convenience functions.
		*/

		String GetAttribute(ElementDefinition element, String name)
		{
			// Linear scan by local name: the first matching attribute wins, and no match returns
			// null.
			ItemList attributes = element.attributes;
			for (int i = 0; i < attributes.Count; i++)
			{
				XmlAttribute attribute = (XmlAttribute) attributes[i];
				if (attribute.GetLocalName().Equals(name))
				{
					return attribute.GetValue();
				}
			}

			return null;
		}

		int GetIntAttribute(ElementDefinition element, String name)
		{
			int value = EdiHelpers.ParseInt(this.GetAttribute(element, name));
			return value;
		}
	}

	/*
	* Some utility classes for parse results.
	*/

	sealed class NodeFactory
	{
		public static XmlAttribute CreateAttribute(String name, String value)
		{
			// Prefix and namespace arguments are passed as empty strings.
			XmlAttribute attribute = new XmlAttribute(name, "", "", value);
			return attribute;
		}

		public static XmlAttribute CreateIntAttribute(String name, int value)
		{
			// The int is turned into decimal text by concatenation, e.g. 42 becomes "42".
			XmlAttribute attribute = new XmlAttribute(name, "", "", value + "");
			return attribute;
		}

		public static ElementDefinition CreateNode(String name, ItemList attributes, String text)
		{
			// The given name serves as both local and qualified name; the node gets an empty child
			// list and no parent.
			ElementDefinition node = new ElementDefinition(null, "", name, "", name, attributes, new ItemList(), 0, 0);

			node.SetText(text);

			return node;
		}
	}

	/*
	* A simple wrapper class for Python recordDefns.
	*
	* elements is a list of fields and their sizes; each field is a list of the
	* form [name, usage, min, max or scale, dataTypeName].
	*/

	sealed class EdiElement : BaseComponent
	{
		private char usage;
		private int minLength;
		private int maxLength;
		private String name;
		private String dataType;
		private ItemList children;

		public EdiElement()
		{
			// Defaults: usage '\0', which UsageToMinOccurs maps to 0, and min and max length 1, so
			// an element without a "(min, max)" pair keeps min length 1.
			usage = '\0';
			minLength = 1;
			maxLength = 1;
			children = null;
		}

		/// <summary>
		/// Returns the element name; in the same way GetText returns usage, GetPath returns min
		/// length and GetIsDirectory returns max length.
		/// </summary>
		public String IsEnabled()
		{
			return this.name;
		}

		public void Name(String value)
		{
			this.name = value;
		}

		public char GetText()
		{
			return this.usage;
		}

		public void Usage(char value)
		{
			this.usage = value;
		}

		public int GetPath()
		{
			return minLength;
		}

		public void MinLength(int value)
		{
			this.minLength = value;
		}

		public int GetIsDirectory()
		{
			return maxLength;
		}

		public void MaxLength(int value)
		{
			this.maxLength = value;
		}

		public String DataType()
		{
			return this.dataType;
		}

		public void DataType(String value)
		{
			this.dataType = value;
		}

		public bool HasChildren()
		{
			return children != null && children.Count > 0;
		}

		public ItemList Children()
		{
			return children;
		}

		/// <summary>
		/// The child list is created on the first add, and any add sets dataType to an empty
		/// string.
		/// </summary>
		public void AddChild(EdiElement child)
		{
			if (children == null)
			{
				children = new ItemList();
			}

			children.Add(child);
			dataType = "";
		}
	}

	/*
	* Object model parse result: the bits of the Python grammar that we care about.
	*/

	sealed class MessageSchema : BaseComponent
	{
		private String version;

		private String release;

		/// <summary>
		/// 0 when the file name matched the X12 pattern and 1 when it matched the EDIFACT pattern;
		/// DocumentConverter turns this into the spec name.
		/// </summary>
		private int kind;
		private SegmentNode structure;
		/// <summary>
		/// Record definitions keyed by segment name, filled from the records file named in the
		/// structure file's import.
		/// </summary>
		private Hashtable records;

		public String Version()
		{
			return this.version;
		}

		public void SetVersion(String value)
		{
			this.version = value;
		}

		public String Release()
		{
			return this.release;
		}

		public void SetRelease(String value)
		{
			this.release = value;
		}

		public int GetIsDirectory()
		{
			return this.kind;
		}

		public void SetKind(int value)
		{
			this.kind = value;
		}

		public SegmentNode Structure()
		{
			return structure;
		}

		public void SetStructure(SegmentNode value)
		{
			structure = value;
		}

		public void SetRecords(System.Collections.Hashtable value)
		{
			this.records = value;
		}

		public SegmentDefinition FindRecord(String name)
		{
			// DocumentConverter treats a null result as a segment with no record definition.
			return (SegmentDefinition) SystemUtils.SyncGet(records, name);
		}
	}

	/*
	* Utility object model parser.
	*/

	sealed class SchemaParser : BaseComponent
	{
		/// <summary>
		/// X12 file names: 3 digits, 5 digits, one more digit, then ".py"; "850004010.py" gives
		/// version "850" and release "00401".
		/// </summary>
		internal static PatternMatcher X12FileNamePattern = new PatternMatcher(@"(\d{3,3})(\d{5,5})\d\.py");
		/// <summary>
		/// EDIFACT file names: six word characters, four letters or digits, two word characters,
		/// then ".py"; "ORDERSD96AUN.py" gives version "ORDERS" and release "D96A".
		/// </summary>
		internal static PatternMatcher EdifactFileNamePattern = new PatternMatcher(@"(\w{6,6})([a-zA-Z0-9]{4,4})\w\w\.py");

		public static MessageSchema ParseFile(String path)
		{
			FileHandle file = new FileHandle(path);
			EdiTokenizer2 tokenizer = null;

			// IOExceptions are wrapped in ArchiveException, and once the tokenizer exists it is
			// closed whether parsing succeeds or throws.
			try
			{
				tokenizer = new EdiTokenizer2(new FileReadStream(file));
				return ParseStructureFile(tokenizer, file);
			}
				catch (System.IO.IOException e)
			{
				throw new ArchiveException(e);
			}
				finally
			{
				if (tokenizer != null)
				{
					tokenizer.Close();
				}
			}
		}

		/*
		* Parse a recordDef array.
		*/

		protected internal static EdiElement ParseElement(EdiTokenizer2 tokenizer)
		{
			string token;
			// Accepts [name, usage, max, type], [name, usage, (min, max), type] or [name, usage,
			// [children]]; tokens [ DTM01 , M , ( 1 , 3 ) , AN ] give usage 'M', min 1, max 3,
			// type AN, while [ X , C , 35 , AN ] keeps min 1 and sets max 35.
			if (tokenizer.IsEnd())
			{
				return null;
			}

			token = tokenizer.GetIsDirectory();

			// The leading '[' is optional, so a caller that already consumed it can go straight to
			// the name; a ']' here ends the enclosing list and returns null.
			if (tokenizer.IsToken(token, "["))
			{
				token = tokenizer.GetIsDirectory();
			}
				else if (tokenizer.IsToken(token, "]"))
			{
				return null;
			}

			tokenizer.ExpectNotEmpty(token, "element name");

			EdiElement element = new EdiElement();
			element.Name(token);

			tokenizer.Expect(tokenizer.GetIsDirectory(), ",");

			token = tokenizer.ReadRequiredToken("element usage");
			// Only the first character of the usage token is kept, e.g. "M" gives 'M'.
			element.Usage(token[0]);
			tokenizer.Expect(tokenizer.GetIsDirectory(), ",");

			token = tokenizer.ReadRequiredToken("element max length, '(' or '['");
			// A '[' in the length position marks a composite: its children are read recursively
			// and the element's own ']' follows directly, with no length or data type.
			if (tokenizer.IsToken(token, "["))
			{
				ParseChildElements(element, tokenizer);

				tokenizer.Expect(tokenizer.GetIsDirectory(), "]");
				return element;
			}

			if (tokenizer.IsToken(token, "("))
			{
				token = tokenizer.ReadRequiredToken("element min length");
				element.MinLength(EdiHelpers.ParseInt(token));
				tokenizer.Expect(tokenizer.GetIsDirectory(), ",");

				token = tokenizer.ReadRequiredToken("element max length");
				element.MaxLength(EdiHelpers.ParseInt(token));
				tokenizer.Expect(tokenizer.GetIsDirectory(), ")");
			}
				else
			{
				element.MaxLength(EdiHelpers.ParseInt(token));
			}

			tokenizer.Expect(tokenizer.GetIsDirectory(), ",");

			token = tokenizer.GetIsDirectory();
			tokenizer.ExpectNotEmpty(token, "element data type");
			element.DataType(token);

			tokenizer.Expect(tokenizer.GetIsDirectory(), "]");
			return element;
		}

		private static void ParseChildElements(EdiElement parent, EdiTokenizer2 tokenizer)
		{
			// Ends when a ']' follows a child, or when ParseElement returns null at end of input
			// or on an immediate ']'.
			while (true)
			{
				EdiElement child = ParseElement(tokenizer);

				if (child == null)
				{
					break;
				}

				parent.AddChild(child);

				var token = tokenizer.GetIsDirectory();

				if (tokenizer.IsToken(token, "]"))
				{
					break;
				}

				tokenizer.Expect(token, ",");
			}
		}

		/*
		* Parse the "recorddefs" dictionary.
		*/

		public static Hashtable ParseRecordsFile(FileHandle file)
		{
			// The tokenizer is built before the try block, so the finally only closes a tokenizer
			// that exists.
			EdiTokenizer2 tokenizer = new EdiTokenizer2(new FileReadStream(file));

			try
			{
				return ParseRecordDefs(tokenizer);
			}
				finally
			{
				tokenizer.Close();
			}
		}

		public static Hashtable ParseRecordDefs(EdiTokenizer2 tokenizer)
		{
			Hashtable records = new Hashtable();
			string token = null;

			// Skips every token up to the word recorddefs; reaching end of input throws through
			// ExpectNotEmpty.
			do
			{
				token = tokenizer.GetIsDirectory();
				tokenizer.ExpectNotEmpty(token, "recorddefs");
			}
			while (!tokenizer.IsToken(token, "recorddefs"));
			tokenizer.Expect(tokenizer.GetIsDirectory(), "=");
			tokenizer.Expect(tokenizer.GetIsDirectory(), "{");

			while (true)
			{
				SegmentDefinition definition = ParseRecordDef(tokenizer);

				if (definition == null)
				{
					break;
				}

				SystemUtils.SyncSet(records, definition.SegmentName(), definition);

				// A ',' continues and '}' ends the dictionary; a trailing ',' before '}' also
				// works, because ParseRecordDef returns null when it reads '}'.
				token = tokenizer.ReadRequiredToken(", or }");

				if (tokenizer.IsToken(token, "}"))
				{
					break;
				}

				tokenizer.Expect(token, ",");
			}

			return records;
		}

		/*
		* Parse a single record definition.
		*/

		public static SegmentDefinition ParseRecordDef(EdiTokenizer2 tokenizer)
		{
			if (tokenizer.IsEnd())
			{
				return null;
			}

			string token = tokenizer.GetIsDirectory();

			// End of input, an empty token or '}' means there are no more records.
			if (tokenizer.IsToken(token, "}")
				|| EdiHelpers.IsEmpty(token))
			{
				return null;
			}

			String name = token;
			tokenizer.Expect(tokenizer.GetIsDirectory(), ":");

			SegmentDefinition definition = new SegmentDefinition(name);

			// The token after ':' is read and not checked; the next one must be '[', and
			// ParseElement then reads the first element's name without needing its own '['.
			token = tokenizer.GetIsDirectory();
			token = tokenizer.GetIsDirectory();
			tokenizer.Expect(token, "[");

			while (true)
			{
				var element = ParseElement(tokenizer);

				if (element == null)
				{
					break;
				}

				definition.AddItem(element);
				// After each element, ']' closes the record's list and ',' continues it.
				token = tokenizer.ReadRequiredToken(", or ]");

				if (tokenizer.IsToken(token, "]"))
				{
					break;
				}

				tokenizer.Expect(token, ",");
			}

			return definition;
		}

		/*
		* Parse an individual Structure.
		*/

		public static SegmentNode ParseSegmentTree(EdiTokenizer2 tokenizer)
		{
			if (tokenizer.IsEnd())
			{
				return null;
			}

			// Reads a { KEY: value, ... } map with an optional opening '{'; a ']' instead returns
			// null, which ends the enclosing LEVEL list.
			string token = tokenizer.GetIsDirectory();

			if (tokenizer.IsToken(token, "{"))
			{
				token = tokenizer.GetIsDirectory();
			}
				else if (tokenizer.IsToken(token, "]"))
			{
				return null;
			}

			SegmentNode node = new SegmentNode();

			while (true)
			{
				string field = token;
				tokenizer.Expect(tokenizer.GetIsDirectory(), ":");

				// Only ID, MIN, MAX and LEVEL read a value after the ':'.
				if (StringHelper.AreEqual(field, "ID"))
				{
					node.SetTag(tokenizer.ReadRequiredToken("segment tag"));
				}
					else if (StringHelper.AreEqual(field, "MIN"))
				{
					node.SetMinOccurs(EdiHelpers.ParseInt(tokenizer.ReadRequiredToken("min occurs")));
				}
					else if (StringHelper.AreEqual(field, "MAX"))
				{
					node.SetMaxOccurs(EdiHelpers.ParseInt(tokenizer.ReadRequiredToken("max occurs")));
				}
					else if (StringHelper.AreEqual(field, "LEVEL"))
				{
					ParseLevel(tokenizer, node);
				}

				// '}' ends the map; otherwise a ',' and another field name must follow.
				token = tokenizer.GetIsDirectory();

				if (tokenizer.IsToken(token, "}"))
				{
					break;
				}

				tokenizer.Expect(token, ",");
				token = tokenizer.ReadRequiredToken("field name");
			}

			return node;
		}

		private static void ParseLevel(EdiTokenizer2 tokenizer, SegmentNode parent)
		{
			string token = null;
			// After each child tree, ']' ends the level and any other token continues; "[]" gives
			// no children because ParseSegmentTree returns null on ']'.
			tokenizer.Expect(tokenizer.GetIsDirectory(), "[");

			while (true)
			{
				SegmentNode child = ParseSegmentTree(tokenizer);

				if (child == null)
				{
					break;
				}

				parent.AddChild(child);
				token = tokenizer.ReadRequiredToken(", or ]");

				if (tokenizer.IsToken(token, "]"))
				{
					break;
				}
			}
		}

		/*
		* Parse an input file.
		*/

		private static MessageSchema ParseStructureFile(EdiTokenizer2 tokenizer, FileHandle file)
		{
			string token = null;

			MessageSchema schema = new MessageSchema();
			// If neither file-name pattern matches, kind stays 0 and version and release stay
			// null.
			ParseFileName(schema, file.GetName());

			bool findRecordDefs = false;

			// Scans for a "from" followed by a name starting with "records"; "from records004010
			// import recorddefs" loads records004010.py from the same directory. Other imports are
			// skipped, and end of input throws from ReadRequiredToken.
			do
			{
				token = tokenizer.ReadRequiredToken("records file name");

				if (tokenizer.IsToken("from", token))
				{
					token = tokenizer.ReadRequiredToken("import file name");

					if (token.StartsWith("records", System.StringComparison.Ordinal))
					{
						FileHandle recordsFile = new FileHandle(file.GetParent(), token + ".py");
						schema.SetRecords(ParseRecordsFile(recordsFile));

						findRecordDefs = true;
						break;
					}
				}
			}
			while (true);

			if (!findRecordDefs)
			{
				throw EdiHelpers.ValidationError("Could not locate import statement for records file.");
			}

			// Next it skips to structure = [, parses one top-level tree, and accepts an optional
			// ',' before the closing ']'.
			do
			{
				token = tokenizer.GetIsDirectory();
				tokenizer.ExpectNotEmpty(token, "structure");
			}
			while (!tokenizer.IsToken(token, "structure"));

			tokenizer.Expect(tokenizer.GetIsDirectory(), "=");
			tokenizer.Expect(tokenizer.GetIsDirectory(), "[");

			schema.SetStructure(ParseSegmentTree(tokenizer));

			token = tokenizer.GetIsDirectory();

			if (token.Equals(","))
			{
				token = tokenizer.GetIsDirectory();
			}

			tokenizer.Expect(token, "]");

			return schema;
		}

		private static void ParseFileName(MessageSchema schema, string fileName)
		{
			// The matchers are static and shared, so each match is made under a lock on its
			// pattern object.
			lock (X12FileNamePattern)
			{
				MatchCursor match = X12FileNamePattern.Matches(fileName);

				if (match.HasMatch())
				{
					// The X12 pattern is tried first, so a name that matches both patterns counts
					// as X12.
					schema.SetKind(0);
					schema.SetVersion(match.GetGroupValue(1).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
					schema.SetRelease(match.GetGroupValue(2).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
					return;
				}
			}

			lock (EdifactFileNamePattern)
			{
				MatchCursor match = EdifactFileNamePattern.Matches(fileName);

				if (match.HasMatch())
				{
					schema.SetKind(1);
					schema.SetVersion(match.GetGroupValue(1).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
					schema.SetRelease(match.GetGroupValue(2).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
		}
	}

	/*
	* Convert object model.
	*/

	sealed class DocumentConverter : BaseComponent
	{
		/// <summary>
		/// The same table is passed to every NextUniqueKey call made by this instance, so the names
		/// handed out depend on all earlier calls, including those from earlier LoadDocument calls.
		/// </summary>
		private Hashtable names = new Hashtable();

		public EdiReader LoadDocument(String path)
		{
			MessageSchema schema = SchemaParser.ParseFile(path);
			EdiReader reader = new EdiReader();

			switch (schema.GetIsDirectory())
			{
				// Kind 1 gives "EFACT" and kind 0 gives "X12"; any other value leaves the spec
				// name unset.
				case 1:
					reader.SetSpecName("EFACT");
					break;

				case 0:
					reader.SetSpecName("X12");
					break;
			}

			// Version becomes the tag and release becomes the version, e.g. "850" and "00401" for
			// an X12 file.
			reader.SetTag(schema.Version());
			reader.SetVersion(schema.Release());

			((SchemaNode2) reader).SetName(reader.GetPath() + "_" + reader.GetTag() + "_" + reader.GetVersion());

			AddStructure(reader, schema, schema.Structure());

			return reader;
		}

		/// <summary>
		/// The root structure node becomes the first segment under the reader, and each of its
		/// children is added through AddSegment directly under the reader, at the same level as the
		/// root segment.
		/// </summary>
		private void AddStructure(SchemaNode2 parent, MessageSchema schema, SegmentNode structure)
		{
			EdiNodeValue segment = new EdiNodeValue();

			segment.SetName(EdiHelpers.NextUniqueKey(names, structure.Tag(), false));
			segment.SetSegmentTag(structure.Tag());
			segment.SetMinOccurs(structure.MinOccurs());
			segment.SetMaxOccurs(structure.MaxOccurs());

			SegmentDefinition definition = schema.FindRecord(structure.Tag());

			// A segment tag with no matching record definition stops the whole conversion with a
			// validation error.
			if (definition == null)
			{
				throw EdiHelpers.ValidationError("Could not find segment " + structure.Tag());
			}

			AddElements(segment, definition);
			parent.AddChild(segment);

			ItemList children = structure.Children();

			for (int i = 0; i < children.Count - 1; i++)
			{
				SegmentNode child = (SegmentNode) children[i];
				AddSegment(parent, schema, child);
			}

			SegmentNode last = (SegmentNode) children[children.Count - 1];
			AddSegment(parent, schema, last);
		}

		/// <summary>
		/// A node with children is wrapped in a loop that takes the node's occurrence range. The
		/// segment is then fixed at exactly once, placed first in the loop, and the children are
		/// added inside the loop. Node min 0, max 10 gives a loop 0..10 holding the segment 1..1
		/// and then the children.
		/// </summary>
		private void AddSegment(SchemaNode2 parent, MessageSchema schema, SegmentNode node)
		{
			EdiNodeValue segment = new EdiNodeValue();

			segment.SetMinOccurs(node.MinOccurs());
			segment.SetMaxOccurs(node.MaxOccurs());
			segment.SetSegmentTag(node.Tag());
			// The segment's name is drawn from the table before the loop's name.
			segment.SetName(EdiHelpers.NextUniqueKey(names, node.Tag(), false));

			if (node.HasChildren())
			{
				LoopElement loop = new LoopElement();

				loop.SetName(EdiHelpers.NextUniqueKey(names, node.Tag() + "Loop", true));

				loop.SetMaxOccurs(node.MaxOccurs());
				loop.SetMinOccurs(node.MinOccurs());

				segment.SetMinOccurs(1);
				segment.SetMaxOccurs(1);

				parent.AddChild(loop);
				parent = loop;
			}

			SegmentDefinition definition = schema.FindRecord(node.Tag());

			if (definition == null)
			{
				throw EdiHelpers.ValidationError("Could not find segment " + node.Tag());
			}

			AddElements(segment, definition);
			parent.AddChild(segment);

			if (node.HasChildren())
			{
				ItemList children = node.Children();

				for (int i = 0; i < children.Count; i++)
				{
					SegmentNode child = (SegmentNode) children[i];
					AddSegment(parent, schema, child);
				}
			}
		}

		private void AddElements(EdiNodeValue segment, SegmentDefinition definition)
		{
			ItemList items = definition.Items();

			for (int i = 0; i < items.Count; i++)
			{
				EdiElement element = (EdiElement) items[i];

				// An element named BOTSID gets no node.
				if (EdiHelpers.AreEqual("BOTSID", element.IsEnabled()))
				{
					continue;
				}

				SchemaNode3 node;

				// Elements with children become composites; all others become simple elements.
				if (element.HasChildren())
				{
					node = BuildComposite(element);
				}
					else
				{
					node = this.BuildSimpleElement(element);
				}

				segment.AddElement(node);
			}
		}

		private CompositeSchemaNode BuildComposite(EdiElement element)
		{
			CompositeSchemaNode composite = new CompositeSchemaNode();

			composite.SetName(CleanName(element.IsEnabled()));
			composite.SetMinOccurs(UsageToMinOccurs(element.GetText()));

			ItemList children = element.Children();

			for (int i = 0; i < children.Count; i++)
			{
				EdiElement child = (EdiElement) children[i];

				SimpleNode node = this.BuildSimpleElement(child);

				// Each child is renamed from the composite name and its 1-based position,
				// replacing the name BuildSimpleElement gave it.
				node.SetName(EdiHelpers.ConcatTwoDigitNumber(composite.GetName(), i + 1));
				composite.AddChild(node);
			}

			return composite;
		}

		private SimpleNode BuildSimpleElement(EdiElement element)
		{
			SimpleNode node = new SimpleNode();

			node.SetName(CleanName(element.IsEnabled()));

			node.SetMinLength(element.GetPath());
			node.SetMaxOccurs(element.GetIsDirectory());

			node.SetDataType(EdiHelpers.GetFieldTypeCode(element.DataType()));
			((SchemaNode3) node).SetMinOccurs(UsageToMinOccurs(element.GetText()));

			return node;
		}

		/*
		* Simple convenience functions.
		*/

		private String CleanName(String name)
		{
			// Replaces every '#' with '_', e.g. "A#1" becomes "A_1".
			String result = name.Replace('#', '_');
			return result;
		}

		private int UsageToMinOccurs(char usage)
		{
			// 'M' gives 1; anything else, such as 'C' or '\0', gives 0.
			if (usage == 'M')
			{
				return 1;
			}

			else
			{
				return 0;
			}
		}
	}

	sealed class SegmentDefinition : BaseComponent
	{
		private String name;

		/// <summary>
		/// Field definitions in the order they appear in the records file.
		/// </summary>
		private ItemList items = new ItemList();

		public SegmentDefinition(String name)
		{
			this.name = name;
		}

		public String SegmentName()
		{
			return name;
		}

		public ItemList Items()
		{
			return items;
		}

		public void AddItem(EdiElement item)
		{
			items.Add(item);
		}
	}

	sealed class SegmentNode : BaseComponent
	{
		private String tag;

		private int minOccurs;

		private int maxOccurs;
		/// <summary>
		/// Stays null until the first AddChild, so Children() returns null for a leaf; AddSegment
		/// checks HasChildren before using it.
		/// </summary>
		private ItemList children;

		public String Tag()
		{
			return tag;
		}

		public void SetTag(String value)
		{
			tag = value;
		}

		public int MinOccurs()
		{
			return minOccurs;
		}

		public void SetMinOccurs(int value)
		{
			minOccurs = value;
		}

		public int MaxOccurs()
		{
			return this.maxOccurs;
		}

		public void SetMaxOccurs(int value)
		{
			maxOccurs = value;
		}

		public ItemList Children()
		{
			return children;
		}

		public void AddChild(SegmentNode child)
		{
			if (children == null)
			{
				children = new ItemList();
			}

			children.Add(child);
		}

		public bool HasChildren()
		{
			return children != null && children.Count > 0;
		}
	}

	/*
	* Utility class to parse Python files.
	*/

	sealed class EdiTokenizer2 : BaseComponent
	{
		private TextReader reader;
		private int column;
		private int line;
		private bool atEnd;
		/// <summary>
		/// One character of lookahead; '\0' means nothing is buffered. column starts at -1 so the
		/// first character read is column 0, and line counts from 1.
		/// </summary>
		private char peeked;

		public EdiTokenizer2()
		{
			column = -1;
			line = 1;
			atEnd = false;
			peeked = '\0';
		}

		public EdiTokenizer2(StreamWrapper stream)
		{
			reader = new StreamReader(stream);
			column = -1;
			line = 1;
			atEnd = false;
			peeked = '\0';
		}

		public void Close()
		{
			// Safe to call twice: the reader is set to null after closing, and an IOException
			// during close is ignored.
			if (reader != null)
			{
				try
				{
					reader.Close();
				}
					catch (System.IO.IOException)
				{
				}

				reader = null;
			}
		}

		/*
		* Get an expected token, and assert that it is not empty.
		*/

		public String ReadRequiredToken(String description)
		{
			string token;

			token = this.GetIsDirectory();
			this.ExpectNotEmpty(token, description);

			return token;
		}

		/*
		* Return the next token: whitespace-delimited stream of non-whitespace, with
		* punctionation characters punched out.
		*/

		public String GetIsDirectory()
		{
			// Returns the next token, or null at end of input. A token is a single-quoted string
			// without its quotes, one punctuation character, or a run of letters, digits and '.';
			// recorddefs = {'BEG':[ yields recorddefs, =, {, BEG, :, [.
			try
			{
				if (IsEnd())
				{
					return null;
				}

				SkipWhitespace();

				if (IsEnd())
				{
					return null;
				}

				char c = ReadChar();

				if (c == '\'')
				{
					return ReadQuotedString();
				}

				else
				{
					return ReadWord(c);
				}
			}
				catch (System.IO.IOException e)
			{
				throw new ArchiveException(e);
			}
		}

		/*
		* Eat whitespace.
		*/

		public void SkipWhitespace()
		{
			// Consumes whitespace only; the first non-whitespace character stays in peeked for the
			// next ReadChar.
			while (!IsEnd())
			{
				char c = PeekChar();

				if (IsEnd())
				{
					break;
				}

				if (!EdiHelpers.IsWhitespace(c))
				{
					break;
				}

				ReadChar();
			}
		}

		/*
		* Test whether a character should be pulled out.
		*/

		public bool IsNameChar(char c)
		{
			// Returns true for any character that is not a letter, digit or '.', which is exactly
			// what ReadWord emits as a one-character token.
			if (EdiHelpers.IsLetter(c) || EdiHelpers.IsDigitChar(c) || c == '.')
			{
				return false;
			}
				else
			{
				return true;
			}
		}

		public bool IsToken(String token, String expected)
		{
			// A null or empty token never matches, so IsToken is false at end of input.
			return !EdiHelpers.IsEmpty(token) && StringHelper.AreEqual(token, expected);
		}

		public bool IsEnd()
		{
			return this.atEnd;
		}

		/*
		* Throw if the token is empty.
		*/

		public void ExpectNotEmpty(String token, String description)
		{
			if (EdiHelpers.IsEmpty(token))
			{
				ReportPrematureEnd(description);
			}
		}

		/*
		* Check that the token is as expected.
		*/

		public void Expect(String token, String expected)
		{
			// A missing token is reported as a premature end naming the expected text; a different
			// token is reported with both values. Both paths throw from ReportError.
			if (EdiHelpers.IsEmpty(token))
			{
				ReportPrematureEnd(expected);
			}

			if (!StringHelper.AreEqual(token, expected))
			{
				ReportUnexpected(expected, token);
			}
		}

		/*
		* Parse a single-quoted string.
		*/

		private String ReadQuotedString()
		{
			// There is no escape handling: characters are taken up to the next single quote, and
			// end of input throws; '' gives an empty string.
			string str = "";

			do
			{
				char c = ReadChar();

				if (IsEnd())
				{
					ReportPrematureEnd("quoted string");
				}

				if (c == '\'')
				{
					break;
				}

				str = str + c;
			}
			while (true);

			return str;
		}

		/*
		* Parse a string of non-whitespace, immediate-punctuation characters.
		*/

		private String ReadWord(char first)
		{
			String word = first + "";

			// A punctuation first character is returned alone; otherwise characters are added
			// until whitespace, punctuation or end of input, and the stopping character stays
			// peeked.
			if (IsNameChar(first))
			{
				return word;
			}

			while (true)
			{
				char c = PeekChar();

				if (IsEnd())
				{
					break;
				}

				if (EdiHelpers.IsWhitespace(c))
				{
					break;
				}

				if (IsNameChar(c))
				{
					break;
				}

				word += c;
				ReadChar();
			}

			return word;
		}

		/*
		* Get the next character without removing it from the stream.
		*/

		private char PeekChar()
		{
			// A buffered character is returned without reading again. A newline is counted here
			// when first read, so consuming it later in ReadChar does not count it twice.
			if (peeked != '\0')
			{
				return peeked;
			}

			int value = reader.Read();

			if (value < 0)
			{
				atEnd = true;
				return '\0';
			}

			if (value == 10)
			{
				line++;
				column = -1;
			}

			peeked = (char) value;
			return peeked;
		}

		/*
		* Consume and return the current character.
		*/

		private char ReadChar()
		{
			// A buffered character is consumed first; every consumed character advances column,
			// and a newline read straight from the stream also increments line and resets column.
			char c = peeked;

			peeked = '\0';
			if (c != '\0')
			{
				column++;
				return c;
			}

			if (atEnd)
			{
				return '\0';
			}

			int value = reader.Read();

			if (value < 0)
			{
				atEnd = true;
				return '\0';
			}

			if (value == 10)
			{
				line++;
				column = -1;
			}

			column++;
			return (char) value;
		}

		/*
		* Throw an exception reporting an unexpected token.
		*/

		private void ReportUnexpected(String expected, String found)
		{
			ReportError("Expected '" + expected + "' but found '" + found + "'.");
		}

		/*
		* Throw an exception reporting an expected token is not present.
		*/

		private void ReportPrematureEnd(String description)
		{
			ReportError("Premature end of file while parsing " + description + ".");
		}

		/*
		* Throw an exception having details about the parse position.
		*/

		private void ReportError(String message)
		{
			message = message
				+ " Line " + line
				+ ", Column " + column + ".";

			throw EdiHelpers.ValidationError(message);
		}
	}
}
