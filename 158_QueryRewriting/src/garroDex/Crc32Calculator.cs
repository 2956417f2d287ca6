namespace garroDex
{
  internal sealed class Crc32Calculator
  {
    /// <summary>
    /// Lookup table for the reflected CRC-32 polynomial 0xEDB88320, with one entry per byte value.
    /// </summary>
    public static readonly uint[] Table;
    /// <summary>
    /// The register starts at all ones and Finish() inverts it, which is the standard CRC-32 framing;
    /// Reset() restores the start state.
    /// </summary>
    private uint crc = 0xFFFFFFFF;

    static Crc32Calculator()
    {
      Table = new uint[256];

      for (uint index = 0; index < 256; index++)
      {
        uint value = index;
        for (int bit = 0; bit < 8; bit++)
        {
          if ((value & 1) != 0)
          {
            value = (value >> 1) ^ 0xEDB88320;
          }
          else
          {
            value >>= 1;
          }
        }

        Table[index] = value;
      }
    }

    public void Reset()
    {
      crc = 0xFFFFFFFF;
    }

    public void Update(byte[] data, uint offset, uint count)
    {
      for (uint i = 0; i < count; i++)
      {
        // Processes one byte per step: the low byte of the register XORed with the input byte
        // selects the table entry. offset + count must stay within data.
        crc = Table[((byte) crc) ^ data[offset + i]] ^ (crc >> 8);
      }
    }

    public void Update(byte[] data, int offset, int count)
    {
      for (uint i = 0; i < count; i++)
      {
        crc = Table[((byte) crc) ^ data[offset + i]] ^ (crc >> 8);
      }
    }

    public uint Finish()
    {
      return crc ^ 0xFFFFFFFF;
    }
  }
}
