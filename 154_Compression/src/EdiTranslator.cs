/*
 * Translates EDI data to another format, or another format back to EDI. It feeds input from a
 * stream, a file or a string one character at a time into an EdiSegmentReader. The reader calls
 * back the On* handlers here, which track open envelope levels in a bitmask, report each event to
 * an optional listener and drive an EdiInterchangeWriter. Bytes passed to WriteOutput go to an
 * output stream when one is set, or to a text buffer otherwise. Translate must run its steps in
 * order: checks, reset, engine setup, parse, then the check that nothing is left open. The class
 * also reads and writes named settings and can build a sample XML document from the last loaded
 * schema.
 */
using System;
using System.IO;
using System.Text;

namespace Compression {
	/// <summary>
	/// Passes itself to the reader both as the event listener and as the error sink, so every parse
	/// event comes back into the On* methods below.
	/// </summary>
	internal class EdiTranslator : EdiSettings, EdiEventListener, IEdiSegmentSink {
		private bool overwriteExisting;
		/// <summary>
		/// Input format: 0 is EDI (SetFormatCode sets 0 for codes 2 to 6), 1 and 2 are the two
		/// other formats. MapName renames only when this is 0, and footers are copied from the
		/// input only when it is 0.
		/// </summary>
		private int inputFormat;
		/// <summary>
		/// Output format: ConfigureEngines gives the writer engine 2 when this is 1 and engine 6
		/// when it is 2. Translate compares it with inputFormat.
		/// </summary>
		private int outputFormat;
		private bool includeFooters;
		private bool closeStreamAfterTranslate;
		private bool crossFieldValidation;
		private bool fieldDatatypeValidation;
		private bool expandQualifierValues;
		/// <summary>
		/// Chooses the delimiter defaults in GetDelimiters and the EDI standard used in
		/// ConfigureEngines. Changing it drops any custom delimiters.
		/// </summary>
		private int componentType;
		private int lineEnding;
		/// <summary>
		/// Bitmask of open envelope levels: 1 is an interchange, 2 a functional group and 4 a
		/// transaction set. The On*Start handlers set the bits, the On*End handlers clear them, and
		/// ValidateCompleted rejects input that leaves any bit set.
		/// </summary>
		private int openState;
		private string isaDelimiter;
		/// <summary>
		/// True once any delimiter setting is written. While true, customDelimiters is pushed into
		/// the reader engine on each standard switch and into the writer in ConfigureEngines.
		/// </summary>
		private bool delimitersOverridden;
		private bool useSchemaId;
		private bool preserveWhitespace;
		private bool allowShortIsa;
		private bool alwaysOutputFunctionalGroup;
		private bool outputDelimitersAttr;
		private bool includeMetaInXmlEdi;
		private bool includeNullAttr;
		/// <summary>
		/// True only while Translate is parsing. EnsureNotBusy throws if a second translation
		/// starts during that time.
		/// </summary>
		private bool busy;
		private EdiSegmentReader reader;
		private EdiInterchangeWriter writer;
		/// <summary>
		/// Last segment handed to an event handler. GetFieldValue reads fields from it.
		/// </summary>
		private EdiSegmentData currentSegment;
		private IEdiErrorListener errorListener;
		/// <summary>
		/// When true, SetFormatCode converts public codes into componentType and inputFormat, and
		/// Translate rejects equal input and output formats.
		/// </summary>
		protected internal bool mappingEnabled;
		/// <summary>
		/// Parsed by ParseText only when neither inputStream nor inputFile is set.
		/// </summary>
		private string inputData = "";
		private string inputFile = "";
		private TextBuffer outputBuffer = new TextBuffer();
		private string outputFile = "";
		/// <summary>
		/// Null until a delimiter setting is written. After that it holds the same object across
		/// writes, so several delimiter overrides build up on it.
		/// </summary>
		private IEdiCompositeElement customDelimiters = null;
		private string renamingRulesData = "";
		private string encoding = "ASCII";
		private string outputEncoding = "";
		private string interchangeMetaXml = "";
		private string groupMetaXml = "";
		private string transactionMetaXml = "";
		private string xmlNamespace = "http://www.vendor.example";
		/// <summary>
		/// Stack of the loop names currently entered. BuildLoopPath joins them into segment paths.
		/// </summary>
		private HeaderCollection loopPath = new HeaderCollection();
		/// <summary>
		/// renameSources and renameTargets are parallel lists: MapName returns the target at the
		/// index where the source equals the name.
		/// </summary>
		private HeaderCollection renameSources = new HeaderCollection();
		private HeaderCollection renameTargets = new HeaderCollection();
		private ByteStream inputStream = null;
		private ByteStream outputStream = null;

		/// <summary>
		/// The listener is kept only if it implements IEdiErrorListener. Otherwise every Report and
		/// Raise method below does nothing.
		/// </summary>
		public EdiTranslator(object listener, object owner) : base(owner) {
			if (listener is IEdiErrorListener) {
				errorListener = (IEdiErrorListener)listener;
			}
			// The reader and writer must exist before InitializeState runs, because it calls Reset
			// on both.
			reader = new EdiSegmentReader(this);
			reader.SetErrorSink((ErrorSink)this);
			writer = new EdiInterchangeWriter(this, new object());
			currentSegment = null;
			closeStreamAfterTranslate = true;
			crossFieldValidation = false;
			fieldDatatypeValidation = false;
			includeFooters = true;
			encoding = "ASCII";
			xmlNamespace = "http://www.vendor.example";
			mappingEnabled = true;
			outputDelimitersAttr = true;
			includeMetaInXmlEdi = true;
			includeNullAttr = true;
			expandQualifierValues = false;
			ClearDelimiterOverrides();
			InitializeState();
		}

		/// <summary>
		/// Resets the per-translation inputs, outputs, flags, loop path and rename lists, and
		/// resets the reader and writer. It leaves encoding, the validation flags, includeFooters
		/// and the XML template settings as they are.
		/// </summary>
		private void InitializeState() {
			overwriteExisting = false;
			inputFormat = 0;
			outputFormat = 1;
			inputData = "";
			inputFile = "";
			outputBuffer.D();
			outputFile = "";
			inputStream = null;
			outputStream = null;
			componentType = 1;
			lineEnding = 3;
			openState = 0;
			delimitersOverridden = false;
			useSchemaId = false;
			preserveWhitespace = false;
			allowShortIsa = false;
			isaDelimiter = "";
			alwaysOutputFunctionalGroup = false;
			busy = false;
			currentSegment = null;
			loopPath.Clear();
			renameSources.Clear();
			renameTargets.Clear();
			reader.Reset();
			writer.Reset();
		}

		/// <summary>
		/// Stores the value in inputFile, so Translate treats it as a path and parses it through
		/// ParseFile.
		/// </summary>
		public void SetInputText(string value) {
			inputFile = value;
		}

		/// <summary>
		/// Reads from outputBuffer, which WriteOutput fills when no output stream is set.
		/// </summary>
		public string GetIsaQualifierCheck() {
			return outputBuffer.e();
		}

		/// <summary>
		/// Returns the input encoding name. ConfigureEngines also uses it as the writer's encoding
		/// when outputEncoding is empty.
		/// </summary>
		public string GetCommentStyle() {
			return encoding;
		}

		public void SetEncodingName(string value) {
			encoding = value;
		}

		/// <summary>
		/// Returns outputEncoding.
		/// </summary>
		public string GetErrorLevel() {
			return outputEncoding;
		}

		public void SetOutputEncoding(string value) {
			outputEncoding = value;
		}

		public int GetEngineFormat() {
			return componentType;
		}

		/// <summary>
		/// Custom delimiters are dropped only when the type actually changes, because they were
		/// built on the previous type's defaults in GetDelimiters. Setting the same value keeps
		/// them.
		/// </summary>
		public void SetComponentType(int value) {
			if (componentType != value) {
				componentType = value;
				ClearDelimiterOverrides();
			}
		}

		/// <summary>
		/// With mapping on, codes 2 to 6 select component types 0 to 4 with EDI input, 0 selects
		/// inputFormat 1, and any other value, including 1 or a negative number, selects
		/// inputFormat 2. For example, 4 gives componentType 2 and inputFormat 0. With mapping off,
		/// the raw value becomes inputFormat.
		/// </summary>
		public void SetFormatCode(int value) {
			if (mappingEnabled) {
				if (value == 2) {
					SetComponentType(0);
					inputFormat = 0;
				} else if (value == 3) {
					SetComponentType(1);
					inputFormat = 0;
				} else if (value == 4) {
					SetComponentType(2);
					inputFormat = 0;
				} else if (value == 5) {
					SetComponentType(3);
					inputFormat = 0;
				} else if (value == 6) {
					SetComponentType(4);
					inputFormat = 0;
				} else if (value == 0) {
					inputFormat = 1;
				} else {
					inputFormat = 2;
				}
			} else {
				inputFormat = value;
			}
		}

		public void SetOverwriteExisting(bool value) {
			overwriteExisting = value;
		}

		public void SetUseSchemaId(bool value) {
			useSchemaId = value;
		}

		/// <summary>
		/// Maps the standard to a component type: 0 to 1, 1 to 0, 3 to 2, 4 to 3 and 5 to 4.
		/// Standards 2, 6 and 7 keep the current componentType, which is why ConfigureEngines can
		/// switch the reader to 2 or 6 without losing the EDI type.
		/// </summary>
		public override void SetEdiStandard(int standard) {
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
			SetComponentType(type);
			base.SetEdiStandard(standard);
			IEdiSyntax engine = GetActiveEngine();
			// An engine reporting syntax version 2 is cast to EdiXmlWriter and given the three
			// meta templates, the base output mode and the whitespace flag.
			if (engine.GetSyntaxVersion() == 2) {
				EdiXmlWriter xmlWriter = (EdiXmlWriter)engine;
				xmlWriter.SetInterchangeTemplate(interchangeMetaXml);
				xmlWriter.SetFunctionalGroupTemplate(groupMetaXml);
				xmlWriter.SetTransactionSetTemplate(transactionMetaXml);
				xmlWriter.SetOutputMode(base.GetCommentStyle());
				xmlWriter.SetTrimValues(preserveWhitespace);
			}
			// Custom delimiters are applied again to each newly activated engine, since switching
			// the standard replaces the engine.
			if (delimitersOverridden) {
				engine.qIp(GetDelimiters());
			}
			// The reader always parses with the engine that was just activated.
			reader.SetSyntax(engine);
		}

		public bool GetJsonElementPrefix() {
			return expandQualifierValues;
		}

		public void SetCommentsEnabled(bool value) {
			expandQualifierValues = value;
		}

		/// <summary>
		/// Runs these steps in order: busy check, format checks, reset, engine setup, parse,
		/// completion check. The source is chosen in priority order: inputStream, then inputFile,
		/// then inputData. The finally block clears busy even when parsing throws.
		/// </summary>
		public void Translate() {
			EnsureNotBusy();
			bool closeOutput;
			// Formats 1 and 2 cannot be translated into each other in either direction. Code 1105
			// is thrown before any state changes.
			if ((inputFormat == 1 && outputFormat == 2) || (inputFormat == 2 && outputFormat == 1)) {
				throw new PgpException(1105, "Translation between JSON and XML is not supported.");
			}
			// With mapping off, equal formats are allowed through.
			if (mappingEnabled && inputFormat == outputFormat) {
				throw new PgpException(1105, "InputFormat and OutputFormat must be different.");
			}
			PrepareTranslation();
			ConfigureEngines();
			outputBuffer.D();
			busy = true;
			closeOutput = closeStreamAfterTranslate;
			try {
				// A file stream opened here is closed at the end even when
				// closeStreamAfterTranslate is false. A stream the caller supplied is closed only
				// when that flag is true.
				if (outputStream == null && !EdiStringUtil.Q(outputFile)) {
					closeOutput = true;
					outputStream = CreateOutputStream(outputFile);
				}
				if (inputStream != null) {
					ParseStream(inputStream);
				} else if (!EdiStringUtil.Q(inputFile)) {
					ParseFile(inputFile);
				} else {
					ParseText(inputData);
				}
				// Runs only after a parse that completed without throwing, so it sees the final
				// openState.
				ValidateCompleted();
			} finally {
				busy = false;
				if (closeOutput && outputStream != null) {
					try {
						// An IOException on close is swallowed. In that case outputStream keeps
						// its reference, because the line that nulls it is skipped.
						outputStream.ZA();
						outputStream = null;
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Clears the three meta templates and restores the default namespace, then does the
		/// per-translation reset.
		/// </summary>
		public virtual void ResetSettings() {
			interchangeMetaXml = "";
			groupMetaXml = "";
			transactionMetaXml = "";
			xmlNamespace = "http://www.vendor.example";
			InitializeState();
		}

		public override void ExportSchemaFile(string path) {
			base.ExportSchemaFile(path);
			((EdiSettings)writer).SetRepeatCount(GetRepeatCount());
			writer.ExportSchemaFile(path);
		}

		public override void SetComponentTable(EdiDocument table) {
			base.SetComponentTable(table);
			writer.SetComponentTable(table);
		}

		/// <summary>
		/// Unlike the file variant, the writer gets the component table that the base loaded, not
		/// the stream.
		/// </summary>
		public override void ExportSchemaStream(ByteStream stream) {
			base.ExportSchemaStream(stream);
			((EdiSettings)writer).SetRepeatCount(GetRepeatCount());
			writer.SetComponentTable(GetComponentTable());
		}

		/// <summary>
		/// One method both reads and writes settings. In each branch, when setting.X() holds, the
		/// current value is returned. Otherwise the new value is stored and control reaches the
		/// final return of an empty string. A name that matches no branch goes to the base class.
		/// </summary>
		protected internal override string GetSettingValue(ConfigReader setting) {
			// This test stands apart from the else-if chain below, so the chain is still evaluated
			// after it. If nothing in the chain matches, the final else also passes the setting to
			// the base class.
			if (setting.a("Encoding")) {
				if (setting.X()) {
					return GetCommentStyle();
				}
				SetEncodingName(setting.m());
			}
			if (setting.a("OutputEncoding")) {
				if (setting.X()) {
					return GetErrorLevel();
				}
				SetOutputEncoding(setting.m());
			} else if (setting.a("CrossFieldValidationEnabled")) {
				if (setting.X()) {
					return crossFieldValidation.ToString();
				}
				crossFieldValidation = setting.a();
			} else if (setting.a("FieldDatatypeValidationEnabled")) {
				if (setting.X()) {
					return fieldDatatypeValidation.ToString();
				}
				fieldDatatypeValidation = setting.a();
			} else if (setting.a("RenamingRulesData")) {
				if (setting.X()) {
					return renamingRulesData;
				}
				renamingRulesData = setting.m();
			} else if (setting.a("CloseStreamAfterTranslate")) {
				if (setting.X()) {
					return closeStreamAfterTranslate.ToString();
				}
				closeStreamAfterTranslate = setting.a();
			} else if (setting.a("ComponentType")) {
				if (setting.X()) {
					return GetEngineFormat().ToString();
				}
				SetComponentType(setting.e());
			} else if (setting.a("IXMetaXML")) {
				if (setting.X()) {
					return interchangeMetaXml;
				}
				interchangeMetaXml = setting.m();
			} else if (setting.a("GSMetaXML")) {
				if (setting.X()) {
					return groupMetaXml;
				}
				groupMetaXml = setting.m();
			} else if (setting.a("TXMetaXML")) {
				if (setting.X()) {
					return transactionMetaXml;
				}
				transactionMetaXml = setting.m();
			} else if (setting.a("XsdLoopIdentifier") || setting.a("XsdRootElement") || setting.a("SchemaDictionaryFile") || setting.a("UseXMLComments")) {
				writer.GetSettingValue(setting);
				return base.GetSettingValue(setting);
			} else if (setting.a("IncludeFooters")) {
				if (setting.X()) {
					return includeFooters.ToString();
				}
				includeFooters = setting.a();
			} else if (setting.a("AllowShortISA")) {
				if (setting.X()) {
					return allowShortIsa.ToString();
				}
				allowShortIsa = setting.a();
			} else if (setting.a("ISADelimiter")) {
				if (setting.X()) {
					return isaDelimiter ?? "";
				}
				isaDelimiter = setting.m();
			} else if (setting.a("AllowTrailingSeparator")) {
				if (setting.X()) {
					return reader.IsTrimValues().ToString();
				}
				reader.SetTrimValues(setting.a());
			} else if (setting.X() && setting.a("EDIStandardVersion")) {
				return GetEngineName();
			} else if (setting.a("ElementDelimiter")) {
				if (setting.X()) {
					return Convert.ToString(GetDelimiters().u());
				}
				customDelimiters = GetDelimiters();
				customDelimiters.o(ReadCharSetting(setting));
				delimitersOverridden = true;
			} else if (setting.a("SegmentDelimiter")) {
				if (setting.X()) {
					return Convert.ToString(GetDelimiters().N());
				}
				customDelimiters = GetDelimiters();
				customDelimiters.j(ReadCharValue(setting, true));
				delimitersOverridden = true;
			} else if (setting.a("ComponentDelimiter")) {
				if (setting.X()) {
					return Convert.ToString(GetDelimiters().j());
				}
				customDelimiters = GetDelimiters();
				customDelimiters.i(ReadCharSetting(setting));
				delimitersOverridden = true;
			} else if (setting.a("ReleaseChar")) {
				if (setting.X()) {
					return Convert.ToString(GetDelimiters().o());
				}
				customDelimiters = GetDelimiters();
				customDelimiters.e(ReadCharSetting(setting));
				delimitersOverridden = true;
			} else if (setting.a("RepetitionChar")) {
				if (setting.X()) {
					return Convert.ToString(GetDelimiters().i());
				}
				customDelimiters = GetDelimiters();
				customDelimiters.h(ReadCharValue(setting, true));
				delimitersOverridden = true;
			} else if (setting.a("ExpandQualifierValues")) {
				if (setting.X()) {
					return GetJsonElementPrefix().ToString();
				}
				SetCommentsEnabled(setting.a());
				// The new value is also forwarded to the writer so both sides agree.
				writer.SetCommentsEnabled(GetJsonElementPrefix());
			} else if (setting.a("IncludeUNA") || setting.a("IncludeEmptyElements")) {
				// The writer answers these two settings entirely, for reads and writes alike.
				return writer.GetSettingValue(setting);
			} else if (setting.a("Namespace")) {
				if (setting.X()) {
					return xmlNamespace;
				}
				xmlNamespace = setting.m();
			} else if (setting.a("UseSchemaId")) {
				if (setting.X()) {
					return useSchemaId.ToString();
				}
				useSchemaId = setting.a();
			} else if (setting.a("PreserveWhitespace")) {
				if (setting.X()) {
					return preserveWhitespace.ToString();
				}
				preserveWhitespace = setting.a();
			} else if (setting.a("GenerateXMLEDI") && setting.X()) {
				return GenerateXmlEdiTemplate();
			} else if (setting.a("GenerateXMLEDIIncludeMeta")) {
				if (setting.X()) {
					return includeMetaInXmlEdi.ToString();
				}
				includeMetaInXmlEdi = setting.a();
			} else if (setting.a("GenerateXMLEDIIncludeNullAttr")) {
				if (setting.X()) {
					return includeNullAttr.ToString();
				}
				includeNullAttr = setting.a();
			} else if (setting.a("GetFieldValue") && setting.X()) {
				return GetFieldValue(setting.T());
			} else if (setting.a("AlwaysOutputFunctionalGroup")) {
				if (setting.X()) {
					return alwaysOutputFunctionalGroup.ToString();
				}
				alwaysOutputFunctionalGroup = setting.a();
			} else if (setting.a("OutputDelimitersAttrInXML")) {
				if (setting.X()) {
					return outputDelimitersAttr.ToString();
				}
				outputDelimitersAttr = setting.a();
			} else if (setting.a("LastIXControlNumber")) {
				if (setting.X()) {
					return reader.GetHeaderValue() ?? "";
				}
			} else if (setting.a("LastTransactionControlNumber")) {
				if (setting.X()) {
					return reader.GetTrailerValue() ?? "";
				}
			} else {
				return base.GetSettingValue(setting);
			}
			return "";
		}

		private void ClearDelimiterOverrides() {
			delimitersOverridden = false;
			customDelimiters = null;
		}

		/// <summary>
		/// Returns the custom object itself when one exists, so changes made to the result stay.
		/// Otherwise it fills a new object with the defaults of the envelope class chosen by
		/// componentType 0 to 4. For any other type, such as 5, no defaults are written.
		/// </summary>
		private IEdiCompositeElement GetDelimiters() {
			if (customDelimiters != null) {
				return customDelimiters;
			}
			IEdiCompositeElement delimiters = new IEdiCompositeElement();
			if (componentType == 0) {
				EdiEnvelopeV0 envelope = new EdiEnvelopeV0();
				envelope.WriteDelimiterDefaults(delimiters);
			} else if (componentType == 1) {
				IEdiControlSyntax envelope = new IEdiControlSyntax();
				envelope.WriteDelimiterDefaults(delimiters);
			} else if (componentType == 2) {
				EdiEnvelopeV2 envelope = new EdiEnvelopeV2();
				envelope.WriteDelimiterDefaults(delimiters);
			} else if (componentType == 3) {
				EdiEnvelopeV3 envelope = new EdiEnvelopeV3();
				envelope.WriteDelimiterDefaults(delimiters);
			} else if (componentType == 4) {
				EdiEnvelopeV4 envelope = new EdiEnvelopeV4();
				envelope.WriteDelimiterDefaults(delimiters);
			}
			return delimiters;
		}

		/// <summary>
		/// Returns 0 when segment.m() is not positive. Otherwise it applies EdiStringUtil.e to the
		/// first field's label text. The result is the count that the group and transaction end
		/// reports receive.
		/// </summary>
		private int GetControlCount(EdiSegmentData segment) {
			if (segment.m() <= 0) {
				return 0;
			}
			FieldCursor field = segment.LQ(0);
			return EdiStringUtil.e(field.CurrentLabelText());
		}

		private void EnsureNotBusy() {
			if (busy) {
				throw new PgpException(1100, "Component is busy.");
			}
		}

		/// <summary>
		/// The whole string is fed between StartInterchange and EndInterchange, so the reader
		/// handles segment boundaries itself.
		/// </summary>
		private void ParseText(string text) {
			reader.StartInterchange();
			for (int i = 0; i < text.Length; i++) {
				reader.ProcessChar(text[i]);
			}
			reader.EndInterchange();
		}

		/// <summary>
		/// Decodes with Encoding.GetEncoding(encoding), which throws ArgumentException for an
		/// unknown name; that exception is not caught here. The StreamReader is never closed here,
		/// so the caller's stream stays open. Input is read in chunks of 10000 characters.
		/// </summary>
		private void ParseStream(ByteStream stream) {
			StreamReader streamReader = null;
			try {
				streamReader = new StreamReader((Stream)stream, System.Text.Encoding.GetEncoding(encoding));
				char[] buffer = new char[10000];
				int read;
				reader.StartInterchange();
				while ((read = streamReader.Read(buffer, 0, buffer.Length)) > 0) {
					for (int i = 0; i < read; i++) {
						reader.ProcessChar(buffer[i]);
					}
					St(0);
				}
				reader.EndInterchange();
			} catch (IOException ex) {
				// Only IOException is wrapped, with code 303.
				throw new PgpException(ex, 303, PgpException.o(ex));
			}
		}

		/// <summary>
		/// Opens the file through EdiHashLookup.y using the input encoding. The reader is closed in
		/// finally whether parsing succeeds or fails, and errors on close are ignored.
		/// </summary>
		private void ParseFile(string path) {
			TextReader textReader = null;
			try {
				textReader = EdiHashLookup.y(new FileByteStream(path), encoding);
				char[] buffer = new char[10000];
				int read;
				reader.StartInterchange();
				while ((read = textReader.Read(buffer, 0, buffer.Length)) > 0) {
					for (int i = 0; i < read; i++) {
						reader.ProcessChar(buffer[i]);
					}
				}
				reader.EndInterchange();
			} catch (IOException ex) {
				throw new PgpException(ex, 303, "Could not parse EDI file: " + PgpException.o(ex));
			} finally {
				if (textReader != null) {
					try {
						textReader.Close();
						textReader = null;
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Leftover segment text that is not whitespace fails with code 1014 first. Open levels are
		/// then checked from the innermost out. For example, openState 7 (nothing closed) reports
		/// the open transaction set, and openState 3 reports the open functional group.
		/// </summary>
		private void ValidateCompleted() {
			string remaining = reader.GetSegmentText().Trim();
			if (remaining.Length > 0) {
				throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
			}
			if ((openState & 4) != 0) {
				throw new PgpException(1015, "Invalid input: Document contains an open transaction set.");
			}
			if ((openState & 2) != 0) {
				throw new PgpException(1015, "Invalid input: Document contains an open functional group.");
			}
			if ((openState & 1) != 0) {
				throw new PgpException(1015, "Invalid input: Document contains an open interchange.");
			}
		}

		/// <summary>
		/// Sets up the reader and writer engines for this run. For EDI input the reader gets the
		/// EDI standard for componentType (0 to 1, 1 to 0, 5 to 7, 2 to 3, 3 to 4, 4 to 5) and the
		/// writer gets 6 or 2 according to outputFormat, keyed to the same standard number. Format
		/// 1 input reads with standard 2 and format 2 input with standard 6, and the writer then
		/// takes the EDI standard. A componentType outside 0 to 5 configures no engines.
		/// </summary>
		private void ConfigureEngines() {
			// The output encoding falls back to the input encoding when outputEncoding is empty.
			writer.SetEncodingName(outputEncoding.Length > 0 ? GetErrorLevel() : GetCommentStyle());
			((EdiSettings)writer).SetCommentsEnabled(GetCommentsEnabled());
			writer.SetControllingAgency(GetJsonComments());
			IEdiEnvelopeSyntax envelope;
			EdiXmlWriter xmlWriter;
			if (componentType == 0) {
				if (inputFormat == 0) {
					// SetEdiStandard(1) maps back to componentType 0, so the type stays stable.
					// The same holds for each pairing below.
					SetEdiStandard(1);
					if (outputFormat == 2) {
						writer.SetEdiStandard(6);
						envelope = (IEdiEnvelopeSyntax)((EdiSettings)writer).GetActiveEngine();
						envelope.w(1);
					} else if (outputFormat == 1) {
						writer.SetEdiStandard(2);
						xmlWriter = (EdiXmlWriter)((EdiSettings)writer).GetActiveEngine();
						xmlWriter.CreateHeaderWriter(1);
						xmlWriter.i(xmlNamespace);
						xmlWriter.SetWriteDelimiters(outputDelimitersAttr);
					}
				} else if (inputFormat == 1) {
					SetEdiStandard(2);
					writer.SetEdiStandard(1);
				} else if (inputFormat == 2) {
					SetEdiStandard(6);
					envelope = (IEdiEnvelopeSyntax)GetActiveEngine();
					envelope.w(1);
					writer.SetEdiStandard(1);
				}
			} else if (componentType == 1) {
				if (inputFormat == 0) {
					SetEdiStandard(0);
					if (outputFormat == 2) {
						writer.SetEdiStandard(6);
						envelope = (IEdiEnvelopeSyntax)((EdiSettings)writer).GetActiveEngine();
						envelope.w(0);
					} else if (outputFormat == 1) {
						writer.SetEdiStandard(2);
						xmlWriter = (EdiXmlWriter)((EdiSettings)writer).GetActiveEngine();
						xmlWriter.CreateHeaderWriter(0);
						xmlWriter.i(xmlNamespace);
						xmlWriter.SetWriteDelimiters(outputDelimitersAttr);
					}
				} else if (inputFormat == 1) {
					SetEdiStandard(2);
					writer.SetEdiStandard(0);
				} else if (inputFormat == 2) {
					SetEdiStandard(6);
					envelope = (IEdiEnvelopeSyntax)GetActiveEngine();
					envelope.w(0);
					writer.SetEdiStandard(0);
				}
			} else if (componentType == 5) {
				if (inputFormat == 0) {
					SetEdiStandard(7);
					if (outputFormat == 2) {
						writer.SetEdiStandard(6);
						envelope = (IEdiEnvelopeSyntax)((EdiSettings)writer).GetActiveEngine();
						envelope.w(7);
					} else if (outputFormat == 1) {
						writer.SetEdiStandard(2);
						xmlWriter = (EdiXmlWriter)((EdiSettings)writer).GetActiveEngine();
						xmlWriter.CreateHeaderWriter(7);
						xmlWriter.i(xmlNamespace);
						xmlWriter.SetWriteDelimiters(outputDelimitersAttr);
					}
				} else if (inputFormat == 1) {
					SetEdiStandard(2);
					writer.SetEdiStandard(7);
				} else if (inputFormat == 2) {
					SetEdiStandard(6);
					envelope = (IEdiEnvelopeSyntax)GetActiveEngine();
					envelope.w(7);
					writer.SetEdiStandard(7);
				}
			} else if (componentType == 2) {
				if (inputFormat == 0) {
					SetEdiStandard(3);
					if (outputFormat == 2) {
						writer.SetEdiStandard(6);
						envelope = (IEdiEnvelopeSyntax)((EdiSettings)writer).GetActiveEngine();
						envelope.w(3);
					} else if (outputFormat == 1) {
						writer.SetEdiStandard(2);
						xmlWriter = (EdiXmlWriter)((EdiSettings)writer).GetActiveEngine();
						xmlWriter.CreateHeaderWriter(3);
						xmlWriter.i(xmlNamespace);
						xmlWriter.SetWriteDelimiters(outputDelimitersAttr);
					}
				} else if (inputFormat == 1) {
					SetEdiStandard(2);
					writer.SetEdiStandard(3);
				} else if (inputFormat == 2) {
					SetEdiStandard(6);
					envelope = (IEdiEnvelopeSyntax)GetActiveEngine();
					envelope.w(3);
					writer.SetEdiStandard(3);
				}
			} else if (componentType == 3) {
				if (inputFormat == 0) {
					SetEdiStandard(4);
					if (outputFormat == 2) {
						writer.SetEdiStandard(6);
						envelope = (IEdiEnvelopeSyntax)((EdiSettings)writer).GetActiveEngine();
						envelope.w(4);
					} else if (outputFormat == 1) {
						writer.SetEdiStandard(2);
						xmlWriter = (EdiXmlWriter)((EdiSettings)writer).GetActiveEngine();
						xmlWriter.CreateHeaderWriter(4);
						xmlWriter.i(xmlNamespace);
						xmlWriter.SetWriteDelimiters(outputDelimitersAttr);
					}
				} else if (inputFormat == 1) {
					SetEdiStandard(2);
					writer.SetEdiStandard(4);
					// Only component types 3 and 4 also call CreateHeaderWriter on the reader's
					// XML engine for format 1 input.
					xmlWriter = (EdiXmlWriter)GetActiveEngine();
					xmlWriter.CreateHeaderWriter(4);
				} else if (inputFormat == 2) {
					SetEdiStandard(6);
					envelope = (IEdiEnvelopeSyntax)GetActiveEngine();
					envelope.w(4);
					writer.SetEdiStandard(4);
				}
			} else if (componentType == 4) {
				if (inputFormat == 0) {
					SetEdiStandard(5);
					if (outputFormat == 2) {
						writer.SetEdiStandard(6);
						envelope = (IEdiEnvelopeSyntax)((EdiSettings)writer).GetActiveEngine();
						envelope.w(5);
					} else if (outputFormat == 1) {
						writer.SetEdiStandard(2);
						xmlWriter = (EdiXmlWriter)((EdiSettings)writer).GetActiveEngine();
						xmlWriter.CreateHeaderWriter(5);
						xmlWriter.i(xmlNamespace);
						xmlWriter.SetWriteDelimiters(outputDelimitersAttr);
					}
				} else if (inputFormat == 1) {
					SetEdiStandard(2);
					writer.SetEdiStandard(5);
					xmlWriter = (EdiXmlWriter)GetActiveEngine();
					xmlWriter.CreateHeaderWriter(5);
				} else if (inputFormat == 2) {
					SetEdiStandard(6);
					envelope = (IEdiEnvelopeSyntax)GetActiveEngine();
					envelope.w(5);
					writer.SetEdiStandard(5);
				}
			}
			// Custom delimiters go to the writer as well as the reader engine, so input and output
			// share them.
			if (delimitersOverridden) {
				writer.SetEngineFormat(customDelimiters);
			}
			writer.SetLineEnding(lineEnding);
			writer.SetSyntaxOption(useSchemaId);
			writer.SetDiscardOutput(true);
			((EdiSettings)writer).SetErrorLevel(0);
			// The reader flags are copied from settings in this order: allowShortIsa,
			// isaDelimiter, crossFieldValidation, fieldDatatypeValidation.
			reader.SetNestingLevel(base.GetErrorLevel());
			reader.SetHasReleaseChar(allowShortIsa);
			reader.SetEscapeChars(isaDelimiter);
			reader.SetRetainSource(crossFieldValidation);
			reader.SetStrictMode(fieldDatatypeValidation);
		}

		/// <summary>
		/// Clears the reader, writer, open levels and loop stack, so state left by an earlier
		/// translation that threw does not carry into this one.
		/// </summary>
		private void PrepareTranslation() {
			reader.Reset();
			writer.Reset();
			writer.SetIncludeEmptyElements(base.GetJsonElementPrefix());
			writer.SetOutputFile(base.GetCacheJsonSchemas());
			busy = false;
			openState = 0;
			loopPath.Clear();
		}

		/// <summary>
		/// Renames only for EDI input. It does a linear search where the first matching source
		/// wins, and returns the name unchanged when nothing matches.
		/// </summary>
		private string MapName(string name) {
			if (inputFormat == 0) {
				int count = renameSources.Count;
				for (int i = 0; i < count; i++) {
					if (name.Equals(renameSources[i])) {
						return (string)renameTargets[i];
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Joins the entered loops and the name with "/". For example, loops ["L1","L2"] and name
		/// "SEG" give "L1/L2/SEG", and an empty stack returns "SEG".
		/// </summary>
		private string BuildLoopPath(string name) {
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
		/// Throws 1000 when the name check fails and 304 when the file exists and overwriting is
		/// off. Any exception from opening the file also becomes 304, with the path in the message.
		/// </summary>
		private ByteStream CreateOutputStream(string path) {
			if (EdiStringUtil.Q(path)) {
				throw new PgpException(1000, "The file name cannot be empty.");
			}
			if (!overwriteExisting && EdiStringUtil.QQ(path)) {
				throw new PgpException(304, "File exists and overwrite is set to false.");
			}
			ByteStream stream = null;
			try {
				stream = new FileOutputStream(path);
			} catch (Exception) {
				throw new PgpException(304, "Failed to create output stream for the file '" + path + "'.");
			}
			return stream;
		}

		private void BeginInterchange(EdiSegmentData segment) {
			IEdiSyntax writerEngine = ((EdiSettings)writer).GetActiveEngine();
			// When the reader saw a UNA and the writer wants one, the writer engine takes the
			// reader engine's delimiters. This is skipped while custom delimiters are in force,
			// because those were already given to the writer.
			if (reader.IsUnaSeen() && writer.GetIncludeUna()) {
				writer.SetIncludeUna(true);
				if (!delimitersOverridden) {
					IEdiSyntax engine = GetActiveEngine();
					writerEngine.qIp(engine.i());
				}
			}
			writer.StartInterchange("");
			// The interchange header's elements are written only when the writer engine's qFp()
			// holds.
			if (writerEngine.qFp()) {
				WriteElements(segment);
			}
		}

		private void FinishInterchange(EdiSegmentData segment) {
			// Clears the UNA flag so the next interchange must supply its own.
			if (reader.IsUnaSeen()) {
				reader.SetUnaSeen(false);
			}
			IEdiSyntax engine = GetActiveEngine();
			// Uses the engine's inner writer, if it has one, to decide whether the trailer is
			// accepted.
			IEdiSyntax target = engine.GetInnerWriter() != null ? engine.GetInnerWriter() : engine;
			// The interchange trailer is copied when the reader engine's qFb() holds and footers
			// are on with EDI input, or whenever the target accepts the segment.
			if ((engine.qFb() && includeFooters && inputFormat == 0) || target.qIt(segment)) {
				WriteSegment(segment, true);
			}
			writer.EndInterchange();
			writer.SetHeaderWritten(false);
		}

		private void BeginGroup(EdiSegmentData segment) {
			writer.GetActiveEngine();
			WriteElements(segment);
		}

		private void FinishGroup(EdiSegmentData segment) {
			IEdiSyntax engine = GetActiveEngine();
			IEdiSyntax target = engine.GetInnerWriter() != null ? engine.GetInnerWriter() : engine;
			// Unlike the interchange case, the group trailer needs only footers on with EDI input,
			// or the target accepting the segment.
			if ((includeFooters && inputFormat == 0) || target.qIt(segment)) {
				WriteSegment(segment, true);
			}
			writer.EndGroup();
		}

		private void BeginTransaction(EdiSegmentData segment) {
			IEdiSyntax engine = GetActiveEngine();
			IEdiSyntax writerEngine = ((EdiSettings)writer).GetActiveEngine();
			// The writer engine gets the document name before StartTransaction, and the key is
			// taken from the reader engine.
			string key = engine.GetNodeKey(segment);
			writerEngine.SetDocumentName(engine.GetDocumentName());
			writer.StartTransaction(key);
			if (writerEngine.qFW()) {
				WriteElements(segment);
			}
		}

		private void FinishTransaction(EdiSegmentData segment) {
			IEdiSyntax engine = GetActiveEngine();
			// The transaction trailer is copied only for EDI input with footers on and the
			// engine's qFn() holding. Here no inner writer is consulted.
			if (engine.qFn() && includeFooters && inputFormat == 0) {
				WriteSegment(segment, true);
			}
			writer.EndTransaction();
		}

		private void BeginLoop(string name) {
			writer.StartLoop(name);
		}

		private void FinishLoop() {
			writer.EndLoop();
		}

		private void WriteDataSegment(EdiSegmentData segment) {
			WriteSegment(segment, false);
		}

		private void WriteSegment(EdiSegmentData segment, bool isFooter) {
			if (segment.e() == null && segment.r() != null) {
				throw segment.r();
			}
			// For EDI input the path uses the original tag, and the writer may also receive the
			// renamed tag and the original one. For other input the path uses the renamed tag.
			string mapped = MapName(segment.u());
			if (mapped != null && P(mapped) == 0) {
				string path;
				if (inputFormat == 0) {
					path = BuildLoopPath(segment.u());
					if (j(mapped, segment.u()) == 0) {
						writer.WriteSegment(path, null, null, isFooter);
					} else {
						writer.WriteSegment(path, mapped, segment.u(), isFooter);
					}
				} else {
					path = BuildLoopPath(mapped);
					writer.WriteSegment(path, null, null, isFooter);
				}
				WriteElements(segment);
				// The segment is flushed after its elements, so each segment is written completely
				// before the next one starts.
				writer.FlushSegment();
			}
		}

		/// <summary>
		/// Any exception while writing an element is rethrown, so the translation stops instead
		/// of silently skipping the element.
		/// </summary>
		private void WriteElements(EdiSegmentData segment) {
			// Each field's name passes through MapName before the writer receives the field.
			int count = segment.m();
			for (int i = 0; i < count; i++) {
				try {
					FieldCursor field = segment.LQ(i);
					string name = MapName(field.GetValue());
					if (name != null && P(name) == 0) {
						writer.WriteSegmentElements(field, name);
					}
				} catch (Exception) {
					throw;
				}
			}
		}

		/// <summary>
		/// AppendField only checks whether the result is non-empty.
		/// </summary>
		private string GetNillableAttribute(EdiField field) {
			if (field.l() && field.m() > 0) {
				return "nillable=\"true\"";
			}
			return "";
		}

		/// <summary>
		/// Builds a sample XML document from the last schema in the component table and throws 1005
		/// when there is none. It indents two spaces per level and ends lines with CRLF.
		/// Placeholder runs are then swapped for values from the schema. Only exact placeholder
		/// strings are replaced; others stay as placeholders.
		/// </summary>
		private string GenerateXmlEdiTemplate() {
			EdiDocument document = GetComponentTable();
			HeaderCollection schemas = document.T();
			if (schemas.Count == 0) {
				throw new PgpException(1005, "No schema.");
			}
			EdiSchema schema = (EdiSchema)schemas[schemas.Count - 1];
			IEdiSyntax engine = GetActiveEngine();
			engine.SetValidationMode(expandQualifierValues);
			EdiSegmentDescriptor interchangeHeader = engine.FindChildNode(engine.Q());
			EdiSegmentDescriptor groupHeader = engine.FindChildNode(engine.u());
			StringBuilder sb = new StringBuilder();
			string indent = "  ";
			string newLine = "\r\n";
			sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			sb.Append(newLine);
			sb.Append("<Interchange Delimiters=\"Delimiters1\" xmlns=\"" + xmlNamespace + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
			sb.Append(newLine);
			// Interchange Meta is written only when meta output is on and the active engine's
			// qFp() holds.
			if (includeMetaInXmlEdi && engine.qFp()) {
				sb.Append(indent);
				sb.Append("<Meta>");
				sb.Append(newLine);
				AppendSegment(sb, indent + indent, indent, newLine, interchangeHeader, true);
				sb.Append(indent);
				sb.Append("</Meta>");
				sb.Append(newLine);
			}
			// The FunctionalGroup wrapper appears only when AlwaysOutputFunctionalGroup is set.
			// TransactionSet keeps the same double indent either way.
			if (alwaysOutputFunctionalGroup) {
				sb.Append(indent);
				sb.Append("<FunctionalGroup>");
				sb.Append(newLine);
				if (includeMetaInXmlEdi) {
					sb.Append(indent + indent);
					sb.Append("<Meta>");
					sb.Append(newLine);
					AppendSegment(sb, indent + indent + indent, indent, newLine, groupHeader, true);
					sb.Append(indent + indent);
					sb.Append("</Meta>");
					sb.Append(newLine);
				}
			}
			sb.Append(indent + indent);
			sb.Append("<TransactionSet>");
			sb.Append(newLine);
			AppendTransactionSet(sb, indent + indent + indent, indent, newLine, schema);
			sb.Append(indent + indent);
			sb.Append("</TransactionSet>");
			sb.Append(newLine);
			if (alwaysOutputFunctionalGroup) {
				sb.Append(indent);
				sb.Append("</FunctionalGroup>");
				sb.Append(newLine);
			}
			sb.Append("</Interchange>");
			// IndexOf greater than 0 is enough here because position 0 always holds the XML
			// declaration. The second branch covers elements named by ids such as _143.
			if (sb.ToString().IndexOf("ST01") > 0) {
				ReplaceAll(sb, "xxx</ST01>", schema.GetTag() + "</ST01>");
				ReplaceAll(sb, "xxxxXXXXX</ST02>", "0001</ST02>");
				ReplaceAll(sb, "xxxxXXXXX</SE02>", "0001</SE02>");
				ReplaceAll(sb, "xxxxx</ISA12>", schema.P() + "</ISA12>");
				ReplaceAll(sb, "xXXXXXXXXXXX</GS08>", schema.P() + "0</GS08>");
			} else if (sb.ToString().IndexOf("</_143>") > 0) {
				ReplaceAll(sb, "xxx</_143>", schema.GetTag() + "</_143>");
				ReplaceAll(sb, "xxxxXXXXX</_329>", "0001</_329>");
				ReplaceAll(sb, "xxxxx</ISA12>", schema.P() + "</ISA12>");
				ReplaceAll(sb, "xXXXXXXXXXXX</GS08>", schema.P() + "0</GS08>");
			}
			if (sb.ToString().IndexOf("UNH") > 0) {
				ReplaceAll(sb, "XXXXXXXXXXXXXX</UNH1>", "1</UNH1>");
				ReplaceAll(sb, "XXXXXXXXXXXXXX</UNT2>", "1</UNT2>");
				ReplaceAll(sb, "XXXXXX</UNH2.1>", schema.GetTag() + "</UNH2.1>");
				ReplaceAll(sb, "XXX</UNH2.2>", schema.P()[0] + "</UNH2.2>");
				ReplaceAll(sb, "XXX</UNH2.3>", ArrayUtilities.Vk(schema.P(), 1) + "</UNH2.3>");
			} else if (sb.ToString().IndexOf("</_0062>") > 0) {
				ReplaceAll(sb, "XXXXXXXXXXXXXX</_0062>", "1</_0062>");
				ReplaceAll(sb, "XXXXXX</_0065>", schema.GetTag() + "</_0065>");
				ReplaceAll(sb, "XXX</_0052>", schema.P()[0] + "</_0052>");
				ReplaceAll(sb, "XXX</_0054>", ArrayUtilities.Vk(schema.P(), 1) + "</_0054>");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Walks a comma-separated path of up to four indexes: field, repeat, occurrence, then
		/// component. Each level returns early when the path ends there. It returns null when there
		/// is no current segment, when there are zero or more than four parts, or when an index is
		/// out of range.
		/// </summary>
		private string GetFieldValue(string path) {
			EdiSegmentData segment = currentSegment;
			if (segment == null || segment.m() <= 0) {
				return null;
			}
			string[] parts = ArrayUtilities.N(path, ",", true);
			if (parts.Length == 0 || parts.Length > 4) {
				return null;
			}
			int index = ArrayUtilities.Si(parts[0]);
			if (index < 0 || index >= segment.m()) {
				return null;
			}
			FieldCursor field = segment.LQ(index);
			if (parts.Length == 1) {
				return field.CurrentLabelText();
			}
			index = ArrayUtilities.Si(parts[1]);
			// Repeat index 0 is accepted even when GetRepeatCount() is 0. SetCurrentRepeat changes
			// the field cursor's state before the later steps read from it.
			if (index < 0 || (index > 0 && index >= field.GetRepeatCount())) {
				return null;
			}
			field.SetCurrentRepeat(index);
			if (parts.Length == 2) {
				return field.CurrentLabelText();
			}
			index = ArrayUtilities.Si(parts[2]);
			if (index < 0 || index >= field.GetOccurrenceCount()) {
				return null;
			}
			EdiElement2 element = field.GetOccurrence(index);
			if (parts.Length == 3) {
				return element.GetName();
			}
			index = ArrayUtilities.Si(parts[3]);
			if (index < 0 || index >= element.GetCount()) {
				return null;
			}
			return element.GetComponentValue(index);
		}

		/// <summary>
		/// The schema's first child is the transaction header and is written as Meta elements. For
		/// each later child, a level-3 node with children is replaced by its first child, level 2
		/// becomes a loop, level 1 a segment, and any other level is skipped.
		/// </summary>
		private void AppendTransactionSet(StringBuilder sb, string indent, string step, string newLine, EdiSchema schema) {
			sb.Append(indent);
			sb.Append("<" + EdiXmlWriter.BuildRecordName(schema) + " " + TypeAttribute("TransactionSet") + ">");
			sb.Append(newLine);
			EdiSegmentDescriptor header = (EdiSegmentDescriptor)schema.GetChild(0);
			sb.Append(indent + step);
			sb.Append("<Meta>");
			sb.Append(newLine);
			AppendSegment(sb, indent + step + step, step, newLine, header, true);
			sb.Append(indent + step);
			sb.Append("</Meta>");
			sb.Append(newLine);
			for (int i = 1; i < schema.GetChildCount(); i++) {
				SchemaNode node = schema.GetChild(i);
				if (node.GetLevel() == 3 && node.GetChildCount() > 0) {
					node = node.GetChild(0);
				}
				if (node.GetLevel() == 2) {
					AppendLoop(sb, indent + step, step, newLine, (LoopNode)node);
				} else if (node.GetLevel() == 1) {
					AppendSegment(sb, indent + step, step, newLine, (EdiSegmentDescriptor)node, false);
				}
			}
			sb.Append(indent);
			sb.Append("</" + EdiXmlWriter.BuildRecordName(schema) + ">");
			sb.Append(newLine);
		}

		private void AppendLoop(StringBuilder sb, string indent, string step, string newLine, LoopNode loop) {
			// A loop that IsVisited() does not report is skipped together with its whole subtree.
			if (!loop.IsVisited()) {
				return;
			}
			sb.Append(indent);
			sb.Append("<" + loop.GetName() + " " + TypeAttribute("Loop") + ">");
			sb.Append(newLine);
			for (int i = 0; i < loop.GetChildCount(); i++) {
				SchemaNode node = loop.GetChild(i);
				if (node.GetLevel() == 3 && node.GetChildCount() > 0) {
					node = node.GetChild(0);
				}
				if (node.GetLevel() == 2) {
					AppendLoop(sb, indent + step, step, newLine, (LoopNode)node);
				} else if (node.GetLevel() == 1) {
					AppendSegment(sb, indent + step, step, newLine, (EdiSegmentDescriptor)node, false);
				}
			}
			sb.Append(indent);
			sb.Append("</" + loop.GetName() + ">");
			sb.Append(newLine);
		}

		private void AppendSegment(StringBuilder sb, string indent, string step, string newLine, EdiSegmentDescriptor segment, bool elementsOnly) {
			// When footers are excluded, segments for which the active engine's f() holds for
			// their name are left out.
			if (!includeFooters && GetActiveEngine().f(segment.GetName())) {
				return;
			}
			// With elementsOnly, no segment wrapper is written and children use the given indent;
			// the Meta blocks use this form.
			string childIndent = elementsOnly ? indent : indent + step;
			if (!elementsOnly) {
				sb.Append(indent);
				sb.Append("<" + segment.DescribeTag() + " " + TypeAttribute("Segment") + ">");
				sb.Append(newLine);
			}
			for (int i = 0; i < segment.P(); i++) {
				EdiNode child = segment.GetLoopChild(i);
				// qIp() 1 means a field and 2 a composite. Children with any other value are
				// skipped.
				if (child.qIp() == 1) {
					AppendField(sb, childIndent, step, newLine, (EdiField)child);
				} else if (child.qIp() == 2) {
					AppendComposite(sb, childIndent, step, newLine, (EdiCompositeNode)child);
				}
			}
			if (!elementsOnly) {
				sb.Append(indent);
				sb.Append("</" + segment.DescribeTag() + ">");
				sb.Append(newLine);
			}
		}

		private void AppendField(StringBuilder sb, string indent, string step, string newLine, EdiField field) {
			// Uses the schema id when UseSchemaId is on and the id passes P(), and the h() name
			// otherwise. The name then goes through MapName and EdiStringUtil.i. An empty result
			// drops the field.
			string name = EdiStringUtil.i(MapName(useSchemaId && P(field.v()) > 0 ? field.v() : field.h()));
			if (name.Length <= 0) {
				return;
			}
			string placeholder = BuildPlaceholder(field);
			bool nillable = includeNullAttr && GetNillableAttribute(field).Length > 0;
			string description = base.GetCommentStyle() == 0 ? " desc=\"\"" : "";
			sb.Append(indent);
			if (placeholder.Length > 0) {
				// xsi:nil="false" is added only when null attributes are on and the field counts
				// as nillable. A field with an empty placeholder becomes a self-closing element.
				sb.Append("<" + name + description + (nillable ? " xsi:nil=\"false\"" : "") + ">");
				sb.Append(placeholder);
				sb.Append("</" + name + ">");
			} else {
				sb.Append("<" + name + description + "/>");
			}
			sb.Append(newLine);
		}

		private void AppendComposite(StringBuilder sb, string indent, string step, string newLine, EdiCompositeNode composite) {
			string name = EdiStringUtil.i(MapName(useSchemaId && P(composite.v()) > 0 ? composite.v() : composite.h()));
			if (name.Length <= 0) {
				return;
			}
			sb.Append(indent);
			sb.Append("<" + name + " " + TypeAttribute("Composite") + (base.GetCommentStyle() == 0 ? " desc=\"\"" : "") + ">");
			sb.Append(newLine);
			for (int i = 0; i < composite.m(); i++) {
				EdiNode child = composite.c(i);
				// Children for which B() holds are written recursively as composites, one step
				// deeper.
				if (child.B()) {
					AppendComposite(sb, indent + step, step, newLine, (EdiCompositeNode)child);
				} else {
					AppendField(sb, indent + step, step, newLine, (EdiField)child);
				}
			}
			sb.Append(indent);
			sb.Append("</" + name + ">");
			sb.Append(newLine);
		}

		/// <summary>
		/// For example, "Loop" gives type="Loop".
		/// </summary>
		private string TypeAttribute(string type) {
			return "type=\"" + type + "\"";
		}

		/// <summary>
		/// Writes m() lowercase x's, then uppercase X's up to qIb(). For example, m 2 and qIb 5
		/// give "xxXXX". A gap of 128 or more is shortened: m 1 and qIb 200 give "x" followed by 16
		/// X's, "....(199)". When qIb is below m, no X is added.
		/// </summary>
		private string BuildPlaceholder(EdiField field) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < field.m(); i++) {
				sb.Append("x");
			}
			if (field.qIb() - field.m() < 128) {
				for (int i = field.m(); i < field.qIb(); i++) {
					sb.Append("X");
				}
			} else {
				sb.Append("XXXXXXXXXXXXXXXX....(").Append(field.qIb() - field.m()).Append(")");
			}
			if (expandQualifierValues && field.G()) {
				return "<Code>" + sb.ToString() + "</Code><Value/>";
			}
			return sb.ToString();
		}

		/// <summary>
		/// StringBuilder.Replace replaces every occurrence, not only the first.
		/// </summary>
		private static void ReplaceAll(StringBuilder sb, string oldValue, string newValue) {
			sb.Replace(oldValue, newValue);
		}

		/// <summary>
		/// Copies delimiters across formats: from an EDI reader engine (syntax version 1) to an XML
		/// (version 2) or version 6 writer engine, or from an XML or version 6 reader engine to an
		/// EDI writer engine. Other pairings copy nothing.
		/// </summary>
		public void OnInterchangeStart(EdiSegmentData segment) {
			currentSegment = segment;
			openState |= 1;
			IEdiSyntax writerEngine = ((EdiSettings)writer).GetActiveEngine();
			IEdiSyntax engine = GetActiveEngine();
			if (engine.GetSyntaxVersion() == 1) {
				EdiEnvelopeV0 envelope = (EdiEnvelopeV0)engine;
				if (writerEngine.GetSyntaxVersion() == 2) {
					EdiXmlWriter xmlWriter = (EdiXmlWriter)writerEngine;
					xmlWriter.SetUnaDelimiters(envelope.y());
				} else if (writerEngine.GetSyntaxVersion() == 6) {
					IEdiEnvelopeSyntax jsonEnvelope = (IEdiEnvelopeSyntax)writerEngine;
					jsonEnvelope.j(envelope.y());
				}
			} else if (writerEngine.GetSyntaxVersion() == 1) {
				EdiEnvelopeV0 envelope = (EdiEnvelopeV0)writerEngine;
				if (engine.GetSyntaxVersion() == 2) {
					EdiXmlWriter xmlWriter = (EdiXmlWriter)engine;
					envelope.a(xmlWriter.GetUnaDelimiters());
				} else if (engine.GetSyntaxVersion() == 6) {
					IEdiEnvelopeSyntax jsonEnvelope = (IEdiEnvelopeSyntax)engine;
					envelope.a(jsonEnvelope.P());
				}
			}
			string name = engine.GetNodeName(segment);
			ReportWarning(segment.w(), name, reader.GetSegmentText());
			BeginInterchange(segment);
		}

		public void OnInterchangeEnd(EdiSegmentData segment) {
			IEdiSyntax engine = GetActiveEngine();
			// A functional group that OnTransactionStart synthesized is still open here, so it is
			// reported and its closing tag written before the interchange closes.
			if (alwaysOutputFunctionalGroup && (openState & 2) != 0) {
				openState &= ~2;
				ReportTerminalError(engine.m(), "", 0, "");
				writer.WriteFunctionalGroupTag(false);
			}
			currentSegment = segment;
			openState &= ~1;
			string controlNumber = "";
			// A missing control number is reported as segment error 10 at position segment.m() +
			// 1, and processing continues with an empty value.
			try {
				controlNumber = engine.GetNodeAlias(segment);
			} catch (PgpException) {
				ReportSegmentError(10, "IX End Control Number is missing.", segment.l(), segment.w(), "000", "8", "1", segment.m() + 1, segment.gw(segment.m() + 1), segment.gX(segment.m() + 1));
			}
			ReportStatus(segment.w(), controlNumber, reader.GetSegmentText());
			FinishInterchange(segment);
		}

		public void OnGroupStart(EdiSegmentData segment) {
			currentSegment = segment;
			openState |= 2;
			IEdiSyntax engine = GetActiveEngine();
			string value = engine.GetNodeValue(segment);
			ReportNotice(segment.w(), value, reader.GetSegmentText());
			BeginGroup(segment);
		}

		public void OnGroupEnd(EdiSegmentData segment) {
			currentSegment = segment;
			openState &= ~2;
			IEdiSyntax engine = GetActiveEngine();
			string controlNumber = "";
			try {
				controlNumber = engine.GetNodeAlias(segment);
			} catch (PgpException) {
				ReportSegmentError(10, "GS End Control Number is missing.", segment.l(), segment.w(), "000", "8", "1", segment.m() + 1, segment.gw(segment.m() + 1), segment.gX(segment.m() + 1));
			}
			// The count comes from GetControlCount, which reads the trailer's first field.
			ReportTerminalError(segment.w(), controlNumber, GetControlCount(segment), reader.GetSegmentText());
			FinishGroup(segment);
		}

		public void OnTransactionStart(EdiSegmentData segment) {
			IEdiSyntax engine = GetActiveEngine();
			// With AlwaysOutputFunctionalGroup set and no group open, a group is opened here, so
			// the later interchange end can close it.
			if (alwaysOutputFunctionalGroup && (openState & 2) == 0) {
				openState |= 2;
				ReportNotice(engine.u(), "", "");
				writer.WriteFunctionalGroupTag(true);
			}
			currentSegment = segment;
			openState |= 4;
			// For UNH, the controlling agency is reset to empty, then taken from the fourth
			// occurrence of the second field when it is present.
			if ("UNH".Equals(segment.w())) {
				writer.SetControllingAgency("");
				if (segment.m() >= 2) {
					FieldCursor field = segment.LQ(1);
					if (field.GetOccurrenceCount() >= 4) {
						EdiElement2 element = field.GetOccurrence(3);
						writer.SetControllingAgency(element.GetName());
					}
				}
			}
			string text = engine.GetNodeText(segment);
			string key = engine.GetNodeKey(segment);
			ReportInfo(segment.w(), text, key, reader.GetSegmentText());
			BeginTransaction(segment);
		}

		public void OnTransactionEnd(EdiSegmentData segment) {
			currentSegment = segment;
			openState &= ~4;
			IEdiSyntax engine = GetActiveEngine();
			string controlNumber = "";
			try {
				controlNumber = engine.GetNodeAlias(segment);
			} catch (PgpException) {
				ReportSegmentError(10, "TX End Control Number is missing.", segment.l(), segment.w(), "000", "8", "1", segment.m() + 1, segment.gw(segment.m() + 1), segment.gX(segment.m() + 1));
			}
			ReportError(segment.w(), controlNumber, GetControlCount(segment), reader.GetSegmentText());
			FinishTransaction(segment);
		}

		/// <summary>
		/// The writer opens the loop before its name is pushed, and OnElementExit pops the same
		/// name, so the stack matches the nesting.
		/// </summary>
		public void OnElementEnter(string name) {
			ReportSegmentStart(name);
			BeginLoop(name);
			loopPath.Add(name);
		}

		public void OnElementExit() {
			ReportDocumentEnd();
			FinishLoop();
			loopPath.RemoveAt(loopPath.Count - 1);
		}

		public void OnDataElement(EdiSegmentData segment) {
			currentSegment = segment;
			ReportDetail(segment.w(), segment.u(), segment.G(), reader.GetSegmentText());
			WriteDataSegment(segment);
		}

		/// <summary>
		/// Empty text and empty segments are ignored.
		/// </summary>
		public void OnEmptyText(string text) {
		}

		public void OnEmptySegment(EdiSegmentData segment) {
		}

		/// <summary>
		/// When the schema is missing, the listener is told and the lookup is tried once more. The
		/// reader receives the result even if it is still null.
		/// </summary>
		public void ResolveSchema(IEdiSyntax syntax, string name) {
			EdiSchema schema = FindComponent(name);
			if (schema == null) {
				ReportSchemaIssue(name, GetEngineName());
				schema = FindComponent(name);
			}
			reader.SetSchema(schema);
		}

		/// <summary>
		/// Data goes to the output stream when one is set, and any write failure becomes code 1000.
		/// Otherwise it is converted with ArrayUtilities.Vc, using the writer's
		/// GetStrictValidation(), and added to outputBuffer.
		/// </summary>
		public void WriteOutput(byte[] data) {
			if (outputStream != null) {
				try {
					outputStream.LL(data);
				} catch (Exception) {
					throw new PgpException(1000, "Failed to write output data to output stream.");
				}
			} else {
				outputBuffer.w(ArrayUtilities.Vc(data, writer.GetStrictValidation()));
			}
		}

		/// <summary>
		/// This and the methods below forward to the listener and do nothing when the constructor
		/// received no IEdiErrorListener.
		/// </summary>
		public override void RaiseError(int code, string message) {
			if (errorListener != null) {
				errorListener.gJ(code, message);
			}
		}

		public virtual void ReportSchemaIssue(string name, string version) {
			if (errorListener != null) {
				errorListener.gY(name, version);
			}
		}

		/// <summary>
		/// The start and end offsets are not passed on to the listener.
		/// </summary>
		public override void HandleSegmentError(int code, string message, int line, string segmentName, string elementCode, string elementPosition, string componentPosition, int position, int start, int end) {
			if (errorListener != null) {
				errorListener.V(code, message, line, segmentName, elementCode, elementPosition, componentPosition, position);
			}
		}

		public virtual void RaiseElementError(int code, string message, int line, string segmentName, string elementPosition, string componentPosition, int position) {
			if (errorListener != null) {
				// Element errors are reported with the fixed element code "000".
				errorListener.V(code, message, line, segmentName, "000", elementPosition, componentPosition, position);
			}
		}

		public virtual void ReportWarning(string tag, string value, string text) {
			if (errorListener != null) {
				errorListener.UH(tag, value, text);
			}
		}

		public virtual void ReportNotice(string tag, string value, string text) {
			if (errorListener != null) {
				errorListener.Ut(tag, value, text);
			}
		}

		public virtual void ReportInfo(string tag, string value, string key, string text) {
			if (errorListener != null) {
				errorListener.Fx(tag, value, key, text);
			}
		}

		public virtual void ReportSegmentStart(string name) {
			if (errorListener != null) {
				errorListener.qFb(name);
			}
		}

		public virtual void ReportDocumentEnd() {
			if (errorListener != null) {
				errorListener.qFd();
			}
		}

		public virtual void ReportError(string tag, string value, int count, string text) {
			if (errorListener != null) {
				errorListener.Fd(tag, value, count, text);
			}
		}

		public virtual void ReportTerminalError(string tag, string value, int count, string text) {
			if (errorListener != null) {
				errorListener.FM(tag, value, count, text);
			}
		}

		public virtual void ReportStatus(string tag, string value, string text) {
			if (errorListener != null) {
				errorListener.UL(tag, value, text);
			}
		}

		public virtual void ReportDetail(string tag, string name, string value, string text) {
			if (errorListener != null) {
				errorListener.FS(tag, name, value, text);
			}
		}
	}
}
