/*
 * Encodes an AlgorithmId followed by an optional value v, and decodes them in the same order. v is
 * written only when v.m() is true. It is read only when inner.i() is false after AlgorithmId, and
 * then H and K are called on inner.
 */
namespace rno150J {
    internal class AlgorithmIdentifier : peJ {
    internal peT AlgorithmId = new peT();
    public peJ v = new peJ();

    public AlgorithmIdentifier() {
        ctx = 48;
        v.o(false);
        v.l(true);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        this.AlgorithmId.Mg(inner);
        if (v.m()) {
            v.Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        this.AlgorithmId.MP(inner);
        v.l(!inner.i());
        if (!v.m()) {
            inner.K();
        }
        else {
            v.MP(inner);
            v.H(inner);
            inner.K();
        }
    }

    }
}
