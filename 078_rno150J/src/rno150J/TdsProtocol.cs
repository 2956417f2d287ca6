/*
 * Encodes and decodes the TDS message layer for the server side of a connection. It splits a
 * received buffer into an eight-byte header and a body, builds outgoing packets, writes response
 * tokens from pre-login replies through done records, and reads pre-login, login, SQL batch, RPC
 * and transaction manager requests. Writers take a pXK and readers a pXC from the caller, and the
 * methods share no state beyond the static constants. Token bodies whose length must come first
 * are built in a separate pXK, and the type code picks each layout through matching write and read
 * switch tables, with the version number choosing field widths. Most methods rewrap failures in
 * pWR, with 0 on the write paths and 1 on the read paths.
 */
using System;

namespace rno150J
{
	/// <summary>
	/// Every member is static, so the class is used without instances and its methods depend only
	/// on their arguments and the fields declared here.
	/// </summary>
	class TdsProtocol
	{
		/// <summary>
		/// Packet header length
		/// </summary>
		public static short HeaderLength                     = 8;

		/// <summary>
		/// Versions are compared with &gt;= throughout, so the ascending order of these values is
		/// what makes a check such as version &gt;= TdsVersion72 cover TdsVersion72, TdsVersion73A,
		/// TdsVersion73B and TdsVersion74.
		/// </summary>
		public static long TdsVersion70                      = 112;
		public static long TdsVersion71                      = 113;
		public static long TdsVersion71Rev1                  = 16777329;
		public static long TdsVersion72                      = 33556850;
		public static long TdsVersion73A                     = 50334323;
		public static long TdsVersion73B                     = 50334579;
		public static long TdsVersion74                      = 67108980;

		/// <summary>
		/// Packet type codes for the first header byte; BuildPacket keeps only the low eight bits
		/// of the type it is given.
		/// </summary>
		public static short PacketTypeNone                   = 0;
		public static short PacketTypeSqlBatch               = 1;
		public static short PacketTypePreTds7Login           = 2;
		public static short PacketTypeRpc                    = 3;
		public static short PacketTypeTabularResult          = 4;
		public static short PacketTypeAttention              = 6;
		public static short PacketTypeBulkLoad               = 7;
		public static short PacketTypeTransactionManager     = 14;
		public static short PacketTypeLogin7                 = 16;
		public static short PacketTypeSspi                   = 17;
		public static short PacketTypePreLogin               = 18;

		/// <summary>
		/// Status values are distinct single bits (0x1, 0x2, 0x8, 0x10), so several can be combined
		/// in the second header byte.
		/// </summary>
		public static short StatusNormal                     = 0x0;
		public static short StatusEndOfMessage               = 0x1;
		public static short StatusIgnore                     = 0x2;
		public static short StatusResetConnection            = 0x8;
		public static short StatusResetConnectionSkipTran    = 0x10;

		/// <summary>
		/// Bits for the status field of done records; WriteDone tests DoneCount to decide whether
		/// the row count is kept.
		/// </summary>
		public static short DoneMore                         = 1;
		public static short DoneError                        = 2;
		public static short DoneInTransaction                = 4;
		public static short DoneCount                        = 16;
		public static short DoneAttention                    = 32;
		public static short DoneServerError                  = 0x100;

		/// <summary>
		/// Column flag bits; ColumnReservedOdbc (192) spans the two bits 64 and 128, and
		/// ColumnFixedLengthClrType (256) lies above the low byte, which is why the metadata
		/// writers take flags as a short.
		/// </summary>
		public static short ColumnNullable                   = 1;
		public static short ColumnCaseSensitive              = 2;
		public static short ColumnUpdateable                 = 4;
		public static short ColumnUpdateableUnknown          = 8;
		public static short ColumnIdentity                   = 16;
		public static short ColumnComputed                   = 32;
		public static short ColumnReservedOdbc               = 192;
		public static short ColumnFixedLengthClrType         = 256;

		/// <summary>
		/// Byte array of size 2 filled with 0xFF
		/// </summary>
		public static byte[] NullMarker2 = { 255, 255 };
		/// <summary>
		/// Byte array of size 4 filled with 0xFF
		/// </summary>
		public static byte[] NullMarker4 = { 255, 255, 255, 255 };
		/// <summary>
		/// Byte array of size 8 filled with 0xFF
		/// </summary>
		public static byte[] NullMarker8 = { 255, 255, 255, 255, 255, 255, 255, 255 };
		/// <summary>
		/// Byte array of size 2 filled with 0xFF
		/// </summary>
		public static byte[] NoMetadata = { 255, 255 };

		/// <summary>
		/// Environment change type codes; WriteEnvChange and WriteBinaryEnvChange take the type as
		/// a byte, and since these are non-constant shorts a caller needs an explicit cast.
		/// </summary>
		public static short EnvDatabase                      = 1;
		public static short EnvLanguage                      = 2;
		public static short EnvCharset                       = 3;
		public static short EnvPacketSize                    = 4;
		public static short EnvUnicodeLocaleId               = 5;
		public static short EnvUnicodeComparisonFlags        = 6;
		public static short EnvSqlCollation                  = 7;
		public static short EnvBeginTransaction              = 8;
		public static short EnvCommitTransaction             = 9;
		public static short EnvRollbackTransaction           = 10;
		public static short EnvEnlistDtc                     = 11;
		public static short EnvDefectTransaction             = 12;
		public static short EnvMirrorPartner                 = 13;
		public static short EnvPromoteTransaction            = 14;
		public static short EnvTransactionManagerAddress     = 15;

		public static short ExtraFlag1                       = 0x1;
		public static short ExtraFlag2                       = 0x2;
		public static short ExtraFlag4                       = 0x4;

		public static short StatusFlag1                      = 0x1;
		public static short StatusFlag2                      = 0x2;

		/// <summary>
		/// Byte lengths of time, datetime2 and datetimeoffset values, indexed by scale minus one,
		/// with scale 0 reading index 0.
		/// For example, scale 7 reads index 6 and gives 5 bytes for time.
		/// </summary>
		public static byte[] TimeLengthByScale = { 3, 3, 4, 4, 5, 5, 5  };
		/// <summary>
		/// Indexed the same way as TimeLengthByScale through GetTimeLength: scale 3 reads index 2
		/// and gives 7 bytes for datetime2 and 9 for datetimeoffset.
		/// </summary>
		public static byte[] DateTime2LengthByScale = { 6, 6, 7, 7, 8, 8, 8  };
		public static byte[] DateTimeOffsetLengthByScale = { 8, 8, 9, 9, 10, 10, 10 };

		/// <summary>
		/// Splits one received buffer into a header record (pWY) and its body (pWM). The header
		/// fields are read in the order BuildPacket lays them out: type, status, length, spid,
		/// packet id and window. Read failures come back as pWR with code 1, while a buffer shorter
		/// than its declared length gives null, so callers must check for null before using the
		/// packet.
		/// </summary>
		public static pWM ParseHeader(byte[] data)
		{
			pXC reader = new pXC(data);
			try
			{
				short type = (short)reader.o();
				short status = (short)reader.o();
				int   length = reader.K();
				int   spid = reader.K();
				short packetId = (short)reader.o();
				byte  window = (byte)reader.o();
				// The declared length counts the header too, so it may not exceed the buffer; a
				// 50-byte buffer that declares 60 skips this block and ends in the null return.
				if (length <= data.Length)
				{
					pWY header = new pWY();
					header.G = type;
					header.w = status;
					header.r = length;
					header.V = spid;
					header.f = packetId;
					header.e = window;
					pWM packet = new pWM(header);
					// The body is the declared length minus the eight header bytes, so a declared
					// length of 108 yields a 100-byte body; bytes past the declared length stay
					// unread.
					packet.V = reader.T(length - HeaderLength);
					return packet;
				}
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
			return null;
		}

		/// <summary>
		/// Builds one outgoing packet of HeaderLength plus length bytes: an eight-byte header
		/// followed by the first length bytes of payload. Only the low byte of type, status and
		/// packetId is kept, while the total and spid are stored high byte first.
		/// </summary>
		public static byte[] BuildPacket(short type, short status, short spid, short packetId, byte[] payload, int length)
		{
			// Wraps the packet id so it fits its single header byte; 257 becomes 1.
			packetId %= 256;
			// The length field counts the header and the body: a 100-byte body gives total 108,
			// stored as 0 in byte 2 and 108 in byte 3.
			int total = HeaderLength + length;
			byte[] packet = new byte[total];
			packet[0] = (byte)(255 & type);
			packet[1] = (byte)(255 & status);
			packet[2] = (byte)(255 & (total >> 8));
			packet[3] = (byte)(255 & total);
			packet[4] = (byte)(255 & (spid >> 8));
			packet[5] = (byte)(255 & spid);
			packet[6] = (byte)(255 & packetId);
			// The last header byte, read back as the window by ParseHeader, is always zero here.
			packet[7] = 0;
			XAY.T(payload, 0, packet, HeaderLength, length);
			return packet;
		}

		/// <summary>
		/// Writes a pre-login reply as a table of five option entries followed by their data. Each
		/// entry gives the option number, the offset of its data from the start of the reply and
		/// the data length; the offsets are running sums so the data blocks written after the 255
		/// terminator line up with them. ReadPreLogin reads the same layout.
		/// </summary>
		public static void WritePreLoginResponse(pXK writer, int version, short subBuild, bool mars)
		{
			try
			{
				int optionCount = 5;
				// The offset math allows five bytes per entry plus one terminator byte: 5 * 5 + 1
				// = 26, where the first data block begins.
				int offset = optionCount * 5 + 1;
				writer.H(0);
				writer.b(offset);
				writer.b(6);
				// Option 0's data is declared as six bytes (version, then subBuild), so option 1's
				// data begins at 32.
				offset += 6;
				writer.H(1);
				writer.b(offset);
				writer.b(1);
				offset += 1;
				byte[] instance = pXK.o("", pWU.u);
				// One extra byte is counted for the zero written after the instance bytes;
				// ReadPreLogin leaves that byte out by reading length - 1 for option 2.
				int instanceLength = instance.Length + 1;
				writer.H(2);
				writer.b(offset);
				writer.b(instanceLength);
				offset += instanceLength;
				// Option 3 is declared empty and moves the offset by nothing, so option 4 shares
				// its offset and gets the one-byte flag written last.
				writer.H(3);
				writer.b(offset);
				writer.b(0);
				writer.H(4);
				writer.b(offset);
				writer.b(1);
				// 255 ends the option table; the data blocks follow in the same order as the
				// entries, and option 3 adds no bytes.
				writer.H(255);
				writer.u(version);
				writer.b(subBuild);
				writer.H(0);
				writer.N(instance);
				// The zero that ends the instance bytes comes before the mars flag, sent as 1 or 0
				// for option 4.
				writer.H(0);
				writer.H((mars ? 1 : 0));
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Builds the token body in its own pXK so its byte count can precede it: code 171, the
		/// body length, then number, state, severity, message, server name, procedure name and line
		/// number. WriteError is the same apart from code 170.
		/// </summary>
		public static void WriteInfo(pXK writer, long version, int number, byte state, byte severity, string message, string serverName, string procedureName, int lineNumber)
		{
			try
			{
				pXK token = new pXK();
				token.c(number);
				token.H(state);
				token.H(severity);
				pWD.X(token, message);
				pWD.v(token, serverName);
				pWD.v(token, procedureName);
				// From TdsVersion72 onward the line number goes through the same c call as number,
				// and older versions use w, so the layout must match the version the client
				// negotiated.
				if (version >= TdsVersion72)
				{
					token.c(lineNumber);
				}
				else
				{
					token.w(lineNumber);
				}

				byte[] data = token.r();
				writer.H(171);
				writer.w(data.Length);
				writer.N(data);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Same layout as WriteInfo with token code 170 in place of 171, so a change to one body
		/// needs the same change in the other.
		/// </summary>
		public static void WriteError(pXK writer, long version, int number, byte state, byte severity, string message, string serverName, string procedureName, int lineNumber)
		{
			try
			{
				pXK token = new pXK();
				token.c(number);
				token.H(state);
				token.H(severity);
				pWD.X(token, message);
				pWD.v(token, serverName);
				pWD.v(token, procedureName);
				if (version >= TdsVersion72)
				{
					token.c(lineNumber);
				}
				else
				{
					token.w(lineNumber);
				}

				byte[] data = token.r();
				writer.H(170);
				writer.w(data.Length);
				writer.N(data);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes an environment change as code 227, the body length, and a body holding the type
		/// byte and two strings.
		/// </summary>
		public static void WriteEnvChange(pXK writer, byte type, string oldValue, string newValue)
		{
			try
			{
				pXK token = new pXK();
				token.H(type);
				// The new value goes before the old one, the reverse of the parameter order;
				// swapping these two calls would reverse the pair the client sees.
				pWD.v(token, newValue);
				pWD.v(token, oldValue);
				byte[] data = token.r();
				writer.H(227);
				writer.w(data.Length);
				writer.N(data);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Binary counterpart of WriteEnvChange: same code 227 and same new-before-old order, with
		/// each value passed to pWD.i instead of the string writer.
		/// </summary>
		public static void WriteBinaryEnvChange(pXK writer, byte type, byte[] oldValue, byte[] newValue)
		{
			try
			{
				pXK token = new pXK();
				token.H(type);
				pWD.i(token, newValue);
				pWD.i(token, oldValue);
				byte[] data = token.r();
				writer.H(227);
				writer.w(data.Length);
				writer.N(data);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes code 173, the body length and a body of interface type, version, program name and
		/// programVersion. The cast of tdsVersion to int keeps every TdsVersion constant intact, as
		/// the largest, 67108980, is below int.MaxValue.
		/// </summary>
		public static void WriteLoginAck(pXK writer, long tdsVersion, byte interfaceType, string programName, int programVersion)
		{
			try
			{
				pXK token = new pXK();
				token.H(interfaceType);
				token.c((int)tdsVersion);
				pWD.v(token, programName);
				token.u(programVersion);
				byte[] data = token.r();
				writer.H(173);
				writer.w(data.Length);
				writer.N(data);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes code 253 with status, command and row count; WriteDoneInProc and WriteDoneProc
		/// share this layout under codes 255 and 254 but only this method clears the count.
		/// </summary>
		public static void WriteDone(pXK writer, long version, short status, short command, long rowCount)
		{
			try
			{
				writer.H(253);
				writer.w(status);
				writer.w(command);
				// Without the DoneCount bit the count is sent as zero: status 0x10 keeps a count
				// of 42, while status DoneMore (1) sends 0.
				if ((status & DoneCount) == 0)
				{
					rowCount = 0L;
				}

				// Before TdsVersion72 the count is narrowed to int for c; from it onward the full
				// long goes to A.
				if (version >= TdsVersion72)
				{
					writer.A(rowCount);
				}
				else
				{
					writer.c((int)rowCount);
				}
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Splits a collation's packed long and writes the upper part first: bits 8 to 39 as one
		/// int, then the low byte as the sort id. ReadCollation rebuilds the long with (info
		/// &lt;&lt; 8) | sortId, so a packed value of 0x123456789A is sent as 0x12345678 and then
		/// 0x9A.
		/// </summary>
		public static void WriteCollation(pXK writer, long version, pXi collation)
		{
			try
			{
				long value = collation.v();
				byte sortId = (byte)(255L & value);
				writer.u((int)((value >> 8) & 4294967295L));
				writer.H(sortId);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Clamps before writing: precision above 38 becomes 38, then scale is held at or below
		/// that result, so precision 40 with scale 39 goes out as 38 and 38.
		/// </summary>
		public static void WritePrecisionScale(pXK writer, long version, byte precision, byte scale)
		{
			if (precision > 38)
			{
				precision = 38;
			}

			if (scale > precision)
			{
				scale = precision;
			}

			try
			{
				writer.H(precision);
				writer.H(scale);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Unpacks a pXH into the field overload, narrowing cnz to short and cob and v to byte.
		/// </summary>
		public static void WriteTypeInfo(pXK writer, long version, pXH typeInfo)
		{
			WriteTypeInfo(writer, version, typeInfo.cny, (short)typeInfo.cnz, (byte)typeInfo.cob, (byte)typeInfo.v, typeInfo.coa);
		}

		/// <summary>
		/// Writes the type code and whatever type-specific fields that code needs. The groups match
		/// ReadTypeInfo case by case, so adding a code means changing both switches as well as
		/// WriteData and ReadData. Codes with pWK.E messages, and any unknown code through pWK.D,
		/// are refused; since those throws sit inside the try, the catch wraps them again in a pWR
		/// built from XTv.c.
		/// </summary>
		public static void WriteTypeInfo(pXK writer, long version, byte type, short length, byte precision, byte scale, pXi collation)
		{
			try
			{
				switch (type)
				{
					// These codes carry no extra type information, only the code byte.
					case 31:
					case 40:
					case 48:
					case 50:
					case 52:
					case 56:
					case 58:
					case 59:
					case 60:
					case 61:
					case 62:
					case 122:
					case 127:
						writer.H(type);
						break;
					// The length is narrowed to one byte, matching the single o() read
					// ReadTypeInfo does for 36 and 38.
					case 36:
					case 38:
						writer.H(type);
						writer.H((byte)length);
						break;
					case 55:
						throw new pWR(0, pWK.E("DECIMALTYPE"));
					case 63:
						throw new pWR(0, pWK.E("NUMERICTYPE"));
					// The length follows the code; ReadTypeInfo reads it back with the same o()
					// call it uses for 36 and 38.
					case 104:
					case 109:
					case 110:
					case 111:
						writer.H(type);
						writer.H(length);
						break;
					// Length, then precision and scale through WritePrecisionScale, so
					// out-of-range values are clamped here too.
					case 106:
					case 108:
						writer.H(type);
						writer.H(length);
						WritePrecisionScale(writer, version, precision, scale);
						break;
					// Only the scale is written; ReadTypeInfo rebuilds the length from it with
					// GetTimeLength, so the length argument is not sent for 41 and 42.
					case 41:
					case 42:
						writer.H(type);
						writer.H(scale);
						break;
					case 43:
						throw new pWR(0, pWK.E("DATETIMEOFFSETNTYPE"));
					case 47:
						throw new pWR(0, pWK.E("CHARTYPE"));
					case 39:
						throw new pWR(0, pWK.E("VARCHARTYPE"));
					case 45:
						throw new pWR(0, pWK.E("BINARYTYPE"));
					case 37:
						throw new pWR(0, pWK.E("VARBINARYTYPE"));
					// The length goes through w and no collation follows.
					case 165:
					case 173:
						writer.H(type);
						writer.w(length);
						break;
					// Length, then collation; WriteCollation calls v() on the collation, so a null
					// one fails and is rewrapped by the catch.
					case 167:
					case 175:
					case 231:
					case 239:
						writer.H(type);
						writer.w(length);
						WriteCollation(writer, version, collation);
						break;
					// A fixed length of 2147483647 (int.MaxValue) is written for 35 and 2147483646
					// for 99, whatever length was passed; ReadValue looks for exactly these
					// lengths to decide whether a text pointer and timestamp precede the value.
					case 35:
						writer.H(type);
						writer.c(2147483647);
						WriteCollation(writer, version, collation);
						break;
					case 34:
						throw new pWR(0, pWK.E("IMAGETYPE"));
					case 99:
						writer.H(type);
						writer.c(2147483646);
						WriteCollation(writer, version, collation);
						break;
					// A fixed 8009 is written whatever length was passed.
					case 98:
						writer.H(type);
						writer.c(8009);
						break;
					case 241:
						throw new pWR(0, pWK.E("XMLTYPE"));
					case 240:
						throw new pWR(0, pWK.E("UDTTYPE"));
					// Any code not listed is refused with a message pWK.D builds from the code.
					default:
						throw new pWR(0, pWK.D(type));
				}
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes one column's metadata in order: user type (through c from TdsVersion72, through w
		/// before), flags, type info, table name parts for codes 34, 35 and 99, then the column
		/// name.
		/// </summary>
		public static void WriteColumnMetadata(pXK writer, long version, string[] tableNames, string columnName, int userType, byte type, short length, byte precision, byte scale, short flags, pXi collation)
		{
			try
			{
				if (version >= TdsVersion72)
				{
					writer.c(userType);
				}
				else
				{
					writer.w(userType);
				}

				writer.w(flags);
				WriteTypeInfo(writer, version, type, length, precision, scale, collation);
				switch (type)
				{
					case 34:
					case 35:
					case 99:
					{
						// A null tableNames writes a part count of zero instead of failing;
						// otherwise each part follows through pWD.X.
						int partCount = tableNames == null ? 0 : tableNames.Length;
						writer.H(partCount);
						int index = 0;
						while (index < partCount)
						{
							pWD.X(writer, tableNames[index]);
							index++;
						}

						break;
					}
				}
				pWD.v(writer, columnName);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes code 164, the body length and a body with the name count and each name. Versions
		/// below TdsVersion71 are refused with a pWR whose message comes from pWK.j, and since that
		/// throw is inside the try the caller receives it wrapped again.
		/// </summary>
		public static void WriteTableName(pXK writer, long version, string[] tableNames)
		{
			try
			{
				writer.H(164);
				if (version >= TdsVersion71)
				{
					pXK token = new pXK();
					token.H(tableNames.Length);
					string[] names = tableNames;
					int index = 0;
					while (index < names.Length)
					{
						string name = names[index];
						pWD.X(token, name);
						index++;
					}

					byte[] data = token.r();
					writer.w(data.Length);
					writer.N(data);
				}
				else
				{
					throw new pWR(0, pWK.j("write TABNAME", "<7.1"));
				}
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes code 165, the body length and one entry per element of statuses, each with a
		/// column number counted from 1, table number 1 and that status; three statuses give
		/// (1,1,s0), (2,1,s1) and (3,1,s2).
		/// </summary>
		public static void WriteColumnInfo(pXK writer, byte[] statuses)
		{
			try
			{
				writer.H(165);
				pXK token = new pXK();
				int index = 0;
				while (index < statuses.Length)
				{
					WriteColumnInfoEntry(token, (byte)(index + 1), 1, statuses[index]);
					index++;
				}

				byte[] data = token.r();
				writer.w(data.Length);
				writer.N(data);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		public static void WriteColumnInfoEntry(pXK writer, byte columnNumber, byte tableNumber, byte status)
		{
			try
			{
				writer.H(columnNumber);
				writer.H(tableNumber);
				writer.H(status);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Same layout as WriteDone with code 255, but the row count is sent as given even when
		/// DoneCount is clear.
		/// </summary>
		public static void WriteDoneInProc(pXK writer, long version, short status, short command, long rowCount)
		{
			try
			{
				writer.H(255);
				writer.w(status);
				writer.w(command);
				if (version >= TdsVersion72)
				{
					writer.A(rowCount);
				}
				else
				{
					writer.c((int)rowCount);
				}
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes code 121 followed by the status integer, with no length field between them.
		/// </summary>
		public static void WriteReturnStatus(pXK writer, int status)
		{
			try
			{
				writer.H(121);
				writer.c(status);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes code 172, the parameter's ordinal, name, status, user type (wider from
		/// TdsVersion72) and flags, then reuses WriteTypeInfo and WriteData on typeInfo, so a
		/// returned value has the same layout as column data.
		/// </summary>
		public static void WriteReturnValue(pXK writer, long version, short ordinal, string parameterName, byte status, int userType, short flags, pXH typeInfo, object value)
		{
			try
			{
				writer.H(172);
				writer.w(ordinal);
				pWD.v(writer, parameterName);
				writer.H(status);
				if (version >= TdsVersion72)
				{
					writer.c(userType);
				}
				else
				{
					writer.w(userType);
				}

				writer.w(flags);
				WriteTypeInfo(writer, version, typeInfo);
				WriteData(writer, version, typeInfo, value);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes the length 16 and then sixteen fixed bytes, the same on every call;
		/// SkipTextPointer reads that length back and skips by it.
		/// </summary>
		public static void WriteTextPointer(pXK writer)
		{
			try
			{
				writer.H(16);
				byte[] pointer = { (byte)'d', (byte)'u', (byte)'m', (byte)'m', (byte)'y', (byte)' ', (byte)'t', (byte)'e', (byte)'x', (byte)'t', (byte)'p', (byte)'t', (byte)'r', 0, 0, 0 };
				writer.N(pointer);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes eight fixed bytes with no length before them, matching SkipTimestamp, which
		/// always skips eight.
		/// </summary>
		public static void WriteTimestamp(pXK writer)
		{
			try
			{
				byte[] timestamp = { (byte)'d', (byte)'u', (byte)'m', (byte)'m', (byte)'y', (byte)'T', (byte)'S', 0 };
				writer.N(timestamp);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Writes one row cell. For codes 34, 35 and 99 a non-null value is preceded by the text
		/// pointer and timestamp, while a null value gets neither; every code then goes on to
		/// WriteData.
		/// </summary>
		public static void WriteRowValue(pXK writer, long version, byte type, pXi collation, int length, short precision, short scale, object value)
		{
			switch (type)
			{
				case 34:
				case 35:
				case 99:
				{
					if (value != null)
					{
						WriteTextPointer(writer);
						WriteTimestamp(writer);
					}
					break;
				}
			}
			WriteData(writer, version, type, collation, length, precision, scale, value);
		}

		/// <summary>
		/// Unpacks a pXH into the field overload: cny is the type code, coa the collation, cnz the
		/// length, and cob and v land in precision and scale.
		/// </summary>
		public static void WriteData(pXK writer, long version, pXH typeInfo, object value)
		{
			WriteData(writer, version, typeInfo.cny, typeInfo.coa, (int)typeInfo.cnz, typeInfo.cob, typeInfo.v, value);
		}

		/// <summary>
		/// Picks the pWD writer by type code; some codes pass only the value, others add length,
		/// precision, scale, collation or version as that writer needs. Codes 55 and 63 share one
		/// writer, as do 106 and 108. A code with no case writes nothing and raises no error.
		/// </summary>
		public static void WriteData(pXK writer, long version, byte type, pXi collation, int length, short precision, short scale, object value)
		{
			try
			{
				switch (type)
				{
					case 31:
						pWD.w(writer, value);
						break;
					case 48:
						pWD.r(writer, value);
						break;
					case 50:
						pWD.b(writer, value);
						break;
					case 52:
						pWD.u(writer, value);
						break;
					case 56:
						pWD.m(writer, value);
						break;
					case 58:
						pWD.K(writer, value);
						break;
					case 59:
						pWD.A(writer, value);
						break;
					case 60:
						pWD.p(writer, value);
						break;
					case 61:
						pWD.f(writer, value);
						break;
					case 62:
						pWD.Ce(writer, value);
						break;
					case 122:
						pWD.CC(writer, value);
						break;
					case 127:
						pWD.Ci(writer, value);
						break;
					case 36:
						pWD.Cv(writer, value);
						break;
					case 38:
						pWD.K(writer, length, precision, scale, value);
						break;
					case 55:
					case 63:
						pWD.O(writer, length, precision, scale, value);
						break;
					case 104:
						pWD.m(writer, length, value);
						break;
					case 106:
					case 108:
						pWD.g(writer, length, precision, scale, value);
						break;
					case 109:
						pWD.J(writer, length, precision, scale, value);
						break;
					case 110:
						pWD.p(writer, length, precision, scale, value);
						break;
					case 111:
						pWD.W(writer, length, precision, scale, value);
						break;
					case 40:
						pWD.CX(writer, value);
						break;
					case 41:
						pWD.r(writer, length, scale, value);
						break;
					case 42:
						pWD.b(writer, length, scale, value);
						break;
					case 43:
						pWD.H(writer, length, precision, scale, value);
						break;
					case 47:
						pWD.l(writer, length, precision, scale, value);
						break;
					case 39:
						pWD.q(writer, length, precision, scale, value);
						break;
					case 45:
						pWD.Y(writer, length, precision, scale, value);
						break;
					case 37:
						pWD.F(writer, length, precision, scale, value);
						break;
					case 165:
						pWD.o(writer, version, length, precision, scale, value);
						break;
					case 167:
						pWD.F(writer, version, collation, length, precision, scale, value);
						break;
					case 173:
						pWD.b(writer, length, precision, scale, value);
						break;
					case 175:
						pWD.f(writer, collation, length, precision, scale, value);
						break;
					case 35:
						pWD.Q(writer, collation, length, precision, scale, value);
						break;
					case 34:
						pWD.x(writer, length, precision, scale, value);
						break;
					case 99:
						pWD.r(writer, length, precision, scale, value);
						break;
					case 98:
						pWD.s(writer, length, precision, scale, value);
						break;
					case 231:
						pWD.s(writer, version, length, precision, scale, value);
						break;
					case 239:
						pWD.T(writer, length, precision, scale, value);
						break;
					case 241:
						pWD.D(writer, length, precision, scale, value);
						break;
					case 240:
						pWD.U(writer, length, precision, scale, value);
						break;
				}
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		public static void WriteDoneProc(pXK writer, long version, short status, short command, long rowCount)
		{
			try
			{
				writer.H(254);
				writer.w(status);
				writer.w(command);
				if (version >= TdsVersion72)
				{
					writer.A(rowCount);
				}
				else
				{
					writer.c((int)rowCount);
				}
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Parses a pre-login request: a table of entries, each an option byte, an offset and a
		/// length, ended by 255, with each option's data stored in its own pWS field. An unknown
		/// option number stops the parse with a pWR from pWK.Q, wrapped again by the outer catch.
		/// </summary>
		public static pWS ReadPreLogin(pXC reader)
		{
			pWS preLogin;
			try
			{
				preLogin = new pWS();
				while (true)
				{
					byte option = (byte)reader.o();
					int offset = 0;
					int length = 0;
					// 255 ends the table before any offset or length is read for it.
					if (option == 255)
					{
						break;
					}
					offset = reader.K();
					length = reader.K();
					// Each entry's data is read at its offset inside this try, and the finally
					// calls T() after every entry, including one that throws, before the next
					// option byte is read.
					try
					{
						reader.f();
						reader.f(offset);
						// When D() is false the entry's data is not read and the pWS field keeps
						// its default.
						if (reader.D())
						{
							if (option == 0)
							{
								preLogin.c = reader.r();
								preLogin.b = (short)reader.K();
							}
							else
							{
								if ((int)option == 1)
								{
									preLogin.k = (byte)reader.o();
								}
								else
								{
									if (option == 2)
									{
										// The declared length includes the trailing zero that
										// WritePreLoginResponse counts, so length - 1 bytes are
										// read; a length of 5 yields 4 bytes.
										preLogin.t = reader.H(length - 1);
									}
									else
									{
										if ((int)option == 3)
										{
											preLogin.R = reader.r();
										}
										else
										{
											if ((int)option == 4)
											{
												preLogin.d = (byte)reader.o();
											}
											else
											{
												// Option 5 uses two arrays that pWS already holds (w
												// with count 16, then N with count 20), as option 7
												// uses Q with count 32; this method allocates none
												// of them.
												if (option == 5)
												{
													reader.K(preLogin.w, 16);
													reader.K(preLogin.N, 20);
												}
												else
												{
													if ((int)option == 6)
													{
														preLogin.n = (byte)reader.o();
													}
													else
													{
														if ((int)option == 7)
														{
															reader.K(preLogin.Q, 32);
														}
														else
														{
															throw new pWR(1, pWK.Q((int)option));
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					finally
					{
						reader.T();
					}
				}
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}

			return preLogin;
		}

		/// <summary>
		/// Reads the login record: fixed fields first, then a table of offset and length pairs,
		/// each handed with the reader to a pWH helper (f, A or u) that returns that field's value.
		/// Every pair is read in order so each later pair lines up with its field, and a change to
		/// the order shifts every field after it.
		/// </summary>
		public static pXW ReadLogin(pXC reader)
		{
			try
			{
				pXW login = new pXW();
				login.r = reader.N();
				login.C = reader.r();
				login.q = reader.N();
				login.U = reader.N();
				login.o = reader.N();
				login.h = reader.N();
				login.j = (byte)reader.o();
				login.A = (byte)reader.o();
				login.Y = (byte)reader.o();
				login.i = (byte)reader.o();
				login.a = (byte)reader.N();
				reader.K(login.l, 4);
				int offset = 0;
				int length = 0;
				offset = reader.i();
				length = reader.i();
				login.x = pWH.f(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.E = pWH.f(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.D = pWH.A(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.J = pWH.f(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.R = pWH.f(reader, offset, length);
				int skippedOffset = reader.i();
				int skippedLength = reader.i();
				offset = reader.i();
				length = reader.i();
				login.S = pWH.f(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.cnj = pWH.f(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.c = pWH.f(reader, offset, length);
				// The count of 6 sits between two pairs, so this call must stay at this point in
				// the sequence.
				reader.K(login.cnk, 6);
				offset = reader.i();
				length = reader.i();
				login.e = pWH.u(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.K = pWH.f(reader, offset, length);
				offset = reader.i();
				length = reader.i();
				login.cnl = pWH.A(reader, offset, length);
				login.V = reader.N();

				return login;
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads the request headers, then passes their first field E to f before reading the batch
		/// text into v.
		/// </summary>
		public static pXX ReadSqlBatch(pXC reader)
		{
			try
			{
				pXX batch = new pXX();
				batch.q = ReadAllHeaders(reader);
				reader.f((int)batch.q.E);
				batch.v = reader.c();
				return batch;
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads an RPC request: headers, then either the value after a 0xFF 0xFF marker or a name
		/// read by pWH.NE, then the value stored in c, then parameters until D() returns false.
		/// </summary>
		public static pXG ReadRpcRequest(pXC reader, long version)
		{
			try
			{
				pXG request = new pXG();
				request.h = ReadAllHeaders(reader);
				reader.f();
				// The two bytes read after f() are compared with NoMetadata; on a match the next
				// value goes into cnm, otherwise T() runs before pWH.NE reads into O.
				byte[] marker = reader.T(2);
				if (marker[0] == NoMetadata[0] && marker[1] == NoMetadata[1])
				{
					request.cnm = (short)reader.i();
				}
				else
				{
					reader.T();
					request.O = pWH.NE(reader);
				}

				request.c = (short)reader.i();
				XFW<pXv> parameters = new XFW<pXv>();
				// Parameters are read one after another with ReadRpcParameter, collected in an XFW
				// and copied into a pXv array.
				while (reader.D())
				{
					pXv parameter = ReadRpcParameter(reader, version);
					parameters.Add(parameter);
				}

				request.P = (pXv[])(parameters.ToArray(typeof(pXv)));
				return request;
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads one RPC parameter: name, a status byte into j, then type info and value. From
		/// TdsVersion73A on the type byte is checked first: code 243 marks the parameter as
		/// table-valued and leaves both d and v unset, while any other code is followed by T() so
		/// ReadTypeInfo still sees the type byte.
		/// </summary>
		public static pXv ReadRpcParameter(pXC reader, long version)
		{
			try
			{
				pXv parameter = new pXv();
				parameter.u = pWH.NU(reader);
				parameter.j = (byte)reader.o();
				bool isTableValued = false;
				if (version >= TdsVersion73A)
				{
					reader.f();
					byte type = (byte)reader.o();
					isTableValued = type == 243;
					if (!isTableValued)
					{
						reader.T();
					}
				}

				if (!isTableValued)
				{
					parameter.d = ReadTypeInfo(reader, version);
					parameter.v = ReadValue(reader, version, parameter.d.cny, parameter.d.coa, (int)parameter.d.cnz, parameter.d.cob, parameter.d.v);
				}

				return parameter;
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads the type code and the fields WriteTypeInfo writes for it into a pXH: cnz for the
		/// length, cob and v for precision and scale, coa for the collation. Codes 55, 63, 43, 47,
		/// 39, 45, 37, 34, 241 and 240 are refused with their pWK.E names, and unknown codes
		/// through pWK.D.
		/// </summary>
		public static pXH ReadTypeInfo(pXC reader, long version)
		{
			try
			{
				pXH typeInfo = new pXH();
				byte type = (byte)reader.o();
				typeInfo.cny = type;
				switch (type)
				{
					case 31:
					case 40:
					case 48:
					case 50:
					case 52:
					case 56:
					case 58:
					case 59:
					case 60:
					case 61:
					case 62:
					case 122:
					case 127:
						break;
					case 36:
					case 38:
					case 104:
					case 109:
					case 110:
					case 111:
						typeInfo.cnz = reader.o();
						break;
					case 55:
						throw new pWR(0, pWK.E("DECIMALTYPE"));
					case 63:
						throw new pWR(0, pWK.E("NUMERICTYPE"));
					case 106:
					case 108:
						typeInfo.cnz = reader.o();
						typeInfo.cob = (short)reader.o();
						typeInfo.v = (short)reader.o();
						break;
					case 41:
					case 42:
						typeInfo.v = (short)reader.o();
						// No length is sent for these codes; it comes from the scale, so scale 7
						// gives 5 for code 41 and 8 for code 42.
						typeInfo.cnz = GetTimeLength(type, (byte)typeInfo.v);
						break;
					case 43:
						throw new pWR(0, pWK.E("DATETIMEOFFSETNTYPE"));
					case 47:
						throw new pWR(0, pWK.E("CHARTYPE"));
					case 39:
						throw new pWR(0, pWK.E("VARCHARTYPE"));
					case 45:
						throw new pWR(0, pWK.E("BINARYTYPE"));
					case 37:
						throw new pWR(0, pWK.E("VARBINARYTYPE"));
					case 165:
					case 173:
						typeInfo.cnz = reader.i();
						break;
					case 167:
					case 175:
					case 231:
					case 239:
						typeInfo.cnz = reader.i();
						typeInfo.coa = ReadCollation(reader, version);
						break;
					// Here the length is read with N, not the i used for 167 and the other
					// collated codes; ReadValue later compares it with the fixed values
					// WriteTypeInfo sends for 35 and 99.
					case 35:
					case 99:
						typeInfo.cnz = reader.N();
						typeInfo.coa = ReadCollation(reader, version);
						break;
					case 34:
						throw new pWR(0, pWK.E("IMAGETYPE"));
					case 98:
						typeInfo.cnz = reader.N();
						break;
					case 241:
						throw new pWR(0, pWK.E("XMLTYPE"));
					case 240:
						throw new pWR(0, pWK.E("UDTTYPE"));
					default:
						throw new pWR(0, pWK.D(type));
				}
				return typeInfo;
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads one value through the pWH reader for its type code, the read-side mirror of
		/// WriteData. An unlisted code returns null and reads nothing.
		/// </summary>
		public static object ReadData(pXC reader, long version, byte type, pXi collation, int length, short precision, short scale)
		{
			try
			{
				switch (type)
				{
					case 31:
						return pWH.b(reader);
					case 48:
						return pWH.N(reader);
					case 50:
						return pWH.c(reader);
					case 52:
						return pWH.m(reader);
					case 56:
						return pWH.i(reader);
					case 58:
						return pWH.v(reader);
					case 59:
						return pWH.r(reader);
					case 60:
						return pWH.j(reader);
					case 61:
						return pWH.T(reader);
					case 62:
						return pWH.l(reader);
					case 122:
						return pWH.E(reader);
					case 127:
						return pWH.o(reader);
					case 36:
						return pWH.w(reader);
					case 38:
						return pWH.f(reader);
					case 55:
					case 63:
						return pWH.A(reader);
					case 104:
						return pWH.z(reader);
					case 106:
					case 108:
						return pWH.i(reader, precision, scale);
					case 109:
						return pWH.Nb(reader);
					case 110:
						return pWH.NN(reader);
					case 111:
						return pWH.Nd(reader);
					case 40:
						return pWH.Nk(reader);
					case 41:
						return pWH.u(reader, scale);
					case 42:
						return pWH.A(reader, scale);
					case 43:
						return pWH.Nc(reader);
					case 47:
						return pWH.Nm(reader);
					case 39:
						return pWH.Ni(reader);
					case 45:
						return pWH.NY(reader);
					case 37:
						return pWH.Nv(reader);
					case 165:
						return pWH.N(reader, version, length);
					case 167:
						return pWH.v(reader, collation);
					case 173:
						return pWH.Ns(reader);
					case 175:
						return pWH.i(reader, collation);
					case 35:
						return pWH.S(reader, collation);
					case 34:
						return pWH.NT(reader);
					case 99:
						return pWH.Nl(reader);
					case 98:
						return pWH.Ng(reader);
					case 231:
						return pWH.Nx(reader);
					case 239:
						return pWH.Nr(reader);
					case 241:
						return pWH.NP(reader);
					case 240:
						return pWH.Nj(reader);
					default:
						return null;
				}
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads a collation
		/// </summary>
		/// <param name="reader">
		/// Reader
		/// </param>
		/// <param name="version">
		/// Protocol version
		/// </param>
		/// <returns>
		/// Collation
		/// </returns>
		public static pXi ReadCollation(pXC reader, long version)
		{
			// Reads info and then the sort id, the order WriteCollation writes them, and packs
			// them as (info << 8) | sortId before pWl.m turns the long into a pXi; info 0x12345678
			// with sort id 0x9A gives 0x123456789A.
			try
			{
				long info = reader.r();
				long sortId = reader.o() & 4294967295L;
				long value = (info << 8) | sortId;
				return pWl.m(value);
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads the headers that precede a request
		/// </summary>
		/// <param name="reader">
		/// Reader
		/// </param>
		/// <returns>
		/// Headers
		/// </returns>
		public static pWZ ReadAllHeaders(pXC reader)
		{
			try
			{
				// Reads E, p and the header kind h. Kind 2 fills s and X; any other kind keeps the
				// rest as raw bytes in b, p minus 6 of them, so p = 18 keeps 12.
				pWZ headers = new pWZ();
				headers.E = reader.N();
				headers.p = reader.N();
				headers.h = reader.i();
				switch (headers.h)
				{
					case 2:
					{
						headers.s = reader.G();
						headers.X = reader.N();
						break;
					}
					default:
					{
						headers.b = reader.T((int)headers.p - 4 - 2);
						break;
					}
				}
				return headers;
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads a parameter value; codes 34, 35 and 99 first take a pointer length byte, and zero
		/// means a null value with nothing more read. Otherwise T() runs, and when the length is
		/// exactly the fixed one WriteTypeInfo writes (2147483646 for 99, 2147483647 for 35) the
		/// text pointer and timestamp are skipped before ReadData reads the value.
		/// </summary>
		public static object ReadValue(pXC reader, long version, byte type, pXi collation, int length, short precision, short scale)
		{
			try
			{
				switch (type)
				{
					case 34:
					case 35:
					case 99:
					{
						reader.f();
						int pointerLength = reader.o();
						if (pointerLength == 0)
						{
							return null;
						}
						reader.T();
						if ((type == 99 && length == 2147483646) || (type == 35 && length == 2147483647))
						{
							SkipTextPointer(reader);
							SkipTimestamp(reader);
						}
						break;
					}
				}
				return ReadData(reader, version, type, collation, length, precision, scale);
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reads a transaction manager request. Headers are read outside the try, so a header
		/// failure arrives already wrapped by ReadAllHeaders. The request type, stored in v,
		/// selects the fields that follow, and unlisted types throw a pWR from pWK.l that the catch
		/// wraps again.
		/// </summary>
		public static pXJ ReadTransactionManagerRequest(pXC reader, long version)
		{
			pXJ request = new pXJ();
			request.c = ReadAllHeaders(reader);
			try
			{
				request.v = (short)reader.i();
				short requestType = request.v;
				switch (requestType)
				{
					case 5:
					{
						request.h = (byte)reader.o();
						request.cnn = pWH.Nh(reader);
						break;
					}
					case 7:
					case 8:
					{
						request.cnn = pWH.Nh(reader);
						request.R = (byte)reader.o();
						// When bit 1 of the flag byte R is set, another byte goes into h and a
						// second pWH.Nh result replaces the one already in cnn; R = 3 takes this
						// path and R = 2 does not.
						if ((request.R & 1) == 1)
						{
							request.h = (byte)reader.o();
							request.cnn = pWH.Nh(reader);
						}
						break;
					}
					case 0:
					case 1:
					{
						request.f = pWH.Nq(reader);
						break;
					}
					// Type 6 carries no fields after the type.
					case 6:
					{
						break;
					}
					case 9:
					{
						request.cnn = pWH.Nh(reader);
						break;
					}
					default:
					{
						throw new pWR(1, pWK.l((int)request.v));
					}
				}
				return request;
			}
			catch (Exception ex)
			{
				throw new pWR(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Reverses the password encoding byte by byte: each byte is XORed with 165 (0xA5) and its
		/// two four-bit halves are swapped, so 0xB3 becomes 0x16 after the XOR and 0x61 after the
		/// swap. Bytes are taken two at a time, and the result becomes a string through pXC.S with
		/// pWU.f.
		/// </summary>
		public static string DecodePassword(byte[] data)
		{
			byte[] decoded = new byte[data.Length];
			int index = 0;
			while (index < data.Length)
			{
				byte first = (byte)(data[index] ^ 165);
				byte second = (byte)(data[index + 1] ^ 165);
				decoded[index] = (byte)(((first & 15) << 4) | (first >> 4));
				decoded[index + 1] = (byte)(((second & 15) << 4) | (second >> 4));
				index += 2;
			}
			string password = pXC.S(decoded, 0, decoded.Length, pWU.f);
			return password;
		}

		/// <summary>
		/// Skips a text pointer
		/// </summary>
		/// <param name="reader">
		/// Reader
		/// </param>
		public static void SkipTextPointer(pXC reader)
		{
			try
			{
				// The first value is the pointer's length, 16 when written by WriteTextPointer,
				// and o(length) is then called with it.
				int length = reader.o();
				reader.o(length);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Skips a timestamp
		/// </summary>
		/// <param name="reader">
		/// Reader
		/// </param>
		public static void SkipTimestamp(pXC reader)
		{
			try
			{
				// Eight matches the fixed timestamp WriteTimestamp writes.
				reader.o(8);
			}
			catch (Exception ex)
			{
				throw new pWR(0, XTv.c(ex));
			}
		}

		/// <summary>
		/// Gets the data length of a time based type
		/// </summary>
		/// <param name="type">
		/// Data type
		/// </param>
		/// <param name="scale">
		/// Scale
		/// </param>
		/// <returns>
		/// Length
		/// </returns>
		private static byte GetTimeLength(byte type, byte scale)
		{
			try
			{
				// Scale 0 and scale 1 both map to index 0; any other scale s uses index s - 1, so
				// scale 2 reads index 1.
				int index = scale == 0 ? 0 : scale - 1;
				switch (type)
				{
					case 41:
					{
						// A scale of 0 shares the length of scale 1. A scale above 7 runs past
						// the table and raises an exception that the catch below reports as an
						// unsupported time type.
						return TimeLengthByScale[index];
					}
					case 42:
					{
						return DateTime2LengthByScale[index];
					}
					case 43:
					{
						return DateTimeOffsetLengthByScale[index];
					}
					default:
					{
						throw new pWR(1, pWK.D((int)type));
					}
				}
			}
			catch (Exception)
			{
				// Every failure here, including the default case's own pWR, is replaced by this
				// one message naming the three time types, so the specific cause is not passed on.
				throw new pWR(1, pWK.N("TIMENTYPE/DATETIME2NTYPE/DATETIMEOFFSETNTYPE"));
			}
		}

	}
}
