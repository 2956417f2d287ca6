/*
 * Defines the message parts that carry protocol data, each a MessagePart subclass that passes a
 * fixed numeric part code to the base constructor. A part built from a ValueReader is parsed by
 * ReadBody from Input, and its getters then expose the result. A part built from a PacketBuffer is
 * emitted by WriteBody, which writes into Stream and keeps ArgumentCount and ByteCount in step
 * with what it wrote. Most readers end with SkipPadding so the next part starts aligned.
 * WriteHelpers and ReadHelpers are static wrappers over writer and reader calls, plus byte-array
 * packing routines.
 */
using System;
using System.IO;

namespace SapHanaConnector
{
	sealed class RecordTableSection : MessagePart
	{
		private RecordEntry[] records;

		public RecordTableSection(ValueReader reader) : base(47, reader)
		{
		}

		public override void WriteBody()
		{
		}

		/// <summary>
		/// Works in two passes: first one fixed header per record, then a pool of names that
		/// records point into. A negative name offset means the record has no name.
		/// </summary>
		public override void ReadBody()
		{
			this.records = new RecordEntry[this.ArgumentCount];
			int[] nameOffsets = new int[this.ArgumentCount];
			int pendingNames = 0;
			int i = 0;
			while (i < this.ArgumentCount)
			{
				RecordEntry entry = new RecordEntry();
				entry.Id = ReadHelpers.ReadUInt16Stream(this.Input);
				entry.Count = ReadHelpers.ReadUInt16Stream(this.Input);
				entry.Width = ReadHelpers.ReadUInt16Stream(this.Input);
				// This 16-bit field is read only to advance the stream and is discarded.
				ReadHelpers.ReadUInt16Stream(this.Input);
				int nameOffset = ReadHelpers.ReadCount(this.Input);
				nameOffsets[i] = nameOffset;
				if (nameOffset >= 0)
				{
					pendingNames++;
				}
				entry.Offset = ReadHelpers.ReadSmallInt(this.Input);
				entry.Length = ReadHelpers.ReadSmallInt(this.Input);
				// Read and discarded to stay in step with the record layout.
				ReadHelpers.ReadIndex(this.Input);
				this.records[i] = entry;
				i++;
			}
			// Offset tracks where each pool entry begins, measured from the start of the pool.
			int offset = 0;
			// Stops once every record that asked for a name has one. Several records that share
			// one offset all take the same name, and each one lowers the count.
			while (pendingNames > 0)
			{
				int length = ReadHelpers.ReadUInt16Stream(this.Input);
				byte[] bytes = this.Input.yA(length);
				string name = BsonConverter.DecodeUtf8(bytes, 0, length);
				for (i = 0; i < nameOffsets.Length; i++)
				{
					if (nameOffsets[i] == offset)
					{
						pendingNames--;
						this.records[i].Name = name;
					}
				}
				// Each entry counts as one byte plus its length. With names of length 3 and 5, the
				// first is at offset 0 and the second at 4.
				offset += 1 + length;
			}
			this.SkipPadding();
		}

		public RecordEntry[] GetRecords()
		{
			return this.records;
		}
	}

	sealed class NameTableSection : MessagePart
	{
		private NameRecord[] names;

		public NameTableSection(ValueReader reader) : base(48, reader)
		{
		}

		public override void WriteBody()
		{
		}

		/// <summary>
		/// The whole payload is taken as one array and parsed in place. Each record uses 24 bytes
		/// in the fixed table, and the string data follows that table.
		/// </summary>
		public override void ReadBody()
		{
			this.names = new NameRecord[this.ArgumentCount];
			byte[] data = this.Input.yA(this.PayloadSize);
			int i = 0;
			int j = 0;
			while (j < this.ArgumentCount)
			{
				NameRecord record = new NameRecord();
				this.names[j] = record;
				record.Id = ReadHelpers.ReadInt16At(data, i);
				i++;
				// An odd Id clears Enabled, which otherwise keeps its default of true.
				if ((record.Id & 1) > 0)
				{
					record.Enabled = false;
				}
				record.Size = ReadHelpers.ReadInt16At(data, i);
				i++;
				record.Kind = ReadHelpers.ReadUInt16At(data, i);
				// The value 32767 is stored as Kind 0.
				if (record.Kind == 32767)
				{
					record.Kind = 0;
				}
				i += 2;
				record.Flags = ReadHelpers.ReadUInt16At(data, i);
				i += 2;
				// Two bytes here are skipped without being read.
				i += 2;
				int tagOffset = ReadHelpers.ReadInt32At(data, i);
				i += 4;
				// An offset of -1 means the string is absent, and the field stays null. Offsets
				// are relative to the end of the fixed table. With ArgumentCount 3 and tagOffset
				// 5, the read starts at 77.
				if (tagOffset != -1)
				{
					tagOffset += 24 * this.ArgumentCount;
					record.Tag = ReadNameAt(data, tagOffset);
				}
				int descriptionOffset = ReadHelpers.ReadInt32At(data, i);
				i += 4;
				if (descriptionOffset != -1)
				{
					descriptionOffset += 24 * this.ArgumentCount;
					record.Description = ReadNameAt(data, descriptionOffset);
				}
				int keyOffset = ReadHelpers.ReadInt32At(data, i);
				i += 4;
				if (keyOffset != -1)
				{
					keyOffset += 24 * this.ArgumentCount;
					record.Key = ReadNameAt(data, keyOffset);
				}
				int valueOffset = ReadHelpers.ReadInt32At(data, i);
				i += 4;
				if (valueOffset != -1)
				{
					valueOffset += 24 * this.ArgumentCount;
					record.Value = ReadNameAt(data, valueOffset);
				}
				j++;
			}
			this.SkipPadding();
		}

		/// <summary>
		/// Reads a length at the offset and decodes that many UTF-8 bytes starting one byte later.
		/// It throws InvalidDataException when the offset lies outside the array or when the length
		/// is negative or runs past the end.
		/// </summary>
		private static string ReadNameAt(byte[] data, int offset)
		{
			if (offset < 0 || offset >= data.Length)
			{
				throw new InvalidDataException();
			}
			int length = ReadHelpers.ReadInt16At(data, offset);
			if (length < 0 || length > data.Length - offset - 1)
			{
				throw new InvalidDataException();
			}
			return BsonConverter.DecodeUtf8(data, offset + 1, length);
		}

		public NameRecord[] GetNames()
		{
			return this.names;
		}
	}

	sealed class BinaryBlock : MessagePart
	{
		private byte[] data;

		public BinaryBlock(ValueReader reader) : base(13, reader)
		{
		}

		public BinaryBlock(PacketBuffer buffer, byte[] value) : base(13, buffer)
		{
			this.data = value;
		}

		/// <summary>
		/// A block always counts as a single argument, and ByteCount grows by the array length.
		/// </summary>
		public override void WriteBody()
		{
			this.ArgumentCount = 1;
			this.Stream.yD(this.data);
			this.ByteCount += this.data.Length;
		}

		public override void ReadBody()
		{
			this.data = this.Input.yA(8);
		}

		/// <summary>
		/// Returns the stored block array, which is null until ReadBody runs.
		/// </summary>
		public byte[] GetPaddedLength()
		{
			return this.data;
		}
	}

	sealed class PayloadHeader : MessagePart
	{
		private byte[] locator;

		private long offset;

		private int length;

		public PayloadHeader(PacketBuffer buffer, byte[] locator, long offset, int length) : base(17, buffer)
		{
			this.locator = locator;
			this.offset = offset;
			this.length = length;
		}

		/// <summary>
		/// Writes the locator, then the offset, the length and a trailing zero. ByteCount adds the
		/// locator length plus a fixed 16 for the three fields after it.
		/// </summary>
		public override void WriteBody()
		{
			this.ArgumentCount = 1;
			this.Stream.yD(this.locator);
			this.Stream.iS(this.offset);
			this.Stream.ik(this.length);
			this.Stream.ik(0);
			this.ByteCount += this.locator.Length + 16;
		}

		public override void ReadBody()
		{
			this.locator = this.Input.yA(8);
		}
	}

	sealed class DataChunk : MessagePart
	{
		private byte[] locator;

		private byte[] payload;

		public DataChunk(ValueReader reader) : base(18, reader)
		{
		}

		public override void WriteBody()
		{
		}

		/// <summary>
		/// The length is checked against PayloadSize before use, and a negative or oversized value
		/// throws InvalidDataException. Three bytes between the header and the payload are read and
		/// not kept.
		/// </summary>
		public override void ReadBody()
		{
			this.locator = this.Input.yA(8);
			int options = this.Input.BD();
			int length = this.Input.Bn();
			if (length < 0 || length > this.PayloadSize)
			{
				throw new InvalidDataException();
			}
			byte[] reserved = this.Input.yA(3);
			this.payload = this.Input.yA(length);
		}

		public byte[] GetPayload()
		{
			return this.payload;
		}
	}

	sealed class IntegerValue : MessagePart
	{
		private int value;

		public IntegerValue(PacketBuffer buffer, int value) : base(45, buffer)
		{
			this.value = value;
		}

		/// <summary>
		/// A single int argument, counted as 4 bytes.
		/// </summary>
		public override void WriteBody()
		{
			this.ArgumentCount = 1;
			this.Stream.ik(this.value);
			this.ByteCount += 4;
		}

		public override void ReadBody()
		{
		}
	}

	sealed class EntryList : MessagePart
	{
		public EntryList(ValueReader reader) : base(39, reader)
		{
		}

		public EntryList(PacketBuffer buffer) : base(39, buffer)
		{
		}

		public void WriteBlob(byte[] data)
		{
			this.AddArgument(1, 33, data);
		}

		/// <summary>
		/// Emits every argument of the group taken from end at position 0, so at least one group
		/// must exist before writing. ArgumentCount is taken from that group.
		/// </summary>
		public override void WriteBody()
		{
			MessagePart.ArgumentGroup group = this.end.qP(0);
			this.ArgumentCount = group.Arguments.PA();
			for (int i = 0; i < this.ArgumentCount; i++)
			{
				this.WriteArgument(group.Arguments.qP(i));
			}
		}

		/// <summary>
		/// All ArgumentCount arguments go into one new group appended to end.
		/// </summary>
		public override void ReadBody()
		{
			MessagePart.ArgumentGroup group = new MessagePart.ArgumentGroup();
			this.end.Add(group);
			for (int i = 0; i < this.ArgumentCount; i++)
			{
				MessagePart.Argument argument = this.ReadArgument();
				group.Arguments.Add(argument);
			}
			this.SkipPadding();
		}
	}

	sealed class ObjectRecord : MessagePart
	{
		private object[] values;

		private RecordEntry[] entries;

		public ObjectRecord(PacketBuffer buffer, RecordEntry[] entries) : base(32, buffer)
		{
			this.entries = entries;
		}

		/// <summary>
		/// Changes the caller's array in place. Each BsonRawValue element is replaced by the result
		/// of SettingMatcher.N, and other elements stay untouched.
		/// </summary>
		public void ConvertArguments(object[] arguments)
		{
			for (int i = 0; i < arguments.Length; i++)
			{
				if (arguments[i] is BsonRawValue)
				{
					arguments[i] = SettingMatcher.N((BsonRawValue)arguments[i]);
				}
			}
		}

		public void SetValues(object[] values)
		{
			this.values = values;
		}

		/// <summary>
		/// Emits one row. Each value is written using its entry's Count, so entries must have at
		/// least as many elements as values. A value that leaves a Payload on the cursor gets its
		/// data appended after all the values, and its slot is patched afterwards.
		/// </summary>
		public override void WriteBody()
		{
			PacketCursor cursor = new PacketCursor();
			PacketCursor[] deferred = null;
			int position = this.Stream.GetPosition();
			for (int i = 0; i < this.values.Length; i++)
			{
				int valueStart = this.Stream.GetPosition();
				BsonConverter.WriteValue(this.entries[i].Count, this.values[i], this.Stream, cursor);
				this.ByteCount += cursor.Offset;
				if (cursor.Payload != null)
				{
					if (deferred == null)
					{
						deferred = new PacketCursor[this.values.Length];
					}
					// The saved cursor, shifted by the value's start position, gives the Bias
					// position that is patched in the second pass.
					deferred[i] = cursor.WithShift(valueStart);
				}
			}
			if (deferred != null)
			{
				foreach (PacketCursor pending in deferred)
				{
					if (pending == null)
					{
						continue;
					}
					// The offset is 1-based and relative to the body start. If the body starts at
					// 100 and the stream is at 140, this stores 41.
					int dataOffset = this.Stream.GetPosition() - position + 1;
					this.Stream.yD(pending.Payload);
					this.ByteCount += pending.Payload.Length;
					// Jumps back to write the offset into the value's slot, then returns to the
					// end so the next payload is appended after this one.
					this.Stream.SetPosition(pending.Bias);
					WriteHelpers.WriteInt32(this.Stream, dataOffset);
					this.Stream.MoveToEnd();
				}
			}
			// One row per call, not one per value.
			this.ArgumentCount++;
		}

		public override void ReadBody()
		{
		}

		/// <summary>
		/// Checks whether a row of these arguments fits in the space left after GetPaddedLength. It
		/// returns true only when space strictly remains. With 100 bytes free and sizes 40 and 60,
		/// nothing is left, so the result is false.
		/// </summary>
		public bool FitsWithin(object[] arguments)
		{
			int remaining = this.Stream.GetRemaining();
			remaining -= this.GetPaddedLength();
			if (remaining < 0)
			{
				return false;
			}
			for (int i = 0; i < arguments.Length; i++)
			{
				int size = BsonConverter.GetValueSize(this.entries[i].Count, arguments[i], this.Stream);
				if (remaining < size)
				{
					return false;
				}
				remaining -= size;
			}
			return remaining > 0;
		}
	}

	sealed class ByteBlob : MessagePart
	{
		private byte[] data;

		public ByteBlob(ValueReader reader) : base(10, reader)
		{
		}

		public ByteBlob(PacketBuffer buffer, byte[] value) : base(10, buffer)
		{
			this.data = value;
		}

		public override void WriteBody()
		{
			this.ArgumentCount = 1;
			this.Stream.yD(this.data);
			this.ByteCount += this.data.Length;
		}

		/// <summary>
		/// Unlike BinaryBlock, the read here also skips padding after the block.
		/// </summary>
		public override void ReadBody()
		{
			this.data = this.Input.yA(8);
			this.SkipPadding();
		}

		public byte[] GetData()
		{
			return this.data;
		}
	}

	sealed class PrimitiveWriter : MessagePart
	{
		public PrimitiveWriter(PacketBuffer buffer) : base(34, buffer)
		{
		}

		public override void WriteBody()
		{
			MessagePart.ArgumentGroup group = this.end.qP(0);
			this.ArgumentCount = group.Arguments.PA();
			for (int i = 0; i < this.ArgumentCount; i++)
			{
				this.WriteArgument(group.Arguments.qP(i));
			}
		}

		public override void ReadBody()
		{
		}

		/// <summary>
		/// Each helper adds one argument that pairs a distinct first code (1, 4, 5, 6) with the
		/// second code 3 for integers or 29 for the string. WriteBody then emits them from the
		/// group at position 0.
		/// </summary>
		public void WriteFlagInt(int value)
		{
			this.AddArgument(1, 3, value);
		}

		public void WriteCountInt(int value)
		{
			this.AddArgument(4, 3, value);
		}

		public void WriteString(string value)
		{
			this.AddArgument(5, 29, value);
		}

		public void WriteOffsetInt(int value)
		{
			this.AddArgument(6, 3, value);
		}
	}

	sealed class TableWriter : MessagePart
	{
		private readonly NameRecord[] columns;

		private DataRequest request;

		private int startPosition;

		/// <summary>
		/// Records the input position at construction, before any rows are consumed, so Seek can
		/// later find the end of this part.
		/// </summary>
		public TableWriter(ValueReader reader, NameRecord[] columns) : base(5, reader)
		{
			this.columns = columns;
			this.startPosition = ((ResponseStream)this.Input).GetPosition();
		}

		/// <summary>
		/// Installs a ColumnReader that reads this part's columns from the same response stream,
		/// limited to ArgumentCount rows. Attach must run before GetDataStart, which uses the
		/// request.
		/// </summary>
		public void Attach(DataRequest request)
		{
			this.request = request;
			ColumnReader columnReader = new ColumnReader(this.request.GetConnection(), this.columns);
			columnReader.SetPacket((ResponseStream)this.Input);
			columnReader.SetRowLimit(this.ArgumentCount);
			this.request.SetHandler(columnReader);
		}

		public override void WriteBody()
		{
		}

		public override void ReadBody()
		{
		}

		/// <summary>
		/// Reports whether rows remain. Once they are exhausted and more input follows, padding is
		/// skipped so the stream is aligned for the next part.
		/// </summary>
		public bool GetDataStart()
		{
			bool hasMoreRows = this.request.HasMoreRows();
			if (!hasMoreRows && this.Input.HasMore())
			{
				this.SkipPadding();
			}
			return hasMoreRows;
		}

		/// <summary>
		/// Skips any unread rows by moving to startPosition plus PayloadSize, then aligns past the
		/// padding when more input follows.
		/// </summary>
		public void Seek()
		{
			int end = this.startPosition + this.PayloadSize;
			this.Input.Seek(end);
			if (this.Input.HasMore())
			{
				this.SkipPadding();
			}
		}

		public int GetCount()
		{
			return this.ArgumentCount;
		}
	}

	/// <summary>
	/// Filled by NameTableSection. String fields stay null when their offset is -1.
	/// </summary>
	sealed class NameRecord
	{
		public string Key;

		public string Value;

		public int Size;

		public int Flags;

		public int Kind;

		public string Description;

		public string Tag;

		public int Id;

		public bool Enabled = true;
	}

	/// <summary>
	/// Filled by RecordTableSection. ObjectRecord passes Count to BsonConverter when writing and
	/// sizing each value.
	/// </summary>
	sealed class RecordEntry
	{
		public int Id;

		public int Count;

		public int Width;

		public string Name;

		public int Offset;

		public int Length;
	}

	sealed class ChildListBlock : MessagePart
	{
		public ChildListBlock(ValueReader reader) : base(64, reader)
		{
		}

		public override void WriteBody()
		{
		}

		/// <summary>
		/// Same layout as EntryList: all arguments are read into one new group on end, followed by
		/// padding.
		/// </summary>
		public override void ReadBody()
		{
			MessagePart.ArgumentGroup group = new MessagePart.ArgumentGroup();
			this.end.Add(group);
			for (int i = 0; i < this.ArgumentCount; i++)
			{
				MessagePart.Argument argument = this.ReadArgument();
				group.Arguments.Add(argument);
			}
			this.SkipPadding();
		}
	}

	sealed class IndexTable : MessagePart
	{
		/// <summary>
		/// Starts empty rather than null, so GetIndexesOrDefault works even before ReadBody.
		/// </summary>
		private int[] indexes = new int[0];

		public IndexTable(ValueReader reader) : base(12, reader)
		{
		}

		public override void WriteBody()
		{
		}

		public override void ReadBody()
		{
			this.indexes = new int[this.ArgumentCount];
			for (int i = 0; i < this.ArgumentCount; i++)
			{
				this.indexes[i] = ReadHelpers.ReadIndex(this.Input);
			}
			this.SkipPadding();
		}

		/// <summary>
		/// When no indexes were read, this returns a one-element array holding -1 instead of an
		/// empty array.
		/// </summary>
		public int[] GetIndexesOrDefault()
		{
			int[] result;
			if (this.indexes == null || this.indexes.Length == 0)
			{
				int[] fallback = new int[1];
				fallback[0] = -1;
				result = fallback;
			}
			else
			{
				result = this.indexes;
			}
			return result;
		}
	}

	sealed class StringListBlock : MessagePart
	{
		private ResultList<string> strings;

		public StringListBlock(PacketBuffer buffer, ResultList<string> strings) : base(57, buffer)
		{
			this.strings = strings;
		}

		/// <summary>
		/// Each string is one argument, and ByteCount grows by the count that WriteStringValue
		/// returns for it.
		/// </summary>
		public override void WriteBody()
		{
			for (int i = 0; i < this.strings.PA(); i++)
			{
				this.ByteCount += BsonConverter.WriteStringValue(this.Stream, this.strings.qP(i));
				this.ArgumentCount++;
			}
		}

		public override void ReadBody()
		{
		}
	}

	sealed class Placeholder
	{
	}

	sealed class WriteHelpers
	{
		/// <summary>
		/// The private constructor prevents instances, so only the static members are used.
		/// </summary>
		private WriteHelpers()
		{
		}

		public static void WriteByte(BsonWriter writer, int value)
		{
			writer.ii(value);
		}

		public static void PutByte(byte[] buffer, int index, int value)
		{
			// Keeps only the low 8 bits, so 0x1FF is stored as 0xFF.
			buffer[index] = (byte)(value & 0xff);
		}

		public static void WriteUInt8(BsonWriter writer, int value)
		{
			writer.ii(value);
		}

		public static void WriteInt16(BsonWriter writer, int value)
		{
			writer.iy(value);
		}

		/// <summary>
		/// Passes the low byte to ii before the high byte. For 0x1234, ii receives 0x34 and then
		/// 0x12.
		/// </summary>
		public static void WriteUInt16(BsonWriter writer, int value)
		{
			writer.ii(0xff & value);
			writer.ii(0xff & value >> 8);
		}

		public static void WriteInt32(BsonWriter writer, int value)
		{
			writer.ik(value);
		}

		/// <summary>
		/// Little-endian order: 0x12345678 becomes the bytes 78 56 34 12 from index upward. The
		/// array needs four bytes from index.
		/// </summary>
		public static void PutInt32LE(byte[] buffer, int index, int value)
		{
			buffer[index] = (byte)(0xff & value);
			buffer[index + 1] = (byte)(0xff & value >> 8);
			buffer[index + 2] = (byte)(0xff & value >> 16);
			buffer[index + 3] = (byte)(0xff & value >> 24);
		}

		public static void PutInt16LE(byte[] buffer, int index, int value)
		{
			buffer[index] = (byte)(0xff & value);
			buffer[index + 1] = (byte)(0xff & value >> 8);
		}

		/// <summary>
		/// Big-endian order, unlike PutInt16LE: 0x1234 becomes the bytes 12 34.
		/// </summary>
		public static void PutInt16BE(byte[] buffer, int index, int value)
		{
			buffer[index] = (byte)(0xff & value >> 8);
			buffer[index + 1] = (byte)(0xff & value);
		}

		public static void WriteInt32Value(BsonWriter writer, int value)
		{
			writer.ik(value);
		}

		public static void PutInt32Value(byte[] buffer, int index, int value)
		{
			buffer[index] = (byte)(0xff & value);
			buffer[index + 1] = (byte)(0xff & value >> 8);
			buffer[index + 2] = (byte)(0xff & value >> 16);
			buffer[index + 3] = (byte)(0xff & value >> 24);
		}

		public static void WriteInt64(BsonWriter writer, long value)
		{
			writer.iS(value);
		}
	}

	sealed class ReadHelpers
	{
		private ReadHelpers()
		{
		}

		/// <summary>
		/// Each reader helper delegates to one ValueReader or IValueStream call. ReadInt32At and
		/// ReadInt32 share one call, and so do ReadCount and ReadIndex.
		/// </summary>
		public static long ReadInt64(byte[] buffer, int index)
		{
			return ValueReader.h(buffer, index);
		}

		public static int ReadInt32At(byte[] buffer, int index)
		{
			return ValueReader.Q(buffer, index);
		}

		public static int ReadInt32(byte[] buffer, int index)
		{
			return ValueReader.Q(buffer, index);
		}

		public static int ReadCount(IValueStream stream)
		{
			return stream.Bn();
		}

		public static int ReadUInt16At(byte[] buffer, int index)
		{
			return ValueReader.V(buffer, index);
		}

		public static int ReadInt16At(byte[] buffer, int index)
		{
			return ValueReader.K(buffer, index);
		}

		public static int ReadIndex(IValueStream stream)
		{
			return stream.Bn();
		}

		public static int ReadSmallInt(IValueStream stream)
		{
			return stream.BA();
		}

		public static long ReadInt64Stream(IValueStream stream)
		{
			return stream.Bq();
		}

		public static int ReadUInt16Stream(IValueStream stream)
		{
			return stream.BD();
		}
	}
}
