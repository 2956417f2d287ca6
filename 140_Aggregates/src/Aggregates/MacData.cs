/*
 * Encodes a SEQUENCE of an octet-string salt followed by an integer iteration count. Decoding
 * reads them in that order and returns the offset reached as soon as either leaves X false, so H
 * runs only once both fields have decoded.
 */
namespace Aggregates
{
    internal sealed class MacData : Asn1Element
    {
        public MacData() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            MacSalt.Encode(content);
            IterationCount.Encode(content);
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = MacSalt.Decode(buffer, offset);
            int result;
            bool flag = MacSalt.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = IterationCount.Decode(buffer, offset);
                flag = IterationCount.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    offset = H(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
        internal OctetStringElement MacSalt = new OctetStringElement();
        internal IntegerElement IterationCount = new IntegerElement();
    }
}
