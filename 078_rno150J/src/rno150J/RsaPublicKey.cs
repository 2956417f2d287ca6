/*
 * Encodes a Modulus followed by a PublicExponent, both peO, inside a ctx 48 container.
 * SubjectPublicKeyInfo decodes one from the key bits when the algorithm identifier matches.
 */
namespace rno150J {
    internal sealed class RsaPublicKey : peJ {
    internal peO Modulus = new peO();
    internal peO PublicExponent = new peO();

    public RsaPublicKey() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        this.Modulus.Mg(inner);
        PublicExponent.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        this.Modulus.MP(inner);
        PublicExponent.MP(inner);
        inner.K();
    }

    }
}
