/*
 * Holds EDI processing settings, picks an IEdiSyntax engine from the EDI standard number and keeps
 * that engine in step with the stored flags. GetSettingValue maps named configuration keys onto
 * these fields, either returning current values or applying new ones, and passes unknown keys to
 * the base class. Segment errors arrive through ErrorSink and are dropped, handed to
 * HandleSegmentError or thrown, depending on the error level. The component table receives the
 * schema settings before export and backs schema lookup and printing.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Data;
using System.Runtime.CompilerServices;



#pragma warning disable RCS1036

namespace Compression
{
	internal class EdiSettings : ChannelLifecycle, ErrorSink
	{
		private int ediStandard = 0;

		private int repeatCount = 0;

		/// <summary>
		/// At 0 segment errors are dropped, at 1 they are passed to HandleSegmentError and at 2
		/// they are thrown; ParseErrorLevel sets this value.
		/// </summary>
		private int errorLevel = 1;

		private string xsdLoopIdentifier = "Loop";

		private string xsdRootElement = "";

		private string schemaVersion = "";

		private string schemaType = "";

		private string schemaDictionaryFile = "";

		/// <summary>
		/// Exposed as GetIsaQualifierCheck and the ISA11IsRepetitionSeparator key, and passed to
		/// the engines for standards 0, 2 and 6.
		/// </summary>
		private bool repetitionSeparator = true;

		private bool allowSpaceComponentDelimiter = true;

		/// <summary>
		/// Exposed as GetCommentsEnabled and the CheckISAQualifiers key; this is the value handed
		/// to engine.SetValidationMode.
		/// </summary>
		private bool checkIsaQualifiers = true;

		private bool allowGs6DigitsDate = false;

		private bool outputCommentsToJson = true;

		private string jsonElementPrefix = "";

		private int commentStyle = 0;

		private EdiDocument componentTable = new EdiDocument();

		/// <summary>
		/// The initial engine is built with its default constructor, so the stored flags reach it
		/// only after SetEdiStandard or the individual setters run.
		/// </summary>
		private IEdiSyntax engine = new IEdiControlSyntax();

		public EdiSettings(object owner) : base(owner)
		{
		}

		public string GetEngineName()
		{
			string text = engine.GetDocumentName();
			return text;
		}

		public int GetEdiStandard()
		{
			int result = ediStandard;
			return result;
		}

		public virtual void SetEdiStandard(int standard)
		{
			ediStandard = standard;
			// Each known standard builds a new engine and replays the stored flags that engine
			// accepts, so flags set earlier survive a switch; standards 3, 4, 5 and 7 receive none
			// of them. An unknown number updates ediStandard but keeps the previous engine.
			switch (ediStandard)
			{
				case 0:
					engine = new IEdiControlSyntax(repetitionSeparator);
					((IEdiControlSyntax)(object)engine).s(allowSpaceComponentDelimiter);
					engine.SetValidationMode(checkIsaQualifiers);
					((IEdiControlSyntax)(object)engine).G(allowGs6DigitsDate);
					break;
				case 7:
					engine = new DxsSegmentWriter();
					break;
				case 1:
					engine = new EdiEnvelopeV0();
					engine.SetValidationMode(checkIsaQualifiers);
					break;
				case 2:
					engine = new EdiXmlWriter(repetitionSeparator);
					((EdiXmlWriter)(object)engine).SetIncludeSegmentNames(allowSpaceComponentDelimiter);
					engine.SetValidationMode(checkIsaQualifiers);
					break;
				case 3:
					engine = new EdiEnvelopeV2();
					break;
				case 4:
					engine = new EdiEnvelopeV3();
					break;
				case 5:
					engine = new EdiEnvelopeV4();
					break;
				case 6:
					engine = new IEdiEnvelopeSyntax();
					((IEdiEnvelopeSyntax)(object)engine).k(repetitionSeparator);
					((IEdiEnvelopeSyntax)(object)engine).P(allowSpaceComponentDelimiter);
					((IEdiEnvelopeSyntax)(object)engine).a(jsonElementPrefix);
					((IEdiEnvelopeSyntax)(object)engine).h(outputCommentsToJson);
					engine.SetValidationMode(checkIsaQualifiers);
					break;
				default:
					break;
			}
		}

		public int GetRepeatCount()
		{
			int result = repeatCount;
			return result;
		}

		public void SetRepeatCount(int value)
		{
			repeatCount = value;
		}

		public int GetErrorLevel()
		{
			int result = errorLevel;
			return result;
		}

		public void SetErrorLevel(int value)
		{
			errorLevel = value;
		}

		public bool GetIsaQualifierCheck()
		{
			bool result = repetitionSeparator;
			return result;
		}

		public void SetIsaQualifierCheck(bool value)
		{
			repetitionSeparator = value;
			// The casts below rely on SetEdiStandard having built the matching engine type for
			// standards 0, 2 and 6.
			if (ediStandard == 0)
			{
				IEdiControlSyntax controlSyntax = (IEdiControlSyntax)(object)engine;
				controlSyntax.a(value);
			}
			if (ediStandard == 2)
			{
				EdiXmlWriter xmlWriter = (EdiXmlWriter)(object)engine;
				xmlWriter.SetEmitEmptyValues(value);
			}
			if (ediStandard == 6)
			{
				IEdiEnvelopeSyntax envelopeSyntax = (IEdiEnvelopeSyntax)(object)engine;
				envelopeSyntax.k(value);
			}
		}

		public bool GetStrictValidation()
		{
			bool result = allowSpaceComponentDelimiter;
			return result;
		}

		public void SetStrictValidation(bool value)
		{
			allowSpaceComponentDelimiter = value;
			if (ediStandard == 0)
			{
				IEdiControlSyntax controlSyntax = (IEdiControlSyntax)(object)engine;
				controlSyntax.s(value);
			}
			if (ediStandard == 2)
			{
				EdiXmlWriter xmlWriter = (EdiXmlWriter)(object)engine;
				xmlWriter.SetIncludeSegmentNames(value);
			}
			if (ediStandard == 6)
			{
				IEdiEnvelopeSyntax envelopeSyntax = (IEdiEnvelopeSyntax)(object)engine;
				envelopeSyntax.P(value);
			}
		}

		public string GetJsonElementPrefix()
		{
			string result = jsonElementPrefix;
			return result;
		}

		public void SetJsonElementPrefix(string value)
		{
			jsonElementPrefix = value;
			if (ediStandard == 6)
			{
				((IEdiEnvelopeSyntax)(object)engine).a(value);
			}
		}

		public bool GetCommentsEnabled()
		{
			bool result = checkIsaQualifiers;
			return result;
		}

		public virtual void SetCommentsEnabled(bool value)
		{
			checkIsaQualifiers = value;
			// SetValidationMode is called only when engine.c() differs from the new flag.
			if (engine != null && engine.c() != checkIsaQualifiers)
			{
				engine.SetValidationMode(checkIsaQualifiers);
			}
		}

		public bool GetJsonComments()
		{
			bool result = allowGs6DigitsDate;
			return result;
		}

		public void SetJsonComments(bool value)
		{
			allowGs6DigitsDate = value;
			if (ediStandard == 0 && engine != null)
			{
				((IEdiControlSyntax)(object)engine).G(allowGs6DigitsDate);
			}
		}

		public int GetCommentStyle()
		{
			int result = commentStyle;
			return result;
		}

		public void SetCommentStyle(int value)
		{
			commentStyle = value;
		}

		public bool GetCacheJsonSchemas()
		{
			bool result = outputCommentsToJson;
			return result;
		}

		public void SetCacheJsonSchemas(bool value)
		{
			outputCommentsToJson = value;
			if (ediStandard == 6)
			{
				((IEdiEnvelopeSyntax)(object)engine).h(value);
			}
		}

		public EdiDocument GetComponentTable()
		{
			EdiDocument result = componentTable;
			return result;
		}

		public virtual void SetComponentTable(EdiDocument value)
		{
			componentTable = value;
		}

		protected internal IEdiCompositeElement GetEngineFormat()
		{
			IEdiCompositeElement result = engine.i();
			return result;
		}

		protected internal void SetEngineFormat(IEdiCompositeElement value)
		{
			// SetEdiStandard replaces the engine without passing this value on, so the format must
			// be set again after the standard changes.
			engine.qIp(value);
		}

		protected internal IEdiSyntax GetActiveEngine()
		{
			IEdiSyntax result = engine;
			return result;
		}

		public virtual void ExportSchemaFile(string fileName)
		{
			// Both exports first push the current schema settings into componentTable, so changes
			// made through GetSettingValue take effect at export time; repeatCount is passed with
			// the target.
			componentTable.a(xsdLoopIdentifier);
			componentTable.B(xsdRootElement);
			componentTable.y(schemaVersion);
			componentTable.s(schemaType);
			componentTable.G(schemaDictionaryFile);
			componentTable.i(fileName, repeatCount);
		}

		public virtual void ExportSchemaStream(ByteStream stream)
		{
			componentTable.a(xsdLoopIdentifier);
			componentTable.B(xsdRootElement);
			componentTable.y(schemaVersion);
			componentTable.s(schemaType);
			componentTable.G(schemaDictionaryFile);
			componentTable.X(stream, repeatCount);
		}

		protected internal override string GetSettingValue(ConfigReader reader)
		{
			// Each key follows one shape: when reader.X() is true the current value is returned as
			// text; otherwise a value from the reader is applied and "" is returned at the end.
			if (reader.a("XsdLoopIdentifier"))
			{
				if (reader.X())
				{
					return xsdLoopIdentifier;
				}
				xsdLoopIdentifier = reader.m();
			}
			else if (reader.a("XsdRootElement"))
			{
				if (reader.X())
				{
					return xsdRootElement;
				}
				xsdRootElement = reader.m();
			}
			else if (reader.a("ISA11IsRepetitionSeparator"))
			{
				if (reader.X())
				{
					return string.Concat((object)GetIsaQualifierCheck());
				}
				SetIsaQualifierCheck(reader.a());
			}
			else if (reader.a("AllowSpaceCharAsComponentDelimiter"))
			{
				if (reader.X())
				{
					return string.Concat((object)GetStrictValidation());
				}
				SetStrictValidation(reader.a());
			}
			else if (reader.a("CheckISAQualifiers"))
			{
				if (reader.X())
				{
					return string.Concat((object)GetCommentsEnabled());
				}
				SetCommentsEnabled(reader.a());
			}
			else if (reader.a("X12AllowGS6DigitsDate"))
			{
				if (reader.X())
				{
					return string.Concat((object)GetJsonComments());
				}
				SetJsonComments(reader.a());
			}
			else if (reader.a("printSchemas") && reader.X())
			{
				// printSchemas only answers when reader.X() is true. In the other case, and when
				// AddSchemaFilename is met with reader.X() true, no branch matches and the key
				// falls through to the base class.
				return PrintSchemas();
			}
			else if (reader.a("SchemaVersion"))
			{
				if (reader.X())
				{
					return schemaVersion;
				}
				schemaVersion = reader.m();
			}
			else if (reader.a("SchemaType"))
			{
				if (reader.X())
				{
					return schemaType;
				}
				schemaType = reader.m();
			}
			else if (reader.a("SchemaDictionaryFile"))
			{
				if (reader.X())
				{
					return schemaDictionaryFile;
				}
				schemaDictionaryFile = reader.m();
			}
			else if (reader.a("AddSchemaFilename") && !reader.X())
			{
				componentTable.ay(reader.m());
			}
			else if (reader.a("UseXMLComments"))
			{
				if (reader.X())
				{
					return (GetCommentStyle() == 1) ? "True" : "False";
				}
				// A value of "2" sets the style from reader.e(), and any other value is read as a
				// boolean that gives 1 or 0. Reading the key back reports "True" only for style 1,
				// so style 2 reads back as "False".
				if (reader.m().Trim().Equals("2"))
				{
					SetCommentStyle(reader.e());
				}
				else
				{
					SetCommentStyle(reader.a() ? 1 : 0);
				}
			}
			else if (reader.a("OutputCommentsToJSON"))
			{
				if (reader.X())
				{
					return string.Concat((object)GetCacheJsonSchemas());
				}
				SetCacheJsonSchemas(reader.a());
			}
			else if (reader.a("StrictSchemaValidation"))
			{
				if (reader.X())
				{
					return string.Concat((object)GetErrorLevel());
				}
				ParseErrorLevel(reader.m());
			}
			else if (reader.a("EDIStandard"))
			{
				if (reader.X())
				{
					return string.Concat((object)GetEdiStandard());
				}
				SetEdiStandard(reader.e());
			}
			else if (reader.a("CacheJSONSchemas"))
			{
				if (reader.X())
				{
					return string.Concat((object)EVH.J);
				}
				// Turning the cache off also calls EVH.w(), the same call that ClearSchemaCache
				// makes.
				EVH.J = reader.a();
				if (!reader.a())
				{
					EVH.w();
				}
			}
			else if (reader.a("ClearSchemaCache"))
			{
				// There is no reader.X() check, so this key acts the same whether it is read or
				// written.
				EVH.w();
			}
			else if (reader.a("JSONElementPrefix"))
			{
				if (reader.X())
				{
					return (GetJsonElementPrefix() ?? "");
				}
				SetJsonElementPrefix(reader.m());
			}
			else
			{
				return base.GetSettingValue(reader);
			}
			return "";
		}

		public void ReportSegmentError(int errorCode, string message, int segmentPosition, string segmentId, string loopId, string segmentErrorCode, string elementErrorCode, int elementPosition, int componentPosition, int repetition)
		{
			// Level 0 and any level other than 1 or 2 drop the error silently.
			if (GetErrorLevel() == 1)
			{
				HandleSegmentError(errorCode, message, segmentPosition, segmentId, loopId, segmentErrorCode, elementErrorCode, elementPosition, componentPosition, repetition);
			}
			else if (GetErrorLevel() == 2)
			{
				throw new PgpException(1099, message);
			}
		}

		/// <summary>
		/// Does nothing here; derived classes can override it to collect the errors reported at
		/// level 1.
		/// </summary>
		public virtual void HandleSegmentError(int errorCode, string message, int segmentPosition, string segmentId, string loopId, string segmentErrorCode, string elementErrorCode, int elementPosition, int componentPosition, int repetition)
		{
		}

		private string PrintSchemas()
		{
			StringBuilder stringBuilder = new StringBuilder();
			HeaderCollection schemas = componentTable.T();
			for (int i = 0; i < schemas.Count; i++)
			{
				object obj = schemas[i];
				if (!(obj is EdiSchema))
				{
					continue;
				}
				EdiSchema schema = (EdiSchema)obj;
				int indent = 0;
				if (i > 0)
				{
					stringBuilder.Append("\r\n------------------------------------------\r\n");
				}
				// Each schema prints as a heading line followed by its nodes, indented two more
				// spaces per depth, for example "  N1[0,5]".
				stringBuilder.Append(schema.B());
				stringBuilder.Append("\r\n");
				indent += 2;
				for (int j = 0; j < schema.j(); j++)
				{
					object child = schema.o(j);
					if (child is SchemaNode)
					{
						AppendSchemaNode(indent, (SchemaNode)child, stringBuilder);
					}
				}
			}
			string result = stringBuilder.ToString();
			return result;
		}

		private void AppendSchemaNode(int indent, SchemaNode node, StringBuilder builder)
		{
			for (int index = 0; index < indent; index++)
			{
				builder.Append(" ");
			}
			builder.Append(node.GetName());
			if (node.IsVisited())
			{
				// A node for which IsVisited is true prints "[NOT USED]" in place of its [min,max]
				// range.
				builder.Append("[NOT USED]");
			}
			else
			{
				builder.Append("[");
				builder.Append(node.GetMinOccurs());
				builder.Append(",");
				builder.Append(node.GetMaxOccurs());
				builder.Append("]");
			}
			builder.Append("\r\n");
			indent += 2;
			for (int i = 0; i < node.GetChildCount(); i++)
			{
				object child = node.GetChild(i);
				if (child is SchemaNode)
				{
					AppendSchemaNode(indent, (SchemaNode)child, builder);
				}
			}
		}

		private void ParseErrorLevel(string value)
		{
			// "2" gives 2 and "1" gives 1; other values give 2 or 1 when ArrayUtilities.VQ matches
			// them against "Fail" or "Warn", and 0 otherwise.
			if (ArrayUtilities.VQ(value, "Fail") || value.Equals("2"))
			{
				errorLevel = 2;
			}
			else if (ArrayUtilities.VQ(value, "Warn") || value.Equals("1"))
			{
				errorLevel = 1;
			}
			else
			{
				errorLevel = 0;
			}
		}

		internal EdiSchema FindComponent(string name)
		{
			// The lookup is made with the engine that SetEdiStandard currently has selected.
			EdiSchema result = componentTable.T(GetActiveEngine(), name);
			return result;
		}

		internal char ReadCharSetting(ConfigReader reader)
		{
			char result = ReadCharValue(reader, false);
			return result;
		}

		internal char ReadCharValue(ConfigReader reader, bool allowEmpty)
		{
			string text = reader.m();
			// Exactly one character is required. An empty string yields '\0' only when allowEmpty
			// is set, which ReadCharSetting never does; any other length throws PgpException 0
			// with reader.B() in the message.
			if (text.Length == 1)
			{
				return text[0];
			}
			if (allowEmpty && text.Length == 0)
			{
				return '\0';
			}
			throw new PgpException(0, "Invalid value for property: " + reader.B());
		}
	}
}
