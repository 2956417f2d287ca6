/*
 * Wraps one peJ under a ctx given to the constructor, or 0 when none is given.
 */
namespace rno150J {
    internal sealed class ExplicitContent : peJ {
    internal peJ Content = new peJ();

    public ExplicitContent() {
        ctx = 0;
    }

    public ExplicitContent(int tag) {
        ctx = tag;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Content.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    /// <summary>
    /// MP reads into the existing Content using input.D() and makes no K call. By contrast, u uses
    /// input.N(), swaps in the caller's object, then calls K.
    /// </summary>
    public override void MP(peN input) {
        peN inner = input.D();
        y(inner);
        Content.MP(inner);
    }

    public void u(peN input, peJ content) {
        peN inner = input.N();
        y(inner);
        Content = content;
        Content.MP(inner);
        inner.K();
    }
    }
}
