/*
 * Converts documents between an EDI standard and a second format by driving a character-level
 * parser and a segment writer, and also builds XML Schema text and sample XML for the loaded
 * transaction sets. Translate resets and configures the parser and writer for the chosen formats,
 * then feeds the input stream, file or string to the parser one character at a time. The parser
 * calls back into the Handle methods, which track open envelopes in a bit mask, notify the
 * listener and pass each segment through the Write methods to the writer. Output bytes come back
 * through HandleOutputBytes and go to the output stream or into the output text. Renaming rules,
 * kept as two parallel lists, rename segments and elements both in translation and in generated
 * schemas, and calls that run a translation or write a file refuse to start while busy is set.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Archiving {
  /// <summary>
  /// Translates EDI documents to XML or JSON and back, and builds XML schemas for the loaded transaction sets.
  /// </summary>
  internal class EdiTranslator : EdiEngineBase, IWriterOptions, IEdiParser
  {
    #region Fields

    /// <summary>
    /// Checked by CreateOutputFile; while false, naming a file that already exists fails with error
    /// 304 before anything is written.
    /// </summary>
    private bool allowOverwrite;
    /// <summary>
    /// Internal format code, not the public one: 0 pairs with componentType, and 1 and 2 are the
    /// two other formats. Get/SetInputFormat translate between this and the public codes while
    /// formatCodesEnabled is true.
    /// </summary>
    private int inputFormat;
    /// <summary>
    /// Internal output format code, coded like inputFormat; ResetState sets 1, which
    /// GetOutputFormat reports as public 0.
    /// </summary>
    private int outputFormat;
    /// <summary>
    /// When false, trailer segments are left out of translated output, generated schemas and
    /// generated samples.
    /// </summary>
    private bool includeFooters;
    /// <summary>
    /// Decides whether Translate closes a caller-supplied output stream; a stream that Translate
    /// opens from outputFile is closed in any case.
    /// </summary>
    private bool closeStreamAfterTranslate;
    /// <summary>
    /// Passed to parser.SetSkipValidation in ConfigureTranslation.
    /// </summary>
    private bool crossFieldValidation;
    /// <summary>
    /// Passed to parser.SetStrictMode in ConfigureTranslation.
    /// </summary>
    private bool fieldDatatypeValidation;
    /// <summary>
    /// Changes schema types into Code/Value pairs for elements with code lists, wraps sample values
    /// the same way, and is forwarded to the writer when set through a setting.
    /// </summary>
    private bool expandQualifierValues;
    /// <summary>
    /// Selected renaming rule; -1 means none. It can hold any value until ValidateCurrentIndex
    /// clamps it to the rule count.
    /// </summary>
    private int currentRuleIndex;
    /// <summary>
    /// Selects the grammar whose default delimiters GetDelimiters uses (0 to 4) and the standard
    /// code that ConfigureTranslation passes to the parser and writer.
    /// </summary>
    private int componentType;
    /// <summary>
    /// Stored here and forwarded to the writer both when set and again in ConfigureTranslation.
    /// </summary>
    private int numberWidth;
    /// <summary>
    /// Bit mask of open envelopes: 1 interchange, 2 functional group, 4 transaction set. The Handle
    /// start methods set bits, the end methods clear them, and CheckDocumentComplete rejects input
    /// that leaves any bit set.
    /// </summary>
    private int openEnvelopes;
    /// <summary>
    /// Passed unchanged to parser.SetTrailer before each run.
    /// </summary>
    private string isaDelimiter;
    /// <summary>
    /// Set by every write of a delimiter setting; while true, BeginEnvelope and
    /// ConfigureTranslation push the delimiters object to the parser grammar and the writer.
    /// </summary>
    private bool customDelimiters;
    private bool useSchemaId;
    private bool preserveWhitespace;
    /// <summary>
    /// Passed to parser.SetAwaitingTerminator before each run.
    /// </summary>
    private bool allowShortIsa;
    /// <summary>
    /// When true, a transaction set with no open group opens an implicit group, the interchange end
    /// closes it, and the sample document gets a FunctionalGroup wrapper.
    /// </summary>
    private bool alwaysOutputFunctionalGroup;
    /// <summary>
    /// Passed to the schema builder's SetOutputDelimiters when the writer produces internal output
    /// format 1.
    /// </summary>
    private bool outputDelimitersAttr;
    /// <summary>
    /// Controls whether GenerateXmlEdi writes the interchange and group Meta blocks.
    /// </summary>
    private bool xmlEdiIncludeMeta;
    /// <summary>
    /// Controls whether GenerateXmlEdi adds xsi:nil="false" to nillable sample elements that have a
    /// value.
    /// </summary>
    private bool xmlEdiIncludeNullAttr;
    /// <summary>
    /// Guards Translate, WriteSchemaFile and SaveRenamingRules against starting while one of them
    /// is running; each clears it in a finally block.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Built with this instance as its callback target, so every parsed envelope, loop and segment
    /// arrives at a Handle method here.
    /// </summary>
    private EdiInterchangeParser parser;
    /// <summary>
    /// Receives the translated structure through the Write methods and returns encoded output
    /// through HandleOutputBytes.
    /// </summary>
    private SegmentBase writer;
    /// <summary>
    /// Last segment passed to a Handle method; GetFieldValue reads from it, so field values reflect
    /// the segment most recently seen.
    /// </summary>
    private EdiSegment currentSegment;
    /// <summary>
    /// Null when the event listener does not implement IOutputSettings; every Notify method checks
    /// for that and then does nothing.
    /// </summary>
    private IOutputSettings listener;
    /// <summary>
    /// When false, the format getters and setters store and return raw internal codes, and
    /// Translate skips its check that the two formats differ.
    /// </summary>
    protected internal bool formatCodesEnabled;
    private string inputData = "";
    private string inputFile = "";
    /// <summary>
    /// Collects decoded output when no output stream is set; Translate clears it at the start of
    /// each run.
    /// </summary>
    private TextBuffer outputText = new TextBuffer();
    private string outputFile = "";
    /// <summary>
    /// Null until a delimiter setting is written; GetDelimiters builds fresh defaults from
    /// componentType while it is null.
    /// </summary>
    private WriteOptions delimiters = null;
    /// <summary>
    /// Text form of the renaming rules, one source:target per line, used by Load and
    /// SaveRenamingRules when no file name is given.
    /// </summary>
    private string renamingRulesData = "";
    private string encoding = "ASCII";
    private string outputEncoding = "";
    /// <summary>
    /// This and the next two fields are handed to the schema builder in BeginEnvelope when the
    /// parser-side validator is of kind 2.
    /// </summary>
    private string ixMetaXml = "";
    private string gsMetaXml = "";
    private string txMetaXml = "";
    private string xmlNamespace = "http://www.edi-translator.example";
    /// <summary>
    /// Names of the loops currently open, pushed by HandleLoopStart and popped by HandleLoopEnd;
    /// GetLoopPath joins them into segment paths.
    /// </summary>
    private ObjectList loopPath = new ObjectList();
    /// <summary>
    /// Parallel to targetNames: entry i of each list forms one rule, so every add, replace and
    /// clear touches both lists together.
    /// </summary>
    private ObjectList sourceNames = new ObjectList();
    private ObjectList targetNames = new ObjectList();
    /// <summary>
    /// Restricted string types gathered while building a schema; BuildSchema writes their
    /// definitions after all other types.
    /// </summary>
    private ObjectList dataTypes = new ObjectList();
    /// <summary>
    /// Names of element and composite types already emitted in the current schema, so each type is
    /// defined once.
    /// </summary>
    private ObjectList definedTypes = new ObjectList();
    /// <summary>
    /// Type definitions buffered while the transaction sets are walked; they are appended to the
    /// schema after the transaction set types.
    /// </summary>
    private TextBuffer typeDefinitions = new TextBuffer();
    /// <summary>
    /// Takes precedence over inputFile and inputData; it is not cleared after a run, so later runs
    /// read from it again.
    /// </summary>
    private NativeStream inputStream = null;
    /// <summary>
    /// Takes precedence over outputFile; Translate clears it only when it closes the stream.
    /// </summary>
    private NativeStream outputStream = null;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Creates a translator that reports its events to the given listener.
    /// </summary>
    public EdiTranslator(object eventListener, object options) : base(options)
    {
      // The as cast yields null for a listener of any other type, which silences all events rather
      // than failing.
      listener = eventListener as IOutputSettings;
      // The parser must exist before ResetState below, which calls parser.Reset and writer.Reset.
      parser = new EdiInterchangeParser(this);
      // Parser errors come back to this instance, whose NotifyError and NotifyErrorDetails forward
      // them to the listener.
      parser.SetErrorListener(this);
      writer = new SegmentBase(this, new object());
      currentSegment = null;
      closeStreamAfterTranslate = true;
      crossFieldValidation = false;
      fieldDatatypeValidation = false;
      includeFooters = true;
      encoding = "ASCII";
      xmlNamespace = "http://www.edi-translator.example";
      // With format codes enabled, the public format values are mapped to internal codes and
      // componentType.
      formatCodesEnabled = true;
      outputDelimitersAttr = true;
      xmlEdiIncludeMeta = true;
      xmlEdiIncludeNullAttr = true;
      expandQualifierValues = false;
      // Drops any delimiters object; ResetState clears only the customDelimiters flag.
      ResetDelimiters();
      ResetState();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Clears all the parser state information and settings.
    /// </summary>
    private void ResetState()
    {
      // Clears run state, formats, inputs, outputs, renaming rules and schema build registries.
      // Encoding, validation flags, meta XML, namespace and the delimiters object are kept.
      allowOverwrite = false;
      inputFormat = 0;
      // Internal 1 is reported as public output format 0.
      outputFormat = 1;
      inputData = "";
      inputFile = "";
      outputText.Clear();
      outputFile = "";
      inputStream = null;
      outputStream = null;
      // No rule selected; ValidateCurrentIndex moves this to 0 once rules exist.
      currentRuleIndex = -1;
      // Assigned directly rather than through SetComponentType, so the delimiters object is not
      // dropped here.
      componentType = 1;
      numberWidth = 3;
      openEnvelopes = 0;
      // Only the flag is cleared; the delimiters object itself stays and GetDelimiters still
      // returns it until ResetDelimiters or a component type change.
      customDelimiters = false;
      useSchemaId = false;
      preserveWhitespace = false;
      allowShortIsa = false;
      isaDelimiter = "";
      alwaysOutputFunctionalGroup = false;
      busy = false;
      currentSegment = null;
      loopPath.Clear();
      sourceNames.Clear();
      targetNames.Clear();
      definedTypes.Clear();
      // Parser and writer are reset together with the fields so no half-finished run survives into
      // the next.
      parser.Reset();
      writer.Reset();
      dataTypes.Clear();
      typeDefinitions.Clear();
    }

    /// <summary>
    /// Gets the input data to translate.
    /// </summary>
    public string GetInputData()
    {
      return inputData;
    }

    /// <summary>
    /// Sets the input data to translate.
    /// </summary>
    public void SetInputData(string data)
    {
      inputData = data;
    }

    /// <summary>
    /// Gets the input file.
    /// </summary>
    public string GetInputFile()
    {
      return inputFile;
    }

    /// <summary>
    /// Sets the input file.
    /// </summary>
    public void SetInputFile(string fileName)
    {
      inputFile = fileName;
    }

    /// <summary>
    /// Gets the translated output text.
    /// </summary>
    public string GetOutputText()
    {
      return outputText.GetText();
    }

    /// <summary>
    /// Sets the translated output text.
    /// </summary>
    public void SetOutputText(string text)
    {
      outputText.SetText(text);
    }

    /// <summary>
    /// Gets the output file.
    /// </summary>
    public string GetOutputFile()
    {
      return outputFile;
    }

    /// <summary>
    /// Sets the output file.
    /// </summary>
    public void SetOutputFile(string fileName)
    {
      outputFile = fileName;
    }

    /// <summary>
    /// Gets the input encoding.
    /// </summary>
    public string GetEncoding()
    {
      return encoding;
    }

    /// <summary>
    /// Sets the input encoding.
    /// </summary>
    public void SetEncoding(string value)
    {
      encoding = value;
    }

    /// <summary>
    /// Gets the output encoding.
    /// </summary>
    public string GetOutputEncoding()
    {
      return outputEncoding;
    }

    /// <summary>
    /// Sets the output encoding.
    /// </summary>
    public void SetOutputEncoding(string value)
    {
      outputEncoding = value;
    }

    /// <summary>
    /// Gets the EDI standard the component works with.
    /// </summary>
    public int GetComponentType()
    {
      return componentType;
    }

    /// <summary>
    /// Sets the EDI standard the component works with; a change drops the custom delimiters.
    /// </summary>
    public void SetComponentType(int type)
    {
      // Setting the same type again keeps the custom delimiters; only a real change drops them.
      if (componentType != type) {
        componentType = type;
        ResetDelimiters();
      }
    }

    /// <summary>
    /// Gets the format of the data provided in the input file, input data or input stream.
    /// </summary>
    public int GetInputFormat()
    {
      // Raw mode returns the stored internal code without any mapping.
      if (!formatCodesEnabled) {
        return inputFormat;
      }
      // Internal 1 and 2 map to public 0 and 1; internal 0 maps to 2 plus componentType, for
      // example componentType 3 gives public 5.
      if (inputFormat == 1) {
        return 0;
      }
      if (inputFormat == 2) {
        return 1;
      }
      if (inputFormat == 0) {
        switch (componentType) {
          case 0: return 2;
          case 1: return 3;
          case 2: return 4;
          case 3: return 5;
          case 4: return 6;
        }
      }
      // Reached for componentType outside 0 to 4 or an unknown internal code; the input side
      // reports 3 here while the output side reports 0.
      return 3;
    }

    /// <summary>
    /// Sets the format of the data provided in the input file, input data or input stream.
    /// </summary>
    public void SetInputFormat(int format)
    {
      // Raw mode stores the value unchecked and leaves componentType alone.
      if (!formatCodesEnabled) {
        inputFormat = format;
        return;
      }
      // Public 2 to 6 select componentType code minus 2 and internal 0; public 0 becomes internal
      // 1; anything else, including 1 and negatives, becomes internal 2. SetInputFormat(4) then
      // GetInputFormat returns 4 again.
      switch (format) {
        case 2:
          // SetComponentType drops custom delimiters when the type changes, so set delimiters
          // after the format.
          SetComponentType(0);
          inputFormat = 0;
          break;
        case 3:
          SetComponentType(1);
          inputFormat = 0;
          break;
        case 4:
          SetComponentType(2);
          inputFormat = 0;
          break;
        case 5:
          SetComponentType(3);
          inputFormat = 0;
          break;
        case 6:
          SetComponentType(4);
          inputFormat = 0;
          break;
        case 0:
          inputFormat = 1;
          break;
        default:
          inputFormat = 2;
          break;
      }
    }

    /// <summary>
    /// Gets the format of the translated output.
    /// </summary>
    public int GetOutputFormat()
    {
      if (!formatCodesEnabled) {
        return outputFormat;
      }
      // Same mapping as GetInputFormat: internal 1 gives 0, internal 2 gives 1, internal 0 gives 2
      // plus componentType.
      if (outputFormat == 1) {
        return 0;
      }
      if (outputFormat == 2) {
        return 1;
      }
      if (outputFormat == 0) {
        switch (componentType) {
          case 0: return 2;
          case 1: return 3;
          case 2: return 4;
          case 3: return 5;
          case 4: return 6;
        }
      }
      // Unknown combinations report public 0 on the output side.
      return 0;
    }

    /// <summary>
    /// Sets the format of the translated output.
    /// </summary>
    public void SetOutputFormat(int format)
    {
      if (!formatCodesEnabled) {
        outputFormat = format;
        return;
      }
      // Same mapping as SetInputFormat; a public code from 2 to 6 here also changes componentType,
      // which the input side shares.
      switch (format) {
        case 2:
          SetComponentType(0);
          outputFormat = 0;
          break;
        case 3:
          SetComponentType(1);
          outputFormat = 0;
          break;
        case 4:
          SetComponentType(2);
          outputFormat = 0;
          break;
        case 5:
          SetComponentType(3);
          outputFormat = 0;
          break;
        case 6:
          SetComponentType(4);
          outputFormat = 0;
          break;
        case 0:
          outputFormat = 1;
          break;
        default:
          outputFormat = 2;
          break;
      }
    }

    /// <summary>
    /// Gets the count of custom renaming rules.
    /// </summary>
    public int GetRenamingRuleCount()
    {
      return sourceNames.Count;
    }

    /// <summary>
    /// Gets the current renaming rule selection, identified by a zero-based offset, kept within the rule count.
    /// </summary>
    public int ValidateCurrentIndex()
    {
      // Clamps the stored index and keeps the result: with 3 rules an index of 7 becomes 2 and -1
      // becomes 0; with no rules it becomes -1.
      int count = GetRenamingRuleCount();
      if (count == 0) {
        currentRuleIndex = -1;
      }
      else if (currentRuleIndex >= count) {
        currentRuleIndex = count - 1;
      }
      else if (currentRuleIndex < 0) {
        currentRuleIndex = 0;
      }
      return currentRuleIndex;
    }

    /// <summary>
    /// Sets the current renaming rule selection, identified by a zero-based offset.
    /// </summary>
    public void SetCurrentIndex(int index)
    {
      currentRuleIndex = index;
    }

    /// <summary>
    /// Gets the selected renaming rule in the form source:target.
    /// </summary>
    public string GetCurrentRule()
    {
      // Checked first so an empty rule list never reaches the list indexers.
      if (GetRenamingRuleCount() == 0) {
        return "";
      }
      int index = ValidateCurrentIndex();
      // The selected index is already within range here, so both parallel lists can be indexed.
      return (string)sourceNames[index] + ":" + (string)targetNames[index];
    }

    /// <summary>
    /// Replaces the selected renaming rule.
    /// </summary>
    public void UpdateRenamingRule(string rule)
    {
      // Nothing changes when there are no rules to select or the new text is empty.
      if (GetRenamingRuleCount() == 0 || EdiUtility.IsNullOrEmpty(rule)) {
        return;
      }
      int index = ValidateCurrentIndex();
      string[] source = new string[1];
      string[] target = new string[1];
      // Text without a colon, or with both sides empty, leaves the selected rule as it was.
      if (ParseRenamingRule(rule, source, target)) {
        sourceNames.SetItem(source[0], index);
        targetNames.SetItem(target[0], index);
      }
    }

    /// <summary>
    /// Gets whether existing output files may be overwritten.
    /// </summary>
    public bool GetAllowOverwrite()
    {
      return allowOverwrite;
    }

    /// <summary>
    /// Sets whether existing output files may be overwritten.
    /// </summary>
    public void SetAllowOverwrite(bool value)
    {
      allowOverwrite = value;
    }

    /// <summary>
    /// Gets the UseSchemaId setting.
    /// </summary>
    public bool GetUseSchemaId()
    {
      return useSchemaId;
    }

    /// <summary>
    /// Sets the UseSchemaId setting.
    /// </summary>
    public void SetUseSchemaId(bool value)
    {
      useSchemaId = value;
    }

    /// <summary>
    /// Selects the standard of the incoming envelope and prepares the grammar for it.
    /// </summary>
    public override void BeginEnvelope(int standard)
    {
      // Maps the incoming standard code back to a componentType, the reverse of the switch in
      // ConfigureTranslation; codes 2, 6 and any other unlisted code keep the current type.
      int type = componentType;
      switch (standard) {
        case 0:
          type = 1;
          break;
        case 1:
          type = 0;
          break;
        case 3:
          type = 2;
          break;
        case 4:
          type = 3;
          break;
        case 5:
          type = 4;
          break;
      }
      // A type change here drops custom delimiters, so the check below only sees delimiters still
      // valid for this type.
      SetComponentType(type);
      // The base class prepares the validator first; the calls below read it through GetValidator.
      base.BeginEnvelope(standard);
      EdiValidator validator = GetValidator();
      // A kind 2 validator is the schema builder, which needs the meta XML, description mode and
      // whitespace setting before parsing.
      if (validator.GetKind() == 2) {
        EdiSchemaBuilder builder = (EdiSchemaBuilder)validator;
        builder.SetInterchangeMeta(ixMetaXml);
        builder.SetGroupMeta(gsMetaXml);
        builder.SetTransactionMeta(txMetaXml);
        builder.SetDescriptionMode(GetDescriptionMode());
        builder.SetPreserveWhitespace(preserveWhitespace);
      }
      if (customDelimiters) {
        validator.SetDelimiters(GetDelimiters());
      }
      // From here on the parser reads input with this validator as its grammar.
      parser.SetGrammar(validator);
    }

    /// <summary>
    /// Gets the width used for numbers in the output.
    /// </summary>
    public int GetNumberWidth()
    {
      return numberWidth;
    }

    /// <summary>
    /// Sets the width used for numbers in the output.
    /// </summary>
    public void SetNumberWidth(int width)
    {
      // Also forwarded immediately so a change takes effect without waiting for the next
      // ConfigureTranslation.
      numberWidth = width;
      writer.SetNumberWidth(width);
    }

    /// <summary>
    /// Gets whether to expand EDI qualifier values.
    /// </summary>
    public bool GetExpandQualifierValues()
    {
      return expandQualifierValues;
    }

    /// <summary>
    /// Sets whether to expand EDI qualifier values.
    /// </summary>
    public void SetExpandQualifierValues(bool value)
    {
      expandQualifierValues = value;
    }

    /// <summary>
    /// Parses the input, whether specified as a stream, a file or data, writing the translation to the selected destination.
    /// </summary>
    public void Translate()
    {
      // Order matters: the format checks run before ResetParser so a rejected call leaves the
      // previous run's state untouched.
      CheckNotBusy();
      // Internal formats 1 and 2 cannot be translated into each other in either direction; one
      // side must be internal 0.
      if ((inputFormat == 1 && outputFormat == 2) || (inputFormat == 2 && outputFormat == 1)) {
        throw new EdiException(1105, "Translation between JSON and XML is not supported.");
      }
      // Only checked when format codes are enabled; in raw mode equal values pass this point.
      if (formatCodesEnabled && inputFormat == outputFormat) {
        throw new EdiException(1105, "InputFormat and OutputFormat must be different.");
      }
      // Reset precedes configuration because ResetParser resets the writer and
      // ConfigureTranslation then sets it up again.
      ResetParser();
      ConfigureTranslation();
      outputText.Clear();
      busy = true;
      // Starts from the caller's setting; the branch below forces closing when this method opens
      // the file itself.
      bool closeOutput = closeStreamAfterTranslate;
      try {
        // An explicitly set output stream wins over outputFile; with neither, output gathers in
        // outputText.
        if (outputStream == null && !EdiUtility.IsNullOrEmpty(outputFile)) {
          closeOutput = true;
          outputStream = CreateOutputFile(outputFile);
        }
        // Input precedence is stream, then file, then the inputData string.
        if (inputStream != null) {
          ParseStream(inputStream);
        }
        else if (!EdiUtility.IsNullOrEmpty(inputFile)) {
          ParseFile(inputFile);
        }
        else {
          ParseText(inputData);
        }
        // Reached only when parsing finished without throwing; leftover text or open envelopes
        // then raise an error.
        CheckDocumentComplete();
      }
      finally {
        // Runs on success and failure alike, so busy never stays set after a throw.
        busy = false;
        if (closeOutput && outputStream != null) {
          try {
            outputStream.CloseStream();
            // The field is cleared only after a successful close; a failed close leaves it set and
            // the exception is swallowed.
            outputStream = null;
          }
          catch (IOException) { }
        }
      }
    }

    /// <summary>
    /// Writes an XML schema for the loaded transaction sets to a file.
    /// </summary>
    public void WriteSchemaFile(string fileName)
    {
      // The output file is created before the schema set is checked, so a No schema error happens
      // after the file already exists.
      CheckNotBusy();
      busy = true;
      NativeStream stream = null;
      try {
        stream = CreateOutputFile(fileName);
        // Configuring is needed because BuildSchema reads the writer's validator and the format
        // fields.
        ResetParser();
        ConfigureTranslation();
        SchemaSet schemas = GetSchemaSet();
        ObjectList transactions = schemas.GetTransactionSchemas();
        // Error 1005 when no transaction set schema is loaded.
        if (transactions.Count == 0) {
          throw new EdiException(1005, "No schema.");
        }
        StringBuilder schema = new StringBuilder();
        BuildSchema(schema, transactions);
        try {
          // The schema is always written as UTF-8, whatever the encoding settings say.
          stream.WriteBytes(ByteConverter.ToUtf8Bytes(schema.ToString()));
          stream.FlushStream();
        }
        catch (Exception ex) {
          // Any write failure is rethrown as error 304 with the original message folded into the
          // text.
          throw new EdiException(304, "Failed to write bytes to output stream (" + EdiException.GetMessage(ex) + ").");
        }
      }
      finally {
        busy = false;
        if (stream != null) {
          try {
            stream.CloseStream();
            stream = null;
          }
          catch (IOException) { }
        }
      }
    }

    /// <summary>
    /// Resets the component to its initial state.
    /// </summary>
    public virtual void ResetConfiguration()
    {
      // Clears the meta XML and restores the namespace, which ResetState on its own keeps.
      ixMetaXml = "";
      gsMetaXml = "";
      txMetaXml = "";
      xmlNamespace = "http://www.edi-translator.example";
      ResetState();
    }

    /// <summary>
    /// Adds a custom element renaming rule in the form source:target.
    /// </summary>
    public void AddRenamingRule(string rule)
    {
      // The single-element arrays act as output parameters for ParseRenamingRule.
      string[] source = new string[1];
      string[] target = new string[1];
      // Duplicate source names are both stored; GetRenamedName uses the first match, so the later
      // rule has no effect on lookups.
      if (ParseRenamingRule(rule, source, target)) {
        sourceNames.Add(source[0]);
        targetNames.Add(target[0]);
      }
    }

    /// <summary>
    /// Loads schema data from text and passes it to the output writer.
    /// </summary>
    public override void HandleTextData(string data)
    {
      // The base class reads the schema first so its schema encoding is known before the writer
      // gets the same data.
      base.HandleTextData(data);
      writer.SetEncoding(base.GetSchemaEncoding());
      writer.HandleTextData(data);
    }

    /// <summary>
    /// Loads a schema set and passes it to the output writer.
    /// </summary>
    public override void HandleSchema(SchemaSet schemas)
    {
      // Parser side and writer side are loaded with the same schema set.
      base.HandleSchema(schemas);
      writer.HandleSchema(schemas);
    }

    /// <summary>
    /// Loads custom renaming rules from a file, or from the RenamingRulesData setting when no file is given.
    /// </summary>
    public void LoadRenamingRules(string fileName)
    {
      // Existing rules are cleared up front, so a failed load leaves the list empty rather than
      // unchanged.
      sourceNames.Clear();
      targetNames.Clear();
      int start = 0;
      int position = 0;
      NativeStream reader = null;
      try {
        byte[] data;
        // The stored text is used only when no file name is given and the text is not empty;
        // otherwise the named file is read whole into memory.
        if (EdiUtility.IsNullOrEmpty(fileName) && renamingRulesData.Length > 0) {
          data = ByteConverter.ToBytes(renamingRulesData);
        }
        else {
          reader = new ContentReader(fileName);
          data = new byte[reader.GetLength()];
          reader.ReadBytes(data, 0, data.Length);
        }
        // Splits on CR or LF. For "A:B\r\nC:D", the CR at position 3 adds "A:B", the LF at 4 gives
        // a zero-length line that is skipped, and the tail adds "C:D" below.
        while (position < data.Length) {
          if (data[position] == 13 || data[position] == 10) {
            if (position - start > 0) {
              // Lines without a valid rule are dropped by AddRenamingRule, not reported.
              AddRenamingRule(ByteConverter.ToText(data, start, position - start));
            }
            position++;
            start = position;
          }
          else {
            position++;
          }
        }
        // Picks up a last line that has no line break after it.
        if (position - start > 0) {
          AddRenamingRule(ByteConverter.ToText(data, start, position - start));
        }
      }
      catch (Exception ex) {
        // Any failure, including a missing file, becomes error 305 with the original message
        // appended.
        throw new EdiException(305, "Failed to read renaming rules (" + EdiException.GetMessage(ex) + ").");
      }
      finally {
        if (reader != null) {
          try {
            reader.CloseStream();
          }
          catch (IOException) { }
        }
      }
    }

    /// <summary>
    /// Saves the custom renaming rules to a file, or to the RenamingRulesData setting when no file is given.
    /// </summary>
    public void SaveRenamingRules(string fileName)
    {
      // Busy is set before the stream opens so a second save cannot start in between.
      CheckNotBusy();
      busy = true;
      NativeStream stream = null;
      try {
        // With no file name the rules go to memory and end up in renamingRulesData below.
        if (EdiUtility.IsNullOrEmpty(fileName)) {
          stream = new MemoryOutputStream();
        }
        else {
          stream = CreateOutputFile(fileName);
        }
      }
      catch (Exception ex) {
        // The opening step has its own handler so busy is cleared and the error rethrown before
        // any rule is written.
        busy = false;
        if (stream != null) {
          try {
            stream.CloseStream();
            stream = null;
          }
          catch (IOException) { }
        }
        throw new EdiException(ex);
      }
      try {
        try {
          int count = sourceNames.Count;
          for (int i = 0; i < count; i++) {
            string source = (string)sourceNames[i];
            string target = (string)targetNames[i];
            // Each rule becomes one source:target line ending in CRLF, the form LoadRenamingRules
            // splits on; the stream is flushed after each rule.
            stream.WriteBytes(ByteConverter.ToBytes(source + ":" + target + "\r\n"));
            stream.FlushStream();
          }
        }
        catch (Exception ex) {
          // Write failures are rethrown as error 304.
          throw new EdiException(304, "Failed to save renaming rules (" + EdiException.GetMessage(ex) + ").");
        }
      }
      finally {
        busy = false;
        // The memory contents are read before the stream closes, and even after a partial write
        // whatever reached memory replaces renamingRulesData.
        if (EdiUtility.IsNullOrEmpty(fileName)) {
          renamingRulesData = ByteConverter.BytesToText(((MemoryOutputStream)stream).ToArray());
        }
        if (stream != null) {
          try {
            stream.CloseStream();
            stream = null;
          }
          catch (IOException) { }
        }
      }
    }

    /// <summary>
    /// Sets the input stream for translation.
    /// </summary>
    public void SetInputStream(NativeStream stream)
    {
      // The stream stays set for later runs until replaced; it wins over inputFile and inputData.
      inputStream = stream;
    }

    /// <summary>
    /// Sets the output stream for translation.
    /// </summary>
    public void SetOutputStream(NativeStream stream)
    {
      // Translate may close and clear this stream, depending on CloseStreamAfterTranslate.
      outputStream = stream;
    }

    /// <summary>
    /// Loads schema data from a stream and passes it to the output writer.
    /// </summary>
    public override void HandleSchemaStream(NativeStream stream)
    {
      // The writer gets the schema set the base class built from the stream rather than the stream
      // itself.
      base.HandleSchemaStream(stream);
      // The encoding is set before the schema so the writer reads it with the schema's encoding.
      writer.SetEncoding(base.GetSchemaEncoding());
      writer.HandleSchema(GetSchemaSet());
    }

    public string ThrowNotImplemented()
    {
      throw new EdiException(702, "This functionality is not yet implemented.");
    }

    /// <summary>
    /// Reads or writes a configuration setting.
    /// </summary>
    protected internal override string ReadOrWriteSetting(ConfigItem item)
    {
      // Each branch returns the value on a get and falls through to the final return on a set.
      // This first test is not part of the else-if chain, so a set of Encoding also runs through
      // the chain and reaches the base class at the final else.
      if (item.IsName("Encoding")) {
        if (item.IsGet()) {
          return GetEncoding();
        }
        SetEncoding(item.GetStringValue());
      }
      if (item.IsName("OutputEncoding")) {
        if (item.IsGet()) {
          return GetOutputEncoding();
        }
        SetOutputEncoding(item.GetStringValue());
      }
      else if (item.IsName("CrossFieldValidationEnabled")) {
        if (item.IsGet()) {
          // string.Concat on a bool gives "True" or "False".
          return string.Concat(crossFieldValidation);
        }
        crossFieldValidation = item.GetBoolValue();
      }
      else if (item.IsName("FieldDatatypeValidationEnabled")) {
        if (item.IsGet()) {
          return string.Concat(fieldDatatypeValidation);
        }
        fieldDatatypeValidation = item.GetBoolValue();
      }
      else if (item.IsName("RenamingRulesData")) {
        if (item.IsGet()) {
          return renamingRulesData;
        }
        renamingRulesData = item.GetStringValue();
      }
      else if (item.IsName("CloseStreamAfterTranslate")) {
        if (item.IsGet()) {
          return string.Concat(closeStreamAfterTranslate);
        }
        closeStreamAfterTranslate = item.GetBoolValue();
      }
      else if (item.IsName("ComponentType")) {
        if (item.IsGet()) {
          return string.Concat(GetComponentType());
        }
        // Goes through SetComponentType, so a change of type drops custom delimiters.
        SetComponentType(item.GetIntValue());
      }
      else if (item.IsName("IXMetaXML")) {
        if (item.IsGet()) {
          return ixMetaXml;
        }
        ixMetaXml = item.GetStringValue();
      }
      else if (item.IsName("GSMetaXML")) {
        if (item.IsGet()) {
          return gsMetaXml;
        }
        gsMetaXml = item.GetStringValue();
      }
      else if (item.IsName("TXMetaXML")) {
        if (item.IsGet()) {
          return txMetaXml;
        }
        txMetaXml = item.GetStringValue();
      }
      else if (item.IsName("XsdLoopIdentifier") || item.IsName("XsdRootElement") || item.IsName("SchemaDictionaryFile") || item.IsName("UseXMLComments")) {
        writer.ReadOrWriteSetting(item);
        return base.ReadOrWriteSetting(item);
      }
      else if (item.IsName("IncludeFooters")) {
        if (item.IsGet()) {
          return string.Concat(includeFooters);
        }
        includeFooters = item.GetBoolValue();
      }
      else if (item.IsName("AllowShortISA")) {
        if (item.IsGet()) {
          return string.Concat(allowShortIsa);
        }
        allowShortIsa = item.GetBoolValue();
      }
      else if (item.IsName("ISADelimiter")) {
        if (item.IsGet()) {
          return isaDelimiter ?? "";
        }
        isaDelimiter = item.GetStringValue();
      }
      else if (item.IsName("AllowTrailingSeparator")) {
        if (item.IsGet()) {
          // This setting name is backed by the parser's content validation flag.
          return string.Concat(parser.ValidateContent());
        }
        parser.SetValidateContent(item.GetBoolValue());
      }
      else if (item.IsGet() && item.IsName("EDIStandardVersion")) {
        return GetStandardVersion();
      }
      else if (item.IsName("ElementDelimiter")) {
        if (item.IsGet()) {
          return string.Concat(GetDelimiters().GetElementDelimiter());
        }
        // Reading the defaults and storing them makes later delimiter changes edit this same
        // object rather than fresh defaults.
        delimiters = GetDelimiters();
        // Element, component and release delimiters are read as single characters; segment and
        // repetition delimiters as text.
        delimiters.SetElementDelimiter(ReadDelimiterChar(item));
        customDelimiters = true;
      }
      else if (item.IsName("SegmentDelimiter")) {
        if (item.IsGet()) {
          return string.Concat(GetDelimiters().GetSegmentDelimiter());
        }
        delimiters = GetDelimiters();
        delimiters.SetSegmentDelimiter(ReadDelimiterText(item, true));
        customDelimiters = true;
      }
      else if (item.IsName("ComponentDelimiter")) {
        if (item.IsGet()) {
          return string.Concat(GetDelimiters().GetComponentDelimiter());
        }
        delimiters = GetDelimiters();
        delimiters.SetComponentDelimiter(ReadDelimiterChar(item));
        customDelimiters = true;
      }
      else if (item.IsName("ReleaseChar")) {
        if (item.IsGet()) {
          return string.Concat(GetDelimiters().GetReleaseChar());
        }
        delimiters = GetDelimiters();
        delimiters.SetReleaseChar(ReadDelimiterChar(item));
        customDelimiters = true;
      }
      else if (item.IsName("RepetitionChar")) {
        if (item.IsGet()) {
          return string.Concat(GetDelimiters().GetRepetitionChar());
        }
        delimiters = GetDelimiters();
        delimiters.SetRepetitionChar(ReadDelimiterText(item, true));
        customDelimiters = true;
      }
      else if (item.IsName("ExpandQualifierValues")) {
        if (item.IsGet()) {
          return string.Concat(GetExpandQualifierValues());
        }
        // Also forwarded to the writer at once so its output follows the new setting.
        SetExpandQualifierValues(item.GetBoolValue());
        writer.SetExpandQualifierValues(GetExpandQualifierValues());
      }
      else if (item.IsName("IncludeUNA") || item.IsName("IncludeEmptyElements")) {
        // These two settings are kept entirely by the writer.
        return writer.ReadOrWriteSetting(item);
      }
      else if (item.IsName("Namespace")) {
        if (item.IsGet()) {
          return xmlNamespace;
        }
        xmlNamespace = item.GetStringValue();
      }
      else if (item.IsName("UseSchemaId")) {
        if (item.IsGet()) {
          return string.Concat(useSchemaId);
        }
        useSchemaId = item.GetBoolValue();
      }
      else if (item.IsName("PreserveWhitespace")) {
        if (item.IsGet()) {
          return string.Concat(preserveWhitespace);
        }
        preserveWhitespace = item.GetBoolValue();
      }
      else if (item.IsName("GenerateXMLEDI") && item.IsGet()) {
        // Read only; returns a sample document built from the last loaded transaction set.
        return GenerateXmlEdi();
      }
      else if (item.IsName("GenerateXMLEDIIncludeMeta")) {
        if (item.IsGet()) {
          return string.Concat(xmlEdiIncludeMeta);
        }
        xmlEdiIncludeMeta = item.GetBoolValue();
      }
      else if (item.IsName("GenerateXMLEDIIncludeNullAttr")) {
        if (item.IsGet()) {
          return string.Concat(xmlEdiIncludeNullAttr);
        }
        xmlEdiIncludeNullAttr = item.GetBoolValue();
      }
      else if (item.IsName("GetFieldValue") && item.IsGet()) {
        // The item argument carries the comma-separated index path that GetFieldValue parses.
        return GetFieldValue(item.GetArgument());
      }
      else if (item.IsName("AlwaysOutputFunctionalGroup")) {
        if (item.IsGet()) {
          return string.Concat(alwaysOutputFunctionalGroup);
        }
        alwaysOutputFunctionalGroup = item.GetBoolValue();
      }
      else if (item.IsName("OutputDelimitersAttrInXML")) {
        if (item.IsGet()) {
          return string.Concat(outputDelimitersAttr);
        }
        outputDelimitersAttr = item.GetBoolValue();
      }
      else if (item.IsName("LastIXControlNumber")) {
        // Read only; a set with this name is ignored and never reaches the base class.
        if (item.IsGet()) {
          // Reports parser.TransactionRef, with null turned into an empty string.
          return parser.TransactionRef() ?? "";
        }
      }
      else if (item.IsName("LastTransactionControlNumber")) {
        if (item.IsGet()) {
          // Reports parser.GroupRef, with null turned into an empty string.
          return parser.GroupRef() ?? "";
        }
      }
      else {
        // Names not handled here are passed to the base class.
        return base.ReadOrWriteSetting(item);
      }
      // Every set handled above ends here and returns an empty string.
      return "";
    }

    /// <summary>
    /// Splits a renaming rule into its source and target names. Returns true if either name is present.
    /// </summary>
    private bool ParseRenamingRule(string rule, string[] source, string[] target)
    {
      // Splits at the first colon, so "A:B:C" gives source "A" and target "B:C".
      int colon = rule.IndexOf(":", StringComparison.Ordinal);
      if (colon >= 0) {
        source[0] = ByteConverter.Slice(rule, 0, colon);
        target[0] = ByteConverter.SubstringFrom(rule, colon + 1);
      }
      else {
        // Text without a colon yields two empty names and so an invalid rule.
        source[0] = "";
        target[0] = "";
      }
      // A rule is valid when either side has text: "N1:" renames N1 to an empty name, and ":X"
      // never matches a non-empty name.
      return source[0].Length > 0 || target[0].Length > 0;
    }

    /// <summary>
    /// Drops the custom delimiters.
    /// </summary>
    private void ResetDelimiters()
    {
      customDelimiters = false;
      delimiters = null;
    }

    /// <summary>
    /// Returns the custom delimiters, or the defaults of the current standard.
    /// </summary>
    private WriteOptions GetDelimiters()
    {
      // Returns the stored object itself, so callers that change it change the delimiters used for
      // later runs.
      if (delimiters != null) {
        return delimiters;
      }
      // Defaults are rebuilt on every call and not stored, so merely reading a delimiter does not
      // make it custom.
      WriteOptions options = new WriteOptions();
      // Each componentType from 0 to 4 has its own grammar supplying defaults; any other value
      // leaves the options as constructed.
      if (componentType == 0) {
        EdifactGrammar grammar = new EdifactGrammar();
        grammar.ApplyDelimiters(options);
      }
      else if (componentType == 1) {
        ValidatingGrammar grammar = new ValidatingGrammar();
        grammar.ApplyDelimiters(options);
      }
      else if (componentType == 2) {
        AlternateGrammar grammar = new AlternateGrammar();
        grammar.ApplyDelimiters(options);
      }
      else if (componentType == 3) {
        LegacyGrammar grammar = new LegacyGrammar();
        grammar.ApplyDelimiters(options);
      }
      else if (componentType == 4) {
        ExtendedGrammar grammar = new ExtendedGrammar();
        grammar.ApplyDelimiters(options);
      }
      return options;
    }

    /// <summary>
    /// Returns the numeric value of the first element of a segment, or 0 when there is none.
    /// </summary>
    private int GetFirstElementNumber(EdiSegment segment)
    {
      // With no elements the count reported to the listener is 0.
      if (segment.GetElementCount() <= 0) {
        return 0;
      }
      FieldCursor element = segment.GetElement(0);
      // The first element's text is parsed as a number and reported as the trailer's count.
      return EdiUtility.ParseInt(element.GetCurrentText());
    }

    /// <summary>
    /// Throws an exception if the component is busy.
    /// </summary>
    private void CheckNotBusy()
    {
      if (busy) {
        // Error 1100; the caller's state is untouched.
        throw new EdiException(1100, "Component is busy.");
      }
    }

    /// <summary>
    /// Parses text input.
    /// </summary>
    private void ParseText(string text)
    {
      // StartSegment must come before the first character and FlushPending after the last; the
      // stream and file readers follow the same order.
      parser.StartSegment();
      for (int i = 0; i < text.Length; i++) {
        parser.ProcessCharacter(text[i]);
      }
      parser.FlushPending();
    }

    /// <summary>
    /// Parses stream input.
    /// </summary>
    private void ParseStream(NativeStream stream)
    {
      try {
        // The input encoding setting decides how bytes become characters; an unknown encoding name
        // makes Encoding.GetEncoding throw.
        StreamReader reader = new StreamReader((Stream)stream, Encoding.GetEncoding(encoding));
        // Input is decoded in chunks of up to 10000 characters but still fed to the parser one
        // character at a time.
        char[] buffer = new char[10000];
        int read;
        parser.StartSegment();
        while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
          for (int i = 0; i < read; i++) {
            parser.ProcessCharacter(buffer[i]);
          }
          // Called once after each chunk; text and file input have no such step.
          ProcessEvents(0);
        }
        parser.FlushPending();
      }
      catch (IOException ex) {
        // Only IO failures are wrapped, as error 303; the reader is not closed here, so the
        // caller's stream is not closed by this method.
        throw new EdiException(ex, 303, EdiException.GetMessage(ex));
      }
    }

    /// <summary>
    /// Parses file input.
    /// </summary>
    private void ParseFile(string fileName)
    {
      TextReader reader = null;
      try {
        try {
          // The file is opened through ContentReader and decoded with the input encoding setting.
          reader = CollectionUtil.CreateReader(new ContentReader(fileName), encoding);
          char[] buffer = new char[10000];
          int read;
          parser.StartSegment();
          while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
            for (int i = 0; i < read; i++) {
              parser.ProcessCharacter(buffer[i]);
            }
          }
          parser.FlushPending();
        }
        catch (IOException ex) {
          // IO failures become error 303 with a file-specific message.
          throw new EdiException(ex, 303, "Could not parse EDI file: " + EdiException.GetMessage(ex));
        }
      }
      finally {
        // The reader is closed even when parsing throws; close failures are ignored.
        if (reader != null) {
          try {
            reader.Close();
            reader = null;
          }
          catch (IOException) { }
        }
      }
    }

    /// <summary>
    /// Called at the end of input to detect incomplete segments and open transaction sets, functional groups or interchanges.
    /// </summary>
    private void CheckDocumentComplete()
    {
      // Text the parser holds but has not finished as a segment; whitespace alone, such as a
      // trailing line break, is accepted.
      string pending = parser.RawText().Trim();
      if (pending.Length > 0) {
        throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
      }
      // Checked from innermost to outermost, so with openEnvelopes 6 the open transaction set is
      // reported rather than the group.
      if ((openEnvelopes & 4) != 0) {
        throw new EdiException(1015, "Invalid input: Document contains an open transaction set.");
      }
      if ((openEnvelopes & 2) != 0) {
        throw new EdiException(1015, "Invalid input: Document contains an open functional group.");
      }
      if ((openEnvelopes & 1) != 0) {
        throw new EdiException(1015, "Invalid input: Document contains an open interchange.");
      }
    }

    /// <summary>
    /// Prepares the parser and the output writer for the selected input and output formats.
    /// </summary>
    private void ConfigureTranslation()
    {
      // An empty output encoding falls back to the input encoding.
      writer.SetEncoding(outputEncoding.Length > 0 ? GetOutputEncoding() : GetEncoding());
      writer.SetSchemaFormat(base.GetSchemaFormat());
      writer.SetSuffix(base.GetSuffix());
      int standard;
      // Maps componentType to a standard code, the reverse of BeginEnvelope; for example type 0
      // gives 1 and type 1 gives 0. An unmapped type gives -1 and skips all grammar setup.
      switch (componentType) {
        case 0: standard = 1; break;
        case 1: standard = 0; break;
        case 5: standard = 7; break;
        case 2: standard = 3; break;
        case 3: standard = 4; break;
        case 4: standard = 5; break;
        default: standard = -1; break;
      }
      if (standard >= 0) {
        CompositeGrammar jsonGrammar;
        EdiSchemaBuilder builder;
        // Internal input 0: the parser reads the standard itself, and the writer is set up for
        // envelope 6 or 2 depending on the output format.
        if (inputFormat == 0) {
          BeginEnvelope(standard);
          if (outputFormat == 2) {
            writer.BeginEnvelope(6);
            // Envelope 6 gives the writer a CompositeGrammar, which is told which standard the
            // input uses.
            jsonGrammar = (CompositeGrammar)((EdiEngineBase)writer).GetValidator();
            jsonGrammar.SetStandard(standard);
          }
          else if (outputFormat == 1) {
            writer.BeginEnvelope(2);
            // Envelope 2 gives the writer a schema builder, which receives the standard, the
            // namespace and whether to emit the delimiters attribute.
            builder = (EdiSchemaBuilder)((EdiEngineBase)writer).GetValidator();
            builder.SetStandard(standard);
            builder.SetNamespace(xmlNamespace);
            builder.SetOutputDelimiters(outputDelimitersAttr);
          }
        }
        else if (inputFormat == 1) {
          // Internal input 1: the parser side uses envelope 2 and the writer emits the standard;
          // BeginEnvelope(2) leaves componentType unchanged.
          BeginEnvelope(2);
          writer.BeginEnvelope(standard);
          // Only componentType 3 and 4 also tell the parser-side schema builder which standard to
          // expect.
          if (componentType == 3 || componentType == 4) {
            builder = (EdiSchemaBuilder)GetValidator();
            builder.SetStandard(standard);
          }
        }
        else if (inputFormat == 2) {
          // Internal input 2: the parser side uses envelope 6 with the standard set, and the
          // writer emits the standard.
          BeginEnvelope(6);
          jsonGrammar = (CompositeGrammar)GetValidator();
          jsonGrammar.SetStandard(standard);
          writer.BeginEnvelope(standard);
        }
      }
      // Custom delimiters reach the writer only after its envelope has been chosen above.
      if (customDelimiters) {
        writer.SetDelimiters(delimiters);
      }
      writer.SetNumberWidth(numberWidth);
      writer.SetUseSchemaId(useSchemaId);
      // Writer output is always indented.
      writer.SetIndentOutput(true);
      ((EdiEngineBase)writer).SetState(0);
      parser.SetNestLevel(base.GetNestingLevel());
      parser.SetAwaitingTerminator(allowShortIsa);
      parser.SetTrailer(isaDelimiter);
      // The cross-field flag drives the parser's skip-validation switch and the datatype flag
      // drives its strict mode.
      parser.SetSkipValidation(crossFieldValidation);
      parser.SetStrictMode(fieldDatatypeValidation);
    }

    /// <summary>
    /// Resets the parser and the output writer before a run.
    /// </summary>
    private void ResetParser()
    {
      // Called before every run so a failed earlier run leaves no parser, writer, envelope or loop
      // state behind.
      parser.Reset();
      writer.Reset();
      writer.SetOutputOptions(GetOutputOptions());
      writer.SetSchemaLocation(base.GetSchemaLocation());
      // Translate sets busy again after configuration; clearing it here only undoes a stale value.
      busy = false;
      openEnvelopes = 0;
      loopPath.Clear();
    }

    /// <summary>
    /// Returns the name that a renaming rule maps the given name to, or the name itself.
    /// </summary>
    private string GetRenamedName(string name)
    {
      // Rules apply only for internal input 0; for the other input formats every name passes
      // through unchanged, including in generated schemas and samples.
      if (inputFormat == 0) {
        int count = sourceNames.Count;
        for (int i = 0; i < count; i++) {
          // Case-sensitive and first match wins: with rules N1:Name and N1:Other, "N1" becomes
          // "Name".
          if (name.Equals(sourceNames[i])) {
            return (string)targetNames[i];
          }
        }
      }
      return name;
    }

    /// <summary>
    /// Returns the full path of a segment within the currently open loops.
    /// </summary>
    private string GetLoopPath(string name)
    {
      // With open loops "L1" and "L2", the name "N1" becomes "L1/L2/N1"; with none the bare name
      // is returned.
      int count = loopPath.Count;
      if (count == 0) {
        return name;
      }
      string path = "";
      for (int i = 0; i < count; i++) {
        path = path + (string)loopPath[i] + "/";
      }
      path += name;
      return path;
    }

    /// <summary>
    /// Creates the output file stream.
    /// </summary>
    private NativeStream CreateOutputFile(string fileName)
    {
      // An empty name is error 1000; an existing file without overwrite permission is error 304
      // before anything is created.
      if (EdiUtility.IsNullOrEmpty(fileName)) {
        throw new EdiException(1000, "The file name cannot be empty.");
      }
      if (!allowOverwrite && EdiUtility.FileExists(fileName)) {
        throw new EdiException(304, "File exists and overwrite is set to false.");
      }
      NativeStream stream = null;
      try {
        stream = new EdiWriter(fileName);
      }
      catch (Exception) {
        // Any failure creating the writer becomes error 304 naming the file; the original
        // exception is not attached.
        throw new EdiException(304, "Failed to create output stream for the file '" + fileName + "'.");
      }
      return stream;
    }

    /// <summary>
    /// Writes the start of an interchange.
    /// </summary>
    private void WriteInterchangeStart(EdiSegment segment)
    {
      EdiValidator writerValidator = ((EdiEngineBase)writer).GetValidator();
      // When the parser saw a UNA in the input and the writer has one pending, the output includes
      // it too.
      if (parser.IsUnaSeen() && writer.IsUnaPending()) {
        writer.SetIncludeUna(true);
        // Without custom delimiters the writer takes the parser's delimiters, so the output uses
        // the same ones as the input.
        if (!customDelimiters) {
          EdiValidator validator = GetValidator();
          writerValidator.SetDelimiters(validator.GetDelimiters());
        }
      }
      // A new interchange starts outside any loop.
      writer.SetCurrentLoop("");
      // Interchange header elements are written only when the writer's grammar asks for
      // interchange meta.
      if (writerValidator.WritesInterchangeMeta()) {
        WriteElements(segment);
      }
    }

    /// <summary>
    /// Writes the end of an interchange.
    /// </summary>
    private void WriteInterchangeEnd(EdiSegment segment)
    {
      // Cleared per interchange so the next interchange decides about UNA on its own input.
      if (parser.IsUnaSeen()) {
        parser.SetUnaSeen(false);
      }
      EdiValidator validator = GetValidator();
      // Trailer requirements are checked on the base grammar when the validator wraps one.
      EdiValidator grammar = validator.GetBaseGrammar() != null ? validator.GetBaseGrammar() : validator;
      // The trailer is written when the input grammar has one, footers are on and the input is
      // internal 0, or whenever the grammar requires the segment, whatever includeFooters says.
      if ((validator.HasInterchangeTrailer() && includeFooters && inputFormat == 0) || grammar.RequiresSegment(segment)) {
        WriteSegment(segment, true);
      }
      // The writer closes the interchange after any trailer has been written.
      writer.EndInterchange();
      writer.SetInInterchange(false);
    }

    /// <summary>
    /// Writes the start of a functional group.
    /// </summary>
    private void WriteGroupStart(EdiSegment segment)
    {
      // BeginGroup must precede the header elements so they land inside the group.
      writer.BeginGroup();
      WriteElements(segment);
    }

    /// <summary>
    /// Writes the end of a functional group.
    /// </summary>
    private void WriteGroupEnd(EdiSegment segment)
    {
      EdiValidator validator = GetValidator();
      EdiValidator grammar = validator.GetBaseGrammar() != null ? validator.GetBaseGrammar() : validator;
      // Unlike the interchange end, no trailer check is made here; footers on with internal input
      // 0, or a required segment, writes it.
      if ((includeFooters && inputFormat == 0) || grammar.RequiresSegment(segment)) {
        WriteSegment(segment, true);
      }
      writer.EndGroup();
    }

    /// <summary>
    /// Writes the start of a transaction set.
    /// </summary>
    private void WriteTransactionStart(EdiSegment segment)
    {
      EdiValidator validator = GetValidator();
      EdiValidator writerValidator = ((EdiEngineBase)writer).GetValidator();
      // The version comes from the header segment, and the writer's grammar takes the parser
      // grammar's version before the transaction begins.
      string version = validator.GetTransactionVersion(segment);
      writerValidator.SetVersion(validator.GetVersion());
      writer.BeginTransaction(version);
      if (writerValidator.WritesTransactionMeta()) {
        WriteElements(segment);
      }
    }

    /// <summary>
    /// Writes the end of a transaction set.
    /// </summary>
    private void WriteTransactionEnd(EdiSegment segment)
    {
      EdiValidator validator = GetValidator();
      // A transaction trailer has no required-segment fallback: it is written only when the
      // grammar has one, footers are on and the input is internal 0.
      if (validator.HasTransactionTrailer() && includeFooters && inputFormat == 0) {
        WriteSegment(segment, true);
      }
      writer.EndTransaction();
    }

    /// <summary>
    /// Writes the start of a loop.
    /// </summary>
    private void WriteLoopStart(string name)
    {
      // The loop name itself goes into loopPath in HandleLoopStart, after this call.
      writer.BeginLoop(name);
    }

    /// <summary>
    /// Writes the end of a loop.
    /// </summary>
    private void WriteLoopEnd()
    {
      writer.EndLoop();
    }

    /// <summary>
    /// Writes a data segment.
    /// </summary>
    private void WriteDataSegment(EdiSegment segment)
    {
      // Data segments are never trailers, so the trailer flag is always false here.
      WriteSegment(segment, false);
    }

    /// <summary>
    /// Writes a segment with its elements, applying the renaming rules.
    /// </summary>
    private void WriteSegment(EdiSegment segment, bool isTrailer)
    {
      // A segment that matched no schema and carries an error stops the run by rethrowing that
      // error.
      if (segment.GetSchema() == null && segment.GetError() != null) {
        throw segment.GetError();
      }
      // Renaming uses the original name; a rule with an empty target drops the segment below.
      string name = GetRenamedName(segment.GetName());
      // A null name is still written; only a name for which TextLength reports zero is skipped
      // along with all its elements.
      if (name == null || ((AuthenticatorBase)this).TextLength(name) != 0) {
        string path;
        // For internal input 0 the path uses the original name; a renamed segment also passes the
        // new and original names to the writer.
        if (inputFormat == 0) {
          path = GetLoopPath(segment.GetName());
          if (CompareText(name, segment.GetName()) == 0) {
            writer.BeginSegment(path, null, null, isTrailer);
          }
          else {
            writer.BeginSegment(path, name, segment.GetName(), isTrailer);
          }
        }
        else {
          // For the other inputs renaming does not apply, so the name is the segment's own.
          path = GetLoopPath(name);
          writer.BeginSegment(path, null, null, isTrailer);
        }
        WriteElements(segment);
        writer.EndSegment();
      }
    }

    /// <summary>
    /// Writes the elements of a segment.
    /// </summary>
    private void WriteElements(EdiSegment segment)
    {
      // An error while writing a single element stops the run, so no output is silently lost.
      int count = segment.GetElementCount();
      // Element text that a rule renames to an empty value is left out, while the remaining
      // elements are still written.
      for (int i = 0; i < count; i++) {
        try {
          FieldCursor element = segment.GetElement(i);
          // The element's effective text is looked up in the renaming rules, and the result is
          // handed to the writer as the element's name.
          string name = GetRenamedName(element.GetEffectiveText());
          if (name == null || ((AuthenticatorBase)this).TextLength(name) != 0) {
            writer.WriteElement(element, name);
          }
        }
        catch (Exception) { throw; }
      }
    }

    /// <summary>
    /// Builds the XML schema for the given transaction sets.
    /// </summary>
    private void BuildSchema(StringBuilder sb, ObjectList transactions)
    {
      // componentType 1 takes its interchange and group headers from ValidatingGrammar (ISA, GS);
      // every other type uses EdifactGrammar (UNB, UNG).
      bool isX12 = componentType == 1;
      // The registries are cleared per build so types from an earlier schema are not skipped or
      // repeated.
      definedTypes.Clear();
      typeDefinitions.Clear();
      dataTypes.Clear();
      // The root declares the configured namespace as both the target and the default namespace.
      sb.Append("<?xml version=\"1.0\"?>\r\n<xs:schema attributeFormDefault=\"unqualified\" \r\n  elementFormDefault=\"qualified\"\r\n  xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"\r\n  targetNamespace=\"" + xmlNamespace + "\"\r\n  xmlns=\"" + xmlNamespace + "\">\r\n");
      sb.Append("  <xs:element name=\"Interchange\">\r\n    <xs:complexType>\r\n      <xs:sequence>\r\n        <xs:element name=\"Meta\">\r\n          <xs:complexType>\r\n            <xs:sequence>\r\n");
      string indent = "              ";
      ComplexElementDefinition interchangeHeader;
      ComplexElementDefinition groupHeader;
      if (isX12) {
        ValidatingGrammar grammar = new ValidatingGrammar();
        grammar.SetExpandQualifiers(GetExpandQualifierValues());
        grammar.SetSuffix(base.GetSuffix());
        interchangeHeader = grammar.GetSegmentDefinition("ISA");
        groupHeader = grammar.GetSegmentDefinition("GS");
      }
      else {
        EdifactGrammar grammar = new EdifactGrammar();
        grammar.SetExpandQualifiers(GetExpandQualifierValues());
        interchangeHeader = grammar.GetSegmentDefinition("UNB");
        groupHeader = grammar.GetSegmentDefinition("UNG");
      }
      // Kind 1 fields are simple elements and kind 2 are composites; fields of any other kind are
      // left out of the Meta sequence.
      for (int i = 0; i < interchangeHeader.GetFieldCount(); i++) {
        SchemaElement field = interchangeHeader.GetField(i);
        if (field.GetElementKind() == 1) {
          AppendElementDefinition(sb, indent, (SimpleSchemaElement)field, null);
        }
        else if (field.GetElementKind() == 2) {
          AppendCompositeDefinition(sb, indent, (ComplexSchemaElement)field, null);
        }
      }
      sb.Append("            </xs:sequence>\r\n          </xs:complexType>\r\n        </xs:element>\r\n        <xs:choice>\r\n          <xs:element name=\"FunctionalGroup\" type=\"functionalgroup\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n          <xs:element name=\"TransactionSet\" type=\"transactionset\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n        </xs:choice>\r\n");
      EdiValidator writerValidator = ((EdiEngineBase)writer).GetValidator();
      // For internal input 0 the writer's validator must be the schema builder set up for output
      // format 1, and trailer tags come from its base grammar.
      if (inputFormat == 0) {
        EdiSchemaBuilder builder = (EdiSchemaBuilder)writerValidator;
        writerValidator = builder.GetBaseGrammar();
      }
      ComplexElementDefinition trailer;
      if (writerValidator != null) {
        trailer = writerValidator.GetSegmentDefinition(writerValidator.GetInterchangeTrailerTag());
        // The trailer is made optional and single before it is appended; this changes the shared
        // definition object itself.
        if (trailer != null && includeFooters) {
          indent = "        ";
          trailer.SetMinOccurs(0);
          trailer.SetMaxOccurs(1);
          AppendSegmentDefinition(sb, indent, trailer);
        }
      }
      sb.Append("      </xs:sequence> \r\n      <xs:attribute name=\"Delimiters\" type=\"xs:string\"/>\r\n    </xs:complexType>\r\n  </xs:element>\r\n  <xs:complexType name=\"functionalgroup\">\r\n    <xs:sequence>\r\n      <xs:element name=\"Meta\">\r\n        <xs:complexType>\r\n          <xs:sequence>\r\n");
      indent = "            ";
      for (int i = 0; i < groupHeader.GetFieldCount(); i++) {
        SchemaElement field = groupHeader.GetField(i);
        if (field.GetElementKind() == 1) {
          AppendElementDefinition(sb, indent, (SimpleSchemaElement)field, null);
        }
        else if (field.GetElementKind() == 2) {
          AppendCompositeDefinition(sb, indent, (ComplexSchemaElement)field, null);
        }
      }
      sb.Append("          </xs:sequence>\r\n        </xs:complexType>\r\n      </xs:element>\r\n      <xs:element name=\"TransactionSet\" type=\"transactionset\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n");
      if (writerValidator != null) {
        trailer = writerValidator.GetSegmentDefinition(writerValidator.GetGroupTrailerTag());
        if (trailer != null && includeFooters) {
          indent = "      ";
          trailer.SetMinOccurs(0);
          trailer.SetMaxOccurs(1);
          AppendSegmentDefinition(sb, indent, trailer);
        }
      }
      sb.Append("    </xs:sequence>\r\n  </xs:complexType>\r\n");
      indent = "  ";
      // Transaction sets are walked here, which fills typeDefinitions and dataTypes for the two
      // appends below.
      AppendTransactionSets(sb, indent, transactions);
      // Buffered element and composite types go after the transaction types, then the restricted
      // string types.
      sb.Append(typeDefinitions.GetText());
      for (int i = 0; i < dataTypes.Count; i++) {
        XmlStringType type = (XmlStringType)dataTypes[i];
        type.WriteDefinition(sb, indent);
      }
      sb.Append("</xs:schema>");
    }

    /// <summary>
    /// Appends the transactionset type and one type per transaction set.
    /// </summary>
    private void AppendTransactionSets(StringBuilder sb, string indent, ObjectList transactions)
    {
      ObjectList typeNames = new ObjectList();
      sb.Append(indent + "<xs:complexType name=\"transactionset\">\r\n");
      // Several transaction sets become a choice of one of them; a single set becomes a plain
      // sequence.
      if (transactions.Count > 1) {
        sb.Append(indent + "  <xs:choice>\r\n");
      }
      else {
        sb.Append(indent + "  <xs:sequence>\r\n");
      }
      for (int i = 0; i < transactions.Count; i++) {
        string id = EdiSchemaBuilder.ID((EdiTransactionSchema)transactions[i]);
        // Each set gets a type named after its id, for example id "850" gives "850-Type".
        string typeName = id + "-Type";
        sb.Append(indent + "    <xs:element name=\"" + id + "\" type=\"" + typeName + "\"/>\r\n");
        typeNames.Add(typeName);
      }
      if (transactions.Count > 1) {
        sb.Append(indent + "  </xs:choice>\r\n");
      }
      else {
        sb.Append(indent + "  </xs:sequence>\r\n");
      }
      sb.Append(indent + "</xs:complexType>\r\n");
      for (int i = 0; i < transactions.Count; i++) {
        // typeNames is parallel to transactions, so index i pairs each set with its own type name.
        AppendTransactionSetType(sb, indent, (EdiTransactionSchema)transactions[i], (string)typeNames[i]);
      }
    }

    /// <summary>
    /// Appends the schema type of a transaction set.
    /// </summary>
    private void AppendTransactionSetType(StringBuilder sb, string indent, EdiTransactionSchema schema, string typeName)
    {
      sb.Append(indent + "<xs:complexType name=\"" + typeName + "\">\r\n");
      sb.Append(indent + "  <xs:sequence>\r\n");
      sb.Append(indent + "    <xs:element name=\"Meta\" minOccurs=\"1\" maxOccurs=\"1\">\r\n");
      sb.Append(indent + "      <xs:complexType>\r\n");
      sb.Append(indent + "        <xs:sequence>\r\n");
      string childIndent = indent + "          ";
      // The first child is taken as the header segment and its fields form the Meta block.
      ComplexElementDefinition header = (ComplexElementDefinition)schema.GetChild(0);
      for (int i = 0; i < header.GetFieldCount(); i++) {
        SchemaElement field = header.GetField(i);
        if (field.GetElementKind() == 1) {
          AppendElementDefinition(sb, childIndent, (SimpleSchemaElement)field, null);
        }
        else if (field.GetElementKind() == 2) {
          AppendCompositeDefinition(sb, childIndent, (ComplexSchemaElement)field, null);
        }
      }
      sb.Append(indent + "        </xs:sequence>\r\n");
      sb.Append(indent + "      </xs:complexType>\r\n");
      sb.Append(indent + "    </xs:element>\r\n");
      childIndent = indent + "    ";
      EdiValidator writerValidator = ((EdiEngineBase)writer).GetValidator();
      if (inputFormat == 0) {
        EdiSchemaBuilder builder = (EdiSchemaBuilder)writerValidator;
        writerValidator = builder.GetBaseGrammar();
      }
      int count = ((SchemaNode)schema).GetChildCount();
      // With footers off, the last child is dropped when its name equals the grammar's transaction
      // trailer tag.
      if (!includeFooters && writerValidator != null && writerValidator.GetTransactionTrailerTag().Equals(schema.GetChild(count - 1).GetNodeName())) {
        count--;
      }
      // Starts at 1 because the header was already emitted as Meta; children of types other than 1
      // and 2 are skipped here.
      for (int i = 1; i < count; i++) {
        SchemaNode child = schema.GetChild(i);
        if (child.GetNodeType() == 2) {
          AppendLoopDefinition(sb, childIndent, (CompositeModelNode)child);
        }
        else if (child.GetNodeType() == 1) {
          AppendSegmentDefinition(sb, childIndent, (ComplexElementDefinition)child);
        }
      }
      sb.Append(indent + "  </xs:sequence>\r\n");
      sb.Append(indent + "  <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"TransactionSet\"/>\r\n");
      sb.Append(indent + "</xs:complexType>\r\n");
    }

    /// <summary>
    /// Appends the definition of a loop.
    /// </summary>
    private void AppendLoopDefinition(StringBuilder sb, string indent, CompositeModelNode loop)
    {
      // Unmarked loops and all their children are left out of the schema.
      if (!loop.IsMarked()) {
        return;
      }
      sb.Append(indent + "<xs:element name=\"" + loop.GetTagName() + "\" minOccurs=\"" + loop.GetMinOccurs() + "\" maxOccurs=\"" + GetMaxOccurs(loop) + "\">\r\n");
      sb.Append(indent + "  <xs:complexType>\r\n");
      sb.Append(indent + "    <xs:sequence>\r\n");
      string childIndent = indent + "      ";
      for (int i = 0; i < loop.GetChildCount(); i++) {
        SchemaNode child = loop.GetChild(i);
        if (child.GetNodeType() == 2) {
          AppendLoopDefinition(sb, childIndent, (CompositeModelNode)child);
        }
        else if (child.GetNodeType() == 1) {
          AppendSegmentDefinition(sb, childIndent, (ComplexElementDefinition)child);
        }
      }
      sb.Append(indent + "    </xs:sequence>\r\n");
      sb.Append(indent + "    <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"Loop\"/>\r\n");
      sb.Append(indent + "  </xs:complexType>\r\n");
      sb.Append(indent + "</xs:element>\r\n");
    }

    /// <summary>
    /// Gets the maxOccurs attribute of a schema node.
    /// </summary>
    private string GetMaxOccurs(SchemaNode node)
    {
      // -1 means no upper limit and becomes "unbounded"; a limit of 5 becomes "5".
      if (node.GetMaxOccurs() == -1) {
        return "unbounded";
      }
      return string.Concat(node.GetMaxOccurs());
    }

    /// <summary>
    /// Gets the maxOccurs attribute of a schema element.
    /// </summary>
    private string GetElementMaxOccurs(SchemaElement element)
    {
      if (element.GetMaxRepeats() == -1) {
        return "unbounded";
      }
      return string.Concat(element.GetMaxRepeats());
    }

    /// <summary>
    /// Gets the nillable attribute of a simple element.
    /// </summary>
    private string GetNillable(SimpleSchemaElement element)
    {
      // Only elements that allow nil and have a minimum length above 0 get the nillable attribute;
      // otherwise the text is empty.
      if (element.AllowsNil() && element.GetMinLength() > 0) {
        return "nillable=\"true\"";
      }
      return "";
    }

    /// <summary>
    /// Appends the definition of a segment.
    /// </summary>
    private void AppendSegmentDefinition(StringBuilder sb, string indent, ComplexElementDefinition segment)
    {
      // Unmarked segments are left out, as are segments a rule renames to an empty name.
      if (!segment.IsMarked()) {
        return;
      }
      string name = GetRenamedName(segment.GetNodeName());
      if (name != null && ((AuthenticatorBase)this).TextLength(name) == 0) {
        return;
      }
      sb.Append(indent + "<xs:element name=\"" + name + "\" minOccurs=\"" + segment.GetMinOccurs() + "\" maxOccurs=\"" + GetMaxOccurs(segment) + "\">\r\n");
      sb.Append(indent + "  <xs:complexType>\r\n");
      sb.Append(indent + "    <xs:sequence>\r\n");
      string fieldIndent = indent + "      ";
      StringBuilder fields = new StringBuilder();
      ArrayList names = new ArrayList();
      // Receives the XML name each field definition used, which decides whether the field is kept.
      string[] fieldName = new string[1];
      for (int i = 0; i < segment.GetFieldCount(); i++) {
        SchemaElement field = segment.GetField(i);
        StringBuilder fieldXml = new StringBuilder();
        if (field.GetElementKind() == 1) {
          AppendElementDefinition(fieldXml, fieldIndent, (SimpleSchemaElement)field, fieldName);
        }
        else if (field.GetElementKind() == 2) {
          AppendCompositeDefinition(fieldXml, fieldIndent, (ComplexSchemaElement)field, fieldName);
        }
        // Unnamed fields add their index so they still count toward the field total. A repeated
        // name is not added, so with fields A, B, A the count is 2 of 3 and the fields are wrapped
        // in an unbounded choice, letting A repeat.
        if (fieldName[0] == null || fieldName[0].Length <= 0) {
          names.Add(i);
        }
        else if (names.IndexOf(fieldName[0]) < 0) {
          fields.Append(fieldXml);
          names.Add(fieldName[0]);
        }
      }
      if (names.Count < segment.GetFieldCount()) {
        sb.Append(indent + "      <xs:choice maxOccurs=\"unbounded\">\r\n");
      }
      sb.Append(fields);
      if (names.Count < segment.GetFieldCount()) {
        sb.Append(indent + "      </xs:choice>\r\n");
      }
      sb.Append(indent + "    </xs:sequence>\r\n");
      sb.Append(indent + "    <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"Segment\" use=\"required\"/>\r\n");
      // A renamed segment carries its original name in a fixed SegmentName attribute.
      if (CompareText(name, segment.GetNodeName()) != 0) {
        sb.Append(indent + "    <xs:attribute name=\"SegmentName\" type=\"xs:string\" fixed=\"" + segment.GetNodeName() + "\" use=\"required\"/>\r\n");
      }
      sb.Append(indent + "    <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n");
      sb.Append(indent + "  </xs:complexType>\r\n");
      sb.Append(indent + "</xs:element>\r\n");
    }

    /// <summary>
    /// Appends the definition of a data element and registers its type.
    /// </summary>
    private void AppendElementDefinition(StringBuilder sb, string indent, SimpleSchemaElement element, string[] names)
    {
      // The schema id is used when useSchemaId is set and the id is not empty; otherwise the
      // element name. The result is renamed and then converted to an XML name.
      string name = EdiUtility.ToXmlName(GetRenamedName(useSchemaId && ((AuthenticatorBase)this).TextLength(element.GetSchemaId()) > 0 ? element.GetSchemaId() : element.GetName()));
      // The name is reported even when empty so the caller can count the field as unnamed.
      if (names != null && names.Length > 0) {
        names[0] = name;
      }
      if (name.Length <= 0) {
        return;
      }
      sb.Append(indent + "<xs:element name=\"" + name + "\" type=\"" + name + "\" minOccurs=\"" + element.GetMinOccurs() + "\" maxOccurs=\"" + GetElementMaxOccurs(element) + "\" " + GetNillable(element) + "/>\r\n");
      // Types are keyed by name only, so a later element with the same name but different lengths
      // reuses the first element's type.
      if (definedTypes.IndexOf(name) < 0) {
        string definition;
        // With expanded qualifiers and a code list, the type holds Code and Value children;
        // otherwise it extends the length-restricted string type with a desc attribute.
        if (GetExpandQualifierValues() && element.HasCodeList()) {
          definition = "  <xs:complexType name=\"" + name + "\" mixed=\"true\">\r\n    <xs:sequence>\r\n      <xs:element name=\"Code\" type=\"" + GetElementTypeName(element) + "\" minOccurs=\"0\" maxOccurs=\"1\" />\r\n      <xs:element name=\"Value\" type=\"xs:string\" minOccurs=\"0\" maxOccurs=\"1\" />\r\n    </xs:sequence>\r\n    <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n  </xs:complexType>\r\n";
        }
        else {
          definition = "  <xs:complexType name=\"" + name + "\">\r\n    <xs:simpleContent>\r\n      <xs:extension base=\"" + GetElementTypeName(element) + "\">\r\n        <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n      </xs:extension>\r\n    </xs:simpleContent>\r\n  </xs:complexType>\r\n";
        }
        definedTypes.Add(name);
        typeDefinitions.Append(definition);
      }
    }

    /// <summary>
    /// Appends the definition of a composite and registers its type.
    /// </summary>
    private void AppendCompositeDefinition(StringBuilder sb, string indent, ComplexSchemaElement composite, string[] names)
    {
      // Names are chosen as for simple elements: schema id when enabled and present, then
      // renaming, then XML name conversion.
      string name = EdiUtility.ToXmlName(GetRenamedName(useSchemaId && ((AuthenticatorBase)this).TextLength(composite.GetSchemaId()) > 0 ? composite.GetSchemaId() : composite.GetName()));
      if (names != null && names.Length > 0) {
        names[0] = name;
      }
      if (name.Length <= 0) {
        return;
      }
      sb.Append(indent + "<xs:element name=\"" + name + "\" type=\"" + name + "\" minOccurs=\"" + composite.GetMinOccurs() + "\" maxOccurs=\"" + GetElementMaxOccurs(composite) + "\" />\r\n");
      // A composite already defined is only referenced, so its components are not walked again.
      if (definedTypes.IndexOf(name) >= 0) {
        return;
      }
      StringBuilder fields = new StringBuilder();
      ArrayList fieldNames = new ArrayList();
      string[] fieldName = new string[1];
      // Components use a fixed indent because their text lands in the top-level type definitions;
      // a nested composite writes its own type definition before this one.
      for (int i = 0; i < composite.GetComponentCount(); i++) {
        SchemaElement component = composite.GetComponent(i);
        StringBuilder fieldXml = new StringBuilder();
        if (component.IsComposite()) {
          AppendCompositeDefinition(fieldXml, "      ", (ComplexSchemaElement)component, fieldName);
        }
        else {
          AppendElementDefinition(fieldXml, "      ", (SimpleSchemaElement)component, fieldName);
        }
        // Same keep-or-drop rule as in segments: unnamed components count by index and repeated
        // names turn the sequence into an unbounded choice.
        if (fieldName[0] == null || fieldName[0].Length <= 0) {
          fieldNames.Add(i);
        }
        else if (fieldNames.IndexOf(fieldName[0]) < 0) {
          fields.Append(fieldXml);
          fieldNames.Add(fieldName[0]);
        }
      }
      typeDefinitions.Append("  <xs:complexType name=\"");
      typeDefinitions.Append(name);
      typeDefinitions.Append("\">\r\n");
      typeDefinitions.Append("    <xs:sequence>\r\n");
      if (fieldNames.Count < composite.GetComponentCount()) {
        typeDefinitions.Append("      <xs:choice maxOccurs=\"unbounded\">\r\n");
      }
      typeDefinitions.Append(fields.ToString());
      if (fieldNames.Count < composite.GetComponentCount()) {
        typeDefinitions.Append("      </xs:choice>\r\n");
      }
      typeDefinitions.Append("    </xs:sequence>\r\n");
      typeDefinitions.Append("    <xs:attribute name=\"");
      typeDefinitions.Append("type");
      typeDefinitions.Append("\" type=\"xs:string\" fixed=\"");
      typeDefinitions.Append("Composite");
      typeDefinitions.Append("\"/>\r\n");
      typeDefinitions.Append("    <xs:attribute name=\"");
      typeDefinitions.Append("desc");
      typeDefinitions.Append("\" type=\"xs:string\"/>\r\n");
      typeDefinitions.Append("  </xs:complexType>\r\n");
      // Registered only after its definition is complete.
      definedTypes.Add(name);
    }

    /// <summary>
    /// Returns the XML type name for a data element, registering a restricted string type when needed.
    /// </summary>
    private string GetElementTypeName(SimpleSchemaElement element)
    {
      // A type built from the element's minimum and maximum lengths; when IsPlainString is true,
      // xs:string is used and nothing is registered.
      XmlStringType type = new XmlStringType(element.GetMinLength(), element.GetMaxLength());
      if (type.IsPlainString()) {
        return "xs:string";
      }
      for (int i = 0; i < dataTypes.Count; i++) {
        // A matching type already registered is not added again, so equal length limits share one
        // definition.
        if (type.Matches((XmlStringType)dataTypes[i])) {
          return type.GetTypeName();
        }
      }
      dataTypes.Add(type);
      return type.GetTypeName();
    }

    /// <summary>
    /// Builds a sample XML document for the last loaded transaction set.
    /// </summary>
    private string GenerateXmlEdi()
    {
      SchemaSet schemas = GetSchemaSet();
      ObjectList transactions = schemas.GetTransactionSchemas();
      if (transactions.Count == 0) {
        throw new EdiException(1005, "No schema.");
      }
      // The sample always uses the last loaded transaction set.
      EdiTransactionSchema schema = (EdiTransactionSchema)transactions[transactions.Count - 1];
      EdiValidator validator = GetValidator();
      // Sets the expand flag on the shared parser-side validator, not on a copy.
      validator.SetExpandQualifiers(expandQualifierValues);
      ComplexElementDefinition interchangeHeader = validator.GetSegmentDefinition(validator.GetInterchangeHeaderTag());
      ComplexElementDefinition groupHeader = validator.GetSegmentDefinition(validator.GetGroupHeaderTag());
      StringBuilder sb = new StringBuilder();
      string tab = "  ";
      string lineEnd = "\r\n";
      sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      sb.Append(lineEnd);
      sb.Append("<Interchange Delimiters=\"Delimiters1\" xmlns=\"" + xmlNamespace + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
      sb.Append(lineEnd);
      // Interchange Meta appears only when meta is requested and the validator writes interchange
      // meta.
      if (xmlEdiIncludeMeta && validator.WritesInterchangeMeta()) {
        sb.Append(tab);
        sb.Append("<Meta>");
        sb.Append(lineEnd);
        AppendSegmentSample(sb, tab + tab, tab, lineEnd, interchangeHeader, true);
        sb.Append(tab);
        sb.Append("</Meta>");
        sb.Append(lineEnd);
      }
      if (alwaysOutputFunctionalGroup) {
        sb.Append(tab);
        sb.Append("<FunctionalGroup>");
        sb.Append(lineEnd);
        if (xmlEdiIncludeMeta) {
          sb.Append(tab + tab);
          sb.Append("<Meta>");
          sb.Append(lineEnd);
          AppendSegmentSample(sb, tab + tab + tab, tab, lineEnd, groupHeader, true);
          sb.Append(tab + tab);
          sb.Append("</Meta>");
          sb.Append(lineEnd);
        }
      }
      // The TransactionSet element is indented two levels even when no FunctionalGroup wrapper is
      // written.
      sb.Append(tab + tab);
      sb.Append("<TransactionSet>");
      sb.Append(lineEnd);
      AppendTransactionSetSample(sb, tab + tab + tab, tab, lineEnd, schema);
      sb.Append(tab + tab);
      sb.Append("</TransactionSet>");
      sb.Append(lineEnd);
      if (alwaysOutputFunctionalGroup) {
        sb.Append(tab);
        sb.Append("</FunctionalGroup>");
        sb.Append(lineEnd);
      }
      sb.Append("</Interchange>");
      // Sample values are x per minimum length and X per remaining length, so a 3 to 3 element
      // reads "xxx" and a 4 to 9 element "xxxxXXXXX". These known placeholders are replaced with
      // the set's code, a control number of 0001 and the version.
      if (sb.ToString().IndexOf("ST01") > 0) {
        ReplaceText(sb, "xxx</ST01>", schema.GetCode() + "</ST01>");
        ReplaceText(sb, "xxxxXXXXX</ST02>", "0001</ST02>");
        ReplaceText(sb, "xxxxXXXXX</SE02>", "0001</SE02>");
        ReplaceText(sb, "xxxxx</ISA12>", schema.GetVersion() + "</ISA12>");
        ReplaceText(sb, "xXXXXXXXXXXX</GS08>", schema.GetVersion() + "0</GS08>");
      }
      else if (sb.ToString().IndexOf("</_143>") > 0) {
        ReplaceText(sb, "xxx</_143>", schema.GetCode() + "</_143>");
        ReplaceText(sb, "xxxxXXXXX</_329>", "0001</_329>");
        ReplaceText(sb, "xxxxx</ISA12>", schema.GetVersion() + "</ISA12>");
        ReplaceText(sb, "xXXXXXXXXXXX</GS08>", schema.GetVersion() + "0</GS08>");
      }
      if (sb.ToString().IndexOf("UNH") > 0) {
        ReplaceText(sb, "XXXXXXXXXXXXXX</UNH1>", "1</UNH1>");
        ReplaceText(sb, "XXXXXXXXXXXXXX</UNT2>", "1</UNT2>");
        ReplaceText(sb, "XXXXXX</UNH2.1>", schema.GetCode() + "</UNH2.1>");
        // The version is split into its first character and the rest, so "D96A" gives "D" and
        // "96A"; an empty version makes the indexer throw.
        ReplaceText(sb, "XXX</UNH2.2>", schema.GetVersion()[0] + "</UNH2.2>");
        ReplaceText(sb, "XXX</UNH2.3>", ByteConverter.SubstringFrom(schema.GetVersion(), 1) + "</UNH2.3>");
      }
      else if (sb.ToString().IndexOf("</_0062>") > 0) {
        ReplaceText(sb, "XXXXXXXXXXXXXX</_0062>", "1</_0062>");
        ReplaceText(sb, "XXXXXX</_0065>", schema.GetCode() + "</_0065>");
        ReplaceText(sb, "XXX</_0052>", schema.GetVersion()[0] + "</_0052>");
        ReplaceText(sb, "XXX</_0054>", ByteConverter.SubstringFrom(schema.GetVersion(), 1) + "</_0054>");
      }
      return sb.ToString();
    }

    /// <summary>
    /// Gets the value of an element, repetition, component or subcomponent of the segment currently being processed.
    /// The path is a comma separated list of up to four indexes.
    /// </summary>
    private string GetFieldValue(string path)
    {
      // Reads from the segment most recently passed to a Handle method; null when there is none or
      // it has no elements.
      EdiSegment segment = currentSegment;
      if (segment == null || segment.GetElementCount() <= 0) {
        return null;
      }
      // The path is element, repetition, component and subcomponent; "1,0,2" returns component 2
      // of repetition 0 of element 1.
      string[] parts = ByteConverter.Split(path, ",", true);
      if (parts.Length <= 0 || parts.Length > 4) {
        return null;
      }
      int index = ByteConverter.ToInt(parts[0]);
      if (index < 0 || index >= segment.GetElementCount()) {
        return null;
      }
      FieldCursor element = segment.GetElement(index);
      if (parts.Length == 1) {
        return element.GetCurrentText();
      }
      index = ByteConverter.ToInt(parts[1]);
      // Repetition 0 is always accepted; a higher index must be below GetExtraRepeats.
      if (index < 0 || (index > 0 && index >= element.GetExtraRepeats())) {
        return null;
      }
      // This moves the element's cursor, so later reads of the same element see the chosen
      // repetition.
      element.SetRepeatIndex(index);
      if (parts.Length == 2) {
        return element.GetCurrentText();
      }
      index = ByteConverter.ToInt(parts[2]);
      if (index < 0 || index >= element.GetItemCount()) {
        return null;
      }
      Item component = element.GetItem(index);
      if (parts.Length == 3) {
        return component.GetValue();
      }
      index = ByteConverter.ToInt(parts[3]);
      if (index < 0 || index >= component.GetSubItemCount()) {
        return null;
      }
      return component.GetSubItemValue(index);
    }

    /// <summary>
    /// Writes a sample transaction set.
    /// </summary>
    private void AppendTransactionSetSample(StringBuilder sb, string indent, string tab, string lineEnd, EdiTransactionSchema schema)
    {
      sb.Append(indent);
      // The set's id becomes the element name, as in the schema type names.
      sb.Append("<" + EdiSchemaBuilder.ID(schema) + " " + TypeAttribute("TransactionSet") + ">");
      sb.Append(lineEnd);
      ComplexElementDefinition header = (ComplexElementDefinition)schema.GetChild(0);
      sb.Append(indent + tab);
      sb.Append("<Meta>");
      sb.Append(lineEnd);
      AppendSegmentSample(sb, indent + tab + tab, tab, lineEnd, header, true);
      sb.Append(indent + tab);
      sb.Append("</Meta>");
      sb.Append(lineEnd);
      // Starts at 1 because the header was written as Meta above.
      for (int i = 1; i < ((SchemaNode)schema).GetChildCount(); i++) {
        SchemaNode child = schema.GetChild(i);
        // A node of type 3 is replaced by its first child, so only that child is sampled.
        if (child.GetNodeType() == 3 && child.GetChildCount() > 0) {
          child = child.GetChild(0);
        }
        if (child.GetNodeType() == 2) {
          AppendLoopSample(sb, indent + tab, tab, lineEnd, (CompositeModelNode)child);
        }
        else if (child.GetNodeType() == 1) {
          AppendSegmentSample(sb, indent + tab, tab, lineEnd, (ComplexElementDefinition)child, false);
        }
      }
      sb.Append(indent);
      sb.Append("</" + EdiSchemaBuilder.ID(schema) + ">");
      sb.Append(lineEnd);
    }

    /// <summary>
    /// Writes a sample loop.
    /// </summary>
    private void AppendLoopSample(StringBuilder sb, string indent, string tab, string lineEnd, CompositeModelNode loop)
    {
      // Unmarked loops are left out of the sample, as in the schema.
      if (!loop.IsMarked()) {
        return;
      }
      sb.Append(indent);
      sb.Append("<" + loop.GetTagName() + " " + TypeAttribute("Loop") + ">");
      sb.Append(lineEnd);
      for (int i = 0; i < loop.GetChildCount(); i++) {
        SchemaNode child = loop.GetChild(i);
        if (child.GetNodeType() == 3 && child.GetChildCount() > 0) {
          child = child.GetChild(0);
        }
        if (child.GetNodeType() == 2) {
          AppendLoopSample(sb, indent + tab, tab, lineEnd, (CompositeModelNode)child);
        }
        else if (child.GetNodeType() == 1) {
          AppendSegmentSample(sb, indent + tab, tab, lineEnd, (ComplexElementDefinition)child, false);
        }
      }
      sb.Append(indent);
      sb.Append("</" + loop.GetTagName() + ">");
      sb.Append(lineEnd);
    }

    /// <summary>
    /// Writes a sample segment; for meta data only its fields are written.
    /// </summary>
    private void AppendSegmentSample(StringBuilder sb, string indent, string tab, string lineEnd, ComplexElementDefinition segment, bool fieldsOnly)
    {
      // With footers off, trailer segments are left out by tag name.
      if (!includeFooters && GetValidator().IsTrailerSegment(((SchemaNode)segment).GetTagName())) {
        return;
      }
      // Meta blocks list the fields directly, without a segment element or an extra indent.
      string fieldIndent = fieldsOnly ? indent : indent + tab;
      if (!fieldsOnly) {
        sb.Append(indent);
        sb.Append("<" + segment.GetNodeName() + " " + TypeAttribute("Segment") + ">");
        sb.Append(lineEnd);
      }
      for (int i = 0; i < segment.GetFieldCount(); i++) {
        SchemaElement field = segment.GetField(i);
        if (field.GetElementKind() == 1) {
          AppendElementSample(sb, fieldIndent, tab, lineEnd, (SimpleSchemaElement)field);
        }
        else if (field.GetElementKind() == 2) {
          AppendCompositeSample(sb, fieldIndent, tab, lineEnd, (ComplexSchemaElement)field);
        }
      }
      if (!fieldsOnly) {
        sb.Append(indent);
        sb.Append("</" + segment.GetNodeName() + ">");
        sb.Append(lineEnd);
      }
    }

    /// <summary>
    /// Writes a sample data element.
    /// </summary>
    private void AppendElementSample(StringBuilder sb, string indent, string tab, string lineEnd, SimpleSchemaElement element)
    {
      // Names follow the same schema-id, renaming and XML-name steps as the schema, so samples
      // match the generated schema.
      string name = EdiUtility.ToXmlName(GetRenamedName(useSchemaId && ((AuthenticatorBase)this).TextLength(element.GetSchemaId()) > 0 ? element.GetSchemaId() : element.GetName()));
      if (name.Length <= 0) {
        return;
      }
      string value = GetSampleValue(element);
      // xsi:nil="false" is added only for nillable elements and only when a value is written.
      bool nilAttribute = xmlEdiIncludeNullAttr && GetNillable(element).Length > 0;
      if (value.Length > 0) {
        sb.Append(indent);
        // Description mode 0 adds an empty desc attribute to every sample element.
        sb.Append("<" + name + (GetDescriptionMode() == 0 ? " desc=\"\"" : "") + (nilAttribute ? " xsi:nil=\"false\"" : "") + ">");
        sb.Append(value);
        sb.Append("</" + name + ">");
      }
      else {
        sb.Append(indent);
        sb.Append("<" + name + (GetDescriptionMode() == 0 ? " desc=\"\"" : "") + "/>");
      }
      sb.Append(lineEnd);
    }

    /// <summary>
    /// Writes a sample composite.
    /// </summary>
    private void AppendCompositeSample(StringBuilder sb, string indent, string tab, string lineEnd, ComplexSchemaElement composite)
    {
      // A composite renamed to an empty name is left out along with its components.
      string name = EdiUtility.ToXmlName(GetRenamedName(useSchemaId && ((AuthenticatorBase)this).TextLength(composite.GetSchemaId()) > 0 ? composite.GetSchemaId() : composite.GetName()));
      if (name.Length <= 0) {
        return;
      }
      sb.Append(indent);
      sb.Append("<" + name + " " + TypeAttribute("Composite") + (GetDescriptionMode() == 0 ? " desc=\"\"" : "") + ">");
      sb.Append(lineEnd);
      for (int i = 0; i < composite.GetComponentCount(); i++) {
        SchemaElement component = composite.GetComponent(i);
        if (component.IsComposite()) {
          AppendCompositeSample(sb, indent + tab, tab, lineEnd, (ComplexSchemaElement)component);
        }
        else {
          AppendElementSample(sb, indent + tab, tab, lineEnd, (SimpleSchemaElement)component);
        }
      }
      sb.Append(indent);
      sb.Append("</" + name + ">");
      sb.Append(lineEnd);
    }

    /// <summary>
    /// Returns formatted type attribute.
    /// </summary>
    private string TypeAttribute(string type)
    {
      return "type=\"" + type + "\"";
    }

    /// <summary>
    /// Builds a placeholder value that shows the minimum and maximum length of an element.
    /// </summary>
    private string GetSampleValue(SimpleSchemaElement element)
    {
      StringBuilder sample = new StringBuilder();
      // For minimum 2 and maximum 5 the value is "xxXXX": one x per required character, then one X
      // per optional one.
      for (int i = 0; i < element.GetMinLength(); i++) {
        sample.Append("x");
      }
      // A spread of 128 or more is shortened: minimum 0 and maximum 200 gives sixteen X followed
      // by "....(200)".
      if (element.GetMaxLength() - element.GetMinLength() >= 128) {
        sample.Append("XXXXXXXXXXXXXXXX....(").Append(element.GetMaxLength() - element.GetMinLength()).Append(")");
      }
      else {
        for (int i = element.GetMinLength(); i < element.GetMaxLength(); i++) {
          sample.Append("X");
        }
      }
      // With expanded qualifiers, coded elements get the placeholder inside Code and an empty
      // Value.
      if (expandQualifierValues && element.HasCodeList()) {
        return "<Code>" + sample.ToString() + "</Code><Value/>";
      }
      return sample.ToString();
    }

    /// <summary>
    /// Replaces search text with replace text in the specified StringBuilder.
    /// </summary>
    private static void ReplaceText(StringBuilder sb, string search, string replacement)
    {
      // StringBuilder.Replace changes every occurrence, not just the first.
      sb.Replace(search, replacement);
    }

    /// <summary>
    /// Handles the start of an interchange.
    /// </summary>
    public void HandleInterchangeStart(EdiSegment segment)
    {
      // Stored for GetFieldValue, and the interchange bit is set before anything can fail.
      currentSegment = segment;
      openEnvelopes |= 1;
      EdiValidator writerValidator = ((EdiEngineBase)writer).GetValidator();
      EdiValidator validator = GetValidator();
      EdifactGrammar edifact;
      // Service string advice is copied from whichever side has the kind 1 grammar to the schema
      // builder or CompositeGrammar on the other side.
      if (validator.GetKind() == 1) {
        edifact = (EdifactGrammar)validator;
        if (writerValidator.GetKind() == 2) {
          EdiSchemaBuilder builder = (EdiSchemaBuilder)writerValidator;
          builder.SetServiceStringAdvice(edifact.GetServiceStringAdvice());
        }
        else if (writerValidator.GetKind() == 6) {
          CompositeGrammar jsonGrammar = (CompositeGrammar)writerValidator;
          jsonGrammar.SetServiceStringAdvice(edifact.GetServiceStringAdvice());
        }
      }
      else if (writerValidator.GetKind() == 1) {
        edifact = (EdifactGrammar)writerValidator;
        if (validator.GetKind() == 2) {
          EdiSchemaBuilder builder = (EdiSchemaBuilder)validator;
          edifact.SetServiceStringAdvice(builder.GetServiceStringAdvice());
        }
        else if (validator.GetKind() == 6) {
          CompositeGrammar jsonGrammar = (CompositeGrammar)validator;
          edifact.SetServiceStringAdvice(jsonGrammar.GetServiceStringAdvice());
        }
      }
      string controlNumber = validator.GetInterchangeControlNumber(segment);
      // The listener hears about the interchange before the writer starts it.
      NotifyEnvelope(segment.GetTag(), controlNumber, parser.RawText());
      WriteInterchangeStart(segment);
    }

    /// <summary>
    /// Handles the end of an interchange, closing an implicit functional group first.
    /// </summary>
    public void HandleInterchangeEnd(EdiSegment segment)
    {
      EdiValidator validator = GetValidator();
      // An implicit group is closed first, reported with empty tag data and a count of 0.
      if (alwaysOutputFunctionalGroup && (openEnvelopes & 2) != 0) {
        openEnvelopes &= ~2;
        NotifyGroupEnd(validator.GetGroupTrailerTag(), "", 0, "");
        writer.SetImplicitGroup(false);
      }
      currentSegment = segment;
      openEnvelopes &= ~1;
      string controlNumber = "";
      try {
        // A missing control number is reported as error 10 at element position count plus 1, and
        // processing goes on with an empty number.
        controlNumber = validator.GetTrailerControlNumber(segment);
      }
      catch (EdiException) {
        ReportError(10, "IX End Control Number is missing.", segment.GetLineNumber(), segment.GetTag(), "000", "8", "1", segment.GetElementCount() + 1, segment.GetElementOffset(segment.GetElementCount() + 1), segment.GetElementLength(segment.GetElementCount() + 1));
      }
      // NotifyElement passes this on to the listener's FireEndInterchange.
      NotifyElement(segment.GetTag(), controlNumber, parser.RawText());
      WriteInterchangeEnd(segment);
    }

    /// <summary>
    /// Handles the start of a functional group.
    /// </summary>
    public void HandleGroupStart(EdiSegment segment)
    {
      currentSegment = segment;
      // The group bit is what HandleTransactionStart checks before opening an implicit group.
      openEnvelopes |= 2;
      EdiValidator validator = GetValidator();
      string controlNumber = validator.GetGroupControlNumber(segment);
      NotifyTransactionEnvelope(segment.GetTag(), controlNumber, parser.RawText());
      WriteGroupStart(segment);
    }

    /// <summary>
    /// Handles the end of a functional group.
    /// </summary>
    public void HandleGroupEnd(EdiSegment segment)
    {
      currentSegment = segment;
      openEnvelopes &= ~2;
      EdiValidator validator = GetValidator();
      string controlNumber = "";
      try {
        controlNumber = validator.GetTrailerControlNumber(segment);
      }
      catch (EdiException) {
        ReportError(10, "GS End Control Number is missing.", segment.GetLineNumber(), segment.GetTag(), "000", "8", "1", segment.GetElementCount() + 1, segment.GetElementOffset(segment.GetElementCount() + 1), segment.GetElementLength(segment.GetElementCount() + 1));
      }
      // The first element's number is reported as the group's count.
      NotifyGroupEnd(segment.GetTag(), controlNumber, GetFirstElementNumber(segment), parser.RawText());
      WriteGroupEnd(segment);
    }

    /// <summary>
    /// Handles the start of a transaction set, opening an implicit functional group when required.
    /// </summary>
    public void HandleTransactionStart(EdiSegment segment)
    {
      EdiValidator validator = GetValidator();
      // With alwaysOutputFunctionalGroup and no open group, a group is opened without a header
      // segment and the writer marks it implicit.
      if (alwaysOutputFunctionalGroup && (openEnvelopes & 2) == 0) {
        openEnvelopes |= 2;
        NotifyTransactionEnvelope(validator.GetGroupHeaderTag(), "", "");
        writer.SetImplicitGroup(true);
      }
      currentSegment = segment;
      openEnvelopes |= 4;
      // For UNH the message release is reset, then taken from the fourth component of the second
      // element when both exist.
      if ("UNH".Equals(segment.GetTag())) {
        writer.SetMessageRelease("");
        if (segment.GetElementCount() >= 2) {
          FieldCursor identifier = segment.GetElement(1);
          if (identifier.GetItemCount() >= 4) {
            Item release = identifier.GetItem(3);
            writer.SetMessageRelease(release.GetValue());
          }
        }
      }
      string controlNumber = validator.GetControlNumber(segment);
      string version = validator.GetTransactionVersion(segment);
      // NotifySegmentData passes this on to the listener's FireStartTransaction, with the version
      // as the code.
      NotifySegmentData(segment.GetTag(), controlNumber, version, parser.RawText());
      WriteTransactionStart(segment);
    }

    /// <summary>
    /// Handles the end of a transaction set.
    /// </summary>
    public void HandleTransactionEnd(EdiSegment segment)
    {
      currentSegment = segment;
      openEnvelopes &= ~4;
      EdiValidator validator = GetValidator();
      string controlNumber = "";
      try {
        controlNumber = validator.GetTrailerControlNumber(segment);
      }
      catch (EdiException) {
        ReportError(10, "TX End Control Number is missing.", segment.GetLineNumber(), segment.GetTag(), "000", "8", "1", segment.GetElementCount() + 1, segment.GetElementOffset(segment.GetElementCount() + 1), segment.GetElementLength(segment.GetElementCount() + 1));
      }
      // NotifyGroupStart passes this on to the listener's FireEndTransaction, with the first
      // element's number as the count.
      NotifyGroupStart(segment.GetTag(), controlNumber, GetFirstElementNumber(segment), parser.RawText());
      WriteTransactionEnd(segment);
    }

    /// <summary>
    /// Handles the start of a loop.
    /// </summary>
    public void HandleLoopStart(string name)
    {
      // The name is pushed after the loop is written, so loopPath only includes loops that have
      // started.
      NotifyLoopName(name);
      WriteLoopStart(name);
      loopPath.Add(name);
    }

    /// <summary>
    /// Handles the end of a loop.
    /// </summary>
    public void HandleLoopEnd()
    {
      NotifyLoopEnd();
      WriteLoopEnd();
      // Pops the innermost loop; start and end calls must be balanced or the list goes empty and
      // this throws.
      loopPath.RemoveAt(loopPath.Count - 1);
    }

    /// <summary>
    /// Handles a data segment.
    /// </summary>
    public void HandleSegment(EdiSegment segment)
    {
      currentSegment = segment;
      // The segment description is passed in the loop-name slot of the listener call.
      NotifyElementValue(segment.GetTag(), segment.GetName(), segment.GetDescription(), parser.RawText());
      WriteDataSegment(segment);
    }

    /// <summary>
    /// Note text is accepted and dropped; nothing is written or reported.
    /// </summary>
    public void HandleNoteText(string text) { }

    /// <summary>
    /// Note segments are also dropped without any output or event.
    /// </summary>
    public void HandleNoteSegment(EdiSegment segment) { }

    /// <summary>
    /// Passes the schema of a transaction set to the parser, asking the listener for it when it is not loaded.
    /// </summary>
    public void ApplySchemaDefinition(EdiValidator validator, string name)
    {
      // When the schema is not loaded, the listener is asked to resolve it and the lookup is tried
      // once more; the result may still be null.
      EdiTransactionSchema schema = FindTransactionSchema(name);
      if (schema == null) {
        NotifyDefinition(name, GetStandardVersion());
        schema = FindTransactionSchema(name);
      }
      parser.SetSchema(schema);
    }

    /// <summary>
    /// Writes translated bytes to the output stream, or collects them as output text.
    /// </summary>
    public void HandleOutputBytes(byte[] data)
    {
      // Bytes go straight to the output stream; a write failure becomes error 1000 and the
      // original exception is not attached.
      if (outputStream != null) {
        try {
          outputStream.WriteBytes(data);
        }
        catch (Exception) {
          throw new EdiException(1000, "Failed to write output data to output stream.");
        }
      }
      else {
        // Without a stream, bytes are decoded with the writer's output encoding and added to
        // outputText.
        outputText.Append(ByteConverter.Decode(data, writer.GetOutputEncodingName()));
      }
    }

    public override void NotifyError(int code, string message)
    {
      if (listener != null) {
        listener.FireError(code, message);
      }
    }

    public virtual void NotifyDefinition(string name, string version)
    {
      if (listener != null) {
        listener.FireResolveSchema(name, version);
      }
    }

    public override void NotifyErrorDetails(int code, string message, int line, string segmentTag, string elementPosition, string componentPosition, string repetition, int elementNumber, int offset, int length)
    {
      if (listener != null) {
        // The offset and length are not forwarded to the listener.
        listener.FireWarning(code, message, line, segmentTag, elementPosition, componentPosition, repetition, elementNumber);
      }
    }

    public virtual void NotifyErrorSegment(int code, string message, int line, string segmentTag, string componentPosition, string repetition, int elementNumber)
    {
      if (listener != null) {
        // The element position is always reported as "000".
        listener.FireWarning(code, message, line, segmentTag, "000", componentPosition, repetition, elementNumber);
      }
    }

    public virtual void NotifyEnvelope(string tag, string controlNumber, string fullSegment)
    {
      if (listener != null) {
        listener.FireStartInterchange(tag, controlNumber, fullSegment);
      }
    }

    public virtual void NotifyTransactionEnvelope(string tag, string controlNumber, string fullSegment)
    {
      if (listener != null) {
        listener.FireStartFunctionalGroup(tag, controlNumber, fullSegment);
      }
    }

    public virtual void NotifySegmentData(string tag, string controlNumber, string code, string fullSegment)
    {
      if (listener != null) {
        listener.FireStartTransaction(tag, controlNumber, code, fullSegment);
      }
    }

    public virtual void NotifyLoopName(string name)
    {
      if (listener != null) {
        listener.FireStartLoop(name);
      }
    }

    public virtual void NotifyLoopEnd()
    {
      if (listener != null) {
        listener.FireEndLoop();
      }
    }

    public virtual void NotifyGroupStart(string tag, string controlNumber, int count, string fullSegment)
    {
      if (listener != null) {
        // Despite its name, this method raises the listener's FireEndTransaction.
        listener.FireEndTransaction(tag, controlNumber, count, fullSegment);
      }
    }

    public virtual void NotifyGroupEnd(string tag, string controlNumber, int count, string fullSegment)
    {
      if (listener != null) {
        listener.FireEndFunctionalGroup(tag, controlNumber, count, fullSegment);
      }
    }

    public virtual void NotifyElement(string tag, string controlNumber, string fullSegment)
    {
      if (listener != null) {
        // Despite its name, this method raises the listener's FireEndInterchange.
        listener.FireEndInterchange(tag, controlNumber, fullSegment);
      }
    }

    public virtual void NotifyElementValue(string tag, string name, string loopName, string fullSegment)
    {
      if (listener != null) {
        listener.FireSegment(tag, name, loopName, fullSegment);
      }
    }

    #endregion Methods
  }
}
