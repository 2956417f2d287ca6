/*
 * Parses and describes the header and trailer segments of HL7 batch files (FHS, BHS, MSH, TXE, BTS
 * and FTS) for the SyntaxBase framework. The constructor builds six segment definitions once, and
 * GetSegmentDescriptor and the Write* methods reuse those same instances. ParseSegment reads the
 * delimiters from each header's own text. It sends a rebuilt copy of the header through one shared
 * ParserBase, then installs those delimiters with SetDelimiters. The Read* and ValidateSegment
 * methods then take values from fixed element positions of the parsed segment. The only state that
 * carries over between segments is firstSegmentCode, and ResetState clears it.
 */
using System;
using System.Text;

namespace DataProvider
{
	/// <summary>
	/// Holds one definition object per supported segment code, and adds HL7-specific delimiter
	/// discovery on top of SyntaxBase.
	/// </summary>
	internal sealed class Hl7MessageParser : SyntaxBase
	{
		/// <summary>
		/// ParseSegment reuses this parser for every header, resetting it first, so parses must not
		/// overlap.
		/// </summary>
		private ParserBase parser = new ParserBase();
		private EdiNodeValue fileHeaderDefinition = new EdiNodeValue();
		private EdiNodeValue batchHeaderDefinition = new EdiNodeValue();
		private EdiNodeValue messageHeaderDefinition = new EdiNodeValue();
		private EdiNodeValue transactionEndDefinition = new EdiNodeValue();
		private EdiNodeValue batchTrailerDefinition = new EdiNodeValue();
		private EdiNodeValue fileTrailerDefinition = new EdiNodeValue();
		/// <summary>
		/// Holds the code of the first header seen since the last ResetState (for example "FHS"),
		/// and AllowsEmptyValues depends on it.
		/// </summary>
		private string firstSegmentCode = "";
		public Hl7MessageParser()
		{
			// Segment codes are set before the definitions are built; both run once for each
			// instance.
			this.InitSegmentCodes();
			this.InitDefinitions();
		}
		public override void Reinitialize()
		{
			base.Reinitialize();
			// Clears the internal parser's listener so that none stays attached after
			// reinitialisation.
			parser.SetListener(null);
		}
		public override int GetSyntaxVersion()
		{
			int version = 5;
			return version;
		}
		public override void InitDelimiters(DelimiterSet delimiters)
		{
			// These are the default HL7 delimiters; ParseSegment replaces all but the terminator
			// with the characters found in each header.
			delimiters.SetSegmentTerminator('\r');
			delimiters.SetElementSeparator('|');
			delimiters.SetComponentSeparator('^');
			delimiters.SetRepetitionSeparator('~');
			delimiters.SetReleaseCharacter('\\');
			delimiters.SetDecimalMark('&');
		}
		public override void ResetState()
		{
			base.ResetState();
			parser.ResetParser();
			// With the code empty again, the next parsed header becomes the new first segment.
			firstSegmentCode = "";
		}
		public override string ReadControlNumber(EdiLoop segment)
		{
			string text;
			// The count must exceed 10 for index 10 to exist; a shorter segment yields "" instead
			// of failing.
			if (segment.GetSegmentCount() > 10)
			{
				text = segment.GetValueAt(10);
			}
			else
			{
				text = "";
			}
			return text;
		}
		public override string ReadTrailerCount(EdiLoop segment)
		{
			string text;
			if (segment.GetSegmentCount() > 10)
			{
				text = segment.GetValueAt(10);
			}
			else
			{
				text = "";
			}
			return text;
		}
		public override string ReadReleaseCode(EdiLoop segment)
		{
			// Unlike the two readers above, this one has no count guard before reading index 9.
			string text = segment.GetValueAt(9);
			return text;
		}
		public override string ReadInterchangeField(EdiLoop segment)
		{
			string text = "";
			return text;
		}
		public override string ReadSegmentCode(EdiLoop segment)
		{
			// Index 8 is the ninth element after the segment code; with the MSH layout below, this
			// is MSH.9 Message Type.
			RepeatingFieldState field = segment.GetSegment(8);
			string text = "";
			if (field.GetGroupCount() > 0)
			{
				text = field.GetValueAt(0);
				if (field.GetGroupCount() > 1)
				{
					// The first two components are joined with an underscore, so components "ADT"
					// and "A01" give "ADT_A01"; any further components are ignored.
					text = text + "_" + field.GetValueAt(1);
				}
			}
			string result = text;
			return result;
		}
		public override void ValidateSegment(EdiLoop segment)
		{
			// Only MSH is checked; every other segment passes without change.
			if ("MSH".Equals(segment.GetName()))
			{
				// Index 11 (MSH.12 Version ID) must exist, so fewer than 12 elements is an error.
				if (segment.GetSegmentCount() < 12)
				{
					throw new ArchiveException(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
				}
				RepeatingFieldState field = segment.GetSegment(11);
				if (field.GetGroupCount() > 0)
				{
					// If the field has components, the first one becomes the version code;
					// otherwise the field's plain value is used.
					SetVersionCode(field.GetValueAt(0));
				}
				else
				{
					SetVersionCode(field.CurrentValue());
				}
			}
		}
		public override bool SupportsGroups()
		{
			bool result = true;
			return result;
		}
		public override bool AllowsEmptyValues()
		{
			// Empty values are allowed only when the input began with a file header, as recorded
			// by ParseSegment.
			bool result = "FHS".Equals(firstSegmentCode);
			return result;
		}
		public override bool AllowsNesting()
		{
			bool result = false;
			return result;
		}
		public override bool HasTrailingSegments(EdiLoop segment)
		{
			// True whenever the segment has at least one element.
			bool result = segment.GetSegmentCount() > 0;
			return result;
		}
		public override bool WritesDetailField()
		{
			bool result = false;
			return result;
		}
		protected internal override void SetDelimiters(DelimiterSet delimiters)
		{
			base.SetDelimiters(delimiters);
		}
		public override EdiLoop ParseSegment(Counter counter, string data)
		{
			// Only the three header codes are accepted here, and each of them carries its own
			// delimiters right after the code.
			if (!data.StartsWith("FHS", StringComparison.Ordinal) && !data.StartsWith("BHS", StringComparison.Ordinal) && !data.StartsWith("MSH", StringComparison.Ordinal))
			{
				throw new ArchiveException(1003, "Did not find MSH segment.");
			}
			// Ten characters are needed before reading indexes 3 to 7. For example, "MSH|^~\&|"
			// has the element separator at index 3 and the four encoding characters at 4 to 7.
			if (data.Length < 10)
			{
				throw new ArchiveException(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
			}
			DelimiterSet delimiters = new DelimiterSet();
			// A new DelimiterSet is filled for each header and installed only after parsing
			// succeeds, so a failed parse leaves the previous delimiters in place.
			delimiters.Sa(GetDelimiters());
			delimiters.SetSegmentTerminator('\r');
			delimiters.SetElementSeparator(data[3]);
			delimiters.SetComponentSeparator(data[4]);
			delimiters.SetRepetitionSeparator(data[5]);
			delimiters.SetReleaseCharacter(data[6]);
			delimiters.SetDecimalMark(data[7]);
			// The first three characters give the segment code that selects the definition below.
			string text = StringHelper.yN(data, 0, 3);
			// Only the first header since ResetState is recorded; later BHS or MSH headers do not
			// overwrite it.
			if (firstSegmentCode.Length <= 0)
			{
				firstSegmentCode = text;
			}
			parser.Reset();
			parser.SetSeparators(delimiters);
			// The code is always FHS, BHS or MSH here, so the descriptor lookup returns a
			// definition.
			parser.SetContext(GetSegmentDescriptor(text));
			// The code is followed by two element separators and then the input from index 8
			// onward. This makes the first two elements empty, so the delimiter characters are
			// never parsed as data. For "MSH|^~\&|APP" this gives "MSH||" followed by "|APP".
			text = string.Concat(new object[]
			{
				text,
				delimiters.GetElementSeparator(),
				delimiters.GetElementSeparator()
			});
			text += StringHelper.ss(data, 8);
			parser.ParseText(counter, text);
			// The segment has to be finished before it can be fetched as completed.
			parser.Finish();
			SetDelimiters(delimiters);
			EdiLoop segment = parser.GetCompletedSegment();
			RepeatingFieldState field = segment.GetSegment(0);
			// Element 0 (FHS.1, BHS.1 or MSH.1) is filled with the separator character itself.
			field.SetCurrentValue(delimiters.GetElementSeparator().ToString());
			field = segment.GetSegment(1);
			// Element 1 receives the four encoding characters in header order, for example "^~\&".
			string s = string.Concat(new object[]
			{
				delimiters.GetComponentSeparator(),
				delimiters.GetRepetitionSeparator(),
				delimiters.GetReleaseCharacter(),
				delimiters.GetDecimalMark()
			});
			field.SetCurrentValue(s);
			return segment;
		}
		public override EdiNodeValue GetSegmentDescriptor(string code)
		{
			EdiNodeValue result;
			// Any code other than the six supported ones returns null.
			if ("FHS".Equals(code))
			{
				result = fileHeaderDefinition;
			}
			else if ("BHS".Equals(code))
			{
				result = batchHeaderDefinition;
			}
			else if ("MSH".Equals(code))
			{
				result = messageHeaderDefinition;
			}
			else if ("TXE".Equals(code))
			{
				result = transactionEndDefinition;
			}
			else if ("BTS".Equals(code))
			{
				result = batchTrailerDefinition;
			}
			else if ("FTS".Equals(code))
			{
				result = fileTrailerDefinition;
			}
			else
			{
				result = null;
			}
			return result;
		}
		public override string BuildHeaderString()
		{
			string result = "";
			return result;
		}
		public override void WriteStartSegment(EdiLoop segment)
		{
			// Each Write* method reshapes or renames the given segment using one of the shared
			// definitions, one definition per method.
			segment.ResetWithDefinition(fileHeaderDefinition);
		}
		public override void WriteEndSegment(EdiLoop segment)
		{
			segment.ResetWithDefinition(batchHeaderDefinition);
		}
		public override void WriteSegmentHeader(EdiReader reader, string code, EdiLoop segment)
		{
			segment.ResetWithDefinition(messageHeaderDefinition);
			messageHeaderDefinition.F(reader);
		}
		public override void WriteSegmentBody(EdiReader reader, EdiLoop parentLoop, EdiLoop segment, int count)
		{
			segment.ResetWithDefinition(transactionEndDefinition);
		}
		public override void WriteClosingSegment(EdiLoop parentLoop, EdiLoop segment, int count)
		{
			segment.ApplyElementNames(batchTrailerDefinition);
		}
		public override void WriteEndingSegment(EdiLoop parentLoop, EdiLoop segment, int count)
		{
			segment.ApplyElementNames(fileTrailerDefinition);
		}
		/// <summary>
		/// No control-number check is done for this syntax.
		/// </summary>
		public override void ValidateControlNumber(EdiLoop segment)
		{
		}
		private void AddSimpleElement(EdiNodeValue definition, string name, int type, int minLength, int maxLength, bool optional, string description)
		{
			// Adds a simple element with its type, length range, optional flag and description.
			definition.s(name, type, minLength, maxLength, optional, description);
			if (IsLenient())
			{
				// Only in lenient mode is ValidationReporter also given the element, with level 0
				// here compared with level 1 for components.
				ValidationReporter.q(0, (SimpleNode)definition.E(definition.r() - 1), description);
			}
		}
		private void AddComponent(CompositeSchemaNode composite, int type, int minLength, int maxLength, bool optional, string description)
		{
			// Appends one named component to the composite. In lenient mode, the child at
			// GetValue() minus one is then passed to ValidationReporter.
			composite.AddNamedElement(type, minLength, maxLength, optional, description);
			if (IsLenient())
			{
				ValidationReporter.q(1, (SimpleNode)composite.GetChild(composite.GetValue() - 1), description);
			}
		}
		private void AddCompositeElement(EdiNodeValue definition, string name, bool optional, string description, string dataType)
		{
			// The composite element is added first, and its component list is then filled
			// according to dataType.
			definition.K(dataType, optional, description);
			CompositeSchemaNode composite = definition.j(definition.r() - 1);
			// Each known data type adds a fixed list of components in order, and the first
			// component is the only required one except in EI and XON. An unknown type adds no
			// components.
			if (EdiHelpers.AreEqual(dataType, "HD"))
			{
				AddComponent(composite, 3, 1, 20, false, "Namespace ID");
				AddComponent(composite, 3, 1, 199, true, "Universal ID");
				AddComponent(composite, 3, 1, 6, true, "Universal ID Type");
			}
			else if (EdiHelpers.AreEqual(dataType, "TS"))
			{
				AddComponent(composite, 6, 1, 24, false, "Time");
				AddComponent(composite, 1, 1, 1, true, "Degree Of Precision");
			}
			else if (EdiHelpers.AreEqual(dataType, "MSG"))
			{
				AddComponent(composite, 1, 1, 3, false, "Message Code");
				// The trigger event may be empty (minimum length 0), unlike the message code.
				AddComponent(composite, 1, 0, 3, false, "Trigger Event");
				AddComponent(composite, 1, 1, 7, true, "Message Structure");
			}
			else if (EdiHelpers.AreEqual(dataType, "PT"))
			{
				AddComponent(composite, 1, 1, 3, false, "Processing Id");
				AddComponent(composite, 1, 1, 3, true, "Processing Mode");
			}
			else if (EdiHelpers.AreEqual(dataType, "VID"))
			{
				AddComponent(composite, 1, 1, 8, false, "Version ID");
			}
			else if (EdiHelpers.AreEqual(dataType, "CWE"))
			{
				AddComponent(composite, 1, 1, 20, false, "Identifier");
				AddComponent(composite, 1, 1, 199, true, "Text");
				AddComponent(composite, 1, 1, 20, true, "Name Of Coding System");
				AddComponent(composite, 1, 1, 20, true, "Alternate Identifier");
				AddComponent(composite, 1, 1, 199, true, "Alternate Text");
				AddComponent(composite, 1, 1, 20, true, "Name Of Alternate Coding System\n");
			}
			else if (EdiHelpers.AreEqual(dataType, "EI"))
			{
				AddComponent(composite, 1, 1, 199, true, "Entity Identifier");
				AddComponent(composite, 1, 1, 20, true, "Namespace ID");
				AddComponent(composite, 1, 1, 199, true, "Universal ID");
				AddComponent(composite, 1, 1, 6, true, "Universal ID Type");
			}
			else if (EdiHelpers.AreEqual(dataType, "XON"))
			{
				AddComponent(composite, 1, 1, 50, true, "Organization Name");
			}
			// The element name is applied only after its components are added.
			composite.j(name);
		}
		private void InitSegmentCodes()
		{
			// These are the six segment codes this syntax recognises; they match the codes handled
			// by GetSegmentDescriptor and DefineSegment.
			this.segmentCodes = new string[]
			{
				"FHS",
				"BHS",
				"MSH",
				"TXE",
				"BTS",
				"FTS"
			};
		}
		private void InitDefinitions()
		{
			// Every definition gets this call before any of them is filled by DefineSegment.
			fileHeaderDefinition.U();
			batchHeaderDefinition.U();
			messageHeaderDefinition.U();
			transactionEndDefinition.U();
			batchTrailerDefinition.U();
			fileTrailerDefinition.U();
			this.DefineSegment("FHS", fileHeaderDefinition);
			this.DefineSegment("BHS", batchHeaderDefinition);
			this.DefineSegment("MSH", messageHeaderDefinition);
			this.DefineSegment("TXE", transactionEndDefinition);
			this.DefineSegment("BTS", batchTrailerDefinition);
			this.DefineSegment("FTS", fileTrailerDefinition);
		}
		private void DefineSegment(string code, EdiNodeValue definition)
		{
			definition.r(code);
			definition.U(code);
			// Each branch adds a complete element list and returns, so a code not listed here adds
			// no elements.
			if (EdiHelpers.AreEqual(code, "FHS"))
			{
				// FHS, BHS and MSH start with the same two elements: a one-character field
				// separator and exactly four encoding characters. This matches what ParseSegment
				// writes into elements 0 and 1.
				this.AddSimpleElement(definition, "FHS.1", 3, 1, 1, false, "File Field Separator");
				this.AddSimpleElement(definition, "FHS.2", 1, 4, 4, false, "File Encoding Characters");
				this.AddCompositeElement(definition, "FHS.3", true, "File Sending Application", "HD");
				this.AddCompositeElement(definition, "FHS.4", true, "File Sending Facility", "HD");
				this.AddCompositeElement(definition, "FHS.5", true, "File Receiving Application", "HD");
				this.AddCompositeElement(definition, "FHS.6", true, "File Receiving Facility", "HD");
				this.AddSimpleElement(definition, "FHS.7", 6, 1, 24, true, "File Creation Date/Time");
				this.AddSimpleElement(definition, "FHS.8", 1, 0, 40, true, "File Security");
				this.AddSimpleElement(definition, "FHS.9", 1, 0, 20, true, "File Name/ID");
				this.AddSimpleElement(definition, "FHS.10", 1, 0, 80, true, "File Header Comment");
				this.AddSimpleElement(definition, "FHS.11", 1, 0, 20, true, "File Control ID");
				this.AddSimpleElement(definition, "FHS.12", 1, 0, 20, true, "Reference File Control ID");
				this.AddCompositeElement(definition, "FHS.13", true, "File Sending Network Address", "HD");
				this.AddCompositeElement(definition, "FHS.14", true, "File Receiving Network Address", "HD");
				return;
			}
			if (EdiHelpers.AreEqual(code, "BHS"))
			{
				this.AddSimpleElement(definition, "BHS.1", 3, 1, 1, false, "Batch Field Separator");
				this.AddSimpleElement(definition, "BHS.2", 1, 4, 4, false, "Batch Encoding Characters");
				this.AddCompositeElement(definition, "BHS.3", true, "Batch Sending Application", "HD");
				this.AddCompositeElement(definition, "BHS.4", true, "Batch Sending Facility", "HD");
				this.AddCompositeElement(definition, "BHS.5", true, "Batch Receiving Application", "HD");
				this.AddCompositeElement(definition, "BHS.6", true, "Batch Receiving Facility", "HD");
				this.AddSimpleElement(definition, "BHS.7", 6, 1, 24, true, "Batch Creation Date/Time");
				this.AddSimpleElement(definition, "BHS.8", 1, 0, 40, true, "Batch Security");
				this.AddSimpleElement(definition, "BHS.9", 1, 0, 20, true, "Batch Name/ID");
				this.AddSimpleElement(definition, "BHS.10", 1, 0, 80, true, "Batch Header Comment");
				this.AddSimpleElement(definition, "BHS.11", 1, 0, 20, true, "Batch Control ID");
				this.AddSimpleElement(definition, "BHS.12", 1, 0, 20, true, "Reference Batch Control ID");
				this.AddCompositeElement(definition, "BHS.13", true, "Batch Sending Network Address", "HD");
				this.AddCompositeElement(definition, "BHS.14", true, "Batch Receiving Network Address", "HD");
				return;
			}
			if (EdiHelpers.AreEqual(code, "MSH"))
			{
				// The element order here sets the indexes used elsewhere: MSH.9 is at index 8,
				// which ReadSegmentCode uses, and MSH.12 is at index 11, which ValidateSegment
				// uses.
				this.AddSimpleElement(definition, "MSH.1", 3, 1, 1, false, "Field Separator");
				this.AddSimpleElement(definition, "MSH.2", 1, 4, 4, false, "Encoding Characters");
				this.AddCompositeElement(definition, "MSH.3", true, "Sending Application", "HD");
				this.AddCompositeElement(definition, "MSH.4", true, "Sending Facility", "HD");
				this.AddCompositeElement(definition, "MSH.5", true, "Receiving Application", "HD");
				this.AddCompositeElement(definition, "MSH.6", true, "Receiving Facility", "HD");
				this.AddCompositeElement(definition, "MSH.7", true, "Date/Time Of Message", "TS");
				this.AddSimpleElement(definition, "MSH.8", 3, 0, 40, true, "Security");
				this.AddCompositeElement(definition, "MSH.9", false, "Message Type", "MSG");
				this.AddSimpleElement(definition, "MSH.10", 3, 0, 20, false, "Message Control ID");
				this.AddCompositeElement(definition, "MSH.11", false, "Processing ID", "PT");
				this.AddCompositeElement(definition, "MSH.12", false, "Version ID", "VID");
				this.AddSimpleElement(definition, "MSH.13", 4, 0, 15, true, "Sequence Number");
				this.AddSimpleElement(definition, "MSH.14", 1, 0, 180, true, "Continuation Pointer");
				this.AddSimpleElement(definition, "MSH.15", 1, 0, 2, true, "Accept Acknowledgment Type");
				this.AddSimpleElement(definition, "MSH.16", 1, 0, 2, true, "Application Acknowledgment Type");
				this.AddSimpleElement(definition, "MSH.17", 1, 0, 2, true, "Country Code");
				this.AddSimpleElement(definition, "MSH.18", 1, 0, 6, true, "Character Set");
				this.AddCompositeElement(definition, "MSH.19", true, "Principal Language Of Message", "CWE");
				this.AddSimpleElement(definition, "MSH.20", 1, 3, 13, true, "Alternate Character Set Handling Scheme");
				this.AddCompositeElement(definition, "MSH.21", true, "Message Profile Identifier", "EI");
				this.AddCompositeElement(definition, "MSH.22", true, "Sending Responsible Organization", "XON");
				this.AddCompositeElement(definition, "MSH.23", true, "Receiving Responsible Organization", "XON");
				this.AddCompositeElement(definition, "MSH.24", true, "Sending Network Address", "HD");
				this.AddCompositeElement(definition, "MSH.25", true, "Receiving Network Address", "HD");
				this.AddCompositeElement(definition, "MSH.26", true, "Security Classification Tag", "CWE");
				this.AddCompositeElement(definition, "MSH.27", true, "Security Handling Instructions", "CWE");
				this.AddSimpleElement(definition, "MSH.28", 3, 1, 1, true, "Special Access Restriction Instructions");
				return;
			}
			if (EdiHelpers.AreEqual(code, "TXE"))
			{
				// Both TXE elements are added with an empty name and are required.
				this.AddSimpleElement(definition, "", 4, 1, 10, false, "Number of Included Segments");
				this.AddSimpleElement(definition, "", 4, 1, 5, false, "Number of Included Functional Groups");
				return;
			}
			if (EdiHelpers.AreEqual(code, "BTS"))
			{
				// All three BTS elements are required and have a minimum length of 1.
				this.AddSimpleElement(definition, "BTS.1", 4, 1, 10, false, "Batch Message Count");
				this.AddSimpleElement(definition, "BTS.2", 1, 1, 80, false, "Batch Comment");
				this.AddSimpleElement(definition, "BTS.3", 4, 1, 100, false, "Batch Totals");
				return;
			}
			if (EdiHelpers.AreEqual(code, "FTS"))
			{
				// Both FTS elements are required, the count being type 4 with up to 10 characters.
				this.AddSimpleElement(definition, "FTS.1", 4, 1, 10, false, "File Batch Count");
				this.AddSimpleElement(definition, "FTS.2", 1, 1, 80, false, "File Trailer Comment");
			}
		}
	}
}
