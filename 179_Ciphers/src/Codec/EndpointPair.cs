using System.Globalization;


#nullable disable
namespace Codec
{
  internal sealed class EndpointPair : ActionBase
  {
    private BitReader first = null;

    private BitReader second = null;

    /// <summary>
    /// Either reader may be null; nothing is checked here.
    /// </summary>
    public EndpointPair(BitReader first, BitReader second)
    {
      this.first = first;
      this.second = second;
    }

    public BitReader GetFirst() => this.first;

    public BitReader GetSecond() => this.second;

    static EndpointPair() => PacketCodec.RegisterResourceResolver();

    internal static CultureInfo CultureFor(int key1, short key2)
    {
      // Returns the invariant culture only when the keys XOR to 36, otherwise null, so callers
      // must handle null.
      return (key2 ^ key1) == 36 ? CultureInfo.InvariantCulture : null;
    }
  }
}
