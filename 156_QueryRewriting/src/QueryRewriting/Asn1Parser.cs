/*
 * Reads ASN.1 encodings with one-byte tags and definite or indefinite lengths from a byte array by
 * advancing a single position. ExpectTag, which BeginSequence and BeginSet call, consumes a header
 * and pushes an Asn1Element onto a linked stack. Every consuming read adds its byte count to each
 * open element, which lets HasMoreChildren tell when a definite-length element is used up.
 * EndElement pops the element and consumes the end-of-contents pair for indefinite ones. Value
 * readers decode one element each, mostly through ReadValueBytes, while the Peek helpers look
 * ahead without moving. Nested BeginRawData/EndRawData pairs capture the bytes consumed between
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace QueryRewriting {
internal sealed class Asn1Parser : Asn1Base
{
	/// <summary>
	/// position is the next unread index into data and dataLength the end; EnsureAvailable checks
	/// every read against these two.
	/// </summary>
	private byte[] data = CryptoSettings.a;
	private int position = 0;
	private int dataLength = 0;
	private Asn1Element current = null;
	/// <summary>
	/// rawDataMarks holds one mark per open BeginRawData; rawData is non-null only while at least
	/// one is open.
	/// </summary>
	private int[] rawDataMarks = null;
	private ByteBuffer2 rawData = null;

	// constructs

	public Asn1Parser(byte[] buffer)
	{
		// A null buffer is replaced by CryptoSettings.a before SetData reads its length.
		if (buffer == null)
			buffer = CryptoSettings.a;
		SetData(buffer, 0);
	}
	public Asn1Parser(byte[] buffer, int offset)
	{
		SetData(buffer, offset);
	}

	//
	// Helper methods
	//

	private void EnsureAvailable(int count)
	{
		if (Remaining() < count)
			throw new PgpException(447, "CAsnParser: no more ASN.1 data to read.");
	}

	private int Remaining()
	{
		return dataLength - position;
	}

	private int PeekByte()
	{
		byte[] bytes;
		bytes = PeekBytes(1);
		return bytes[0] & 0xff;
	}

	private byte[] PeekBytes(int count)
	{
		return PeekBytesAt(0, count);
	}

	/// <summary>
	/// Looks ahead from position without moving it, touching element counts or feeding the raw-data
	/// capture.
	/// </summary>
	private byte[] PeekBytesAt(int offset, int count)
	{
		EnsureAvailable(offset + count);
		return StringHelper2.W(data, position + offset, count);
	}

	/// <summary>
	/// Clamps to what is left, so near the end it returns fewer than count bytes; an offset at or
	/// past the end yields CryptoSettings.a.
	/// </summary>
	private byte[] PeekBytesAtMost(int offset, int count)
	{
		if (offset >= Remaining())
			return CryptoSettings.a;
		if (offset + count > Remaining())
			count = Remaining() - offset;
		return PeekBytesAt(offset, count);
	}

	/// <summary>
	/// Sizes the element starting offset bytes past position, assuming a one-byte tag, and returns
	/// the results through one-slot arrays used as out parameters. Nothing is consumed.
	/// </summary>
	private void ComputeElementSize(int offset, int[] headerSize, int[] contentSize, int[] trailerSize)
	{
		byte[] bytes;
		int lengthByte;

		bytes = PeekBytesAt(offset, 2);

		lengthByte = bytes[1] & 0xff;
		if (lengthByte < 0x80)
		{
			// [0..128)
			headerSize[0] = 2; // size of definite-length encoding
			trailerSize[0] = 0;
			contentSize[0] = lengthByte;
		}
		else if ((lengthByte &= 0x7F) == 0)
		{
			// indefinite-length encoding
			headerSize[0] = 2; // size of indefinite-length encoding field: tag, 0x80
			trailerSize[0] = 2; // size of end-of-octets encoding field: 0x00, 0x00
			// For constructed indefinite content, children are sized recursively and stepped over
			// until a 00 00 pair appears where the next child's tag would be.
			if ((bytes[0] & 0x20) == 0x20)
			{
				// constructed-form - compute the size of all included elements
				int j = offset + 2;
				int[] childHeader, childContent, childTrailer;

				bytes = PeekBytesAt(j, 2);
				childHeader = new int[1];
				childContent = new int[1];
				childTrailer = new int[1];
				while (bytes[0] != 0 || bytes[1] != 0)
				{
					childHeader[0] = childContent[0] = childTrailer[0] = 0;
					ComputeElementSize(j, childHeader, childContent, childTrailer);
					int k = childHeader[0] + childContent[0] + childTrailer[0];
					contentSize[0] += k;
					j += k;
					bytes = PeekBytesAt(j, 2);
				}
			}
			else
			{
				int j = offset + 2;
				bool found = false;

				// Primitive indefinite content is scanned in windows of up to 128 bytes. Each
				// window starts on the last byte of the one before, so a 00 00 pair split across
				// two windows is still found.
				bytes = PeekBytesAtMost(j, 128);
				while (true)
				{
					int i;
					for (i = 0; i < bytes.Length - 1; i++)
					{
						if (bytes[i] == 0 && bytes[i + 1] == 0)
						{
							contentSize[0] += i;
							found = true;
							break;
						}
					}
					if (found)
						break;
					// A window shorter than two bytes means the data ran out before any
					// end-of-contents pair.
					if (bytes.Length < 2)
						throw new PgpException(446, "CAsnParser: Can not find the 0x00, 0x00.");

					contentSize[0] += bytes.Length - 1;
					j += bytes.Length - 1;
					bytes = PeekBytesAtMost(j, 128);
				}
			}
		}
		else if (lengthByte > 4)
		{
			throw new PgpException(446, "CAsnParser: Element is too long.");
		}
		else
		{
			// Long form: the low bits count the length bytes. For example, 0x82 0x01 0x2C has two
			// length bytes and a header of 4, and the content size comes from StringHelper2.A over
			// bytes 2 and 3.
			int lengthCount = lengthByte;
			bytes = PeekBytesAt(offset, 2 + lengthCount);

			lengthByte = StringHelper2.A(bytes, 2, lengthCount);
			headerSize[0] = 2 + lengthCount;
			trailerSize[0] = 0;
			contentSize[0] = lengthByte;
		}
	}

	/// <summary>
	/// Full size of the element at position: header, content and, for indefinite lengths, the two
	/// trailer bytes.
	/// </summary>
	private int GetElementSize()
	{
		int[] headerSize;
		int[] contentSize;
		int[] trailerSize;
		int size;
		headerSize = new int[1];
		contentSize = new int[1];
		trailerSize = new int[1];
		ComputeElementSize(0, headerSize, contentSize, trailerSize);
		size = headerSize[0] + contentSize[0] + trailerSize[0];
		return size;
	}

	private void Skip(int count)
	{
		ReadBytes(count);
	}

	private int ReadByte()
	{
		byte[] bytes = ReadBytes(1);
		return bytes[0] & 0xff;
	}

	/// <summary>
	/// The single place position moves. It adds count to every open element's bytesRead and copies
	/// the bytes into rawData while a capture is on.
	/// </summary>
	private byte[] ReadBytes(int count)
	{
		EnsureAvailable(count);

		byte[] bytes = StringHelper2.W(data, position, count);

		position += count;
		AddBytesRead(count);

		if (rawData != null)
			rawData.q(bytes);

		return bytes;
	}

	/// <summary>
	/// Stops at the first 00 00 pair and consumes that pair as well, so both end-of-contents bytes
	/// count toward open elements and raw data.
	/// </summary>
	private byte[] ReadUntilEndOfContents()
	{
		int i;

		for (i = position; i < dataLength - 1; i++)
		{
			if (data[i] == 0 && data[i + 1] == 0)
			{
				byte[] content = ReadBytes(i - position);
				Skip(2);
				return content;
			}
		}
		throw new PgpException(446, "CAsnParser: Can not find the 0x00, 0x00.");
	}

	private void AddBytesRead(int count)
	{
		Asn1Element element;

		for (element = current; element != null; element = element.previous)
			element.bytesRead += count;
	}

	#region Stack methods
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

	private Asn1Element PopElement()
	{
		if (current == null)
			throw new PgpException(446, "CAsnParser: no more element to pop.");

		Asn1Element element = current;

		current = current.previous;
		if (current != null)
			current.next = null;
		return element;
	}
	#endregion Stack methods

	#region Public attribute Members
	public void SetData(byte[] buffer, int offset)
	{
		data = buffer;
		position = offset;
		dataLength = buffer.Length;
	}

	/// <summary>
	/// Tells whether the next element can be read from what is left; any exception counts as false.
	/// ReadTag only peeks, so nothing is consumed.
	/// </summary>
	public bool IsWellFormed()
	{
		try
		{
			if (Remaining() >= 2)
			{
				int tag = ReadTag();
				// For a constructed element only the header is checked: the announced count of
				// length bytes must fit in the up to six bytes peeked. Children are not sized.
				if ((tag & 0x20) == 0x20) // constructed-form
				{
					byte[] header;
					int lengthByte;

					header = PeekBytesAtMost(0, 6);
					lengthByte = header[1] & 0xff;
					if ((lengthByte & 0x80) > 0)
					{
						// long-form or indefinite-length encoding
						int lengthCount = (lengthByte & 0x7F);
						if (lengthCount > (header.Length - 2))
						{
							return false;
						}
					}
					return true;
				}
				// definite-length child
				int size = GetElementSize();
				if (Remaining() >= size)
				{
					return true;
				}
			}
			// Reached when under two bytes remain or the next element is incomplete; still true if
			// an open definite-length element has all its content read.
			if (!(current == null || current.IsIndefinite() || HasMoreChildren()))
			{
				return true;
			}
		}
		catch (Exception)
		{
		}
		return false;
	}

	/// <returns>The position for the current Data.</returns>
	public int Position()
	{
		return position;
	}

	#region Raw Data
	/// <summary>
	/// The first call starts capture with a mark at 0; each nested call grows the mark array by one
	/// and appends rawData.O().
	/// </summary>
	public void BeginRawData()
	{
		if (rawData == null)
		{
			rawData = new ByteBuffer2();
			rawDataMarks = new int[1];
		}
		else
		{
			int[] marks = new int[rawDataMarks.Length + 1];

			for (int i = 0; i < rawDataMarks.Length; i++)
				marks[i] = rawDataMarks[i];
			marks[rawDataMarks.Length] = rawData.O();
			rawDataMarks = marks;
		}
	}

	/// <summary>
	/// Passes the innermost mark to rawData.vY, then drops that mark; once no marks remain, capture
	/// stops and the buffer is released.
	/// </summary>
	public byte[] EndRawData()
	{
		if (rawData == null)
			throw new PgpException(446, "CAsnParser: beginRawData() is missing.");

		int mark = rawDataMarks[rawDataMarks.Length - 1];
		byte[] bytes = rawData.vY(mark);

		int[] marks = new int[rawDataMarks.Length - 1];
		for (int i = 0; i < rawDataMarks.Length - 1; i++)
			marks[i] = rawDataMarks[i];

		rawDataMarks = marks;
		if (rawDataMarks.Length == 0)
		{
			rawDataMarks = null;
			rawData = null;
		}
		return bytes;
	}
	#endregion Raw Data
	#endregion Public attribute Members

	#region Tag/Element methods
	public int ReadTag()
	{
		return PeekByte();
	}

	public int ReadTagValue()
	{
		return ReadByte();
	}

	/// <remarks>
	/// To get the length of the element, call ReadTagValue() first.
	/// Then you can invoke this method.
	/// </remarks>
	public long ReadDefiniteLength()
	{
		long length = 0;
		int lengthByte = ReadByte();
		// Example: 0x82 0x01 0x2C reads two length bytes and yields 300; a lone 0x80 returns -1
		// for indefinite length.
		if ((lengthByte & 0x80) > 0)
		{
			//Long Form
			lengthByte &= 0x7F;
			if (lengthByte == 0)
			{
				return -1; // indefinite
			}
			if (lengthByte > 8)
			{
				throw new PgpException(446, "CAsnParser: Invalid encoding for the element length.");
			}
			length = 0;
			byte[] lengthBytes = ReadBytes(lengthByte);
			for (int i = 0; i < lengthByte; i++)
			{
				length = (length << 8) | (lengthBytes[i] & 0xff);
			}
		}
		else
		{
			//Short Form
			length = lengthByte;
		}
		// Eight length bytes with the top bit set shift into a negative long, which is rejected
		// here.
		if (length < 0)
		{
			throw new PgpException(446, "CAsnParser: Invalid encoding for the element length.");
		}
		return length;
	}

	public bool IsEndOfContents()
	{
		return Remaining() >= 2 && data[position] == 0 && data[position + 1] == 0;
	}

	/// <remarks>
	/// For example: ExpectTag(0x30);
	/// Begin a new ASN.1 Sequence
	/// </remarks>
	public void ExpectTag(int expectedTag)
	{
		// The tag is peeked first, so a mismatch throws before anything is consumed.
		if (PeekByte() != expectedTag)
			throw new PgpException(446, "CAsnParser: expect '"
								+ expectedTag + "' but get '"
								+ PeekByte() + "'");

		ReadByte();

		long length = ReadDefiniteLength();
		Asn1Element element;
		// The push happens after the header is read, so tag and length count toward the parent
		// only and bytesRead starts at zero for the content.
		element = PushElement();
		element.tag = expectedTag;
		element.expectedLength = length;
	}

	public void EndElement()
	{
		Asn1Element element;
		element = PopElement();
		// The 00 00 pair is consumed after the pop, so it counts toward the parent; definite
		// elements are popped without checking that all content was read.
		if (element.IsIndefinite())
		{
			ReadBytes(2);
		}
	}

	/// <remarks>
	/// Begin a new ASN.1 Sequence
	/// </remarks>
	public void BeginSequence()
	{
		ExpectTag(48);
	}
	public void EndSequence()
	{
		if (current != null && current.tag != 48)
		{
			throw new PgpException(446, "CAsnParser: expect Sequence tag to end");
		}
		EndElement();
	}

	public void BeginSet()
	{
		ExpectTag(49);
	}

	public void EndSet()
	{
		if (current != null && current.tag != 49)
		{
			throw new PgpException(446, "CAsnParser: expect Set tag to end");
		}
		EndElement();
	}

	/// <summary>
	/// Must be called inside an element. Indefinite: true until the next two bytes are 00 00.
	/// Definite: true while fewer content bytes than the length have been read.
	/// </summary>
	public bool HasMoreChildren()
	{
		byte[] bytes;
		bool result;

		if (current == null)
			throw new PgpException(446, "CAsnParser: hasMoreChild() must been invoked after beginElement().");
		if (current.IsIndefinite())
		{
			bytes = PeekBytes(2);
			result = bytes[0] != 0 || bytes[1] != 0;
		}
		else
		{
			result = current.bytesRead < current.expectedLength;
		}
		return result;
	}
	#endregion Tag/Element methods

	public byte[] ReadOctetString()
	{
		// Consumes the whole element as GetElementSize measures it, so the result includes the tag
		// and length bytes as well as the content.
		return ReadBytes(GetElementSize());
	}

	/// <returns>
	/// 1. For non-constructed: return the content but not include tag and length.
	/// 2. For constructed: return all the content includes the children but not include the tag and length.
	/// </returns>
	public byte[] ReadValueBytes()
	{
		int tag = ReadTagValue();
		long length = ReadDefiniteLength();
		byte[] value;
		if (-1 == length)
		{
			// The scan below stops at the first 00 00 pair, which in constructed content could be
			// a child's end marker.
			if (0 != (0x20 & tag)) //constructed
			{
				throw new PgpException(446, "CAsnParser: Indefinite element contains children.");
			}
			value = ReadUntilEndOfContents();
		}
		else if (length <= 0x7FFFFFFF)
		{
			value = ReadBytes((int)length);
		}
		else
		{
			throw new PgpException(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
		}
		return value;
	}

	public int ReadInteger()
	{
		return ReadInt32();
	}

	public byte[] ReadBitString()
	{
		byte[] value = ReadValueBytes();

		// The first content byte is the unused-bits count and must be 0 to 7. It is stripped from
		// the result, and a lone count byte yields CryptoSettings.a.
		if (value.Length == 0 || value[0] > 7)
		{
			throw new PgpException(446, "CAsnParser: invalid bitString.");
		}
		if (value.Length == 1)
		{
			return CryptoSettings.a;
		}
		byte[] bits = new byte[value.Length - 1];
		ArrayUtil.U(value, 1, bits, 0, bits.Length);
		return bits;
	}

	public int ReadInt32()
	{
		byte[] value = ReadValueBytes();
		if (value.Length > 4)
		{
			throw new PgpException(446, "CAsnParser: Int32 value is too long (> 4 bytes).");
		}
		// Shorter negative values are sign-extended with 0xFF to four bytes before
		// StringHelper2.aR; for example, 0xFF 0x7F becomes FF FF FF 7F.
		if (value.Length < 4 && value[0] >= 128)
		{
			byte[] extended = new byte[4];
			for (int i = 0; i < 4 - value.Length; i++)
				extended[i] = 0xff;
			int target = 4 - value.Length;
			for (int source = 0; target < extended.Length; source++)
			{
				extended[target] = value[source];
				target++;
			}
			value = extended;
		}
		int result = StringHelper2.aR(value);
		return result;
	}

	public bool ReadBoolean()
	{
		// All three bytes are checked before any are consumed; only content 0x00 or 0xFF is
		// accepted, and 0xFF means true.
		byte[] bytes = PeekBytes(3);
		if (bytes[0] != 0x01)
		{
			throw new PgpException(446, "CAsnParser: Expect bool.");
		}
		if (bytes[1] != 1)
		{
			throw new PgpException(446, "CAsnParser: Invalid length for bool.");
		}
		if (bytes[2] != 0 && (bytes[2] & 0xff) != 0xff)
		{
			throw new PgpException(446, "CAsnParser: Invalid value for bool.");
		}
		Skip(3);
		return ((bytes[2] & 0xff) == 0xff);
	}

	public void ReadNull()
	{
		// Accepts only the exact bytes 05 00, which are consumed once both checks pass.
		byte[] bytes = PeekBytes(2);
		if (bytes[0] != 5)
		{
			throw new PgpException(446, "CAsnParser: Expect NULL.");
		}
		if (bytes[1] != 0)
		{
			throw new PgpException(446, "CAsnParser: Invalid length for NULL.");
		}
		Skip(2);
	}

	public string ReadOid()
	{
		byte[] value = ReadValueBytes();

		if (value.Length == 0)
		{
			throw new PgpException(446, "CAsnParser: Invalid length for OID.");
		}

		StringBuilder sb = new StringBuilder();
		int[] arrParts = new int[255];
		// Slot 0 is left free because the first subidentifier holds two arcs; parsing starts at
		// slot 1, and the split below fills slot 0.
		int nPart = 1;
		int n1 = 0;
		int i = 0;
		int x = 0;
		int nOIDLen = value.Length;

		while (i < nOIDLen)
		{
			n1 = 0;
			// Each subidentifier is base 128 with the high bit marking continuation; the check
			// stops a value that would overflow 32 bits on the next shift.
			while (i < nOIDLen)
			{
				x = value[i] & 0xff;
				n1 = (n1 << 7) + (x & 0x7F);
				i++;
				if ((x & 0x80) == 0)
					break;
				if ((n1 & 0xFE000000) != 0)
				{
					throw new PgpException(446, "CAsnParser: failed to parse ParseOID");
				}
			}
			arrParts[nPart++] = n1;
			// A 254th subidentifier fills the array and throws.
			if (nPart == arrParts.Length)
			{
				throw new PgpException(446, "CAsnParser: failed to parse ParseOID (too many OID parts)");
			}
		}

		// Example: content 0x60 0x86 0x48 gives 96 and 6*128+72 = 840, and 96 splits into 2 and
		// 16, so the result is "2.16.840".
		arrParts[0] = arrParts[1] / 40;
		arrParts[1] = arrParts[1] % 40;

		for (int n = 0; n < nPart; n++ )
		{
			if (n > 0)
			{
				sb.Append(".");
			}
			sb.Append(arrParts[n]);
		}
		string strResult = sb.ToString();
		return strResult;
	}

	public byte[] ReadRawValue()
	{
		return ReadValueBytes();
	}

	public string ReadUtf8String()
	{
		return ReadAnyString();
	}

	public string ReadT61String()
	{
		return ReadAnyString();
	}

	public string ReadAnyString()
	{
		byte[] value = ReadValueBytes();
		string text = StringHelper2.aU(value);
		return text;
	}

	public byte[] ReadRawBytes()
	{
		return ReadValueBytes();
	}

	public string ReadAsciiString()
	{
		byte[] value = ReadValueBytes();
		string text = StringHelper2.aH(value);
		return text;
	}

	public string ReadBmpString()
	{
		byte[] value = ReadValueBytes();

		if (value.Length % 2 != 0)
		{
			throw new PgpException(446, "CAsnParser: Invalid length for BMPString.");
		}
		StringBuilder sb = new StringBuilder();
		// Each byte pair, high byte first, forms one character; for example, 0x00 0x41 gives 'A'.
		for (int i = 0; i < value.Length; i += 2)
		{
			char[] arrC = new char[1];
			for (int n = 0; n < 1; n++ )
			{
				arrC[n] = (char)((((int)value[i] & 0xff) << 8) | ((int)value[(i + 1)] & 0xff));
			}
			sb.Append(arrC);
		}
		return sb.ToString();
	}

	public string ReadTimeString()
	{
		// The tag is only peeked; the chosen reader consumes the whole element.
		int tag = ReadTag();
		string time;
		if (tag == 0x17)
		{
			time = ReadUtcTimeString();
		}
		else if (tag == 0x18)
		{
			time = ReadGeneralizedTimeString();
		}
		else
		{
			throw new PgpException(446, "CAsnParser: Invalid tag for Time.");
		}
		return time;
	}

	public DateTimeValue ReadTime()
	{
		int tag = ReadTag();
		if (tag == 0x17)
		{
			// ParseAsn1Time gets true for UTCTime (0x17) and false for GeneralizedTime (0x18).
			return DateTimeValue.ParseAsn1Time(ReadUtcTimeString(), true);
		}
		else if (tag == 0x18)
		{
			return DateTimeValue.ParseAsn1Time(ReadGeneralizedTimeString(), false);
		}
		throw new PgpException(446, "CAsnParser: Invalid tag for Time.");
	}

	public string ReadUtcTimeString()
	{
		byte[] value = ReadValueBytes();
		String text = StringHelper2.aU(value);
		return text;
	}

	public string ReadGeneralizedTimeString()
	{
		byte[] value = ReadValueBytes();
		string text = StringHelper2.aU(value);
	   return text;
	}
}

/// <summary>
/// One stack entry, linked to its parent through previous and to its child through next. In the
/// parser, expectedLength is the decoded length and bytesRead the content consumed. In the builder,
/// bytesRead counts content written and startPosition marks where the length bytes go.
/// </summary>
internal sealed class Asn1Element : Asn1Base
{
	public int tag; //identifier
	//For definite-length, expectedLength holds the length and bytesRead holds the used bytes.
	//For indefinite-length, expectedLength holds -1.
	public long expectedLength;
	public long bytesRead;
	public int startPosition;
	public bool IsIndefinite()
	{
		return (expectedLength == -1);
	}

	public Asn1Element previous = null;
	public Asn1Element next = null;
}

}
