/*
 * Reads and writes the header of an initial context token: tag 0x60, a DER length, tag 6, the OID
 * length and the OID bytes, followed by payloadLength bytes of token. The reading constructor
 * checks each field and accepts only MechOid, so mechType is always those nine bytes. The writing
 * constructor is paired with WriteHeader and GetHeaderLength, whose length arithmetic must agree
 * with _writeLength and _lengthOfLength.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Utility class for constructing and decoding initial context token headers.
	/// </summary>
	internal class GssTokenHeader
	{
		public static byte[] MechOid = {
											 (byte) 0x2A, (byte) 0x86, (byte) 0x48, (byte) 0x86,
											 (byte) 0xF7, (byte) 0x12, (byte) 0x01, (byte) 0x02,
											 (byte) 0x02};
		public byte[] mechType = null; // store id here
		public int payloadLength = 0;
		/// <summary>
		/// Reads the header from the buffer
		/// </summary>
		/// <param name="derQuantum">buffer containing token</param>
		public GssTokenHeader(PacketReader derQuantum)
		{
			// Only the APPLICATION CONSTRUCTED tag 0x60 is accepted.
			int tag = derQuantum.aB();
			// Got to be an ASN.1 of type APPLICATION CONSTRUCTED
			if (tag != 0x60)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unknown GSS Token tag."));
			}
			int length = derQuantum.aB();
			// Long form: the low seven bits give the count of length bytes, at most four, for
			// example 0x82 0x01 0x2C gives 300.
			if ((length & 0x80) != 0)
			{
				length &= 0x7F;
				if (length < 0 || length > 4)
				{
					throw ExceptionFactory.CreateDefaultError(new ErrorReport("Illegal GSS Token length."));
				}
				int multipleByteLen = 0;
				while (length-- > 0)
				{
					multipleByteLen <<= 8;
					multipleByteLen += 0xFF & (derQuantum.aB());
				}
				// A four-byte length with its top bit set shifts into a negative int and is
				// rejected here.
				if (multipleByteLen < 0)
				{
					throw ExceptionFactory.CreateDefaultError(new ErrorReport("Illegal GSS Token length."));
				}
				length = multipleByteLen;
			}
			int oidtag = derQuantum.aB();// OBJECT IDENTIFIER tag
			if (oidtag != 6)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unknown GSS Token MechType Type."));
			}
			int oidlen = derQuantum.aB();
			mechType = derQuantum.vE(oidlen);
			if (!KerberosCipher.BytesEqual(MechOid, mechType))
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unknown GSS Token MechType OID."));
			}
			// The outer length covers the OID tag and length bytes (the 2) plus the OID, so an
			// outer length of 48 with a nine-byte OID leaves 37 payload bytes.
			payloadLength = (length - mechType.Length) - 2;
			if (payloadLength < 0)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("Illegal GSS Token length."));
			}
		}
		/// <summary>
		/// Constructs a header for a token of the specified length.
		/// </summary>
		/// <param name="tokenLen">length of the token that follows</param>
		public GssTokenHeader(int tokenLen)
		{
			mechType = MechOid;
			payloadLength = tokenLen;
		}
		/// <summary>
		/// Writes the header when creating an authentication token
		/// </summary>
		/// <param name="derQuantum">buffer containting the encoded token</param>
		/// <returns>length of the encoded header</returns>
		public int WriteHeader(TokenWriter derQuantum)
		{
			// Counts the 0x60 tag, the two bytes 06 09 and the OID; the size of the length field
			// is added below once it has been written.
			int rMeLe = 1 + mechType.Length + 2;   // account for 60 & len 
			derQuantum.vm(0x60);
			// The DER length covers everything after it: OID tag and length (2), OID and payload.
			int oidLen = mechType.Length + payloadLength + 2;
			rMeLe += _writeLength(oidLen, derQuantum);
			derQuantum.vm(0x06);
			// The OID length is written as a fixed 9, which holds because mechType is always
			// MechOid.
			derQuantum.vm(0x09);
			derQuantum.vQ(mechType);
			int retVal = rMeLe;
			return retVal;
		}
		/// <summary>
		/// calculates total length of the header
		/// </summary>
		/// <returns>total length</returns>
		public int GetHeaderLength()
		{
			int oidLen = mechType.Length + payloadLength + 2;
			// Must equal what WriteHeader returns; for a 100-byte payload the inner length is 111,
			// so the header is 1 + 1 + 9 + 2 = 13 bytes.
			int retVal = 1 + _lengthOfLength(oidLen) + mechType.Length + 2;
			return retVal;
		}
		/// <summary>
		/// returns the length of the token that follows the header
		/// </summary>
		/// <returns>the payload length</returns>
		public int GetPayloadLength()
		{
			int retVal = this.payloadLength;
			return retVal;
		}
		/// <summary>
		/// encode the length in ASN.1 format and place it inside the token
		/// </summary>
		private int _writeLength(int length, TokenWriter derQuantum)
		{
			int retVal = 0; // length of ASN.1 encoded length
			// Short form below 128, otherwise 0x80 plus the count of big-endian bytes that follow;
			// 300 is written as 82 01 2C and 3 is returned.
			if (length < 128)
			{
				derQuantum.vm((byte)length);
				retVal = 1;
			}
			else if (length < (1 << 8))
			{
				derQuantum.vm(0x81);
				derQuantum.vm((byte)length);
				retVal = 2;
			}
			else if (length < (1 << 16))
			{
				derQuantum.vm(0x82);
				derQuantum.vm((byte)(length >> 8));
				derQuantum.vm((byte)length);
				retVal = 3;
			}
			else if (length < (1 << 24))
			{
				derQuantum.vm(0x83);
				derQuantum.vm((byte)(length >> 16));
				derQuantum.vm((byte)(length >> 8));
				derQuantum.vm((byte)length);
				retVal = 4;
			}
			else
			{
				derQuantum.vm(0x84);
				derQuantum.vm((byte)(length >> 24));
				derQuantum.vm((byte)(length >> 16));
				derQuantum.vm((byte)(length >> 8));
				derQuantum.vm((byte)length);
				retVal = 5;
			}
			return retVal;
		}
		/// <summary>
		/// calculate the length of the ASN1 length encoding of the specified length
		/// </summary>
		private int _lengthOfLength(int length)
		{
			// Uses the same thresholds as _writeLength and must stay in step with it, so
			// GetHeaderLength matches the bytes WriteHeader writes.
			int retVal = 1;
			if (length < (1 << 7))
			{
				retVal = 1;
			}
			else if (length < (1 << 8))
			{
				retVal = 2;
			}
			else if (length < (1 << 16))
			{
				retVal = 3;
			}
			else if (length < (1 << 24))
			{
				retVal = 4;
			}
			else
			{
				retVal = 5;
			}
			return retVal;
		}
	}
}
