/*
 * Reads and writes ASN.1 BER/DER encodings held in byte arrays. A reader walks Buffer from
 * Position up to Limit: ReadTag and ReadLength decode each header into CurrentTag, ContentLength
 * and the indefinite and end-of-contents flags, which the other Read methods then consume. Child
 * readers share the parent's buffer and hand their final position back through Parent. A writer,
 * made with the parameterless constructor, appends encoded elements to an internal stream, and
 * EncodeToSegment wraps them in one outer header whose tag is held in frame.frameLength.
 * IsWellFormed checks the nesting and lengths of a whole encoding using a work list.
 */
using nsoftware.Sys.Internal.Public;
using MelmeTro.core.j2cs;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
namespace Ciphers
{
	internal sealed class BerStream
	{
		/// <summary>
		/// The bytes being read. OpenChildReader children share this array, while ResetToContent
		/// replaces it with a copy of one element's content.
		/// </summary>
		protected internal byte[] Buffer;
		protected internal int Position;
		/// <summary>
		/// Position reached after skipping frame.frameIndex elements, so SkipElements can resume
		/// from here instead of rescanning from offset 0.
		/// </summary>
		private int segmentStart;
		protected internal int Limit;
		protected internal int CurrentTag;
		/// <summary>
		/// After an indefinite or end-of-contents header this keeps the value from the previous
		/// header.
		/// </summary>
		protected internal int ContentLength;
		protected internal bool IsIndefinite;
		/// <summary>
		/// Set on a child of an indefinite-length element. Its elements then end at an
		/// end-of-contents marker rather than at Limit, and SyncParentPosition steps over the
		/// marker's two bytes.
		/// </summary>
		protected internal bool IsConstructed;
		protected internal bool IsEndOfContents;
		/// <summary>
		/// Created only by the parameterless constructor, which the write methods rely on.
		/// </summary>
		private StreamBuffer output;
		protected internal BerStream Parent;
		internal bool IsDefiniteLength;
		/// <summary>
		/// Nonzero once WriteSegment has added a segment that used indefinite length, and that
		/// forces EncodeToSegment into indefinite form.
		/// </summary>
		internal int TotalLength;
		/// <summary>
		/// frameIndex counts the elements SkipElements has passed. frameLength holds an element's
		/// tag; for a writer it is the outer tag EncodeToSegment emits, with zero meaning no
		/// wrapper.
		/// </summary>
		private StreamDecoder.FrameState frame;
		/// <summary>
		/// Constructor for a child reader: c is the element's tag and e the parent. IsConstructed
		/// is copied from the parent's IsIndefinite, and OpenChildReader then sets Position and
		/// Limit.
		/// </summary>
		internal BerStream(byte[] b, int c, BerStream e)
		{
			frame = new StreamDecoder.FrameState();
			Buffer = SettingNode.EmptyBuffer;
			Position = 0;
			segmentStart = 0;
			frame.frameIndex = 0;
			Limit = 0;
			CurrentTag = 0;
			ContentLength = 0;
			IsIndefinite = false;
			IsConstructed = false;
			IsEndOfContents = false;
			frame.frameLength = 0;
			output = null;
			Parent = null;
			IsDefiniteLength = true;
			TotalLength = 0;
			//load
			Buffer = b;
			frame.frameLength = c;
			IsConstructed = e.IsIndefinite;
			Limit = b.Length;
			//parent
			Parent = e;
		}
		internal BerStream(byte[] b, int c)
		{
			frame = new StreamDecoder.FrameState();
			Buffer = SettingNode.EmptyBuffer;
			Position = 0;
			segmentStart = 0;
			frame.frameIndex = 0;
			Limit = 0;
			CurrentTag = 0;
			ContentLength = 0;
			IsIndefinite = false;
			IsConstructed = false;
			IsEndOfContents = false;
			frame.frameLength = 0;
			output = null;
			Parent = null;
			IsDefiniteLength = true;
			TotalLength = 0;
			//load
			Buffer = b;
			frame.frameLength = c;
			Limit = b.Length;
		}
		internal BerStream(byte[] b)
		{
			frame = new StreamDecoder.FrameState();
			Buffer = SettingNode.EmptyBuffer;
			Position = 0;
			segmentStart = 0;
			frame.frameIndex = 0;
			Limit = 0;
			CurrentTag = 0;
			ContentLength = 0;
			IsIndefinite = false;
			IsConstructed = false;
			IsEndOfContents = false;
			frame.frameLength = 0;
			output = null;
			Parent = null;
			IsDefiniteLength = true;
			TotalLength = 0;
			//load
			Buffer = b;
			Limit = b.Length;
		}
		internal int GetCurrentTag()
		{
			return CurrentTag;
		}

		/// <summary>
		/// True when no further element can be read here: Position is at Limit, the next header is
		/// end-of-contents, or the content runs past the buffer. Position is left unchanged, so it
		/// works as a loop test.
		/// </summary>
		internal bool IsContentTruncated()
		{
			return !TryReadElement();
		}

		/// <summary>
		/// Peeks at the next header, reports whether a complete element follows, then restores
		/// Position, ContentLength and CurrentTag. IsIndefinite and IsEndOfContents keep the peeked
		/// values. Inside an indefinite parent, any header that is not a marker counts as found.
		/// </summary>
		protected internal bool TryReadElement()
		{
			bool found = false;
			//save
			int savedPosition = Position;
			int savedLength = ContentLength;
			int savedTag = CurrentTag;
			try
			{
				if (Position < Limit)
				{
					ReadTag();
					if (!IsEndOfContents)
					{
						if (IsConstructed)
						{
							found = true;
						}
						else
						{
							found = Position + ContentLength - 1 < Buffer.Length;
						}
					}
				}
			}
			catch (TextCodecException e)
			{
				// 447 is the code thrown when data runs out, so only that case means not found;
				// other errors propagate.
				if (e.GetCode() != 447)
				{
					throw;
				}
				found = false;
			}
			//restore
			Position = savedPosition;
			ContentLength = savedLength;
			CurrentTag = savedTag;
			return found;
		}
		/// <summary>
		/// Makes the next element's content the whole buffer, so offset 0 becomes its first child.
		/// The SkipElements cache is reset because offsets restart.
		/// </summary>
		internal void ResetToContent()
		{
			ReadTag();
			if (Position + ContentLength > Buffer.Length)
			{
				throw new TextCodecException(447, StringTable.DecodeString(1115145559, 2, null));
			}
			byte[] content = new byte[ContentLength];
			GeneralHelpers.CopyArray(Buffer, Position, content, 0, ContentLength);
			Buffer = content;
			Limit = ContentLength;
			frame.frameIndex = 0;
			segmentStart = 0;
			Position = 0;
		}
		/// <summary>
		/// Each component is printed as unsigned 32-bit through the long mask, so -1 prints as
		/// 4294967295.
		/// </summary>
		internal static string FormatOid(int[] b)
		{
			StringBuilder builder = new StringBuilder();
			int count = b.Length;
			for (int index = 0; index < count; index++)
			{
				builder.Append(0xFFFFFFFFL & b[index]);
				if (index < count - 1)
				{
					builder.Append('.');
				}
			}
			return builder.ToString();
		}
		/// <summary>
		/// Reader over a copy of the next element's content, tagged with that element's tag.
		/// </summary>
		internal BerStream OpenContent()
		{
			return new BerStream(ReadContentBytes(), CurrentTag);
		} //dup

		internal BerStream GetSubReader(int b)
		{
			return new BerStream(ReadBytesAt(b), CurrentTag);
		}

		/// <summary>
		/// Reads up to four content bytes as big-endian two's complement. The value starts at -1
		/// when the first byte has its top bit set, so content FF 7F gives -1, then
		/// (-1&lt;&lt;8)|0x7F = -129.
		/// </summary>
		internal int ReadInt()
		{
			ReadTag();
			if (ContentLength > 4)
			{
				throw new TextCodecException(446, Program.DecryptString(620699247, typeof(ObjectHelpers), 2, null));
			}
			int value = (PeekByte() & 0x80) != 0 ? -1 : 0;
			for (int index = 0; index < ContentLength; index++)
			{
				value = (value << 8) | ReadByte();
			}
			return value;
		}

		internal byte[] ReadBytesAt(int b)
		{
			SkipElements(b);
			return ReadContentBytes();
		}

		/// <summary>
		/// Opens a child at the start of the next element's content. For a definite length, Limit
		/// is the content end. For an indefinite length, Limit stays at the buffer end and the
		/// child stops at the marker; callers finish with SyncParentPosition.
		/// </summary>
		protected internal BerStream OpenChildReader()
		{
			ReadTag();
			BerStream child = new BerStream(Buffer, CurrentTag, this);
			child.Position = Position;
			if (!IsIndefinite)
			{
				child.Limit = Position + ContentLength;
			}
			return child;
		} //readNext

		/// <summary>
		/// Throws 446 if an element remains. For an indefinite parent it skips the two marker
		/// bytes, which TryReadElement left unread, then moves the parent to just after this
		/// element.
		/// </summary>
		protected internal void SyncParentPosition()
		{
			if (!IsContentTruncated())
			{
				throw new TextCodecException(446, Program.DecryptString(620699237, typeof(SessionHandler), 8, null));
			}
			if (IsConstructed)
			{
				Position += 2;
			}
			if (Parent != null)
			{
				Parent.Position = Position;
			}
		}

		internal byte[] ReadContentBytes()
		{
			ReadTag();
			if (!IsIndefinite)
			{
				if (Position + ContentLength > Buffer.Length)
				{
					throw new TextCodecException(447, StringTable.DecodeString(1115145553, 4, null));
				}
				byte[] content = new byte[ContentLength];
				GeneralHelpers.CopyArray(Buffer, Position, content, 0, ContentLength);
				Position += ContentLength;
				return content;
			}
			if ((CurrentTag | 32) == 0)
			{
				throw new TextCodecException(446, Program.DecryptString(620699244, typeof(SymmetricCipher2), 1, null));
			}
			//collect elements that comprise this element
			Position -= 2;
			BerStream child = OpenChildReader();
			ByteBuffer2 collected = new ByteBuffer2();
			while (!child.IsContentTruncated())
			{
				collected.AppendAll(child.ReadContentBytes());
			}
			child.SyncParentPosition();
			return collected.ToArray();
		}

		/// <summary>
		/// The returned array keeps the leading unused-bits byte, which must exist and be 0 to 7.
		/// </summary>
		internal byte[] ReadBitString()
		{
			byte[] a = ReadContentBytes();
			bool valid = (ContentLength != 0) && (a[0] <= 7);
			if (!valid)
			{
				throw new TextCodecException(446, Program.DecryptString(620699240, typeof(IDocumentProvider), 5, null));
			}
			return a;
		}

		internal int[] ReadOidComponentsAt(int b)
		{
			SkipElements(b);
			return DecodeOidComponents();
		}

		internal string ReadObjectIdentifier()
		{
			return FormatOid(DecodeOidComponents());
		}

		/// <summary>
		/// Slot 0 is reserved so that the first subidentifier, stored in slot 1, can be split into
		/// two arcs. Content 2A 86 48 gives 42, which becomes 1 and 2, then (6&lt;&lt;7)+0x48 =
		/// 840, giving 1.2.840.
		/// </summary>
		internal int[] DecodeOidComponents()
		{
			int count = 1;
			int[] components = new int[255];
			ReadTag();
			if (ContentLength == 0)
			{
				throw new TextCodecException(446, StringDecoder.DecodeString(657491150, typeof(AsymmetricKeyExporter), 6));
			}
			int remaining = ContentLength;
			while (remaining > 0)
			{
				int value = 0;
				int octet;
				do
				{
					octet = ReadByte();
					// If any of the top seven bits are set, the next shift by 7 would lose them.
					if ((value & 0xFE000000L) != 0)
					{
						throw new TextCodecException(446, CipherTransform.JoinAsString<object, object, object>(StringResolver.DecodeString(null, 2, null, 985242093), 255, Program.DecryptString(620699289, typeof(BlockDecryptor), 2, null), '&', '_'));
					}
					value = (value << 7) + (octet & ~0x80);
					remaining--;
				}
				while ((octet & 0x80) != 0);
				// The 255-slot scratch array, minus slot 0, allows at most 254 subidentifiers.
				if (count == 255)
				{
					throw new TextCodecException(446, CipherTransform.JoinAsString<object, object, object>(StringResolver.DecodeString(null, 2, null, 985242093), 255, Program.DecryptString(620699289, typeof(BlockDecryptor), 2, null), '&', '_'));
				}
				components[count++] = value;
			}
			int[] result = new int[count];
			GeneralHelpers.CopyArray(components, 0, result, 0, count);
			int first = result[1];
			result[0] = first / 40;
			result[1] = first % 40;
			return result;
		}

		internal string ReadOidStringAt(int b)
		{
			return FormatOid(ReadOidComponentsAt(b));
		}

		/// <summary>
		/// Requires zero-length content, as in a NULL element.
		/// </summary>
		internal void ValidateLength()
		{
			ReadTag();
			if (ContentLength != 0)
			{
				throw new TextCodecException(446, StringTable2.DecodeString(1617504878, typeof(AesCipher2), 0));
			}
		}

		/// <summary>
		/// A low five bits of all ones marks the multi-byte tag form, which is rejected with 305.
		/// </summary>
		internal void ReadTag()
		{
			CurrentTag = ReadByte();
			if ((CurrentTag & 31) == 31)
			{
				throw new TextCodecException(305, CertificateSlot.ResolveString(15L, 7, 417224519));
			}
			ReadLength();
		}

		/// <summary>
		/// A length byte below 0x80 is the length itself. Otherwise its low seven bits count the
		/// big-endian length bytes that follow, with zero meaning indefinite and more than four
		/// rejected. For example, 82 01 2C gives 300.
		/// </summary>
		internal void ReadLength()
		{
			int lengthByte = ReadByte();
			// Tag 00 with length 00, ignoring bit 0x20 on both, is the end-of-contents marker, and
			// it changes no length fields.
			IsEndOfContents = ((CurrentTag & ~32) == 0) && ((lengthByte & ~32) == 0);
			if (IsEndOfContents)
			{
				return;
			}
			if ((lengthByte & 0x80) <= 0)
			{
				IsIndefinite = false;
				ContentLength = lengthByte;
			}
			else
			{
				lengthByte = (byte)(lengthByte & ~0x80);
				IsIndefinite = lengthByte == 0;
				if (IsIndefinite)
				{
					return;
				}
				if (lengthByte > 4)
				{
					throw new TextCodecException(446, Program.DecryptString(620699242, typeof(ErrorContext), 7, null));
				}
				ContentLength = 0;
				for (int index = 0; index < lengthByte; index++)
				{
					ContentLength = (ContentLength << 8) | ReadByte();
				}
			}
			//negative length?
			if (ContentLength < 0)
			{
				throw new TextCodecException(446, Program.DecryptString(620699245, typeof(CipherAlgorithm), 0, null));
			}
		}

		protected internal int PeekByte()
		{
			if (Position >= Limit)
			{
				throw new TextCodecException(447, StringTable.DecodeString(1115145555, 6, null));
			}
			return Buffer[Position] & 255;
		}
		internal int ReadByte()
		{
			if (Position >= Limit)
			{
				throw new TextCodecException(447, StringTable.DecodeString(1115145553, 4, null));
			}
			return Buffer[Position++] & 255;
		}

		/// <summary>
		/// Leaves Position at the start of top-level element b, counted from zero, skipping each
		/// earlier element by its header and ContentLength. After SkipElements(2), a call to
		/// SkipElements(3) reads just one header, while a smaller b restarts from offset 0. Offsets
		/// start at 0, so the reader's elements must begin there.
		/// </summary>
		internal void SkipElements(int b)
		{
			if (b < frame.frameIndex)
			{
				segmentStart = 0;
				frame.frameIndex = 0;
			}
			Position = segmentStart;
			while (frame.frameIndex < b)
			{
				ReadTag();
				Position += ContentLength;
				frame.frameIndex++;
			}
			segmentStart = Position;
		}

		/// <summary>
		/// Writer constructor. frame.frameLength stays 0 until BeginSequence or SetStateLength sets
		/// an outer tag.
		/// </summary>
		internal BerStream()
		{
			frame = new StreamDecoder.FrameState();
			Buffer = SettingNode.EmptyBuffer;
			Position = 0;
			segmentStart = 0;
			frame.frameIndex = 0;
			Limit = 0;
			CurrentTag = 0;
			ContentLength = 0;
			IsIndefinite = false;
			IsConstructed = false;
			IsEndOfContents = false;
			frame.frameLength = 0;
			output = null;
			Parent = null;
			IsDefiniteLength = true;
			TotalLength = 0;
			//stream
			output = new StreamBuffer();
		}
		/// <summary>
		/// Each run of decimal digits becomes one component and anything else separates them:
		/// "1.2.840" gives [1,2,840], and a string with no digits gives an empty array. Runs are
		/// parsed as long, then cast to int, and the scratch array holds 255 components.
		/// </summary>
		internal static int[] ParseOid(string b)
		{
			int[] components = new int[255];
			int count = 0;
			int start = 0;
			int end = 0;
			int length = b.Length;
			while (end < length)
			{
				start = end;
				while ((start < length) && !char.IsDigit(b[start]))
				{
					start++;
				}
				end = start;
				while ((end < length) && char.IsDigit(b[end]))
				{
					end++;
				}
				if (start == end)
				{
					break;
				}
				components[count++] = (int)long.Parse(MelmeTro.core.j2cs.Converter.GetSubstring(b, start, end));
			}
			int[] result = new int[count];
			GeneralHelpers.CopyArray(components, 0, result, 0, count);
			return result;
		} //oids - get an array of numbers from an object identifier

		internal void SetStateLength(int b)
		{
			frame.frameLength = b;
		}

		/// <summary>
		/// Appends the output of another writer's EncodeToSegment. A nonzero position there marks
		/// indefinite length, and TotalLength then makes this writer encode indefinitely too.
		/// </summary>
		internal void WriteSegment(CertificateTools b)
		{
			if (b.position > 0)
			{
				TotalLength = b.position + (int)output.GetLength();
			}
			try
			{
				output.Write(b.buffer);
			}
			catch (IOException e)
			{
				throw new TextCodecException(e);
			}
		} //addDER

		internal void WriteBytes(byte[] b)
		{
			try
			{
				output.Write(b);
			}
			catch (IOException e)
			{
				throw new TextCodecException(e);
			}
		} //addRaw

		internal void WriteInteger(int b)
		{
			this.Asn1Codec(b, 2);
		} //addInt

		internal void WriteNull()
		{
			this.WriteEmptyTag(5);
		} //addNull

		internal void WriteOidWithTag(string b, int c)
		{
			WriteOid(ParseOid(b), c);
		}

		internal void WriteOidString(string b)
		{
			WriteOid(ParseOid(b), 6);
		} //addOID

		/// <summary>
		/// 0x30 is the tag of a constructed SEQUENCE.
		/// </summary>
		internal void BeginSequence()
		{
			frame.frameLength = 48; /* constructed sequence */
		}

		/// <summary>
		/// Writes b under tag c as minimal two's complement. While the top nine bits are all zeros
		/// or all ones, the leading byte is redundant, so it is shifted out, keeping at least one
		/// byte. 127 gives 7F, 128 stops at 0x00800000 and gives 00 80, and -1 gives FF.
		/// </summary>
		internal void Asn1Codec(int b, int c)
		{
			uint mask = 0xFF800000;
			int count = 4;
			while (count > 1 && ((b & (long)mask) == 0 || (b & (long)mask) == mask))
			{
				count--;
				b <<= 8;
			}
			try
			{
				WriteHeader(output, c, count);
			}
			catch (IOException e)
			{
				throw new TextCodecException(e);
			}
			while (count > 0)
			{
				output.Write((int)(byte)((uint)b >> 24));
				b <<= 8;
				count--;
			}
		} //addValue

		internal void WriteTaggedBytes(byte[] b, int c)
		{
			if (b == null)
			{
				throw new TextCodecException(445, StringTable.DecodeString(1115145540, 1, null));
			}
			try
			{
				WriteHeader(output, c, b.Length);
				output.Write(b);
			}
			catch (IOException e)
			{
				throw new TextCodecException(e);
			}
		} //addValue

		internal void WriteBytesChecked(byte[] b, int c)
		{
			bool invalid = (b == null) || (b.Length == 0) || (b[0] > 7);
			if (invalid)
			{
				throw new TextCodecException(445, StringTable.DecodeString(1115145538, 7, null));
			}
			WriteTaggedBytes(b, c);
		} //addValue

		internal void WriteEmptyTag(int b)
		{
			try
			{
				WriteHeader(output, b, 0);
			}
			catch (IOException e)
			{
				throw new TextCodecException(e);
			}
		} //addTag

		/// <summary>
		/// The body's first byte is 40*b[0]+b[1]. Each later arc is written in base 128, most
		/// significant group first, with 0x80 set on every byte but the last. With fewer than two
		/// arcs, a single zero byte is written and b[0] is not encoded.
		/// </summary>
		private void WriteOid(int[] b, int c)
		{
			int count = b.Length;
			int index = 0;
			StreamBuffer body = new StreamBuffer();
			if (count >= 2)
			{
				body.Write(40 * b[0] + b[1]);
				index += 2;
			}
			else
			{
				body.Write(0);
				index++;
			}
			while (index < count)
			{
				uint value = (uint)b[index++];
				if (value < 127u)
				{
					body.Write((long)value); //dump a one byte oid comp
					continue;
				}
				//find the highest 7-bit group in use
				uint highMask = 127u, probe = 127u;
				int highShift = 0, probeShift = 0;
				while (probe != 0u)
				{
					if ((value & probe) != 0u)
					{
						highMask = probe;
						highShift = probeShift;
					}
					probe <<= 7;
					probeShift += 7;
				}
				while (highMask != 127u)
				{
					// Shifting the truncated shift-28 mask right by 7 gives 0x1E00000, which
					// misses three bits of the shift-21 group, so the full 0xFE00000 is used
					// instead.
					if (highMask == 31457280u)
					{
						highMask = 266338304u;
					}
					// For 840 this writes (0x300>>7)|0x80 = 0x86, and the final 0x48 follows.
					body.Write((long)(((value & highMask) >> highShift) | 128u));
					highMask >>= 7;
					highShift -= 7;
				}
				body.Write((long)(value & highMask));
			} // writing the body
			byte[] o = body.ToByteArray();
			try
			{
				WriteHeader(output, c, o.Length);
				output.Write(o);
			}
			catch (IOException e2)
			{
				throw new TextCodecException(e2);
			}
		}

		private static void WriteHeader(MelmeTro.core.j2cs.CoreStream b, int c, int e)
		{
			b.Write(c);
			WriteLength(b, e);
		}

		/// <summary>
		/// The caller must end the content with two zero bytes.
		/// </summary>
		private static void WriteIndefiniteHeader(MelmeTro.core.j2cs.CoreStream b, int c)
		{
			b.Write(c);
			b.Write(0x80);
		}

		/// <summary>
		/// The short form is used below 128. Otherwise 0x80 is ORed with the number of bytes up to
		/// the highest nonzero one, followed by those bytes big-endian: 300 gives 82 01 2C.
		/// </summary>
		private static void WriteLength(MelmeTro.core.j2cs.CoreStream b, int c)
		{
			if (c < 128)
			{
				b.Write(c);
				return;
			}
			int byteCount = 0;
			for (int index = 0; index < 4; index++)
			{
				if ((c >> (8 * index)) != 0)
				{
					byteCount = index + 1;
				}
			}
			b.Write(byteCount | 0x80);
			for (int s = byteCount; s > 0; s--)
			{
				b.Write((long)(((uint)c >> (8 * s - 8)) & 0xff));
			}
		}
		internal void SetDefiniteLength(bool b)
		{
			IsDefiniteLength = b;
		}

		internal byte[] GetEncodedBytes()
		{
			CertificateTools a = EncodeToSegment();
			return a.buffer;
		}

		/// <summary>
		/// With no outer tag, this returns the raw output with TotalLength as position. Otherwise
		/// it writes a definite header using the output length, unless a nested indefinite segment
		/// was added or definite length was turned off. In that case it writes an indefinite
		/// header, appends two zero marker bytes, and sets position to TotalLength+2 for an
		/// enclosing WriteSegment.
		/// </summary>
		internal CertificateTools EncodeToSegment()
		{
			CertificateTools result = new CertificateTools();
			if (frame.frameLength == 0)
			{
				result.buffer = output.ToByteArray();
				result.position = TotalLength;
				return result;
			}
			StreamBuffer encoded = new StreamBuffer();
			try
			{
				if (TotalLength <= 0 && IsDefiniteLength)
				{
					WriteHeader(encoded, frame.frameLength, (int)output.GetLength());
				}
				else
				{
					WriteIndefiniteHeader(encoded, frame.frameLength);
					result.position = TotalLength + 2;
				}
				encoded.Write(output.ToByteArray());
				if (result.position != 0)
				{
					encoded.Write(new byte[2]);
				}
				result.buffer = encoded.ToByteArray();
			}
			catch (IOException e)
			{
				throw new TextCodecException(e);
			}
			return result;
		}

		/// <summary>
		/// Each range taken from the list must start with a header whose content fits. The content
		/// of constructed elements (bit 0x20) and any trailing bytes are queued as new ranges. An
		/// exception, an overrun or a missing marker gives false, and primitive content is not
		/// inspected.
		/// </summary>
		public static bool IsWellFormed(byte[] b)
		{
			JavaVector pending = new JavaVector();
			pending.Add(b);
			while (pending.Size() > 0)
			{
				byte[] data = (byte[])pending.Get(0);
				pending.RemoveFrom(0);
				try
				{
					BerStream reader = new BerStream(data);
					reader.ReadTag();
					int length = reader.ContentLength;
					byte[] inner = null, rest = null;
					if (!reader.IsIndefinite)
					{
						if (reader.Position + length > reader.Limit)
						{
							return false;
						}
						if ((reader.CurrentTag & 32) == 32)
						{
							inner = ByteConverter.Slice(reader.Buffer, reader.Position, length);
						}
						if (reader.Position + length < reader.Limit)
						{
							rest = ByteConverter.Slice(reader.Buffer, reader.Position + length, reader.Limit - reader.Position - length);
						}
					}
					else
					{
						bool found = false;
						int index = reader.Position;
						BerStream walker = new BerStream(data);
						int depth = 0;
						// For an indefinite length, the first pair of zero bytes at this nesting level
						// ends the element, with bit 0x20 ignored as in ReadLength.
						while (index < reader.Limit - 1)
						{
							byte first = reader.Buffer[index];
							byte second = reader.Buffer[index + 1];
							found = ((first & ~32) == 0) && ((second & ~32) == 0);
							// This marker closes a nested indefinite element, so it lowers depth
							// and scanning goes on.
							if (found && depth > 0)
							{
								found = false;
								depth--;
								index += 2;
								continue;
							}
							if (found)
							{
								if ((reader.CurrentTag & 32) == 32)
								{
									inner = ByteConverter.Slice(reader.Buffer, reader.Position, index - reader.Position);
								}
								if (index + 2 < reader.Limit)
								{
									rest = ByteConverter.Slice(reader.Buffer, index + 2, reader.Limit - index - 2);
								}
								break;
							}
							// Inside constructed content the walker hops over whole nested
							// elements, so zero bytes in their content are not taken for the
							// marker. Each nested indefinite element raises depth, and primitive
							// content is scanned byte by byte.
							if ((reader.CurrentTag & 32) == 32)
							{
								walker.Position = index;
								walker.ReadTag();
								if (walker.IsIndefinite)
								{
									depth++;
								}
								else
								{
									walker.Position += walker.ContentLength;
								}
								index = walker.Position;
								continue;
							}
							index++;
						}
						if (!found)
						{
							return false;
						}
					}
					if (inner != null && inner.Length > 0)
					{
						pending.Add(inner);
					}
					if (rest != null)
					{
						pending.Add(rest);
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs once before the type is first used, registering the resource resolver.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		static BerStream()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		/// <summary>
		/// Closes b only when c XOR e equals 103, and otherwise does nothing.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static void CloseWriter<T0>(T0 b, int c, int e) where T0 : TextWriter
		{
			if (((c ^ e) - 103) == 0)
			{
				b.Close();
			}
		}

		/// <summary>
		/// Returns CertLib's public-key info for b only when c XOR e equals 97, and otherwise an
		/// empty default struct.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static CERT_PUBLIC_KEY_INFO ReadPublicKeyInfo(nint b, char c, short e)
		{
			if (((e ^ c) - 97) == 0)
			{
				return CertLib.GetSubjectPublicKeyInfo(b);
			}
			return default(CERT_PUBLIC_KEY_INFO);
		}

		/// <summary>
		/// Returns b.Count when e XOR c equals 60, and otherwise 9.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static int CountGroups<T0>(T0 b, short c, short e) where T0 : GroupCollection
		{
			if (((e ^ c) - 60) == 0)
			{
				return b.Count;
			}
			return 9;
		}
	}
}
