/*
 * Encodes a DigestAlgorithm followed by a Digest value inside a ctx 48 container. MP reads them
 * back in the same order, so both methods must list the fields alike.
 */
namespace rno150J {
    internal sealed class DigestInfo : peJ {
    internal DigestAlgorithmIdentifier DigestAlgorithm = new DigestAlgorithmIdentifier();
    internal Digest DigestValue = new Digest();

    public DigestInfo() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        DigestAlgorithm.Mg(inner);
        DigestValue.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        DigestAlgorithm.MP(inner);
        DigestValue.MP(inner);
        inner.K();
    }

    }
}
