/*
 * Encodes a certificate bag as its CertId followed by an explicit CertValue built with ctx 160. On
 * decode, the CertId string decides which class receives the value.
 */
namespace rno150J {
    internal sealed class CertBag : peJ {
    internal CertBagId CertId = new CertBagId();
    internal ExplicitContent CertValue = new ExplicitContent(160);

    public CertBag() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        this.CertId.Mg(inner);
        this.CertValue.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        this.CertId.MP(inner);

        // An unrecognized CertId is recorded as XTv 224 and thrown only after inner.K(), so K
        // still runs before the throw.
        XTv error = null;
        if (this.CertId.e.Equals("1.2.840.113549.1.9.22.1")) {
            this.CertValue.u(inner, new X509CertificateValue());
        }
        else {
            error = new XTv(224, "Unrecognized Content-Type object identifier " + this.CertId.e);
        }
        inner.K();

        if (error != null) {
            throw error;
        }
    }
    }
}
