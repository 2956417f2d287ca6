/*
 * Holds two small static helpers that act only when a check on their last two arguments passes.
 */
namespace Codec {
    using kwo170F;
    using MelmeTro.core.j2cs;
    using System;
    using System.Text;

    internal sealed class EncodingHelper {
        internal byte[] Data;
        internal int Position;

        static EncodingHelper() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static void LogError<T0, T1>(T1 b, T0 c, short e, char h) where T0 : Exception where T1 : class {
            int i = 0;
            // Logs only when h XOR e equals 0x5c; for example, e = 0 with h = 0x5c logs, and any
            // other pair does nothing.
            switch ((h ^ e) - 0x5c ^ i) {
                case 0:
                    Qog.e(b as string, c);
                    break;
            }
        }

        internal static int GetCodePage<T0>(T0 b, short c, short e) where T0 : Encoding {
            int h = 0;
            // The code page comes back only when c XOR e equals 0x76, for example c = 0x70 and e =
            // 0x06.
            switch ((c ^ e) - 0x76 ^ h) {
                case 0:
                    return b.CodePage;
            }
            // Every other pair of arguments returns 7, whatever encoding b is.
            return 7;
        }
    }
}
