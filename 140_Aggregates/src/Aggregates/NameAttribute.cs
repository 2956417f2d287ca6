/*
 * Encodes a SEQUENCE that starts with a VersionNumber whose value chooses the next field. Version
 * 0 selects the OctetStringChoice PrivateKey, version 2 selects the [0] primitive PublicKey, and
 * any other value selects neither. SignatureAlgorithmIdentifier and PrivateKeyAttributes follow in
 * every case. Encode and DecodeContent apply the same choice, so the version set before encoding
 * decides which key field is written.
 */
namespace Aggregates
{
    internal sealed class NameAttribute : Asn1Element
    {
        public NameAttribute() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Version.Encode(content);
            // With version 1, for example, only the version, algorithm and attributes are written,
            // even if PrivateKey or PublicKey holds data.
            bool flag = !(Version.Value == 0);
            if (!flag)
            {
                PrivateKey.Encode(content);
            }
            else
            {
                flag = !(Version.Value == 2);
                if (!flag)
                {
                    PublicKey.Encode(content);
                }
            }
            Algorithm.Encode(content);
            Attributes.Encode(content);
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
                flag = !(Version.Value == 0);
                if (!flag)
                {
                    offset = PrivateKey.Decode(buffer, offset);
                    flag = PrivateKey.X;
                    if (!flag)
                    {
                        // A key field that leaves X false returns the offset directly, skipping
                        // the algorithm, the attributes and H.
                        return offset;
                    }
                }
                else
                {
                    flag = !(Version.Value == 2);
                    if (!flag)
                    {
                        offset = PublicKey.Decode(buffer, offset);
                        flag = PublicKey.X;
                        if (!flag)
                        {
                            return offset;
                        }
                    }
                }
                // Reached after either key field decoded, or directly when the version selects
                // neither.
                offset = Algorithm.Decode(buffer, offset);
                flag = Algorithm.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    offset = Attributes.Decode(buffer, offset);
                    flag = Attributes.X;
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
            }
            return result;
        }
        internal VersionNumber Version = new VersionNumber();
        internal OctetStringChoice PrivateKey = new OctetStringChoice();
        internal ContextSpecificOctetString PublicKey = new ContextSpecificOctetString();
        internal SignatureAlgorithmIdentifier Algorithm = new SignatureAlgorithmIdentifier();
        internal PrivateKeyAttributes Attributes = new PrivateKeyAttributes();
    }
}
