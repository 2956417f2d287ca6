/*
 * Reads and writes the second form of an attribute certificate issuer inside an element whose tag
 * the caller supplies (160 from AttributeCertificateIssuer). It holds optional issuer names, an
 * optional base certificate ID [0] and optional object digest info [1]. Decode checks each part in
 * that order, and only while children remain. Encode writes the non-null parts in the same order,
 * so an object with all three null encodes as an empty element.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    ///  V2Form ::= SEQUENCE {
    ///     issuerName            GeneralNames OPTIONAL,
    ///     baseCertificateID [0] IssuerSerial OPTIONAL,
    ///     objectDigestInfo  [1] ObjectDigestInfo OPTIONAL }
    /// </summary>
    internal sealed class V2Form
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            // Issuer names are a plain SEQUENCE (48) of GeneralName, with no context tag.
            if (parser.HasMoreChildren() && parser.ReadTag() == 48)
            {		// Issuer name
                IssuerName = new List<GeneralName>();
                GeneralName.DecodeList(parser, IssuerName);
            }
            if (parser.HasMoreChildren() && parser.ReadTag() == 160)
            {	// baseCertificateID
                this.BaseCertificateId = new ParameterBlock();
                // The base certificate ID uses tag 160 in place of its own SEQUENCE header, inside
                // this element's tag.
                this.BaseCertificateId.Decode(parser, 160);
            }
            if (parser.HasMoreChildren() && parser.ReadTag() == 161)
            {	// objectDigestInfo
                this.ObjectDigestInfo = new ObjectDigestInfo();
                // Here the object digest info is [1] (161), whereas Holder puts it under [2].
                this.ObjectDigestInfo.Decode(parser, 161);
            }
            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            if (IssuerName != null)
            {
                GeneralName.EncodeList(IssuerName, builder);
            }
            if (this.BaseCertificateId != null)
            {
                this.BaseCertificateId.Encode(builder, 160);
            }
            if (this.ObjectDigestInfo != null)
            {
                this.ObjectDigestInfo.Encode(builder, 161);
            }

            builder.EndElement();
        }

        public List<GeneralName> IssuerName = null;
        public ParameterBlock BaseCertificateId = null;
        public ObjectDigestInfo ObjectDigestInfo = null;
    }
}
