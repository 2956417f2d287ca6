/*
 * Reads and writes a CMS signer info: a SEQUENCE of version, signer identifier, digest algorithm,
 * optional signed attributes [0], signature algorithm, signature and optional unsigned attributes
 * [1]. During decoding the signed attributes are also kept as the exact bytes received. Encode
 * instead rebuilds them from the parsed entries.
 */
using System;

namespace QueryRewriting
{
    /// <summary>CMS SignerInfo</summary>
    /// <summary> Objects of this class can be encoded/decoded into/from a byte array</summary>
    internal sealed class SignerRecord
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();
            Version = parser.ReadInt32();	// version

            SignerId.Decode(parser);		// signer identifier

            DigestAlgorithm.Decode(parser);		// digest algorithm

            int tag = parser.ReadTag();
            if (tag == 160)
            {		// signed attributes [0]
                // Raw capture brackets only the signed attributes, so SignedAttributesEncoding
                // holds them exactly as received, separate from any later re-encoding.
                parser.BeginRawData();

                SignedAttributes = new EntryCollection(tag);
                SignedAttributes.ReadEntries(parser);

                this.SignedAttributesEncoding = parser.EndRawData();
            }

            // When no [0] is present, SignedAttributes stays null and the tag just read belongs to
            // the signature algorithm.
            SignatureAlgorithm.Decode(parser);

            // The signature is read with ReadValueBytes and written back as an OCTET STRING.
            this.Signature = parser.ReadValueBytes();	// Signature

            if (parser.HasMoreChildren())
            {
                tag = parser.ReadTag();
                // Only a [1] element is read as unsigned attributes; any other trailing element is
                // not read here.
                if (tag == 161)
                { // unsigned attributes [1]
                    UnsignedAttributes = new EntryCollection(tag);
                    UnsignedAttributes.ReadEntries(parser);
                }
            }

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(Version);		// version

            SignerId.Encode(builder);		// signer identifier

            DigestAlgorithm.Encode(builder);		// digest algorithm

            if (SignedAttributes != null)
            {
                // The tag is set to [0] before writing, so a collection built with another tag
                // still goes out in the signed-attributes position.
                SignedAttributes.Tag = 160;
                SignedAttributes.WriteEntries(builder);
            }

            SignatureAlgorithm.Encode(builder);

            builder.WriteOctetString(this.Signature);	// Signature

            if (UnsignedAttributes != null)
            {
                UnsignedAttributes.Tag = 161;
                UnsignedAttributes.WriteEntries(builder);
            }

            builder.EndSequence();
        }

        public int Version = 0;	// CMS version
        public SignerIdentifier SignerId = new SignerIdentifier();
        public AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();

        public EntryCollection SignedAttributes = null;
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public byte[] Signature = CryptoSettings.a;

        public EntryCollection UnsignedAttributes = null;
        /// <summary>
        /// Keeps its default until Decode meets signed attributes. Encode neither writes nor
        /// refreshes it.
        /// </summary>
        public byte[] SignedAttributesEncoding = CryptoSettings.a;
    }
}
