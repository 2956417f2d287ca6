/*
 * Handles message type r by passing its whole body to the connection's OGX reassembler; it keeps
 * no payload.
 */
using System;

#nullable disable
namespace frp240r
{
  internal sealed class OGA : OGr
  {
    public override MessageType AK() => (MessageType) RedshiftMessageType.r;

    protected internal override byte[] TH(byte[] data, YJS connection)
    {
      OGX ogx = connection.eC();
      if (ogx == null)
        throw new Exception("Protocol error.");
      ogx.L(data, 0, data.Length);
      return (byte[]) null;
    }
  }
}
