/*
 * Handles message type K by discarding its body, so it keeps no payload.
 */
#nullable disable

namespace frp240r
{
  internal sealed class OGE : OGr
  {
    public override MessageType AK() => (MessageType) RedshiftMessageType.K;

    protected internal override byte[] TH(byte[] data, YJS connection) => (byte[]) null;
  }
}
