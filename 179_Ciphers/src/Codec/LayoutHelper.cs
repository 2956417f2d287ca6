/*
 * Returns a padding side or a DateTime's ticks, or writes a line, choosing by XOR-ing two
 * arguments against a fixed offset and otherwise falling back.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Codec
{
  internal sealed class LayoutHelper
  {
        static LayoutHelper()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static int PickPaddingSide(ref Padding padding, short key, char selector)
        {
            // An XOR of 48 picks Left, 49 picks Right, and anything else returns 8.
            switch ((selector ^ key) - 48)
            {
                case 0:
                    return padding.Left;
                case 1:
                    return padding.Right;
                default:
                    return 8;
            }
        }

  internal static long GetTicksOrZero(ref DateTime value, char key, char selector)
  {
    if ((selector ^ key) - 64 == 0)
      return value.Ticks;
    return 0L;
  }

  internal static void WriteLineValue<T0, T1>(T1 writer, T0 value, short key, short selector) where T0 : class where T1 : TextWriter
  {
    if ((key ^ selector) - 48 == 0)
      writer.WriteLine((string) (object) value);
  }
  }
}
