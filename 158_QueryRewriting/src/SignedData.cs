/*
 * Reads and writes a SEQUENCE of a version, a SET of digest algorithm elements, the
 * EncapsulatedContentInfo, optional [0] certificates, optional [1] entries stored as Crls, and a
 * SET of SignerInfo. Read and write use the same order. The two optional lists are null when
 * absent and written only when non-null, so an empty list that was present is kept.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class SignedData
    {
        public int Version = 0;
        public List<AsnElement> DigestAlgorithms = new List<AsnElement>();
        public EncapsulatedContentInfo EncapsulatedContent = new EncapsulatedContentInfo();
        public List<CertificateChoice> Certificates = null;
        public List<AlgorithmChoice> Crls = null;
        public List<SignerInfo> SignerInfos = new List<SignerInfo>();

        public void ReadSignedData(AsnParser a)
        {
            a.BeginSequence();
            this.Version = a.DecodeInteger();
            // Digest algorithms are appended to the existing list, so reading into a used instance
            // adds to the earlier entries.
            a.BeginSet();
            while (a.HasMoreChildren())
            {
                AsnElement digest = new AsnElement();
                digest.k(a);
                this.DigestAlgorithms.Add(digest);
            }
            a.EndSet();
            EncapsulatedContent.ReadEncapsulatedContent(a);
            // Tag 160 introduces the certificate list and 161 the Crls list. Either may be
            // missing, and each list is created only when its wrapper is seen.
            if (a.PeekTag() == 160)
            {
                a.BeginElement(160);
                this.Certificates = new List<CertificateChoice>();
                while (a.HasMoreChildren())
                {
                    CertificateChoice cert = new CertificateChoice();
                    cert.Decode(a);
                    this.Certificates.Add(cert);
                }
                a.EndElement();
            }
            if (a.PeekTag() == 161)
            {
                a.BeginElement(161);
                Crls = new List<AlgorithmChoice>();
                while (a.HasMoreChildren())
                {
                    AlgorithmChoice crl = new AlgorithmChoice();
                    crl.ReadAlgorithmChoice(a);
                    Crls.Add(crl);
                }
                a.EndElement();
            }
            // Signer infos follow the optional lists directly and are appended in the same way as
            // the digest algorithms.
            a.BeginSet();
            while (a.HasMoreChildren())
            {
                SignerInfo signer = new SignerInfo();
                signer.Decode(a);
                SignerInfos.Add(signer);
            }
            a.EndSet();
            a.EndSequence();
        }

        public void WriteSignedData(AsnBuilder a)
        {
            a.BeginSequence();
            a.WriteInteger(Version);
            a.BeginSet();
            for (int i = 0; i < DigestAlgorithms.Count; ++i)
            {
                AsnElement b = DigestAlgorithms[i];
                b.B(a);
            }
            a.EndSet();
            // EncapsulatedContent decides by itself whether to write its raw bytes or the parsed
            // timestamp.
            EncapsulatedContent.WriteEncapsulatedContent(a);
            if (Certificates != null)
            {
                a.BeginElement(160);
                for (int i = 0; i < Certificates.Count; ++i)
                {
                    CertificateChoice s = Certificates[i];
                    s.Encode(a);
                }
                a.EndElement();
            }
            if (Crls != null)
            {
                a.BeginElement(161);
                for (int i = 0; i < Crls.Count; ++i)
                {
                    AlgorithmChoice c = Crls[i];
                    c.WriteAlgorithmChoice(a);
                }
                a.EndElement();
            }
            // Each SignerInfo is written in list order; the SET is not re-sorted here.
            a.BeginSet();
            for (int i = 0; i < SignerInfos.Count; ++i)
            {
                SignerInfo v = SignerInfos[i];
                v.Encode(a);
            }
            a.EndSet();
            a.EndSequence();
        }
    }
}
