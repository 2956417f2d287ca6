/*
 * Encodes an extension identifier, an optional Critical value and the ExtensionValue. Critical is
 * given X(1) here, and on decode it is treated as present only when inner.Jr() equals 1.
 */
namespace rno150J {
    internal sealed class Extension : peJ {
    internal peT ExtensionId = new peT();
    internal peJ Critical = new peJ();
    internal peU ExtensionValue = new peU();

    public Extension() {
        ctx = 48;
        Critical.X(1);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        ExtensionId.Mg(inner);
        if (Critical.m()) {
            Critical.Mg(inner);
        }
        ExtensionValue.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        ExtensionId.MP(inner);
        // If Jr() is anything else, Critical is skipped and reading continues straight to
        // ExtensionValue.
        if (inner.Jr() == 1) {
            Critical.l(true);
            Critical.MP(inner);
        }
        else {
            Critical.l(false);
        }
        ExtensionValue.MP(inner);
        inner.K();
    }
    }
}
