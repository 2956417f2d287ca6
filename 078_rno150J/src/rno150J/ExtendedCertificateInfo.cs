/*
 * Encodes a Version, a full BaseCertificate and a peC of attributes inside a ctx 48 container, and
 * reads them back in that order. Attributes has no presence test here, so MP always calls its MP.
 */
namespace rno150J {
    using System;

    internal sealed class ExtendedCertificateInfo : peJ {
    internal CmsVersion Version = new CmsVersion();
    internal Certificate BaseCertificate = new Certificate();
    internal peC Attributes = new peC();

    public ExtendedCertificateInfo() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Version.Mg(inner);
        BaseCertificate.Mg(inner);
        Attributes.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Version.MP(inner);
        BaseCertificate.MP(inner);
        Attributes.MP(inner);
        inner.K();
    }
    }
}
