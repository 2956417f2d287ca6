/*
 * Holds settings and keeps a mode-specific IEdiContext state object in step with them. SetMode
 * builds a fresh state for the chosen mode and copies the relevant flags into it, and each flag
 * setter updates its field and also the live state when the current mode's state type takes that
 * flag. ApplyProperty reads or writes one named option as text and falls back to the base class
 * for any other name. The schema options are copied into the EdiDocument only when ApplySchemaText
 * or ApplySchemaStream runs, and ReportError routes validation errors by validationLevel.
 */
namespace BigQueryConnector {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;
    
    
    internal class EdiSettings : SettingsBase, IErrorSink {
        
        /// <summary>
        /// Selects the state class that SetMode builds; the flag setters cast state according to
        /// this value, so it must match the state actually held.
        /// </summary>
        private int mode = 0;
        
        private int level = 0;
        
        /// <summary>
        /// At 1, ReportError forwards to OnError; at 2 it throws; at any other value errors are
        /// dropped.
        /// </summary>
        private int validationLevel = 1;
        
        private string loopIdentifier = "Loop";
        
        private string rootElement = "";
        
        private string schemaVersion = "";
        
        private string schemaType = "";
        
        private string schemaDictionaryFile = "";
        
        /// <summary>
        /// Kept here as well as in state, so that a state built later by SetMode starts with the
        /// current values.
        /// </summary>
        private bool isaRepetitionSeparator = true;
        
        private bool allowSpaceDelimiter = true;
        
        private bool checkIsaQualifiers = true;
        
        private bool allowGs6DigitDate = false;
        
        private bool outputCommentsToJson = true;
        
        private string jsonElementPrefix = "";
        
        /// <summary>
        /// At 1, UseXMLComments reads back "True"; the set path stores 0 or 1 from a boolean, or
        /// any number when the text is "2".
        /// </summary>
        private int xmlCommentMode = 0;
        
        private EdiDocument document = new EdiDocument();
        
        /// <summary>
        /// Starts as a header-syntax state built without the flags, matching the default mode 0.
        /// </summary>
        private IEdiContext state = new IHeaderSyntax();
        
        public EdiSettings(object owner) : 
                base(owner) {
        }
        
        public string GetStateName() {
            string name = state.jKo();
            return name;
        }
        
        public int GetMode() {
            int value = mode;
            return value;
        }
        
        /// <summary>
        /// The previous state object is discarded along with anything set on it directly, such as
        /// separators passed through SetComponent. An unlisted value stores the mode but keeps the
        /// old state.
        /// </summary>
        public virtual void SetMode(int value) {
            mode = value;
            switch (mode) {
                case 0:
                    state = new IHeaderSyntax(isaRepetitionSeparator);
                    ((IHeaderSyntax)(state)).X(allowSpaceDelimiter);
                    state.jKT(checkIsaQualifiers);
                    ((IHeaderSyntax)(state)).O(allowGs6DigitDate);
                    break;
                // Modes 7, 3, 4 and 5 get a state with none of the flags copied in.
                case 7:
                    state = new ClosingState();
                    break;
                case 1:
                    state = new FunctionalGroupState();
                    state.jKT(checkIsaQualifiers);
                    break;
                case 2:
                    state = new IAngleBracketSyntax(isaRepetitionSeparator);
                    ((IAngleBracketSyntax)(state)).W(allowSpaceDelimiter);
                    state.jKT(checkIsaQualifiers);
                    break;
                case 3:
                    state = new LoopState();
                    break;
                case 4:
                    state = new SegmentState();
                    break;
                case 5:
                    state = new ElementState();
                    break;
                case 6:
                    state = new IBraceSyntax();
                    ((IBraceSyntax)(state)).b(isaRepetitionSeparator);
                    ((IBraceSyntax)(state)).f(allowSpaceDelimiter);
                    ((IBraceSyntax)(state)).v(jsonElementPrefix);
                    ((IBraceSyntax)(state)).E(outputCommentsToJson);
                    state.jKT(checkIsaQualifiers);
                    break;
            }
        }

        public int GetLevel() {
            int value = this.level;
            return value;
        }
        
        public void SetLevel(int value) {
            this.level = value;
        }
        
        public int GetValidationLevel() {
            int value = validationLevel;
            return value;
        }
        
        public void SetValidationLevel(int value) {
            validationLevel = value;
        }
        
        public bool GetIsaRepetitionSeparator() {
            bool value = isaRepetitionSeparator;
            return value;
        }
        
        /// <summary>
        /// Only modes 0, 2 and 6 have a state type that takes this flag; in other modes the value
        /// waits in the field until SetMode builds one of them.
        /// </summary>
        public void SetIsaRepetitionSeparator(bool value) {
            isaRepetitionSeparator = value;
            if ((mode == 0)) {
                IHeaderSyntax headerSyntax;
                headerSyntax = ((IHeaderSyntax)(state));
                headerSyntax.p(value);
            }
            if ((mode == 2)) {
                IAngleBracketSyntax angleBracketSyntax;
                angleBracketSyntax = ((IAngleBracketSyntax)(state));
                angleBracketSyntax.G(value);
            }
            if ((mode == 6)) {
                IBraceSyntax braceSyntax;
                braceSyntax = ((IBraceSyntax)(state));
                braceSyntax.b(value);
            }
        }

        public bool GetAllowSpaceDelimiter() {
            bool value = allowSpaceDelimiter;
            return value;
        }
        
        public void SetAllowSpaceDelimiter(bool value) {
            allowSpaceDelimiter = value;
            if ((mode == 0)) {
                IHeaderSyntax headerSyntax;
                headerSyntax = ((IHeaderSyntax)(state));
                headerSyntax.X(value);
            }
            if ((mode == 2)) {
                IAngleBracketSyntax angleBracketSyntax;
                angleBracketSyntax = ((IAngleBracketSyntax)(state));
                angleBracketSyntax.W(value);
            }
            if ((mode == 6)) {
                IBraceSyntax braceSyntax;
                braceSyntax = ((IBraceSyntax)(state));
                braceSyntax.f(value);
            }
        }
        
        public string GetJsonElementPrefix() {
            string value = jsonElementPrefix;
            return value;
        }
        
        public void SetJsonElementPrefix(string value) {
            jsonElementPrefix = value;
            if ((mode == 6)) {
                ((IBraceSyntax)(state)).v(value);
            }
        }
        
        public bool GetCheckIsaQualifiers() {
            bool value = checkIsaQualifiers;
            return value;
        }
        
        /// <summary>
        /// Unlike the other setters, this works in any mode, and it calls jKT only when state.I()
        /// differs from the new value.
        /// </summary>
        public virtual void SetCheckIsaQualifiers(bool value) {
            checkIsaQualifiers = value;
            if ((state != null)) {
                if ((state.I() != checkIsaQualifiers)) {
                    state.jKT(checkIsaQualifiers);
                }
            }
        }
        
        public bool GetAllowGs6DigitDate() {
            bool value = allowGs6DigitDate;
            return value;
        }
        
        /// <summary>
        /// Only the mode-0 state takes this flag.
        /// </summary>
        public void SetAllowGs6DigitDate(bool value) {
            allowGs6DigitDate = value;
            if (((mode == 0) 
                        && (state != null))) {
                ((IHeaderSyntax)(state)).O(allowGs6DigitDate);
            }
        }

        public int GetXmlCommentMode() {
            int value = xmlCommentMode;
            return value;
        }
        
        public void SetXmlCommentMode(int value) {
            xmlCommentMode = value;
        }
        
        public bool GetOutputCommentsToJson() {
            bool value = outputCommentsToJson;
            return value;
        }
        
        public void SetOutputCommentsToJson(bool value) {
            outputCommentsToJson = value;
            if ((mode == 6)) {
                ((IBraceSyntax)(state)).E(value);
            }
        }
        
        public EdiDocument GetDocument() {
            EdiDocument value = document;
            return value;
        }
        
        public virtual void SetDocument(EdiDocument value) {
            document = value;
        }
        
        /// <summary>
        /// Separators always come from the live state, so they follow whatever state SetMode last
        /// built.
        /// </summary>
        protected internal SyntaxSeparators GetComponent() {
            SyntaxSeparators separators;
            separators = state.G();
            return separators;
        }
        
        protected internal void SetComponent(SyntaxSeparators separators) {
            state.jKK(separators);
        }
        
        protected internal IEdiContext GetState() {
            IEdiContext value;
            value = state;
            return value;
        }
        
        /// <summary>
        /// The loop identifier, root element, schema version, type and dictionary file are pushed
        /// into the document just before the schema text is given to it, so they must be set before
        /// this call.
        /// </summary>
        public virtual void ApplySchemaText(string schemaText) {
            document.O(loopIdentifier);
            document.J(rootElement);
            document.I(schemaVersion);
            document.r(this.schemaType);
            document.X(schemaDictionaryFile);
            document.X(schemaText, this.level);
        }
        
        public virtual void ApplySchemaStream(IArchiveStream stream) {
            document.O(loopIdentifier);
            document.J(rootElement);
            document.I(schemaVersion);
            document.r(this.schemaType);
            document.X(schemaDictionaryFile);
            document.p(stream, this.level);
        }

        /// <summary>
        /// Each branch matches one property name with request.r. When request.X() is true it
        /// returns the current value as text, with booleans as "True" or "False"; otherwise it
        /// stores the value from request.m(), k() or y() and returns "". Names that match no branch
        /// go to the base class.
        /// </summary>
        protected internal override string ApplyProperty(SettingRequest request) {
            if (request.r("XsdLoopIdentifier")) {
                if (request.X()) {
                    return loopIdentifier;
                }
                loopIdentifier = request.m();
                return "";
            }
            if (request.r("XsdRootElement")) {
                if (request.X()) {
                    return rootElement;
                }
                rootElement = request.m();
                return "";
            }
            if (request.r("ISA11IsRepetitionSeparator")) {
                if (request.X()) {
                    return (GetIsaRepetitionSeparator() + "");
                }
                SetIsaRepetitionSeparator(request.k());
                return "";
            }
            if (request.r("AllowSpaceCharAsComponentDelimiter")) {
                if (request.X()) {
                    return (this.GetAllowSpaceDelimiter() + "");
                }
                SetAllowSpaceDelimiter(request.k());
                return "";
            }
            if (request.r("CheckISAQualifiers")) {
                if (request.X()) {
                    return (GetCheckIsaQualifiers() + "");
                }
                SetCheckIsaQualifiers(request.k());
                return "";
            }
            if (request.r("X12AllowGS6DigitsDate")) {
                if (request.X()) {
                    return (GetAllowGs6DigitDate() + "");
                }
                SetAllowGs6DigitDate(request.k());
                return "";
            }
            // printSchemas answers only on the X() path and AddSchemaFilename only on the other
            // path; the opposite path falls through to the base class.
            if ((request.r("printSchemas") && request.X())) {
                return PrintSchemas();
            }
            if (request.r("SchemaVersion")) {
                if (request.X()) {
                    return schemaVersion;
                }
                schemaVersion = request.m();
                return "";
            }
            if (request.r("SchemaType")) {
                if (request.X()) {
                    return this.schemaType;
                }
                this.schemaType = request.m();
                return "";
            }
            if (request.r("SchemaDictionaryFile")) {
                if (request.X()) {
                    return schemaDictionaryFile;
                }
                schemaDictionaryFile = request.m();
                return "";
            }
            if ((request.r("AddSchemaFilename") && !request.X())) {
                document.b(request.m());
                return "";
            }
            if (request.r("UseXMLComments")) {
                if (request.X()) {
                    // Only mode 1 reads back as "True", so a stored mode 2 reads back as "False".
                    return ((this.GetXmlCommentMode() == 1) 
                                ? "True" : "False");
                }
                // A trimmed "2" stores the number from y(); any other text is treated as a boolean
                // giving 1 or 0.
                if (request.m().Trim().Equals("2")) {
                    this.SetXmlCommentMode(request.y());
                }
                else {
                    this.SetXmlCommentMode(request.k() ? 1 : 0);
                }
                return "";
            }
            if (request.r("OutputCommentsToJSON")) {
                if (request.X()) {
                    return (GetOutputCommentsToJson() + "");
                }
                SetOutputCommentsToJson(request.k());
                return "";
            }
            if (request.r("StrictSchemaValidation")) {
                if (request.X()) {
                    return (this.GetValidationLevel() + "");
                }
                ParseValidationLevel(request.m());
                return "";
            }
            if (request.r("EDIStandard")) {
                if (request.X()) {
                    return (GetMode() + "");
                }
                SetMode(request.y());
                return "";
            }
            if (request.r("CacheJSONSchemas")) {
                if (request.X()) {
                    return (SchemaCache.a + "");
                }
                SchemaCache.a = request.k();
                // Turning caching off also empties the cache at once through SchemaCache.r().
                if (!request.k()) {
                    SchemaCache.r();
                }
                return "";
            }
            if (request.r("ClearSchemaCache")) {
                SchemaCache.r();
                return "";
            }
            if (request.r("JSONElementPrefix")) {
                if (request.X()) {
                    return (this.GetJsonElementPrefix() ?? "");
                }
                SetJsonElementPrefix(request.m());
                return "";
            }
            return base.ApplyProperty(request);
        }
        
        /// <summary>
        /// Example: at level 2 no OnError call happens and the message comes back as
        /// ArchiveException 1099; at level 0 the error vanishes.
        /// </summary>
        public void ReportError(int code, string message, int segmentPosition, string segmentName, string segmentCode, string elementCode, string severity, int elementPosition, int line, int column) {
            if ((this.GetValidationLevel() == 1)) {
                OnError(code, message, segmentPosition, segmentName, segmentCode, elementCode, severity, elementPosition, line, column);
            }
            else {
                if ((this.GetValidationLevel() == 2)) {
                    throw new ArchiveException(1099, message);
                }
            }
        }
        
        /// <summary>
        /// Does nothing here; it is virtual so a derived class can receive errors at validation
        /// level 1.
        /// </summary>
        public virtual void OnError(int code, string message, int segmentPosition, string segmentName, string segmentCode, string elementCode, string severity, int elementPosition, int line, int column) {
        }
        
        private string PrintSchemas() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            EntryList schemas = document.X();
            for (int schemaIndex = 0; (schemaIndex < schemas.Count); schemaIndex = (schemaIndex + 1)) {
                object item;
                item = schemas[schemaIndex];
                if ((item is EdiSchema)) {
                    EdiSchema schema;
                    schema = ((EdiSchema)(item));
                    int indent;
                    indent = 0;
                    // The dashed line goes before every schema at a list index above 0, so there
                    // is none above the first entry.
                    if ((schemaIndex > 0)) {
                        builder.Append("\r\n------------------------------------------\r\n");
                    }
                    builder.Append(schema.D());
                    builder.Append("" + "\r\n");
                    // Top-level entries print indented two spaces, and AppendSchemaEntry adds two
                    // more at each level below that.
                    indent = (indent + 2);
                    for (int entryIndex = 0; (entryIndex < schema.t()); entryIndex = (entryIndex + 1)) {
                        object entry;
                        entry = schema.I(entryIndex);
                        if ((entry is SchemaEntry)) {
                            AppendSchemaEntry(indent, ((SchemaEntry)(entry)), builder);
                        }
                    }
                }
            }
            string text;
            text = builder.ToString();
            return text;
        }
        
        /// <summary>
        /// Writes one line per entry, "[NOT USED]" when N() is true or "[W(),k()]" otherwise, then
        /// recurses into its SchemaEntry children at indent + 2; for example, a grandchild of a
        /// schema prints at six spaces.
        /// </summary>
        private void AppendSchemaEntry(int indent, SchemaEntry entry, System.Text.StringBuilder builder) {
            for (int spaceIndex = 0; (spaceIndex < indent); spaceIndex = (spaceIndex + 1)) {
                builder.Append(" ");
            }
            builder.Append(entry.D());
            if (entry.N()) {
                builder.Append("[NOT USED]");
            }
            else {
                builder.Append("[");
                builder.Append(entry.W());
                builder.Append(",");
                builder.Append(entry.k());
                builder.Append("]");
            }
            builder.Append("\r\n");
            indent = (indent + 2);
            for (int childIndex = 0; (childIndex < entry.t()); childIndex = (childIndex + 1)) {
                object child;
                child = entry.I(childIndex);
                if ((child is SchemaEntry)) {
                    AppendSchemaEntry(indent, ((SchemaEntry)(child)), builder);
                }
            }
        }
        
        /// <summary>
        /// "Fail" (tested through TextUtil.cc) or "2" gives 2, "Warn" or "1" gives 1, and anything
        /// else gives 0; for example, "2" sets level 2.
        /// </summary>
        private void ParseValidationLevel(string value) {
            if ((TextUtil.cc(value, "Fail") || value.Equals("2"))) {
                validationLevel = 2;
            }
            else {
                if ((TextUtil.cc(value, "Warn") || value.Equals("1"))) {
                    validationLevel = 1;
                }
                else {
                    validationLevel = 0;
                }
            }
        }
        
        /// <summary>
        /// The lookup uses the current state together with the name.
        /// </summary>
        internal EdiSchema FindSegment(string name) {
            EdiSchema schema;
            schema = document.y(this.GetState(), name);
            return schema;
        }
        
        /// <summary>
        /// The strict form: an empty value is rejected rather than read as the null character.
        /// </summary>
        internal char ReadDelimiter(SettingRequest request) {
            char delimiter;
            delimiter = ReadDelimiterValue(request, false);
            return delimiter;
        }
        
        internal char ReadDelimiterValue(SettingRequest request, bool allowEmpty) {
            string value;
            value = request.m();
            char delimiter;
            if ((value.Length == 1)) {
                delimiter = value[0];
            }
            else {
                // The double comparison reduces to allowEmpty && value is empty; only then is '\0'
                // returned, and any other length throws ArchiveException 0 naming the property
                // from request.h().
                if ((((allowEmpty && (value.Length == 0)) 
                            == false) 
                            == false)) {
                    delimiter = '\0';
                }
                else {
                    throw new ArchiveException(0, ("Invalid value for property: " 
                                    + request.h()));
                }
            }
            return delimiter;
        }
    }
}
