/*
 * Holds a set of raw peJ values: T appends one, Mg writes each into a ctx 49 container, and MP
 * rebuilds the list from input.
 */
namespace rno150J {
    internal sealed class AttributeValueSet : peJ {
    internal XAZ Values = new XAZ();

    public AttributeValueSet() {
        ctx = 49;
    }

    public void T(peJ value) {
        Values.Add(value);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Values.c(); i++) {
            if (!(Values.K(i) is peJ)) {
                throw new XTv(222, "Type validation error in SetOfAttributeValues.");
            }

            ((peJ)Values.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        // Replacing the list means a repeated decode does not keep values from an earlier one.
        Values = new XAZ();
        while (!inner.i()) {
            peJ value = new peJ();
            value.o(false);
            value.MP(inner);
            // X is called with inner.c() taken after this value's own MP, so this call has to stay
            // after MP.
            value.X(inner.c());
            Values.Add(value);

        }
        inner.K();
    }

    }
}
