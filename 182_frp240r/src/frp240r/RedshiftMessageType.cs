/*
 * Two message types, K and r, built from the strings k and m; ToString names them from dsv[1].
 */
namespace frp240r
{
  internal sealed class RedshiftMessageType : MessageType
  {
    public static RedshiftMessageType K = new RedshiftMessageType("k");
    public static RedshiftMessageType r = new RedshiftMessageType("m");

    private RedshiftMessageType(string value)
      : base(value)
    {
    }

    public override string ToString() => MessageType.dsv[1][this.d()];
  }
}
