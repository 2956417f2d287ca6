/*
 * Holds AttributeTypeAndValue entries, appended by p, in a ctx 49 container. Mg writes them in
 * list order, and MP rebuilds the list until inner.i() is true.
 */
namespace rno150J {
    internal sealed class RelativeDistinguishedName : peJ {
    internal XAZ Attributes = new XAZ();

    public RelativeDistinguishedName() {
        ctx = 49;
    }

    public void p(AttributeTypeAndValue attribute) {
        Attributes.Add(attribute);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Attributes.c(); i++) {
            // Any other entry type throws XTv 222 before output.S, so a failed Mg leaves output
            // unchanged.
            if (!(Attributes.K(i) is AttributeTypeAndValue)) {
                throw new XTv(222, "Type validation error in RDNSequence.");
            }

            ((AttributeTypeAndValue)Attributes.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        // Earlier entries are dropped, and an input where inner.i() is true at once yields an
        // empty list.
        Attributes = new XAZ();
        while (!inner.i()) {
            AttributeTypeAndValue attribute = new AttributeTypeAndValue();
            attribute.MP(inner);
            Attributes.Add(attribute);

        }
        inner.K();
    }

    }
}
