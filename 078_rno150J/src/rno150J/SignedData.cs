/*
 * Encodes Version, DigestAlgorithms, encapsulated content, optional Certificates and Crls, and
 * Signers, in that order, in a ctx 48 container. On decode, the optional fields are detected from
 * inner.Jr() at the points where they may appear.
 */
namespace rno150J {
    internal sealed class SignedData : peJ {
    internal CmsVersion Version = new CmsVersion();
    internal DigestAlgorithmIdentifiers DigestAlgorithms = new DigestAlgorithmIdentifiers();
    internal ContentInfo EncapsulatedContent = new ContentInfo(true);
    internal ExtendedCertificatesAndCertificates Certificates = new ExtendedCertificatesAndCertificates();
    internal peC Crls = new peC();
    internal SignerInfos Signers = new SignerInfos();

    public SignedData() {
        ctx = 48;
        // Certificates takes ctx 160 here instead of its own 49, and Crls starts with l(false).
        Certificates.ctx = 160;
        Crls.l(false);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Version.Mg(inner);
        DigestAlgorithms.Mg(inner);
        this.EncapsulatedContent.Mg(inner);
        if (Certificates.m()) {
            Certificates.X(160);
            Certificates.Mg(inner);
        }
        if (Crls.m()) {
            Crls.X(161);
            Crls.Mg(inner);
        }
        this.Signers.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Version.MP(inner);
        DigestAlgorithms.MP(inner);
        this.EncapsulatedContent.MP(inner);
        // Jr() of 160 means Certificates follows, and 161 means Crls follows. Any other value
        // calls l(false) and leaves that field unread, so these checks must run in this order,
        // between the content and Signers.
        if (inner.Jr() == 160) {
            Certificates.l(true);
            Certificates.MP(inner);
        }
        else {
            Certificates.l(false);
        }
        if (inner.Jr() == 161) {
            Crls.l(true);
            Crls.MP(inner);
        }
        else {
            Crls.l(false);
        }
        this.Signers.MP(inner);
        inner.K();
    }
    }
}
