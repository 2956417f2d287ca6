/*
 * Holds DigestAlgorithmIdentifier entries, written one after another in a ctx 49 container and
 * read back until inner.i() is true.
 */
namespace rno150J {
    internal sealed class DigestAlgorithmIdentifiers : peJ {
    internal XAZ Algorithms = new XAZ();

    public DigestAlgorithmIdentifiers() {
        ctx = 49;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Algorithms.c(); i++) {
            // An entry of any other type throws XTv 222 before output.S, so output receives
            // nothing from a failed call.
            if (!(Algorithms.K(i) is DigestAlgorithmIdentifier)) {
                throw new XTv(222, "Type validation error in DigestAlgorithmIdentifiers.");
            }

            ((DigestAlgorithmIdentifier)Algorithms.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        // A fresh list replaces the old one, so repeated decodes do not accumulate entries.
        Algorithms = new XAZ();
        while (!inner.i()) {
            DigestAlgorithmIdentifier algorithm = new DigestAlgorithmIdentifier();
            algorithm.MP(inner);
            Algorithms.Add(algorithm);

        }
        inner.K();
    }

    }
}
