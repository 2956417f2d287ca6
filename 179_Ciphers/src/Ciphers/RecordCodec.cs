/*
 * Decodes a frame made of a Header followed by a Body, and encodes both back into a nested
 * BerStream tagged with Channel. ReadChunk is resumable: it returns the current offset whenever a
 * part is incomplete, and only skips the frame's remaining bytes once both parts are done. The
 * static helpers perform their action only when two key arguments XOR to a fixed constant, and
 * otherwise return null or 4.
 */
using System;
using System.Text;
using System.Windows.Forms;
namespace Ciphers
{
    internal sealed class RecordCodec : FrameReader
    {
        internal FileTimeStream Header = new FileTimeStream();

        internal AccessRuleHelper Body = new AccessRuleHelper();

        public RecordCodec()
        {
            Channel = 48;
        }

        public override void Serialize(BerStream stream)
        {
            BerStream content = new BerStream();
            this.Header.Serialize(content);
            this.Body.Serialize(content);
            content.SetStateLength(this.Channel);
            stream.WriteSegment(content.EncodeToSegment());
        }

        protected internal override int ReadChunk(byte[] buffer, int offset)
        {
            offset = this.Header.ReadFrame(buffer, offset);
            // Body is never touched until Header completes, so partial data always resumes in the
            // right part.
            if (!((FrameReader) this.Header).Completed)
            {
                return offset;
            }

            offset = this.Body.ReadFrame(buffer, offset);
            if (!this.Body.Completed)
            {
                return offset;
            }

            // Only reached once both parts are complete; any trailing bytes of the frame are
            // passed over.
            return this.SkipBytes(buffer, offset);
        }

        [System.Security.SecuritySafeCritical]
        static RecordCodec()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static byte[] ToBytes(int value, int key1, char key2)
        {
            if ((key1 ^ key2) - 75 == 0)
            {
                // BitConverter uses the machine's byte order, so the result differs between
                // little- and big-endian hosts.
                return System.BitConverter.GetBytes(value);
            }

            return null;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Security.Cryptography.X509Certificates.PublicKey GetPublicKey<T0>(T0 certificate, int key1, short key2)
            where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2
        {
            if ((key1 ^ key2) - 50 == 0)
            {
                return certificate.PublicKey;
            }

            return null;
        }

        [System.Security.SecuritySafeCritical]
        internal static int GetDay(ref System.DateTime date, char key1, short key2)
        {
            if ((key2 ^ key1) - 80 == 0)
            {
                return date.Day;
            }

            return 4;
        }

        /// <summary>
        /// Auto layout lets the runtime reorder the two fields, so this struct cannot be passed to
        /// native code by layout.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct Span
        {
            internal KeyPair Offset;
            internal FileLocator Length;
        }
    }
}
