/*
 * Encodes and decodes a two-part record, Scanner followed by Utils, wrapped in one segment under
 * Channel. Serialize writes both parts into a scratch stream and then wraps it. ReadChunk reads
 * the parts in that same order and stops at the current offset while a part is still incomplete.
 * The static helpers parse, convert and configure single values and do not touch the instance
 * state.
 */
using System;
using System.Globalization;
using System.Security;
using System.Windows.Forms;

#nullable disable
namespace Ciphers
{
  internal sealed class ReadProcessor : FrameReader
  {
    internal DateFormatter Scanner = new DateFormatter();
    internal CertificateUtils Utils = new CertificateUtils();
    
    public ReadProcessor()
    {
      // Serialize uses this value as the state length tag for the outer segment.
      this.Channel = 48;
    }
    
    public override void Serialize(BerStream output)
    {
      // The parts go into a separate stream first, so their full length is known before the outer
      // segment is written.
      BerStream stream = new BerStream();
      this.Scanner.Serialize(stream);
      this.Utils.Serialize(stream);
      stream.SetStateLength(this.Channel);
      output.WriteSegment(stream.EncodeToSegment());
    }
    
    protected internal override int ReadChunk(byte[] data, int offset)
    {
      offset = this.Scanner.ReadFrame(data, offset);
      // Utils is read only after Scanner reports completion, so reading never moves past a partly
      // read Scanner.
      if (!this.Scanner.Completed)
        return offset;
      offset = this.Utils.ReadFrame(data, offset);
      if (!this.Utils.Completed)
        return offset;
      // Once both parts are complete, SkipBytes handles whatever bytes remain.
      return this.SkipBytes(data, offset);
    }
    
    [SecuritySafeCritical]
    static ReadProcessor()
    {
      ResourceProvider.RegisterResourceResolver();
    }
    
    [SecuritySafeCritical]
    internal static long ParseLong<T>(
      T value,
      NumberStyles styles,
      char reserved1,
      int reserved2)
      where T : class
    {
      return long.Parse((string)(object)value, styles);
    }
    
    [SecuritySafeCritical]
    internal static Type ResolveType<T>(T value, char reserved1, short reserved2)
    {
      return ((object)value).GetType();
    }

    [SecuritySafeCritical]
    internal static int ToInt(Decimal value, int reserved1, short reserved2)
    {
      // The explicit cast truncates toward zero, so 2.9m gives 2, and it throws OverflowException
      // outside the int range.
      return (int)value;
    }

    [SecuritySafeCritical]
    internal static void ConfigureTextBox<T>(T textBox, bool usePasswordChar, int reserved1, short reserved2) where T : TextBox
    {
      textBox.UseSystemPasswordChar = usePasswordChar;
    }
  }
}
