/*
 * Encodes NotBefore followed by NotAfter, both peb, inside a ctx 48 container, and MP reads the
 * two back in that order.
 */
namespace rno150J {
    internal sealed class Validity : peJ {
    internal peb NotBefore = new peb();
    internal peb NotAfter = new peb();

    public Validity() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        NotBefore.Mg(inner);
        NotAfter.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        NotBefore.MP(inner);
        NotAfter.MP(inner);
        inner.K();
    }
    }
}
