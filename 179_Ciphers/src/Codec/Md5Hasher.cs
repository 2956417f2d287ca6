/*
 * Computes an MD5 digest as a HashAlgorithm subclass. HashCore counts the input bits and gathers
 * bytes into a 64-byte buffer. Each full block goes to Transform, which folds it into the
 * four-word chaining state. HashFinal pads the data, appends the original bit length and encodes
 * the state as 16 little-endian bytes. The state, counter and buffer persist across HashCore calls
 * and are reset only by Initialize.
 */
using System;
using System.Security.Cryptography;

namespace Codec {
  internal sealed class Md5Hasher : HashAlgorithm
  {
    /// <summary>
    /// Four 32-bit chaining words that every Transform updates and that HashFinal encodes as the
    /// digest.
    /// </summary>
    private uint[] state;
    /// <summary>
    /// Holds the bytes of a block not yet transformed, at positions 0 to 63.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// Running count of message bits as a 64-bit value split into two words, low word first.
    /// </summary>
    private Base64Decoder.WordBuffer count;

    public Md5Hasher()
    {
      this.state = new uint[4];
      this.count.Words = new uint[2];
      this.buffer = new byte[64];
      HashSizeValue = 128;
      try
      {
        Hash256Variant.RunHashRounds<HashAlgorithm>(this, 'ƒ', 'ǈ');
      }
      catch (Exception)
      {
      }
    }

    public object CopyHasher()
    {
      // Starts from a fresh instance and copies all three arrays element by element, so the copy
      // can continue mid-message independently of this one.
      Md5Hasher copy = new Md5Hasher();
      int index;
      for (index = 0; index < this.state.Length; index++)
        copy.state[index] = this.state[index];
      for (index = 0; index < this.count.Words.Length; index++)
        copy.count.Words[index] = this.count.Words[index];
      for (index = 0; index < this.buffer.Length; index++)
        copy.buffer[index] = this.buffer[index];
      return copy;
    }

    /// <summary>
    /// Loads MD5's fixed starting chaining values and clears the bit count and the block buffer.
    /// </summary>
    public override void Initialize()
    {
      this.count.Words[0] = 0U;
      this.count.Words[1] = 0U;
      this.state[0] = 1732584193U;
      this.state[1] = 4023233417U;
      this.state[2] = 2562383102U;
      this.state[3] = 271733878U;
      for (int index = 0; index < this.buffer.Length; index++)
        this.buffer[index] = (byte) 0;
    }

    protected override void HashCore(byte[] data, int offset, int length)
    {
      // Bytes already buffered, from the bit count: 320 bits gives 40.
      int index = (int) this.count.Words[0] >> 3 & 63;
      // Adds this call's bits to the low word; a sum smaller than the added amount means it
      // wrapped, so the high word takes a carry.
      uint low = this.count.Words[0] += (uint) (length << 3);
      if (low < (uint) (length << 3))
        ++this.count.Words[1];
      // The top three bits of length, which length << 3 shifted out of the low word, go to the
      // high word.
      this.count.Words[1] += (uint) (length >> 29);
      // Bytes still needed to fill the block: 40 buffered means 24. In that case a 30-byte call
      // completes and transforms the block, the loop stops because 24 + 63 is not below 30, and
      // the last 6 bytes go to buffer offset 0.
      int partLength = 64 - index;
      int position;
      if (length >= partLength)
      {
        SystemUtils.CopyArray(data, offset, this.buffer, index, partLength);
        this.Transform(this.buffer);
        byte[] block = new byte[64];
        // Transforms each remaining full 64-byte block straight from the input; only a tail under
        // 64 bytes is left for the buffer.
        for (position = partLength; position + 63 < length; position += 64)
        {
          SystemUtils.CopyArray(data, position + offset, block, 0, block.Length);
          this.Transform(block);
        }
        index = 0;
      }
      else
      {
        position = 0;
      }
      SystemUtils.CopyArray(data, offset + position, this.buffer, index, length - position);
    }

    protected override byte[] HashFinal()
    {
      // The length is encoded before padding, because the following HashCore calls also increase
      // the count.
      byte[] bits = this.Encode(this.count.Words);
      uint index = this.count.Words[0] >> 3 & 63U;
      // Padding brings the length to 56 mod 64 and leaves 8 bytes for the length. 10 buffered
      // bytes give 46; 60 give 60, so 120 + 8 spans two blocks.
      uint padLength = index < 56U ? 56U - index : 120U - index;
      byte[] padding = new byte[padLength];
      padding[0] = (byte) 128;
      for (int i = 1; i < padLength; i++)
        padding[i] = (byte) 0;
      this.HashCore(padding, 0, padding.Length);
      this.HashCore(bits, 0, bits.Length);
      HashValue = this.Encode(this.state);
      return HashValue;
    }

    /// <summary>
    /// Adds the round function, message word and constant to a, rotates left by s, then adds b. All
    /// shifts used here lie between 4 and 23.
    /// </summary>
    private static uint Step(uint a, uint b, uint f, uint x, uint t, int s)
    {
      a += f + x + t;
      a = a << s | a >> (32 - s);
      return a + b;
    }

    /// <summary>
    /// Runs four rounds of 16 steps, each round with its own bitwise function and message word
    /// order. The four working words then add onto the state.
    /// </summary>
    private void Transform(byte[] block)
    {
      uint a = this.state[0];
      uint b = this.state[1];
      uint c = this.state[2];
      uint d = this.state[3];
      uint[] x = this.Decode(block);

      a = Step(a, b, b & c | ~b & d, x[0], 3614090360U, 7);
      d = Step(d, a, a & b | ~a & c, x[1], 3905402710U, 12);
      c = Step(c, d, d & a | ~d & b, x[2], 606105819U, 17);
      b = Step(b, c, c & d | ~c & a, x[3], 3250441966U, 22);
      a = Step(a, b, b & c | ~b & d, x[4], 4118548399U, 7);
      d = Step(d, a, a & b | ~a & c, x[5], 1200080426U, 12);
      c = Step(c, d, d & a | ~d & b, x[6], 2821735955U, 17);
      b = Step(b, c, c & d | ~c & a, x[7], 4249261313U, 22);
      a = Step(a, b, b & c | ~b & d, x[8], 1770035416U, 7);
      d = Step(d, a, a & b | ~a & c, x[9], 2336552879U, 12);
      c = Step(c, d, d & a | ~d & b, x[10], 4294925233U, 17);
      b = Step(b, c, c & d | ~c & a, x[11], 2304563134U, 22);
      a = Step(a, b, b & c | ~b & d, x[12], 1804603682U, 7);
      d = Step(d, a, a & b | ~a & c, x[13], 4254626195U, 12);
      c = Step(c, d, d & a | ~d & b, x[14], 2792965006U, 17);
      b = Step(b, c, c & d | ~c & a, x[15], 1236535329U, 22);

      a = Step(a, b, b & d | c & ~d, x[1], 4129170786U, 5);
      d = Step(d, a, a & c | b & ~c, x[6], 3225465664U, 9);
      c = Step(c, d, d & b | a & ~b, x[11], 643717713U, 14);
      b = Step(b, c, c & a | d & ~a, x[0], 3921069994U, 20);
      a = Step(a, b, b & d | c & ~d, x[5], 3593408605U, 5);
      d = Step(d, a, a & c | b & ~c, x[10], 38016083U, 9);
      c = Step(c, d, d & b | a & ~b, x[15], 3634488961U, 14);
      b = Step(b, c, c & a | d & ~a, x[4], 3889429448U, 20);
      a = Step(a, b, b & d | c & ~d, x[9], 568446438U, 5);
      d = Step(d, a, a & c | b & ~c, x[14], 3275163606U, 9);
      c = Step(c, d, d & b | a & ~b, x[3], 4107603335U, 14);
      b = Step(b, c, c & a | d & ~a, x[8], 1163531501U, 20);
      a = Step(a, b, b & d | c & ~d, x[13], 2850285829U, 5);
      d = Step(d, a, a & c | b & ~c, x[2], 4243563512U, 9);
      c = Step(c, d, d & b | a & ~b, x[7], 1735328473U, 14);
      b = Step(b, c, c & a | d & ~a, x[12], 2368359562U, 20);

      a = Step(a, b, b ^ c ^ d, x[5], 4294588738U, 4);
      d = Step(d, a, a ^ b ^ c, x[8], 2272392833U, 11);
      c = Step(c, d, d ^ a ^ b, x[11], 1839030562U, 16);
      b = Step(b, c, c ^ d ^ a, x[14], 4259657740U, 23);
      a = Step(a, b, b ^ c ^ d, x[1], 2763975236U, 4);
      d = Step(d, a, a ^ b ^ c, x[4], 1272893353U, 11);
      c = Step(c, d, d ^ a ^ b, x[7], 4139469664U, 16);
      b = Step(b, c, c ^ d ^ a, x[10], 3200236656U, 23);
      a = Step(a, b, b ^ c ^ d, x[13], 681279174U, 4);
      d = Step(d, a, a ^ b ^ c, x[0], 3936430074U, 11);
      c = Step(c, d, d ^ a ^ b, x[3], 3572445317U, 16);
      b = Step(b, c, c ^ d ^ a, x[6], 76029189U, 23);
      a = Step(a, b, b ^ c ^ d, x[9], 3654602809U, 4);
      d = Step(d, a, a ^ b ^ c, x[12], 3873151461U, 11);
      c = Step(c, d, d ^ a ^ b, x[15], 530742520U, 16);
      b = Step(b, c, c ^ d ^ a, x[2], 3299628645U, 23);

      a = Step(a, b, c ^ (b | ~d), x[0], 4096336452U, 6);
      d = Step(d, a, b ^ (a | ~c), x[7], 1126891415U, 10);
      c = Step(c, d, a ^ (d | ~b), x[14], 2878612391U, 15);
      b = Step(b, c, d ^ (c | ~a), x[5], 4237533241U, 21);
      a = Step(a, b, c ^ (b | ~d), x[12], 1700485571U, 6);
      d = Step(d, a, b ^ (a | ~c), x[3], 2399980690U, 10);
      c = Step(c, d, a ^ (d | ~b), x[10], 4293915773U, 15);
      b = Step(b, c, d ^ (c | ~a), x[1], 2240044497U, 21);
      a = Step(a, b, c ^ (b | ~d), x[8], 1873313359U, 6);
      d = Step(d, a, b ^ (a | ~c), x[15], 4264355552U, 10);
      c = Step(c, d, a ^ (d | ~b), x[6], 2734768916U, 15);
      b = Step(b, c, d ^ (c | ~a), x[13], 1309151649U, 21);
      a = Step(a, b, c ^ (b | ~d), x[4], 4149444226U, 6);
      d = Step(d, a, b ^ (a | ~c), x[11], 3174756917U, 10);
      c = Step(c, d, a ^ (d | ~b), x[2], 718787259U, 15);
      b = Step(b, c, d ^ (c | ~a), x[9], 3951481745U, 21);

      this.state[0] += a;
      this.state[1] += b;
      this.state[2] += c;
      this.state[3] += d;
    }

    /// <summary>
    /// Writes each word low byte first, four bytes per word.
    /// </summary>
    private byte[] Encode(uint[] words)
    {
      byte[] output = new byte[words.Length * 4];
      uint j = 0U;
      for (uint i = 0U; j < output.Length; i++)
      {
        output[j++] = (byte) words[i];
        output[j++] = (byte) (words[i] >> 8);
        output[j++] = (byte) (words[i] >> 16);
        output[j++] = (byte) (words[i] >> 24);
      }
      return output;
    }

    /// <summary>
    /// Reads four bytes per word, low byte first, mirroring Encode. Any trailing bytes beyond a
    /// multiple of 4 are ignored.
    /// </summary>
    private uint[] Decode(byte[] data)
    {
      uint[] output = new uint[data.Length / 4];
      uint j = 0U;
      for (uint i = 0U; i < output.Length; i++)
      {
        output[i] = (uint) (data[j++] | data[j++] << 8 | data[j++] << 16) | (uint) data[j++] << 24;
      }
      return output;
    }

    static Md5Hasher()
    {
      PacketCodec.RegisterResourceResolver();
    }

    internal static uint ReadBlockWord(byte[] data, int offset, int length, char tag)
    {
      return BitConverter.ToUInt32(data, offset);
    }
  }
}
