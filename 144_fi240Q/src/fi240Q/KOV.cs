/*
 * Holds OpenPGP-style packets as encoded byte buffers that are decoded lazily and re-encoded only
 * after a change, with helpers that read and write integers, times, MPIs, key IDs and packet
 * lengths at a moving Position. PgpStreamPacket adds buffered streaming: bodies are pulled through
 * ReadBody, which follows partial-length chunks, or pushed through WriteData, which emits the
 * header and splits new-format output into chunks of 131072 bytes. PgpCompressedDataPacket plugs
 * compressor and decompressor chains into that buffering via CompressedDataOutput and
 * CompressedDataInput, which call back into WriteData and ReadBody. PgpConstants lists algorithm
 * identifiers and curve OIDs, and PgpUserIdEntry keeps a user ID with its newest self signature
 * and further signatures.
 */
using System;
using System.IO;
using fi240Q;
namespace fi240Q
{
	/// <summary>
	/// Keeps the encoded body in data and a three-valued state: 0 means data matches the fields, 1
	/// means fields changed and data must be rebuilt by EncodeBody, 2 means data holds bytes not
	/// yet decoded into fields. Subclasses override EncodeBody and DecodeBody, call EnsureParsed
	/// before reading fields and call MarkModified after writing them.
	/// </summary>
	internal class PgpPacket:Cje
	{
		/// <summary>
		/// Read cursor into data for the Read helpers; EnsureAvailable checks each read against
		/// data.y() before Position is advanced.
		/// </summary>
		protected internal int Position;

		private bool newFormat;

		private int tag;

		/// <summary>
		/// Holds 0, 1 or 2 as tested by IsModified and IsUnparsed; no other value is assigned in
		/// this class.
		/// </summary>
		private int state;

		private bool isSubpacket;

		private bool critical;

		/// <summary>
		/// Shared text buffer reset by Describe; subclass ToString overrides call base.ToString and
		/// then append their own lines to it, so Describe must run first.
		/// </summary>
		protected internal IGF Description = new IGF();

		private IGF data = new IGF();
		public PgpPacket()
			: base()
		{
			newFormat = true;
			tag = 0;
			data.v();
			state = 0;
			this.Position = 0;
			this.isSubpacket = false;
			critical = false;
		}
		/// <summary>
		/// Setting the tag also sets state 1, so a packet built from scratch is encoded through
		/// EncodeBody on its first GetEncoded call.
		/// </summary>
		public  void SetTag(int value)
		{
			tag = value;
			state = 1;
		}
		/// <summary>
		/// The subpacket flag and critical bit are stored before SetTag so that Describe uses
		/// subpacket wording and reports the critical bit.
		/// </summary>
		public  void SetSubpacketType(int type, bool isCritical)
		{
			critical = isCritical;
			this.isSubpacket = true;
			this.SetTag(type);
		}

		/// <summary>
		/// Re-encodes only in state 1. In state 2 the raw bytes from SetEncoded are returned
		/// without decoding, and in state 0 the cached data is reused.
		/// </summary>
		public  byte[] GetEncoded()
		{
			byte[] result;
			bool clean = !IsModified();
			if (!clean)
			{
				data.v();
				EncodeBody(data);
				this.MarkClean();
			}
			result = data.p();
			return result;
		}

		/// <summary>
		/// Calls GetEncoded first so any pending re-encode has run before data.y() is read, which
		/// keeps this value in step with the bytes GetEncoded returns.
		/// </summary>
		public  int GetEncodedLength()
		{
			GetEncoded();
			int length = data.y();
			return length;
		}

		/// <summary>
		/// Marks the stored bytes unparsed, so fields are decoded only on the next EnsureParsed; a
		/// GetEncoded straight after this returns the stored bytes without running DecodeBody.
		/// </summary>
		public  void SetEncoded(byte[] bytes, int length)
		{
			data.g(bytes, length);
			this.MarkUnparsed();
		}

		public  bool IsNewFormat()
		{
			bool result = newFormat;
			return result;
		}

		public  void SetNewFormat(bool value)
		{
			newFormat = value;
		}

		public  int GetTag()
		{
			int result = tag;
			return result;
		}

		public  bool IsSubpacket()
		{
			bool result = this.isSubpacket;
			return result;
		}

		public  bool IsCritical()
		{
			bool result = critical;
			return result;
		}

		public virtual  bool IsStreamed()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// State becomes 0 after data.v(), so a following GetEncoded does not run EncodeBody until
		/// a setter calls MarkModified.
		/// </summary>
		public  void Clear()
		{
			data.v();
			this.MarkClean();
			this.ResetPosition();
		}

		protected internal virtual  void DecodeBody()
		{
		}

		protected internal virtual  void EncodeBody(IGF output)
		{
		}

		/// <summary>
		/// Decodes only in state 2. Position is reset first so DecodeBody reads from the start of
		/// data, and state then becomes 0 so later GetEncoded calls return the original bytes
		/// instead of re-encoding.
		/// </summary>
		protected internal  void EnsureParsed()
		{
			bool parsed = !this.IsUnparsed();
			if (!parsed)
			{
				this.ResetPosition();
				DecodeBody();
				this.MarkClean();
			}
		}

		/// <summary>
		/// Calls data.v() and sets state 1 so the next GetEncoded rebuilds data through EncodeBody.
		/// </summary>
		protected internal  void MarkModified()
		{
			data.v();
			state = 1;
		}

		protected internal  void MarkUnparsed()
		{
			state = 2;
		}

		protected internal  void MarkClean()
		{
			state = 0;
		}

		protected internal  bool IsModified()
		{
			bool result = state == 1;
			return result;
		}

		protected internal  bool IsUnparsed()
		{
			bool result = state == 2;
			return result;
		}

		protected internal  int GetPosition()
		{
			int result = this.Position;
			return result;
		}

		protected internal  void ResetPosition()
		{
			this.Position = 0;
		}

		protected internal  bool HasMoreData()
		{
			bool result = this.Position < data.y();
			return result;
		}

		/// <summary>
		/// Accepts sizes 1 to 4 only and throws IUF 105 otherwise, and also when fewer than size
		/// bytes remain after Position. One byte is masked to 0..255; larger sizes go through
		/// KhA.o. Position then moves past the bytes read.
		/// </summary>
		protected internal  int ReadInt(int size)
		{
			int value, result;
			bool valid = size >= 1 && !(size > 4);
			if (!valid)
			{
				throw new IUF(105, KhA.PT(105));
			}
			EnsureAvailable(size);
			value = size == 1 ? data.p()[this.Position] & 255 : KhA.o(data.p(), this.Position, size);
			this.Position += size;
			result = value;
			return result;
		}
		/// <summary>
		/// Sizes outside 1..4 throw IUF 106. Size 1 writes only the low 8 bits, so 300 is written
		/// as 44.
		/// </summary>
		protected internal  static void WriteInt(IGF output, int value, int size)
		{
			bool valid = size >= 1 && !(size > 4);
			if (!valid)
			{
				throw new IUF(106, KhA.PT(106));
			}
			valid = !(size == 1);
			if (!valid)
			{
				output.x((byte)((value) & 255));
			}
			else
			{
				KhA.u(output, value, size);
			}
		}

		/// <summary>
		/// Reads a 4-byte value and multiplies it by 1000, so a stored 1500 becomes 1500000; the
		/// result is a long, so the product cannot overflow int.
		/// </summary>
		protected internal  long ReadTime()
		{
			EnsureAvailable(4);
			long seconds = KhA.o(data.p(), this.Position, 4);
			this.Position += 4;
			long result = seconds * 1000;
			return result;
		}

		/// <summary>
		/// Divides by 1000 with truncation before writing 4 bytes, so 1999 and 1000 both store 1
		/// and both read back through ReadTime as 1000.
		/// </summary>
		protected internal  static void WriteTime(IGF output, long time)
		{
			WriteInt(output, (int)(time / 1000), 4);
		}

		/// <summary>
		/// A single length byte (0..255) is followed by that many bytes, all copied to output;
		/// EnsureAvailable guards both the prefix and the body.
		/// </summary>
		protected internal  void ReadLengthPrefixed(IGF output)
		{
			EnsureAvailable(1);
			int length = ReadInt(1);
			EnsureAvailable(length);
			output.s(data.FK(this.Position), length);
			this.Position += length;
		}

		/// <summary>
		/// Null or empty values throw IUF 106. The length goes through WriteInt with size 1, so
		/// only its low 8 bits are written.
		/// </summary>
		protected internal  static void WriteLengthPrefixed(IGF output, byte[] value)
		{
			int length;
			bool valid = value != null && value.Length != 0;
			if (!valid)
			{
				throw new IUF(106, KhA.PT(106));
			}
			length = value.Length;
			WriteInt(output, length, 1);
			output.s(value, length);
		}

		protected internal  void ReadMpi(IGF output)
		{
			ReadMpi(output, true);
		}

		/// <summary>
		/// The 2-byte prefix is a bit count, rounded up to bytes: 257 bits gives (257 + 7) / 8 = 33
		/// bytes. With trimLeadingZeros, value.FG(1) is applied while value holds bytes and its
		/// first byte is 0. Position advances by the full byte count, whatever the trimming did.
		/// </summary>
		protected internal  void ReadMpi(IGF output, bool trimLeadingZeros)
		{
			EnsureAvailable(2);
			int length = (ReadInt(2) + 7) / 8;
			EnsureAvailable(length);
			IGF value = new IGF();
			value.g(data.FK(this.Position), length);
			while (trimLeadingZeros && value.y() > 0 && value.p()[0] == 0)
			{
				value.FG(1);
			}
			output.s(value.p(), value.y());
			this.Position += length;
		}

		/// <summary>
		/// Starts from length * 8 and subtracts one for each bit position, scanned from 7 down to 0
		/// in each byte, for which KhA.DF returns false, stopping at the first true. For length 2,
		/// if DF is false for all eight positions of the first byte and for positions 7 to 3 of the
		/// second, bits is 16 - 8 - 5 = 3; if DF is never true, 0 is written.
		/// </summary>
		protected internal  static void WriteMpiLength(IGF output, byte[] value, int length)
		{
			int bits, index, bit;
			bool clear = !(value == null);
			if (!clear)
			{
				throw new IUF(106, KhA.PT(106));
			}
			bits = length * 8;
			index = 0;
			bit = -1;
			// bit starts at -1 so the outer loop runs at least once. It is -1 again after the
			// inner loop only when a whole byte was scanned without a break, and that moves the
			// scan to the next byte.
			while (bit < 0 && index < length)
			{
				bit = 7;
				while (bit >= 0)
				{
					clear = !KhA.DF(value[index], bit);
					if (!clear)
					{
						break;
					}
					bit--;
					bits--;
				}
				index++;
			}
			WriteInt(output, bits, 2);
		}

		/// <summary>
		/// Writes the same bit count as WriteMpiLength, then hands on the bytes from the one where
		/// the scan stopped to the end of value.
		/// </summary>
		protected internal  static void WriteMpi(IGF output, byte[] value, int length)
		{
			int bits, index, bit;
			bool clear = !(value == null);
			if (!clear)
			{
				throw new IUF(106, KhA.PT(106));
			}
			bits = length * 8;
			index = 0;
			bit = -1;
			while (bit < 0 && index < length)
			{
				bit = 7;
				while (bit >= 0)
				{
					clear = !KhA.DF(value[index], bit);
					if (!clear)
					{
						break;
					}
					bit--;
					bits--;
				}
				index++;
			}
			WriteInt(output, bits, 2);
			// index was already moved past the byte where the scan stopped, so it steps back one.
			// In the example above the scan stops in the second byte, index becomes 1 and one byte
			// is passed on; if DF is never true, index ends at length - 1 and only the last byte
			// is passed.
			index--;
			output.F(KWe.B(value, index, length - index));
		}

		/// <summary>
		/// A negative count means everything from Position up to data.y(); a count larger than what
		/// remains throws IUF 105.
		/// </summary>
		protected internal  void ReadBytes(IGF output, int count)
		{
			bool known = count >= 0;
			if (!known)
			{
				count = data.y() - this.Position;
			}
			EnsureAvailable(count);
			output.s(data.FK(this.Position), count);
			this.Position += count;
		}

		/// <summary>
		/// Follows the same count rule as ReadBytes, but the bytes are handed to KhA.p instead of
		/// being copied directly.
		/// </summary>
		protected internal  void ReadString(IGF output, int count)
		{
			bool known = count >= 0;
			if (!known)
			{
				count = data.y() - this.Position;
			}
			EnsureAvailable(count);
			KhA.p(output, data.p(), this.Position, count);
			this.Position += count;
		}

		protected internal  static void WriteString(IGF output, string value)
		{
			KhA.DI(output, value);
		}

		protected internal  void ReadKeyId(IGF output)
		{
			ReadBytes(output, 8);
		}

		/// <summary>
		/// Only a length of exactly 8 is accepted; a null keyId or any other length throws IUF 106.
		/// </summary>
		protected internal  static void WriteKeyId(IGF output, byte[] keyId, int length)
		{
			bool valid = keyId != null && length == 8;
			if (!valid)
			{
				throw new IUF(106, KhA.PT(106));
			}
			output.s(keyId, length);
		}

		/// <summary>
		/// EnsureAvailable checks only 2 bytes here; Position moves by whatever count value.B
		/// returns.
		/// </summary>
		protected internal  void ReadBigInteger(KhL value)
		{
			EnsureAvailable(2);
			this.Position += value.B(data.p(), this.Position);
		}

		protected internal  static void WriteBigInteger(IGF output, KhL value)
		{
			bool valid = !(value == null);
			if (!valid)
			{
				throw new IUF(106, KhA.PT(106));
			}
			value.y(output);
		}

		/// <summary>
		/// Throws IUF 105 when Position + count would pass data.y(); every Read helper calls this
		/// before touching data.
		/// </summary>
		protected internal  void EnsureAvailable(int count)
		{
			bool available = this.Position + count <= data.y();
			if (!available)
			{
				throw new IUF(105, KhA.PT(105));
			}
		}

		/// <summary>
		/// A null list writes nothing. Each element is cast to PgpPacket. When detailed is set,
		/// ToString is used, which subclasses such as PgpCompressedDataPacket extend; otherwise the
		/// one-line Describe text is used. Each entry ends with CRLF.
		/// </summary>
		public static  void DumpPackets(IGF output, CLQ packets, bool detailed)
		{
			int index = 0;
			while (packets != null && index < packets.Count)
			{
				PgpPacket packet = (PgpPacket)packets[index];
				output.B(detailed ? packet.ToString() : packet.Describe());
				output.B("\r\n");
				index++;
			}
		}

		/// <summary>
		/// True for first length octets 224 to 254 inclusive; 255 is excluded because DecodeLength
		/// treats it as the start of a 4-byte length.
		/// </summary>
		public static  bool IsPartialLength(byte value)
		{
			int octet = value & 255;
			bool result = octet > 223 && octet < 255;
			return result;
		}

		/// <summary>
		/// With sizeOnly the result is how many length bytes follow header[0], which ReadNextLength
		/// uses to know how many more to read; otherwise it is the length itself. For new format
		/// header[0] is the first length octet; for old format it is the packet's first byte, whose
		/// low two bits select the length size.
		/// </summary>
		public static  int DecodeLength(byte[] header, bool newFormat, bool sizeOnly)
		{
			int first = header[0] & 255;
			int size, result;
			bool check = !newFormat;
			if (!check)
			{
				check = !IsPartialLength(header[0]);
				if (!check)
				{
					// Partial lengths are powers of two taken from the low five bits: 225 gives 1
					// << 1 = 2 and 241 gives 1 << 17 = 131072, with no further bytes.
					result = sizeOnly ? 0 : 1 << (first & 31);
				}
				else
				{
					check = first < 192 || first > 223;
					if (!check)
					{
						// Two-byte form for first octets 192 to 223: 195 followed by 40 gives (3
						// << 8) + 40 + 192 = 1000, and the largest value, 223 then 255, gives
						// 8383.
						result = sizeOnly ? 1 : (first - 192 << 8) + (header[1] & 255) + 192;
					}
					else
					{
						check = !(first == 255);
						if (!check)
						{
							// First octet 255 is followed by a 4-byte length read through KhA.o.
							result = sizeOnly ? 4 : KhA.o(header, 1, 4);
						}
						else
						{
							// First octets below 192 are the length itself, with no extra bytes.
							result = sizeOnly ? 0 : first;
						}
					}
				}
			}
			else
			{
				// Old format: low bits 0, 1 and 2 map to 1, 2 and 4 length bytes (0 + 1, 1 + 1, 2
				// + 2). Value 3 returns -1 whether sizeOnly is set or not; that is the length type
				// WriteHeader produces for streamed old-format packets.
				size = header[0] & 255 & 3;
				check = size >= 3;
				if (!check)
				{
					size += size == 2 ? 2 : 1;
					result = sizeOnly ? size : KhA.o(header, 1, size);
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}
		/// <summary>
		/// Mirrors the new-format branches of DecodeLength. A partial length is written only for
		/// 131072 or more, and then always as the single octet 241, meaning exactly 131072, so
		/// callers must send exactly that many bytes after it; a smaller partial request falls
		/// through to an ordinary length.
		/// </summary>
		public static  void WriteLength(IGF output, int length, bool partial)
		{
			int rest;
			bool check = !partial || length < 131072;
			if (!check)
			{
				output.x((byte)241);
			}
			else
			{
				// Above 8383 the two-byte form cannot hold the value, so 255 followed by four
				// bytes through KhA.u is used.
				check = length <= 8383;
				if (!check)
				{
					output.x((byte)255);
					KhA.u(output, length, 4);
				}
				else
				{
					check = length < 192;
					if (!check)
					{
						// For 1000, rest is 808, giving octets 195 and 40, which DecodeLength
						// turns back into 1000.
						rest = length - 192;
						output.x((byte)((rest >> 8) + 192));
						output.x((byte)((rest) & 255));
					}
					else
					{
						output.x((byte)((length) & 255));
					}
				}
			}
		}

		/// <summary>
		/// Writes nothing for a null or empty list; otherwise it writes a tab-indented title and
		/// one doubly indented ToString line per packet, for use inside subclass descriptions.
		/// </summary>
		protected internal static void AppendPackets(string title, CLQ packets, IGF output)
		{
			int index;
			PgpPacket packet;
			bool empty = packets == null || !(packets.Count > 0);
			if (!empty)
			{
				output.B("\r\n\t");
				output.B(title);
				output.B(": ");
				index = 0;
				while (index < packets.Count)
				{
					packet = (PgpPacket)packets[index];
					output.B("\r\n\t\t");
					output.B(packet.ToString());
					index++;
				}
			}
		}

		/// <summary>
		/// Calls GetEncoded, which may run EncodeBody, so the reported length reflects the current
		/// fields. Description is reset first, which is why subclass ToString overrides call this
		/// before appending.
		/// </summary>
		public string Describe()
		{
			IGF encoded = new IGF();
			encoded.g(GetEncoded(), this.GetEncodedLength());
			this.Description.v();
			this.Description.A(this.isSubpacket ? "subpacket type:\t" : "packet tag:\t");
			this.Description.h(tag);
			this.Description.B(",\t");
			string result;
			if (this.isSubpacket)
			{
				this.Description.B("critical:\t");
				this.Description.B(critical ? "True" : "False");
				this.Description.B(",\t");
			}
			// Names come from KhA.Pe for subpackets and from KhA.Pg for packets, keyed by tag.
			this.Description.B(this.isSubpacket ? KhA.Pe(tag) : KhA.Pg(tag));
			this.Description.B(",\tlen: ");
			this.Description.h(encoded.y());
			result = this.Description.r();
			return result;
		}

		public override string ToString()
		{
			string result = Describe();
			return result;
		}

		/// <summary>
		/// With a positive length, only that many bytes of source.data.r() are taken and Position
		/// is set to that length; otherwise data and Position are taken whole. tag and Description
		/// are left as they are, unlike AssignFrom, which copies every field.
		/// </summary>
		internal  void CopyFrom(PgpPacket source, int length)
		{
			if (length > 0)
			{
				data.F(source.data.r(), length);
				this.Position = length;
			}
			else
			{
				this.Position = source.Position;
				data.Ox(source.data);
			}
			newFormat = source.newFormat;
			state = source.state;
			this.isSubpacket = source.isSubpacket;
			this.critical = source.critical;
		}

		public void AssignFrom(PgpPacket source)
		{
			data.Ox(source.data);
			this.Description.Ox(source.Description);
			this.newFormat = source.newFormat;
			this.tag = source.tag;
			this.state = source.state;
			this.Position = source.Position;
			this.isSubpacket = source.isSubpacket;
			this.critical = source.critical;
		}
	}
/// <summary>
/// Adds a 131072-byte buffer used for both directions. Reading: MPH and OG serve bytes from buffer
/// and call the subclass's FillBuffer when it runs dry. Writing: OH and MUV fill buffer, MPK hands
/// it to FlushBuffer, which pushes processed bytes into WriteData, and MUY finishes the packet.
/// </summary>
internal abstract class PgpStreamPacket : PgpPacket, KBA, KBe
	{
		/// <summary>
		/// Bytes left in the current body chunk; -1 marks an unknown length, and then ReadBody does
		/// not limit reads by it.
		/// </summary>
		private int remaining;

		private bool isPartial;

		private KBA input;

		/// <summary>
		/// True until the first WriteData call has emitted the header and the encoded body prefix.
		/// </summary>
		private bool headerPending;

		private KBe output;

		protected internal int bufferPosition;

		protected internal int bufferCount;

		protected internal byte[] buffer = new byte[131072];

		public abstract int MUf();

		protected internal abstract void FillBuffer();

		protected internal abstract void FlushBuffer();

		/// <summary>
		/// New-format output held back until it can be sent as a full 131072-byte chunk with a
		/// partial length, or as the final chunk in MUY.
		/// </summary>
		private IGF pending = new IGF();

		public PgpStreamPacket()
			: base()
		{
			remaining = 0;
			isPartial = false;
			input = null;
			headerPending = true;
			output = null;
			bufferPosition = 0;
			bufferCount = 0;
			pending.v();
		}

		public override bool IsStreamed()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Any negative value is normalised to -1, the marker for an unknown length.
		/// </summary>
		public  void SetRemainingLength(int value)
		{
			bool valid = value >= 0;
			if (!valid)
			{
				value = -1;
			}
			remaining = value;
		}

		public  void SetPartial(bool value)
		{
			isPartial = value;
		}

		public  void SetInput(KBA source)
		{
			input = source;
		}

		public  void SetOutput(KBe target)
		{
			output = target;
		}

		protected internal  int GetRemainingLength()
		{
			int result = remaining;
			return result;
		}

		protected internal  bool IsPartial()
		{
			bool result = isPartial;
			return result;
		}

		protected internal  bool HasInput()
		{
			bool result = !(input == null);
			return result;
		}

		protected internal  bool HasOutput()
		{
			bool result = !(output == null);
			return result;
		}

		public int MPG()
		{
			int result = 1;
			return result;
		}

		/// <summary>
		/// Returns the next byte as 0..255, refilling buffer through FillBuffer when it is empty;
		/// returns -1 once FillBuffer leaves bufferCount at 0.
		/// </summary>
		public int MPH()
		{
			int value = -1;
			bool available = bufferPosition < bufferCount;
			if (!available)
			{
				FillBuffer();
				available = !(bufferCount == 0);
				if (!available)
				{
					return value;
				}
			}
			value = buffer[bufferPosition++] & 255;
			return value;
		}

		/// <summary>
		/// Fills target from index 0. The first byte comes via MPH, so end of data returns -1;
		/// after that it copies in bulk the smaller of count and what buffer still holds, refilling
		/// as needed. It returns fewer than count bytes only when FillBuffer produced nothing.
		/// </summary>
		public int OG(byte[] target, int count)
		{
			int read = MPH();
			int chunk;
			bool available = !(read == -1);
			if (!available)
			{
				return read;
			}
			target[0] = (byte)read;
			read = 1;
			count--;
			chunk = 0;
			while (count > 0)
			{
				available = bufferPosition < bufferCount;
				if (!available)
				{
					FillBuffer();
					available = !(bufferCount == 0);
					if (!available)
					{
						break;
					}
				}
				chunk = count < bufferCount - bufferPosition ? count : bufferCount - bufferPosition;
				KhA.s(buffer, bufferPosition, target, read, chunk);
				count -= chunk;
				bufferPosition += chunk;
				read += chunk;
			}
			return read;
		}

		public  void ResetBufferPosition()
		{
			bufferPosition = 0;
		}

		/// <summary>
		/// Copies in pieces sized by KhA.Dc from count and the free room in buffer, calling MPK
		/// whenever buffer is full.
		/// </summary>
		public  void OH(byte[] source, int count)
		{
			int offset = 0;
			while (count > 0)
			{
				int chunk;
				bool hasRoom = bufferCount < 131072;
				if (!hasRoom)
				{
					MPK();
				}
				chunk = KhA.Dc(count, 131072 - bufferCount);
				KhA.s(source, offset, buffer, bufferCount, chunk);
				bufferCount += chunk;
				offset += chunk;
				count -= chunk;
			}
		}

		public  void MUV(int value)
		{
			bool hasRoom = bufferCount < 131072;
			if (!hasRoom)
			{
				MPK();
			}
			buffer[bufferCount++] = (byte)((value) & 255);
		}

		/// <summary>
		/// OH and MUV rely on FlushBuffer resetting bufferCount, as PgpCompressedDataPacket's
		/// version does; output must be set before this is reached.
		/// </summary>
		public  void MPK()
		{
			FlushBuffer();
			output.MPK();
		}

		/// <summary>
		/// Order matters: MPK pushes buffered bytes through FlushBuffer, FinishBody lets the
		/// subclass emit its trailing bytes into WriteData, and only then is whatever is left in
		/// pending written with an ordinary, non-partial length header, which ends the packet.
		/// Old-format packets never add to pending, so nothing is written here for them. propagate
		/// passes MUY on to output.
		/// </summary>
		public  void MUY(bool propagate)
		{
			MPK();
			FinishBody();
			IGF lengthHeader;
			bool empty = pending.y() <= 0;
			if (!empty)
			{
				lengthHeader = new IGF();
				PgpPacket.WriteLength(lengthHeader, pending.y(), false);
				output.OH(lengthHeader.p(), lengthHeader.y());
				output.OH(pending.p(), pending.y());
				pending.v();
			}
			if (propagate)
			{
				output.MUY(propagate);
			}
		}

		/// <summary>
		/// Throws IUF 105 without input. A partial stream whose chunk is used up first reads the
		/// next length header. A known remaining length is combined with count through KhA.Dc; a
		/// resulting count of 0 or less returns -1 without touching input. After a read, the
		/// remaining length is reduced, and when it reaches 0 ReadNextLength prepares the following
		/// chunk.
		/// </summary>
		protected internal  int ReadBody(byte[] target, int count)
		{
			int read = -1;
			int result;
			bool hasInput = !(input == null);
			if (!hasInput)
			{
				throw new IUF(105, KhA.PT(105));
			}
			while (IsPartial() && this.GetRemainingLength() == 0)
			{
				ReadNextLength();
			}
			bool unknown = this.GetRemainingLength() < 0;
			if (!unknown)
			{
				count = KhA.Dc(count, this.GetRemainingLength());
			}
			bool wanted = count > 0;
			if (!wanted)
			{
				result = read;
			}
			else
			{
				read = input.OG(target, count);
				bool gotData = read >= 0;
				if (!gotData)
				{
					result = read;
				}
				else
				{
					unknown = this.GetRemainingLength() < 0;
					if (!unknown)
					{
						SetRemainingLength(this.GetRemainingLength() - read);
						bool more = !(this.GetRemainingLength() == 0);
						if (!more)
						{
							ReadNextLength();
						}
					}
					result = read;
				}
			}
			return result;
		}

		protected internal virtual  void FinishBody()
		{
		}

		/// <summary>
		/// The first call writes the packet header and then the bytes from GetEncoded, which for a
		/// streamed packet hold only the prefix produced by EncodeBody. New-format packets queue
		/// that prefix and the data in pending because the total length is not yet known;
		/// old-format packets carry no length in their header and write straight through.
		/// </summary>
		protected internal  void WriteData(byte[] bytes, int length)
		{
			IGF header, chunkHeader;
			bool skip = !headerPending;
			if (!skip)
			{
				header = new IGF();
				WriteHeader(header);
				output.OH(header.p(), header.y());
				pending.v();
				if (IsNewFormat())
				{
					pending.s(GetEncoded(), GetEncodedLength());
				}
				else
				{
					output.OH(GetEncoded(), GetEncodedLength());
				}
				headerPending = false;
			}
			if (IsNewFormat())
			{
				pending.s(bytes, length);
				// The strict comparison keeps a tail of up to 131072 bytes in pending for MUY to
				// write with a final non-partial length. Each pass writes header 241, which
				// DecodeLength reads as 131072, followed by exactly that many bytes.
				while (pending.y() > 131072)
				{
					chunkHeader = new IGF();
					PgpPacket.WriteLength(chunkHeader, 131072, true);
					output.OH(chunkHeader.p(), chunkHeader.y());
					output.OH(pending.p(), 131072);
					pending.FG(131072);
				}
			}
			else
			{
				output.OH(bytes, length);
			}
		}

		/// <summary>
		/// Does nothing unless the packet is new-format, partial and has input. Reads one octet,
		/// asks DecodeLength how many more follow (0, 1 or 4), reads them into header, whose 5
		/// bytes fit the 4-byte case, then sets the remaining length and whether this chunk is
		/// itself partial. End of input at any point throws IUF 105.
		/// </summary>
		private void ReadNextLength()
		{
			byte[] header;
			int value, lengthBytes, index, length;
			bool ready = IsNewFormat() && IsPartial() && HasInput();
			if (!ready)
			{
				return;
			}
			header = new byte[5];
			value = input.MPH();
			bool valid = value >= 0;
			if (!valid)
			{
				throw new IUF(105, KhA.PT(105));
			}
			header[0] = (byte)value;
			lengthBytes = PgpPacket.DecodeLength(header, IsNewFormat(), true);
			index = 0;
			while (index < lengthBytes)
			{
				value = input.MPH();
				valid = value >= 0;
				if (!valid)
				{
					throw new IUF(105, KhA.PT(105));
				}
				header[index + 1] = (byte)value;
				index++;
			}
			length = PgpPacket.DecodeLength(header, IsNewFormat(), false);
			SetRemainingLength(length);
			SetPartial(PgpPacket.IsPartialLength(header[0]));
		}

		/// <summary>
		/// Bit 128 is always set. New format adds 64 and a 6-bit tag, so tag 8 gives 200; old
		/// format puts a 4-bit tag in bits 2 to 5 and length type 3, so tag 8 gives 128 + 32 + 3 =
		/// 163, the type DecodeLength reports as -1.
		/// </summary>
		private void WriteHeader(IGF target)
		{
			int first = 128;
			if (IsNewFormat())
			{
				first |= 64;
				first |= GetTag() & 63;
				target.x((byte)((first) & 255));
			}
			else
			{
				first |= (GetTag() & 15) << 2;
				first |= 3;
				target.x((byte)((first) & 255));
			}
		}
	}
/// <summary>
/// Works either on a stored compressedData buffer (Compress, Decompress, EncodeBody, DecodeBody) or
/// as a stream, where FillBuffer and FlushBuffer build decompressor or compressor chains on first
/// use. Algorithm values 1, 2 and 3 choose different stream types, and 0 passes bytes through in
/// streaming mode.
/// </summary>
internal sealed class PgpCompressedDataPacket:PgpStreamPacket
	{
		private byte algorithm;

		private IGF compressedData = new IGF();

		/// <summary>
		/// Passed to each compressor when it is created; changing it afterwards does not affect a
		/// compressor already built.
		/// </summary>
		private int level;

		internal CLY decompressor;

		internal CLY compressor;
		public PgpCompressedDataPacket()
			: base()
		{
			// SetTag also leaves state 1, so the first GetEncoded runs EncodeBody.
			SetTag(8);
			algorithm = 1;
			level = 4;
			decompressor = null;
			compressor = null;
		}

		public  byte GetAlgorithm()
		{
			EnsureParsed();
			byte result = algorithm;
			return result;
		}

		/// <summary>
		/// Parses first so that a later EnsureParsed cannot run DecodeBody over the new value; an
		/// unchanged value leaves state alone.
		/// </summary>
		public  void SetAlgorithm(byte value)
		{
			EnsureParsed();
			bool same = algorithm == value;
			if (!same)
			{
				algorithm = value;
				MarkModified();
			}
		}

		public  byte[] GetCompressedData()
		{
			EnsureParsed();
			byte[] result = compressedData.p();
			return result;
		}

		public  int GetCompressedLength()
		{
			EnsureParsed();
			int result = compressedData.y();
			return result;
		}

		/// <summary>
		/// Parses before replacing the data for the same reason as SetAlgorithm, then marks the
		/// packet for re-encoding.
		/// </summary>
		public  void SetCompressedData(byte[] bytes, int length)
		{
			EnsureParsed();
			compressedData.g(bytes, length);
			MarkModified();
		}

		public  void SetLevel(int value)
		{
			level = value;
		}

		public override int MUf()
		{
			int result = 1;
			return result;
		}
		/// <summary>
		/// Builds the chain over a KUY on the stored data; any algorithm other than 1, 2 or 3
		/// leaves the raw stream, so the stored bytes are copied as they are. Reads 65536-byte
		/// pieces until Et returns 0 or less; an IOException becomes IUF 132.
		/// </summary>
		public  void Decompress(IGF output)
		{
			CLY stream = new KUY(GetCompressedData());
			try
			{
				int read;
				byte[] chunk;
				byte kind = GetAlgorithm();
				switch (kind)
				{
					case 1:
						stream = new KGd(stream);
						break;
					case 2:
						stream = new KWU(stream);
						break;
					case 3:
						stream = new KGA(stream, new KGU(), 4096, 0, false);
						break;
				}
				read = 0;
				chunk = new byte[65536];
				while ((read = stream.Et(chunk, 0, chunk.Length)) > 0)
				{
					output.s(chunk, read);
				}
				stream.MJR();
			}
			catch (System.IO.IOException error)
			{
				throw new IUF(error, 132, "Decompress data failed.");
			}
		}
		/// <summary>
		/// Null or empty input returns without changing anything. Algorithms 1 to 3 compress into
		/// target and store target.I(); any other value stores the input unchanged. An IOException
		/// becomes IUF 133.
		/// </summary>
		public  void Compress(byte[] bytes, int length)
		{
			KUN target;
			CLY stream;
			byte[] result;
			bool valid = bytes != null && length > 0;
			if (!valid)
			{
				return;
			}
			target = new KUN();
			stream = null;
			try
			{
				switch (GetAlgorithm())
				{
					case 1:
						stream = new KtQ((CLY)target);
						((KtQ)stream).e(level);
						break;
					case 2:
						stream = new KWR(target);
						((KWR)stream).e(level);
						break;
					case 3:
						stream = new KtR(target, level, null);
						break;
					default:
						SetCompressedData(bytes, length);
						return;
				}
				stream.EY(bytes, 0, length);
				stream.MJR();
				result = target.I();
				SetCompressedData(result, result.Length);
			}
			catch (System.IO.IOException error)
			{
				throw new IUF(error, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// On the first call, wraps a CompressedDataInput over this packet so that decompressed
		/// reads pull raw body bytes through ReadBody; unknown algorithms throw IUF 132. Each call
		/// resets the buffer cursors, so bufferCount stays 0 at end of data and MPH then returns
		/// -1; a negative read also calls decompressor.MJR().
		/// </summary>
		protected internal override void FillBuffer()
		{
			try
			{
				CompressedDataInput source;
				int read;
				bool ready = !(decompressor == null);
				if (!ready)
				{
					source = new CompressedDataInput(this);
					switch (GetAlgorithm())
					{
						case 1:
							decompressor = new KGd((CLY)source);
							break;
						case 2:
							decompressor = new KWU((CLY)source);
							break;
						case 3:
							decompressor = new KGA(source, new KGU(), 4096, 0, false);
							break;
						case 0:
							decompressor = source;
							break;
						default:
							throw new IUF(132, "Unsupported compression algorithm.");
					}
				}
				bufferPosition = 0;
				bufferCount = 0;
				read = decompressor.Et(buffer, 0, 131072);
				bool empty = read <= 0;
				if (!empty)
				{
					bufferCount = read;
				}
				else
				{
					bool ended = read >= 0;
					if (!ended)
					{
						decompressor.MJR();
					}
				}
			}
			catch (System.IO.IOException error)
			{
				throw new IUF(error, 132, "Decompress data failed.");
			}
		}

		/// <summary>
		/// On the first call, wraps a CompressedDataOutput over this packet so that compressed
		/// bytes reach WriteData; unknown algorithms throw IUF 133. The whole buffer is handed over
		/// and bufferCount reset, which OH and MUV need in order to continue.
		/// </summary>
		protected internal override void FlushBuffer()
		{
			try
			{
				CompressedDataOutput target;
				bool ready = !(compressor == null);
				if (!ready)
				{
					target = new CompressedDataOutput(this);
					switch (GetAlgorithm())
					{
						case 1:
							compressor = new KtQ((CLY)target);
							((KtQ)compressor).e(level);
							break;
						case 2:
							compressor = new KWR(target);
							((KWR)compressor).e(level);
							break;
						case 3:
							compressor = new KtR(target, level, null);
							break;
						case 0:
							compressor = target;
							break;
						default:
							throw new IUF(133, "Unsupported compression algorithm.");
					}
				}
				compressor.EY(buffer, 0, bufferCount);
				bufferCount = 0;
			}
			catch (System.IO.IOException error)
			{
				throw new IUF(error, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Relies on compressor existing; MUY calls MPK, and so FlushBuffer, just before this,
		/// which creates it. For algorithm 0, compressor is the CompressedDataOutput itself, whose
		/// MJR flushes to WriteData.
		/// </summary>
		protected internal override void FinishBody()
		{
			try
			{
				compressor.MJR();
			}
			catch(System.IO.IOException error)
			{
				throw new IUF(error, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Always writes the algorithm byte. The body follows only when no output is set, and then
		/// an empty compressedData throws IUF 131; in streaming mode this byte is the prefix that
		/// WriteData emits after the header.
		/// </summary>
		protected internal override void EncodeBody(IGF output)
		{
			PgpPacket.WriteInt(output, algorithm, 1);
			bool streaming = HasOutput();
			if (!streaming)
			{
				bool hasData = compressedData.y() > 0;
				if (!hasData)
				{
					throw new IUF(131, KhA.PT(131));
				}
				output.s(compressedData.p(), compressedData.y());
			}
		}

		/// <summary>
		/// The first byte is the algorithm; everything after it, read with ReadBytes and -1,
		/// becomes compressedData.
		/// </summary>
		protected internal override void DecodeBody()
		{
			algorithm = (byte)ReadInt(1);
			compressedData.v();
			ReadBytes(compressedData, -1);
		}

		/// <summary>
		/// Relies on base.ToString having refilled Description, so its return value is not needed.
		/// Streamed packets show a placeholder, plus the remaining chunk length when reading;
		/// stored packets dump the compressed bytes through KhA.L.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Description.B("\r\n\tCompression Algorithm: ");
			Description.B(KhA.ki(GetAlgorithm()));
			Description.B("\r\n\tCompressed Data: ");
			string result;
			bool stored = !HasInput() && !HasOutput();
			if (!stored)
			{
				Description.B("[Dynamic Data]");
				if (HasInput())
				{
					Description.B(", len = ");
					Description.h(GetRemainingLength());
				}
			}
			else
			{
				KhA.L(GetCompressedData(), GetCompressedLength(), Description);
			}
			result = Description.r();
			return result;
		}
	}
/// <summary>
/// Collects compressor output in its own 131072-byte buffer and forwards it to the owning packet's
/// WriteData when the buffer is full and on MJO or MJR.
/// </summary>
internal sealed class CompressedDataOutput:CLY
	{
		protected internal int count;

		private PgpCompressedDataPacket packet = null;

		protected internal byte[] buffer = new byte[131072];
		internal CompressedDataOutput(PgpCompressedDataPacket owner)
			: base()
		{
			packet = owner;
		}

		/// <summary>
		/// Only the low 8 bits of value are kept; a full buffer is forwarded before the byte is
		/// added.
		/// </summary>
		public override  void MMY(int value)
		{
			bool hasRoom = count < 131072;
			if (!hasRoom)
			{
				FlushToPacket();
			}
			buffer[count++] = (byte)((value) & 255);
		}

		public override  void MMY(byte[] bytes)
		{
			EY(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// A null array throws NullReferenceException and a range outside the array throws a plain
		/// Exception; the last term catches offset + length overflowing int. Bytes are passed one
		/// at a time through MMY(int).
		/// </summary>
		public override  void EY(byte[] bytes, int offset, int length)
		{
			int index;
			bool valid = !(bytes == null);
			if (!valid)
			{
				throw new System.NullReferenceException();
			}
			valid = offset >= 0 && offset <= bytes.Length && length >= 0 && offset + length <= bytes.Length && !(offset + length < 0);
			if (!valid)
			{
				throw new System.Exception();
			}
			valid = !(length == 0);
			if (!valid)
			{
				return;
			}
			index = 0;
			while (index < length)
			{
				MMY(bytes[offset + index]);
				index++;
			}
		}

		public override  void MMY(string value)
		{
			MMY(KWe.FG(value));
		}

		/// <summary>
		/// long and char values are narrowed to int and then to their low 8 bits by MMY(int).
		/// </summary>
		public override  void MMY(long value)
		{
			MMY((int)value);
		}

		public override  void MMY(char value)
		{
			MMY((int)value);
		}

		public override  void MJO()
		{
			FlushToPacket();
		}

		public override  void MJR()
		{
			FlushToPacket();
		}

		/// <summary>
		/// Calls WriteData even when count is 0, so a first flush still makes the packet write its
		/// header. Without an owner it throws IUF 106.
		/// </summary>
		protected internal  void FlushToPacket()
		{
			bool hasPacket = !(packet == null);
			if (!hasPacket)
			{
				throw new IUF(106, KhA.PT(106));
			}
			packet.WriteData(buffer, count);
			count = 0;
		}
	}
/// <summary>
/// Feeds the decompressor by pulling raw body bytes from the owning packet through ReadBody, which
/// follows partial-length chunks.
/// </summary>
internal sealed class CompressedDataInput:CLY
	{
		protected internal int position;

		protected internal int count;

		private PgpCompressedDataPacket packet = null;

		protected internal byte[] buffer = new byte[131072];
		internal CompressedDataInput(PgpCompressedDataPacket owner)
			: base()
		{
			packet = owner;
		}

		/// <summary>
		/// Returns 0..255, or -1 once a refill gets nothing from ReadBody.
		/// </summary>
		public override  int MJS()
		{
			int value = -1;
			bool available = position < count;
			if (!available)
			{
				FillFromPacket();
				available = !(count == 0);
				if (!available)
				{
					return value;
				}
			}
			value = buffer[position++] & 255;
			return value;
		}

		public override  int MMt(byte[] target)
		{
			int result = Et(target, 0, target.Length);
			return result;
		}

		/// <summary>
		/// A null target throws NullReferenceException; a negative offset or length, or a length
		/// beyond target.Length - offset, throws a plain Exception. A zero length returns 0 without
		/// reading, end of data before any byte returns -1, and otherwise bytes are taken one by
		/// one until length is reached or the data ends. An IOException after the first byte ends
		/// the loop, and the bytes read so far are returned.
		/// </summary>
		public override  int Et(byte[] target, int offset, int length)
		{
			int value, read, result;
			bool valid = !(target == null);
			if (!valid)
			{
				throw new System.NullReferenceException();
			}
			valid = offset >= 0 && length >= 0 && !(length > target.Length - offset);
			if (!valid)
			{
				throw new System.Exception();
			}
			valid = !(length == 0);
			if (!valid)
			{
				result = 0;
			}
			else
			{
				value = MJS();
				valid = !(value == -1);
				if (!valid)
				{
					result = -1;
				}
				else
				{
					target[offset] = (byte)value;
					read = 1;
					try
					{
						while (read < length)
						{
							value = MJS();
							valid = !(value == -1);
							if (!valid)
							{
								break;
							}
							target[offset + read] = (byte)value;
							read++;
						}
					}
					catch (System.IO.IOException)
					{
					}
					result = read;
				}
			}
			return result;
		}

		/// <summary>
		/// The cursors are reset first, so an empty or failed read leaves count at 0, which MJS
		/// reports as end of data.
		/// </summary>
		protected internal  void FillFromPacket()
		{
			int read;
			bool hasPacket = !(packet == null);
			if (!hasPacket)
			{
				throw new IUF(105, KhA.PT(105));
			}
			position = 0;
			count = 0;
			read = packet.ReadBody(buffer, 131072);
			bool empty = read <= 0;
			if (!empty)
			{
				count = read;
			}
		}
	}
/// <summary>
/// Algorithm identifier lists and curve OID byte strings kept as static arrays.
/// GetPreferredCompressionAlgorithms copies PreferredCompressionAlgorithms with a fixed count of 4,
/// matching its four entries.
/// </summary>
internal sealed class PgpConstants
	{
		public PgpConstants()
			: base()
		{
		}

		public static  byte[] SupportedHashAlgorithms = { 2, 8, 9, 10, 11, 1, 3 };

		public static  byte[] PreferredHashAlgorithms = { 8, 9, 10, 2 };

		public static  byte[] SupportedPublicKeyAlgorithms = { 1, 16, 17, 19, 22 };

		public static  byte[] SigningAlgorithms = { 1, 17, 19 };

		public static  byte[] SupportedSymmetricAlgorithms = { 3, 2, 9, 8, 7, 4, 10, 1 };

		public static  byte[] PreferredSymmetricAlgorithms = { 9, 8, 7 };

		public static  byte[] CompatibleSymmetricAlgorithms = { 2, 9, 8, 7 };

		public static  byte[] PreferredCompressionAlgorithms = { 1, 2, 3, 0 };

		public static  byte[] OidNistP256 = { 42, 134, 72, 206, 61, 3, 1, 7 };

		public static  byte[] OidNistP384 = { 43, 129, 4, 0, 34 };

		public static  byte[] OidNistP521 = { 43, 129, 4, 0, 35 };

		public static  byte[] OidSecp256k1 = { 43, 129, 4, 0, 10 };

		public static  byte[] OidEd25519 = { 43, 6, 1, 4, 1, 218, 71, 15, 1 };

		public static  byte[] OidCurve25519 = { 43, 6, 1, 4, 1, 151, 85, 1, 5, 1 };

		public static  byte[] OidBrainpoolP256r1 = { 43, 36, 3, 3, 2, 8, 1, 1, 7 };

		public static  byte[] OidBrainpoolP384r1 = { 43, 36, 3, 3, 2, 8, 1, 1, 11 };

		public static  byte[] OidBrainpoolP512r1 = { 43, 36, 3, 3, 2, 8, 1, 1, 13 };
	}
/// <summary>
/// Keeps one user ID packet, the self signature with the greatest II() seen so far, and other
/// signatures in signatures, with signatureStates and signatureNotes holding one entry per
/// signature at the same index. Getters read selfSignature when KFd.F reports false for it and
/// otherwise return fixed fallbacks.
/// </summary>
internal sealed class PgpUserIdEntry : Cje, System.ICloneable
	{
		/// <summary>
		/// Starts at 1 and is reset to 1 by SetUserId. Verify sets 2 after a good check or 4 when
		/// there is no self signature, and skips the check in either of those states;
		/// SetSelfSignature copies in the caller's state.
		/// </summary>
		private int validationState;

		private KFh userId = new KFh();

		private KFQ selfSignature = new KFQ();

		private CLQ signatures = new CLQ();

		private IGF signatureStates = new IGF();

		private KUO signatureNotes = new KUO();

		private IGF extraData = new IGF();
		public PgpUserIdEntry()
			: base()
		{
			validationState = 1;
			selfSignature.Clear();
		}

		/// <summary>
		/// Takes the packet's encoded bytes into userId rather than keeping the packet itself;
		/// validationState returns to 1 so the next Verify checks again.
		/// </summary>
		public  void SetUserId(KFh packet)
		{
			userId.SetEncoded(packet.GetEncoded(), packet.GetEncodedLength());
			validationState = 1;
		}

		public  KFh GetUserIdPacket()
		{
			KFh result = userId;
			return result;
		}

		public  string GetUserId()
		{
			string result = userId.n();
			return result;
		}

		public  uint GetExpirationTime()
		{
			uint result = (uint)(!KFd.F((PgpPacket)selfSignature) ? selfSignature.Ir() : 0);
			return result;
		}

		/// <summary>
		/// Each preference getter writes selfSignature's list when KFd.F is false for it; otherwise
		/// the hash and symmetric fallbacks come from KhA.D and KhA.n, and compression from
		/// PreferredCompressionAlgorithms.
		/// </summary>
		public  void GetPreferredHashAlgorithms(IGF output)
		{
			bool empty = KFd.F((PgpPacket)selfSignature);
			if (!empty)
			{
				selfSignature.Q(output);
			}
			else
			{
				output.F(KhA.D());
			}
		}

		public  void GetPreferredSymmetricAlgorithms(IGF output)
		{
			bool empty = KFd.F((PgpPacket)selfSignature);
			if (!empty)
			{
				selfSignature.y(output);
			}
			else
			{
				output.F(KhA.n());
			}
		}

		public  void GetPreferredCompressionAlgorithms(IGF output)
		{
			bool empty = KFd.F((PgpPacket)selfSignature);
			if (!empty)
			{
				selfSignature.A(output);
			}
			else
			{
				output.s(PgpConstants.PreferredCompressionAlgorithms, 4);
			}
		}

		public  int GetKeyFlags()
		{
			int result = !KFd.F((PgpPacket)selfSignature) ? selfSignature.IC() : 0;
			return result;
		}

		public  int GetFeatures()
		{
			int result = !KFd.F((PgpPacket)selfSignature) ? selfSignature.It() : 0;
			return result;
		}

		public  bool IsPrimary()
		{
			bool result = (!KFd.F((PgpPacket)selfSignature) && selfSignature.Ij());
			return result;
		}

		/// <summary>
		/// When a self signature is already held and IsNewerThan(signature) is true, the incoming
		/// one is kept as an ordinary signature instead. Otherwise, including when the II() values
		/// are equal, the current self signature is overwritten in place rather than moved into
		/// signatures, and validationState takes signatureState. With a held II() of 200 and an
		/// incoming 150, the incoming one goes to AddSignature; with 150 against 200, it replaces.
		/// </summary>
		public  void SetSelfSignature(KFQ signature, int signatureState)
		{
			bool empty = KFd.F((PgpPacket)selfSignature);
			if (!empty)
			{
				bool replace = !IsNewerThan(signature);
				if (!replace)
				{
					AddSignature(signature, signatureState);
					return;
				}
			}
			validationState = signatureState;
			selfSignature.SetEncoded(((PgpPacket)signature).GetEncoded(), ((PgpPacket)signature).GetEncodedLength());
		}
		/// <summary>
		/// Stores a copy built from the encoded bytes and appends its state byte (low 8 bits) and
		/// an empty note, keeping the three lists aligned by index.
		/// </summary>
		public  void AddSignature(KFQ signature, int signatureState)
		{
			KFQ copy = new KFQ();
			copy.SetEncoded(((PgpPacket)signature).GetEncoded(), ((PgpPacket)signature).GetEncodedLength());
			signatures.Add((object)copy);
			signatureStates.x((byte)((signatureState) & 255));
			signatureNotes.h("");
		}
		public  bool IsNewerThan(PgpUserIdEntry other)
		{
			bool result = IsNewerThan(other.selfSignature);
			return result;
		}
		/// <summary>
		/// False when this entry has no self signature, true when only the other side lacks one,
		/// and otherwise a strict II() comparison, so equal values count as not newer.
		/// </summary>
		public  bool IsNewerThan(KFQ signature)
		{
			bool result;
			bool present = !KFd.F((PgpPacket)selfSignature);
			if (!present)
			{
				result = false;
			}
			else
			{
				present = !KFd.F((PgpPacket)signature);
				if (!present)
				{
					result = true;
				}
				else
				{
					result = selfSignature.II() > signature.II();
				}
			}
			return result;
		}
		/// <summary>
		/// Adds the self signature first, then the others in insertion order; the objects
		/// themselves are added, not copies.
		/// </summary>
		public  void GetSignatures(CLQ output)
		{
			int index;
			PgpPacket signature;
			bool empty = KFd.F((PgpPacket)selfSignature);
			if (!empty)
			{
				output.Add((object)selfSignature);
			}
			index = 0;
			while (index < signatures.Count)
			{
				signature = (PgpPacket)signatures[index];
				output.Add((object)signature);
				index++;
			}
		}
		/// <summary>
		/// A failed check throws IUF 119 and leaves validationState unchanged, so a later call
		/// tries again; states 2 and 4 return at once.
		/// </summary>
		public  void Verify(KFV key)
		{
			bool done = validationState == 2 || validationState == 4;
			if (!done)
			{
				bool present = !KFd.F((PgpPacket)selfSignature);
				if (!present)
				{
					validationState = 4;
				}
				else
				{
					bool valid = selfSignature.g(key, (PgpPacket)userId);
					if (!valid)
					{
						throw new IUF(119, "UserId signature is not valid.");
					}
					validationState = 2;
				}
			}
		}
		/// <summary>
		/// Signatures are rebuilt from their encoded bytes, and the self signature goes through
		/// SetSelfSignature with this entry's validationState. States, notes and extraData are
		/// copied separately so the per-index lists stay aligned.
		/// </summary>
		public override object Clone()
		{
			PgpUserIdEntry copy = new PgpUserIdEntry();
			copy.SetUserId(userId);
			copy.SetSelfSignature(selfSignature, validationState);
			int index = 0;
			while (index < signatures.Count)
			{
				KFQ signatureCopy = new KFQ();
				KFQ signature = (KFQ)signatures[index];
				signatureCopy.SetEncoded(((PgpPacket)signature).GetEncoded(), ((PgpPacket)signature).GetEncodedLength());
				copy.signatures.Add((object)signatureCopy);
				index++;
			}
			copy.signatureStates.g(signatureStates.p(), signatureStates.y());
			index = 0;
			while (index < signatureNotes.w())
			{
				copy.signatureNotes.Q(signatureNotes.B(index), signatureNotes.j(index));
				index++;
			}
			copy.extraData.g(extraData.p(), extraData.y());
			object result = copy;
			return result;
		}
	}
}
