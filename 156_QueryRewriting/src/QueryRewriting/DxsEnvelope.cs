/*
 * Describes a DXS/DXE envelope for the EdiEnvelopeBase machinery. It has DXS as interchange start,
 * ST and SE as message start and end, DXE as interchange end, and empty group tags. The
 * constructor fills the tag table and builds the DXS and DXE segment definitions. ParseEnvelope
 * reads the element separator and segment terminator straight from the raw DXS text and runs it
 * through the shared parser. It then sets the version from the third element and stores the
 * delimiters. ParseHeader checks element lengths and the fixed DXS02 and DXS06 values. On output,
 * WriteInterchangeTrailer swaps the two values the base class writes into DXE.
 */
using System;
namespace QueryRewriting
{
	internal sealed class DxsEnvelope:EdiEnvelopeBase
	{
		public DxsEnvelope()
		{
			// The tag table must exist before any base accessor such as IsInterchangeStart or
			// WriteInterchangeTrailer indexes SegmentTags.
			InitSegmentTags();
			// C# runs field initializers before the base constructor, so dxsDefinition and
			// dxeDefinition already exist here. The base constructor's virtual
			// SetDefaultDelimiters call only touches its argument.
			this.InitDefinitions();
		}
		
		public override int GetMinElementCount()
		{
			int result = 7;
			return result;
		}
		
		/// <summary>
		/// The release character stays '\0', so EdiDelimiters.EncodeValue throws 1099 whenever a
		/// written value contains one of these delimiters.
		/// </summary>
		public override void  SetDefaultDelimiters(EdiDelimiters info)
		{
			info.SetElementSeparator('*');
			info.SetSegmentTerminator('~');
			info.SetComponentSeparator('>');
			info.SetDecimalMark('^');
			info.SetReleaseCharacter('\x0000');
		}
		
		public override void  ClearState()
		{
			base.ClearState();
			// The base call resets delimiters, version and the lenient flag; the parser shared
			// with ParseEnvelope is then cleared too.
			parser.E();
		}
		
		public override System.String GetControlReference(SegmentInstance segment)
		{
			// Index 3 is the fourth element, which InitDefinition declares as DXS04 Transmission
			// Control Number; ValidateControlNumber requires the same index on DXS.
			System.String result = segment.GetValueAt(3);
			return result;
		}
		
		public override System.String GetTrailerValue(SegmentInstance segment)
		{
			// With no group level, nothing is offered as a group trailer value.
			System.String result = "";
			return result;
		}
		
		public override System.String GetHeaderControlNumber(SegmentInstance segment)
		{
			// ValidateControlNumber demands this same index 1 on message start segments.
			System.String result = segment.GetValueAt(1);
			return result;
		}
		
		public override System.String GetSenderId(SegmentInstance segment)
		{
			System.String result = segment.GetValueAt(0);
			return result;
		}
		
		public override void  ParseHeader(SegmentInstance segment)
		{
			// Segments with any other tag pass through unchecked.
			if ("DXS".Equals(segment.GetTag()))
			{
				if (segment.GetElementCount() < 6)
				{
					throw new PgpException(1102, "Invalid segment: Missing elements in DXS or DXS too short.");
				}
				int i = 0;
				while (i < segment.GetElementCount())
				{
					EdiElement e = segment.GetElement(i);
					SimpleElementDefinition t = e.p() != null?((SimpleElementDefinition) e.p()):null;
					if (t != null)
					{
						System.String value = e.Y();
						// Only the maximum length is compared, though the message prints both
						// bounds. For example, "123456" in DXS04 (max 5) raises 1099.
						if (value.Length > t.GetMaxLength())
						{
							System.String msg = "Value for field " + t.O() + " has length (" + value.Length + ") outside of range [" + t.GetMinLength() + "," + t.GetMaxLength() + "].";
							throw new PgpException(1099, msg);
						}
					}
					i++;
				}
				// After the length pass, DXS02 must equal exactly "DX" and DXS06 exactly "P" or
				// "T"; the comparisons are case-sensitive.
				System.String s = segment.GetElement(1).Y();
				if (!(s.Equals("DX")))
				{
					throw new PgpException(1106, "DXS02 should be 'DX'.");
				}
				s = segment.GetElement(5).Y();
				if (!(s.Equals("P") || s.Equals("T")))
				{
					throw new PgpException(1107, "DXS06 should be 'P' or 'T'.");
				}
			}
		}
		
		public override bool IsVersionSupported()
		{
			System.String std = GetVersion();
			bool result;
			if (EdiStringHelper.p(std))
			{
				result = false;
			}
			else
			{
				int ver = EdiStringHelper.V(std);
				// The int EdiStringHelper.V yields must be at least 402: 401 is rejected, 402 and
				// above pass.
				result = ver >= 402;
			}
			return result;
		}
		
		/// <summary>
		/// The same parser instance serves every ParseEnvelope call and is cleared by ClearState.
		/// </summary>
		private SegmentParser parser = new SegmentParser();
		
		private SegmentDefinition dxsDefinition = new SegmentDefinition();
		
		private SegmentDefinition dxeDefinition = new SegmentDefinition();
		
		/// <summary>
		/// Delimiters come from the DXS text itself. For "DXS*...~", index 3 gives '*' as element
		/// separator and the last character gives '~' as terminator.
		/// </summary>
		public override SegmentInstance ParseEnvelope(IntPair document, System.String str)
		{
			if (!(str.StartsWith("DXS", System.StringComparison.Ordinal)))
			{
				throw new PgpException(1003, "Did not find DXS segment");
			}
			char elementSeparator = str[3];
			EdiDelimiters info = new EdiDelimiters();
			char segmentTerminator = str[str.Length - 1];
			// Copying the current delimiters first keeps the fields not set below, such as the
			// release and repetition characters.
			info.CopyFrom(GetDelimiters());
			info.SetElementSeparator(elementSeparator);
			info.SetSegmentTerminator(segmentTerminator);
			// Component separator and decimal mark are zeroed for this envelope, so the '>' and
			// '^' defaults do not apply after parsing.
			info.SetComponentSeparator('\x0000');
			info.SetDecimalMark('\x0000');
			SegmentDefinition segd = GetSegmentDefinition("DXS");
			// The parser is reset, given the delimiters and the DXS definition, fed the text, and
			// then run; W() yields the parsed segment, so this order is kept.
			parser.U();
			parser.H(info);
			parser.dsK(segd);
			parser.c(document, str);
			parser.doM();
			SegmentInstance segment = parser.W();
			if (segment.GetElementCount() >= 2)
			{
				System.String s = segment.GetElement(2).Y();
				// The version changes only when element 2 ends in "UCS". It is then rebuilt
				// through StringHelper2.Cg, with one more Cg step when what remains ends in "0";
				// otherwise the previous version stays.
				if (s.EndsWith("UCS", System.StringComparison.Ordinal))
				{
					s = StringHelper2.Cg(s, 0, s.Length - 3);
					if (s.EndsWith("0", System.StringComparison.Ordinal))
					{
						s = StringHelper2.Cg(s, 0, s.Length - 1);
					}
					SetVersion(s);
				}
			}
			// The delimiters found here replace the envelope's own, through a copy, for all later
			// work.
			SetDelimiters(info);
			SegmentInstance result = segment;
			return result;
		}
		
		/// <summary>
		/// Only DXS and DXE have definitions; every other tag, ST and SE included, yields null.
		/// </summary>
		public override SegmentDefinition GetSegmentDefinition(System.String segment)
		{
			SegmentDefinition result;
			if ("DXS".Equals(segment))
			{
				result = dxsDefinition;
			}
			else if ("DXE".Equals(segment))
			{
				result = dxeDefinition;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Nothing precedes DXS, so the service string is empty.
		/// </summary>
		public override System.String BuildServiceString()
		{
			System.String result = "";
			return result;
		}
		
		public override void  WriteHeader(SegmentInstance segment)
		{
			segment.AttachDefinition(GetSegmentDefinition("DXS"));
		}
		
		public override void  WriteTrailer(SegmentInstance segment)
		{
		}
		
		public override void  WriteInterchangeTrailer(SegmentInstance segment, SegmentInstance element, int position)
		{
			// The base fills element 0 with the position count and element 1 with the DXS control
			// reference. The swap puts the reference first, as DXE01, and the count second, as
			// DXE02. For example, position 3 and reference "00042" become "00042", "3".
			base.WriteInterchangeTrailer(segment, element, position);
			System.String temp = element.GetValueAt(0);
			element.SetElementValue(0, element.GetValueAt(1));
			element.SetElementValue(1, temp);
		}
		
		public override void  WriteMessageHeader(EdiSegment message, System.String trans, SegmentInstance segment)
		{
			// Uses the message's first definition when one is given; otherwise only the tag ST is
			// set. Element 0 then gets the transaction code.
			if (message != null)
			{
				segment.AttachDefinition(message.E(0));
			}
			else
			{
				segment.SetTag("ST");
			}
			segment.SetElementValue(0, trans);
		}
		
		public override void  ValidateControlNumber(SegmentInstance segment)
		{
			if (IsInterchangeStart(segment.GetTag()))
			{
				if (!(segment.IsElementPresent(3)))
				{
					throw EdiStringHelper.R(segment.GetDisplayName(), "Control Number");
				}
			}
			else if (IsMessageStart(segment.GetTag()))
			{
				if (!(segment.IsElementPresent(1)))
				{
					throw EdiStringHelper.R(segment.GetDisplayName(), "Control Number");
				}
			}
		}
		
		/// <summary>
		/// DXS gets six elements, of which only DXS05 and DXS06 are optional; DXE gets two required
		/// ones. The type codes are the ones WriteElement in EdiEnvelopeBase switches on.
		/// </summary>
		private void  InitDefinition(System.String x12_code, SegmentDefinition desc)
		{
			desc.c(x12_code);
			desc.S(x12_code);
			if (EdiStringHelper.S(x12_code, "DXS"))
			{
				AddElement(desc, "DXS01", 3, 1, 10, false, "Communications ID");
				AddElement(desc, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
				AddElement(desc, "DXS03", 3, 1, 12, false, "Version/Release/Industry Identifier Code");
				AddElement(desc, "DXS04", 0, 1, 5, false, "Transmission Control Number");
				AddElement(desc, "DXS05", 3, 1, 10, true, "Communications ID");
				AddElement(desc, "DXS06", 1, 1, 1, true, "Test Indicator");
			}
			else if (EdiStringHelper.S(x12_code, "DXE"))
			{
				AddElement(desc, "DXE01", 4, 1, 5, false, "Transmission Control Number");
				AddElement(desc, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
			}
		}
		
		private void  AddElement(SegmentDefinition desc, System.String xpath, int type, int minLength, int maxLength, bool optional, System.String name)
		{
			desc.U(xpath, type, minLength, maxLength, optional, name);
		}
		
		private void  InitSegmentTags()
		{
			DxsEnvelope enclosingInstance = this;
			// The order is the one EdiEnvelopeBase indexes: interchange start, group start,
			// message start, message end, group end, interchange end. The blank entries mean no
			// group segments.
			System.String[] t = new System.String[]{"DXS", "", "ST", "SE", "", "DXE"};
			enclosingInstance.SegmentTags = t;
		}

		private void  InitDefinitions()
		{
			// Each definition is reset with U() before InitDefinition adds its elements.
			dxsDefinition.U();
			dxeDefinition.U();
			InitDefinition("DXS", dxsDefinition);
			InitDefinition("DXE", dxeDefinition);
		}
	}
}
