/*
 * Encodes a list of pCK attributes inside one ctx 49 container and rebuilds the list from input on
 * decode.
 */
namespace rno150J {
    internal sealed class AttributeSet : peJ {
    internal XAZ Attributes = new XAZ();

    public AttributeSet() {
        ctx = 49;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Attributes.c(); i++) {
            // A non-pCK item throws before output is touched.
            if (!(Attributes.K(i) is pCK)) {
                throw new XTv(222, "Type validation error in SetOfAttributeValues.");
            }

            ((pCK)Attributes.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        // A fresh list drops items from any earlier decode; when inner.i() is true at once, the
        // list stays empty.
        Attributes = new XAZ();
        while (!inner.i()) {
            pCK attribute = new pCK();
            attribute.o(false);
            attribute.MP(inner);
            Attributes.Add(attribute);

        }
        inner.K();
    }

    }
}
