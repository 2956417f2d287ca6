/*
 * Encodes a Salt peU followed by an IterationCount peF inside a ctx 48 container, and MP reads
 * them back in that same order.
 */
namespace rno150J {
    internal sealed class PbeParameter : peJ {
    internal peU Salt = new peU();
    internal peF IterationCount = new peF();

    public PbeParameter() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Salt.Mg(inner);
        this.IterationCount.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Salt.MP(inner);
        this.IterationCount.MP(inner);
        inner.K();
    }

    }
}
