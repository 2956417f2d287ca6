/*
 * Reads and writes the body of an attribute certificate as one SEQUENCE, in a fixed field order:
 * version, holder, issuer, signature algorithm, serial, validity period and attributes, then an
 * optional issuer unique ID and optional extensions. Decode and Encode walk the same order and
 * hand each nested structure to its own class, so a change to one method needs the same change in
 * the other. Optional parts stay null until decoding finds them, and Encode writes only the
 * non-null ones.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary> AttributeCertificateInfo as defined in RFC 3281</summary>
    internal sealed class AttributeCertificateInfo
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Version = parser.ReadInt32();	// version
            this.Holder.Decode(parser);	// holder
            Issuer.Decode(parser);		// Issuer
            SignatureAlgorithm.Decode(parser);			// SignatureAlgorithm
            SerialNumber = parser.ReadValueBytes();	// Serial
            this.ValidityPeriod.Decode(parser);	// AttCertValidityPeriod
            Attributes.ReadEntries(parser);		// Attributes

            // The trailing fields are optional. The next tag is checked only while children
            // remain, and a BIT STRING (3) is taken as the issuer unique ID.
            if (parser.HasMoreChildren() && parser.ReadTag() == 3)
            {	// issuerUID
                IssuerUniqueId = parser.ReadBitString();
            }

            // A SEQUENCE (48) after that is the extensions list. Extensions stays null when it is
            // absent, and Encode relies on that to skip it.
            if (parser.HasMoreChildren() && parser.ReadTag() == 48)
            {	// Extensions
                Extensions = new List<ExtensionItem>();
                ExtensionItem.DecodeList(parser, Extensions);
            }

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(this.Version);		// version
            this.Holder.Encode(builder);		// holder
            Issuer.Encode(builder);			// Issuer
            SignatureAlgorithm.Encode(builder);		// SignatureAlgorithm
            builder.WriteIntegerBytes(SerialNumber);	// Serial
            this.ValidityPeriod.Encode(builder);		// AttCertValidityPeriod
            Attributes.WriteEntries(builder);		// Attributes

            if (IssuerUniqueId != null)
            {	// issuerUID
                builder.WriteBitString(IssuerUniqueId);
            }

            if (Extensions != null)
            {	// Extensions
                ExtensionItem.EncodeList(Extensions, builder);
            }

            builder.EndSequence();
        }

        /// <summary>
        /// Encode writes this default of 1 unchanged when the object was built in code rather than
        /// decoded.
        /// </summary>
        public int Version = 1;
        public Holder Holder = new Holder();
        public AttributeCertificateIssuer Issuer = new AttributeCertificateIssuer();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public byte[] SerialNumber = CryptoSettings.a;
        public AttributeValidityPeriod ValidityPeriod = new AttributeValidityPeriod();
        public EntryCollection Attributes = new EntryCollection(48);	// 48 = 0x30 = SEQUENCE
        /// <summary>
        /// Null means absent, and Encode writes the field only when it is set.
        /// </summary>
        public byte[] IssuerUniqueId = null;
        public List<ExtensionItem> Extensions = null;
    }
}
