/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320) incrementally: the register
 * starts at all ones, each Update folds more bytes in through the shared table, and GetDigest
 * returns the inverted register without resetting it, so call Init before reusing an instance.
 */
namespace ExcelServices.ADO
{
  internal sealed class Crc32
  {
    public static readonly uint[] Table;

    private uint crc = uint.MaxValue;

    static Crc32()
    {
      Table = new uint[256];
      for (uint i = 0; i < 256; i++)
      {
        uint value = i;
        for (int bit = 0; bit < 8; bit++)
        {
          if ((value & 1) != 0)
            value = (value >> 1) ^ 0xEDB88320u;
          else
            value >>= 1;
        }
        Table[i] = value;
      }
    }

    public void Init()
    {
      crc = uint.MaxValue;
    }

    public void Update(byte[] data, uint offset, uint size)
    {
      for (uint i = 0; i < size; i++)
        crc = Table[(byte)crc ^ data[offset + i]] ^ (crc >> 8);
    }

    public void Update(byte[] data, int offset, int size)
    {
      for (uint i = 0; i < size; i++)
        crc = Table[(byte)crc ^ data[offset + i]] ^ (crc >> 8);
    }

    public uint GetDigest()
    {
      return crc ^ uint.MaxValue;
    }
  }
}
