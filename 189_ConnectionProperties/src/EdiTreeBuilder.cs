using System;

namespace ConnectionProperties {
/// <summary>
/// Builds an EDI document tree of loops, segments, composite and simple elements from an
/// XML grammar.
/// </summary>
internal sealed class EdiTreeBuilder : CertificateItemBase {
	/// <summary>
	/// Reads the grammar from the specified file into the corresponding object graph.
	/// </summary>
	/// <param name="file"> The name of the file in which the grammar resides.
	/// </param>
	public EdiLoop ReadFromText(string file) {
		// The whole file is parsed into an element tree before any EDI node is built.
		AtomXmlWriter parser = new AtomXmlWriter(null, new System.Object());
		parser.parseFile(file);
		EdiLoop result = BuildDocument(parser.root);
		return result;
	}


	public EdiLoop ReadFromStream(ByteStream stream) {
		AtomXmlWriter parser = new AtomXmlWriter(null, new System.Object());
		parser.parseStream(stream);
		EdiLoop result = BuildDocument(parser.root);
		return result;
	}


	/// <summary>
	/// The root's name, docType, specName and version attributes describe the document; its
	/// children are the top-level segments and loops.
	/// </summary>
	private EdiLoop BuildDocument(ElementNode curr) {
		EdiLoop map = new EdiLoop();

		map.SetName(GetAttribute(curr, "name"));
		map.SetDocType(GetAttribute(curr, "docType"));
		map.SetSpecName(GetAttribute(curr, "specName"));
		map.SetVersion(GetAttribute(curr, "version"));

		for (curr = curr.GetFirstChild();
				curr != null;
				curr = curr.GetNextSibling()) {

			// Each child is added as ReadNode returns it; tags other than seg and loop give null.
			map.AddChild(ReadNode(curr));
		} // for each child

		return map;
	}


	private EdiNode ReadNode(ElementNode element) {
		string tag = element.GetTagName();
		EdiNode result;

		// Only "seg" and "loop" are recognised, and the tag is matched case-sensitively.
		if ("seg".Equals(tag)) {
			result = ReadSegment(element);

		} else if ("loop".Equals(tag)) {
			result = ReadLoop(element);

		} else {
			result = null;
		}
		return result;
	}


	/// <summary>
	/// Parse a grammar of a Segment into its object representation.
	/// </summary>
	/// <param name="element"> Object representation of a grammar. </param>
	private EdiNode ReadSegment(ElementNode element) {
		SegmentDefinition segment = new SegmentDefinition();

		segment.SetName(GetAttribute(element, "name"));
		segment.SetTag(GetAttribute(element, "tag"));
		segment.SetMinOccurs(GetIntAttribute(element, "minOccurs"));
		segment.SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));

		for (element = element.GetFirstChild();
				element != null;
				element = element.GetNextSibling()) {

			// Children tagged relVal become qualifier values; every other child is read as an
			// element.
			if ("relVal".Equals(element.GetTagName())) {
				segment.AddQualifierValue(ReadQualifierValue(element));
			} else {
				segment.AddElement(ReadElement(element));
			}
		} // for each child

		return segment;
	}


	private EdiQualifierValue ReadQualifierValue(ElementNode element) {
		EdiQualifierValue result = new EdiQualifierValue();
		// A missing valType goes to EdiStrings.ParseInt as null.
		result.SetValueType(GetIntAttribute(element, "valType"));

		string qualifier = GetAttribute(element, "qualifier");
		string subject;

		// The qualifier, when present and not empty, is always the first subject. For example
		// qualifier="Q" with subjects="a,b" gives Q, a, b.
		if ((qualifier != null) &&
				(qualifier.Length > 0)) {
			result.AddSubject(qualifier);
		}

		subject = GetAttribute(element, "subjects");

		// subjects is a comma-separated list, and each token is added in order.
		HeaderReader stok = new HeaderReader(subject, ",");
		while (true == stok.HasMoreTokens()) {
			result.AddSubject(stok.NextToken());
		}

		return result;
	}


	private SchemaNode ReadElement(ElementNode element) {
		string tag = element.GetTagName();
		SchemaNode result;

		// Only "sde" and "cde" are recognised; any other tag gives null.
		if ("sde".Equals(tag)) {
			result = ReadSimpleElement(element);

		} else if ("cde".Equals(tag)) {
			result = ReadComposite(element);

		} else {
			result = null;
		}
		return result;
	}


	/// <summary>
	/// Called for each SDE (Simple DataElement) entity found in the grammar.
	/// </summary>
	/// <param name="element"> Object representation of a grammar. </param>
	private Element ReadSimpleElement(ElementNode element) {
		Element de = new Element();

		de.SetElementName(GetAttribute(element, "name"));
		de.SetType(GetIntAttribute(element, "type"));
		de.SetMinOccurs(GetIntAttribute(element, "minOccurs"));
		de.SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));
		de.SetMinLength(GetIntAttribute(element, "minLen"));
		de.SetMaxLength(GetIntAttribute(element, "maxLen"));
		de.SetEnumeration(GetAttribute(element, "enum"));
		Element result = de;
		return result;
	}


	private SchemaSequence ReadComposite(ElementNode element) {
		SchemaSequence cde = new SchemaSequence();

		cde.SetElementName(GetAttribute(element, "name"));
		cde.SetMinOccurs(GetIntAttribute(element, "minOccurs"));
		cde.SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));

		for (element = element.GetFirstChild();
				element != null;
				element = element.GetNextSibling()) {

			if ("relVal".Equals(element.GetTagName())) {
				// relVal children of a composite become fields; every other child is read as a
				// simple element, whatever its tag.
				cde.AddField(ReadQualifierValue(element));
			} else {
				cde.AddChild(ReadSimpleElement(element));
			}
		} // for each child

		return cde;
	}


	/// <summary>
	/// Called for each LOOP (Loop) entity found in the grammar.
	/// </summary>
	/// <param name="element"> Object representation of a grammar. </param>
	private EdiNode ReadLoop(ElementNode element) {
		LoopDefinition loop = new LoopDefinition();

		loop.SetName(GetAttribute(element, "name"));
		loop.SetMinOccurs(GetIntAttribute(element, "minOccurs"));
		loop.SetMaxOccurs(GetIntAttribute(element, "maxOccurs"));

		for (element = element.GetFirstChild();
				element != null;
				element = element.GetNextSibling()) {

			loop.AddChild(ReadNode(element));
		} // for each child

		return loop;
	}


	/// <summary>
	/// Attribute names are matched case-sensitively and the first match wins; a missing attribute
	/// gives null.
	/// </summary>
	private string GetAttribute(ElementNode element, string name) {
		NodeList attributes = element.Attributes;
		string value = null;
		Int32 j = 0;

		while (j < attributes.Count) {
			AttributeNode node = (AttributeNode) (attributes[j]);

			if (node.getName().Equals(name)) {
				value = node.getValue();
				break;
			}
			j++;
		} // for each attribute

		return value;
	}


	private Int32 GetIntAttribute(ElementNode element, string name) {
		// A missing attribute reaches ParseInt as null.
		Int32 result = EdiStrings.ParseInt(GetAttribute(element, name));
		return result;
	}
}
}
