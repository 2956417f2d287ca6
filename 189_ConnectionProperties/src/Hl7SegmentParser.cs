using System;

namespace ConnectionProperties {
    sealed class Hl7SegmentParser : EdiDialect {
        /// <summary>
        /// One parse context serves every header: BuildSegment calls inc.r() before loading each
        /// new header, and Reset and ResetState both act on it.
        /// </summary>
        MessageContext inc = new MessageContext();

        /// <summary>
        /// One definition per tag, filled once by InitSegments and shared by every segment of that
        /// tag; GetGroupFor maps tag text to these fields.
        /// </summary>
        SegmentDefinition fileHeader = new SegmentDefinition();
        SegmentDefinition batchHeader = new SegmentDefinition();
        SegmentDefinition messageHeader = new SegmentDefinition();
        SegmentDefinition txeSegment = new SegmentDefinition();
        SegmentDefinition batchTrailer = new SegmentDefinition();
        SegmentDefinition fileTrailer = new SegmentDefinition();
        /// <summary>
        /// Empty until BuildSegment sees its first header after construction or ResetState;
        /// HasTrailer depends on it.
        /// </summary>
        String firstTag = "";

        public Hl7SegmentParser() {
            // Element names are assigned before the six schemas are built.
            InitElementNames();
            InitSegments();
        }

        public override void Reset()
        {
            base.Reset();
            // Unlike ResetState, this leaves firstTag as it is.
            inc.V(null);
        }

        public override
        int GetDialectId()
        {
            // Fixed identifier returned unchanged on every call.
            int dialectId = 5;
            return dialectId;
        }

        public override
        void ConfigureDelimiters(DelimiterSet delimiters)
        {
            // Defaults only: BuildSegment copies these and then replaces all but the terminator
            // with the characters found in each header. The sub-element, repetition, release and
            // decimal characters set here give the same four-character encoding string
            // BuildSegment rebuilds for a header written as "MSH|^~\&|...".
            delimiters.SetSegmentTerminator('\r');
            delimiters.SetElementSeparator('|');
            delimiters.SetSubElementSeparator('^');
            delimiters.SetRepetitionSeparator('~');
            delimiters.SetReleaseCharacter('\\');
            delimiters.SetDecimalMark('&');
        }

        public override
        void ResetState()
        {
            base.ResetState();
            inc.u();
            firstTag = "";
        }

        public override
        String GetFunctionalId(ControlNode segment)
        {
            String result;
            // Reads position 10 only when segment.V() exceeds 10; a value of 10 or less yields "".
            // With position 0 holding the separator, as BuildSegment sets it, position 10 lines up
            // with MSH.11 Processing ID.
            if(segment.V() <= 10) {
                result = "";
            } else {
                result = segment.j(10);
            }

            return result;
        }

        public override
        String GetSecondaryId(ControlNode segment)
        {
            String result;
            // Same position and same guard as GetFunctionalId, so both return the same string for
            // a given segment.
            if(segment.V() <= 10) {
                result = "";
            } else {
                result = segment.j(10);
            }

            return result;
        }

        public override
        String GetControlNumber(ControlNode segment)
        {
            // Position 9 lines up with MSH.10 Message Control ID; unlike the two methods above,
            // there is no guard on segment.V() here.
            String result = segment.j(9);
            return result;
        }

        public override
        String GetSegmentTag(ControlNode segment)
        {
            // Every segment reports an empty tag.
            String result = "";
            return result;
        }

        public override
        String GetFirstElement(ControlNode segment)
        {
            // Joins the first two values at position 8 (MSH.9 Message Type) with "_": values "ADT"
            // and "A01" give "ADT_A01", a single value gives "ADT", and no values give "".
            FieldRepetitions field = segment.i(8);
            String name = "";
            String result;
            if(field.GetItemCount() > 0) {
                name = field.GetValueAt(0);
                if(field.GetItemCount() > 1) {
                    name = name + "_" + field.GetValueAt(1);
                }
            }

            result = name;
            return result;
        }

        public override
        void ValidateSegment(ControlNode segment)
        {
            // Only MSH headers are checked; FHS, BHS and all other segments pass without any
            // check.
            if("MSH".Equals(segment.B())) {
                // Position 11 is read next, so at least 12 positions are required; fewer throw
                // error 1102.
                if(segment.V() < 12) {
                    throw new EdiException(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
                }

                FieldRepetitions field = segment.i(11);
                // The current name comes from the first value at position 11 (MSH.12 Version ID),
                // or from CurrentValue() when that field holds no items.
                if(field.GetItemCount() > 0) {
                    SetCurrentName(field.GetValueAt(0));
                } else {
                    SetCurrentName(field.CurrentValue());
                }
            }
        }

        public override
        bool AcceptsEmptyHeader()
        {
            bool result = true;
            return result;
        }

        public override
        bool HasTrailer()
        {
            // A trailer is expected only when the first header since the last ResetState was FHS;
            // a stream opening with BHS or MSH reports none, even if FHS appears later.
            bool result = "FHS".Equals(firstTag);
            return result;
        }

        public override
        bool ChecksCounts()
        {
            bool result = false;
            return result;
        }

        public override
        bool IsOptionalSegment(ControlNode segment)
        {
            // True whenever segment.V() is above zero, so a segment reporting 0 is the only case
            // treated as not optional.
            bool result = segment.V() > 0;
            return result;
        }

        public override
        bool HasSubElements()
        {
            bool result = false;
            return result;
        }

        protected internal override
        void SetDelimiters(DelimiterSet delimiters)
        {
            // BuildSegment calls this with the delimiters read from each header, after inc has
            // processed that header.
            base.SetDelimiters(delimiters);
        }

        public override
        ControlNode BuildSegment(EdiContext ediContext, String text)
        {
            // Ordinal, case-sensitive prefix check; text that does not begin with FHS, BHS or MSH
            // throws error 1003.
            bool isHeader = text.StartsWith("FHS", StringComparison.Ordinal) || text.StartsWith("BHS", StringComparison.Ordinal) || text.StartsWith("MSH", StringComparison.Ordinal);
            if(!isHeader) {
                throw new EdiException(1003, "Did not find MSH segment.");
            }

            // Indexes 3 through 7 are read below, and the rewrite uses index 8, so texts shorter
            // than 10 characters throw error 1102.
            if(text.Length < 10) {
                throw new EdiException(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
            }

            // Works on a copy so that GetDelimiters() stays unchanged until SetDelimiters runs.
            // For "MSH|^~\&|APP" the element separator is '|' at index 3, then '^', '~', '\' and
            // '&' at indexes 4 to 7. The segment terminator is always '\r'.
            DelimiterSet delimiters = new DelimiterSet();
            delimiters.CopyFrom(GetDelimiters());
            delimiters.SetSegmentTerminator('\r');
            delimiters.SetElementSeparator(text[3]);
            delimiters.SetSubElementSeparator(text[4]);
            delimiters.SetRepetitionSeparator(text[5]);
            delimiters.SetReleaseCharacter(text[6]);
            delimiters.SetDecimalMark(text[7]);
            String tag = StringUtil.k(text, 0, 3);
            // Only the first header after a reset fixes firstTag; later BHS or MSH headers leave
            // it unchanged.
            if(firstTag.Length == 0) {
                firstTag = tag;
            }

            // The context steps run in a fixed order: r(), then the delimiters, then the
            // definition for the tag, then w() with the rewritten text, then YMO(). Only after
            // that does k() hand back the segment.
            inc.r();
            inc.e(delimiters);
            // GetGroupFor cannot return null here, because the prefix check above limits the tag
            // to FHS, BHS or MSH.
            inc.YqY(GetGroupFor(tag));
            // The rewritten text starts with the tag and two element separators, for example
            // "MSH||". This leaves empty slots at positions 0 and 1, so the raw separator and
            // encoding characters are not parsed as field content; both slots are filled
            // explicitly after parsing.
            tag = tag + delimiters.GetElementSeparator() + delimiters.GetElementSeparator();
            // The result of StringUtil.AF(text, 8) is appended after those two slots.
            tag = tag + StringUtil.AF(text, 8);
            inc.w(ediContext, tag);
            inc.YMO();
            SetDelimiters(delimiters);
            ControlNode segment = inc.k();
            FieldRepetitions field = segment.i(0);
            // Position 0 receives the separator as a one-character string, for example "|".
            field.SetCurrentValue("" + delimiters.GetElementSeparator());
            field = segment.i(1);
            // Position 1 receives the four encoding characters in the order sub-element,
            // repetition, release, decimal mark, for example "^~\&". This matches the
            // four-character length that MSH.2, BHS.2 and FHS.2 require.
            String encoding = String.Concat(delimiters.GetSubElementSeparator(), delimiters.GetRepetitionSeparator(), delimiters.GetReleaseCharacter());
            encoding = encoding + delimiters.GetDecimalMark();
            field.SetCurrentValue(encoding);
            return segment;
        }

        public override
        SegmentDefinition GetGroupFor(String tag)
        {
            SegmentDefinition result;
            // Exact, case-sensitive comparison against the six known tags; any other tag returns
            // null.
            if("FHS".Equals(tag)) {
                result = fileHeader;
            } else {
                if("BHS".Equals(tag)) {
                    result = batchHeader;
                } else {
                    if("MSH".Equals(tag)) {
                        result = messageHeader;
                    } else {
                        if("TXE".Equals(tag)) {
                            result = txeSegment;
                        } else {
                            if("BTS".Equals(tag)) {
                                result = batchTrailer;
                            } else {
                                if("FTS".Equals(tag)) {
                                    result = fileTrailer;
                                } else {
                                    result = null;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        public override
        String BuildHeader()
        {
            String result = "";
            return result;
        }

        public override
        void OpenInterchange(ControlNode segment)
        {
            // Interchange-level segments are given the FHS definition.
            segment.V(fileHeader);
        }

        public override
        void OpenGroup(ControlNode segment)
        {
            // Group-level segments are given the BHS definition.
            segment.V(batchHeader);
        }

        public override
        void WriteSegment(EdiLoop loop, String tag, ControlNode segment)
        {
            // Message headers get the MSH definition, and the loop is also passed to
            // messageHeader.a().
            segment.V(messageHeader);
            messageHeader.a(loop);
        }

        public override
        void WriteThirdRow(EdiLoop loop, ControlNode header, ControlNode segment, Int32 index)
        {
            // The header and index arguments are not used; only the segment is tied to the TXE
            // definition.
            segment.V(txeSegment);
        }

        public override
        void WriteSecondRow(ControlNode header, ControlNode segment, Int32 index)
        {
            // The trailer methods call Q() rather than V(); this one links the segment to the BTS
            // definition.
            segment.Q(batchTrailer);
        }

        public override
        void WriteTagRow(ControlNode header, ControlNode segment, Int32 index)
        {
            // Links the segment to the FTS definition through Q(), like the batch trailer above.
            segment.Q(fileTrailer);
        }

        public override
        void CheckControl(ControlNode segment)
        {
        }

        void AddField(SegmentDefinition definition, String id, Int32 dataType, Int32 minLength, Int32 maxLength, bool optional, String description)
        {
            // Appends the field to the definition. In strict mode, the entry at index e() - 1 is
            // passed to Validator.V with 0 and the description.
            definition.j(id, dataType, minLength, maxLength, optional, description);
            if(IsStrict()) {
                Validator.V(0, definition.H(definition.e() - 1), description);
            }
        }

        void AddSubField(SchemaSequence composite, Int32 dataType, Int32 minLength, Int32 maxLength, bool optional, String description)
        {
            // Counterpart of AddField for composite children. GetChildCount() - 1 is the child
            // just added, and it is validated with 1 instead of 0.
            composite.AddNamedElement(dataType, minLength, maxLength, optional, description);
            if(IsStrict()) {
                Validator.V(1, composite.GetChild(composite.GetChildCount() - 1), description);
            }
        }

        void AddComposite(SegmentDefinition definition, String id, bool optional, String description, String typeName)
        {
            // The composite is appended first and then fetched back at index e() - 1, so its
            // sub-fields can be added to it.
            definition.a(typeName, optional, description);
            SchemaSequence composite = definition.k(definition.e() - 1);
            // The typeName picks the sub-field layout: HD has three sub-fields, TS two, MSG three,
            // PT two, VID one, CWE six, EI four and XON one. Any other type name gets an empty
            // composite that is still named.
            if(EdiStrings.k(typeName, "HD")) {
                AddSubField(composite, 3, 1, 20, false, "Namespace ID");
                AddSubField(composite, 3, 1, 199, true, "Universal ID");
                AddSubField(composite, 3, 1, 6, true, "Universal ID Type");
            } else {
                if(EdiStrings.k(typeName, "TS")) {
                    AddSubField(composite, 6, 1, 24, false, "Time");
                    AddSubField(composite, 1, 1, 1, true, "Degree Of Precision");
                } else {
                    if(EdiStrings.k(typeName, "MSG")) {
                        AddSubField(composite, 1, 1, 3, false, "Message Code");
                        AddSubField(composite, 1, 0, 3, false, "Trigger Event");
                        AddSubField(composite, 1, 1, 7, true, "Message Structure");
                    } else {
                        if(EdiStrings.k(typeName, "PT")) {
                            AddSubField(composite, 1, 1, 3, false, "Processing Id");
                            AddSubField(composite, 1, 1, 3, true, "Processing Mode");
                        } else {
                            if(EdiStrings.k(typeName, "VID")) {
                                AddSubField(composite, 1, 1, 8, false, "Version ID");
                            } else {
                                if(EdiStrings.k(typeName, "CWE")) {
                                    AddSubField(composite, 1, 1, 20, false, "Identifier");
                                    AddSubField(composite, 1, 1, 199, true, "Text");
                                    AddSubField(composite, 1, 1, 20, true, "Name Of Coding System");
                                    AddSubField(composite, 1, 1, 20, true, "Alternate Identifier");
                                    AddSubField(composite, 1, 1, 199, true, "Alternate Text");
                                    AddSubField(composite, 1, 1, 20, true, "Name Of Alternate Coding System\n");
                                } else {
                                    if(EdiStrings.k(typeName, "EI")) {
                                        AddSubField(composite, 1, 1, 199, true, "Entity Identifier");
                                        AddSubField(composite, 1, 1, 20, true, "Namespace ID");
                                        AddSubField(composite, 1, 1, 199, true, "Universal ID");
                                        AddSubField(composite, 1, 1, 6, true, "Universal ID Type");
                                    } else {
                                        if(EdiStrings.k(typeName, "XON")) {
                                            AddSubField(composite, 1, 1, 50, true, "Organization Name");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The element name is set only after all sub-fields have been added.
            composite.SetElementName(id);
        }

        void InitElementNames()
        {
            // Assigns the inherited element-name list: the same six tags, in the same order as the
            // definition fields and the GetGroupFor branches.
            elementNames = new String[] { "FHS", "BHS", "MSH", "TXE", "BTS", "FTS" };
        }

        void InitSegments()
        {
            // o() runs on all six definitions before any of them is filled.
            fileHeader.o();
            batchHeader.o();
            messageHeader.o();
            txeSegment.o();
            batchTrailer.o();
            fileTrailer.o();
            DefineSegment("FHS", fileHeader);
            DefineSegment("BHS", batchHeader);
            DefineSegment("MSH", messageHeader);
            DefineSegment("TXE", txeSegment);
            DefineSegment("BTS", batchTrailer);
            DefineSegment("FTS", fileTrailer);
        }

        void DefineSegment(String tag, SegmentDefinition definition)
        {
            // The tag is applied through e() and j() before any fields are added. Fields then take
            // positions in call order, so for MSH the ninth call, MSH.9, lands at position 8,
            // which GetFirstElement reads.
            definition.e(tag);
            definition.j(tag);
            if(EdiStrings.k(tag, "FHS")) {
                // FHS and BHS share one 14-field layout and differ only in ids and descriptions.
                // Their first two fields are mandatory: a single-character separator and exactly
                // four encoding characters, which match what BuildSegment writes into positions 0
                // and 1.
                AddField(definition, "FHS.1", 3, 1, 1, false, "File Field Separator");
                AddField(definition, "FHS.2", 1, 4, 4, false, "File Encoding Characters");
                AddComposite(definition, "FHS.3", true, "File Sending Application", "HD");
                AddComposite(definition, "FHS.4", true, "File Sending Facility", "HD");
                AddComposite(definition, "FHS.5", true, "File Receiving Application", "HD");
                AddComposite(definition, "FHS.6", true, "File Receiving Facility", "HD");
                AddField(definition, "FHS.7", 6, 1, 24, true, "File Creation Date/Time");
                AddField(definition, "FHS.8", 1, 0, 40, true, "File Security");
                AddField(definition, "FHS.9", 1, 0, 20, true, "File Name/ID");
                AddField(definition, "FHS.10", 1, 0, 80, true, "File Header Comment");
                AddField(definition, "FHS.11", 1, 0, 20, true, "File Control ID");
                AddField(definition, "FHS.12", 1, 0, 20, true, "Reference File Control ID");
                AddComposite(definition, "FHS.13", true, "File Sending Network Address", "HD");
                AddComposite(definition, "FHS.14", true, "File Receiving Network Address", "HD");
            } else {
                if(EdiStrings.k(tag, "BHS")) {
                    AddField(definition, "BHS.1", 3, 1, 1, false, "Batch Field Separator");
                    AddField(definition, "BHS.2", 1, 4, 4, false, "Batch Encoding Characters");
                    AddComposite(definition, "BHS.3", true, "Batch Sending Application", "HD");
                    AddComposite(definition, "BHS.4", true, "Batch Sending Facility", "HD");
                    AddComposite(definition, "BHS.5", true, "Batch Receiving Application", "HD");
                    AddComposite(definition, "BHS.6", true, "Batch Receiving Facility", "HD");
                    AddField(definition, "BHS.7", 6, 1, 24, true, "Batch Creation Date/Time");
                    AddField(definition, "BHS.8", 1, 0, 40, true, "Batch Security");
                    AddField(definition, "BHS.9", 1, 0, 20, true, "Batch Name/ID");
                    AddField(definition, "BHS.10", 1, 0, 80, true, "Batch Header Comment");
                    AddField(definition, "BHS.11", 1, 0, 20, true, "Batch Control ID");
                    AddField(definition, "BHS.12", 1, 0, 20, true, "Reference Batch Control ID");
                    AddComposite(definition, "BHS.13", true, "Batch Sending Network Address", "HD");
                    AddComposite(definition, "BHS.14", true, "Batch Receiving Network Address", "HD");
                } else {
                    if(EdiStrings.k(tag, "MSH")) {
                        // MSH has 28 fields. Apart from MSH.1 and MSH.2, only MSH.9 through MSH.12
                        // are mandatory, and these are the positions read by GetFirstElement,
                        // GetControlNumber, GetFunctionalId and ValidateSegment.
                        AddField(definition, "MSH.1", 3, 1, 1, false, "Field Separator");
                        AddField(definition, "MSH.2", 1, 4, 4, false, "Encoding Characters");
                        AddComposite(definition, "MSH.3", true, "Sending Application", "HD");
                        AddComposite(definition, "MSH.4", true, "Sending Facility", "HD");
                        AddComposite(definition, "MSH.5", true, "Receiving Application", "HD");
                        AddComposite(definition, "MSH.6", true, "Receiving Facility", "HD");
                        AddComposite(definition, "MSH.7", true, "Date/Time Of Message", "TS");
                        AddField(definition, "MSH.8", 3, 0, 40, true, "Security");
                        AddComposite(definition, "MSH.9", false, "Message Type", "MSG");
                        AddField(definition, "MSH.10", 3, 0, 20, false, "Message Control ID");
                        AddComposite(definition, "MSH.11", false, "Processing ID", "PT");
                        AddComposite(definition, "MSH.12", false, "Version ID", "VID");
                        AddField(definition, "MSH.13", 4, 0, 15, true, "Sequence Number");
                        AddField(definition, "MSH.14", 1, 0, 180, true, "Continuation Pointer");
                        AddField(definition, "MSH.15", 1, 0, 2, true, "Accept Acknowledgment Type");
                        AddField(definition, "MSH.16", 1, 0, 2, true, "Application Acknowledgment Type");
                        AddField(definition, "MSH.17", 1, 0, 2, true, "Country Code");
                        AddField(definition, "MSH.18", 1, 0, 6, true, "Character Set");
                        AddComposite(definition, "MSH.19", true, "Principal Language Of Message", "CWE");
                        AddField(definition, "MSH.20", 1, 3, 13, true, "Alternate Character Set Handling Scheme");
                        AddComposite(definition, "MSH.21", true, "Message Profile Identifier", "EI");
                        AddComposite(definition, "MSH.22", true, "Sending Responsible Organization", "XON");
                        AddComposite(definition, "MSH.23", true, "Receiving Responsible Organization", "XON");
                        AddComposite(definition, "MSH.24", true, "Sending Network Address", "HD");
                        AddComposite(definition, "MSH.25", true, "Receiving Network Address", "HD");
                        AddComposite(definition, "MSH.26", true, "Security Classification Tag", "CWE");
                        AddComposite(definition, "MSH.27", true, "Security Handling Instructions", "CWE");
                        AddField(definition, "MSH.28", 3, 1, 1, true, "Special Access Restriction Instructions");
                    } else {
                        if(EdiStrings.k(tag, "TXE")) {
                            // TXE has two mandatory fields, both added with an empty id.
                            AddField(definition, "", 4, 1, 10, false, "Number of Included Segments");
                            AddField(definition, "", 4, 1, 5, false, "Number of Included Functional Groups");
                        } else {
                            if(EdiStrings.k(tag, "BTS")) {
                                // Every BTS field is mandatory, each with a minimum length of 1.
                                AddField(definition, "BTS.1", 4, 1, 10, false, "Batch Message Count");
                                AddField(definition, "BTS.2", 1, 1, 80, false, "Batch Comment");
                                AddField(definition, "BTS.3", 4, 1, 100, false, "Batch Totals");
                            } else {
                                if(EdiStrings.k(tag, "FTS")) {
                                    // Both FTS fields are mandatory with a minimum length of 1;
                                    // this is the last branch, so any other tag gets no fields
                                    // here.
                                    AddField(definition, "FTS.1", 4, 1, 10, false, "File Batch Count");
                                    AddField(definition, "FTS.2", 1, 1, 80, false, "File Trailer Comment");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
