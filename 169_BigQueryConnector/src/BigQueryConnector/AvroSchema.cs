/*
 * Turns buffers of columnar data into per-row .NET objects through a tree of vector classes, and
 * parses Avro primitive type names together with their logical types. A container is wired up in
 * three steps. SetChildren builds its child vectors from FieldEntry descriptions through
 * ArrowTypeBase.Create(...).ReadChildren(). LoadFieldBuffers then gives each buffer a role by its
 * position in the list, after which GetObject reads offsets or type ids to pick child rows or byte
 * ranges. ClearBuffers releases buffers and recurses into children. AvroSchema.Parse returns
 * shared primitive schema instances, or a new one when a JSON object carries a logicalType.
 */
namespace BigQueryConnector {
//////////////////////////////////////////////////////////////////////////
// abstract base class
//
//                                                  Dec 15, 2009 - Initial version
//

	/// <summary>
	///   this is the base class for all array vectors which are containers
	///   for primitive types.
	/// </summary>
	internal abstract class PrimitiveVectorBase : ValueVector {
	///    
	///     <summary>
	///       actual vector data
	///     </summary>
		protected internal BufferVector DataBuffer;

	///    
	///     <summary>
	///       offsets into the data buffer
	///     </summary>
		protected internal BufferVector OffsetBuffer;

		public PrimitiveVectorBase(FieldEntry b) : base(b) {}

		/// <summary>
		/// Rejects any child list. The call passes only when uri.oo() is zero or less, and it
		/// stores nothing either way.
		/// </summary>
		public override void SetChildren(ItemList<FieldEntry> uri) {
			bool flag = uri.oo() <= 0;
			if (!flag) {
				throw new System.ArgumentException("primitive type vector can not have children");
			}
		}

		/// <summary>
		/// Returns null rather than an empty list, so code walking the vector tree must test for
		/// null before iterating the children of a primitive vector.
		/// </summary>
		public override ItemList<ValueVector> GetChildren() {
			ItemList<ValueVector> children = null;
			return children;
		}

		/// <summary>
		/// The base call runs before the count check, so it receives the list even when this method
		/// then throws. A list whose oo() is not 3 is rejected, with that value in the message.
		/// </summary>
		public override void LoadFieldBuffers(OffsetPair fieldNode, ItemList<BufferVector> ownedBuffers) {
			base.LoadFieldBuffers(fieldNode, ownedBuffers);
			bool flag = ownedBuffers.oo() == 3;
			if (!flag) {

				throw new System.ArgumentException("Illegal buffer count, expected " + 3 + ", got: " + ownedBuffers.oo());
			}
			// Positions are fixed: validity first, then OffsetBuffer, then DataBuffer. The
			// subclasses' GetObject and TryGetBytes read these two fields, so reordering here
			// changes what rows decode to.
			ValidityBuffer = ownedBuffers.dC(0);
			OffsetBuffer = ownedBuffers.dC(1);
			DataBuffer = ownedBuffers.dC(2);
		}
	}

//////////////////////////////////////////////////////////////////////////
// variable width vectors
//
//                                                      Dec 15, 2009
	/// <summary>
	///   this vector class will hold multiple records of var length data.
	///   Data is represented as a byte sequence
	/// </summary>
	internal sealed class VariableBinaryVector2 : VariableBinaryVector {
		public VariableBinaryVector2(FieldEntry b) : base(b) { }

	///    
	///     <summary>
	///       returns the value at a specific location decoded into a string
	///     </summary>
		public override object GetObject(int i) {
			// A row's bytes are located by two consecutive 32-bit values read from DataBuffer at i
			// and i + 1. The array, start and length are then taken from OffsetBuffer's backing
			// array, shifted by that buffer's start, and passed to StringUtils.e with
			// StringUtils.aus. A null row returns null without reading either buffer.
			int block;
			object val;
			bool isNull = IsNull(i);
			if (isNull){
				val = null;
			}else{
				// length
				block = DataBuffer.ReadInt32(i);
				// The length is the difference of neighbouring values. For 4 at i and 9 at i + 1,
				// the row spans 5 bytes starting at 4 plus OffsetBuffer.GetStart().
				int len = DataBuffer.ReadInt32(i + 1) - block;

				val = StringUtils.e(OffsetBuffer.buffer, block + OffsetBuffer.GetStart(), len, StringUtils.aus);
			}
			return val;
		}

		/// <summary>
		/// Always reports true, whatever the row data.
		/// </summary>
		public override bool IsNullable() {
			bool supportsDataReference = true;
			return supportsDataReference;
		}

		/// <summary>
		/// Gives the same byte range as GetObject without building a string. A null row returns
		/// true with every output cleared, and any exception during the reads returns false with
		/// the same cleared outputs, so callers tell the two apart only by the return value.
		/// </summary>
		public override bool TryGetBytes(int i, out byte[] bytes, out int start, out int length, out System.Text.Encoding charset) {
			try {
				bool isNull = IsNull(i);
				if (isNull){
					bytes = null;
					start = 0;
					length = 0;
					charset = null;
					return true;
				}
				int block = DataBuffer.ReadInt32(i);

				// The backing array itself is handed out by reference. Callers must use start and
				// length to find the row, and writing into the array would change the buffer's
				// contents.
				bytes = OffsetBuffer.buffer;
				start = OffsetBuffer.GetStart() + block;
				length = DataBuffer.ReadInt32(i + 1) - block;
				charset = StringUtils.aus;
				return true;
			} catch (System.Exception) {
				bytes = null;
				start = 0;
				length = 0;
				charset = null;
				return false;
			}
		}
	}

//////////////////////////////////////////////////////////////////////////
// variable width (long)
//
//                                                      Dec 15, 2009
	/// <summary>
	///   this vector class will hold multiple records of var length data.
	///   Data is represented as a byte sequence
	/// </summary>
	internal sealed class LargeVariableBinaryVector : PrimitiveVectorBase {
		public LargeVariableBinaryVector(FieldEntry b) : base(b) { }

	///    
	///     <summary>
	///       returns the value at a specific location decoded into a string
	///     </summary>
		public override object GetObject(int i) {
			// Offsets here are 64-bit values read from OffsetBuffer at i and i + 1, and the bytes
			// come from DataBuffer. With offsets 100 and 130, the row is 30 bytes starting at
			// DataBuffer.GetStart() + 100. Both the length and the start are narrowed to int, so
			// each must fit in an int for the row to read correctly.
			long block;
			int len;
			object val;
			bool isNull = IsNull(i);
			if (isNull){
				val = null;
			}else{	
				block = OffsetBuffer.ReadInt64(i);
				len = (int)(OffsetBuffer.ReadInt64(i + 1) - block);

				val = StringUtils.e(DataBuffer.buffer, (int)(block + DataBuffer.GetStart()), len, StringUtils.aus);
			}
			return val;
		}

		/// <summary>
		/// Always reports true, as in VariableBinaryVector2.
		/// </summary>
		public override bool IsNullable() {
			bool supportsDataReference = true;
			return supportsDataReference;
		}

		/// <summary>
		/// Offsets are read as 64-bit values, as GetObject does.
		/// </summary>
		public override bool TryGetBytes(int i, out byte[] bytes, out int start, out int length, out System.Text.Encoding charset) {
			try {
				bool isNull = IsNull(i);
				if (isNull){
					bytes = null;
					start = 0;
					length = 0;
					charset = null;
					return true;
				}
				long block = OffsetBuffer.ReadInt64(i);

				// Returns DataBuffer's backing array by reference with the same start and length
				// GetObject uses. A null row returns true with cleared outputs, and a failed read
				// returns false.
				bytes = DataBuffer.buffer;
				start = (int)(DataBuffer.GetStart() + block);
				length = (int)(OffsetBuffer.ReadInt64(i + 1) - block);
				charset = StringUtils.aus;
				return true;
			} catch (System.Exception) {
				bytes = null;
				start = 0;
				length = 0;
				charset = null;
				return false;
			}
		}
	}

//////////////////////////////////////////////////////////////////////////
// fixed size binary
//
//                                                      Dec 15, 2009
	/// <summary>
	///   this vector has multiple records of binary values
	/// </summary>
	internal sealed class FixedSizeBinaryVector : PrimitiveVectorBase {
		public FixedSizeBinaryVector(FieldEntry b) : base(b) { }

	///    
	///     <summary>
	///       returns the bytes at a given index copied into a new array
	///     </summary>
		public override object GetObject(int i) {
			// A row reads as null when it is marked null or when OffsetBuffer.ReadCapacity() is 0.
			// Otherwise the 64-bit values at i and i + 1 give its position and length: 16 and 32
			// yield 16 bytes read from DataBuffer through ReadBytes at position 16.
			long block;
			int len;
			object val;
			bool isEmpty = IsNull(i) || OffsetBuffer.ReadCapacity() == 0;
			if (isEmpty){
				val = null;
			}else{
				block = OffsetBuffer.ReadInt64(i);
				len = (int)(OffsetBuffer.ReadInt64(i + 1) - block);

				val = DataBuffer.ReadBytes((int)block, len);
			}

			return val;
		}
	}

//////////////////////////////////////////////////////////////////////////
// abstract base array vector
//
//                                                 Dec 15, 2009
	/// <summary>
	///   this vector represents an array of some other vector
	///   internally, it contains data, inner vector, plus offsets
	/// </summary>
	internal class RepeatedVector : ValueVector {
	///    
	///     <summary>
	///       offsets into child vector
	///     </summary>
		protected internal BufferVector Offsets;

	///    
	///     <summary>
	///       inner vectors
	///     </summary>
		protected internal ValueVector Child;

		public RepeatedVector(FieldEntry b) : base(b) { }

		/// <summary>
		/// Accepts a description only when uri.oo() is 1. The child vector is built from it and
		/// replaces any earlier Child, and the exception message embeds uri through its string
		/// conversion.
		/// </summary>
		public override void SetChildren(ItemList<FieldEntry> uri) {
			bool flag = uri.oo() == 1;
			if (!flag) {
				throw new System.ArgumentException("RepeatedVector have only one child. Found: " + uri);
			}
			FieldEntry field = uri.dC(0);
			this.Child = ArrowTypeBase.Create(field).ReadChildren();

		}

		/// <summary>
		/// Builds a new one-element list on each call, so changing the returned list does not
		/// change which vector is stored in Child.
		/// </summary>
		public override ItemList<ValueVector> GetChildren() {
			ItemList<ValueVector> list = new ItemList<ValueVector>();
			list.Add(Child);
			ItemList<ValueVector> children = list;
			return children;
		}

		/// <summary>
		/// Expects two buffers, validity then offsets, and no data buffer, because the element
		/// values are read from Child.
		/// </summary>
		public override void LoadFieldBuffers(OffsetPair fieldNode, ItemList<BufferVector> ownedBuffers) {
			base.LoadFieldBuffers(fieldNode, ownedBuffers);
			bool flag = ownedBuffers.oo() == 2;
			if (!flag) {
				throw new System.ArgumentException("Illegal buffer count, expected " + 2 + ", got: " + ownedBuffers.oo());
			}
			ValidityBuffer = ownedBuffers.dC(0);
			this.Offsets = ownedBuffers.dC(1);
		}

		public override object GetObject(int i) {
			int self;
			int next;
			ItemList<object> list;
			int i2;
			object val;
			// Null is returned only for a null row or when Offsets has zero capacity. Equal
			// neighbouring offsets give an empty list, not null.
			bool isEmpty = IsNull(i) || this.Offsets.ReadCapacity()==0;
			if (isEmpty){
				val = null;
			}else{
				// The 32-bit offsets at i and i + 1 bound a half-open range of child rows, so
				// offsets 3 and 6 give child rows 3, 4 and 5.
				self = this.Offsets.ReadInt32(i);
				next = this.Offsets.ReadInt32(i + 1);
				list = new ItemList<object>();
				for (i2 = self; i2 < next; i2++) {
					list.Add(Child.GetObject(i2));
				}
				val = list;
			}
			return val;
		}

		/// <summary>
		/// Releases the offsets and then recurses into Child. Both fields must have been set,
		/// because a null in either makes this throw.
		/// </summary>
		public override void ClearBuffers() {
			Offsets.Release();
			Child.ClearBuffers();
		}
	}

//////////////////////////////////////////////////////////////////////////
// repeated map vector
//
//                                                      Jan 18, 2010
	/// <summary>
	///   this vector represents a map vector the combines MinorRepeatedVector and IStructVector
	///   It contains one child "map" which is a structure of "key" and "value".
	/// </summary>
	internal sealed class MapVector : RepeatedVector {
		public MapVector(FieldEntry b) : base(b) { }

	    
		/// <summary>
		/// Checks the layout in order. First there must be one child entry. That entry must then
		/// have type code 13 or be non-nullable, and it must report two children. Finally the entry
		/// from ReadVectorOffset(0), taken as the key, must be non-nullable. Each failed check
		/// throws ArgumentException before Child is assigned.
		/// </summary>
		public override void SetChildren(ItemList<FieldEntry> uri) {
			FieldEntry data;
			bool flag = uri.oo() == 1;
			if (!flag) {
				throw new System.ArgumentException("RepeatedVector have only one child. Found: " + uri);
			}
			data = uri.dC(0);
			flag = data.ReadTypeCode() == 13 || !data.ReadNullable();
			if (!flag) {
				throw new System.ArgumentException("Map data should be a non-nullable struct type.");
			}
			flag = data.ReadChildCount() == 2;
			if (!flag) {
				throw new System.ArgumentException("Map data should be a struct with 2 children. Found: "+data.ReadChildCount());
			}
			FieldEntry key = data.ReadVectorOffset(0);
			flag = !key.ReadNullable();
			if (!flag) {
				throw new System.ArgumentException("Map data key type should be a non-nullable");
			}
			// Child is built from the struct entry itself, not from the key or value entries, so
			// key and value are reached by field name through Child.
			this.Child = ArrowTypeBase.Create(data).ReadChildren();
		}

		public override ItemList<ValueVector> GetChildren() {
			ItemList<ValueVector> list = new ItemList<ValueVector>();
			list.Add(Child);
			ItemList<ValueVector> children = list;
			return children;
		}

		/// <summary>
		/// The named getters forward index and fieldName unchanged to Child, so index is a row of
		/// Child, not a map row. Going from a map row to its entries uses the inherited
		/// GetObject(int) and Offsets.
		/// </summary>
		public override object GetObject(int index, string fieldName) {
			object val = Child.GetObject(index, fieldName);
			return val;
		}

		public override sbyte GetSByte(int index, string fieldName) {
			sbyte val = Child.GetSByte(index, fieldName);
			return val;
		}

		public override short GetInt16(int index, string fieldName) {
			short val = Child.GetInt16(index, fieldName);
			return val;
		}

		public override int GetInt32(int index, string fieldName) {
			int val = Child.GetInt32(index, fieldName);
			return val;
		}

		public override long GetInt64(int index, string fieldName) {
			long val = Child.GetInt64(index, fieldName);
			return val;
		}

		public override float GetSingle(int index, string fieldName) {
			float val = Child.GetSingle(index, fieldName);
			return val;
		}

		public override double GetDouble(int index, string fieldName) {
			double val = Child.GetDouble(index, fieldName);
			return val;
		}
	}

//////////////////////////////////////////////////////////////////////////
// repeated list vector
//
//                                                      Jan 18, 2010
	/// <summary>
	///   this vector represents a list vector with 64-bit offsets
	///   into its single child vector.
	/// </summary>
	internal sealed class LargeListVector : RepeatedVector {
		public LargeListVector(FieldEntry b) : base(b) { }

		public override object GetObject(int index) {
			long start;
			long end;
			ItemList<object> list;
			long position;
			object val;
			bool isEmpty = IsNull(index) || this.Offsets.ReadCapacity()==0;
			if (isEmpty){
				val = null;
			}else{
				// Works like RepeatedVector.GetObject but with 64-bit offsets. Offsets 10 and 12
				// give child rows 10 and 11, each narrowed to int before it is passed to Child.
				start = this.Offsets.ReadInt64(index);

				end = this.Offsets.ReadInt64(index + 1);

				list = new ItemList<object>();
				for (position = start; position < end; position++) {
					list.Add(Child.GetObject((int)position));
				}
				val = list;
			}
			return val;
		}
	}

//////////////////////////////////////////////////////////////////////////
// union vector
//
//					Decmber 15, 2009
	/// <summary>
	///   this is a vector of unions.
	///   vector of this type have three child will that will be accessible to the user
	///   "types" - a vector of i32 - one for each union entry
	///   "values" - one vector per type
	///   "offsets" - gives the index of the union element in the value array.
	/// </summary>
	internal sealed class UnionVector : ValueVector {
	///     <summary>
	///       how vector is represented
	///     </summary>
		private int mode;

	///    
	///     <summary>
	///       type id of each entry
	///     </summary>
		private BufferVector typeBuffer;

	///    
	///     <summary>
	///       offset of each entry in its value vector
	///     </summary>
		private BufferVector offsetBuffer;

	///    
	///     <summary>
	///       array of indivudal value vectors list index is translated into type-id
	///       by type_id_to_vector_
	///    </summary>
		private ItemList<ValueVector> vectors = new ItemList<ValueVector>();

	///    
	///     <summary>
	///       maps the type_id of child vector into position in values_ array
	///     </summary>
		private StringMap<int, int> typeIdToIndex = new StringMap<int, int>();

		/// <summary>
		/// mode comes from the field's GetFieldOffset() and selects the buffer layout. Values 4, 3
		/// and 2 are handled below; any other value leaves the type and offset buffers unset and
		/// makes GetObject return null.
		/// </summary>
		public UnionVector(FieldEntry b) : base(b) {
			mode = b.GetFieldOffset();
		}

		public override void LoadFieldBuffers(OffsetPair fieldNode, ItemList<BufferVector> ownedBuffers) {
			base.LoadFieldBuffers(fieldNode, ownedBuffers);
			// In mode 4 the list must hold two buffers, type ids then offsets, and no validity
			// buffer is assigned here. Mode 3 adds a validity buffer in front. Mode 2 holds only
			// type ids, since its rows are read at the same index in the chosen child.
			bool isMode4 = mode == 4;
			if (isMode4) {
				bool countOk = ownedBuffers.oo() == 2;
				if (!countOk) {
					throw new System.ArgumentException("Illegal buffer count, expected " + 3 + ", got: " + ownedBuffers.oo());
				}
				this.typeBuffer = ownedBuffers.dC(0);
				this.offsetBuffer = ownedBuffers.dC(1);
			} else if (mode == 3) {
				bool countOk = ownedBuffers.oo() == 3;
				if (!countOk) {
					throw new System.ArgumentException("Illegal buffer count, expected " + 3 + ", got: " + ownedBuffers.oo());
				}
				ValidityBuffer = ownedBuffers.dC(0);
				this.typeBuffer = ownedBuffers.dC(1);
				this.offsetBuffer = ownedBuffers.dC(2);
			} else if (mode == 2) {
				bool countOk = ownedBuffers.oo() == 1;
				if (!countOk) {
					throw new System.ArgumentException("Illegal buffer count, expected " + 3 + ", got: " + ownedBuffers.oo());
				}
				this.typeBuffer = ownedBuffers.dC(0);
			}
		}


		public override void SetChildren(ItemList<FieldEntry> uri) {
			// Children are appended in field order, so a child's position equals the number
			// already added. Only mode 2 records a type-code-to-position entry; modes 3 and 4 pass
			// the raw type byte straight to vectors.dC instead.
			for (int index = 0; index < uri.oo(); index++) {
				FieldEntry field = uri.dC(index);
				ArrowTypeBase type = ArrowTypeBase.Create(field);
				ValueVector vector = type.ReadChildren();
				int position = this.vectors.oo();
				this.vectors.Add(vector);
				if (mode == 2) {
					typeIdToIndex.X(type.GetTypeCode(mode), position);
				}
			}
		}

		public override ItemList<ValueVector> GetChildren() {
			ItemList<ValueVector> children = this.vectors;
			return children;
		}

		public override object GetObject(int i) {
			sbyte typeId;
			int typeIndex;
			int offset;
			int arrayIdx;
			object val;
			// In mode 4 the type byte is read as signed, and a negative value means null.
			// Otherwise the type id itself, not a mapped value, is passed to vectors.dC, and the
			// result is read at the offset stored for row i. Type 1 with offset 7 reads that
			// vector at row 7.
			bool isMode4 = mode == 4;
			if (isMode4) {
				typeId = (sbyte)this.typeBuffer.ReadByte(i);
				bool isNull = typeId < 0;
				if (isNull) {
					val = null;
				} else {
					offset = offsetBuffer.ReadInt32(i);
					val = vectors.dC(typeId).GetObject(offset);
				}
			} else if (mode == 3) {
				// Mode 3 takes nullness from the validity buffer through IsNull, then reads the
				// type byte and offset as mode 4 does.
				bool isNull = IsNull(i);
				if (isNull) {
					val = null;
				} else {
					typeIndex = this.typeBuffer.ReadByte(i);
					offset = offsetBuffer.ReadInt32(i);
					val = vectors.dC(typeIndex).GetObject(offset);
				}
			} else if (mode == 2) {
				// Mode 2 has no offsets. Type byte 0 means null, any other byte is mapped through
				// typeIdToIndex, and the chosen child is read at the same row i.
				typeIndex = this.typeBuffer.ReadByte(i);
				bool isNull = typeIndex == 0;
				if (isNull) {
					val = null;
				} else {
					arrayIdx = typeIdToIndex.X(typeIndex);
					val = vectors.dC(arrayIdx).GetObject(i);
				}
			} else {
				val = null;
			}

			return val;
		}


		/// <summary>
		/// Mode 2 has no validity buffer, so type byte 0 marks a null row; the other modes defer to
		/// the base check. Mode 4's GetObject does not call this and uses a negative type byte
		/// instead.
		/// </summary>
		public override bool IsNull(int i) {
			bool isNull;
			bool isMode2 = mode == 2;
			if (isMode2) {
				isNull = this.typeBuffer.ReadByte(i) == 0;
			} else {
				isNull = base.IsNull(i);
			}
			return isNull;
		}

		/// <summary>
		/// Releases the type and offset buffers, clears each child, then empties the child list, so
		/// SetChildren must run again before rows can be read.
		/// </summary>
		public override void ClearBuffers() {
			base.ClearBuffers();
			this.typeBuffer.Release();
			this.offsetBuffer.Release();
			for (int index = 0; index < this.vectors.oo(); index++) {
				vectors.dC(index).ClearBuffers();
			}
			this.vectors.Clear();
		}
	}

//////////////////////////////////////////////////////////////////////////
// dense union vector
//
//					Decmber 15, 2009
	/// <summary>
	///   this is a vector of unions in which the child vector of each entry
	///   is selected by the type id of that entry.
	/// </summary>
	internal sealed class DenseUnionVector : ValueVector {
	///    
	///     <summary>
	///       holds acutal data for vector.
	///     </summary>
		private ItemList<ValueVector> vectors;

	///    
	///     <summary>
	///       maps the type_id of child vector into index in internal_vector_ array
	///     </summary>
		private StringMap<int, int> typeIdToIndex;

	///    
	///     <summary>
	///       holds the type id of each entry
	///     </summary>
		protected internal BufferVector TypeIds;

		public DenseUnionVector(FieldEntry b) : base(b) { }

		/// <summary>
		/// Each call starts with a fresh child list and map. Child i is registered under the type
		/// code ArrowTypeBase gives for the field's GetFieldOffset(), so GetVector can find it from
		/// a row's type byte.
		/// </summary>
		public override void SetChildren(ItemList<FieldEntry> uri) {
			this.vectors = new ItemList<ValueVector>();
			typeIdToIndex = new StringMap<int, int>();
			int i = 0;
			while (i < uri.oo()) {
				FieldEntry field = uri.dC(i);
				ArrowTypeBase type = ArrowTypeBase.Create(field);
				ValueVector vector = type.ReadChildren();
				this.vectors.Add(vector);
				typeIdToIndex.X(type.GetTypeCode(field.GetFieldOffset()), i);
				i++;
			}
		}

		public override ItemList<ValueVector> GetChildren() {
			ItemList<ValueVector> children = this.vectors;
			return children;
		}

		/// <summary>
		/// Exactly one buffer, the type ids, is expected. No validity buffer is assigned here;
		/// nullness comes from the selected child instead.
		/// </summary>
		public override void LoadFieldBuffers(OffsetPair fieldNode, ItemList<BufferVector> ownedBuffers) {
			base.LoadFieldBuffers(fieldNode, ownedBuffers);
			bool countOk = ownedBuffers.oo() == 1;
			if (!countOk) {
				throw new System.ArgumentException("Illegal buffer count, expected " + 1 + ", got: " + ownedBuffers.oo());
			}
			TypeIds = ownedBuffers.dC(0);
		}

		public override object GetObject(int i) {
			ValueVector vector;
			object val;
			// The row's child is chosen from its type byte and read at the same index i, with no
			// offset buffer in between.
			bool isNull = IsNull(i);
			if (isNull) {
				val = null;
			} else {
				vector = GetVector(i);
				bool missing = vector == null;
				if (missing) {
					throw new System.Exception();
				}
				val = vector.GetObject(i);
			}
			return val;
		}

		/// <summary>
		/// A row whose type byte has no usable child counts as null; otherwise the child's null
		/// flag at row i decides.
		/// </summary>
		public override bool IsNull(int i) {
			ValueVector v = GetVector(i);
			bool retVal;
			bool missing = v == null;
			if (missing) {
				retVal = true;
			} else {
				retVal = v.IsNull(i);
			}
			return retVal;
		}

		/// <summary>
		/// Releases the type id buffer, clears each child and empties the list. SetChildren
		/// rebuilds both the list and the map.
		/// </summary>
		public override void ClearBuffers() {
			base.ClearBuffers();
			TypeIds.Release();
			for (int index = 0; index < this.vectors.oo(); index++) {
				this.vectors.dC(index).ClearBuffers();
			}
			this.vectors.Clear();
		}

		/// <summary>
		/// Maps row b's type byte to a child. Unknown ids, and mapped positions outside the range 0
		/// to vectors.oo() - 1, give null. With two children, an id mapped to 1 passes the range
		/// check, while one mapped to 2 fails it and the row reads as null.
		/// </summary>
		private ValueVector GetVector(int b) {
			int typeId = TypeIds.ReadByte(b);
			int index;
			ValueVector arrayIdx;
			bool known = typeIdToIndex.ContainsKey(typeId);
			if (!known) {
				arrayIdx = null;
			} else {
				index = typeIdToIndex.X(typeId);
				bool outOfRange = index < 0 || index >= this.vectors.oo();
				if (outOfRange) {
					arrayIdx = null;
				} else {
					arrayIdx = this.vectors.dC(index);
				}
			}
			return arrayIdx;
		}
	}

//////////////////////////////////////////////////////////////////////////
// fixed size list vector
//
//                                                      Dec 15, 2009
	/// <summary>
	///   in this vector each entry has the same number of child entries,
	///   all held in its only child vector.
	/// </summary>
	internal sealed class FixedSizeListVector : ValueVector {
		private ValueVector child;
		/// <summary>
		/// -1 means the size has not been read yet. GetObject fills it on its first non-null row
		/// and reuses it afterwards.
		/// </summary>
		private int listSize = -1;

		public FixedSizeListVector(FieldEntry b) : base(b) { }

		/// <summary>
		/// Accepts a description only when uri.oo() is 1. Its vector holds the elements of all rows
		/// back to back.
		/// </summary>
		public override void SetChildren(ItemList<FieldEntry> uri) {
			int count = uri.oo();
			bool flag = count == 1;
			if (!flag) {
				throw new System.ArgumentException("Lists have only one child. Found: " + uri);
			}
			FieldEntry field = uri.dC(0);
			this.child = ArrowTypeBase.Create(field).ReadChildren();
		}

		public override ItemList<ValueVector> GetChildren() {
			ItemList<ValueVector> list = new ItemList<ValueVector>();
			list.Add(child);
			ItemList<ValueVector> children = list;
			return children;
		}

		/// <summary>
		/// Only a validity buffer is expected, because element positions are computed from the row
		/// index and listSize, so no offsets are stored.
		/// </summary>
		public override void LoadFieldBuffers(OffsetPair fieldNode, ItemList<BufferVector> ownedBuffers) {
			base.LoadFieldBuffers(fieldNode, ownedBuffers);
			bool flag = ownedBuffers.oo() == 1;
			if (!flag) {
				throw new System.ArgumentException("Illegal buffer count, expected " + 1 + ", got: " + ownedBuffers.oo());
			}
			ValidityBuffer = ownedBuffers.dC(0);
		}

		public override object GetObject(int i) {
			ItemList<object> list;
			int j;
			object obj;
			bool flag = !IsNull(i);
			if (!flag) {
				obj = null;
			} else {
				// The size is read lazily from the type built from Allocator and then cached. Any
				// negative cached value triggers the read again.
				flag = this.listSize >= 0;
				if (!flag) {
					this.listSize = ((FixedSizeListTypeBase)ArrowTypeBase.Create(Allocator)).ReadListSize();
				}
				list = new ItemList<object>();
				j = 0;
				while (j < this.listSize) {
					// Element j of row i sits at child row i * listSize + j. With listSize 3, row
					// 2 reads child rows 6, 7 and 8.
					list.Add(child.GetObject((i * this.listSize) + j));
					j++;
				}
				obj = list;
			}
			return obj;
		}

		/// <summary>
		/// Clears the base buffers, then the child. The child reference and the cached listSize are
		/// kept.
		/// </summary>
		public override void ClearBuffers() {
			base.ClearBuffers();
			child.ClearBuffers();
		}
	}

//////////////////////////////////////////////////////////////////////////
// struct vector
//
//                                                       Dec 15, 2009
	/// <summary>
	///   this class encapsulates container vector which has multiple child vectors
	///   each can be indexed by a string value.  This class would correspond to "struct"
	///   concept in "c" languages.  However, because the variable width nature of vectors
	///   should be "transparent" to the user, it provides a function which returns the "child"
	///   vector.
	/// </summary>
	internal sealed class StructVector : ValueVector {
	///    
	///     <summary>
	///       this model is capable of containing a 1:M relationship with child vector
	///       and their names.  The list below is second structure.  If the names are allocated
	///       ahead of time, then, there is no need to maintain it here.  The map call allows
	///       this vector to be indexable by the names.
	///     </summary>
		private ItemList<ValueVector> vectors;

	///    
	///     <summary>
	///       holds a mapping between field names and vector
	///     </summary>
		private StringMap<string, ValueVector> vectorsByName;

		public StructVector(FieldEntry b) : base(b) {
			vectors = new ItemList<ValueVector>();
			vectorsByName = new StringMap<string, ValueVector>();
		}

		/// <summary>
		/// Children are registered in field order in both the list and the name map, so positional
		/// and named access see the same vectors. Neither collection is emptied first, so a second
		/// call appends another set to the list.
		/// </summary>
		public override void SetChildren(ItemList<FieldEntry> uri) {
			int i = 0;
			while (i < uri.oo()) {
				FieldEntry field = uri.dC(i);
				ArrowTypeBase type = ArrowTypeBase.Create(field);
				ValueVector vector = type.ReadChildren();
				this.vectorsByName.X(field.ReadName(), vector);
				this.vectors.Add(vector);
				i++;
			}
		}

		public override ItemList<ValueVector> GetChildren() {
			ItemList<ValueVector> children = this.vectors;
			return children;
		}

		/// <summary>
		/// One buffer, the validity buffer, is expected; the field values are read from the
		/// children.
		/// </summary>
		public override void LoadFieldBuffers(OffsetPair fieldNode, ItemList<BufferVector> ownedBuffers) {
			base.LoadFieldBuffers(fieldNode, ownedBuffers);
			bool flag = ownedBuffers.oo() == 1;
			if (!flag) {
				throw new System.ArgumentException("Illegal buffer count, expected " + 1 + ", got: " + ownedBuffers.oo());
			}
			ValidityBuffer = ownedBuffers.dC(0);
		}

		/// <summary>
		/// No null check is made. The result is a new list with one entry per child, in child
		/// order, holding each child's value at row i: a struct of a and b gives a[i] then b[i].
		/// </summary>
		public override object GetObject(int i) {
			ItemList<object> list = new ItemList<object>();
			ValueVector vector;
			object obj;
			// The enumerator is disposed in the finally block even when a child read throws.
			ItemEnumerator<ValueVector> directEnumerator = this.vectors.N();
			try {
				while (directEnumerator.MoveNext()) {
					vector = directEnumerator.Current;
					list.Add(vector.GetObject(i));

				}
			} finally {
				((System.IDisposable)directEnumerator)?.Dispose();
			}
			obj = list;
			return obj;
		}

		/// <summary>
		/// Looks the child up by field name. A null lookup result throws ErrorFormatter naming the
		/// field; otherwise the child is read at the same row. The typed getters below follow the
		/// same pattern with the matching single-argument getter.
		/// </summary>
		public override object GetObject(int index, string fieldName) {
			ValueVector child = this.vectorsByName.X(fieldName);
			object val;
			bool flag = !(child == null);
			if (!flag) {
				throw new ErrorFormatter("No field '" + fieldName + "' found in struct.");
			}
			val = child.GetObject(index);
			return val;
		}

		public override sbyte GetSByte(int index, string fieldName) {
			ValueVector child = this.vectorsByName.X(fieldName);
			sbyte val;
			bool flag = !(child == null);
			if (!flag) {
				throw new ErrorFormatter("No field '" + fieldName + "' found in struct.");
			}
			val = child.GetSByte(index);
			return val;
		}

		public override short GetInt16(int index, string fieldName) {
			ValueVector child = this.vectorsByName.X(fieldName);
			short val;
			bool flag = !(child == null);
			if (!flag) {
				throw new ErrorFormatter("No field '" + fieldName + "' found in struct.");
			}
			val = child.GetInt16(index);
			return val;
		}

		public override int GetInt32(int index, string fieldName) {
			ValueVector child = this.vectorsByName.X(fieldName);
			int val;
			bool flag = !(child == null);
			if (!flag) {
				throw new ErrorFormatter("No field '" + fieldName + "' found in struct.");
			}
			val = child.GetInt32(index);
			return val;
		}

		public override long GetInt64(int index, string fieldName) {
			ValueVector child = this.vectorsByName.X(fieldName);
			long val;
			bool flag = !(child == null);
			if (!flag) {
				throw new ErrorFormatter("No field '" + fieldName + "' found in struct.");
			}
			val = child.GetInt64(index);
			return val;
		}

		public override float GetSingle(int index, string fieldName) {
			ValueVector child = this.vectorsByName.X(fieldName);
			float val;
			bool flag = !(child == null);
			if (!flag) {
				throw new ErrorFormatter("No field '" + fieldName + "' found in struct.");
			}
			val = child.GetSingle(index);
			return val;
		}

		public override double GetDouble(int index, string fieldName) {
			ValueVector child = this.vectorsByName.X(fieldName);
			double val;
			bool flag = !(child == null);
			if (!flag) {
				throw new ErrorFormatter("No field '" + fieldName + "' found in struct.");
			}
			val = child.GetDouble(index);
			return val;
		}

		/// <summary>
		/// Clears the base buffers and each child, then empties both the list and the name map, so
		/// SetChildren must run again before any child can be reached.
		/// </summary>
		public override void ClearBuffers() {
			base.ClearBuffers();
			for (int index = 0; index < this.vectors.oo(); index++) {
				this.vectors.dC(index).ClearBuffers();
			}
			this.vectors.Clear();
			this.vectorsByName.Clear();
		}
	}

//////////////////////////////////////////////////////////////////////////
// generic type
//
//                                                       Dec 15, 2009
	/// <summary>
	///   this is the base type of all Avro schemas. It maps Avro type names to
	///   type kinds and parses primitive types together with their logical types.
	/// </summary>
	internal abstract class AvroSchema {
		/// <summary>
		/// Kind is the underlying Avro kind. TypeName is taken from TypeNames by Kind in both
		/// constructors, and logical type names never enter that map.
		/// </summary>
		public readonly AvroTypeKind Kind;
		public readonly string TypeName;
		public readonly LogicalTypeKind LogicalType;
		/// <summary>
		/// Parse leaves Precision and Scale at Unset (-1) unless it finds a Decimal logical type.
		/// </summary>
		public readonly int Precision;
		public readonly int Scale;

		/// <summary>
		/// These are the names Parse compares typeName against and that TypeNames maps kinds to.
		/// The logical type names further down are matched only by ParseLogicalType.
		/// </summary>
		public static readonly string NullTypeName = "null";
		public static readonly string BooleanTypeName = "boolean";
		public static readonly string IntTypeName = "int";
		public static readonly string LongTypeName = "long";
		public static readonly string FloatTypeName = "float";
		public static readonly string DoubleTypeName = "double";
		public static readonly string BytesTypeName = "bytes";
		public static readonly string StringTypeName = "string";
		public static readonly string RecordTypeName = "record";
		public static readonly string EnumTypeName = "enum";
		public static readonly string ArrayTypeName = "array";
		public static readonly string MapTypeName = "map";
		public static readonly string FixedTypeName = "fixed";
		public static readonly string UnionTypeName = "union";
		public static readonly string DecimalTypeName = "decimal";
		public static readonly string BigDecimalTypeName = "big-decimal";
		public static readonly string UuidTypeName = "uuid";
		public static readonly string DateTypeName = "date";
		public static readonly string TimestampMicrosTypeName = "timestamp-micros";
		public static readonly string TimestampMillisTypeName = "timestamp-millis";
		public static readonly string TimestampNanosTypeName = "timestamp-nanos";
		public static readonly string LocalTimestampMillisTypeName = "local-timestamp-millis";
		public static readonly string LocalTimestampMicrosTypeName = "local-timestamp-micros";
		public static readonly string LocalTimestampNanosTypeName = "local-timestamp-nanos";
		public static readonly string TimeMicrosTypeName = "time-micros";
		public static readonly string TimeMillisTypeName = "time-millis";
		public static readonly string DurationTypeName = "duration";

		/// <summary>
		/// Sentinel for an absent precision or scale.
		/// </summary>
		public static readonly int Unset = -1;

		/// <summary>
		/// Static fields initialise in textual order, and every AvroSchema constructor reads
		/// TypeNames. This map must therefore stay above the shared schema instances below, and the
		/// name strings above must precede it; if it moved under the instances, their construction
		/// would find it still null.
		/// </summary>
		private static readonly StringMap<AvroTypeKind, string> TypeNames = BuildTypeNameMap();

		/// <summary>
		/// Shared instances for plain primitive types. Parse hands these out directly whenever no
		/// logical type applies, so callers may receive the same object for many fields.
		/// </summary>
		private static readonly AvroSchema NullSchema = new PrimitiveSchema(AvroTypeKind.Null);
		private static readonly AvroSchema BooleanSchema = new PrimitiveSchema(AvroTypeKind.Boolean);
		private static readonly AvroSchema IntSchema = new PrimitiveSchema(AvroTypeKind.Int);
		private static readonly AvroSchema LongSchema = new PrimitiveSchema(AvroTypeKind.Long);
		private static readonly AvroSchema FloatSchema = new PrimitiveSchema(AvroTypeKind.Float);
		private static readonly AvroSchema DoubleSchema = new PrimitiveSchema(AvroTypeKind.Double);
		private static readonly AvroSchema BytesSchema = new PrimitiveSchema(AvroTypeKind.Bytes);
		private static readonly AvroSchema StringSchema = new PrimitiveSchema(AvroTypeKind.String);

		/// <summary>
		/// Fallback for Parse when typeName is not a primitive name. String, object and array
		/// tokens all map to the string schema and numbers map to int, so a JSON number never
		/// yields long or double here.
		/// </summary>
		private static StringMap<JsonTokenKind, AvroSchema> BuildTokenMap() {
			StringMap<JsonTokenKind, AvroSchema> map = new StringMap<JsonTokenKind, AvroSchema>();
			map.X(JsonTokenKind.String, StringSchema);
			map.X(JsonTokenKind.Number, IntSchema);
			map.X(JsonTokenKind.Boolean, BooleanSchema);
			map.X(JsonTokenKind.Null, NullSchema);
			map.X(JsonTokenKind.Object, StringSchema);
			map.X(JsonTokenKind.Array, StringSchema);
			StringMap<JsonTokenKind, AvroSchema> result = map;
			return result;
		}

		/// <summary>
		/// Must come after the schema instances it stores, for the same initialisation-order reason
		/// as TypeNames.
		/// </summary>
		private static readonly StringMap<JsonTokenKind, AvroSchema> PrimitivesByToken = BuildTokenMap();

		/// <summary>
		/// Covers the 14 kinds that have a name. Logical types have no entry, so they never appear
		/// as a TypeName.
		/// </summary>
		private static StringMap<AvroTypeKind, string> BuildTypeNameMap() {
			StringMap<AvroTypeKind, string> map = new StringMap<AvroTypeKind, string>();
			map.X(AvroTypeKind.Null, NullTypeName);
			map.X(AvroTypeKind.Boolean, BooleanTypeName);
			map.X(AvroTypeKind.Int, IntTypeName);
			map.X(AvroTypeKind.Long, LongTypeName);
			map.X(AvroTypeKind.Float, FloatTypeName);
			map.X(AvroTypeKind.Double, DoubleTypeName);
			map.X(AvroTypeKind.Bytes, BytesTypeName);
			map.X(AvroTypeKind.String, StringTypeName);
			map.X(AvroTypeKind.Record, RecordTypeName);
			map.X(AvroTypeKind.Enum, EnumTypeName);
			map.X(AvroTypeKind.Array, ArrayTypeName);
			map.X(AvroTypeKind.Map, MapTypeName);
			map.X(AvroTypeKind.Fixed, FixedTypeName);
			map.X(AvroTypeKind.Union, UnionTypeName);
			StringMap<AvroTypeKind, string> result = map;
			return result;
		}

		/// <summary>
		/// Both slots of values are reset to Unset first, so callers read -1 for precision and
		/// scale on every result but Decimal. A missing logicalType, or one whose lx() is not a
		/// string token, gives None.
		/// </summary>
		internal static LogicalTypeKind ParseLogicalType(AvroTypeKind kind, JsonObject node, int[] values) {
			values[0] = Unset;
			values[1] = Unset;
			JsonNode logicalTypeNode = node.E("logicalType");
			if (logicalTypeNode == null || logicalTypeNode.lx() != JsonTokenKind.String) {
				return LogicalTypeKind.None;
			}
			string name = logicalTypeNode.lZ();
			// Decimal applies to bytes and fixed. Precision is required as a number token, while
			// scale is optional and defaults to 0. Text that int.Parse rejects makes the result
			// None rather than an error.
			if ((kind == AvroTypeKind.Bytes || kind == AvroTypeKind.Fixed) && DecimalTypeName.Equals(name)) {
				JsonNode precisionNode = node.E("precision");
				JsonNode scaleNode = node.E("scale");
				if (precisionNode == null || precisionNode.lx() != JsonTokenKind.Number) {
					return LogicalTypeKind.None;
				}
				int precision;
				try {
					precision = int.Parse(precisionNode.lZ());
				} catch (System.Exception) {
					return LogicalTypeKind.None;
				}
				if (scaleNode != null && scaleNode.lx() != JsonTokenKind.Number) {
					return LogicalTypeKind.None;
				}
				int scale = 0;
				if (scaleNode != null) {
					try {
						scale = int.Parse(scaleNode.lZ());
					} catch (System.Exception) {
						return LogicalTypeKind.None;
					}
				}
				// Precision must be at least 1 and scale must lie between 0 and precision.
				// Precision 10 with scale 2 gives Decimal and values 10 and 2. Precision 4 with
				// scale 6 gives None and leaves both values at -1.
				if (precision <= 0 || scale < 0 || scale > precision) {
					return LogicalTypeKind.None;
				}
				values[0] = precision;
				values[1] = scale;
				return LogicalTypeKind.Decimal;
			}
			// big-decimal is accepted on bytes only and carries no precision or scale.
			if (kind == AvroTypeKind.Bytes && BigDecimalTypeName.Equals(name)) {
				return LogicalTypeKind.BigDecimal;
			}
			// The remaining names apply only to their matching kind, with uuid accepted on both
			// fixed and string, so date on a long falls through to None.
			if (kind == AvroTypeKind.Fixed) {
				if (DurationTypeName.Equals(name)) {
					return LogicalTypeKind.Duration;
				}
				if (UuidTypeName.Equals(name)) {
					return LogicalTypeKind.Uuid;
				}
			}
			if (kind == AvroTypeKind.String && UuidTypeName.Equals(name)) {
				return LogicalTypeKind.Uuid;
			}
			if (kind == AvroTypeKind.Int) {
				if (DateTypeName.Equals(name)) {
					return LogicalTypeKind.Date;
				}
				if (TimeMillisTypeName.Equals(name)) {
					return LogicalTypeKind.TimeMillis;
				}
			}
			// Long carries every timestamp variant plus time-micros, while time-millis belongs to
			// int.
			if (kind == AvroTypeKind.Long) {
				if (TimestampMicrosTypeName.Equals(name)) {
					return LogicalTypeKind.TimestampMicros;
				}
				if (TimestampMillisTypeName.Equals(name)) {
					return LogicalTypeKind.TimestampMillis;
				}
				if (TimestampNanosTypeName.Equals(name)) {
					return LogicalTypeKind.TimestampNanos;
				}
				if (LocalTimestampMicrosTypeName.Equals(name)) {
					return LogicalTypeKind.LocalTimestampMicros;
				}
				if (LocalTimestampMillisTypeName.Equals(name)) {
					return LogicalTypeKind.LocalTimestampMillis;
				}
				if (LocalTimestampNanosTypeName.Equals(name)) {
					return LogicalTypeKind.LocalTimestampNanos;
				}
				if (TimeMicrosTypeName.Equals(name)) {
					return LogicalTypeKind.TimeMicros;
				}
			}
			return LogicalTypeKind.None;
		}

		/// <summary>
		/// typeName is tried against the eight primitive names first. Only when none matches is the
		/// JSON token kind used, and a token kind without an entry throws. For example, typeName
		/// record with an Object token resolves to the shared string schema.
		/// </summary>
		internal static AvroSchema Parse(string typeName, JsonTokenKind tokenKind, JsonNode node) {
			LogicalTypeKind logicalType = LogicalTypeKind.None;
			int precision = Unset, scale = Unset;
			AvroSchema schema = null;
			JsonObject obj;
			JsonNode logicalTypeNode;
			int[] values;
			AvroSchema result;
			bool flag = !NullTypeName.Equals(typeName);
			if (!flag) {
				schema = NullSchema;
			} else {
				flag = !BooleanTypeName.Equals(typeName);
				if (!flag) {
					schema = BooleanSchema;
				} else {
					flag = !IntTypeName.Equals(typeName);
					if (!flag) {
						schema = IntSchema;
					} else {
						flag = !LongTypeName.Equals(typeName);
						if (!flag) {
							schema = LongSchema;
						} else {
							flag = !FloatTypeName.Equals(typeName);
							if (!flag) {
								schema = FloatSchema;
							} else {
								flag = !DoubleTypeName.Equals(typeName);
								if (!flag) {
									schema = DoubleSchema;
								} else {
									flag = !BytesTypeName.Equals(typeName);
									if (!flag) {
										schema = BytesSchema;
									} else {
										flag = !StringTypeName.Equals(typeName);
										if (!flag) {
											schema = StringSchema;
										} else {
											flag = !PrimitivesByToken.ContainsKey(tokenKind);
											if (!flag) {
												schema = PrimitivesByToken.X(tokenKind);
											} else {
												throw new System.Exception(typeName + " is not primitive avro data type.");
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// A logical type is looked for only when node is a JSON object with a string
			// logicalType. It is parsed against the kind already resolved, so a fallback from the
			// token map decides which logical names can apply.
			flag = node == null || !(node.lx() == JsonTokenKind.Object);
			if (!flag) {
				obj = (JsonObject)node;
				logicalTypeNode = obj.E("logicalType");
				flag = logicalTypeNode == null || !(logicalTypeNode.lx() == JsonTokenKind.String);
				if (!flag) {
					values = new int[2];
					logicalType = ParseLogicalType(schema.Kind, obj, values);
					precision = values[0];
					scale = values[1];
				}
			}
			// Without a logical type the shared instance is returned; otherwise a new schema is
			// built. Long with timestamp-micros becomes a new schema with Kind Long,
			// TimestampMicros and both values -1.
			flag = !(logicalType == LogicalTypeKind.None);
			if (!flag) {
				result = schema;
			} else {
				result = new PrimitiveSchema(schema.Kind, logicalType, precision, scale);
			}
			return result;
		}

		/// <summary>
		/// Passes no node, so no logical type is parsed. The result is always one of the shared
		/// instances, unless both the name and the token kind fail and Parse throws.
		/// </summary>
		public static AvroSchema Parse(string typeName, JsonTokenKind tokenKind) {
			AvroSchema schema = Parse(typeName, tokenKind, (JsonNode)null);

			return schema;
		}

		/// <summary>
		/// Used for the plain shared instances: LogicalType is None and both Precision and Scale
		/// are Unset.
		/// </summary>
		protected internal AvroSchema(AvroTypeKind b) {
			Kind = b;
			this.TypeName = TypeNames.X(Kind);
			LogicalType = LogicalTypeKind.None;
			Precision = Unset;
			Scale = Unset;
		}

		/// <summary>
		/// Takes the logical type, precision and scale as given, without checking them against
		/// Kind.
		/// </summary>
		protected internal AvroSchema(AvroTypeKind b, LogicalTypeKind d, int g, int h) {
			Kind = b;
			this.TypeName = TypeNames.X(Kind);
			LogicalType = d;
			Precision = g;
			Scale = h;
		}
	}

	/// <summary>
	///   this is the base Avro type for containers that hold the schema
	///   of their elements
	/// </summary>
	internal class ContainerSchema : AvroSchema {
		/// <summary>
		/// Element schema, stored as passed; null is not rejected.
		/// </summary>
		public readonly AvroSchema Element;

		protected internal ContainerSchema(AvroTypeKind b, AvroSchema d) : base(b) {
			this.Element = d;
		}

		/// <summary>
		/// Kind is fixed to Map here. ArraySchema goes through the protected constructor with Array
		/// instead.
		/// </summary>
		public ContainerSchema(AvroSchema b) : this(AvroTypeKind.Map, b) {}
	}

	/// <summary>
	///   this defines the array data type.
	/// </summary>
	internal sealed class ArraySchema : ContainerSchema {
		public ArraySchema(AvroSchema b) : base(AvroTypeKind.Array, b) {}
	}
}
