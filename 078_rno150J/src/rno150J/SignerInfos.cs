/*
 * Holds SignerInfo entries in a ctx 49 container. Mg writes them in list order, and MP rebuilds
 * the list, decoding one SignerInfo per loop until inner.i() is true.
 */
namespace rno150J {
    internal sealed class SignerInfos : peJ {
    internal XAZ Signers = new XAZ();

    public SignerInfos() {
        ctx = 49;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Signers.c(); i++) {
            // A non-SignerInfo entry throws XTv 222 before anything reaches output.
            if (!(Signers.K(i) is SignerInfo)) {
                throw new XTv(222, "Type validation error in SignerInfos.");
            }

            ((SignerInfo)Signers.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Signers = new XAZ();
        while (!inner.i()) {
            SignerInfo signer = new SignerInfo();
            signer.MP(inner);
            Signers.Add(signer);

        }
        inner.K();
    }

    }
}
