/*
 * Turns EDI envelope nodes into a nested key/value layout through an IX12Output, and rebuilds
 * DocumentWriter nodes from text that uses the same keys. WriteNode writes one node at a time.
 * Three header flags and insideHandlerSegment decide when it opens the functionalgroups,
 * transactionsets and segments keys and when it closes what earlier nodes left open; each field
 * then goes through WriteComposite or WriteSimpleField. For reading, ReadResult hands text to the
 * X12XmlWriter that ResetAll builds with this writer, while PushState, SetCurrentText and PopState
 * walk a stack of X12PathState objects whose numeric states follow the key path and leave finished
 * nodes in Result. Most format queries are forwarded to the handler chosen by CreateHandler, with
 * an empty, null or base answer when none is set.
 */
#pragma warning disable
using System;
namespace QueryRewriting
{
    /// <summary>
    /// Is a DocumentFormatter in its own right but keeps an optional inner handler. Queries go to
    /// that handler first, and the Write hooks run the handler before applying this writer's own
    /// values.
    /// </summary>
    internal sealed class X12EnvelopeWriter : DocumentFormatter, IX12Writer
    {
        /// <summary>
        /// Set by CreateHandler and cleared by ResetState or by an unknown kind. While it is null,
        /// the forwarding methods answer with an empty string, null or the base result.
        /// </summary>
        private DocumentFormatter handler;
        /// <summary>
        /// Read only when CreateHandler builds kind 0, so changing it afterwards does not reach a
        /// handler that already exists.
        /// </summary>
        private bool strictMode;
        /// <summary>
        /// Like strictMode, this is copied into a kind-0 handler only at the moment it is created.
        /// </summary>
        private bool preserveWhitespace;
        /// <summary>
        /// Set by PopState once a parsed delimiters entry has been applied through EdB, and cleared
        /// by ResetAll.
        /// </summary>
        private bool completed;
        /// <summary>
        /// Passed to SetPreferAlternate on every field and to g on every element before their names
        /// are read, so it affects which stored value becomes each key.
        /// </summary>
        private bool indentOutput;
        /// <summary>
        /// Rebuilds the six per-node keys with b in front, while the three list keys keep their
        /// names. A one-character prefix is used as is: "_" gives "_meta" and "_type", and an empty
        /// string restores the defaults. A longer prefix first goes through StringHelper2.rF(b, 0,
        /// 1). A null b throws on the Length check.
        /// </summary>
        public void SetKeyPrefix(string b)
        {
            bool o = b.Length <= 1;
            if (!o)
            {
                b = StringHelper2.rF(b, 0, 1);
            }
            MetaKey = b + "meta";
            TypeKey = b + "type";
            DescKey = b + "desc";
            ValueKey = b + "value";
            NameKey = b + "name";
            DelimitersKey = b + "delimiters";
        }
        /// <summary>
        /// X12PathState compares parsed tokens against these same public fields. Writing and
        /// reading therefore agree only while both use the values of one instance.
        /// </summary>
        public string TransactionSetsKey = "transactionsets";
        public string FunctionalGroupsKey = "functionalgroups";
        public string SegmentsKey = "segments";
        public string MetaKey = "meta";
        public string TypeKey = "type";
        public string DescKey = "desc";
        public string ValueKey = "value";
        public string NameKey = "name";
        public string DelimitersKey = "delimiters";
        /// <summary>
        /// ResetAll replaces this with a new X12XmlWriter built with this writer as its first
        /// argument; ReadResult feeds it text.
        /// </summary>
        private X12XmlWriter parser = null;
        /// <summary>
        /// Filled by SetPendingName and reported through ReadResult's names array. ReadResult sets
        /// it to null before each parse.
        /// </summary>
        private string pendingName = "";
        /// <summary>
        /// Each flag is true while the matching list key must still be written before the next
        /// entry of that kind. WriteNode clears a flag after writing its key and sets it again when
        /// an enclosing level closes.
        /// </summary>
        private bool needGroupsHeader = true;
        private bool needTransactionSetsHeader = true;
        private bool needSegmentsHeader = true;
        /// <summary>
        /// When false, no descriptions are written, and the Eos value checks run only if the caller
        /// asks for validation.
        /// </summary>
        private bool emitDetails = true;
        /// <summary>
        /// True after a segment that the handler treats as an envelope tag was written under its
        /// own key. The next closing node then skips its leading Hj call, since one was already
        /// made before that segment's key.
        /// </summary>
        private bool insideHandlerSegment = false;
        /// <summary>
        /// The root owns the pool shared by every state created from it. currentState is where the
        /// next PushState advances from and where ReadResult looks for a finished node.
        /// </summary>
        private X12PathState rootState = null;
        private X12PathState currentState = null;
        /// <summary>
        /// ResetState(false) runs ResetAll, which creates the parser, and then sets strictMode to
        /// false. The line after it sets strictMode back to true, so a new writer starts strict
        /// with no handler. The root is its own root so that the pool lives on it.
        /// </summary>
        public X12EnvelopeWriter()
        {
            InitEnvelopeTags();
            ResetState(false);
            completed = false;
            strictMode = true;
            indentOutput = false;
            rootState = new X12PathState();
            rootState.Init(rootState, this);
            currentState = rootState;
        }
        /// <summary>
        /// Unlike Restart, this also drops the handler. strictMode ends up as b because it is
        /// assigned after ResetAll has set it to true.
        /// </summary>
        public void ResetState(bool b)
        {
            base.EMB();
            ResetAll();
            handler = null;
            strictMode = b;
            preserveWhitespace = true;
            indentOutput = false;
        }
        public void SetStrictMode(bool b)
        {
            strictMode = b;
        }
        public void SetPreserveWhitespace(bool b)
        {
            preserveWhitespace = b;
        }
        /// <summary>
        /// Acts only when b differs from e(). It then passes the new value to the base and to the
        /// handler so the two stay in step; CreateHandler copies the same value into kinds 0 and 1
        /// when it creates them.
        /// </summary>
        public override void SetEnabled(bool b)
        {
            if (b != e())
            {
                base.SetEnabled(b);
                if (handler != null)
                {
                    handler.SetEnabled(b);
                }
            }
        }
        public void SetIndentOutput(bool b)
        {
            indentOutput = b;
        }
        public void SetEmitDetails(bool b)
        {
            emitDetails = b;
        }
        public bool IsCompleted()
        {
            return completed;
        }
        /// <summary>
        /// Has an effect only when the handler reports kind 1, which is what CreateHandler(1)
        /// builds; that check guards the cast. Otherwise the value is dropped.
        /// </summary>
        public void SetVersionValue(string b)
        {
            if (handler != null && handler.GetHandlerKind() == 1)
            {
                EdiEnvelopeWriter envelope = (EdiEnvelopeWriter)handler;
                envelope.L(b);
            }
        }
        /// <summary>
        /// Returns "1" when there is no kind-1 handler to ask.
        /// </summary>
        public string GetVersionValue()
        {
            if (handler != null && handler.GetHandlerKind() == 1)
            {
                EdiEnvelopeWriter envelope = (EdiEnvelopeWriter)handler;
                return envelope.L();
            }
            return "1";
        }
        /// <summary>
        /// Kind 6 is not one of the kinds CreateHandler builds; its default branch leaves handler
        /// null for it.
        /// </summary>
        public override int GetHandlerKind()
        {
            return 6;
        }
        /// <summary>
        /// Ignores the current characters and calls each of the five setters on b with '\0'.
        /// </summary>
        public override void ResetDelimiters(EdiDelimiters b)
        {
            b.e('\0');
            b.w('\0');
            b.i('\0');
            b.m('\0');
            b.L('\0');
        }
        public override string GetNameOf(DocumentWriter b)
        {
            return handler != null ? handler.GetNameOf(b) : "";
        }
        public override string GetValueOf(DocumentWriter b)
        {
            return handler != null ? handler.GetValueOf(b) : "";
        }
        public override string GetTagOf(DocumentWriter b)
        {
            return handler != null ? handler.GetTagOf(b) : "";
        }
        public override string GetDescOf(DocumentWriter b)
        {
            return handler != null ? handler.GetDescOf(b) : "";
        }
        public override string GetDefaultName()
        {
            return handler != null ? handler.GetDefaultName() : base.GetDefaultName();
        }
        /// <summary>
        /// Sends the version text to the handler first and then stores it in the base as well.
        /// </summary>
        protected internal override void SetVersionText(string b)
        {
            if (handler != null)
            {
                handler.SetVersionText(b);
            }
            base.SetVersionText(b);
        }
        public override EdiSchemaGroup FindElement(string b)
        {
            return handler != null ? handler.FindElement(b) : null;
        }
        public override string GetElementValue(DocumentWriter b)
        {
            return handler != null ? handler.GetElementValue(b) : base.GetElementValue(b);
        }
        public override bool Eof()
        {
            bool b = handler != null ? handler.Eof() : base.Eof();
            return b;
        }
        public override DocumentFormatter GetHandler()
        {
            return handler;
        }
        public override void HandleNode(DocumentWriter b)
        {
            if (handler != null)
            {
                handler.HandleNode(b);
            }
        }
        /// <summary>
        /// The IntPair argument is unused, and ReadResult gets no names array, so the pending name
        /// is discarded.
        /// </summary>
        public override DocumentWriter ParseNode(IntPair b, string o)
        {
            return ReadResult(o, (string[])null);
        }
        public override string GetLabel()
        {
            return "";
        }
        /// <summary>
        /// Like the other Write hooks below, this lets the handler write first and then calls m on
        /// the node with this formatter's own value, so this call always comes last.
        /// </summary>
        public override void WriteIdentifier(DocumentWriter b)
        {
            if (handler != null)
            {
                handler.WriteIdentifier(b);
            }
            b.m(h());
        }
        public override void WriteTagInfo(DocumentWriter b)
        {
            if (handler != null)
            {
                handler.WriteTagInfo(b);
            }
            b.m(this.i());
        }
        public override void WriteValueNode(EdiComponentBase b, string o, DocumentWriter x)
        {
            if (handler != null)
            {
                handler.WriteValueNode(b, o, x);
            }
            x.m(this.L());
        }
        /// <summary>
        /// Does nothing, and unlike the other Write hooks it does not forward to the handler.
        /// </summary>
        public override void HandleEmptyEnd(DocumentWriter b)
        {
        }
        public override void WriteRepeatCount(DocumentWriter b, DocumentWriter o, int x)
        {
            if (handler != null)
            {
                handler.WriteRepeatCount(b, o, x);
            }
            o.m(base.D());
        }
        public override void WriteKeyValue(DocumentWriter b, DocumentWriter o, int x)
        {
            if (handler != null)
            {
                handler.WriteKeyValue(b, o, x);
            }
            o.m(w());
        }
        public override void WriteLoopTag(EdiComponentBase b, DocumentWriter o, DocumentWriter x, int z)
        {
            if (handler != null)
            {
                handler.WriteLoopTag(b, o, x, z);
            }
            x.m(this.S());
        }
        /// <summary>
        /// Restores every option to its default and replaces the parser. The handler,
        /// insideHandlerSegment, pendingName and the parse-state stack are left untouched.
        /// strictMode returns to true here, and ResetState then overrides it.
        /// </summary>
        public override void ResetAll()
        {
            base.ResetAll();
            completed = false;
            strictMode = true;
            preserveWhitespace = true;
            indentOutput = false;
            needGroupsHeader = true;
            needTransactionSetsHeader = true;
            needSegmentsHeader = true;
            emitDetails = true;
            parser = new X12XmlWriter(this, new object());
            parser.n(true);
            parser.U(false);
        }
        /// <summary>
        /// Replaces any previous handler. Kinds 0 and 1 receive the current enabled state, and kind
        /// 0 also takes strictMode and preserveWhitespace as they are now. Kinds 3, 4, 5 and 7 get
        /// no settings, and every other kind, 2 and 6 included, leaves handler null.
        /// </summary>
        public void CreateHandler(int kind)
        {
            switch (kind)
            {
                case 0:
                    handler = new EdiXmlWriter(strictMode);
                    handler.SetEnabled(e());
                    EdiXmlWriter xmlHandler = (EdiXmlWriter)handler;
                    xmlHandler.m(false);
                    xmlHandler.K(preserveWhitespace);
                    break;
                case 7:
                    handler = new EdiTextWriter();
                    break;
                case 1:
                    handler = new EdiEnvelopeWriter();
                    handler.SetEnabled(e());
                    break;
                case 3:
                    handler = new EdiRawWriter();
                    break;
                case 4:
                    handler = new EdiNumberWriter();
                    break;
                case 5:
                    handler = new EdiBinaryWriter();
                    break;
                default:
                    handler = null;
                    break;
            }
        }
        /// <summary>
        /// Parses text through the parser and returns the node left in the current state's Result,
        /// clearing it so the same node is never returned twice. Returns null when the text
        /// finished no node. names[0] receives the name given to SetPendingName, or null if that
        /// was not called during this parse.
        /// </summary>
        public DocumentWriter ReadResult(string text, string[] names)
        {
            DocumentWriter result = null;
            pendingName = null;
            parser.Rl(text);
            if (names != null && names.Length > 0)
            {
                names[0] = pendingName;
            }
            if (currentState.Result != null)
            {
                result = currentState.Result;
                currentState.Result = null;
            }
            return result;
        }
        /// <summary>
        /// Writes one node and appends writer.A(true) to output. Closing tags matched by F, R or T
        /// only end what earlier nodes left open and re-arm the header flags. Opening tags start a
        /// meta, group or transaction-set block, and anything else is a segment followed by its
        /// fields. useAll chooses n() and ExtraRepeats over dA() and ResetRepeatIndex for the field
        /// and repeat counts.
        /// </summary>
        public void WriteNode(DocumentWriter node, bool useAll, bool validate, System.Text.StringBuilder output, IX12Output writer)
        {
            string tag = node.R();
            EdiSchemaGroup schema = node.g();
            // When both F and R match, the close sequence runs twice and all three flags end up
            // set.
            if (this.F(tag) || R(tag))
            {
                // Closing at this level re-arms only the segments header, so the next segment
                // writes SegmentsKey again.
                if (R(tag))
                {
                    if (!insideHandlerSegment)
                    {
                        writer.Hj();
                    }
                    writer.HR();
                    needSegmentsHeader = true;
                }
                // Closing the outer level re-arms all three headers, so the next group,
                // transaction set and segment each write their list key again.
                if (this.F(tag))
                {
                    if (!insideHandlerSegment)
                    {
                        writer.Hj();
                    }
                    writer.HR();
                    needGroupsHeader = true;
                    needTransactionSetsHeader = true;
                    needSegmentsHeader = true;
                }
                output.Append(writer.A(true));
                return;
            }
            // Re-arms only the segments header, like the R branch, and likewise writes no fields.
            if (T(tag))
            {
                needSegmentsHeader = true;
                if (!insideHandlerSegment)
                {
                    writer.Hj();
                }
                writer.HR();
                output.Append(writer.A(true));
                return;
            }
            // Opening node for the top level. Its meta entry holds the type and, when delimiters
            // exist, the delimiters string; insideHandlerSegment is cleared for the new level.
            if (this.S(tag))
            {
                insideHandlerSegment = false;
                writer.HK();
                writer.HT();
                writer.CP(MetaKey);
                writer.HT();
                writer.S(TypeKey, tag, 2);
                WriteDelimiters(writer);
            }
            else if (base.K(tag))
            {
                // needSegmentsHeader is false only if a segment was written since it was last
                // re-armed, and Hj then ends that segment run before the group begins. The
                // functionalgroups key is written only for the first group after an outer close.
                if (!needSegmentsHeader)
                {
                    writer.Hj();
                }
                // A new group always needs its own transactionsets key, whatever came before it.
                needTransactionSetsHeader = true;
                if (needGroupsHeader)
                {
                    writer.CP(FunctionalGroupsKey);
                    writer.HF();
                }
                needGroupsHeader = false;
                writer.HT();
                writer.CP(MetaKey);
                writer.HT();
                writer.S(TypeKey, tag, 2);
            }
            else if (A(tag))
            {
                // A new transaction set always needs its own segments key; transactionsets is
                // written only for the first set in a group.
                needSegmentsHeader = true;
                if (needTransactionSetsHeader)
                {
                    writer.CP(TransactionSetsKey);
                    writer.HF();
                }
                needTransactionSetsHeader = false;
                writer.HT();
                writer.CP(MetaKey);
                writer.HT();
                writer.S(TypeKey, tag, 2);
            }
            else
            {
                // Plain segments share the segments list and get TypeKey "Segment" plus NameKey.
                // The key is written once per run: three segments in a row write SegmentsKey only
                // before the first.
                if (!IsHandlerEnvelopeTag(tag))
                {
                    if (needSegmentsHeader)
                    {
                        writer.CP(SegmentsKey);
                        writer.HF();
                    }
                    needSegmentsHeader = false;
                    writer.HT();
                    writer.S(TypeKey, "Segment", 2);
                    writer.S(NameKey, tag, 2);
                }
                else
                {
                    // A segment the handler accepts through F, R or T is written under its own tag
                    // after an Hj call. insideHandlerSegment then stops the next closing node from
                    // repeating that Hj.
                    insideHandlerSegment = true;
                    writer.Hj();
                    writer.CP(tag);
                    writer.HT();
                    writer.S(TypeKey, "Segment", 2);
                }
                if (schema != null && emitDetails)
                {
                    WriteDescription(schema.D(), output, writer);
                }
            }
            // One-slot array shared by every field of this node, so WriteComposite and
            // WriteSimpleField can compare each field's name with the name of the field before it.
            string[] lastName = new string[1];
            int fieldCount = useAll ? node.n() : node.dA();
            for (int index = 0; index < fieldCount; index++)
            {
                FieldCursor field = node.F(index);
                int repeats = useAll ? field.ExtraRepeats() : field.ResetRepeatIndex();
                if (field.IsComposite())
                {
                    // More than one repetition becomes a list keyed by the field's preferred
                    // value, and each entry is written with inArray true so it carries no key of
                    // its own. Zero or one repetition is written once with index -1, so
                    // SetCurrentIndex is not called.
                    if (repeats > 1)
                    {
                        field.SetPreferAlternate(indentOutput);
                        string arrayName = EdiHelper.n(field.GetPreferredValue());
                        writer.CP(arrayName);
                        writer.HF();
                        for (int repeat = 0; repeat < repeats; repeat++)
                        {
                            WriteComposite(output, field, repeat, lastName, useAll, validate, true, writer);
                        }
                        writer.Hj();
                    }
                    else
                    {
                        WriteComposite(output, field, -1, lastName, useAll, validate, false, writer);
                    }
                }
                else
                {
                    if (repeats > 1)
                    {
                        field.SetPreferAlternate(indentOutput);
                        string arrayName = EdiHelper.n(field.GetPreferredValue());
                        writer.CP(arrayName);
                        writer.HF();
                        for (int repeat = 0; repeat < repeats; repeat++)
                        {
                            WriteSimpleField(output, field, repeat, lastName, validate, true, writer);
                        }
                        writer.Hj();
                    }
                    else
                    {
                        WriteSimpleField(output, field, -1, lastName, validate, false, writer);
                    }
                }
            }
            // Ends the node's own level before the text is appended.
            writer.HR();
            output.Append(writer.A(true));
        }
        /// <summary>
        /// Fills the base field g with the three opening tags and their slash-prefixed closing
        /// forms, the same strings X12PathState uses for the end nodes it creates.
        /// </summary>
        private void InitEnvelopeTags()
        {
            string[] tags = new string[6];
            tags[0] = "Interchange";
            tags[1] = "FunctionalGroup";
            tags[2] = "TransactionSet";
            tags[3] = "/TransactionSet";
            tags[4] = "/FunctionalGroup";
            tags[5] = "/Interchange";
            g = tags;
        }
        /// <summary>
        /// False without a handler; otherwise true when any of the handler's F, R or T accepts the
        /// tag.
        /// </summary>
        private bool IsHandlerEnvelopeTag(string b)
        {
            if (handler == null)
            {
                return false;
            }
            return handler.F(b) || handler.R(b) || handler.T(b);
        }
        /// <summary>
        /// Skips null and empty descriptions. The StringBuilder argument is not used.
        /// </summary>
        private void WriteDescription(string b, System.Text.StringBuilder o, IX12Output x)
        {
            if (b != null && b.Length > 0)
            {
                x.S(DescKey, b, 2);
            }
        }
        /// <summary>
        /// Writes a composite as a level with TypeKey "Composite", then one keyed entry per
        /// element. An element without a name falls back to the composite name plus its 1-based
        /// position, so an unnamed third element of C040 is keyed "C040.3". An element whose schema
        /// reports X() is written as a composite too, and its sub-elements are named the same way
        /// from the element's name.
        /// </summary>
        private void WriteComposite(System.Text.StringBuilder output, FieldCursor field, int repeatIndex, string[] lastName, bool useAll, bool validate, bool inArray, IX12Output writer)
        {
            EdiComponent schema = field.GetSchema();
            field.SetPreferAlternate(indentOutput);
            string name = EdiHelper.n(field.GetPreferredValue());
            if (!inArray)
            {
                writer.CP(name);
            }
            writer.HT();
            writer.S(TypeKey, "Composite", 2);
            // When EdiHelper.D matches the previous field's name, the flag repeat "false" is
            // written, but only for a single field or the first list entry. When it does not
            // match, the new name is remembered.
            if (!EdiHelper.D(lastName[0], name))
            {
                lastName[0] = name;
            }
            else if (repeatIndex == -1 || repeatIndex == 0)
            {
                writer.S("repeat", "false", 2);
            }
            if (schema != null && emitDetails)
            {
                WriteDescription(schema.S(), output, writer);
            }
            // Index -1 means the field is not in a list, so its current repetition is left as it
            // is.
            if (repeatIndex != -1)
            {
                field.SetCurrentIndex(repeatIndex);
            }
            // Without useAll, TrimTrailingEmpty supplies the count, so fewer elements may be
            // written than the field holds.
            int elementCount = useAll ? field.GetElementCount() : field.TrimTrailingEmpty();
            for (int index = 0; index < elementCount; index++)
            {
                System.Text.StringBuilder value = null;
                EdiElementDef element = field.GetElement(index);
                element.g(indentOutput);
                string elementName = EdiHelper.n(element.b());
                if (elementName.Length <= 0)
                {
                    elementName = name + "." + (index + 1);
                }
                EdiComponent elementSchema = element.g();
                bool isComposite = elementSchema != null && elementSchema.X();
                writer.CP(elementName);
                writer.HT();
                if (elementSchema != null && emitDetails)
                {
                    WriteDescription(elementSchema.S(), output, writer);
                }
                if (isComposite)
                {
                    writer.S(TypeKey, "Composite", 2);
                }
                if (!isComposite)
                {
                    value = new System.Text.StringBuilder();
                    value.Append(element.w());
                    // Whether or not EdiHelper.F rejects the Eos result, the value is written
                    // exactly once, either here or after the element block, and always before the
                    // element's HR.
                    if (elementSchema != null && (emitDetails || validate))
                    {
                        string check = ((EdiRepeatable)elementSchema).Eos(element.w());
                        if (!EdiHelper.F(check))
                        {
                            writer.S(ValueKey, value.ToString(), 2);
                            value = null;
                        }
                    }
                }
                else
                {
                    // Sub-elements are counted with L() under useAll and U() otherwise, mirroring
                    // the choice made for the elements.
                    int subCount = useAll ? element.L() : element.U();
                    for (int sub = 0; sub < subCount; sub++)
                    {
                        EdiElementDef subElement = element.X(sub);
                        subElement.g(indentOutput);
                        string subName = EdiHelper.n(subElement.b());
                        if (subName.Length <= 0)
                        {
                            subName = elementName + "." + (sub + 1);
                        }
                        EdiRepeatable subSchema = (EdiRepeatable)subElement.g();
                        writer.CP(subName);
                        writer.HT();
                        if (subSchema != null && emitDetails)
                        {
                            WriteDescription(((EdiComponent)subSchema).S(), output, writer);
                        }
                        System.Text.StringBuilder subValue = new System.Text.StringBuilder();
                        subValue.Append(subElement.w());
                        if (subSchema != null && (emitDetails || validate))
                        {
                            string check = subSchema.Eos(subElement.w());
                            if (!EdiHelper.F(check))
                            {
                                writer.S(ValueKey, subValue.ToString(), 2);
                                subValue = null;
                            }
                        }
                        if (subValue != null)
                        {
                            writer.S(ValueKey, subValue.ToString(), 2);
                        }
                        writer.HR();
                    }
                }
                if (value != null)
                {
                    writer.S(ValueKey, value.ToString(), 2);
                }
                // Ends the element's level; the HR after the loop ends the composite itself.
                writer.HR();
            }
            writer.HR();
        }
        /// <summary>
        /// Writes one simple field or one list entry. Unlike WriteComposite, it selects the
        /// repetition before reading the schema and the name. Names are compared with string
        /// Equals, so the null that lastName holds at the start of a node never matches.
        /// </summary>
        private void WriteSimpleField(System.Text.StringBuilder output, FieldCursor field, int repeatIndex, string[] lastName, bool validate, bool inArray, IX12Output writer)
        {
            if (repeatIndex != -1)
            {
                field.SetCurrentIndex(repeatIndex);
            }
            EdiRepeatable schema = (EdiRepeatable)field.GetSchema();
            field.SetPreferAlternate(indentOutput);
            string name = EdiHelper.n(field.GetPreferredValue());
            if (!inArray)
            {
                writer.CP(name);
            }
            writer.HT();
            if (!name.Equals(lastName[0]))
            {
                lastName[0] = name;
            }
            else if (repeatIndex == -1 || repeatIndex == 0)
            {
                writer.S("repeat", "false", 2);
            }
            if (schema != null && emitDetails)
            {
                WriteDescription(((EdiComponent)schema).S(), output, writer);
            }
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            value.Append(field.CurrentText());
            // An empty value is written as null with type 5 when the schema's L() is true and its
            // S() is above 0, and as an empty string otherwise.
            if (value.Length <= 0)
            {
                if (schema != null && schema.L() && schema.S() > 0)
                {
                    writer.S(ValueKey, (string)null, 5);
                }
                else
                {
                    writer.S(ValueKey, "", 2);
                }
                writer.HR();
            }
            else
            {
                // Schemas reporting X() skip the Eos check. As in WriteComposite, the value is
                // written exactly once either way.
                if (schema != null && (emitDetails || validate) && !schema.X())
                {
                    string check = schema.Eos(field.CurrentText());
                    if (!EdiHelper.F(check))
                    {
                        writer.S(ValueKey, value.ToString(), 2);
                        value = null;
                    }
                }
                if (value != null)
                {
                    writer.S(ValueKey, value.ToString(), 2);
                }
                writer.HR();
            }
        }
        /// <summary>
        /// Builds the five- or six-character string that X12PathState state 4 reads back: two
        /// delimiter characters, a dot, the separator and the release character, plus the
        /// repetition character when it is set. Example: with i() ':', e() '+', L() '~', m() '\0'
        /// and w() '\0', the result is ":+.~ ", because a missing release becomes a space. Handler
        /// kinds 0 and 7 force a space separator.
        /// </summary>
        private void WriteDelimiters(IX12Output writer)
        {
            EdiDelimiters delimiters = this.K();
            // Nothing is written when there are no delimiters or U() is true.
            if (delimiters == null || delimiters.U())
            {
                return;
            }
            char separator = handler != null && (handler.GetHandlerKind() == 0 || handler.GetHandlerKind() == 7) ? ' ' : delimiters.L();
            char release = delimiters.m();
            if (release == '\0')
            {
                release = ' ';
            }
            object[] parts = new object[5];
            parts[0] = delimiters.i();
            parts[1] = delimiters.e();
            parts[2] = '.';
            parts[3] = separator;
            parts[4] = release;
            string text = string.Concat(parts);
            char repetition = delimiters.w();
            if (repetition != '\0')
            {
                text = text + repetition;
            }
            writer.S(DelimitersKey, text, 2);
        }
        /// <summary>
        /// Moves one level down. Advance picks the child's state from the current state and the key
        /// b.
        /// </summary>
        public void PushState(string b)
        {
            currentState = currentState.Advance(b);
        }
        /// <summary>
        /// The literal text "null" is stored as an empty string.
        /// </summary>
        public void SetCurrentText(string b)
        {
            if (b.Equals("null"))
            {
                currentState.Text = "";
            }
            else
            {
                currentState.Text = b;
            }
        }
        /// <summary>
        /// Must follow a matching PushState. It completes the current state, which passes its text
        /// to the parent and goes back to the pool. It then applies any delimiters that a completed
        /// delimiters entry left on the parent and marks the writer completed.
        /// </summary>
        public void PopState(string b)
        {
            currentState = currentState.Complete();
            if (currentState.Delimiters != null)
            {
                EdB(currentState.Delimiters);
                completed = true;
                currentState.Delimiters = null;
            }
        }
        /// <summary>
        /// Only the name is kept; the index argument is ignored.
        /// </summary>
        public void SetPendingName(int b, string o)
        {
            pendingName = o;
        }
        public void OnOpen(string b)
        {
        }
        public void OnClose()
        {
        }
        /// <summary>
        /// Keeps the handler, unlike ResetState.
        /// </summary>
        public void Restart()
        {
            ResetAll();
        }
    }
    /// <summary>
    /// One level of the parse path, linked to the level above through parent. Advance works out a
    /// child's state from this state and the key, and Complete feeds the child's Text, cursor or
    /// document into its parent or grandparent. From the top level 1, meta leads to 2,
    /// functionalgroups to 6 with items at 7, transactionsets to 11 with items at 12, and segments
    /// to 16 with items at 17. States 5, 10, 15 and 20 collect fields, 25 to 27 composite elements,
    /// and 29 to 32 list entries.
    /// </summary>
    internal sealed class X12PathState
    {
        /// <summary>
        /// Called only on the root. The pool exists only there, and every other state reaches it
        /// through root.
        /// </summary>
        public void Init(X12PathState root, X12EnvelopeWriter owner)
        {
            this.root = root;
            pool = new ObjectList();
            this.owner = owner;
        }
        /// <summary>
        /// Resets everything except parent, root and owner, which Advance overwrites whenever the
        /// object is reused.
        /// </summary>
        private X12PathState Clear()
        {
            state = 0;
            document = null;
            cursor = null;
            element = null;
            Token = "";
            Text = "";
            Result = null;
            Delimiters = null;
            return this;
        }
        /// <summary>
        /// Takes the most recently released state, or returns null when the pool is empty.
        /// </summary>
        private X12PathState TakePooled()
        {
            if (root.pool.Count <= 0)
            {
                return null;
            }
            int last = root.pool.Count - 1;
            X12PathState pooled = (X12PathState)root.pool[last];
            root.pool.RemoveAt(last);
            return pooled;
        }
        private void Release(X12PathState item)
        {
            root.pool.Add((object)item.Clear());
        }
        /// <summary>
        /// A key that matches no case leaves the child at state 0 (fresh or cleared), so that
        /// child's own children start again at state 1.
        /// </summary>
        public X12PathState Advance(string token)
        {
            X12PathState next = TakePooled();
            if (next == null)
            {
                next = new X12PathState();
            }
            next.Token = token;
            next.root = root;
            next.parent = this;
            next.owner = owner;
            switch (state)
            {
                case 0:
                    next.state = 1;
                    break;
                case 1:
                    // State 1 is the interchange object: meta starts a new node, and a key that
                    // the handler's F accepts yields a node already tagged "/Interchange".
                    if (token.Equals(owner.MetaKey))
                    {
                        next.state = 2;
                        next.document = new DocumentWriter();
                    }
                    else if (token.Equals(owner.FunctionalGroupsKey))
                    {
                        next.state = 6;
                    }
                    else if (token.Equals(owner.TransactionSetsKey))
                    {
                        next.state = 11;
                    }
                    else if (token.Equals(owner.SegmentsKey))
                    {
                        next.state = 16;
                    }
                    else if (owner.GetHandler() != null && owner.GetHandler().F(token))
                    {
                        next.state = 28;
                        next.document = new DocumentWriter();
                        next.document.m("/Interchange");
                    }
                    break;
                // Inside the interchange meta, type and delimiters are special; any other key is a
                // field named by that key.
                case 2:
                    if (token.Equals(owner.TypeKey))
                    {
                        next.state = 3;
                    }
                    else if (token.Equals(owner.DelimitersKey))
                    {
                        next.state = 4;
                    }
                    else
                    {
                        next.state = 5;
                        next.cursor = new FieldCursor();
                        next.cursor.SetPrimaryValue(token);
                    }
                    break;
                // Field states: a type key marks the field as composite through state 24, a value
                // key holds its text, and an unnamed entry (empty token) is one list repetition.
                case 10:
                case 15:
                case 5:
                case 20:
                    if (token.Equals(owner.TypeKey))
                    {
                        next.state = 24;
                    }
                    else if (token.Equals(owner.ValueKey))
                    {
                        next.state = 23;
                    }
                    else if (!token.Equals(owner.DescKey) && token.Equals(""))
                    {
                        next.state = 29;
                    }
                    break;
                // Inside a list entry, type makes the entry composite (31), and value (30) writes
                // straight to the field's cursor two levels up.
                case 29:
                    if (token.Equals(owner.TypeKey))
                    {
                        next.state = 31;
                    }
                    else if (token.Equals(owner.ValueKey))
                    {
                        next.state = 30;
                    }
                    break;
                // Empty tokens here are the unnamed objects inside the functionalgroups list.
                case 6:
                    if (token.Length == 0)
                    {
                        next.state = 7;
                    }
                    break;
                case 7:
                    if (token.Equals(owner.MetaKey))
                    {
                        next.state = 8;
                        next.document = new DocumentWriter();
                    }
                    else if (token.Equals(owner.TransactionSetsKey))
                    {
                        next.state = 11;
                    }
                    else if (owner.GetHandler() != null && owner.GetHandler().R(token))
                    {
                        next.state = 28;
                        next.document = new DocumentWriter();
                        next.document.m("/FunctionalGroup");
                    }
                    break;
                case 8:
                    if (token.Equals(owner.TypeKey))
                    {
                        next.state = 9;
                    }
                    else
                    {
                        next.state = 10;
                        next.cursor = new FieldCursor();
                        next.cursor.SetPrimaryValue(token);
                    }
                    break;
                case 11:
                    if (token.Length == 0)
                    {
                        next.state = 12;
                    }
                    break;
                case 12:
                    if (token.Equals(owner.MetaKey))
                    {
                        next.state = 13;
                        next.document = new DocumentWriter();
                    }
                    else if (token.Equals(owner.SegmentsKey))
                    {
                        next.state = 16;
                    }
                    else if (owner.GetHandler() != null && owner.GetHandler().T(token))
                    {
                        next.state = 28;
                        next.document = new DocumentWriter();
                        next.document.m("/TransactionSet");
                    }
                    break;
                case 13:
                    if (token.Equals(owner.TypeKey))
                    {
                        next.state = 14;
                    }
                    else
                    {
                        next.state = 15;
                        next.cursor = new FieldCursor();
                        next.cursor.SetPrimaryValue(token);
                    }
                    break;
                // State 22 is the nested list of a Loop segment, so its unnamed children are
                // nested segments, and each one starts a fresh node.
                case 16:
                case 22:
                    if (token.Length == 0)
                    {
                        next.state = 17;
                        next.document = new DocumentWriter();
                    }
                    break;
                // Nodes in state 28 were given their closing tag when created. A desc key gets no
                // state, so the child stays at 0.
                case 17:
                case 28:
                    if (token.Equals(owner.TypeKey))
                    {
                        next.state = 18;
                    }
                    else if (token.Equals(owner.DescKey))
                    {
                    }
                    else if (token.Equals(owner.NameKey))
                    {
                        next.state = 19;
                    }
                    else
                    {
                        next.state = 20;
                        next.cursor = new FieldCursor();
                        next.cursor.SetPrimaryValue(token);
                    }
                    break;
                // After a Loop type, the next key under the segment becomes state 22.
                case 21:
                    next.state = 22;
                    break;
                // In a composite, every key except desc is an element named by that key.
                case 25:
                    if (!token.Equals(owner.DescKey))
                    {
                        next.element = new EdiElementDef();
                        next.element.h(token);
                        next.state = 26;
                    }
                    break;
                case 26:
                    if (token.Equals(owner.ValueKey))
                    {
                        next.state = 27;
                    }
                    break;
            }
            return next;
        }
        /// <summary>
        /// Runs this state's action, releases this object to the pool and returns the parent. The
        /// caller must not use this state afterwards, because it is cleared and may be reused.
        /// </summary>
        public X12PathState Complete()
        {
            switch (state)
            {
                case 3:
                    parent.document.m(Text);
                    break;
                case 4:
                    // Prefixes "UNA" to the text written by WriteDelimiters. The shortest text
                    // that method produces, such as ":+.~ ", gives exactly the eight characters
                    // required here; shorter text is ignored.
                    string header = "UNA" + Text;
                    if (header.Length >= 8)
                    {
                        EdiDelimiters delimiters = new EdiDelimiters();
                        EdiEnvelopeWriter.O(header, delimiters);
                        parent.Delimiters = delimiters;
                    }
                    break;
                case 9:
                    parent.document.m(Text);
                    break;
                case 14:
                    parent.document.m(Text);
                    break;
                case 18:
                    // A Loop type discards the node begun for this segment and switches the parent
                    // to 21, so nested segments are read.
                    if (Text.Equals("Loop"))
                    {
                        parent.document = null;
                        parent.state = 21;
                    }
                    break;
                case 19:
                    parent.document.m(Text);
                    break;
                case 5:
                case 10:
                case 15:
                case 20:
                case 25:
                    // States 25 and 29 add and remove repetitions: AddRepetition runs after each
                    // list entry, and here a field whose ExtraRepeats exceed 1 has one repetition
                    // removed before it joins the node. Fields in state 25 arrive here once their
                    // type key was seen.
                    if (cursor.ExtraRepeats() > 1)
                    {
                        cursor.RemoveRepetition();
                    }
                    parent.document.tD(cursor);
                    break;
                case 23:
                    parent.cursor.SetCurrentValue(Text);
                    break;
                case 27:
                    parent.element.U(Text);
                    break;
                case 26:
                    parent.cursor.AddElement(element);
                    break;
                // Completing a type key under a field switches the field itself to 25, so its
                // later keys are read as elements.
                case 24:
                    parent.state = 25;
                    break;
                // A typed list entry marks the field two levels up as 32, which on completion adds
                // the cursor without removing a repetition.
                case 31:
                    parent.parent.state = 32;
                    break;
                case 30:
                    parent.parent.cursor.SetCurrentValue(Text);
                    break;
                case 32:
                    parent.document.tD(cursor);
                    break;
                case 29:
                    parent.cursor.AddRepetition();
                    break;
                // Meta and segment nodes become the parent's Result, which ReadResult collects
                // after PopState has moved to that parent.
                case 2:
                case 8:
                case 13:
                case 17:
                    parent.Result = document;
                    break;
                // State 28 sits one level deeper, so its node goes to the grandparent.
                case 28:
                    parent.parent.Result = document;
                    break;
                // Closing a transaction-set, group or interchange object yields a matching end
                // node, unless a node is already waiting in Result.
                case 12:
                    if (parent.Result == null)
                    {
                        parent.Result = CreateTransactionSetEnd();
                    }
                    break;
                case 7:
                    if (parent.Result == null)
                    {
                        parent.Result = CreateFunctionalGroupEnd();
                    }
                    break;
                case 1:
                    if (parent.Result == null)
                    {
                        parent.Result = CreateInterchangeEnd();
                    }
                    break;
            }
            Release(this);
            return parent;
        }
        private DocumentWriter CreateTransactionSetEnd()
        {
            DocumentWriter end = new DocumentWriter();
            end.m("/TransactionSet");
            return end;
        }
        private DocumentWriter CreateFunctionalGroupEnd()
        {
            DocumentWriter end = new DocumentWriter();
            end.m("/FunctionalGroup");
            return end;
        }
        private DocumentWriter CreateInterchangeEnd()
        {
            DocumentWriter end = new DocumentWriter();
            end.m("/Interchange");
            return end;
        }
        /// <summary>
        /// 0 on creation and after Clear; the other values are assigned only by Advance and
        /// Complete.
        /// </summary>
        private int state = 0;
        private X12PathState parent = null;
        private X12PathState root = null;
        private DocumentWriter document = null;
        private FieldCursor cursor = null;
        private EdiElementDef element = null;
        private ObjectList pool = null;
        private X12EnvelopeWriter owner = null;
        public string Token = "";
        public string Text = "";
        public DocumentWriter Result = null;
        public EdiDelimiters Delimiters = null;
        public X12PathState()
        {
        }
    }
}
