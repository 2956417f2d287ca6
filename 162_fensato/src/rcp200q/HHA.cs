/*
 * Reads fixed-width integers, floats, doubles, byte arrays and encoded strings from an abstract
 * positioned byte source. The subclass supplies Ik as the only read primitive, along with mark,
 * reset, seek, skip and remaining-count operations. Every typed reader pulls its bytes through
 * y(int), which reuses one 128-byte scratch array for small reads. Values are then assembled
 * either little-endian (um, uX, uv, uz, pH, pr, pG) or big-endian (pI, pF, pQ, pb, pT, pc). The
 * static helpers apply the same decoding to arrays the caller already holds.
 */
using System;
using System.Text;
using System.IO;

namespace rcp200q {
internal abstract class HHA 	:  HHq
{	
private readonly int bufferSize = 128;
/// <summary>
/// Shared buffer that y(int) returns for small reads; the next small read overwrites it, so callers
/// must decode its bytes before reading again.
/// </summary>
private byte[] scratch;

public abstract void pj();
public abstract void pl();
public abstract void uF(int position);
public abstract int po();
public abstract bool uA();
public abstract void uQ(int count);
public abstract int Ik(byte[] buffer, int offset, int count);


protected  HHA()
{
  scratch = new byte[bufferSize];
}
public int K(byte[] buffer, int count )
{
  int read = this.Ik(buffer, 0, count);
return read;
}

public virtual int um()
{
   byte[] bytes = this.y(1);
   // Masking with 255 keeps the result in 0..255.
   int value = 255 & bytes[0];
return value;
}

public int uX()
{
   byte[] bytes = this.y(2);
   // Little-endian: bytes 0x34, 0x12 give 0x1234.
   int value = 65280 & bytes[1] << 8 | 255 & bytes[0];
return value;
}

public int uv()
{
   byte[] bytes = this.y(3);
   int value = 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];
return value;
}

public int uz()
{
   byte[] bytes = this.y(4);
   // The top byte lands in the sign bit, so when bytes[3] is 0x80 or above the result is negative.
   int value = (int)(4278190080L & bytes[3] << 24) | 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];
return value;
}

public long pH()
{
   byte[] bytes = this.y(8);
   ulong high = 18374686479671623680ul & (ulong)bytes[7] << 56 | 71776119061217280ul & (ulong)bytes[6] << 48 | 280375465082880ul & (ulong)bytes[5] << 40 | 1095216660480ul & (ulong)bytes[4] << 32;
   uint low = 4278190080u & (uint)bytes[3] << 24 | 16711680u & (uint)bytes[2] << 16 | 65280u & (uint)bytes[1] << 8 | 255u & bytes[0];
   // Masking low with 4294967295L stops it from sign-extending into the high 32 bits.
   long value = (long)high | 4294967295L & low;
return value;
}

public float pr()
{
float value = 0;
   byte[] bytes = this.y(4);
    // BitConverter decodes in the machine's byte order, so this float is read without reordering,
    // unlike pT.
    value = B(bytes, 0);
return value;
}

public double pG()
{
double value = 0;
   byte[] bytes = this.y(8);
     value = f(bytes, 0);
return value;
}

public int pI()
{
   byte[] bytes = this.y(2);
   // Big-endian: bytes 0x12, 0x34 give 0x1234.
   int value = 65280 & bytes[0] << 8 | 255 & bytes[1];
return value;
}

public int pF()
{
   byte[] bytes = this.y(3);
   int value = 16711680 & bytes[0] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[2];
return value;
}

public int pQ()
{
   byte[] bytes = this.y(4);
   int value = (int)(4278190080L & bytes[0] << 24) | 16711680 & bytes[1] << 16 | 65280 & bytes[2] << 8 | 255 & bytes[3];
return value;
}

public long pb()
{
   byte[] bytes = this.y(8);
   ulong high = 18374686479671623680ul & (ulong)bytes[0] << 56 | 71776119061217280ul & (ulong)bytes[1] << 48 | 280375465082880ul & (ulong)bytes[2] << 40 | 1095216660480ul & (ulong)bytes[3] << 32;
   uint low = 4278190080u & (uint)bytes[4] << 24 | 16711680u & (uint)bytes[5] << 16 | 65280u & (uint)bytes[6] << 8 | 255u & bytes[7];
   long value = (long)high | 4294967295L & low;
return value;
}

public float pT()
{
float value = 0;
   byte[] bytes = this.y(4);
     // The four bytes are copied into an exact-length array because g reverses the whole array it
     // is given, and the scratch buffer is 128 bytes long.
     value = U(new byte[] { bytes[0], bytes[1], bytes[2], bytes[3] }, 0);
return value;
}

public double pc()
{
double value = 0;
   byte[] bytes = this.y(8);
     // Same exact-length copy as pT, here for eight bytes.
     value = n(new byte[] { bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5], bytes[6], bytes[7] }, 0);
return value;
}

public byte[] uI(int count )
{
   byte[] buffer = new byte[count];
    K(buffer, count);
   byte[] result = buffer;
return result;
}

public virtual string cH(int count, Encoding encoding )
{
   byte[] bytes = this.y(count);
   string text = y(bytes, 0, count, encoding);
return text;
}

public static float B(byte[] bytes, int offset )
{
float value = 0;
     value = BitConverter.ToSingle(bytes, offset);
return value;
}

public static float B(byte[] bytes )
{
float value = 0;
     value = U(bytes, 0);
return value;
}

public static float U(byte[] bytes, int offset )
{
float value = 0;
     bytes = g(bytes, offset);
     value = BitConverter.ToSingle(bytes, 0);
return value;
}

public static double f(byte[] bytes, int offset )
{
double value = 0;
     value = BitConverter.ToDouble(bytes, offset);
return value;
}

public static double n(byte[] bytes )
{
double value = 0;
     value = n(bytes, 0);
return value;
}

public static double n(byte[] bytes, int offset )
{
double value = 0;
     bytes = g(bytes, offset);
     value = BitConverter.ToDouble(bytes, 0);
return value;
}

public static long E(byte[] bytes, int offset )
{
   ulong high = 18374686479671623680ul & (ulong)bytes[7 + offset] << 56 | 71776119061217280ul & (ulong)bytes[6 + offset] << 48 | 280375465082880ul & (ulong)bytes[5 + offset] << 40 | 1095216660480ul & (ulong)bytes[4 + offset] << 32;
   uint low = 4278190080u & (uint)bytes[3 + offset] << 24 | 16711680u & (uint)bytes[2 + offset] << 16 | 65280u & (uint)bytes[1 + offset] << 8 | 255u & bytes[offset];
   long value = (long)high | 4294967295L & low;
return value;
}

public static int C(byte[] bytes, int offset )
{
   // Reads four bytes big-endian from offset, whereas E reads eight bytes little-endian.
   int value = (int)(4278190080L & (long)bytes[offset] << 24) | 16711680 & bytes[1 + offset] << 16 | 65280 & bytes[2 + offset] << 8 | 255 & bytes[3 + offset];
return value;
}

public static decimal q(byte[] unscaled, int scale )
{
   Hwn number;
    System.Text.StringBuilder builder;
   decimal value;
if (unscaled == null){
throw new System.ArithmeticException("Invalid operation.");
}
number = new Hwn(unscaled);
builder = new System.Text.StringBuilder();
// Builds scientific notation from Hwn's text and the negated scale: if the number prints as 12345
// and scale is 2, the string is 12345E-2 and the result is 123.45.
builder.Append(number.ToString()).Append("E").Append(-scale);
value = decimal.Parse(builder.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
return value;
}

public static string y(byte[] bytes, int offset, int count, Encoding encoding )
{
string text;
if (bytes == null){
text = null;
}else{
try{
text = encoding.GetString(bytes, offset, count);
}catch (Exception e){
throw new IOException(null, e);
}
}
return text;
}

public static byte[] g(byte[] bytes, int offset )
{
   int length = bytes.Length;
   byte[] reversed = new byte[length];
   int index = 0;
while (index < length){
// Reverses the byte order, so [1,2,3,4] becomes [4,3,2,1] before BitConverter reads it.
reversed[index] = bytes[length - index - 1 + offset];
index++;
}
   byte[] result;
 result = reversed;
return result;
}

protected byte[] y(int count )
{
byte[] bytes;
// Reads of up to 128 bytes return the shared scratch array, which is longer than count, so callers
// index only its first count bytes; larger reads get a fresh array from uI.
if (count <= bufferSize ){
K(scratch, count);
bytes = scratch;
}else{
    bytes = this.uI(count);
}
return bytes;
}
}
}
