/*
 * Computes a table-driven, least-significant-bit-first CRC-32 over byte ranges. The shared table
 * is built once in the static constructor. Each instance keeps a running value that starts at all
 * ones; Update and UpdateRange fold bytes into it, and GetHash returns it inverted.
 */
namespace App.Interop
{
  internal sealed class Crc32
  {
    public static readonly uint[] crcTable;

    private uint crc = 0xFFFFFFFF;

    static Crc32()
    {
      crcTable = new uint[256];
      // Each entry is the byte value shifted right eight times, XOR-ing in the polynomial whenever
      // the bit shifted out is 1.
      for (uint i = 0; i < 256; i++)
      {
        uint r = i;
        for (int j = 0; j < 8; j++)
        {
          if ((r & 1) != 0)
            r = (r >> 1) ^ 0xEDB88320;
          else
            r >>= 1;
        }
        crcTable[i] = r;
      }
    }

    public void Reset()
    {
      crc = 0xFFFFFFFF;
    }

    public void Update(byte[] data, uint offset, uint size)
    {
      for (uint i = 0; i < size; i++)
        crc = crcTable[(byte)crc ^ data[offset + i]] ^ (crc >> 8);
    }

    public void UpdateRange(byte[] data, int offset, int size)
    {
      for (uint i = 0; i < size; i++)
        crc = crcTable[(byte)crc ^ data[offset + i]] ^ (crc >> 8);
    }

    public uint GetHash()
    {
      return crc ^ 0xFFFFFFFF;
    }
  }
}
