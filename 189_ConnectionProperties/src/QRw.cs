/*
 * Supplies the delimiter rules and control-segment dialects for reading and writing EDI
 * interchanges. It also holds small node classes that each pin one numeric level, plus two
 * helpers: one buffers message data and one matches id attributes. Each EdiDialect owns one
 * DelimiterSet, which its ConfigureDelimiters override fills on construction and on reset;
 * BuildSegment then reads an opening segment through a MessageContext and copies any delimiters
 * found there back into that set. On output, WriteField pads and escapes values through the
 * dialect's DelimiterSet, whose EscapeText refuses delimiter characters when no release character
 * is defined. The EDIFACT-style dialect keeps two parallel sets of envelope definitions and picks
 * one by syntax version, while the DXS-based dialect keeps one pair.
 */
using System;
using System.Security;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Data.Odbc;

namespace ConnectionProperties {
using System;
using System.Reflection;

/// <summary>
/// Counts id attributes that carry the expected id, across every Validate call on one instance;
/// HasMultipleMatches reports when that tally passes one. SetExpectedId should be called before
/// elements are validated, since each call compares against whatever id is set at that moment.
/// </summary>
internal sealed class SegmentIdValidator : AtomXmlWriter
{
	private string expectedId = "";
	/// <summary>
	/// Only incremented in Validate; nothing in this class resets it, so matches add up over the
	/// life of the instance.
	/// </summary>
	private int matchCount = 0;


	public SegmentIdValidator(Object owner, Object parent):base(owner, parent)
	{
	}

	public void SetExpectedId(string id)
	{
		this.expectedId = id;
	}

	public bool HasMultipleMatches()
	{
		bool result =  matchCount > 1;

		return result;
	}

	/// <summary>
	/// Runs the base validation first, then walks the attribute list that N() returns for the
	/// current element.
	/// </summary>
	public override void Validate(string prefix, string localName, string namespaceUri, bool isEmpty)
	{
		base.Validate(prefix, localName, namespaceUri, isEmpty);

		for (int index = 0; index < this.N().Count; index++)
		{
			AttributeNode attribute = (AttributeNode) this.N()[index];
			string attributeName = attribute.a();

			// An attribute qualifies by name when StringUtil.Ai matches it against "id", or when
			// it ends in ":id" under ordinal comparison, so a prefixed form such as xml:id also
			// counts; other names set skip and are passed over.
			bool skip =  !StringUtil.Ai("id", attributeName) && !attributeName.EndsWith(":id", StringComparison.Ordinal);

			if (!skip)
			{
				// Only qualifying names reach the value check, which compares the expected id with
				// the attribute value through StringUtil.Ai.
				skip =  !StringUtil.Ai(this.expectedId, attribute.V());

				if (!skip)
				{
					// Two matching attributes on one element, or one on each of two elements, both
					// make HasMultipleMatches true.
					matchCount++;
				}
			}
		}
	}

}


}

namespace ConnectionProperties {



using System;
using System.Reflection;

/// <summary>
/// Passes 3 to SetStandard after the base constructor has taken owner and parent; no other
/// behaviour is added.
/// </summary>
internal sealed class ReleaseLevelThreeNode : X12ParserHandler
{
	public ReleaseLevelThreeNode(Object owner, Object parent):base(owner, parent)
	{
		SetStandard(3);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Reflection;
using System.Text;

/// <summary>
/// Passes 2 to SetComponentType at construction and again after every ClearSettings.
/// </summary>
internal sealed class ReleaseLevelTwoNode : EdiTranslator
{
	public ReleaseLevelTwoNode(Object owner, Object parent):base(owner, parent)
	{
		SetComponentType(2);
	}

	public override void ClearSettings()
	{
		// The base clear runs first, so the fixed component type of 2 is set last and is what
		// remains after a clear.
		base.ClearSettings();
		SetComponentType(2);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Reflection;

/// <summary>
/// Same shape as the X12ParserHandler variants but over EdiStreamWriter: only SetStandard(3) is
/// applied, on construction.
/// </summary>
internal sealed class AlternateLevelThreeNode : EdiStreamWriter
{
	public AlternateLevelThreeNode(Object owner, Object parent):base(owner, parent)
	{
		SetStandard(3);
	}

}


}

namespace ConnectionProperties {



using System;
using System.Reflection;

internal sealed class ReleaseLevelFourNode : X12ParserHandler
{
	public ReleaseLevelFourNode(Object owner, Object parent):base(owner, parent)
	{
		SetStandard(4);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Reflection;
using System.Text;

/// <summary>
/// Component type 3 counterpart of ReleaseLevelTwoNode, with the same re-application after
/// ClearSettings.
/// </summary>
internal sealed class ReleaseLevelThreeTerminal : EdiTranslator
{
	public ReleaseLevelThreeTerminal(Object owner, Object parent):base(owner, parent)
	{
		SetComponentType(3);
	}

	public override void ClearSettings()
	{
		base.ClearSettings();
		SetComponentType(3);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Reflection;

internal sealed class AlternateLevelFourNode : EdiStreamWriter
{
	public AlternateLevelFourNode(Object owner, Object parent):base(owner, parent)
	{
		SetStandard(4);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Holds one message's body bytes and its header collection. hasContent is true only while there is
/// both a non-empty body and at least one header key. Every setter recomputes that flag itself, so
/// callers can set the body and headers in either order.
/// </summary>
internal sealed class MessageBuffer
{
	private Object requestContext = null;
	private HeaderCollection headers = new HeaderCollection();
	private byte[] body = null;
	private string bodyText = "";
	private bool hasContent = false;
	private bool processed = false;

	public MessageBuffer()
	{
	}

	/// <summary>
	/// Clears the body, headers, flag and text together; the processed field is left as it is.
	/// </summary>
	private void Reset()
	{
		this.requestContext = null;
		this.body = null;
		this.headers.Clear();
		this.hasContent = false;
		this.bodyText = "";
	}

	private void ThrowMissingContext()
	{
		throw new EdiException(4002, "Cannot obtain HTTP request context");
	}

	/// <summary>
	/// A missing body yields EmptyBytes.f when no request context is held, and throws EdiException
	/// 4002 when one is; a stored body is returned as the same array reference.
	/// </summary>
	public byte[] GetBytes()
	{
		byte[] result;

		if (this.body == null)
		{
			if (this.requestContext == null)
			{
				result = EmptyBytes.f;

				return result;
			}

			this.ThrowMissingContext();
		}

		result = this.body;

		return result;
	}

	public HeaderCollection GetSegments()
	{
		// Returns the live collection, so changes made by the caller show up in this buffer.
		HeaderCollection result = this.headers;

		return result;
	}

	public void SetBytes(byte[] data)
	{
		// A held request context clears all state first, so the new body is not mixed with data
		// tied to that context.
		if (this.requestContext != null)
		{
			this.Reset();
		}

		// Null and zero-length input are both stored as null, which GetBytes later turns into
		// EmptyBytes.f.
		if (data == null || data.Length == 0)
		{
			this.body = null;
		}
		else
		{
			this.body = data;
		}

		// Example: a 10-byte body with no headers yet leaves hasContent false until LoadElements
		// adds a key.
		this.hasContent = this.body != null && this.body.Length > 0 && this.headers.GetKeys().Count > 0;
	}

	public void LoadElements(NodeList elements)
	{
		if (this.requestContext != null)
		{
			this.Reset();
		}

		// The old headers are always cleared, so this replaces rather than merges; a null list
		// leaves the collection empty.
		this.headers.Clear();

		if (elements != null)
		{
			for (int index = 0; index < elements.Count; index++)
			{
				ElementPair pair = (ElementPair) elements[index];
				// Each entry must be an ElementPair or the cast throws; its YOY() and YOJ()
				// results are passed to Add in that order.
				this.headers.Add(pair.YOY(), pair.YOJ());
			}
		}

		this.hasContent = this.body != null && this.body.Length > 0 && this.headers.GetKeys().Count > 0;
	}



}


}

namespace ConnectionProperties {



using System;
using System.Reflection;

/// <summary>
/// Passes 0 to SetStandard once; no clear method is overridden, so nothing reapplies it later.
/// </summary>
internal sealed class ReleaseLevelZeroNode : X12ParserHandler
{
	public ReleaseLevelZeroNode(Object owner, Object parent):base(owner, parent)
	{
		SetStandard(0);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Reflection;
using System.Text;

/// <summary>
/// Component type 1 counterpart of ReleaseLevelTwoNode, reapplied after ClearSettings in the same
/// order.
/// </summary>
internal sealed class ReleaseLevelOneNode : EdiTranslator
{
	public ReleaseLevelOneNode(Object owner, Object parent):base(owner, parent)
	{
		SetComponentType(1);
	}

	public override void ClearSettings()
	{
		base.ClearSettings();
		SetComponentType(1);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Reflection;

internal sealed class AlternateLevelZeroNode : EdiStreamWriter
{
	public AlternateLevelZeroNode(Object owner, Object parent):base(owner, parent)
	{
		SetStandard(0);
	}

}


}

namespace ConnectionProperties {

using System;
using System.Reflection;
using System.Text;

/// <summary>
/// Represents the generic structure of the delimiter info. A delimiter (such as [End of Transaction], 
/// [End of Line], * or ~) is used standalone in a message to mark the end of some text area. An EDI message can 
/// specify, for each delimiter, a release character, which can be used to escape the delimiter as legitimate content 
/// of a transaction. 
/// </summary>
internal sealed class DelimiterSet : CertificateItemBase
{
	private char segmentTerminator;
	private char elementSeparator;
	private char subElementSeparator;
	private char decimalMark;
	private char repetitionSeparator;
	private char releaseCharacter;
	/// <summary>
	/// Extra delimiter that GetOrDefaultChar reads; while it is '\0', the element separator is used
	/// in its place.
	/// </summary>
	private char defaultChar;
	
	public DelimiterSet()
	{
		// Every delimiter starts as '\0', which marks it unset; in this state IsEmpty returns true
		// and IsSegmentEnd accepts carriage return and line feed.
		this.segmentTerminator = '\0';
		this.elementSeparator = '\0';
		this.subElementSeparator = '\0';
		this.decimalMark = '\0';
		this.repetitionSeparator = '\0';
		this.releaseCharacter = '\0';
		this.defaultChar = '\0';
	}

	public char GetReleaseCharacter()
	{
		char result = this.releaseCharacter;

		return result;
	}

	public void SetReleaseCharacter(char value)
	{
		this.releaseCharacter = value;
	}

	public char GetRepetitionSeparator()
	{
		char result = this.repetitionSeparator;

		return result;
	}

	public void SetRepetitionSeparator(char value)
	{
		this.repetitionSeparator = value;
	}

	public char GetSubElementSeparator()
	{
		char result = this.subElementSeparator;

		return result;
	}

	public void SetSubElementSeparator(char value)
	{
		this.subElementSeparator = value;
	}

	public char GetDecimalMark()
	{
		char result = this.decimalMark;

		return result;
	}

	public void SetDecimalMark(char value)
	{
		this.decimalMark = value;
	}

	public char GetElementSeparator()
	{
		char result = this.elementSeparator;

		return result;
	}

	public void SetElementSeparator(char value)
	{
		this.elementSeparator = value;
	}

	public char GetSegmentTerminator()
	{
		char result = this.segmentTerminator;

		return result;
	}

	public void SetSegmentTerminator(char value)
	{
		this.segmentTerminator = value;
	}

	public char GetOrDefaultChar()
	{
		// Example: with element separator '*' and defaultChar '\0' this returns '*', and after
		// SetDefaultChar('|') it returns '|'.
		char result = (this.defaultChar == 0) ? this.GetElementSeparator() : this.defaultChar;

		return result;
	}

	public void SetDefaultChar(char value)
	{
		this.defaultChar = value;
	}

	public bool IsDelimiter(char value)
	{
		// Covers segment end, element, repetition and the default character. IsSpecialChar adds
		// the sub-element separator and IsReservedChar the decimal mark; only IsAnyDelimiter also
		// includes the release character.
		bool result =  this.IsSegmentEnd(value) || (value == this.GetElementSeparator()) || (value == this.GetRepetitionSeparator()) || (value == this.GetOrDefaultChar());

		return result;
	}

	public bool IsEmpty()
	{
		// True only when all seven characters are '\0', as straight after construction.
		bool result =  (this.segmentTerminator == 0) && (this.elementSeparator == 0) && (this.subElementSeparator == 0) && (this.decimalMark == 0) && (this.repetitionSeparator == 0) && (this.releaseCharacter == 0) && (this.defaultChar == 0);

		return result;
	}

	public bool IsSpecialChar(char value)
	{
		bool result =  this.IsSubElementChar(value) || this.IsDelimiter(value);

		return result;
	}

	public bool IsReservedChar(char value)
	{
		bool result =  this.IsDecimalChar(value) || this.IsSpecialChar(value);

		return result;
	}

	public bool IsSegmentEnd(char value)
	{
		// With no terminator set, either line break ends a segment; once a terminator is set, only
		// that exact character does.
		bool result =  (value == this.GetSegmentTerminator()) || (this.GetSegmentTerminator() == 0 && (value == '\r' || value == '\n'));
		return result;
	}

	public bool IsReleaseChar(char value)
	{
		bool result =  value == this.GetReleaseCharacter();

		return result;
	}

	public bool IsSubElementChar(char value)
	{
		bool result =  value == this.GetSubElementSeparator();

		return result;
	}

	public bool IsDecimalChar(char value)
	{
		bool result =  value == this.GetDecimalMark();

		return result;
	}

	public bool IsAnyDelimiter(char value)
	{
		// Unlike IsDelimiter, this also counts the release character, decimal mark and sub-element
		// separator, and it compares with the terminator directly, without the line-break rule.
		bool result =  value == this.GetSegmentTerminator() || value == this.GetElementSeparator() || value == this.GetRepetitionSeparator() || value == this.GetReleaseCharacter() || value == this.GetSubElementSeparator() || value == this.GetDecimalMark() || value == this.GetOrDefaultChar();
		return result;
	}

	/// <summary>
	/// Appends text to output, putting the release character before every character that
	/// IsAnyDelimiter matches. Example with '+' separators and '?' release: "a+b?c" becomes
	/// "a?+b??c", since the release character escapes itself too. Null text appends nothing.
	/// </summary>
	public void EscapeText(String text, System.Text.StringBuilder output)
	{
		if (text == null)
		{
			return;
		}

		int length = text.Length;

		for (int index = 0; index < length; index++)
		{
			char current = text[index];

			if (this.IsAnyDelimiter(current))
			{
				// Without a release character a delimiter cannot be written as data, so the call
				// fails with EdiException 1099; characters already appended for earlier positions
				// stay in output.
				if (this.GetReleaseCharacter() == '\0')
				{

					object[] parts = new object[5] {"A delimiter is present in the document (", current, "), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (", current, ") from the values to translate this document."};
					String message = string.Concat(parts);
					throw new EdiException(1099, message);
				}

				output.Append(this.GetReleaseCharacter());
			}

			output.Append(current);
		}
	}

	
	
	/// <summary>
	/// Copies every delimiter from other after letting the base class copy its own state through
	/// EA.
	/// </summary>
	public void CopyFrom(DelimiterSet other)
	{
		base.EA(other);

		this.segmentTerminator = other.segmentTerminator;
		this.elementSeparator = other.elementSeparator;
		this.subElementSeparator = other.subElementSeparator;
		this.decimalMark = other.decimalMark;
		this.repetitionSeparator = other.repetitionSeparator;
		this.releaseCharacter = other.releaseCharacter;
		this.defaultChar = other.defaultChar;
	}

}


}

namespace ConnectionProperties {



using System;
using System.Text;

/// <summary>
/// Base Class for each EDI meta profile. Meant to be subclassed.
/// </summary>
internal abstract class EdiDialect : CertificateItemBase
{
	/// <summary>
	/// Six control tags, filled by each subclass constructor in the order the Get...Tag methods
	/// read them; an empty entry means the dialect has no such segment.
	/// </summary>
	protected internal string[] elementNames;
	private string uri;
	private bool strict;

	public abstract int GetDialectId();

	/// <summary>
	/// Called from the base constructor and from both reset methods, so an override must work
	/// before the subclass constructor body has run.
	/// </summary>
	public abstract void ConfigureDelimiters(DelimiterSet p0);

	public abstract string GetFirstElement(ControlNode p0);

	public abstract string GetFunctionalId(ControlNode p0);

	public abstract string GetSecondaryId(ControlNode p0);

	public abstract string GetControlNumber(ControlNode p0);

	public abstract void ValidateSegment(ControlNode p0);

	/// <summary>
	/// Parses the opening segment text into a header node and updates the dialect's delimiters from
	/// it.
	/// </summary>
	public abstract ControlNode BuildSegment(EdiContext p0, string p1);

	public abstract SegmentDefinition GetGroupFor(string p0);

	public abstract string BuildHeader();

	public abstract void OpenInterchange(ControlNode p0);

	public abstract void OpenGroup(ControlNode p0);

	public abstract void WriteSegment(EdiLoop p0, string p1, ControlNode p2);

	public abstract void CheckControl(ControlNode p0);


	/// <summary>
	/// Created once and only ever overwritten in place, so a reference returned by GetDelimiters
	/// stays current.
	/// </summary>
	private DelimiterSet delimiters = new DelimiterSet();
	private string currentName = "";

	/// <summary>
	/// Meant to be inherited
	/// </summary>
	public EdiDialect()
	{
		// This virtual call reaches the subclass override before that subclass's constructor body
		// runs; subclass field initializers have already run by then.
		this.ConfigureDelimiters(this.delimiters);
		this.uri = "http://www.edi-vendor.example";
		this.strict = false;
	}

	/// <summary>
	/// Restores delimiters, name, uri and strict mode. SetStrict is called through the virtual
	/// method so subclasses can react, whereas the constructor sets the field directly.
	/// </summary>
	public virtual void Reset()
	{
		this.ConfigureDelimiters(this.delimiters);
		this.currentName = "";
		this.uri = "http://www.edi-vendor.example";
		this.SetStrict(false);
	}

	public string[] GetElementNames()
	{
		string[] result = this.elementNames;
		return result;
	}

	public virtual string GetCurrentName()
	{
		string result = this.currentName;

		return result;
	}

	protected internal virtual void SetCurrentName(string name)
	{
		this.currentName = name;
	}

	/// <summary>
	/// Hands out the live set; changing it changes the dialect at once, which ParseUna relies on.
	/// </summary>
	public DelimiterSet GetDelimiters()
	{
		DelimiterSet result = this.delimiters;
		return result;
	}

	protected internal virtual void SetDelimiters(DelimiterSet value)
	{
		// Copies into the existing set instead of replacing it, so earlier references remain
		// valid; passing the live set itself is allowed.
		this.delimiters.CopyFrom(value);
	}

	public string GetUri()
	{
		string result = this.uri;
		return result;
	}


	public void SetUri(string value)
	{
		this.uri = value;
	}

	public bool IsStrict()
	{
		bool result = this.strict;
		return result;
	}

	public virtual void SetStrict(bool value)
	{
		this.strict = value;
	}

	public bool IsFirstTag(string tag)
	{
		// Each Is...Tag check compares the given tag with the matching elementNames entry through
		// EdiStrings.k.
		bool result =  EdiStrings.k(this.GetFirstTag(), tag);
		return result;
	}

	public bool IsSecondTag(string tag)
	{
		bool result =  EdiStrings.k(this.GetSecondTag(), tag);
		return result;
	}

	public bool IsThirdTag(string tag)
	{
		bool result =  EdiStrings.k(this.GetThirdTag(), tag);
		return result;
	}

	public bool IsFourthTag(string tag)
	{
		bool result =  EdiStrings.k(this.GetFourthTag(), tag);
		return result;
	}

	public bool IsFifthTag(string tag)
	{
		bool result =  EdiStrings.k(this.GetFifthTag(), tag);
		return result;
	}

	public bool IsSixthTag(string tag)
	{
		bool result =  EdiStrings.k(this.GetSixthTag(), tag);
		return result;
	}

	/// <summary>
	/// Interchange header identifier
	/// </summary>
	public string GetFirstTag()
	{
		string result = this.elementNames[0];
		return result;
	}

	/// <summary>
	/// Group header identifier
	/// </summary>
	public string GetSecondTag()
	{
		string result = this.elementNames[1];
		return result;
	}

	/// <summary>
	/// Transaction header identifier
	/// </summary>
	public string GetThirdTag()
	{
		string result = this.elementNames[2];
		return result;
	}

	/// <summary>
	/// Transaction trailer identifier
	/// </summary>
	public string GetFourthTag()
	{
		string result = this.elementNames[3];
		return result;
	}

	/// <summary>
	/// Group trailer identifier
	/// </summary>
	public string GetFifthTag()
	{
		string result = this.elementNames[4];
		return result;
	}

	/// <summary>
	/// Interchange trailer identifier
	/// </summary>
	public string GetSixthTag()
	{
		string result = this.elementNames[5];
		return result;
	}

	public virtual void ResetState()
	{
		// Same restoring steps as Reset; subclasses override the two methods separately and add
		// their own state to each.
		this.ConfigureDelimiters(this.delimiters);
		this.currentName = "";
		this.uri = "http://www.edi-vendor.example";
		this.SetStrict(false);
	}

	public virtual string GetSegmentTag(ControlNode node)
	{
		string result = node.j(1);
		return result;
	}

	public virtual bool AcceptsEmptyHeader()
	{
		bool result = true;
		return result;
	}

	public virtual bool AllowsRepeats()
	{
		bool result = true;
		return result;
	}

	public virtual bool HasTrailer()
	{
		bool result = true;
		return result;
	}

	public virtual bool SupportsHeader()
	{
		bool result = true;
		return result;
	}

	public virtual bool ChecksCounts()
	{
		bool result = true;
		return result;
	}

	public virtual bool IsOptionalSegment(ControlNode node)
	{
		bool result = false;
		return result;
	}

	public virtual bool HasSubElements()
	{
		bool result = true;
		return result;
	}

	public virtual int GetMaxDepth()
	{
		// Neither dialect below overrides this, so both report -1.
		int result = -1;
		return result;
	}

	public virtual EdiDialect CreateChildDialect()
	{
		EdiDialect result = null;
		return result;
	}

	/// <summary>
	/// Builds the interchange trailer: applies the definition for elementNames[5], writes count at
	/// position 0, and, when HasSubElements is true, puts the header's functional id at position 1.
	/// The header passed in must be the matching interchange header, since the reference is read
	/// from it.
	/// </summary>
	public virtual void WriteTagRow(ControlNode header, ControlNode trailer, int count)
	{
		trailer.V(this.GetGroupFor(this.elementNames[5]));
		string reference = this.GetFunctionalId(header);
		trailer.X(0, count);

		if (this.HasSubElements())
		{
			trailer.e(1, reference);
		}
	}

	public virtual void WriteSecondRow(ControlNode header, ControlNode trailer, int count)
	{
		// Group-trailer counterpart using elementNames[4] and the header's secondary id; for the
		// DXS dialect that entry is empty, so GetGroupFor returns null.
		trailer.V(this.GetGroupFor(this.elementNames[4]));
		string reference = this.GetSecondaryId(header);
		trailer.X(0, count);

		if (this.HasSubElements())
		{
			trailer.e(1, reference);
		}
	}

	/// <summary>
	/// Transaction-trailer counterpart: the definition for elementNames[3] comes from the loop when
	/// it has one, otherwise the trailer gets just the tag name; the reference is the header's
	/// control number.
	/// </summary>
	public virtual void WriteThirdRow(EdiLoop loop, ControlNode header, ControlNode trailer, int count)
	{
		bool assigned = false;

		if (loop != null)
		{
			SegmentDefinition definition = loop.t(this.elementNames[3]);

			if (definition != null)
			{
				trailer.V(definition);
				assigned = true;
			}
		}

		// Reached both for a null loop and for a loop whose lookup returns null.
		if (!assigned)
		{
			trailer.C(this.elementNames[3]);
		}

		string reference = this.GetControlNumber(header);
		trailer.X(0, count);

		if (this.HasSubElements())
		{
			trailer.e(1, reference);
		}
	}

	/// <summary>
	/// Return the number of spaces that would be inserted for a field drawn as fixed per the given offset.
	/// </summary>
	public static int GetPadding(Element element, String value)
	{
		// May be zero or negative when the value is as long as or longer than element.w();
		// WritePadding then writes nothing.
		int result =  element.w() - value.Length;

		return result;
	}

	/// <summary>
	/// Writes value into output according to element.m(). A null element means no schema, so the
	/// value is only escaped. Code 3 escapes and pads spaces on the right, code 1 pads spaces
	/// without escaping, code 4 pads zeros on the left, and any other code appends the value
	/// unchanged.
	/// </summary>
	public static void WriteField(Element element, String value, DelimiterSet delimiters, System.Text.StringBuilder output)
	{
		if (element == null)
		{
			delimiters.EscapeText(value, output);

			return;
		}

		String text = value;

		switch (element.m())
		{

		case 3:
			{
				delimiters.EscapeText(text, output);
				// Padding is measured on the unescaped value, so inserted release characters do
				// not reduce the spaces added.
				EdiDialect.WritePadding(EdiDialect.GetPadding(element, value), ' ', output);
			}

			break;

		case 1:
			{
				// No escaping here, so a delimiter in this value is written as it is.
				output.Append(text);
				EdiDialect.WritePadding(EdiDialect.GetPadding(element, value), ' ', output);
			}

			break;

		case 4:
			{
				// Example for a plain value: "42" with element.w() of 5 gives padding 3 and writes
				// "00042". A leading minus is written first, and the padding count is raised by
				// one.
				if (text.StartsWith("-", StringComparison.Ordinal))
				{
					output.Append('-');
					text = StringUtil.AF(text, 1);
					EdiDialect.WritePadding(EdiDialect.GetPadding(element, value) + 1, '0', output);
					output.Append(text);
				}
				else
				{
					EdiDialect.WritePadding(EdiDialect.GetPadding(element, value), '0', output);
					output.Append(text);
				}
			}

			break;

		default:
			{
				output.Append(text);
			}

			break;

		}
	}

	public static void WritePadding(int count, char padChar, System.Text.StringBuilder output)
	{
		// Decrements after the test, so a count of 3 appends three characters and zero or a
		// negative count appends none.
		for (; count-- > 0; )
		{
			output.Append(padChar);
		}
	}
}


}

namespace ConnectionProperties {



using System;
using System.Text;

/// <summary>
/// Dialect whose interchange opens with DXS and closes with DXE, with ST and SE around transactions
/// and no group level. It keeps one parsing context and fixed definitions for the two envelope
/// segments, built once in the constructor.
/// </summary>
internal sealed class X12Dialect : EdiDialect
{
	/// <summary>
	/// Reused for each BuildSegment call; ResetState calls u() on it.
	/// </summary>
	private MessageContext messageContext = new MessageContext();
	private SegmentDefinition dxsDefinition = new SegmentDefinition();
	private SegmentDefinition dxeDefinition = new SegmentDefinition();

	public X12Dialect()
	{
		this.InitElementNames();
		this.InitDefinitions();
	}

	public override int GetDialectId()
	{
		int result = 7;
		return result;
	}

	public override void ConfigureDelimiters(DelimiterSet delimiters)
	{
		// Defaults: '*' between elements, '~' after segments, '>' inside composites, '^' between
		// repeats, and no release character, so EscapeText throws for any value holding one of
		// these.
		delimiters.SetElementSeparator('*');
		delimiters.SetSegmentTerminator('~');
		delimiters.SetSubElementSeparator('>');
		delimiters.SetRepetitionSeparator('^');
		delimiters.SetReleaseCharacter('\0');
	}

	public override void ResetState()
	{
		// Restores the base state before calling u() on the parsing context.
		base.ResetState();

		this.messageContext.u();
	}

	public override string GetFunctionalId(ControlNode node)
	{
		// Functional id is position 3 of the header and control number is position 1; there is no
		// secondary id, so group references come out empty.
		string result = node.j(3);
		return result;
	}

	public override string GetSecondaryId(ControlNode node)
	{
		string result = "";
		return result;
	}

	public override string GetControlNumber(ControlNode node)
	{
		string result = node.j(1);
		return result;
	}

	public override string GetFirstElement(ControlNode node)
	{
		string result = node.j(0);
		return result;
	}

	public override void ValidateSegment(ControlNode segment)
	{
		// Only DXS is checked; every other segment passes through untouched.
		if ("DXS".Equals(segment.B()))
		{
			// A count below six fails with 1102 before any value is read, which keeps the reads at
			// positions 1 and 5 below in range.
			if (segment.V() < 6)
			{
				throw new EdiException(1102, "Invalid segment: Missing elements in DXS or DXS too short.");
			}

			for (int index = 0; index < segment.V(); index++)
			{
				FieldRepetitions field = segment.i(index);
				Element element = (Element) field.GetSchemaNode();

				if (element != null)
				{
					String value = field.CurrentValue();

					// Each value that has a schema element is measured against
					// element.CountElements(); a longer value fails with 1099 and a message naming
					// the field and its bounds. Entries without a schema node are not checked.
					if (value.Length > element.CountElements())
					{

						object[] parts = new object[9] {"Value for field ", ((SchemaNode) element).GetElementName(), " has length (", value.Length, ") outside of range [", element.w(), ",", element.CountElements(), "]."};
						String message = string.Concat(parts);
						throw new EdiException(1099, message);
					}
				}
			}

			String text = segment.i(1).CurrentValue();

			// Content checks run only after every length has passed: position 1 must be exactly
			// DX, and position 5 exactly P or T, compared case-sensitively.
			if (!text.Equals("DX"))
			{
				throw new EdiException(1106, "DXS02 should be 'DX'.");
			}

			text = segment.i(5).CurrentValue();

			if (!text.Equals("P") && !text.Equals("T"))
			{
				throw new EdiException(1107, "DXS06 should be 'P' or 'T'.");
			}
		}
	}

	public override bool AcceptsEmptyHeader()
	{
		// The name is the version that BuildSegment set from the header.
		string name = this.GetCurrentName();

		if (EdiStrings.D(name))
		{
			return false;
		}
		else
		{
			// Example: a name read as 401 gives false, and one read as 402 or higher gives true; a
			// name that EdiStrings.D flags gives false.
			int version = EdiStrings.o(name);

			bool result =  version >= 402;

			return result;
		}

	}

	public override ControlNode BuildSegment(EdiContext ediContext, String segment)
	{
		// The segment must start with DXS; otherwise parsing stops with 1003.
		if (!segment.StartsWith("DXS", StringComparison.Ordinal))
		{
			throw new EdiException(1003, "Did not find DXS segment");
		}

		// Delimiters come from the segment itself: the character right after DXS is the element
		// separator and the last character is the terminator. Example: "DXS|...~" yields '|' and
		// '~'.
		char elementSeparator = segment[3];
		DelimiterSet delimiters = new DelimiterSet();
		char terminator = segment[segment.Length - 1];

		// Starts from the current set but clears the sub-element and repetition separators, so the
		// header is read with only its own element separator and terminator.
		delimiters.CopyFrom(this.GetDelimiters());
		delimiters.SetElementSeparator(elementSeparator);
		delimiters.SetSegmentTerminator(terminator);
		delimiters.SetSubElementSeparator('\0');
		delimiters.SetRepetitionSeparator('\0');

		SegmentDefinition definition = this.GetGroupFor("DXS");
		// The context is prepared, given the delimiters and DXS definition, fed the text, and then
		// read back through k(), in the same order as the UNB path in ParseUnb.
		this.messageContext.r();
		this.messageContext.e(delimiters);
		this.messageContext.YqY(definition);
		this.messageContext.w(ediContext, segment);
		this.messageContext.YMO();

		ControlNode header = this.messageContext.k();

		// The version at position 2 is used only when it ends in UCS. StringUtil.k is called with
		// an end bound three characters short, then one short again if a 0 is left at the end; the
		// outcome becomes the current name.
		if (header.V() >= 2)
		{
			string version = header.i(2).CurrentValue();

			if (version.EndsWith("UCS", StringComparison.Ordinal))
			{
				version = StringUtil.k(version, 0, version.Length - 3);

				if (version.EndsWith("0", StringComparison.Ordinal))
				{
					version = StringUtil.k(version, 0, version.Length - 1);
				}

				this.SetCurrentName(version);
			}
		}

		// Delimiters are committed only after parsing has succeeded, so a header that throws
		// leaves the dialect's set as it was.
		this.SetDelimiters(delimiters);
		ControlNode result = header;

		return result;
	}

	public override SegmentDefinition GetGroupFor(String tag)
	{
		SegmentDefinition result;

		// Only DXS and DXE have definitions; any other tag, including the empty group tags, gets
		// null.
		if ("DXS".Equals(tag))
		{
			result = this.dxsDefinition;
		}
		else
		{
			if ("DXE".Equals(tag))
			{
				result = this.dxeDefinition;
			}
			else
			{
				result = null;
			}
		}

		return result;
	}

	public override String BuildHeader()
	{
		// This dialect has no separate delimiter header, so an empty string is returned.
		String result = "";

		return result;
	}

	public override void OpenInterchange(ControlNode node)
	{
		node.V(this.GetGroupFor("DXS"));
	}

	/// <summary>
	/// There is no group level, so nothing is applied.
	/// </summary>
	public override void OpenGroup(ControlNode node)
	{
	}

	public override void WriteTagRow(ControlNode header, ControlNode trailer, int count)
	{
		// The base puts the count at 0 and the functional id at 1; this dialect swaps them so the
		// reference comes first and the count second.
		base.WriteTagRow(header, trailer, count);

		String first = trailer.j(0);
		trailer.e(0, trailer.j(1));
		trailer.e(1, first);
	}

	public override void WriteSegment(EdiLoop loop, String controlNumber, ControlNode node)
	{
		// The loop's first definition is used when present, otherwise just the tag ST; the control
		// number then goes to position 0.
		if (loop != null)
		{
			node.V(loop.Pe(0));
		}
		else
		{
			node.C("ST");
		}

		node.e(0, controlNumber);
	}

	public override void CheckControl(ControlNode node)
	{
		// DXS must carry a control number at position 3 and ST at position 1, both checked through
		// m(); failing either throws the exception that EdiStrings.a builds. Other tags are not
		// checked.
		if (this.IsFirstTag(node.B()))
		{
			if (!node.m(3))
			{
				throw EdiStrings.a(node.a(), "Control Number");
			}
		}
		else
		{
			if (this.IsThirdTag(node.B()))
			{
				if (!node.m(1))
				{
					throw EdiStrings.a(node.a(), "Control Number");
				}
			}
		}
	}

	private void BuildDefinition(String tag, SegmentDefinition definition)
	{
		// Both e and j receive the tag before the elements are added, for DXS and DXE alike.
		definition.e(tag);
		definition.j(tag);

		if (EdiStrings.k(tag, "DXS"))
		{
			// The arguments after the name are type code, minimum length, maximum length, optional
			// flag and description; DXS05 and DXS06 are the only optional entries.
			this.AddElement(definition, "DXS01", 3, 1, 10, false, "Communications ID");
			this.AddElement(definition, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
			this.AddElement(definition, "DXS03", 3, 1, 12, false, "Version/Release/Industry Identifier Code");
			this.AddElement(definition, "DXS04", 0, 1, 5, false, "Transmission Control Number");
			this.AddElement(definition, "DXS05", 3, 1, 10, true, "Communications ID");
			this.AddElement(definition, "DXS06", 1, 1, 1, true, "Test Indicator");
		}
		else
		{
			if (EdiStrings.k(tag, "DXE"))
			{
				this.AddElement(definition, "DXE01", 4, 1, 5, false, "Transmission Control Number");
				this.AddElement(definition, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
			}
		}
	}

	private void AddElement(SegmentDefinition definition, String name, int type, int minLength, int maxLength, bool optional, String description)
	{
		definition.j(name, type, minLength, maxLength, optional, description);
	}

	private void InitElementNames()
	{
		X12Dialect dialect = this;
		string[] names = new string[6];
		names[0] = "DXS";
		// The group header and trailer entries are empty because this dialect has no group
		// segments.
		names[1] = "";
		names[2] = "ST";
		names[3] = "SE";
		names[4] = "";
		names[5] = "DXE";
		dialect.elementNames = names;
	}

	private void InitDefinitions()
	{
		// o() is called on each definition before it is rebuilt from scratch.
		this.dxsDefinition.o();
		this.dxeDefinition.o();
		this.BuildDefinition("DXS", this.dxsDefinition);
		this.BuildDefinition("DXE", this.dxeDefinition);
	}
}


}

namespace ConnectionProperties {



using System;
using System.Text;

/// <summary>
/// Dialect for UNA/UNB interchanges with UNG groups and UNH messages. It tracks the syntax version
/// from UNB, which selects between the basic and extended envelope definitions, and it holds the
/// agency and message name used when writing UNH. Its IsFirstTag, IsSecondTag and GetFifthTag hide
/// the base members with different meanings, so the base checks need an explicit base. prefix.
/// </summary>
internal sealed class EdifactDialect : EdiDialect
{
	/// <summary>
	/// A value of 4 or more selects the extended definitions in GetGroupFor; a version of X is
	/// treated as 4.
	/// </summary>
	private int versionNumber;
	private string version;
	private string agency;

	private MessageContext messageContext = new MessageContext();
	private SegmentDefinition unbBasic = new SegmentDefinition();
	private SegmentDefinition ungBasic = new SegmentDefinition();
	private SegmentDefinition uneBasic = new SegmentDefinition();
	private SegmentDefinition unzBasic = new SegmentDefinition();
	/// <summary>
	/// The extended set is used for version 4 and up, and the basic set above serves lower
	/// versions. Both are rebuilt whenever strict mode changes.
	/// </summary>
	private SegmentDefinition unbExtended = new SegmentDefinition();
	private SegmentDefinition ungExtended = new SegmentDefinition();
	private SegmentDefinition uneExtended = new SegmentDefinition();
	private SegmentDefinition unzExtended = new SegmentDefinition();

	public EdifactDialect()
	{
		// The hidden IsFirstTag sets the version here, starting at "1" with the basic definitions;
		// the agency starts as UN.
		this.IsFirstTag("1");
		this.agency = "UN";
		this.messageContext.V(null);
		this.InitElementNames();
		this.InitDefinitions();
	}

	public override void Reset()
	{
		// The version goes back to "1" before the base reset, but the agency is kept; ResetState
		// also resets the agency.
		this.IsFirstTag("1");
		base.Reset();
		this.messageContext.V(null);
	}

	public override int GetDialectId()
	{
		int result = 1;
		return result;
	}

	public String GetVersion()
	{
		string result = this.version;
		return result;
	}

	/// <summary>
	/// Despite its name, this setter stores the version text and its number; calls to
	/// this.IsFirstTag with a string reach this method, not the base tag check.
	/// </summary>
	public void IsFirstTag(String value)
	{
		this.version = value;

		if (value.Equals("X"))
		{
			this.versionNumber = 4;
		}
		else
		{
			// Any other value is turned into a number through EdiStrings.o; "3" and "4" fall on
			// either side of the threshold of 4.
			this.versionNumber = EdiStrings.o(value);
		}
	}

	/// <summary>
	/// Hides the base GetFifthTag, so calls on this type return the agency, while base methods such
	/// as IsFifthTag still read elementNames[4].
	/// </summary>
	public String GetFifthTag()
	{
		string result = this.agency;
		return result;
	}

	/// <summary>
	/// Setter for the agency that WriteSegment puts into UNH; it hides the base tag check with the
	/// same signature.
	/// </summary>
	public void IsSecondTag(String value)
	{
		this.agency = value;
	}

	protected internal override void SetDelimiters(DelimiterSet delimiters)
	{
		// A space repetition character is turned into '\0' before the copy, so a space never
		// becomes a live separator.
		EdifactDialect.ApplyRepetitionSeparator(delimiters, delimiters.GetRepetitionSeparator());
		base.SetDelimiters(delimiters);
	}

	public override void SetStrict(bool value)
	{
		// Only a real change rebuilds both definition sets, since AddSimpleElement and
		// AddComponent read strict mode while building.
		if (value != this.IsStrict())
		{
			base.SetStrict(value);
			this.InitDefinitions();
		}
	}

	public override void ConfigureDelimiters(DelimiterSet delimiters)
	{
		// Defaults: '+' between elements, an apostrophe after segments, ':' in composites, '*' for
		// repeats and '?' as the release character. The decimal mark is not set here.
		delimiters.SetElementSeparator('+');
		delimiters.SetSegmentTerminator('\'');
		delimiters.SetSubElementSeparator(':');
		delimiters.SetRepetitionSeparator('*');
		delimiters.SetReleaseCharacter('?');
	}

	public override String GetFunctionalId(ControlNode node)
	{
		// Both group-related ids come from position 4, and the control number from position 0.
		string result = node.j(4);
		return result;
	}

	public override String GetSecondaryId(ControlNode node)
	{
		string result = node.j(4);
		return result;
	}

	public override String GetControlNumber(ControlNode node)
	{
		string result = node.j(0);
		return result;
	}

	public override String GetFirstElement(ControlNode node)
	{
		FieldRepetitions field = node.i(1);
		string result;

		// A composite at position 1 yields its first component; otherwise the whole text is
		// returned.
		if (field.GetItemCount() > 0)
		{
			result = field.GetItemAt(0).GetElementValue();
		}
		else
		{
			result = field.CurrentText();
		}

		return result;
	}

	public override void ResetState()
	{
		// Resets the version and agency before the base, then calls u() on the context.
		this.IsFirstTag("1");
		this.agency = "UN";
		base.ResetState();

		this.messageContext.u();
	}

	public override void ValidateSegment(ControlNode segment)
	{
		// Only UNH is inspected; its identifier composite at position 1 supplies the current name.
		if ("UNH".Equals(segment.B()))
		{
			FieldRepetitions field = segment.i(1);
			int count = field.GetItemCount();

			if (count >= 2)
			{
				SchemaComponent component = field.GetItemAt(1);
				String name = component.GetElementValue();

				// The name is component 1, joined with component 2 when present. Example:
				// components ORDERS, D and 96A give D96A; fewer than two components leave the name
				// unchanged.
				if (count >= 3)
				{
					component = field.GetItemAt(2);
					name += component.GetElementValue();
				}

				this.SetCurrentName(name);
			}
		}
	}

	public override SegmentDefinition GetGroupFor(String tag)
	{
		SegmentDefinition result;

		if ("UNB".Equals(tag))
		{
			// Each of the four envelope tags picks the extended definition when versionNumber is
			// at least 4; other tags give null.
			result = this.versionNumber >= 4 ? this.unbExtended : this.unbBasic;
		}
		else
		{
			if ("UNG".Equals(tag))
			{
				result = this.versionNumber >= 4 ? this.ungExtended : this.ungBasic;
			}
			else
			{
				if ("UNE".Equals(tag))
				{
					result = this.versionNumber >= 4 ? this.uneExtended : this.uneBasic;
				}
				else
				{
					if ("UNZ".Equals(tag))
					{
						result = this.versionNumber >= 4 ? this.unzExtended : this.unzBasic;
					}
					else
					{
						result = null;
					}
				}
			}
		}

		return result;
	}

	public override ControlNode BuildSegment(EdiContext ediContext, String segment)
	{
		ControlNode result;

		// A UNA advice only updates the delimiters and returns null; everything else is parsed as
		// UNB.
		if (segment.StartsWith("UNA", StringComparison.Ordinal))
		{
			result = this.ParseUna(ediContext, segment);
		}
		else
		{
			result = this.ParseUnb(ediContext, segment);
		}

		return result;
	}

	public override String BuildHeader()
	{
		DelimiterSet delimiters = this.GetDelimiters();

		String header;
		// Rebuilds the UNA advice from the current set, with '.' in the decimal position and a
		// space for an unset repetition separator. Example with the defaults: UNA:+.?*'.
		header = "UNA" + delimiters.GetSubElementSeparator() + delimiters.GetElementSeparator() + '.' + delimiters.GetReleaseCharacter() + EdifactDialect.GetRepetitionOrSpace(delimiters);

		char terminator = delimiters.GetSegmentTerminator();

		// An unset terminator is left off, matching ParseUnaChars, which stores '\0' when the
		// advice has no terminator or has a line break there.
		if (terminator != '\0')
		{
			header = string.Concat(header, terminator);
		}

		String result = header;

		return result;
	}

	public override void OpenInterchange(ControlNode node)
	{
		node.V(this.GetGroupFor("UNB"));
	}

	public override void OpenGroup(ControlNode node)
	{
		node.V(this.GetGroupFor("UNG"));
	}

	public override void WriteSegment(EdiLoop loop, String controlNumber, ControlNode node)
	{
		// Uses the loop's first definition or plain UNH, then fills composite 1 with the control
		// number, then the name split back into its parts, then the agency.
		if (loop != null)
		{
			node.V(loop.Pe(0));
		}
		else
		{
			node.C("UNH");
		}

		node.w(1, 0, controlNumber);

		String name = this.GetCurrentName();

		// Example: the name D96A gives StringUtil.k bounds 0..1 for component 1 and 1..4 for
		// component 2, the reverse of ValidateSegment; shorter names skip the parts they cannot
		// fill.
		if (name != null && name.Length >= 1)
		{
			node.w(1, 1, StringUtil.k(name, 0, 1));
		}

		if (name != null && name.Length >= 4)
		{
			node.w(1, 2, StringUtil.k(name, 1, 4));
		}

		node.w(1, 3, this.GetFifthTag());
	}

	public override void CheckControl(ControlNode node)
	{
		// base. is required here, because this class's IsFirstTag and IsSecondTag with a string
		// argument are setters that would change the version or agency. UNB and UNG need position
		// 4, and UNH needs position 0.
		if (base.IsFirstTag(node.B()))
		{
			if (!node.m(4))
			{
				throw EdiStrings.a(node.a(), "Control Number");
			}
		}
		else
		{
			if (base.IsSecondTag(node.B()))
			{
				if (!node.m(4))
				{
					throw EdiStrings.a(node.a(), "Control Number");
				}
			}
			else
			{
				if (this.IsThirdTag(node.B()))
				{
					if (!node.m(0))
					{
						throw EdiStrings.a(node.a(), "Control Number");
					}
				}
			}
		}
	}

	private ControlNode ParseUna(EdiContext ediContext, String segment)
	{
		// The live set is changed in place and then passed through SetDelimiters, which normalizes
		// the repetition separator and copies the set onto itself.
		DelimiterSet delimiters = this.GetDelimiters();
		EdifactDialect.ParseUnaChars(segment, delimiters);
		this.SetDelimiters(delimiters);

		// No node is built for UNA; callers must expect null and follow with the UNB segment.
		ControlNode result = null;

		return result;
	}

	private ControlNode ParseUnb(EdiContext ediContext, String segment)
	{
		if (!segment.StartsWith("UNB", StringComparison.Ordinal))
		{
			// Anything that is neither UNA nor UNB fails here with 1099.
			throw new EdiException(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
		}

		// The syntax version is the character after the first sub-element separator. Example:
		// "UNB+UNOC:3+..." with ':' puts the bounds at 9..10, which is the 3. If no separator is
		// found, IndexOf gives -1 and the bounds become 0..1.
		char separator = this.GetDelimiters().GetSubElementSeparator();
		int index = segment.IndexOf(separator);
		this.IsFirstTag(StringUtil.k(segment, index + 1, index + 2));

		// The version is set before GetGroupFor, so the matching UNB definition is chosen for this
		// parse.
		this.messageContext.r();
		this.messageContext.e(this.GetDelimiters());
		this.messageContext.YqY(this.GetGroupFor("UNB"));
		this.messageContext.w(ediContext, segment);
		this.messageContext.YMO();

		ControlNode result = this.messageContext.k();

		return result;
	}

	private void BuildExtendedDefinition(String tag, SegmentDefinition definition)
	{
		// Extended definitions start from the common layout and then add components to composites
		// that already exist.
		this.BuildCommonDefinition(tag, definition);
		SchemaSequence sequence;
		Element element;

		if ("UNB".Equals(tag))
		{
			// UNB composites 0 to 2 each get two optional components beyond the common ones.
			sequence = definition.k(0);
			this.AddComponent(sequence, 1, 1, 6, true, "Service code list directory version number");
			this.AddComponent(sequence, 3, 1, 3, true, "Character encoding, coded");
			sequence = definition.k(1);
			this.AddComponent(sequence, 3, 1, 35, true, "Interchange sender internal identification");
			this.AddComponent(sequence, 3, 1, 35, true, "Interchange sender internal sub-identification");
			sequence = definition.k(2);
			this.AddComponent(sequence, 3, 1, 35, true, "Interchange recipient internal identification");
			this.AddComponent(sequence, 3, 1, 35, true, "Interchange recipient internal sub-identification");
			sequence = definition.k(3);

			// The first component of the date composite at index 3 has y(8) and e(8) applied, in
			// both UNB and UNG; UNE and UNZ get nothing extra.
			element = (Element) sequence.GetChild(0);
			element.y(8);
			element.e(8);
		}
		else
		{
			if ("UNG".Equals(tag))
			{
				sequence = definition.k(3);
				element = (Element) sequence.GetChild(0);
				element.y(8);
				element.e(8);
			}
		}
	}

	private void BuildBasicDefinition(String tag, SegmentDefinition definition)
	{
		this.BuildCommonDefinition(tag, definition);
		SchemaSequence sequence;

		// The basic variant only adds a routing component to the sender and recipient composites
		// of UNB.
		if ("UNB".Equals(tag))
		{
			sequence = definition.k(1);
			this.AddComponent(sequence, 3, 1, 14, true, "Address for reverse routing");
			sequence = definition.k(2);
			this.AddComponent(sequence, 3, 1, 14, true, "Routing address");
		}
	}

	/// <summary>
	/// Layout shared by both variants. The composite positions passed to k() match the order in
	/// which a() added each composite, with simple elements such as UNB5 taking the gaps.
	/// </summary>
	private void BuildCommonDefinition(String tag, SegmentDefinition definition)
	{
		definition.e(tag);
		definition.j(tag);
		SchemaSequence sequence;

		if ("UNB".Equals(tag))
		{
			definition.a("UNB1", false, "SYNTAX IDENTIFIER");
			sequence = definition.k(0);
			this.AddComponent(sequence, 1, 4, 4, false, "Syntax identifier");
			this.AddComponent(sequence, 3, 1, 1, false, "Syntax version number");

			definition.a("UNB2", false, "INTERCHANGE SENDER");
			sequence = definition.k(1);
			this.AddComponent(sequence, 3, 1, 35, false, "Interchange sender identification");
			this.AddComponent(sequence, 3, 1, 4, true, "Identification code qualifier");

			definition.a("UNB3", false, "INTERCHANGE RECIPIENT");
			sequence = definition.k(2);
			this.AddComponent(sequence, 3, 1, 35, false, "Interchange recipient identification");
			this.AddComponent(sequence, 3, 1, 4, true, "Identification code qualifier");

			definition.a("UNB4", false, "DATE AND TIME OF PREPARATION");
			sequence = definition.k(3);
			this.AddComponent(sequence, 5, 6, 6, false, "Date");
			this.AddComponent(sequence, 6, 4, 4, false, "Time");

			this.AddSimpleElement(definition, "UNB5", 3, 1, 35, false, "Interchange control reference");

			definition.a("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
			sequence = definition.k(5);
			this.AddComponent(sequence, 3, 1, 14, true, "Recipient reference/password");
			this.AddComponent(sequence, 3, 2, 2, true, "Recipient reference/password qualifier");

			this.AddSimpleElement(definition, "UNB7", 3, 1, 14, true, "Application reference");
			this.AddSimpleElement(definition, "UNB8", 3, 0, 1, true, "Processing priority code");
			this.AddSimpleElement(definition, "UNB9", 4, 0, 1, true, "Acknowledgement request");
			this.AddSimpleElement(definition, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
			this.AddSimpleElement(definition, "UNB11", 4, 0, 1, true, "Test indicator");
		}
		else
		{
			if ("UNG".Equals(tag))
			{
				this.AddSimpleElement(definition, "UNG1", 3, 1, 6, false, "Message group identification");

				definition.a("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
				sequence = definition.k(1);
				this.AddComponent(sequence, 3, 1, 35, false, "Application sender identification");
				this.AddComponent(sequence, 3, 1, 4, true, "Identification code qualifier");

				definition.a("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
				sequence = definition.k(2);
				this.AddComponent(sequence, 3, 1, 35, false, "Application recipient identification");
				this.AddComponent(sequence, 3, 1, 4, true, "Identification code qualifier");

				definition.a("UNG4", false, "DATE AND TIME OF PREPARATION");
				sequence = definition.k(3);
				this.AddComponent(sequence, 5, 6, 6, false, "Date");
				this.AddComponent(sequence, 6, 4, 4, false, "Time");

				this.AddSimpleElement(definition, "UNG5", 3, 1, 14, false, "Group reference number");
				this.AddSimpleElement(definition, "UNG6", 3, 1, 3, true, "Controlling agency, coded");

				definition.a("UNG7", true, "MESSAGE VERSION");
				sequence = definition.k(6);
				this.AddComponent(sequence, 3, 1, 3, false, "Message version number");
				this.AddComponent(sequence, 3, 1, 3, false, "Message release number");
				this.AddComponent(sequence, 3, 1, 6, true, "Association assigned code");

				this.AddSimpleElement(definition, "UNG8", 3, 1, 14, true, "Application password");
			}
			else
			{
				if ("UNE".Equals(tag))
				{
					this.AddSimpleElement(definition, "UNE1", 4, 1, 6, false, "Group control count");
					this.AddSimpleElement(definition, "UNE2", 3, 1, 14, false, "Group reference number");

				}
				else
				{
					if ("UNZ".Equals(tag))
					{
						this.AddSimpleElement(definition, "UNZ1", 4, 1, 6, false, "Interchange control count");
						this.AddSimpleElement(definition, "UNZ2", 3, 1, 14, false, "Interchange control reference");
					}
				}
			}
		}
	}

	private void AddSimpleElement(SegmentDefinition definition, String name, int type, int minLength, int maxLength, bool optional, String description)
	{
		// In strict mode, the element just added, found at e() - 1, is handed to Validator.V with
		// 1 and its description.
		definition.j(name, type, minLength, maxLength, optional, description);

		if (this.IsStrict())
		{
			Validator.V(1, (Element) definition.H(definition.e() - 1), description);
		}
	}

	private void AddComponent(SchemaSequence sequence, int type, int minLength, int maxLength, bool optional, String description)
	{
		// Same strict-mode step for a composite component, using the last child of the sequence.
		sequence.AddNamedElement(type, minLength, maxLength, optional, description);

		if (this.IsStrict())
		{
			Validator.V(1, (Element) sequence.GetChild(sequence.GetChildCount() - 1), description);
		}
	}

	private void InitElementNames()
	{
		EdifactDialect dialect = this;
		string[] names = new string[6];
		names[0] = "UNB";
		names[1] = "UNG";
		names[2] = "UNH";
		names[3] = "UNT";
		names[4] = "UNE";
		names[5] = "UNZ";
		dialect.elementNames = names;
	}

	private void InitDefinitions()
	{
		// o() is called on all eight definitions first, then both variants are rebuilt for the
		// four tags; SetStrict calls this again when the mode changes.
		this.unbBasic.o();
		this.ungBasic.o();
		this.uneBasic.o();
		this.unzBasic.o();
		this.unbExtended.o();
		this.ungExtended.o();
		this.uneExtended.o();
		this.unzExtended.o();

		this.BuildBasicDefinition("UNB", this.unbBasic);
		this.BuildBasicDefinition("UNG", this.ungBasic);
		this.BuildBasicDefinition("UNE", this.uneBasic);
		this.BuildBasicDefinition("UNZ", this.unzBasic);

		this.BuildExtendedDefinition("UNB", this.unbExtended);
		this.BuildExtendedDefinition("UNG", this.ungExtended);
		this.BuildExtendedDefinition("UNE", this.uneExtended);
		this.BuildExtendedDefinition("UNZ", this.unzExtended);
	}

	private static char GetRepetitionOrSpace(DelimiterSet delimiters)
	{
		// '\0' is written as a space so the advice keeps its fixed positions.
		char result = delimiters.GetRepetitionSeparator() == 0 ? ' ' : delimiters.GetRepetitionSeparator();

		return result;
	}

	private static void ApplyRepetitionSeparator(DelimiterSet delimiters, char value)
	{
		// Reverse of the above: a space means no repetition separator and is stored as '\0'.
		if (value != ' ')
		{
			delimiters.SetRepetitionSeparator(value);
		}
		else
		{
			delimiters.SetRepetitionSeparator('\0');
		}
	}

	/// <summary>
	/// Reads the UNA advice characters by fixed position and writes them into delimiters; the
	/// segment needs at least eight characters. Example: UNA:+.? ' gives ':' for composites, '+'
	/// for elements, '?' as release, no repetition separator and an apostrophe terminator.
	/// </summary>
	public static void ParseUnaChars(String segment, DelimiterSet delimiters)
	{
		int position = 3;
		delimiters.SetSubElementSeparator(segment[position++]);
		delimiters.SetElementSeparator(segment[position++]);

		// Position 5 is the decimal mark; it is skipped and not stored.
		position++;
		delimiters.SetReleaseCharacter(segment[position++]);
		EdifactDialect.ApplyRepetitionSeparator(delimiters, segment[position++]);

		char terminator = '\0';

		if (segment.Length > position)
		{
			terminator = segment[position];

			// A line break after the advice means there is no terminator character, so '\0' is
			// stored.
			if (terminator == '\r' || terminator == '\n')
			{
				terminator = '\0';
			}
		}

		delimiters.SetSegmentTerminator(terminator);
	}
}


}
