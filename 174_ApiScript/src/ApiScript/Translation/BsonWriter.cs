/*
 * Serializes elements to BSON bytes as the caller opens and closes them. BeginElement writes the
 * type byte and name, plus a length placeholder for documents and arrays. SetValue attaches a
 * value. EndElement encodes that value or, for a container, writes the closing zero and patches
 * the placeholder. Output goes into 2048-byte chunks, so lengths are patched by absolute offset
 * across chunks. Per-element state objects pass through statePool between BeginElement and
 * EndElement and are recycled by stateFactory, and write errors reach the IBsonWriteSink as code
 * 0.
 */
using System;

namespace ApiScript.Translation
{
	using System.Runtime.CompilerServices;
	using System.Text;

	internal class BsonWriter : IBsonSink
	{
		/// <summary>
		/// Receives error reports from OnError; may be null.
		/// </summary>
		private IBsonWriteSink sink;
		/// <summary>
		/// Holds full chunks, each exactly chunkSize bytes, because Append stores a chunk only
		/// after it fills.
		/// </summary>
		private ChunkList<byte[]> chunks;
		/// <summary>
		/// The chunk being filled; it is created on the first Append, so it is null until something
		/// is written.
		/// </summary>
		private BsonWriter.ByteChunk chunk;
		/// <summary>
		/// Total bytes appended so far, which also serves as the absolute offset recorded for
		/// length placeholders.
		/// </summary>
		private long written;
		private int chunkSize;
		private BsonWriter.WriteStatePool statePool;
		private BsonWriter.WriteState current;
		/// <summary>
		/// Constructed with this writer as its IBsonSink; WriteCString and WriteString use it for
		/// the text bytes.
		/// </summary>
		private StringEncoder encoder;
		/// <summary>
		/// Eight-byte scratch for WriteByte, WriteInt32 and WriteInt64; Append copies out of it
		/// before it is reused.
		/// </summary>
		private byte[] scratch = new byte[8];
		/// <summary>
		/// Used by the object id case to parse each pair of characters.
		/// </summary>
		private PathBuilder hexBuilder = new PathBuilder();
		private BsonWriter.WriteStateFactory stateFactory = new BsonWriter.WriteStateFactory();
		public BsonWriter(IBsonWriteSink writeSink)
		{
			sink = writeSink;
			chunkSize = 2048;
			chunks = new ChunkList<byte[]>();
			written = 0L;
			statePool = new BsonWriter.WriteStatePool();
			current = statePool.Root;
			encoder = new StringEncoder("utf-8", this);
		}

		/// <summary>
		/// Writes the element header, the type byte and the zero-terminated name, except for a
		/// nameless type 3, which is the top-level document. Type 132 goes on the wire as binary
		/// type 5 but keeps 132 in its state, so EndElement writes it as a UUID. Documents and
		/// arrays then get a zero int32 placeholder, whose offset is kept in StartPosition for
		/// EndElement to patch. Write failures go to OnError, and the state is still recorded.
		/// </summary>
		public virtual void BeginElement(string name, int type, int subtype)
		{
			long start = -1L;
			BsonWriter.WriteState state;
			try
			{
				if (name != null)
				{
					if (type == 132)
					{
						this.WriteByte(5);
					}
					else
					{
						this.WriteByte(type);
					}

					this.WriteCString(name);
				}
				else if (type != 3)
				{
					// Only the top-level document may have no name.
					throw ErrorMessages2.CreateError("", "The element name can't be empty.", new object[0]);
				}
				if (type == 3 || type == 4)
				{
					start = written;
					WriteInt32(0);
				}
			}
			catch (System.Exception ex)
			{
				OnError(0, StringHelper.sY(ex));
			}
			state = stateFactory.CreateState();
			// The subtype is recorded only for plain binary, because the UUID path writes its own
			// subtype.
			if (5 == type)
			{
				state.Subtype = subtype;
			}
			state.Name = name;
			state.Type = type;
			state.StartPosition = start;
			current = state;
			// EndElement later takes a state from statePool with TakeState.
			statePool.ReturnState(state);
		}
		public void BeginSimpleElement(string name, int type)
		{
			this.BeginElement(name, type, 0);
		}
		public void BeginDocument()
		{
			this.BeginSimpleElement((string)null, 3);
		}
		/// <summary>
		/// Attaches the value to the state from the latest BeginElement. It is encoded only when
		/// EndElement runs, so it must be set before then.
		/// </summary>
		public virtual void SetValue(object value)
		{
			current.Value = value;
		}
		/// <summary>
		/// Encodes the state taken from statePool and reports any failure through OnError with code
		/// 0. The state then goes to stateFactory for reuse by a later BeginElement.
		/// </summary>
		public void EndElement()
		{
			BsonWriter.WriteState state = statePool.TakeState();
			try
			{
				WriteValue(state);
			}
			catch (System.Exception ex)
			{
				OnError(0, StringHelper.sY(ex));
			}
			current = state;
			stateFactory.ReleaseState(state);
		}
		public void EndDocument()
		{
			EndElement();
		}
		/// <summary>
		/// The total is the number of full chunks times chunkSize plus the current chunk's count,
		/// which holds because stored chunks are always full. For example, 2 stored chunks and 100
		/// pending bytes give 4196.
		/// </summary>
		public byte[] ToByteArray()
		{
			int total = chunks.Fx() * chunkSize + chunk.GetCount();
			byte[] result = new byte[total];
			byte[] part;
			int offset = 0;
			for (int index = 0; index < chunks.Fx(); index++)
			{
				part = chunks.xp(index);
				BufferUtility.v(part, 0, result, offset, part.Length);
				offset += part.Length;
			}
			part = chunk.ToArray();
			BufferUtility.v(part, 0, result, offset, part.Length);
			return result;
		}

		/// <summary>
		/// Hands the stored chunks to target in order, then a copy of the partly filled chunk;
		/// nothing happens for a null target.
		/// </summary>
		public void CopyTo(IBufferSink target)
		{
			if (null != target)
			{
				for (int index = 0; index < chunks.Fx(); index++)
				{
					target.ux(chunks.xp(index));
				}
				target.ux(chunk.ToArray());
			}
		}

		/// <summary>
		/// Sums the actual chunk lengths, which equals the number of bytes written so far.
		/// </summary>
		public int GetTotalLength()
		{
			int total = 0;
			for (int index = 0; index < chunks.Fx(); index++)
			{
				total += chunks.xp(index).Length;
			}
			total += chunk.GetCount();
			return total;
		}

		protected internal virtual void OnError(int code, string message)
		{
			if (sink != null)
			{
				sink.FW(code, message);
			}
		}

		/// <summary>
		/// Encodes state.Value according to state.Type. Most numeric types accept either the typed
		/// value or a string that a StringHelper parser converts, and a non-string value of another
		/// type fails at the cast. Any exception, including the not-supported errors, is rethrown
		/// as an ErrorMessages2 error carrying its message. The method returns 12 for object ids
		/// and 0 otherwise.
		/// </summary>
		private int WriteValue(BsonWriter.WriteState state)
		{
			object value = state.Value;
			int size = 0;
			object[] args;
			try
			{
				switch (state.Type)
				{
					case 1:
						if (value is string)
						{
							this.WriteDouble(StringHelper.Sx((string)value, 0d));
						}
						else
						{
							this.WriteDouble((double)value);
						}
						break;
					case 19:
						if (value is string)
						{
							// decimal.Parse uses the current culture's number format.
							WriteDecimal(decimal.Parse((string)value));
						}
						else
						{
							WriteDecimal((decimal)value);
						}
						break;
					case 2:
						// Null is written as an empty string, and other non-string values are
						// written via ToString.
						if (value is string)
						{
							WriteString((string)value);
						}
						else if (value != null)
						{
							WriteString(value.ToString());
						}
						else
						{
							WriteString(string.Empty);
						}
						break;
					case 65535:
						this.WriteCString((string)value);
						break;
					case 3:
					// Closes a container. The zero terminator goes out first so the patched length
					// includes it, and the length also counts the placeholder's own four bytes.
					// For example, an empty document started at offset 0 has written 5 after its
					// terminator, so 5 is patched.
					case 4:
						this.WriteByte(0);
						int length = (int)(this.written - state.StartPosition);
						this.PatchInt32(state.StartPosition, length);
						break;
					// Accepts a Guid, or a string that Guid can parse; WriteUuid then writes its
					// text form as 16-byte binary with subtype 4.
					case 132:
						string uuid = null;
						if (state.Value is string)
						{
							uuid = new System.Guid((string)state.Value).ToString();
						}
						else if (state.Value is System.Guid)
						{
							uuid = ((System.Guid)state.Value).ToString();
						}
						if (StringHelper.JJ(uuid))
						{
							args = new object[1];
							args[0] = state.Type;
							throw ErrorMessages2.CreateError("", "The type is not supported. ({0})", args);
						}
						this.WriteUuid(uuid);
						break;
					case 5:
						// Binary: StringHelper.Jz turns a string value into bytes, and an empty
						// string gives no bytes; other values must be byte[]. The layout is an
						// int32 data length, the subtype byte, then the data.
						byte[] data = null;
						if (state.Value is string)
						{
							string encoded = (string)state.Value;
							data = encoded != null && encoded.Length > 0 ? StringHelper.Jz(encoded) : new byte[0];
						}
						else
						{
							data = (byte[])state.Value;
						}
						this.OnBinaryData(state.Subtype, data, 0, data.Length);
						this.WriteInt32(data.Length);
						this.WriteByte(state.Subtype);
						this.WriteBytes(data);
						break;
					case 6:
						args = new object[1];
						args[0] = "BSON_TYPE_UNDEFINED";
						throw ErrorMessages2.CreateError("", "The type is not supported. ({0})", args);
					case 7:
						// Object id: exactly 24 characters, each pair parsed as hexadecimal into
						// one of 12 bytes, so 0a becomes 10. Null or any other length raises the
						// invalid-value error.
						string hex = (string)value;
						if (hex != null && hex.Length == 24)
						{
							byte[] id = new byte[12];
							for (int index = 0; index < 12; index++)
							{
								this.hexBuilder.t(0);
								this.hexBuilder.MN(hex[index * 2]);
								this.hexBuilder.MN(hex[index * 2 + 1]);
								id[index] = (byte)int.Parse(this.hexBuilder.ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
								this.hexBuilder.t(0);
							}
							this.WriteBytes(id);
						}
						else
						{
							args = new object[2];
							args[0] = value;
							args[1] = "OBJECT_ID";
							throw ErrorMessages2.CreateError("", "'{0}' is invalid value for type '{1}'.", args);
						}
						size = 12;
						break;
					case 8:
						// Booleans are one byte, 1 or 0; string values are judged by
						// StringHelper.SM.
						if (value is string)
						{
							if (StringHelper.SM((string)value, false))
							{
								this.WriteByte(1);
							}
							else
							{
								this.WriteByte(0);
							}
						}
						else
						{
							if ((bool)value)
							{
								this.WriteByte(1);
							}
							else
							{
								this.WriteByte(0);
							}
						}
						break;
					// Types 9, 17 and 18 all write eight bytes.
					case 9:
						if (value is string)
						{
							this.WriteInt64(StringHelper.Sq((string)value, 0L));
						}
						else
						{
							this.WriteInt64((long)value);
						}
						break;
					// Types 10, 255 and 127 have no payload.
					case 10:
						break;
					case 11:
						// Regex: the value is the pattern, and the options are always written as
						// im.
						this.WriteCString((string)value);
						this.WriteCString("im");
						break;
					case 12:
						args = new object[1];
						args[0] = "BSON_TYPE_DBPOINTER";
						throw ErrorMessages2.CreateError("", "The type is not supported. ({0})", args);
					case 13:
						// Unlike type 65535, type 13 is written with an int32 length prefix.
						this.WriteString((string)value);
						break;
					case 14:
						args = new object[1];
						args[0] = "BSON_TYPE_SYMBOL";
						throw ErrorMessages2.CreateError("", "The type is not supported. ({0})", args);
					case 15:
						args = new object[1];
						args[0] = "BSON_TYPE_CODE_W_S";
						throw ErrorMessages2.CreateError("", "The type is not supported. ({0})", args);
					case 16:
						if (value is string)
						{
							this.WriteInt32(StringHelper.SB((string)value, 0));
						}
						else
						{
							this.WriteInt32((int)value);
						}
						break;
					case 17:
						if (value is string)
						{
							this.WriteInt64(StringHelper.Sq((string)value, 0L));
						}
						else
						{
							this.WriteInt64((long)value);
						}
						break;
					case 18:
						if (value is string)
						{
							this.WriteInt64(StringHelper.Sq((string)value, 0L));
						}
						else
						{
							this.WriteInt64((long)value);
						}
						break;
					case 255:
						break;
					case 127:
						break;
					default:
						args = new object[1];
						args[0] = state.Type;
						throw ErrorMessages2.CreateError("", "The type is not supported. ({0})", args);
				}
			}
			catch (System.Exception ex)
			{
				// Wraps every failure, so callers see a single error type.
				throw ErrorMessages2.CreateError("", StringHelper.sY(ex), new object[0]);
			}
			return size;
		}
		/// <summary>
		/// Hook that sees binary data before it is written; the base version does nothing.
		/// </summary>
		protected internal virtual void OnBinaryData(int subtype, byte[] data, int offset, int count)
		{
		}
		private void WriteByte(int value)
		{
			scratch[0] = (byte)(255 & value);
			Append(scratch, 0, 1);
		}
		/// <summary>
		/// Little-endian, so 300 is written as 2C 01 00 00.
		/// </summary>
		private void WriteInt32(int value)
		{
			scratch[0] = (byte)(255 & value);
			scratch[1] = (byte)(255 & value >> 8);
			scratch[2] = (byte)(255 & value >> 16);
			scratch[3] = (byte)(255 & value >> 24);
			Append(scratch, 0, 4);
		}
		/// <summary>
		/// Overwrites four already-written bytes, little-endian, at an absolute offset; this is how
		/// length placeholders are filled.
		/// </summary>
		private void PatchInt32(long position, int value)
		{
			this.PatchByte(position, (byte)(255 & value));
			this.PatchByte(position + 1L, (byte)(255 & value >> 8));
			this.PatchByte(position + 2L, (byte)(255 & value >> 16));
			this.PatchByte(position + 3L, (byte)(255 & value >> 24));
		}
		/// <summary>
		/// Maps an absolute offset to a chunk index, position / chunkSize, and an offset within it,
		/// position % chunkSize. For example, 2050 with chunkSize 2048 is byte 2 of chunk 1. An
		/// index at or past the stored chunk count means the byte is still in the current chunk.
		/// </summary>
		private void PatchByte(long position, byte value)
		{
			int chunkIndex = (int)(position / chunkSize);
			int offset = (int)(position % chunkSize);
			if (chunkIndex < chunks.Fx())
			{
				byte[] target = chunks.xp(chunkIndex);
				target[offset] = value;
			}
			else
			{
				chunk.SetByte(offset, value);
			}
		}
		private void WriteInt64(long value)
		{
			scratch[0] = (byte)(255L & value);
			scratch[1] = (byte)(255L & value >> 8);
			scratch[2] = (byte)(255L & value >> 16);
			scratch[3] = (byte)(255L & value >> 24);
			scratch[4] = (byte)(255L & value >> 32);
			scratch[5] = (byte)(255L & value >> 40);
			scratch[6] = (byte)(255L & value >> 48);
			scratch[7] = (byte)(255L & value >> 56);
			Append(scratch, 0, 8);
		}
		/// <summary>
		/// Writes the encoded text followed by a zero terminator, with no length prefix.
		/// </summary>
		private void WriteCString(string value)
		{
			encoder.K(value);
			encoder.K();
			this.WriteByte(0);
		}
		/// <summary>
		/// Writes a zero length placeholder, then the text and terminator, then patches the
		/// placeholder with the number of bytes written after it. For example, text that encodes to
		/// 2 bytes gets 3. Only bytes that reach Append count, because written grows nowhere else.
		/// </summary>
		private void WriteString(string value)
		{
			long lengthPosition = this.written;
			WriteInt32(0);
			long start = this.written;
			encoder.K(value);
			encoder.K();
			this.WriteByte(0);
			long end = this.written;
			PatchInt32(lengthPosition, (int)(end - start));
		}
		private void WriteDouble(double value)
		{
			// BitConverter gives the bytes in the machine's byte order.
			byte[] bytes = System.BitConverter.GetBytes((double)value);
			this.WriteBytes(bytes);
		}
		private void WriteDecimal(decimal value)
		{
			// DecimalPacker.Pack returns two 64-bit words, which are written in array order.
			long[] packed = DecimalPacker.Pack(value);
			WriteInt64(packed[0]);
			WriteInt64(packed[1]);
		}
		/// <summary>
		/// Needs exactly five hyphen-separated hex groups. Groups 1 to 3 are packed into high as
		/// 32, 16 and 16 bits, and groups 4 and 5 into low as 16 and 48 bits. It writes a binary
		/// header of length 16 and subtype 4, then the bytes of high and then of low, each reversed
		/// from BitConverter's order.
		/// </summary>
		private void WriteUuid(string value)
		{
			string[] parts = StringHelper.qa(value, true, "-");
			long high, low;
			byte[] bytes;
			PathBuilder builder;
			if (parts.Length != 5)
			{
				throw new System.ArgumentException("Invalid UUID string: " + value);
			}
			for (int index = 0; index < parts.Length; index++)
			{
				// Convert.ToInt64 with base 16 accepts the 0x prefix.
				parts[index] = "0x" + parts[index];
			}
			high = System.Convert.ToInt64(parts[0], 16);
			high <<= 16;
            high |= System.Convert.ToInt64(parts[1], 16);
			high <<= 16;
            high |= System.Convert.ToInt64(parts[2], 16);
			low = System.Convert.ToInt64(parts[3], 16);
			low <<= 48;
            low |= System.Convert.ToInt64(parts[4], 16);
			builder = new PathBuilder(16);
			builder.MN(Reverse(System.BitConverter.GetBytes(high)));
			builder.MN(Reverse(System.BitConverter.GetBytes(low)));
			bytes = builder.i();
			WriteInt32(16);
			this.WriteByte(4);
			this.WriteBytes(bytes);
		}
		/// <summary>
		/// Returns a new array and leaves the input unchanged.
		/// </summary>
		private byte[] Reverse(byte[] bytes)
		{
			byte[] reversed = new byte[bytes.Length];
			for (int index = 0; index < bytes.Length; index++)
			{
				reversed[index] = bytes[bytes.Length - index - 1];
			}
			return reversed;
		}

		private void WriteBytes(byte[] bytes)
		{
			this.Append(bytes, 0, bytes.Length);
		}
		/// <summary>
		/// Copies into the current chunk. Each time the chunk fills, its bytes move to chunks and
		/// the remainder continues in the emptied chunk. For example, with 2046 bytes in the chunk,
		/// appending 4 stores a full chunk and leaves 2 bytes in the current one. written always
		/// grows by the full count.
		/// </summary>
		private void Append(byte[] bytes, int offset, int count)
		{
			int total, copied;
			if (chunk == null)
			{
				chunk = new BsonWriter.ByteChunk(chunkSize);
			}
			total = count;
			while (true)
			{
				copied = chunk.AppendFrom(bytes, offset, count);
				if (copied >= count)
				{
					break;
				}
				chunks.Add(chunk.TakeBytes());
				offset += copied;
				count -= copied;
			}
			written += total;
		}
		/// <summary>
		/// Public path into Append for raw bytes.
		/// </summary>
		public void WriteRawBytes(byte[] bytes, int offset, int count)
		{
			Append(bytes, offset, count);
		}
		/// <summary>
		/// Fixed-capacity buffer in which count is the number of valid bytes.
		/// </summary>
		private sealed class ByteChunk
		{
			private byte[] buffer;
			private int count;
			private int capacity;
			public ByteChunk(int size)
			{
				capacity = size;
				buffer = new byte[size];
			}
			public int GetCount()
			{
				return count;
			}
			/// <summary>
			/// Copies as much as fits and returns the number of bytes taken; Append treats a short
			/// copy as a full chunk.
			/// </summary>
			public int AppendFrom(byte[] source, int offset, int length)
			{
				int free = buffer.Length - count;
				int copied = length;
				if (copied > free)
				{
					copied = free;
				}
				BufferUtility.v(source, offset, buffer, count, copied);
				count += copied;
				return copied;
			}
			public byte[] ToArray()
			{
				byte[] result = new byte[count];
				BufferUtility.v(buffer, 0, result, 0, result.Length);
				return result;
			}
			/// <summary>
			/// Returns a copy and empties the chunk, so the same buffer is reused.
			/// </summary>
			public byte[] TakeBytes()
			{
				byte[] result = this.ToArray();
				count = 0;
				return result;
			}
			/// <summary>
			/// Writes inside the buffer without changing count; PatchByte uses it for bytes already
			/// written.
			/// </summary>
			public void SetByte(int index, byte value)
			{
				buffer[index] = value;
			}
		}
		private sealed class WriteStatePool
		{
			public BsonWriter.WriteState Root;
			private ObjectPool<BsonWriter.WriteState> states;
			/// <summary>
			/// Root, the top-level document state with Type 3, is added to the pool at
			/// construction.
			/// </summary>
			public WriteStatePool()
			{
				Root = new BsonWriter.WriteState();
				Root.Type = 3;
				this.states = new ObjectPool<BsonWriter.WriteState>();
				this.states.y(Root);
			}
			public BsonWriter.WriteState TakeState()
			{
				return this.states.r();
			}
			public void ReturnState(BsonWriter.WriteState state)
			{
				this.states.y(state);
			}
		}
		private sealed class WriteState
		{
			public string Name;
			public int Type;
			public object Value;
			public long StartPosition;
			public int Subtype = 0;
			public WriteState()
			{
			}
		}
		private sealed class WriteStateFactory
		{
			private readonly ObjectPool<BsonWriter.WriteState> pool = new ObjectPool<BsonWriter.WriteState>();
			public WriteStateFactory()
			{
			}
			/// <summary>
			/// A reused state has Name, Type, Value and StartPosition cleared; otherwise a new
			/// state is created.
			/// </summary>
			public BsonWriter.WriteState CreateState()
			{
				BsonWriter.WriteState state;
				if (!this.pool.o())
				{
					state = this.pool.r();
					state.Name = null;
					state.Type = 0;
					state.Value = null;
					state.StartPosition = 0L;
				}
				else
				{
					state = new BsonWriter.WriteState();
				}
				return state;
			}
			public void ReleaseState(BsonWriter.WriteState state)
			{
				this.pool.y(state);
			}
		}
	}

}
