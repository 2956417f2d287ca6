/*
 * Pairs an AttributeType with a peJ value. Mg writes Type then Value, and MP reads them back in
 * that order before calling H and K on the nested input.
 */
namespace rno150J {
    internal sealed class AttributeTypeAndValue : peJ {
    internal AttributeType Type = new AttributeType();
    internal peJ Value = new peJ();

    public AttributeTypeAndValue() {
        ctx = 48;
        Value.o(false);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Type.Mg(inner);
        Value.Mg(inner);
        inner.JA();
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Type.MP(inner);
        Value.MP(inner);
        Value.H(inner);
        inner.K();
    }

    }
}
