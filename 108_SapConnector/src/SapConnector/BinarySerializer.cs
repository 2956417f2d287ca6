/*
 * Converts connector structures to and from flat byte arrays. Fields sit at fixed widths, integers
 * and pointers use the machine's byte order through BitConverter, and text is UTF-16 or
 * Encoding.Default as the unicode flag picks. Each Serialize method writes into a fresh
 * MemoryStream and returns a copy of its bytes. Each Deserialize method reads back at offsets
 * built from the same widths, so a write and its matching read must list fields in the same order
 * and sizes. Pointer-bearing descriptors depend on IntPtr.Size, so their byte images differ
 * between 32-bit and 64-bit processes, and arrays of them are walked in fixed strides.
 */
using System;
using System.IO;
using System.Text;

namespace SapConnector
{
	internal sealed class BinarySerializer
	{
		/// <summary>
		/// With unicode set, each character takes two bytes as little-endian UTF-16; otherwise
		/// Encoding.Default is used, which depends on the platform and runtime.
		/// </summary>
		private static Encoding GetEncoding(bool unicode)
		{
			if (unicode)
			{
				return Encoding.Unicode;
			}
			return Encoding.Default;
		}

		/// <summary>
		/// The buffered bytes are copied out before the stream is closed, so the returned array
		/// stays usable on its own.
		/// </summary>
		private static byte[] ToArrayAndClose(MemoryStream stream)
		{
			stream.Flush();
			byte[] result = stream.ToArray();
			stream.Close();
			return result;
		}

		/// <summary>
		/// Writes 4 bytes in a 32-bit process and 8 in a 64-bit one; ReadPointer mirrors this, so
		/// an image written by a process of one width is laid out differently from one of the other
		/// width.
		/// </summary>
		private static void WritePointer(MemoryStream stream, IntPtr value)
		{
			byte[] bytes;
			if (IntPtr.Size == 4)
			{
				bytes = BitConverter.GetBytes(value.ToInt32());
			}
			else
			{
				bytes = BitConverter.GetBytes(value.ToInt64());
			}
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Reads IntPtr.Size bytes at offset in machine byte order; data must hold that many bytes
		/// from offset on.
		/// </summary>
		private static IntPtr ReadPointer(byte[] data, int offset)
		{
			IntPtr result;
			if (IntPtr.Size == 4)
			{
				result = new IntPtr(BitConverter.ToInt32(data, offset));
			}
			else
			{
				result = new IntPtr(BitConverter.ToInt64(data, offset));
			}
			return result;
		}

		private static void WriteUInt32(MemoryStream stream, uint value)
		{
			stream.Write(BitConverter.GetBytes(value), 0, BitConverter.GetBytes(value).Length);
		}

		private static uint ReadUInt32(byte[] data, int offset)
		{
			return BitConverter.ToUInt32(data, offset);
		}

		private static void WriteInt32(MemoryStream stream, int value)
		{
			stream.Write(BitConverter.GetBytes(value), 0, BitConverter.GetBytes(value).Length);
		}

		private static int ReadInt32(byte[] data, int offset)
		{
			return BitConverter.ToInt32(data, offset);
		}

		/// <summary>
		/// Array.Resize truncates or pads with '\0' to exactly length characters, and the bytes to
		/// the field's width, which keeps each field at a fixed width even where a character takes
		/// several bytes. A null value becomes an all-'\0' array.
		/// </summary>
		private static void WriteChars(MemoryStream stream, char[] value, int length, bool unicode)
		{
			Array.Resize<char>(ref value, length);
			byte[] bytes = BinarySerializer.GetEncoding(unicode).GetBytes(value);
			// Worked example: a Key field of length 33 takes 66 bytes with unicode and 33 without,
			// whatever byte count the encoder produced.
			Array.Resize<byte>(ref bytes, unicode ? length * 2 : length);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Reads length bytes, or length*2 with unicode, and reports that byte count so ReadChars
		/// can advance. The '\0' padding written by WriteChars stays in the result and is not
		/// trimmed.
		/// </summary>
		private static char[] DecodeChars(byte[] data, int offset, int length, bool unicode, out int byteCount)
		{
			byteCount = length;
			if (unicode)
			{
				byteCount *= 2;
			}
			return BinarySerializer.GetEncoding(unicode).GetChars(data, offset, byteCount);
		}

		/// <summary>
		/// Stores one character in exactly one byte, or two with unicode; if the encoder yields
		/// more, only the leading byte or bytes are kept.
		/// </summary>
		private static void WriteChar(MemoryStream stream, char value, bool unicode)
		{
			char[] chars = new char[]
			{
				value
			};
			byte[] bytes = BinarySerializer.GetEncoding(unicode).GetBytes(chars);
			Array.Resize<byte>(ref bytes, unicode ? 2 : 1);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Decodes one byte, or two with unicode, and takes the first resulting character, matching
		/// the width WriteChar uses.
		/// </summary>
		private static char DecodeChar(byte[] data, int offset, bool unicode, out int byteCount)
		{
			byteCount = 1;
			if (unicode)
			{
				byteCount *= 2;
			}
			return BinarySerializer.GetEncoding(unicode).GetChars(data, offset, byteCount)[0];
		}

		/// <summary>
		/// Moves offset past the field, so consecutive calls walk a record field by field.
		/// </summary>
		private static char[] ReadChars(byte[] data, ref int offset, int length, bool unicode)
		{
			int num = 0;
			char[] result = BinarySerializer.DecodeChars(data, offset, length, unicode, out num);
			offset += num;
			return result;
		}

		private static char ReadChar(byte[] data, ref int offset, bool unicode)
		{
			int num = 0;
			char result = BinarySerializer.DecodeChar(data, offset, unicode, out num);
			offset += num;
			return result;
		}

		/// <summary>
		/// Image layout: Group as an Int32, Key in 33 character slots, Message in 513, then zero
		/// padding.
		/// </summary>
		public static byte[] SerializeHeader(NativeTypes.NativeErrorDetail header, bool unicode)
		{
			MemoryStream memoryStream = new MemoryStream();
			BinarySerializer.WriteInt32(memoryStream, (int)header.Group);
			BinarySerializer.WriteChars(memoryStream, header.Key, 33, unicode);
			BinarySerializer.WriteChars(memoryStream, header.Message, 513, unicode);
			// 546 is 33 + 513 character slots. Single-byte: 546 % 4 = 2 padding bytes, for a total
			// of 4 + 546 + 2 = 552. Unicode: 1092 % 4 = 0, so no padding, for a total of 4 + 1092
			// = 1096.
			int num = 546;
			if (unicode)
			{
				num *= 2;
			}
			num %= 4;
			if (num > 0)
			{
				byte[] buffer = new byte[num];
				memoryStream.Write(buffer, 0, num);
			}
			return BinarySerializer.ToArrayAndClose(memoryStream);
		}

		/// <summary>
		/// Key starts at offset 4, right after the Int32 group, and Message follows it directly;
		/// padding is never read. The group value is cast without a range check, and data must
		/// cover 550 bytes, or 1096 with unicode.
		/// </summary>
		public static void DeserializeHeader(byte[] data, ref NativeTypes.NativeErrorDetail header, bool unicode)
		{
			header.Group = (NativeTypes.HeaderType)BinarySerializer.ReadInt32(data, 0);
			int num = 4;
			header.Key = BinarySerializer.ReadChars(data, ref num, 33, unicode);
			header.Message = BinarySerializer.ReadChars(data, ref num, 513, unicode);
		}

		/// <summary>
		/// Writes 25 fields back to back with no padding, 554 character slots in all: 554 bytes
		/// single-byte or 1108 with unicode. DeserializeRecord reads the same list in the same
		/// order and widths, so changing a width or position here needs the same change there.
		/// </summary>
		public static byte[] SerializeRecord(NativeTypes.NativeAttributes record, bool unicode)
		{
			MemoryStream memoryStream = new MemoryStream();
			BinarySerializer.WriteChars(memoryStream, record.Destination, 65, unicode);
			BinarySerializer.WriteChars(memoryStream, record.OwnHost, 101, unicode);
			BinarySerializer.WriteChars(memoryStream, record.PartnerHost, 101, unicode);
			BinarySerializer.WriteChars(memoryStream, record.SystemNumber, 3, unicode);
			BinarySerializer.WriteChars(memoryStream, record.SystemId, 9, unicode);
			BinarySerializer.WriteChars(memoryStream, record.Client, 4, unicode);
			BinarySerializer.WriteChars(memoryStream, record.User, 13, unicode);
			BinarySerializer.WriteChars(memoryStream, record.Language, 2, unicode);
			BinarySerializer.WriteChar(memoryStream, record.Trace, unicode);
			BinarySerializer.WriteChars(memoryStream, record.IsoLanguage, 3, unicode);
			BinarySerializer.WriteChars(memoryStream, record.OwnCodepage, 5, unicode);
			BinarySerializer.WriteChars(memoryStream, record.PartnerCodepage, 5, unicode);
			BinarySerializer.WriteChar(memoryStream, record.Role, unicode);
			BinarySerializer.WriteChar(memoryStream, record.OwnType, unicode);
			BinarySerializer.WriteChars(memoryStream, record.OwnRelease, 5, unicode);
			BinarySerializer.WriteChar(memoryStream, record.PartnerType, unicode);
			BinarySerializer.WriteChars(memoryStream, record.PartnerRelease, 5, unicode);
			BinarySerializer.WriteChars(memoryStream, record.KernelRelease, 5, unicode);
			BinarySerializer.WriteChars(memoryStream, record.ConversationId, 9, unicode);
			BinarySerializer.WriteChar(memoryStream, record.PasswordState, unicode);
			BinarySerializer.WriteChars(memoryStream, record.OwnCodepagePcs, 5, unicode);
			BinarySerializer.WriteChars(memoryStream, record.Pcs, 2, unicode);
			BinarySerializer.WriteChars(memoryStream, record.RealPartnerCodepage, 5, unicode);
			BinarySerializer.WriteChars(memoryStream, record.ProgramName, 41, unicode);
			BinarySerializer.WriteChars(memoryStream, record.Reserved, 161, unicode);
			return BinarySerializer.ToArrayAndClose(memoryStream);
		}

		/// <summary>
		/// num is the running offset, advanced by each ReadChars and ReadChar call; data must hold
		/// at least 554 bytes, or 1108 with unicode.
		/// </summary>
		public static void DeserializeRecord(byte[] data, ref NativeTypes.NativeAttributes record, bool unicode)
		{
			int num = 0;
			record.Destination = BinarySerializer.ReadChars(data, ref num, 65, unicode);
			record.OwnHost = BinarySerializer.ReadChars(data, ref num, 101, unicode);
			record.PartnerHost = BinarySerializer.ReadChars(data, ref num, 101, unicode);
			record.SystemNumber = BinarySerializer.ReadChars(data, ref num, 3, unicode);
			record.SystemId = BinarySerializer.ReadChars(data, ref num, 9, unicode);
			record.Client = BinarySerializer.ReadChars(data, ref num, 4, unicode);
			record.User = BinarySerializer.ReadChars(data, ref num, 13, unicode);
			record.Language = BinarySerializer.ReadChars(data, ref num, 2, unicode);
			record.Trace = BinarySerializer.ReadChar(data, ref num, unicode);
			record.IsoLanguage = BinarySerializer.ReadChars(data, ref num, 3, unicode);
			record.OwnCodepage = BinarySerializer.ReadChars(data, ref num, 5, unicode);
			record.PartnerCodepage = BinarySerializer.ReadChars(data, ref num, 5, unicode);
			record.Role = BinarySerializer.ReadChar(data, ref num, unicode);
			record.OwnType = BinarySerializer.ReadChar(data, ref num, unicode);
			record.OwnRelease = BinarySerializer.ReadChars(data, ref num, 5, unicode);
			record.PartnerType = BinarySerializer.ReadChar(data, ref num, unicode);
			record.PartnerRelease = BinarySerializer.ReadChars(data, ref num, 5, unicode);
			record.KernelRelease = BinarySerializer.ReadChars(data, ref num, 5, unicode);
			record.ConversationId = BinarySerializer.ReadChars(data, ref num, 9, unicode);
			record.PasswordState = BinarySerializer.ReadChar(data, ref num, unicode);
			record.OwnCodepagePcs = BinarySerializer.ReadChars(data, ref num, 5, unicode);
			record.Pcs = BinarySerializer.ReadChars(data, ref num, 2, unicode);
			record.RealPartnerCodepage = BinarySerializer.ReadChars(data, ref num, 5, unicode);
			record.ProgramName = BinarySerializer.ReadChars(data, ref num, 41, unicode);
			record.Reserved = BinarySerializer.ReadChars(data, ref num, 161, unicode);
		}

		/// <summary>
		/// Layout: the Name pointer, then NameLength, Type and Length as 4-byte values, then the
		/// Address pointer. On 64-bit that is 8 + 12 = 20 bytes, plus 4 zero bytes so Address
		/// starts at 24, for 32 in total. On 32-bit it is 4 + 12 + 4 = 20 with no gap.
		/// </summary>
		public static byte[] SerializeSegment(NativeTypes.NativeParameterDescriptor segment)
		{
			MemoryStream memoryStream = new MemoryStream();
			BinarySerializer.WritePointer(memoryStream, segment.Name);
			BinarySerializer.WriteUInt32(memoryStream, segment.NameLength);
			BinarySerializer.WriteUInt32(memoryStream, segment.Type);
			BinarySerializer.WriteUInt32(memoryStream, segment.Length);
			if (IntPtr.Size == 8)
			{
				// The zero gap puts Address on an 8-byte boundary in a 64-bit process;
				// DeserializeSegment skips the same 4 bytes.
				BinarySerializer.WriteUInt32(memoryStream, 0u);
			}
			BinarySerializer.WritePointer(memoryStream, segment.Address);
			return BinarySerializer.ToArrayAndClose(memoryStream);
		}

		/// <summary>
		/// Reads one descriptor at offset using the layout SerializeSegment writes. On 64-bit, Type
		/// is at offset+12, Length at offset+16 and Address at offset+24.
		/// </summary>
		public static void DeserializeSegment(byte[] data, int offset, ref NativeTypes.NativeParameterDescriptor segment)
		{
			segment.Name = BinarySerializer.ReadPointer(data, offset);
			segment.NameLength = BinarySerializer.ReadUInt32(data, offset + IntPtr.Size);
			segment.Type = BinarySerializer.ReadUInt32(data, offset + IntPtr.Size + 4);
			segment.Length = BinarySerializer.ReadUInt32(data, offset + IntPtr.Size + 8);
			int num = 0;
			if (IntPtr.Size == 8)
			{
				num = 4;
			}
			segment.Address = BinarySerializer.ReadPointer(data, offset + IntPtr.Size + 12 + num);
		}

		/// <summary>
		/// Concatenates the image of each descriptor; an empty array yields an empty byte array.
		/// </summary>
		public static byte[] SerializeSegments(NativeTypes.NativeParameterDescriptor[] segments)
		{
			MemoryStream memoryStream = new MemoryStream();
			for (int i = 0; i < segments.Length; i++)
			{
				byte[] array = BinarySerializer.SerializeSegment(segments[i]);
				memoryStream.Write(array, 0, array.Length);
			}
			return BinarySerializer.ToArrayAndClose(memoryStream);
		}

		/// <summary>
		/// segments must already hold at least data.Length / stride elements, since each element is
		/// overwritten in place.
		/// </summary>
		public static void DeserializeSegments(byte[] data, ref NativeTypes.NativeParameterDescriptor[] segments)
		{
			int num = 0;
			if (IntPtr.Size == 8)
			{
				num = 4;
			}
			// The stride per descriptor is 8*2 + 12 + 4 = 32 bytes on 64-bit and 4*2 + 12 = 20 on
			// 32-bit, matching SerializeSegment.
			int num2 = IntPtr.Size * 2 + 12 + num;
			int num3 = data.Length;
			int num4 = 0;
			int num5 = 0;
			// The loop stops once less than a full stride remains, so a partial tail is ignored.
			// For example, 70 bytes on 64-bit fill two descriptors and drop 6.
			while (num3 >= num2)
			{
				BinarySerializer.DeserializeSegment(data, num5, ref segments[num4]);
				num3 -= num2;
				num5 += num2;
				num4++;
			}
		}

		/// <summary>
		/// Starts like a segment, with TableHandle in the pointer slot, then Mode and NewTable as
		/// Int32s: 40 bytes on 64-bit (8+12+4+8+4+4) and 28 on 32-bit.
		/// </summary>
		public static byte[] SerializeEntry(NativeTypes.NativeTableDescriptor entry)
		{
			MemoryStream memoryStream = new MemoryStream();
			BinarySerializer.WritePointer(memoryStream, entry.Name);
			BinarySerializer.WriteUInt32(memoryStream, entry.NameLength);
			BinarySerializer.WriteUInt32(memoryStream, entry.Type);
			BinarySerializer.WriteUInt32(memoryStream, entry.Length);
			if (IntPtr.Size == 8)
			{
				BinarySerializer.WriteUInt32(memoryStream, 0u);
			}
			BinarySerializer.WritePointer(memoryStream, entry.TableHandle);
			BinarySerializer.WriteInt32(memoryStream, (int)entry.Mode);
			BinarySerializer.WriteInt32(memoryStream, entry.NewTable);
			return BinarySerializer.ToArrayAndClose(memoryStream);
		}

		public static byte[] SerializeEntries(NativeTypes.NativeTableDescriptor[] entries)
		{
			MemoryStream memoryStream = new MemoryStream();
			for (int i = 0; i < entries.Length; i++)
			{
				byte[] array = BinarySerializer.SerializeEntry(entries[i]);
				memoryStream.Write(array, 0, array.Length);
			}
			return BinarySerializer.ToArrayAndClose(memoryStream);
		}

		/// <summary>
		/// On 64-bit, TableHandle is read at offset+24, Mode at offset+32 and NewTable at
		/// offset+36. Mode is cast without a range check.
		/// </summary>
		public static void DeserializeEntry(byte[] data, int offset, ref NativeTypes.NativeTableDescriptor entry)
		{
			entry.Name = BinarySerializer.ReadPointer(data, offset);
			entry.NameLength = BinarySerializer.ReadUInt32(data, offset + IntPtr.Size);
			entry.Type = BinarySerializer.ReadUInt32(data, offset + IntPtr.Size + 4);
			entry.Length = BinarySerializer.ReadUInt32(data, offset + IntPtr.Size + 8);
			int num = 0;
			if (IntPtr.Size == 8)
			{
				num = 4;
			}
			entry.TableHandle = BinarySerializer.ReadPointer(data, offset + IntPtr.Size + 12 + num);
			entry.Mode = (NativeTypes.EntryKind)BinarySerializer.ReadInt32(data, offset + IntPtr.Size * 2 + 12 + num);
			entry.NewTable = BinarySerializer.ReadInt32(data, offset + IntPtr.Size * 2 + 16 + num);
		}

		public static void DeserializeEntries(byte[] data, ref NativeTypes.NativeTableDescriptor[] entries)
		{
			int num = 0;
			if (IntPtr.Size == 8)
			{
				num = 4;
			}
			// The stride is 8*2 + 20 + 4 = 40 on 64-bit and 4*2 + 20 = 28 on 32-bit. entries must
			// be preallocated as in DeserializeSegments, and a partial tail is skipped.
			int num2 = IntPtr.Size * 2 + 20 + num;
			int num3 = data.Length;
			int num4 = 0;
			int num5 = 0;
			while (num3 >= num2)
			{
				BinarySerializer.DeserializeEntry(data, num5, ref entries[num4]);
				num3 -= num2;
				num5 += num2;
				num4++;
			}
		}
	}
}
