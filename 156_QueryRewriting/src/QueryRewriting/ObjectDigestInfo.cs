/*
 * Reads and writes an object digest description inside an element whose tag the caller supplies
 * (162 from Holder, 161 from V2Form). It holds the digested object type, an optional other-type
 * OID, the digest algorithm and the digest BIT STRING, in that order.
 */
using System;

namespace QueryRewriting
{
    /// <summary> ObjectDigestInfo as defined in RFC 3281</summary>
    internal sealed class ObjectDigestInfo
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            DigestedObjectType = parser.ReadInteger();	// digestedObjectType

            // The OID is recognised only by the universal OID tag (6). Otherwise the next element
            // is taken as the digest algorithm.
            if (parser.ReadTag() == 6)
            {	// otherObjectTypeID
                OtherObjectTypeId = parser.ReadOid();
            }

            this.DigestAlgorithm.Decode(parser);			// digestAlgorithm
            ObjectDigest = parser.ReadBitString();		// objectDigest

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteEnumerated(DigestedObjectType);		// digestedObjectType

            if (OtherObjectTypeId != null)
            {
                builder.WriteOidString(OtherObjectTypeId);		// otherObjectTypeID
            }

            this.DigestAlgorithm.Encode(builder);			// digestAlgorithm
            builder.WriteBitString(ObjectDigest);		// objectDigest

            builder.EndElement();
        }

        public int DigestedObjectType = 0;
        /// <summary>
        /// Null means absent, so Encode writes the OID only when it was decoded or set in code.
        /// </summary>
        public String OtherObjectTypeId = null;
        public AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();
        public byte[] ObjectDigest = CryptoSettings.a;
    }
}
