/*
 * Turns an XSD that describes an EDI transaction set into an EdiTransactionSchema tree. A
 * conversion loads the document into the reader field, finds the root element, and recurses from
 * it. Elements whose name contains the loop marker become CompositeModelNode loops. Other elements
 * become ComplexElementDefinition segments, whose child elements are parsed into simple or
 * composite fields, while Rule nodes under recordInfo become ConditionRule objects. Elements given
 * by ref or type are resolved by XPath lookups on that same reader, so it must stay in place for
 * the whole conversion. SetLoopMarker and SetRootElementName take effect only if called before
 * converting.
 */
namespace Archiving {
    /// <summary>
    /// The loop marker and root name persist across conversions, while each Convert call replaces
    /// the reader.
    /// </summary>
    internal sealed class XsdSchemaConverter : ClaimBase {
        /// <summary>
        /// Substring that marks an element as a loop; IsLoop matches it case-sensitively.
        /// </summary>
        private string loopMarker = "Loop";
        /// <summary>
        /// Empty means the root is found through the schemaInfo annotation instead of by name.
        /// </summary>
        private string rootElementName = "";
        private FeedParser reader;

        public void SetLoopMarker(string marker) {
            loopMarker = marker;
        }

        public void SetRootElementName(string name) {
            rootElementName = name;
        }

        /// <summary>
        /// Reads the XSD from a file name; ConvertByReference does the same from a stream. Both set
        /// the tag name from the root's name attribute before building the tree below it.
        /// </summary>
        public EdiTransactionSchema ConvertByName(string fileName) {
            EdiTransactionSchema schema = new EdiTransactionSchema();
            reader = new FeedParser(null, new object());
            reader.Ys(true);
            reader.TM(fileName);
            FeedNode root = FindRootElement(schema);
            schema.SetTagName(GetAttribute(root, "name"));
            AddChildren(schema, root);
            return schema;
        }

        public EdiTransactionSchema ConvertByReference(NativeStream stream) {
            reader = new FeedParser(null, new object());
            reader.Ys(true);
            reader.TH(stream);
            EdiTransactionSchema schema = new EdiTransactionSchema();
            FeedNode root = FindRootElement(schema);
            schema.SetTagName(GetAttribute(root, "name"));
            AddChildren(schema, root);
            return schema;
        }

        /// <summary>
        /// Takes either an element, whose complexType/sequence is used, or another node whose
        /// children are walked directly. An element lacking complexType/sequence, as with xs:all or
        /// xs:choice, raises 1099. Children run from n() through successive q() calls until null.
        /// Only those whose M() is "element" become schema nodes, through the ref lookup when a ref
        /// attribute exists.
        /// </summary>
        private void AddChildren(SchemaNode parent, FeedNode node) {
            FeedNode element = node;
            if (element.M().Equals("element")) {
                node = element.j("complexType/sequence");
            }
            if (node == null) {
                throw new EdiException(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
            }
            FeedNode child = node.n();
            while (child != null) {
                if (child.M().Equals("element")) {
                    if (GetAttribute(child, "ref") != null) {
                        AddReferencedElement(parent, child);
                    }
                    else {
                        AddElement(parent, child);
                    }
                }
                child = child.q();
            }
        }

        /// <summary>
        /// Builds the globally declared element the ref names. The referring element's occurrence
        /// limits are then applied over the target's, and its notes likewise, but only when
        /// ByteConverter.wM does not hold for them.
        /// </summary>
        private void AddReferencedElement(SchemaNode parent, FeedNode reference) {
            string name = GetAttribute(reference, "ref");
            string path = "/schema/element[@name='" + name + "']";
            reader.YX(path);
            FeedNode target = reader.gui;
            SchemaNode added = AddElement(parent, target);
            added.SetMinOccurs(GetMinOccurs(reference));
            added.SetMaxOccurs(GetMaxOccurs(reference));
            string notes = GetNotes(reference);
            if (!ByteConverter.wM(notes)) {
                added.SetLabel(notes);
            }
        }

        /// <summary>
        /// Chooses loop or segment by name; a segment also receives, through dNE, the GetSegmentId
        /// result for its tag.
        /// </summary>
        private SchemaNode AddElement(SchemaNode parent, FeedNode node) {
            string name = GetAttribute(node, "name");
            if (IsLoop(name)) {
                return AddLoop(parent, node);
            }
            ComplexElementDefinition segment = AddSegment(parent, node);
            segment.dNE(GetSegmentId(((SchemaNode)segment).GetTagName()));
            return segment;
        }

        /// <summary>
        /// Children are built before the loop is attached to its parent, so each loop is filled
        /// completely by the recursion first.
        /// </summary>
        private SchemaNode AddLoop(SchemaNode parent, FeedNode node) {
            CompositeModelNode loop = new CompositeModelNode();
            loop.SetTagName(GetAttribute(node, "name"));
            loop.SetMinOccurs(GetMinOccurs(node));
            loop.SetMaxOccurs(GetMaxOccurs(node));
            loop.SetLabel(GetNotes(node));
            AddChildren(loop, node);
            parent.AddChild(loop);
            return loop;
        }

        /// <summary>
        /// Requires complexType/sequence under the element. Child elements become fields in
        /// document order, then rules are added, and only then is the segment attached.
        /// </summary>
        private ComplexElementDefinition AddSegment(SchemaNode parent, FeedNode node) {
            ComplexElementDefinition segment = new ComplexElementDefinition();
            segment.SetTagName(GetAttribute(node, "name"));
            segment.SetMinOccurs(GetMinOccurs(node));
            segment.SetMaxOccurs(GetMaxOccurs(node));
            segment.SetLabel(GetNotes(node));
            FeedNode sequence = node.j("complexType/sequence");
            FeedNode child = sequence.n();
            while (child != null) {
                if (child.M().Equals("element")) {
                    segment.dNJ(ParseField(child));
                }
                child = child.q();
            }
            AddSegmentRules(segment, node);
            parent.AddChild(segment);
            return segment;
        }

        /// <summary>
        /// Segments without recordInfo get no rules; within it, only children whose M() is "Rule"
        /// count.
        /// </summary>
        private void AddSegmentRules(ComplexElementDefinition segment, FeedNode node) {
            FeedNode recordInfo = FindRecordInfo(node);
            if (recordInfo == null) {
                return;
            }
            FeedNode child = recordInfo.n();
            while (child != null) {
                if (child.M().Equals("Rule")) {
                    segment.dNx(ParseRule(child));
                }
                child = child.q();
            }
        }

        /// <summary>
        /// Rules live under annotation/appinfo/recordInfo, the same path GetNotes uses.
        /// </summary>
        private FeedNode FindRecordInfo(FeedNode node) {
            // Reaches the node through the PathSegment overload of n, while GetNotes passes the
            // same path as a string to j.
            PathSegment path = new PathSegment("annotation/appinfo/recordInfo", "/");
            FeedNode recordInfo = node.n(path);
            return recordInfo;
        }

        /// <summary>
        /// The condition type comes from the subjects attribute. Values reach t in a fixed order:
        /// the qualifier first, then the name of each Subject child.
        /// </summary>
        private ConditionRule ParseRule(FeedNode node) {
            ConditionRule rule = new ConditionRule();
            string subjects = GetAttribute(node, "subjects");
            rule.K(GetConditionType(subjects));
            rule.t(GetAttribute(node, "qualifier"));
            FeedNode child = node.n();
            while (child != null) {
                if (child.M().Equals("Subject")) {
                    rule.t(GetAttribute(child, "name"));
                }
                child = child.q();
            }
            return rule;
        }

        /// <summary>
        /// Maps X12 designators by exact match and EDIFACT dependency notes by prefix onto one
        /// numbering. Exclusion and D1 give 1, paired and D2 give 2, required and D3 give 3,
        /// conditional and D5 give 5, and list conditional and D6 give 6. "EFACT_DependencyNote_D4"
        /// gives 4, and unknown designators give 0.
        /// </summary>
        private int GetConditionType(string designator) {
            if ("X12ConditionDesignatorX_Paired".Equals(designator)) {
                return 2;
            }
            if ("X12ConditionDesignatorX_Required".Equals(designator)) {
                return 3;
            }
            if ("X12ConditionDesignatorX_Exclusion".Equals(designator)) {
                return 1;
            }
            if ("X12ConditionDesignatorX_Conditional".Equals(designator)) {
                return 5;
            }
            if ("X12ConditionDesignatorX_ListConditional".Equals(designator)) {
                return 6;
            }
            if (designator.StartsWith("EFACT_DependencyNote_D1", System.StringComparison.Ordinal)) {
                return 1;
            }
            if (designator.StartsWith("EFACT_DependencyNote_D2", System.StringComparison.Ordinal)) {
                return 2;
            }
            if (designator.StartsWith("EFACT_DependencyNote_D3", System.StringComparison.Ordinal)) {
                return 3;
            }
            if (designator.StartsWith("EFACT_DependencyNote_D4", System.StringComparison.Ordinal)) {
                return 4;
            }
            if (designator.StartsWith("EFACT_DependencyNote_D5", System.StringComparison.Ordinal)) {
                return 5;
            }
            if (designator.StartsWith("EFACT_DependencyNote_D6", System.StringComparison.Ordinal)) {
                return 6;
            }
            if (designator.StartsWith("EFACT_DependencyNote_D7", System.StringComparison.Ordinal)) {
                return 7;
            }
            return 0;
        }

        /// <summary>
        /// Resolution order is ref, then type, then an inline complexType or simpleType.
        /// </summary>
        private SchemaElement ParseField(FeedNode node) {
            if (GetAttribute(node, "ref") != null) {
                return ParseReferencedField(node);
            }
            if (GetAttribute(node, "type") != null) {
                return ParseTypedField(node);
            }
            return ParseInlineField(node);
        }

        /// <summary>
        /// A complexType of that name is used when YH holds; otherwise the simpleType of that name
        /// is looked up. For simple types, D is called again with the data type derived from the
        /// type name, after ParseSimpleType set one from the restriction base, so the type name's
        /// value is applied last. Name and occurrence limits from the referring element are then
        /// set over those the type node supplied.
        /// </summary>
        private SchemaElement ParseTypedField(FeedNode node) {
            string typeName = GetAttribute(node, "type");
            SchemaElement field = null;
            string path = "/schema/complexType[@name='" + typeName + "']";
            if (reader.YH(path)) {
                field = ParseComplexType(reader.gui);
                AddCompositeRules((ComplexSchemaElement)field, node);
            }
            else {
                path = "/schema/simpleType[@name='" + typeName + "']";
                reader.YX(path);
                SimpleSchemaElement simple = ParseSimpleType(reader.gui, null);
                simple.D(GetDataType(typeName));
                field = simple;
            }
            field.dSB(GetAttribute(node, "name"));
            field.dSS(GetMinOccurs(node));
            field.dSl(GetMaxOccurs(node));
            string notes = GetNotes(node);
            if (!ByteConverter.wM(notes)) {
                field.dSQ(notes);
            }
            return field;
        }

        /// <summary>
        /// Unlike the typed and referenced paths, notes are set here even when empty. The
        /// simpleType branch passes the element's annotation so STD_Info can supply the data type.
        /// </summary>
        private SchemaElement ParseInlineField(FeedNode node) {
            SchemaElement field = null;
            FeedNode complexType = node.j("complexType");
            if (complexType != null) {
                field = ParseComplexType(complexType);
                AddCompositeRules((ComplexSchemaElement)field, node);
            }
            else {
                SimpleSchemaElement simple = ParseSimpleType(node.j("simpleType"), node.j("annotation"));
                field = simple;
            }
            field.dSB(GetAttribute(node, "name"));
            field.dSS(GetMinOccurs(node));
            field.dSl(GetMaxOccurs(node));
            field.dSQ(GetNotes(node));
            return field;
        }

        /// <summary>
        /// The target goes through ParseField again, so chains of refs are followed. The target
        /// keeps its own name, while the referring element supplies the occurrence limits and any
        /// non-empty notes.
        /// </summary>
        private SchemaElement ParseReferencedField(FeedNode node) {
            string name = GetAttribute(node, "ref");
            string path = "/schema/element[@name='" + name + "']";
            reader.YX(path);
            FeedNode target = reader.gui;
            SchemaElement field = ParseField(target);
            field.dSS(GetMinOccurs(node));
            field.dSl(GetMaxOccurs(node));
            string notes = GetNotes(node);
            if (!ByteConverter.wM(notes)) {
                field.dSQ(notes);
            }
            return field;
        }

        /// <summary>
        /// A complexType without a sequence yields a composite with no fields.
        /// </summary>
        private ComplexSchemaElement ParseComplexType(FeedNode node) {
            ComplexSchemaElement composite = new ComplexSchemaElement();
            composite.dSB(GetAttribute(node, "name"));
            composite.dSS(GetMinOccurs(node));
            composite.dSl(GetMaxOccurs(node));
            FeedNode sequence = node.j("sequence");
            if (sequence != null) {
                FeedNode child = sequence.n();
                while (child != null) {
                    if (child.M().Equals("element")) {
                        composite.n(ParseField(child));
                    }
                    child = child.q();
                }
            }
            return composite;
        }

        /// <summary>
        /// Same rule collection as AddSegmentRules, read from the element that uses the composite
        /// rather than from the type definition.
        /// </summary>
        private void AddCompositeRules(ComplexSchemaElement composite, FeedNode node) {
            FeedNode recordInfo = FindRecordInfo(node);
            if (recordInfo == null) {
                return;
            }
            FeedNode child = recordInfo.n();
            while (child != null) {
                if (child.M().Equals("Rule")) {
                    composite.H(ParseRule(child));
                }
                child = child.q();
            }
        }

        /// <summary>
        /// The restriction child is required, and the data type comes from its base attribute. When
        /// that yields 0 and an annotation was given, appinfo/STD_Info's DataType is tried instead.
        /// A base of "xs:string" contains none of GetDataType's uppercase codes and gives 0, so the
        /// STD_Info value decides.
        /// </summary>
        private SimpleSchemaElement ParseSimpleType(FeedNode node, FeedNode annotation) {
            SimpleSchemaElement field = new SimpleSchemaElement();
            FeedNode restriction = node.j("restriction");
            ApplyRestrictions(field, restriction);
            string baseType = GetAttribute(restriction, "base");
            int dataType = GetDataType(baseType);
            if (annotation != null && dataType == 0) {
                FeedNode info = annotation.j("appinfo/STD_Info");
                if (info != null) {
                    baseType = GetAttribute(info, "DataType");
                    dataType = GetDataType(baseType);
                }
            }
            field.D(dataType);
            field.dSS(GetMinOccurs(node));
            field.dSl(GetMaxOccurs(node));
            return field;
        }

        /// <summary>
        /// recordInfo notes take precedence over fieldInfo notes. A null node, or one with neither,
        /// gives an empty string, but a present node without a notes attribute gives null.
        /// </summary>
        private string GetNotes(FeedNode node) {
            if (node != null) {
                FeedNode recordInfo = node.j("annotation/appinfo/recordInfo");
                if (recordInfo != null) {
                    return GetAttribute(recordInfo, "notes");
                }
                FeedNode fieldInfo = node.j("annotation/appinfo/fieldInfo");
                if (fieldInfo != null) {
                    return GetAttribute(fieldInfo, "notes");
                }
            }
            return "";
        }

        /// <summary>
        /// Only enumeration, minLength and maxLength facets are read. Lengths go through int.Parse,
        /// so a non-numeric value throws FormatException.
        /// </summary>
        private void ApplyRestrictions(SimpleSchemaElement field, FeedNode restriction) {
            FeedNode facet = restriction.n();
            while (facet != null) {
                string facetName = facet.M();
                if (facetName.Equals("enumeration")) {
                    field.r(GetAttribute(facet, "value"));
                }
                else if (facetName.Equals("minLength")) {
                    field.I(int.Parse(GetAttribute(facet, "value")));
                }
                else if (facetName.Equals("maxLength")) {
                    field.K(int.Parse(GetAttribute(facet, "value")));
                }
                facet = facet.q();
            }
        }

        /// <summary>
        /// Ordinal substring test: with the default marker, "Loop_1000A" is a loop and "LOOP_1000A"
        /// is not.
        /// </summary>
        private bool IsLoop(string name) {
            if (name.IndexOf(loopMarker, System.StringComparison.Ordinal) >= 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes 0 and the first underscore position to ByteConverter.Nd only when that position
        /// is above 0. Names with no underscore, or with a leading one, are returned whole.
        /// </summary>
        private string GetSegmentId(string name) {
            int index = name.IndexOf('_');
            if (index > 0) {
                return ByteConverter.Nd(name, 0, index);
            }
            return name;
        }

        /// <summary>
        /// A missing or empty minOccurs means 1, matching the XSD default.
        /// </summary>
        private int GetMinOccurs(FeedNode node) {
            string value = GetAttribute(node, "minOccurs");
            if (value == null || value.Length == 0) {
                return 1;
            }
            return int.Parse(value);
        }

        /// <summary>
        /// A missing or empty maxOccurs means 1, and "unbounded" is stored as -1; any other value
        /// must parse as an integer.
        /// </summary>
        private int GetMaxOccurs(FeedNode node) {
            string value = GetAttribute(node, "maxOccurs");
            if (value == null || value.Length == 0) {
                return 1;
            }
            if (value.Equals("unbounded")) {
                return -1;
            }
            return int.Parse(value);
        }

        /// <summary>
        /// Unless ByteConverter.av matches rootElementName against "", the element of that name is
        /// selected. Otherwise the schemaInfo annotation with standard='EDI' supplies
        /// standards_version, document_type and root_reference, and the root is the element
        /// root_reference names. A failure in either guarded lookup becomes 207.
        /// </summary>
        private FeedNode FindRootElement(EdiTransactionSchema schema) {
            string path = "";
            if (!ByteConverter.av(rootElementName, "")) {
                try {
                    path = "/schema/element[@name='" + rootElementName + "']";
                    reader.YX(path);
                }
                catch (System.Exception) {
                    throw new EdiException(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
                }
                return reader.gui;
            }
            path = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
            try {
                reader.YX(path);
            }
            catch (System.Exception) {
                throw new EdiException(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
            }
            schema.w(reader.TK("standards_version"));
            schema.D(reader.TK("document_type"));
            string rootReference = reader.TK("root_reference");
            // When U() is empty, a document type is derived from root_reference. The position just
            // past G() and one more character is passed to ap, and that result is cut at its first
            // underscore through Nd.
            if (schema.U() == null || schema.U().Length == 0) {
                string standard = schema.G();
                int index = rootReference.IndexOf(standard, System.StringComparison.Ordinal);
                string documentType = ByteConverter.ap(rootReference, index + standard.Length + 1);
                index = documentType.IndexOf('_');
                if (index > 0) {
                    documentType = ByteConverter.Nd(documentType, 0, index);
                }
                schema.D(documentType);
            }
            path = "/schema/element[@name='" + rootReference + "']";
            reader.YX(path);
            return reader.gui;
        }

        /// <summary>
        /// Returns the M() of the first entry in node.d whose A() equals name, or null when none
        /// does.
        /// </summary>
        private string GetAttribute(FeedNode node, string name) {
            ObjectList attributes = node.d;
            for (int i = 0; i < attributes.Count; i++) {
                ElementAttribute attribute = (ElementAttribute)attributes[i];
                if (attribute.A().Equals(name)) {
                    return attribute.M();
                }
            }
            return null;
        }

        /// <summary>
        /// The checks are ordinal, case-sensitive and ordered, so earlier codes win. "ID" gives 1
        /// and "AN" gives 3 before the bare "A" test, which gives 2 and catches names like "DATE".
        /// After that, "DT" gives 5, "TM" 6, "N0" 4, "R" 7, and "xs:string" 0.
        /// </summary>
        private int GetDataType(string typeName) {
            if (typeName.IndexOf("ID", System.StringComparison.Ordinal) >= 0) {
                return 1;
            }
            if (typeName.IndexOf("AN", System.StringComparison.Ordinal) >= 0) {
                return 3;
            }
            if (typeName.IndexOf("A", System.StringComparison.Ordinal) >= 0) {
                return 2;
            }
            if (typeName.IndexOf("DT", System.StringComparison.Ordinal) >= 0) {
                return 5;
            }
            if (typeName.IndexOf("TM", System.StringComparison.Ordinal) >= 0) {
                return 6;
            }
            if (typeName.IndexOf("N", System.StringComparison.Ordinal) >= 0) {
                return 4;
            }
            if (typeName.IndexOf("R", System.StringComparison.Ordinal) >= 0) {
                return 7;
            }
            return 0;
        }
    }
}
