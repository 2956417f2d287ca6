/*
 * Models the PKCS #7 / CMS ContentInfo layer, and the signed and enveloped structures beneath it,
 * as ASN.1 readers and writers. ContentInfo reads an OID and, inside a [0] wrapper, dispatches on
 * that OID to raw data, SignedDataContent, SignedPayload2 or DigestedData, throwing for anything
 * else. Each class reads its fields in a fixed order through the shared Asn1Parser and writes them
 * back in the same order through Asn1Builder. Optional parts are kept as null and are recognised
 * by peeking at the next tag.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    ///////////////////////////////////////////////////////////////////////
    internal sealed class ContentInfoList
    {
        /// <summary>
        /// Parses a SEQUENCE of ContentInfo items until no children remain. ReadFrom does not clear
        /// the list, so entries are appended to what it already holds; this class has no writer.
        /// </summary>
        public List<ContentInfo> ContentInfos = new List<ContentInfo>();

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            while (parser.HasMoreChildren())
            {
                ContentInfo info = new ContentInfo();
                info.ReadFrom(parser);

                ContentInfos.Add(info);
            }

            parser.EndSequence();
        }
    } // class

    internal sealed class ContentInfo
    {
        /// <summary>
        /// ReadFrom sets one of RawContent or the three parsed-content fields, chosen by
        /// ContentType, or throws code 446.
        /// </summary>
        public string ContentType = "";
        public byte[] RawContent = null;

        public SignedDataContent SignedData;       // 1.2.840.113549.1.7.2 signedData
        public SignedPayload2 SignedPayload;       // 1.2.840.113549.1.7.3 envelopedData
        public DigestedData DigestedData;       // 1.2.840.113549.1.7.6 encryptedData

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.ContentType = parser.ReadOid();
            parser.ExpectTag(0xA0); // specific class

            if (this.ContentType.Equals("1.2.840.113549.1.7.1")) // id-data
            {
                // Data may arrive as a constructed string (tag 0x24), whose child pieces are each
                // handed to a ByteBuffer2 with RawContent taken from the buffer afterwards, or as
                // a single primitive value.
                if (parser.ReadTag() == 0x24) // constructed
                {
                    ByteBuffer2 buffer = new ByteBuffer2();
                    parser.ExpectTag(0x24);
                    while (parser.HasMoreChildren())
                    {
                        buffer.q(parser.ReadRawBytes());
                    }
                    parser.EndElement();
                    this.RawContent = buffer.b();
                }
                else
                {
                    this.RawContent = parser.ReadRawBytes();
                }
            }
            else if (this.ContentType.Equals("1.2.840.113549.1.7.2")) // signedData
            {
                // Each parsed-content class reads its own SEQUENCE from inside the [0] wrapper.
                this.SignedData = new SignedDataContent();
                this.SignedData.ReadFrom(parser);
            }
            else if (this.ContentType.Equals("1.2.840.113549.1.7.3")) // envelopedData
            {
                this.SignedPayload = new SignedPayload2();
                this.SignedPayload.ReadFrom(parser);
            }
            else if (this.ContentType.Equals("1.2.840.113549.1.7.6")) // encryptedData
            {
                this.DigestedData = new DigestedData();
                this.DigestedData.ReadFrom(parser);
            }
            else
            {
                throw new PgpException(446, "Unsupported ContentInfo.contentType " + this.ContentType);
            }
            // This closes the [0] wrapper opened after the OID, whichever branch ran.
            parser.EndElement();

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(ContentType);

            builder.BeginElement(0xA0);
            // RawContent is checked first and is always written as one OCTET STRING, even when it
            // was read in the constructed form. If no content field is set, this throws code 445
            // after the OID and [0] have been started.
            if (this.RawContent != null)
            {
                builder.WriteOctetString(this.RawContent);
            }
            else if (this.SignedData != null)
            {
                this.SignedData.WriteTo(builder);
            }
            else if (SignedPayload != null)
            {
                this.SignedPayload.WriteTo(builder);
            }
            else if (this.DigestedData != null)
            {
                this.DigestedData.WriteTo(builder);
            }
            else
            {
                throw new PgpException(445, "SignedData must be specified.");
            }
            builder.EndElement();

            builder.EndSequence();
        }

    } // class

    /// <summary>
    /// 1.2.840.113549.1.7.2
    /// </summary>
    internal sealed class SignedDataContent
    {
        public int Version = 0;
        public List<AlgorithmIdentifier> DigestAlgorithms = new List<AlgorithmIdentifier>();
        public EncapsulatedTimestamp EncapsulatedContent = new EncapsulatedTimestamp();
        /// <summary>
        /// Certificates and Revocations are null when their tagged blocks are absent, and an empty
        /// list when a block is present but empty. WriteTo keeps that difference and writes an
        /// empty [0] or [1] element only for an empty list.
        /// </summary>
        public List<CertificateRecord> Certificates = null;
        public List<CertificateChoice> Revocations = null;
        public List<SignerRecord> SignerInfos = new List<SignerRecord>();

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // Fields are read in a fixed order: version, a SET of digest algorithms, the
            // encapsulated content, optional [0] certificates, optional [1] revocations, and a SET
            // of signer records.
            this.Version = parser.ReadInt32();

            parser.BeginSet();
            // Digest algorithms are appended while children remain, so an empty SET gives an empty
            // list.
            while (parser.HasMoreChildren())
            {
                AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
                algorithm.Decode(parser);

                this.DigestAlgorithms.Add(algorithm);
            }
            parser.EndSet();

            this.EncapsulatedContent.ReadFrom(parser);

            // ReadTag only peeks at the next tag, so the block is consumed by ExpectTag here and
            // the same check can be repeated for [1].
            if (parser.ReadTag() == 0xA0)
            {
                parser.ExpectTag(0xA0);
                this.Certificates = new List<CertificateRecord>();
                while (parser.HasMoreChildren())
                {
                    CertificateRecord certificate = new CertificateRecord();
                    certificate.E(parser);

                    this.Certificates.Add(certificate);
                }
                parser.EndElement();
            }

            if (parser.ReadTag() == 0xA1)
            {
                parser.ExpectTag(0xA1);
                this.Revocations = new List<CertificateChoice>();
                while (parser.HasMoreChildren())
                {
                    CertificateChoice revocation = new CertificateChoice();
                    revocation.ReadFrom(parser);


                    this.Revocations.Add(revocation);
                }
                parser.EndElement();
            }

            // The signer SET is read unconditionally, and WriteTo always writes it, whether or not
            // it is empty.
            parser.BeginSet();
            while (parser.HasMoreChildren())
            {
                SignerRecord signer = new SignerRecord();
                signer.S(parser);

                this.SignerInfos.Add(signer);
            }
            parser.EndSet();

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(this.Version);

            builder.BeginSet();
            for (int i = 0; i < this.DigestAlgorithms.Count; i++)
            {
                AlgorithmIdentifier algorithm = this.DigestAlgorithms[i];
                algorithm.Encode(builder);
            }
            builder.EndSet();

            this.EncapsulatedContent.WriteTo(builder);

            if (this.Certificates != null)
            {
                builder.BeginElement(0xA0);
                for (int i = 0; i < this.Certificates.Count; i++)
                {
                    CertificateRecord certificate = this.Certificates[i];
                    certificate.q(builder);
                }
                builder.EndElement();
            }

            if (this.Revocations != null)
            {
                builder.BeginElement(0xA1);
                for (int i = 0; i < this.Revocations.Count; i++)
                {
                    CertificateChoice revocation = this.Revocations[i];
                    revocation.WriteTo(builder);
                }
                builder.EndElement();
            }

            builder.BeginSet();
            for (int i = 0; i < this.SignerInfos.Count; i++)
            {
                SignerRecord signer = this.SignerInfos[i];
                signer.I(builder);
            }
            builder.EndSet();

            builder.EndSequence();
        }

    } // class

    internal sealed class CertificateChoice
    {
        public BasicOcspResponse Certificate = null;
        public TaggedOidValue OtherFormat = null;

        public void ReadFrom(Asn1Parser parser)
        {
            // Tag 0xA1 selects the other-format form; any other tag is decoded as a
            // BasicOcspResponse, so an unexpected element reaches that decoder.
            int tag = parser.ReadTag();
            if (tag == 0xA1) // revocationInfoChoice
            {
                this.OtherFormat = new TaggedOidValue();
                this.OtherFormat.ReadTagged(parser, 0xA1);
            }
            else
            {
                this.Certificate = new BasicOcspResponse();
                this.Certificate.Decode(parser);
            }
        }

        public void WriteTo(Asn1Builder builder)
        {
            // Certificate takes precedence. With both fields null nothing is written, so the
            // enclosing list loses an element on output.
            if (this.Certificate != null)
            {
                this.Certificate.Encode(builder);
            }
            else if (this.OtherFormat != null)
            {
                this.OtherFormat.WriteTagged(builder, 0xA1);
            }
        }
    } // class

    internal sealed class TaggedOidValue
    {
        public string Oid = "";
        public byte[] Data = CryptoSettings.a;

        /// <summary>
        /// Reads an OID and a value under the caller's tag. The value comes from ReadOctetString
        /// and goes back out through WriteRawContent, the same pairing NamedValue and
        /// AnnotationBlock use, so keep the two sides together.
        /// </summary>
        public void ReadTagged(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            this.Oid = parser.ReadOid();
            this.Data = parser.ReadOctetString();

            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteOidString(this.Oid);
            builder.WriteRawContent(this.Data);

            builder.EndElement();
        }

    } // class

    internal sealed class SignedPayload2
    {
        public int Version = 0;
        public CertificateSet Certificates = null;
        public List<EnvelopeChoice> Choices = new List<EnvelopeChoice>();
        public ContentData Content = new ContentData();
        public EntryCollection Attributes = null;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // Fields are read in order: version, an optional [0] CertificateSet, a SET of
            // EnvelopeChoice, the ContentData, then optional [1] attributes.
            this.Version = parser.ReadInt32();

            int tag = parser.ReadTag();
            // ReadTag only peeks. With no [0] block, Certificates stays null and WriteTagged is
            // skipped on output.
            if (tag == 0xA0)
            {
                this.Certificates = new CertificateSet();
                this.Certificates.ReadTagged(parser, tag);
            }

            parser.BeginSet();
            while (parser.HasMoreChildren())
            {
                EnvelopeChoice choice = new EnvelopeChoice();
                choice.ReadFrom(parser);

                this.Choices.Add(choice);
            }
            parser.EndSet();

            this.Content.ReadFrom(parser);

            // The attributes are read only if children remain and the next tag is 0xA1. They are
            // kept as an EntryCollection whose tag is set to 0xA1 so that ReadEntries accepts the
            // element.
            if (parser.HasMoreChildren())
            {
                tag = parser.ReadTag();
                if (tag == 0xA1)
                {
                    this.Attributes = new EntryCollection();
                    this.Attributes.Tag = tag;
                    this.Attributes.ReadEntries(parser);
                }
            }

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(this.Version);

            if (this.Certificates != null)
            {
                this.Certificates.WriteTagged(builder, 0xA0);
            }

            builder.BeginSet();
            for (int i = 0; i < this.Choices.Count; i++)
            {
                EnvelopeChoice choice = this.Choices[i];
                choice.WriteTo(builder);
            }
            builder.EndSet();

            this.Content.WriteTo(builder);

            if (this.Attributes != null)
            {
                // The tag is forced to 0xA1 on the stored Attributes object itself, so it stays
                // changed after writing.
                this.Attributes.Tag = 0xA1;
                this.Attributes.WriteEntries(builder);
            }

            builder.EndSequence();
        }
    }

    internal sealed class CertificateSet
    {
        public List<CertificateRecord> Certificates = null;  // impCertificate (a0)
        public List<CertificateChoice> Revocations = null;  // impCrls        (a1)

        public void ReadTagged(Asn1Parser parser, int tag)
        {
            // Both inner blocks are optional, and each check tests HasMoreChildren first, so an
            // empty wrapper reads as two null lists.
            parser.ExpectTag(tag);
            // certificates
            if (parser.HasMoreChildren() && parser.ReadTag() == 0xA0)
            {
                parser.ExpectTag(0xA0);
                this.Certificates = new List<CertificateRecord>();
                while (parser.HasMoreChildren())
                {
                    CertificateRecord certificate = new CertificateRecord();
                    certificate.E(parser);

                    this.Certificates.Add(certificate);
                }
                parser.EndElement();
            }
            // revocationinfochoice collection
            if (parser.HasMoreChildren() && parser.ReadTag() == 0xA1) // implicit class context specific
            {
                parser.ExpectTag(0xA1);
                this.Revocations = new List<CertificateChoice>();
                while (parser.HasMoreChildren())
                {
                    CertificateChoice revocation = new CertificateChoice();
                    revocation.ReadFrom(parser);

                    this.Revocations.Add(revocation);
                }
                parser.EndElement();
            }
            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            // Null lists are omitted and empty lists produce empty [0] or [1] elements, mirroring
            // ReadTagged.
            if (this.Certificates != null)
            {
                builder.BeginElement(0xA0);
                for (int i = 0; i < this.Certificates.Count; ++i)
                {
                    CertificateRecord certificate = this.Certificates[i];
                    certificate.q(builder);
                }
                builder.EndElement();
            }
            if (this.Revocations != null)
            {
                builder.BeginElement(0xA1);
                for (int i = 0; i < this.Revocations.Count; ++i)
                {
                    CertificateChoice revocation = this.Revocations[i];
                    revocation.WriteTo(builder);
                }
                builder.EndElement();
            }

            builder.EndElement();
        }

    } // class

    ///////////////////////////////////////////////////////////////////////
}
