/*
 * Holds Extension entries appended by N, encodes them in order inside a ctx 48 container, and
 * rebuilds them from scratch in MP until inner.i() is true.
 */
namespace rno150J {
    internal sealed class Extensions : peJ {
    internal XAZ Items = new XAZ();

    public Extensions() {
        ctx = 48;
    }

    public void N(Extension extension) {
        Items.Add(extension);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Items.c(); i++) {
            // A non-Extension entry throws XTv 222; output.S has not run yet, so output gets
            // nothing.
            if (!(Items.K(i) is Extension)) {
                throw new XTv(222, "Type validation error in Extensions.");
            }

            ((Extension)Items.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Items = new XAZ();
        while (!inner.i()) {
            Extension extension = new Extension();
            extension.MP(inner);
            Items.Add(extension);

        }
        inner.K();
    }

    }
}
