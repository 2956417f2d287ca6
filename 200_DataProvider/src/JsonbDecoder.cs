/*
 * Decodes a binary JSON value into JSON text. The buffer starts with a type byte: types 0 to 3 are
 * objects or arrays in small or large layout, and every other type is read as a scalar. Each read
 * checks that the remaining length covers the bytes it needs and throws on mismatch. RootName,
 * offsets and cursor are static, so every caller shares them, and DecodeToJson resets them at the
 * start of each call before ReadContainer reads its start position from offsets.
 */
using System;

namespace DataProvider {
internal class JsonbDecoder
{
	/// <summary>
	/// Set on every DecodeToJson call to the rootName argument.
	/// </summary>
	public static string RootName;

	public static string DecodeToJson(byte[] data, int offset, int length, string rootName)
	{
		eJ reader = new eJ(data, offset, length);
		cursor = 0;
		RootName = rootName;
		offsets.Clear();
		byte type = reader.Y();
		offsets.Add(reader.U());
		// The type byte has already been consumed, so one byte less remains for the value.
		length--;
		en value = ReadValue(type, reader, length);
		eW root = new eW(value, rootName);
		SqlBuilder builder = new SqlBuilder();
		eW.q(builder, root);
		string json = builder.ToString();
		return json;
	}

	/// <summary>
	/// Even container types use 2-byte offsets and odd ones 4-byte offsets; types 0 and 1 are
	/// objects, and 2 and 3 are arrays.
	/// </summary>
	protected internal static en ReadValue(byte type, eJ reader, int length)
	{
		en value = null;
		switch (type)
		{
			case 0:
				value = ReadContainer(eG.Object, reader, length, false);
				break;
			case 1:
				value = ReadContainer(eG.Object, reader, length, true);
				break;
			case 2:
				value = ReadContainer(eG.Array, reader, length, false);
				break;
			case 3:
				value = ReadContainer(eG.Array, reader, length, true);
				break;
			default:
				value = ReadScalar(type, reader, length);
				break;
		}

		en result = value;
		return result;
	}

	/// <summary>
	/// Literal byte 0, 1 or 2 gives null, true or false. Types 5, 7 and 9 are signed 16, 32 and
	/// 64-bit integers; 6, 8 and 10 are stored as unsigned values.
	/// </summary>
	protected internal static en ReadScalar(byte type, eJ reader, int length)
	{
		en value;
		switch (type)
		{
			case 4:
				if (length < 1)
				{
					throw new Exception("JSON wrapper: Invalid JSONB literal length.");
				}

				byte literal = reader.Y();
				if (literal == 0)
				{
					value = new en(eG.Null);
				}
				else if (literal == 1)
				{
					value = new en(eG.True);
				}
				else if (literal == 2)
				{
					value = new en(eG.False);
				}
				else
				{
					throw new Exception("JSON wrapper: Invalid JSONB literal value.");
				}
				break;
			case 5:
				if (length < 2)
				{
					throw new Exception("JSON wrapper: Invalid JSONB int16 length.");
				}

				value = new en(eG.Int, (long)reader.o());
				break;
			case 7:
				if (length < 4)
				{
					throw new Exception("JSON wrapper: Invalid JSONB int32 length.");
				}

				value = new en(eG.Int, (long)reader.j());
				break;
			case 9:
				if (length < 8)
				{
					throw new Exception("JSON wrapper: Invalid JSONB int64 length.");
				}

				value = new en(eG.Int, reader.l());
				break;
			case 6:
				if (length < 2)
				{
					throw new Exception("JSON wrapper: Invalid JSONB uint16 length.");
				}

				value = new en(eG.UInt, (long)reader.o());
				break;
			case 8:
				if (length < 4)
				{
					throw new Exception("JSON wrapper: Invalid JSONB uint32 length.");
				}

				// Going through uint stops sign extension: a 32-bit value of all ones becomes
				// 4294967295 instead of -1.
				value = new en(eG.UInt, (long)(uint)reader.j());
				break;
			case 10:
				if (length < 8)
				{
					throw new Exception("JSON wrapper: Invalid JSONB uint64 length.");
				}

				value = new en(eG.UInt, reader.l());
				break;
			case 11:
				if (length < 8)
				{
					throw new Exception("JSON wrapper: Invalid JSONB double length.");
				}

				value = new en(ByteReader.r(reader.s(8)));
				break;
			case 12:
				int[] stringLength = new int[1];
				byte[] stringLengthBytes = new byte[1];
				ReadVarLength(reader, length, stringLength, stringLengthBytes);
				// The length prefix and the string bytes must both fit. For example, with length
				// 10 and a one-byte prefix of 5, 1 + 5 = 6 passes.
				if (length < stringLengthBytes[0] + stringLength[0])
				{
					throw new Exception("JSON wrapper: Invalid JSONB string length.");
				}

				value = new en(reader, stringLength[0]);
				break;
			case 15:
				if (length < 1)
				{
					throw new Exception("JSON wrapper: Invalid JSONB opaque length.");
				}

				byte opaqueType = reader.Y();
				int[] opaqueLength = new int[1];
				byte[] opaqueLengthBytes = new byte[1];
				// One byte has already gone to the opaque type, so the prefix may use at most
				// length - 1 bytes.
				ReadVarLength(reader, length - 1, opaqueLength, opaqueLengthBytes);
				if (length < 1 + opaqueLengthBytes[0] + opaqueLength[0])
				{
					throw new Exception("JSON wrapper: Invalid JSONB opaque length.");
				}

				value = new en((int)opaqueType, reader, opaqueLength[0]);
				break;
			default:
				throw new Exception("JSON wrapper: Invalid JSONB scalar type.");
		}

		return value;
	}

	protected internal static int OffsetSize(bool large)
	{
		int size = large ? 4 : 2;
		return size;
	}

	protected internal static int ReadOffset(eJ reader, bool large)
	{
		int value = large ? reader.j() : reader.o();
		return value;
	}

	/// <summary>
	/// Each entry is one offset width plus two bytes: 4 bytes in the small layout and 6 in the
	/// large.
	/// </summary>
	protected internal static int KeyEntrySize(bool large)
	{
		int size = large ? 6 : 4;
		return size;
	}

	/// <summary>
	/// Each entry is one byte plus one offset width: 3 bytes in the small layout and 5 in the
	/// large.
	/// </summary>
	protected internal static int EntrySize(bool large)
	{
		int size = large ? 5 : 3;
		return size;
	}

	/// <summary>
	/// Reads the member count and byte size, then checks that the size fits the remaining length
	/// and covers the header. A small object with 2 members needs 4 + 2*4 + 2*3 = 18 bytes, and an
	/// array skips the key-entry part.
	/// </summary>
	private static en ReadContainer(eG type, eJ reader, int length, bool large)
	{
		int offsetSize = OffsetSize(large);
		if (length < 2 * offsetSize)
		{
			throw new Exception("JSON wrapper: Invalid JSON array or object length.");
		}

		int start = offsets.GetAt(cursor);
		int count = ReadOffset(reader, large);
		int size = ReadOffset(reader, large);
		reader.I(start);
		if (size > length)
		{
			throw new Exception("JSON wrapper: Invalid JSON array or object length.");
		}

		int headerSize = 2 * offsetSize;
		if (type == eG.Object)
		{
			headerSize += count * KeyEntrySize(large);
		}

		headerSize += count * EntrySize(large);
		if (headerSize > size)
		{
			throw new Exception("JSON wrapper: Invalid JSON array or object length.");
		}

		en container = new en(type, reader, size, count, large);
		return container;
	}

	/// <summary>
	/// Reads a little-endian base-128 number: each byte adds its low 7 bits, and a set high bit
	/// means another byte follows. The bytes 0x96 0x01 give 22 + 128 = 150 with a byte count of 2.
	/// The one-element arrays carry both results back, and the method throws if no final byte
	/// appears within maxBytes.
	/// </summary>
	private static void ReadVarLength(eJ reader, int maxBytes, int[] value, byte[] byteCount)
	{
		int limit = maxBytes;
		int result = 0;
		int index = 0;
		while (index < limit)
		{
			byte current = reader.Y();
			result |= (current & 127) << 7 * index;
			if ((current & 128) == 0)
			{
				byteCount[0] = (byte)(index + 1);
				value[0] = result;
				return;
			}

			index++;
		}

		throw new Exception("JSON wrapper: Invalid variable length encoding.");
	}

	/// <summary>
	/// Cleared and given one position at the start of each DecodeToJson call; ReadContainer reads
	/// the entry at cursor.
	/// </summary>
	public static RecordList2<int> offsets = new RecordList2<int>();

	public static int cursor = 0;
}

}
