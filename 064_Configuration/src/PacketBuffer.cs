/*
 * A growable byte buffer that reads and writes fixed-size integers, length-prefixed byte blocks
 * and zero-terminated strings. A single Position cursor is shared by reads and writes, and Length
 * bounds what reads may consume. Integer layout is left to an IIntCodec chosen by the virtual
 * CreateCodec during construction, and ReversedPacketBuffer swaps in a different codec while
 * keeping the rest of the behaviour. Typed writers all funnel through EnsureCapacity before
 * touching Data, and typed readers through EnsureAvailable, which throws PacketException when too
 * few bytes remain.
 */
using System;

namespace Configuration
{

    internal class PacketBuffer
    {

        protected internal byte[] Data = ByteConstants.A;

        /// <summary>
        /// Count of meaningful bytes in Data. It can be smaller than Data.Length, as after the
        /// capacity constructor, and every read and copy is bounded by it rather than by the array
        /// size.
        /// </summary>
        protected internal int Length = 0;

        /// <summary>
        /// Assigned in the base constructor through the virtual CreateCodec, so a subclass override
        /// decides the codec for every constructor path.
        /// </summary>
        protected internal IIntCodec Codec = null;

        /// <summary>
        /// One cursor serves both reading and writing, so a buffer that has just been written must
        /// have ResetPosition called before it is read back from the start.
        /// </summary>
        protected internal int Position = 0;

        internal PacketBuffer()
        {
            Codec = CreateCodec();
        }

        internal PacketBuffer(byte[] data, int offset, int count)
            : this()
        {
            SetSegment(data, offset, count);
        }

        internal PacketBuffer(byte[] data)
            : this(data, 0, data.Length)
        {

        }

        /// <summary>
        /// The array is allocated at full size and Length is then cleared, leaving an empty buffer
        /// with room: capacity 16 gives Data.Length 16 and Length 0, so the first 16 written bytes
        /// need no growth.
        /// </summary>
        internal PacketBuffer(int capacity)
            : this(new byte[capacity])
        {
            Length = 0;
        }

        protected internal virtual IIntCodec CreateCodec()
        {
            IIntCodec codec = new ForwardIntCodec();
            return codec;
        }

        public void SetData(byte[] data)
        {
            Data = data;
            Length = data.Length;
        }

        public void SetSegment(byte[] data, int offset, int count)
        {
            // When the segment spans the whole array, that array itself becomes Data and is shared
            // with the caller; otherwise the result of BufferUtil.F over the range is used.
            bool isSlice = offset != 0 || !(count == data.Length);

            if (!isSlice)
            {
                this.SetData(data);
            }
            else
            {
                this.SetData(BufferUtil.F(data, offset, count));
            }
        }

        public byte GetByteAt(int index)
        {
            byte value = Data[index];
            return value;
        }

        /// <summary>
        /// Absolute-offset writes leave Position and Length untouched and do not grow Data, so
        /// offset plus the field width must already fit inside the array.
        /// </summary>
        public void WriteUInt16At(int offset, long value)
        {
            Codec.G(value, Data, offset, 2);
        }

        public int ReadInt16At(int offset)
        {
            // Casting to short reinterprets the low 16 bits as signed, so a decoded 65535 becomes
            // -1.
            int value = (short)Codec.h(Data, offset, 2);
            return value;
        }

        public void WriteInt32At(int offset, long value)
        {
            Codec.G(value, Data, offset, 4);
        }

        public void WriteInt24At(int offset, int value)
        {
            Codec.G(value, Data, offset, 3);
        }

        public int ReadUInt24At(int offset)
        {
            int value = (int)Codec.h(Data, offset, 3);
            return value;
        }

        public byte[] CopyRange(int offset, int count)
        {
            byte[] result = BufferUtil.F(Data, offset, count);
            return result;
        }

        public virtual int GetLength()
        {
            int length = Length;
            return length;
        }

        public virtual void CopyTo(int sourceOffset, int count, byte[] destination, int destinationOffset)
        {
            // Count is clamped to the bytes left before Length and to the room in the destination:
            // Length 10, sourceOffset 6, count 8 and a 5-byte destination at offset 2 give min(4,
            // 8) = 4, then min(3, 4) = 3.
            count = System.Math.Min(Length - sourceOffset, count);
            count = System.Math.Min(destination.Length - destinationOffset, count);
            ByteCopy.W(Data, sourceOffset, destination, destinationOffset, count);
        }

        public int GetPosition()
        {
            int position = this.Position;
            return position;
        }

        public void ResetPosition()
        {
            this.Position = 0;
        }

        public virtual byte[] ToArray()
        {
            byte[] result;
            // When Length fills the whole array, Data itself is returned and shared with the
            // caller; otherwise only the first Length bytes are taken through BufferUtil.F.
            bool isPartial = !(Length == Data.Length);

            if (!isPartial)
            {
                result = Data;
            }
            else
            {
                result = BufferUtil.F(Data, 0, Length);
            }

            return result;
        }

        public byte[] GetBuffer()
        {
            byte[] buffer = Data;
            return buffer;
        }

        public byte[] CopyFrom(int offset)
        {
            byte[] result = BufferUtil.F(Data, offset, Length - offset);
            return result;
        }

        protected internal void EnsureCapacity(int count)
        {
            // Growth is to exactly Position plus count with no spare room, so each overflow
            // reallocates: Data.Length 4, Position 3 and count 4 give missing 3 and a new array of
            // 7 bytes.
            int missing = this.Position + count - Data.Length;
            byte[] grown;
            bool fits = missing <= 0;

            if (!fits)
            {
                grown = new byte[Data.Length + missing];
                ByteCopy.W(Data, 0, grown, 0, this.Position);
                Data = grown;
            }
        }

        public void WriteBytes(byte[] data)
        {
            AppendRaw(data, 0, data.Length);
        }

        /// <summary>
        /// Bytes land at Position and both Position and Length advance by count.
        /// </summary>
        public void AppendRaw(byte[] data, int offset, int count)
        {
            EnsureCapacity(count);
            ByteCopy.W(data, offset, Data, this.Position, count);
            this.Position += count;
            Length += count;
        }

        public void WriteCString(string value)
        {
            byte[] bytes = BufferUtil.My(value);
            int count = 0;

            // Only the bytes before the first zero are kept, so an encoded zero inside the string
            // ends the field there.
            while (count < bytes.Length && bytes[count] != 0)
            {
                count++;
            }

            AppendRaw(bytes, 0, count);

            // A zero terminator is always appended, so exactly one zero ends the field.
            this.WriteByteValue(0);
        }

        public void WriteByteValue(int value)
        {
            this.WriteByte((byte)value);
        }

        public void WriteByte(byte value)
        {
            EnsureCapacity(1);
            Data[this.Position++] = value;
            Length++;
        }

        public void WriteUInt16(int value)
        {
            WriteInteger((long)value, 2);
        }

        public void WriteInt16(short value)
        {
            WriteInteger((long)value, 2);
        }

        public void WriteInt24(int value)
        {
            WriteInteger((long)value, 3);
        }

        public void WriteInt32(int value)
        {
            WriteInteger((long)value, 4);
        }

        public void WriteUInt32(long value)
        {
            WriteInteger(value, 4);
        }

        public void WriteInt64(long value)
        {
            WriteInteger(value, 8);
        }

        /// <summary>
        /// Every typed writer ends here with its value widened to long, so the codec writes the low
        /// size bytes at Position after room has been made.
        /// </summary>
        private void WriteInteger(long value, int size)
        {
            EnsureCapacity(size);
            Codec.G(value, Data, this.Position, size);
            this.Position += size;
            Length += size;
        }

        public virtual void WriteSizedBytes(byte[] data)
        {
            WriteSizedSlice(data, 0, data.Length);
        }

        public void WriteSizedSlice(byte[] data, int offset, int count)
        {
            // Room for the 4-byte count prefix and the payload is reserved at once; the layout is
            // the count as an Int32 followed by the raw bytes.
            EnsureCapacity(count + 4);
            this.WriteInt32(count);
            AppendRaw(data, offset, count);
        }

        public void WriteZeros(int count)
        {
            EnsureCapacity(count);
            MemoryFill.k(Data, this.Position, count);
            this.Position += count;
            Length += count;
        }

        protected internal void EnsureAvailable(int count)
        {
            // Throws when fewer than count bytes remain between Position and Length: Position 8,
            // Length 10 and count 4 need 12, which exceeds 10.
            bool available = this.Position + count <= Length;

            if (!available)
            {
                throw new PacketException(0, "Packet too short.");
            }
        }

        public int ReadBytes(byte[] destination, int offset, int count)
        {
            // Unlike the exact readers this never throws for a short buffer; it copies what is
            // left, returning 0 at the end, and advances Position by that amount.
            count = System.Math.Min(Length - this.Position, count);
            ByteCopy.W(Data, this.Position, destination, offset, count);
            this.Position += count;
            int read = count;
            return read;
        }

        public byte[] ReadBytesExact(int count)
        {
            // Checking first means an exact read either returns all count bytes or throws with
            // Position unchanged.
            this.EnsureAvailable(count);
            byte[] buffer = new byte[count];
            this.ReadBytes(buffer, 0, count);
            byte[] result = buffer;
            return result;
        }

        public string ReadCString()
        {
            int end = 0;
            end = this.Position;

            // The scan looks for a zero byte between Position and Length; if none is found, the
            // exception leaves Position where it was.
            while (end < Length && Data[end] != 0)
            {
                end++;
            }

            string message, text, result;
            bool found = end < Length;

            if (!found)
            {
                message = "Could not find null terminator for string.";
                throw new PacketException(0, message);
            }

            text = BufferUtil.M(Data, this.Position, end - this.Position);
            // The cursor skips past the terminator: with Position 2 and a zero at index 5, three
            // bytes are decoded and Position becomes 6.
            this.Position = end + 1;
            result = text;
            return result;
        }

        public byte ReadByte()
        {
            this.EnsureAvailable(1);
            byte value = Data[this.Position++];
            return value;
        }

        public long ReadInteger(int size)
        {
            this.EnsureAvailable(size);
            long value = Codec.h(Data, this.Position, size);
            this.Position += size;
            long result = value;
            return result;
        }

        public short ReadInt16()
        {
            short value = (short)this.ReadInteger(2);
            return value;
        }

        public int ReadInt24()
        {
            int value = (int)this.ReadInteger(3);
            return value;
        }

        public int ReadInt32()
        {
            int value = (int)this.ReadInteger(4);
            return value;
        }

        public string ReadString()
        {
            string value = BufferUtil.Mw(this.ReadSizedBytes());
            return value;
        }

        public virtual byte[] ReadSizedBytes()
        {
            byte[] value = this.ReadBytesExact(this.ReadInt32());
            return value;
        }

        public virtual byte[] ReadBits()
        {
            // The prefix counts bits, rounded up to whole bytes: 9 bits read (9 + 7) / 8 = 2
            // bytes, and 0 bits read none.
            byte[] value = this.ReadBytesExact((this.ReadInt32() + 7) / 8);
            return value;
        }
    }

    /// <summary>
    /// Differs from PacketBuffer only in the codec used for multi-byte integers; it has no capacity
    /// constructor.
    /// </summary>
    internal sealed class ReversedPacketBuffer : PacketBuffer
    {


        internal ReversedPacketBuffer()
        {
        }

        internal ReversedPacketBuffer(byte[] data, int offset, int count)
            : this()
        {
            SetSegment(data, offset, count);
        }

        internal ReversedPacketBuffer(byte[] data)
            : this(data, 0, data.Length)
        {
        }

        /// <summary>
        /// Runs from the base constructor, so every ReversedPacketBuffer, whichever constructor
        /// builds it, reads and writes integers through ReverseIntCodec.
        /// </summary>
        protected internal override IIntCodec CreateCodec()
        {
            IIntCodec codec = new ReverseIntCodec();
            return codec;
        }
    }
}
