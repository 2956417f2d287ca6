/*
 * Encodes and decodes MySQL protocol packets and maps between several sets of column type codes,
 * all as static methods whose only state is the public MaxPacketSize field. On the read side, the
 * header helpers take a 3-byte little-endian length and a sequence byte. ReadLengthEncodedInt and
 * the string readers built on it feed the OK, error, EOF and column-definition parsers, and the
 * OK, error and EOF parsers begin with vC(4) to pass over the 4 header bytes. IndexRowBuffer and
 * IndexBinaryRow copy no values; they store an offset and a length (-1 for NULL) per column in a
 * ColumnBuffer. On the write side, the execute writers emit a null bitmap, then one type code per
 * parameter from MapToFieldType, then each non-null value through WriteParameterValue or
 * WriteParameterValueFromObject, which rely on WriteLengthEncodedInt, WriteStringValue and
 * WriteBinaryValue.
 */
using System;
using System.Text;
using System.IO;

namespace Archiving {
	/// <summary>
	/// Every member is static, so the class is used as a set of helpers, and the only shared value
	/// is MaxPacketSize, which is public and writable.
	/// </summary>
	internal class PacketCodec
	{
        //This is the maximum value of a 3-byte integer.
        public static long MaxPacketSize = 16777215;

		/// <summary>
		/// Prefixes the payload with a 4-byte header: the payload length as 3 little-endian bytes,
		/// then packetNumber. Only the low 24 bits of the length are stored, so the payload must
		/// not exceed MaxPacketSize. Example: a 300-byte payload with packet number 2 gives header
		/// bytes 0x2C 0x01 0x00 0x02, followed by the 300 bytes, for 304 bytes in all.
		/// </summary>
		public static byte[] FramePacket(byte[] array, byte packetNumber)
		{
			// allocate a buffer that is 4 bytes bigger then the source buffer so
			// it can store the header before the source buffer data
			byte[] dest = new byte[array.Length + 4];

			// write the packet length
			dest[0] = (byte)(array.Length & 0xff);
			dest[1] = (byte)((array.Length & 0xff00) >> 8);
			dest[2] = (byte)((array.Length & 0xff0000) >> 16);

			// write the packet number
			dest[3] = packetNumber;

			ArrayUtil.n(array, 0, dest, 4, array.Length);

			return dest;
		}

		/// <summary>
		/// Returns the first payload byte, which sits right after the 4-byte header at index 4. An
		/// array shorter than 5 bytes throws instead of reading past the header.
		/// </summary>
		public static int ReadCommandByte(byte[] packetHeader)
		{
			if (packetHeader.Length < 5)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport(MessageTranslator.Format("Cannot read bytes from the stream.", new object[0])));
			}
			return packetHeader[4] & 0xff;
		}

		// reads the 1-byte packet number
		public static int ReadSequenceId(byte[] packetHeader)
		{
			// Index 3 holds the packet number that FramePacket writes, so at least 4 bytes are
			// needed.
			if (packetHeader.Length < 4)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport(MessageTranslator.Format("Cannot read bytes from the stream.", new object[0])));
			}
			return packetHeader[3] & 0xff;
		}

		// this function will read an encoded integer in the stream
		public static long ReadLengthEncodedInt(IPacketReader reader)
		{
			// The first byte alone decides how much more is read. Example: a first byte of 42 is
			// returned as 42 with no further bytes read. Callers such as ReadLengthEncodedString
			// treat the -1 returned for 251 as NULL.
			int num = reader.aB();
			// First-byte values below 251 are returned as they are, and 251 (NULL) gives -1. 252, 253
			// and 254 select 2-, 3- and 8-byte values, and 255 throws.
			if (num < 251)
            {
				return (long) num;
			}
			else if (num == 251)
			{
				return -1L;
			}
			else if (num == 252)
			{
				return reader.aN();
			}
			else if (num == 253)
			{
				return reader.aQ();
			}
			else if (num == 254)
			{
				return reader.au();
			}
            else
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Cannot write bytes to the stream."));
            }
		}

		// reads a length-encoded string from the packet and decodes it
		// will return null if length is less than 0
		public static string ReadLengthEncodedString(IPacketReader reader, Encoding encoding)
		{
			// The long result is cast to int. A -1 from the 251 marker returns null without
			// reading anything more, while every length of 0 or above, including 0, is passed to
			// SY.
			int num = (int)ReadLengthEncodedInt(reader);
			if (num >= 0)
			{
				string result = reader.SY(num, encoding);
				return result;
			}
			return null;
		}

		// reads a string from the packet and decodes it
		public static string ReadStringWithLength(IPacketReader reader, Encoding encoding)
		{
			// Unlike ReadLengthEncodedString, this takes its length from Fm and has no NULL case.
			// ReadHandshake and ReadOkPacket use it for the message at the end of their packets.
			int length = reader.Fm();
			string text = reader.SY(length, encoding);
			return text;
		}

		// parses the packet header for correct information
		public static int ReadPacketLength(byte[] header)
		{
			// Returns the total packet size with the header included: the 3-byte little-endian
			// payload length plus 3 length bytes and 1 sequence byte. Example: header bytes 0x2C
			// 0x01 0x00 give 300 + 4 = 304, the same size that FramePacket produces for a 300-byte
			// payload. Only the first 3 bytes are read, so header must hold at least that many.
			int num = header[0] & 0xFF;
			int num2 = header[1] & 0xFF;
			int num3 = header[2] & 0xFF;
			int result = ((num3 << 16) | (num2 << 8) | num) + 3 + 1;
			return result;
		}

		//reads an error packet coming from the reader stream
		public static ErrorPacket ReadHandshake(IPacketReader reader, int flags, Encoding encoding)
		{
			// Parses an error packet in this order: the byte after the header, which must be 255,
			// then the error code, an optional marker and SQL state, and then the message. The
			// three strings start empty, so without bit 512 in flags the marker and the SQL state
			// stay "".
			string text = "";
			string sqlState = "";
			string message = "";

			//first 4 bytes have been read (which we don't need)
			reader.vC(4);

			int num = reader.aB();
			// Any other first byte means this is not an error packet, so parsing stops here rather
			// than misreading the fields that follow.
			if (num != 255)
			{
				throw new ProtocolException(1, MessageTranslator.Format("Invalid packet header.", new object[0]));
			}

			short errorCode = (short)reader.aN();

			//next byte will have a # in it, pound sign, if the 4.1+ protocol is used
			if ((flags & 512) > 0)
			{
				text = reader.SY(1, encoding);
				sqlState = reader.SY(5, encoding);
			}
			message = PacketCodec.ReadStringWithLength(reader, encoding);
			ErrorPacket errorPacket = new ErrorPacket();
			errorPacket.Initialize(errorCode, text, sqlState, message);
			return errorPacket;
		}

		//reads an eof packet from the reader stream
		public static EofPacket ReadEofPacket(IPacketReader reader)
		{
			// first four bytes have been read (which we don't need)
			reader.vC(4);

			// The fields are read in a fixed order and passed straight to the EofPacket
			// constructor. The first value is taken as it is, with no check like the ones the OK
			// and error parsers make.
			short num = (short)reader.aB();

			int num2 = reader.aE();
			short mySQLServerStatus = (short)reader.aN();
			short mySQLWarningCount = (short)reader.aN();
			// This byte is read only to move past it, and its value is not kept.
			reader.aB();
			short num3 = (short)reader.aN();
			EofPacket eofPacket = new EofPacket(num, num2, mySQLServerStatus, mySQLWarningCount, num3);
			return eofPacket;
		}

        // reads a response packet from the reader stream, calculating what data
        // is sent back based on the passed in flags
        public static OkPacket ReadOkPacket(IPacketReader reader, int flags, Encoding encoding)
		{
			// Parses an OK packet. After the 4 header bytes, the next byte must be 0. Then come
			// two length-encoded integers, then zero, one or two shorts depending on flags, and
			// finally a message. Fields that are not read keep their initial value of 0.
			int field_count = 0;
			long affected_rows = 0L;
			short last_inserted_id = 0;
			short num2 = 0;
			reader.vC(4);
			int num3 = reader.aB();
			if (num3 != 0)
            {
				throw new ProtocolException(1, MessageTranslator.Format("Invalid packet header.", new object[0]));
			}
            
			field_count = (int)ReadLengthEncodedInt(reader);
			affected_rows = ReadLengthEncodedInt(reader);
			// Bit 512 is tested first, so when both 512 and 8192 are set, two shorts are read.
			// With only 8192 set, one short is read and num2 stays 0. With neither set, both stay
			// 0.
			if ((flags & 512) > 0)
			{
				last_inserted_id = (short)reader.aN();
				num2 = (short)reader.aN();
			}
            else if ((flags & 8192) > 0)
            {
                last_inserted_id = (short)reader.aN();
            }

            var str = PacketCodec.ReadStringWithLength(reader, encoding);
			var okPacket = new OkPacket();
			okPacket.Initialize(field_count, affected_rows, last_inserted_id, num2, str);
			return okPacket;
		}


		// reads a column definition packet from the reader stream
		public static ColumnDefinition2 ReadColumnDefinition(IPacketReader reader, Encoding encoding, bool flag)
		{
			// The definition's length and sequence byte are read from reader first. The body is
			// then read as one block of num bytes, and the fields are parsed from a new
			// PacketReader built on that block rather than from reader. The six length-encoded
			// strings are read in this order, and any one sent with the 251 marker becomes null.
			int num = reader.aQ();
			int sequence = reader.aB();
			byte[] bytes = reader.vE(num);
			PacketReader fieldReader = new PacketReader(bytes);

			string s3 = ReadLengthEncodedString(fieldReader, encoding);
			string s4 = ReadLengthEncodedString(fieldReader, encoding);
			string s5 = ReadLengthEncodedString(fieldReader, encoding);
			string s6 = ReadLengthEncodedString(fieldReader, encoding);
			string s7 = ReadLengthEncodedString(fieldReader, encoding);
			string s8 = ReadLengthEncodedString(fieldReader, encoding);

			// filler
			fieldReader.aB();

			short num2 = (short)fieldReader.aN();
			int num3 = fieldReader.aE();
			int num4 = fieldReader.aB();
			short num5 = (short)fieldReader.aN();
			byte lastByte = (byte)fieldReader.aB();
			string text = null;
			if (fieldReader.aS())
			{
				// Skip the two filler bytes.
				fieldReader.vC(2);
			}

			// flag decides whether a trailing value is read. When flag is false, text stays null.
			if (flag)
			{
				int num6 = fieldReader.aE();
				text = fieldReader.SY(num6, encoding);
			}
			var column = new ColumnDefinition2(num, sequence, s3, s4, s5, s6, s7, s8, num2, num3, num4, num5, lastByte, text);
			return column;
		}

		// checks that a column value of the given length fits in the rest of the buffer
		private static int CheckedLength(long length, byte[] buffer, int offset)
		{
			// Writing the bound as length > buffer.Length - offset avoids adding offset and
			// length, which could overflow int. The long parameter lets an 8-byte length be
			// checked before it is cast. Example: with a 20-byte buffer, offset 15 and length 10
			// throws because only 5 bytes remain, while length 5 passes and returns 5. An offset
			// equal to buffer.Length is accepted with length 0.
			if (length < 0 || offset < 0 || offset > buffer.Length || length > buffer.Length - offset)
			{
				throw new ProtocolException(1, MessageTranslator.Format("Cannot read bytes from the stream.", new object[0]));
			}
			return (int)length;
		}

		/// <summary>
		/// Walks a text-format row starting after its 4-byte header. For each of the first
		/// columnCount columns, it records the offset of the data in m and its length in d, with d
		/// = -1 for NULL. No values are copied, so buffer must stay unchanged while those offsets
		/// are in use, and rowBuffer.Columns needs at least columnCount entries.
		/// </summary>
		public static void IndexRowBuffer(ColumnBuffer rowBuffer, byte[] buffer, int columnCount)
		{
			int packetIndex = 4;
			int i = 0;
			try
			{
				int length;
				ColumnInfo2 column;
				while (i < columnCount)
				{
					// Each column starts with a length prefix in the same format as
					// ReadLengthEncodedInt. Example: bytes 0x03 'a' 'b' 'c' at index 4 give length
					// 3, with m = 5 and d = 3, and the next column starts at index 8.
					int num3 = buffer[packetIndex++] & 0xff;
					if (num3 < 251)
					{
						length = num3;
					}
					else if (num3.Equals(0xfb))
					{
						length = -1;
					}
					else if (num3.Equals(0xfc))
					{
						// The two bytes are little-endian: 0xFC 0x2C 0x01 gives 300, and the index
						// then moves past the two length bytes.
						length = (((buffer[packetIndex + 1] & 0xff) << 8) | (buffer[packetIndex] & 0xff));
						packetIndex += 2;
					}
					else if (num3.Equals(0xfd))
					{
						length = ((((buffer[packetIndex + 2] & 0xff) << 0x10) | ((buffer[packetIndex + 1] & 0xff) << 8)) | (buffer[packetIndex] & 0xff));
						packetIndex += 3;
					}
					else if (num3.Equals(0xfe))
					{
						// The 8-byte value is checked against the bytes that follow the length
						// field, at packetIndex + 8. A huge or negative value therefore throws
						// before the cast to int.
						length = CheckedLength(IPacketReader.L(buffer, packetIndex), buffer, packetIndex + 8);
						packetIndex += 8;
					}
					else
					{
						// A first byte of 0xFF is treated as NULL here, instead of throwing as
						// ReadLengthEncodedInt does.
						length = -1;
					}
					if (length > -1)
					{
						// Every non-NULL length is checked against the rest of the buffer, so a
						// length that runs past the end throws instead of storing an offset beyond
						// the data.
						length = CheckedLength(length, buffer, packetIndex);
					}
					column = rowBuffer.Columns[i];
					column.m = packetIndex;
					column.d = length;
					if (length > -1)
					{
						// A NULL column uses only its one marker byte, so the next column begins
						// right after it.
						packetIndex += length;
					}
					i++;
				}
			}
			catch (Exception innerException)
			{
				// Any failure is rethrown as a ProtocolException with code 1. This includes an
				// index running past the end while a length prefix is read, and the
				// ProtocolException from CheckedLength.
				throw new ProtocolException(1, ErrorDefinition.GetMessage(innerException));
			}
		}

		// reads the column values in a Row packet.
		public static void IndexBinaryRow(ColumnBuffer rowBuffer, byte[] buffer, int columnCount, ColumnDefinition[] columns)
		{
			// Indexes a binary-format row the same way IndexRowBuffer does, storing an offset in m
			// and a length in d for each column. Here the sizes come from a null bitmap and each
			// column's type instead of always from a length prefix. The bitmap starts at index 5,
			// after the 4-byte header and one more byte, and the values follow right after it.
			int num4;
			int num = 0;

			// The bitmap needs columns.Length + 2 bits, rounded up to whole bytes, because the
			// bits start at offset 2. Example: 3 columns give (3 + 9) / 8 = 1 byte and 7 columns
			// give 2 bytes, so the values start at index 6 or 7.
			int num6 = (columns.Length + 9) / 8;

            byte[] array2 = new byte[num6];
            
            for (int i3 = 0; i3 < num6; ++i3)
            {
                array2[i3] = buffer[(num + 5) + i3];
            }
            num = 5 + num6;

			try
			{
				int i4 = 0;

				while (i4 < columnCount)
				{
					ColumnInfo2 column = rowBuffer.Columns[i4];
					// Column i's NULL bit is bit (i + 2) % 8 of byte (i + 2) / 8. Example: column
					// 0 uses byte 0 bit 2, and column 6 uses byte 1 bit 0.
					int num8 = (i4 + 2) / 8;
					int num9 = (i4 + 2) % 8;
					int num10 = ((((array2[num8] & 0xff) >> num9) & 1) == 1) ? 1 : 0;
					if (num10 != 0)
					{
						// A NULL column takes no bytes, so num is not advanced and m points at
						// where the next value begins.
						column.m = num;
						column.d = -1;
					}
					else
					{
						// Fixed-width types take their size from the Precision code without
						// reading a prefix, and only the default branch reads a length-encoded
						// prefix. Example: code 10 gives 2 bytes and code 8 gives 8 bytes.
						switch (columns[i4].Precision())
						{
							case 12:
								// For code 12 the SystemDataType entry decides. When ContainsItem
								// matches BIT, num moves one byte on and the value takes 1 byte.
								// Otherwise the value takes 8 bytes.
								if (StringUtil2.ContainsItem("BIT", columns[i4].LookupValue("SystemDataType")))
								{
									num += 1;
									num4 = 1;
								}
								else
								{
									num4 = 8;
								}
								break;
							case 11:
								// For code 11, YEAR columns take 2 bytes and all others take 4.
								if (StringUtil2.ContainsItem("YEAR", columns[i4].LookupValue("SystemDataType")))
								{
									num4 = 2;
								}
								else
								{
									num4 = 4;
								}
								break;
							case 10:
								num4 = 2;
								break;
							case 14:
								num4 = 1;
								break;
							case 8:
								num4 = 8;
								break;
							case 15:
								num4 = 4;
								break;
							default:
	                            // When ContainsItem matches "13" against the MySQLProviderType
	                            // entry, the column takes 2 bytes. All other columns read a length
	                            // prefix in the same format as IndexRowBuffer.
	                            if (StringUtil2.ContainsItem((13).ToString(), columns[i4].LookupValue("MySQLProviderType")))
	                            {
	                                num4 = 2;
	                            }
	                            else
	                            {
	                                int num12 = 255 & buffer[num++];
	                                if (num12 < 251)
	                                {
	                                    num4 = num12;
	                                }
	                                else if (num12 == 251)
	                                {
	                                    num4 = -1;
	                                }
	                                else if (num12 == 252)
	                                {
	                                    // The decoding is little-endian, as in IndexRowBuffer.
	                                    // Because << binds tighter than &, each byte is shifted
	                                    // before it is masked. Example: 0xFC 0x2C 0x01 gives 300.
	                                    num4 = (65280 & buffer[(num + 1)] << 8) + (255 & buffer[num]);
	                                    num += 2;
	                                }
	                                else if (num12 == 253)
	                                {
	                                    num4 = ((((16711680 & buffer[(num + 2)] << 16) + (65280 & buffer[(num + 1)] << 8)) + (255 & buffer[num])));
	                                    num += 3;
	                                }
	                                else if (num12 == 254)
	                                {
	                                    num4 = CheckedLength(IPacketReader.L(buffer, num), buffer, num + 8);
	                                    num += 8;
	                                }
	                                else
	                                {
	                                    num4 = -1;
	                                }
	                            }
	                            break;
						}
						if (num4 > -1)
						{
							// As in IndexRowBuffer, every non-NULL size, whether fixed or read
							// from a prefix, must fit in the rest of buffer.
							num4 = CheckedLength(num4, buffer, num);
						}
						column.m = num;
						column.d = num4;
						if (num4 > -1)
						{
							num += num4;
						}
					}
					i4++;
				}
			}
			catch (Exception innerException)
			{
				// Errors are rethrown as ProtocolException with code 1, the same as in
				// IndexRowBuffer.
				throw new ProtocolException(1, ErrorDefinition.GetMessage(innerException));
			}
		}

		// sends a ping message to the server
		public static void WritePingCommand(BufferWriter writer)
		{
			// Writes only the ping command byte 14, with no payload. Any exception is rethrown as
			// ProtocolException with code 3, the code that WritePrepareCommand and
			// WriteCloseStatement also use.
			try
			{
				// write ping command
				writer.vm(14);
			}
			catch (Exception innerException)
			{
				throw new ProtocolException(3, ErrorDefinition.GetMessage(innerException));
			}
		}

		/// <summary>
		/// Writes command byte 22, then passes the SQL text and encoding to Sx. Any failure becomes
		/// ProtocolException with code 3.
		/// </summary>
		public static void WritePrepareCommand(BufferWriter writer, string commandText, Encoding encoding)
		{
			try
			{
				writer.vm(22);
				writer.Sx(commandText, encoding);
			}
			catch (Exception innerException)
			{
				throw new ProtocolException(3, ErrorDefinition.GetMessage(innerException));
			}
		}

		/// <summary>
		/// Builds the body for command byte 23 in this order: the statement id, 0, 1, a null
		/// bitmap, 1 again, one pair of values per parameter, then the values of the non-null
		/// parameters. Unlike the ping, prepare and close writers, it does not wrap exceptions.
		/// </summary>
		public static void WriteExecuteStatement(BufferWriter writer, int statementId, ParameterCollection parameters, Encoding encoding)
		{
			int num = parameters.Count;
			bool[] flagArray1 = new bool[num];
			int i = 0;
			while (i < num)
			{
				// A parameter counts as null when A() returns null. These flags decide both the
				// bitmap bits and which values are written later.
				flagArray1[i] = parameters.w(i).A() == null;
				i++;
			}
			writer.vm(23);
			writer.vi(statementId);
			writer.vm(0);
			writer.vi(1);
			// The bitmap has one bit per parameter, rounded up to whole bytes, and unlike the row
			// bitmap it has no bit offset. Example: 10 parameters give 2 bytes, and a null
			// parameter 9 sets bit 1 of byte 1, making that byte 0x02.
			byte[] buffer = new byte[(num + 7) / 8];
			if (num > 0)
			{
				for (i = 0; i < flagArray1.Length; i++)
				{
					int index = i / 8;
					int num3 = i % 8;
					if (flagArray1[i])
					{
						buffer[index] = (byte)(buffer[index] | ((byte)(((byte) 1) << num3)));
					}
				}
			}
			writer.vQ(buffer);
			writer.vm(1);
			int[] numArray = new int[num];
			for (i = 0; i < num; i++)
			{
				ArgumentValue parameter = parameters.w(i);
				// Each parameter's b() code is mapped with MapToFieldType and kept in numArray, so
				// that the value loop below writes each value in the form matching the code sent
				// here. Example: a code of 16 maps to 253, which WriteParameterValue writes as a
				// length-encoded string.
				int num4 = PacketCodec.MapToFieldType(parameter.b());
				bool flag = false;
				writer.vm(num4);
				writer.vm(flag ? 0x80 : 0);
				numArray[i] = num4;
			}
			for (i = 0; i < num; i++)
			{
				// Null parameters get no value bytes, because the bitmap alone marks them.
				// WriteParameterValue expects a non-null value.
				if (!flagArray1[i])
				{
					ArgumentValue parameter2 = parameters.w(i);
					PacketCodec.WriteParameterValue(writer, numArray[i], parameter2, encoding);
				}
			}
		}


		/// <summary>
		/// Writes the same body as WriteExecuteStatement, but the parameters come as pairs in
		/// values: the value at index 2i and its type code, a boxed int, at 2i + 1. An odd trailing
		/// element is dropped by the division by 2. Example: { "a", 16, null, 3 } gives two
		/// parameters, a bitmap byte of 0x02 for the null second one, type codes 253 and 1, and "a"
		/// as the only value written.
		/// </summary>
		public static void WriteExecuteStatementArgs(BufferWriter writer, int statementId, Encoding encoding, object[] values)
		{
			bool[] flagArray = new bool[values.Length / 2];
			for (int i = 0; i < (values.Length / 2); i++)
			{
				flagArray[i] = values[i * 2] == null;
			}
			writer.vm(0x17);
			writer.vi(statementId);
			writer.vm(0);
			writer.vi(1);
			byte[] array = new byte[(values.Length / 2 + 7) / 8];
			if ((values.Length / 2) > 0)
			{
				for (int i = 0; i < flagArray.Length; i++)
				{
					int index = i / 8;
					int num4 = i % 8;
					if (flagArray[i])
					{
						array[index] |= (byte)(((byte) 1) << num4);
					}
				}
			}
			writer.vQ(array);
			writer.vm(1);
			int[] numArray = new int[(int)(values.Length / 2L)];
			for (int i = 0; i < (values.Length / 2); i++)
			{
				// This cast throws unless the odd-index element is a boxed int.
				int num5 = (int)values[(2 * i) + 1];
				int num6 = PacketCodec.MapToFieldType(num5);
				bool flag = false;
				writer.vm(num6);
				writer.vm(flag ? 0x80 : 0);
				numArray[i] = num6;
			}
			for (int i = 0; i < (values.Length / 2); i++)
			{
				if (!flagArray[i])
				{
					object obj1 = values[2 * i];
					PacketCodec.WriteParameterValueFromObject(writer, numArray[i], encoding, obj1);
				}
			}
		}

		/// <summary>
		/// Writes command byte 25 and the statement id, with nothing after them. Any failure
		/// becomes ProtocolException with code 3.
		/// </summary>
		public static void WriteCloseStatement(BufferWriter writer, int statementId)
		{
			try
			{
				// write the close command
				writer.vm(25);
				writer.vi(statementId);
			}
			catch (Exception innerException)
			{
				throw new ProtocolException(3, ErrorDefinition.GetMessage(innerException));
			}
		}

		/// <summary>
		/// Writes one non-null parameter value in the binary form chosen by num, a field type code
		/// from MapToFieldType. A numeric case uses the value as it is when it already has the
		/// matching CLR type. Otherwise it passes the value's ToString and 0 to a StringUtil2
		/// parser. String and blob codes write a length prefix and then the bytes, and an unknown
		/// code throws ProtocolException with code 3.
		/// </summary>
		public static void WriteParameterValue(BufferWriter writer, int num, ArgumentValue parameter, Encoding encoding)
		{
			object obj2 = parameter.A();
			switch (num)
			{
				case 0:
				case 15:
				case 0xf6:
				case 0xf7:
				case 0xf8:
				case 0xfd:
				case 0xfe:
				case 0xff:
					// For string codes, the text comes from U() rather than from A().
					PacketCodec.WriteStringValue(writer, parameter.U(), encoding);
					return;

				case 249:
				case 250:
				case 251:
				case 252:
					// Blob codes write raw bytes when the value is a byte array or a ByteBlob, and
					// otherwise fall back to the string form from U().
					if (obj2 is byte[])
					{
						PacketCodec.WriteBinaryValue(writer, (byte[])obj2);
					}
					else if (obj2 is ByteBlob)
					{
						PacketCodec.WriteBinaryValue(writer, StringUtil2.Ro((ByteBlob)obj2));
					}
					else
					{
						PacketCodec.WriteStringValue(writer, parameter.U(), encoding);
					}
					return;

				case 8:
					writer.vg((obj2 is long) ? ((long)obj2) : StringUtil2.Nk(obj2.ToString(), 0L));
					return;

				case 3:
				case 9:
					writer.vi((obj2 is int) ? ((int)obj2) : StringUtil2.Nc(obj2.ToString(), 0));
					return;

				case 2:
				case 13:
					writer.vd((obj2 is short) ? ((int)(short)obj2) : StringUtil2.Nc(obj2.ToString(), 0));
					return;

				case 1:
					{
						int byteValue;
						// A bool is written as 1 or 0, so true and false need no parsing.
						if (obj2 is byte)
						{
							byteValue = (byte)obj2;
						}
						else if (obj2 is bool)
						{
							byteValue = ((bool)obj2) ? 1 : 0;
						}
						else
						{
							byteValue = StringUtil2.Nc(obj2.ToString(), 0);
						}
						writer.vm(byteValue);
						return;
					}

				case 5:
					writer.vN((obj2 is double) ? ((double)obj2) : StringUtil2.Nf(obj2.ToString(), 0.0));
					return;

				case 4:
					writer.vB((obj2 is float) ? ((float)obj2) : StringUtil2.NH(obj2.ToString(), 0f));
					return;

				case 7:
				case 10:
				case 12:
					{
						MySqlDateTime dateValue;
						if (obj2 is DateTime)
						{
							dateValue = new MySqlDateTime((DateTime)obj2);
						}
						else if (obj2 is MySqlDateTime)
						{
							dateValue = (MySqlDateTime)obj2;
						}
						else
						{
							dateValue = MySqlDateTime.e(obj2.ToString());
						}

						// The length byte is 11 when K() is positive and 7 otherwise. Example:
						// with K() = 250000, the code writes 11, the year, month, day, hour,
						// minute and second, then 250000 / 1000 = 250 through vi. With K() = 0, it
						// writes 7 and stops after the seconds.
						bool hasFraction = dateValue.K() > 0;
						writer.vm(hasFraction ? 11 : 7);
						writer.vd(dateValue.f());
						writer.vm(dateValue.c());
						writer.vm(dateValue.U());
						writer.vm(dateValue.wj());
						writer.vm(dateValue.wE());
						writer.vm(dateValue.wR());
						if (hasFraction)
						{
							writer.vi(dateValue.K() / 1000);
						}
						return;
					}

				case 11:
					{
						int hours;
						int minutes;
						int seconds;
						if (obj2 is TimeSpan)
						{
							hours = ((TimeSpan)obj2).Hours;
							minutes = ((TimeSpan)obj2).Minutes;
							seconds = ((TimeSpan)obj2).Seconds;
						}
						else
						{
							MySqlDateTime timeValue = MySqlDateTime.e(obj2.ToString());
							hours = timeValue.wj();
							minutes = timeValue.wE();
							seconds = timeValue.wR();
						}

						// The time form is 8, then 0 and 0, then hours, minutes and seconds. From
						// a TimeSpan, only its Hours, Minutes and Seconds components are taken.
						writer.vm(0x08);
						writer.vm(0);
						writer.vi(0);
						writer.vm(hours);
						writer.vm(minutes);
						writer.vm(seconds);
						return;
					}

				default:
					throw new ProtocolException(3, ErrorMessages2.FormatDataTypeError(num));
			}
		}


		/// <summary>
		/// Uses the same dispatch as WriteParameterValue but takes a plain object, and
		/// WriteExecuteStatementArgs calls it for each non-null value. String codes use
		/// val.ToString(). The date branch is different: it takes a DateTime directly, sends
		/// anything else, a MySqlDateTime included, through ToString and MySqlDateTime.e, and
		/// always writes length 7 with no fraction.
		/// </summary>
		public static void WriteParameterValueFromObject(BufferWriter writer, int num, Encoding encoding, object val)
		{
			switch (num)
			{
				case 0:
				case 15:
				case 0xf6:
				case 0xf7:
				case 0xf8:
				case 0xfd:
				case 0xfe:
				case 0xff:
					PacketCodec.WriteStringValue(writer, val.ToString(), encoding);
					return;

                case 249:
                case 250:
                case 251:
                case 252:
                    if (val is byte[])
                    {
                        PacketCodec.WriteBinaryValue(writer, (byte[])val);
                    }
                    else if (val is ByteBlob)
                    {
                        PacketCodec.WriteBinaryValue(writer, StringUtil2.Ro((ByteBlob)val));
                    }
                    else
                    {
                        PacketCodec.WriteStringValue(writer, val.ToString(), encoding);
                    }
                    return;

                case 1:
					{
						int byteValue;
						if (val is byte)
						{
							byteValue = (byte)val;
						}
						else if (val is bool)
						{
							byteValue = ((bool)val) ? 1 : 0;
						}
						else
						{
							byteValue = StringUtil2.Nc(val.ToString(), 0);
						}
						writer.vm(byteValue);
						return;
					}

				case 2:
				case 13:
					writer.vd((!(val is short)) ? StringUtil2.Nc(val.ToString(), 0) : ((int)(short)val));
					return;

				case 3:
				case 9:
					writer.vi((val is int) ? ((int)val) : StringUtil2.Nc(val.ToString(), 0));
					return;

				case 4:
					writer.vB((val is float) ? ((float)val) : StringUtil2.NH(val.ToString(), 0f));
					return;

				case 5:
					writer.vN((val is double) ? ((double)val) : StringUtil2.Nf(val.ToString(), 0.0));
					return;

				case 7:
				case 10:
				case 12:
					{
						MySqlDateTime dateValue = (val is DateTime) ? new MySqlDateTime((DateTime)val) : MySqlDateTime.e(val.ToString());

						writer.vm(0x07);
						writer.vd(dateValue.f());
						writer.vm(dateValue.c());
						writer.vm(dateValue.U());
						writer.vm(dateValue.wj());
						writer.vm(dateValue.wE());
						writer.vm(dateValue.wR());
						return;
					}
				case 11:
					{
						int hours;
						int minutes;
						int seconds;
						if (val is TimeSpan)
						{
							hours = ((TimeSpan)val).Hours;
							minutes = ((TimeSpan)val).Minutes;
							seconds = ((TimeSpan)val).Seconds;
						}
						else
						{
							MySqlDateTime timeValue = MySqlDateTime.e(val.ToString());
							hours = timeValue.wj();
							minutes = timeValue.wE();
							seconds = timeValue.wR();
						}

						writer.vm(0x08);
						writer.vm(0);
						writer.vi(0);
						writer.vm(hours);
						writer.vm(minutes);
						writer.vm(seconds);
						return;
					}
				case 8:
					writer.vg(val is long ? ((long) val) : StringUtil2.Nk(val.ToString(), 0L));
					return;

				default:
					throw new ProtocolException(3, ErrorMessages2.FormatDataTypeError(num));
			}
		}

		/// <summary>
		/// Writes a length prefix through WriteLengthEncodedInt and then the bytes. For null it
		/// writes the single byte 251, the marker that ReadLengthEncodedInt turns into -1. Example:
		/// a 3-byte array writes 3 followed by the 3 bytes. Only IOException is wrapped, and other
		/// exceptions pass through.
		/// </summary>
		public static void WriteBinaryValue(BufferWriter writer, byte[] val)
		{
			try
			{
				if (val != null)
				{
					// write the length
					WriteLengthEncodedInt(writer, val.Length);
					writer.vQ(val);
				}
				else
				{
					writer.vm(251);
				}
			}
			catch (IOException se)
			{
				throw ExceptionFactory.WrapException(se);
			}
		}

		/// <summary>
		/// Writes the byte array from BufferWriter.s as a length-encoded value, so the prefix is
		/// that array's length, not the string's character count. A null string writes 251. A null
		/// array from BufferWriter.s throws before anything is written.
		/// </summary>
		public static void WriteStringValue(BufferWriter writer, string val, Encoding encoding)
		{
			try
			{
				if (val != null)
				{
                    var buffer = BufferWriter.s(val, encoding);

					if (buffer == null)
					{
						throw ExceptionFactory.CreateDefaultError(new ErrorReport("Cannot write bytes to the stream."));
					}

					// Write the length out first
					WriteLengthEncodedInt(writer, (long)buffer.Length);
					writer.vQ(buffer);
				}
				else
				{
					writer.vm(251);
				}
			}
			catch (IOException se)
			{
				throw ExceptionFactory.WrapException(se);
			}
		}

		// writes a length encoded integer.
		public static void WriteLengthEncodedInt(BufferWriter writer, long value)
		{
			// Chooses the form by value: below 251 a single byte, below 65535 the marker 0xFC plus
			// vd, below 16777215 the marker 0xFD plus vW, and otherwise 0xFE plus vg. Example: 300
			// writes 0xFC then 300, and 70000 writes 0xFD then 70000. The limits are strict, so
			// 65535 itself takes the 0xFD form. Negative values throw.
			if (value < 0)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("Cannot write bytes to the stream."));
			}

			if (value < 251)
			{
				// this requires just 1 byte
				writer.vm((int)value);
				return;
			}

			if (value < 65535)
			{
				// this requires just 2 byte
				writer.vm(0xFC);
				writer.vd((int)value);
				return;
			}

			if (value < 16777215)
			{
				// this requires 3 bytes
				writer.vm(0xFD);
				writer.vW((int)value);
				return;
			}

			// 8 bytes needed.. thats a big number
			writer.vm(0xFE);
			writer.vg(value);
		}

		/// <summary>
		/// Collects bytes until it meets numBytes zero bytes in a row, then passes them with
		/// encoding to IPacketReader.H. When a zero is followed by a non-zero byte within that run,
		/// the zero, any further zeros read and the non-zero byte are all kept. Example with
		/// numBytes = 2: 0x41 0x00 0x00 keeps 0x41, while 0x00 0x41 0x00 0x00 keeps 0x00 0x41. With
		/// numBytes = 1, a single zero ends the string. The terminating zeros are never added.
		/// </summary>
		public static string ReadNullTerminatedString(IPacketReader reader, Encoding encoding, int numBytes)
		{
			ByteBuilder builder = new ByteBuilder();
			while (reader.aS())
			{
				int num = reader.aB();
				if (num == 0)
				{
					bool flag = true;
					for (int i = 1; i < numBytes; i++)
					{
						int next = reader.aB();
						if (next != 0)
						{
							flag = false;
							builder.oS(num);
							for (int j = 1; j < i; j++)
							{
								builder.oS(0);
							}
							num = next;
							break;
						}
					}
					if (flag)
					{
						break;
					}
				}
				builder.oS(num);
			}
			byte[] bytes = builder.e();
			string result = IPacketReader.H(bytes, 0, bytes.Length, encoding);
			return result;
		}

		/// <summary>
		/// Codes above 500 are first reduced by 500, so 503 is handled like 3 and returns 11. Case
		/// 1 returns 3 only for a column of size 1 whose providerType matches BOOLEAN or BIT, and
		/// returns 14 otherwise. Codes not listed return 16.
		/// </summary>
		public static int MapToProtocolType(int type, string providerType, int columnSize)
		{
			int index = type;
			if (type > 500)
			{
				index = type - 500;
			}

			switch (index)
			{
				case 1:
					return ((StringUtil2.ContainsItem(providerType, "BOOLEAN") && columnSize == 1) || (StringUtil2.ContainsItem(providerType, "BIT") && columnSize == 1)) ? 3 : 14;
				case 2:
				case 9:
					return 10;
				case 3:
					return 11;
				case 8:
				case 16:
					return 12;
				case 4:
				case 5:
					return 8;
				case 0:
				case 246: // MySQL Decimal
					return 7;
				case 7:
				case 10:
				case 12:
				case 14:
				case 17:
				case 18:
					return 6;
				case 11:
				case 19:
					return 17;
				case 13:
					return 11;
				case 15:
				case 247: // MySQL Enum
				case 248: // MySQL Set
				case 253: // MySQL VAR_CHAR
				case 254: // MySQL String
					return 16;
				case 249: // MySQL TinyBlob
					return 1;
                case 255: // Geometry
				case 250: // MySQL MediumBlob
				case 251: // MySQL LongBlob
				case 252: // MySQL Blob
					return 1;
				default:
					return 16;
			}
		}

		/// <summary>
		/// Maps the codes that GetDbTypeFromSql returns to the field type codes that
		/// WriteParameterValue switches on, with 253 for any code not listed. Example: code 4 gives
		/// 15 in GetDbTypeFromSql, 15 maps to 4 here, and WriteParameterValue writes code 4 through
		/// vB. Both 3 and 14 map to 1, the single-byte case.
		/// </summary>
		public static int MapToFieldType(int type)
		{
			switch (type)
			{
				case 1:
					return 252;
				case 3:
				case 14:
					return 1;
				case 5:
					return 10;
				case 6:
					return 12;
				case 7:
					return 0;
				case 8:
					return 5;
				case 10:
					return 2;
				case 11:
					return 3;
				case 12:
					return 8;
				case 15:
					return 4;
				case 16:
					return 253;
				case 17:
					return 11;
			}
			return 253;
		}

		public static int ParseSqlType(string text, bool[] isBinary)
		{
			isBinary[0] = false;
            
            // Names are tested in a fixed order, and the first test that StringHelper.w passes
            // decides the code, so earlier names take precedence over later ones. isBinary needs
            // at least one element; it is reset to false and set to true only for the BINARY,
            // VARBINARY, BLOB and geometry groups. Text that matches none of the names returns
            // 254, the same code as CHAR.
            if (StringHelper.w(text, "CHAR"))
			{
				return 254;
			}
			if (StringHelper.w(text, "VARCHAR"))
			{
				return 253;
            }
            if (StringHelper.w(text, "DATE"))
            {
                return 10;
            }
            if (StringHelper.w(text, "DATETIME"))
			{
				return 12;
			}
			if (StringHelper.w(text, "NUMERIC") || StringHelper.w(text, "DECIMAL") || StringHelper.w(text, "DEC") || StringHelper.w(text, "FIXED") || StringHelper.w(text, "NEWDECIMAL"))
			{
				return 246;
			}
			if (StringHelper.w(text, "YEAR"))
			{
				return 13;
			}
			if (StringHelper.w(text, "TIME"))
			{
				return 11;
			}
			if (StringHelper.w(text, "TIMESTAMP"))
			{
				return 7;
			}
			if (StringHelper.w(text, "SET"))
			{
				return 248;
			}
			if (StringHelper.w(text, "ENUM"))
			{
				return 247;
			}
			if (StringHelper.w(text, "BIT"))
			{
				return 16;
			}
            if (StringHelper.w(text, "TINYINT") || StringHelper.w(text, "BOOL") || StringHelper.w(text, "BOOLEAN"))
            {
                return 1;
            }
            if (StringHelper.w(text, "SMALLINT"))
            {
                return 2;
            }
            if (StringHelper.w(text, "MEDIUMINT"))
            {
                return 9;
            }
            if (StringHelper.w(text, "INT") || StringHelper.w(text, "INTEGER"))
			{
				return 3;
			}
			if (StringHelper.w(text, "BIGINT"))
			{
				return 8;
			}
			if (StringHelper.w(text, "FLOAT"))
			{
				return 4;
			}
			if (StringHelper.w(text, "DOUBLE"))
			{
				return 5;
			}
			if (StringHelper.w(text, "REAL"))
			{
				return 5;
			}

            if (StringHelper.w(text, "BINARY"))
			{
				isBinary[0] = true;
				return 254;
			}
			if (StringHelper.w(text, "VARBINARY"))
			{
				isBinary[0] = true;
				return 253;
			}
			if (StringHelper.w(text, "TEXT"))
			{
				return 252;
			}
			if (StringHelper.w(text, "TINYTEXT"))
			{
				return 249;
			}
			if (StringHelper.w(text, "MEDIUMTEXT"))
			{
				return 250;
			}
			if (StringHelper.w(text, "LONGTEXT"))
			{
				return 251;
			}
			if (StringHelper.w(text, "BLOB"))
			{
				isBinary[0] = true;
				return 252;
			}
			if (StringHelper.w(text, "LONGBLOB"))
			{
				isBinary[0] = true;
				return 251;
			}
			if (StringHelper.w(text, "MEDIUMBLOB"))
			{
				isBinary[0] = true;
				return 250;
			}
			if (StringHelper.w(text, "TINYBLOB"))
			{
				isBinary[0] = true;
				return 249;
			}
            if (StringHelper.w(text, "GEOMETRY") || StringHelper.w(text, "POINT") || StringHelper.w(text, "LINESTRING") || StringHelper.w(text, "POLYGON") || StringHelper.w(text, "GEOMETRYCOLLECTION") ||
                StringHelper.w(text, "MULTIPOINT") || StringHelper.w(text, "MULTILINESTRING") || StringHelper.w(text, "MULTIPOLYGON")
                )
            {
                isBinary[0] = true;
                return 255;
            }
            if (StringHelper.w(text, "JSON"))
            {
                return 245;
            }
            return 254;
		}


		/// <summary>
		/// For 254, isBinary decides first. After that, flags equal to exactly 256 or 2048 give
		/// VARCHAR; these are compared as whole values, not tested as bits. For 252 the name
		/// follows colLength: with isBinary false, 100 gives TINYTEXT, 300 gives TEXT and a
		/// negative length gives LONGTEXT. unsigned changes only the numeric names.
		/// </summary>
		public static string GetSqlTypeName(int typeConstant, int colLength, bool unsigned, bool isBinary, short flags)
		{
			switch (typeConstant)
			{
				case 1:
					return unsigned ? "TINYINT UNSIGNED" : "TINYINT";
				case 2:
					return unsigned ? "SMALLINT UNSIGNED" : "SMALLINT";
				case 9:
					return unsigned ? "MEDIUMINT UNSIGNED" : "MEDIUMINT";
				case 3:
					return unsigned ? "INT UNSIGNED" : "INT";
				case 8:
					return unsigned ? "BIGINT UNSIGNED" : "BIGINT";
				case 0:
				case 246: // MySQL Decimal
					return unsigned ? "DECIMAL UNSIGNED" : "DECIMAL";
				case 4:
					return unsigned ? "FLOAT UNSIGNED" : "FLOAT";
				case 5:
					return unsigned ? "DOUBLE UNSIGNED" : "DOUBLE";
				case 16:
					return "BIT";
				case 10:
				case 14: // MySQL Date
					return "DATE";
				case 12: // MySQL DateTime
				case 18: // MySQL DateTime(2)
					return "DATETIME";
				case 7:
				case 17: // MySQL Timestamp
					return "TIMESTAMP";
				case 11:
				case 19: // MySQL Time
					return "TIME";
				case 13:
					return "YEAR";
				case 254: // MySQL Char
					if (isBinary)
					{
						return "BINARY";
					}
					else if (flags == 256 || flags == 2048)
					{
						return "VARCHAR";
					}
					else
					{
						return "CHAR";
					}

				case 253: // MySQL VarChar
					if (isBinary) return "VARBINARY";
					else return "VARCHAR";

				case 252: // MySQL Text or Blob (String or Variable length is true)
					if (isBinary)
					{
						if (colLength < 0) return "LONGBLOB";
						else if (colLength <= 255) return "TINYBLOB";
						else if (colLength <= 65535) return "BLOB";
						else if (colLength <= 16777215) return "MEDIUMBLOB";
                        else if (colLength <= 2147483647) return "LONGBLOB";
                        else return "BLOB";
					}

					if (colLength < 0) return "LONGTEXT";
					else if (colLength <= 255) return "TINYTEXT";
					else if (colLength <= 65535) return "TEXT";
					else if (colLength <= 16777215) return "MEDIUMTEXT";
                    else if (colLength <= 2147483647) return "LONGTEXT";
                    else return "TEXT";
                case 245: // JSON
                    return "JSON";
                case 249: // TinyBlob
					return "TINYBLOB";
				case 250: // MediumBlob
					if (isBinary) return "MEDIUMBLOB";
					else return "VARCHAR";
				case 251: // LongBlob
					if (isBinary)
						return "LONGBLOB";
					else
						return "VARCHAR";
				default:
					return "VARCHAR";
			}
		}

		/// <summary>
		/// Maps type codes like those from ParseSqlType to the code set that MapToFieldType takes.
		/// Code 1 returns 3 only when unsigned is false, colLength is 1 and providerType matches
		/// BOOLEAN or BIT. Code 16 returns 3 for a length of 1 and 1 for any other length. The
		/// char, varchar, medium and long blob codes return 1 when isBinary is set and 16
		/// otherwise, and unknown codes return 16.
		/// </summary>
		public static int GetDbTypeFromSql(int mySqlDatabaseType, int colLength, bool unsigned, bool isBinary, string providerType)
		{
			switch (mySqlDatabaseType)
			{
				case 1: // MySQL TinyInt
					return (!unsigned && StringUtil2.ContainsItem(providerType, "BOOLEAN") && colLength == 1) || (!unsigned && StringUtil2.ContainsItem(providerType, "BIT") && colLength == 1) ? 3 : 14;
                case 2: // MySQL Short
					return 10;
				case 3: // MySQL Long
				case 9: // MySQL Int24
					return 11;
				case 16: // MySQL Bit
					return (colLength == 1) ? 3 : 1;
				case 8: // MySQL LongLong
					return 12;
				case 4: // MySQL Float
					return 15;
				case 5: // MySQL Double
					return 8;
				case 0:
				case 246: // MySQL Decimal
					return 7;
				case 10: // MySQL Date
				case 14: // MySQL Newdate
					return 5;
				case 13: // MySQL Year
					return 10;
				case 7: // MySQL Timestamp
				case 12: // MySQL DateTime
				case 17: // MySQL Timestamp(2)
				case 18: // MySQL DateTime(2)
					return 6;
				case 11: // MySQL Time
				case 19: // MySQL Time(2)
					return 17;
				case 254: // MySQL Char
					return isBinary ? 1 : 16;
				case 253: // MySQL VarChar
					return isBinary ? 1 : 16;
				case 249: // MySQL TinyBlob
					return 1;
				case 250: // MySQL MediumBlob
				case 251: // MySQL LongBlob
					return isBinary ? 1 : 16;
				case 252: // MySQL Text or Blob (String or Variable length is true)
					if (colLength >= 0 && colLength <= 255)
						return isBinary ? 1 : 16;
					else
						return isBinary ? 1 : 16;
                case 245: // MySQL JSON
                    return 16;
                case 247: // MySQL Enum
                case 248: // MySQL Set
                    return 16;
                case 255: // GEOMETRY
                    return 1;

                default:
					return 16;
			}
		}
	}
}
