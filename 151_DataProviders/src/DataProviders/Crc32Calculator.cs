/*
 * Keeps a running CRC-32 over byte ranges with a 256-entry table shared by all instances; the
 * match finder also reads that table to mix hash bits.
 */
namespace DataProviders {
internal sealed class Crc32Calculator
{
    
    public static readonly uint[] Table;
    /// <summary>
    /// Each entry is the CRC of one byte value: eight shift steps, with the reflected polynomial
    /// constant xored in whenever the low bit is set.
    /// </summary>
    static Crc32Calculator() {
		uint[] table = new uint[256u];
		uint index = 0u;
		while (index < 256u)
		{
			uint entry = index;
			for (int bit = 0; bit < 8; bit++)
			{
				if ((entry & 1u) == 0u)
				{
					entry >>= 1;
				}
				else
				{
					entry = 3988292384u ^ entry >> 1;
				}
			}
			table[index] = entry;
			index += 1u;
		}
		Table = table;
	}
	
	public void Reset()
	{
		this.crc = uint.MaxValue;
	}
	
	public void Update(byte[] data, uint offset, uint size)
	{
		for (uint i = 0u; i < size; i += 1u)
		{
			this.crc = (Crc32Calculator.Table[(byte)this.crc ^ data[offset + i]] ^ this.crc >> 8);
		}
	}
	
	public void Update(byte[] data, int offset, int size)
	{
		uint i = 0u;
		while (i < size)
		{
			this.crc = (Crc32Calculator.Table[(byte)this.crc ^ data[offset + i]] ^ this.crc >> 8);
			i += 1u;
		}
	}
	
	public uint GetValue()
	{
		// The register starts at all ones and is inverted on read, so empty input gives 0.
		return this.crc ^ uint.MaxValue;
	}
	
	private uint crc = uint.MaxValue;
}
}
