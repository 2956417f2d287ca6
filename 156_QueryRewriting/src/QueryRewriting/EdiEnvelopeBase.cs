/*
 * Forms the abstract base for one EDI envelope standard. It keeps the six-entry SegmentTags table,
 * one live EdiDelimiters object, the version, the lenient flag and a vendor URL. Subclasses supply
 * delimiters, segment definitions, parsing and the indexes of control values. The base turns those
 * into tag checks and into interchange, group and message trailers that carry a count and a
 * control reference. The static WriteElement pads and escapes element values by their definition's
 * type code.
 */
using System;
namespace QueryRewriting
{
	internal abstract class EdiEnvelopeBase:Asn1Base
	{
		/// <summary>
		/// Subclasses must fill this in their constructor: interchange start, group start, message
		/// start, message end, group end, interchange end. Every Get…Start/End accessor indexes it
		/// directly.
		/// </summary>
		protected internal System.String[] SegmentTags;
		
		public abstract int GetMinElementCount();
		
		public EdiEnvelopeBase()
		{
			// This virtual call runs the subclass override before the subclass constructor body,
			// so overrides may only use their argument. The delimiters field is already created by
			// its initializer.
			this.SetDefaultDelimiters(delimiters);
			vendorUrl = "http://www.vendor.example";
			lenient = false;
		}
		
		/// <summary>
		/// Resets the same state as ClearState. SetLenient is virtual, so a subclass that rebuilds
		/// definitions on a flag change does so here too.
		/// </summary>
		public virtual void  ResetState()
		{
			this.SetDefaultDelimiters(delimiters);
			version = "";
			vendorUrl = "http://www.vendor.example";
			this.SetLenient(false);
		}
		
		public  System.String[] GetSegmentTags()
		{
			System.String[] result = SegmentTags;
			return result;
		}
		
		public virtual System.String GetVersion()
		{
			System.String result = version;
			return result;
		}
		
		protected internal virtual void  SetVersion(System.String value)
		{
			version = value;
		}
		
		public EdiDelimiters GetDelimiters()
		{
			// Returns the live instance, so changes a caller makes to it alter the envelope's
			// delimiters.
			EdiDelimiters result = delimiters;
			return result;
		}
		
		protected internal virtual void  SetDelimiters(EdiDelimiters o)
		{
			// Copies into the existing object, so references obtained from GetDelimiters stay
			// current.
			delimiters.CopyFrom(o);
		}
		
		public  System.String GetVendorUrl()
		{
			System.String result = this.vendorUrl;
			return result;
		}
		
		public  void  SetVendorUrl(System.String value)
		{
			this.vendorUrl = value;
		}
		
		public  bool IsLenient()
		{
			bool result = lenient;
			return result;
		}
		
		public virtual void  SetLenient(bool value)
		{
			lenient = value;
		}
		
		public  bool IsInterchangeStart(System.String tag)
		{
			bool result = EdiStringHelper.S(this.GetInterchangeStart(), tag);
			return result;
		}
		
		public  bool IsGroupStart(System.String tag)
		{
			bool result = EdiStringHelper.S(this.GetGroupStart(), tag);
			return result;
		}
		
		public  bool IsMessageStart(System.String tag)
		{
			bool result = EdiStringHelper.S(GetMessageStart(), tag);
			return result;
		}
		
		public  bool IsMessageEnd(System.String tag)
		{
			bool result = EdiStringHelper.S(this.GetMessageEnd(), tag);
			return result;
		}
		
		public  bool IsGroupEnd(System.String tag)
		{
			bool result = EdiStringHelper.S(this.GetGroupEnd(), tag);
			return result;
		}
		
		public  bool IsInterchangeEnd(System.String tag)
		{
			bool result = EdiStringHelper.S(GetInterchangeEnd(), tag);
			return result;
		}
		
		public  System.String GetInterchangeStart()
		{
			System.String result = SegmentTags[0];
			return result;
		}
		
		public  System.String GetGroupStart()
		{
			System.String result = SegmentTags[1];
			return result;
		}
		
		public  System.String GetMessageStart()
		{
			System.String result = SegmentTags[2];
			return result;
		}
		
		public  System.String GetMessageEnd()
		{
			System.String result = SegmentTags[3];
			return result;
		}
		
		public  System.String GetGroupEnd()
		{
			System.String result = SegmentTags[4];
			return result;
		}
		
		public  System.String GetInterchangeEnd()
		{
			System.String result = SegmentTags[5];
			return result;
		}
		
		private EdiDelimiters delimiters = new EdiDelimiters();
		
		private System.String version = "";
		
		private System.String vendorUrl;
		
		private bool lenient;
		
		public virtual void  ClearState()
		{
			this.SetDefaultDelimiters(delimiters);
			version = "";
			vendorUrl = "http://www.vendor.example";
			this.SetLenient(false);
		}
		
		public abstract void  SetDefaultDelimiters(EdiDelimiters info);
		
		public virtual System.String GetSegmentCode(SegmentInstance segment)
		{
			// Element 1 of the segment is taken as its code unless a subclass overrides this.
			System.String result = segment.GetValueAt(1);
			return result;
		}
		
		public virtual bool IsVersionSupported()
		{
			bool result = true;
			return result;
		}
		
		public virtual bool AllowsMultipleMessages()
		{
			bool result = true;
			return result;
		}
		
		public virtual bool AllowsEmptyMessage()
		{
			bool result = true;
			return result;
		}
		
		public virtual bool ValidatesTrailer()
		{
			bool result = true;
			return result;
		}
		
		public virtual bool CountsElements()
		{
			bool result = true;
			return result;
		}
		
		public virtual bool IsSegmentIgnored(SegmentInstance segment)
		{
			bool result = false;
			return result;
		}
		
		public virtual bool WritesControlCount()
		{
			bool result = true;
			return result;
		}
		
		public abstract System.String GetSenderId(SegmentInstance segment);
		
		public abstract System.String GetControlReference(SegmentInstance segment);
		
		public abstract System.String GetTrailerValue(SegmentInstance segment);
		
		public abstract System.String GetHeaderControlNumber(SegmentInstance segment);
		
		public abstract void  ParseHeader(SegmentInstance segment);
		
		public abstract SegmentInstance ParseEnvelope(IntPair document, System.String str);
		
		public abstract SegmentDefinition GetSegmentDefinition(System.String segment);
		
		public abstract System.String BuildServiceString();
		
		public abstract void  WriteHeader(SegmentInstance segment);
		
		public abstract void  WriteTrailer(SegmentInstance segment);
		
		public abstract void  WriteMessageHeader(EdiSegment message, System.String trans, SegmentInstance segment);
		
		public abstract void  ValidateControlNumber(SegmentInstance segment);
		
		public virtual int GetNoneIndex()
		{
			int result = - 1;
			return result;
		}
		
		public virtual EdiEnvelopeBase GetChildEnvelope()
		{
			EdiEnvelopeBase result = null;
			return result;
		}
		
		public virtual void  WriteInterchangeTrailer(SegmentInstance segment, SegmentInstance element, int position)
		{
			// Element 0 gets the position count and, when WritesControlCount holds, element 1 gets
			// the header's control reference. For EDIFACT that is UNZ with the UNB value at index
			// 4.
			element.AttachDefinition(GetSegmentDefinition(SegmentTags[5]));
			System.String trans = GetControlReference(segment);
			element.SetNumericValue(0, position);
			if (WritesControlCount())
			{
				element.SetElementValue(1, trans);
			}
		}
		
		public virtual void  WriteGroupTrailer(SegmentInstance segment, SegmentInstance element, int position)
		{
			// Same pattern for the group end, with the reference from GetTrailerValue.
			element.AttachDefinition(GetSegmentDefinition(SegmentTags[4]));
			System.String trans = GetTrailerValue(segment);
			element.SetNumericValue(0, position);
			if (WritesControlCount())
			{
				element.SetElementValue(1, trans);
			}
		}
		
		public virtual void  WriteMessageTrailer(EdiSegment message, SegmentInstance segment, SegmentInstance element, int position)
		{
			bool usedMessage = false;
			// Prefers the message's own definition for the message-end tag; if the message or that
			// definition is missing, only the tag is set.
			if (message != null)
			{
				SegmentDefinition desc = message.k(SegmentTags[3]);
				if (desc != null)
				{
					element.AttachDefinition(desc);
					usedMessage = true;
				}
			}
			if (!usedMessage)
			{
				element.SetTag(SegmentTags[3]);
			}
			System.String trans = GetHeaderControlNumber(segment);
			element.SetNumericValue(0, position);
			if (WritesControlCount())
			{
				element.SetElementValue(1, trans);
			}
		}
		
		public static int GetPadWidth(SimpleElementDefinition type, System.String str)
		{
			// Goes negative when the value is longer than the minimum, and AppendRepeated then
			// appends nothing. For example, minimum 6 and "42" give 4.
			int length = type.GetMinLength() - str.Length;
			return length;
		}
		
		public static void  WriteElement(SimpleElementDefinition type, System.String str, EdiDelimiters delimeters, System.Text.StringBuilder buff)
		{
			// Without a definition, the value is escaped and left unpadded. Code 3 is escaped and
			// space-padded; code 1 is appended unescaped and space-padded. Code 4 is zero-padded,
			// and any other code is appended as is. Padding is computed from the unescaped length.
			if (type == null)
			{
				delimeters.EncodeValue(str, buff);
			}
			else
			{
				System.String temp = str;
				switch (type.GetDataTypeCode())
				{
					
					case 3: 
						delimeters.EncodeValue(temp, buff);
						AppendRepeated(GetPadWidth(type, str), ' ', buff);
						break;
					
					case 1: 
						buff.Append(temp);
						AppendRepeated(GetPadWidth(type, str), ' ', buff);
						break;
					
					case 4: 
						// The sign is written first and the pad grows by one because "-" counted
						// in str's length. For example, minimum 5 and "-42" give pad 3, producing
						// "-00042".
						if (temp.StartsWith("-", System.StringComparison.Ordinal))
						{
							buff.Append('-');
							temp = StringHelper2.Gb(temp, 1);
							AppendRepeated(GetPadWidth(type, str) + 1, '0', buff);
							buff.Append(temp);
						}
						else
						{
							AppendRepeated(GetPadWidth(type, str), '0', buff);
							buff.Append(temp);
						}
						break;
					
					default: 
						buff.Append(temp);
						break;
					
				}
			}
		}
		
		public static void  AppendRepeated(int length, char c, System.Text.StringBuilder buff)
		{
			// Zero or a negative length appends nothing.
			while ((length--) > 0)
			{
				buff.Append(c);
			}
		}
	}
}
