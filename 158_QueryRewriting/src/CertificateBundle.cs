/*
 * Decodes and encodes an element under a caller-chosen tag that may hold an optional [0] list of
 * CertificateChoice items followed by an optional [1] list of AlgorithmChoice entries stored as
 * Crls. Each list is null when its wrapper is missing. Writing emits a wrapper only for a non-null
 * list, so an empty but present list survives a round trip.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class CertificateBundle
    {
        public List<CertificateChoice> Certificates = null;
        public List<AlgorithmChoice> Crls = null;

        public void ReadCertificateBundle(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            if (a.HasMoreChildren())
            {
                // Tag 160 is context-specific constructed [0]; any other first tag skips the
                // certificate list and falls through to the [1] check.
                if (a.PeekTag() == 160)
                {
                    a.BeginElement(160);
                    Certificates = new List<CertificateChoice>();
                    while (a.HasMoreChildren())
                    {
                        CertificateChoice cert = new CertificateChoice();
                        cert.Decode(a);
                        Certificates.Add(cert);
                    }
                    a.EndElement();
                }
                // HasMoreChildren is checked again because the certificate list may have consumed
                // the last child.
                if (a.HasMoreChildren() && a.PeekTag() == 161)
                {
                    a.BeginElement(161);
                    this.Crls = new List<AlgorithmChoice>();
                    while (a.HasMoreChildren())
                    {
                        AlgorithmChoice crl = new AlgorithmChoice();
                        crl.ReadAlgorithmChoice(a);
                        this.Crls.Add(crl);
                    }
                    a.EndElement();
                }
            }
            a.EndElement();
        }

        public void WriteCertificateBundle(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            if (Certificates != null)
            {
                a.BeginElement(160);
                for (int i = 0; i < Certificates.Count; ++i)
                {
                    CertificateChoice cert = Certificates[i];
                    cert.Encode(a);
                }
                a.EndElement();
            }
            if (this.Crls != null)
            {
                a.BeginElement(161);
                for (int i = 0; i < this.Crls.Count; ++i)
                {
                    AlgorithmChoice crl = this.Crls[i];
                    crl.WriteAlgorithmChoice(a);
                }
                a.EndElement();
            }
            a.EndElement();
        }
    }
}
