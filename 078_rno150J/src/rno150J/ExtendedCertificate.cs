/*
 * Encodes Info, SignatureAlgorithm and Signature inside a ctx 48 container and decodes them in the
 * same order. Info in turn carries a whole Certificate, so decoding nests through Certificate and
 * TbsCertificate.
 */
namespace rno150J {
    internal sealed class ExtendedCertificate : peJ {
    internal ExtendedCertificateInfo Info = new ExtendedCertificateInfo();
    internal SignatureAlgorithmIdentifier SignatureAlgorithm = new SignatureAlgorithmIdentifier();
    internal pel Signature = new pel();

    public ExtendedCertificate() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        this.Info.Mg(inner);
        this.SignatureAlgorithm.Mg(inner);
        this.Signature.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        this.Info.MP(inner);
        this.SignatureAlgorithm.MP(inner);
        this.Signature.MP(inner);
        inner.K();
    }

    }
}
