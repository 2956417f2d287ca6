/*
 * A growable byte buffer with one Position cursor shared by writes and reads, and a Length marking
 * how many bytes are valid. Writes grow Buffer through EnsureCapacity, and numbers are encoded by
 * the StreamCodec the constructor creates. Reads check RequireAvailable before they consume bytes.
 * Length-prefixed values are a 4-byte count followed by the bytes, and read back through ReadInt32
 * then ReadBytes. SetData and Load leave Position unchanged, so Position must be set back before
 * reading data just written.
 */
using System;
using System.Drawing;
namespace Codec
{
  internal sealed class DataStream
  {
    protected internal byte[] Buffer = SettingsStore.emptyBytes;
    protected internal int Length = 0;
    protected internal StreamCodec Codec = null;
    protected internal int Position = 0;
    internal DataStream()
    {
      this.Codec = this.CreateCodec();
    }
    internal DataStream(byte[] data, int offset, int count)
      : this()
    {
      this.Load(data, offset, count);
    }
    internal DataStream(byte[] data)
      : this(data, 0, data.Length)
    {
    }
    protected internal StreamCodec CreateCodec()
    {
      StreamCodec result = new ManagedStreamCodec();
      return result;
    }
    /// <summary>
    /// Keeps the caller's array itself rather than a copy, so later writes that fit inside it
    /// change the caller's bytes.
    /// </summary>
    public void SetData(byte[] data)
    {
      this.Buffer = data;
      this.Length = data.Length;
    }
    public void Load(byte[] data, int offset, int count)
    {
      // A full-range load shares the array; any narrower range is stored as a separate sub-range
      // array.
      if (offset == 0 && count == data.Length)
      {
        this.SetData(data);
        return;
      }
      this.SetData(DataConverter.ReadRange(data, offset, count));
    }
    public int GetLength()
    {
      return this.Length;
    }
    /// <summary>
    /// Copies from an absolute index and leaves Position unchanged.
    /// </summary>
    public void CopyTo(int sourceIndex, int count, byte[] target, int targetIndex)
    {
      count = RegexPattern.MinOf(this.Length - sourceIndex, count, 39, 28);
      count = RegexPattern.MinOf(target.Length - targetIndex, count, 69, 126);
      SystemUtils.CopyArray(this.Buffer, sourceIndex, target, targetIndex, count);
    }
    public void Reset()
    {
      this.Buffer = SettingsStore.emptyBytes;
      this.Position = (this.Length = 0);
    }
    public byte[] ToArray()
    {
      // Returns the internal array itself when it is exactly full, so a caller editing the result
      // edits the stream.
      if (this.Length == this.Buffer.Length)
      {
        return this.Buffer;
      }
      return DataConverter.ReadRange(this.Buffer, 0, this.Length);
    }
    /// <summary>
    /// Grows only to exactly Position plus count, copying just the bytes before Position; for
    /// example, Buffer 10, Position 8 and count 4 give missing 2 and a new 12-byte array.
    /// </summary>
    protected internal void EnsureCapacity(int count)
    {
      int missing = this.Position + count - this.Buffer.Length;
      if (missing <= 0)
      {
        return;
      }
      byte[] grown = new byte[this.Buffer.Length + missing];
      SystemUtils.CopyArray(this.Buffer, 0, grown, 0, this.Position);
      this.Buffer = grown;
    }
    public void WriteRange(byte[] data, int offset, int count)
    {
      // Writes land at Position; Length only grows when the write ends past the current Length.
      this.EnsureCapacity(count);
      SystemUtils.CopyArray(data, offset, this.Buffer, this.Position, count);
      this.Position += count;
      this.Length = Math.Max(this.Length, this.Position);
    }
    public void WriteInt(int value)
    {
      this.WriteNumber(value, 4);
    }
    private void WriteNumber(long value, int size)
    {
      this.EnsureCapacity(size);
      this.Codec.Process(value, this.Buffer, this.Position, size);
      this.Position += size;
      this.Length = Math.Max(this.Length, this.Position);
    }
    public void WriteString(string value)
    {
      this.WriteBytes(DataConverter.EncodeString(value));
    }
    public void WriteBytes(byte[] data)
    {
      this.WriteLengthPrefixed(data, 0, data.Length);
    }
    public void WriteLengthPrefixed(byte[] data, int offset, int count)
    {
      // Reserves room for the 4-byte count and the payload at once, so the two writes below need
      // no further growth; a count of 5 advances Position by 9.
      this.EnsureCapacity(count + 4);
      this.WriteInt(count);
      this.WriteRange(data, offset, count);
    }
    protected internal void RequireAvailable(int count)
    {
      if (this.Position + count <= this.Length)
      {
        return;
      }
      throw new DecodeException(0, NodeWriter.DecryptString(typeof(ChunkEncoder3), 5, 2032565082, 'Ð'));
    }
    /// <summary>
    /// Unlike ReadBytes this does not throw on short data; it returns how many bytes were actually
    /// copied.
    /// </summary>
    public int ReadInto(byte[] target, int offset, int count)
    {
      count = RegexPattern.MinOf(this.Length - this.Position, count, 770, 825);
      SystemUtils.CopyArray(this.Buffer, this.Position, target, offset, count);
      this.Position += count;
      return count;
    }
    public byte[] ReadBytes(int count)
    {
      this.RequireAvailable(count);
      byte[] result = new byte[count];
      this.ReadInto(result, 0, count);
      return result;
    }
    public string ReadString()
    {
      int end = this.Position;
      // Scans for a zero terminator; with none, the rest of the valid data is decoded and Position
      // ends one past Length.
      while (end < this.Length && this.Buffer[end] != 0)
      {
        end++;
      }
      if (end > this.Length)
      {
        throw new DecodeException(0, ResourceStrings.GetString(6, 824803343, 7) as string);
      }
      object result = DataConverter.DecodeUtf8String(this.Buffer, this.Position, end - this.Position);
      // Adding one skips the terminator, so the next read starts after it.
      this.Position = end + 1;
      return result as string;
    }
    public long ReadNumber(int size)
    {
      this.RequireAvailable(size);
      long result = this.Codec.Compute(this.Buffer, this.Position, size);
      this.Position += size;
      return result;
    }
    public int ReadInt32()
    {
      // The value is decoded as a long and narrowed to int.
      return (int)this.ReadNumber(4);
    }
    public string ReadPrefixedString()
    {
      return (string)DataConverter.DecodeString(this.ReadPrefixedBytes());
    }
    public byte[] ReadPrefixedBytes()
    {
      return this.ReadBytes(this.ReadInt32());
    }
    public byte[] ReadBitField()
    {
      // The prefix counts bits, rounded up to whole bytes: 13 bits gives (13 + 7) / 8 = 2 bytes.
      return this.ReadBytes((this.ReadInt32() + 7) / 8);
    }
    static DataStream()
    {
      // Runs PacketCodec.RegisterResourceResolver once, before the first use of the type.
      PacketCodec.RegisterResourceResolver();
    }
    internal static byte GetColorComponent(ref System.Drawing.Color color, short key, int salt)
    {
      // Returns only the blue channel; key and salt are not used.
      return color.B;
    }
  }
}
