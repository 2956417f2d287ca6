/*
 * Holds RecipientInfo entries in a ctx 49 container, written in list order and rebuilt by MP until
 * inner.i() is true.
 */
namespace rno150J {
    internal sealed class RecipientInfos : peJ {
    internal XAZ Recipients = new XAZ();

    public RecipientInfos() {
        ctx = 49;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        for (int i = 0; i < Recipients.c(); i++) {
            // An entry of any other type throws XTv 222 before output.S runs.
            if (!(Recipients.K(i) is RecipientInfo)) {
                throw new XTv(222, "Type validation error in RDNSequence.");
            }

            ((RecipientInfo)Recipients.K(i)).Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        // A fresh list discards any recipients from earlier decodes.
        Recipients = new XAZ();
        while (!inner.i()) {
            RecipientInfo recipient = new RecipientInfo();
            recipient.MP(inner);
            Recipients.Add(recipient);

        }
        inner.K();
    }

    }
}
