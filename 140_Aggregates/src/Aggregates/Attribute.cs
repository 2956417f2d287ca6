/*
 * Encodes a SEQUENCE made of an AttributeType identifier followed by an AttributeValues set.
 * Decoding reads them in that order and returns the offset reached as soon as either child leaves
 * X false, so H runs only after both children decode.
 */
namespace Aggregates
{
    internal class Attribute : Asn1Element
    {
        public Attribute() {k = 48;}
        /// <summary>
        /// Encodes the provided Attribute to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            TypeId.Encode(content);
            Values.Encode(content);
            // This encoder finishes the content with nk() rather than H(k) before appending it to
            // the outer writer, unlike most encoders in this set.
            content.nk();
            writer.a(content.nu());
        }
        /// <summary>
        /// Decodes the provided byte array to the Attribute data type.
        /// </summary>
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = TypeId.Decode(buffer, offset);
            int result;
            bool flag = TypeId.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = Values.Decode(buffer, offset);
                flag = Values.X;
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
        internal AttributeType TypeId = new AttributeType();
        internal AttributeValues Values = new AttributeValues();
    }
}
