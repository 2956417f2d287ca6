/*
 * Turns an XSD that describes an EDI transaction into an EdiReader tree of loops, segments,
 * composites and simple elements. A load method parses the schema with a fresh MarkupParser.
 * FindRootElement then picks the root element, either by the configured root name or through the
 * EDI schemaInfo annotation, and BuildChildren walks its sequence. Elements whose names contain
 * the loop keyword become LoopElement nodes, built recursively. The others become segments whose
 * fields ParseElement builds, following ref and type attributes through XPath lookups on the
 * shared parser. Rule entries under annotation/appinfo/recordInfo are added to segments and
 * composites as Component rules.
 */
using System;

namespace DataProvider
{
	internal sealed class XsdTransactionBuilder : BaseComponent
	{
		public XsdTransactionBuilder()
		{
		}


		public void SetLoopKeyword(string keyword)
		{
			loopKeyword = keyword;
		}

		public void SetRootElementName(string name)
		{
			rootElementName = name;
		}

		/// <summary>
		/// The argument goes to ParseFile, the same call TradingProfile uses with a file path. Each
		/// load replaces the parser field that the later lookups query.
		/// </summary>
		public EdiReader LoadFromString(string xsd)
		{
			EdiReader reader = new EdiReader();
			parser = new MarkupParser(null, new object());
			parser.SetBuildDom(true);
			parser.ParseFile(xsd);
			ElementDefinition root = FindRootElement(reader);
			reader.SetName(GetAttribute(root, "name"));
			BuildChildren(reader, root);
			return reader;
		}

		public EdiReader LoadFromStream(StreamWrapper stream)
		{
			parser = new MarkupParser(null, new object());
			parser.SetBuildDom(true);
			parser.ParseStream(stream);
			EdiReader reader = new EdiReader();
			ElementDefinition root = FindRootElement(reader);
			reader.SetName(GetAttribute(root, "name"));
			BuildChildren(reader, root);
			return reader;
		}

		/// <summary>
		/// For a node named "element", the node U returns for "complexType/sequence" is walked.
		/// When that is null, the schema is rejected with code 1099. In the chain started by bDN
		/// and followed by bDO, only "element" nodes are used, and a ref attribute takes
		/// precedence.
		/// </summary>
		private void BuildChildren(SchemaNode2 parent, ElementDefinition element)
		{
			if (element.bDM().Equals("element"))
			{
				element = element.U("complexType/sequence");
			}
			if (element == null)
			{
				throw new ArchiveException(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
			}
			ElementDefinition child = element.bDN();
			while (child != null)
			{
				if (child.bDM().Equals("element"))
				{
					if (GetAttribute(child, "ref") != null)
					{
						AddReferencedSegment(parent, child);
					}
					else
					{
						AddSegmentOrLoop(parent, child);
					}
				}
				child = child.bDO();
			}
		}

		/// <summary>
		/// The referenced global element is fetched from parser.currentNode before AddSegmentOrLoop
		/// runs, because building it issues more XPath queries that move currentNode. The
		/// referencing element's occurrence counts then override the ones just set. Its notes
		/// replace the tag only when StringHelper.yC returns false for them.
		/// </summary>
		private void AddReferencedSegment(SchemaNode2 parent, ElementDefinition element)
		{
			string arg = GetAttribute(element, "ref");
			string expression = "/schema/element[@name='" + arg + "']";
			parser.ValidateXPath(expression);
			ElementDefinition referenced = parser.currentNode;
			SchemaNode2 node = AddSegmentOrLoop(parent, referenced);
			node.SetMinOccurs(GetMinOccurs(element));
			node.SetMaxOccurs(GetMaxOccurs(element));
			string text = GetNotes(element);
			if (!StringHelper.yC(text))
			{
				node.SetTag(text);
			}
		}

		/// <summary>
		/// With the default keyword, a name such as "Loop_1000" becomes a loop. Any name without
		/// "Loop" (case-sensitive) becomes a segment, and StripSuffix of its name is passed to
		/// segment.U.
		/// </summary>
		private SchemaNode2 AddSegmentOrLoop(SchemaNode2 parent, ElementDefinition element)
		{
			string text = GetAttribute(element, "name");
			if (IsLoop(text))
			{
				return AddLoop(parent, element);
			}
			EdiNodeValue segment = AddSegment(parent, element);
			segment.U(StripSuffix(segment.GetName()));
			return segment;
		}

		private SchemaNode2 AddLoop(SchemaNode2 parent, ElementDefinition element)
		{
			LoopElement loop = new LoopElement();
			loop.SetName(GetAttribute(element, "name"));
			loop.SetMinOccurs(GetMinOccurs(element));
			loop.SetMaxOccurs(GetMaxOccurs(element));
			loop.SetTag(GetNotes(element));
			BuildChildren(loop, element);
			parent.AddChild(loop);
			return loop;
		}

		/// <summary>
		/// Each "element" node under complexType/sequence becomes one field, in schema order. The
		/// segment's rules are added before it is attached to the parent.
		/// </summary>
		private EdiNodeValue AddSegment(SchemaNode2 parent, ElementDefinition element)
		{
			EdiNodeValue segment = new EdiNodeValue();
			segment.SetName(GetAttribute(element, "name"));
			segment.SetMinOccurs(GetMinOccurs(element));
			segment.SetMaxOccurs(GetMaxOccurs(element));
			segment.SetTag(GetNotes(element));
			ElementDefinition sequence = element.U("complexType/sequence");
			ElementDefinition child = sequence.bDN();
			while (child != null)
			{
				if (child.bDM().Equals("element"))
				{
					segment.I(ParseElement(child));
				}
				child = child.bDO();
			}
			AddSegmentRules(segment, element);
			parent.AddChild(segment);
			return segment;
		}

		private void AddSegmentRules(EdiNodeValue segment, ElementDefinition element)
		{
			ElementDefinition recordInfo = FindRecordInfo(element);
			if (recordInfo == null)
			{
				return;
			}
			ElementDefinition child = recordInfo.bDN();
			while (child != null)
			{
				if (child.bDM().Equals("Rule"))
				{
					segment.g(ParseRule(child));
				}
				child = child.bDO();
			}
		}

		private ElementDefinition FindRecordInfo(ElementDefinition element)
		{
			PathSegment expression = new PathSegment("annotation/appinfo/recordInfo", "/");
			return element.q(expression);
		}

		/// <summary>
		/// The rule type comes from the subjects attribute. The qualifier is passed to bQL first,
		/// followed by each Subject name in document order.
		/// </summary>
		private Component ParseRule(ElementDefinition element)
		{
			Component rule = new Component();
			string arg = GetAttribute(element, "subjects");
			rule.bQk(GetRuleType(arg));
			rule.bQL(GetAttribute(element, "qualifier"));
			ElementDefinition child = element.bDN();
			while (child != null)
			{
				if (child.bDM().Equals("Subject"))
				{
					rule.bQL(GetAttribute(child, "name"));
				}
				child = child.bDO();
			}
			return rule;
		}

		/// <summary>
		/// Exact X12 names are tested first, then EFACT prefixes with ordinal comparison. Anything
		/// else gives 0. A null subjects passes the Equals tests and then throws at the first
		/// StartsWith.
		/// </summary>
		private int GetRuleType(string subjects)
		{
			if ("X12ConditionDesignatorX_Paired".Equals(subjects))
			{
				return 2;
			}
			if ("X12ConditionDesignatorX_Required".Equals(subjects))
			{
				return 3;
			}
			if ("X12ConditionDesignatorX_Exclusion".Equals(subjects))
			{
				return 1;
			}
			if ("X12ConditionDesignatorX_Conditional".Equals(subjects))
			{
				return 5;
			}
			if ("X12ConditionDesignatorX_ListConditional".Equals(subjects))
			{
				return 6;
			}
			if (subjects.StartsWith("EFACT_DependencyNote_D1", StringComparison.Ordinal))
			{
				return 1;
			}
			if (subjects.StartsWith("EFACT_DependencyNote_D2", StringComparison.Ordinal))
			{
				return 2;
			}
			if (subjects.StartsWith("EFACT_DependencyNote_D3", StringComparison.Ordinal))
			{
				return 3;
			}
			if (subjects.StartsWith("EFACT_DependencyNote_D4", StringComparison.Ordinal))
			{
				return 4;
			}
			if (subjects.StartsWith("EFACT_DependencyNote_D5", StringComparison.Ordinal))
			{
				return 5;
			}
			if (subjects.StartsWith("EFACT_DependencyNote_D6", StringComparison.Ordinal))
			{
				return 6;
			}
			if (subjects.StartsWith("EFACT_DependencyNote_D7", StringComparison.Ordinal))
			{
				return 7;
			}
			return 0;
		}

		/// <summary>
		/// The order is ref, then type, then inline. An element carrying both ref and type is
		/// resolved only through ref.
		/// </summary>
		private SchemaNode3 ParseElement(ElementDefinition element)
		{
			if (GetAttribute(element, "ref") != null)
			{
				return ParseReferencedElement(element);
			}
			if (GetAttribute(element, "type") != null)
			{
				return ParseTypedElement(element);
			}
			return ParseInlineElement(element);
		}

		/// <summary>
		/// A complexType with the type's name wins. Only if none exists is the simpleType looked
		/// up. In that case the data type comes from the type name, such as "N2" giving 4, not from
		/// the restriction base.
		/// </summary>
		private SchemaNode3 ParseTypedElement(ElementDefinition element)
		{
			string arg = GetAttribute(element, "type");
			SchemaNode3 node = null;
			string expression = "/schema/complexType[@name='" + arg + "']";
			if (parser.TrySelectNode(expression))
			{
				node = ParseComposite(parser.currentNode);
				AddCompositeRules((CompositeSchemaNode)node, element);
			}
			else
			{
				expression = "/schema/simpleType[@name='" + arg + "']";
				parser.ValidateXPath(expression);
				SimpleNode simple = ParseSimpleType(parser.currentNode, null);
				simple.m(GetDataType(arg));
				node = simple;
			}
			node.SetName(GetAttribute(element, "name"));
			node.SetMinOccurs(GetMinOccurs(element));
			node.SetMaxOccurs(GetMaxOccurs(element));
			string text = GetNotes(element);
			if (!StringHelper.yC(text))
			{
				node.SetDescription(text);
			}
			return node;
		}

		private SchemaNode3 ParseInlineElement(ElementDefinition element)
		{
			SchemaNode3 node = null;
			ElementDefinition complexType = element.U("complexType");
			if (complexType != null)
			{
				node = ParseComposite(complexType);
				AddCompositeRules((CompositeSchemaNode)node, element);
			}
			else
			{
				SimpleNode simple = ParseSimpleType(element.U("simpleType"), element.U("annotation"));
				node = simple;
			}
			node.SetName(GetAttribute(element, "name"));
			node.SetMinOccurs(GetMinOccurs(element));
			node.SetMaxOccurs(GetMaxOccurs(element));
			node.SetDescription(GetNotes(element));
			return node;
		}

		/// <summary>
		/// As in AddReferencedSegment, the target is captured before the recursive ParseElement
		/// moves currentNode. Only the occurrence counts and non-empty notes of the referencing
		/// element override the target's.
		/// </summary>
		private SchemaNode3 ParseReferencedElement(ElementDefinition element)
		{
			string arg = GetAttribute(element, "ref");
			string expression = "/schema/element[@name='" + arg + "']";
			parser.ValidateXPath(expression);
			ElementDefinition referenced = parser.currentNode;
			SchemaNode3 node = ParseElement(referenced);
			node.SetMinOccurs(GetMinOccurs(element));
			node.SetMaxOccurs(GetMaxOccurs(element));
			string text = GetNotes(element);
			if (!StringHelper.yC(text))
			{
				node.SetDescription(text);
			}
			return node;
		}

		/// <summary>
		/// Occurrence counts are read from the complexType node itself, where they are usually
		/// absent, so they default to 1 until the caller overrides them. With no sequence, an empty
		/// composite is returned.
		/// </summary>
		private CompositeSchemaNode ParseComposite(ElementDefinition element)
		{
			CompositeSchemaNode composite = new CompositeSchemaNode();
			composite.SetName(GetAttribute(element, "name"));
			composite.SetMinOccurs(GetMinOccurs(element));
			composite.SetMaxOccurs(GetMaxOccurs(element));
			ElementDefinition sequence = element.U("sequence");
			if (sequence != null)
			{
				ElementDefinition child = sequence.bDN();
				while (child != null)
				{
					if (child.bDM().Equals("element"))
					{
						composite.AddChild(ParseElement(child));
					}
					child = child.bDO();
				}
			}
			return composite;
		}

		private void AddCompositeRules(CompositeSchemaNode composite, ElementDefinition element)
		{
			ElementDefinition recordInfo = FindRecordInfo(element);
			if (recordInfo == null)
			{
				return;
			}
			ElementDefinition child = recordInfo.bDN();
			while (child != null)
			{
				if (child.bDM().Equals("Rule"))
				{
					composite.AddPart(ParseRule(child));
				}
				child = child.bDO();
			}
		}

		/// <summary>
		/// When the base gives 0 and an annotation was passed, which only the inline path does, the
		/// DataType attribute of appinfo/STD_Info is used instead.
		/// </summary>
		private SimpleNode ParseSimpleType(ElementDefinition type, ElementDefinition annotation)
		{
			SimpleNode simple = new SimpleNode();
			ElementDefinition restriction = type.U("restriction");
			ApplyRestrictions(simple, restriction);
			string text = GetAttribute(restriction, "base");
			int num = GetDataType(text);
			if (annotation != null && num == 0)
			{
				ElementDefinition info = annotation.U("appinfo/STD_Info");
				if (info != null)
				{
					text = GetAttribute(info, "DataType");
					num = GetDataType(text);
				}
			}
			simple.m(num);
			((SchemaNode3)simple).SetMinOccurs(GetMinOccurs(type));
			((SchemaNode3)simple).SetMaxOccurs(GetMaxOccurs(type));
			return simple;
		}

		/// <summary>
		/// Record-level notes take precedence over field-level ones. An empty string stands for
		/// "none", so callers can test it with yC.
		/// </summary>
		private string GetNotes(ElementDefinition element)
		{
			if (element != null)
			{
				ElementDefinition recordInfo = element.U("annotation/appinfo/recordInfo");
				if (recordInfo != null)
				{
					return GetAttribute(recordInfo, "notes");
				}
				ElementDefinition fieldInfo = element.U("annotation/appinfo/fieldInfo");
				if (fieldInfo != null)
				{
					return GetAttribute(fieldInfo, "notes");
				}
			}
			return "";
		}

		/// <summary>
		/// Each enumeration overwrites the description, so the last value wins. Facets other than
		/// enumeration, minLength and maxLength are ignored. A non-numeric length makes int.Parse
		/// throw.
		/// </summary>
		private void ApplyRestrictions(SimpleNode simple, ElementDefinition restriction)
		{
			ElementDefinition facet = restriction.bDN();
			while (facet != null)
			{
				string text = facet.bDM();
				if (text.Equals("enumeration"))
				{
					simple.SetDescription(GetAttribute(facet, "value"));
				}
				else
				{
					if (text.Equals("minLength"))
					{
						simple.W(int.Parse(GetAttribute(facet, "value")));
					}
					else
					{
						if (text.Equals("maxLength"))
						{
							simple.SetMaxOccurs(int.Parse(GetAttribute(facet, "value")));
						}
					}
				}
				facet = facet.bDO();
			}
		}

		private bool IsLoop(string name)
		{
			if (name.IndexOf(loopKeyword, StringComparison.Ordinal) >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The first underscore's index goes to StringHelper.yN with the name only when it is above
		/// 0. A name with no underscore, or one starting with '_', is returned unchanged.
		/// </summary>
		private string StripSuffix(string name)
		{
			int num = name.IndexOf('_');
			if (num > 0)
			{
				return StringHelper.yN(name, 0, num);
			}
			return name;
		}

		/// <summary>
		/// A missing or empty minOccurs means 1.
		/// </summary>
		private int GetMinOccurs(ElementDefinition element)
		{
			string text = GetAttribute(element, "minOccurs");
			if (text == null || text.Length == 0)
			{
				return 1;
			}
			return int.Parse(text);
		}

		/// <summary>
		/// A missing or empty maxOccurs means 1, and "unbounded" maps to -1.
		/// </summary>
		private int GetMaxOccurs(ElementDefinition element)
		{
			string text = GetAttribute(element, "maxOccurs");
			if (text == null || text.Length == 0)
			{
				return 1;
			}
			if (text.Equals("unbounded"))
			{
				return -1;
			}
			return int.Parse(text);
		}

		/// <summary>
		/// A configured root name is looked up directly, and any failure becomes code 207.
		/// Otherwise the EDI schemaInfo annotation supplies standards_version, document_type and
		/// root_reference, and root_reference names the global element that is returned.
		/// </summary>
		private ElementDefinition FindRootElement(EdiReader reader)
		{
			string text = "";
			if (!StringHelper.sj(rootElementName, ""))
			{
				try
				{
					text = "/schema/element[@name='" + rootElementName + "']";
					parser.ValidateXPath(text);
					return parser.currentNode;
				}
				catch (Exception)
				{
					throw new ArchiveException(207, "Invalid XPath: " + text + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}
			}
			text = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
			try
			{
				parser.ValidateXPath(text);
			}
			catch (Exception)
			{
				throw new ArchiveException(207, "Invalid XPath: " + text + ". Failed to find transaction set root element, try config 'XsdRootElement'");
			}
			reader.d(parser.GetAttributeValue("standards_version"));
			reader.H(parser.GetAttributeValue("document_type"));
			string text2 = parser.GetAttributeValue("root_reference");
			// When reader.r() is empty, the text after the reader.g() value in root_reference,
			// skipping one more character, is cut at its first '_' and passed to reader.H.
			if (reader.r() == null || reader.r().Length == 0)
			{
				string text3 = reader.g();
				int num = text2.IndexOf(text3, StringComparison.Ordinal);
				string text4 = StringHelper.ss(text2, num + text3.Length + 1);
				int num2 = text4.IndexOf('_');
				if (num2 > 0)
				{
					text4 = StringHelper.yN(text4, 0, num2);
				}
				reader.H(text4);
			}
			text = "/schema/element[@name='" + text2 + "']";
			// Unlike the lookups above, this one is not wrapped, so its failure propagates
			// unchanged.
			parser.ValidateXPath(text);
			return parser.currentNode;
		}

		/// <summary>
		/// Matches on local name, so a prefixed attribute such as "xs:name" still matches "name".
		/// The first match wins, and null means the attribute is absent.
		/// </summary>
		private string GetAttribute(ElementDefinition element, string name)
		{
			ItemList attributes = element.t;
			int i = 0;
			while (i < attributes.Count)
			{
				XmlAttribute attribute = (XmlAttribute)attributes[i];
				if (attribute.GetLocalName().Equals(name))
				{
					return attribute.GetValue();
				}
				i++;
			}
			return null;
		}

		/// <summary>
		/// The order matters: "AN" must be tested before "A", since any name containing "AN" also
		/// contains "A". So "AN" gives 3, not 2. "N2" contains none of ID, AN, A, DT or TM, so it
		/// reaches the "N" test and gives 4.
		/// </summary>
		private int GetDataType(string type)
		{
			if (type.IndexOf("ID", StringComparison.Ordinal) >= 0)
			{
				return 1;
			}
			if (type.IndexOf("AN", StringComparison.Ordinal) >= 0)
			{
				return 3;
			}
			if (type.IndexOf("A", StringComparison.Ordinal) >= 0)
			{
				return 2;
			}
			if (type.IndexOf("DT", StringComparison.Ordinal) >= 0)
			{
				return 5;
			}
			if (type.IndexOf("TM", StringComparison.Ordinal) >= 0)
			{
				return 6;
			}
			if (type.IndexOf("N", StringComparison.Ordinal) >= 0)
			{
				return 4;
			}
			if (type.IndexOf("R", StringComparison.Ordinal) >= 0)
			{
				return 7;
			}
			return 0;
		}

		private MarkupParser parser;

		/// <summary>
		/// Any element name containing this text, anywhere in it, is built as a loop.
		/// </summary>
		private string loopKeyword = "Loop";

		/// <summary>
		/// When empty, FindRootElement locates the root through the schemaInfo annotation instead
		/// of by name.
		/// </summary>
		private string rootElementName = "";
	}
}
