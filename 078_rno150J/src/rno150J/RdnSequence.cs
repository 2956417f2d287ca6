/*
 * Keeps an ordered list of RelativeDistinguishedName entries, appended through
 * y(RelativeDistinguishedName), written inside a ctx 48 container and rebuilt by MP.
 */
namespace rno150J {
    internal sealed class RdnSequence : peJ {
    internal XAZ Names = new XAZ();

    public RdnSequence() {
        ctx = 48;
    }

    public void y(RelativeDistinguishedName name) {
        Names.Add(name);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Names.c(); i++) {
            if (!(Names.K(i) is RelativeDistinguishedName)) {
                throw new XTv(222, "Type validation error in RDNSequence.");
            }

            ((RelativeDistinguishedName)Names.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        // This y call passes a peN, which cannot be a RelativeDistinguishedName since that class
        // is sealed, so it resolves to the inherited y rather than the appending overload.
        y(inner);
        // A fresh list means repeated decodes do not accumulate names.
        Names = new XAZ();
        while (!inner.i()) {
            RelativeDistinguishedName name = new RelativeDistinguishedName();
            name.MP(inner);
            Names.Add(name);

        }
        inner.K();
    }

    }
}
