/*
 * Reads and writes envelope segments for two EDI syntaxes and resolves slash-separated paths in a
 * schema tree. EdiReader holds a spec name, version and document type, and emits them as
 * attributes of a "ts" element. It looks nodes up by path, matching each segment first by child
 * name and then by display tag. EdiGroupNode and EdiInterchangeNode each build four segment
 * definitions when constructed and hand them out by code through GetSegmentDescriptor; their Write
 * methods reset caller-supplied loops against those same shared definitions. EdiInterchangeNode
 * learns its delimiters and version code from the raw ISA text in ParseSegment and checks ISA and
 * GS fields in ValidateSegment.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DataProvider {
    /// <summary>
    /// Root of a schema tree carrying three string properties, each starting empty, which ToElement
    /// writes out as attributes and BuildKey partly combines.
    /// </summary>
    internal sealed class EdiReader: SchemaNode2 {
        private String specName = ""; 
        private String version = ""; 
        private String docType = "";
        public EdiReader(){
            Reset (0);
        }
        /// <summary>
        /// Joins version and document type with a hyphen; for version "5" and docType "X" the key
        /// is "5-X".
        /// </summary>
        public String BuildKey () {
            String result = version + '-' + docType;
            return result;
        }
        public String GetDocType () {
            String result = docType;
            return result;
        }
        /// <summary>
        /// SetTag writes the same docType field that GetDocType, BuildKey and ToElement read.
        /// </summary>
        public void SetTag (String value) {
            docType = value;
        }
        /// <summary>
        /// Returns the stored specName from SetSpecName; no path is computed from the tree.
        /// </summary>
        public String GetPath () {
            String result = specName;
            return result;
        }
        public void SetSpecName (String value) {
            specName = value;
        }
        public String GetVersion () {
            String result = version;
            return result;
        }
        public void SetVersion (String value) {
            version = value;
        }
        /// <summary>
        /// Resolves path through FindNode starting at this node. The result is non-null only when a
        /// node exists at that path and its GetNodeKind() is 1, so the cast is reached only for
        /// that kind and every other kind yields null.
        /// </summary>
        public EdiNodeValue SetName(String path) {
            SchemaNode2 node = FindNode (this, path);
            EdiNodeValue result;
            if ( node != null && node.GetNodeKind () == 1) {
                result = (EdiNodeValue) node;
            } else {
                result = null;
            }
            return result;
        }        
        /// <summary>
        /// Serialises the reader as a "ts" element whose name, docType, specName and version
        /// attributes come from the getters; WriteChildren runs after the element is created with
        /// those attributes, so child nodes go beneath it.
        /// </summary>
        public override ElementDefinition ToElement () {
            ItemList attributes = new ItemList ();
            attributes.Add (NodeFactory.CreateAttribute ("name", GetName ()));
            attributes.Add (NodeFactory.CreateAttribute ("docType", GetDocType ()));
            attributes.Add (NodeFactory.CreateAttribute ("specName", GetPath ()));
            attributes.Add (NodeFactory.CreateAttribute ("version", GetVersion ()));
            ElementDefinition element = NodeFactory.CreateNode ("ts", attributes, ""); WriteChildren (element);
            ElementDefinition result = element;
            return result;
        }
        
        /// <summary>
        /// Drops a leading slash so absolute and relative paths resolve alike; only the first
        /// character is checked, and a null path makes StartsWith throw.
        /// </summary>
        private static String NormalizePath (String path) {
            String result;
            if (path.StartsWith("/", StringComparison.Ordinal)) {
                result = StringHelper.ss(path, 1);
            } else {
                result = path;
            }
            return result;
        }
        
        /// <summary>
        /// Resolves one path segment per call and recurses into the matched child with the rest of
        /// the path. Within one level a name match anywhere among the children beats a tag match,
        /// so a later child named like the segment wins over an earlier child whose DisplayTag
        /// matches. Any unmatched segment, including a parent with no children, makes the whole
        /// lookup return null.
        /// </summary>
        private static SchemaNode2 FindNode (SchemaNode2 parent, String path) {
            path = NormalizePath (path);

            String subPath = path; // subpath

            // A slash at index 0 is not treated as a separator, so that case, like having no slash
            // at all, marks this as the final segment by setting path to null.
            int slash = path.IndexOf ('/');
            if (slash > 0) {
                subPath = StringHelper.yN(subPath, 0, slash);
                path = StringHelper.ss(path, slash + 1);
            } else {
                path = null;
            }

            SchemaNode2 found = null;

            // first look for a child with a matching name.
            for (int i = 0; i < parent.GetChildCount (); i++) {
                found = parent.GetChild (i);
                if (subPath.Equals (found.GetName ())) {
                    break;  // key found
                }
                // Reset so found is null after the loop when no child matched, which is what
                // triggers the tag search below.
                found = null;
            }

            // if not found look for a child with a matching tag
            if (found == null) {
                for (int i = 0; i < parent.GetChildCount (); i++) {
                    found = parent.GetChild (i);
                    if (subPath.Equals (found.DisplayTag ())) {
                        break;  // key found
                    }
                    found = null;
                }
            }

            // if done, return found node
            // if path is null.  If not,
            // loop to next path segment
            // and use found node as new
            // parent
            SchemaNode2 result;
            if (found == null) {
                result = null;
            } else {
                if (path == null) {
                    result = found; // return found node
                } else {
                    result = FindNode (found, path);
                }
            }
            return result;
        }
    }
    
    
    
    
    /// <summary>
    /// Syntax with fixed-width IXS, TXS, TXE and IXE segments and every delimiter set to the NUL
    /// character; its capability queries return constants and several read methods return an empty
    /// string.
    /// </summary>
    internal sealed class EdiGroupNode : SyntaxBase {
        private EdiNodeValue interchangeHeader = new EdiNodeValue ();
        private EdiNodeValue transactionHeader = new EdiNodeValue ();
        private EdiNodeValue transactionTrailer = new EdiNodeValue ();
        private EdiNodeValue interchangeTrailer = new EdiNodeValue ();
        
        /// <summary>
        /// Segment codes are set before the definitions are built; both happen only here, and the
        /// same four definition objects serve the instance for its lifetime.
        /// </summary>
        public EdiGroupNode () {
            InitSegmentCodes ();
            InitDefinitions ();
        }
        
        public override void Reinitialize () { 
            base.Reinitialize ();
        }

        public override int GetSyntaxVersion () { 
            int version = 4;
            return version;
        }

        /// <summary>
        /// All five delimiters are NUL, so no separator character is configured for this syntax.
        /// </summary>
        public override void InitDelimiters (DelimiterSet delimiters) {
            delimiters.SetElementSeparator ((char) 0); 
            delimiters.SetSegmentTerminator ((char) 0); 
            delimiters.SetComponentSeparator ((char) 0); 
            delimiters.SetRepetitionSeparator ((char) 0);
            delimiters.SetReleaseCharacter ((char) 0);
        }

        public override String ReadControlNumber (EdiLoop segment) {
            String result = ""; 
            return result;
        }
        public override String ReadTrailerCount (EdiLoop segment) {
            String result = ""; 
            return result;
        }
        public override String ReadReleaseCode (EdiLoop segment) {
            // The release code is read from value 2, the slot WriteSegmentHeader fills with text
            // taken from offset start + 28 of the header.
            String result = segment.GetValueAt (2);
            return result;
        }
        public override String ReadInterchangeField (EdiLoop segment) {
            String result = ""; 
            return result;
        }
        public override String ReadSegmentCode (EdiLoop segment) {
            // The segment code comes from the text of the first stored field, not from the
            // segment's name.
            String result = segment.GetSegment (0).GetValueText ();
            return result;
        }

        /// <summary>
        /// Tracks the version code across a transaction: TXS sets it from its second field, TXE
        /// clears it, and IXS is left alone. For any other segment that has a definition, still
        /// holds exactly one stored field and whose definition.r() exceeds 1, that one value is
        /// redistributed across the definition's elements.
        /// </summary>
        public override void ValidateSegment (EdiLoop segment) { 
            if ("TXS".Equals (segment.GetName ())) {
                SetVersionCode (segment.GetSegment (1).GetValueText ());     // set version from the TXS version element
            } else {
                if (EdiHelpers.AreEqual (segment.GetName (), "TXE")) {
                    SetVersionCode (""); // set empty
                } else {
                    if (! "IXS".Equals (segment.GetName ()) && ! "TXE".Equals (segment.GetName ())) {
                        // for all other segments verify the length
                        EdiNodeValue definition = segment.GetDefinition ();
                        if (definition != null && segment.GetSegmentCount () == 1 && definition.r () > 1) {
                            // a single stored value is split over several fixed-width elements.
                            RepeatingFieldState field = segment.GetSegment (0);
                            String remaining = field.CurrentValue();
                            
                            // Minimum lengths are not checked here.
                            
                            for (int i = 0; i < definition.r(); i++)
                            {
                                // Each pass reads element i and uses its CountLeafNodes() as that
                                // element's width; when the segment has exactly i fields a new
                                // RepeatingFieldState is appended, so fields are created in order
                                // and the segment ends with one field per pass.
                                SimpleNode element = (SimpleNode) definition.E (i);
                                if (segment.GetSegmentCount() == i)
                                    segment.AddSegment(new RepeatingFieldState());
                                field = segment.GetSegment (i);                            
                                
	                            String value = remaining;
	                            // Text longer than the width is split at the width and the
	                            // remainder carried to the next element; otherwise the value is
	                            // padded with spaces to the full width and nothing remains, so
	                            // every later element gets blank padding only.
	                            if (value.Length > element.CountLeafNodes()){
	                                value = StringHelper.yN(value, 0, element.CountLeafNodes());
	                                remaining = StringHelper.ss(remaining, element.CountLeafNodes());
	                            }
	                            else {
	                                // Example with widths 3 and 4 and stored text "AB": pass 0
	                                // pads by 3 - 2 = 1 space to "AB " and empties remaining, then
	                                // pass 1 appends a field and stores four spaces.
	                                StringBuilder sb = new StringBuilder (value);
	                                SyntaxBase.AppendPadding (element.CountLeafNodes () - value.Length, ' ', sb);
	                                value = sb.ToString();
	                                remaining = "";
	                            }

	                            field.SetCurrentValue (value);
                            }
                        } // definition == null or has no subfields, nothing to check
                    } // END for all other segments verify the length
                } // END if TXE
            } // END if TXS
        }
        /// <summary>
        /// This and the following capability methods return fixed values and read no state, so
        /// changing behaviour means editing the constants.
        /// </summary>
        public override bool SupportsGroups () {
            bool result = false; 
            return result;
        }
        public override bool HasControlNumber () {
            bool result = false; 
            return result;
        }
        public override bool AllowsEmptyValues () {
            bool result = false; 
            return result;
        }
        public override bool AllowsRepeats () {
            bool result = false; 
            return result;
        }
        public override bool AllowsNesting () {
            bool result = false; 
            return result;
        }
        public override bool WritesDetailField () {
            bool result = false; 
            return result;
        }
        public override int GetMaxNesting () {
            int result = 3; 
            return result;
        }
        /// <summary>
        /// Returns null for any counter and text; this syntax builds no segment from raw text here.
        /// </summary>
        public override EdiLoop ParseSegment (Counter counter, String text) {
            EdiLoop result = null; 
            return result;
        }

        /// <summary>
        /// Maps each of the four envelope codes to its shared definition object and returns null
        /// for any other code, including the two empty entries in segmentCodes.
        /// </summary>
        public override EdiNodeValue GetSegmentDescriptor (String code) {
            EdiNodeValue result;
            if ("IXS".Equals(code)) {
                result = interchangeHeader;
            } else if ("TXS".Equals(code)){
                result = transactionHeader;
            } else if ("TXE".Equals(code)) {
                result = transactionTrailer;
            } else if ("IXE".Equals(code)) {
                result = interchangeTrailer;
            }else{
                result = null;
            }
            
            return result;
        }

        public override String BuildHeaderString () {
            String result = "";
            return result;
        }
        
        /// <summary>
        /// Prepares segment as an IXS header by resetting it against the shared interchangeHeader
        /// definition.
        /// </summary>
        public override void WriteStartSegment (EdiLoop segment) {
            segment.ResetWithDefinition(interchangeHeader);
        }
        public override void WriteEndSegment (EdiLoop segment) {
        }
        /// <summary>
        /// When segment still holds one unsplit field, the header values are derived from its raw
        /// text; otherwise it is reset against the TXS definition. In both cases the TXS
        /// definition's parent becomes reader.
        /// </summary>
        public override void WriteSegmentHeader (EdiReader reader, String messageType, EdiLoop segment) {
            if (segment.GetSegmentCount () == 1) { 
                RepeatingFieldState field = segment.GetSegment (0);
                String value = "";
                // The text is captured before SetValueAt(0) overwrites that first value with
                // messageType.
                String text = field.CurrentValue ();
                int start = 0; 
                
                //scan the beginning whitespace for CR & LF characters.
                while (start < text.Length && (text [start] == '\r' || text [start]== '\n')) {
                    ++start;
                }
                // If the text is too short for the version range, the version code keeps its
                // previous value and value stays empty.
                if(start >= 0 && text.Length >= (start + 3 + 2)) {
                    value = StringHelper.yN(text, start + 3, start + 3 + 2);
                    SetVersionCode (value);

                    // value is reused here: it ends up holding the text from offset start + 28, or
                    // empty when the text is shorter than start + 33, and that is what lands in
                    // value 2.
                    if (text.Length >= (start + 33)) {
                        value = StringHelper.yN(text, start + 28, start + 28 + 5);
                    } else {
                        value = "";
                    }
                }          
                
                segment.SetValueAt (0, messageType);
                segment.SetValueAt (1, GetVersionCode ());
                segment.SetValueAt (2, value);
            } else {
                segment.ResetWithDefinition (transactionHeader);
            }
            transactionHeader.SetParent (reader);
        }
        public override void WriteSegmentBody (EdiReader reader, EdiLoop segment, EdiLoop trailer, int count) {
            // The trailer is reset against the shared TXE definition, whatever reader, segment and
            // count hold.
            trailer.ResetWithDefinition (transactionTrailer);
        }
        public override void WriteEndingSegment (EdiLoop segment, EdiLoop trailer, int count) {
            // The trailer is reset against the shared IXE definition.
            trailer.ResetWithDefinition (interchangeTrailer);
        }
        public override void ValidateControlNumber (EdiLoop segment) {
        }
        
        private void InitSegmentCodes () { 
            // Six positions with two empty entries; the empty codes have no definition in
            // GetSegmentDescriptor.
            segmentCodes = new String[] { "IXS", "", "TXS", "TXE", "", "IXE" }; 
        }
        
        private void InitDefinitions () {
            interchangeHeader.U (); transactionHeader.U (); transactionTrailer.U (); interchangeTrailer.U ();
            
            this.DefineSegment ("IXS", interchangeHeader);
            this.DefineSegment ("TXS", transactionHeader);
            this.DefineSegment ("TXE", transactionTrailer);
            this.DefineSegment ("IXE", interchangeTrailer);
        }
        
        /// <summary>
        /// Only TXS and TXE receive elements; IXS and IXE are only named. Arguments to s follow the
        /// order DefineElement passes them in EdiInterchangeNode: name, data type, minimum length,
        /// maximum length, required flag, description.
        /// </summary>
        private void DefineSegment (String code, EdiNodeValue definition) {
            definition.SetName (code);
            definition.U (code);
            if ("TXS".Equals (code)) {
                definition.s ("Type", 4, 3, 3, true, "Message Type");
                definition.s ("Version", 4, 2, 2, true, "Version Number");
                definition.s ("CtrlNum", 4, 5, 5, true, "Control Number");
            } else if ("TXE".Equals (code)) {
                // Both TXE elements are unnamed and optional, with lengths from 1 up to 10 and up
                // to 5.
                definition.s ("", 4,  1, 10, false, "Number of Included Segments");
                definition.s ("", 4,  1,  5, false, "Number of Included Functional Groups");
            }
        }
    }
    
    
    
    /// <summary>
    /// X12-style interchange syntax for the ISA, GS, GE and IEA envelope segments. Flags set at
    /// construction steer ISA validation and delimiter handling, and the definitions are rebuilt
    /// whenever leniency changes.
    /// </summary>
    internal sealed class EdiInterchangeNode : SyntaxBase {
        /// <summary>
        /// Gates reading a repetition separator from ISA11 in ParseSegment.
        /// </summary>
        private bool validateElements = false;
        /// <summary>
        /// Enables the per-field length check on ISA in ValidateSegment.
        /// </summary>
        private bool checkLengths = true;
        /// <summary>
        /// When true, ISA values below an element's n() bound are accepted.
        /// </summary>
        private bool allowShortFields = false;
        /// <summary>
        /// When false, a space in ISA16 is not adopted as the component separator.
        /// </summary>
        private bool keepTrailingSpace = true;
        /// <summary>
        /// Selects a GS04 minimum length of 6 instead of 8 in DefineSegment.
        /// </summary>
        private bool shortYear = false;
        /// <summary>
        /// One parser reused by every ParseSegment call and reset by ResetState.
        /// </summary>
        private ParserBase parser = new ParserBase ();
        private EdiNodeValue interchangeHeader = new EdiNodeValue ();
        private EdiNodeValue groupHeader = new EdiNodeValue ();
        private EdiNodeValue groupTrailer = new EdiNodeValue ();
        private EdiNodeValue interchangeTrailer = new EdiNodeValue ();
        
        /// <summary>
        /// Both constructors set the same defaults except validateElements, then build segment
        /// codes and definitions; the definitions depend on shortYear and IsLenient at that moment.
        /// </summary>
        public EdiInterchangeNode () {
            validateElements = false;
            checkLengths = true;
            allowShortFields = false;
            keepTrailingSpace = true;
            shortYear = false;
            this.InitSegmentCodes ();
            InitDefinitions ();
        }
        
        public EdiInterchangeNode (bool validate) {
            validateElements = validate;
            checkLengths = true;
            allowShortFields = false;
            keepTrailingSpace = true;
            shortYear = false;
            this.InitSegmentCodes ();
            InitDefinitions ();
        }
        
        public void SetValidateElements (bool validate) {
            validateElements = validate;
        }
        
        public void SetCheckLengths (bool checkLengths) {
            this.checkLengths = checkLengths;
        }
        
        public void SetAllowShortFields (bool allowShortFields) {
            this.allowShortFields = allowShortFields;
        }
        public void SetKeepTrailingSpace (bool keepTrailingSpace) {
            this.keepTrailingSpace = keepTrailingSpace;
        }
        /// <summary>
        /// Rebuilds the definitions only on a real change; the base call comes first so
        /// DefineElement already sees the new IsLenient value.
        /// </summary>
        public override void SetLenient (bool lenient) {
            if (lenient != IsLenient()) {
                base.SetLenient (lenient); InitDefinitions ();
            }
        }
        /// <summary>
        /// Applies the change to element 3 of the existing GS definition right away and stores it,
        /// so a later rebuild through InitDefinitions gives GS04 the matching minimum; passing the
        /// current value does nothing.
        /// </summary>
        public void SetFourDigitYear (bool shortYear) {
            if (shortYear != this.shortYear) {
                this.shortYear = shortYear;
                ((SimpleNode) groupHeader.E (3)).W (shortYear ? 6 : 8);  //GS04 date length
            }
        }

        public override int GetSyntaxVersion () { 
            int version = 0;
            return version;
        }
        public override void InitDelimiters (DelimiterSet delimiters) {
            delimiters.SetElementSeparator ('*'); 
            delimiters.SetSegmentTerminator ('~'); 
            delimiters.SetComponentSeparator ('>'); 
            delimiters.SetRepetitionSeparator ('^');
            delimiters.SetReleaseCharacter ((char)0);
        }

        /// <summary>
        /// Clears the parser and restores validateElements, allowShortFields and keepTrailingSpace
        /// to their defaults; checkLengths and shortYear keep their current values.
        /// </summary>
        public override void ResetState () { 
            base.ResetState (); 
            parser.ResetParser (); 
            validateElements = false; 
            allowShortFields = false; 
            keepTrailingSpace = true;
        }

        public override String ReadControlNumber (EdiLoop segment) {
            String result = segment.GetValueAt (12);
            return result;
        }
        public override String ReadTrailerCount (EdiLoop segment) {
            String result = segment.GetValueAt (5);
            return result;
        }
        public override String ReadReleaseCode (EdiLoop segment) {
            String result = segment.GetValueAt (1);
            return result;
        }
        public override String ReadSegmentCode (EdiLoop segment) {
            String result = segment.GetValueAt (0);
            return result;
        }
        /// <summary>
        /// Only GS and ISA are checked; segments with any other name pass untouched.
        /// </summary>
        public override void ValidateSegment (EdiLoop segment) {
            if ("GS".Equals (segment.GetName()) ){
                // GS needs more than 7 fields so that index 7, GS08, exists before it becomes the
                // version code.
                if (segment.GetSegmentCount() <= 7) {
                    throw new ArchiveException (1101, "Invalid segment: Missing elements in GS. Cannot parse version value.");
                }
                SetVersionCode (segment.GetSegment (7).CurrentValue ());   // set version to GS08
            } else if ("ISA".Equals (segment.GetName()) ){
                if (segment.GetSegmentCount() < 16) {
                    throw new ArchiveException (1102, "Invalid segment: Missing elements in ISA or ISA too short.");
                }

                // When enabled, every ISA field with a SimpleNode particle is checked: a value
                // longer than CountLeafNodes() always fails, while the n() bound is waived by
                // allowShortFields. Fields without a particle are skipped.
                if(checkLengths) {
                    for (int i = 0; i < segment.GetSegmentCount (); i++) {
                        RepeatingFieldState field = segment.GetSegment (i);
                        SimpleNode element = (SimpleNode) field.GetParticle ();
                        if (element != null) {
                            //check lengths
                            String fieldValue = field.CurrentValue();
                            if (fieldValue.Length > element.CountLeafNodes() || (!allowShortFields && (fieldValue.Length < element.n()))) {
		                            String message = "Value for field " + element.Y() + " has length (" + fieldValue.Length + ") outside of range [" + element.n()
		                                + "," + element.CountLeafNodes() + "]." ;
                                throw new ArchiveException (1099, message);
                            }
                        }
                    }// END for each field in ISA
                }

                //check date
                RepeatingFieldState dateField = segment.GetSegment (8);
                // The date and time checks run even when checkLengths is false: ISA09 must be six
                // digits and ISA10 four digits, and each must also pass IsValidDate.
                String value = dateField.CurrentValue();
                if(value.Length != 6 || ! EdiHelpers.IsDigits (value) || ! EdiHelpers.IsValidDate (value, "")) {
    		            throw new ArchiveException (1103, "ISA09 contains invalid date.");
                }

                dateField = segment.GetSegment (9);
                value = dateField.CurrentValue ();
                if(value.Length != 4 || ! EdiHelpers.IsDigits (value) || ! EdiHelpers.IsValidDate (value, "")){
	                   throw new ArchiveException (1104, "ISA10 contains invalid time.");
                }
            }
        }

        /// <summary>
        /// Groups are supported only when a version code is set and it parses to at least 402; a
        /// code parsing to 401 gives false and one parsing to 402 gives true.
        /// </summary>
        public override bool SupportsGroups () {
            String code = GetVersionCode ();
            bool result=!EdiHelpers.IsEmpty(code);
            if(result){
                int number = EdiHelpers.ParseInt (code);
                result = (number >= 402);
            }
            return result;
        }

        /// <summary>
        /// Parses the raw ISA text once to discover the interchange's delimiters and version, then
        /// stores them with SetDelimiters.
        /// </summary>
        public override EdiLoop ParseSegment (Counter counter, String text) {
            if (! text.StartsWith ("ISA", StringComparison.Ordinal)) {
                throw new ArchiveException (1003, "Did not find ISA segment");
            }
            // The element separator is the character right after "ISA"; the segment terminator is
            // the last character unless that is CR or LF, in which case NUL is used.
            char elementSeparator = text [3];
            DelimiterSet separators = new DelimiterSet ();

            char terminator = text [text.Length-1];
            if (terminator == '\r' || terminator == '\n')
                terminator = '\0';

            // Component and repetition separators are cleared for this first pass so that only the
            // element separator and terminator split the ISA; both are filled in from the parsed
            // fields afterwards.
            separators.Sa (GetDelimiters ()); separators.SetElementSeparator (elementSeparator); separators.SetSegmentTerminator (terminator); separators.SetComponentSeparator ('\0'); separators.SetRepetitionSeparator ('\0');
            EdiNodeValue definition = GetSegmentDescriptor ("ISA");
            parser.Reset (); parser.SetSeparators (separators); parser.SetContext (definition); parser.ParseText (counter, text); parser.Finish ();
            EdiLoop segment = parser.GetCompletedSegment ();
            // The component separator is the first character of the last field, ISA16 in a segment
            // of exactly 16 fields; an empty field gives NUL, and a space gives NUL when
            // keepTrailingSpace is false.
            if (segment.GetSegmentCount () >= 16) {
                RepeatingFieldState field = segment.GetSegment (segment.GetSegmentCount ()-1);
                String value = field.CurrentValue();
                char separator = value.Length>0?value[0]:'\0';
                if (!keepTrailingSpace && (separator == ' ')) separator = '\0';
                separators.SetComponentSeparator (separator);
                // GetSegment(11) is ISA12; its text becomes the version code, and if ParseInt
                // throws on it, 401 is used.
                field = segment.GetSegment (11);
                SetVersionCode (field.CurrentValue ());
                int version = 401;
                try {
                    version = EdiHelpers.ParseInt (GetVersionCode());
                } catch (Exception) {
                    //not a number, just default to 401 handling for now
                }
                
                // From version 404 with validateElements on, ISA11's IsEnabled() character becomes
                // the repetition separator unless it is 'U', the same character WriteStartSegment
                // writes.
                if (version >= 404 && validateElements) {
                    field = segment.GetSegment (10);
                    if(field.IsEnabled () != 'U')
                        separators.SetRepetitionSeparator (field.IsEnabled ());
                }
                SetDelimiters (separators);
            } else {
                segment.SetName ("ISA");
            }
            EdiLoop result = segment;
            return result;
        }

        /// <summary>
        /// Returns the shared definitions; ST and SE have no definition here and map to null like
        /// any unknown code.
        /// </summary>
        public override EdiNodeValue GetSegmentDescriptor (String code) {
            EdiNodeValue result;
            if ("ISA".Equals (code)) {
                result = interchangeHeader;
            } else if ("GS".Equals (code)){
                result = groupHeader;
            } else if ("GE".Equals (code)){
                result = groupTrailer;
            } else if ("IEA".Equals (code)){
                result = interchangeTrailer;
            }else{
                result = null;
            }
            
            return result;
        }

        public override String BuildHeaderString () {
            String result = "";
            return result;
        }

        /// <summary>
        /// Builds an ISA header from the shared definition, writing the current component separator
        /// into value 15 and 'U' into value 10.
        /// </summary>
        public override void WriteStartSegment (EdiLoop segment) {
            //interch header
            segment.ResetWithDefinition (GetSegmentDescriptor ("ISA"));
            segment.SetValueAt (15, GetDelimiters ().GetComponentSeparator () + "");

            segment.SetValueAt (10, "U"); //standards repository type.
        }

        /// <summary>
        /// Builds a GS group header from the shared definition, with the current version code in
        /// value 7.
        /// </summary>
        public override void WriteEndSegment (EdiLoop segment) {
            //group header
            segment.ResetWithDefinition (GetSegmentDescriptor ("GS"));
            segment.SetValueAt (7, GetVersionCode ());
        }

        /// <summary>
        /// With a reader, the header is reset against the reader's first child; without one only
        /// the name ST is set. messageType goes into value 0 in both cases.
        /// </summary>
        public override void WriteSegmentHeader (EdiReader reader, String messageType, EdiLoop segment) {
            if (reader != null) {
                segment.ResetWithDefinition (reader.GetSegment (0));
            } else {
                segment.SetName ("ST");
            }
            segment.SetValueAt (0, messageType);
        }

        /// <summary>
        /// Requires a control-number value at a position that depends on which of the first three
        /// segment codes the name matches, checked in that order: 12, 5 or 1. Names matching none
        /// of them pass.
        /// </summary>
        public override void ValidateControlNumber (EdiLoop segment) {
            if (IsFirstSegmentCode (segment.GetName ())) {
                if (!segment.HasValue (12)) {
                    throw EdiHelpers.MissingFieldValueError (segment.GetDisplayName (), "Control Number");
                }
            } else if (IsSecondSegmentCode (segment.GetName ())) {
                if (!segment.HasValue (5)) {
                    throw EdiHelpers.MissingFieldValueError (segment.GetDisplayName (), "Control Number");
                }
            } else if (IsThirdSegmentCode (segment.GetName ())) {
                if (!segment.HasValue (1)) {
                    throw EdiHelpers.MissingFieldValueError (segment.GetDisplayName (), "Control Number");
                }
            }
        }
        
        /// <summary>
        /// Every ISA element has equal minimum and maximum length, for example ISA06 at exactly 15,
        /// while most GS, GE and IEA elements allow a range; GS04's minimum follows shortYear at
        /// build time.
        /// </summary>
        private void DefineSegment (String code, EdiNodeValue definition) {
            definition.SetName (code);
            definition.U (code);
            
            if (EdiHelpers.AreEqual (code, "ISA")) {
                this.DefineElement (definition, "ISA01", 1, 2,  2, false, "Authorization Information Qualifier");
                this.DefineElement (definition, "ISA02", 3, 10, 10, false, "Authorization Information");
                this.DefineElement (definition, "ISA03", 1, 2,  2, false, "Security Information Qualifer");
                this.DefineElement (definition, "ISA04", 3, 10, 10, false, "Security Information");
                this.DefineElement (definition, "ISA05", 1, 2,  2, false, "Interchange ID Qualifier");
                this.DefineElement (definition, "ISA06", 1, 15, 15, false, "Interchange Sender ID");
                this.DefineElement (definition, "ISA07", 1, 2,  2, false, "Interchange ID Qualifier");
                this.DefineElement (definition, "ISA08", 1, 15, 15, false, "Interchange Receiver ID");
                this.DefineElement (definition, "ISA09", 5,  6,  6, false, "Interchange Date");
                this.DefineElement (definition, "ISA10", 6,  4,  4, false, "Interchange Time");
                this.DefineElement (definition, "ISA11", 1,  1,  1, false, "Interchange Control Standards Identifier");
                this.DefineElement (definition, "ISA12", 1,  5,  5, false, "Interchange Control Version Number Code");
                this.DefineElement (definition, "ISA13", 4,  9,  9, false, "Inter Control Number");
                this.DefineElement (definition, "ISA14", 1,  1,  1, false, "Acknowlegment Requested Code");
                this.DefineElement (definition, "ISA15", 1,  1,  1, false, "Interchange Usage Indicator Code");
                this.DefineElement (definition, "ISA16", 1,  1,  1, false, "Component Element Separator");
            
            } else if (EdiHelpers.AreEqual (code, "GS")) {
                this.DefineElement (definition, "GS01", 1,  2,  2, false, "Functional Identifier Code");
                this.DefineElement (definition, "GS02", 1,  2, 15, false, "Application Sender's Code");
                this.DefineElement (definition, "GS03", 1,  2, 15, false, "Application Receiver's Code");
                this.DefineElement (definition, "GS04", 5,  shortYear ? 6 :  8,  8, false, "Date");
                this.DefineElement (definition, "GS05", 6,  4,  8, false, "Time");
                this.DefineElement (definition, "GS06", 4,  1,  9, false, "Group Control Number");
                this.DefineElement (definition, "GS07", 1,  1,  2, false, "Responsible Agency Code");
                this.DefineElement (definition, "GS08", 1,  1, 12, false, "Version / Release / Industry Identifier Code");
            
            } else if (EdiHelpers.AreEqual (code, "GE")) {
                this.DefineElement (definition, "GE01", 4,  1,  6, false, "Number of Transaction Sets Included");
                this.DefineElement (definition, "GE02", 4,  1,  9, false, "Group Control Number");
            
            } else if (EdiHelpers.AreEqual (code, "IEA")) {
                this.DefineElement (definition, "IEA01", 4,  1,  5, false, "Number of Included Functional Groups");
                this.DefineElement (definition, "IEA02", 4,  9,  9, false, "Interchange Control Number");
            }
        }
        
        /// <summary>
        /// Passes the arguments straight to definition.s; in lenient mode ValidationReporter.q is
        /// then applied with the description, which is why SetLenient rebuilds every definition.
        /// </summary>
        private void DefineElement (EdiNodeValue definition, String name, int dataType, int minLength, int maxLength, bool required, String description) {
            definition.s (name, dataType, minLength, maxLength, required, description);
            if (IsLenient()) {
                ValidationReporter.q (0, (SimpleNode) definition.E (definition.r() - 1), description);
            }
        }

        private void InitSegmentCodes () {
            segmentCodes = new String[] { "ISA", "GS", "ST", "SE", "GE", "IEA" };
        }

        /// <summary>
        /// Called from both constructors and from SetLenient; each definition goes through U()
        /// before DefineSegment refills it.
        /// </summary>
        private void InitDefinitions () {
            interchangeHeader.U (); groupHeader.U (); groupTrailer.U (); interchangeTrailer.U ();
            
            DefineSegment ("ISA", interchangeHeader);
            DefineSegment ("GS", groupHeader);
            DefineSegment ("GE", groupTrailer);
            DefineSegment ("IEA", interchangeTrailer);
        }
    }
}
