/*
 * Reads and writes the holder of an attribute certificate: a SEQUENCE of three optional
 * context-tagged parts, a base certificate ID [0], entity names [1] and an object digest [2].
 * Decode checks the parts strictly in that order, so a part is found only if it comes after the
 * ones before it. Encode writes the non-null parts in the same order, and with all three null it
 * writes an empty SEQUENCE.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary> Holder of an attribute certificate</summary>
    internal sealed class Holder
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            // Each check first confirms that children remain, so an empty SEQUENCE leaves all
            // three fields null.
            if (parser.HasMoreChildren() && parser.ReadTag() == 160)
            {
                BaseCertificateId = new ParameterBlock();
                BaseCertificateId.Decode(parser, 160);
            }

            if (parser.HasMoreChildren() && parser.ReadTag() == 161)
            {
                this.EntityName = new List<GeneralName>();
                // The names sit directly under the [1] tag, so DecodeList is given 161 instead of
                // its SEQUENCE default.
                GeneralName.DecodeList(parser, 161, this.EntityName);
            }

            if (parser.HasMoreChildren() && parser.ReadTag() == 162)
            {
                ObjectDigestInfo = new ObjectDigestInfo();
                ObjectDigestInfo.Decode(parser, 162);
            }

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            if (BaseCertificateId != null)
            {
                BaseCertificateId.Encode(builder, 160);	// base certificate
            }

            if (this.EntityName != null)
            {
                GeneralName.EncodeList(this.EntityName, 161, builder); // Name
            }

            if (ObjectDigestInfo != null)
            {
                ObjectDigestInfo.Encode(builder, 162);	// objectDigest
            }

            builder.EndSequence();
        }

        public ParameterBlock BaseCertificateId = null; // [0] IssuerSerial OPTIONAL
        public List<GeneralName> EntityName = null;	// [1] GeneralNames OPTIONAL
        public ObjectDigestInfo ObjectDigestInfo = null;  // [2] ObjectDigestInfo OPTIONAL
    }
}
