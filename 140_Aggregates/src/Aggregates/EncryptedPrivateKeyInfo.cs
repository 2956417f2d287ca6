/*
 * Encodes a SEQUENCE of a VersionNumber, an OidPlaceholder, a NullPlaceholder, an
 * AttributeValueSet marked with 160 that may be left out, and trailing raw bytes held in
 * EncryptedData. Decoding fixes the end of its content before reading the three fixed fields, and
 * finishes with H straight away if they end exactly there. Otherwise it runs CheckAttributes once
 * per instance, decodes the set when Attributes.M() is true, and copies the bytes left before the
 * end into EncryptedData. Encode writes the same fields in the same order.
 */
namespace Aggregates
{
    internal class EncryptedPrivateKeyInfo : Asn1Element
    {
        /// <summary>
        /// The attribute set starts with D(false) and k = 160, so only CheckAttributes finding 160
        /// marks it with D(true).
        /// </summary>
        public EncryptedPrivateKeyInfo() {k = 48; Attributes.D(false); Attributes.k = 160;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Version.Encode(content);
            Algorithm.Encode(content);
            Parameters.Encode(content);
            bool flag = !Attributes.M();
            if (!flag)
            {
                // F(160) is reapplied on every encode, just before the set is written.
                Attributes.F(160);
                Attributes.Encode(content);
            }
            // The raw bytes go through u with no wrapping of their own, and are skipped entirely
            // when EncryptedData is null.
            flag = EncryptedData == null;
            if (!flag)
            {
                content.u(EncryptedData);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            // end is computed before any child moves offset. Content starting at 10 with f equal
            // to 40 gives end 50.
            int end = offset + this.f;
            offset = Version.Decode(buffer, offset);
            int result;
            bool flag = Version.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = Algorithm.Decode(buffer, offset);
                flag = Algorithm.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    offset = Parameters.Decode(buffer, offset);
                    flag = Parameters.X;
                    if (!flag)
                    {
                        result = offset;
                    }
                    else
                    {
                        flag = !(offset == end);
                        if (!flag)
                        {
                            offset = H(buffer, offset);
                            result = offset;
                        }
                        else
                        {
                            flag = attributesChecked;
                            if (!flag)
                            {
                                // With no bytes left, this returns without calling H, and
                                // attributesChecked stays false.
                                flag = offset < buffer.Length;
                                if (!flag)
                                {
                                    return offset;
                                }
                                CheckAttributes(buffer, offset);
                            }
                            flag = !Attributes.M();
                            if (!flag)
                            {
                                offset = Attributes.Decode(buffer, offset);
                            }
                            // Bytes are copied only when some remain before end and end fits
                            // inside the buffer. Offset 44 with end 50 copies 6 bytes and moves
                            // offset to 50. If end lies past the buffer, nothing is copied and
                            // offset stays where the attributes ended.
                            flag = offset >= end || end > buffer.Length;
                            if (!flag)
                            {
                                EncryptedData = Asn1Utils.M(buffer, offset, end - offset);
                                offset = end;
                            }
                            offset = H(buffer, offset);
                            result = offset;
                        }
                    }
                }
            }
            return result;
        }
        private void CheckAttributes(byte[] buffer, int offset)
        {
            // Any value other than 160 leaves the D(false) from the constructor in place.
            bool flag = !(c(buffer, offset) == 160);
            if (!flag)
            {
                Attributes.D(true);
            }
            attributesChecked = true;
        }
        internal VersionNumber Version = new VersionNumber();
        internal OidPlaceholder Algorithm = new OidPlaceholder();
        internal NullPlaceholder Parameters = new NullPlaceholder();
        internal AttributeValueSet Attributes = new AttributeValueSet();
        internal byte[] EncryptedData = null;
        private bool attributesChecked = false;
    }
}
