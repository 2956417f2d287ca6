/*
 * Computes a CRC-32 with the reflected polynomial 0xEDB88320 and a shared lookup table; each
 * update inverts the running value before and after, so successive calls continue one checksum.
 */
namespace almera {
using System.Runtime;
internal sealed class BCN : BCi {
internal static uint c;
private static uint[] crcTable;
private static void InitTable() {
for (int n = 0; n < 256; n++) {
uint entry = (uint) n;
for (int k = 0; k < 8; k++) {
if ((entry & 1u) != 0) {
entry = 0xEDB88320u ^ (entry >> 1);
} else {
entry = entry >> 1;
}
}
crcTable[n] = entry;
}
}
static BCN() {
c = uint.MaxValue;
crcTable = new uint[256];
InitTable();
}
private uint crcValue = 0;
public BCN() {
InitTable();
}
public long Fx() {
long b = this.crcValue;
return b;
}
public void G(int b) {
this.crcValue ^= c;
this.crcValue = crcTable[(int) (((long) (ulong) this.crcValue ^ b) & 255L)] ^ this.crcValue >> 8;
this.crcValue ^= c;
}
public void OV(byte[] b, int d, int e) {
this.crcValue ^= c;
// Reads e bytes starting at index d; an e of zero or less leaves the value unchanged.
while ((e = e - 1) >= 0) {
this.crcValue = crcTable[((int) this.crcValue ^ b[d++]) & 255] ^ this.crcValue >> 8 & 16777215u;
}
this.crcValue ^= c;
}
public byte[] FU() {
long b = Fx();
byte[] d = new byte[4];
for (int e = 0; e < 4; e++) {
// Big-endian order, so 0x12345678 becomes 12 34 56 78.
d[e] = (byte) (b >> 24 - 8 * e & 255L);
}
return d;
}
}
}
