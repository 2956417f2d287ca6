/*
 * Delta filter: encoding replaces each byte with its difference from the byte Distance positions
 * earlier, and decoding adds that byte back, both modulo 256. History carries the last Distance
 * bytes between calls, so successive blocks behave as one continuous stream until Reset clears it.
 */
using System;
namespace QueryRewriting
{
internal sealed class DeltaFilter : IBlockFilter
{
#region Fields
// Delta distance in bytes
internal int Distance = 1;
// Buffer to hold the history
internal byte[] History = new byte[256];
#endregion
#region Methods
private void ClearHistory()
{
int index = 0;
while (index < 256)
{
History[index] = unchecked((byte)(unchecked((int)(0x00))));
++index;
}
}

public void Reset()
{
ClearHistory();
}

public int Filter(byte[] data, int length, bool encoding)
{
int result;
if (encoding)
Encode(History, Distance, data, length);
else
Decode(History, Distance, data, length);
// Every byte is converted, so the returned count always equals length.
result = length;
return result;
}

public byte[] GetProperties()
{
byte[] properties = { unchecked((byte)(Distance - 1)) };
byte[] result = properties;
return result;
}

public void SetProperties(byte[] properties)
{
// A byte b gives Distance 1 + b, so 0 means 1 and 0xFF means 256, the size of History. A null or
// empty array keeps the current Distance.
if (properties != null && properties.Length > 0)
Distance = 1 + (properties[0] & unchecked((int)(0xFF)));
}

private static void Encode(byte[] history, int distance, byte[] data, int length)
{
byte[] recent = new byte[256];
Copy(recent, 0, history, 0, distance);
int slot = 0;
int index = 0;
while (index < length)
{
slot = 0;
while (slot < distance && index < length)
{
byte value = data[index];
// With distance 2 and zero history, data 10, 20, 13, 25 encodes to 10, 20, 3, 5.
data[index] = unchecked((byte)(value - recent[slot]));
recent[slot] = value;
index++;
slot++;
}
}

// Rotates recent so that the next call's slot 0 meets the byte exactly Distance back. With
// distance 4 and 6 bytes, slot ends at 2, and History becomes bytes 2, 3, 4, 5.
if (slot == distance)
slot = 0;
Copy(history, 0, recent, slot, distance - slot);
Copy(history, distance - slot, recent, 0, slot);
}

private static void Copy(byte[] target, int targetOffset, byte[] source, int sourceOffset, int count)
{
int index = 0;
while (index < count)
{
target[targetOffset + index] = source[sourceOffset + index];
++index;
}
}

private static void Decode(byte[] history, int distance, byte[] data, int length)
{
byte[] recent = new byte[256];
Copy(recent, 0, history, 0, distance);
int slot = 0;
int index = 0;
while (index < length)
{
slot = 0;
while (slot < distance && index < length)
{
recent[slot] = (data[index] = unchecked((byte)((recent[slot] + data[index]) & unchecked((int)(0xFF)))))
;
++index;
++slot;
}
}

if (slot == distance)
slot = 0;
Copy(history, 0, recent, slot, distance - slot);
Copy(history, distance - slot, recent, 0, slot);
}
#endregion
}
}
