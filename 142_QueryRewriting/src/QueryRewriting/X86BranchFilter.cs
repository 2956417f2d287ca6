/*
 * Converts the 32-bit operands after x86 E8 and E9 opcodes between relative and absolute form:
 * encoding adds the stream position and decoding subtracts it. Position and PrevMask carry the
 * stream offset and the recent opcode pattern between blocks. Filter returns how many leading
 * bytes are settled, leaving the last four bytes of a block for the next call.
 */
namespace QueryRewriting
{
internal sealed class X86BranchFilter : IBlockFilter
{
#region Fields
internal int PrevMask = 0;
internal int Position = 0;
#endregion
#region Methods
public void Reset()
{
PrevMask = 0;
Position = 0;
}

public int Filter(byte[] data, int length, bool encoding)
{
int processed = ConvertBranches(data, length, Position, PrevMask, encoding);
Position += processed;
return processed;
}

public byte[] GetProperties()
{
byte[] result = { };
return result;
}

public void SetProperties(byte[] properties)
{
}

private static bool IsZeroOrFF(int value)
{
value &= 0xFF;
return (value == 0x00) || (value == 0xFF);
}

private int ConvertBranches(byte[] data, int length, int position, int prevMask, bool encoding)
{
byte[] allowedStatus = { 1, 1, 1, 0, 1, 0, 0, 0 };
byte[] bitNumber = { 0, 1, 2, 2, 3, 3, 3, 3 };
int pos = 0;
int prevPos;
int mask = prevMask & 7;
// Fewer than five bytes can't hold an opcode and its operand, so nothing is settled yet.
if (length < 5)
return 0;
// Targets are measured from the end of the five-byte instruction, hence + 5.
position += 5;
prevPos = -1;
while (true)
{
int index = pos;
int end = length - 4;
// (b & 0xFE) == 0xE8 matches both 0xE8 and 0xE9.
while (index < end && (data[index] & 0xFE) != 0xE8)
index++;
pos = index;
if (index >= end)
break;
prevPos = pos - prevPos;
// mask records opcodes seen in the previous three bytes; a gap over 3 clears it.
if (prevPos > 3)
{
mask = 0;
}
else
{
mask = (mask << (prevPos - 1)) & 7;
if (mask != 0)
{
byte check = data[index + 4 - bitNumber[mask]];
if (allowedStatus[mask] == 0 || IsZeroOrFF(check))
{
prevPos = pos;
mask = ((mask << 1) & 7) | 1;
pos++;
continue;
}
}
}

prevPos = pos;
// Only operands whose top byte is 0x00 or 0xFF are converted; any other byte is treated as a
// non-branch.
if (IsZeroOrFF(data[index + 4]))
{
long source = ((data[index + 4] << 24) & 0xFF000000L) | ((data[index + 3] << 16) & 0xFF0000) | ((data[index + 2] << 8) & 0xFF00) | (data[index + 1] & 0xFF);
int value = (int)source;
int target;
while (true)
{
if (encoding)
target = position + pos + value;
else
target = value - (position + pos);
// With mask set, the loop repeats while the byte chosen by bitNumber is 0x00 or 0xFF, flipping the
// target's low bits to form the next value.
if (mask == 0)
break;
int shift = bitNumber[mask] * 8;
int top = (target >> (24 - shift)) & 0xFF;
if (!IsZeroOrFF(top))
break;
value = target ^ ((1 << (32 - shift)) - 1);
}

// The top byte becomes 0x00 or 0xFF from bit 24 of target: bit 24 set gives 0xFF.
data[index + 4] = (byte)(~(((target >> 24) & 1) - 1) & 0xFF);
data[index + 3] = (byte)((target >> 16) & 0xFF);
data[index + 2] = (byte)((target >> 8) & 0xFF);
data[index + 1] = (byte)(target & 0xFF);
pos += 5;
}
else
{
mask = ((mask << 1) & 7) | 1;
pos++;
}
}

prevPos = pos - prevPos;
// Carries the mask shifted by the distance from the last opcode to the block end, so the next
// block continues the pattern.
PrevMask = prevPos > 3 ? 0 : ((mask << (prevPos - 1)) & 7);
return pos;
}

#endregion
}
}
