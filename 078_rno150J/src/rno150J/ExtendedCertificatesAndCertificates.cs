/*
 * Holds a set of ExtendedCertificateOrCertificate entries in a container with ctx 49. SignedData
 * sets ctx to 160 on its own instance, and b returns the entry count.
 */
namespace rno150J {
    internal sealed class ExtendedCertificatesAndCertificates : peJ {
    internal XAZ Certificates = new XAZ();

    public ExtendedCertificatesAndCertificates() {
        ctx = 49;
    }

    public int b() {
        int count = Certificates.c();
        return count;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Certificates.c(); i++) {
            if (!(Certificates.K(i) is peJ)) {
                throw new XTv(222, "Type validation error in ExtendedCertificatesAndCertificates.");
            }

            ((ExtendedCertificateOrCertificate)Certificates.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        // MP builds a new list, decoding one entry per loop until inner.i() is true. Each entry
        // chooses its own kind from Jr(), and entries from earlier decodes are dropped.
        Certificates = new XAZ();
        while (!inner.i()) {
            ExtendedCertificateOrCertificate certificate = new ExtendedCertificateOrCertificate();
            certificate.MP(inner);
            Certificates.Add(certificate);

        }
        inner.K();
    }

    }
}
