/*
 * Describes the EDIFACT interchange envelope: UNB, UNG, UNH, UNT, UNE and UNZ. It keeps two full
 * sets of service segment definitions, for syntax version 3 and for 4 or higher, and chooses
 * between them by syntaxVersionNumber. ParseEnvelope handles either a UNA service string or a UNB
 * segment. A UNA string only loads delimiters and returns null, so it must come before the UNB
 * parse that uses them. Changing the lenient flag rebuilds all eight definitions, because
 * AddElement and AddComponent pass each new element to ValidationHelper.H in lenient mode. Output
 * builds the UNA string and the UNH message identifier composite.
 */
using System;
namespace QueryRewriting
{
	internal sealed class EdifactInterchange:EdiEnvelopeBase
	{
		public EdifactInterchange()
		{
			// The syntax version starts as "1", so syntax-3 definitions are used until ParseUnb or
			// a caller changes it.
			this.SetInterchangeVersion("1");
			controllingAgency = "UN";
			parser.U((IPayloadVisitor) null);
			this.InitSegmentTags();
			this.InitDefinitions();
		}
		
		public override void  ResetState()
		{
			this.SetInterchangeVersion("1");
			// The syntax version is reset before the base call. The base's SetLenient(false)
			// rebuilds the definitions only if lenient mode was on.
			base.ResetState();
			parser.U((IPayloadVisitor) null);
		}
		
		public override int GetMinElementCount()
		{
			int result = 1;
			return result;
		}
		
		/// <summary>
		/// This hides, rather than overrides, the base method, so calls through EdiEnvelopeBase
		/// still return SegmentTags[3], "UNT"; this one returns the syntax version string.
		/// </summary>
		public System.String GetMessageEnd()
		{
			System.String result = syntaxVersion;
			return result;
		}
		
		public void  SetInterchangeVersion(System.String o)
		{
			syntaxVersion = o;
			// "X" is forced to 4, which selects the syntax-4 definitions; any other value goes
			// through EdiStringHelper.V.
			if (o.Equals("X"))
			{
				syntaxVersionNumber = 4;
			}
			else
			{
				syntaxVersionNumber = EdiStringHelper.V(o);
			}
		}
		
		/// <summary>
		/// This hides the base bool IsLenient and returns the controlling agency. Inside this class
		/// the flag is read with base.IsLenient(), and WriteMessageHeader uses this method for UNH
		/// component 3.
		/// </summary>
		public System.String IsLenient()
		{
			System.String result = controllingAgency;
			return result;
		}
		
		public void  SetControllingAgency(System.String value)
		{
			controllingAgency = value;
		}
		
		protected internal override void  SetDelimiters(EdiDelimiters delimiters)
		{
			// A space decimal mark is turned into '\0' on the passed object itself before it is
			// copied in.
			ApplyDecimalMark(delimiters, delimiters.GetDecimalMark());
			base.SetDelimiters(delimiters);
		}
		
		public override void  SetLenient(bool value)
		{
			// The definitions are rebuilt only on an actual change, because lenient mode alters
			// how AddElement and AddComponent register elements.
			if (value != base.IsLenient())
			{
				base.SetLenient(value);
				this.InitDefinitions();
			}
		}
		
		public override void  SetDefaultDelimiters(EdiDelimiters info)
		{
			info.SetElementSeparator('+');
			info.SetSegmentTerminator('\'');
			info.SetComponentSeparator(':');
			info.SetDecimalMark('*');
			info.SetReleaseCharacter('?');
		}
		
		public override System.String GetControlReference(SegmentInstance segment)
		{
			// Index 4 is UNB5, the interchange control reference; ValidateControlNumber requires
			// it on UNB.
			System.String result = segment.GetValueAt(4);
			return result;
		}
		
		public override System.String GetTrailerValue(SegmentInstance segment)
		{
			// For UNG, index 4 is UNG5, the group reference number, which WriteGroupTrailer copies
			// into UNE.
			System.String result = segment.GetValueAt(4);
			return result;
		}
		
		public override System.String GetHeaderControlNumber(SegmentInstance segment)
		{
			// Element 0 of UNH; ValidateControlNumber requires it on message start segments.
			System.String result = segment.GetValueAt(0);
			return result;
		}
		
		public override System.String GetSenderId(SegmentInstance segment)
		{
			EdiElement index = segment.GetElement(1);
			System.String result;
			// When index.UH() is positive, the sender comes from component 0 of element 1;
			// otherwise it comes from the element as a whole.
			if (index.UH() > 0)
			{
				Component index_e = index.c(0);
				result = index_e.k();
			}
			else
			{
				result = index.k();
			}
			return result;
		}
		
		public override void  ClearState()
		{
			this.SetInterchangeVersion("1");
			controllingAgency = "UN";
			base.ClearState();
			// Syntax and agency return to "1" and "UN" before the base reset, then the shared
			// parser is cleared.
			parser.E();
		}
		
		public override void  ParseHeader(SegmentInstance segment)
		{
			if ("UNH".Equals(segment.GetTag()))
			{
				EdiElement index = segment.GetElement(1);
				int len = index.UH();
				// The k() values of components 1 and 2 of UNH element 1 are joined, so "D" and
				// "96A" give version "D96A". With too few components, the version is left
				// unchanged.
				if (len >= 2)
				{
					Component index_e = index.c(1);
					System.String comp = index_e.k();
					if (len >= 3)
					{
						index_e = index.c(2);
						comp += index_e.k();
					}
					SetVersion(comp);
				}
			}
		}
		
		private int syntaxVersionNumber;
		
		private System.String syntaxVersion;
		
		public override SegmentDefinition GetSegmentDefinition(System.String segment)
		{
			SegmentDefinition result;
			if ("UNB".Equals(segment))
			{
				// Syntax numbers below 4 choose the version-3 set. Tags other than these four,
				// including UNH and UNT, yield null.
				result = syntaxVersionNumber < 4?unbSyntax3:unbSyntax4;
			}
			else if ("UNG".Equals(segment))
			{
				result = syntaxVersionNumber < 4?ungSyntax3:ungSyntax4;
			}
			else if ("UNE".Equals(segment))
			{
				result = syntaxVersionNumber < 4?uneSyntax3:uneSyntax4;
			}
			else if ("UNZ".Equals(segment))
			{
				result = syntaxVersionNumber < 4?unzSyntax3:unzSyntax4;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		public override SegmentInstance ParseEnvelope(IntPair document, System.String str)
		{
			SegmentInstance result;
			// A UNA prefix only updates delimiters and yields null; anything else must be a UNB
			// segment.
			if (str.StartsWith("UNA", System.StringComparison.Ordinal))
			{
				result = ParseUna(document, str);
			}
			else
			{
				result = ParseUnb(document, str);
			}
			return result;
		}
		
		private System.String controllingAgency;
		
		public override System.String BuildServiceString()
		{
			EdiDelimiters info = this.GetDelimiters();
			// The layout is fixed, and ParseUnaString reads it back: "UNA", component, element,
			// '.', release character, decimal mark or space, then terminator if set. The defaults
			// give "UNA:+.?*'".
			System.String result = "UNA" + info.GetComponentSeparator() + info.GetElementSeparator() + '.' + info.GetReleaseCharacter() + GetDecimalMarkOrSpace(info);
			char sc = info.GetSegmentTerminator();
			if (sc != '\x0000')
			{
				result += sc;
			}
			return result;
		}
		
		public override void  WriteHeader(SegmentInstance segment)
		{
			segment.AttachDefinition(GetSegmentDefinition("UNB"));
		}
		
		public override void  WriteTrailer(SegmentInstance segment)
		{
			// Attaches the UNG definition for the current syntax version.
			segment.AttachDefinition(GetSegmentDefinition("UNG"));
		}
		
		public override void  WriteMessageHeader(EdiSegment message, System.String trans, SegmentInstance segment)
		{
			System.String anInt;
			if (message != null)
			{
				segment.AttachDefinition(message.E(0));
			}
			else
			{
				segment.SetTag("UNH");
			}
			// Element 1 gets the transaction code in component 0 and the controlling agency in
			// component 3. Components 1 and 2 are cut from the version with StringHelper2.Cg, only
			// when the version has at least 1 and 4 characters respectively.
			segment.SetComponentValue(1, 0, trans);
			anInt = GetVersion();
			if (!(anInt == null || anInt.Length < 1))
			{
				segment.SetComponentValue(1, 1, StringHelper2.Cg(anInt, 0, 1));
			}
			if (!(anInt == null || anInt.Length < 4))
			{
				segment.SetComponentValue(1, 2, StringHelper2.Cg(anInt, 1, 4));
			}
			segment.SetComponentValue(1, 3, this.IsLenient());
		}
		
		public override void  ValidateControlNumber(SegmentInstance segment)
		{
			if (IsInterchangeStart(segment.GetTag()))
			{
				// UNB and UNG both need their control reference at index 4; UNH needs index 0.
				if (!(segment.IsElementPresent(4)))
				{
					throw EdiStringHelper.R(segment.GetDisplayName(), "Control Number");
				}
			}
			else if (IsGroupStart(segment.GetTag()))
			{
				if (!(segment.IsElementPresent(4)))
				{
					throw EdiStringHelper.R(segment.GetDisplayName(), "Control Number");
				}
			}
			else if (IsMessageStart(segment.GetTag()))
			{
				if (!(segment.IsElementPresent(0)))
				{
					throw EdiStringHelper.R(segment.GetDisplayName(), "Control Number");
				}
			}
		}
		
		private SegmentInstance ParseUna(IntPair document, System.String str)
		{
			EdiDelimiters info = this.GetDelimiters();
			// The service string is parsed straight into the live delimiters. SetDelimiters then
			// applies the space-to-'\0' decimal mark rule. A space release character is kept
			// because clearBlankRelease is false.
			ParseUnaString(str, info, false);
			SetDelimiters(info);
			SegmentInstance result = null;
			return result;
		}

		private SegmentInstance ParseUnb(IntPair document, System.String str)
		{
			if (!(str.StartsWith("UNB", System.StringComparison.Ordinal)))
			{
				throw new PgpException(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
			}
			
			char componentSeparator = GetDelimiters().GetComponentSeparator();
			// The syntax version is the text at the offsets just after the first component
			// separator, such as the 3 in "UNB+UNOA:3". With no separator, IndexOf returns -1 and
			// offsets 0 and 1 are used.
			int splitOffset = str.IndexOf(componentSeparator);
			this.SetInterchangeVersion(StringHelper2.Cg(str, splitOffset + 1, splitOffset + 2));
			
			// The version must be set before this step, because GetSegmentDefinition picks the UNB
			// definition by it.
			parser.U();
			parser.H(this.GetDelimiters());
			parser.dsK(GetSegmentDefinition("UNB"));
			parser.c(document, str);
			parser.doM();
			SegmentInstance result = parser.W();
			return result;
		}
		
		/// <summary>
		/// Syntax 4 adds components to UNB1 through UNB3 and fixes the first component of UNB4 and
		/// UNG4 at exactly 8 characters, where the common definition allows 6. UNE and UNZ stay as
		/// in the common definition.
		/// </summary>
		private void  InitSyntax4Definition(System.String seg, SegmentDefinition desc)
		{
			InitCommonDefinition(seg, desc);
			CompositeDefinition eList;
			if (("UNB".Equals(seg)))
			{
				eList = desc.k(0);
				AddComponent(eList, 1, 1, 6, true, "Service code list directory version number");
				AddComponent(eList, 3, 1, 3, true, "Character encoding, coded");
				
				eList = desc.k(1);
				AddComponent(eList, 3, 1, 35, true, "Interchange sender internal identification");
				AddComponent(eList, 3, 1, 35, true, "Interchange sender internal sub-identification");
				
				eList = desc.k(2);
				AddComponent(eList, 3, 1, 35, true, "Interchange recipient internal identification");
				AddComponent(eList, 3, 1, 35, true, "Interchange recipient internal sub-identification");
				
				eList = desc.k(3);
				
				SimpleElementDefinition e = ((SimpleElementDefinition) eList.Y(0));
				
				e.SetMaxLength(8);
				e.SetMinLength(8);
			}
			else if (("UNG".Equals(seg)))
			{
				eList = desc.k(3);
				
				SimpleElementDefinition e = ((SimpleElementDefinition) eList.Y(0));
				
				e.SetMaxLength(8);
				e.SetMinLength(8);
			}
		}
		
		private void  InitSyntax3Definition(System.String seg, SegmentDefinition desc)
		{
			InitCommonDefinition(seg, desc);
			CompositeDefinition eList;
			if (("UNB".Equals(seg)))
			{
				// Syntax 3 adds a routing address component to the sender and recipient
				// composites.
				eList = desc.k(1);
				AddComponent(eList, 3, 1, 14, true, "Address for reverse routing");
				eList = desc.k(2);
				AddComponent(eList, 3, 1, 14, true, "Routing address");
			}
		}
		
		/// <summary>
		/// The k(i) lookups depend on the order of the U and AddElement calls: index 5 is UNB6 only
		/// because UNB5 was added just before it. Reordering these calls shifts those indexes.
		/// </summary>
		private void  InitCommonDefinition(System.String segment, SegmentDefinition messageDescription)
		{
			messageDescription.c(segment);
			messageDescription.S(segment);
			
			CompositeDefinition eList;
			if (("UNB".Equals(segment)))
			{
				messageDescription.U("UNB1", false, "SYNTAX IDENTIFIER");
				eList = messageDescription.k(0);
				AddComponent(eList, 1, 4, 4, false, "Syntax identifier");
				AddComponent(eList, 3, 1, 1, false, "Syntax version number");
				
				messageDescription.U("UNB2", false, "INTERCHANGE SENDER");
				eList = messageDescription.k(1);
				AddComponent(eList, 3, 1, 35, false, "Interchange sender identification");
				AddComponent(eList, 3, 1, 4, true, "Identification code qualifier");
				
				messageDescription.U("UNB3", false, "INTERCHANGE RECIPIENT");
				eList = messageDescription.k(2);
				AddComponent(eList, 3, 1, 35, false, "Interchange recipient identification");
				AddComponent(eList, 3, 1, 4, true, "Identification code qualifier");
				
				messageDescription.U("UNB4", false, "DATE AND TIME OF PREPARATION");
				eList = messageDescription.k(3);
				AddComponent(eList, 5, 6, 6, false, "Date");
				AddComponent(eList, 6, 4, 4, false, "Time");
				
				AddElement(messageDescription, "UNB5", 3, 1, 35, false, "Interchange control reference");
				
				messageDescription.U("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
				eList = messageDescription.k(5);
				AddComponent(eList, 3, 1, 14, true, "Recipient reference/password");
				AddComponent(eList, 3, 2, 2, true, "Recipient reference/password qualifier");
				AddElement(messageDescription, "UNB7", 3, 1, 14, true, "Application reference");
				AddElement(messageDescription, "UNB8", 3, 0, 1, true, "Processing priority code");
				AddElement(messageDescription, "UNB9", 4, 0, 1, true, "Acknowledgement request");
				AddElement(messageDescription, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
				AddElement(messageDescription, "UNB11", 4, 0, 1, true, "Test indicator");
			}
			else if (("UNG".Equals(segment)))
			{
				AddElement(messageDescription, "UNG1", 3, 1, 6, false, "Message group identification");
				
				messageDescription.U("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
				eList = messageDescription.k(1);
				AddComponent(eList, 3, 1, 35, false, "Application sender identification");
				AddComponent(eList, 3, 1, 4, true, "Identification code qualifier");
				
				messageDescription.U("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
				eList = messageDescription.k(2);
				AddComponent(eList, 3, 1, 35, false, "Application recipient identification");
				AddComponent(eList, 3, 1, 4, true, "Identification code qualifier");
				
				messageDescription.U("UNG4", false, "DATE AND TIME OF PREPARATION");
				eList = messageDescription.k(3);
				AddComponent(eList, 5, 6, 6, false, "Date");
				AddComponent(eList, 6, 4, 4, false, "Time");
				
				AddElement(messageDescription, "UNG5", 3, 1, 14, false, "Group reference number");
				AddElement(messageDescription, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
				
				messageDescription.U("UNG7", true, "MESSAGE VERSION");
				eList = messageDescription.k(6);
				AddComponent(eList, 3, 1, 3, false, "Message version number");
				AddComponent(eList, 3, 1, 3, false, "Message release number");
				AddComponent(eList, 3, 1, 6, true, "Association assigned code");
				
				AddElement(messageDescription, "UNG8", 3, 1, 14, true, "Application password");
			}
			else if (("UNE".Equals(segment)))
			{
				AddElement(messageDescription, "UNE1", 4, 1, 6, false, "Group control count");
				AddElement(messageDescription, "UNE2", 3, 1, 14, false, "Group reference number");
			}
			else if (("UNZ".Equals(segment)))
			{
				AddElement(messageDescription, "UNZ1", 4, 1, 6, false, "Interchange control count");
				AddElement(messageDescription, "UNZ2", 3, 1, 14, false, "Interchange control reference");
			}
		}
		
		private void  AddElement(SegmentDefinition desc, System.String xpath, int type, int minLength, int maxLength, bool optional, System.String name)
		{
			desc.U(xpath, type, minLength, maxLength, optional, name);
			
			// In lenient mode, the element just added, the last one by count, is passed to
			// ValidationHelper.H.
			if (base.IsLenient())
			{
				ValidationHelper.H(1, ((SimpleElementDefinition) desc.c(desc.N() - 1)), name);
			}
		}
		
		private void  AddComponent(CompositeDefinition desc, int intType, int minLength, int maxLength, bool optional, System.String name)
		{
			desc.W(intType, minLength, maxLength, optional, name);
			
			if (base.IsLenient())
			{
				ValidationHelper.H(1, ((SimpleElementDefinition) desc.Y(desc.S() - 1)), name);
			}
		}
		
		private void  InitSegmentTags()
		{
			EdifactInterchange enclosingInstance = this;
			// Same index order as DxsEnvelope, but with real group segments UNG and UNE.
			System.String[] t = new System.String[]{"UNB", "UNG", "UNH", "UNT", "UNE", "UNZ"};
			enclosingInstance.SegmentTags = t;
		}

		private void  InitDefinitions()
		{
			// All eight definitions are reset and rebuilt together; the constructor and SetLenient
			// both depend on this.
			unbSyntax3.U();
			ungSyntax3.U();
			uneSyntax3.U();
			unzSyntax3.U();
			unbSyntax4.U();
			ungSyntax4.U();
			uneSyntax4.U();
			unzSyntax4.U();
			this.InitSyntax3Definition("UNB", unbSyntax3);
			this.InitSyntax3Definition("UNG", ungSyntax3);
			this.InitSyntax3Definition("UNE", uneSyntax3);
			this.InitSyntax3Definition("UNZ", unzSyntax3);
			InitSyntax4Definition("UNB", unbSyntax4);
			InitSyntax4Definition("UNG", ungSyntax4);
			InitSyntax4Definition("UNE", uneSyntax4);
			InitSyntax4Definition("UNZ", unzSyntax4);
		}

		private static char GetDecimalMarkOrSpace(EdiDelimiters delimiters)
		{
			// An unset decimal mark is shown as a space in UNA, the reverse of ApplyDecimalMark.
			char result = (delimiters.GetDecimalMark() == '\x0000' ? ' ' : delimiters.GetDecimalMark());
			return result;
		}
		
		private static void  ApplyDecimalMark(EdiDelimiters delimiters, char dataElementSeparator)
		{
			if (dataElementSeparator != ' ')
			{
				delimiters.SetDecimalMark(dataElementSeparator);
			}
			else
			{
				delimiters.SetDecimalMark('\x0000');
			}
		}
		
		/// <summary>
		/// Reads fixed offsets: 3 component, 4 element, 5 skipped, 6 release, 7 decimal mark, and 8
		/// as the optional terminator. For example, "UNA:+.? '" gives ':', '+', '?', '\0' and '\''.
		/// A missing terminator or a CR or LF there becomes '\0', so line breaks end segments.
		/// Input shorter than 8 characters throws.
		/// </summary>
		public static void  ParseUnaString(System.String str, EdiDelimiters delimiters, bool clearBlankRelease)
		{
			int pos = 3;
			delimiters.SetComponentSeparator(str[pos++]);
			delimiters.SetElementSeparator(str[pos++]);
			pos++;
			delimiters.SetReleaseCharacter(str[pos++]);
			
			if (clearBlankRelease && delimiters.GetReleaseCharacter() == ' ')
			{
				delimiters.SetReleaseCharacter('\x0000');
			}
			ApplyDecimalMark(delimiters, str[pos++]);
			char c;
			if (str.Length > pos)
			{
				c = str[pos];
				if (c == '\r' || c == '\n')
				{
					c = '\x0000';
				}
			}
			else
			{
				c = '\x0000';
			}
			delimiters.SetSegmentTerminator(c);
		}
		
		private SegmentParser parser = new SegmentParser();
		
		private SegmentDefinition unbSyntax3 = new SegmentDefinition();
		
		private SegmentDefinition ungSyntax3 = new SegmentDefinition();
		
		private SegmentDefinition uneSyntax3 = new SegmentDefinition();
		
		private SegmentDefinition unzSyntax3 = new SegmentDefinition();
		
		private SegmentDefinition unbSyntax4 = new SegmentDefinition();
		
		private SegmentDefinition ungSyntax4 = new SegmentDefinition();
		
		private SegmentDefinition uneSyntax4 = new SegmentDefinition();
		
		private SegmentDefinition unzSyntax4 = new SegmentDefinition();
	}
}
