/*
 * Encodes the issuer name followed by the serial number in a ctx 48 container, and decodes them in
 * that order. The issuer is the RdnSequence itself, since DistinguishedName adds no container.
 */
namespace rno150J {
    internal sealed class IssuerAndSerialNumber : peJ {
    internal DistinguishedName Issuer = new DistinguishedName();
    internal CertificateSerialNumber SerialNumber = new CertificateSerialNumber();

    public IssuerAndSerialNumber() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        this.Issuer.Mg(inner);
        SerialNumber.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        this.Issuer.MP(inner);
        SerialNumber.MP(inner);
        inner.K();
    }
    }
}
