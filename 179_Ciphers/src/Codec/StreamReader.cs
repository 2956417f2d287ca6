/*
 * Writes and reads two FlagParser stages, Upstream then Downstream, as one BER element tagged with
 * outputOffset, which the constructor sets to 48. Decoding keeps that same order and calls
 * DecodeGroup only once both stages are complete. DeleteCertificate is a key-guarded call to
 * WinSSL.CertDeleteCertificateFromStore.
 */
using nsoftware.Sys.Internal.Public;

namespace Codec
{
    internal sealed class StreamReader : Base64Decoder
    {
        internal FlagParser Upstream = new FlagParser();
        internal FlagParser Downstream = new FlagParser();
        public StreamReader()
        {
            outputOffset = 48;
        }

        public override void WriteTo(BerCodec target)
        {
            BerCodec content = new BerCodec();
            Upstream.WriteTo(content);
            Downstream.WriteTo(content);
            content.WriteTag(outputOffset);
            target.Write(content.ReadHeader());
        }

        /// <summary>
        /// An incomplete Upstream returns before Downstream reads any bytes, so the returned offset
        /// always lies inside the first stage that has not finished.
        /// </summary>
        protected internal override int DecodeTail(byte[] data, int offset)
        {
            offset = Upstream.DecodeBytes(data, offset);
            if (!Upstream.isComplete)
            {
                return offset;
            }

            offset = Downstream.DecodeBytes(data, offset);
            if (!Downstream.isComplete)
            {
                return offset;
            }

            return DecodeGroup(data, offset);
        }

        static StreamReader()
        {
            PacketCodec.RegisterResourceResolver();
        }

        /// <summary>
        /// A failed key check returns true without calling WinSSL.
        /// </summary>
        internal static bool DeleteCertificate(nint handle, char key1, short key2)
        {
            if ((key2 ^ key1) == 67)
            {
                return WinSSL.CertDeleteCertificateFromStore(handle);
            }

            return true;
        }
    }
}
