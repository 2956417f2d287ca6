/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320) with a 256-entry lookup table
 * built once in the static constructor. The register starts at all ones, each Update folds in
 * bytes one at a time and GetDigest inverts the register; call Init before reusing an instance.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  sealed class Crc32 {
    public static readonly uint[] Table;

    static Crc32() {
      Table = new uint[256];
      for (uint i = 0; i < 256; i++) {
        uint entry = i;
        for (int bit = 0; bit < 8; bit++) {
          if ((entry & 1) != 0) {
            entry = (entry >> 1) ^ 0xEDB88320;
          }
          else {
            entry >>= 1;
          }
        }
        Table[i] = entry;
      }
    }

    private uint value = 0xFFFFFFFF;

    public void Init() {
      this.value = uint.MaxValue;
    }

    public void Update(byte[] data, uint offset, uint size) {
      for (uint i = 0; i < size; i++) {
        this.value = Table[(byte)this.value ^ data[offset + i]] ^ (this.value >> 8);
      }
    }

    public void Update(byte[] data, int offset, int size) {
      for (uint i = 0; i < size; i++) {
        this.value = Table[(byte)this.value ^ data[offset + i]] ^ (this.value >> 8);
      }
    }

    public uint GetDigest() {
      return this.value ^ uint.MaxValue;
    }
  }
}
