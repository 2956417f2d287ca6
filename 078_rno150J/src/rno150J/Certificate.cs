/*
 * Encodes a signed certificate as ToBeSigned, SignatureAlgorithm and SignatureValue inside one ctx
 * 48 container, and decodes them back in the same order.
 */
namespace rno150J {
    internal sealed class Certificate : peJ {
    internal static char[] CharTable;

    internal TbsCertificate ToBeSigned = new TbsCertificate();
    internal AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
    internal pel SignatureValue = new pel();

    public Certificate() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        this.ToBeSigned.Mg(inner);
        SignatureAlgorithm.Mg(inner);
        this.SignatureValue.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    /// <summary>
    /// Each field reads from the shared inner in turn, so any reordering must be made in both Mg
    /// and MP.
    /// </summary>
    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        this.ToBeSigned.MP(inner);
        SignatureAlgorithm.MP(inner);
        this.SignatureValue.MP(inner);
        inner.K();
    }

    }
}
