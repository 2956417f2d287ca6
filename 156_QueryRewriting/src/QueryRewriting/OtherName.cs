/*
 * Reads and writes the other-name form of a GeneralName inside an element whose tag the caller
 * supplies (160 from GeneralName). It holds a type OID and a value kept as raw element bytes,
 * which Encode writes back unchanged.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// OtherName as defined in RFC 2459
    /// </summary>
    internal sealed class OtherName
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            TypeId = parser.ReadOid();		// object identifier
            // The value is not decoded, so how it is read depends on TypeId and is left to
            // callers.
            Value = parser.ReadOctetString();		// value

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteOidString(TypeId);			// object identifier
            builder.WriteRawContent(Value);		// value

            builder.EndElement();
        }

        public String TypeId = "";
        public byte[] Value = CryptoSettings.a;
    }
}
