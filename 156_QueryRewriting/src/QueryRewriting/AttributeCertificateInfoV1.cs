/*
 * Decodes and encodes version 1 attribute certificate info. It differs from the newer form in two
 * ways: the version is optional, and the subject is a CHOICE between a base certificate ID ([0],
 * tag 160) and a list of names ([1], tag 161). Issuer names, signature algorithm, serial, validity
 * and attributes follow in fixed order. Then comes any mix of issuer unique ID and extensions. An
 * unknown subject tag or trailing tag raises PgpException.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary> Version 1 attribute certificate info</summary>
    internal sealed class AttributeCertificateInfoV1
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            int attTag = parser.ReadTag();
            // The version is optional. When the first child is not an INTEGER (2), the version is
            // set to 0 and the tag is left for the subject step below.
            if (attTag == 2)
            { // Version
                Version = parser.ReadInt32();
            }
            else
            {
                Version = 0;
            }

            // Subject: base certificate ID or subject name
            attTag = parser.ReadTag();
            // The explicit subject wrapper is entered here so that both branches read only its
            // inner content; EndElement below closes it.
            parser.ExpectTag(attTag);

            if (attTag == 160)
            { // holder by base certificate
                // With no tag argument, ParameterBlock.Decode expects a SEQUENCE (48) inside the
                // [0] wrapper.
                BaseCertificateId = new ParameterBlock();
                BaseCertificateId.Decode(parser);
            }
            else if (attTag == 161)
            {  // holder by name
                SubjectName = new List<GeneralName>();
                GeneralName.DecodeList(parser, SubjectName);
            }
            else
            {
                throw new PgpException(446, "Unsupported subject CHOICE tag " + attTag);
            }

            parser.EndElement();

            GeneralName.DecodeList(parser, Issuer);		// Issuer
            SignatureAlgorithm.Decode(parser);				// SignatureAlgorithm
            SerialNumber = parser.ReadValueBytes();			// SerialNumber
            ValidityPeriod.Decode(parser);	// AttCertValidityPeriod
            Attributes.ReadEntries(parser);				// Attributes

            // The optional tail is read in a loop, unlike the version 2 form, so the two fields
            // may come in either order. A repeated field replaces the earlier value.
            while (parser.HasMoreChildren())
            {
                attTag = parser.ReadTag();

                if (attTag == 3)
                {			// issuerUniqueID
                    IssuerUniqueId = parser.ReadBitString();
                }
                else if (attTag == 48)
                {	// Extensions
                    Extensions = new List<ExtensionItem>();
                    ExtensionItem.DecodeList(parser, Extensions);
                }
                else
                {
                    throw new PgpException(446, "Unsupported AttributeCertificateInfoV1 tag " + attTag);
                }
            }

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            // The version is always written, even when it is 0, although Decode treats it as
            // optional.
            builder.WriteInteger(Version);	// version

            // When both holder forms are set, only BaseCertificateId is written and SubjectName is
            // ignored.
            if (BaseCertificateId != null)
            {		// holder by base certificate
                builder.BeginElement(160);
                BaseCertificateId.Encode(builder);
                builder.EndElement();
            }
            else if (SubjectName != null)
            {	// holder by name
                builder.BeginElement(161);
                GeneralName.EncodeList(SubjectName, builder);
                builder.EndElement();
            }
            else
            {
                // If neither holder form is set, the subject CHOICE would be empty, so encoding
                // stops with PgpException.
                throw new PgpException(445, "baseCertificateID or subjectName must be specified.");
            }

            GeneralName.EncodeList(Issuer, builder);			// issuer
            SignatureAlgorithm.Encode(builder);			// SignatureAlgorithm
            builder.WriteIntegerBytes(SerialNumber); 		// Serial

            ValidityPeriod.Encode(builder);	// AttCertValidityPeriod
            Attributes.WriteEntries(builder);				// Attributes

            if (IssuerUniqueId != null)
            {
                builder.WriteBitString(IssuerUniqueId);
            }

            if (Extensions != null)
            {
                ExtensionItem.EncodeList(Extensions, builder);
            }

            builder.EndSequence();
        }

        /// <summary>
        /// 0 matches what Decode assigns when the version INTEGER is absent.
        /// </summary>
        public int Version = 0;
        public ParameterBlock BaseCertificateId = null;	// holder by base certificate
        public List<GeneralName> SubjectName = null;		// holder by name
        public List<GeneralName> Issuer = new List<GeneralName>();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public byte[] SerialNumber = CryptoSettings.a;
        public AttributeValidityPeriod ValidityPeriod = new AttributeValidityPeriod();
        public EntryCollection Attributes = new EntryCollection(48);		// 48 = 0x30 = SEQUENCE
        public byte[] IssuerUniqueId = null;
        public List<ExtensionItem> Extensions = null;
    }
}
