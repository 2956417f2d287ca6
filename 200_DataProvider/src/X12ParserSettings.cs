/*
 * Keeps parsing and schema options, plus the current syntax handler that writing, delimiter and
 * segment lookups go through. SetStandardId builds a new handler for the chosen id and copies the
 * current flags onto it. After that, the flag setters forward a change only when the current id's
 * handler accepts it, so flags and delimiters belong on the handler built by the last
 * SetStandardId. ReadSetting is the keyed entry point, ApplyOptions hands the stored schema names
 * to the EdiSchema2 and loads it, and WriteSegment routes validation errors by error level.
 */
using System;
using System.Text;
namespace DataProvider {
    internal class X12ParserSettings : ComponentBase, ErrorSink {
        private int standardId = 0;
        private int position = 0;
        /// <summary>
        /// At 1 errors go through EmitSegment, at 2 the first error throws, and at any other level
        /// errors are dropped.
        /// </summary>
        private int errorLevel = 1;
        private String loopIdentifier = "Loop";
        private String rootElement = "";
        private String schemaVersion = "";
        private String schemaType = "";
        private String schemaDictionaryFile = "";
        private bool useRepetitionSeparator = true;
        private bool allowSpaceDelimiter = true;
        private bool checkIsaQualifiers = true;
        private bool allowGs6DigitsDate = false;
        private bool outputCommentsToJson = true;
        private String jsonElementPrefix = "";
        private int useXmlComments = 0;
        private EdiSchema2 schema = new EdiSchema2();
        /// <summary>
        /// Built with its default constructor, so the flag fields are not applied to it until
        /// SetStandardId runs. The flag setters still forward to it while the id stays 0.
        /// </summary>
        private SyntaxBase syntax = new EdiInterchangeNode();
        public X12ParserSettings(Object obj) : base(obj) {
        }
        public String GetName() {
            // Reports the current handler's version code, so the result changes whenever
            // SetStandardId builds a new handler.
            String mode = syntax.GetVersionCode();
            return mode;
        }
        public int GetStandardId() {
            int result = standardId;
            return result;
        }
        public virtual void SetStandardId(int value) {
            standardId = value;
            // Ids outside 0 to 7 update standardId but keep the previous handler, and the setters'
            // id checks then skip it.
            switch (standardId) {
            case 0:
                syntax = new EdiInterchangeNode(useRepetitionSeparator);
                ((EdiInterchangeNode)syntax).SetAllowSpaceDelimiter(allowSpaceDelimiter);
                // For ids 0, 1, 2 and 6, checkIsaQualifiers becomes the lenient setting. Ids 3, 4,
                // 5 and 7 keep the handler's own default until SetCheckIsaQualifiers is called.
                syntax.SetLenient(checkIsaQualifiers);
                ((EdiInterchangeNode)syntax).SetAllowGs6DigitsDate(allowGs6DigitsDate);
                break;
            case 7:
                syntax = new DxsSyntax();
                break;
            case 1:
                syntax = new EdifactSyntax();
                syntax.SetLenient(checkIsaQualifiers);
                break;
            case 2:
                // For the XML handler, useRepetitionSeparator goes to the constructor and
                // allowSpaceDelimiter to SetOmitEmpty. The setters below forward later changes to
                // SetIndent and SetOmitEmpty.
                syntax = new X12XmlConverter(useRepetitionSeparator);
                ((X12XmlConverter)syntax).SetOmitEmpty(allowSpaceDelimiter);
                syntax.SetLenient(checkIsaQualifiers);
                break;
            case 3:
                syntax = new EdiLoopNode();
                break;
            case 4:
                syntax = new EdiGroupNode();
                break;
            case 5:
                syntax = new Hl7MessageParser();
                break;
            case 6:
                // Only the JSON-style handler takes the element prefix and the comments flag. Their
                // setters also pass later changes on to it.
                syntax = new X12Document();
                ((X12Document)syntax).SetStrict(useRepetitionSeparator);
                ((X12Document)syntax).SetExpanded(allowSpaceDelimiter);
                ((X12Document)syntax).SetTagNames(jsonElementPrefix);
                ((X12Document)syntax).SetEmitComposites(outputCommentsToJson);
                syntax.SetLenient(checkIsaQualifiers);
                break;
            }
        }
        public int GetPosition() {
            int result = position;
            return result;
        }
        public void SetPosition(int value) {
            position = value;
        }
        public int GetErrorLevel() {
            int result = errorLevel;
            return result;
        }
        public void SetErrorLevel(int value) {
            errorLevel = value;
        }
        public bool GetUseRepetitionSeparator() {
            bool result = useRepetitionSeparator;
            return result;
        }
        public void SetUseRepetitionSeparator(bool value) {
            useRepetitionSeparator = value;
            // Each id takes this flag through its own setter. For other ids only the field
            // changes; it is read again when SetStandardId builds a handler for 0, 2 or 6.
            if (standardId == 0) {
                EdiInterchangeNode gen = (EdiInterchangeNode)syntax;
                gen.SetUseRepetitionSeparator(value);
            }
            if (standardId == 2) {
                X12XmlConverter xml = (X12XmlConverter)syntax;
                xml.SetIndent(value);
            }
            if (standardId == 6) {
                X12Document json = (X12Document)syntax;
                json.SetStrict(value);
            }
        }
        public bool GetAllowSpaceDelimiter() {
            bool result = allowSpaceDelimiter;
            return result;
        }
        public void SetAllowSpaceDelimiter(bool value) {
            allowSpaceDelimiter = value;
            // The id 0 handler takes this as the space-delimiter permission, id 2 as SetOmitEmpty
            // and id 6 as SetExpanded. Other ids only keep the field.
            if (standardId == 0) {
                EdiInterchangeNode gen = (EdiInterchangeNode)syntax;
                gen.SetAllowSpaceDelimiter(value);
            }
            if (standardId == 2) {
                X12XmlConverter xml = (X12XmlConverter)syntax;
                xml.SetOmitEmpty(value);
            }
            if (standardId == 6) {
                X12Document json = (X12Document)syntax;
                json.SetExpanded(value);
            }
        }
        public String GetJsonElementPrefix() {
            String result = jsonElementPrefix;
            return result;
        }
        public void SetJsonElementPrefix(String value) {
            jsonElementPrefix = value;
            if (standardId == 6) {
                ((X12Document)syntax).SetTagNames(value);
            }
        }
        public bool GetCheckIsaQualifiers() {
            bool result = checkIsaQualifiers;
            return result;
        }
        public virtual void SetCheckIsaQualifiers(bool value) {
            checkIsaQualifiers = value;
            // Applies to whichever handler is current, whatever its id. The call is skipped when
            // the handler already has the requested lenient setting.
            if (syntax != null && syntax.IsLenient() != checkIsaQualifiers) {
                syntax.SetLenient(checkIsaQualifiers);
            }
        }
        public bool GetAllowGs6DigitsDate() {
            bool result = allowGs6DigitsDate;
            return result;
        }
        public void SetAllowGs6DigitsDate(bool value) {
            allowGs6DigitsDate = value;
            // Only the id 0 handler takes this flag. For other ids it waits for SetStandardId(0).
            if (standardId == 0 && syntax != null) {
                ((EdiInterchangeNode)syntax).SetAllowGs6DigitsDate(allowGs6DigitsDate);
            }
        }
        public int GetUseXmlComments() {
            int result = useXmlComments;
            return result;
        }
        public void SetUseXmlComments(int value) {
            useXmlComments = value;
        }
        public bool GetOutputCommentsToJson() {
            bool result = outputCommentsToJson;
            return result;
        }
        public void SetOutputCommentsToJson(bool value) {
            outputCommentsToJson = value;
            if (standardId == 6) {
                ((X12Document)syntax).SetEmitComposites(value);
            }
        }
        public EdiSchema2 GetSchemaDocument() {
            EdiSchema2 result = schema;
            return result;
        }
        public virtual void SetSchemaDocument(EdiSchema2 value) {
            schema = value;
        }
        protected internal DelimiterSet GetEnvelope() {
            // Delimiters live on the handler, so SetStandardId replaces them along with it; set
            // them after choosing the standard.
            DelimiterSet delimiters = syntax.GetDelimiters();
            return delimiters;
        }
        protected internal void SetEnvelope(DelimiterSet delimiters) {
            syntax.SetDelimiters(delimiters);
        }
        protected internal SyntaxBase GetStandardHandler() {
            SyntaxBase de = syntax;
            return de;
        }
        /// <summary>
        /// The option strings gathered by ReadSetting take effect only here, just before loading.
        /// Changing them later needs another ApplyOptions call.
        /// </summary>
        public virtual void ApplyOptions(String path) {
            schema.setName(loopIdentifier);
            schema.setType(rootElement);
            schema.setSubType(schemaVersion);
            schema.setXsdSystemId(schemaType);
            schema.setDdxsdSystemId(schemaDictionaryFile);
            schema.load(path, position);
        }
        /// <summary>
        /// Same as the path overload, but loads from a stream.
        /// </summary>
        public virtual void ApplyOptions(StreamWrapper stream) {
            schema.setName(loopIdentifier);
            schema.setType(rootElement);
            schema.setSubType(schemaVersion);
            schema.setXsdSystemId(schemaType);
            schema.setDdxsdSystemId(schemaDictionaryFile);
            schema.load(stream, position);
        }
        /// <summary>
        /// For a bare key each branch returns the current value. For a key with a value it stores
        /// the value, and the method returns an empty string. Booleans read back as "True" or
        /// "False", the text C# gives when a bool is concatenated.
        /// </summary>
        protected internal override String ReadSetting(ConfigEntry option) {
            if (option.KeyIs("XsdLoopIdentifier")) {
                if (option.IsBareKey()) {
                    return loopIdentifier;
                } else {
                    loopIdentifier = option.GetValue();
                }
            } else if (option.KeyIs("XsdRootElement")) {
                if (option.IsBareKey()) {
                    return rootElement;
                } else {
                    rootElement = option.GetValue();
                }
            } else if (option.KeyIs("ISA11IsRepetitionSeparator")) {
                if (option.IsBareKey()) {
                    return ""+ GetUseRepetitionSeparator();
                } else {
                    SetUseRepetitionSeparator(option.GetBoolean());
                }
            } else if (option.KeyIs("AllowSpaceCharAsComponentDelimiter")) {
                if (option.IsBareKey()) {
                    return ""+ GetAllowSpaceDelimiter();
                } else {
                    SetAllowSpaceDelimiter(option.GetBoolean());
                }
            } else if (option.KeyIs("CheckISAQualifiers")) {
                if (option.IsBareKey()) {
                    return ""+ GetCheckIsaQualifiers();
                } else {
                    SetCheckIsaQualifiers(option.GetBoolean());
                }
            } else if (option.KeyIs("X12AllowGS6DigitsDate")) {
                if (option.IsBareKey()) {
                    return ""+ GetAllowGs6DigitsDate();
                } else {
                    SetAllowGs6DigitsDate(option.GetBoolean());
                }
            } else if (option.KeyIs("printSchemas") && option.IsBareKey()) {
                // Only the bare key prints. printSchemas with a value matches no later branch and
                // ends up in base.ReadSetting, as does a bare AddSchemaFilename.
                return PrintSchemas();
            } else if (option.KeyIs("SchemaVersion")) {
                if (option.IsBareKey()) {
                    return schemaVersion;
                } else {
                    schemaVersion = option.GetValue();
                }
            } else if (option.KeyIs("SchemaType")) {
                if (option.IsBareKey()) {
                    return schemaType;
                } else {
                    schemaType = option.GetValue();
                }
            } else if (option.KeyIs("SchemaDictionaryFile")) {
                if (option.IsBareKey()) {
                    return schemaDictionaryFile;
                } else {
                    schemaDictionaryFile = option.GetValue();
                }
            } else if (option.KeyIs("AddSchemaFilename") && !option.IsBareKey()) {
                schema.addSchemaFile(option.GetValue());
            } else if (option.KeyIs("UseXMLComments")) {
                // The text 2 (after trimming) stores level 2 as a number; anything else is read as
                // a boolean and stored as 1 or 0. Reading back reports "True" only for 1, so a
                // stored 2 reads as "False".
                if (option.IsBareKey()) {
                    return (GetUseXmlComments() == 1) ? "True" : "False";
                } else if (option.GetValue().Trim().Equals(""+2)) {
                    SetUseXmlComments(option.GetInt());
                } else {
                    SetUseXmlComments(option.GetBoolean() ? 1 : 0);
                }
            } else if (option.KeyIs("OutputCommentsToJSON")) {
                if (option.IsBareKey()) {
                    return ""+ GetOutputCommentsToJson();
                } else {
                    SetOutputCommentsToJson(option.GetBoolean());
                }
            } else if (option.KeyIs("StrictSchemaValidation")) {
                if (option.IsBareKey()) {
                    return ""+ GetErrorLevel();
                } else {
                    // Accepts Fail or Warn in any letter case, or the exact digits 2 or 1. Any
                    // other text, including 0, turns reporting off.
                    SetStrictValidation(option.GetValue());
                }
            } else if (option.KeyIs("EDIStandard")) {
                if (option.IsBareKey()) {
                    return ""+ GetStandardId();
                } else {
                    SetStandardId(option.GetInt());
                }
            } else if (option.KeyIs("CacheJSONSchemas")) {
                if (option.IsBareKey()) {
                    // UseCache is static on SchemaReader, so this reads and changes the setting
                    // for every instance. Turning it off also clears the cached schemas.
                    return ""+ SchemaReader.UseCache;
                } else {
                    SchemaReader.UseCache = option.GetBoolean();
                    if (!option.GetBoolean())
                        SchemaReader.ClearCache();
                }
            } else if (option.KeyIs("ClearSchemaCache")) {
                // Clears the cache whether or not a value is given.
                SchemaReader.ClearCache();
            } else if (option.KeyIs("JSONElementPrefix")) {
                if (option.IsBareKey()) {
                    return (GetJsonElementPrefix() == null) ? "" : GetJsonElementPrefix();
                } else {
                    SetJsonElementPrefix(option.GetValue());
                }
            } else {
                return base.ReadSetting(option);
            }
            return "";
        }
        public void WriteSegment(int errorCode, String message, int segmentIndex, String segmentName, String elementPosition, String errorType, String componentPosition, int position, int line, int offset) {
            // Level 1 hands the error to EmitSegment. Level 2 turns it into ArchiveException 1099
            // carrying only the message. Level 0 or any other value drops it.
            if (GetErrorLevel() == 1) {
                EmitSegment(errorCode, message, segmentIndex, segmentName, elementPosition, errorType, componentPosition, position, line, offset);
            } else if (GetErrorLevel() == 2) {
                throw new ArchiveException(1099, message);
            }
        }
        /// <summary>
        /// Virtual and empty, so at level 1 errors go nowhere unless a derived class overrides it.
        /// </summary>
        public virtual void EmitSegment(int errorCode, String message, int segmentIndex, String segmentName, String elementPosition, String errorType, String componentPosition, int position, int line, int offset) {
        }
        /// <summary>
        /// Lists each EdiReader schema as its name followed by its SchemaNode2 tree. A dashed line
        /// comes before every such entry not at list position 0. Other kinds of list items are
        /// skipped.
        /// </summary>
        private String PrintSchemas() {
            StringBuilder sb = new StringBuilder();
            ItemList schemas = schema.getSchemas();
            for (int i = 0; i < schemas.Count; i++) {
                Object item = schemas[i];
                if (item is EdiReader) {
                    EdiReader reader = (EdiReader)item;
                    int indent = 0;
                    if (i > 0) {
                        sb.Append("\r\n------------------------------------------\r\n");
                    }
                    sb.Append(reader.GetName());
                    sb.Append("\r\n");
                    indent += 2;
                    for (int j = 0; j < reader.GetChildCount(); j++) {
                        Object child = reader.GetChild(j);
                        if (child is SchemaNode2) {
                            AppendSchemaNode(indent, (SchemaNode2)child, sb);
                        }
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Writes one node per line, indented two spaces per level: the name plus [NOT USED] when
        /// marked, or [min,max] otherwise. For example, a top-level node prints as "  NAME[0,1]"
        /// and its children get four spaces.
        /// </summary>
        private void AppendSchemaNode(int indent, SchemaNode2 node, StringBuilder sb) {
            for (int i = 0; i < indent; i++) {
                sb.Append(" ");
            }
            sb.Append(node.GetName());
            if (node.IsMarked()) {
                sb.Append("[NOT USED]");
            } else {
                sb.Append("[");
                sb.Append(node.GetMinOccurs());
                sb.Append(",");
                sb.Append(node.GetMaxOccurs());
                sb.Append("]");
            }
            sb.Append("\r\n");
            indent += 2;
            for (int j = 0; j < node.GetChildCount(); j++) {
                Object child = node.GetChild(j);
                if (child is SchemaNode2) {
                    AppendSchemaNode(indent, (SchemaNode2)child, sb);
                }
            }
        }
        private void SetStrictValidation(String value) {
            if (StringHelper.EqualsIgnoreCase(value, "Fail") || value.Equals("2")) {
                errorLevel = 2;
            } else if (StringHelper.EqualsIgnoreCase(value, "Warn") || value.Equals("" + 1)) {
                errorLevel = 1;
            } else {
                errorLevel = 0;
            }
        }
        internal EdiReader FindSegment(String name) {
            // Looks the segment up with the current handler, so the result follows the last
            // SetStandardId.
            EdiReader segment = schema.findSegment(GetStandardHandler(), name);
            return segment;
        }
        internal char ReadOptionalChar(ConfigEntry entry) {
            // Passes allowEmpty as false, so an empty value throws just as a multi-character one
            // does.
            char result = ReadChar(entry, false);
            return result;
        }
        internal char ReadChar(ConfigEntry entry, bool allowEmpty) {
            string text = entry.GetValue();
            // A single character is returned as is. An empty value gives the null character only
            // when allowEmpty is set. Anything else throws ArchiveException 0 naming the key.
            if (text.Length == 1) {
                char result = text[0];
                return result;
            } else {
                if (allowEmpty && text.Length == 0) {
                    char result = (char)0;
                    return result;
                } else {
                    throw new ArchiveException(0, "Invalid value for property: " + entry.GetKey());
                }
            }
        }
    }
}
