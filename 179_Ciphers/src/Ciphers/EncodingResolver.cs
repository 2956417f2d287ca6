/*
 * Maps a key pair to a text encoding by using values read from two static tables. It also gives
 * gated access to a certificate's signature algorithm and to clicking a tool-strip item. Each
 * static method acts only when its arguments XOR to a fixed value, and otherwise it returns null
 * or does nothing.
 */
namespace Ciphers
{
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Windows.Forms;
    using MelmeTro.core.j2cs;

    internal sealed class EncodingResolver : ChecksumProcessor2
    {
        public EncodingResolver()
        {
        }
    
        [SecuritySafeCritical]
        static EncodingResolver()
        {
            ResourceProvider.RegisterResourceResolver();
        }
    
        [SecuritySafeCritical]
        internal static Encoding ResolveEncoding(short b, short c)
        {
            int state;
            // c XOR b selects the source. At 12 the state is JavaVector.Buffer[42] minus 134, at
            // 13 it is ByteTableA.Data[477] minus 240, and any other value returns null. The state
            // then selects BigEndianUnicode for 11 and Default for 4 or 8. Every other state gives
            // null.
            switch ((c ^ b) - 12)
            {
                case 0:
                    state = JavaVector.Buffer[42] - 134;
                    break;

                case 1:
                    state = ByteTableA.Data[477] - 240;
                    break;

                default:
                    return null;
            }
            if (state == 11)
            {
                return Encoding.BigEndianUnicode;
            }
            if (state == 4 || state == 8)
            {
                return Encoding.Default;
            }
            return null;
        }

        [SecuritySafeCritical]
        internal static Oid GetSignatureOid<T0>(T0 b, char c, short e) where T0 : X509Certificate2
        {
            if (((e ^ c) - 79) != 0)
            {
                return null;
            }
            return b.SignatureAlgorithm;
        }

        [SecuritySafeCritical]
        internal static void ClickItem<T0>(T0 b, char c, short e) where T0 : ToolStripItem
        {
            if (((c ^ e) - 70) == 0)
            {
                b.PerformClick();
            }
        }
    }
}
