/*
 * Converts between EDI segments and a tagged tree form in both directions. WriteDocument walks a
 * segment's elements, composites and components and emits them through IEdiOutput under meta,
 * functional group, transaction set and segment keys, and uses pending flags to know when a list
 * key must be started or ended. In the other direction, TakeOutput hands text to a lexer built
 * over this writer, while AdvanceState, SetStateValue and FinishState move an EdiNodeBuilder chain
 * whose finished node TakeOutput then collects. Most handler overrides forward to an inner handler
 * chosen by SelectHandler, and fall back to the base class or an empty result when none is set.
 */
using System;
using System.Text;

namespace NetSuiteConnector {
    internal sealed class EdiXmlWriter : EdiHandlerBase, IEdiWriter 
    {
        /// <summary>
        /// EdiNodeBuilder reads these fields directly and WriteDocument writes them, so a change
        /// applies to both directions.
        /// </summary>
        public string TransactionSetsTag = "transactionsets";
        public string FunctionalGroupsTag = "functionalgroups";
        public string SegmentsTag = "segments";
        public string MetaTag = "meta";
        public string TypeTag = "type";
        public string DescTag = "desc";
        public string ValueTag = "value";
        public string NameTag = "name";
        public string DelimitersTag = "delimiters";
        
        /// <summary>
        /// Only the six per-object tags get the prefix, and the three list tags keep their names. A
        /// prefix longer than one character is first passed through EdiText.i.
        /// </summary>
        public void SetTagsFromPrefix(string prefix) 
        {
            if (prefix.Length > 1)
            {
                prefix = EdiText.i(prefix, 0, 1);
            }
            MetaTag = prefix + "meta";
            TypeTag = prefix + "type";
            DescTag = prefix + "desc";
            ValueTag = prefix + "value";
            NameTag = prefix + "name";
            DelimitersTag = prefix + "delimiters";
        }
        private EdiLexer lexer = null;
        /// <summary>
        /// Filled by SetLookupKey while TakeOutput lexes, and copied out by TakeOutput.
        /// </summary>
        private string lookupKey = "";
        /// <summary>
        /// Pending flags: true means the next matching segment must first write the list key
        /// (FunctionalGroupsTag, TransactionSetsTag or SegmentsTag) and call ob(). The flag then
        /// stays false until a closing branch or a parent segment sets it back.
        /// </summary>
        private bool groupsArrayPending = true;
        private bool transactionSetsArrayPending = true;
        private bool segmentsArrayPending = true;
        private bool emitComposites = true;
        /// <summary>
        /// Set once an envelope segment was written inline. While it is true the closing branches
        /// skip their oG() call, and the next segment that matches base.N clears it.
        /// </summary>
        private bool envelopeSegmentsInline = false;
        /// <summary>
        /// The root builder is fixed. currentBuilder moves down with AdvanceState and back up with
        /// FinishState.
        /// </summary>
        private EdiNodeBuilder rootBuilder = null;
        private EdiNodeBuilder currentBuilder = null;
        
        /// <summary>
        /// ResetState(false) leaves strictValidation false, but the lines after it set it back to
        /// true, so a new writer starts strict, with complete false and no inner handler.
        /// </summary>
        public EdiXmlWriter() 
        {
            InitializeEnvelopeNames();
            ResetState(false);
            complete = false;
            strictValidation = true;
            escapeOutput = false;
            rootBuilder = new EdiNodeBuilder();
            // Attaching the root to itself makes its own pool the one that every builder shares.
            rootBuilder.Attach(rootBuilder, this);
            currentBuilder = rootBuilder;
        }
        
        /// <summary>
        /// Resets the base through kDI and the flags, which also replaces the lexer, drops the
        /// inner handler, and then applies strict. SelectHandler must be called again to have an
        /// inner handler.
        /// </summary>
        public void ResetState(bool strict) 
        {
            base.kDI();
            ResetFlags();
            innerHandler = null;
            strictValidation = strict;
            preserveValues = true;
            escapeOutput = false;
        }
        
        public void SetStrictValidation(bool value) 
        {
            strictValidation = value;
        }
        
        public void SetPreserveValues(bool value) 
        {
            preserveValues = value;
        }
        
        /// <summary>
        /// Returns early when value already equals C(), so the inner handler only hears of changes.
        /// </summary>
        public override void ApplyFlag(bool value) 
        {
            if (value == C())
            {
                return;
            }
            base.ApplyFlag(value);
            if (innerHandler != null)
            {
                innerHandler.ApplyFlag(value);
            }
        }
        
        public void SetEscapeOutput(bool value) 
        {
            escapeOutput = value;
        }
        
        public void SetEmitComposites(bool value) 
        {
            emitComposites = value;
        }
        
        public bool IsComplete() 
        {
            return complete;
        }
        
        public void SetSubelement(string separator) 
        {
            // Only an inner handler of kind 1, the EdiSubelementHandler that SelectHandler case 1
            // creates, takes the separator. Otherwise this does nothing and GetSubelement returns
            // "1".
            if (innerHandler != null && innerHandler.GetNodeKind() == 1)
            {
                EdiSubelementHandler handler = (EdiSubelementHandler)innerHandler;
                handler.p(separator);
            }
        }
        
        public string GetSubelement() 
        {
            if (innerHandler != null && innerHandler.GetNodeKind() == 1)
            {
                EdiSubelementHandler handler = (EdiSubelementHandler)innerHandler;
                return handler.C();
            }
            return "1";
        }
        
        public override int GetNodeKind() 
        {
            return 6;
        }
        
        /// <summary>
        /// Changes the given set in place through five of its setters, each given '\0'.
        /// </summary>
        public override void ClearDelimiters(EdiDelimiterSet delimiters) 
        {
            delimiters.p('\0');
            delimiters.s('\0');
            delimiters.r('\0');
            delimiters.M('\0');
            delimiters.f('\0');
        }
        
        public override string ReadHeader(EdiNode node) 
        {
            // The Read methods defer to the inner handler, and without one they return "" or the
            // base value.
            return innerHandler != null ? innerHandler.ReadHeader(node) : "";
        }
        
        public override string ReadTrailer(EdiNode node) 
        {
            return innerHandler != null ? innerHandler.ReadTrailer(node) : "";
        }
        
        public override string ReadBody(EdiNode node) 
        {
            return innerHandler != null ? innerHandler.ReadBody(node) : "";
        }
        
        public override string ReadFooter(EdiNode node) 
        {
            return innerHandler != null ? innerHandler.ReadFooter(node) : "";
        }
        
        public override string ReadName() 
        {
            return innerHandler != null ? innerHandler.ReadName() : base.ReadName();
        }
        
        protected internal override void WriteName(string name) 
        {
            if (innerHandler != null)
            {
                innerHandler.WriteName(name);
            }
            base.WriteName(name);
        }
        
        public override CompositeElement FindChild(string name) 
        {
            return innerHandler != null ? innerHandler.FindChild(name) : null;
        }
        
        public override string ReadText(EdiNode node) 
        {
            return innerHandler != null ? innerHandler.ReadText(node) : base.ReadText(node);
        }
        
        public override bool HasContent() 
        {
            return innerHandler != null ? innerHandler.HasContent() : base.HasContent();
        }
        
        public override EdiHandlerBase GetInner() 
        {
            return innerHandler;
        }
        
        public override void ReadDetails(EdiNode node) 
        {
            if (innerHandler != null)
            {
                innerHandler.ReadDetails(node);
            }
        }
        
        public override EdiNode CreateNode(IntPair position, string text) 
        {
            // The position is not used. Text goes through TakeOutput without a key array, so any
            // looked-up key is dropped.
            return TakeOutput(text, null);
        }
        
        public override string ReadKey() 
        {
            return "";
        }
        
        public override void AppendMeta(EdiNode node) 
        {
            // Each Append method lets the inner handler add its part first, then appends this
            // writer's own value to the same node.
            if (innerHandler != null)
            {
                innerHandler.AppendMeta(node);
            }
            node.i(w());
        }
        
        public override void AppendTypeName(EdiNode node) 
        {
            if (innerHandler != null)
            {
                innerHandler.AppendTypeName(node);
            }
            node.i(b());
        }
        
        public override void AppendGroup(EdiSourceReader reader, string name, EdiNode node) 
        {
            if (innerHandler != null)
            {
                innerHandler.AppendGroup(reader, name, node);
            }
            node.i(G());
        }
        
        public override void ResetOutput(EdiNode node) 
        {
        }
        
        public override void AppendHeaderFields(EdiNode source, EdiNode target, int count) 
        {
            if (innerHandler != null)
            {
                innerHandler.AppendHeaderFields(source, target, count);
            }
            target.i(J());
        }
        
        public override void AppendFooterFields(EdiNode source, EdiNode target, int count) 
        {
            if (innerHandler != null)
            {
                innerHandler.AppendFooterFields(source, target, count);
            }
            target.i(y());
        }
        
        public override void AppendComposite(EdiSourceReader reader, EdiNode source, EdiNode target, int count) 
        {
            if (innerHandler != null)
            {
                innerHandler.AppendComposite(reader, source, target, count);
            }
            target.i(u());
        }
        
        public override void ResetFlags() 
        {
            // Besides the base reset, this sets every pending flag back to true and builds a new
            // lexer each time, so text that is partly lexed is discarded. The builder chain is
            // left as it is.
            base.ResetFlags();
            complete = false;
            strictValidation = true;
            preserveValues = true;
            escapeOutput = false;
            groupsArrayPending = true;
            transactionSetsArrayPending = true;
            segmentsArrayPending = true;
            emitComposites = true;
            lexer = new EdiLexer(this, new object());
            lexer.T(true);
            lexer.G(false);
        }
        
        public void SelectHandler(int kind) 
        {
            // Kind 0 copies strictValidation and preserveValues when it is created, so set them
            // before this call. Kinds 0 and 1 also receive C(). Any kind not listed, such as 2 or
            // 6, leaves no inner handler.
            switch (kind)
            {
                case 0:
                    EdiInterchangeHandler interchange = new EdiInterchangeHandler(strictValidation);
                    innerHandler = interchange;
                    interchange.ApplyFlag(C());
                    interchange.kmq(false);
                    interchange.kmg(preserveValues);
                    break;
                case 7:
                    innerHandler = new EdiNoneHandler();
                    break;
                case 1:
                    innerHandler = new EdiSubelementHandler();
                    innerHandler.ApplyFlag(C());
                    break;
                case 3:
                    innerHandler = new EdiLoopHandler();
                    break;
                case 4:
                    innerHandler = new EdiPlainHandler();
                    break;
                case 5:
                    innerHandler = new EdiValueHandler();
                    break;
                default:
                    innerHandler = null;
                    break;
            }
        }
        
        public EdiNode TakeOutput(string text, string[] keys) 
        {
            // lookupKey is cleared before lexing, so keys[0] gets null unless SetLookupKey runs
            // during this call. The node is taken from currentBuilder and cleared, so each node is
            // returned only once. Null means the text finished no node.
            EdiNode result = null;
            lookupKey = null;
            lexer.Wl(text);
            if (keys != null && keys.Length > 0)
            {
                keys[0] = lookupKey;
            }
            if (currentBuilder.Result != null)
            {
                result = currentBuilder.Result;
                currentBuilder.Result = null;
            }
            return result;
        }
        
        /// <summary>
        /// Writes one segment and appends the output's text to builder. Opening branches leave
        /// their object open for later segments. Closing branches write only closings and return
        /// without any elements.
        /// </summary>
        public void WriteDocument(EdiNode segment, bool allElements, bool validate, StringBuilder builder, IEdiOutput output) 
        {
            string name = segment.x();
            CompositeElement schema = segment.N();
            // Closing names (G is the interchange trailer, b the functional group trailer). An end
            // of interchange resets all three pending flags, so a following interchange starts its
            // arrays again. An end of functional group resets only the segments flag.
            if (base.G(name) || b(name))
            {
                if (b(name))
                {
                    if (!envelopeSegmentsInline)
                    {
                        output.oG();
                    }
                    // The first close ends the open transaction sets array, unless an inline
                    // envelope segment already ended it. This one closes the enclosing object.
                    output.ow();
                    segmentsArrayPending = true;
                }
                if (base.G(name))
                {
                    if (!envelopeSegmentsInline)
                    {
                        output.oG();
                    }
                    output.ow();
                    groupsArrayPending = true;
                    transactionSetsArrayPending = true;
                    segmentsArrayPending = true;
                }
                builder.Append(output.N(true));
                return;
            }
            if (w(name))
            {
                // After this branch the next ordinary segment must start a new segments list.
                segmentsArrayPending = true;
                if (!envelopeSegmentsInline)
                {
                    output.oG();
                }
                output.ow();
                builder.Append(output.N(true));
                return;
            }
            if (base.N(name))
            {
                // Calls oN, writes a meta entry with the type, adds the delimiters, and clears
                // envelopeSegmentsInline.
                envelopeSegmentsInline = false;
                output.oN();
                output.oC();
                output.uj(MetaTag);
                output.oC();
                output.e(TypeTag, name, 2);
                WriteDelimiters(output);
            }
            else if (H(name))
            {
                // If a segments list was started (flag false), oG() runs first. The groups key is
                // written once until a closing branch resets the flag, and this group's
                // transaction sets list is marked pending.
                if (!segmentsArrayPending)
                {
                    output.oG();
                }
                transactionSetsArrayPending = true;
                if (groupsArrayPending)
                {
                    output.uj(FunctionalGroupsTag);
                    output.ob();
                }
                groupsArrayPending = false;
                output.oC();
                output.uj(MetaTag);
                output.oC();
                output.e(TypeTag, name, 2);
            }
            else if (C(name))
            {
                // The transaction sets key is written once per group, and the segments list is
                // marked pending for this set.
                segmentsArrayPending = true;
                if (transactionSetsArrayPending)
                {
                    output.uj(TransactionSetsTag);
                    output.ob();
                }
                transactionSetsArrayPending = false;
                output.oC();
                output.uj(MetaTag);
                output.oC();
                output.e(TypeTag, name, 2);
            }
            else
            {
                // Ordinary segments go into the segments list as objects typed Segment, with a
                // name. A segment that the inner handler reports through G, b or w is written
                // under its own name after an oG() call, and sets envelopeSegmentsInline.
                if (!IsEnvelopeSegment(name))
                {
                    if (segmentsArrayPending)
                    {
                        output.uj(SegmentsTag);
                        output.ob();
                    }
                    segmentsArrayPending = false;
                    output.oC();
                    output.e(TypeTag, "Segment", 2);
                    output.e(NameTag, name, 2);
                }
                else
                {
                    envelopeSegmentsInline = true;
                    output.oG();
                    output.uj(name);
                    output.oC();
                    output.e(TypeTag, "Segment", 2);
                }
                if (schema != null && emitComposites)
                {
                    WriteDescription(schema.O(), builder, output);
                }
            }
            // Shared by the helper calls for this segment so that consecutive elements with the
            // same name are detected. It starts as null for each segment.
            string[] lastName = new string[1];
            // allElements selects the V() and r() counts in place of s() and Q().
            int elementCount = allElements ? segment.V() : segment.s();
            for (int index = 0; index < elementCount; index++)
            {
                EdiElement element = segment.J(index);
                int repeats = allElements ? element.r() : element.Q();
                // An element with more than one repetition is written as one named list whose
                // items are written with inArray true, so the helpers don't write the name again.
                // Repetition index -1 means a single element that is not in a list.
                if (repeats > 1)
                {
                    element.J(escapeOutput);
                    string elementName = EdiNameHelper.p(element.d());
                    output.uj(elementName);
                    output.ob();
                    for (int repeat = 0; repeat < repeats; repeat++)
                    {
                        if (element.K())
                        {
                            WriteCompositeElement(builder, element, repeat, lastName, allElements, validate, true, output);
                        }
                        else
                        {
                            WriteSimpleElement(builder, element, repeat, lastName, validate, true, output);
                        }
                    }
                    output.oG();
                }
                else if (element.K())
                {
                    WriteCompositeElement(builder, element, -1, lastName, allElements, validate, false, output);
                }
                else
                {
                    WriteSimpleElement(builder, element, -1, lastName, validate, false, output);
                }
            }
            output.ow();
            builder.Append(output.N(true));
        }
        
        private void InitializeEnvelopeNames() 
        {
            base.h = new string[]
            {
                "Interchange",
                "FunctionalGroup",
                "TransactionSet",
                "/TransactionSet",
                "/FunctionalGroup",
                "/Interchange"
            };
        }
        
        private bool IsEnvelopeSegment(string name) 
        {
            if (innerHandler == null)
            {
                return false;
            }
            return innerHandler.G(name) || innerHandler.b(name) || innerHandler.w(name);
        }
        
        private void WriteDescription(string description, StringBuilder builder, IEdiOutput output) 
        {
            if (description != null && description.Length > 0)
            {
                output.e(DescTag, description, 2);
            }
        }
        
        /// <summary>
        /// Component names fall back to their position: the second component of element X becomes
        /// X.2, and that component's first subcomponent becomes X.2.1. A component whose schema
        /// reports IsComplex is written as a Composite of its subcomponents, and otherwise its own
        /// value is written.
        /// </summary>
        private void WriteCompositeElement(StringBuilder builder, EdiElement element, int repeat, string[] lastName, bool allElements, bool validate, bool inArray, IEdiOutput output) 
        {
            SchemaNode schema = element.w();
            StringBuilder value = null;
            StringBuilder componentValue = null;
            element.J(escapeOutput);
            string name = EdiNameHelper.p(element.d());
            if (!inArray)
            {
                output.uj(name);
            }
            output.oC();
            output.e(TypeTag, "Composite", 2);
            // A name equal to the previous element's name, compared with EdiNameHelper.d, gets
            // repeat=false on its single or first occurrence. With elements A, A, B only the
            // second A is marked, and B becomes the new lastName.
            if (!EdiNameHelper.d(lastName[0], name))
            {
                lastName[0] = name;
            }
            else if (repeat == -1 || repeat == 0)
            {
                output.e("repeat", "false", 2);
            }
            if (schema != null && emitComposites)
            {
                WriteDescription(schema.GetValue(), builder, output);
            }
            // Selects the repetition on the element before its components are read.
            if (repeat != -1)
            {
                element.p(repeat);
            }
            int componentCount = allElements ? element.dU() : element.dd();
            for (int index = 0; index < componentCount; index++)
            {
                EdiFieldInfo component = element.e(index);
                component.C(escapeOutput);
                string componentName = EdiNameHelper.p(component.u());
                if (componentName.Length == 0)
                {
                    componentName = name + "." + (index + 1);
                }
                SchemaNode componentSchema = component.s();
                bool isComposite = componentSchema != null && componentSchema.IsComplex();
                output.uj(componentName);
                output.oC();
                if (componentSchema != null && emitComposites)
                {
                    WriteDescription(componentSchema.GetValue(), builder, output);
                }
                if (isComposite)
                {
                    value = null;
                    output.e(TypeTag, "Composite", 2);
                    int subCount = allElements ? component.y() : component.p();
                    for (int subIndex = 0; subIndex < subCount; subIndex++)
                    {
                        EdiFieldInfo subComponent = component.T(subIndex);
                        subComponent.C(escapeOutput);
                        string subName = EdiNameHelper.p(subComponent.u());
                        if (subName.Length == 0)
                        {
                            subName = componentName + "." + (subIndex + 1);
                        }
                        EdiCompositeField subSchema = (EdiCompositeField)subComponent.s();
                        output.uj(subName);
                        output.oC();
                        if (subSchema != null && emitComposites)
                        {
                            WriteDescription(subSchema.GetValue(), builder, output);
                        }
                        componentValue = new StringBuilder();
                        componentValue.Append(subComponent.J());
                        // Whether or not the checked value passes EdiNameHelper.N, the original
                        // value is written exactly once: either here, which nulls componentValue,
                        // or in the check below.
                        if (subSchema != null && (emitComposites || validate))
                        {
                            string checkedValue = subSchema.d(subComponent.J());
                            if (!EdiNameHelper.N(checkedValue))
                            {
                                output.e(ValueTag, componentValue.ToString(), 2);
                                componentValue = null;
                            }
                        }
                        if (componentValue != null)
                        {
                            output.e(ValueTag, componentValue.ToString(), 2);
                        }
                        output.ow();
                    }
                }
                else
                {
                    value = new StringBuilder();
                    value.Append(component.J());
                    if (componentSchema != null && (emitComposites || validate))
                    {
                        string checkedValue = ((EdiCompositeField)componentSchema).d(component.J());
                        if (!EdiNameHelper.N(checkedValue))
                        {
                            output.e(ValueTag, value.ToString(), 2);
                            value = null;
                        }
                    }
                }
                // Value holds a simple component's value still to be written. It is reset for a
                // complex component.
                if (value != null)
                {
                    output.e(ValueTag, value.ToString(), 2);
                }
                output.ow();
            }
            output.ow();
        }
        
        /// <summary>
        /// Same layout as a composite, but with a single value. The repetition is selected before
        /// the schema and name are read.
        /// </summary>
        private void WriteSimpleElement(StringBuilder builder, EdiElement element, int repeat, string[] lastName, bool validate, bool inArray, IEdiOutput output) 
        {
            if (repeat != -1)
            {
                element.p(repeat);
            }
            EdiCompositeField schema = (EdiCompositeField)element.w();
            element.J(escapeOutput);
            string name = EdiNameHelper.p(element.d());
            if (!inArray)
            {
                output.uj(name);
            }
            output.oC();
            // Compared with plain Equals here, whereas the composite writer uses EdiNameHelper.d.
            if (!name.Equals(lastName[0]))
            {
                lastName[0] = name;
            }
            else if (repeat == -1 || repeat == 0)
            {
                output.e("repeat", "false", 2);
            }
            if (schema != null && emitComposites)
            {
                WriteDescription(schema.GetValue(), builder, output);
            }
            StringBuilder value = new StringBuilder();
            value.Append(element.A());
            // An empty value ends the object early. It writes null with 5 when the schema is
            // optional and G() is above 0, and otherwise an empty string with 2.
            if (value.Length == 0)
            {
                if (schema != null && schema.IsOptional() && schema.G() > 0)
                {
                    output.e(ValueTag, null, 5);
                }
                else
                {
                    output.e(ValueTag, "", 2);
                }
                output.ow();
                return;
            }
            // The check is skipped for a complex schema. In every case the value is written
            // exactly once.
            if (schema != null && (emitComposites || validate) && !schema.IsComplex())
            {
                string checkedValue = schema.d(element.A());
                if (!EdiNameHelper.N(checkedValue))
                {
                    output.e(ValueTag, value.ToString(), 2);
                    value = null;
                }
            }
            if (value != null)
            {
                output.e(ValueTag, value.ToString(), 2);
            }
            output.ow();
        }
        
        /// <summary>
        /// Writes nothing when no delimiter set exists or V() reports it empty. When no inner
        /// handler is set, the writer's own kind is used.
        /// </summary>
        private void WriteDelimiters(IEdiOutput output) 
        {
            EdiDelimiterSet delimiters = base.N();
            if (delimiters == null || delimiters.V())
            {
                return;
            }
            int kind = innerHandler != null ? innerHandler.GetNodeKind() : GetNodeKind();
            // The text is at least five characters: x(), r(), '.', the release slot and the
            // repetition slot, plus y() when that is not zero. The release slot is a space for
            // kinds 0 and 7, and a zero repetition becomes a space, so the positions stay fixed.
            // Six characters meet EdiNodeBuilder's check that "UNA" plus the value read back
            // reaches eight.
            char releaseChar = kind == 0 || kind == 7 ? ' ' : delimiters.w();
            char repetitionChar = delimiters.H();
            if (repetitionChar == '\0')
            {
                repetitionChar = ' ';
            }
            string text = string.Concat(new object[] { delimiters.x(), delimiters.r(), '.', releaseChar, repetitionChar });
            char terminator = delimiters.y();
            if (terminator != '\0')
            {
                text = text + terminator;
            }
            output.e(DelimitersTag, text, 2);
        }
        
        public void AdvanceState(string name) 
        {
            // Moves down to the child builder that Advance returns for the opened name.
            currentBuilder = currentBuilder.Advance(name);
        }
        
        public void SetStateValue(string value) 
        {
            // The literal text null becomes an empty value.
            currentBuilder.Data = value.Equals("null") ? "" : value;
        }
        
        public void FinishState(string name) 
        {
            // The name is not used, and Complete returns the parent. If that completion stored
            // delimiters on it, they are applied once through kaB, complete is set, and the field
            // is cleared.
            currentBuilder = currentBuilder.Complete();
            if (currentBuilder.Delimiters != null)
            {
                kaB(currentBuilder.Delimiters);
                complete = true;
                currentBuilder.Delimiters = null;
            }
        }
        
        public void SetLookupKey(int index, string key) 
        {
            // The index is not used. The last key set during a TakeOutput call is the one
            // returned.
            lookupKey = key;
        }
        
        public void OnElementName(string name) 
        {
        }
        
        public void OnDocumentStart() 
        {
        }
        
        public void Restart() 
        {
            // Resets only the flags and the lexer. currentBuilder and any pending Result stay as
            // they are.
            ResetFlags();
        }
        /// <summary>
        /// Set only by SelectHandler and cleared by ResetState. While it is null, most overrides
        /// fall back to empty or base results.
        /// </summary>
        private EdiHandlerBase innerHandler;
        private bool strictValidation;
        private bool preserveValues;
        private bool complete;
        private bool escapeOutput;
    }
}
