/*
 * Reads a columnar record batch out of a byte array by walking offset tables. FlatTable finds each
 * table's vtable and turns field ids into positions, and its subclasses read schema fields, type
 * tables, dictionary metadata and the batch's node and buffer entries. BatchBuilder takes a
 * SchemaTable and asks ArrowTypeBase.Create for a type per field. The type builds an empty
 * ValueVector with its child vectors, and BatchBuilder then hands each vector one node entry and a
 * run of buffer entries taken in order from two shared counters. Entry layouts in BufferVector and
 * OffsetPair depend on a version number, and each ArrowTypeBase subclass maps a schema version to
 * a type code or rejects it. SetSize must be called before BuildBatch, because every BufferVector
 * adds the stored body start to its own offset.
 */
using BigQueryConnector;
using System;
namespace BigQueryConnector
{
	/// <summary>
	/// One buffer entry of the batch, read at an entry position in the shared byte array. The
	/// constructor resolves where the buffer's bytes begin and how many bytes the checked reads may
	/// reach. When the inherited length value is 1 or 2, the entry's two values sit at +8 and +16;
	/// otherwise they sit at +0 and +8. BatchBuilder steps entries by 24 or 16 bytes to match.
	/// </summary>
	internal class BufferVector : BufferHolder
	{
		/// <summary>
		/// Absolute index in the byte array of the buffer's first byte: the body start plus the
		/// value read by ReadLength.
		/// </summary>
		private int start;

		/// <summary>
		/// Byte bound that ReadByte, ReadInt16, ReadInt32, ReadInt64 and ReadChar compare the
		/// element's first byte against.
		/// </summary>
		private long capacity;

		public BufferVector(int position, int bodyStart, byte[] bytes, int version)
			: base(position, bytes, version)
		{
			capacity = ReadCapacity();
			// Example: bodyStart 200 and a value of 64 in the entry's first read slot give start
			// 264.
			this.start = bodyStart + (int)ReadLength();
		}

		public int GetStart()
		{
			int value = this.start;
			return value;
		}

		public long ReadLength()
		{
			long value;
			// The condition is false only when the inherited length value is 1 or 2, so those two
			// values read this value at +8 and every other value reads it at +0.
			bool isOtherVersion = length != 1 && !(length == 2);
			if (!isOtherVersion)
			{
				value = LittleEndianReader.WW(this.buffer, base.offset + 8);
			}
			else
			{
				value = LittleEndianReader.WW(this.buffer, base.offset);
			}
			return value;
		}

		public long ReadCapacity()
		{
			long value;
			// Always 8 bytes past the slot ReadLength uses: +16 in the 1/2 layout, +8 otherwise.
			bool isOtherVersion = length != 1 && !(length == 2);
			if (!isOtherVersion)
			{
				value = LittleEndianReader.WW(this.buffer, base.offset + 16);
			}
			else
			{
				value = LittleEndianReader.WW(this.buffer, base.offset + 8);
			}
			return value;
		}

		public byte ReadByte(int index)
		{
			byte value;
			// For single bytes the element index equals its byte offset; with capacity 0 every
			// index throws.
			bool inRange = index < capacity;
			if (!inRange)
			{
				// Out-of-range reads throw a bare System.Exception with no message.
				throw new global::System.Exception();
			}
			value = this.buffer[this.start + index];
			return value;
		}

		public short ReadInt16(int index)
		{
			short value;
			// The check is on the element's first byte. With capacity 16, index 7 gives 14 and
			// passes, while index 8 gives 16 and throws.
			bool inRange = index * 2 < capacity;
			if (!inRange)
			{
				throw new global::System.Exception();
			}
			value = (short)LittleEndianReader.v(this.buffer, this.start + index * 2);
			return value;
		}

		public int ReadInt32(int index)
		{
			int value;
			// With capacity 16, index 3 starts at byte 12 and passes; index 4 starts at 16 and
			// throws.
			bool inRange = index * 4 < capacity;
			if (!inRange)
			{
				throw new global::System.Exception();
			}
			value = LittleEndianReader.WP(this.buffer, this.start + index * 4);
			return value;
		}

		public long ReadInt64(int index)
		{
			long value;
			// With capacity 16, index 1 starts at byte 8 and passes; index 2 starts at 16 and
			// throws.
			bool inRange = index * 8 < capacity;
			if (!inRange)
			{
				throw new global::System.Exception();
			}
			value = LittleEndianReader.WW(this.buffer, this.start + index * 8);
			return value;
		}

		public float ReadFloat(int index)
		{
			float value;
			// Element i begins at start + 4i. BitConverter uses the machine's byte order, and no
			// capacity comparison is made here, so only the array bounds limit the index.
			value = global::System.BitConverter.ToSingle(this.buffer, this.start + index * 4);
			return value;
		}

		public double ReadDouble(int index)
		{
			double value;
			// Element i begins at start + 8i. There is no capacity comparison, and BitConverter
			// uses the machine's byte order.
			value = global::System.BitConverter.ToDouble(this.buffer, this.start + index * 8);
			return value;
		}

		public char ReadChar(int index)
		{
			// Goes through ReadInt16, so the same capacity check applies, and the 16-bit value is
			// cast straight to a char.
			char value = (char)ReadInt16(index);
			return value;
		}

		public byte[] ReadBytes(int index, int count)
		{
			// Here index is a byte offset from start, not an element index, and the returned array
			// always has exactly count elements.
			byte[] bytes = new byte[count];
			Clock.W(this.buffer, this.start + index, bytes, 0, count);
			byte[] result = bytes;
			return result;
		}
	}
	/// <summary>
	/// A view on one table in the byte array: tableOffset marks the table, and the vtable found
	/// from it lists per-field offsets relative to tableOffset. ReadTable, ReadVectorOffset and
	/// ReadVectorEnd add tableOffset themselves. ReadString and ReadIndirect take absolute
	/// positions, so callers add tableOffset before calling them.
	/// </summary>
	internal class FlatTable
	{
		public int tableOffset;

		public byte[] data;

		/// <summary>
		/// Absolute position of the vtable, found by stepping back from tableOffset by the value
		/// stored there.
		/// </summary>
		public int vTableOffset;

		/// <summary>
		/// First value in the vtable, used as the bound for field ids; ids at or past it read as
		/// absent.
		/// </summary>
		public int vTableLength;

		/// <summary>
		/// Leaves data null and all offsets zero, so instances made this way must go through Init
		/// before any read.
		/// </summary>
		protected internal FlatTable()
		{
		}

		public FlatTable(int position, byte[] bytes)
		{
			tableOffset = position;
			this.data = bytes;
			LoadVTable();
		}

		public void Clear()
		{
			// Only the array reference is dropped; later reads hand a null array to the reader
			// calls.
			this.data = null;
		}

		protected internal string ReadString(int position)
		{
			// Follows the relative offset stored at position. The target holds the string's size,
			// and the text starts 4 bytes past it. Example: position 100 holding 40 gives target
			// 140, and the text begins at 144.
			position += LittleEndianReader.WP(this.data, position);
			int size = LittleEndianReader.WP(this.data, position);
			string text = StringUtils.e(this.data, position + 4, size, StringUtils.aus);
			return text;
		}

		protected internal int ReadFieldOffset(int fieldId)
		{
			int offset;
			// Field ids are byte positions inside the vtable (4, 6, 8, ...). An id at or beyond
			// vTableLength yields 0 without reading, and every caller treats 0 as "field absent".
			// Example: with vTableLength 8, id 10 returns 0.
			bool outOfRange = fieldId >= vTableLength;
			if (!outOfRange)
			{
				// The stored value is relative to tableOffset, so callers add tableOffset,
				// directly or through the helpers below, to reach the field.
				offset = LittleEndianReader.v(this.data, this.vTableOffset + fieldId);
			}
			else
			{
				offset = 0;
			}
			return offset;
		}

		protected internal int ReadIndirect(int position)
		{
			// Example: position 300 holding 24 resolves to 324.
			int target = position + LittleEndianReader.WP(this.data, position);
			return target;
		}

		protected internal int ReadVectorOffset(int position)
		{
			// Unlike ReadIndirect, position is relative to the table. The value at the vector's
			// target is returned, and SchemaTable and FieldEntry use it as the element count.
			position += tableOffset;
			position += LittleEndianReader.WP(this.data, position);
			int count = LittleEndianReader.WP(this.data, position);
			return count;
		}

		protected internal int ReadVectorEnd(int position)
		{
			position += tableOffset;
			// Returns the first element's position, 4 bytes past the target where the count sits.
			// Example: tableOffset 100, field offset 8 and stored value 40 give 108 + 40 + 4 =
			// 152, so element i is at 152 + 4i.
			int vectorStart = position + LittleEndianReader.WP(this.data, position) + 4;
			return vectorStart;
		}

		protected internal FlatTable ReadTable(int position)
		{
			position += tableOffset;
			int target = position + LittleEndianReader.WP(this.data, position);
			// The nested table reads from the same array reference as this one.
			FlatTable table = new FlatTable(target, this.data);
			return table;
		}

		/// <summary>
		/// Does the same work as the position constructor on an existing instance, for subclasses
		/// built through the parameterless constructor, and returns this for chaining.
		/// </summary>
		public FlatTable Init(int position, byte[] bytes)
		{
			tableOffset = position;
			this.data = bytes;
			LoadVTable();
			FlatTable table = this;
			return table;
		}

		private void LoadVTable()
		{
			// Example: tableOffset 100 holding 12 puts the vtable at 88, and the first value there
			// becomes vTableLength.
			this.vTableOffset = tableOffset - LittleEndianReader.WP(this.data, tableOffset);
			vTableLength = LittleEndianReader.v(this.data, this.vTableOffset);
		}
	}
	/// <summary>
	/// Root schema table, whose field 6 is a vector of field tables. schemaOffset is passed
	/// unchanged into every FieldEntry it creates, and DecimalTypeBase later compares that value
	/// with 4.
	/// </summary>
	internal class SchemaTable : FlatTable
	{
		private int schemaOffset;

		public SchemaTable(int position, byte[] bytes, int schemaOffset)
			: base(position, bytes)
		{
			this.schemaOffset = schemaOffset;
		}

		public int GetSchemaOffset()
		{
			int value = this.schemaOffset;
			return value;
		}

		public int ReadFieldsCount()
		{
			int offset = ReadFieldOffset(6);
			// An absent field 6 means zero fields, so BuildBatch's loop body never runs.
			int count = ((offset != 0) ? ReadVectorOffset(offset) : 0);
			return count;
		}

		public FieldEntry GetField(int index)
		{
			int offset = ReadFieldOffset(6);
			FieldEntry entry;
			bool present = !(offset == 0);
			if (!present)
			{
				entry = null;
			}
			else
			{
				// Element index sits at ReadVectorEnd + 4 × index and holds a relative offset to
				// the field's table, which ReadIndirect resolves to an absolute position.
				entry = new FieldEntry(this.schemaOffset, base.ReadIndirect(this.ReadVectorEnd(offset) + index * 4), base.data);
			}
			return entry;
		}
	}
	/// <summary>
	/// Dictionary metadata of a field. It is built by FieldEntry.ReadMetadataTable through the
	/// parameterless constructor plus Init. Field 4 is the value BatchBuilder groups dictionary
	/// columns by, and field 6 is the index type table.
	/// </summary>
	internal class LongTable : FlatTable
	{
		public long ReadLongValue()
		{
			int offset = ReadFieldOffset(4);
			// An absent field gives 0, so every dictionary field without a stored value falls into
			// the group keyed 0.
			long value = ((offset != 0) ? LittleEndianReader.WW(this.data, offset + tableOffset) : 0);
			return value;
		}

		/// <summary>
		/// This hides the base Clear. Through a LongTable reference it returns the table at field 6
		/// and leaves data intact; through a FlatTable reference the base Clear runs instead.
		/// </summary>
		public FlatTable Clear()
		{
			int offset = ReadFieldOffset(6);
			FlatTable table;
			bool present = !(offset == 0);
			if (!present)
			{
				table = null;
			}
			else
			{
				// ReadIndirect takes an absolute position, so tableOffset is added first.
				table = new FlatTable(base.ReadIndirect(offset + tableOffset), this.data);
			}
			return table;
		}

		public LongTable()
		{
		}
	}
	/// <summary>
	/// One field of the schema, or a child of another field. Its name is at 4, the nullable flag at
	/// 6, the type code at 8, the type table at 10, dictionary metadata at 12 and a vector of child
	/// fields at 14.
	/// </summary>
	internal class FieldEntry : FlatTable
	{
		/// <summary>
		/// Received from the SchemaTable and handed unchanged to every child, so a whole field tree
		/// carries the same value.
		/// </summary>
		private int fieldOffset;

		public FieldEntry(int fieldOffset, int position, byte[] bytes)
			: base(position, bytes)
		{
			this.fieldOffset = fieldOffset;
		}

		public int GetFieldOffset()
		{
			int value = fieldOffset;
			return value;
		}

		public string ReadName()
		{
			int offset = base.ReadFieldOffset(4);
			string name = ((offset != 0) ? base.ReadString(offset + base.tableOffset) : null);
			return name;
		}

		public bool ReadNullable()
		{
			int offset = base.ReadFieldOffset(6);
			// An absent field and a zero byte both read as false.
			bool nullable = offset != 0 && this.data[offset + base.tableOffset] != 0;
			return nullable;
		}

		public byte ReadTypeCode()
		{
			int offset = base.ReadFieldOffset(8);
			// An absent type code gives 0, which ArrowTypeBase.Create does not accept.
			byte code = ((offset != 0) ? this.data[offset + base.tableOffset] : ((byte)0));
			return code;
		}

		public FlatTable ReadTypeTable()
		{
			int offset = base.ReadFieldOffset(10);
			// ReadTable adds tableOffset itself, so the raw field offset is passed here.
			FlatTable table = ((offset != 0) ? base.ReadTable(offset) : null);
			return table;
		}

		public LongTable ReadMetadataTable()
		{
			int offset = base.ReadFieldOffset(12);
			LongTable table;
			LongTable result;
			bool present = !(offset == 0);
			if (!present)
			{
				result = null;
			}
			else
			{
				// LongTable has only the parameterless constructor, so Init is what loads its
				// vtable. Without it vTableLength stays 0, and every field would come back absent.
				table = new LongTable();
				table.Init(base.ReadIndirect(offset + base.tableOffset), this.data);
				result = table;
			}
			return result;
		}

		public int ReadChildCount()
		{
			int offset = base.ReadFieldOffset(14);
			int count = ((offset != 0) ? base.ReadVectorOffset(offset) : 0);
			return count;
		}

		/// <summary>
		/// This hides FlatTable.ReadVectorOffset. Through a FieldEntry reference it returns the
		/// child field at index, while the base method, reached with base., returns the element
		/// count.
		/// </summary>
		public FieldEntry ReadVectorOffset(int index)
		{
			int offset = base.ReadFieldOffset(14);
			FieldEntry child;
			bool present = !(offset == 0);
			if (!present)
			{
				child = null;
			}
			else
			{
				// Children take the parent's fieldOffset, not a value of their own.
				child = new FieldEntry(fieldOffset, base.ReadIndirect(base.ReadVectorEnd(offset) + index * 4), this.data);
			}
			return child;
		}
	}
	/// <summary>
	/// A node entry holding two values: at +0 and +4 when the inherited length value is 1,
	/// otherwise at +0 and +8. BatchBuilder steps node entries by 8 when its version is 1 and by 16
	/// otherwise.
	/// </summary>
	internal class OffsetPair : BufferHolder
	{
		public OffsetPair(int position, byte[] bytes, int version)
			: base(position, bytes, version)
		{
		}

		public long ReadStart()
		{
			long value;
			bool isWide = length != 1;
			if (!isWide)
			{
				value = LittleEndianReader.WP(base.buffer, this.offset);
			}
			else
			{
				value = LittleEndianReader.WW(base.buffer, this.offset);
			}
			return value;
		}

		public long ReadEnd()
		{
			long value;
			bool isWide = length != 1;
			if (!isWide)
			{
				value = LittleEndianReader.WP(base.buffer, this.offset + 4);
			}
			else
			{
				value = LittleEndianReader.WW(base.buffer, this.offset + 8);
			}
			return value;
		}
	}
	internal class EmptyTable : FlatTable
	{
		/// <summary>
		/// Adds nothing to FlatTable and has no data until Init is called.
		/// </summary>
		public EmptyTable()
		{
		}
	}
	/// <summary>
	/// Accessors for a table with a value cast to short at field 4, a nested table at 8 and a long
	/// at 10. Absent values read as 0 or null.
	/// </summary>
	internal class TypeTable : FlatTable
	{
		public TypeTable(int position, byte[] bytes)
			: base(position, bytes)
		{
		}

		public short ReadShort()
		{
			int offset = ReadFieldOffset(4);
			short value = ((offset != 0) ? ((short)LittleEndianReader.v(this.data, offset + tableOffset)) : ((short)0));
			return value;
		}

		public long ReadLong()
		{
			int offset = ReadFieldOffset(10);
			long value = ((offset != 0) ? LittleEndianReader.WW(this.data, offset + tableOffset) : 0);
			return value;
		}

		public FlatTable ReadNested()
		{
			int offset = ReadFieldOffset(8);
			FlatTable table = ((offset != 0) ? ReadTable(offset) : null);
			return table;
		}
	}
	/// <summary>
	/// Holds a TypeTable with an offset and size fixed at construction; no member here changes them
	/// afterwards.
	/// </summary>
	internal class TypeHolder
	{
		private int offset;

		private int size;

		private TypeTable table;

		public TypeHolder(TypeTable table, int offset, int size)
		{
			this.offset = offset;
			this.size = size;
			this.table = table;
		}

		public TypeTable GetTable()
		{
			TypeTable value = this.table;
			return value;
		}

		public int GetOffset()
		{
			int value = this.offset;
			return value;
		}

		public int GetSize()
		{
			int value = this.size;
			return value;
		}
	}
	/// <summary>
	/// Turns a schema plus this batch table into loaded ValueVectors. Field 6 of this table is the
	/// vector of node entries, and field 8 is the vector of buffer entries. LoadVector consumes one
	/// node and a type-dependent run of buffers per vector, walking fields depth-first. Entry i is
	/// therefore taken by whichever vector comes i-th in that walk.
	/// </summary>
	internal class BatchBuilder : FlatTable
	{
		private int version;

		/// <summary>
		/// Added to every buffer entry's own offset; it stays 0 until SetSize is called.
		/// </summary>
		private int bodyStart;

		private int bodySize;

		/// <summary>
		/// Holds non-dictionary fields by name; dictionary fields are kept in the two maps below
		/// instead.
		/// </summary>
		private NameMap<string, int> columnIndexes;

		private NameMap<long, ConnectionProperties> dictionaryProperties;

		/// <summary>
		/// Keyed by the dictionary value from LongTable.ReadLongValue. Each list holds every vector
		/// sharing that dictionary, and the matching properties hold those fields' names. Both maps
		/// are created on the first dictionary field only.
		/// </summary>
		private NameMap<long, ItemList<ValueVector>> dictionaryVectors;

		/// <summary>
		/// Index of the next buffer entry to hand out; each LoadVector call advances it by the
		/// layout's buffer count.
		/// </summary>
		private int bufferIndex = 0;

		/// <summary>
		/// Index of the next node entry; it advances by one per loaded vector, children included.
		/// </summary>
		private int nodeIndex = 0;

		private ItemList<ValueVector> vectors = new ItemList<ValueVector>();

		public BatchBuilder(int position, byte[] bytes, int version)
			: base(position, bytes)
		{
			this.version = version;
		}

		/// <summary>
		/// Must run before BuildBatch, since GetRecord passes bodyStart into each BufferVector.
		/// </summary>
		public void SetSize(int start, int size)
		{
			bodyStart = start;
			this.bodySize = size;
		}

		public void BuildBatch(SchemaTable schema)
		{
			// Only the name map is recreated on each call; vectors and the two counters keep what
			// earlier calls left in them.
			columnIndexes = new NameMap<string, int>();
			int fieldCount = schema.ReadFieldsCount();
			for (int index = 0; index < fieldCount; index++)
			{
				FieldEntry field = schema.GetField(index);
				// The type comes from the field's own type code before the dictionary check, and a
				// dictionary field then replaces it with an integer index type.
				ArrowTypeBase type = ArrowTypeBase.Create(field);
				LongTable dictionary = field.ReadMetadataTable();
				ValueVector vector;
				if (dictionary == null)
				{
					// Non-dictionary path: the vector and its children are built, buffers are
					// loaded into the tree, and the vector is registered by the field's name.
					vector = type.ReadChildren();
					LoadVector(field, type, vector);
					columnIndexes.X(field.ReadName(), vectors.oo());
					vectors.Add(vector);
					continue;
				}
				FlatTable indexType = dictionary.Clear();
				if (indexType == null)
				{
					// With no index type table in the metadata, the index is treated as signed
					// with width 32.
					type = IntTypeBase.FromValues(true, 32);
				}
				else
				{
					type = IntTypeBase.FromTable(indexType);
				}
				if (dictionaryVectors == null)
				{
					dictionaryVectors = new NameMap<long, ItemList<ValueVector>>();
					dictionaryProperties = new NameMap<long, ConnectionProperties>();
				}
				vector = type.ReadChildren();
				LoadVector(field, type, vector);
				ConnectionProperties properties;
				ItemList<ValueVector> group;
				// The dictionary value is read again at each use, and each read walks the same
				// vtable and gives the same result.
				if (dictionaryVectors.ContainsKey((object)dictionary.ReadLongValue()))
				{
					// Another field already uses this dictionary, so this field's name goes into
					// that dictionary's properties before its vector is appended to the group.
					properties = dictionaryProperties.X(dictionary.ReadLongValue());
					group = dictionaryVectors.X(dictionary.ReadLongValue());
					properties.h(field.ReadName(), (object)group.oo());
					group.Add(vector);
				}
				else
				{
					// This is the first field for this dictionary value, so a new group and new
					// properties are created and stored under it.
					group = new ItemList<ValueVector>();
					properties = new ConnectionProperties();
					properties.h(field.ReadName(), (object)group.oo());
					group.Add(vector);
					dictionaryProperties.X(dictionary.ReadLongValue(), properties);
					dictionaryVectors.X(dictionary.ReadLongValue(), group);
				}
			}
		}

		public int GetRowCount()
		{
			// Dictionary-encoded columns go into dictionaryVectors, not into the list read here.
			int count = vectors.oo();
			return count;
		}

		public ValueVector ReadVectorOffset(int index)
		{
			ValueVector vector = vectors.dC(index);
			return vector;
		}

		public OffsetPair GetNode(int index)
		{
			int offset = ReadFieldOffset(6);
			OffsetPair node;
			bool present = !(offset == 0);
			if (!present)
			{
				node = null;
			}
			else
			{
				// Node index sits at the vector's first element plus index × 8 for version 1, or ×
				// 16 otherwise. Example: version 2, index 3 gives start + 48.
				node = new OffsetPair(base.ReadVectorEnd(offset) + index * this.GetNodeEntrySize(), base.data, this.version);
			}
			return node;
		}

		public BufferVector GetRecord(int index)
		{
			int offset = ReadFieldOffset(8);
			// Example: in version 1, index 2 is at start + 48 with the 24-byte stride; in version
			// 3 it is at start + 32. An absent field 8 yields null, which LoadVector adds to the
			// buffer list as is.
			BufferVector record = ((offset != 0) ? new BufferVector(base.ReadVectorEnd(offset) + index * GetBufferEntrySize(), bodyStart, base.data, this.version) : null);
			return record;
		}

		private void LoadVector(FieldEntry field, ArrowTypeBase type, ValueVector vector)
		{
			ItemList<BufferVector> buffers = new ItemList<BufferVector>();
			TypeLayout layout = TypeLayout.FromType(type);
			// The node is taken before the buffers and before any child, so a parent always gets a
			// lower node index. Example: a struct with two int children uses nodes 0, 1 and 2.
			OffsetPair node = GetNode(nodeIndex);
			nodeIndex++;
			// TypeLayout decides how many consecutive buffer entries this vector owns. Example: a
			// count of 3 with bufferIndex 5 uses entries 5, 6 and 7 and moves the counter to 8.
			int bufferCount = layout.LayoutCount();
			for (int index = 0; index < bufferCount; index++)
			{
				int position = bufferIndex + index;
				buffers.Add(GetRecord(position));
			}
			bufferIndex += bufferCount;
			vector.LoadFieldBuffers(node, buffers);
			// Without a field there is no child list to follow, so recursion stops after this
			// vector's own buffers.
			if (field == null)
			{
				return;
			}
			int childCount = field.ReadChildCount();
			ItemList<ValueVector> children = vector.GetChildren();
			// The child vectors come from ReadChildren, which built them from this same child
			// field list, so index i refers to the same child in both.
			for (int index = 0; index < childCount; index++)
			{
				FieldEntry childField = field.ReadVectorOffset(index);
				ValueVector childVector = children.dC(index);
				ArrowTypeBase childType = ArrowTypeBase.Create(childField);
				LoadVector(childField, childType, childVector);
			}
		}

		private int GetBufferEntrySize()
		{
			int size;
			// Versions 1 and 2 use 24-byte buffer entries and every other version uses 16,
			// matching BufferVector's two layouts with values at +8/+16 or at +0/+8.
			bool isOtherVersion = this.version != 1 && !(this.version == 2);
			if (!isOtherVersion)
			{
				size = 24;
			}
			else
			{
				size = 16;
			}
			return size;
		}

		private int GetNodeEntrySize()
		{
			int size;
			// Only version 1 uses 8-byte node entries; every other version uses 16.
			bool isOtherVersion = !(this.version == 1);
			if (!isOtherVersion)
			{
				size = 8;
			}
			else
			{
				size = 16;
			}
			return size;
		}
	}
	internal class NullTable : FlatTable
	{
		public NullTable()
		{
		}
	}
	/// <summary>
	/// Base for the type readers. Each subclass builds an empty ValueVector for its field and maps
	/// a schema version to a type code. Create picks the subclass from the field's type code byte
	/// and throws for codes outside 1 to 21.
	/// </summary>
	internal abstract class ArrowTypeBase
	{
		protected internal FieldEntry field;

		/// <summary>
		/// The field's type table, read once in the constructor. It stays null for a null entry, so
		/// subclasses that read it need a field.
		/// </summary>
		protected internal FlatTable table;

		public abstract ValueVector CreateArrowType();

		protected internal abstract int GetTypeCode(int version);

		protected internal ArrowTypeBase(FieldEntry entry)
		{
			field = entry;
			bool missing = entry == null;
			if (!missing)
			{
				table = field.ReadTypeTable();
			}
		}

		/// <summary>
		/// Attaches the child field list only when the field has at least one child; a null field
		/// or zero children leaves SetChildren uncalled.
		/// </summary>
		protected internal ValueVector ReadChildren()
		{
			ValueVector vector = this.CreateArrowType();
			if (field != null)
			{
				int childCount = field.ReadChildCount();
				if (childCount > 0)
				{
					ItemList<FieldEntry> children = new ItemList<FieldEntry>();
					for (int index = 0; index < childCount; index++)
					{
						children.Add(field.ReadVectorOffset(index));
					}
					vector.SetChildren(children);
				}
			}
			return vector;
		}

		public static ArrowTypeBase Create(FieldEntry entry)
		{
			// Example: a field with no type code reads 0, falls to the default branch and throws
			// NotImplementedException with "Unsupported ARROW TYPE: 0".
			byte typeCode = entry.ReadTypeCode();
			switch (typeCode)
			{
			case 1:
				return new NullTypeBase(entry);
			case 2:
				return new IntTypeBase(entry);
			case 3:
				return new FloatingPointTypeBase(entry);
			case 4:
				return new BinaryTypeBase(entry);
			case 5:
				return new ListType(entry);
			case 6:
				return new BoolTypeBase(entry);
			case 7:
				return new DecimalTypeBase(entry);
			case 8:
				return new DateTypeBase(entry);
			case 9:
				return new TimeType(entry);
			case 10:
				return new TimestampType(entry);
			case 11:
				return new IntervalTypeBase(entry);
			case 12:
				return new MapTypeBase(entry);
			case 13:
				return new StructTypeBase(entry);
			case 14:
				return new UnionType(entry);
			case 15:
				return new FixedSizeBinaryTypeBase(entry);
			case 16:
				return new FixedSizeListTypeBase(entry);
			case 17:
				return new TimestampTypeBase(entry);
			case 18:
				return new DurationTypeBase(entry);
			case 19:
				return new LargeBinaryTypeBase(entry);
			case 20:
				return new LargeUtf8TypeBase(entry);
			case 21:
				return new LargeListTypeBase(entry);
			default:
				throw new global::System.NotImplementedException("Unsupported ARROW TYPE: " + typeCode);
			}
		}
	}
	internal class BinaryTypeBase : ArrowTypeBase
	{
		public BinaryTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new VariableBinaryVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			// Each version gets its own code, so callers must pass the batch's real schema
			// version; unknown versions throw BigQueryException.
			int value = version;
			switch (value)
			{
			case 1:
				code = 18;
				break;
			case 2:
				code = 22;
				break;
			case 3:
				code = 23;
				break;
			case 4:
				code = 25;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class BoolTypeBase : ArrowTypeBase
	{
		public BoolTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new BitVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			// Versions 3 and 4 share one code, while 1 and 2 each have their own.
			switch (version)
			{
			case 1:
				code = 16;
				break;
			case 2:
				code = 20;
				break;
			case 3:
			case 4:
				code = 21;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class DateTypeBase : ArrowTypeBase
	{
		public DateTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public virtual short ReadDateUnit()
		{
			int offset = table.ReadFieldOffset(4);
			// An absent unit defaults to 1, not 0, which sends GetTypeCode to the millisecond
			// branch.
			short unit = ((offset != 0) ? ((short)LittleEndianReader.v(table.data, offset + table.tableOffset)) : ((short)1));
			return unit;
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new DateVector(base.field, ReadDateUnit());
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			// Example: an absent unit with version 2 goes to GetMillisecondCode and gives 7. Unit
			// 0 gives 6 in every version, and unit 2 throws ArgumentException.
			short unit = ReadDateUnit();
			int code;
			short value = unit;
			switch (value)
			{
			case 0:
				code = GetDayCode(version);
				break;
			case 1:
				code = GetMillisecondCode(version);
				break;
			default:
				throw new global::System.ArgumentException("Illegal date unit  " + unit);
			}
			return code;
		}

		protected internal int GetDayCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
			case 2:
			case 3:
			case 4:
				code = 6;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		private int GetMillisecondCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = 6;
				break;
			case 2:
			case 3:
			case 4:
				code = 7;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class DecimalTypeBase : ArrowTypeBase
	{
		/// <summary>
		/// The same table the base constructor stored in the inherited table field, read a second
		/// time from the entry.
		/// </summary>
		private FlatTable decimalTable;

		public DecimalTypeBase(FieldEntry entry)
			: base(entry)
		{
			// This dereferences entry directly, so a null entry throws here.
			decimalTable = entry.ReadTypeTable();
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector;
			// The stored bit width is used only when the field carries the schema value 4 passed
			// down from SchemaTable; otherwise 128 is fixed. Example: with schema value 3, a
			// stored width of 256 still gives 128.
			bool isOtherVersion = !(base.field.GetFieldOffset() == 4);
			if (!isOtherVersion)
			{
				vector = new DecimalVector(base.field, ReadPrecision(), ReadScale(), ReadBitWidth());
			}
			else
			{
				vector = new DecimalVector(base.field, ReadPrecision(), ReadScale(), 128);
			}
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = 19;
				break;
			case 2:
				code = 23;
				break;
			case 3:
				code = 24;
				break;
			case 4:
				code = 26;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		public int ReadPrecision()
		{
			int offset = decimalTable.ReadFieldOffset(4);
			int precision = ((offset != 0) ? LittleEndianReader.WP(decimalTable.data, offset + decimalTable.tableOffset) : 0);
			return precision;
		}

		public int ReadScale()
		{
			int offset = decimalTable.ReadFieldOffset(6);
			int scale = ((offset != 0) ? LittleEndianReader.WP(decimalTable.data, offset + decimalTable.tableOffset) : 0);
			return scale;
		}

		public int ReadBitWidth()
		{
			int offset = decimalTable.ReadFieldOffset(8);
			// An absent width defaults to 128, while absent precision and scale default to 0.
			int width = ((offset != 0) ? LittleEndianReader.WP(decimalTable.data, offset + decimalTable.tableOffset) : 128);
			return width;
		}
	}
	internal class FloatingPointTypeBase : ArrowTypeBase
	{
		protected internal FlatTable floatTable;

		public FloatingPointTypeBase(FieldEntry entry)
			: base(entry)
		{
			// A null entry, used by the fixed-precision subclasses, leaves floatTable null. Those
			// subclasses override ReadPrecisionCode, so floatTable is never read.
			bool missing = entry == null;
			if (!missing)
			{
				floatTable = entry.ReadTypeTable();
			}
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new FloatVector(base.field, ReadPrecisionCode());
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			// Example: precision 2 with version 3 gives 20. An absent precision reads 0 and throws
			// ArgumentException, reading the precision a second time for the message.
			switch (ReadPrecisionCode())
			{
			case 1:
				code = GetSingleCode(version);
				break;
			case 2:
				code = GetDoubleCode(version);
				break;
			default:
				throw new global::System.ArgumentException("Illegal floating point precision  " + ReadPrecisionCode());
			}
			return code;
		}

		public virtual short ReadPrecisionCode()
		{
			int offset = floatTable.ReadFieldOffset(4);
			short precision = ((offset != 0) ? ((short)LittleEndianReader.v(floatTable.data, offset + floatTable.tableOffset)) : ((short)0));
			return precision;
		}

		protected internal int GetSingleCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = 14;
				break;
			case 2:
				code = 18;
				break;
			case 3:
			case 4:
				code = 19;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		protected internal int GetDoubleCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = 15;
				break;
			case 2:
				code = 19;
				break;
			case 3:
			case 4:
				code = 20;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	/// <summary>
	/// Variant with no field whose precision code is always 2 and whose type code comes from
	/// GetDoubleCode, so it never touches a table.
	/// </summary>
	internal class HalfFloatType : FloatingPointTypeBase
	{
		public HalfFloatType()
			: base(null)
		{
		}

		public override ValueVector CreateArrowType()
		{
			// The vector is built with a null field, since this type has none.
			ValueVector vector = new FloatVector(null, ReadPrecisionCode());
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code = GetDoubleCode(version);
			return code;
		}

		public override short ReadPrecisionCode()
		{
			short precision = 2;
			return precision;
		}
	}
	internal class DurationTypeBase : ArrowTypeBase
	{
		/// <summary>
		/// Builds a TimestampVector. Only versions 3 and 4 have a code, and 1 and 2 throw with a
		/// message naming the type.
		/// </summary>
		public DurationTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new TimestampVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
			case 2:
				throw new BigQueryException("Arrow", "Unsupported type 'DURATION' for metadata version " + version + ".");
			case 3:
			case 4:
				code = 17;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class FixedSizeBinaryTypeBase : ArrowTypeBase
	{
		public FixedSizeBinaryTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public int ReadByteWidth()
		{
			int offset = table.ReadFieldOffset(4);
			// An absent width reads 0.
			int width = ((offset != 0) ? LittleEndianReader.WP(table.data, offset + table.tableOffset) : 0);
			return width;
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new FixedBinaryVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			// Versions 1 and 2 throw a message naming the type, while unknown versions get the
			// generic schema-version message.
			switch (value)
			{
			case 1:
			case 2:
				throw new BigQueryException("Arrow", "Unsupported type 'FIXEDSIZEBINARY' for metadata version " + version + ".");
			case 3:
				code = 25;
				break;
			case 4:
				code = 27;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class FixedSizeListTypeBase : ArrowTypeBase
	{
		public FixedSizeListTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public int ReadListSize()
		{
			int offset = table.ReadFieldOffset(4);
			int size = ((offset != 0) ? LittleEndianReader.WP(table.data, offset + table.tableOffset) : 0);
			return size;
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new FixedSizeListVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			// Unlike FixedSizeBinary, this type also has a code in version 2.
			switch (value)
			{
			case 1:
				throw new BigQueryException("Arrow", "Unsupported type 'FIXEDSIZELIST' for metadata version " + version + ".");
			case 2:
				code = 29;
				break;
			case 3:
				code = 31;
				break;
			case 4:
				code = 34;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	/// <summary>
	/// Counterpart of HalfFloatType, with precision code 1 and GetSingleCode. Example: version 2
	/// gives 18.
	/// </summary>
	internal class SinglePrecisionType : FloatingPointTypeBase
	{
		public SinglePrecisionType()
			: base(null)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new FloatVector(null, ReadPrecisionCode());
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code = GetSingleCode(version);
			return code;
		}

		public override short ReadPrecisionCode()
		{
			short precision = 1;
			return precision;
		}
	}
	/// <summary>
	/// Reads width and signedness either from a type table or from values given to FromValues, and
	/// useValues picks the source in both readers.
	/// </summary>
	internal class IntTypeBase : ArrowTypeBase
	{
		private bool useValues;

		private int bitWidth;

		private bool isSigned;

		public IntTypeBase(FieldEntry entry)
			: base(entry)
		{
			// Reassigns the table the base constructor already read, and a null entry throws here.
			table = entry.ReadTypeTable();
		}

		/// <summary>
		/// Used by the two factories; it leaves field and table null until FromTable sets the
		/// table.
		/// </summary>
		private IntTypeBase()
			: base(null)
		{
		}

		/// <summary>
		/// Values-only instance that reads nothing from the byte array. BatchBuilder uses
		/// FromValues(true, 32) when a dictionary has no index type.
		/// </summary>
		public static IntTypeBase FromValues(bool signed, int width)
		{
			IntTypeBase type = new IntTypeBase();
			type.useValues = true;
			type.isSigned = signed;
			type.bitWidth = width;
			IntTypeBase result = type;
			return result;
		}

		public static IntTypeBase FromTable(FlatTable typeTable)
		{
			IntTypeBase type = new IntTypeBase();
			// The table comes from the dictionary metadata, not from a field, so field stays null
			// and ReadChildren attaches no children.
			type.table = typeTable;
			IntTypeBase result = type;
			return result;
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector;
			// Signed types get IntVector and unsigned types get UIntVector, both with the resolved
			// width.
			bool unsigned = !ReadSigned();
			if (!unsigned)
			{
				vector = new IntVector(base.field, ReadBitWidth());
			}
			else
			{
				vector = new UIntVector(base.field, ReadBitWidth());
			}
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int width = ReadBitWidth();
			bool signed = ReadSigned();
			int code;
			int value = width;
			// Widths other than 8, 16, 32 and 64 throw, and an absent width reads 0 and lands
			// there. Example: width 16, unsigned, version 3 gives 27; signed gives 3 in every
			// version.
			switch (value)
			{
			case 8:
				code = GetInt8Code(version, signed);
				break;
			case 16:
				code = GetInt16Code(version, signed);
				break;
			case 32:
				code = GetInt32Code(version, signed);
				break;
			case 64:
				code = GetInt64Code(version, signed);
				break;
			default:
				throw new global::System.ArgumentException("Unsupported INT bit width: " + width);
			}
			return code;
		}

		public int ReadBitWidth()
		{
			int offset;
			int width;
			bool fromTable = !useValues;
			if (!fromTable)
			{
				width = bitWidth;
			}
			else
			{
				offset = table.ReadFieldOffset(4);
				// An absent width in the table reads as 0.
				width = ((offset != 0) ? LittleEndianReader.WP(table.data, offset + table.tableOffset) : 0);
			}
			return width;
		}

		public bool ReadSigned()
		{
			int offset;
			bool signed;
			bool fromTable = !useValues;
			if (!fromTable)
			{
				signed = isSigned;
			}
			else
			{
				offset = table.ReadFieldOffset(6);
				// An absent flag or a zero byte means unsigned.
				signed = offset != 0 && table.data[offset + table.tableOffset] != 0;
			}
			return signed;
		}

		private int GetInt8Code(int version, bool signed)
		{
			int code;
			int value = version;
			switch (value)
			{
			// Signed values map to the same code in all four versions, and only the unsigned codes
			// change with the version.
			case 1:
				code = ((!signed) ? 20 : 2);
				break;
			case 2:
				code = ((!signed) ? 24 : 2);
				break;
			case 3:
				code = ((!signed) ? 26 : 2);
				break;
			case 4:
				code = ((!signed) ? 28 : 2);
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		private int GetInt16Code(int version, bool signed)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = ((!signed) ? 21 : 3);
				break;
			case 2:
				code = ((!signed) ? 25 : 3);
				break;
			case 3:
				code = ((!signed) ? 27 : 3);
				break;
			case 4:
				code = ((!signed) ? 29 : 3);
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		private int GetInt32Code(int version, bool signed)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = ((!signed) ? 22 : 4);
				break;
			case 2:
				code = ((!signed) ? 26 : 4);
				break;
			case 3:
				code = ((!signed) ? 28 : 4);
				break;
			case 4:
				code = ((!signed) ? 30 : 4);
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		private int GetInt64Code(int version, bool signed)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = ((!signed) ? 23 : 5);
				break;
			case 2:
				code = ((!signed) ? 27 : 5);
				break;
			case 3:
				code = ((!signed) ? 29 : 5);
				break;
			case 4:
				code = ((!signed) ? 31 : 5);
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class IntervalTypeBase : ArrowTypeBase
	{
		public IntervalTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new IntervalVector(base.field, ReadIntervalUnit());
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			// An absent unit reads 0 and takes the year-month branch. Example: unit 1 with version
			// 3 gives 16, and unit 2 works only in version 4.
			switch (ReadIntervalUnit())
			{
			case 0:
				code = GetYearMonthCode(version);
				break;
			case 1:
				code = GetDayTimeCode(version);
				break;
			case 2:
				code = GetMonthDayNanoCode(version);
				break;
			default:
				throw new global::System.ArgumentException("Unsupported INTERVAL UNIT: " + ReadIntervalUnit());
			}
			return code;
		}

		public short ReadIntervalUnit()
		{
			int offset = table.ReadFieldOffset(4);
			short unit = ((offset != 0) ? ((short)LittleEndianReader.v(table.data, offset + table.tableOffset)) : ((short)0));
			return unit;
		}

		private int GetYearMonthCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = 13;
				break;
			case 2:
				code = 17;
				break;
			case 3:
			case 4:
				code = 18;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		private int GetDayTimeCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = 12;
				break;
			case 2:
			case 3:
			case 4:
				code = 16;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}

		private int GetMonthDayNanoCode(int version)
		{
			int code;
			int value = version;
			// Only version 4 has this unit; any other version throws.
			if (value != 4)
			{
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			code = 42;
			return code;
		}
	}
	internal class LargeBinaryTypeBase : ArrowTypeBase
	{
		/// <summary>
		/// Reached for type code 19 and builds a FixedSizeBinaryVector.
		/// </summary>
		public LargeBinaryTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new FixedSizeBinaryVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			// Only metadata version 4 has a code; other versions throw BigQueryException naming
			// the type.
			bool unsupported = !(version == 4);
			if (!unsupported)
			{
				code = 24;
			}
			else
			{
				throw new BigQueryException("Arrow", "Unsupported type 'LARGEBINARY' for metadata version " + version + ".");
			}
			return code;
		}
	}
	internal class LargeListTypeBase : ArrowTypeBase
	{
		public LargeListTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new LargeListVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			// Only metadata version 4 has a code for this list type; earlier versions throw.
			bool unsupported = !(version == 4);
			if (!unsupported)
			{
				code = 33;
			}
			else
			{
				throw new BigQueryException("Arrow", "Unsupported type 'LARGELIST' for metadata version " + version + ".");
			}
			return code;
		}
	}
	internal class LargeUtf8TypeBase : ArrowTypeBase
	{
		public LargeUtf8TypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new LargeVariableBinaryVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			// Only metadata version 4 has a code; earlier versions throw with a message naming the
			// type.
			bool unsupported = !(version == 4);
			if (!unsupported)
			{
				code = 23;
			}
			else
			{
				throw new BigQueryException("Arrow", "Unsupported type 'LARGEUTF8' for metadata version " + version + ".");
			}
			return code;
		}
	}
	internal class MapTypeBase : ArrowTypeBase
	{
		/// <summary>
		/// Builds a RepeatedVector, and every version from 1 to 4 has a code.
		/// </summary>
		public MapTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new RepeatedVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			case 1:
				code = 24;
				break;
			case 2:
				code = 28;
				break;
			case 3:
				code = 30;
				break;
			case 4:
				code = 32;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class TimestampTypeBase : ArrowTypeBase
	{
		/// <summary>
		/// Reached for type code 17 and builds a MapVector.
		/// </summary>
		public TimestampTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new MapVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			// Versions 1 and 2 share code 1, while 3 and 4 each have their own.
			case 1:
			case 2:
				code = 1;
				break;
			case 3:
				code = 33;
				break;
			case 4:
				code = 37;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class NullTypeBase : ArrowTypeBase
	{
		public NullTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new NullVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			// The only reader that also accepts version 0, and every accepted version gives code
			// 0.
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
				code = 0;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
	internal class StructTypeBase : ArrowTypeBase
	{
		/// <summary>
		/// Builds a StructVector whose children come from ReadChildren.
		/// </summary>
		public StructTypeBase(FieldEntry entry)
			: base(entry)
		{
		}

		public override ValueVector CreateArrowType()
		{
			ValueVector vector = new StructVector(base.field);
			return vector;
		}

		protected internal override int GetTypeCode(int version)
		{
			int code;
			int value = version;
			switch (value)
			{
			// Versions 1 and 2 throw a message naming the type, and 3 and 4 share one code.
			case 1:
			case 2:
				throw new BigQueryException("Arrow", "Unsupported type 'STRUCT' for metadata version " + version + ".");
			case 3:
			case 4:
				code = 1;
				break;
			default:
				throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
			}
			return code;
		}
	}
}
