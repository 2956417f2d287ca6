/*
 * Builds and parses MySQL client/server protocol packets for a connection: the handshake, EOF and
 * OK checks, length-encoded integers, the handshake and SSL request responses, and the QUIT, QUERY
 * and BINLOG_DUMP commands. It also computes the authentication responses for the password
 * plugins, and maps column type names to type codes and default dimensions. Readers take a whole
 * packet whose first four bytes are the packet header, so the payload starts at index 4.
 * ReadHandshakePacket fills a FieldPacket whose seed, capabilities and plugin name are the inputs
 * WriteHandshakeResponse needs. That method picks one of the Scramble or Encode methods by plugin
 * name. The only shared state is the static SchemaNamesEnabled flag.
 */
using System;
using System.IO;

namespace Archiving
{
	internal sealed class PacketProtocol : PacketCodec
	{
		/// <summary>
		/// Error code attached to every authentication failure raised here, so callers can tell
		/// them apart from other protocol errors.
		/// </summary>
		private const int AuthenticationErrorCode = 65539;

		/// <summary>
		/// Process-wide and mutable, so changing it affects every later IsDatabaseSchema call on
		/// any connection.
		/// </summary>
		public static bool SchemaNamesEnabled = false;

		public static bool IsDatabaseSchema(DbConnection2 connection)
		{
			// The connection's "DatabaseIsSchema" value is combined with the global flag by NG,
			// with the flag as its second argument.
			bool result = StringUtil2.NG(connection.lv("DatabaseIsSchema"), PacketProtocol.SchemaNamesEnabled);
			return result;
		}

		public static void QuoteIdentifier(PacketBuilder identifier)
		{
			PacketBuilder quoted;
			// Identifiers for which U("`") reports true are left unchanged, so quoting an
			// identifier twice does not add a second pair of backticks.
			bool isQuoted = identifier.U("`");
			if (!isQuoted)
			{
				quoted = new PacketBuilder();
				quoted.e("`");
				quoted.e(identifier.j());
				quoted.e("`");
				// The wrapped text is written back into the caller's builder, so the argument is
				// changed in place and nothing is returned.
				identifier.q(quoted.j());
			}
		}

		public static byte[] ScrambleOldPassword(byte[] seed, string password)
		{
			long[] seedHash;
			long[] passwordHash;
			long modulus;
			long state1;
			long state2;
			byte[] buffer;
			double fraction;
			int index;
			byte extra;
			byte[] result;
			// A blank password gives an empty response here, and in every other scramble or encode
			// method in this class.
			bool hasPassword = !StringUtil2.IsBlank(password);
			if (!hasPassword)
			{
				result = new byte[0];
			}
			else
			{
				seedHash = PacketProtocol.HashOldPassword(seed);
				try
				{
					// The seed and the password are hashed on their own, then mixed in the two
					// 30-bit states below.
					passwordHash = PacketProtocol.HashOldPassword(StringUtil2.lR(password.Replace("\\s", ""), "UTF-8"));
				}
				catch (Exception)
				{
					passwordHash = new long[0];
				}
				// Both states stay in the range 0 to 1073741822, so the products in the loop fit
				// in a long.
				modulus = (long)1073741823;
				state1 = (seedHash[0] ^ passwordHash[0]) % modulus;
				state2 = (seedHash[1] ^ passwordHash[1]) % modulus;
				buffer = new byte[seed.Length];
				index = 0;
				while (index < seed.Length)
				{
					state1 = (state1 * (long)3 + state2) % modulus;
					state2 = (state1 + state2 + (long)33) % modulus;
					fraction = (double)state1 / (double)modulus;
					// fraction lies in [0, 1), so each byte falls in 64..94. For example, fraction
					// 0.5 gives floor(15.5 + 64) = 79.
					buffer[index] = (byte)((int)Math.Floor(fraction * (double)31 + (double)64));
					index++;
				}
				state1 = (state1 * (long)3 + state2) % modulus;
				fraction = (double)state1 / (double)modulus;
				// One more step of the generator gives a value in 0..30. It is XORed into every
				// byte, so the output has exactly as many bytes as the seed.
				extra = (byte)((int)Math.Floor(fraction * (double)31));
				index = 0;
				while (index < seed.Length)
				{
					buffer[index] = (byte)(buffer[index] ^ extra);
					index++;
				}
				result = buffer;
			}
			return result;
		}

		public static byte[] ScrambleCachingSha2(byte[] seed, string password)
		{
			byte[] passwordBytes;
			byte[] firstDigest;
			byte[] secondDigest;
			ByteWriter writer;
			byte[] thirdDigest;
			byte[] result;
			bool hasPassword = !StringUtil2.IsBlank(password);
			if (!hasPassword)
			{
				result = new byte[0];
			}
			else
			{
				try
				{
					// Following the caching_sha2_password scheme: first = X(SHA256, password),
					// second = X(SHA256, first), third = X(SHA256, second followed by seed). The
					// response is first XOR third.
					passwordBytes = StringUtil2.lR(password, "ASCII");
					firstDigest = HmacProvider.X("SHA256", passwordBytes);
					secondDigest = HmacProvider.X("SHA256", firstDigest);
					writer = new ByteWriter();
					writer.WriteBytes(secondDigest);
					writer.WriteBytes(seed);
					thirdDigest = HmacProvider.X("SHA256", writer.ToArray());
					result = TextCodec.XorBytes(firstDigest, thirdDigest);
				}
				catch (Exception exception)
				{
					// Any failure while hashing is rethrown as an authentication error, not passed
					// up unchanged.
					throw ExceptionFactory.ConvertException(exception, new ErrorReport(PacketProtocol.AuthenticationErrorCode, "Unable to create response for caching_sha2_password auth"));
				}
			}
			return result;
		}

		public static byte[] EncodeClearPassword(byte[] seed, string password)
		{
			int length;
			byte[] passwordBytes;
			byte[] buffer;
			byte[] result;
			bool hasPassword = !StringUtil2.IsBlank(password);
			if (!hasPassword)
			{
				result = new byte[0];
			}
			else
			{
				try
				{
					length = password.Length;
					passwordBytes = StringUtil2.lR(password, "ASCII");
					// The password bytes are copied with one extra slot, and a zero byte ends the
					// string. For example, "abc" becomes four bytes, with 0 last.
					buffer = new byte[length + 1];
					// password.Length is used as the copy count, so the copy matches the encoded
					// bytes only when each character gives exactly one byte.
					ArrayUtil.n(passwordBytes, 0, buffer, 0, length);
					buffer[length] = 0;
					result = buffer;
				}
				catch (Exception exception)
				{
					throw ExceptionFactory.ConvertException(exception, new ErrorReport(PacketProtocol.AuthenticationErrorCode, "Unable to create response for caching_sha2_password auth"));
				}
			}
			return result;
		}

		public static byte[] ScrambleNativePassword(byte[] seed, string password)
		{
			byte[] passwordBytes;
			ByteWriter writer;
			byte[] passwordDigest;
			byte[] seedDigest;
			byte[] buffer;
			int index;
			byte[] result;
			bool hasPassword = !StringUtil2.IsBlank(password);
			if (!hasPassword)
			{
				result = new byte[0];
			}
			else
			{
				try
				{
					passwordBytes = StringUtil2.lR(password, "ASCII");
					writer = new ByteWriter();
					// The seed comes first and the double digest second. The order matters,
					// because the digest of this concatenation is the mask XORed into the single
					// password digest below.
					writer.WriteBytes(seed);
					writer.WriteBytes(HmacProvider.X("SHA1", HmacProvider.X("SHA1", passwordBytes)));
					passwordDigest = HmacProvider.X("SHA1", passwordBytes);
					seedDigest = HmacProvider.X("SHA1", writer.ToArray());
					// The response is fixed at 20 bytes, the SHA1 digest length used by
					// mysql_native_password.
					buffer = new byte[20];
					for (index = 0; index < passwordDigest.Length; index++)
					{
						buffer[index] = (byte)(passwordDigest[index] ^ seedDigest[index]);
					}
					result = buffer;
				}
				catch (Exception exception)
				{
					throw ExceptionFactory.ConvertException(exception, new ErrorReport(PacketProtocol.AuthenticationErrorCode, "Unable to create response for mysql_native_password"));
				}
			}
			return result;
		}

		public static int GetPacketType(byte[] packet, int offset)
		{
			int result;
			// A packet needs the four header bytes plus at least one payload byte, or reading the
			// type byte at index 4 would fail.
			bool isLongEnough = packet.Length >= 5;
			if (!isLongEnough)
			{
				throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("Cannot read bytes from the stream.", new object[0]).SetCategory(ErrorCode.Protocol).SetCode(0).GetReport());
			}
			// Masking with 255 turns the signed byte value into 0..255, so type codes such as 254
			// (EOF) and 255 (error) compare as positive numbers.
			result = 255 & packet[4];
			return result;
		}

		public static bool HasMoreResults(byte[] packet, int offset)
		{
			int flags;
			bool result;
			// Only a packet whose first payload byte is 0 (an OK packet) with more than seven
			// bytes is checked. Any other packet reports false without an error.
			bool notOkPacket = packet.Length <= 7 || packet[4] != 0;
			if (!notOkPacket)
			{
				// An OK packet that is longer than seven bytes but has no byte at index 8 cannot
				// hold the two status bytes, so it is rejected.
				notOkPacket = packet.Length >= 9;
				if (!notOkPacket)
				{
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("Cannot read bytes from the stream.", new object[0]).SetCategory(ErrorCode.Protocol).SetCode(0).GetReport());
				}
				// The status flags are read from indexes 7 and 8, low byte first. This assumes
				// single-byte affected-row and insert-id fields. For example, bytes 0x0A and 0x00
				// give 10, which has bit 8 set, so the result is true.
				flags = 65280 & packet[8] << 8 | 255 & packet[7];
				// Bit 8 of the status flags means the server has more result sets queued after
				// this one.
				result = (flags & 8) == 8;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static int ReadLengthEncodedInteger(byte[] packet, int offset)
		{
			int marker;
			int firstByte;
			int secondByte;
			int thirdByte;
			int result;
			bool isLongEnough = packet.Length >= 5;
			if (!isLongEnough)
			{
				throw new ProtocolException(1, MessageTranslator.Format("Cannot read bytes from the stream.", new object[0]));
			}
			// In a length-encoded integer, a first byte below 251 is the value itself. Markers 252
			// and 253 say that two or three little-endian bytes follow.
			marker = 255 & packet[4];
			switch (marker)
			{
				case 252:
				{
					// A byte missing past the end of the packet is read as 0, so a short packet
					// gives a smaller value instead of an exception.
					if (packet.Length < 6)
					{
						firstByte = 0;
					}
					else
					{
						firstByte = packet[5];
					}
					if (packet.Length < 7)
					{
						secondByte = 0;
					}
					else
					{
						secondByte = packet[6];
					}
					// For example, bytes 0x34 and 0x12 after marker 252 give 0x1234 = 4660.
					result = 255 & firstByte | 65280 & secondByte << 8;
					break;
				}
				case 253:
				{
					if (packet.Length < 6)
					{
						firstByte = 0;
					}
					else
					{
						firstByte = packet[5];
					}
					if (packet.Length < 7)
					{
						secondByte = 0;
					}
					else
					{
						secondByte = packet[6];
					}
					if (packet.Length < 8)
					{
						thirdByte = 0;
					}
					else
					{
						thirdByte = packet[7];
					}
					result = 255 & firstByte | 65280 & secondByte << 8 | 16711680 & thirdByte << 16;
					break;
				}
				case 254:
				{
					// Marker 254 introduces an eight-byte value, which is not decoded here, so the
					// result is 0.
					result = 0;
					break;
				}
				default:
				{
					// Markers 251 and 255 also reach this branch and are returned as they are.
					result = marker;
					break;
				}
			}
			return result;
		}

		public static void ReadHandshakePacket(byte[] packet, int offset, FieldPacket handshake)
		{
			PacketReader reader = new PacketReader(packet);
			byte protocolVersion = (byte)0;
			PacketBuilder serverVersion = new PacketBuilder();
			int threadId = 0;
			int serverCharset = 0;
			int serverStatus = 0;
			int capabilities = 0;
			PacketBuilder authPlugin = new PacketBuilder();
			PacketBuilder seed = new PacketBuilder();
			try
			{
				// The header must be consumed first, so that the reader sits at the protocol
				// version byte.
				handshake.ReadHeader(reader);
				protocolVersion = (byte)reader.ReadByte();
				if (protocolVersion != 10)
				{
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The driver supports only version 10 of the protocol.", new object[0]).SetCategory(ErrorCode.Protocol).SetCode(0).GetReport());
				}
				serverVersion.q(reader.ReadString(null));
				threadId = reader.ReadInt32();
				// The first eight bytes of the seed come before the filler byte; the rest of the
				// seed comes later in the packet.
				byte[] seedStart = reader.ReadBytes(8);
				seed.f(seedStart, 8);
				reader.ReadByte();
				int lowerCapabilities = reader.ReadInt16();
				serverCharset = reader.ReadByte();
				serverStatus = reader.ReadInt16();
				int upperCapabilities = reader.ReadInt16();
				long shiftedCapabilities = (long)(65535 & upperCapabilities) << 16;
				// The upper and lower capability halves are joined into one 32-bit set. For
				// example, upper 0x0008 and lower 0x0200 give 0x00080200.
				capabilities = (int)(4294967295L & (shiftedCapabilities | (long)lowerCapabilities));
				// Bit 512 is the 4.1 protocol capability. Without it, the field layout read below
				// does not apply.
				if ((capabilities & 512) <= 0)
				{
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The protocol version must greater than 4.1.", new object[0]).SetCategory(ErrorCode.Protocol).SetCode(0).GetReport());
				}
				else
				{
					byte seedLength = (byte)reader.ReadByte();
					if (seedLength == 0)
					{
						// A stated auth data length of 0 is treated as 21 bytes, the usual total
						// of 20 seed bytes plus a terminator.
						seedLength = (byte)21;
					}
					reader.ReadBytes(10);
					if ((capabilities & 32768) > 0)
					{
						// The second seed part is capped at 13 bytes including its terminator.
						// With length 21, 13 - 1 = 12 bytes are read, making a 20-byte seed, and
						// the terminator byte is then skipped.
						int restLength = seedLength - 8;
						if (restLength > 13)
						{
							restLength = 13;
						}
						byte[] seedRest = reader.ReadBytes(restLength - 1);
						seed.q(seedRest, restLength - 1);
						reader.ReadByte();
					}
					if ((capabilities & 524288) > 0)
					{
						// The plugin name is present only when the server advertises plugin
						// authentication (bit 524288). Otherwise authPlugin stays as built above.
						authPlugin.q(reader.ReadNullTerminatedString(null, false));
					}
					byte[] seedBytes = seed.q();
					int seedSize = seed.w();
					handshake.Initialize(protocolVersion, serverVersion.j(), threadId, seedBytes, seedSize, capabilities, serverCharset, serverStatus, authPlugin.j());
				}
			}
			catch (IOException exception)
			{
				IOException cause = exception;
				// I/O errors from the reader are rethrown as protocol errors that carry the
				// original message. The protocol version and capability errors are thrown
				// directly.
				throw ExceptionFactory.ConvertException(cause, new ErrorReport.ErrorReportBuilder().SetCategory(ErrorCode.Protocol).SetCode(0).SetFormattedMessage("Invalid handshake packet: {0}", new object[] { StringUtil2.GetExceptionMessage(exception) }).GetReport());
			}
		}

		public static void ReadEofPacket(byte[] packet, int offset, StatusPacket status)
		{
			PacketReader reader = new PacketReader(packet);
			short warnings = (short)0;
			short statusFlags = (short)0;
			try
			{
				status.ReadHeader(reader);
				// After the header, the first payload byte must be 254 to mark an EOF packet.
				int header = reader.ReadByte();
				if (header != 254)
				{
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("Invalid packet header.", new object[0]).SetCategory(ErrorCode.Protocol).SetCode(0).GetReport());
				}
				else
				{
					// Warnings and status flags are optional here. A bare EOF packet with nothing
					// after its header byte records both as zero.
					if (reader.HasRemaining())
					{
						warnings = (short)reader.ReadInt16();
						statusFlags = (short)reader.ReadInt16();
					}
					status.SetFlags(warnings, statusFlags);
				}
			}
			catch (IOException exception)
			{
				throw ExceptionFactory.ConvertException(exception, new ErrorReport(ErrorCode.Protocol, 0, "Invalid EOF packet"));
			}
		}

		public static void WriteSslRequestPacket(int clientFlags, int maxPacketSize, ByteWriter writer)
		{
			// The SSL request uses the same leading layout as the handshake response: flags,
			// maximum packet size, a character-set byte fixed at 255, and 23 zero bytes.
			byte[] filler = new byte[23];
			writer.WriteInt32(clientFlags);
			writer.WriteInt32(maxPacketSize);
			writer.WriteByte(255);
			writer.WriteBytes(filler);
		}

		public static void WriteHandshakeResponse(string authPlugin, byte[] seed, int reserved, int serverCapabilities, int clientFlags, int maxPacketSize, string userName, string password, string database, int characterSet, CharsetInfo charset, ItemList2<string> attributes, ByteWriter writer)
		{
			byte[] authResponse;
			int responseLength;
			PacketBuilder passwordBuilder;
			int attributesLength;
			int index;
			// The plugin name decides the response only when the server supports plugin
			// authentication (bit 524288). Otherwise the native scramble is always used.
			if ((serverCapabilities & 524288) > 0)
			{
				if ("mysql_native_password".Equals(authPlugin))
				{
					authResponse = PacketProtocol.ScrambleNativePassword(seed, password);
				}
				else if (!"mysql_old_password".Equals(authPlugin))
				{
					if (!"caching_sha2_password".Equals(authPlugin))
					{
						if ("sha256_password".Equals(authPlugin))
						{
							// For sha256_password, the first response holds the password and a
							// terminating zero, without hashing.
							authResponse = PacketProtocol.EncodeClearPassword(seed, password);
						}
						else
						{
							throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The authentication plugin '{0}' is not supported.", new object[] { authPlugin }).SetCode(PacketProtocol.AuthenticationErrorCode).SetCategory(ErrorCode.Protocol).GetReport());
						}
					}
					else
					{
						authResponse = PacketProtocol.ScrambleCachingSha2(seed, password);
					}
				}
				else
				{
					authResponse = PacketProtocol.ScrambleOldPassword(seed, password);
				}
			}
			else
			{
				authResponse = PacketProtocol.ScrambleNativePassword(seed, password);
			}
			if (attributes != null && attributes.GetLength() > 0)
			{
				// Bit 1048576 announces connection attributes. It is set only when attributes will
				// actually be written at the end of the packet.
				clientFlags = clientFlags | 1048576;
			}
			byte[] filler = new byte[23];
			responseLength = authResponse.Length;
			try
			{
				passwordBuilder = new PacketBuilder();
				writer.WriteInt32(clientFlags);
				writer.WriteInt32(maxPacketSize);
				writer.WriteByte(characterSet);
				writer.WriteBytes(filler);
				// The fixed 32-byte prefix must come before the user name, in the same order as in
				// WriteSslRequestPacket.
				writer.WriteNullTerminatedString(userName, charset);
				passwordBuilder.q(password);
				if (passwordBuilder.w() > 0)
				{
					// The auth response is written in one of three forms. If the server has bit
					// 2097152 it gets a length-encoded prefix. If it has bit 32768 it gets a
					// one-byte length. Otherwise it is followed by a zero byte.
					if ((serverCapabilities & 2097152) <= 0)
					{
						if ((serverCapabilities & 32768) <= 0)
						{
							writer.WriteBytes(authResponse);
							writer.WriteStringBytes("\0", null);
						}
						else
						{
							writer.WriteByte(responseLength);
							writer.WriteBytes(authResponse);
						}
					}
					else
					{
						writer.WriteLength(responseLength);
						writer.WriteBytes(authResponse);
					}
				}
				else
				{
					// When the builder holds no password, a single zero byte stands for the whole
					// auth response.
					writer.WriteByte(0);
				}
				if ((serverCapabilities & 8) > 0)
				{
					// The database name is sent only when the server has bit 8 and the name is not
					// blank. Nothing else in the packet marks whether it is present.
					if (!StringUtil2.IsBlank(database))
					{
						writer.WriteNullTerminatedString(database, charset);
					}
				}
				if ((serverCapabilities & 524288) > 0)
				{
					writer.WriteNullTerminatedString(authPlugin, charset);
				}
				if (attributes != null && attributes.GetLength() > 0)
				{
					// The attributes block starts with its total byte size, so every item is
					// measured with GetLengthEncodedSize before any item is written.
					attributesLength = 0;
					for (index = 0; index < attributes.GetLength(); index++)
					{
						attributesLength = attributesLength + PacketProtocol.GetLengthEncodedSize(attributes.GetItem(index), charset);
					}
					writer.WriteLength(attributesLength);
					for (index = 0; index < attributes.GetLength(); index++)
					{
						writer.WriteEncodedString(attributes.GetItem(index), charset);
					}
				}
			}
			catch (IOException exception)
			{
				throw ExceptionFactory.ConvertException(exception, new ErrorReport(ErrorCode.Protocol, 0, "Could not build handshake response packet"));
			}
		}

		private static int GetLengthEncodedSize(string value, CharsetInfo charset)
		{
			int length;
			byte[] bytes;
			int size;
			int result;
			try
			{
				// The size is measured in the server charset's bytes, which can differ from the
				// string's character count.
				bytes = TextCodec.GetBytes2(value, charset.GetServerCharsetName());
				length = bytes.Length;
				// A length-encoded string costs its bytes plus a 1, 3, 4 or 9 byte prefix,
				// depending on the byte count. For example, 300 bytes need 303.
				if (length < 251)
				{
					length = length + 1;
				}
				else if (length >= 65535)
				{
					if (length >= 16777215)
					{
						length = length + 9;
					}
					else
					{
						length = length + 4;
					}
				}
				else
				{
					length = length + 3;
				}
				size = length;
			}
			catch (Exception)
			{
				// An encoding failure counts the item as zero bytes, so the total written in
				// WriteHandshakeResponse ignores that item.
				result = 0;
				return result;
			}
			result = size;
			return result;
		}

		public static void WriteQuitCommand(ByteWriter writer)
		{
			// Command byte 1 asks the server to close the session. No payload follows it.
			writer.WriteByte(1);
		}

		public static void WriteQueryCommand(string query, CharsetInfo charset, ByteWriter writer)
		{
			try
			{
				// Command byte 3 is followed directly by the query bytes, with no length or
				// terminator; the packet length tells where they end.
				writer.WriteByte(3);
				writer.WriteStringBytes(query, charset);
			}
			catch (IOException exception)
			{
				throw ExceptionFactory.ConvertException(exception, new ErrorReport(ErrorCode.Protocol, 0, "Could not build COM_QUERY packet"));
			}
		}

		public static void WriteBinlogDumpCommand(ItemList2<QueryParameter2> parameters, CharsetInfo charset, ByteWriter writer)
		{
			int serverId = 0;
			string fileName = null;
			int position = 0;
			using (var enumerator = parameters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					QueryParameter2 parameter = enumerator.Current;
					// Parameters are matched by name with ContainsItem. A later match overwrites
					// an earlier one, and a missing parameter leaves 0 or null.
					if (StringUtil2.ContainsItem(parameter.GetName(), "server_id"))
					{
						serverId = StringUtil2.Nc(parameter.GetValueText(), 0);
					}
					else if (StringUtil2.ContainsItem(parameter.GetName(), "binlog_filename"))
					{
						fileName = parameter.GetValueText();
					}
					else if (StringUtil2.ContainsItem(parameter.GetName(), "binlog_pos"))
					{
						position = StringUtil2.Nc(parameter.GetValueText(), 0);
					}
				}
			}
			try
			{
				// Command byte 18 is followed by a four-byte position, the two flag bytes 1 and 0,
				// a four-byte server id, and then the file name up to the end of the packet.
				writer.WriteByte(18);
				writer.WriteInt32(position);
				writer.WriteBytes(new byte[] { (byte)1, (byte)0 });
				writer.WriteInt32(serverId);
				writer.WriteStringBytes(fileName, charset);
			}
			catch (IOException exception)
			{
				throw ExceptionFactory.ConvertException(exception, new ErrorReport(ErrorCode.Protocol, 0, "Could not build BINLOG_DUMP packet"));
			}
		}

		public static int GetColumnTypeFromName(string typeName, bool shifted)
		{
			PacketBuilder builder = new PacketBuilder();
			builder.q(typeName);
			builder.s();
			int columnType;
			int result;
			// The tests run in this order and the first match wins, so the order of the M checks
			// decides which type a name gets.
			if (builder.M("CHAR"))
			{
				columnType = 254;
			}
			else if (builder.M("VARCHAR"))
			{
				columnType = 15;
			}
			else if (builder.M("DATE"))
			{
				columnType = 10;
			}
			else if (builder.M("DATETIME"))
			{
				columnType = 12;
			}
			else if (!builder.M("NUMERIC") && !builder.M("DECIMAL") && !builder.M("DEC") && !builder.M("FIXED"))
			{
				if (builder.M("YEAR"))
				{
					columnType = 13;
				}
				else if (builder.M("TIME"))
				{
					columnType = 11;
				}
				else if (builder.M("TIMESTAMP"))
				{
					columnType = 7;
				}
				else if (builder.M("SET"))
				{
					columnType = 248;
				}
				else if (builder.M("ENUM"))
				{
					columnType = 247;
				}
				else if (builder.M("BIT"))
				{
					columnType = 16;
				}
				else if (builder.M("TINYINT") || builder.M("BOOL") || builder.M("BOOLEAN"))
				{
					columnType = 1;
				}
				else if (builder.M("SMALLINT"))
				{
					columnType = 2;
				}
				else if (builder.M("MEDIUMINT"))
				{
					columnType = 9;
				}
				else if (builder.M("INT") || builder.M("INTEGER"))
				{
					columnType = 3;
				}
				else if (builder.M("BIGINT"))
				{
					columnType = 8;
				}
				else if (builder.M("FLOAT"))
				{
					columnType = 4;
				}
				else if (builder.M("DOUBLE"))
				{
					columnType = 5;
				}
				else if (builder.M("REAL"))
				{
					columnType = 5;
				}
				else if (builder.M("TEXT") || builder.M("TINYTEXT") || builder.M("MEDIUMTEXT") || builder.M("LONGTEXT"))
				{
					columnType = 254;
				}
				else if (builder.M("BLOB"))
				{
					columnType = 252;
				}
				else if (builder.M("LONGBLOB") || builder.M("BINARY") || builder.M("VARBINARY"))
				{
					columnType = 251;
				}
				else if (builder.M("MEDIUMBLOB"))
				{
					columnType = 250;
				}
				else if (builder.M("TINYBLOB"))
				{
					columnType = 249;
				}
				else
				{
					// A name that matches nothing is treated as a string type, 254.
					columnType = 254;
				}
			}
			else
			{
				columnType = 246;
			}
			if (shifted)
			{
				// Shifted codes are offset by 500, so they never overlap the plain codes. For
				// example, NUMERIC gives 246, or 746 when shifted.
				columnType = columnType + 500;
			}
			result = columnType;
			return result;
		}

		public static int GetColumnSize(int columnType)
		{
			// Types not listed below give -1, so callers must check for it before using the size
			// as a width.
			int size = -1;
			switch (columnType)
			{
				case 1:
				{
					size = 3;
					break;
				}
				case 2:
				{
					size = 5;
					break;
				}
				case 3:
				{
					size = 10;
					break;
				}
				case 4:
				{
					size = 12;
					break;
				}
				case 5:
				{
					size = 22;
					break;
				}
				// 7 and 17 share the 19-character width of a full date and time.
				case 7:
				case 17:
				{
					size = 19;
					break;
				}
				case 8:
				{
					size = 19;
					break;
				}
				case 9:
				{
					size = 7;
					break;
				}
				case 10:
				{
					size = 10;
					break;
				}
				case 11:
				case 19:
				{
					size = 8;
					break;
				}
				case 12:
				case 18:
				{
					size = 19;
					break;
				}
			}
			return size;
		}

		/// <summary>
		/// Returns an array holding size, precision and scale, in that order. The type code comes
		/// from GetColumnTypeFromName without the shift.
		/// </summary>
		public static int[] GetColumnDimensions(string typeName, string characterLength, string numericPrecision, string numericScale)
		{
			int size;
			int precision;
			int scale;
			int columnType = PacketProtocol.GetColumnTypeFromName(typeName, false);
			switch (columnType)
			{
				case 5:
				{
					// The supplied precision is passed to Nc together with a per-type fallback,
					// and the scale is half the precision. For example, a precision of 22 gives a
					// scale of 11.
					precision = StringUtil2.Nc(numericPrecision, 22);
					size = precision;
					scale = precision / 2;
					break;
				}
				case 4:
				{
					precision = StringUtil2.Nc(numericPrecision, 12);
					size = precision;
					scale = precision / 2;
					break;
				}
				case 0:
				case 246:
				{
					precision = StringUtil2.Nc(numericPrecision, 12);
					size = precision;
					scale = StringUtil2.Nc(numericScale, 12);
					break;
				}
				case 7:
				case 10:
				case 12:
				case 14:
				case 17:
				case 18:
				{
					// Date and timestamp types all use the width of type 12 (19 characters),
					// whatever their own entry in GetColumnSize is.
					size = PacketProtocol.GetColumnSize(12);
					precision = (scale = 0);
					break;
				}
				case 11:
				case 19:
				{
					size = PacketProtocol.GetColumnSize(11);
					precision = (scale = 0);
					break;
				}
				case 15:
				case 253:
				case 254:
				{
					// This comparison is exact and lowercase. "longtext" gets int.MaxValue, while
					// "LONGTEXT" takes its size from characterLength with 2000 as Nc's fallback.
					if (!typeName.Equals("longtext"))
					{
						size = StringUtil2.Nc(characterLength, 2000);
					}
					else
					{
						size = 2147483647;
					}
					precision = (scale = 0);
					break;
				}
				case 249:
				case 250:
				case 251:
				case 252:
				{
					// All blob and binary codes report a fixed size of 65535 and no precision or
					// scale.
					size = 65535;
					precision = (scale = 0);
					break;
				}
				case 13:
				{
					// Type 13 takes the integer width of type 3 (10) as both size and precision,
					// and its scale is then reset to 0.
					precision = (size = (scale = PacketProtocol.GetColumnSize(3)));
					scale = 0;
					break;
				}
				case 1:
				case 2:
				case 3:
				case 8:
				case 9:
				{
					// Integer types fall back to their GetColumnSize width. For example, 3 gives
					// 10 and 8 gives 19.
					int defaultSize = PacketProtocol.GetColumnSize(columnType);
					precision = StringUtil2.Nc(numericPrecision, defaultSize);
					size = precision;
					scale = StringUtil2.Nc(numericScale, 0);
					break;
				}
				default:
				{
					precision = StringUtil2.Nc(numericPrecision, 2000);
					size = precision;
					scale = StringUtil2.Nc(numericScale, 0);
					break;
				}
			}
			int[] dimensions = new int[3];
			dimensions[0] = size;
			dimensions[1] = precision;
			dimensions[2] = scale;
			int[] result = dimensions;
			return result;
		}

		public static byte[] EncryptPasswordOaep(byte[] password, byte[] seed, byte[] publicKeyPacket)
		{
			ByteWriter writer = new ByteWriter();
			writer.WriteBytes(password);
			// The zero terminator is added before the XOR, so it is masked by the seed like the
			// other password bytes.
			writer.WriteByte(0);
			byte[] passwordBytes = writer.ToArray();
			byte[] mixedPassword = TextCodec.XorBytes(passwordBytes, seed);
			CryptoClient client = new CryptoClient();
			client.SetNonceRange(mixedPassword, 0, mixedPassword.Length);
			// The reply must start with byte 1, followed by the public key. Any other reply is
			// reported with its contents as an authentication error.
			if (publicKeyPacket[0] != 1)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetFormattedMessage("Unknown AuthSwitchResponse: {0}", new object[] { StringUtil2.BR(publicKeyPacket) }).SetCategory(ErrorCode.Protocol).SetCode(PacketProtocol.AuthenticationErrorCode).GetReport());
			}
			else
			{
				// The leading marker byte is dropped before the key is handed to the client.
				byte[] publicKey = new byte[publicKeyPacket.Length - 1];
				ArrayUtil.n(publicKeyPacket, 1, publicKey, 0, publicKey.Length);
				publicKeyPacket = publicKey;
				client.SaveData(publicKeyPacket);
				client.SetHashAlgorithm(0);
				// The OAEP and MGF1 options are set before Flush, so the encryption they configure
				// uses them.
				client.GetAliasFor("UseOAEP=true");
				client.GetAliasFor("MGF1HashAlgorithm=SHA1");
				client.Flush();
				byte[] encrypted = client.GetPublicNonce();
				return encrypted;
			}
		}

		private static long[] HashOldPassword(byte[] data)
		{
			long first = (long)1345345333;
			long second = (long)305419889;
			long addend = (long)7;
			int length = data.Length;
			for (int i = 0; i < length; i++)
			{
				byte current = data[i];
				long value = (long)(255 & current);
				// Each input byte changes both accumulators, and addend grows by each byte value,
				// so the same bytes in a different order give a different hash.
				first = first ^ ((first & (long)63) + addend) * value + (first << 8);
				second = second + (second << 8 ^ first);
				addend += value;
			}
			long[] hash = new long[2];
			// Only the low 31 bits of each accumulator are kept, giving two non-negative values
			// for ScrambleOldPassword.
			hash[0] = first & (long)2147483647;
			hash[1] = second & (long)2147483647;
			long[] result = hash;
			return result;
		}
	}
}
