using System.IO;


#nullable disable
namespace Codec
{
  internal sealed class ExtendedBinding : ControlBinding
  {
    private BitReader host { get; set; }

    private BitReader user { get; set; }

    private Block40.StateHolder state { get; set; }

    public BitReader GetServer() => this.state.Ⴈ;

    public BitReader GetBackup() => this.state.Ⴀ;

    public BitReader GetHost() => this.host;

    public BitReader GetPort() => this.Primary;

    public BitReader GetUser() => this.user;

    public BitReader GetPassword() => this.Secondary;

    public ExtendedBinding(
      BitReader left,
      BitReader server,
      BitReader right,
      BitReader backup,
      BitReader host,
      BitReader port,
      BitReader user,
      BitReader password)
      : base(left, right)
    {
      // The holder must exist before server and backup are stored in it; every field is cleared
      // first, then assigned.
      this.state = new Block40.StateHolder();
      this.state.Ⴈ = null;
      this.state.Ⴀ = null;
      this.host = null;
      // Port and password reuse the base Primary and Secondary fields, so writing either field
      // elsewhere changes what GetPort and GetPassword return.
      this.Primary = null;
      this.user = null;
      this.Secondary = null;
      this.state.Ⴈ = server;
      this.state.Ⴀ = backup;
      this.host = host;
      this.Primary = port;
      this.user = user;
      this.Secondary = password;
    }

    static ExtendedBinding() => PacketCodec.RegisterResourceResolver();

    internal static long GetStreamLength<T0>(T0 stream, short key1, char key2) where T0 : Stream
    {
      // With non-matching keys the stream is not read and 12 is returned, so the result is not
      // always the real length.
      return (key2 ^ key1) == 68 ? stream.Length : 12L;
    }
  }
}
