/*
 * Keeps a list of peT purpose identifiers. X appends one, Mg writes all of them in a ctx 48
 * container, and MP refills the list from scratch until inner.i() is true.
 */
namespace rno150J {
    internal sealed class ExtKeyUsage : peJ {
    internal XAZ KeyPurposeIds = new XAZ();

    public ExtKeyUsage() {
        ctx = 48;
    }

    public void X(peT purposeId) {
        KeyPurposeIds.Add(purposeId);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < KeyPurposeIds.c(); i++) {
            // Any non-peT entry throws XTv 222 before output.S, leaving output untouched.
            if (!(KeyPurposeIds.K(i) is peT)) {
                throw new XTv(222, "Type validation error in ExtKeyUsage.");
            }

            ((peT)KeyPurposeIds.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        KeyPurposeIds = new XAZ();
        while (!inner.i()) {
            peT purposeId = new peT();
            purposeId.MP(inner);
            KeyPurposeIds.Add(purposeId);

        }
        inner.K();
    }

    }
}
