/*
 * Holds the issuer CHOICE of an attribute certificate: either a plain list of general names or a
 * V2Form under tag [0] (160). Decode picks the branch by the next tag and fills exactly one field.
 * Encode writes V1Form if it is set, else V2Form, and throws PgpException when both are null.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>AttCertIssuer ::=  CHOICE  {
    ///   v1Form       GeneralNames,
    ///   v2Form [0]   IMPLICIT V2Form  }</summary>
    internal sealed class AttributeCertificateIssuer
    {
        public void Decode(Asn1Parser parser)
        {
            // Any tag other than 160 is read as a GeneralNames SEQUENCE.
            if (parser.ReadTag() == 160)
            {
                V2Form = new V2Form();
                V2Form.Decode(parser, 160);
            }
            else
            {
                V1Form = new List<GeneralName>();
                GeneralName.DecodeList(parser, V1Form);
            }
        }

        public void Encode(Asn1Builder builder)
        {
            if (V1Form != null)
            {
                GeneralName.EncodeList(V1Form, builder);
            }
            else if (V2Form != null)
            {
                V2Form.Encode(builder, 160);
            }
            else
            {
                throw new PgpException(445, "AttCertIssuer must be specified.");
            }
        }

        public List<GeneralName> V1Form = null;
        public V2Form V2Form = null;
    }
}
