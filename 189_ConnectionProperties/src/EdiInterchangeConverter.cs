using System;

namespace ConnectionProperties {
/// <summary>
/// Converts a Bots grammar file and the record definitions it imports into an EDI document
/// tree of loops, segments, composite and simple elements.
/// </summary>
internal sealed class EdiInterchangeConverter : CertificateItemBase {
	/// <summary>
	/// Loads the specified grammar file and converts it into an EDI document tree.
	/// </summary>
	/// <param name="file"> Grammar file to be converted. </param>
	public EdiLoop ConvertToInterchange(string file) {
		RecordsDocument grammar = RecordsFileParser.LoadRecordsFile(file);
		EdiLoop result = new EdiLoop();

		// Any format other than 0 or 1 leaves the spec name unset.
		switch (grammar.GetFormat()) {
		case 1:
			result.SetSpecName("EFACT");
			break;
		case 0:
			result.SetSpecName("X12");
			break;
		}
		result.SetDocType(grammar.GetVersion());
		result.SetVersion(grammar.GetRelease());

		// The name has the form spec_docType_version; for example X12 with 004 and 01085 gives
		// X12_004_01085.
		string[] parts = new string[5];
		parts[0] = result.GetSpecName();
		parts[1] = "_";
		parts[2] = result.GetDocType();
		parts[3] = "_";
		parts[4] = result.GetVersion();
		result.SetName(string.Concat(parts));

		// The root segment and every segment below it are added straight under the returned loop.
		AddRootSegment(result, grammar, grammar.GetStructure());
		return result;
	}


	/// <summary>
	/// Adds the root segment of the structure and then all of its child segments.
	/// </summary>
	private void AddRootSegment(EdiNode parent, RecordsDocument grammar, SegmentNode node) {
		SegmentDefinition segment = new SegmentDefinition();
		// Names are made unique against the table this converter shares across all segments and
		// loops, so reusing an instance keeps earlier names taken.
		segment.SetName(EdiStrings.UniqueName(this.names, node.GetTag(), false));
		segment.SetTag(node.GetTag());
		segment.SetMinOccurs(node.GetMinOccurs());
		segment.SetMaxOccurs(node.GetMaxOccurs());

		RecordDefinition record = grammar.FindRecord(node.GetTag());
		if (record == null) {
			throw EdiStrings.CreateException("Could not find segment " + node.GetTag());
		}
		AddFields(segment, record);
		parent.AddChild(segment);

		// The root is expected to have LEVEL children; its children are added as siblings of the
		// root, not beneath it.
		NodeList children = node.GetChildren();
		for (Int32 j = 0;
				j < children.Count - 1;
				j++) {
			AddSegment(parent, grammar, (SegmentNode) (children[j]));
		} // for index

		SegmentNode last = (SegmentNode) (children[children.Count - 1]);
		AddSegment(parent, grammar, last);
	}


	/// <summary>
	/// Adds a segment; a segment with child segments is wrapped in a loop that also holds
	/// the child segments.
	/// </summary>
	private void AddSegment(EdiNode parent, RecordsDocument grammar, SegmentNode node) {
		SegmentDefinition segment = new SegmentDefinition();
		segment.SetMinOccurs(node.GetMinOccurs());
		segment.SetMaxOccurs(node.GetMaxOccurs());
		segment.SetTag(node.GetTag());
		segment.SetName(EdiStrings.UniqueName(this.names, node.GetTag(), false));

		// A segment with children is wrapped in a loop. The loop takes the occurrence bounds, and
		// the segment that heads it occurs exactly once per loop.
		if (node.HasChildren()) {
			LoopDefinition loop = new LoopDefinition();
			loop.SetName(EdiStrings.UniqueName(this.names, node.GetTag() + "Loop", true));
			loop.SetMaxOccurs(node.GetMaxOccurs());
			loop.SetMinOccurs(node.GetMinOccurs());
			segment.SetMinOccurs(1);
			segment.SetMaxOccurs(1);
			parent.AddChild(loop);
			// From here on the segment and its children go into the loop.
			parent = loop;
		}

		// Every tag in the structure must have a record definition, or conversion stops with an
		// exception.
		RecordDefinition record = grammar.FindRecord(node.GetTag());
		if (record == null) {
			throw EdiStrings.CreateException("Could not find segment " + node.GetTag());
		}
		AddFields(segment, record);
		parent.AddChild(segment);

		if (node.HasChildren()) {
			NodeList children = node.GetChildren();
			for (Int32 j = 0;
					j < children.Count;
					j++) {
				AddSegment(parent, grammar, (SegmentNode) (children[j]));
			} // for index
		}
	}


	/// <summary>
	/// Adds the fields of a record definition to a segment, skipping the BOTSID field.
	/// </summary>
	private void AddFields(SegmentDefinition segment, RecordDefinition record) {
		NodeList fields = record.GetFields();

		for (Int32 j = 0;
				j < fields.Count;
				j++) {
			ElementDefinition field = (ElementDefinition) (fields[j]);

			// BOTSID is a Bots bookkeeping field and is not carried into segments.
			if (EdiStrings.AreEqual("BOTSID", field.GetName())) {
				continue;
			}
			SchemaNode element;

			if (field.HasChildren()) {
				element = CreateComposite(field);

			} else {
				element = CreateSimpleElement(field);
			}
			segment.AddElement(element);
		} // for index
	}


	private SchemaSequence CreateComposite(ElementDefinition field) {
		SchemaSequence composite = new SchemaSequence();
		composite.SetElementName(CleanName(field.GetName()));
		composite.SetMinOccurs(UsageToMinOccurs(field.GetUsage()));

		NodeList children = field.GetChildren();
		for (Int32 j = 0;
				j < children.Count;
				j++) {
			ElementDefinition child = (ElementDefinition) (children[j]);
			Element element = CreateSimpleElement(child);
			// Composite members are renamed after the composite with a 1-based index, replacing
			// their own names.
			element.SetElementName(EdiStrings.IndexedName(composite.GetElementName(), j + 1));
			composite.AddChild(element);
		} // for index

		return composite;
	}


	private Element CreateSimpleElement(ElementDefinition field) {
		Element element = new Element();
		element.SetElementName(CleanName(field.GetName()));
		element.SetMinLength(field.GetMinLength());
		element.SetMaxLength(field.GetMaxLength());
		element.SetType(EdiStrings.ParseDataType(field.GetDataType()));
		element.SetMinOccurs(UsageToMinOccurs(field.GetUsage()));
		return element;
	}


	private string CleanName(string name) {
		// '#' in Bots field names becomes '_'.
		return name.Replace('#', '_');
	}


	/// <summary>
	/// Mandatory ('M') fields occur at least once; all others are optional.
	/// </summary>
	private int UsageToMinOccurs(char usage) {
		int result;

		// Only an uppercase 'M' counts as mandatory.
		if (usage == 'M') {
			result = 1;
		} else {
			result = 0;
		}
		return result;
	}


	private System.Collections.Hashtable names = new System.Collections.Hashtable();
}
}
