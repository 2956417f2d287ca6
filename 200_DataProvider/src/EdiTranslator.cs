/*
 * Converts an interchange, read one character at a time from a stream, a file or an in-memory
 * string, into another form through a paired reader and writer. It can also build a sample XML
 * skeleton from the loaded schema. Translate checks the format pair, resets and configures both
 * sides, picks the input source, and afterwards checks that no segment or envelope was left open.
 * While parsing, the public On... sink methods track open envelope levels in the openState bit
 * mask and keep a stack of loop names for element paths; they pass each envelope, loop and segment
 * to both the listener events and the writer. Output bytes go to an output stream if one exists,
 * otherwise they collect in an in-memory buffer, and settings arrive as ConfigEntry objects
 * through ReadSetting.
 */
namespace DataProvider {
using System;
using System.Text;
using System.IO;
using System.ComponentModel;
    /// <summary>
    /// Passes itself to its own reader as sink and error sink, so the reader's callbacks land in
    /// the On... methods below; it also overrides several X12ParserSettings members so the writer
    /// follows the same settings.
    /// </summary>
    internal class EdiTranslator: X12ParserSettings, IEdiConfigurable, IEdiEventSink {
        /// <summary>
        /// When true, SetInputFormat maps public format codes onto componentType and inputFormat,
        /// and Translate rejects equal input and output formats; when false the code is stored as
        /// given.
        /// </summary>
        protected internal bool formatSelectable;
        /// <summary>
        /// Used as input only when neither inputStream nor inputFileName is set.
        /// </summary>
        private string inputText = "";
        private string inputFileName = "";
        /// <summary>
        /// Collects writer output when no outputStream exists; its text is what GetUseXmlComments
        /// returns.
        /// </summary>
        private TextBuilder outputBuffer = new TextBuilder();
        private string outputFileName = "";
        /// <summary>
        /// Custom delimiters, started from the standard defaults by the ReadSetting delimiter keys;
        /// while null, GetDelimiterSet builds defaults on demand.
        /// </summary>
        private DelimiterSet delimiters = null;
        private string renamingRulesData = "";
        /// <summary>
        /// Name passed to Encoding.GetEncoding for streams and to SystemUtils.OpenReader for files;
        /// it is also the writer encoding when outputEncodingName is empty.
        /// </summary>
        private string encodingName = "ASCII";
        private string outputEncodingName = "";
        /// <summary>
        /// These meta XML strings are applied to the X12XmlConverter handler on each SetStandardId
        /// whose handler has syntax version 2.
        /// </summary>
        private string ixMetaXml = "";
        private string gsMetaXml = "";
        private string txMetaXml = "";
        private string namespaceUri = "http://www.edi.example";
        /// <summary>
        /// When false, CreateOutputStream refuses a name for which EdiHelpers.IsValidUom reports
        /// true.
        /// </summary>
        private bool overwriteOutput;
        /// <summary>
        /// 0 selects the delimited reader path in ConfigureTranslation, 1 reads through standard id
        /// 2 and 2 through standard id 6; outputFormat uses the same 1 and 2 meanings for the
        /// writer.
        /// </summary>
        private int inputFormat;
        private int outputFormat;
        /// <summary>
        /// Also decides whether EndInterchange, EndGroup and EndTransaction write trailers for
        /// delimited input, and whether AppendSegment keeps footer segments.
        /// </summary>
        private bool includeFooters;
        /// <summary>
        /// Copied at the start of Translate; decides whether an outputStream supplied from outside
        /// is closed afterwards.
        /// </summary>
        private bool closeStreamAfterTranslate;
        private bool crossFieldValidation;
        private bool fieldDatatypeValidation;
        private bool expandQualifierValues;
        private int selectedIndex;
        /// <summary>
        /// Selects the standard family: 0 to 4 come from SetInputFormat or SetStandardId, and
        /// ConfigureTranslation also handles 5. Changing it through SetComponentType drops custom
        /// delimiters.
        /// </summary>
        private int componentType;
        /// <summary>
        /// Passed unchanged to writer.SetSegmentSuffix; ResetState sets it to 3.
        /// </summary>
        private int segmentSuffix;
        /// <summary>
        /// Bit mask of open envelope levels: 1 interchange, 2 functional group, 4 transaction set.
        /// CheckComplete fails if any bit is still set after parsing.
        /// </summary>
        private int openState;
        private string isaDelimiter;
        /// <summary>
        /// True once any delimiter key was written. SetStandardId and ConfigureTranslation then
        /// push the custom set to handler and writer, and BeginInterchange stops copying the
        /// input's delimiters.
        /// </summary>
        private bool delimitersSet;
        private bool useSchemaId;
        private bool preserveWhitespace;
        private bool allowShortIsa;
        /// <summary>
        /// Makes OnTransactionStart open a group when none is open and OnInterchangeEnd close it,
        /// and makes GenerateXmlEdi emit a FunctionalGroup wrapper.
        /// </summary>
        private bool alwaysOutputFunctionalGroup;
        private bool outputDelimitersAttr;
        private bool includeMeta;
        private bool includeNullAttr;
        /// <summary>
        /// Set for the length of Translate so an overlapping call fails in CheckBusy.
        /// </summary>
        private bool busy;
        private EdiReader2 reader;
        private EdiWriter writer;
        /// <summary>
        /// Most recently reported envelope or segment; GetFieldValue reads from it.
        /// </summary>
        private EdiLoop currentLoop;
        /// <summary>
        /// Stack of loop names pushed and popped by PushPathSegment and PopPathSegment; BuildPath
        /// joins it into element paths.
        /// </summary>
        private ItemList pathSegments = new ItemList();
        /// <summary>
        /// Parallel to renameTo: the entry at index i is replaced by the renameTo entry at the same
        /// index.
        /// </summary>
        private ItemList renameFrom = new ItemList();
        private ItemList renameTo = new ItemList();
        private ItemList pendingItems = new ItemList();
        private ItemList extraItems = new ItemList();
        private TextBuilder scratchBuffer = new TextBuilder();
        private StreamWrapper inputStream = null;
        private StreamWrapper outputStream = null;
        /// <summary>
        /// Null when the constructor's first argument does not implement IEdiEventListener; every
        /// Raise method then does nothing.
        /// </summary>
        private IEdiEventListener listener;

        /// <summary>
        /// The first argument becomes the listener only when it implements IEdiEventListener; the
        /// second goes to the base settings constructor. The reader and writer must exist before
        /// ResetState runs, because ResetState calls reader.Reset and a writer method.
        /// </summary>
        public EdiTranslator(object c, object aa): base(aa) {
            if (c != null && c is IEdiEventListener) {
                this.listener = (IEdiEventListener)c;
            }

            // The reader receives this object, which is where its callbacks and errors arrive.
            this.reader = new EdiReader2(this);
            this.reader.SetErrorSink(this);
            this.writer = new EdiWriter(this, new object());
            this.currentLoop = null;
            this.closeStreamAfterTranslate = true;
            this.crossFieldValidation = false;
            this.fieldDatatypeValidation = false;
            this.includeFooters = true;
            this.encodingName = "ASCII";
            this.namespaceUri = "http://www.edi.example";
            this.formatSelectable = true;
            this.outputDelimitersAttr = true;
            this.includeMeta = true;
            this.includeNullAttr = true;
            this.expandQualifierValues = false;
            // Clears any custom delimiters before ResetState sets componentType to 1, so
            // GetDelimiterSet starts from that standard's defaults.
            this.ResetDelimiters();
            this.ResetState();
        }
        /// <summary>
        /// Returns per-run and per-source state to defaults: input format 0, output format 1,
        /// componentType 1, no file names or streams, empty buffers and lists, and a reset reader.
        /// Encoding names, validation flags and the meta XML strings keep their values.
        /// </summary>
        private void ResetState() {
            this.overwriteOutput = false;
            this.inputFormat = 0;
            this.outputFormat = 1;
            this.inputText = "";
            this.inputFileName = "";
            this.outputBuffer.s();
            this.outputFileName = "";
            this.inputStream = null;
            this.outputStream = null;
            this.selectedIndex = -1;
            this.componentType = 1;
            this.segmentSuffix = 3;
            this.openState = 0;
            this.delimitersSet = false;
            this.useSchemaId = false;
            this.preserveWhitespace = false;
            this.allowShortIsa = false;
            this.isaDelimiter = "";
            this.alwaysOutputFunctionalGroup = false;
            this.busy = false;
            this.currentLoop = null;
            this.pathSegments.Clear();
            this.renameFrom.Clear();
            this.renameTo.Clear();
            this.extraItems.Clear();
            this.reader.Reset();
            this.writer.GetOutputCommentsToJson();
            this.pendingItems.Clear();
            this.scratchBuffer.s();
        }

        public void SetInputFileName(string c) {
            this.inputFileName = c;
        }
        /// <summary>
        /// Returns the text collected in outputBuffer by WriteOutputBytes when output did not go to
        /// a stream; Translate clears the buffer when it starts.
        /// </summary>
        public string GetUseXmlComments() {
            string aa = this.outputBuffer.E();
            return aa;
        }

        public string GetEncodingName() {
            string c = this.encodingName;
            return c;
        }
        public void SetEncodingName(string c) {
            this.encodingName = c;
        }

        public string GetOutputEncodingName() {
            string c = this.outputEncodingName;
            return c;
        }
        public void SetOutputEncodingName(string c) {
            this.outputEncodingName = c;
        }
        /// <summary>
        /// Returns componentType, the value ReadSetting reports for the ComponentType key.
        /// </summary>
        public int GetPosition() {
            int c = this.componentType;
            return c;
        }
        /// <summary>
        /// A change drops custom delimiters, because they were built from the previous standard's
        /// defaults; setting the same value keeps them.
        /// </summary>
        public void SetComponentType(int c) {
            if (this.componentType != c) {
                this.componentType = c;
                this.ResetDelimiters();
            }
        }
        /// <summary>
        /// With formatSelectable, codes 2 to 6 choose componentType 0 to 4 with delimited input
        /// (inputFormat 0), code 0 selects inputFormat 1 and any other code inputFormat 2. Example:
        /// code 4 gives componentType 2 and inputFormat 0, while code 1 gives inputFormat 2 and
        /// leaves componentType as it was.
        /// </summary>
        public void SetInputFormat(int c) {
            if (this.formatSelectable) {
                if (c == 2) {
                    this.SetComponentType(0);
                    this.inputFormat = 0;
                } else if (c == 3) {
                    this.SetComponentType(1);
                    this.inputFormat = 0;
                } else if (c == 4) {
                    this.SetComponentType(2);
                    this.inputFormat = 0;
                } else if (c == 5) {
                    this.SetComponentType(3);
                    this.inputFormat = 0;
                } else if (c == 6) {
                    this.SetComponentType(4);
                    this.inputFormat = 0;
                } else if (c == 0) {
                    this.inputFormat = 1;
                } else {
                    this.inputFormat = 2;
                }
            } else {
                // Without formatSelectable the raw code is stored, so a value other than 0, 1 or 2
                // makes ConfigureTranslation skip the per-standard setup.
                this.inputFormat = c;
            }
        }

        public void SetOverwriteOutput(bool c) {
            this.overwriteOutput = c;
        }

        public void SetUseSchemaId(bool c) {
            this.useSchemaId = c;
        }

        /// <summary>
        /// Maps a standard id onto componentType (0 to 1, 1 to 0, 3 to 2, 4 to 3, 5 to 4) and
        /// leaves componentType alone for any other id, such as 2 and 6, which ConfigureTranslation
        /// uses for non-delimited input. It then lets the base select the handler and configures
        /// that handler and the reader.
        /// </summary>
        public override void SetStandardId(int c) {
            int aa = this.componentType;
            switch (c) {
            case 0:
                aa = 1;
                break;
            case 1:
                aa = 0;
                break;
            case 3:
                aa = 2;
                break;
            case 4:
                aa = 3;
                break;
            case 5:
                aa = 4;
                break;
            }
            // Runs before base.SetStandardId, so any delimiter reset happens before the new
            // handler may receive delimiters below.
            this.SetComponentType(aa);
            base.SetStandardId(c);
            SyntaxBase ab = this.GetStandardHandler();
            // Syntax version 2 is the X12XmlConverter handler; only it receives the stored meta
            // XML strings, the base's comment level and the preserveWhitespace flag.
            if (ab.GetSyntaxVersion() == 2) {
                X12XmlConverter ac = (X12XmlConverter)ab;
                ac.IsFifthSegmentCode(this.ixMetaXml);
                ac.SetGroupSchema(this.gsMetaXml);
                ac.IsThirdSegmentCode(this.txMetaXml);
                ac.SetOutputLevel(base.GetUseXmlComments());
                ac.SetValidateSchema(this.preserveWhitespace);
            }
            // The custom set reaches the handler only once a delimiter key has been written.
            if (this.delimitersSet) {
                ab.SetDelimiters(this.GetDelimiterSet());
            }
            // The reader always parses with the handler just selected.
            this.reader.SetSyntax(ab);
        }
        public bool GetExpandQualifierValues() {
            bool c = this.expandQualifierValues;
            return c;
        }
        public void SetExpandQualifierValues(bool c) {
            this.expandQualifierValues = c;
        }
        /// <summary>
        /// Runs one translation: rejects calls while busy and the unsupported format pairs, resets
        /// and configures reader and writer, opens the output file if needed, parses the chosen
        /// input, and checks that nothing was left open.
        /// </summary>
        public void Translate() {
            this.CheckBusy();
            // Formats 1 and 2 are the pair named in the message; both directions are rejected.
            bool ab = (this.inputFormat == 1 && this.outputFormat == 2) || (this.inputFormat == 2 && this.outputFormat == 1);
            if (ab) {
                throw new ArchiveException(1105, "Translation between JSON and XML is not supported.");
            }
            // Example: inputFormat 0 and outputFormat 0 with formatSelectable throws 1105, while
            // the same pair without formatSelectable passes this check.
            ab = this.formatSelectable && this.inputFormat == this.outputFormat;
            if (ab) {
                throw new ArchiveException(1105, "InputFormat and OutputFormat must be different.");
            }
            // PrepareTranslation resets the reader and must come before ConfigureTranslation,
            // which then gives the reader its syntax and options.
            this.PrepareTranslation();
            this.ConfigureTranslation();
            this.outputBuffer.s();
            this.busy = true;
            // A stream supplied from outside is closed only when closeStreamAfterTranslate is
            // true; a stream opened here from outputFileName is always closed.
            bool c = this.closeStreamAfterTranslate;
            try {
                // The file is opened only when no outputStream was set and outputFileName is not
                // empty; an existing stream wins over the name.
                ab = this.outputStream != null || EdiHelpers.IsEmpty(this.outputFileName);
                if (!ab) {
                    c = true;
                    this.outputStream = this.CreateOutputStream(this.outputFileName);
                }
                // Input order of precedence: inputStream, then inputFileName, then inputText.
                ab = this.inputStream != null;
                if (ab) {
                    this.ParseStream(this.inputStream);
                } else {
                    ab = EdiHelpers.IsEmpty(this.inputFileName);
                    if (!ab) {
                        this.ParseFile(this.inputFileName);
                    } else {
                        this.ParseString(this.inputText);
                    }
                }
                // Reached only when parsing did not throw.
                this.CheckComplete();
            } finally {
                // Cleared even on failure, so the component can run again after an exception.
                this.busy = false;
                ab = c && this.outputStream != null;
                if (ab) {
                    try {
                        // If CloseStream throws IOException the error is ignored and outputStream
                        // keeps its reference.
                        this.outputStream.CloseStream();
                        this.outputStream = null;
                    } catch (IOException) { }
                }
            }
        }
        /// <summary>
        /// Clears the meta XML strings and restores the namespace, then calls ResetState;
        /// encodings, validation flags and the other ReadSetting options are not touched.
        /// </summary>
        public virtual void ResetSettings() {
            this.ixMetaXml = "";
            this.gsMetaXml = "";
            this.txMetaXml = "";
            this.namespaceUri = "http://www.edi.example";
            this.ResetState();
        }
        /// <summary>
        /// Keeps the writer in step with the base: after the base applies the options, the writer
        /// gets base.GetPosition() as its text encoding value and the same options string.
        /// </summary>
        public override void ApplyOptions(string c) {
            base.ApplyOptions(c);
            this.writer.SetTextEncoding(base.GetPosition());
            this.writer.ApplyOptions(c);
        }
        /// <summary>
        /// The writer gets the same schema document, so reading and writing use one schema.
        /// </summary>
        public override void SetSchemaDocument(EdiSchema2 c) {
            base.SetSchemaDocument(c);
            this.writer.SetSchemaDocument(c);
        }
        /// <summary>
        /// The stream overload passes the writer the schema the base ended up with, not the stream
        /// itself.
        /// </summary>
        public override void ApplyOptions(StreamWrapper c) {
            base.ApplyOptions(c);
            this.writer.SetTextEncoding(base.GetPosition());
            this.writer.SetSchemaDocument(this.GetSchemaDocument());
        }
        /// <summary>
        /// A bare key reads a setting and returns its text; for most keys any other entry writes it
        /// and the method returns "". Booleans come back as "True" or "False" through C# bool
        /// formatting, and delimiters as a single character.
        /// </summary>
        protected internal override string ReadSetting(ConfigEntry c) {
            if (c.KeyIs("Encoding")) {
                if (c.IsBareKey()) {
                    return this.GetEncodingName();
                } else {
                    this.SetEncodingName(c.GetValue());
                }
            }
            if (c.KeyIs("OutputEncoding")) {
                if (c.IsBareKey()) {
                    return this.GetOutputEncodingName();
                } else {
                    this.SetOutputEncodingName(c.GetValue());
                }
            } else if (c.KeyIs("CrossFieldValidationEnabled")) {
                if (c.IsBareKey()) {
                    return "" + this.crossFieldValidation;
                } else {
                    this.crossFieldValidation = c.GetBoolean();
                }
            } else if (c.KeyIs("FieldDatatypeValidationEnabled")) {
                if (c.IsBareKey()) {
                    return "" + this.fieldDatatypeValidation;
                } else {
                    this.fieldDatatypeValidation = c.GetBoolean();
                }
            } else if (c.KeyIs("RenamingRulesData")) {
                if (c.IsBareKey()) {
                    return this.renamingRulesData;
                } else {
                    this.renamingRulesData = c.GetValue();
                }
            } else if (c.KeyIs("CloseStreamAfterTranslate")) {
                if (c.IsBareKey()) {
                    return "" + this.closeStreamAfterTranslate;
                } else {
                    this.closeStreamAfterTranslate = c.GetBoolean();
                }
            } else if (c.KeyIs("ComponentType")) {
                if (c.IsBareKey()) {
                    return "" + this.GetPosition();
                } else {
                    this.SetComponentType(c.GetInt());
                }
            } else if (c.KeyIs("IXMetaXML")) {
                if (c.IsBareKey()) {
                    return this.ixMetaXml;
                } else {
                    this.ixMetaXml = c.GetValue();
                }
            } else if (c.KeyIs("GSMetaXML")) {
                if (c.IsBareKey()) {
                    return this.gsMetaXml;
                } else {
                    this.gsMetaXml = c.GetValue();
                }
            } else if (c.KeyIs("TXMetaXML")) {
                if (c.IsBareKey()) {
                    return this.txMetaXml;
                } else {
                    this.txMetaXml = c.GetValue();
                }
            } else if (c.KeyIs("XsdLoopIdentifier") || c.KeyIs("XsdRootElement") || c.KeyIs("SchemaDictionaryFile") || c.KeyIs("UseXMLComments")) {
                // These keys are shared: the writer gets the entry first and the base's result is
                // returned.
                this.writer.ReadSetting(c);
                return base.ReadSetting(c);
            } else if (c.KeyIs("IncludeFooters")) {
                if (c.IsBareKey()) {
                    return "" + this.includeFooters;
                } else {
                    this.includeFooters = c.GetBoolean();
                }
            } else if (c.KeyIs("AllowShortISA")) {
                if (c.IsBareKey()) {
                    return "" + this.allowShortIsa;
                } else {
                    this.allowShortIsa = c.GetBoolean();
                }
            } else if (c.KeyIs("ISADelimiter")) {
                if (c.IsBareKey()) {
                    return this.isaDelimiter ?? "";
                } else {
                    this.isaDelimiter = c.GetValue();
                }
            } else if (c.KeyIs("AllowTrailingSeparator")) {
                if (c.IsBareKey()) {
                    // Reads or writes the reader's emit-empty-elements flag.
                    return "" + this.reader.IsEmitEmptyElements();
                } else {
                    this.reader.SetEmitEmptyElements(c.GetBoolean());
                }
            } else if (c.IsBareKey() && c.KeyIs("EDIStandardVersion")) {
                // Read-only; a non-bare entry with this key skips this branch and ends in the
                // base.
                return base.GetName();
            } else if (c.KeyIs("ElementDelimiter")) {
                if (c.IsBareKey()) {
                    // Without custom delimiters this reports the default for the current
                    // componentType, built anew on each read.
                    return "" + this.GetDelimiterSet().GetElementSeparator();
                } else {
                    // GetDelimiterSet returns the existing custom set or a fresh default one, and
                    // storing it here means changing one delimiter keeps the others. Example:
                    // writing ElementDelimiter first builds the defaults and overrides the element
                    // separator; a later SegmentDelimiter edits that same object.
                    this.delimiters = this.GetDelimiterSet();
                    this.delimiters.SetElementSeparator(this.ReadOptionalChar(c));
                    this.delimitersSet = true;
                }
            } else if (c.KeyIs("SegmentDelimiter")) {
                if (c.IsBareKey()) {
                    return "" + this.GetDelimiterSet().GetSegmentTerminator();
                } else {
                    this.delimiters = this.GetDelimiterSet();
                    // The segment terminator and repetition separator are read with ReadChar(c,
                    // true), the other delimiters with ReadOptionalChar.
                    this.delimiters.SetSegmentTerminator(this.ReadChar(c, true));
                    this.delimitersSet = true;
                }
            } else if (c.KeyIs("ComponentDelimiter")) {
                if (c.IsBareKey()) {
                    return "" + this.GetDelimiterSet().GetComponentSeparator();
                } else {
                    this.delimiters = this.GetDelimiterSet();
                    this.delimiters.SetComponentSeparator(this.ReadOptionalChar(c));
                    this.delimitersSet = true;
                }
            } else if (c.KeyIs("ReleaseChar")) {
                if (c.IsBareKey()) {
                    return "" + this.GetDelimiterSet().GetReleaseCharacter();
                } else {
                    this.delimiters = this.GetDelimiterSet();
                    this.delimiters.SetReleaseCharacter(this.ReadOptionalChar(c));
                    this.delimitersSet = true;
                }
            } else if (c.KeyIs("RepetitionChar")) {
                if (c.IsBareKey()) {
                    return "" + this.GetDelimiterSet().GetRepetitionSeparator();
                } else {
                    this.delimiters = this.GetDelimiterSet();
                    this.delimiters.SetRepetitionSeparator(this.ReadChar(c, true));
                    this.delimitersSet = true;
                }
            } else if (c.KeyIs("ExpandQualifierValues")) {
                if (c.IsBareKey()) {
                    return "" + this.GetExpandQualifierValues();
                } else {
                    this.SetExpandQualifierValues(c.GetBoolean());
                    // The writer gets its own copy of the flag, so written output follows the
                    // setting.
                    this.writer.SetExpandQualifierValues(this.GetExpandQualifierValues());
                }
            } else if (c.KeyIs("IncludeUNA") || c.KeyIs("IncludeEmptyElements")) {
                // Handled entirely by the writer, which also returns the value.
                return this.writer.ReadSetting(c);
            } else if (c.KeyIs("Namespace")) {
                if (c.IsBareKey()) {
                    return this.namespaceUri;
                } else {
                    this.namespaceUri = c.GetValue();
                }
            } else if (c.KeyIs("UseSchemaId")) {
                if (c.IsBareKey()) {
                    return "" + this.useSchemaId;
                } else {
                    this.useSchemaId = c.GetBoolean();
                }
            } else if (c.KeyIs("PreserveWhitespace")) {
                if (c.IsBareKey()) {
                    return "" + this.preserveWhitespace;
                } else {
                    this.preserveWhitespace = c.GetBoolean();
                }
            } else if (c.IsBareKey() && c.KeyIs("GenerateXMLEDI")) {
                // Read-only: builds a new sample document from the schema on every read.
                return this.GenerateXmlEdi();
            } else if (c.KeyIs("GenerateXMLEDIIncludeMeta")) {
                if (c.IsBareKey()) {
                    return "" + this.includeMeta;
                } else {
                    this.includeMeta = c.GetBoolean();
                }
            } else if (c.KeyIs("GenerateXMLEDIIncludeNullAttr")) {
                if (c.IsBareKey()) {
                    return "" + this.includeNullAttr;
                } else {
                    this.includeNullAttr = c.GetBoolean();
                }
            } else if (c.IsBareKey() && c.KeyIs("GetFieldValue")) {
                // The entry's index text is the comma-separated position passed to GetFieldValue;
                // a null result is returned as is.
                return this.GetFieldValue(c.GetIndexText());
            } else if (c.KeyIs("AlwaysOutputFunctionalGroup")) {
                if (c.IsBareKey()) {
                    return "" + this.alwaysOutputFunctionalGroup;
                } else {
                    this.alwaysOutputFunctionalGroup = c.GetBoolean();
                }
            } else if (c.KeyIs("OutputDelimitersAttrInXML")) {
                if (c.IsBareKey()) {
                    return "" + this.outputDelimitersAttr;
                } else {
                    this.outputDelimitersAttr = c.GetBoolean();
                }
            } else if (c.KeyIs("LastIXControlNumber")) {
                // Read-only; a write matches this branch but stores nothing and returns "".
                if (c.IsBareKey()) {
                    return this.reader.GetCurrentTag() ?? "";
                }
            } else if (c.KeyIs("LastTransactionControlNumber")) {
                if (c.IsBareKey()) {
                    return this.reader.GetSegmentName() ?? "";
                }
            } else {
                // Unknown keys go to the base.
                return base.ReadSetting(c);
            }

            return "";
        }
        /// <summary>
        /// Called when componentType changes, so the next GetDelimiterSet rebuilds defaults for the
        /// new standard.
        /// </summary>
        private void ResetDelimiters() {
            this.delimitersSet = false;
            this.delimiters = null;
        }

        /// <summary>
        /// Returns the custom set if one exists; otherwise builds a new set with the defaults of a
        /// fresh syntax object for componentType 0 to 4, without storing it. For componentType 5 or
        /// any other value the new set comes back without defaults filled in.
        /// </summary>
        private DelimiterSet GetDelimiterSet() {
            DelimiterSet aa;
            if (this.delimiters == null) {
                aa = new DelimiterSet();
                if (this.componentType == 0) {
                    EdifactSyntax ab = new EdifactSyntax();
                    ab.InitDelimiters(aa);
                } else if (this.componentType == 1) {
                    EdiInterchangeNode ac = new EdiInterchangeNode();
                    ac.InitDelimiters(aa);
                } else if (this.componentType == 2) {
                    EdiLoopNode ae = new EdiLoopNode();
                    ae.InitDelimiters(aa);
                } else if (this.componentType == 3) {
                    EdiGroupNode af = new EdiGroupNode();
                    af.InitDelimiters(aa);
                } else if (this.componentType == 4) {
                    Hl7MessageParser ag = new Hl7MessageParser();
                    ag.InitDelimiters(aa);
                }
            } else {
                aa = this.delimiters;
            }
            return aa;
        }

        /// <summary>
        /// Returns the loop's first element parsed as an integer, or 0 when the loop has no
        /// elements; the group and transaction end events report this count.
        /// </summary>
        private int GetTrailerCount(EdiLoop c) {
            if (c.GetSegmentCount() > 0) {
                RepeatingFieldState aa = c.GetSegment(0);
                return EdiHelpers.ParseInt(aa.GetValueText());
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Guards Translate against overlapping runs while busy is set.
        /// </summary>
        private void CheckBusy() {
            if (this.busy) {
                throw new ArchiveException(1100, "Component is busy.");
            }
        }

        /// <summary>
        /// Feeds every character to the reader between StartInterchange and FlushOpenLoops, the
        /// same order ParseStream and ParseFile use; an empty string still starts and flushes.
        /// </summary>
        private void ParseString(string c) {
            this.reader.StartInterchange();
            for (int aa = 0; aa < c.Length; aa++) {
                this.reader.ProcessCharacter(c[aa]);
            }
            this.reader.FlushOpenLoops();
        }

        /// <summary>
        /// Decodes the caller's stream with the encoding named by encodingName, where
        /// Encoding.GetEncoding throws for an unknown name, and feeds it in chunks of up to 10000
        /// characters. The StreamReader is not disposed here, so the caller's stream stays open
        /// after this method.
        /// </summary>
        private void ParseStream(StreamWrapper c) {
            StreamReader aa = null;
            try {
                aa = new StreamReader(c, System.Text.Encoding.GetEncoding(this.encodingName));
                char[] ab = new char[10000];
                int ac = 0;
                this.reader.StartInterchange();
                // Read returns 0 at end of stream, which ends the loop.
                while ((ac = aa.Read(ab, 0, ab.Length)) > 0) {
                    for (int ae = 0; ae < ac; ae++) {
                        this.reader.ProcessCharacter(ab[ae]);
                    }
                    // Called once after each chunk.
                    this.cO(0);
                }
                this.reader.FlushOpenLoops();
            }
            catch (IOException af) {
                // IOException is wrapped as code 303.
                throw new ArchiveException(af, 303, ArchiveException.A(af));
            }
        }

        /// <summary>
        /// Opens the named file through SystemUtils.OpenReader with encodingName and feeds it to
        /// the reader in 10000-character chunks. The reader is closed in finally even when parsing
        /// throws, and a failure while closing is ignored.
        /// </summary>
        private void ParseFile(string c) {
            TextReader aa = null;
            char[] ab;
            int ac, ae;
            try {
                aa = SystemUtils.OpenReader(new FileReadStream(c), this.encodingName);
                ab = new char[10000];
                ac = 0;
                this.reader.StartInterchange();
                while ((ac = aa.Read(ab, 0, ab.Length)) > 0) {
                    for (ae = 0; ae < ac; ae++) {
                        this.reader.ProcessCharacter(ab[ae]);
                    }
                }
                this.reader.FlushOpenLoops();
            }
            catch (IOException af) {
                // Same code 303 as ParseStream, with a message prefix for file parsing.
                throw new ArchiveException(af, 303, "Could not parse EDI file: " + ArchiveException.A(af));
            }
            finally {
                if (aa != null) {
                    try {
                        aa.Close();
                        aa = null;
                    }
                    catch (IOException) { }
                }
            }
        }
        /// <summary>
        /// Leftover text in the reader's current raw segment, after trimming, counts as an
        /// incomplete segment and is reported first with code 1014. The envelope checks then run
        /// from innermost to outermost, so an open transaction inside an open group is reported as
        /// the transaction.
        /// </summary>
        private void CheckComplete() {
            string c = this.reader.GetRawSegment().Trim();
            if (c.Length > 0) {
                throw new ArchiveException(1014, "Invalid input: Document contains incomplete segments.");
            }
            // Bits are cleared by the matching On...End callbacks; a bit still set means its end
            // segment never arrived.
            if ((this.openState & 4) != 0) {
                throw new ArchiveException(1015, "Invalid input: Document contains an open transaction set.");
            }
            if ((this.openState & 2) != 0) {
                throw new ArchiveException(1015, "Invalid input: Document contains an open functional group.");
            }
            if ((this.openState & 1) != 0) {
                throw new ArchiveException(1015, "Invalid input: Document contains an open interchange.");
            }
        }

        /// <summary>
        /// Chooses the reader and writer standards from componentType and the two formats, then
        /// passes delimiters, segment suffix and validation options on. For delimited input the
        /// reader gets the standard id, and the writer gets id 6 (X12Document) for output format 2
        /// or id 2 (X12XmlConverter) for output format 1, told the standard through CreateInnerNode
        /// or SelectFormat. For input formats 1 and 2 the roles swap: the reader uses id 2 or 6 and
        /// the writer the standard id.
        /// </summary>
        private void ConfigureTranslation() {
            // Output encoding falls back to the input encoding: with encodingName "ASCII" and
            // outputEncodingName "", the writer gets "ASCII".
            this.writer.SetTextEncoding(this.outputEncodingName.Length > 0 ? this.GetOutputEncodingName() : this.GetEncodingName());
            ((X12ParserSettings)this.writer).SetCheckIsaQualifiers(this.GetCheckIsaQualifiers());
            this.writer.SetAllowGs6DigitsDate(this.GetAllowGs6DigitsDate());
            // componentType to standard id: 0 to 1, 1 to 0, 2 to 3, 3 to 4, 4 to 5 and 5 to 7. The
            // first five invert the mapping in SetStandardId, so calling SetStandardId here leaves
            // componentType unchanged.
            if (this.componentType == 0) {
                if (this.inputFormat == 0) {
                    // Example: componentType 0 calls SetStandardId(1), which maps back to
                    // componentType 0, so custom delimiters survive.
                    this.SetStandardId(1);
                    if (this.outputFormat == 2) {
                        this.writer.SetStandardId(6);
                        X12Document aa = (X12Document)this.writer.GetStandardHandler();
                        aa.CreateInnerNode(1);
                    } else if (this.outputFormat == 1) {
                        this.writer.SetStandardId(2);
                        X12XmlConverter ab = (X12XmlConverter)this.writer.GetStandardHandler();
                        ab.SelectFormat(1);
                        ab.SetNamespaceUri(this.namespaceUri);
                        ab.SetEmitDelimiters(this.outputDelimitersAttr);
                    }
                } else if (this.inputFormat == 1) {
                    // SetStandardId(2) leaves componentType as it is, because id 2 is not in its
                    // mapping.
                    this.SetStandardId(2);
                    this.writer.SetStandardId(1);
                } else if (this.inputFormat == 2) {
                    this.SetStandardId(6);
                    X12Document ac = (X12Document)this.GetStandardHandler();
                    ac.CreateInnerNode(1);
                    this.writer.SetStandardId(1);
                }
            } else if (this.componentType == 1) {
                if (this.inputFormat == 0) {
                    this.SetStandardId(0);
                    if (this.outputFormat == 2) {
                        this.writer.SetStandardId(6);
                        X12Document ae = (X12Document)this.writer.GetStandardHandler();
                        ae.CreateInnerNode(0);
                    } else if (this.outputFormat == 1) {
                        this.writer.SetStandardId(2);
                        X12XmlConverter ag = (X12XmlConverter)this.writer.GetStandardHandler();
                        ag.SelectFormat(0);
                        ag.SetNamespaceUri(this.namespaceUri);
                        ag.SetEmitDelimiters(this.outputDelimitersAttr);
                    }
                } else if (this.inputFormat == 1) {
                    this.SetStandardId(2);
                    this.writer.SetStandardId(0);
                } else if (this.inputFormat == 2) {
                    this.SetStandardId(6);
                    X12Document ah = (X12Document)this.GetStandardHandler();
                    ah.CreateInnerNode(0);
                    this.writer.SetStandardId(0);
                }
            } else if (this.componentType == 5) {
                // componentType 5 is reached only through SetComponentType or the ComponentType
                // setting, since SetInputFormat and SetStandardId give 0 to 4; SetStandardId(7)
                // then leaves it at 5.
                if (this.inputFormat == 0) {
                    this.SetStandardId(7);
                    if (this.outputFormat == 2) {
                        this.writer.SetStandardId(6);
                        X12Document ai = (X12Document)this.writer.GetStandardHandler();
                        ai.CreateInnerNode(7);
                    } else if (this.outputFormat == 1) {
                        this.writer.SetStandardId(2);
                        X12XmlConverter aj = (X12XmlConverter)this.writer.GetStandardHandler();
                        aj.SelectFormat(7);
                        aj.SetNamespaceUri(this.namespaceUri);
                        aj.SetEmitDelimiters(this.outputDelimitersAttr);
                    }
                } else if (this.inputFormat == 1) {
                    this.SetStandardId(2);
                    this.writer.SetStandardId(7);
                } else if (this.inputFormat == 2) {
                    this.SetStandardId(6);
                    X12Document ak = (X12Document)this.GetStandardHandler();
                    ak.CreateInnerNode(7);
                    this.writer.SetStandardId(7);
                }
            } else if (this.componentType == 2) {
                if (this.inputFormat == 0) {
                    this.SetStandardId(3);
                    if (this.outputFormat == 2) {
                        this.writer.SetStandardId(6);
                        X12Document al = (X12Document)this.writer.GetStandardHandler();
                        al.CreateInnerNode(3);
                    } else if (this.outputFormat == 1) {
                        this.writer.SetStandardId(2);
                        X12XmlConverter am = (X12XmlConverter)this.writer.GetStandardHandler();
                        am.SelectFormat(3);
                        am.SetNamespaceUri(this.namespaceUri);
                        am.SetEmitDelimiters(this.outputDelimitersAttr);
                    }
                } else if (this.inputFormat == 1) {
                    this.SetStandardId(2);
                    this.writer.SetStandardId(3);
                } else if (this.inputFormat == 2) {
                    this.SetStandardId(6);
                    X12Document an = (X12Document)this.GetStandardHandler();
                    an.CreateInnerNode(3);
                    this.writer.SetStandardId(3);
                }
            } else if (this.componentType == 3) {
                if (this.inputFormat == 0) {
                    this.SetStandardId(4);
                    if (this.outputFormat == 2) {
                        this.writer.SetStandardId(6);
                        X12Document ao = (X12Document)this.writer.GetStandardHandler();
                        ao.CreateInnerNode(4);
                    } else if (this.outputFormat == 1) {
                        this.writer.SetStandardId(2);
                        X12XmlConverter ap = (X12XmlConverter)this.writer.GetStandardHandler();
                        ap.SelectFormat(4);
                        ap.SetNamespaceUri(this.namespaceUri);
                        ap.SetEmitDelimiters(this.outputDelimitersAttr);
                    }
                } else if (this.inputFormat == 1) {
                    // For componentType 3 and 4 the reader's converter also receives SelectFormat
                    // on input format 1; the other standards skip this step.
                    this.SetStandardId(2);
                    this.writer.SetStandardId(4);
                    X12XmlConverter aq = (X12XmlConverter)this.GetStandardHandler();
                    aq.SelectFormat(4);
                } else if (this.inputFormat == 2) {
                    this.SetStandardId(6);
                    X12Document ar = (X12Document)this.GetStandardHandler();
                    ar.CreateInnerNode(4);
                    this.writer.SetStandardId(4);
                }
            } else if (this.componentType == 4) {
                if (this.inputFormat == 0) {
                    this.SetStandardId(5);
                    if (this.outputFormat == 2) {
                        this.writer.SetStandardId(6);
                        X12Document @as = (X12Document)this.writer.GetStandardHandler();
                        @as.CreateInnerNode(5);
                    } else if (this.outputFormat == 1) {
                        this.writer.SetStandardId(2);
                        X12XmlConverter at = (X12XmlConverter)this.writer.GetStandardHandler();
                        at.SelectFormat(5);
                        at.SetNamespaceUri(this.namespaceUri);
                        at.SetEmitDelimiters(this.outputDelimitersAttr);
                    }
                } else if (this.inputFormat == 1) {
                    this.SetStandardId(2);
                    this.writer.SetStandardId(5);
                    X12XmlConverter au = (X12XmlConverter)this.GetStandardHandler();
                    au.SelectFormat(5);
                } else if (this.inputFormat == 2) {
                    this.SetStandardId(6);
                    X12Document av = (X12Document)this.GetStandardHandler();
                    av.CreateInnerNode(5);
                    this.writer.SetStandardId(5);
                }
            }

            // Custom delimiters replace the writer's envelope delimiters; otherwise
            // BeginInterchange may copy the input's delimiters.
            if (this.delimitersSet) {
                this.writer.SetEnvelope(this.delimiters);
            }

            this.writer.SetSegmentSuffix(this.segmentSuffix);
            this.writer.PropagateTestIndicator(this.useSchemaId);
            // Error level 0 is set on the writer through its X12ParserSettings side, while the
            // reader receives this component's own error level below.
            this.writer.SetOutputBuffered(true);
            ((X12ParserSettings)this.writer).SetErrorLevel(0);

            // The reader gets the error level, then allowShortIsa, isaDelimiter and the two
            // validation flags, each through the setter shown.
            this.reader.SetErrorCount(this.GetErrorLevel());
            this.reader.SetTrimWhitespace(this.allowShortIsa);
            this.reader.SetTerminator(this.isaDelimiter);
            this.reader.SetValidationSkipped(this.crossFieldValidation);
            this.reader.SetInterchangeEnded(this.fieldDatatypeValidation);
        }

        /// <summary>
        /// Clears the reader, the envelope bits and the loop path left by any earlier run, and
        /// copies the JSON element prefix and comment option into the writer; it must run before
        /// ConfigureTranslation.
        /// </summary>
        private void PrepareTranslation() {
            this.reader.Reset();
            this.writer.GetOutputCommentsToJson();
            this.writer.SetJsonElementPrefix(this.GetJsonElementPrefix());
            this.writer.SetOutputCommentsToJson(this.GetOutputCommentsToJson());
            // Translate sets busy to true only after configuration, so it is false while
            // configuring.
            this.busy = false;
            this.openState = 0;
            this.pathSegments.Clear();
        }

        /// <summary>
        /// Only delimited input (inputFormat 0) is renamed. The first matching entry in renameFrom
        /// wins and its renameTo partner is returned; with no match, or for other input formats,
        /// the name comes back unchanged.
        /// </summary>
        private string RenameElement(string c) {
            if (this.inputFormat == 0) {
                int aa = this.renameFrom.Count;
                for (int ab = 0; ab < aa; ab++) {
                    if (c.Equals(this.renameFrom[ab])) {
                        return (string)this.renameTo[ab];
                    }
                }
            }

            return c;
        }

        /// <summary>
        /// Joins the loop stack and the name with "/": stack L1, L2 and name SEG give "L1/L2/SEG".
        /// With an empty stack the name is returned alone.
        /// </summary>
        private string BuildPath(string c) {
            int aa = this.pathSegments.Count;
            if (aa == 0) {
                return c;
            } else {
                string ab = "";
                for (int ac = 0; ac < aa; ac++) {
                    ab += (string)this.pathSegments[ac] + "/";
                }

                ab += c;
                return ab;
            }
        }

        /// <summary>
        /// Rejects an empty name with code 1000, and a name for which EdiHelpers.IsValidUom reports
        /// true with code 304 when overwriting is off. Any exception from FileWriteStream becomes
        /// code 304 with the name in the message; the inner exception is not attached.
        /// </summary>
        private StreamWrapper CreateOutputStream(string c) {
            if (EdiHelpers.IsEmpty(c)) {
                throw new ArchiveException(1000, "The file name cannot be empty.");
            }
            if (!this.overwriteOutput && EdiHelpers.IsValidUom(c)) {
                throw new ArchiveException(304, "File exists and overwrite is set to false.");
            }

            StreamWrapper aa = null;
            try {
                aa = new FileWriteStream(c);
            }
            catch (Exception) {
                throw new ArchiveException(304, "Failed to create output stream for the file '" + c + "'.");
            }

            StreamWrapper ac = aa;
            return ac;
        }

        /// <summary>
        /// When the input had a UNA segment, the writer includes UNA and no custom delimiters were
        /// set, the writer handler copies the reader handler's delimiters, so the output keeps the
        /// input's separators. Header elements are written only when the writer handler reports
        /// HasControlNumber.
        /// </summary>
        private void BeginInterchange(EdiLoop c) {
            SyntaxBase aa = this.writer.GetStandardHandler();
            if (this.reader.IsUnaFound() && this.writer.IsIncludeUna()) {
                this.writer.SetIncludeUna(true);
                if (!this.delimitersSet) {
                    SyntaxBase ab = this.GetStandardHandler();
                    aa.SetDelimiters(ab.GetDelimiters());
                }
            }

            // Starts the writer's interchange before any header element is written.
            this.writer.StartInterchange("");
            if (aa.HasControlNumber()) {
                this.WriteElements(c);
            }
        }

        /// <summary>
        /// Clears the reader's UNA flag so the next interchange in the same input is checked
        /// afresh. The trailer is written either when the reader handler allows empty values,
        /// footers are included and input is delimited, or when the nested schema, or the handler
        /// itself if there is none, reports trailing segments for this loop; &amp;&amp; binds
        /// before ||.
        /// </summary>
        private void EndInterchange(EdiLoop c) {
            if (this.reader.IsUnaFound()) {
                this.reader.SetUnaFound(false);
            }

            SyntaxBase aa = this.GetStandardHandler();
            SyntaxBase ab = aa.CreateNestedSchema() != null ? aa.CreateNestedSchema() : aa;
            if (aa.AllowsEmptyValues() && this.includeFooters && this.inputFormat == 0 || ab.HasTrailingSegments(c)) {
                this.TranslateSegment(c, true);
            }

            this.writer.EndInterchange();
            // Resets the writer's header flag so a following interchange writes its own header.
            this.writer.SetHeaderWritten(false);
        }

        /// <summary>
        /// Starts the group before writing the group header elements.
        /// </summary>
        private void BeginGroup(EdiLoop c) {
            this.writer.StartFunctionalGroup();
            this.WriteElements(c);
        }

        /// <summary>
        /// Same trailer rule as EndInterchange without the AllowsEmptyValues term.
        /// </summary>
        private void EndGroup(EdiLoop c) {
            SyntaxBase aa = this.GetStandardHandler();
            SyntaxBase ab = aa.CreateNestedSchema() != null ? aa.CreateNestedSchema() : aa;
            if (this.includeFooters && this.inputFormat == 0 || ab.HasTrailingSegments(c)) {
                this.TranslateSegment(c, true);
            }

            this.writer.EndFunctionalGroup();
        }

        /// <summary>
        /// The writer handler takes the reader handler's version code before the transaction
        /// starts, so the written header matches the input version. Header elements are written
        /// only when the writer handler reports AllowsRepeats.
        /// </summary>
        private void BeginTransaction(EdiLoop c) {
            SyntaxBase aa = this.GetStandardHandler();
            SyntaxBase ab = this.writer.GetStandardHandler();
            string ac = aa.ReadSegmentCode(c);
            ab.SetVersionCode(aa.GetVersionCode());
            this.writer.StartTransaction(ac);
            if (ab.AllowsRepeats()) {
                this.WriteElements(c);
            }
        }

        /// <summary>
        /// The trailer is translated only for delimited input, with footers on and a reader handler
        /// that reports AllowsNesting.
        /// </summary>
        private void EndTransaction(EdiLoop c) {
            SyntaxBase aa = this.GetStandardHandler();
            if (aa.AllowsNesting() && this.includeFooters && this.inputFormat == 0) {
                this.TranslateSegment(c, true);
            }

            this.writer.EndTransaction();
        }

        /// <summary>
        /// BeginLoop and EndLoop only delegate; PushPathSegment and PopPathSegment combine them
        /// with the path stack.
        /// </summary>
        private void BeginLoop(string c) {
            this.writer.StartLoop(c);
        }

        private void EndLoop() {
            this.writer.EndLoop();
        }

        /// <summary>
        /// Regular segments pass false as the last StartSegment argument; the envelope trailers
        /// pass true.
        /// </summary>
        private void TranslateDataSegment(EdiLoop c) {
            this.TranslateSegment(c, false);
        }

        /// <summary>
        /// Writes one segment: the renamed display name decides whether it is written at all, the
        /// path comes from the current loop stack, and the elements follow between StartSegment and
        /// EndSegment.
        /// </summary>
        private void TranslateSegment(EdiLoop c, bool aa) {
            if (c.GetDefinition() == null && c.GetParentLoop() != null) {
                throw c.GetParentLoop();
            }

            string ab = this.RenameElement(c.GetDisplayName());
            // A null renamed name still writes the segment; otherwise m decides.
            if (ab == null || this.m(ab) != 0) {
                string ac;
                // For delimited input the path uses the original display name; when d returns
                // nonzero, the renamed and original names are also passed to the writer.
                if (this.inputFormat == 0) {
                    ac = this.BuildPath(c.GetDisplayName());
                    if (this.d(ab, c.GetDisplayName()) == 0) {
                        this.writer.StartSegment(ac, null, null, aa);
                    } else {
                        this.writer.StartSegment(ac, ab, c.GetDisplayName(), aa);
                    }
                } else {
                    // For other input formats RenameElement returns the name unchanged, so the
                    // path uses the display name.
                    ac = this.BuildPath(ab);
                    this.writer.StartSegment(ac, null, null, aa);
                }

                this.WriteElements(c);
                this.writer.EndSegment();
            }
        }

        /// <summary>
        /// Each element's resolved value goes through RenameElement and is written unless m returns
        /// 0 for the result.
        /// </summary>
        private void WriteElements(EdiLoop c) {
            int aa = c.GetSegmentCount();
            for (int ab = 0; ab < aa; ab++) {
                try {
                    RepeatingFieldState ac = c.GetSegment(ab);
                    string ae = this.RenameElement(ac.ResolveValue());
                    if (ae == null || this.m(ae) != 0) {
                        this.writer.WriteElementData(ac, ae);
                    }
                }
                catch (Exception) { throw; }
            }
        }

        /// <summary>
        /// AppendSimpleElement uses only the length of the result, to decide on an xsi:nil
        /// attribute.
        /// </summary>
        private string GetNillableAttribute(SimpleNode c) {
            if (c.GetPath() && c.n() > 0) {
                return "nillable=\"true\"";
            } else {
                return "";
            }
        }

        /// <summary>
        /// Builds a sample XML document from the last schema in the schema document's list: an
        /// Interchange root, optional Meta blocks for the interchange and group headers, and a
        /// TransactionSet whose loops, segments and elements hold placeholder runs from
        /// SampleValue. Placeholders of known header elements are then replaced by concrete values.
        /// Throws 1005 when no schema is loaded.
        /// </summary>
        private string GenerateXmlEdi() {
            EdiSchema2 c = this.GetSchemaDocument();
            ItemList aa = c.q();
            if (aa.Count == 0) {
                throw new ArchiveException(1005, "No schema.");
            } else {
                // The last schema in the list is the one described.
                EdiReader ab = (EdiReader)aa[aa.Count - 1];
                SyntaxBase ac = this.GetStandardHandler();
                // The handler's lenient flag follows expandQualifierValues before the header
                // descriptors are fetched.
                ac.SetLenient(this.expandQualifierValues);
                EdiNodeValue ae = ac.GetSegmentDescriptor(ac.FirstSegmentCode());
                EdiNodeValue af = ac.GetSegmentDescriptor(ac.SecondSegmentCode());
                StringBuilder ai = new StringBuilder();
                // Two spaces per nesting level and CRLF line ends.
                string aj = "  ";
                string ak = "\r\n";
                ai.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                ai.Append(ak);
                ai.Append("<Interchange Delimiters=\"Delimiters1\" xmlns=\"" + this.namespaceUri + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                ai.Append(ak);
                // The interchange Meta block appears only when includeMeta is on and the handler
                // reports HasControlNumber.
                if (this.includeMeta && ac.HasControlNumber()) {
                    ai.Append(aj);
                    ai.Append("<Meta>");
                    ai.Append(ak);
                    this.AppendSegment(ai, aj + aj, aj, ak, ae, true);
                    ai.Append(aj);
                    ai.Append("</Meta>");
                    ai.Append(ak);
                }

                if (this.alwaysOutputFunctionalGroup) {
                    ai.Append(aj);
                    ai.Append("<FunctionalGroup>");
                    ai.Append(ak);
                    if (this.includeMeta) {
                        ai.Append(aj + aj);
                        ai.Append("<Meta>");
                        ai.Append(ak);
                        this.AppendSegment(ai, aj + aj + aj, aj, ak, af, true);
                        ai.Append(aj + aj);
                        ai.Append("</Meta>");
                        ai.Append(ak);
                    }
                }

                // TransactionSet is indented two levels whether or not the FunctionalGroup wrapper
                // was written.
                ai.Append(aj + aj);
                ai.Append("<TransactionSet>");
                ai.Append(ak);
                this.AppendTransactionSet(ai, aj + aj + aj, aj, ak, ab);
                ai.Append(aj + aj);
                ai.Append("</TransactionSet>");
                ai.Append(ak);
                if (this.alwaysOutputFunctionalGroup) {
                    ai.Append(aj);
                    ai.Append("</FunctionalGroup>");
                    ai.Append(ak);
                }

                ai.Append("</Interchange>");
                // Each pattern must match the exact run SampleValue produced: lowercase x up to
                // n(), then uppercase X up to CountLeafNodes(). Example: "xxxxXXXXX" before
                // </ST02> is the run for n() 4 and CountLeafNodes() 9, and it becomes "0001". An
                // element whose lengths differ keeps its placeholder. The second branch handles
                // underscore-prefixed numeric tags.
                if (ai.ToString().IndexOf("ST01") > 0) {
                    // ST01 takes ab.r(), ISA12 takes ab.g(), and GS08 takes ab.g() followed by
                    // "0".
                    ReplaceAll(ai, "xxx</ST01>", ab.r() + "</ST01>");
                    ReplaceAll(ai, "xxxxXXXXX</ST02>", "0001</ST02>");
                    ReplaceAll(ai, "xxxxXXXXX</SE02>", "0001</SE02>");
                    ReplaceAll(ai, "xxxxx</ISA12>", ab.g() + "</ISA12>");
                    ReplaceAll(ai, "xXXXXXXXXXXX</GS08>", ab.g() + "0</GS08>");
                } else if (ai.ToString().IndexOf("</_143>") > 0) {
                    ReplaceAll(ai, "xxx</_143>", ab.r() + "</_143>");
                    ReplaceAll(ai, "xxxxXXXXX</_329>", "0001</_329>");
                    ReplaceAll(ai, "xxxxx</ISA12>", ab.g() + "</ISA12>");
                    ReplaceAll(ai, "xXXXXXXXXXXX</GS08>", ab.g() + "0</GS08>");
                }

                // UNH1 and UNT2 become "1", UNH2.1 takes ab.r(), UNH2.2 the first character of
                // ab.g() and UNH2.3 the result of StringHelper.ss(ab.g(), 1); an empty ab.g()
                // would make the indexer throw.
                if (ai.ToString().IndexOf("UNH") > 0) {
                    ReplaceAll(ai, "XXXXXXXXXXXXXX</UNH1>", "1</UNH1>");
                    ReplaceAll(ai, "XXXXXXXXXXXXXX</UNT2>", "1</UNT2>");
                    ReplaceAll(ai, "XXXXXX</UNH2.1>", ab.r() + "</UNH2.1>");
                    ReplaceAll(ai, "XXX</UNH2.2>", ab.g()[0] + "</UNH2.2>");
                    ReplaceAll(ai, "XXX</UNH2.3>", StringHelper.ss(ab.g(), 1) + "</UNH2.3>");
                } else if (ai.ToString().IndexOf("</_0062>") > 0) {
                    ReplaceAll(ai, "XXXXXXXXXXXXXX</_0062>", "1</_0062>");
                    ReplaceAll(ai, "XXXXXX</_0065>", ab.r() + "</_0065>");
                    ReplaceAll(ai, "XXX</_0052>", ab.g()[0] + "</_0052>");
                    ReplaceAll(ai, "XXX</_0054>", StringHelper.ss(ab.g(), 1) + "</_0054>");
                }

                string al = ai.ToString();
                return al;
            }
        }

        /// <summary>
        /// Reads a value from currentLoop by a comma-separated position of one to four indexes. In
        /// order they pick the element through GetSegment, the repetition through SetCurrentIndex,
        /// an item through GetItemAt and a child through GetChildValue. Example: "2" returns
        /// element 2's value text, and "2,1,0" selects repetition 1 of element 2 and returns item
        /// 0's GetPath result. A negative or out-of-range index, an empty position, more than four
        /// parts, or a missing or empty loop gives null.
        /// </summary>
        private string GetFieldValue(string c) {
            EdiLoop aa = this.currentLoop;
            if (aa == null || aa.GetSegmentCount() <= 0) {
                return null;
            } else {
                string[] ab = StringHelper.yJ(c, ",", true);
                if (ab.Length <= 0 || ab.Length > 4) {
                    return null;
                } else {
                    int ac = StringHelper.re(ab[0]);
                    if (ac < 0 || ac >= aa.GetSegmentCount()) {
                        return null;
                    } else {
                        RepeatingFieldState ae = aa.GetSegment(ac);
                        if (ab.Length == 1) {
                            return ae.GetValueText();
                        } else {
                            ac = StringHelper.re(ab[1]);
                            // Repetition 0 is always accepted; higher indexes must be below
                            // GetExtraRepetitions().
                            if (ac < 0 || (ac > 0 && ac >= ae.GetExtraRepetitions())) {
                                return null;
                            } else {
                                // This changes the element's current repetition, which stays
                                // selected for later reads of the same element.
                                ae.SetCurrentIndex(ac);
                                if (ab.Length == 2) {
                                    return ae.GetValueText();
                                } else {
                                    ac = StringHelper.re(ab[2]);
                                    if (ac < 0 || ac >= ae.GetGroupCount()) {
                                        return null;
                                    } else {
                                        EdiElement2 af = ae.GetItemAt(ac);
                                        if (ab.Length == 3) {
                                            return af.GetPath();
                                        } else {
                                            ac = StringHelper.re(ab[3]);
                                            if (ac < 0 || ac >= af.GetChildCount()) {
                                                return null;
                                            } else {
                                                return af.GetChildValue(ac);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the transaction set element named by X12XmlConverter.BuildSourceName and puts
        /// schema node 0 in a Meta block. Then it walks the remaining nodes: a kind 3 node with
        /// children is replaced by its first child, kind 2 is written as a loop and kind 1 as a
        /// segment, and other kinds are skipped.
        /// </summary>
        private void AppendTransactionSet(StringBuilder c, string aa, string ab, string ac, EdiReader ae) {
            c.Append(aa);
            c.Append("<" + X12XmlConverter.BuildSourceName(ae) + " " + this.TypeAttribute("TransactionSet") + ">");
            c.Append(ac);
            EdiNodeValue af = (EdiNodeValue)ae.m(0);
            c.Append(aa + ab);
            c.Append("<Meta>");
            c.Append(ac);
            this.AppendSegment(c, aa + ab + ab, ab, ac, af, true);
            c.Append(aa + ab);
            c.Append("</Meta>");
            c.Append(ac);

            // Starts at 1 because node 0 was already written as Meta.
            for (int ag = 1; ag < ae.z(); ag++) {
                SchemaNode2 ah = ae.m(ag);
                if (ah.GetNodeKind() == 3 && ah.GetChildCount() > 0) {
                    ah = ah.GetChild(0);
                }

                if (ah.GetNodeKind() == 2) {
                    this.AppendLoop(c, aa + ab, ab, ac, (LoopElement)ah);
                } else if (ah.GetNodeKind() == 1) {
                    this.AppendSegment(c, aa + ab, ab, ac, (EdiNodeValue)ah, false);
                }
            }

            c.Append(aa);
            c.Append("</" + X12XmlConverter.BuildSourceName(ae) + ">");
            c.Append(ac);
        }

        /// <summary>
        /// A marked loop is left out together with everything below it; otherwise its children are
        /// handled like the transaction nodes, one indent deeper per level.
        /// </summary>
        private void AppendLoop(StringBuilder c, string aa, string ab, string ac, LoopElement ae) {
            if (!ae.IsMarked()) {
                c.Append(aa);
                c.Append("<" + ae.GetName() + " " + this.TypeAttribute("Loop") + ">");
                c.Append(ac);

                for (int af = 0; af < ae.GetChildCount(); af++) {
                    SchemaNode2 ag = ae.GetChild(af);
                    if (ag.GetNodeKind() == 3 && ag.GetChildCount() > 0) {
                        ag = ag.GetChild(0);
                    }

                    if (ag.GetNodeKind() == 2) {
                        this.AppendLoop(c, aa + ab, ab, ac, (LoopElement)ag);
                    } else if (ag.GetNodeKind() == 1) {
                        this.AppendSegment(c, aa + ab, ab, ac, (EdiNodeValue)ag, false);
                    }
                }

                c.Append(aa);
                c.Append("</" + ae.GetName() + ">");
                c.Append(ac);
            }
        }

        /// <summary>
        /// af true writes the elements inline at indent aa, as used for Meta blocks; false wraps
        /// them in a segment element and indents them by ab. Example: aa of four spaces and ab of
        /// two place wrapped elements at six spaces. With includeFooters off, a segment for which
        /// the handler's IsFourthSegmentCode reports true is left out.
        /// </summary>
        private void AppendSegment(StringBuilder c, string aa, string ab, string ac, EdiNodeValue ae, bool af) {
            if (this.includeFooters || !this.GetStandardHandler().IsFourthSegmentCode(ae.m())) {
                string ag;
                if (af) {
                    ag = aa;
                } else {
                    ag = aa + ab;
                    c.Append(aa);
                    c.Append("<" + ae.bwh() + " " + this.TypeAttribute("Segment") + ">");
                    c.Append(ac);
                }

                for (int ah = 0; ah < ae.r(); ah++) {
                    SchemaNode3 ai = ae.E(ah);
                    if (ai.GetKind() == 1) {
                        this.AppendSimpleElement(c, ag, ab, ac, (SimpleNode)ai);
                    } else if (ai.GetKind() == 2) {
                        this.AppendComposite(c, ag, ab, ac, (CompositeSchemaNode)ai);
                    }
                }

                if (!af) {
                    c.Append(aa);
                    c.Append("</" + ae.bwh() + ">");
                    c.Append(ac);
                }
            }
        }

        /// <summary>
        /// The tag is the schema id when useSchemaId is on and m returns more than 0 for it,
        /// otherwise the name; it is then renamed and passed through EdiHelpers.ToIdentifier, and
        /// an empty result writes nothing. A desc attribute is added when the base comment level is
        /// 0. An empty sample gives a self-closing tag.
        /// </summary>
        private void AppendSimpleElement(StringBuilder c, string aa, string ab, string ac, SimpleNode ae) {
            string af = EdiHelpers.ToIdentifier(this.RenameElement((this.useSchemaId && this.m(ae.GetValue()) > 0) ? ae.GetValue() : ae.GetName()));
            if (af.Length > 0) {
                string ag = this.SampleValue(ae);
                // xsi:nil="false" needs both includeNullAttr and a nillable element, and it
                // appears only on tags with a non-empty sample.
                bool ah = this.includeNullAttr && this.GetNillableAttribute(ae).Length > 0;
                if (ag.Length > 0) {
                    c.Append(aa);
                    c.Append("<" + af + ((base.GetUseXmlComments() == 0) ? " desc=\"\"" : "") + ((ah) ? " xsi:nil=\"false\"" : "") + ">");
                    c.Append(ag);
                    c.Append("</" + af + ">");
                } else {
                    c.Append(aa);
                    c.Append("<" + af + ((base.GetUseXmlComments() == 0) ? " desc=\"\"" : "") + "/>");
                }
                c.Append(ac);
            }
        }

        /// <summary>
        /// Same naming rule as AppendSimpleElement; ae.GetValue() gives the child count, and nested
        /// composites recurse one indent deeper.
        /// </summary>
        private void AppendComposite(StringBuilder c, string aa, string ab, string ac, CompositeSchemaNode ae) {
            string af = EdiHelpers.ToIdentifier(this.RenameElement((this.useSchemaId && this.m(((SchemaNode3)ae).GetValue()) > 0) ? ((SchemaNode3)ae).GetValue() : ae.GetName()));
            if (af.Length > 0) {
                c.Append(aa);
                c.Append("<" + af + " " + this.TypeAttribute("Composite") + ((base.GetUseXmlComments() == 0) ? " desc=\"\"" : "") + ">");
                c.Append(ac);

                for (int ag = 0; ag < ae.GetValue(); ag++) {
                    SchemaNode3 ah = ae.GetChild(ag);
                    if (ah.IsComposite()) {
                        this.AppendComposite(c, aa + ab, ab, ac, (CompositeSchemaNode)ah);
                    } else {
                        this.AppendSimpleElement(c, aa + ab, ab, ac, (SimpleNode)ah);
                    }
                }

                c.Append(aa);
                c.Append("</" + af + ">");
                c.Append(ac);
            }
        }

        private string TypeAttribute(string c) {
            string aa = "type=\"" + c + "\"";
            return aa;
        }
        /// <summary>
        /// Emits n() lowercase x characters, then uppercase X up to CountLeafNodes(). Example: n()
        /// 2 and CountLeafNodes() 5 give "xxXXX". When the gap is 128 or more, a 16-X prefix and
        /// the gap in parentheses replace the full run, so 2 and 202 give "xx" plus
        /// "XXXXXXXXXXXXXXXX....(200)". With expandQualifierValues on and v() true, the run is
        /// wrapped in Code followed by an empty Value.
        /// </summary>
        private string SampleValue(SimpleNode c) {
            StringBuilder aa = new StringBuilder();
            int ab;
            for (ab = 0; ab < c.n(); ab++) {
                aa.Append("x");
            }

            string ac;
            if ((c.CountLeafNodes() - c.n()) < 128) {
                for (ab = c.n(); ab < c.CountLeafNodes(); ab++) {
                    aa.Append("X");
                }
            } else {
                aa.Append("XXXXXXXXXXXXXXXX....(").Append(c.CountLeafNodes() - c.n()).Append(")");
            }

            if (this.expandQualifierValues && c.v()) {
                ac = "<Code>" + aa.ToString() + "</Code><Value/>";
            } else {
                ac = aa.ToString();
            }

            return ac;
        }

        /// <summary>
        /// StringBuilder.Replace replaces every occurrence, so repeated elements all receive the
        /// value.
        /// </summary>
        private static void ReplaceAll(StringBuilder c, string aa, string ab) {
            c.Replace(aa, ab);
        }

        /// <summary>
        /// Marks the interchange open and syncs the syntax version between an EdifactSyntax handler
        /// (syntax version 1) and an X12XmlConverter or X12Document handler (version 2 or 6), in
        /// whichever direction applies. It then reports the start with the control number and raw
        /// segment and starts the writer's interchange.
        /// </summary>
        public void OnInterchangeStart(EdiLoop c) {
            this.currentLoop = c;
            this.openState |= 1;
            SyntaxBase aa = this.writer.GetStandardHandler();
            SyntaxBase ab = this.GetStandardHandler();
            if (ab.GetSyntaxVersion() == 1) {
                EdifactSyntax ac = (EdifactSyntax)ab;
                if (aa.GetSyntaxVersion() == 2) {
                    X12XmlConverter ae = (X12XmlConverter)aa;
                    ae.SetFormatValue(ac.GetSyntaxVersionCode());
                } else if (aa.GetSyntaxVersion() == 6) {
                    X12Document af = (X12Document)aa;
                    af.SetVersion(ac.GetSyntaxVersionCode());
                }
            } else if (aa.GetSyntaxVersion() == 1) {
                EdifactSyntax ag = (EdifactSyntax)aa;
                if (ab.GetSyntaxVersion() == 2) {
                    X12XmlConverter ah = (X12XmlConverter)ab;
                    ag.SetSyntaxVersion(ah.GetDelimiters());
                } else if (ab.GetSyntaxVersion() == 6) {
                    X12Document ai = (X12Document)ab;
                    ag.SetSyntaxVersion(ai.GetPath());
                }
            }

            // Read after the version sync, once both handlers agree.
            string aj = ab.ReadControlNumber(c);
            this.RaiseStartSegment(c.GetName(), aj, this.reader.GetRawSegment());
            this.BeginInterchange(c);
        }
        /// <summary>
        /// When alwaysOutputFunctionalGroup is set, a group still open is closed first with empty
        /// values and its closing tag; this is how the group opened by OnTransactionStart gets
        /// closed. A missing control number is reported through WriteSegment with code 10 at the
        /// position after the last element, and the event goes on with an empty number.
        /// </summary>
        public void OnInterchangeEnd(EdiLoop c) {
            SyntaxBase aa = this.GetStandardHandler();
            if (this.alwaysOutputFunctionalGroup && (this.openState & 2) != 0) {
                this.openState &= ~2;
                this.RaiseControlEnd(aa.GetPath(), "", 0, "");
                this.writer.WriteFunctionalGroupTag(false);
            }

            this.currentLoop = c;
            // The interchange bit is cleared before the end is reported, so CheckComplete accepts
            // the document once this returns.
            this.openState &= ~1;
            string ab = "";
            try {
                ab = aa.ReadInterchangeField(c);
            }
            catch (ArchiveException) {
                this.WriteSegment(10, "IX End Control Number is missing.", c.GetCurrentIndex(), c.GetName(), "000", "8", "1", c.GetSegmentCount() + 1, c.GetStartLine(c.GetSegmentCount() + 1), c.GetStartOffset(c.GetSegmentCount() + 1));
            }

            this.RaiseEndControl(c.GetName(), ab, this.reader.GetRawSegment());
            this.EndInterchange(c);
        }

        /// <summary>
        /// Real and synthetic group starts are both reported through RaiseEndSegment; here the
        /// value passed comes from ReadTrailerCount on the group loop.
        /// </summary>
        public void OnFunctionalGroupStart(EdiLoop c) {
            this.currentLoop = c;
            this.openState |= 2;
            SyntaxBase aa = this.GetStandardHandler();
            string ab = aa.ReadTrailerCount(c);
            this.RaiseEndSegment(c.GetName(), ab, this.reader.GetRawSegment());
            this.BeginGroup(c);
        }
        /// <summary>
        /// Clears bit 2, reports the end with the control number and GetTrailerCount, and writes
        /// the group trailer through EndGroup; a missing number is handled as in OnInterchangeEnd.
        /// </summary>
        public void OnFunctionalGroupEnd(EdiLoop c) {
            this.currentLoop = c;
            this.openState &= ~2;
            SyntaxBase aa = this.GetStandardHandler();
            string ab = "";
            try {
                ab = aa.ReadInterchangeField(c);
            }
            catch (ArchiveException) {
                this.WriteSegment(10, "GS End Control Number is missing.", c.GetCurrentIndex(), c.GetName(), "000", "8", "1", c.GetSegmentCount() + 1, c.GetStartLine(c.GetSegmentCount() + 1), c.GetStartOffset(c.GetSegmentCount() + 1));
            }

            this.RaiseControlEnd(c.GetName(), ab, this.GetTrailerCount(c), this.reader.GetRawSegment());
            this.EndGroup(c);
        }

        /// <summary>
        /// When alwaysOutputFunctionalGroup is set and no group is open, a group is opened here
        /// with empty values so each transaction sits inside one; OnInterchangeEnd closes it.
        /// </summary>
        public void OnTransactionStart(EdiLoop c) {
            SyntaxBase aa = this.GetStandardHandler();
            if (this.alwaysOutputFunctionalGroup && (this.openState & 2) == 0) {
                this.openState |= 2;
                this.RaiseEndSegment(aa.SecondSegmentCode(), "", "");
                this.writer.WriteFunctionalGroupTag(true);
            }

            this.currentLoop = c;
            this.openState |= 4;
            // For a UNH header the writer's controlling agency is reset, then taken from the
            // fourth item of element 1 when that element has at least four items, so a value never
            // carries over from an earlier transaction.
            if ("UNH".Equals(c.GetName())) {
                this.writer.SetControllingAgency("");
                if (c.GetSegmentCount() >= 2) {
                    RepeatingFieldState ab = c.GetSegment(1);
                    if (ab.GetGroupCount() >= 4) {
                        EdiElement2 ac = ab.GetItemAt(3);
                        this.writer.SetControllingAgency(ac.GetPath());
                    }
                }
            }

            string ae = aa.ReadReleaseCode(c);
            string af = aa.ReadSegmentCode(c);
            this.RaiseElementEvent(c.GetName(), ae, af, this.reader.GetRawSegment());
            this.BeginTransaction(c);
        }

        /// <summary>
        /// Mirrors OnFunctionalGroupEnd at transaction level, with the end reported through
        /// RaiseControlBegin.
        /// </summary>
        public void OnTransactionEnd(EdiLoop c) {
            this.currentLoop = c;
            this.openState &= ~4;
            SyntaxBase aa = this.GetStandardHandler();
            string ab = "";
            try {
                ab = aa.ReadInterchangeField(c);
            }
            catch (ArchiveException) {
                this.WriteSegment(10, "TX End Control Number is missing.", c.GetCurrentIndex(), c.GetName(), "000", "8", "1", c.GetSegmentCount() + 1, c.GetStartLine(c.GetSegmentCount() + 1), c.GetStartOffset(c.GetSegmentCount() + 1));
            }

            this.RaiseControlBegin(c.GetName(), ab, this.GetTrailerCount(c), this.reader.GetRawSegment());
            this.EndTransaction(c);
        }

        /// <summary>
        /// After this call the name is the last path part for segments until the matching
        /// PopPathSegment.
        /// </summary>
        public void PushPathSegment(string c) {
            this.RaiseLoopStart(c);
            this.BeginLoop(c);
            this.pathSegments.Add(c);
        }
        /// <summary>
        /// Removes the most recent name; each call must pair with an earlier PushPathSegment.
        /// </summary>
        public void PopPathSegment() {
            this.RaiseLoopEnd();
            this.EndLoop();
            this.pathSegments.RemoveAt(this.pathSegments.Count - 1);
        }
        /// <summary>
        /// Stores the segment as currentLoop for GetFieldValue, reports it, then translates it.
        /// </summary>
        public void OnSegment(EdiLoop c) {
            this.currentLoop = c;
            this.RaiseCustomEvent(c.GetName(), c.GetDisplayName(), c.GetIsDirectory(), this.reader.GetRawSegment());
            this.TranslateDataSegment(c);
        }
        /// <summary>
        /// These two callbacks take no action.
        /// </summary>
        public void OnTextReceived(string c) {}
        public void OnNodeSkipped(EdiLoop c) {}
        /// <summary>
        /// Looks up the message schema by name. When it is absent, raises a message event with the
        /// name and the base's name, looks it up again and passes the result to the reader even if
        /// still null.
        /// </summary>
        public void ApplySchema(SyntaxBase c, string aa) {
            EdiReader ab = this.FindSegment(aa);
            if (ab == null) {
                this.RaiseMessageEvent(aa, base.GetName());
                ab = this.FindSegment(aa);
            }

            this.reader.SetMessageSchema(ab);
        }

        /// <summary>
        /// Writes to outputStream when present and wraps any failure as code 1000. Otherwise
        /// converts the bytes with StringHelper.sT using the writer's GetUseRepetitionSeparator()
        /// value and appends the text to outputBuffer.
        /// </summary>
        public void WriteOutputBytes(byte[] c) {
            if (this.outputStream != null) {
                try {
                    this.outputStream.Write(c);
                }
                catch (Exception) {
                    throw new ArchiveException(1000, "Failed to write output data to output stream.");
                }
            } else {
                this.outputBuffer.q(StringHelper.sT(c, this.writer.GetUseRepetitionSeparator()));
            }
        }

        /// <summary>
        /// Every Raise and emit method forwards to the listener only when one was supplied, so
        /// without a listener events are dropped.
        /// </summary>
        public override void RaiseErrorEvent(int c, string aa) {
            if (this.listener != null) {
                this.listener.kQ(c, aa);
            }
        }
        public virtual void RaiseMessageEvent(string c, string aa) {
            if (this.listener != null) {
                this.listener.kh(c, aa);
            }
        }
        /// <summary>
        /// ai and aj are not forwarded; the listener gets the first eight arguments.
        /// </summary>
        public override void EmitSegment(int c, string aa, int ab, string ac, string ae, string af, string ag, int ah, int ai, int aj) {
            if (this.listener != null) {
                this.listener.V(c, aa, ab, ac, ae, af, ag, ah);
            }
        }
        /// <summary>
        /// Same listener call as EmitSegment, with "000" inserted as the fifth argument.
        /// </summary>
        public virtual void RaiseFieldError(int c, string aa, int ab, string ac, string ae, string af, int ag) {
            if (this.listener != null) {
                this.listener.V(c, aa, ab, ac, "000", ae, af, ag);
            }
        }
        public virtual void RaiseStartSegment(string c, string aa, string ab) {
            if (this.listener != null) {
                this.listener.XR(c, aa, ab);
            }
        }
        public virtual void RaiseEndSegment(string c, string aa, string ab) {
            if (this.listener != null) {
                this.listener.XV(c, aa, ab);
            }
        }
        public virtual void RaiseElementEvent(string c, string aa, string ab, string ac) {
            if (this.listener != null) {
                this.listener.VZ(c, aa, ab, ac);
            }
        }
        public virtual void RaiseLoopStart(string c) {
            if (this.listener != null) {
                this.listener.bQw(c);
            }
        }
        public virtual void RaiseLoopEnd() {
            if (this.listener != null) {
                this.listener.bwZ();
            }
        }
        public virtual void RaiseControlBegin(string c, string aa, int ab, string ac) {
            if (this.listener != null) {
                this.listener.wu(c, aa, ab, ac);
            }
        }
        public virtual void RaiseControlEnd(string c, string aa, int ab, string ac) {
            if (this.listener != null) {
                this.listener.wb(c, aa, ab, ac);
            }
        }
        public virtual void RaiseEndControl(string c, string aa, string ab) {
            if (this.listener != null) {
                this.listener.Xw(c, aa, ab);
            }
        }
        public virtual void RaiseCustomEvent(string c, string aa, string ab, string ac) {
            if (this.listener != null) {
                this.listener.we(c, aa, ab, ac);
            }
        }
    }
}
