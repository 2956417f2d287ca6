/*
 * Encodes a SEQUENCE of three optional fields tagged [0] HashAlgorithm (160), [1] MaskGenAlgorithm
 * (161) and [2] SourceAlgorithm (162). DecodeContent checks each tag in that order with c at the
 * current offset, and decodes a field only when its tag is found there. Encode leaves out the
 * first two fields when their identifier equals 1.3.14.3.2.26, which is the identifier the
 * constructor gives HashAlgorithm. It leaves out the third when its identifier is null or empty.
 */
namespace Aggregates
{
    internal sealed class RsaesOaepParameters : ObjectIdentifierElement
    {
        public RsaesOaepParameters() {k = 48; HashAlgorithm.Algorithm.Identifier = "1.3.14.3.2.26";}
        protected internal override void DecodeBody()
        {
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            Asn1Element wrapper;
            int result;
            bool flag = !(c(buffer, offset) == 160);
            if (!flag)
            {
                // The wrapper is decoded under tag 160, and its gas value goes into a new
                // AlgorithmIdentifier2 through c, replacing the constructor's default.
                wrapper = new Asn1Element();
                wrapper.F(160);
                offset = wrapper.Decode(buffer, offset);
                HashAlgorithm = new AlgorithmIdentifier2();
                HashAlgorithm.c(wrapper.gas);
            }
            // Each check reads the offset left by the previous one, so fields must appear in [0],
            // [1], [2] order. A [0] field placed after [1] is left unread.
            flag = !(c(buffer, offset) == 161);
            if (!flag)
            {
                wrapper = new Asn1Element();
                wrapper.F(161);
                offset = wrapper.Decode(buffer, offset);
                MaskGenAlgorithm = new MaskGenAlgorithm();
                MaskGenAlgorithm.c(wrapper.gas);
            }
            flag = !(c(buffer, offset) == 162);
            if (!flag)
            {
                wrapper = new Asn1Element();
                wrapper.F(162);
                offset = wrapper.Decode(buffer, offset);
                SourceAlgorithm = new AlgorithmIdentifier2();
                SourceAlgorithm.c(wrapper.gas);
            }
            // X is set true even when none of the three tags matched, in which case the offset
            // comes back unchanged.
            X = true;
            result = offset;
            return result;
        }
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Asn1Writer field;
            bool flag = HashAlgorithm.Algorithm.Identifier.Equals("1.3.14.3.2.26");
            if (!flag)
            {
                field = new Asn1Writer();
                HashAlgorithm.Encode(field);
                field.H(160);
                content.a(field.nu());
            }
            // The mask field is compared through the identifier inside
            // MaskGenAlgorithm.Parameters, not MaskGenAlgorithm's own identifier.
            flag = MaskGenAlgorithm.Parameters.Algorithm.Identifier.Equals("1.3.14.3.2.26");
            if (!flag)
            {
                field = new Asn1Writer();
                MaskGenAlgorithm.Encode(field);
                field.H(161);
                content.a(field.nu());
            }
            // The source algorithm [2] is written only when it has been set.
            flag = string.IsNullOrEmpty(SourceAlgorithm.Algorithm.Identifier);
            if (!flag)
            {
                field = new Asn1Writer();
                SourceAlgorithm.Encode(field);
                field.H(162);
                content.a(field.nu());
            }
            content.H(k);
            writer.a(content.nu());
        }
        internal AlgorithmIdentifier2 HashAlgorithm = new AlgorithmIdentifier2();
        internal MaskGenAlgorithm MaskGenAlgorithm = new MaskGenAlgorithm();
        internal AlgorithmIdentifier2 SourceAlgorithm = new AlgorithmIdentifier2();
    }
}
