/*
 * Encodes a SEQUENCE of a ContentInfo, an OctetStringElement payload and an IntegerElement counter
 * that may be left out. Decoding reads the first two fields. Then, once per instance, it sets
 * Counter.D to whether c returns 2, the DER INTEGER tag, at the current offset. The counter is
 * decoded, and encoded, only when Counter.M() is true.
 */
namespace Aggregates
{
    internal sealed class EncryptedContentInfo : Asn1Element
    {
        public EncryptedContentInfo() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Version.Encode(content);
            Payload.Encode(content);
            bool flag = !Counter.M();
            if (!flag)
            {
                Counter.Encode(content);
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
                offset = Payload.Decode(buffer, offset);
                flag = Payload.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    flag = counterChecked;
                    if (!flag)
                    {
                        // If no bytes remain, decoding returns here without calling H.
                        // counterChecked stays false in that case, so the check runs again on a
                        // later decode.
                        flag = offset < buffer.Length;
                        if (!flag)
                        {
                            return offset;
                        }
                        CheckCounter(buffer, offset);
                    }
                    flag = !Counter.M();
                    if (!flag)
                    {
                        offset = Counter.Decode(buffer, offset);
                    }
                    offset = H(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
        private void CheckCounter(byte[] buffer, int offset)
        {
            // The comparison result is passed straight to D, so any value other than 2 calls
            // D(false). Other presence checks in this set only ever call D(true).
            Counter.D(c(buffer, offset) == 2);
            counterChecked = true;
        }
        internal ContentInfo Version = new ContentInfo();
        internal OctetStringElement Payload = new OctetStringElement();
        internal IntegerElement Counter = new IntegerElement();
        private bool counterChecked = false;
    }
}
