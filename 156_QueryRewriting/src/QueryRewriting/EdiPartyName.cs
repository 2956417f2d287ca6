/*
 * Reads and writes an EDI party name inside an element whose tag the caller supplies (165 from
 * GeneralName). The optional name assigner and the party name are kept as raw element bytes.
 */
namespace QueryRewriting
{
    /// <summary> EDIPartyName: optional name assigner and party name.</summary>
    internal sealed class EdiPartyName
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            // The assigner is recognised only by its [0] tag (160). Otherwise the next element is
            // taken as the party name, and NameAssigner stays null.
            if (parser.ReadTag() == 160)
            {
                NameAssigner = parser.ReadOctetString();
            }
            this.PartyName = parser.ReadOctetString();

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            if (NameAssigner != null)
            {
                // Both parts were stored as whole elements, so they go back as raw content and are
                // not wrapped again.
                builder.WriteRawContent(NameAssigner);			// optional
            }
            builder.WriteRawContent(this.PartyName);

            builder.EndElement();
        }

        public byte[] NameAssigner = null;
        public byte[] PartyName = CryptoSettings.a;
    }
}
