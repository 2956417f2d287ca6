/*
 * Collects the segments and validation issues of one or more interchanges through a sequence of
 * calls, then renders acknowledgement text from them. A caller opens an interchange with
 * BeginInterchange, feeds header, group, message and item segments and errors into the current
 * EdiInterchangeDocument, and closes it with EndInterchange, which stores it in a list. Every
 * build method reads only the most recently closed interchange and returns "" when none exists.
 * Each build replaces the shared StringBuilder, and all segments go through WriteSegment or
 * WriteCompositeSegment, which use the envelope's delimiters and advance segmentCount, the basis
 * of the trailer counts.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QueryRewriting
{
    /// <summary>
    /// EDIUtils provides convenience methods related to working with EDI data and structures
    /// </summary>
    internal sealed class EdiWriter
    {
        /// <summary>
        /// Supplies every delimiter the writers emit, so it must be non-null before any build
        /// method runs.
        /// </summary>
        private EdiEnvelopeBase envelope = null;

        /// <summary>
        /// Closed interchanges in the order EndInterchange stored them; the build methods use only
        /// the last entry.
        /// </summary>
        private List<EdiInterchangeDocument> interchanges = new List<EdiInterchangeDocument>();
        /// <summary>
        /// Null before BeginInterchange and after EndInterchange, so any Set... or AddElementError
        /// call outside that window throws NullReferenceException.
        /// </summary>
        private EdiInterchangeDocument current = null;
        /// <summary>
        /// Incremented by both writer methods. BuildFunctionalAck resets it at each transaction
        /// set, while BuildContrl reads it only as a difference from a snapshot, so its starting
        /// value does not matter there.
        /// </summary>
        private int segmentCount = 0;
        /// <summary>
        /// Recreated at the start of each build; the writer methods append to it, so they only work
        /// after a build has set it.
        /// </summary>
        private StringBuilder output = null;

        public EdiWriter(EdiEnvelopeBase x)
        {
            envelope = x;
        }

        /// <summary>
        /// Replaces current outright, so an interchange begun but not yet ended is dropped without
        /// being added to the list.
        /// </summary>
        public void BeginInterchange(SegmentInstance edi_trans_node)
        {
            current = new EdiInterchangeDocument();
            current.SetSource(edi_trans_node);
        }

        /// <summary>
        /// The document is stored only here, so a build sees nothing from an interchange that is
        /// still open.
        /// </summary>
        public void EndInterchange(SegmentInstance group_node)
        {
            current.SetTarget(group_node);
            interchanges.Add(current);
            current = null;
        }

        /// <summary>
        /// Starts a new InterchangeEnvelope and sets its header; later group, message and item
        /// calls attach to this newest envelope.
        /// </summary>
        public void SetHeaderSegment(SegmentInstance isa_node)
        {
            current.AddGroupData(isa_node);
        }

        /// <summary>
        /// Sets the trailer on the last envelope, creating an empty one first if none exists yet.
        /// </summary>
        public void SetGroupSegment(SegmentInstance ps_node)
        {
            current.AddMessageData(ps_node);
        }

        /// <summary>
        /// Appends a new GroupEnvelope to the last envelope, so items and errors that follow attach
        /// to it.
        /// </summary>
        public void SetMessageSegment(SegmentInstance gs_node)
        {
            current.AddTransactionData(gs_node);
        }

        /// <summary>
        /// GetLastGroup returns null when the last envelope has no groups, so calling this before
        /// SetMessageSegment throws.
        /// </summary>
        public void SetItemSegment(SegmentInstance st_node)
        {
            current.AddDetailData(st_node);
        }

        /// <summary>
        /// adds an interchange acknowledgement entry to the ack document to the specified
        /// function group data in the parameter list.
        /// </summary>
        /// <param name="ack_code"></param>
        /// <param name="application_error_code"></param>
        /// <param name="func_id_code"></param>
        /// <param name="group_control_number"></param>
        /// <param name="version_release_id_code"></param>
        /// <param name="syntax_error_code"></param>
        /// <param name="transaction_set_control_num"></param>
        /// <param name="transaction_set_index"></param>
        /// <param name="transaction_set_segment_count"></param>
        /// <param name="element_position_index"></param>
        public void AddElementError(int ack_code, string application_error_code,
            int func_id_code, string group_control_number, string version_release_id_code,
            string syntax_error_code, string transaction_set_control_num, int transaction_set_index,
            int transaction_set_segment_count, int element_position_index)
        {
            // The parameters land in fields under different names: version_release_id_code becomes
            // ElementRef, which GetFirstErrorCode scans, segment count goes to Line and element
            // position to Column.
            ValidationIssue ack_x_code = new ValidationIssue();
            ack_x_code.ErrorCode = ack_code;
            ack_x_code.Description = application_error_code;
            ack_x_code.Level = func_id_code;
            ack_x_code.SegmentTag = group_control_number;
            ack_x_code.ElementRef = version_release_id_code;
            ack_x_code.Source = syntax_error_code;
            ack_x_code.Text = transaction_set_control_num;
            ack_x_code.Index = transaction_set_index;
            ack_x_code.Column = element_position_index;
            ack_x_code.Line = transaction_set_segment_count;

            // AddError routes the issue to the interchange-level list when no envelope exists, to
            // the last envelope when it has no groups, and otherwise to the last group's details.
            // In every case it also goes into the list GetFirstError reads.
            current.AddError(ack_x_code);

        }

        /// <summary>
        /// generates an ack response document as a string with the proect delimiters specified
        /// and the element delimiter supplied
        /// </summary>
        /// <returns></returns>        
        public string BuildTa1()
        {
            string result;
            if (interchanges.Count == 0)
            {
                return "";
            }

            EdiInterchangeDocument funcGroup = interchanges[interchanges.Count - 1];

            // Yields the first interchange-level ElementRef that is three characters long and not
            // "000", or "000" when there is none.
            string new_gid = funcGroup.GetFirstErrorCode();

            output = new StringBuilder();

            // The first three values come from source elements 12, 8 and 9, each "" when the
            // source has too few elements; the chosen code is written both raw and through the
            // severity lookup.
            WriteSegment(new string[] { "TA1", funcGroup.GetSenderIdQualifier(), funcGroup.GetReceiverIdQualifier(), funcGroup.GetControlVersion(), ErrorSeverityTable.GetErrorSeverity(new_gid), new_gid });

            result = output.ToString();

            return result;
        }

        /// <summary>
        /// gets the 997 ack document
        /// </summary>
        /// <returns></returns>
        public string Build997()
        {
            return BuildFunctionalAck(true);
        }

        /// <summary>
        /// gets the 999 ack document
        /// </summary>
        /// <returns></returns>
        public string Build999()
        {
            return BuildFunctionalAck(false);
        }

        /// <summary>
        /// gets the CONTRL ack document at interchange level only
        /// </summary>
        /// <returns></returns>
        public string BuildInterchangeWithAcks()
        {
            return BuildContrl(true);
        }

        /// <summary>
        /// gets the CONTRL ack document including the group responses
        /// </summary>
        /// <returns></returns>
        public string BuildInterchange()
        {
            return BuildContrl(false);
        }

        /// <summary>
        /// gets the CONTRL ack format document
        /// </summary>
        /// <param name="is999"></param>
        /// <returns></returns>
        private string BuildContrl(bool is999)
        {
            if (interchanges.Count == 0)
            {
                return "";
            }

            EdiInterchangeDocument group = interchanges[interchanges.Count - 1];

            output = new StringBuilder();

            // The formatted date is split after six characters into the two components of the UNB
            // date element.
            string current_date = new DateTimeValue().FormatWithZone("");

            // The same control number must appear in both UNH and UNT.
            string transaction_set_control_num = "1";
            
            // The UNA line is built from five delimiters with a literal "." in the third position.
            // It is appended directly, so segmentCount does not count it.
            output.Append("UNA" + envelope.GetDelimiters().Y() + envelope.GetDelimiters().m() + "." + envelope.GetDelimiters().c() + envelope.GetDelimiters().k() + envelope.GetDelimiters().X() + "\n");
            
            //UNB-00
            this.WriteCompositeSegment(new object[] { "UNB",
                group.GetHeaderFields(),
                group.GetTrailerFields(),
                group.GetBodyFields(),
                new string[] {
                    StringHelper2.Cg(current_date, 0, 6),
                    StringHelper2.Gb(current_date, 6)
                },
                group.GetControlNumber()
            });


            //UNH-01
            int unh01_seg_idx = segmentCount;

            // segmentCount was captured just before this UNH. UNT reports segmentCount minus that
            // snapshot plus one, which counts UNH through UNT. For example, a snapshot of 1 after
            // UNB, then UNH and UCI, gives 3 - 1 + 1 = 3.
            this.WriteCompositeSegment( new object[] { "UNH", transaction_set_control_num,
                new string[] {
                    "CONTRL",
                    "4",
                    "1",
                    "UN"
                }
            } );

            // Built as a list so the error's segment tag can be appended only when present.
            // GetAckStatus returns "0" only when no interchange-level errors exist, which selects
            // "7"; any such error selects "4".
            ObjectList2 aList = new ObjectList2();
            aList.Add( "UCI" );
            aList.Add(group.GetControlNumber());
            aList.Add( group.GetBodyFields() );
            aList.Add( group.GetTrailerFields() );
            aList.Add( group.GetAckStatus().Equals( "0" ) ? "7" : "4" );
            if ( !group.GetAckStatus().Equals( "0" ) ) {
                ValidationIssue anEDINode = group.GetFirstError();
                // An interchange-level error is always also in the list GetFirstError reads, so
                // the first error is non-null here. Its tag is added only when StringHelper2.Ha
                // returns false for it.
                if ( !StringHelper2.Ha( anEDINode.SegmentTag ) ) {
                    aList.Add( anEDINode.SegmentTag );
                }
            }
            this.WriteCompositeSegment( aList.ToArray() );

            // BuildInterchangeWithAcks passes true and stops after UCI; BuildInterchange passes
            // false and adds the group responses.
            if ( !is999 ) {
                // Indexing [0] requires at least one envelope; with none, List indexing throws
                // ArgumentOutOfRangeException.
                InterchangeEnvelope first = group.GetGroups()[0];
                // When the first envelope reports IsEmpty, only its group responses are written,
                // without any UCF. Otherwise every envelope gets a UCF followed by its responses.
                if ( first.IsEmpty() ) {
                    this.WriteGroupResponses( first );
                }
                else {
                    for ( int t = 0; t < group.GetGroups().Count; t++ ) {
                        InterchangeEnvelope s = group.GetGroups()[t];
                        // A trailing null ends the segment early in WriteCompositeSegment, so the
                        // code element is omitted when the acknowledge code is "0".
                        this.WriteCompositeSegment( new object[] { "UCF",
                            s.GetDataValue (),
                            s.GetPrimaryValues (),
                            s.GetSecondaryValues (),
                            s.GetAcknowledgeCode().Equals( "0" ) ? "7" : "4",
                            s.GetAcknowledgeCode().Equals( "0" ) ? null : s.GetAcknowledgeCode()
                        } );
                        this.WriteGroupResponses( s );
                    }
                }
            }

            this.WriteCompositeSegment( new object[] { "UNT", "" + (segmentCount - unh01_seg_idx + 1), transaction_set_control_num } );

            // The interchange count is fixed at "1" because only one UNH/UNT message is written.
            this.WriteCompositeSegment( new object[] { "UNZ", "1", group.GetControlNumber() } );

            return output.ToString();
        }

        /// <summary>
        /// Writes one UCM per group: "7" when the group reports IsEmpty, "4" otherwise, and the
        /// detail value is dropped via null when it is "0". Each detail of a non-empty group then
        /// produces a UCS and UCD pair.
        /// </summary>
        private void WriteGroupResponses(InterchangeEnvelope z)
        {
            for ( int groupIndex=0; groupIndex<z.GetGroups().Count; groupIndex++ ) {
                GroupEnvelope aTransSetReceiver = z.GetGroups()[groupIndex];
                this.WriteCompositeSegment(new object[] { "UCM",
                    aTransSetReceiver.GetLeadCode(),
                    aTransSetReceiver.GetHeaderValues(),
                    aTransSetReceiver.IsEmpty() ? "7" : "4",
                    aTransSetReceiver.GetFirstDetailValue().Equals( "0" ) ? null:aTransSetReceiver.GetFirstDetailValue()});

                if (!aTransSetReceiver.IsEmpty())
                {
                    List<ValidationIssue> synErrorList = aTransSetReceiver.GetDetails();
                    for ( int synErrX = 0; synErrX < synErrorList.Count; synErrX++ ) {
                        ValidationIssue aSyntaxErr = synErrorList[synErrX];
                        object[] ucs = new object[] { "UCS", "" + aSyntaxErr.Level , aSyntaxErr.Source};
                        this.WriteCompositeSegment(ucs);
                        this.WriteCompositeSegment(new object[] { "UCD", aSyntaxErr.Text, "" + aSyntaxErr.Index});
                    }
                }
            }//end for			
        }


        /// <summary>
        /// True yields a 997 with AK3/AK4/AK5 segments; false yields a 999 with IK3/IK4/IK5. The
        /// remaining structure is identical.
        /// </summary>
        private String BuildFunctionalAck(bool implAckFormat)
        {
            if (interchanges.Count == 0)
            {
                return "";
            }

            EdiInterchangeDocument group = interchanges[interchanges.Count - 1];

            output = new StringBuilder();

            int transaction_set_seg_count = 0;

            string current_sender_tpid = new DateTimeValue().FormatWithZone( "" );

            // ZeroFill pads to nine digits, for example 11 becomes "000000011". The same strings
            // close the envelope in IEA and GE.
            string instrec_ctrl_num = ZeroFill(11, 9);
            string grec_ctrl_num = ZeroFill(15, 9);

            // Sender and receiver are read from source elements 7 and 5. The two ten-space fields
            // keep fixed widths, and the last element carries the component delimiter.
            WriteSegment(new string[] { "ISA", "00", "          ", "00", "          ",
                "ZZ", group.GetSenderId(), "ZZ", group.GetReceiverId(),
                StringHelper2.Cg(current_sender_tpid, 0, 6),
                StringHelper2.Gb(current_sender_tpid, 6),
                group.GetDateCode(), group.GetControlStandard(), instrec_ctrl_num, "0",
                group.GetAckRequested(), "" + envelope.GetDelimiters().Y()
            });
           
            // The GS values come from the first envelope when one exists; otherwise fixed fallback
            // strings are used and the date falls back to source element 11.
            string gs_date = group.GetGroups().Count == 0 ? group.GetControlStandard() : group.GetGroups()[0].GetCode();
            string gs_recipient = group.GetGroups().Count == 0 ? "APP_SENDER" : group.GetGroups()[0].GetQualifier();
            string gs_sender = group.GetGroups().Count == 0 ? "APP_RECEIVER" : group.GetGroups()[0].GetSegmentId();
            string gs_time = group.GetGroups().Count == 0 ? "T" : group.GetGroups()[0].GetStatus();

            WriteSegment(new string[] { "GS", "FA", gs_recipient, gs_sender, StringHelper2.Cg(
                    current_sender_tpid, 0, 6), StringHelper2.Gb( current_sender_tpid, 6),
                    grec_ctrl_num, gs_time, gs_date
            });

            for ( int transSetList = 0; transSetList < group.GetGroups().Count; transSetList++ ) {
                InterchangeEnvelope transGrp = group.GetGroups()[transSetList];

                List<GroupEnvelope> list = transGrp.GetGroups();
                // The reset makes each SE count start at its own ST. For example, ST, AK1, AK2,
                // AK3, AK5 and AK9 leave 6, so SE writes 7, counting itself.
                segmentCount = 0;
                // Counts transaction sets for the GE trailer, not segments.
                transaction_set_seg_count++;

                // For example, the second envelope gets "0002", and the same id is written in both
                // ST and SE.
                String tnx_set_id = ZeroFill(transSetList + 1, 4);

                WriteSegment(new string[] { "ST", implAckFormat ? "997" : "999", tnx_set_id});

                WriteSegment(new string[] { "AK1", transGrp.GetTagName(), transGrp.GetCountValue() });

                for ( int x = 0; x < list.Count; x++ ) {
                    GroupEnvelope receiverGroup = list[x];

                    List<ValidationIssue> err_list = receiverGroup.GetDetails();

                    WriteSegment(new string[] { "AK2", receiverGroup.GetLeadTag(), receiverGroup.GetSegmentId() });

                    for ( int y = 0; y < err_list.Count; y++ ) {
                        ValidationIssue err_entry = err_list[y];
                        WriteSegment(new string[] { implAckFormat ? "AK3" : "IK3", err_entry.SegmentTag,
                            "" + err_entry.Level });

                        // AK4/IK4 is written only for issues with a non-zero Index.
                        if ( err_entry.Index != 0 ) {
                            WriteSegment(new string[] { implAckFormat ? "AK4" : "IK4", "" + err_entry.Index,
                                "", err_entry.Text
                            });
                        }
                        
                    }

                    // "A" when the group reports IsEmpty, "R" otherwise.
                    WriteSegment(new string[] { implAckFormat ? "AK5" : "IK5", receiverGroup.IsEmpty()?"A":"R"});
                }//end for

                // "A" is the default. It becomes "E" when the non-empty count lies strictly
                // between 0 and the group count, and "R" when that count is 0 with at least one
                // group. For example, 3 groups with 1 non-empty gives "E"; no groups leaves "A".
                String aCode = "A";
                if (transGrp.CountNonEmptyGroups() > 0 && transGrp.CountNonEmptyGroups() < list.Count)
                {
                    aCode = "E";
                }

                if (transGrp.CountNonEmptyGroups() == 0 && list.Count > 0)
                {
                    aCode = "R";
                }

                WriteSegment(new string[] { "AK9", aCode, "" + list.Count,
                    "" + list.Count, "" + transGrp.CountNonEmptyGroups()
                });

                WriteSegment(new string[] { "SE", "" + (segmentCount + 1), tnx_set_id});
            }//end for

            // GE counts the transaction sets written, and IEA reports one group.
            WriteSegment(new string[] { "GE", "" + transaction_set_seg_count, grec_ctrl_num});
            WriteSegment(new string[] { "IEA", "1", instrec_ctrl_num});

            return output.ToString();
        }

        /// <summary>
        /// Separators are written even for empty elements, so element positions stay fixed. Every
        /// segment ends with the terminator and a newline.
        /// </summary>
        private void WriteSegment(string[] segment)
        {

            for ( int x = 0; x < segment.Length; x++ ) {
                if ( x > 0 ) {
                    output.Append( envelope.GetDelimiters().m() );
                }
                output.Append( segment[x] );
            }
            //append segment terminator			
            output.Append( envelope.GetDelimiters().X() + "\n");
            segmentCount++;
        }


        /// <summary>
        /// Each element is either a string or a string[] whose components are joined with the
        /// component delimiter. The first null element ends the segment and drops everything after
        /// it. Any other element type throws InvalidCastException.
        /// </summary>
        private void WriteCompositeSegment(object[] segment)
        {
            int index = 0;
            for ( ; index < segment.Length; index++ ) {
                if ( segment[index] == null ) {
                    break;
                }
                if ( index > 0 ) {
                    output.Append( envelope.GetDelimiters().m() );
                }
                if ( segment[index] is string ) {
                    output.Append( (string)segment[index] );
                }
                else {
                    string[] comp_list = (string[])segment[index];
                    for ( int x = 0; x < comp_list.Length; x++ ) {
                        if ( x > 0 ) {
                            output.Append( envelope.GetDelimiters().Y() );
                        }
                        output.Append( comp_list[x] );
                    }
                }
            }
            //append segment terminator
            output.Append( envelope.GetDelimiters().X() + "\n");
            segmentCount++;
        }

        /// <summary>
        /// private utility method that formats the control number as a zero filled string
        /// representing the integer value
        /// </summary>
        /// <param name="number"></param>
        /// <param name="field_length"></param>
        /// <returns></returns>
        private String ZeroFill(int number, int field_length)
        {
            // Pads only on the left, and numbers already at or beyond field_length are returned
            // unchanged.
            string num_string = "" + number;

            while (num_string.Length < field_length)
            {
                num_string = "0" + num_string;
            }

            return num_string;
        }
        
    }
}
