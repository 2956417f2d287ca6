/*
 * Holds the seven delimiter characters of an EDI syntax, with '\0' meaning unset. It answers which
 * characters are delimiters and escapes values for output. Envelopes keep one instance, fill it
 * through SetDefaultDelimiters or by parsing, and pass copies around through CopyFrom. The
 * classifiers build on one another: IsAnySeparator adds the repetition separator to
 * IsInnerSeparator, which adds the component separator to IsDelimiter. An unset delimiter is
 * stored as '\0', so '\0' itself matches it in these tests.
 */
using System;
using System.Text;
namespace QueryRewriting
{
	internal sealed class EdiDelimiters:Asn1Base
	{
		private char segmentTerminator;
		
		private char elementSeparator;
		
		private char componentSeparator;
		
		private char repetitionSeparator;
		
		private char decimalMark;
		
		private char releaseCharacter;
		
		/// <summary>
		/// When nonzero, this character replaces the element separator in
		/// GetEffectiveElementSeparator.
		/// </summary>
		private char substituteSeparator;
		
		public EdiDelimiters()
		{
			Reset();
		}
		
		/// <summary>
		/// After this, IsUnset returns true until any setter stores a nonzero character.
		/// </summary>
		public void  Reset()
		{
			segmentTerminator = '\x0000';
			elementSeparator = '\x0000';
			componentSeparator = '\x0000';
			repetitionSeparator = '\x0000';
			decimalMark = '\x0000';
			releaseCharacter = '\x0000';
			substituteSeparator = '\x0000';
		}
		
		public char GetReleaseCharacter()
		{
			char _char = releaseCharacter;
			return _char;
		}
		
		public void  SetReleaseCharacter(char value)
		{
			releaseCharacter = value;
		}
		
		public char GetDecimalMark()
		{
			char _char = decimalMark;
			return _char;
		}
		
		public void  SetDecimalMark(char value)
		{
			decimalMark = value;
		}
		
		public char GetComponentSeparator()
		{
			char _char = componentSeparator;
			return _char;
		}
		
		public void  SetComponentSeparator(char value)
		{
			componentSeparator = value;
		}
		
		public char GetRepetitionSeparator()
		{
			char _char = repetitionSeparator;
			return _char;
		}
		
		public void  SetRepetitionSeparator(char value)
		{
			repetitionSeparator = value;
		}
		
		public char GetElementSeparator()
		{
			char _char = elementSeparator;
			return _char;
		}
		
		public void  SetElementSeparator(char value)
		{
			elementSeparator = value;
		}
		
		public char GetSegmentTerminator()
		{
			char _char = segmentTerminator;
			return _char;
		}
		
		public void  SetSegmentTerminator(char value)
		{
			segmentTerminator = value;
		}
		
		public char GetEffectiveElementSeparator()
		{
			// With element separator '+' and no substitute, the result is '+'; once a substitute
			// '|' is set, the result is '|'.
			char _char = substituteSeparator == 0?GetElementSeparator():substituteSeparator;
			return _char;
		}
		
		public void  SetSubstituteSeparator(char value)
		{
			substituteSeparator = value;
		}
		
		public bool IsDelimiter(char c)
		{
			// Covers segment terminator, element separator, decimal mark and effective separator,
			// but not component, repetition or release characters.
			bool isPart = IsSegmentTerminator(c) || c == GetElementSeparator() || c == this.GetDecimalMark() || c == GetEffectiveElementSeparator();
			return isPart;
		}
		
		public bool IsUnset()
		{
			bool empty = segmentTerminator == '\x0000' && elementSeparator == '\x0000' && componentSeparator == '\x0000' && repetitionSeparator == '\x0000' && decimalMark == '\x0000' && releaseCharacter == '\x0000' && substituteSeparator == '\x0000';
			return empty;
		}
		
		public  bool IsInnerSeparator(char c)
		{
			bool isPart = IsComponentSeparator(c) || IsDelimiter(c);
			return isPart;
		}
		
		public  bool IsAnySeparator(char c)
		{
			bool isPart = IsRepetitionSeparator(c) || IsInnerSeparator(c);
			return isPart;
		}
		
		public  bool IsSegmentTerminator(char c)
		{
			// With no terminator set, both '\r' and '\n' end a segment; with '~' set, only '~'
			// does.
			bool result = c == GetSegmentTerminator() || (GetSegmentTerminator() == '\x0000' && (c == '\r' || c == '\n'));
			return result;
		}
		
		public  bool IsReleaseCharacter(char c)
		{
			bool result = c == this.GetReleaseCharacter();
			return result;
		}
		
		public  bool IsComponentSeparator(char c)
		{
			bool result = c == this.GetComponentSeparator();
			return result;
		}
		
		public  bool IsRepetitionSeparator(char c)
		{
			bool result = c == GetRepetitionSeparator();
			return result;
		}
		
		public  bool IsSpecialCharacter(char c)
		{
			// Unlike IsAnySeparator, this also counts the release character, so a literal '?' is
			// escaped as "??" when '?' is the release character.
			bool result = c == GetSegmentTerminator() || c == GetElementSeparator() || c == this.GetDecimalMark() || c == this.GetReleaseCharacter() || c == this.GetComponentSeparator() || c == GetRepetitionSeparator() || c == GetEffectiveElementSeparator();
			return result;
		}
		
		/// <summary>
		/// A null value appends nothing. Each special character gets the release character before
		/// it, so with EDIFACT defaults "A+B" becomes "A?+B". Without a release character, the
		/// first special character throws 1099, and the buffer keeps whatever was appended before
		/// it.
		/// </summary>
		public  void  EncodeValue(System.String str, System.Text.StringBuilder buffer)
		{
			if (str == null)
			{
				return ;
			}
			int len = str.Length;
			int ic = 0;
			while (ic < len)
			{
				char c = (char) str[ic];
				if (IsSpecialCharacter(c))
				{
					if (this.GetReleaseCharacter() == '\x0000')
					{
						System.String msg = "A delimiter is present in the document (" + c + "), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (" + c + ") from the values to translate this document.";
						throw new PgpException(1099, msg);
					}
					buffer.Append(this.GetReleaseCharacter());
				}
				buffer.Append(c);

				++ic;
			}
		}
		
		public  void  CopyFrom(EdiDelimiters o)
		{
			// The base state is copied through dnh before the seven fields; o must not be null.
			base.dnh(o);
			segmentTerminator = o.segmentTerminator;
			elementSeparator = o.elementSeparator;
			componentSeparator = o.componentSeparator;
			repetitionSeparator = o.repetitionSeparator;
			decimalMark = o.decimalMark;
			releaseCharacter = o.releaseCharacter;
			substituteSeparator = o.substituteSeparator;
		}
	}
}
