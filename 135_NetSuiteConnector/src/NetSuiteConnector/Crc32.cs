/*
 * Computes a table-driven 32-bit cyclic redundancy check, processed least-significant bit first.
 * The static constructor builds a 256-entry table once. Each instance keeps a running register:
 * Update or UpdateChecked fold bytes into it, and GetHash inverts it on output. Call Reset before
 * reusing an instance.
 */
namespace NetSuiteConnector
{
  internal sealed class Crc32 
  {
    public static readonly uint[] Table;

    static Crc32 ()
    {
      Table = new uint[256];
      
      for(uint i = 0;i < 256;i++)
      {
        uint entry = i;
        for(int bit = 0;bit < 8;bit++)
        {
          if((entry & 1) != 0)
          {
            entry = (entry >> 1) ^ 0xEDB88320;
          }
          else
          {
            entry >>= 1;
          }
        }
        Table[i] = entry;
      }
    }

    public void Reset()
    {
      crc = 0xffffffff;
    }
    public void Update(byte[] data, uint offset, uint count)
    {
      for(uint i = 0;i < count;i++)
      {
        crc = Table[(byte)crc ^ data[offset + i]] ^ crc >> 8;
      }
    }
    public void UpdateChecked(byte[] data, int offset, int count)
    {
      for(uint i = 0;i < count;i++)
      {
        crc = Table[(byte)crc ^ data[offset + i]] ^ crc >> 8;
      }
    }
    public uint GetHash()
    {
      return crc ^ 0xFFFFFFFF;
    }
    private uint crc = 0xFFFFFFFF;
  }
}
