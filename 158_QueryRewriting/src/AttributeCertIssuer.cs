/*
 * Holds one of two issuer forms for an attribute certificate and moves it between the parser and
 * the builder. Decode picks the form by peeking at the next tag, and Encode writes whichever field
 * is set.
 */
namespace QueryRewriting
{
    internal sealed class AttributeCertIssuer
    {
        public System.Collections.Generic.List<GeneralName> IssuerNames = null;
        public V2IssuerForm V2Form = null;

        public void Decode(AsnParser parser)
        {
            // A 0xA0 tag selects the V2 form; any other tag is read as a plain GeneralName list.
            if (parser.PeekTag() == 0xA0)
            {
                this.V2Form = new V2IssuerForm();
                this.V2Form.Decode(parser, 0xA0);
            }
            else
            {
                this.IssuerNames = new System.Collections.Generic.List<GeneralName>();

                GeneralName.DecodeList(parser, this.IssuerNames);
            }
        }

        public void Encode(AsnBuilder builder)
        {
            // If both fields are set, the name list wins and V2Form is not written.
            if (this.IssuerNames != null)
            {
                GeneralName.EncodeList(this.IssuerNames, builder);
            }
            else if (this.V2Form != null)
            {
                this.V2Form.Encode(builder, 0xA0);
            }
            else
            {
                throw new As4Exception(445, "AttCertIssuer must be specified.");
            }
        }

    }
}
