/*
 * Converts between EDI segment objects and an XML form. WriteSegmentTree renders a
 * DocumentWriter's fields, composites and components as XML elements. ParseNode runs XML text
 * through an EdiScanner, which calls back into HandleStart and HandleEnd; these assemble
 * DocumentWriter segments with BuildSegment. The interchange header tag (ISA, DXS, UNB, STX or
 * FHS) picks an inner DocumentFormatter through CreateWriter, and most overrides forward to it.
 * Parse state, envelope headers, a pending trailer and the segment, transaction and group counters
 * persist across ParseNode calls, so an interchange header must be parsed before its groups,
 * transactions and trailers.
 */
using System;
using System.Text;

namespace QueryRewriting {
    /// <summary>
    /// ParseXml registers this instance as the scanner listener, so the parse callbacks below run
    /// on it while ParseNode is executing.
    /// </summary>
    internal sealed class X12ToXmlWriter : DocumentFormatter, IEdiListener {
        /// <summary>
        /// Name of the transaction-set wrapper element that WriteSegmentTree left open after a
        /// header accepted by A; empty when none is open. The next tag accepted by T closes it
        /// first.
        /// </summary>
        private String openTransactionTag = "";
        /// <summary>
        /// Header XML fragments. When one is non-empty, HandleStart begins the matching envelope
        /// from it as soon as the start element is seen, instead of waiting for the Meta element to
        /// close.
        /// </summary>
        private String senderText = "";
        private String groupText = "";
        private String transactionText = "";
        /// <summary>
        /// Formatter chosen by CreateWriter from the interchange header tag. It is null until then,
        /// and while it is null most overrides fall back to empty results or to the base class.
        /// </summary>
        private DocumentFormatter innerWriter;
        /// <summary>
        /// Counters passed to the envelope end writers: segmentCount counts body segments since the
        /// last transaction header, transactionCount counts transactions since the last group or
        /// interchange header, and groupCount counts groups since the interchange header.
        /// </summary>
        private int segmentCount;
        private int transactionCount;
        private int groupCount;
        /// <summary>
        /// Header segments built when an envelope starts. Each is handed to the matching end writer
        /// and set back to null when that envelope closes. StartFunctionalGroup and
        /// StartTransactionSet require interchangeHeader to be set.
        /// </summary>
        private DocumentWriter interchangeHeader;
        private DocumentWriter groupHeader;
        private DocumentWriter transactionHeader;
        /// <summary>
        /// Trailer segment parsed before its envelope closes; TakePendingSegment consumes it when
        /// the enclosing element ends.
        /// </summary>
        private DocumentWriter pendingSegment;
        /// <summary>
        /// Set when the Interchange element carries a Delimiters attribute of at least five
        /// characters, which is then read back as a UNA string.
        /// </summary>
        private bool hasUnaHeader;
        private bool indent;
        private bool escapeOutput;
        /// <summary>
        /// Controls schema text: 0 writes it as desc attributes, 1 writes it as XML comments plus
        /// code descriptions, and any other value writes neither.
        /// </summary>
        private int nodeMode;
        private bool trimValues;
        private bool strictMode;
        /// <summary>
        /// Set by the parse callbacks to the segment completed last; ParseNode clears it first and
        /// returns it at the end.
        /// </summary>
        private DocumentWriter currentSegment;
        /// <summary>
        /// Set only by HandleStart for an unknown type attribute, and makes ParseNode return null.
        /// </summary>
        private String errorMessage;
        private bool writeDelimiters;
        private EdiScanner scanner = null;
        /// <summary>
        /// Parse state: 0 outside a transaction set, 1 inside one between segments, 2 inside a
        /// segment element. In state 2, depth counts the nested child elements still open.
        /// </summary>
        private int state = 0;
        private int depth = 0;

        public X12ToXmlWriter() {
            // InitTags puts the default envelope names in g; StartInterchange later replaces them
            // with the inner writer's list.
            InitTags();
            // Reset(false) leaves indent false, and the assignment below sets it back to true, so
            // the default constructor ends with indentation on.
            Reset(false);
            segmentCount = 0;
            transactionCount = 0;
            groupCount = 0;
            hasUnaHeader = false;
            indent = true;
            escapeOutput = true;
            nodeMode = 0;
            trimValues = false;
            strictMode = false;
            writeDelimiters = true;
        }

        /// <summary>
        /// Same setup as the default constructor, except that the indent flag comes from the
        /// argument; CreateWriter later passes it to an EdiXmlWriter.
        /// </summary>
        public X12ToXmlWriter(bool indentOutput) {
            InitTags();
            Reset(indentOutput);
            segmentCount = 0;
            transactionCount = 0;
            groupCount = 0;
            hasUnaHeader = false;
            indent = indentOutput;
            escapeOutput = true;
            nodeMode = 0;
            trimValues = false;
            strictMode = false;
            writeDelimiters = true;
        }

        /// <summary>
        /// Returns the object to its freshly built state. Clear resets text, counters and flags,
        /// and this method also drops the inner writer, the envelope headers and the pending
        /// trailer. Clear sets indent to true, so the assignment after it is what makes the
        /// argument take effect. writeDelimiters is left unchanged.
        /// </summary>
        public void Reset(bool indentOutput) {
            base.EMB();
            Clear();
            innerWriter = null;
            interchangeHeader = null;
            groupHeader = null;
            transactionHeader = null;
            pendingSegment = null;
            indent = indentOutput;
            escapeOutput = true;
            nodeMode = 0;
            trimValues = false;
            strictMode = false;
            currentSegment = null;
            errorMessage = null;
            scanner = null;
            state = 0;
            depth = 0;
        }

        public void SetIndent(bool value) {
            indent = value;
        }

        public void SetEscapeOutput(bool value) {
            escapeOutput = value;
        }

        /// <summary>
        /// Acts only when the value differs from the current e(), and then keeps the inner writer
        /// in step. CreateWriter also passes e() to writers of kind 0 and 1 when it makes them.
        /// </summary>
        public override void ApplyFlag(bool value) {
            if (value != e()) {
                base.ApplyFlag(value);
                if (innerWriter != null) {
                    innerWriter.ApplyFlag(value);
                }
            }
        }

        public void SetNodeMode(int value) {
            nodeMode = value;
        }

        public void SetTrimValues(bool value) {
            trimValues = value;
        }

        public void SetStrictMode(bool value) {
            strictMode = value;
        }

        public void SetSenderText(String value) {
            senderText = value;
        }

        public void SetGroupText(String value) {
            groupText = value;
        }

        public void SetTransactionText(String value) {
            transactionText = value;
        }

        public bool HasUnaHeader() {
            return hasUnaHeader;
        }

        /// <summary>
        /// SetValue, GetValue and SetSecondaryValue reach the inner writer only when its kind is 1,
        /// the EdiEnvelopeWriter made for a UNB header; otherwise SetValue does nothing.
        /// </summary>
        public void SetValue(String value) {
            if (innerWriter != null && innerWriter.GetWriterKind() == 1) {
                EdiEnvelopeWriter envelopeWriter = (EdiEnvelopeWriter)innerWriter;
                envelopeWriter.L(value);
            }
        }

        /// <summary>
        /// Without a kind 1 inner writer the result is the fixed text "1".
        /// </summary>
        public String GetValue() {
            String result;
            if (innerWriter != null && innerWriter.GetWriterKind() == 1) {
                EdiEnvelopeWriter envelopeWriter = (EdiEnvelopeWriter)innerWriter;
                result = envelopeWriter.L();
            } else
                result = "1";
            return result;
        }

        public void SetSecondaryValue(String value) {
            if (innerWriter != null && innerWriter.GetWriterKind() == 1) {
                EdiEnvelopeWriter envelopeWriter = (EdiEnvelopeWriter)innerWriter;
                envelopeWriter.m(value);
            }
        }

        public void SetWriteDelimiters(bool value) {
            writeDelimiters = value;
        }

        /// <summary>
        /// Reports kind 2. Elsewhere this class checks the inner writer's kind against 0, 1, 5 and
        /// 7.
        /// </summary>
        public override int GetWriterKind() {
            return 2;
        }

        public override void ApplyDelimiters(EdiDelimiters delimiters) {
            delimiters.e('\u0000');
            delimiters.w('\u0000');
            delimiters.i('\u0000');
            delimiters.m('\u0000');
            delimiters.L('\u0000');
        }

        /// <summary>
        /// The name lookups below forward to the inner writer and return an empty string while
        /// there is none.
        /// </summary>
        public override String GetSegmentName(DocumentWriter segment) {
            return innerWriter != null ? innerWriter.GetSegmentName(segment) : "";
        }

        public override String GetElementName(DocumentWriter segment) {
            return innerWriter != null ? innerWriter.GetElementName(segment) : "";
        }

        public override String GetCompositeName(DocumentWriter segment) {
            return innerWriter != null ? innerWriter.GetCompositeName(segment) : "";
        }

        public override String GetComponentName(DocumentWriter segment) {
            return innerWriter != null ? innerWriter.GetComponentName(segment) : "";
        }

        /// <summary>
        /// Unlike the name lookups above, these fall back to the base class when no inner writer
        /// exists.
        /// </summary>
        public override String GetDocumentName() {
            return innerWriter != null ? innerWriter.GetDocumentName() : base.GetDocumentName();
        }

        /// <summary>
        /// Text goes to the inner writer first and is then also written by the base class, so both
        /// receive it.
        /// </summary>
        protected internal override void WriteText(String text) {
            if (innerWriter != null)
                innerWriter.WriteText(text);
            base.WriteText(text);
        }

        /// <summary>
        /// Without an inner writer there is no schema, and the result is null.
        /// </summary>
        public override EdiSchemaGroup GetSchema(String name) {
            return innerWriter != null ? innerWriter.GetSchema(name) : null;
        }

        public override String GetRootName(DocumentWriter segment) {
            return innerWriter != null ? innerWriter.GetRootName(segment) : base.GetRootName(segment);
        }

        public override bool Eof() {
            return innerWriter != null ? innerWriter.Eof() : base.Eof();
        }

        public override DocumentFormatter GetInner() {
            return innerWriter;
        }

        /// <summary>
        /// With no inner writer, the end of a segment is ignored.
        /// </summary>
        public override void WriteEnd(DocumentWriter segment) {
            if (innerWriter != null)
                innerWriter.WriteEnd(segment);
        }

        /// <summary>
        /// The position is not used. The text is parsed as XML through ParseNode, and any error is
        /// discarded because no error array is passed.
        /// </summary>
        public override DocumentWriter FindNode(IntPair position, String text) {
            return ParseNode(text, null);
        }

        public override String GetEmptyText() {
            return "";
        }

        /// <summary>
        /// The inner writer handles the segment first; this class then passes its own h() value to
        /// segment.m, so that call runs last. The receiver id and control number writers below
        /// follow the same order.
        /// </summary>
        public override void WriteSenderId(DocumentWriter segment) {
            if (innerWriter != null)
                innerWriter.WriteSenderId(segment);
            segment.m(h());
        }

        public override void WriteReceiverId(DocumentWriter segment) {
            if (innerWriter != null)
                innerWriter.WriteReceiverId(segment);
            segment.m(base.i());
        }

        public override void WriteControlNumber(EdiComponentBase component, String controlNumber, DocumentWriter segment) {
            if (innerWriter != null)
                innerWriter.WriteControlNumber(component, controlNumber, segment);
            segment.m(base.L());
        }

        public override void WriteNothing(DocumentWriter segment) {
        }

        /// <summary>
        /// The inner writer's end handling runs first, and then the trailer receives D() through m.
        /// HandleEnd calls the inner writer's version directly, not this one.
        /// </summary>
        public override void WriteInterchangeEnd(DocumentWriter header, DocumentWriter trailer, int count) {
            if (innerWriter != null)
                innerWriter.WriteInterchangeEnd(header, trailer, count);
            trailer.m(D());
        }

        public override void WriteGroupEnd(DocumentWriter header, DocumentWriter trailer, int count) {
            if (innerWriter != null)
                innerWriter.WriteGroupEnd(header, trailer, count);
            trailer.m(w());
        }

        public override void WriteTransactionEnd(EdiComponentBase component, DocumentWriter header, DocumentWriter trailer, int count) {
            if (innerWriter != null)
                innerWriter.WriteTransactionEnd(component, header, trailer, count);
            trailer.m(S());
        }

        /// <summary>
        /// Resets parse state, counters, header texts and options to their defaults, but keeps the
        /// inner writer and the envelope headers, which Reset clears as well. The scanner is
        /// dropped, so the next ParseXml builds one with the current strictMode.
        /// </summary>
        public override void Clear() {
            base.Clear();
            openTransactionTag = "";
            senderText = "";
            transactionText = "";
            groupText = "";
            segmentCount = 0;
            transactionCount = 0;
            groupCount = 0;
            hasUnaHeader = false;
            indent = true;
            escapeOutput = true;
            nodeMode = 0;
            trimValues = false;
            strictMode = false;
            currentSegment = null;
            errorMessage = null;
            scanner = null;
            state = 0;
            depth = 0;
        }

        /// <summary>
        /// Maps a kind to a new inner writer: 0 EdiXmlWriter, 7 EdiTextWriter, 1 EdiEnvelopeWriter,
        /// 3 EdiRawWriter, 4 EdiNumberWriter, 5 EdiBinaryWriter, and anything else null.
        /// StartInterchange passes 0 for ISA, 7 for DXS, 1 for UNB, 3 for STX, 5 for FHS and -1
        /// otherwise.
        /// </summary>
        public void CreateWriter(int kind) {
            if (kind == 0) {
                // The indent and escapeOutput values are copied when the writer is created, so
                // SetIndent and SetEscapeOutput must be called before that to affect it.
                innerWriter = new EdiXmlWriter(indent);
                innerWriter.ApplyFlag(e());
                EdiXmlWriter xmlWriter = (EdiXmlWriter)innerWriter;
                xmlWriter.m(false);
                xmlWriter.K(escapeOutput);
            } else if (kind == 7) {
                innerWriter = new EdiTextWriter();
            } else if (kind == 1) {
                innerWriter = new EdiEnvelopeWriter();
                innerWriter.ApplyFlag(e());
            } else if (kind == 3) {
                innerWriter = new EdiRawWriter();
            } else if (kind == 4) {
                innerWriter = new EdiNumberWriter();
            } else if (kind == 5) {
                innerWriter = new EdiBinaryWriter();
            } else
                innerWriter = null;
        }

        /// <summary>
        /// The scanner drives HandleStart and HandleEnd, and whatever they last stored in
        /// currentSegment is returned. Text that completes no segment yields null without an error.
        /// An error message goes into errors[0] when an array with at least one slot is given.
        /// </summary>
        public DocumentWriter ParseNode(String text, String[] errors) {
            currentSegment = null;
            errorMessage = null;
            ParseXml(text);
            if (errorMessage != null) {
                if (errors != null && errors.Length > 0)
                    errors[0] = errorMessage;
                return null;
            }
            return currentSegment;
        }

        /// <summary>
        /// Writes one segment as XML into output, with the tag picking the shape. Tags accepted by
        /// F or base.R get only an opening element. Tags accepted by T close any open
        /// transaction-set wrapper and then open the tag. Tags accepted by S, base.K or A open the
        /// envelope element and a Meta element. Any other tag is written as an element of type
        /// Segment. Envelope elements are left open for later calls; only Meta or the segment
        /// element is closed here.
        /// </summary>
        public void WriteSegmentTree(DocumentWriter segment, String newLine, bool includeEmpty, bool writeCodes, StringBuilder output) {
            bool wroteMeta = false;
            String tag = segment.R();
            String elementName = tag;
            if (F(tag) || base.R(tag)) {
                output.Append('<');
                output.Append(tag);
                output.Append('>');
            } else if (T(tag)) {
                // Closes the wrapper element left open by the A branch before the new tag opens.
                if (openTransactionTag.Length > 0) {
                    output.Append("</");
                    output.Append(openTransactionTag);
                    output.Append('>');
                    output.Append(newLine);
                }
                openTransactionTag = "";
                output.Append('<');
                output.Append(tag);
                output.Append('>');
            } else {
                if (S(tag)) {
                    output.Append('<');
                    output.Append(tag);
                    // HandleStart reads back the Delimiters attribute written here when it sees
                    // the Interchange element.
                    AppendDelimiters(output);
                    if (!EdiHelper.F(T())) {
                        output.Append(" xmlns=\"");
                        output.Append(T());
                        output.Append("\"");
                    }
                    output.Append(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                    // When an inner writer exists and EMz() is false, only the opening element is
                    // written, with no Meta element, fields or closing tag.
                    if (innerWriter != null && !innerWriter.EMz())
                        return;
                    output.Append(newLine);
                    output.Append('<');
                    output.Append("Meta");
                    output.Append('>');
                    output.Append(newLine);
                    wroteMeta = true;
                } else if (base.K(tag)) {
                    output.Append('<');
                    output.Append(tag);
                    output.Append('>');
                    output.Append(newLine);
                    output.Append('<');
                    output.Append("Meta");
                    output.Append('>');
                    output.Append(newLine);
                    wroteMeta = true;
                } else if (A(tag)) {
                    output.Append('<');
                    output.Append(tag);
                    output.Append('>');
                    output.Append(newLine);
                    // The wrapper name comes from the segment's schema ancestry: "TX-" plus S() of
                    // the first kind 0 node, or TX-NoSchema. It stays open until a later tag
                    // accepted by T.
                    openTransactionTag = GetTransactionSetName((SchemaNode3)segment.g());
                    if (openTransactionTag.Length > 0) {
                        output.Append('<');
                        output.Append(openTransactionTag);
                        output.Append(" ");
                        output.Append("type");
                        output.Append("=\"");
                        output.Append("TransactionSet");
                        output.Append("\">");
                        output.Append(newLine);
                    }
                    output.Append('<');
                    output.Append("Meta");
                    output.Append('>');
                    output.Append(newLine);
                    wroteMeta = true;
                } else {
                    EdiSchemaGroup schema = segment.g();
                    if (schema != null && nodeMode == 1)
                        AppendComment(schema.D(), newLine, output);
                    // The element name comes from EdiHelper.S with 'S'. When that name differs
                    // from the tag and y() is empty, the tag is passed to segment.i before y() is
                    // checked again for the SegmentName attribute.
                    elementName = EdiHelper.S(tag, 'S');
                    if (EdiHelper.F(segment.y()) && !elementName.Equals(tag))
                        segment.i(tag);
                    output.Append('<');
                    output.Append(elementName);
                    output.Append(" ");
                    output.Append("type");
                    output.Append("=\"");
                    output.Append("Segment");
                    output.Append("\"");
                    if (!EdiHelper.F(segment.y())) {
                        output.Append(" ");
                        output.Append("SegmentName");
                        output.Append("=\"");
                        output.Append(segment.y());
                        output.Append("\"");
                    }
                    if (schema != null && nodeMode == 0)
                        AppendDescription(schema.D(), output);
                    output.Append('>');
                    output.Append(newLine);
                }
                // Shared by every field of this segment, so that a field named like the one before
                // it gets repeat="false"; without that marker, BuildSegment would merge the two
                // fields into repetitions of one.
                String[] lastName = new String[1];
                // includeEmpty selects n() or dA() for the field count, and ExtraRepeats or
                // ResetRepeatIndex for the number of repetitions.
                int fieldCount = includeEmpty ? segment.n() : segment.dA();
                for (int fieldIndex = 0; fieldIndex < fieldCount; fieldIndex++) {
                    FieldCursor field = segment.F(fieldIndex);
                    int repeats = includeEmpty ? field.ExtraRepeats() : field.ResetRepeatIndex();
                    if (field.IsComposite()) {
                        // A repeat count of 0 writes the field once with index -1, which leaves
                        // the field's current repetition as it is.
                        if (repeats > 0) {
                            for (int repeat = 0; repeat < repeats; repeat++)
                                WriteComposite(output, field, repeat, newLine, lastName, includeEmpty, writeCodes);
                        } else
                            WriteComposite(output, field, -1, newLine, lastName, includeEmpty, writeCodes);
                    } else {
                        if (repeats > 0) {
                            for (int repeat = 0; repeat < repeats; repeat++)
                                WriteSimpleElement(output, field, repeat, newLine, lastName, writeCodes);
                        } else
                            WriteSimpleElement(output, field, -1, newLine, lastName, writeCodes);
                    }
                }
                // Header segments close only Meta here; their envelope element stays open.
                if (wroteMeta) {
                    output.Append("</");
                    output.Append("Meta");
                    output.Append('>');
                } else {
                    output.Append("</");
                    output.Append(elementName);
                    output.Append('>');
                }
            }
        }

        /// <summary>
        /// Returns the pending trailer when EdiHelper.D accepts its tag against the requested one,
        /// and otherwise a new segment holding only the tag. The pending slot is emptied in both
        /// cases, so a trailer with a different tag is dropped.
        /// </summary>
        private DocumentWriter TakePendingSegment(String tag) {
            DocumentWriter segment = pendingSegment;
            pendingSegment = null;
            if (segment == null || !EdiHelper.D(segment.R(), tag)) {
                segment = new DocumentWriter();
                segment.m(tag);
            }
            return segment;
        }

        /// <summary>
        /// Default envelope element names, held in g until StartInterchange replaces g with the
        /// inner writer's list.
        /// </summary>
        private void InitTags() {
            String[] tags = new String[]
            {
                "Interchange", "FunctionalGroup", "TransactionSet",
                "/TransactionSet", "/FunctionalGroup", "/Interchange"
            };
            g = tags;
        }

        /// <summary>
        /// Nothing is written for a null or empty comment; any other text is escaped with
        /// EscapeXml.
        /// </summary>
        private void AppendComment(String comment, String newLine, StringBuilder output) {
            if (comment != null && comment.Length > 0) {
                output.Append("<!--");
                EscapeXml(comment, output);
                output.Append("-->");
                output.Append(newLine);
            }
        }

        /// <summary>
        /// Callers pass code already escaped, and it is appended as is, while value is escaped
        /// here. With nodeMode 1 the value is also written first as a comment. Without writeCodes
        /// only the code is written. Example: code A and value Alpha with writeCodes give
        /// &lt;Code&gt;A&lt;/Code&gt;&lt;Value&gt;Alpha&lt;/Value&gt;; an empty part becomes
        /// &lt;Code/&gt; or &lt;Value/&gt;.
        /// </summary>
        private void AppendCodeValue(String code, String value, bool writeCodes, StringBuilder output) {
            if (nodeMode == 1)
                AppendComment(value, "", output);
            if (writeCodes) {
                if (code != null && code.Length != 0) {
                    output.Append("<");
                    output.Append("Code");
                    output.Append(">");
                    output.Append(code);
                    output.Append("</");
                    output.Append("Code");
                    output.Append(">");
                } else {
                    output.Append("<");
                    output.Append("Code");
                    output.Append("/>");
                }
                if (value != null && value.Length != 0) {
                    output.Append("<");
                    output.Append("Value");
                    output.Append(">");
                    EscapeXml(value, output);
                    output.Append("</");
                    output.Append("Value");
                    output.Append(">");
                } else {
                    output.Append("<");
                    output.Append("Value");
                    output.Append("/>");
                }
            } else
                output.Append(code);
        }

        /// <summary>
        /// Writes a desc attribute holding the escaped text; null or empty text writes nothing.
        /// </summary>
        private void AppendDescription(String description, StringBuilder output) {
            if (description != null && description.Length > 0) {
                output.Append(" ");
                output.Append("desc");
                output.Append("=\"");
                EscapeXml(description, output);
                output.Append("\"");
            }
        }

        /// <summary>
        /// A node is composite when EdiHelper.m matches its type attribute with "Composite", or
        /// when it has children other than exactly a Code followed by a Value, the pair
        /// AppendCodeValue writes. So
        /// &lt;E&gt;&lt;Code&gt;A&lt;/Code&gt;&lt;Value&gt;Alpha&lt;/Value&gt;&lt;/E&gt; is read as
        /// a simple element, while the same element with a third child is composite.
        /// </summary>
        private static bool IsCompositeNode(EdiSegmentNode node) {
            return EdiHelper.m(node.L("type"), "Composite")
                   || (node.EfM() > 0
                       && (node.EfM() != 2
                           || !"Code".Equals(node.ri(0).Eql())
                           || !"Value".Equals(node.ri(1).Eql())));
        }

        /// <summary>
        /// Builds one segment from its XML element, reversing WriteSegmentTree. The tag comes from
        /// the element name without a namespace prefix, and a SegmentName attribute, when present,
        /// is passed to m afterwards. Consecutive children with the same name and the same
        /// composite shape become repetitions of one field, unless the later child carries
        /// repeat="false".
        /// </summary>
        private DocumentWriter BuildSegment(EdiSegmentNode node) {
            DocumentWriter segment = new DocumentWriter();
            segment.m(StripPrefix(node.Eql()));
            String segmentName = node.L("SegmentName");
            if (!EdiHelper.F(segmentName))
                segment.m(segmentName);
            FieldCursor previousField = null;
            String previousName = "";
            bool previousComposite = false;
            EdiSegmentNode child = node.EfE();
            while (child != null) {
                FieldCursor field;
                String name = StripPrefix(child.Eql());
                bool composite = IsCompositeNode(child);
                // Reads the repeat="false" marker that WriteSimpleElement and WriteComposite put
                // on a field named like the field before it.
                bool noRepeat = EdiHelper.m(child.L("repeat"), "false");
                bool isNewField = true;
                // Example: children N1, N1, N1 repeat="false" give one field with two repetitions,
                // followed by a second field.
                if (!noRepeat && previousField != null
                    && previousName.Equals(name) && previousComposite == composite) {
                    field = previousField;
                    field.AddRepetition();
                    isNewField = false;
                } else {
                    field = new FieldCursor();
                    field.SetPrimaryValue(name);
                    previousField = field;
                    previousName = name;
                    previousComposite = composite;
                }
                // Each child of a composite becomes an element. A nested composite child becomes
                // an element with components, and a Code/Value child contributes only the text of
                // its first child, the code.
                if (composite) {
                    for (int i = 0; i < child.EfM(); i++) {
                        EdiSegmentNode elementNode = child.ri(i);
                        EdiElementDef element = new EdiElementDef();
                        element.h(StripPrefix(elementNode.Eql()));
                        if (IsCompositeNode(elementNode)) {
                            for (int j = 0; j < elementNode.EfM(); j++) {
                                EdiSegmentNode componentNode = elementNode.ri(j);
                                EdiElementDef component = new EdiElementDef();
                                component.h(StripPrefix(componentNode.Eql()));
                                component.U(componentNode.Efr());
                                element.i(component);
                            }
                        } else if (elementNode.EfM() > 0)
                            element.U(elementNode.ri(0).Efr());
                        else
                            element.U(elementNode.Efr());
                        field.AddElement(element);
                    }
                } else if (child.EfM() > 0)
                    field.SetCurrentValue(child.ri(0).Efr());
                else
                    field.SetCurrentValue(child.Efr());
                // Repetitions were already attached to the earlier field, so only new fields are
                // added to the segment.
                if (isNewField)
                    segment.tD(field);
                child = child.Efq();
            }
            return segment;
        }

        /// <summary>
        /// Writes one repetition of a composite field, or its current state when repeatIndex is -1.
        /// lastName holds the previous field's name, and EdiHelper.D compares it the way
        /// WriteSimpleElement does. A new field with the same name gets repeat="false" on its first
        /// or only repetition, but later repetitions do not, so BuildSegment merges them back.
        /// </summary>
        private void WriteComposite(StringBuilder output, FieldCursor field, int repeatIndex,
            String newLine, String[] lastName, bool includeEmpty, bool writeCodes) {
            EdiComponent schema = field.GetSchema();
            field.SetPreferAlternate(trimValues);
            String name = EdiHelper.n(field.GetPreferredValue());
            if (schema != null && nodeMode == 1)
                AppendComment(schema.S(), newLine, output);
            output.Append("<");
            output.Append(name);
            output.Append(" ");
            output.Append("type");
            output.Append("=\"");
            output.Append("Composite");
            output.Append("\"");
            if (!EdiHelper.D(lastName[0], name))
                lastName[0] = name;
            else if (repeatIndex == -1 || repeatIndex == 0) {
                output.Append(" ");
                output.Append("repeat");
                output.Append("=\"");
                output.Append("false");
                output.Append("\"");
            }
            if (schema != null && nodeMode == 0)
                AppendDescription(schema.S(), output);
            output.Append(">");
            output.Append(newLine);
            // The repetition is selected only after the name has been read, but before any element
            // values are read.
            if (repeatIndex != -1)
                field.SetCurrentIndex(repeatIndex);
            // includeEmpty keeps all elements; otherwise TrimTrailingEmpty supplies the count.
            int elementCount = includeEmpty ? field.GetElementCount() : field.TrimTrailingEmpty();
            for (int i = 0; i < elementCount; i++) {
                EdiElementDef element = field.GetElement(i);
                element.g(trimValues);
                String elementName = EdiHelper.n(element.b());
                // Unnamed elements are numbered from 1 after the composite name, so the third
                // element of C040 becomes C040.3.
                if (elementName.Length <= 0)
                    elementName = name + "." + (i + 1);
                EdiComponent elementSchema = element.g();
                // Elements whose schema X() holds are written as nested composites with their own
                // components.
                bool nested = elementSchema != null && elementSchema.X();
                if (elementSchema != null && nodeMode == 1)
                    AppendComment(elementSchema.S(), newLine, output);
                output.Append("<");
                output.Append(elementName);
                if (elementSchema != null && nodeMode == 0)
                    AppendDescription(elementSchema.S(), output);
                if (nested) {
                    output.Append(" ");
                    output.Append("type");
                    output.Append("=\"");
                    output.Append("Composite");
                    output.Append("\"");
                }
                output.Append(">");
                StringBuilder value = new StringBuilder();
                if (!nested) {
                    EscapeXml(element.w(), value);
                    // When A() holds for the schema, AppendCodeValue output replaces the escaped
                    // value, and value is set to null so that it is not appended a second time
                    // below.
                    if (elementSchema != null && (nodeMode == 1 || writeCodes)) {
                        String description = ((EdiRepeatable)elementSchema).Eos(element.w());
                        if (((EdiRepeatable)elementSchema).A()) {
                            AppendCodeValue(value.ToString(), description, writeCodes, output);
                            value = null;
                        }
                    }
                } else {
                    // Components follow the same rules as elements: includeEmpty picks the count,
                    // unnamed ones get names like E01.2, and AppendCodeValue replaces the value
                    // when A() holds.
                    int componentCount = includeEmpty ? element.L() : element.U();
                    if (componentCount > 0)
                        output.Append(newLine);
                    for (int j = 0; j < componentCount; j++) {
                        EdiElementDef component = element.X(j);
                        component.g(trimValues);
                        String componentName = EdiHelper.n(component.b());
                        if (componentName.Length <= 0)
                            componentName = elementName + "." + (j + 1);
                        EdiRepeatable componentSchema = (EdiRepeatable)component.g();
                        if (componentSchema != null && nodeMode == 1)
                            AppendComment(((EdiComponent)componentSchema).S(), newLine, output);
                        output.Append("<");
                        output.Append(componentName);
                        if (componentSchema != null && nodeMode == 0)
                            AppendDescription(((EdiComponent)componentSchema).S(), output);
                        output.Append(">");
                        StringBuilder componentValue = new StringBuilder();
                        EscapeXml(component.w(), componentValue);
                        if (componentSchema != null && (nodeMode == 1 || writeCodes)) {
                            String description = componentSchema.Eos(component.w());
                            if (componentSchema.A()) {
                                AppendCodeValue(componentValue.ToString(), description, writeCodes, output);
                                componentValue = null;
                            }
                        }
                        if (componentValue != null)
                            output.Append(componentValue.ToString());
                        output.Append("</");
                        output.Append(componentName);
                        output.Append(">");
                        output.Append(newLine);
                    }
                }
                if (value != null)
                    output.Append(value.ToString());
                output.Append("</");
                output.Append(elementName);
                output.Append(">");
                output.Append(newLine);
            }
            output.Append("</");
            output.Append(name);
            output.Append(">");
            output.Append(newLine);
        }

        /// <summary>
        /// Writes one repetition of a simple field. Unlike WriteComposite, it selects the
        /// repetition before reading the schema and the name. Example with lastName empty: a field
        /// A with two repetitions writes &lt;A&gt; twice, the second without a marker because its
        /// index is 1, and a following field A written with index -1 gets repeat="false".
        /// </summary>
        private void WriteSimpleElement(StringBuilder output, FieldCursor field, int repeatIndex,
            String newLine, String[] lastName, bool writeCodes) {
            if (repeatIndex != -1)
                field.SetCurrentIndex(repeatIndex);
            EdiRepeatable schema = (EdiRepeatable)field.GetSchema();
            if (schema != null && nodeMode == 1)
                AppendComment(((EdiComponent)schema).S(), newLine, output);
            field.SetPreferAlternate(trimValues);
            String name = EdiHelper.n(field.GetPreferredValue());
            output.Append("<");
            output.Append(name);
            if (!name.Equals(lastName[0]))
                lastName[0] = name;
            else if (repeatIndex == -1 || repeatIndex == 0) {
                output.Append(" ");
                output.Append("repeat");
                output.Append("=\"");
                output.Append("false");
                output.Append("\"");
            }
            if (schema != null && nodeMode == 0)
                AppendDescription(((EdiComponent)schema).S(), output);
            StringBuilder value = new StringBuilder();
            EscapeXml(field.CurrentText(), value);
            // A non-empty escaped value gives an element with content.
            if (value.Length > 0) {
                output.Append(">");
                // No Code/Value output is written when schema X() holds; WriteComposite uses the
                // same flag to mark nested composites.
                if (schema != null && (nodeMode == 1 || writeCodes) && !schema.X()) {
                    String description = schema.Eos(field.CurrentText());
                    if (schema.A()) {
                        AppendCodeValue(value.ToString(), description, writeCodes, output);
                        value = null;
                    }
                }
                if (value != null)
                    output.Append(value.ToString());
                output.Append("</");
                output.Append(name);
                output.Append(">");
            } else if (writeCodes && schema != null && schema.A()) {
                output.Append(">");
                AppendCodeValue("", "", writeCodes, output);
                output.Append("</");
                output.Append(name);
                output.Append(">");
            } else
                output.Append(schema != null && schema.L() && schema.S() > 0
                    ? " xsi:nil=\"true\"/>" : "/>");
            output.Append(newLine);
        }

        private void AppendDelimiters(StringBuilder output) {
            if (!writeDelimiters)
                return;
            EdiDelimiters delimiters = K();
            if (delimiters == null || delimiters.U())
                return;
            // With an inner writer of kind 0 or 7, a space takes the separator position instead of
            // L().
            char separator = (innerWriter != null && (innerWriter.GetWriterKind() == 0 || innerWriter.GetWriterKind() == 7))
                ? ' ' : delimiters.L();
            char release = delimiters.m();
            if (release == '\u0000')
                release = ' ';
            String text = new StringBuilder().Append(delimiters.i()).Append(delimiters.e())
                .Append('.').Append(separator).Append(release).ToString();
            char repetition = delimiters.w();
            if (repetition != '\u0000')
                text = text + repetition;
            output.Append(" ");
            output.Append("Delimiters");
            output.Append("=\"");
            EscapeXml(text, output);
            output.Append("\"");
        }

        /// <summary>
        /// Walks up the schema parents to the first node whose GetKind() is 0 and names it with
        /// GetTagName. A null node, or no such ancestor, gives TX-NoSchema.
        /// </summary>
        private String GetTransactionSetName(SchemaNode3 node) {
            while (node != null) {
                if (node.GetKind() == 0)
                    return GetTagName((EdiComponentBase)(object)node);
                node = node.GetParent();
            }
            return "TX-NoSchema";
        }

        /// <summary>
        /// Only a colon after the first character marks a prefix, so a name such as ':X', or one
        /// without a colon, is returned unchanged.
        /// </summary>
        private String StripPrefix(String name) {
            int index = name.IndexOf(':');
            if (index > 0)
                return StringHelper2.RT(name, index + 1);
            return name;
        }

        /// <summary>
        /// Escapes the five XML special characters as named entities, and characters up to U+001F
        /// as &amp;#x references built with StringHelper2.iw. Runs between escaped characters are
        /// appended through StringHelper2.rF, and text with nothing to escape is appended whole.
        /// text must not be null, since its Length is read first.
        /// </summary>
        public static void EscapeXml(String text, StringBuilder output) {
            int start = 0;
            int length = text.Length;
            for (int i = 0; i < length; i++) {
                char c = text[i];
                String entity;
                if (c == '<')
                    entity = "&lt;";
                else if (c == '>')
                    entity = "&gt;";
                else if (c == '&')
                    entity = "&amp;";
                else if (c == '\'')
                    entity = "&apos;";
                else if (c == '"')
                    entity = "&quot;";
                else if (c <= '\u001f')
                    entity = "&#x" + StringHelper2.iw(c) + ";";
                else
                    continue;
                if (i > start)
                    output.Append(StringHelper2.rF(text, start, i));
                output.Append(entity);
                start = i + 1;
            }
            if (start == 0)
                output.Append(text);
            else if (length > start)
                output.Append(StringHelper2.rF(text, start, length));
        }

        /// <summary>
        /// Prefixes "TX-" to the component's S() value; GetTransactionSetName uses the result as
        /// the wrapper element name.
        /// </summary>
        public static String GetTagName(EdiComponentBase component) {
            return "TX-" + component.S();
        }

        /// <summary>
        /// The scanner is built on first use and reused by later calls. strictMode is applied only
        /// at that point, so a SetStrictMode call after the first parse takes effect only once
        /// Clear or Reset drops the scanner.
        /// </summary>
        private void ParseXml(String text) {
            if (scanner == null) {
                scanner = new EdiScanner(this, new Object());
                scanner.fA(true);
                scanner.fy(false);
                scanner.K(strictMode);
                scanner.fm(false);
            }
            scanner.EuY(text);
        }

        /// <summary>
        /// Start-element callback. In state 2 it only counts nested elements. In state 0 an
        /// envelope can start here when its header text was set beforehand; otherwise envelopes
        /// start when their Meta element closes in HandleEnd. In state 1 it decides whether a child
        /// of the transaction set is a loop to pass over or a segment to read.
        /// </summary>
        public void HandleStart(String namespaceUri, String name, String qualifiedName, bool isEmpty) {
            if (state == 2) {
                depth++;
                return;
            }
            switch (state) {
                case 0:
                    name = StripPrefix(name);
                    if (name.Equals("Interchange")) {
                        hasUnaHeader = false;
                        // The Delimiters attribute written by AppendDelimiters. Five or more
                        // characters are read as a UNA string into the delimiters, and
                        // hasUnaHeader is set.
                        String delimiterText = scanner.rK("Delimiters");
                        if (delimiterText.Length >= 8 - "UNA".Length) {
                            EdiDelimiters delimiters = K();
                            EdiEnvelopeWriter.O("UNA" + delimiterText, delimiters);
                            EdB(delimiters);
                            hasUnaHeader = true;
                        }
                        // An inner writer for which EMz() is false is kept. Otherwise senderText
                        // supplies the header, and StartInterchange picks a new writer from it.
                        bool useExistingWriter = innerWriter != null && !innerWriter.EMz();
                        if (useExistingWriter || senderText.Length > 0) {
                            EdiSegmentNode fragment = null;
                            if (!useExistingWriter)
                                fragment = ParseFragment(senderText, strictMode);
                            StartInterchange(fragment, useExistingWriter);
                            if (fragment != null)
                                fragment.EfC();
                        }
                    } else if (groupText.Length > 0 && name.Equals("FunctionalGroup")) {
                        EdiSegmentNode fragment = ParseFragment(groupText, strictMode);
                        StartFunctionalGroup(fragment);
                        fragment.EfC();
                    } else if (transactionText.Length > 0 && EdiHelper.m(scanner.rK("type"), "TransactionSet")) {
                        EdiSegmentNode fragment = ParseFragment(transactionText, strictMode);
                        StartTransactionSet(fragment, scanner.fS());
                        fragment.EfC();
                        state = 1;
                    }
                    break;
                case 1:
                    // An element with no type counts as a loop when its name, not stripped of any
                    // prefix, contains Loop. Loops are passed over, so their segment children are
                    // read in state 1.
                    String type = scanner.rK("type");
                    if (type.Length == 0 && name.Contains("Loop"))
                        type = "Loop";
                    if (EdiHelper.m(type, "Loop"))
                        break;
                    // Any type other than empty, Loop or Segment sets errorMessage, and ParseNode
                    // then returns null. An empty or Segment type enters state 2 with depth 0.
                    if (type.Length > 0 && !EdiHelper.m(type, "Segment"))
                        errorMessage = "Invalid type value (" + type + "), it must be TransactionSet, Loop, or Segment.";
                    else {
                        state = 2;
                        depth = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// End-element callback, where segments and envelopes are completed. In state 2 depth is
        /// decremented and the ends of nested children return early, so only the segment's own end
        /// goes on. Example: &lt;N1 type="Segment"&gt;&lt;N101&gt;X&lt;/N101&gt;&lt;/N1&gt; starts
        /// at depth 0; N101's start raises it to 1; N101's end drops it back to 0 and returns; N1's
        /// end passes through to case 2.
        /// </summary>
        public void HandleEnd(String namespaceUri, String name, String qualifiedName, bool isEmpty) {
            if (state == 2) {
                int previousDepth = depth;
                depth = previousDepth - 1;
                if (previousDepth > 0)
                    return;
            }
            switch (state) {
                case 0:
                    name = StripPrefix(name);
                    // A closing Meta completes a header. The parent element's name or type picks
                    // interchange, group or transaction set, and any other parent, or none, yields
                    // a plain segment.
                    if (EdiHelper.m(name, "Meta")) {
                        EdiSegmentNode parent = scanner.fS().Eff();
                        if (parent != null) {
                            name = StripPrefix(parent.Eql());
                            if (name.Equals("Interchange"))
                                StartInterchange(scanner.fS(), innerWriter != null && !innerWriter.EMz());
                            else if (name.Equals("FunctionalGroup"))
                                StartFunctionalGroup(scanner.fS());
                            else if (EdiHelper.m(parent.L("type"), "TransactionSet")) {
                                StartTransactionSet(scanner.fS(), parent);
                                state = 1;
                            } else
                                currentSegment = BuildSegment(scanner.fS());
                        } else
                            currentSegment = BuildSegment(scanner.fS());
                        scanner.re(true);
                    } else if (EdiHelper.m(scanner.fS().L("type"), "Segment")) {
                        DocumentWriter segment = BuildSegment(scanner.fS());
                        if (name.Equals(w()) || name.Equals(D()))
                            pendingSegment = segment;
                        else if (innerWriter != null && innerWriter.GetWriterKind() == 0 && name.Equals("TA1"))
                            currentSegment = segment;
                        else
                            throw new InteropException(1014,
                                "Invalid input: Document contains incomplete segments.");
                    } else if (name.Equals("TransactionSet")) {
                        scanner.re(true);
                    } else if (name.Equals("FunctionalGroup")) {
                        currentSegment = TakePendingSegment(w());
                        innerWriter.WriteGroupEnd(groupHeader, currentSegment, transactionCount);
                        scanner.re(true);
                        groupHeader = null;
                    } else if (name.Equals("Interchange")) {
                        currentSegment = TakePendingSegment(D());
                        innerWriter.WriteInterchangeEnd(interchangeHeader, currentSegment,
                            groupCount == 0 ? transactionCount : groupCount);
                        scanner.re(true);
                        interchangeHeader = null;
                    }
                    break;
                case 1:
                    // Only the transaction set's own end completes it. segmentCount + 2 adds the
                    // header and trailer, which segmentCount excludes, so 5 body segments pass 7.
                    if (EdiHelper.m(scanner.fS().L("type"), "TransactionSet")) {
                        currentSegment = TakePendingSegment(S());
                        innerWriter.WriteTransactionEnd(null, transactionHeader, currentSegment, segmentCount + 2);
                        state = 0;
                        transactionHeader = null;
                    }
                    scanner.re(true);
                    break;
                case 2:
                    // Trailer tags S(), w() and D() are held as pending for the envelope end and
                    // are not counted. Other segments become the result and raise segmentCount.
                    // Control returns to state 1 for the next child.
                    DocumentWriter completed = BuildSegment(scanner.fS());
                    if (completed.R().Equals(S()) || completed.R().Equals(w()) || completed.R().Equals(D()))
                        pendingSegment = completed;
                    else {
                        currentSegment = completed;
                        segmentCount++;
                    }
                    state = 1;
                    scanner.re(true);
                    break;
            }
        }

        /// <summary>
        /// The remaining listener callbacks ignore their events; parsing is driven only by element
        /// starts and ends, together with attributes read from the scanner.
        /// </summary>
        public void OnComment(String text) {
        }

        public void OnProcessingInstruction(String text) {
        }

        public void OnDoctype(String text) {
        }

        public void OnWarning(int code, String message) {
        }

        public void OnEntity(String name, String[] values) {
        }

        public void OnEvdeFen(String text) {
        }

        public void OnText(String text) {
        }

        public void OnWhitespace(String text) {
        }

        public void OnAttribute(String name, String value) {
        }

        public void OnAttributeValue(String name, String value) {
        }

        /// <summary>
        /// Starts an interchange from a node whose first child is the header segment. Without
        /// reuse, the header tag picks the inner writer, and if no writer results or the tag does
        /// not start with the writer's h(), nothing else happens. With reuse, the existing writer
        /// is kept and only g is refreshed. The header, the counters and currentSegment are then
        /// set up anew.
        /// </summary>
        private void StartInterchange(EdiSegmentNode node, bool useExistingWriter) {
            if (!useExistingWriter && node != null) {
                String headerTag = "";
                EdiSegmentNode first = node.ri(0);
                // An empty node is accepted only when the current inner writer is of kind 5, and
                // is then treated as an FHS header.
                if (first == null) {
                    if (innerWriter != null && innerWriter.GetWriterKind() == 5)
                        headerTag = "FHS";
                    else
                        throw new InteropException(1014,
                            "Invalid input: Document contains incomplete segments.");
                } else
                    headerTag = StripPrefix(first.Eql());
                if (headerTag.StartsWith("ISA", StringComparison.Ordinal)) {
                    CreateWriter(0);
                    g = innerWriter.c();
                    if (hasUnaHeader) {
                        EdiDelimiters delimiters = new EdiDelimiters();
                        delimiters.HJ(K());
                        delimiters.L('\u0000');
                        EdB(delimiters);
                    }
                } else if (headerTag.StartsWith("DXS", StringComparison.Ordinal)) {
                    CreateWriter(7);
                    g = innerWriter.c();
                    if (hasUnaHeader) {
                        EdiDelimiters delimiters = new EdiDelimiters();
                        delimiters.HJ(K());
                        delimiters.L('\u0000');
                        EdB(delimiters);
                    }
                } else if (headerTag.StartsWith("UNB", StringComparison.Ordinal)) {
                    CreateWriter(1);
                    g = innerWriter.c();
                } else if (headerTag.StartsWith("STX", StringComparison.Ordinal)) {
                    CreateWriter(3);
                    g = innerWriter.c();
                } else if (headerTag.StartsWith("FHS", StringComparison.Ordinal)) {
                    CreateWriter(5);
                    g = innerWriter.c();
                } else
                    CreateWriter(-1);
                if (innerWriter == null || !headerTag.StartsWith(innerWriter.h(), StringComparison.Ordinal))
                    return;
            } else if (useExistingWriter) {
                g = innerWriter.c();
            } else
                return;
            // With reuse and no node, the header is an empty segment; in either case its tag is
            // set to the writer's h().
            interchangeHeader = node == null ? new DocumentWriter() : BuildSegment(node);
            interchangeHeader.m(innerWriter.h());
            pendingSegment = null;
            // For an EdiEnvelopeWriter, element 1 of a composite first field is passed to L, the
            // same setter SetValue uses, unless StringHelper2.LL rejects the value.
            if (innerWriter is EdiEnvelopeWriter) {
                FieldCursor field = interchangeHeader.F(0);
                if (field != null && field.IsComposite()) {
                    String value = field.GetElement(1).w();
                    if (!StringHelper2.LL(value))
                        ((EdiEnvelopeWriter)innerWriter).L(value);
                }
            }
            groupCount = transactionCount = segmentCount = 0;
            currentSegment = interchangeHeader;
        }

        /// <summary>
        /// Requires an interchange header and throws InteropException 1014 otherwise. A node with
        /// no first child also throws. A null node, or a header whose tag does not start with
        /// innerWriter.i(), is ignored and leaves groupHeader null.
        /// </summary>
        private void StartFunctionalGroup(EdiSegmentNode node) {
            if (interchangeHeader == null)
                throw new InteropException(1014,
                    "Invalid input: Document contains incomplete segments.");
            if (node != null) {
                EdiSegmentNode first = node.ri(0);
                if (first == null)
                    throw new InteropException(1014,
                        "Invalid input: Document contains incomplete segments.");
                String headerTag = StripPrefix(first.Eql());
                if (innerWriter != null && headerTag.StartsWith(innerWriter.i(), StringComparison.Ordinal)) {
                    groupHeader = BuildSegment(node);
                    groupHeader.m(innerWriter.i());
                    pendingSegment = null;
                    // A new group raises groupCount and restarts the transaction and segment
                    // counts.
                    groupCount++;
                    transactionCount = segmentCount = 0;
                    currentSegment = groupHeader;
                }
            }
        }

        /// <summary>
        /// Requires an interchange header. When there is no group header, an ancestor named
        /// FunctionalGroup means that group has no accepted header, and the transaction set is
        /// rejected with InteropException 1014 instead of being counted outside a group.
        /// </summary>
        private void StartTransactionSet(EdiSegmentNode node, EdiSegmentNode ancestor) {
            if (interchangeHeader == null)
                throw new InteropException(1014,
                    "Invalid input: Document contains incomplete segments.");
            if (groupHeader == null && ancestor != null) {
                do {
                    if ("FunctionalGroup".Equals(StripPrefix(ancestor.Eql())))
                        throw new InteropException(1014,
                            "Invalid input: Document contains incomplete segments.");
                    ancestor = ancestor.Eff();
                } while (ancestor != null);
            }
            // Without an inner writer or a node, the transaction set is not started, and the
            // counters stay as they were.
            if (innerWriter != null && node != null) {
                transactionHeader = BuildSegment(node);
                transactionHeader.m(innerWriter.L());
                pendingSegment = null;
                transactionCount++;
                segmentCount = 0;
                currentSegment = transactionHeader;
            }
        }

        /// <summary>
        /// Parses a header fragment with a separate scanner that has no listener, so none of the
        /// callbacks above run, and returns the node mL finds at "/[1]". Callers pass this node to
        /// the Start methods, which read its first child as the header segment.
        /// </summary>
        private static EdiSegmentNode ParseFragment(String text, bool strict) {
            EdiScanner fragmentScanner = new EdiScanner(null, new Object());
            fragmentScanner.fA(true);
            fragmentScanner.fy(false);
            fragmentScanner.K(strict);
            fragmentScanner.EuY(text);
            EdiSegmentNode root = fragmentScanner.mL("/[1]");
            return root;
        }
    }
}
