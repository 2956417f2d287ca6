/*
 * Turns EDI loops into a nested, tagged structure through an IEdiWriter, and builds loops back
 * from that structure. Writing goes through WriteNode, which uses the three header flags and
 * innerSegmentOpen to decide when the functional-group, transaction-set and segment list tags are
 * written. Each field is then written with WriteCompositeField or WriteSimpleField. Reading goes
 * through ReadNode: the text is handed to the tokenizer, the visitor methods PushState, SetValue
 * and PopState move currentState through an X12ParseState tree, and a finished loop left in
 * currentState.Node is returned. Syntax queries such as control numbers, trailer counts or segment
 * descriptors are forwarded to innerSyntax, which CreateInnerNode chooses by kind; until one is
 * chosen they return empty strings, null or the base result.
 */
using System.Text;

namespace DataProvider
{
    internal sealed class X12Document : SyntaxBase, IEdiVisitor
    {
        /// <summary>
        /// Inner syntax chosen by CreateInnerNode. ResetState(bool) sets it back to null, and then
        /// every forwarding member returns "", null or the base result instead.
        /// </summary>
        private SyntaxBase innerSyntax;
        /// <summary>
        /// Read only when CreateInnerNode builds an EdiInterchangeNode, so SetStrict has to come
        /// before that call to reach the inner syntax.
        /// </summary>
        private bool strict;
        /// <summary>
        /// Like strict, it is copied into the EdiInterchangeNode only at creation time; both resets
        /// set it back to true.
        /// </summary>
        private bool expanded;
        /// <summary>
        /// Set when PopState applies delimiters read from the input, and cleared by ResetState. The
        /// hiding ThirdSegmentCode reports it.
        /// </summary>
        private bool delimitersApplied;
        /// <summary>
        /// Passed to SetNilled and SetUseDefault on every field and element before its name is
        /// resolved during writing.
        /// </summary>
        private bool escaped;

        /// <summary>
        /// Rebuilds the six meta-level tag names from one prefix. A prefix longer than one
        /// character is first passed through StringHelper.yN. TransactionSetTag, FunctionalGroupTag
        /// and SegmentTag stay unchanged. A null prefix throws at the Length check.
        /// </summary>
        public void SetTagNames(string prefix)
        {
            if (prefix.Length > 1)
            {
                prefix = StringHelper.yN(prefix, 0, 1);
            }
            MetaTag = prefix + "meta";
            TypeTag = prefix + "type";
            DescTag = prefix + "desc";
            ValueTag = prefix + "value";
            NameTag = prefix + "name";
            DelimitersTag = prefix + "delimiters";
        }

        /// <summary>
        /// WriteNode writes these tag names and X12ParseState.Advance matches against them. Output
        /// written with one set of names is therefore only recognised when it is read back with the
        /// same names.
        /// </summary>
        public string TransactionSetTag = "transactionsets";
        public string FunctionalGroupTag = "functionalgroups";
        public string SegmentTag = "segments";
        public string MetaTag = "meta";
        public string TypeTag = "type";
        public string DescTag = "desc";
        public string ValueTag = "value";
        public string NameTag = "name";
        public string DelimitersTag = "delimiters";

        /// <summary>
        /// A new tokenizer bound to this document is created on every ResetState().
        /// </summary>
        private EdiTokenizer tokenizer = null;
        /// <summary>
        /// ReadNode sets this to null before each parse, so token[0] never reports a token from an
        /// earlier call.
        /// </summary>
        private string lastToken = "";
        /// <summary>
        /// These three flags are true when the next functional group, transaction set or plain
        /// segment must first write its list tag. WriteNode turns them back on at the matching
        /// boundaries.
        /// </summary>
        private bool needFunctionalGroupsHeader = true;
        private bool needTransactionSetsHeader = true;
        private bool needSegmentsHeader = true;
        /// <summary>
        /// When true, schema descriptions are written under DescTag, and value codes are looked up
        /// even when resolveCodes is false.
        /// </summary>
        private bool emitComposites = true;
        /// <summary>
        /// Set when a structural segment of the inner syntax is written, and cleared only at an
        /// interchange start. While it is set, the closing branches of WriteNode skip the writer's
        /// Wf call.
        /// </summary>
        private bool innerSegmentOpen = false;
        /// <summary>
        /// The root is its own root, so its pool is the one every child state recycles into.
        /// currentState is the innermost open item and moves with PushState and PopState.
        /// </summary>
        private X12ParseState rootState = null;
        private X12ParseState currentState = null;

        /// <summary>
        /// ResetState(false) leaves strict false, so the assignment after it is what makes a new
        /// document strict. The parse tree starts with currentState at the root.
        /// </summary>
        public X12Document()
        {
            InitSegmentCodes();
            ResetState(false);
            delimitersApplied = false;
            strict = true;
            escaped = false;
            rootState = new X12ParseState();
            rootState.Initialize(rootState, this);
            currentState = rootState;
        }

        /// <summary>
        /// ResetState() forces strict to true, so strictMode is assigned after it. Unlike the
        /// parameterless reset, this one also drops innerSyntax.
        /// </summary>
        public void ResetState(bool strictMode)
        {
            base.Reinitialize();
            ResetState();
            innerSyntax = null;
            strict = strictMode;
            expanded = true;
            escaped = false;
        }

        public void SetStrict(bool value)
        {
            strict = value;
        }

        public void SetExpanded(bool value)
        {
            expanded = value;
        }

        /// <summary>
        /// Acts only when the flag actually changes, and keeps any existing inner syntax in step. A
        /// later CreateInnerNode copies the flag only into EdiInterchangeNode and EdifactSyntax.
        /// </summary>
        public override void SetLenient(bool value)
        {
            if (value != IsLenient())
            {
                base.SetLenient(value);
                if (innerSyntax != null)
                {
                    innerSyntax.SetLenient(value);
                }
            }
        }

        public void SetEscaped(bool value)
        {
            escaped = value;
        }

        public void SetEmitComposites(bool value)
        {
            emitComposites = value;
        }

        /// <summary>
        /// Hides the base ThirdSegmentCode and returns a flag instead. Calls made through a
        /// SyntaxBase reference, and WriteSegmentHeader's call to base.ThirdSegmentCode(), still
        /// reach the base method.
        /// </summary>
        public new bool ThirdSegmentCode()
        {
            return delimitersApplied;
        }

        /// <summary>
        /// Ignored unless innerSyntax reports syntax version 1. In that case it is cast to
        /// EdifactSyntax and given the version.
        /// </summary>
        public void SetVersion(string version)
        {
            if (innerSyntax != null && innerSyntax.GetSyntaxVersion() == 1)
            {
                EdifactSyntax edifact = (EdifactSyntax)innerSyntax;
                edifact.SetSyntaxVersion(version);
            }
        }

        /// <summary>
        /// Hides the base GetPath. With a version-1 inner syntax it returns that EdifactSyntax's
        /// version code, and otherwise "1". WriteClosingSegment calls base.GetPath() explicitly, so
        /// it does not see this value.
        /// </summary>
        public new string GetPath()
        {
            string result;
            if (innerSyntax != null && innerSyntax.GetSyntaxVersion() == 1)
            {
                EdifactSyntax edifact = (EdifactSyntax)innerSyntax;
                result = edifact.GetSyntaxVersionCode();
            }
            else
            {
                result = "1";
            }
            return result;
        }

        /// <summary>
        /// Always 6 for this wrapper, whichever inner syntax is chosen.
        /// </summary>
        public override int GetSyntaxVersion()
        {
            return 6;
        }

        /// <summary>
        /// All five delimiters become '\0'. In WriteDelimiters a zero repetition separator is
        /// written as a space and a zero terminator is left off.
        /// </summary>
        public override void InitDelimiters(DelimiterSet delimiters)
        {
            delimiters.SetElementSeparator('\0');
            delimiters.SetSegmentTerminator('\0');
            delimiters.SetComponentSeparator('\0');
            delimiters.SetRepetitionSeparator('\0');
            delimiters.SetReleaseCharacter('\0');
        }

        /// <summary>
        /// This and the next three readers forward to innerSyntax and return "" when none is
        /// chosen.
        /// </summary>
        public override string ReadControlNumber(EdiLoop loop)
        {
            return innerSyntax != null ? innerSyntax.ReadControlNumber(loop) : "";
        }

        public override string ReadTrailerCount(EdiLoop loop)
        {
            return innerSyntax != null ? innerSyntax.ReadTrailerCount(loop) : "";
        }

        public override string ReadReleaseCode(EdiLoop loop)
        {
            return innerSyntax != null ? innerSyntax.ReadReleaseCode(loop) : "";
        }

        public override string ReadSegmentCode(EdiLoop loop)
        {
            return innerSyntax != null ? innerSyntax.ReadSegmentCode(loop) : "";
        }

        public override string GetVersionCode()
        {
            return innerSyntax != null ? innerSyntax.GetVersionCode() : base.GetVersionCode();
        }

        /// <summary>
        /// Writes the code to both the inner syntax and the base, so GetVersionCode returns the
        /// same code whichever of the two answers.
        /// </summary>
        protected internal override void SetVersionCode(string code)
        {
            if (innerSyntax != null)
            {
                innerSyntax.SetVersionCode(code);
            }
            base.SetVersionCode(code);
        }

        public override EdiNodeValue GetSegmentDescriptor(string code)
        {
            return innerSyntax != null ? innerSyntax.GetSegmentDescriptor(code) : null;
        }

        /// <summary>
        /// Falls back to the base class when there is no inner syntax, unlike the readers above
        /// that return "".
        /// </summary>
        public override string ReadInterchangeField(EdiLoop loop)
        {
            return innerSyntax != null ? innerSyntax.ReadInterchangeField(loop) : base.ReadInterchangeField(loop);
        }

        public override bool WritesDetailField()
        {
            return innerSyntax != null ? innerSyntax.WritesDetailField() : base.WritesDetailField();
        }

        /// <summary>
        /// Returns the inner syntax itself. X12ParseState.Advance asks it whether an item name is
        /// one of its closing segment codes; while it is null, no such name is matched.
        /// </summary>
        public override SyntaxBase CreateNestedSchema()
        {
            return innerSyntax;
        }

        /// <summary>
        /// Without an inner syntax no segment check is made.
        /// </summary>
        public override void ValidateSegment(EdiLoop loop)
        {
            if (innerSyntax != null)
            {
                innerSyntax.ValidateSegment(loop);
            }
        }

        /// <summary>
        /// The counter is not used. The text goes through ReadNode with no token array, so the
        /// result is null unless a committed state left a loop behind.
        /// </summary>
        public override EdiLoop ParseSegment(Counter counter, string text)
        {
            return ReadNode(text, null);
        }

        public override string BuildHeaderString()
        {
            return "";
        }

        /// <summary>
        /// Each Write* override lets the inner syntax write first and then renames the loop to one
        /// of this document's structural codes, so that name replaces any name the inner syntax
        /// set.
        /// </summary>
        public override void WriteStartSegment(EdiLoop loop)
        {
            if (innerSyntax != null)
            {
                innerSyntax.WriteStartSegment(loop);
            }
            loop.SetName(FirstSegmentCode());
        }

        public override void WriteEndSegment(EdiLoop loop)
        {
            if (innerSyntax != null)
            {
                innerSyntax.WriteEndSegment(loop);
            }
            loop.SetName(SecondSegmentCode());
        }

        public override void WriteSegmentHeader(EdiReader reader, string code, EdiLoop loop)
        {
            if (innerSyntax != null)
            {
                innerSyntax.WriteSegmentHeader(reader, code, loop);
            }
            // Uses base.ThirdSegmentCode() because ThirdSegmentCode in this class is hidden and
            // returns delimitersApplied.
            loop.SetName(base.ThirdSegmentCode());
        }

        /// <summary>
        /// No control-number check is made here, and the call is not passed on to innerSyntax.
        /// </summary>
        public override void ValidateControlNumber(EdiLoop loop)
        {
        }

        public override void WriteEndingSegment(EdiLoop start, EdiLoop end, int count)
        {
            if (innerSyntax != null)
            {
                innerSyntax.WriteEndingSegment(start, end, count);
            }
            end.SetName(SixthSegmentCode());
        }

        public override void WriteClosingSegment(EdiLoop start, EdiLoop end, int count)
        {
            if (innerSyntax != null)
            {
                innerSyntax.WriteClosingSegment(start, end, count);
            }
            end.SetName(base.GetPath());
        }

        public override void WriteSegmentBody(EdiReader reader, EdiLoop start, EdiLoop end, int count)
        {
            if (innerSyntax != null)
            {
                innerSyntax.WriteSegmentBody(reader, start, end, count);
            }
            end.SetName(FourthSegmentCode());
        }

        /// <summary>
        /// Restores every writing flag and builds a new tokenizer bound to this document.
        /// innerSyntax, the parse-state tree and any tag names set by SetTagNames are left
        /// unchanged.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            delimitersApplied = false;
            strict = true;
            expanded = true;
            escaped = false;
            needFunctionalGroupsHeader = true;
            needTransactionSetsHeader = true;
            needSegmentsHeader = true;
            emitComposites = true;
            tokenizer = new EdiTokenizer(this, new object());
            tokenizer.bbb(true);
            tokenizer.bbu(false);
        }

        /// <summary>
        /// Kinds 0, 7, 1, 3, 4 and 5 each build a different inner syntax, and any other kind clears
        /// it. Only kind 0 receives strict and expanded, read at this moment. Only kinds 0 and 1
        /// inherit the lenient flag.
        /// </summary>
        public void CreateInnerNode(int kind)
        {
            if (kind == 0)
            {
                EdiInterchangeNode interchange = new EdiInterchangeNode(strict);
                innerSyntax = interchange;
                innerSyntax.SetLenient(IsLenient());
                interchange.p(false);
                interchange.F(expanded);
            }
            else if (kind == 7)
            {
                innerSyntax = new DxsSyntax();
            }
            else if (kind == 1)
            {
                innerSyntax = new EdifactSyntax();
                innerSyntax.SetLenient(IsLenient());
            }
            else if (kind == 3)
            {
                innerSyntax = new EdiLoopNode();
            }
            else if (kind == 4)
            {
                innerSyntax = new EdiGroupNode();
            }
            else if (kind == 5)
            {
                innerSyntax = new Hl7MessageParser();
            }
            else
            {
                innerSyntax = null;
            }
        }

        public EdiLoop ReadNode(string text, string[] token)
        {
            EdiLoop node = null;
            // Cleared first so that token[0] reports only a token given to SetToken during this
            // call, or null if there was none.
            lastToken = null;
            tokenizer.bbk(text);
            if (token != null && token.Length > 0)
            {
                token[0] = lastToken;
            }
            // The pending loop is taken from currentState and then cleared, so each finished loop
            // is returned once. When no loop is waiting, the result is null.
            if (currentState.Node != null)
            {
                node = currentState.Node;
                currentState.Node = null;
            }
            return node;
        }

        /// <summary>
        /// Handles three cases. Closing names (fifth and sixth codes) end the open parts and re-arm
        /// list headers. The fourth code does the same for segments. Every other name opens an
        /// entry and writes its fields. The flags carry state from one call to the next, so the
        /// output depends on loops being passed in the order they occur.
        /// </summary>
        public void WriteNode(EdiLoop loop, bool includeAll, bool resolveCodes, StringBuilder output, IEdiWriter writer)
        {
            string name = loop.GetName();
            EdiNodeValue definition = loop.GetDefinition();
            if (IsSixthSegmentCode(name) || IsFifthSegmentCode(name))
            {
                if (IsFifthSegmentCode(name))
                {
                    if (!innerSegmentOpen)
                    {
                        writer.Wf();
                    }
                    writer.WS();
                    needSegmentsHeader = true;
                }
                // A closing group re-arms only the segments header. A closing interchange also
                // re-arms the group and transaction-set headers, so the next interchange opens new
                // lists.
                if (IsSixthSegmentCode(name))
                {
                    if (!innerSegmentOpen)
                    {
                        writer.Wf();
                    }
                    writer.WS();
                    needFunctionalGroupsHeader = true;
                    needTransactionSetsHeader = true;
                    needSegmentsHeader = true;
                }
                output.Append(writer.m(true));
            }
            else if (IsFourthSegmentCode(name))
            {
                needSegmentsHeader = true;
                if (!innerSegmentOpen)
                {
                    writer.Wf();
                }
                writer.WS();
                output.Append(writer.m(true));
            }
            else
            {
                // An interchange start writes a meta block whose TypeTag is the loop name,
                // followed by the delimiter text.
                if (IsFirstSegmentCode(name))
                {
                    innerSegmentOpen = false;
                    writer.WW();
                    writer.Wb();
                    writer.z(MetaTag);
                    writer.Wb();
                    writer.T(TypeTag, name, 2);
                    WriteDelimiters(writer);
                }
                else if (IsSecondSegmentCode(name))
                {
                    // needSegmentsHeader is false when a segments list has been opened since the
                    // last boundary; in that case Wf is called before the group starts.
                    if (!needSegmentsHeader)
                    {
                        writer.Wf();
                    }
                    // Every group start re-arms the transaction-set header. Only the first group
                    // after a reset or an interchange end writes FunctionalGroupTag.
                    needTransactionSetsHeader = true;
                    if (needFunctionalGroupsHeader)
                    {
                        writer.z(FunctionalGroupTag);
                        writer.Wq();
                    }
                    needFunctionalGroupsHeader = false;
                    writer.Wb();
                    writer.z(MetaTag);
                    writer.Wb();
                    writer.T(TypeTag, name, 2);
                }
                else if (IsThirdSegmentCode(name))
                {
                    // Only the first transaction set in a group writes TransactionSetTag; the flag
                    // comes back with the next group start.
                    needSegmentsHeader = true;
                    if (needTransactionSetsHeader)
                    {
                        writer.z(TransactionSetTag);
                        writer.Wq();
                    }
                    needTransactionSetsHeader = false;
                    writer.Wb();
                    writer.z(MetaTag);
                    writer.Wb();
                    writer.T(TypeTag, name, 2);
                }
                else
                {
                    // Plain segments open the segments list once. A segment whose name is a
                    // structural code of the inner syntax is instead written under its own name
                    // and sets innerSegmentOpen.
                    if (!IsInnerSegmentCode(name))
                    {
                        if (needSegmentsHeader)
                        {
                            writer.z(SegmentTag);
                            writer.Wq();
                        }
                        needSegmentsHeader = false;
                        writer.Wb();
                        writer.T(TypeTag, "Segment", 2);
                        writer.T(NameTag, name, 2);
                    }
                    else
                    {
                        innerSegmentOpen = true;
                        writer.Wf();
                        writer.z(name);
                        writer.Wb();
                        writer.T(TypeTag, "Segment", 2);
                    }
                    // Only these two segment kinds get a description, and only when a definition
                    // exists and emitComposites is on. The definition is cast to SchemaNode2.
                    if (definition != null && emitComposites)
                    {
                        WriteDescription(((SchemaNode2)definition).GetPath(), output, writer);
                    }
                }

                // Shared across all fields of this loop, so the field writers can tell when a
                // field has the same name as the one written just before it.
                string[] previousName = new string[1];
                // includeAll chooses between GetSegmentCount and GetLastNonEmptyIndex for the
                // number of fields. It likewise chooses between GetExtraRepetitions and
                // GetTrimmedCount for the number of repetitions.
                int count = includeAll ? loop.GetSegmentCount() : loop.GetLastNonEmptyIndex();
                for (int i = 0; i < count; i++)
                {
                    RepeatingFieldState field = loop.GetSegment(i);
                    int repetitions = includeAll ? field.GetExtraRepetitions() : field.GetTrimmedCount();
                    if (field.HasComplexContent())
                    {
                        // With more than one repetition, the field name is written once and each
                        // repetition follows with its index and inArray true. With zero or one
                        // repetition the field is still written once, with index -1, so the
                        // current repetition is kept.
                        if (repetitions > 1)
                        {
                            field.SetNilled(escaped);
                            string fieldName = EdiHelpers.ToIdentifier(field.ResolveValue());
                            writer.z(fieldName);
                            writer.Wq();
                            for (int r = 0; r < repetitions; r++)
                            {
                                WriteCompositeField(output, field, r, previousName, includeAll, resolveCodes, true, writer);
                            }
                            writer.Wf();
                        }
                        else
                        {
                            WriteCompositeField(output, field, -1, previousName, includeAll, resolveCodes, false, writer);
                        }
                    }
                    else
                    {
                        if (repetitions > 1)
                        {
                            field.SetNilled(escaped);
                            string fieldName = EdiHelpers.ToIdentifier(field.ResolveValue());
                            writer.z(fieldName);
                            writer.Wq();
                            for (int r = 0; r < repetitions; r++)
                            {
                                WriteSimpleField(output, field, r, previousName, resolveCodes, true, writer);
                            }
                            writer.Wf();
                        }
                        else
                        {
                            WriteSimpleField(output, field, -1, previousName, resolveCodes, false, writer);
                        }
                    }
                }
                writer.WS();
                // Within this class, text reaches output only through writer.m(true) at the end of
                // WriteNode's branches. The field writers receive output but only call the writer.
                output.Append(writer.m(true));
            }
        }

        /// <summary>
        /// Stores the six structural names in order: the three openings, then their closings in
        /// reverse. X12ParseState names the closing loops it builds with the same strings.
        /// </summary>
        private void InitSegmentCodes()
        {
            string[] codes = new string[6];
            codes[0] = "Interchange";
            codes[1] = "FunctionalGroup";
            codes[2] = "TransactionSet";
            codes[3] = "/TransactionSet";
            codes[4] = "/FunctionalGroup";
            codes[5] = "/Interchange";
            segmentCodes = codes;
        }

        /// <summary>
        /// Returns true when the inner syntax counts the name as its fourth, fifth or sixth segment
        /// code, and false when there is no inner syntax.
        /// </summary>
        private bool IsInnerSegmentCode(string code)
        {
            if (innerSyntax != null)
            {
                return innerSyntax.IsSixthSegmentCode(code) || innerSyntax.IsFifthSegmentCode(code) || innerSyntax.IsFourthSegmentCode(code);
            }
            return false;
        }

        /// <summary>
        /// Null and empty descriptions are skipped; the output argument is not used.
        /// </summary>
        private void WriteDescription(string description, StringBuilder output, IEdiWriter writer)
        {
            if (description != null && description.Length > 0)
            {
                writer.T(DescTag, description, 2);
            }
        }

        /// <summary>
        /// Writes one composite field, or one repetition of it when index is not -1, as an entry
        /// typed Composite. It holds one sub-entry per element and one more level for elements
        /// whose schema IsComposite().
        /// </summary>
        private void WriteCompositeField(StringBuilder output, RepeatingFieldState field, int index, string[] previousName, bool includeAll, bool resolveCodes, bool inArray, IEdiWriter writer)
        {
            SchemaNode3 particle = field.GetParticle();
            StringBuilder value = null;
            StringBuilder subValue = null;
            field.SetNilled(escaped);
            string fieldName = EdiHelpers.ToIdentifier(field.ResolveValue());
            if (!inArray)
            {
                writer.z(fieldName);
            }
            writer.Wb();
            writer.T(TypeTag, "Composite", 2);
            // When the name equals the previous field's name, the only entry (index -1) or the
            // first array item (index 0) gets repeat=false. For example, two single fields both
            // named X in a row: the second one writes repeat=false.
            if (!EdiHelpers.AreEqual(previousName[0], fieldName))
            {
                previousName[0] = fieldName;
            }
            else if (index == -1 || index == 0)
            {
                writer.T("repeat", "false", 2);
            }
            if (particle != null && emitComposites)
            {
                WriteDescription(particle.GetDescription(), output, writer);
            }
            // The elements below are read after SetCurrentIndex, so they come from repetition
            // index. The name and description above were taken before this call.
            if (index != -1)
            {
                field.SetCurrentIndex(index);
            }
            int count = includeAll ? field.GetGroupCount() : field.CountFilled();
            for (int i = 0; i < count; i++)
            {
                EdiElement2 element = field.GetItemAt(i);
                element.SetUseDefault(escaped);
                string elementName = EdiHelpers.ToIdentifier(element.IsEnabled());
                // An element without a usable identifier is named after the field and its 1-based
                // position. For example, the third element of field X becomes X.3, and that
                // element's second child becomes X.3.2.
                if (elementName.Length <= 0)
                {
                    elementName = fieldName + "." + (i + 1);
                }
                SchemaNode3 schema = element.GetIsDirectory();
                bool composite = schema != null && schema.IsComposite();
                writer.z(elementName);
                writer.Wb();
                if (schema != null && emitComposites)
                {
                    WriteDescription(schema.GetDescription(), output, writer);
                }
                if (composite)
                {
                    value = null;
                    writer.T(TypeTag, "Composite", 2);
                }
                if (!composite)
                {
                    value = new StringBuilder();
                    value.Append(element.GetPath());
                    // When a schema exists and either emitComposites or resolveCodes is on, a
                    // non-empty code from C writes the value immediately and nulls value so it is
                    // not written again below. Either way the value text is written once.
                    if (schema != null && (emitComposites || resolveCodes))
                    {
                        string code = ((SimpleNode)schema).C(element.GetPath());
                        if (!EdiHelpers.IsEmpty(code))
                        {
                            writer.T(ValueTag, value.ToString(), 2);
                            value = null;
                        }
                    }
                }
                else
                {
                    // includeAll again chooses between the full child count and GetTrimmedCount.
                    int childCount = includeAll ? element.GetChildCount() : element.GetTrimmedCount();
                    for (int j = 0; j < childCount; j++)
                    {
                        EdiElement2 child = element.FindChild(j);
                        child.SetUseDefault(escaped);
                        string childName = EdiHelpers.ToIdentifier(child.IsEnabled());
                        if (childName.Length <= 0)
                        {
                            childName = elementName + "." + (j + 1);
                        }
                        SimpleNode childSchema = (SimpleNode)child.GetIsDirectory();
                        writer.z(childName);
                        writer.Wb();
                        if (childSchema != null && emitComposites)
                        {
                            WriteDescription(childSchema.GetDescription(), output, writer);
                        }
                        subValue = new StringBuilder();
                        subValue.Append(child.GetPath());
                        if (childSchema != null && (emitComposites || resolveCodes))
                        {
                            string childCode = childSchema.C(child.GetPath());
                            if (!EdiHelpers.IsEmpty(childCode))
                            {
                                writer.T(ValueTag, subValue.ToString(), 2);
                                subValue = null;
                            }
                        }
                        if (subValue != null)
                        {
                            writer.T(ValueTag, subValue.ToString(), 2);
                        }
                        writer.WS();
                    }
                }
                if (value != null)
                {
                    writer.T(ValueTag, value.ToString(), 2);
                }
                writer.WS();
            }
            writer.WS();
        }

        /// <summary>
        /// Unlike the composite writer, this one calls SetCurrentIndex first, so the schema, name
        /// and value all come from the chosen repetition. An index of -1 keeps the current one.
        /// </summary>
        private void WriteSimpleField(StringBuilder output, RepeatingFieldState field, int index, string[] previousName, bool resolveCodes, bool inArray, IEdiWriter writer)
        {
            if (index != -1)
            {
                field.SetCurrentIndex(index);
            }
            SimpleNode schema = (SimpleNode)field.GetParticle();
            field.SetNilled(escaped);
            string fieldName = EdiHelpers.ToIdentifier(field.ResolveValue());
            if (!inArray)
            {
                writer.z(fieldName);
            }
            writer.Wb();
            if (!fieldName.Equals(previousName[0]))
            {
                previousName[0] = fieldName;
            }
            else if (index == -1 || index == 0)
            {
                writer.T("repeat", "false", 2);
            }
            if (schema != null && emitComposites)
            {
                WriteDescription(schema.GetDescription(), output, writer);
            }
            StringBuilder value = new StringBuilder();
            value.Append(field.GetValueText());
            // An empty value is written as null, with 5 as the last argument, when the schema
            // exists, its GetPath() is true and n() is above zero. Otherwise it is written as an
            // empty string with 2.
            if (value.Length <= 0)
            {
                if (schema != null && schema.GetPath() && schema.n() > 0)
                {
                    writer.T(ValueTag, null, 5);
                }
                else
                {
                    writer.T(ValueTag, "", 2);
                }
                writer.WS();
            }
            else
            {
                // The code lookup is skipped when the schema reports IsComposite(), and also when
                // there is no schema.
                if (schema != null && (emitComposites || resolveCodes) && !schema.IsComposite())
                {
                    string code = schema.C(field.GetValueText());
                    if (!EdiHelpers.IsEmpty(code))
                    {
                        writer.T(ValueTag, value.ToString(), 2);
                        value = null;
                    }
                }
                if (value != null)
                {
                    writer.T(ValueTag, value.ToString(), 2);
                }
                writer.WS();
            }
        }

        /// <summary>
        /// Writes five characters in fixed order: component separator, element separator, '.',
        /// release character, repetition separator. The segment terminator follows only when it is
        /// not '\0'. For example, ':' , '+', release '?', repetition '*' and terminator '~' give
        /// ":+.?*~". The release character becomes a space when the inner syntax reports version 0
        /// or 7.
        /// </summary>
        private void WriteDelimiters(IEdiWriter writer)
        {
            DelimiterSet delimiters = GetDelimiters();
            if (delimiters != null && !delimiters.IsUnset())
            {
                // With no inner syntax chosen yet, the release character is written as it is.
                char release = innerSyntax != null && (innerSyntax.GetSyntaxVersion() == 0 || innerSyntax.GetSyntaxVersion() == 7) ? ' ' : delimiters.GetReleaseCharacter();
                char repetition = delimiters.GetRepetitionSeparator();
                if (repetition == '\0')
                {
                    repetition = ' ';
                }
                object[] parts = new object[5];
                parts[0] = delimiters.GetComponentSeparator();
                parts[1] = delimiters.GetElementSeparator();
                parts[2] = '.';
                parts[3] = release;
                parts[4] = repetition;
                // X12ParseState reads this text back with "UNA" in front, so even the
                // five-character form without a terminator reaches its 8-character minimum.
                string text = string.Concat(parts);
                char terminator = delimiters.GetSegmentTerminator();
                if (terminator != '\0')
                {
                    text = text + terminator;
                }
                writer.T(DelimitersTag, text, 2);
            }
        }

        /// <summary>
        /// Called as each named item opens; Advance chooses the child's kind from the current kind
        /// and this name.
        /// </summary>
        public void PushState(string name)
        {
            currentState = currentState.Advance(name);
        }

        /// <summary>
        /// The literal text "null" is stored as an empty string. A null argument throws at the
        /// Equals call.
        /// </summary>
        public void SetValue(string value)
        {
            if (value.Equals("null"))
            {
                currentState.Value = "";
            }
            else
            {
                currentState.Value = value;
            }
        }

        /// <summary>
        /// Commit returns the parent. A delimiters item (kind 4) leaves its DelimiterSet on that
        /// parent, so it is applied here straight away, recorded in delimitersApplied and cleared
        /// so it is applied only once. The name argument is not compared with the state being
        /// closed.
        /// </summary>
        public void PopState(string name)
        {
            currentState = currentState.Commit();
            if (currentState.Delimiters != null)
            {
                SetDelimiters(currentState.Delimiters);
                delimitersApplied = true;
                currentState.Delimiters = null;
            }
        }

        /// <summary>
        /// Only the token text is kept; the kind is ignored.
        /// </summary>
        public void SetToken(int kind, string token)
        {
            lastToken = token;
        }

        public void OnMarker(string marker)
        {
        }

        public void OnEnd()
        {
        }

        /// <summary>
        /// Runs the parameterless reset, so innerSyntax and the parse-state tree are kept.
        /// </summary>
        public void Restart()
        {
            ResetState();
        }
    }
}
