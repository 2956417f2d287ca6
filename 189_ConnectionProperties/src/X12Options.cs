/*
 * Holds the EDI reader and writer settings and keeps an active dialect object in step with them.
 * SetStandard replaces the dialect according to a numeric standard and copies the current flags
 * into it, while the flag setters also push changes into the current dialect when the standard
 * matches. ReadSetting maps named properties onto these fields, falling back to the base class for
 * unknown names. As the IEdiSink used by SchemaComponent, ValidateAndWrite routes validation
 * errors by the strict validation level, and getSchemas renders the loaded loop definitions as
 * indented text.
 */
using System;
using System.Text;
namespace ConnectionProperties
{
	internal class X12Options : FtpSocketBase, IEdiSink
	{
		private int m_EdiStandard = 0;
		private int m_iRepetitionOptionIn = 0;
		/// <summary>
		/// Validation level read by ValidateAndWrite: 1 records errors, 2 throws, other values
		/// ignore them.
		/// </summary>
		private int m_iStrictSchemaValidationIn = 1;
		private string m_sLoopIdentifier = "Loop";
		private string m_sRootElementName = "";
		private string m_sSchemaVersion = "";
		private string m_sSchemaType = "";
		private string m_sSchemaDictionaryFile = "";
		private bool m_bIsISA11RepetitionCharacter = true;
		private bool m_bAllowSpaceCharAsComponentSeparator = true;
		private bool m_bCheckISAQualifiers = true;
		private bool m_bAllowNonStandard6DigitX12Date = false;
		private bool m_bWriteCommentsToJSON = true;
		private string m_sJSONElementPrefix = "";
		private int m_iUseXMLCommentsIn = 0;
		private EdiSchema m_Schema = new EdiSchema();

		/// <summary>
		/// Starts as an IsaRule built without arguments, so the flag fields reach it only through
		/// the individual setters or a later SetStandard.
		/// </summary>
		private EdiDialect m_EDIConfig = new IsaRule();

		public X12Options(object xmlConfigIn) : base(xmlConfigIn)
		{
			// delegate to superclass constructor
		}

		public string GetRuleName()
		{
			string retString = m_EDIConfig.GetCurrentName();
			return retString;
		}

		public int GetStandard()
		{
			int retVal = m_EdiStandard;
			return retVal;
		}

		/// <summary>
		/// Builds a fresh dialect on each call, so delimiters set earlier through SetCurrentSegment
		/// are not copied; standards 0, 1, 2 and 6 receive the stored strict flag, and 0, 2 and 6
		/// are also passed the repetition and space-separator flags (0 also the six-digit date
		/// flag, 6 also the JSON prefix and comment flag). A value with no case updates
		/// m_EdiStandard but keeps the previous dialect.
		/// </summary>
		public virtual void SetStandard(int edi)
		{
			m_EdiStandard = edi;
			switch (m_EdiStandard)
			{
				case 0:
					m_EDIConfig = new IsaRule(m_bIsISA11RepetitionCharacter);
					((IsaRule)m_EDIConfig).D(m_bAllowSpaceCharAsComponentSeparator);
					m_EDIConfig.SetStrict(m_bCheckISAQualifiers);
					((IsaRule)m_EDIConfig).F(m_bAllowNonStandard6DigitX12Date);

					break;
				case 7:
					m_EDIConfig = new X12Dialect();
					break;
				case 1:

					m_EDIConfig = new EdifactDialect();
					m_EDIConfig.SetStrict(m_bCheckISAQualifiers);
					break;

				case 2:
					m_EDIConfig = new GsRule(m_bIsISA11RepetitionCharacter);
					((GsRule)m_EDIConfig).V(m_bAllowSpaceCharAsComponentSeparator);
					m_EDIConfig.SetStrict(m_bCheckISAQualifiers);
					break;

				case 3:
					m_EDIConfig = new RepetitionRule();
					break;

				case 4:
					m_EDIConfig = new NullRule();
					break;
				case 5:
					m_EDIConfig = new Hl7SegmentParser();
                    break;

                case 6:
                    m_EDIConfig = new EdifactStandard();
                    ((EdifactStandard)m_EDIConfig).y(m_bIsISA11RepetitionCharacter);
                    ((EdifactStandard)m_EDIConfig).G(m_bAllowSpaceCharAsComponentSeparator);
                    ((EdifactStandard)m_EDIConfig).IsFourthTag(m_sJSONElementPrefix);
                    ((EdifactStandard)m_EDIConfig).V(m_bWriteCommentsToJSON);
                    m_EDIConfig.SetStrict(m_bCheckISAQualifiers);
                    break;
                }
		}

		public int GetDepth()
		{
			int retVal = m_iRepetitionOptionIn;
			return retVal;
		}

		public void SetDepth(int i)
		{
			m_iRepetitionOptionIn = i;
		}

		public int GetValidationLevel()
		{
			int retVal = m_iStrictSchemaValidationIn;
			return retVal;
		}

		public void SetValidationLevel(int i)
		{
			m_iStrictSchemaValidationIn = i;
		}

		public bool IsRepetitionSeparatorFlag()
		{
			bool retVal = m_bIsISA11RepetitionCharacter;
			return retVal;
		}

		public void SetRepetitionSeparatorFlag(bool b)
		{
			m_bIsISA11RepetitionCharacter = b;

			// The casts below rely on SetStandard having installed the matching dialect for
			// standards 0, 2 and 6; other standards only keep the field.
			if (m_EdiStandard == 0)
			{
				((IsaRule)m_EDIConfig).N(b);
			}
			if (m_EdiStandard == 2)
			{
				((GsRule)m_EDIConfig).p(b);
			}
			if (m_EdiStandard == 6)
			{
				((EdifactStandard)m_EDIConfig).y(b);
			}
		}

		public bool IsSpaceDelimiterAllowed()
		{
			bool retVal = m_bAllowSpaceCharAsComponentSeparator;
			return retVal;
		}

		public void SetSpaceDelimiterAllowed(bool b)
		{
			m_bAllowSpaceCharAsComponentSeparator = b;
			// Same pattern as the repetition flag: the field always changes, the dialect only for
			// standards 0, 2 and 6.
			if (m_EdiStandard == 0)
			{
				((IsaRule)m_EDIConfig).D(b);
			}
			if (m_EdiStandard == 2)
			{
				((GsRule)m_EDIConfig).V(b);
			}
			if (m_EdiStandard == 6)
			{
				((EdifactStandard)m_EDIConfig).G(b);
			}
		}

		public string GetJsonElementPrefix()
		{
			string retVal = m_sJSONElementPrefix;
			return retVal;
		}

		public void SetJsonElementPrefix(string s)
		{
			// Stored only; it reaches a dialect when SetStandard(6) runs next.
			m_sJSONElementPrefix = s;
		}

		public bool IsCheckingIsaQualifiers()
		{

			bool retVal = m_bCheckISAQualifiers;
			return retVal;
		}

		public virtual void SetCheckIsaQualifiers(bool b)
		{
			m_bCheckISAQualifiers = b;
			// Applies to any non-null dialect, including those that SetStandard leaves without a
			// strict setting, and skips the call when the value already matches.
			bool needsUpdate = m_EDIConfig != null && m_EDIConfig.IsStrict() != m_bCheckISAQualifiers;
			if (needsUpdate)
			{
				m_EDIConfig.SetStrict(m_bCheckISAQualifiers);
			}
		}

		public bool IsSixDigitDateAllowed()
		{
			return m_bAllowNonStandard6DigitX12Date;
		}

		public void SetSixDigitDateAllowed(bool b)
		{
			m_bAllowNonStandard6DigitX12Date = b;
			// Only the standard 0 dialect receives this flag; for other standards it is stored
			// until a later SetStandard(0).
			if (m_EdiStandard == 0 && m_EDIConfig != null)
			{
				((IsaRule)m_EDIConfig).F(m_bAllowNonStandard6DigitX12Date);
			}
		}

		public int GetUseXmlComments()
		{
			return m_iUseXMLCommentsIn;
		}

		public void SetUseXmlComments(int i)
		{
			m_iUseXMLCommentsIn = i;
		}

		public bool IsOutputCommentsAsJson()
		{
			return m_bWriteCommentsToJSON;
		}

		public void SetOutputCommentsAsJson(bool b)
		{
			// Like the JSON prefix, takes effect only at the next SetStandard(6).
			m_bWriteCommentsToJSON = b;
		}

		public EdiSchema GetSchemaRegistry()
		{
			EdiSchema retVal = m_Schema;
			return retVal;
		}

		public virtual void SetSchemaRegistry(EdiSchema schema)
		{
			m_Schema = schema;
		}

		protected internal DelimiterSet GetCurrentSegment()
		{
			DelimiterSet retVal = m_EDIConfig.GetDelimiters();
			return retVal;
		}

		protected internal void SetCurrentSegment(DelimiterSet parser)
		{
			m_EDIConfig.SetDelimiters(parser);
		}

		protected internal EdiDialect GetActiveRule()
		{
			EdiDialect retVal = m_EDIConfig;
			return retVal;
		}

		public virtual void SaveToString(string filename)
		{
			// Schema strings set through ReadSetting are passed to m_Schema only here, before the
			// final call with the repetition option, so they apply at the next save.
			m_Schema.D(m_sLoopIdentifier);
			m_Schema.N(m_sRootElementName);
			m_Schema.o(m_sSchemaVersion);
			m_Schema.G(m_sSchemaType);
			m_Schema.p(m_sSchemaDictionaryFile);
			m_Schema.G(filename, m_iRepetitionOptionIn);
		}

		public virtual void SaveToStream(ByteStream fo)
		{
			m_Schema.D(m_sLoopIdentifier);
			m_Schema.N(m_sRootElementName);
			m_Schema.o(m_sSchemaVersion);
			m_Schema.G(m_sSchemaType);
			m_Schema.p(m_sSchemaDictionaryFile);
			m_Schema.i(fo, m_iRepetitionOptionIn);
		}

		/// <summary>
		/// Each named property returns its current value as text when prop.l() is true and
		/// otherwise stores the value from prop.i(), prop.G() or prop.a(); names that match no
		/// branch, including printSchemas when prop.l() is false, fall through to the base class.
		/// </summary>
		protected internal override string ReadSetting(ChannelRequest prop)
		{
			string retVal = "";
			if (prop.u("XsdLoopIdentifier"))
			{
				if (prop.l())
				{
					retVal = m_sLoopIdentifier;
				}
				else
				{
					m_sLoopIdentifier = prop.i();
				}
			}
			else if (prop.u("XsdRootElement"))
			{
				if (prop.l())
				{
					retVal = m_sRootElementName;
				}
				else
				{
					m_sRootElementName = prop.i();
				}
			}

			else if (prop.u("ISA11IsRepetitionSeparator"))
			{
				if (prop.l())
				{
					retVal = "" + IsRepetitionSeparatorFlag();
				}
				else
				{
					SetRepetitionSeparatorFlag(prop.G());
				}
			}
			else if (prop.u("AllowSpaceCharAsComponentDelimiter"))
			{
				if (prop.l())
				{
					retVal = "" + IsSpaceDelimiterAllowed();
				}
				else
				{
					SetSpaceDelimiterAllowed(prop.G());
				}
			}

			else if (prop.u("CheckISAQualifiers"))
			{
				if (prop.l())
				{
					retVal = "" + IsCheckingIsaQualifiers();
				}
				else
				{
					SetCheckIsaQualifiers(prop.G());
				}
			}

			else if (prop.u("X12AllowGS6DigitsDate"))
			{
				if (prop.l())
				{
					retVal = "" + IsSixDigitDateAllowed();
				}
				else
				{
					SetSixDigitDateAllowed(prop.G());
				}
			}

			else if (prop.u("printSchemas") && prop.l())
			{
				retVal = getSchemas();
			}
			else if (prop.u("SchemaVersion"))
			{
				if (prop.l())
				{
					retVal = m_sSchemaVersion;
				}
				else
				{
					m_sSchemaVersion = prop.i();
				}
			}
			else if (prop.u("SchemaType"))
			{
				if (prop.l())
				{
					retVal = m_sSchemaType;
				}
				else
				{
					m_sSchemaType = prop.i();
				}
			}
			else if (prop.u("SchemaDictionaryFile"))
			{
				if (prop.l())
				{
					retVal = m_sSchemaDictionaryFile;
				}
				else
				{
					m_sSchemaDictionaryFile = prop.i();
				}

			}
			else if (prop.u("AddSchemaFilename") && !prop.l())
			{
				m_Schema.k(prop.i());
			}
			else if (prop.u("UseXMLComments"))
			{
				if (prop.l())
				{
					// A stored 2 reads back as "False" because only 1 maps to "True".
					retVal = GetUseXmlComments() == 1 ? "True" : "False";
				}
				else
				{
					// accept either string value or old integer value
					if (prop.i().Trim().Equals("" + 2))
					{
						// Text "2" after trimming is stored through prop.a(); any other text goes
						// through prop.G() and becomes 1 or 0.
						SetUseXmlComments(prop.a());
					}
					else
					{
						SetUseXmlComments(prop.G() ? 1 : 0);

					}
				}
			}
			else if (prop.u("OutputCommentsToJSON"))
			{
				if (prop.l())
				{
					retVal = "" + IsOutputCommentsAsJson();
				}
				else
				{
					SetOutputCommentsAsJson(prop.G());
				}
			}

			else if (prop.u("StrictSchemaValidation"))
			{
				if (prop.l())
				{
					// Reads back the number, so a level set as "Fail" returns "2".
					retVal = "" + GetValidationLevel();
				}
				else
				{
					setStrictSchemaValidationInFromText(prop.i());
				}
			}

			else if (prop.u("EDIStandard"))
			{
				if (prop.l())
				{
					retVal = "" + GetStandard();
				}
				else
				{
					SetStandard(prop.a());
				}
			}

			else if (prop.u("CacheJSONSchemas"))
			{
				if (prop.l())
				{
					retVal = "" + SchemaCache.d;
				}
				else
				{
					// SchemaCache.d is static, so this changes the setting for every instance; a
					// false value also calls SchemaCache.k().
					SchemaCache.d = prop.G();
					if (!prop.G())
					{
						SchemaCache.k();
					}
				}
			}
			else if (prop.u("ClearSchemaCache"))
			{
				// Runs whether prop.l() is true or false and returns an empty string.
				SchemaCache.k();
			}

			else if (prop.u("JSONElementPrefix"))
			{
				if (prop.l())
				{
					retVal = GetJsonElementPrefix() ?? "";
				}
				else
				{
					SetJsonElementPrefix(prop.i());

				}

			}

			else
			{
				retVal = base.ReadSetting(prop);
			}

			return retVal;
		}

		public void ValidateAndWrite(int p1, string p2, int p3, string p4, string p5, string p6, string p7, int p8, int p9, int p10)
		{
			// Called from SchemaComponent.addError; level 1 passes the error to WriteRecord, level
			// 2 throws EdiException 1099 with the message, and any other level drops it.
			if (GetValidationLevel() == 1)
			{
				WriteRecord(p1, p2, p3, p4, p5, p6, p7, p8, p9, p10);
			}
			else if (GetValidationLevel() == 2)
			{
				throw new EdiException(1099, p2);
			}
		}

		/// <summary>
		/// Empty here, so at level 1 errors are discarded unless a subclass overrides it.
		/// </summary>
		public virtual void WriteRecord(int p1, string p2, int p3, string p4, string p5, string p6, string p7, int p8, int p9, int p10)
		{
		}

		/// <summary>
		/// Separators are keyed on list position, so one is printed before any loop not at index 0,
		/// even when earlier entries were not loops; only EdiNode children are printed, two spaces
		/// deeper.
		/// </summary>
		private string getSchemas()
		{
			// print loop and elements with min/max occurs

			System.Text.StringBuilder retVal = new System.Text.StringBuilder();

			NodeList schemas = m_Schema.G();
			for (int i = 0; i < schemas.Count; i++)
			{
				object o = schemas[i];
				if (o is EdiLoop)
				{
					EdiLoop l = (EdiLoop)o;
					int j = 0; ;
					if (i > 0)
					{

						retVal.Append("\r\n------------------------------------------\r\n");
					}
					retVal.Append(l.GetName());
					retVal.Append("\r\n");
					j += 2; // indentation
					for (int k = 0; k < l.ChildCount(); k++)
					{
						object obj = l.GetChild(k);
						if (obj is EdiNode)
						{
							printXsdElement(j, (EdiNode)obj, retVal);
						}
					}
				}
			}

			string feedback = retVal.ToString();
			return feedback;
		}

		/// <summary>
		/// Prints one node indented by j spaces, then its EdiNode children two spaces deeper;
		/// example: loop L with element E (min 0, max 1) holding flagged child C gives lines "L", "
		/// E[0,1]" and "    C[NOT USED]".
		/// </summary>
		private void printXsdElement(int j, EdiNode e, System.Text.StringBuilder sb)
		{
			int i = 0;
			while (i < j)
			{
				sb.Append(" ");
				i++;
			}
			sb.Append(e.GetName());
			if (e.IsFlagged())
			{
				sb.Append("[NOT USED]");
			}
			else
			{
				sb.Append("[");
				sb.Append(e.GetMinOccurs());
				sb.Append(",");
				sb.Append(e.GetMaxOccurs());
				sb.Append("]");
			}

			sb.Append("\r\n");

			j += 2;
			for (i = 0; i < e.ChildCount(); i++)
			{
				object o = e.GetChild(i);
				if (o is EdiNode)
				{
					printXsdElement(j, (EdiNode)o, sb);
				}
			}
		}

		/// <summary>
		/// Example: "Fail" or "2" gives 2, "Warn" or "1" gives 1, anything else gives 0; the word
		/// checks go through StringUtil.Ai and the digit checks need an exact match.
		/// </summary>
		private void setStrictSchemaValidationInFromText(string s)
		{
			if (StringUtil.Ai(s, "Fail") || s.Equals("2"))
			{
				m_iStrictSchemaValidationIn = 2;
			}
			else if (StringUtil.Ai(s, "Warn") || s.Equals("1"))
			{
				m_iStrictSchemaValidationIn = 1;
			}
			else
			{
				m_iStrictSchemaValidationIn = 0;
			}
		}

		internal EdiLoop FindLoop(string loopName)
		{
			EdiLoop retVal = m_Schema.D(GetActiveRule(), loopName);
			return retVal;
		}

		/// <summary>
		/// Passes false, so an empty value throws.
		/// </summary>
		internal char ReadCharProperty(ChannelRequest param)
		{
			char retVal = ReadCharOrDefault(param, false);
			return retVal;
		}

		/// <summary>
		/// Example: "*" returns '*'; an empty value returns '\0' only when allowNullValue is true;
		/// any other length throws EdiException 0 naming the property.
		/// </summary>
		internal char ReadCharOrDefault(ChannelRequest param, bool allowNullValue)
		{
			string val = param.i();
			char retVal;
			if (val.Length == 1)
			{
				retVal = val[0];
			}
			else if (allowNullValue && val.Length == 0)
			{
				retVal = (char)'\x0000';
			}
			else
			{
				throw new EdiException(0, "Invalid value for property: " + param.N());
			}

			return retVal;
		}

	}
}
