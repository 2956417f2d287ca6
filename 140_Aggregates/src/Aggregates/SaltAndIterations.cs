/*
 * Encodes a SEQUENCE of an octet-string Salt and an integer Iterations. Decoding reads them in
 * that order and returns early when either leaves X false. AlgorithmIdentifier2 decodes this as
 * Parameters for three OIDs.
 */
namespace Aggregates
{
    internal sealed class SaltAndIterations : Asn1Element
    {
        public SaltAndIterations() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Salt.Encode(content);
            Iterations.Encode(content);
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = Salt.Decode(buffer, offset);
            int result;
            bool flag = Salt.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = Iterations.Decode(buffer, offset);
                flag = Iterations.X;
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
        internal OctetStringElement Salt = new OctetStringElement();
        internal IntegerElement Iterations = new IntegerElement();
    }
}
