/*
 * Encodes a SEQUENCE of a VersionNumber, a ContentInfo2 and an EncryptedContentInfo that may be
 * left out. Decoding reads the first two in order and then decides whether the third is present.
 * With no bytes left it calls EncryptedContent.D(false). Otherwise CheckEncryptedContent calls
 * D(true) when c returns 48 at the current offset. The third part is decoded or encoded only when
 * EncryptedContent.M() is true.
 */
namespace Aggregates
{
    internal sealed class AuthenticatedSafe : Asn1Element
    {
        public AuthenticatedSafe() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Version.Encode(content);
            Data.Encode(content);
            bool flag = !EncryptedContent.M();
            if (!flag)
            {
                EncryptedContent.Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = Version.Decode(buffer, offset);
            int result;
            bool flag = Version.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = Data.Decode(buffer, offset);
                flag = Data.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    flag = encryptedContentChecked;
                    if (!flag)
                    {
                        // When offset has reached the buffer end, D(false) is called but
                        // encryptedContentChecked stays false, so a later decode on this instance
                        // repeats the test.
                        flag = offset < buffer.Length;
                        if (!flag)
                        {
                            EncryptedContent.D(false);
                        }
                        else
                        {
                            CheckEncryptedContent(buffer, offset);
                        }
                    }
                    flag = !EncryptedContent.M();
                    if (!flag)
                    {
                        offset = EncryptedContent.Decode(buffer, offset);
                    }
                    offset = H(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
        private void CheckEncryptedContent(byte[] buffer, int offset)
        {
            // Any value other than 48 leaves D uncalled, so EncryptedContent keeps whatever
            // setting it already had. The flag is set either way.
            bool flag = !(c(buffer, offset) == 48);
            if (!flag)
            {
                EncryptedContent.D(true);
            }
            encryptedContentChecked = true;
        }
        internal VersionNumber Version = new VersionNumber();
        internal ContentInfo2 Data = new ContentInfo2();
        internal EncryptedContentInfo EncryptedContent = new EncryptedContentInfo();
        /// <summary>
        /// Once set, this flag makes later decodes skip both the end-of-buffer test and
        /// CheckEncryptedContent.
        /// </summary>
        private bool encryptedContentChecked = false;
    }
}
