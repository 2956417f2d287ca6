/*
 * Reads and writes a long kept in localValue when J is null, otherwise through J at r + 8, and
 * steps r forward in strides of 12.
 */
#pragma warning disable CS0105
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using EvdeFen.Raldebex;
namespace dds210p {
  internal sealed class LongRecord : eAu {
    private long localValue; public LongRecord(eAT buffer, int offset):base(buffer,offset) { } public LongRecord() {  }
    public long GetValue() { long value; bool hasBuffer = !(J == null); if(!hasBuffer) { value=localValue; } else { value=J.I(r + 8); } return value; }
    public void SetValue(long value) { bool hasBuffer = !(J == null); if(!hasBuffer) { localValue=value; } else { J.s(r + 8,value); } }
    public static eAg ToView(LongRecord record) { eAg view = new eAg(record.J,record.r); return view; }
    /// <summary>
    /// Moves r by count strides of 12 and returns the new value: count 3 from r 0 gives 36.
    /// </summary>
    public int Advance(int count) { r+=count*12; int offset=(r); return offset; }
  }
}
