/*
 * Builds DER-style ASN.1 encodings into one growing buffer. Each tag is written when its element
 * opens, and the length is filled in only when the element closes. Primitive writers emit tag,
 * length and content in one step through WriteElement. Constructed elements work in pairs.
 * BeginElement writes the tag and pushes an Asn1Element onto a linked stack held in current, and
 * every later write adds its byte count to each open element. EndElement pops the top element and
 * inserts its length bytes at the offset recorded when it opened. Begin and End calls must nest,
 * and ToByteArray is meant for after every element has been closed.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace QueryRewriting {
internal sealed class Asn1Builder : Asn1Base
{
	/// <summary>
	/// Links a new element on top of the stack; current always points at the innermost open
	/// element.
	/// </summary>
	private Asn1Element PushElement()
	{
		Asn1Element element = new Asn1Element();

		if (current == null)
			current = element;
		else
		{
			current.next = element;
			element.previous = current;
			current = element;
		}
		return element;
	}

	/// <summary>
	/// Makes the parent current again and unlinks the popped element; an End call with nothing open
	/// throws here.
	/// </summary>
	private Asn1Element PopElement()
	{
		if (current == null)
			throw new PgpException(446, "CAsnBuilder: no more element to pop.");

		Asn1Element element = current;

		current = current.previous;
		if (current != null)
			current.next = null;
		return element;
	}

	private void WriteTagByte(int tag)
	{
		buffer.k((byte)(tag));
		AddBytesWritten(1);
	}

	private void WriteBytes(byte[] bytes)
	{
		buffer.q(bytes);
		AddBytesWritten(bytes.Length);
	}

	private void InsertBytes(byte[] bytes, int offset)
	{
		buffer.t(bytes, offset);
		AddBytesWritten(bytes.Length);
	}

	/// <summary>
	/// Walks from current through every ancestor, so each open element counts all bytes written
	/// inside it, including its children's tags and lengths.
	/// </summary>
	private void AddBytesWritten(int count)
	{
		Asn1Element element;

		for (element = current; element != null; element = element.previous)
			element.bytesRead += count;
	}

	/// <summary>
	/// Example: 300 (0x012C) puts 0x2C at bytes[8] and 0x01 at bytes[7], leaving index 6, where the
	/// long-form header 0x82 (two length bytes) goes; index 6 and count 3 are then passed to
	/// StringHelper2.W. Values below 128 use the one-byte short form.
	/// </summary>
	private byte[] EncodeLength(long length)
	{
		byte[] bytes;
		int index;

		if (length < 128)
		{
			byte[] shortForm = new byte[1];
			shortForm[0] = (byte)(length & 0xFF);
			return shortForm;
		}
		else
		{
			bytes = new byte[9];
			for (index = 8; length > 0; index--, length >>= 8)
				bytes[index] = (byte)(length & 0xFF);
			bytes[index] = (byte)(0x80 | (8 - index));
			return StringHelper2.W(bytes, index, 9 - index);
		}
	}
	#region Public Attribute Methods
	public void BeginElement(int tag)
	{
		// The tag is written before the push, so it counts toward the parent and not the new
		// element; the new element's bytesRead covers content only.
		WriteTagByte(tag);
		Asn1Element element = PushElement();
		element.tag = tag;
		// EndElement inserts the length bytes at this recorded offset, right after the tag.
		element.startPosition = buffer.O();
	}

	public void EndElement()
	{
		// Because the pop happens first, the inserted length bytes count toward the parent, which
		// is now current.
		Asn1Element element = PopElement();
		if (element.expectedLength == -1)
		{
			// Indefinite, add EOC
			byte[] endOfContents = new byte[2];
			WriteBytes(endOfContents);
		}
		else
			InsertBytes(EncodeLength(element.bytesRead), element.startPosition);
	}

	public void BeginSequence()
	{
		BeginElement(0x30);
	}

	public void EndSequence()
	{
		// The tag is checked only when an element is open; with none open, the pop in EndElement
		// throws instead.
		if (current != null && current.tag != 0x30)
			throw new PgpException(445, "CAsnBuilder: expect Sequence tag to end");
		EndElement();
	}

	public void BeginSet()
	{
		BeginElement(0x31);
	}
	public void EndSet()
	{
		if (current != null && current.tag != 0x31)
			throw new PgpException(445, "CAsnBuilder: expect Set tag to end");
		EndElement();
	}
    #endregion Public Attribute Methods

	/// <summary>
	/// append data with tag,
	/// the length will be the byte length of data. 
	/// </summary>
	/// <param name="tag">tag</param>
	/// <param name="content">Element data</param>
	public void WriteElement(int tag, byte[] content)
	{
		// Nothing is pushed here, so the length is known up front and no later insertion is
		// needed.
		WriteTagByte(tag);
		WriteBytes(EncodeLength(content.Length));
		WriteBytes(content);
	}
    #region ASN.1 Data Type
	public void WriteRawContent(byte[] content)
	{
		WriteBytes(content);
	}

	public void WriteEnumerated(int value)
	{
		int tag = 10;
		// The content is always a single byte holding the low eight bits of value.
		byte[] content = new byte[1]; 
		content[0] = (byte)value;
		WriteElement(tag, content);
	}

	public void WriteIntegerBytes(byte[] value)
	{
		WriteElement(2, value);
	}

	public void WriteInteger(int value)
	{
		WriteElement(2, EncodeInteger(value));
	}

	public void WriteTaggedInteger(int tag, int value)
	{
		WriteElement(tag, EncodeInteger(value));
	}

	public void WriteBoolean(bool value)
	{
		// TRUE is written as 01 01 FF and FALSE as 01 01 00, as raw bytes without going through
		// WriteElement.
		if (value)
			WriteBytes(new byte[]{0x01, 0x01, 0xff});
		else
		{
			byte[] encoded = new byte[3];
			encoded[0] = 0x01;
			encoded[1] = 0x01;
			WriteBytes(encoded);
		}
	}

	public void WriteNull()
	{
		byte[] encoded = new byte[2];
		encoded[0] = 0x05;
		WriteBytes(encoded);
	}

	public void WriteBitString(byte[] bits)
	{
		WriteTaggedBitString(3, bits);
	}

	public void WriteTaggedBitString(int tag, byte[] bits)
	{
		// The leading zero is the unused-bits count, so bits always forms a whole number of bytes.
		byte[] content = new byte[bits.Length + 1];
		content[0] = 0x00;
		ArrayUtil.U(bits, 0, content, 1, bits.Length);
		WriteElement(tag, content);
	}

	public void WriteOctetString(byte[] value)
	{
		WriteElement(4, value);
	}

	public void WriteOctetStringFromString(string value)
	{
		WriteElement(4, StringHelper2.al(value));
	}


	/// <remarks>12</remarks>
	public void WriteUtf8String(string value)
	{
		WriteElement(12, StringHelper2.aY(value));
	}

	/// <remarks>22</remarks>
	public void WriteIa5String(string value)
	{
		WriteElement(22, StringHelper2.al(value));
	}

	/// <remarks>20</remarks>
	public void WriteT61String(string value)
	{
		WriteElement(20, StringHelper2.al(value));
	}

	/// <remarks>30</remarks>
	public void WriteBmpString(string value)
	{
		// Each character becomes two bytes, high byte first; for example, 'A' (0x0041) gives 0x00
		// 0x41.
		byte[] content = new byte[value.Length * 2];
		for (int i = 0; i < value.Length; i++)
		{
			int ch = 0xffff & value[i];
			content[i * 2] = (byte)((ch >> 8) & 0xff);
			content[i * 2 + 1] = (byte)(ch & 0xff);
		}
		WriteElement(0x1e, content);
	}

	/// <remarks>0x13</remarks>
	public void WritePrintableString(string value)
	{
		if (!IsPrintableString(value))
			throw new PgpException(445, "CAsnBuilder: invalid printable string '" + value + "'");
		WriteElement(0x13, StringHelper2.al(value));
	}

	/// <remarks>0x17 or 0x18, depending on the length.</remarks>
	public void WriteTimeString(string value)
	{
		// A 13-character value such as YYMMDDHHMMSSZ goes out as UTCTime (0x17); any other length
		// goes out as GeneralizedTime (0x18).
		if (value.Length == 13)
			WriteUtcTimeString(value);
		else
			WriteGeneralizedTimeString(value);
	}

	/// <remarks>0x17</remarks>
	public void WriteUtcTimeString(string value)
	{
		WriteElement(0x17, StringHelper2.al(value));
	}

	/// <remarks>0x18</remarks>
	public void WriteGeneralizedTimeString(string value)
	{
		WriteElement(0x18, StringHelper2.al(value));
	}

	/// <remarks>0x18</remarks>
	public void WriteTime(DateTimeValue value)
	{
		string strTime = value.FormatAsn1Time(false);
		WriteGeneralizedTimeString(strTime);
	}

	/// <remarks>for example: WriteOidString("2.16.75");</remarks>
	public void WriteOidString(string oid)
	{
		WriteTaggedOid(6, oid);
	}

	public void WriteTaggedOid(int tag, string oid)
	{
		// A part that fails to parse is rethrown as a PgpException naming the whole OID; values[0]
		// and values[1] are read directly below, so the OID needs at least two parts.
		string[] parts = StringHelper2.U(oid, ".", true);
		long[] values = new long[parts.Length];

		for (int i = 0; i < parts.Length; i++)
		{
			try
			{
				values[i] = StringHelper2.UT(parts[i]);
			}
			catch (Exception )
			{
				throw new PgpException(445, "CAsnBuilder: invalid OID string \"" + oid + "\"");
			}
		}
		ByteBuffer2 encoded = new ByteBuffer2();
		// The first two arcs share one byte, first*40+second; for example, 2.16 gives 96 (0x60).
		encoded.k((byte)(values[0] * 40 + values[1]));
		// Each later arc is written in base 128, most significant group first, with the high bit
		// set on every byte but the last. Example: for 840, x stops at 128, y = 6 gives 0x86, and
		// the remaining 72 gives 0x48.
		for (int r = 2; r < values.Length; r++) 
		{
			long s = values[r];
			long x = 1;
			while (x * 128 <= s) 
			{
				x *= 128;
			}
			while (x > 1) 
			{
				long y = s / x;
				encoded.k((byte)(y | 128));
				s -= y * x;
				x /= 128;
			}
			encoded.k((byte)(s & 255));
		}
		byte[] content = encoded.b();
		WriteElement(tag, content);
	}
    #endregion ASN.1 Data Type

    #region Import/Output
	/// <remarks>Call this method after all elements have been ended.</remarks>
	public byte[] ToByteArray()
	{
		// Elements still open have no length bytes inserted yet.
		byte[] bytes = buffer.b();
		return bytes;
	}
    #endregion Import/Output

	/// <returns>
	/// Whether the string contains only printable characters or '*', '&amp;', '@' and '_'.
	/// </returns>
	public static bool IsPrintableString(string value)
	{
		// An empty string passes, since the loop never runs.
		for (int i = 0; i < value.Length; i++)
		{
			char ch = value[i];
			
			if (!IsPrintableChar(ch)
					&& ch != '*' && ch != '&' && ch != '@' && ch != '_'
					)
			{
				return false;
			}
		}
		return true;
	}


	private static bool IsPrintableChar(char ch)
	{
		// These are the ASN.1 PrintableString characters; IsPrintableString accepts four more on
		// top of them.
		bool valid = 'a' <= ch && ch <= 'z'
							|| 'A' <= ch && ch <= 'Z'
							|| '0' <= ch && ch <= '9'
							|| ch == ' '
							|| ch == '\''
							|| ch == '('
							|| ch == ')'
							|| ch == '+'
							|| ch == ','
							|| ch == '.'
							|| ch == '/'
							|| ch == ':'
							|| ch == '='
							|| ch == '?'
							|| ch == '-';
		return valid;
	}

	private static byte[] EncodeInteger(long value)
	{
		byte[] bytes = new byte[16];
		int i;
		byte[] result;

		if (value < 0)
		{
			// Negative values take all eight bytes big-endian, then leading 0xFF bytes are dropped
			// while the next byte still has its sign bit set. Example: -129 (…FF 7F) skips six
			// 0xFF bytes and leaves 0xFF 0x7F; -1 keeps a single 0xFF.
			for (i = 0; i < 8; i++)
				bytes[i] = (byte)(value >> ((8 - i - 1) * 8) & 0xFF);
			int skip = 0;
			for (i = 0; i < 7 && bytes[i] == 0xFF && (bytes[i + 1] & 0x80) == 0x80; i++)
			{
				skip++;
			}
			result = StringHelper2.W(bytes, skip, 8 - skip);
		} 
		else
		{
			// Values 0 to 127 fit in one byte with the sign bit clear; 0 gives 0x00.
			if (value < 128)
			{
				byte[] single = new byte[1];
				single[0] = (byte)(value & 255);
				return single;
			} 
			else
			{
				// Bytes are filled backward from index 8, so the loop leaves index one slot before
				// the most significant byte.
				int index = 8;
				while (value > 0)
				{
					bytes[index] = (byte)(value & 255);
					value >>= 8;
					index--;
				}
				// A set top bit would read as negative, so a 0x00 is placed in front. Example: 200
				// (0xC8) becomes 0x00 0xC8, while 256 stays 0x01 0x00.
				if ((bytes[index + 1] & 0x80) != 0)
				{
					bytes[index] = 0x00;
					index--;
				}
				result = StringHelper2.W(bytes, index + 1, 8 - index);
			}
		}
		return result;
	}

	/// <summary>
	/// buffer holds all output in write order; current is the innermost open element, or null when
	/// none is open.
	/// </summary>
	private ByteBuffer2 buffer = new ByteBuffer2();
	private Asn1Element current = null;
}

}
