using System.Windows.Forms;


#nullable disable
namespace Codec
{
  internal class ControlBinding : ActionBase
  {
    internal BitReader Primary;

    internal BitReader Secondary;

    private BitReader left = null;

    private BitReader right = null;

    public BitReader GetLeft() => this.left;

    public BitReader GetRight() => this.right;

    public ControlBinding(BitReader left, BitReader right)
    {
      this.left = left;
      this.right = right;
    }

    static ControlBinding() => PacketCodec.RegisterResourceResolver();

    internal static void SetMultiline<T0>(T0 textBox, bool multiline, int key1, short key2) where T0 : TextBoxBase
    {
      // Multiline changes only when key1 XOR key2 equals 127.
      if ((key1 ^ key2) == 127)
        textBox.Multiline = multiline;
    }

    internal static nint OpenCertificateStore<T0>(byte[] pfxBlob, T0 password, short key1, int key2) where T0 : class
    {
      // A key mismatch returns a zero handle rather than opening the store.
      if ((key2 ^ key1) != 1)
        return 0;
      // A non-string password is passed on as null.
      return nsoftware.Sys.Internal.Public.CertLib.OpenPFXStore(pfxBlob, password as string);
    }
  }
}
